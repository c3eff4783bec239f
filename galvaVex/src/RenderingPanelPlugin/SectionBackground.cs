/*
 * Builds a panel section that edits the active Rhino document's background: solid or gradient
 * colors, or a 360 environment for the background, with optional separate environments for
 * reflection and lighting. The constructor creates the controls, wires their events, loads current
 * values from the document's render settings and lays them out, with _isInitializing set so
 * handlers do not write back while controls are filled. User actions go through UpdateSettings to
 * change the document's render settings, then re-sync the pickers and azimuth sliders with
 * _isInitializing raised around the sync. Render content events restart a half-second timer, so a
 * burst of changes leads to one rebuild of the environment lists.
 */
using Rhino;
using Rhino.Render;
using Rhino.Display;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Geometry;
using Rhino.Commands;

using Eto.Forms;
using Eto.Drawing;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using System.Drawing.Drawing2D;
using ZensaVan;
using galvaVex.RenderingPanelPlugin;
using ZensaVan.EtoCommonLib.Controls;
using ZensaVan.Utilities;
using ZensaVan.RhinoCommonLib;

namespace galvaVex.RenderingPanelPlugin
{
    public class SectionBackground : Section
    {
        #region Sub (EtoForm Controls)
        LocalizeStringPair _caption;

        RadioButtonList _radioButtonList;
        Button _colorTopBtn;
        Button _colorBottomBtn;

        EnvironmentPicker _envPicker;
        CustomSlider _slider;

        CheckBoxPlus _cbReflection;
        EnvironmentPicker _envPickerRefl;
        CustomSlider _sliderRefl;

        CheckBoxPlus _cbLighting;
        EnvironmentPicker _envPickerLight;
        CustomSlider _sliderLight;

        DynamicTable _group360;

        private BackgroundRotateMouseCallback _mouseCallback;
        private const int UPDATE_INTERVAL_MS = 50;

        /// <summary>
        /// When true, event handlers skip writing to the document; code that fills controls saves
        /// the old value, sets it, and restores it in finally so nested calls don't clear it early.
        /// </summary>
        RenderContent _dragTexture;
        bool _isDraggingMouse = false;
        bool _isInitializing = false;

        Eto.Forms.UITimer _refreshTimer;
        /// <summary>
        /// Guards RefreshEnvListSafe against running again while a refresh is already in progress.
        /// </summary>
        bool _isRefreshingEnvList = false;

        /// <summary>
        /// Static, so the open-image re-entry guard and the one-second click spacing are shared by
        /// every instance of this section.
        /// </summary>
        static int _globalLock = 0;
        static DateTime _lastClickHandledTime = DateTime.MinValue;
        #endregion

        public override LocalizeStringPair Caption => _caption;
        private DateTime _lastRotationTime = DateTime.MinValue;

        /// <summary>
        /// The flag stays raised through loading and layout because the handlers are registered
        /// before the values are loaded; setting SelectedKey or Checked there must not write to the
        /// document.
        /// </summary>
        public SectionBackground()
        {
            _caption = new LocalizeStringPair("Background", GL.L.STR("Background"));
            _isInitializing = true;

            InitializeComponents();
            RegisterEvents();
            LoadComponentsValue();
            InitializeLayout();
            _isInitializing = false;

            UpdateComponentVisibility();

            _mouseCallback = new BackgroundRotateMouseCallback(this);
            _mouseCallback.Enabled = true;

            // The 0.5 second interval is restarted by each content event, so only the last event
            // in a burst leads to a refresh; Elapsed stops the timer first so it fires once.
            _refreshTimer = new Eto.Forms.UITimer { Interval = 0.5 };
            _refreshTimer.Elapsed += (s, e) => { _refreshTimer.Stop(); RefreshEnvListSafe(); };
        }

        void InitializeComponents()
        {
            _radioButtonList = new RadioButtonList
            {
                Items =
                {
                    new ListItem { Text = GL.L.STR("Solid"), Key = "solid" },
                    new ListItem { Text = GL.L.STR("Gradient"), Key = "gradient" },
                    new ListItem { Text = GL.L.STR("360 Env"), Key = "360" },
                },
                Orientation = Orientation.Horizontal,
                Spacing = new Size(10, 10)
            };

            // Widths differ when RCL.IsKorean() is true; both buttons share the control height.
            _colorTopBtn = new Button { Width = RCL.IsKorean() ? 60 - 2 : 56, Height = C.CONTROL_HEIGHT };
            _colorBottomBtn = new Button { Width = RCL.IsKorean() ? 76 : 65, Height = C.CONTROL_HEIGHT };

            _envPicker = new EnvironmentPicker { Height = 40 };

            // The value is in tenths of a degree: the range 0 to 3600 with DisplayScale 0.1 shows
            // as 0.0° to 360.0°, and a value of 1800 displays as 180.0°.
            _slider = new CustomSlider { MinValue = 0.0f, MaxValue = 3600.0f, Increment = 1.0f, Suffix = "°", DisplayScale = 0.1f };

            _cbReflection = new CheckBoxPlus { Text = GL.L.STR("Custom Environment for Reflection") };

            _envPickerRefl = new EnvironmentPicker { Height = 40 };
            _sliderRefl = new CustomSlider { MinValue = 0.0f, MaxValue = 3600.0f, Increment = 1.0f, Suffix = "°", DisplayScale = 0.1f };

            _cbLighting = new CheckBoxPlus { Text = GL.L.STR("Custom Environment for Lighting") };

            _envPickerLight = new EnvironmentPicker { Height = 40 };
            _sliderLight = new CustomSlider { MinValue = 0.0f, MaxValue = 3600.0f, Increment = 1.0f, Suffix = "°", DisplayScale = 0.1f };
        }

        /// <summary>
        /// Maps a usage to its picker; Reflection and Skylight have their own, and Background or
        /// any other value falls back to the main picker.
        /// </summary>
        EnvironmentPicker GetPickerForUsage(RenderSettings.EnvironmentUsage usage)
        {
            return usage switch
            {
                RenderSettings.EnvironmentUsage.Reflection => _envPickerRefl,
                RenderSettings.EnvironmentUsage.Skylight => _envPickerLight,
                _ => _envPicker
            };
        }

        /// <summary>
        /// Returns null when there is no active document, when no environment id is set for the
        /// usage, or when the id is Guid.Empty or the fixed sentinel id checked below; otherwise it
        /// looks the id up in the document's environments, which may also return null.
        /// </summary>
        RenderEnvironment GetTargetEnvironment(RenderSettings.EnvironmentUsage usage)
        {
            var doc = RhinoDoc.ActiveDoc;
            if (doc == null)
                return null;

            var id = doc.RenderSettings.RenderEnvironmentId(usage, RenderSettings.EnvironmentPurpose.Standard);
            if (id == Guid.Empty || id == new Guid("defaeeee-defa-eeee-defa-eeeedefaeeee"))
                return null;
            return doc.RenderEnvironments.Find(id);
        }

        /// <summary>
        /// Reads background style, colors and the two custom-environment switches from the
        /// document, then rebuilds the picker lists and their selections; the previous flag value
        /// is restored so a caller that already set it keeps it.
        /// </summary>
        void LoadComponentsValue()
        {
            var oldInit = _isInitializing;
            _isInitializing = true;
            try
            {
                var rs = RhinoDoc.ActiveDoc?.RenderSettings;
                if (rs != null)
                {
                    // A style other than these three leaves the radio selection as it was.
                    switch (rs.BackgroundStyle)
                    {
                        case BackgroundStyle.SolidColor: _radioButtonList.SelectedKey = "solid"; break;
                        case BackgroundStyle.Gradient: _radioButtonList.SelectedKey = "gradient"; break;
                        case BackgroundStyle.Environment: _radioButtonList.SelectedKey = "360"; break;
                    }

                    _colorTopBtn.BackgroundColor = rs.BackgroundColorTop.ToEto();
                    _colorBottomBtn.BackgroundColor = rs.BackgroundColorBottom.ToEto();

                    _cbReflection.Checked = false;
                    _cbLighting.Checked = false;
                    // The switch properties are read through reflection; if a property is missing
                    // or reading it throws, the box keeps the unchecked state set just above.
                    try
                    {
                        var prop = rs.GetType().GetProperty("CustomReflectionEnvironmentOn");

                        if (prop != null)
                            _cbReflection.Checked = (bool)prop.GetValue(rs);
                    }
                    catch { }

                    try
                    {
                        var prop = rs.GetType().GetProperty("CustomSkylightEnvironmentOn");
                        if (prop != null)
                            _cbLighting.Checked = (bool)prop.GetValue(rs);
                    }
                    catch { }
                }

                LoadPreviewDropDowns();
                SyncSelections();
            }
            finally
            {
                _isInitializing = oldInit;
            }
        }

        /// <summary>
        /// Each target environment is looked up separately for the picker and for the slider, so a
        /// slider reflects the same environment its picker shows.
        /// </summary>
        void SyncSelections()
        {
            SyncPickerSelection(_envPicker, GetTargetEnvironment(RenderSettings.EnvironmentUsage.Background));
            SyncPickerSelection(_envPickerRefl, GetTargetEnvironment(RenderSettings.EnvironmentUsage.Reflection));
            SyncPickerSelection(_envPickerLight, GetTargetEnvironment(RenderSettings.EnvironmentUsage.Skylight));

            SyncAzimuth(_slider, GetTargetEnvironment(RenderSettings.EnvironmentUsage.Background));
            SyncAzimuth(_sliderRefl, GetTargetEnvironment(RenderSettings.EnvironmentUsage.Reflection));
            SyncAzimuth(_sliderLight, GetTargetEnvironment(RenderSettings.EnvironmentUsage.Skylight));
        }

        /// <summary>
        /// A null target clears the selection to -1; a target not found in the picker's list leaves
        /// the current selection unchanged.
        /// </summary>
        void SyncPickerSelection(EnvironmentPicker picker, RenderEnvironment targetEnv)
        {
            if (targetEnv == null) { picker.SelectedIndex = -1; return; }
            var items = picker.DataStore?.ToList();
            if (items == null) return;
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Env?.Id == targetEnv.Id)
                {
                    picker.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Reads the azimuth from the environment's "texture" child, or its "background-texture"
        /// child if the first is absent, trying both field spellings, and stores its absolute
        /// converted value times ten, truncated; for example 45.25 becomes 452, and with no texture
        /// or field the slider goes to 0.
        /// </summary>
        void SyncAzimuth(CustomSlider slider, RenderEnvironment env)
        {
            var tex = env?.FindChild("texture") ?? env?.FindChild("background-texture");
            double az = 0;
            if (tex != null)
            {
                var field = tex.Fields.GetField("azimuth") ?? tex.Fields.GetField("Azimuth");
                double? val = field?.GetValue<double>();

                if (val.HasValue)
                    az = Math.Abs(UTL.ToAngle((double)val.Value));
            }
            slider.Value = (int)(az * 10);
        }

        /// <summary>
        /// Builds one thumbnail entry per document environment and gives each picker its own list
        /// holding the same entries, so changing one list does not reorder another.
        /// </summary>
        void LoadPreviewDropDowns()
        {
            var doc = RhinoDoc.ActiveDoc;
            if (doc == null) return;
            var data = new List<EnvItem>();
            foreach (var env in doc.RenderEnvironments)
            {
                var tex = env.FindChild("texture") ?? env.FindChild("background-texture");
                System.Drawing.Bitmap bmp = null;
                float s = (float)Eto.Forms.Screen.PrimaryScreen.Scale;
                // The 96 by 48 thumbnail is scaled by the primary screen scale; at scale 1.5 this
                // gives 144 by 72 pixels.
                var size = new System.Drawing.Size((int)(96 * s), (int)(48 * s));
                if (tex != null) tex.DynamicIcon(size, out bmp, DynamicIconUsage.General);
                // The texture's icon is preferred; the environment's own icon is used only when
                // there is no texture or it gave no bitmap.
                if (bmp == null) env.DynamicIcon(size, out bmp, DynamicIconUsage.General);
                Eto.Drawing.Image img = null;
                if (bmp != null)
                {
                    using (var ms = new System.IO.MemoryStream())
                    {
                        // The System.Drawing bitmap is turned into an Eto image by writing it as
                        // PNG into memory and reading it back, with the stream rewound to position
                        // 0 before reading.
                        bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png); ms.Position = 0; img = new Eto.Drawing.Bitmap(ms);
                    }
                    bmp.Dispose();
                }
                // An environment without a display name is listed as "Environment"; an entry can
                // have a null image.
                data.Add(new EnvItem { Image = img, Name = env.DisplayName ?? "Environment", Env = env });
            }
            _envPicker.DataStore = new List<EnvItem>(data);
            _envPickerRefl.DataStore = new List<EnvItem>(data);
            _envPickerLight.DataStore = new List<EnvItem>(data);
        }

        DynamicLayout CreateRow(EnvironmentPicker picker, CustomSlider slider)
        {
            var l = new DynamicLayout();
            l.AddRow(picker, null);
            l.AddRow(slider, null);
            return l;
        }

        void InitializeLayout()
        {
            var layout = new DynamicLayout { DefaultPadding = C.PADDING, DefaultSpacing = new Size(C.SPACING, 4) };

            layout.BeginVertical(null, new Size(C.SPACING, 4));
            layout.AddRow(_radioButtonList, null);
            layout.EndVertical();

            layout.BeginVertical(null, new Size(C.SPACING, 4));
            layout.AddRow(_colorTopBtn, _colorBottomBtn, null);
            layout.EndVertical();

            // The vertical group is kept in a field so UpdateComponentVisibility can set its
            // visibility.
            _group360 = layout.BeginVertical(null, new Size(C.SPACING, 4));

            layout.AddRow(_envPicker);
            layout.AddRow(_slider);
            layout.AddRow(_cbReflection);
            layout.AddRow(_envPickerRefl);
            layout.AddRow(_sliderRefl);
            layout.AddRow(_cbLighting);
            layout.AddRow(_envPickerLight);
            layout.AddRow(_sliderLight);

            layout.EndVertical();
            layout.AddRow(null);
            Content = layout;

            UpdateComponentVisibility();
        }

        /// <summary>
        /// Solid shows only the top color, gradient shows both colors, and "360" shows the main
        /// picker and slider; the reflection and lighting check boxes are always shown, and each
        /// one's picker and slider follow whether it is checked.
        /// </summary>
        void UpdateComponentVisibility()
        {
            if (RhinoDoc.ActiveDoc == null)
                return;

            var t = _radioButtonList.SelectedKey;
            _colorTopBtn.Visible = t == "solid" || t == "gradient";
            _colorBottomBtn.Visible = t == "gradient";
            bool is360 = (t == "360");
            _group360.Visible = true;
            _envPicker.Visible = is360;
            _slider.Visible = is360;
            _cbReflection.Visible = true;
            _cbLighting.Visible = true;
            _envPickerRefl.Visible = _sliderRefl.Visible = _cbReflection.Checked == true;
            _envPickerLight.Visible = _sliderLight.Visible = _cbLighting.Checked == true;
        }

        void RegisterEvents()
        {
            // Writes the chosen style to the document; choosing "360" also turns both custom
            // environments off, which unchecks their boxes.
            _radioButtonList.SelectedIndexChanged += (s, e) =>
            {
                if (_isInitializing || RhinoDoc.ActiveDoc == null) return;
                UpdateSettings(settings =>
                {
                    switch (_radioButtonList.SelectedKey)
                    {
                        case "solid": settings.BackgroundStyle = BackgroundStyle.SolidColor; break;
                        case "gradient": settings.BackgroundStyle = BackgroundStyle.Gradient; break;
                        case "360": settings.BackgroundStyle = BackgroundStyle.Environment; break;
                    }
                });
                if (_radioButtonList.SelectedKey == "360") SetOverride(false, false);
                UpdateComponentVisibility();
            };

            _colorTopBtn.Click += (s, e) =>
            {
                if (_isInitializing || RhinoDoc.ActiveDoc == null) return;
                var dlg = new ColorDialog { Color = _colorTopBtn.BackgroundColor };
                if (dlg.ShowDialog(_colorTopBtn) == DialogResult.Ok)
                {
                    _colorTopBtn.BackgroundColor = dlg.Color;
                    // Eto color channels run from 0 to 1 and are scaled to 0 to 255 with
                    // truncation, so 0.5 becomes 127 and 1.0 becomes 255.
                    var sysCol = System.Drawing.Color.FromArgb((int)(dlg.Color.A * 255), (int)(dlg.Color.R * 255), (int)(dlg.Color.G * 255), (int)(dlg.Color.B * 255));
                    UpdateSettings(settings => settings.BackgroundColorTop = sysCol);
                }
            };

            _colorBottomBtn.Click += (s, e) =>
            {
                if (_isInitializing || RhinoDoc.ActiveDoc == null) return;
                var dlg = new ColorDialog { Color = _colorBottomBtn.BackgroundColor };
                if (dlg.ShowDialog(_colorBottomBtn) == DialogResult.Ok)
                {
                    _colorBottomBtn.BackgroundColor = dlg.Color;
                    var sysCol = System.Drawing.Color.FromArgb((int)(dlg.Color.A * 255), (int)(dlg.Color.R * 255), (int)(dlg.Color.G * 255), (int)(dlg.Color.B * 255));
                    UpdateSettings(settings => settings.BackgroundColorBottom = sysCol);
                }
            };

            // Either box passes both current states, so the reflection and lighting switches are
            // always written together; visibility updates even during initialization.
            _cbReflection.CheckedChanged += (s, e) => { if (!_isInitializing) SetOverride(_cbReflection.Checked.GetValueOrDefault(), _cbLighting.Checked.GetValueOrDefault()); UpdateComponentVisibility(); };
            _cbLighting.CheckedChanged += (s, e) => { if (!_isInitializing) SetOverride(_cbReflection.Checked.GetValueOrDefault(), _cbLighting.Checked.GetValueOrDefault()); UpdateComponentVisibility(); };

            HookPicker(_envPicker, RenderSettings.EnvironmentUsage.Background);
            HookPicker(_envPickerRefl, RenderSettings.EnvironmentUsage.Reflection);
            HookPicker(_envPickerLight, RenderSettings.EnvironmentUsage.Skylight);

            HookSlider(_slider, RenderSettings.EnvironmentUsage.Background);
            HookSlider(_sliderRefl, RenderSettings.EnvironmentUsage.Reflection);
            HookSlider(_sliderLight, RenderSettings.EnvironmentUsage.Skylight);

            // These static events report content changes from any document; OnRenderContentChanged
            // filters them to environments and textures.
            RenderContent.ContentAdded += OnRenderContentChanged;
            RenderContent.ContentDeleted += OnRenderContentChanged;
            RenderContent.ContentRenamed += OnRenderContentChanged;
            RenderContent.ContentChanged += OnRenderContentChanged;
        }

        /// <summary>
        /// The work is queued onto the Eto UI thread with AsyncInvoke; it redraws the views and
        /// restarts the refresh timer instead of rebuilding the lists for every event.
        /// </summary>
        void OnRenderContentChanged(object sender, RenderContentEventArgs e)
        {
            if (e.Content is RenderEnvironment || e.Content is RenderTexture)
                Eto.Forms.Application.Instance.AsyncInvoke(() =>
                {
                    if (RhinoDoc.ActiveDoc != null)
                        RhinoDoc.ActiveDoc.Views.Redraw();

                    _refreshTimer.Stop(); _refreshTimer.Start();
                });
        }

        /// <summary>
        /// Rebuilds the lists and selections with _isInitializing raised so the resulting
        /// SelectedIndex changes don't write settings back; both flags are restored in finally even
        /// if loading throws.
        /// </summary>
        void RefreshEnvListSafe()
        {
            if (_isRefreshingEnvList) return;
            _isRefreshingEnvList = true;

            bool oldInit = _isInitializing;
            _isInitializing = true;
            try
            {
                LoadPreviewDropDowns();
                SyncSelections();
            }
            finally
            {
                _isInitializing = oldInit;
                _isRefreshingEnvList = false;
            }
        }

        /// <summary>
        /// Runs the action on the document's render settings and then assigns them back through the
        /// document's setter so the change is committed; with no active document the action never
        /// runs, and a failing redraw is ignored.
        /// </summary>
        void UpdateSettings(Action<RenderSettings> action)
        {
            var doc = RhinoDoc.ActiveDoc;
            if (doc == null)
                return;

            var s = doc.RenderSettings;
            action(s);
            doc.RenderSettings = s;
            try
            {
                doc.Views.Redraw();
            }
            catch { }
        }

        /// <summary>
        /// Calls SetRenderEnvironmentOverride through reflection for reflection and skylight; if
        /// the method is missing or throws, the settings are left as they were, but the check boxes
        /// are still set to the requested states.
        /// </summary>
        void SetOverride(bool refl, bool light)
        {
            UpdateSettings(settings =>
            {
                try
                {
                    var m = settings.GetType().GetMethod("SetRenderEnvironmentOverride");
                    if (m != null)
                    {
                        m.Invoke(settings, new object[] { RenderSettings.EnvironmentUsage.Reflection, refl });
                        m.Invoke(settings, new object[] { RenderSettings.EnvironmentUsage.Skylight, light });
                    }

                } catch { }
            });
            _cbReflection.Checked = refl;
            _cbLighting.Checked = light;
        }

        /// <summary>
        /// Selecting an entry assigns its environment to the usage; an empty selection or an entry
        /// without an environment changes nothing.
        /// </summary>
        void HookPicker(EnvironmentPicker p, RenderSettings.EnvironmentUsage usage)
        {
            p.SelectedIndexChanged += (s, e) =>
            {
                if (_isInitializing)
                    return;
                var item = p.SelectedValue;
                if (item != null && item.Env != null)
                {
                    UpdateSettings(settings => { settings.SetRenderEnvironmentId(usage, item.Env.Id); });
                    // A new background environment turns both overrides off, so reflection and
                    // lighting follow the background unless re-enabled.
                    if (usage == RenderSettings.EnvironmentUsage.Background)
                        SetOverride(false, false);

                    // Re-syncing updates the other pickers and sliders that may point at the same
                    // environment; the flag keeps their changes from looping back into this
                    // handler.
                    bool o = _isInitializing;
                    _isInitializing = true;
                    try
                    {
                        SyncSelections();
                    }
                    finally
                    {
                        _isInitializing = o;
                    }
                }
            };

            p.OpenClicked += (s, e) => HandleOpenHdr(usage);
            p.EditClicked += (s, e) => HandleEdit(usage);
            p.DeleteClicked += (s, e) => HandleDelete(usage);
            p.AddClicked += (s, e) => HandleAdd(usage);
        }

        /// <summary>
        /// Slider changes made by the user rotate the environment unless a mouse drag is active;
        /// during a drag the value is applied through Slider_MoveLeftRight and SetMouseDragging.
        /// </summary>
        void HookSlider(CustomSlider s, RenderSettings.EnvironmentUsage usage) => s.UserValueChanged += (se, e) => { if (!_isDraggingMouse) Rotate(usage, s.Value); };

        /// <summary>
        /// The slider value is in tenths of a degree, so it is divided by 10 before UTL.ToRadian;
        /// for example 900 becomes 90.0 degrees before conversion; with no environment or texture
        /// nothing changes.
        /// </summary>
        void Rotate(RenderSettings.EnvironmentUsage usage, float value)
        {
            var env = GetTargetEnvironment(usage);
            var tex = env?.FindChild("texture") ?? env?.FindChild("background-texture");
            if (tex != null)
            {
                tex.BeginChange(RenderContent.ChangeContexts.UI);
                tex.SetParameter("Azimuth", UTL.ToRadian(value / 10.0));
                tex.EndChange();
            }
        }

        void HandleOpenHdr(RenderSettings.EnvironmentUsage usage)
        {
            // Exchange returns the previous value, so a second entry while the dialog is open
            // returns at once without touching the lock.
            if (Interlocked.Exchange(ref _globalLock, 1) == 1) return;

            // A call within one second of the last handled call is dropped; the lock must be
            // released here because this return skips the finally block.
            var ts = DateTime.Now - _lastClickHandledTime;
            if (ts.TotalSeconds < 1.0)
            {
                Interlocked.Exchange(ref _globalLock, 0);
                return;
            }

            try
            {
                var dlg = new Eto.Forms.OpenFileDialog { Title = GL.L.STR("Select a Background Image") };
                dlg.Filters.Add(new FileFilter("Images", ".hdr", ".exr", ".png", ".bmp"));

                if (dlg.ShowDialog(ParentWindow) != DialogResult.Ok || string.IsNullOrEmpty(dlg.FileName))
                    return;

                // Uses the environment already assigned to the usage, or creates one and assigns
                // it.
                var renderEnv = GetTargetEnvironment(usage) ?? EnsureEnvironment(usage);

                if (renderEnv == null)
                    return;

                Guid bitmapTypeId = new Guid("f28c2d86-0466-40d4-89ee-a54b6c5e9288");
                var slot = "texture";

                renderEnv.BeginChange(RenderContent.ChangeContexts.Program);

                // Every existing child in these three slots is detached and its texture removed
                // from the document; slot ends as the last name that had a child, or "texture" if
                // none did, so an environment with only "background-texture" gets its new image
                // there.
                var slotNames = new List<string> { "texture", "background-texture", "environment-texture" };
                foreach (var child in slotNames)
                {
                    var child1 = renderEnv.FindChild(child);
                    if (child1 != null)
                    {
                        slot = child;

                        renderEnv.SetChild(null, child);
                        RhinoDoc.ActiveDoc.RenderTextures.Remove(child1 as RenderTexture);
                    }
                }

                renderEnv.EndChange();

                var tex = RenderContentType.NewContentFromTypeId(bitmapTypeId) as RenderTexture;

                if (tex != null)
                {
                    tex.BeginChange(RenderContent.ChangeContexts.Program);
                    // The file name is set both as a field and as a parameter, and the texture is
                    // set up for environment mapping with spherical projection.
                    tex.Fields.Set("filename", dlg.FileName);
                    tex.SetParameter("filename", dlg.FileName);
                    tex.SetParameter("mapping-type", "environment");
                    tex.SetParameter("projection-mode", "spherical");
                    tex.EndChange();

                    renderEnv.BeginChange(RenderContent.ChangeContexts.Program);
                    renderEnv.SetChild(tex, slot);
                    renderEnv.EndChange();

                    UpdateSettings(settings =>
                    {
                        settings.SetRenderEnvironmentId(usage, renderEnv.Id);
                    });

                    if (usage == RenderSettings.EnvironmentUsage.Background)
                        SetOverride(false, false);

                    // The lists are rebuilt because the texture change gives new thumbnails, and
                    // selections are re-synced with handlers suppressed.
                    bool o = _isInitializing; _isInitializing = true;
                    try
                    {
                        LoadPreviewDropDowns();
                        SyncSelections();
                    }
                    finally { _isInitializing = o; }

                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every exit, including a cancelled dialog, so the one-second spacing
                // counts from the end of each attempt and the lock is always released.
                _lastClickHandledTime = DateTime.Now;
                Interlocked.Exchange(ref _globalLock, 0);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
        }

        /// <summary>
        /// Returns the assigned environment if there is one; otherwise creates one, adds it to the
        /// document and assigns it to the usage, returning null on any exception or when the type
        /// cannot be created.
        /// </summary>
        RenderEnvironment EnsureEnvironment(RenderSettings.EnvironmentUsage usage)
        {
            var renderEnv = GetTargetEnvironment(usage);
            if (renderEnv != null)
                return renderEnv;

            var doc = RhinoDoc.ActiveDoc;
            if (doc == null)
                return null;

            try
            {
                Guid foundTypeId = Guid.Empty;
                var types = RenderContentType.GetAllAvailableTypes();
                // A type matching the fixed id or with "Basic Environment" in its internal name
                // wins and ends the scan; otherwise the first type whose name contains
                // "Environment" is kept, and if none match the fixed id is used.
                foreach (var t in types)
                {
                    if (t.Id == new Guid("9BC28E9B-7965-4F8E-BF17-2D1BAFE3E744") ||
                        t.InternalName.IndexOf("Basic Environment", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        foundTypeId = t.Id;
                        break;
                    }

                    if (foundTypeId == Guid.Empty &&
                        t.InternalName.IndexOf("Environment", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        foundTypeId = t.Id;
                    }
                }

                if (foundTypeId == Guid.Empty)
                    foundTypeId = new Guid("9BC28E9B-7965-4F8E-BF17-2D1BAFE3E744");

                renderEnv = RenderContentType.NewContentFromTypeId(foundTypeId) as RenderEnvironment;

                if (renderEnv == null)
                    return null;

                renderEnv.BeginChange(RenderContent.ChangeContexts.UI);
                renderEnv.Name = "Environment";
                renderEnv.EndChange();
                doc.RenderEnvironments.Add(renderEnv);

                UpdateSettings(settings =>
                {
                    settings.SetRenderEnvironmentId(usage, renderEnv.Id);
                });
            }
            catch
            {
                return null;
            }

            return renderEnv;
        }

        /// <summary>
        /// Opens the editor on the assigned environment and replaces it with the returned content
        /// when the editor gives one back.
        /// </summary>
        void HandleEdit(RenderSettings.EnvironmentUsage usage)
        {
            var env = GetTargetEnvironment(usage);
            if (env != null)
            {
                var newEnv = env.Edit();
                if (newEnv != null)
                    env.Replace(newEnv);
            }
        }

        /// <summary>
        /// After removing the environment, the usage is pointed at the first remaining one, or at
        /// Guid.Empty when none remain, which GetTargetEnvironment then reports as no environment.
        /// </summary>
        void HandleDelete(RenderSettings.EnvironmentUsage usage)
        {
            var env = GetTargetEnvironment(usage);
            if (env == null)
                return;

            var doc = RhinoDoc.ActiveDoc;
            if (doc == null)
                return;

            doc.RenderEnvironments.Remove(env);

            var nextEnv = doc.RenderEnvironments.FirstOrDefault();
            UpdateSettings(settings =>
            {
                settings.SetRenderEnvironmentId(usage, nextEnv?.Id ?? Guid.Empty);
            });

            if (usage == RenderSettings.EnvironmentUsage.Background)
                SetOverride(false, false);

            bool processRestore = _isInitializing; _isInitializing = true;
            try
            {
                LoadPreviewDropDowns();
                SyncSelections();
            }
            finally { _isInitializing = processRestore; }

            doc.Views.Redraw();
        }

        /// <summary>
        /// Creates an environment from a fixed type id, names it "New HDR Env", adds it to the
        /// document and assigns it to the usage; any exception is swallowed and leaves the settings
        /// unchanged.
        /// </summary>
        void HandleAdd(RenderSettings.EnvironmentUsage usage)
        {
            try
            {
                var newEnv = RenderContentType.NewContentFromTypeId(new Guid("ba51ce00-ba51-ce00-ba51-ceba51ce0000")) as RenderEnvironment;

                if (newEnv != null)
                {
                    newEnv.BeginChange(RenderContent.ChangeContexts.UI);
                    newEnv.Name = "New HDR Env";
                    newEnv.EndChange();
                    RhinoDoc.ActiveDoc.RenderEnvironments.Add(newEnv);

                    UpdateSettings(settings =>
                    {
                        settings.SetRenderEnvironmentId(usage, newEnv.Id);
                    });

                    if (usage == RenderSettings.EnvironmentUsage.Background)
                        SetOverride(false, false);

                    bool op = _isInitializing; _isInitializing = true;
                    try
                    {
                        LoadPreviewDropDowns();
                        SyncSelections();
                    }
                    finally { _isInitializing = op; }

                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Steps the background slider by 5, which is half a degree; at 3600 a step right wraps to
        /// 0, and at 0 a step left wraps to 3600.
        /// </summary>
        public void Slider_MoveLeftRight(bool b_right)
        {
            if (b_right)
            {
                if (_slider.Value >= 3600.0f)
                    _slider.Value = 0;
                else
                    _slider.Value += 5;
            }
            else
            {
                if (_slider.Value <= 0.0f)
                    _slider.Value = 3600.0f;
                else
                    _slider.Value -= 5;
            }

            // Only while dragging does this rotate directly, because slider changes are not
            // applied through HookSlider's handler during a drag.
            if (_isDraggingMouse)
                Rotate(RenderSettings.EnvironmentUsage.Background, _slider.Value);
        }

        /// <summary>
        /// Ending a drag applies the slider's final value to the background environment once.
        /// </summary>
        public void SetMouseDragging(bool p_drag) { _isDraggingMouse = p_drag; if (!p_drag) Rotate(RenderSettings.EnvironmentUsage.Background, _slider.Value); }
    }
}
