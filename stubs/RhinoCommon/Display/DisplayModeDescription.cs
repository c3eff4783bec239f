// Stand-in for RhinoCommon's Rhino.Display.DisplayModeDescription and DisplayPipelineAttributes: only the members this project calls.
// The application holds a few plain modes (Wireframe, Shaded, Rendered, Ghosted, X-Ray, Technical, Artistic, Pen, Arctic);
// lookups hand out copies and UpdateDisplayMode writes a copy's attributes back, as Rhino does.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Rhino.Display
{
    public class DisplayModeDescription
    {
        public static readonly Guid WireframeId = new Guid("3b6d0b1c-5f2e-4a43-9d1a-0a1f9e6d0001");
        public static readonly Guid ShadedId = new Guid("3b6d0b1c-5f2e-4a43-9d1a-0a1f9e6d0002");
        public static readonly Guid RenderedId = new Guid("3b6d0b1c-5f2e-4a43-9d1a-0a1f9e6d0003");
        public static readonly Guid GhostedId = new Guid("3b6d0b1c-5f2e-4a43-9d1a-0a1f9e6d0004");
        public static readonly Guid XRayId = new Guid("3b6d0b1c-5f2e-4a43-9d1a-0a1f9e6d0005");
        public static readonly Guid TechId = new Guid("3b6d0b1c-5f2e-4a43-9d1a-0a1f9e6d0006");
        public static readonly Guid ArtisticId = new Guid("3b6d0b1c-5f2e-4a43-9d1a-0a1f9e6d0007");
        public static readonly Guid PenId = new Guid("3b6d0b1c-5f2e-4a43-9d1a-0a1f9e6d0008");
        public static readonly Guid AmbientOcclusionId = new Guid("3b6d0b1c-5f2e-4a43-9d1a-0a1f9e6d0009");

        /// <summary>
        /// The nine modes live in this static list for the whole process, and nothing here adds,
        /// copies or deletes a mode, as Rhino lets scripts and users do. So a change written back
        /// through UpdateDisplayMode lasts until the process ends, and every later GetDisplayMode
        /// or FindByName call, from any caller, sees it.
        /// </summary>
        static readonly List<DisplayModeDescription> s_modes = new List<DisplayModeDescription>
        {
            new DisplayModeDescription(WireframeId, "Wireframe"),
            new DisplayModeDescription(ShadedId, "Shaded"),
            new DisplayModeDescription(RenderedId, "Rendered"),
            new DisplayModeDescription(GhostedId, "Ghosted"),
            new DisplayModeDescription(XRayId, "X-Ray"),
            new DisplayModeDescription(TechId, "Technical"),
            new DisplayModeDescription(ArtisticId, "Artistic"),
            new DisplayModeDescription(PenId, "Pen"),
            new DisplayModeDescription(AmbientOcclusionId, "Arctic"),
        };

        DisplayModeDescription(Guid id, string name)
        {
            Id = id;
            EnglishName = name;
            LocalName = name;
            DisplayAttributes = new DisplayPipelineAttributes();
        }

        DisplayModeDescription(DisplayModeDescription other)
        {
            Id = other.Id;
            EnglishName = other.EnglishName;
            LocalName = other.LocalName;
            DisplayAttributes = other.DisplayAttributes.Clone();
        }

        public Guid Id { get; }
        public string EnglishName { get; set; }
        public string LocalName { get; set; }
        public DisplayPipelineAttributes DisplayAttributes { get; }

        public static DisplayModeDescription GetDisplayMode(Guid id)
        {
            var m = s_modes.FirstOrDefault(x => x.Id == id);
            return m == null ? null : new DisplayModeDescription(m);
        }

        public static DisplayModeDescription FindByName(string englishName)
        {
            if (string.IsNullOrEmpty(englishName)) return null;
            var m = s_modes.FirstOrDefault(x => string.Equals(x.EnglishName, englishName, StringComparison.OrdinalIgnoreCase)
                                              || string.Equals(x.LocalName, englishName, StringComparison.OrdinalIgnoreCase));
            return m == null ? null : new DisplayModeDescription(m);
        }

        /// <summary>Writes a copy's name and attributes back to the application's mode of the same id.</summary>
        public static bool UpdateDisplayMode(DisplayModeDescription displayMode)
        {
            if (displayMode == null) return false;
            int i = s_modes.FindIndex(x => x.Id == displayMode.Id);
            if (i < 0) return false;
            s_modes[i] = new DisplayModeDescription(displayMode);
            return true;
        }
    }

    public class DisplayPipelineAttributes
    {
        public enum FrameBufferFillMode { DefaultColor = 1, SolidColor = 2, Gradient2Color = 3, Gradient4Color = 4, Bitmap = 5, Renderer = 6, Transparent = 7 }

        Color m_fillTop = Color.FromArgb(190, 190, 190);
        Color m_fillBottom = Color.FromArgb(190, 190, 190);
        Color m_fillTopRight = Color.FromArgb(190, 190, 190);
        Color m_fillBottomRight = Color.FromArgb(190, 190, 190);

        public FrameBufferFillMode FillMode { get; set; } = FrameBufferFillMode.DefaultColor;

        public void SetFill(Color singleColor) { m_fillTop = m_fillBottom = m_fillTopRight = m_fillBottomRight = singleColor; }
        public void SetFill(Color topLeft, Color bottomLeft, Color topRight, Color bottomRight)
        {
            m_fillTop = topLeft; m_fillBottom = bottomLeft; m_fillTopRight = topRight; m_fillBottomRight = bottomRight;
        }
        public void GetFill(out Color topLeft, out Color bottomLeft, out Color topRight, out Color bottomRight)
        {
            topLeft = m_fillTop; bottomLeft = m_fillBottom; topRight = m_fillTopRight; bottomRight = m_fillBottomRight;
        }

        public bool ShowClippingFills { get; set; } = true;
        public bool UseSectionStyles { get; set; }

        public int ShadowMemoryUsage { get; set; } = 4;
        public int SkylightShadowQuality { get; set; } = 1;
        public int ShadowSoftEdgeQuality { get; set; } = 1;
        public float ShadowEdgeBlur { get; set; } = 1.0f;
        public float ShadowBiasX { get; set; } = 2.0f;
        public int ShadowTransparencyTolerance { get; set; } = 50;
        public Color ShadowColor { get; set; } = Color.Black;
        public int ShadowIntensity { get; set; } = 50;

        internal DisplayPipelineAttributes Clone()
        {
            var c = (DisplayPipelineAttributes)MemberwiseClone();
            return c;
        }
    }
}
