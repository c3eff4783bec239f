/*
 * Builds the docked rendering panel: a fixed display-mode section at the top and, below it, a
 * scrollable stack of sections, each wrapped in an expander with a bold caption. Section instances
 * are created first and then laid out, so the layout step only wraps existing controls. If
 * building a section's expander throws, that section is skipped and the others still appear.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Color = Eto.Drawing.Color;

#nullable enable
namespace galvaVex.RenderingPanelPlugin
{
    /// <summary>
    /// The GUID attribute gives the type the identity that PanelId returns, which the command uses
    /// to check, open and close the panel.
    /// </summary>
    [Guid("2A3EBE70-0D4F-4EEF-AE86-A28072FEEE8A")]
    public class RenderingPanel : Panel
    {
        private SectionDisplayMode? _displayModeSection;
        private readonly List<Section> _sections = new();

        public static Guid PanelId => typeof(RenderingPanel).GUID;

        /// <summary>
        /// Order matters here, because InitializeLayout reads the sections that
        /// InitializeComponents creates.
        /// </summary>
        public RenderingPanel(uint n_documentRuntimeSerialNumber)
        {
            Styling();
            InitializeComponents();
            InitializeLayout();
        }

        private void Styling()
        {
            // Registers a global Eto style named "textbox". Any TextBox whose Style is set to that
            // name is drawn without a border.
            Eto.Style.Add<TextBox>("textbox", box => { box.ShowBorder = false; });
        }

        private void InitializeComponents()
        {
            // Sections appear in the panel in this insertion order.
            _sections.Add(new SectionBackground());
            _sections.Add(new SectionLighting());
            _sections.Add(new SectionGroundPlane());
            _sections.Add(new SectionDithering());
            _sections.Add(new SectionShadow());
            _sections.Add(new SectionAdvanced());
            _sections.Add(new SectionViewCaptureTo());

            // Kept apart from _sections, so it sits above the scroll area instead of scrolling
            // with the rest.
            _displayModeSection = new SectionDisplayMode();
        }

        private void InitializeLayout()
        {
            // 스크롤 가능한 섹션들을 확장되도록 하는 레이아웃
            var outerLayout = new DynamicLayout
            {
                Spacing = new Size(0, 2),
                Padding = new Padding(0)
            };

            foreach (Section section in _sections)
            {
                try
                {
                    outerLayout.AddRow(CreateExpander(section));
                }
                catch (Exception)
                {
                }
            }

            // A null row takes up the leftover height, so the expanders stay packed at the top
            // when they do not fill the view.
            outerLayout.AddRow(null);

            // ExpandContentWidth stretches the sections to the viewport width, so content scrolls
            // only vertically.
            Scrollable scrollable = new Scrollable
            {
                Content = outerLayout,
                Border = BorderType.None,
                ExpandContentWidth = true
            };

            DynamicLayout parentLayout = new DynamicLayout
            {
                Spacing = new Size(0, 2),
                Padding = new Padding(0)
            };
            parentLayout.AddRow(_displayModeSection);
            parentLayout.AddRow(scrollable);

            Content = parentLayout;
        }

        /// <summary>
        /// Wraps a section in an expander that starts open, with the section's localized caption in
        /// the header and 10 pixels of space below the content.
        /// </summary>
        private Control CreateExpander(Section section)
        {
            // Wrap is turned off, so a long caption stays on one line.
            Label caption = new Label
            {
                Text = section.Caption.Local,
                Font = new Font(FontFamilies.Sans, 8.5f, FontStyle.Bold),
                VerticalAlignment = VerticalAlignment.Center,
                Wrap = WrapMode.None
            };

            // Label은 Control을 상속받았으므로 StackLayout의 Items에 바로 추가할 수 있습니다.
            StackLayout headerLayout = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                Padding = new Padding(4, 2, 4, 0),
                Items = { caption } // Label 객체를 바로 추가
            };

            Panel contentPanel = new Panel
            {
                Padding = new Padding(0, 0, 0, 10), // 하단 여백
                Content = section
            };

            Expander result = new Expander
            {
                Header = headerLayout,
                Content = contentPanel,
                Expanded = true
            };

            return result;
        }
    }
}
