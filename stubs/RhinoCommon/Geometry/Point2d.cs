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

        public double X { get => m_x; set => m_x = value; }
        public double Y { get => m_y; set => m_y = value; }

        public static Point2d Origin => new Point2d(0, 0);
        public static Point2d Unset => new Point2d(RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public bool IsValid => RhinoMath.IsValidDouble(m_x) && RhinoMath.IsValidDouble(m_y);

        public double DistanceTo(Point2d other)
        {
            double dx = other.m_x - m_x, dy = other.m_y - m_y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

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

        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.m_x + v.X, p.m_y + v.Y);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.m_x - b.m_x, a.m_y - b.m_y);
        public static bool operator ==(Point2d a, Point2d b) => a.m_x == b.m_x && a.m_y == b.m_y;
        public static bool operator !=(Point2d a, Point2d b) => !(a == b);
    }
}
