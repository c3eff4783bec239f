/*
 * Shows and edits the shadow settings of the display mode found by the name "Rendered", as one
 * section of a Rhino panel. The constructor builds the controls, lays them out and hooks their
 * events, then polls with a short UITimer until a document has an active view, and only then reads
 * the current settings into the controls. Each slider's user-change handler casts the slider value
 * to int and passes it to a matching Set method. That method looks the mode up again, writes one
 * attribute, commits it with UpdateDisplayMode and refreshes the title label. Every Get and Set
 * method returns without effect when no mode named "Rendered" is found.
 */
#pragma warning disable CS8618
#pragma warning disable IDE1006

using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.UI;
using System;
using ZensaVan.RhinoCommonLib;
using GL = galvaVex.RenderingPanelPlugin.GL;


#region USINGS

using SliderPlus = ZensaVan.EtoCommonLib.Controls.SliderPlus;

#endregion


namespace galvaVex.RenderingPanelPlugin
{
    public class SectionShadow : Section
    {
        /// <summary>
        /// Built in the constructor from the English key "Shadow" and the text GL.L.STR returns for
        /// it.
        /// </summary>
        public override LocalizeStringPair Caption => _caption;
        private LocalizeStringPair _caption;


        private bool _isRefreshing = false;
        private bool _isInitialized = false;


        /// <summary>
        /// Each setting below is a group of four controls: a title label, a left end label, a
        /// slider and a right end label. The title label's text is rewritten with the current value
        /// whenever that setting is read or written.
        /// </summary>
        private Label   _videoMemoryUsageLbl;
        private Label   _videoMemoryUsage_Min_Lbl;
        private CustomSlider  _videoMemoryUsageSldr;
        private Label   _videoMemoryUsage_Max_Lbl;


        private Label   _skylightShadowQualityLbl;
        private Label   _skylightShadowQuality_Lowest_Lbl;
        private CustomSlider  _skylightShadowQualitySldr;
        private Label   _skylightShadowQuality_Hightest_Lbl;


        private Label   _softEdgeQualityLbl;
        private Label   _softEdgeQuality_NoneFaster_Lbl;
        private CustomSlider  _softEdgeQualitySldr;
        private Label   _softEdgeQuality_SofterSlower_Lbl;


        private Label   _edgeBlurLbl;
        private Label   _edgeBlur_None_Lbl;
        private CustomSlider  _edgeBlurSldr;
        private Label   _edgeBlur_Max_Lbl;


        private Label   _selfShadowArtifactsLbl;
        private Label   _selfShadowArtifacts_Much_Lbl;
        private CustomSlider  _selfShadowArtifactsSldr;
        private Label   _selfShadowArtifacts_Little_Lbl;


        private Label   _transparentObjectsLbl;
        private Label   _transparentObjects_NeverCast_Lbl;
        private CustomSlider  _transparentObjectsSldr;
        private Label   _transparentObjects_AlwaysCast_Lbl;


        /// <summary>
        /// The button carries no text; its BackgroundColor holds the last shadow color read or
        /// applied, and the click handler uses it as the color to restore.
        /// </summary>
        private Label   _shadowColorLbl;
        private Button  _shadowColorBtn;

        private Label   _shadowIntensityLbl;
        private CustomSlider  _shadowIntensitySldr;
        private Label   _shadowIntensity_Percent_Lbl;



        /// <summary>
        /// Fixed widths for the end labels, chosen by RCL.IsKorean() and smaller in that case.
        /// Because every group uses the same two widths and only the slider stretches, the sliders
        /// of all groups start and end at the same x positions.
        /// </summary>
        private readonly int SIDE_LABEL_WIDTH_left  = RCL.IsKorean() ? 30 : 40;
        private readonly int SIDE_LABEL_WIDTH_right = RCL.IsKorean() ? 36 : 46;

        /// <summary>
        /// The controls must exist before InitializeLayout places them and before RegisterEvents
        /// subscribes to them, so the three calls keep this order. Reading the values is deferred
        /// to the timer below.
        /// </summary>
        public SectionShadow()
        {
            string caption  = "Shadow";
            _caption        = new LocalizeStringPair(caption, GL.L.STR(caption));

            SliderPlus.ReadyUser = false;

            InitializeComponents();
            InitializeLayout();
            RegisterEvents();

            // Polls every 0.1 s. The ?. treats a missing active document the same as one with no
            // active view, so loading waits in both cases. The timer stops itself right before the
            // one successful load, so the controls are filled once. After that, this class does
            // not read the display mode again on its own.
            var delayTimer = new UITimer { Interval = 0.1 };
            delayTimer.Elapsed += (p_sender_, p_e) =>
            {
                if (RhinoDoc.ActiveDoc?.Views.ActiveView != null)
                {
                    delayTimer.Stop();
                    this.LoadComponentsValue();
                }
            };
            delayTimer.Start();
        }



        private void InitializeComponents()
        {
            // The value passed with the key here does not last: GetVideoMemoryUsage rewrites this
            // text through SetVideoMemoryLabel with the size derived from the stored value.
            _videoMemoryUsageLbl = new Label
            {
                Text                    = GL.L.STR("Video Memory / Shadow Size", 1),
                HorizontalAlign         = HorizontalAlign.Center,
                VerticalAlign           = VerticalAlign.Bottom,
            };
            _videoMemoryUsage_Min_Lbl = new Label
            {
                Text                    = GL.L.STR("Min"),
                Width                   = SIDE_LABEL_WIDTH_left,
                HorizontalAlign         = HorizontalAlign.Left,
            };
            // 16448 is 257 × 64, so the range spans 1 to 257 steps of 64. SetVideoMemoryLabel
            // divides by 64 and squares the result.
            _videoMemoryUsageSldr = new CustomSlider
            {
                MinValue                = 64,
                MaxValue                = 16448,
                Increment               = 64,
                Height                  = C.CONTROL_HEIGHT,
            };
            _videoMemoryUsage_Max_Lbl = new Label
            {
                Text                    = GL.L.STR("Max"),
                Width                   = SIDE_LABEL_WIDTH_right,
                HorizontalAlign         = HorizontalAlign.Right,
            };



            _skylightShadowQualityLbl = new Label
            {
                Text                    = GL.L.STR("Skylight shadow quality", 0),
                HorizontalAlign         = HorizontalAlign.Center,
                VerticalAlign           = VerticalAlign.Bottom,
            };
            _skylightShadowQuality_Lowest_Lbl = new Label
            {
                Text                    = GL.L.STR("Lowest"),
                Width                   = SIDE_LABEL_WIDTH_left,
                HorizontalAlign         = HorizontalAlign.Left,
            };
            // Range 0 to 8, written directly to SkylightShadowQuality with no scaling.
            _skylightShadowQualitySldr = new CustomSlider
            {
                MinValue                = 0,
                MaxValue                = 8,
                Increment               = 1,
                Height                  = C.CONTROL_HEIGHT,
            };
            _skylightShadowQuality_Hightest_Lbl = new Label
            {
                Text                    = GL.L.STR("Highest"),
                Width                   = SIDE_LABEL_WIDTH_right,
                HorizontalAlign         = HorizontalAlign.Right,
            };



            _softEdgeQualityLbl = new Label
            {
                Text                    = GL.L.STR("Soft Edge Quality / Speed", 0),
                HorizontalAlign         = HorizontalAlign.Center,
                VerticalAlign           = VerticalAlign.Bottom,
            };
            _softEdgeQuality_NoneFaster_Lbl = new Label
            {
                Text                    = GL.L.STR("None"),
                Width                   = SIDE_LABEL_WIDTH_left,
                HorizontalAlign         = HorizontalAlign.Left,
            };
            // Range 0 to 12, written directly to ShadowSoftEdgeQuality.
            _softEdgeQualitySldr = new CustomSlider
            {
                MinValue                = 0,
                MaxValue                = 12,
                Increment               = 1,
                Height                  = C.CONTROL_HEIGHT,
            };
            _softEdgeQuality_SofterSlower_Lbl = new Label
            {
                Text                    = GL.L.STR("Softer"),
                Width                   = SIDE_LABEL_WIDTH_right,
                HorizontalAlign         = HorizontalAlign.Right,
            };


            _edgeBlurLbl = new Label
            {
                Text                    = GL.L.STR("Edge Blurring", 0),
                HorizontalAlign         = HorizontalAlign.Center,
                VerticalAlign           = VerticalAlign.Bottom,
            };
            _edgeBlur_None_Lbl = new Label
            {
                Text                    = GL.L.STR("None"),
                Width                   = SIDE_LABEL_WIDTH_left,
                HorizontalAlign         = HorizontalAlign.Left,
            };
            // Unlike the other sliders, this range starts at 1, so the lowest edge blur that can
            // be chosen here is 1.
            _edgeBlurSldr = new CustomSlider
            {
                MinValue                = 1,
                MaxValue                = 16,
                Increment               = 1,
                Height                  = C.CONTROL_HEIGHT,
            };
            _edgeBlur_Max_Lbl = new Label
            {
                Text                    = GL.L.STR("Max"),
                Width                   = SIDE_LABEL_WIDTH_right,
                HorizontalAlign         = HorizontalAlign.Right,
            };


            _selfShadowArtifactsLbl = new Label
            {
                Text                    = GL.L.STR("Self Shadowing Artifacts", 0),
                HorizontalAlign         = HorizontalAlign.Center,
                VerticalAlign           = VerticalAlign.Bottom,
            };
            _selfShadowArtifacts_Much_Lbl = new Label
            {
                Text                    = GL.L.STR("Much"),
                Width                   = SIDE_LABEL_WIDTH_left,
                HorizontalAlign         = HorizontalAlign.Left,
            };
            // Range 0 to 50, written directly to ShadowBiasX. The end labels read "Much" at 0 and
            // "Little" at 50, so a higher value is presented as fewer artifacts.
            _selfShadowArtifactsSldr = new CustomSlider
            {
                MinValue                = 0,
                MaxValue                = 50,
                Increment               = 1,
                Height                  = C.CONTROL_HEIGHT,
            };
            _selfShadowArtifacts_Little_Lbl = new Label
            {
                Text                    = GL.L.STR("Little"),
                Width                   = SIDE_LABEL_WIDTH_right,
                HorizontalAlign         = HorizontalAlign.Right,
            };


            _transparentObjectsLbl = new Label
            {
                Text                    = GL.L.STR("Transparent objects", 0),
                HorizontalAlign         = HorizontalAlign.Center,
                VerticalAlign           = VerticalAlign.Bottom,
            };
            _transparentObjects_NeverCast_Lbl = new Label
            {
                Text                    = GL.L.STR("Never"),
                Width                   = SIDE_LABEL_WIDTH_left,
                HorizontalAlign         = HorizontalAlign.Left,
            };
            // Range 0 to 100 with a "%" suffix, written directly to ShadowTransparencyTolerance.
            _transparentObjectsSldr = new CustomSlider
            {
                MinValue                = 0,
                MaxValue                = 100,
                Increment               = 1,
                Height                  = C.CONTROL_HEIGHT,
                Suffix                  = "%"
            };
            _transparentObjects_AlwaysCast_Lbl = new Label
            {
                Text                    = GL.L.STR("Always"),
                Width                   = SIDE_LABEL_WIDTH_right,
                HorizontalAlign         = HorizontalAlign.Right,
            };



            _shadowColorLbl = new Label
            {
                Text = GL.L.STR("Shadow Color"),
                HorizontalAlign = HorizontalAlign.Left,
                VerticalAlign   = VerticalAlign.Bottom,
            };
            _shadowColorBtn = new Button
            {
                Height = C.CONTROL_HEIGHT,
            };


            _shadowIntensityLbl = new Label
            {
                Text            = GL.L.STR("Shadow Intensity"),
                HorizontalAlign = HorizontalAlign.Center,
                VerticalAlign   = VerticalAlign.Bottom,
            };
            // Range 0 to 100, written to ShadowIntensity. Unlike the other settings, this value is
            // never echoed into its title label.
            _shadowIntensitySldr = new CustomSlider
            {
                MinValue    = 0,
                MaxValue    = 100,
                Increment   = 1,
                Height      = C.CONTROL_HEIGHT,
                Suffix      = "%"
            };
            _shadowIntensity_Percent_Lbl = new Label
            {
                Text            = "%",
                HorizontalAlign = HorizontalAlign.Left,
            };
        }

        /// <summary>
        /// Each getter does its own lookup and null check and touches only its own controls. The
        /// calls are therefore independent, and if the mode is missing the controls keep the values
        /// set in InitializeComponents.
        /// </summary>
        private void LoadComponentsValue()
        {
            this.GetVideoMemoryUsage();
            this.GetSkylightShadowQuality();
            this.GetShadowSoftEdgeQuality();
            this.GetShadowEdgeBlur();
            this.GetSelfShadowArtifacts();
            this.GetShadowTransparencyTolerance();
            this.GetShadowColor();
            this.GetShadowIntensity();
        }

        private void InitializeLayout()
        {
            // Builds one group: the title in small grey text, left-aligned, above a row holding
            // the left label, the slider and the right label, with the stack stretched to the full
            // width.
            StackLayout MakeSliderGroup(
                Label titleLbl,
                Label leftLbl, CustomSlider slider, Label rightLbl)
            {
                // Overrides the font and colour of each title label passed in, so the six slider
                // groups get the same caption style. The shadow color and intensity labels are not
                // styled this way.
                titleLbl.Font = new Font(FontFamilies.Sans, 7.5f, FontStyle.None, FontDecoration.None);
                titleLbl.TextColor = Color.FromGrayscale(0.4f);

                var sliderBox = new DynamicLayout { DefaultSpacing = new Size(C.SPACING, 0) };
                sliderBox.BeginHorizontal();
                // Only the slider gets xscale: true, so extra width goes to it and the end labels
                // keep their fixed widths.
                sliderBox.Add(leftLbl , xscale: false);
                sliderBox.Add(slider  , xscale: true);
                sliderBox.Add(rightLbl, xscale: false);
                sliderBox.EndHorizontal();

                return new StackLayout
                {
                    Orientation = Orientation.Vertical,
                    Spacing = 3,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    Items = { new StackLayoutItem(titleLbl, HorizontalAlignment.Left), sliderBox }
                };

            }


            // The outer column: one row per group, 10 px apart vertically, with padding taken from
            // C.PADDING.
            var layoutV = new DynamicLayout { DefaultPadding = C.PADDING, DefaultSpacing = new Size(0, 10) };





            layoutV.AddRow(MakeSliderGroup(
                _videoMemoryUsageLbl,
                _videoMemoryUsage_Min_Lbl, _videoMemoryUsageSldr, _videoMemoryUsage_Max_Lbl));



            layoutV.AddRow(MakeSliderGroup(
                _skylightShadowQualityLbl,
                _skylightShadowQuality_Lowest_Lbl, _skylightShadowQualitySldr, _skylightShadowQuality_Hightest_Lbl));



            layoutV.AddRow(MakeSliderGroup(
                _softEdgeQualityLbl,
                _softEdgeQuality_NoneFaster_Lbl, _softEdgeQualitySldr, _softEdgeQuality_SofterSlower_Lbl));



            layoutV.AddRow(MakeSliderGroup(
                _edgeBlurLbl,
                _edgeBlur_None_Lbl, _edgeBlurSldr, _edgeBlur_Max_Lbl));



            layoutV.AddRow(MakeSliderGroup(
                _selfShadowArtifactsLbl,
                _selfShadowArtifacts_Much_Lbl, _selfShadowArtifactsSldr, _selfShadowArtifacts_Little_Lbl));



            layoutV.AddRow(MakeSliderGroup(
                _transparentObjectsLbl,
                _transparentObjects_NeverCast_Lbl, _transparentObjectsSldr, _transparentObjects_AlwaysCast_Lbl));


            // The last block forms a two-column grid, 15 px between columns and 5 px between rows.
            // The first row holds the two labels and the second the button and slider, so each
            // label sits above its control.
            var shadowColorShadowIntensityLayout = new DynamicLayout { DefaultSpacing = new Size(15, 5) };

            shadowColorShadowIntensityLayout.AddRow(_shadowColorLbl, _shadowIntensityLbl);

            // The slider is wrapped in its own horizontal layout with xscale so it stretches to
            // fill its grid cell.
            var shadowIntensitySliderLayout = new DynamicLayout();
            shadowIntensitySliderLayout.BeginHorizontal();

            shadowIntensitySliderLayout.Add(_shadowIntensitySldr, xscale: true);
            shadowIntensitySliderLayout.EndHorizontal();

            shadowColorShadowIntensityLayout.AddRow(
                _shadowColorBtn, shadowIntensitySliderLayout);

            layoutV.AddRow(shadowColorShadowIntensityLayout);

            this.Content = layoutV;
        }




        /// <summary>
        /// Slider handlers are attached to UserValueChanged, while the Get methods set Value
        /// directly. The color button uses Click.
        /// </summary>
        private void RegisterEvents()
        {
            _videoMemoryUsageSldr.UserValueChanged                  += this.OnVideoMemoryUsageSldr_UserValueChanged;
            _skylightShadowQualitySldr.UserValueChanged             += this.OnSkylightShadowQualitySldr_UserValueChanged;
            _softEdgeQualitySldr.UserValueChanged                   += this.OnSoftEdgeQualitySldr_UserValueChanged;
            _edgeBlurSldr.UserValueChanged                          += this.OnEdgeBlurSldr_UserValueChanged;
            _selfShadowArtifactsSldr.UserValueChanged               += this.OnSelfShadowArtifactsSldr_UserValueChanged;
            _transparentObjectsSldr.UserValueChanged                += this.OnTransparentObjectsSldr_UserValueChanged;
            _shadowColorBtn.Click                                   += this.OnShadowColorBtn_Clicked;
            _shadowIntensitySldr.UserValueChanged                   += this.OnShadowIntensitySldr_UserValueChanged;
        }

        /// <summary>
        /// The cast to int drops any fractional part of the slider value before SetVideoMemoryUsage
        /// stores it and updates the label.
        /// </summary>
        private void OnVideoMemoryUsageSldr_UserValueChanged(
            object? p_sender, EventArgs p_e)
        {
            int value = (int)_videoMemoryUsageSldr.Value;
            this.SetVideoMemoryUsage(value);
        }

        private void OnSkylightShadowQualitySldr_UserValueChanged(
            object? p_sender, EventArgs p_e)
        {
            int value = (int)_skylightShadowQualitySldr.Value;
            this.SetSkylightShadowQuality(value);
        }

        private void OnSoftEdgeQualitySldr_UserValueChanged(
            object? p_sender, EventArgs p_e)
        {
            int value = (int)_softEdgeQualitySldr.Value;
            this.SetShadowSoftEdgeQuality(value);
        }

        private void OnEdgeBlurSldr_UserValueChanged(
            object? p_sender, EventArgs p_e)
        {
            int value = (int)_edgeBlurSldr.Value;
            this.SetShadowEdgeBlur(value);
        }

        private void OnSelfShadowArtifactsSldr_UserValueChanged(
            object? p_sender, EventArgs p_e)
        {
            int value = (int)_selfShadowArtifactsSldr.Value;
            this.SetSelfShadowArtifacts(value);
        }

        private void OnTransparentObjectsSldr_UserValueChanged(
            object? p_sender, EventArgs p_e)
        {
            int value = (int)_transparentObjectsSldr.Value;
            this.SetShadowTransparencyTolerance(value);
        }

        /// <summary>
        /// The current color is read from the button, which GetShadowColor and SetShadowColor keep
        /// equal to the last value written. Each ColorChanged event writes the new color to the
        /// display mode at once, so the viewport previews it live. If the dialog does not return
        /// Ok, the original color is written back. On Ok nothing more is written, so the last color
        /// applied through ColorChanged remains.
        /// </summary>
        private void OnShadowColorBtn_Clicked(
            object? p_sender, EventArgs p_e)
        {
            var originColor = _shadowColorBtn.BackgroundColor;

            var dlg = new ColorDialog();
            dlg.Color = originColor;
            dlg.ColorChanged += (s, ev) =>
            {
                this.SetShadowColor(dlg.Color);
            };
            if (dlg.ShowDialog(this) != DialogResult.Ok)
            {
                this.SetShadowColor(originColor);
            }
        }

        private void OnShadowIntensitySldr_UserValueChanged(
            object? p_sender, EventArgs p_e)
        {
            int value = (int)_shadowIntensitySldr.Value;
            this.SetShadowIntensity(value);
        }









        /// <summary>
        /// Copies ShadowMemoryUsage into the slider, then formats the size label from the same
        /// value.
        /// </summary>
        private void GetVideoMemoryUsage()
        {
            // The mode is looked up by name on every call and not kept in a field. A null result
            // means no mode of that name exists, and the method leaves the controls unchanged.
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            int usage = selectedDesc.DisplayAttributes.ShadowMemoryUsage;


            _videoMemoryUsageSldr.Value         = usage;

            this.SetVideoMemoryLabel(usage);
        }

        /// <summary>
        /// Writes the value into the description's attributes and then calls UpdateDisplayMode.
        /// That call commits the modified description back to Rhino's display mode list, which the
        /// viewport uses. The label is refreshed only after the write, and only if the mode was
        /// found.
        /// </summary>
        private void SetVideoMemoryUsage(int n_value)
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            selectedDesc.DisplayAttributes.ShadowMemoryUsage = n_value;

            DisplayModeDescription.UpdateDisplayMode(selectedDesc);


            this.SetVideoMemoryLabel(n_value);
        }

        /// <summary>
        /// Turns the slider value into a size string. The value is split into steps of 64; the step
        /// count is squared and multiplied by 16, giving a count in K. Integer division is used
        /// throughout, so each unit conversion truncates. For 64: 1 step, 16 × 1 = 16, giving
        /// "16K". For 512: 8 steps, 16 × 64 = 1024, which is not below 1024, so 1024 / 1024 = 1
        /// gives "1M". For 4096: 64 steps, 65536 / 1024 = 64, giving "64M". For 16448: 257 steps,
        /// 16 × 66049 = 1056784, then /1024 = 1032, which is at least 1024, so 1032 / 1024 = 1
        /// gives "1G". A value below 64 gives 0 steps and "0K".
        /// </summary>
        private void SetVideoMemoryLabel(int p_value)
        {
            string videoMemorySize;
            int baseMem = 16 * (p_value / 64) * (p_value / 64);
            if (baseMem < 1024)
                videoMemorySize = $"{baseMem}K";
            else
            {
                int mem = baseMem / 1024;
                if (mem < 1024)
                    videoMemorySize = $"{mem}M";
                else
                {
                    int mem2 = mem / 1024;
                    videoMemorySize = $"{mem2}G";
                }
            }

            // Passes the formatted size in place of the number used when the label was created.
            _videoMemoryUsageLbl.Text  = GL.L.STR("Video Memory / Shadow Size" , videoMemorySize);
        }

        /// <summary>
        /// Updates the title label and the slider from SkylightShadowQuality. Both show the same
        /// integer.
        /// </summary>
        private void GetSkylightShadowQuality()
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            int quality = selectedDesc.DisplayAttributes.SkylightShadowQuality;
            _skylightShadowQualityLbl.Text      = GL.L.STR("Skylight shadow quality", quality);
            _skylightShadowQualitySldr.Value    = quality;
        }

        /// <summary>
        /// Writes the quality and commits it. The label then repeats the value; the slider already
        /// shows it because the user moved it.
        /// </summary>
        private void SetSkylightShadowQuality(int n_value)
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            selectedDesc.DisplayAttributes.SkylightShadowQuality = n_value;

            DisplayModeDescription.UpdateDisplayMode(selectedDesc);
            _skylightShadowQualityLbl.Text      = GL.L.STR("Skylight shadow quality", n_value);
        }

        /// <summary>
        /// Same pattern as the skylight getter, reading ShadowSoftEdgeQuality.
        /// </summary>
        private void GetShadowSoftEdgeQuality()
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            int quality = selectedDesc.DisplayAttributes.ShadowSoftEdgeQuality;
            _softEdgeQualityLbl.Text            = GL.L.STR("Soft Edge Quality / Speed", quality);
            _softEdgeQualitySldr.Value          = quality;
        }

        /// <summary>
        /// Writes, commits and relabels ShadowSoftEdgeQuality. The value arrives truncated to an
        /// integer by the handler.
        /// </summary>
        private void SetShadowSoftEdgeQuality(int n_value)
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            selectedDesc.DisplayAttributes.ShadowSoftEdgeQuality = n_value;

            DisplayModeDescription.UpdateDisplayMode(selectedDesc);
            _softEdgeQualityLbl.Text            = GL.L.STR("Soft Edge Quality / Speed", n_value);
        }


        private void GetShadowEdgeBlur()
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            // The explicit cast drops any fractional part of ShadowEdgeBlur, so the label and
            // slider show only the whole-number part.
            int usage = (int)selectedDesc.DisplayAttributes.ShadowEdgeBlur;
            _edgeBlurLbl.Text                   = GL.L.STR("Edge Blurring", usage);
            _edgeBlurSldr.Value                 = usage;
        }

        /// <summary>
        /// Writes an integer edge blur. Given the slider's range, it lies between 1 and 16.
        /// </summary>
        private void SetShadowEdgeBlur(int n_value)
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            selectedDesc.DisplayAttributes.ShadowEdgeBlur = n_value;

            DisplayModeDescription.UpdateDisplayMode(selectedDesc);
            _edgeBlurLbl.Text                   = GL.L.STR("Edge Blurring", n_value);
        }



        private void GetSelfShadowArtifacts()
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            // ShadowBiasX is cast to int here, so any fractional part is dropped before it reaches
            // the label and slider.
            int value = (int)selectedDesc.DisplayAttributes.ShadowBiasX;
            _selfShadowArtifactsLbl.Text        = GL.L.STR("Self Shadowing Artifacts", value);
            _selfShadowArtifactsSldr.Value      = value;
        }

        /// <summary>
        /// Only ShadowBiasX is written. The value is a whole number from 0 to 50, as the slider
        /// supplies it.
        /// </summary>
        private void SetSelfShadowArtifacts(int n_value)
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            selectedDesc.DisplayAttributes.ShadowBiasX = n_value;

            DisplayModeDescription.UpdateDisplayMode(selectedDesc);
            _selfShadowArtifactsLbl.Text        = GL.L.STR("Self Shadowing Artifacts", n_value);
        }


        /// <summary>
        /// ShadowTransparencyTolerance is read without a cast and shown on the label and the 0 to
        /// 100 slider.
        /// </summary>
        private void GetShadowTransparencyTolerance()
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            int tol = selectedDesc.DisplayAttributes.ShadowTransparencyTolerance;
            _transparentObjectsLbl.Text         = GL.L.STR("Transparent objects", tol);
            _transparentObjectsSldr.Value       = tol;
        }

        /// <summary>
        /// Writes the tolerance, commits it with UpdateDisplayMode and repeats the value on the
        /// title label.
        /// </summary>
        private void SetShadowTransparencyTolerance(int n_value)
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            selectedDesc.DisplayAttributes.ShadowTransparencyTolerance = n_value;
            DisplayModeDescription.UpdateDisplayMode(selectedDesc);
            _transparentObjectsLbl.Text         = GL.L.STR("Transparent objects", n_value);
        }


        private void GetShadowColor()
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            // ToEto converts the stored System.Drawing color into the Eto color the button can
            // display.
            _shadowColorBtn.BackgroundColor     = selectedDesc.DisplayAttributes.ShadowColor.ToEto();
        }

        /// <summary>
        /// Converts the Eto color back with ToSystemDrawing before storing it. The button
        /// background is updated only after a successful write, so it keeps matching the stored
        /// color that the click handler later restores.
        /// </summary>
        private void SetShadowColor(Color p_color)
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            selectedDesc.DisplayAttributes.ShadowColor = p_color.ToSystemDrawing();
            DisplayModeDescription.UpdateDisplayMode(selectedDesc);

            _shadowColorBtn.BackgroundColor     = p_color;
        }

        private void GetShadowIntensity()
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            // Only the slider is updated here; the title label keeps its fixed text.
            int intens = selectedDesc.DisplayAttributes.ShadowIntensity;
            _shadowIntensitySldr.Value          = intens;

        }

        /// <summary>
        /// Writes and commits ShadowIntensity, and leaves every label as it is.
        /// </summary>
        private void SetShadowIntensity(int n_value)
        {
            DisplayModeDescription? selectedDesc = DisplayModeDescription.FindByName("Rendered");
            if (selectedDesc == null)
                return;

            selectedDesc.DisplayAttributes.ShadowIntensity = n_value;
            DisplayModeDescription.UpdateDisplayMode(selectedDesc);
        }
    }
}
