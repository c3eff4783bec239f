// Stand-in for RhinoCommon's Rhino.Geometry.Dimension and LinearDimension: only the members this project calls.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
    public abstract class Dimension : AnnotationBase
    {
        private string m_override;

        /// <summary>The measured value, in model units.</summary>
        internal abstract double NumericValue { get; }

        /// <summary>The shown text: a text set on the dimension, else the measurement to two decimals.</summary>
        public override string PlainText
        {
            get => string.IsNullOrEmpty(m_override) ? Math.Round(NumericValue, 2).ToString(CultureInfo.InvariantCulture) : m_override;
            set => m_override = value;
        }
    }

    /// <summary>A linear dimension held in its plane: the two extension points and a point on the
    /// dimension line, all in plane coordinates; the line runs along the plane's X axis.</summary>
    public class LinearDimension : Dimension
    {
        public LinearDimension(Plane dimensionPlane, Point2d extensionLine1End, Point2d extensionLine2End, Point2d pointOnDimensionLine)
        {
            Plane = dimensionPlane;
            ExtensionLine1End = extensionLine1End;
            ExtensionLine2End = extensionLine2End;
            DimensionLinePoint = pointOnDimensionLine;
        }

        internal Point2d ExtensionLine1End { get; set; }
        internal Point2d ExtensionLine2End { get; set; }
        internal Point2d DimensionLinePoint { get; set; }
        public bool Aligned { get; set; }

        internal override double NumericValue => Math.Abs(ExtensionLine2End.X - ExtensionLine1End.X);

        /// <summary>An aligned dimension from two points, its line through the third.</summary>
        public static LinearDimension FromPoints(Point3d extensionLine1End, Point3d extensionLine2End, Point3d pointOnDimensionLine)
        {
            Vector3d x = extensionLine2End - extensionLine1End;
            if (!x.Unitize()) return null;
            Vector3d y = pointOnDimensionLine - extensionLine1End;
            y = y - x * (y * x);
            if (!y.Unitize())
            {
                // A line point on the measured segment gives no side: any perpendicular will do.
                y = Vector3d.CrossProduct(Vector3d.ZAxis, x);
                if (!y.Unitize()) y = Vector3d.CrossProduct(Vector3d.XAxis, x);
                if (!y.Unitize()) return null;
            }
            Plane plane = new Plane(extensionLine1End, x, y);
            return Make(plane, extensionLine1End, extensionLine2End, pointOnDimensionLine, true);
        }

        /// <summary>A dimension in the plane: aligned ones measure along the two points, rotated ones
        /// along the horizontal direction.</summary>
        public static LinearDimension Create(AnnotationType dimtype, Rhino.DocObjects.DimensionStyle dimStyle, Plane plane, Vector3d horizontal,
            Point3d defpoint1, Point3d defpoint2, Point3d dimlinepoint, double rotationInPlane)
        {
            if (!plane.IsValid) return null;
            Vector3d n = plane.ZAxis;
            Vector3d x = dimtype == AnnotationType.Aligned ? defpoint2 - defpoint1 : horizontal;
            x = x - n * (x * n);
            if (!x.Unitize()) x = plane.XAxis;
            if (dimtype != AnnotationType.Aligned && rotationInPlane != 0.0) x.Rotate(rotationInPlane, n);
            Vector3d y = Vector3d.CrossProduct(n, x);
            Plane frame = new Plane(plane.ClosestPoint(defpoint1), x, y);
            LinearDimension d = Make(frame, defpoint1, defpoint2, dimlinepoint, dimtype == AnnotationType.Aligned);
            d.TakeStyle(dimStyle);
            return d;
        }

        private static LinearDimension Make(Plane plane, Point3d a, Point3d b, Point3d line, bool aligned)
        {
            plane.ClosestParameter(a, out double ax, out double ay);
            plane.ClosestParameter(b, out double bx, out double by);
            plane.ClosestParameter(line, out double lx, out double ly);
            return new LinearDimension(plane, new Point2d(ax, ay), new Point2d(bx, by), new Point2d(lx, ly)) { Aligned = aligned };
        }

        /// <summary>The extension points, the arrow points where the dimension line meets the
        /// extension lines, the dimension line point and the text point (the middle of the line).</summary>
        public bool Get3dPoints(out Point3d extensionLine1End, out Point3d extensionLine2End, out Point3d arrowhead1End,
            out Point3d arrowhead2End, out Point3d dimlinepoint, out Point3d textpoint)
        {
            Plane p = Plane;
            extensionLine1End = p.PointAt(ExtensionLine1End.X, ExtensionLine1End.Y);
            extensionLine2End = p.PointAt(ExtensionLine2End.X, ExtensionLine2End.Y);
            arrowhead1End = p.PointAt(ExtensionLine1End.X, DimensionLinePoint.Y);
            arrowhead2End = p.PointAt(ExtensionLine2End.X, DimensionLinePoint.Y);
            dimlinepoint = p.PointAt(DimensionLinePoint.X, DimensionLinePoint.Y);
            textpoint = p.PointAt((ExtensionLine1End.X + ExtensionLine2End.X) / 2.0, DimensionLinePoint.Y);
            return p.IsValid;
        }
    }
}
