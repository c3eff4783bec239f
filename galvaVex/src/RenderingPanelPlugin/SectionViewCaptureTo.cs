/*
 * Builds a panel section with two buttons that run Rhino's view-capture commands, one to the
 * clipboard and one to a file. The constructor creates the buttons, lays them out in one row and
 * wires their clicks. Only after that does it hook SizeChanged and set _isInitialized, so resize
 * handling never sees buttons that do not exist yet. When the section narrows below 160 pixels,
 * the buttons drop their text and shrink to icon width.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using ZensaVan.RhinoCommonLib;

namespace galvaVex.RenderingPanelPlugin
{
    public class SectionViewCaptureTo : Section
    {
        private Rhino.UI.LocalizeStringPair _caption;
        public override Rhino.UI.LocalizeStringPair Caption { get { return _caption; } }
        /// <summary>
        /// Blocks re-entry while button text and sizes are being changed; _isInitialized keeps
        /// resize handling off until the constructor has finished.
        /// </summary>
        private bool _isRefreshing = false;
        private bool _isInitialized = false;

        public SectionViewCaptureTo()
        {
            _caption = new Rhino.UI.LocalizeStringPair("ViewCapture To", GL.L.STR("ViewCapture To"));
            InitializeComponents();
            LoadComponentsValue();
            InitializeLayout();
            RegisterEvents();

            SizeChanged += (s, e) => { if (_isInitialized && !_isRefreshing) UpdateResponsiveButtons(); };
            _isInitialized = true;
        }
        
        VectorButton _clipboardBtn;
        VectorButton _fileBtn;

        /// <summary>
        /// Stays null until the first layout decision, so the first call always applies a mode.
        /// After that, the method returns early when the mode is unchanged.
        /// </summary>
        private bool? _lastIconOnly = null;
        private void UpdateResponsiveButtons()
        {
            if (!_isInitialized) return;
            if (_isRefreshing) return;
            if (_clipboardBtn == null || _fileBtn == null) return;

            _isRefreshing = true;
            try
            {
                // A Width of 0, as before layout, counts as wide. For example, Width 120 gives
                // iconOnly true and 32-pixel buttons with no text, while Width 200 gives 85-pixel
                // buttons with labels.
                bool iconOnly = Width > 0 && Width < 160; 
                
                // This return still passes through the finally block, so _isRefreshing is always
                // reset.
                if (_lastIconOnly == iconOnly) return;
                _lastIconOnly = iconOnly;

                _clipboardBtn.Text = iconOnly ? null : GL.L.STR("Clipboard");
                _clipboardBtn.Size = new Size(iconOnly ? 32 : 85, _clipboardBtn.Size.Height);
                
                _fileBtn.Text = iconOnly ? null : GL.L.STR("File");
                _fileBtn.Size = new Size(iconOnly ? 32 : 85, _fileBtn.Size.Height);
            }
            finally
            {
                _isRefreshing = false;
            }
        }

        private void InitializeComponents()
        {
            // Buttons are one pixel taller unless RCL.IsKorean() returns true.
            int buttonHeight = RCL.IsKorean() ? C.CONTROL_HEIGHT : C.CONTROL_HEIGHT + 1;
            _clipboardBtn = new VectorButton()
            {
                Text = GL.L.STR("Clipboard"),
                ToolTip = GL.L.STR("Copy to Clipboard"),

                SvgContent = GL.ReadSvgResource("picture.svg"),
                IconLogicalSize = 16,
                Size = new Size(85, buttonHeight),
            };

            _fileBtn = new VectorButton()
            {
                Text = GL.L.STR("File"),
                ToolTip = GL.L.STR("Save to File"),

                SvgContent = GL.ReadSvgResource("save.svg"),
                IconLogicalSize = 16,
                Size = new Size(85, buttonHeight),
            };
        }

        private void LoadComponentsValue()
        {
        }

        private void InitializeLayout()
        {
            var mainLayout = new DynamicLayout()
            {
                DefaultPadding = C.PADDING,
                DefaultSpacing = new Size(C.SPACING, 0),
            };
            
            mainLayout.BeginVertical();

                mainLayout.AddRow(_clipboardBtn, _fileBtn, null);

            mainLayout.EndVertical();
            Content = mainLayout;
        }

        private void RegisterEvents()
        {
            _clipboardBtn.Click += OnClipboardBtn_Clicked;
            _fileBtn.Click += OnFileBtn_Clicked;
        }

        private void OnClipboardBtn_Clicked(object p_sender, EventArgs p_e)
        {
            // Runs Rhino's capture command as a script without echoing it, and ignores whether it
            // succeeded.
            _ = Rhino.RhinoApp.RunScript("_ViewCaptureToClipboard", false);
        }
        private void OnFileBtn_Clicked(object p_sender, EventArgs p_e)
        {
            _ = Rhino.RhinoApp.RunScript("_ViewCaptureToFile", false);
        }
    }
}
