// Stand-in for RhinoCommon's Rhino.DocObjects.SectionStyle and SectionBackgroundFillMode.
using System.Drawing;

namespace Rhino.DocObjects
{
    public class SectionStyle
    {
        public SectionBackgroundFillMode BackgroundFillMode { get; set; } = SectionBackgroundFillMode.Viewport;
        public Color BackgroundFillColor { get; set; } = Color.Empty;
        public Color BackgroundFillPrintColor { get; set; } = Color.Empty;
        public bool BoundaryVisible { get; set; } = true;
        public SectionStyle Duplicate() => (SectionStyle)MemberwiseClone();
    }

    public enum SectionBackgroundFillMode { None = 0, Viewport = 1, SolidColor = 2 }
}
