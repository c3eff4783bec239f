// Stand-in for RhinoCommon's Rhino.Geometry.AnnotationBase and the annotation enums: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    public enum AnnotationType { Unset = 0, Aligned = 1, Angular = 2, Diameter = 3, Radius = 4, Rotated = 5, Ordinate = 6, ArcLen = 7, CenterMark = 8, Text = 9, Leader = 10, Angular3pt = 11 }

    [Flags]
    public enum TextJustification
    {
        None = 0, Left = 1, Center = 2, Right = 4, Bottom = 0x10000, Middle = 0x20000, Top = 0x40000,
        BottomLeft = Bottom | Left, BottomCenter = Bottom | Center, BottomRight = Bottom | Right,
        MiddleLeft = Middle | Left, MiddleCenter = Middle | Center, MiddleRight = Middle | Right,
        TopLeft = Top | Left, TopCenter = Top | Center, TopRight = Top | Right
    }

    /// <summary>Text and dimensions: a plane, the text and its look. Nothing is laid out with real
    /// glyphs; the size of a text is estimated from its character count and height.</summary>
    public abstract class AnnotationBase : GeometryBase
    {
        public Plane Plane { get; set; } = Plane.WorldXY;
        public virtual string PlainText { get; set; } = "";
        public Font Font { get; set; } = new Font("Arial");
        public double TextHeight { get; set; } = 1.0;
        public Guid DimensionStyleId { get; set; }
        public double DimensionScale { get; set; } = 1.0;
        public TextHorizontalAlignment TextHorizontalAlignment { get; set; } = TextHorizontalAlignment.Left;
        public TextVerticalAlignment TextVerticalAlignment { get; set; } = TextVerticalAlignment.Top;

        private bool m_bold, m_italic, m_underline;
        /// <summary>
        /// These three only store a flag and always return true; RhinoCommon changes the formatting
        /// of the annotation's text itself.
        /// </summary>
        public bool SetBold(bool setOn) { m_bold = setOn; return true; }
        public bool SetItalic(bool setOn) { m_italic = setOn; return true; }
        public bool SetUnderline(bool setOn) { m_underline = setOn; return true; }
        public bool IsAllBold() => m_bold || (Font != null && Font.Bold);
        public bool IsAllItalic() => m_italic || (Font != null && Font.Italic);
        public bool IsAllUnderlined() => m_underline;

        public override ObjectType ObjectType => ObjectType.Annotation;

        internal void TakeStyle(DimensionStyle style)
        {
            if (style == null) return;
            DimensionStyleId = style.Id;
            DimensionScale = style.DimensionScale;
            TextHeight = style.TextHeight;
            if (style.Font != null) Font = style.Font;
            TextHorizontalAlignment = style.TextHorizontalAlignment;
            TextVerticalAlignment = style.TextVerticalAlignment;
        }

        /// <summary>The text's box in its plane's coordinates: 0.6 of the height per character, 1.6
        /// heights per line, placed by the alignments.</summary>
        internal void TextBox(out double x0, out double y0, out double x1, out double y1)
        {
            string[] lines = (PlainText ?? "").Replace("\r\n", "\n").Split('\n');
            double h = TextHeight * DimensionScale;
            double w = lines.Max(l => l.Length) * 0.6 * h;
            double tall = h + (lines.Length - 1) * 1.6 * h;
            switch (TextHorizontalAlignment)
            {
                case TextHorizontalAlignment.Center: x0 = -w / 2; break;
                case TextHorizontalAlignment.Right: x0 = -w; break;
                default: x0 = 0; break;
            }
            switch (TextVerticalAlignment)
            {
                case TextVerticalAlignment.Middle: y0 = -tall / 2; break;
                case TextVerticalAlignment.Bottom:
                case TextVerticalAlignment.BottomOfBoundingBox: y0 = 0; break;
                default: y0 = -tall; break;
            }
            x1 = x0 + w; y1 = y0 + tall;
        }

        internal override IEnumerable<Point3d> HullPoints()
        {
            TextBox(out double x0, out double y0, out double x1, out double y1);
            Plane p = Plane;
            yield return p.PointAt(x0, y0);
            yield return p.PointAt(x1, y0);
            yield return p.PointAt(x1, y1);
            yield return p.PointAt(x0, y1);
        }

        public override bool Transform(Transform xform)
        {
            Plane p = Plane;
            bool ok = p.Transform(xform);
            Plane = p;
            return ok;
        }
    }
}
