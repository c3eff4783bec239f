// Stand-in for RhinoCommon's Rhino.Geometry.Point2d: only the members this project calls.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Point2d : IEquatable<Point2d>, IComparable<Point2d>, IComparable
    {
        double m_x, m_y;

        public Point2d(double x, double y) { m_x = x; m_y = y; }
        public Point2d(Point3d point) { m_x = point.X; m_y = point.Y; }
        public Point2d(Vector2d vector) { m_x = vector.X; m_y = vector.Y; }
        public Point2d(Point2f point) { m_x = point.X; m_y = point.Y; }

        public double X { get => m_x; set => m_x = value; }
        public double Y { get => m_y; set => m_y = value; }

        public double this[int index]
        {
            get { if (index == 0) return m_x; if (index == 1) return m_y; throw new IndexOutOfRangeException(); }
            set { if (index == 0) m_x = value; else if (index == 1) m_y = value; else throw new IndexOutOfRangeException(); }
        }

        public static Point2d Origin => new Point2d(0, 0);
        public static Point2d Unset => new Point2d(RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public bool IsValid => RhinoMath.IsValidDouble(m_x) && RhinoMath.IsValidDouble(m_y);
        public double MinimumCoordinate => Math.Min(Math.Abs(m_x), Math.Abs(m_y));
        public double MaximumCoordinate => Math.Max(Math.Abs(m_x), Math.Abs(m_y));

        public double DistanceTo(Point2d other)
        {
            double dx = other.m_x - m_x, dy = other.m_y - m_y;
            return Math.Sqrt(dx * dx + dy * dy);
        }
        public double DistanceToSquared(Point2d other)
        {
            double dx = other.m_x - m_x, dy = other.m_y - m_y;
            return dx * dx + dy * dy;
        }

        public void Transform(Transform xform)
        {
            Point3d p = new Point3d(m_x, m_y, 0.0);
            p.Transform(xform);
            m_x = p.X; m_y = p.Y;
        }

        public bool EpsilonEquals(Point2d other, double epsilon) =>
            RhinoMath.EpsilonEquals(m_x, other.m_x, epsilon) && RhinoMath.EpsilonEquals(m_y, other.m_y, epsilon);

        public bool Equals(Point2d other) => this == other;
        public override bool Equals(object obj) => obj is Point2d p && this == p;
        public override int GetHashCode() => m_x.GetHashCode() ^ (m_y.GetHashCode() * 397);
        public int CompareTo(Point2d other)
        {
            if (m_x < other.m_x) return -1; if (m_x > other.m_x) return 1;
            if (m_y < other.m_y) return -1; if (m_y > other.m_y) return 1;
            return 0;
        }
        public int CompareTo(object obj) => obj is Point2d p ? CompareTo(p) : throw new ArgumentException("Input must be of type Point2d", nameof(obj));
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", m_x, m_y);

        public static Point2d operator +(Point2d a, Point2d b) => new Point2d(a.m_x + b.m_x, a.m_y + b.m_y);
        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.m_x + v.X, p.m_y + v.Y);
        public static Point2d operator +(Vector2d v, Point2d p) => new Point2d(p.m_x + v.X, p.m_y + v.Y);
        public static Point2d operator -(Point2d p, Vector2d v) => new Point2d(p.m_x - v.X, p.m_y - v.Y);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.m_x - b.m_x, a.m_y - b.m_y);
        public static Point2d operator -(Point2d p) => new Point2d(-p.m_x, -p.m_y);
        public static Point2d operator *(Point2d p, double t) => new Point2d(p.m_x * t, p.m_y * t);
        public static Point2d operator *(double t, Point2d p) => new Point2d(p.m_x * t, p.m_y * t);
        public static Point2d operator /(Point2d p, double t) => new Point2d(p.m_x / t, p.m_y / t);
        public static bool operator ==(Point2d a, Point2d b) => a.m_x == b.m_x && a.m_y == b.m_y;
        public static bool operator !=(Point2d a, Point2d b) => !(a == b);
        public static bool operator <(Point2d a, Point2d b) => a.CompareTo(b) < 0;
        public static bool operator <=(Point2d a, Point2d b) => a.CompareTo(b) <= 0;
        public static bool operator >(Point2d a, Point2d b) => a.CompareTo(b) > 0;
        public static bool operator >=(Point2d a, Point2d b) => a.CompareTo(b) >= 0;

        public static explicit operator Point2d(Vector2d v) => new Point2d(v.X, v.Y);
    }
}
