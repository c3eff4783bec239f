using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using ZensaVan;
using ZensaVan.EtoCommonLib.Controls;

namespace galvaVex.RenderingPanelPlugin
{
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
}
