using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using ZensaVan;
using ZensaVan.EtoCommonLib.Controls;
using static galvaVex.RenderingPanelPlugin.MyMouseCallback;

namespace galvaVex.RenderingPanelPlugin
{
    //**--------------------------------------------------------------------------------------------
    public class MyMouseCallback : MouseCallback
    {
        //--------------------------------------------------------------------------------------------
        SectionBackground _section;
        System.Drawing.Point _point;
        bool _isDragging;
        //--------------------------------------------------------------------------------------------
        public MyMouseCallback(SectionBackground p_section)
        {
            _section = p_section;
        }
        //--------------------------------------------------------------------------------------------
        protected override void OnMouseDown(MouseCallbackEventArgs e)
        {
            // If it is the primary button and alt key is pressed, record the mouse position
            if (e.MouseButton == MouseButton.Left && (Keyboard.Modifiers & Keys.Alt) == Keys.Alt)
            {
                // The flag is what makes the move and up handlers react. Without the Alt-click,
                // move events pass through untouched.
                _isDragging = true;
                _section.SetMouseDragging(true);

                // Record the mouse point
                _point = e.ViewportPoint;
                // Cancelling stops the host from handling the Alt-click itself, such as starting a
                // selection, while the drag drives the section instead.
                e.Cancel = true;
            }
        }
        //--------------------------------------------------------------------------------------------
        protected override void OnMouseMove(MouseCallbackEventArgs e)
        {
            // If dragging, calculate the point moving
            if (this._isDragging)
            {
                System.Drawing.Point currentLocation = e.ViewportPoint;
                // Moving left or not moving counts as a left step, so the slider gets one step per
                // move event whatever the distance. A drag with no horizontal change still steps
                // left.
                _section.Slider_MoveLeftRight(currentLocation.X <= _point.X);
                
                // Advance the reference point every move so each step compares against the
                // previous event, not against where the drag started.
                _point = currentLocation;

                // Keep the host from rotating or panning the view while the drag is being consumed
                // here.
                e.Cancel = true;
            }
        }
        //--------------------------------------------------------------------------------------------

        protected override void OnMouseUp(MouseCallbackEventArgs e)
        {
            // If lbutton and _isDragging, change ,false
            if (e.MouseButton == MouseButton.Left && this._isDragging)
            {
                // Only a left-button release ends the drag. Releasing another button leaves
                // dragging on until the left button comes up.
                _isDragging = false;
                _section.SetMouseDragging(false);
                e.Cancel = true;
            }
        }
    }


    //**--------------------------------------------------------------------------------------------
    public class SectionDisplayMode : Section
    {
        //--------------------------------------------------------------------------------------------
        LocalizeStringPair _caption = new LocalizeStringPair("Display mode", GL.L.STR("Display mode"));
        public override Rhino.UI.LocalizeStringPair Caption { get { return _caption; } }
        
        
        // UI components
        private readonly List<VectorButton> _modeButtons = new List<VectorButton>();
        private readonly int ICON_SIZE = 24; // Size of each icon button
        private readonly int ICON_SPACING = 2; // Spacing between icons
        private int _lastIconsPerRow = -1;
        private readonly Panel _container = new Panel(); // Container for resizable layout
        private int _lastWidth = -1; // Track last width to detect changes
        private bool _isRefreshing = false; // Prevent recursive refreshing
        private bool _isInitialized = false; // Track initialization state
        //--------------------------------------------------------------------------------------------
        public SectionDisplayMode()
        {
            InitializeComponents();
            Content = _container;

            // Subscribe to size changes for responsive layout
            // Register for resize events with logic to prevent recursion
            SizeChanged += (s, e) =>
            {
                // Setting _container.Content can raise SizeChanged again. The flag keeps that
                // nested event from re-entering RefreshLayout.
                if (_isInitialized && !_isRefreshing)
                {
                    RefreshLayout();
                }
            };

            // Set last so that any SizeChanged raised while Content is assigned in the constructor
            // is ignored.
            _isInitialized = true; // Mark as initialized
        }
        //--------------------------------------------------------------------------------------------
        private void InitializeComponents()
        {
            // Clear existing buttons
            _modeButtons.Clear();

            // Create icon buttons for each display mode
            var modes = new[]
            {
                ("Rendered", "RenderedViewport.svg"),
                ("Raytraced", "RaytracedViewport.svg"),
                ("Shaded", "ShadedViewport.svg"),
                ("Wireframe", "WireframeViewport.svg"),
                ("Ghosted", "Ghosted.svg"),
                ("Pen", "Pen.svg"),
                ("Technical", "Technical.svg"),
                ("Monochrome", "Monochrome.svg"),
                ("Arctic", "Arctic.svg")
            };

            foreach (var mode in modes)
            {
                var button = new VectorButton
                {
                    Size = new Size(ICON_SIZE, ICON_SIZE),
                    ShowBorder = false,
                    SvgContent = GetSvgContent(mode.Item2), // Use the embedded SVG content
                    ToolTip = GL.L.STR(mode.Item1)
                };

                // Add click handler
                button.Click += (s, e) => SetDisplayMode(mode.Item1);

                _modeButtons.Add(button);
            }
        }

        //Get the local file content
        private string GetSvgContent(string filename)
        {
            return GL.ReadSvgResource(filename);
        }
        //**--------------------------------------------------------------------------------------------
        //️Respond the Scale
        private void RefreshLayout()
        {
            if (!_isInitialized) return; // Don't run if not fully initialized
            
            // Prevent recursive layout updates
            if (_isRefreshing) return;

            // A section that has not been laid out yet reports zero width, so no layout is built
            // until a real size arrives. _lastIconsPerRow stays -1, so the first sized pass always
            // builds.
            if (Width <= 0) return; // Skip if not properly sized yet

            // Flag as during refreshing
            _isRefreshing = true;


            try
            {
                // Calculate how many icons we can fit per row
                int availableWidth = Width - 8; // Allow for padding
                // Each icon takes ICON_SIZE plus ICON_SPACING horizontally. For example, a width
                // of 120 gives 112 / 26 = 4 icons per row. Max keeps at least one per row on very
                // narrow panels, even when the width minus padding is zero or negative.
                int iconsPerRow = Math.Max(1, availableWidth / (ICON_SIZE + ICON_SPACING));

                // Only rebuild if the icons per row changed
                if (iconsPerRow == _lastIconsPerRow) return;
                _lastIconsPerRow = iconsPerRow;

                // Create main layout container
                var layout = new DynamicLayout
                {
                    DefaultPadding = new Padding(0, 0, 0, 4),
                    DefaultSpacing = new Size(ICON_SPACING, ICON_SPACING)
                };

                // Create rows of icons based on available width
                for (int i = 0; i < _modeButtons.Count; i += iconsPerRow)
                {
                    layout.BeginHorizontal();
                    // Null spacers on both sides centre each row, and the last partial row is
                    // centred too.
                    layout.Add(null);

                    // Add icons for this row
                    for (int j = 0; j < iconsPerRow && i + j < _modeButtons.Count; j++)
                    {
                        layout.Add(_modeButtons[i + j]);
                    }

                    layout.Add(null);
                    layout.EndHorizontal();
                }

                // Replace content in container (prevents recursive layout issues)
                _container.Content = layout;
            }
            finally
            {
                // Cleared in finally so a throw during layout cannot leave resizing permanently
                // blocked.
                _isRefreshing = false;
            }
        }
        //**--------------------------------------------------------------------------------------------
        private void SetDisplayMode(string modeName)
        {
            // Find the named display mode and set it active in the active viewport
            var mode = Rhino.Display.DisplayModeDescription.FindByName(modeName);
            // FindByName returns null when no display mode of that name exists, such as a renamed
            // or deleted mode. In that case the click does nothing.
            if (mode != null)
            {
                // Acts on whichever document and view are active at click time, not the ones
                // present when the panel was built.
                RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.DisplayMode = mode;
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
        }
    }


    //**--------------------------------------------------------------------------------------------
    public class SectionDithering : Section
    {
        //--------------------------------------------------------------------------------------------
        LocalizeStringPair _caption = new LocalizeStringPair("Dithering and Color Adjustment", GL.L.STR("Dithering and Color Adjustment"));
        public override Rhino.UI.LocalizeStringPair Caption { get { return _caption; } }

        //UI
        private bool _isRefreshing = false; // Prevent recursive refreshing
        private bool _isInitialized = false; // Track initialization state
        private CheckBoxPlus _gammaOnChk;
        private CustomSlider _gammaSldr;
        private CheckBoxPlus _linearWorkflowChk;
        //--------------------------------------------------------------------------------------------
        public SectionDithering()
        {
            InitializeComponents();
            LoadComponentsValue();
            InitializeLayout();
            RegisterEvents();
            // Called once by hand after the events are wired so the enabled state of the slider
            // and the linear workflow box matches the loaded value. It also writes that value back
            // to the document.
            OnGammaOnChk_CheckedChanged(null,null);
        }
        //**--------------------------------------------------------------------------------------------
        private void InitializeComponents()
        {
            _gammaOnChk = new CheckBoxPlus { Text = GL.L.STR("Gamma") };
            // The slider holds tenths of gamma as integers. A range of 0 to 90 with DisplayScale
            // 0.1 shows 0.0 to 9.0.
            _gammaSldr = new CustomSlider { MinValue = 0, MaxValue = 90, Increment = 1, Height = 24,DisplayScale = 0.1f };
            _linearWorkflowChk = new CheckBoxPlus { Text = GL.L.STR("Use linear workflow") };
        }
        //--------------------------------------------------------------------------------------------
        private void LoadComponentsValue()
        {
            Rhino.Render.LinearWorkflow linearWorkflow = RhinoDoc.ActiveDoc.RenderSettings.LinearWorkflow;
            _gammaOnChk.Checked = linearWorkflow.PostProcessGammaOn;
            // Gamma 2.2 becomes 22. The cast truncates, so 2.25 loads as 22 and is written back as
            // 2.2 only if the user moves the slider.
            _gammaSldr.Value = (int)(linearWorkflow.PostProcessGamma*10);
            _linearWorkflowChk.Checked = linearWorkflow.PreProcessTextures;
        }
        //**--------------------------------------------------------------------------------------------
        private void InitializeLayout()
        {
            DynamicLayout layout = new DynamicLayout
            {
                DefaultPadding = C.PADDING,
                DefaultSpacing = new Size(C.SPACING, 0),
            };
            layout.BeginVertical();

            layout.BeginHorizontal();
            layout.Add(_gammaOnChk, false);
            layout.Add(_gammaSldr, true);
            layout.EndHorizontal();

            layout.EndVertical();

            layout.BeginVertical();
            layout.AddRow(null,_linearWorkflowChk, null);
            layout.EndVertical();

            Content = layout;
        }
        //----------------------------------------------------------------------------------------
        private void RegisterEvents()
        {
            _gammaOnChk.CheckedChanged += OnGammaOnChk_CheckedChanged;
            _gammaSldr.UserValueChanged += OnGammaSldr_UserValueChanged;
            _linearWorkflowChk.CheckedChanged += OnLinearWorkflowChk_CheckedChanged;

            _isInitialized = true; // Mark as initialized
        }
        //**--------------------------------------------------------------------------------------------
        private void OnGammaOnChk_CheckedChanged(object p_sender, EventArgs p_e)
        {
            // .Value assumes the checkbox is never in the indeterminate null state. The loaded
            // value is a plain bool.
            bool b_gammaOn = _gammaOnChk.Checked.Value;

            RhinoDoc.ActiveDoc.RenderSettings.LinearWorkflow.PostProcessGammaOn = b_gammaOn;

            _gammaSldr.Enabled = b_gammaOn;
            // Linear workflow is only editable while gamma is on.
            _linearWorkflowChk.Enabled = b_gammaOn;
        }
        //--------------------------------------------------------------------------------------------
        private void OnGammaSldr_UserValueChanged(object p_sender, EventArgs p_e)
        {
            int i_intValue = (int)_gammaSldr.Value;
            // Converts tenths back to gamma, so 22 becomes 2.2f.
            RhinoDoc.ActiveDoc.RenderSettings.LinearWorkflow.PostProcessGamma = i_intValue / 10f;
        }
        //--------------------------------------------------------------------------------------------
        private void OnLinearWorkflowChk_CheckedChanged(object p_sender, EventArgs p_e)
        {
            bool b_linearWorkflow = _linearWorkflowChk.Checked.Value;

            RhinoDoc.ActiveDoc.RenderSettings.LinearWorkflow.PreProcessTextures = b_linearWorkflow;
        }
    }


    //**--------------------------------------------------------------------------------------------
    public class SectionGroundPlane : Section
    {
        //--------------------------------------------------------------------------------------------
        LocalizeStringPair _caption = new LocalizeStringPair("Ground Plane", GL.L.STR("Ground Plane"));
        public override Rhino.UI.LocalizeStringPair Caption { get { return _caption; } }
        //--------------------------------------------------------------------------------------------
        CheckBoxPlus _onChk;
        RadioButtonList _radioButtonList;
        MaterialPicker _materialPicker;
        Rhino.Render.RenderMaterial _defaultMaterial;
        Image _defaultMaterialIcon;
        //--------------------------------------------------------------------------------------------

        public SectionGroundPlane()
        {
            InitializeComponents();
            LoadComponentsValue();
            InitializeLayout();
            RegisterEvents();
            // Called once after wiring so the radio list's enabled state follows the loaded ground
            // plane state.
            OnOnChk_CheckedChanged(null,null);
        }
        //**--------------------------------------------------------------------------------------------
        private void InitializeComponents()
        {
            _onChk = new CheckBoxPlus { Text = GL.L.STR("On")};
            _radioButtonList = new RadioButtonList
            {
                Items =
                {
                    new ListItem { Text = GL.L.STR("Show shadows only"), Key = "shadow" },
                    new ListItem { Text = GL.L.STR("Use a material"), Key = "material" }
                },
                Orientation = Orientation.Vertical,
                Spacing = new Size(20, 10)
            };
            _materialPicker = new MaterialPicker { Height = 40 };
        }

        private void LoadComponentsValue()
        {
            _onChk.Checked = RhinoDoc.ActiveDoc.GroundPlane.Enabled;
            _radioButtonList.SelectedKey = RhinoDoc.ActiveDoc.GroundPlane.ShadowOnly ? "shadow" : "material";
            loadPreviewDropDown();
        }
        //----------------------------------------------------------------------------------------
        private void loadPreviewDropDown()
        {
            List<MaterialItem> materialList = new ();

            // Default material
            if (_defaultMaterialIcon == null)
            {
                if (_defaultMaterial == null)
                {
                    // Create basic material
                    Rhino.DocObjects.Material newMaterial = new Rhino.DocObjects.Material();
                    // A white basic material gives a neutral swatch for the default entry.
                    newMaterial.DiffuseColor = System.Drawing.Color.White;
                    _defaultMaterial = Rhino.Render.RenderMaterial.CreateBasicMaterial(newMaterial, RhinoDoc.ActiveDoc);
                }

                if (_defaultMaterial != null)
                {
                    _defaultMaterial.DynamicIcon(new System.Drawing.Size(64, 32), out System.Drawing.Bitmap image, Rhino.Render.DynamicIconUsage.MaterialSwatch);
                    _defaultMaterialIcon = image?.ToEto();
                }
            }

            if (_defaultMaterialIcon != null)
            {
                materialList.Add(new MaterialItem()
                {
                    Image = _defaultMaterialIcon,
                    Name = GL.L.STR("Default Material"),
                    Material = null
                });
            }

            // Collect custom materials in the document
            foreach (var doc_material in RhinoDoc.ActiveDoc.RenderMaterials)
            {
                doc_material.DynamicIcon(new System.Drawing.Size(64, 32), out System.Drawing.Bitmap image, Rhino.Render.DynamicIconUsage.MaterialSwatch);
                materialList.Add(new MaterialItem()
                {
                    Image = image?.ToEto(),
                    Name = doc_material.DisplayName,
                    Material = doc_material
                });
            }

            // Rebuilding the data store on every open picks up materials added or removed since
            // the last load.
            _materialPicker.DataStore = materialList;

            Guid currentMatId = RhinoDoc.ActiveDoc.GroundPlane.MaterialInstanceId;
            // An empty id, or an id not found among document materials, falls back to index 0, the
            // default entry when its icon was created.
            int selectedIndex = 0; // Default to first material (Default Material)

            if (currentMatId != Guid.Empty && materialList.Count > 0)
            {
                // The default entry is skipped because its Material is null. Matching is by render
                // material Id against the ground plane's instance id.
                int matIndex = materialList.FindIndex(m => m.Material != null && m.Material.Id == currentMatId);
                if (matIndex >= 0)
                    selectedIndex = matIndex;
            }

            // Setting SelectedIndex on an empty list would be out of range, so it is only set when
            // there is at least one entry.
            if (materialList.Count > 0)
                _materialPicker.SelectedIndex = selectedIndex;
        }
        //----------------------------------------------------------------------------------------
        private void InitializeLayout()
        {
            DynamicLayout layout = new DynamicLayout
            {
                DefaultPadding = C.PADDING,
                DefaultSpacing = new Size(C.SPACING, 0)
            };
            layout.BeginVertical();
            layout.AddRow(
                _onChk,
                null
                );
            layout.EndVertical();
            layout.BeginVertical(new Padding(4,10,4,10));
            layout.AddRow(_radioButtonList);
            layout.AddRow(_materialPicker);
            layout.EndVertical();
            Content = layout;
            
            // Run once so the picker's visibility matches the loaded radio selection before any
            // events are wired.
            OnRadioButtonList_IndexChanged(null, null);
        }
        //----------------------------------------------------------------------------------------
        private void RegisterEvents()
        {
            _onChk.CheckedChanged += OnOnChk_CheckedChanged;
            _radioButtonList.SelectedIndexChanged += OnRadioButtonList_IndexChanged;
            _materialPicker.SelectedIndexChanged += OnMaterialPicker_SelectedIndexChanged;
            _materialPicker.OpenClicked += OnMaterialPicker_OpenClicked;
            _materialPicker.AddClicked += OnMaterialPicker_AddClicked;
        }
        //**--------------------------------------------------------------------------------------------
        private void onOnChk_Enabled(bool b_enable)
        {
            // Enable or disable additional options
            _radioButtonList.Enabled = b_enable;
        }
        //--------------------------------------------------------------------------------------------
        void OnOnChk_CheckedChanged(object p_sender, EventArgs p_e)
        {
            // Update ground plane visibility
            bool isOn = _onChk.Checked.Value;
            onOnChk_Enabled(isOn);

            RhinoDoc.ActiveDoc.GroundPlane.Enabled = isOn;
        }
        //--------------------------------------------------------------------------------------------
        private void OnMaterialPicker_OpenClicked(object p_sender, EventArgs p_e)
        {
            loadPreviewDropDown();
        }
        //--------------------------------------------------------------------------------------------
        private void OnMaterialPicker_AddClicked(object p_sender, EventArgs p_e)
        {
            // Runs the host's Materials command to create a new material. The list only shows it
            // after the next reload on open.
            RhinoApp.RunScript("-_Materials _Create ",false);
        }
        //--------------------------------------------------------------------------------------------
        private void OnRadioButtonList_IndexChanged(object p_sender, EventArgs p_e)
        {
            // Toggle shadow only mode
            var selectedKey = _radioButtonList.SelectedKey;
            // Any key other than the two known ones leaves the ground plane and picker unchanged.
            switch (selectedKey)
            {
                case "shadow":
                    RhinoDoc.ActiveDoc.GroundPlane.ShadowOnly = true;
                    _materialPicker.Visible = false;
                    break;

                case "material":
                    RhinoDoc.ActiveDoc.GroundPlane.ShadowOnly = false;
                    _materialPicker.Visible = true;
                    break;
            }
        }
        //--------------------------------------------------------------------------------------------
        private void OnMaterialPicker_SelectedIndexChanged(object p_sender, EventArgs p_e)
        {
            // Get selected material
            MaterialItem selectedItem = _materialPicker.SelectedValue;

            if (selectedItem == null)
                return;

            Rhino.Render.RenderMaterial selectedMaterial = selectedItem.Material;

            // The default entry clears the ground plane's material assignment instead of pointing
            // it at the panel's in-memory basic material.
            if (selectedMaterial == null)
            {
                // Default material
                RhinoDoc.ActiveDoc.GroundPlane.MaterialInstanceId = Guid.Empty;
            }
            else
            {
                // Custom material
                RhinoDoc.ActiveDoc.GroundPlane.MaterialInstanceId = selectedMaterial.Id;
            }
        }
    }
}
