// Stand-in for RhinoCommon's Rhino.DocObjects.DimensionStyle: only the members this project calls.
using System;

namespace Rhino.DocObjects
{
    public class DimensionStyle
    {
        public DimensionStyle() { }

        public string Name { get; set; } = "";
        public Guid Id { get; set; }
        public bool IsDeleted { get; internal set; }
        public double DimensionScale { get; set; } = 1.0;
        public double TextHeight { get; set; } = 1.0;
        public Font Font { get; set; } = new Font("Arial");
        public TextHorizontalAlignment TextHorizontalAlignment { get; set; } = TextHorizontalAlignment.Left;
        public TextVerticalAlignment TextVerticalAlignment { get; set; } = TextVerticalAlignment.Top;
    }
}
