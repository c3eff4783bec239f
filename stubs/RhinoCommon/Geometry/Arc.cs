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
        public Arc(Point3d center, double radius, double angleRadians)
        {
            m_plane = Plane.WorldXY;
            m_plane.Origin = center;
            m_radius = radius;
            m_angle = new Interval(0.0, angleRadians);
        }
        public Arc(Plane plane, Point3d center, double radius, double angleRadians)
        {
            m_plane = plane;
            m_plane.Origin = center;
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
        public double Diameter { get => 2.0 * m_radius; set => m_radius = 0.5 * value; }
        public Point3d Center { get => m_plane.Origin; set => m_plane.Origin = value; }
        public double Circumference => 2.0 * Math.PI * Math.Abs(m_radius);
        public Interval AngleDomain { get => m_angle; set => m_angle = value; }
        public double StartAngle { get => m_angle.T0; set => m_angle.T0 = value; }
        public double EndAngle { get => m_angle.T1; set => m_angle.T1 = value; }
        public double Angle { get => m_angle.Length; set => m_angle.T1 = m_angle.T0 + value; }
        public double StartAngleDegrees { get => RhinoMath.ToDegrees(StartAngle); set => StartAngle = RhinoMath.ToRadians(value); }
        public double EndAngleDegrees { get => RhinoMath.ToDegrees(EndAngle); set => EndAngle = RhinoMath.ToRadians(value); }
        public double AngleDegrees { get => RhinoMath.ToDegrees(Angle); set => Angle = RhinoMath.ToRadians(value); }
        public double Length => Math.Abs(Angle * m_radius);
        public Point3d StartPoint => PointAt(m_angle.T0);
        public Point3d MidPoint => PointAt(m_angle.Mid);
        public Point3d EndPoint => PointAt(m_angle.T1);
        public bool IsCircle => Math.Abs(Math.Abs(Angle) - 2.0 * Math.PI) <= RhinoMath.ZeroTolerance;

        public bool IsValid =>
            RhinoMath.IsValidDouble(m_radius) && m_radius > 0.0 && m_plane.IsValid && m_angle.IsValid &&
            m_angle.T1 > m_angle.T0 && m_angle.Length <= 2.0 * Math.PI + RhinoMath.ZeroTolerance;

        public BoundingBox BoundingBox
        {
            get
            {
                var box = new BoundingBox(new[] { StartPoint, EndPoint });
                // include the extreme points of the full circle that lie on the arc
                for (int axis = 0; axis < 3; axis++)
                {
                    double a = m_plane.XAxis[axis], b = m_plane.YAxis[axis];
                    if (a == 0.0 && b == 0.0) continue;
                    double t0 = Math.Atan2(b, a);
                    for (int k = 0; k < 2; k++)
                    {
                        double t = t0 + k * Math.PI;
                        double s = t - m_angle.T0;
                        s -= 2.0 * Math.PI * Math.Floor(s / (2.0 * Math.PI));
                        if (s <= m_angle.Length) box.Union(PointAt(m_angle.T0 + s));
                    }
                }
                return box;
            }
        }

        public Point3d PointAt(double t) => m_plane.PointAt(m_radius * Math.Cos(t), m_radius * Math.Sin(t));

        public Vector3d TangentAt(double t)
        {
            var v = -Math.Sin(t) * m_plane.XAxis + Math.Cos(t) * m_plane.YAxis;
            v.Unitize();
            return v;
        }

        /// Parameter (angle in the domain) of the arc point closest to testPoint.
        public double ClosestParameter(Point3d testPoint)
        {
            m_plane.ClosestParameter(testPoint, out double u, out double v);
            double t0 = m_angle.T0, len = m_angle.Length;
            if (u == 0.0 && v == 0.0) return t0;
            double a = Math.Atan2(v, u);
            double s = a - t0;
            s -= 2.0 * Math.PI * Math.Floor(s / (2.0 * Math.PI));
            if (s <= len) return t0 + s;
            // outside the arc: nearer end
            return testPoint.DistanceTo(StartPoint) <= testPoint.DistanceTo(EndPoint) ? m_angle.T0 : m_angle.T1;
        }

        public Point3d ClosestPoint(Point3d testPoint) => PointAt(ClosestParameter(testPoint));

        public void Reverse()
        {
            m_angle = new Interval(-m_angle.T1, -m_angle.T0);
            m_plane.YAxis = -m_plane.YAxis;
            m_plane.ZAxis = -m_plane.ZAxis;
        }

        public bool Transform(Transform xform)
        {
            var c = new Circle(m_plane, m_radius);
            if (!c.Transform(xform)) return false;
            m_plane = c.Plane;
            m_radius = c.Radius;
            return true;
        }

        public bool Trim(Interval domain)
        {
            if (!domain.IsIncreasing) return false;
            m_angle = domain;
            return true;
        }

        public NurbsCurve ToNurbsCurve() => IsValid ? new ArcCurve(this).ToNurbsCurve() as NurbsCurve : null;

        public bool EpsilonEquals(Arc other, double epsilon) =>
            m_plane.EpsilonEquals(other.m_plane, epsilon) && RhinoMath.EpsilonEquals(m_radius, other.m_radius, epsilon) &&
            m_angle.EpsilonEquals(other.m_angle, epsilon);

        public bool Equals(Arc other) => m_plane == other.m_plane && m_radius == other.m_radius && m_angle == other.m_angle;
        public override bool Equals(object obj) => obj is Arc a && Equals(a);
        public override int GetHashCode() => m_plane.GetHashCode() ^ m_radius.GetHashCode() ^ m_angle.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Center={0}, Radius={1}, Angle={2}", Center, m_radius, Angle);

        public static bool operator ==(Arc a, Arc b) => a.Equals(b);
        public static bool operator !=(Arc a, Arc b) => !a.Equals(b);
    }
}
