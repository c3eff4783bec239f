// Stand-in for RhinoCommon's Rhino.Geometry.TextDot: only the members this project calls.
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public class TextDot : GeometryBase
    {
        public TextDot(string text, Point3d location) { Text = text; Point = location; }

        public string Text { get; set; }
        public Point3d Point { get; set; }
        public int FontHeight { get; set; } = 14;
        public string FontFace { get; set; } = "Arial";

        public override Rhino.DocObjects.ObjectType ObjectType => Rhino.DocObjects.ObjectType.TextDot;
        public override bool IsValid => Point.IsValid;

        public override GeometryBase Duplicate() => CopyBaseTo(new TextDot(Text, Point) { FontHeight = FontHeight, FontFace = FontFace });

        public override bool Transform(Transform xform)
        {
            Point3d p = Point;
            p.Transform(xform);
            Point = p;
            return true;
        }

        internal override IEnumerable<Point3d> HullPoints() { yield return Point; }
    }
}
