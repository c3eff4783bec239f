// Stand-in for RhinoCommon's Rhino.Geometry.TextEntity: only the members this project calls.
namespace Rhino.Geometry
{
    public class TextEntity : AnnotationBase
    {
        public TextEntity() { }

        /// <summary>A text on the plane, taking its height, font and alignment from the style.</summary>
        public static TextEntity Create(string text, Plane plane, Rhino.DocObjects.DimensionStyle style, bool wrapped, double rectWidth, double rotationRadians)
        {
            if (text == null || !plane.IsValid) return null;
            TextEntity t = new TextEntity();
            t.TakeStyle(style);
            t.Plane = plane;
            t.PlainText = text;
            return t;
        }

        /// <summary>Glyph outlines need the font engine: none are made.</summary>
        public Curve[] CreateCurves(Rhino.DocObjects.DimensionStyle dimStyle, bool allowOpen, double smallCapsScale = 0, double spacing = 0) => new Curve[0];

        /// <summary>Glyph surfaces need the font engine: none are made.</summary>
        public Brep[] CreateSurfaces(Rhino.DocObjects.DimensionStyle dimStyle, double smallCapsScale = 0, double spacing = 0) => new Brep[0];

        /// <summary>Glyph outlines need the font engine: none are made.</summary>
        public Curve[] Explode() => new Curve[0];
    }
}
