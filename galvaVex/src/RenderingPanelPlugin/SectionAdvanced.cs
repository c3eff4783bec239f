/*
 * Builds a panel section that lets the user pick a render quality preset or a custom sample count,
 * reading from and writing to the active Rhino document's render settings. The constructor creates
 * the controls, lays them out and wires their handlers, then polls with a timer until a document
 * with an active view exists before loading the stored values once. Preset keys "0" to "3" are
 * cast to AntialiasLevel, while "Custom" sets the UseDocumentSamples flag in
 * RenderSettings.UserDictionary and shows the samples row. A shared flag keeps the handlers from
 * writing back while code itself changes the controls, and typing a sample count switches the
 * dropdown to Custom.
 */
using Eto.Drawing;

using Eto.Forms;

using Rhino;
using Rhino.Display;


using System;

using ZensaVan.EtoCommonLib.Controls;

namespace galvaVex.RenderingPanelPlugin
{
    public class SectionAdvanced : Section
    {
        Rhino.UI.LocalizeStringPair _caption;
        public override Rhino.UI.LocalizeStringPair Caption => _caption;


        DropDown _qualityCb;
        Label _qualityLbl;
        Label _samplesLbl;
        TextBoxInteger _samplesTxt;
        /// <summary>
        /// Set while code changes controls, so the quality handler ignores those programmatic
        /// selection changes instead of treating them as user edits.
        /// </summary>
        private bool _isUpdatingUI = false;


        public SectionAdvanced()
        {
            string captionStr = "Rhino Render Advanced Settings";
            _caption = new Rhino.UI.LocalizeStringPair(captionStr, GL.L.STR(captionStr));

            InitializeComponents();
            InitializeLayout();
            RegisterEvents();

            // Como não é possível presumir a ordem, todos os Panels precisam verificar se o ActiveDoc existe,
            // mesmo na inicialização. A correção é tardia, mas fornece uma solução de contorno temporária.

            // 2. O Workaround: Deixa a inicialização para um momento mais tarde
            Eto.Forms.UITimer initTimer = new Eto.Forms.UITimer();
            initTimer.Interval = 0.1;
            // Runs every 0.1 seconds until the active document and its active view both exist. It
            // then stops and loads the values, so loading happens once and never against a missing
            // document.
            initTimer.Elapsed += (p_sender_, p_e_) =>
            {
                if (Rhino.RhinoDoc.ActiveDoc?.Views?.ActiveView != null)
                {
                    initTimer.Stop();
                    LoadComponentsValue();
                }
            };
            initTimer.Start();
        }

        private void InitializeComponents()
        {
            _qualityLbl = new Label
            {
                Text = GL.L.STR("Quality"),
                HorizontalAlign = Eto.Forms.HorizontalAlign.Center
            };

            _qualityCb = new DropDown { Height = C.CONTROL_HEIGHT };
            // The keys "0" to "3" are parsed back to int in the selection handler and cast
            // straight to AntialiasLevel, so each key must equal the matching enum value.
            _qualityCb.Items.Add(new ListItem { Text = GL.L.STR("Low quality (15 samples)"), Key = "0" });
            _qualityCb.Items.Add(new ListItem { Text = GL.L.STR("Draft quality (50 samples)"), Key = "1" });
            _qualityCb.Items.Add(new ListItem { Text = GL.L.STR("Good quality (500 samples)"), Key = "2" });
            _qualityCb.Items.Add(new ListItem { Text = GL.L.STR("Final quality (1500 samples)"), Key = "3" });
            _qualityCb.Items.Add(new ListItem { Text = GL.L.STR("Custom"), Key = "Custom" });

            _samplesLbl = new Label
            {
                Text = GL.L.STR("Samples"),
                HorizontalAlign = Eto.Forms.HorizontalAlign.Center
            };

            _samplesTxt = new TextBoxInteger
            {
                TextAlignment = Eto.Forms.TextAlignment.Left,
                Height = C.CONTROL_HEIGHT, 
                MaxValue = int.MaxValue
            };
            _samplesTxt.Style = "textbox";
        }

        private void LoadComponentsValue()
        {
            // Raised for the whole load and cleared in the finally block, so selecting items here
            // writes nothing back to the document even if a lookup throws.
            _isUpdatingUI = true;

            try
            {
                // Samples
                int samples;
                RhinoDoc.ActiveDoc.RenderSettings.UserDictionary.TryGetInteger("Samples", out samples);
                _samplesTxt.SetText(samples.ToString());

                // Use Custom Samples
                bool isCustomQuality;
                RhinoDoc.ActiveDoc.RenderSettings.UserDictionary.TryGetBool(
                    "UseDocumentSamples",
                    out isCustomQuality
                );

                // Quality
                if (isCustomQuality)
                {
                    _qualityCb.SelectedKey = "Custom";
                    _samplesLbl.Visible = true;
                    _samplesTxt.Visible = true;
                }
                else
                {
                    AntialiasLevel currentRenderQuality = RhinoDoc.ActiveDoc.RenderSettings.AntialiasLevel;
                    // Maps the enum to a key through its integer value. For example, a level whose
                    // value is 2 selects key "2", the Good quality item.
                    _qualityCb.SelectedKey = ((int)currentRenderQuality).ToString();

                    // When no item has the key, such as an enum value outside 0 to 3, nothing is
                    // selected. The dropdown then falls back to Custom, but the UseDocumentSamples
                    // flag is not written.
                    if (_qualityCb.SelectedIndex == -1)
                    {
                        _qualityCb.SelectedKey = "Custom";
                    }

                    bool isCustom = _qualityCb.SelectedKey == "Custom";
                    _samplesLbl.Visible = isCustom;
                    _samplesTxt.Visible = isCustom;
                }
            }
            finally
            {
                _isUpdatingUI = false;
            }
        }

        private void InitializeLayout()
        {
            var dynamicLayout = new DynamicLayout
            {
                DefaultPadding = C.PADDING,
                DefaultSpacing = new Size(C.SPACING, 4)
            };

            dynamicLayout.BeginVertical();

            // The trailing null adds an empty cell after the control, so the label and control
            // keep their natural widths.
            dynamicLayout.AddRow(_qualityLbl, _qualityCb, null);
            dynamicLayout.AddRow(_samplesLbl, _samplesTxt, null);

            dynamicLayout.EndVertical();

            Content = dynamicLayout;
        }

        private void RegisterEvents()
        {
            _qualityCb.SelectedIndexChanged += OnQualityCb_SelectedIndexChanged;
            _samplesTxt.UserTextChanged += OnSamplesTxt_UserTextChanged;
        }

        private void OnQualityCb_SelectedIndexChanged(object p_sender, EventArgs p_e)
        {
            if (_isUpdatingUI) return;

            string selectionKey = _qualityCb.SelectedKey;

            if (selectionKey == "Custom")
            {
                // The samples row is shown only for Custom, so its visibility always follows the
                // selected key.
                RhinoDoc.ActiveDoc.RenderSettings.UserDictionary.Set("UseDocumentSamples", true);
                _samplesLbl.Visible = true;
                _samplesTxt.Visible = true;
            }
            else
            {
                RhinoDoc.ActiveDoc.RenderSettings.UserDictionary.Set("UseDocumentSamples", false);
                _samplesLbl.Visible = false;
                _samplesTxt.Visible = false;

                if (int.TryParse(selectionKey, out int qualityIndex))
                {
                    // Only numeric keys reach this branch, so the integer cast never sees
                    // "Custom".
                    RhinoDoc.ActiveDoc.RenderSettings.AntialiasLevel = (AntialiasLevel)qualityIndex;

                    // These counts match the numbers in the item texts and only update the textbox
                    // display.
                    if (qualityIndex == 0)
                        _samplesTxt.SetText("15");
                    else if (qualityIndex == 1)
                        _samplesTxt.SetText("50");
                    else if (qualityIndex == 2)
                        _samplesTxt.SetText("500");
                    else if (qualityIndex == 3)
                        _samplesTxt.SetText("1500");
                }
            }
        }

        private void OnSamplesTxt_UserTextChanged(object p_sender, EventArgs p_e)
        {
            int samples;
            int.TryParse(
                _samplesTxt.Text,
                out samples
            );
            
            // Stored on every text change, before the flag check. Text that does not parse is
            // stored as 0, because int.TryParse sets its out value to 0 on failure.
            RhinoDoc.ActiveDoc.RenderSettings.UserDictionary.Set("Samples", samples);

            // A user edit while a preset is selected switches the selection to Custom. The flag
            // stops the quality handler from reacting to this switch, so UseDocumentSamples is set
            // directly in the next lines.
            if (!_isUpdatingUI && _qualityCb.SelectedKey != "Custom")
            {
                _isUpdatingUI = true;
                _qualityCb.SelectedKey = "Custom";
                RhinoDoc.ActiveDoc.RenderSettings.UserDictionary.Set("UseDocumentSamples", true);
                _samplesLbl.Visible = true;
                _samplesTxt.Visible = true;
                _isUpdatingUI = false;
            }
        }
    }
}
