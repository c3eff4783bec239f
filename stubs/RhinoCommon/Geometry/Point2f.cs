// Stand-in for RhinoCommon's Rhino.Geometry.Point2f: only the members this project calls.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Point2f : IEquatable<Point2f>
    {
        float m_x, m_y;
        public Point2f(float x, float y) { m_x = x; m_y = y; }
        public Point2f(double x, double y) { m_x = (float)x; m_y = (float)y; }
        public float X { get => m_x; set => m_x = value; }
        public float Y { get => m_y; set => m_y = value; }
        public static Point2f Unset => new Point2f(RhinoMath.UnsetSingle, RhinoMath.UnsetSingle);
        public bool IsValid => RhinoMath.IsValidSingle(m_x) && RhinoMath.IsValidSingle(m_y);
        public double DistanceTo(Point2f other) => new Point2d(m_x, m_y).DistanceTo(new Point2d(other.m_x, other.m_y));
        public bool Equals(Point2f other) => this == other;
        public override bool Equals(object obj) => obj is Point2f p && this == p;
        public override int GetHashCode() => m_x.GetHashCode() ^ (m_y.GetHashCode() * 397);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", m_x, m_y);
        public static bool operator ==(Point2f a, Point2f b) => a.m_x == b.m_x && a.m_y == b.m_y;
        public static bool operator !=(Point2f a, Point2f b) => !(a == b);
        public static implicit operator Point2d(Point2f p) => new Point2d(p.m_x, p.m_y);
        public static explicit operator Point2f(Point2d p) => new Point2f((float)p.X, (float)p.Y);
    }
}
