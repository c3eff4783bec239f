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
        public Circle(Point3d center, double radius) { m_plane = Plane.WorldXY; m_plane.Origin = center; m_radius = radius; }
        public Circle(Plane plane, Point3d center, double radius) { m_plane = plane; m_plane.Origin = center; m_radius = radius; }
        public Circle(Arc arc) { m_plane = arc.Plane; m_radius = arc.Radius; }

        /// Circle through three points; X axis towards the first, the points run counter-clockwise.
        public Circle(Point3d point1, Point3d point2, Point3d point3)
        {
            this = Unset;
            if (TryThroughPoints(point1, point2, point3, out Plane plane, out double radius))
            {
                m_plane = plane;
                m_radius = radius;
            }
        }

        /// Circle starting at startPoint with the given tangent there, through pointOnCircle.
        public Circle(Point3d startPoint, Vector3d tangentAtP, Point3d pointOnCircle)
        {
            this = Unset;
            if (Arc.TryStartTangentEnd(startPoint, tangentAtP, pointOnCircle, out Plane plane, out double radius, out _))
            {
                m_plane = plane;
                m_radius = radius;
            }
        }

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
        public double Diameter { get => 2.0 * m_radius; set => m_radius = 0.5 * value; }
        public Point3d Center { get => m_plane.Origin; set => m_plane.Origin = value; }
        public Vector3d Normal => m_plane.ZAxis;
        public double Circumference { get => 2.0 * Math.PI * Math.Abs(m_radius); set => m_radius = value / (2.0 * Math.PI); }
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

        public Vector3d TangentAt(double t)
        {
            var v = -Math.Sin(t) * m_plane.XAxis + Math.Cos(t) * m_plane.YAxis;
            v.Unitize();
            return v;
        }

        public Vector3d DerivativeAt(int derivative, double t)
        {
            double r = m_radius, c = Math.Cos(t), s = Math.Sin(t);
            switch (((derivative % 4) + 4) % 4)
            {
                case 0: return r * c * m_plane.XAxis + r * s * m_plane.YAxis;
                case 1: return -r * s * m_plane.XAxis + r * c * m_plane.YAxis;
                case 2: return -r * c * m_plane.XAxis - r * s * m_plane.YAxis;
                default: return r * s * m_plane.XAxis - r * c * m_plane.YAxis;
            }
        }

        /// Angle in [0, 2pi) of the closest point; false when the point projects onto the centre.
        public bool ClosestParameter(Point3d testPoint, out double t)
        {
            t = 0.0;
            if (!m_plane.ClosestParameter(testPoint, out double u, out double v)) return false;
            if (u == 0.0 && v == 0.0) return true;
            t = Math.Atan2(v, u);
            if (t < 0.0) t += 2.0 * Math.PI;
            return true;
        }

        public Point3d ClosestPoint(Point3d testPoint) => ClosestParameter(testPoint, out double t) ? PointAt(t) : Point3d.Unset;

        public bool IsInPlane(Plane plane, double tolerance)
        {
            double d = Math.Abs(plane.DistanceTo(Center));
            var n = plane.ZAxis; n.Unitize();
            double s = Math.Sqrt(Math.Max(0.0, 1.0 - Math.Pow(n * m_plane.ZAxis, 2)));
            return d + Math.Abs(m_radius) * s <= tolerance;
        }

        public bool Transform(Transform xform)
        {
            var p = m_plane;
            Point3d onCircle = xform * PointAt(0.0);
            if (!p.Transform(xform)) return false;
            m_plane = p;
            m_radius = p.Origin.DistanceTo(onCircle);
            return true;
        }

        public bool Translate(Vector3d delta) => m_plane.Translate(delta);
        public bool Rotate(double angle, Vector3d axis) => m_plane.Rotate(angle, axis);
        public bool Rotate(double angle, Vector3d axis, Point3d point) => m_plane.Rotate(angle, axis, point);

        public void Reverse()
        {
            m_plane.YAxis = -m_plane.YAxis;
            m_plane.ZAxis = -m_plane.ZAxis;
        }

        public NurbsCurve ToNurbsCurve() => IsValid ? new ArcCurve(this).ToNurbsCurve() as NurbsCurve : null;

        /// Fitting a circle tangent to three curves is kernel work: not done here.
        public static Circle TryFitCircleTTT(Curve c1, Curve c2, Curve c3, double seedC1, double seedC2, double seedC3) => Unset;
        public static Circle TryFitCircleTT(Curve c1, Curve c2, double seedC1, double seedC2) => Unset;

        public bool EpsilonEquals(Circle other, double epsilon) =>
            m_plane.EpsilonEquals(other.m_plane, epsilon) && RhinoMath.EpsilonEquals(m_radius, other.m_radius, epsilon);

        public bool Equals(Circle other) => m_plane == other.m_plane && m_radius == other.m_radius;
        public override bool Equals(object obj) => obj is Circle c && Equals(c);
        public override int GetHashCode() => m_plane.GetHashCode() ^ m_radius.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Center={0}, Radius={1}", Center, m_radius);
    }
}
