// Stand-in for RhinoCommon's Rhino.Geometry.Circle: only the members this project calls.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
    /// A circle of Radius in Plane, centred on the plane's origin; parameter t is the angle (radians) from the plane's X axis.
    [Serializable]
    public struct Circle : IEquatable<Circle>
    {
        Plane m_plane;
        double m_radius;

        public Circle(double radius) : this(Plane.WorldXY, radius) { }
        public Circle(Plane plane, double radius) { m_plane = plane; m_radius = radius; }
        public Circle(Plane plane, Point3d center, double radius) { m_plane = plane; m_plane.Origin = center; m_radius = radius; }

        internal static bool TryThroughPoints(Point3d a, Point3d b, Point3d c, out Plane plane, out double radius)
        {
            plane = Plane.Unset;
            radius = 0.0;
            Vector3d u = b - a, v = c - a;
            Vector3d n = Vector3d.CrossProduct(u, v);
            double n2 = n.SquareLength;
            double scale = Math.Max(u.SquareLength, v.SquareLength);
            if (!(n2 > 1e-24 * scale * scale) || !(scale > 0.0)) return false;
            // circumcentre relative to a
            Vector3d w = (u.SquareLength * Vector3d.CrossProduct(v, n) + v.SquareLength * Vector3d.CrossProduct(n, u)) / (2.0 * n2);
            Point3d center = a + w;
            radius = w.Length;
            plane = new Plane(center, a - center, Vector3d.CrossProduct(n, a - center));
            return plane.IsValid && radius > 0.0;
        }

        public static Circle Unset => new Circle(Plane.Unset, RhinoMath.UnsetValue);

        public Plane Plane { get => m_plane; set => m_plane = value; }
        public double Radius { get => m_radius; set => m_radius = value; }
        public Point3d Center { get => m_plane.Origin; set => m_plane.Origin = value; }
        public bool IsValid => RhinoMath.IsValidDouble(m_radius) && m_radius > 0.0 && m_plane.IsValid;

        public BoundingBox BoundingBox
        {
            get
            {
                // extent along each world axis: r * sqrt(1 - n_i^2)
                var n = m_plane.ZAxis; var c = m_plane.Origin; double r = Math.Abs(m_radius);
                double ex = r * Math.Sqrt(Math.Max(0.0, 1 - n.X * n.X));
                double ey = r * Math.Sqrt(Math.Max(0.0, 1 - n.Y * n.Y));
                double ez = r * Math.Sqrt(Math.Max(0.0, 1 - n.Z * n.Z));
                return new BoundingBox(c.X - ex, c.Y - ey, c.Z - ez, c.X + ex, c.Y + ey, c.Z + ez);
            }
        }

        public Point3d PointAt(double t) => m_plane.PointAt(m_radius * Math.Cos(t), m_radius * Math.Sin(t));

        public bool Transform(Transform xform)
        {
            var p = m_plane;
            Point3d onCircle = xform * PointAt(0.0);
            if (!p.Transform(xform)) return false;
            m_plane = p;
            m_radius = p.Origin.DistanceTo(onCircle);
            return true;
        }

        public NurbsCurve ToNurbsCurve() => IsValid ? new ArcCurve(this).ToNurbsCurve() : null;

        /// Fitting a circle tangent to three curves is kernel work: not done here.
        public static Circle TryFitCircleTTT(Curve c1, Curve c2, Curve c3, double seedC1, double seedC2, double seedC3) => Unset;

        public bool Equals(Circle other) => m_plane == other.m_plane && m_radius == other.m_radius;
    }
}
