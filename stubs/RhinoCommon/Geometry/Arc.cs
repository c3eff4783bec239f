// Stand-in for RhinoCommon's Rhino.Geometry.Arc: only the members this project calls.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
    /// A circular arc: Plane (origin = centre), Radius and an increasing AngleDomain (radians from the plane's X axis).
    [Serializable]
    public struct Arc : IEquatable<Arc>
    {
        Plane m_plane;
        double m_radius;
        Interval m_angle;

        public Arc(Circle circle, double angleRadians) : this(circle, new Interval(0.0, angleRadians)) { }
        public Arc(Circle circle, Interval angleIntervalRadians)
        {
            m_plane = circle.Plane;
            m_radius = circle.Radius;
            m_angle = angleIntervalRadians;
        }
        public Arc(Plane plane, double radius, double angleRadians)
        {
            m_plane = plane;
            m_radius = radius;
            m_angle = new Interval(0.0, angleRadians);
        }

        /// Arc from startPoint through pointOnInterior to endPoint.
        public Arc(Point3d startPoint, Point3d pointOnInterior, Point3d endPoint)
        {
            this = Unset;
            if (!Circle.TryThroughPoints(startPoint, pointOnInterior, endPoint, out Plane plane, out double radius)) return;
            m_plane = plane;
            m_radius = radius;
            plane.ClosestParameter(endPoint, out double u, out double v);
            double a = Math.Atan2(v, u);
            if (a <= 0.0) a += 2.0 * Math.PI;
            m_angle = new Interval(0.0, a);
        }

        /// Arc leaving startPoint along tangent and ending at endPoint.
        public Arc(Point3d pointA, Vector3d tangentA, Point3d pointB)
        {
            this = Unset;
            if (!TryStartTangentEnd(pointA, tangentA, pointB, out Plane plane, out double radius, out double angle)) return;
            m_plane = plane;
            m_radius = radius;
            m_angle = new Interval(0.0, angle);
        }

        internal static bool TryStartTangentEnd(Point3d start, Vector3d tangent, Point3d end, out Plane plane, out double radius, out double angle)
        {
            plane = Plane.Unset; radius = 0.0; angle = 0.0;
            var t = tangent;
            if (!t.Unitize()) return false;
            var chord = end - start;
            var n = chord - (chord * t) * t;
            double h = n.Length;
            if (!(h > RhinoMath.ZeroTolerance * Math.Max(1.0, chord.Length))) return false;
            n /= h;
            radius = chord.SquareLength / (2.0 * (chord * n));
            var center = start + radius * n;
            plane = new Plane(center, start - center, t);
            if (!plane.IsValid) return false;
            plane.ClosestParameter(end, out double u, out double v);
            angle = Math.Atan2(v, u);
            if (angle <= 0.0) angle += 2.0 * Math.PI;
            return true;
        }

        public static Arc Unset
        {
            get
            {
                var a = new Arc();
                a.m_plane = Plane.Unset;
                a.m_radius = RhinoMath.UnsetValue;
                a.m_angle = Interval.Unset;
                return a;
            }
        }

        public Plane Plane { get => m_plane; set => m_plane = value; }
        public double Radius { get => m_radius; set => m_radius = value; }
        public Point3d Center { get => m_plane.Origin; set => m_plane.Origin = value; }
        public Interval AngleDomain { get => m_angle; set => m_angle = value; }
        public double Angle { get => m_angle.Length; set => m_angle.T1 = m_angle.T0 + value; }
        public Point3d MidPoint => PointAt(m_angle.Mid);

        public bool IsValid =>
            RhinoMath.IsValidDouble(m_radius) && m_radius > 0.0 && m_plane.IsValid && m_angle.IsValid &&
            m_angle.T1 > m_angle.T0 && m_angle.Length <= 2.0 * Math.PI + RhinoMath.ZeroTolerance;

        public Point3d PointAt(double t) => m_plane.PointAt(m_radius * Math.Cos(t), m_radius * Math.Sin(t));

        public bool Transform(Transform xform)
        {
            var c = new Circle(m_plane, m_radius);
            if (!c.Transform(xform)) return false;
            m_plane = c.Plane;
            m_radius = c.Radius;
            return true;
        }

        public bool Equals(Arc other) => m_plane == other.m_plane && m_radius == other.m_radius && m_angle == other.m_angle;
    }
}
