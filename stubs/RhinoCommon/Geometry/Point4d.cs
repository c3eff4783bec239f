// Stand-in for RhinoCommon's Rhino.Geometry.Point4d: only the members this project calls.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Point4d : IEquatable<Point4d>
    {
        double m_x, m_y, m_z, m_w;
        public Point4d(double x, double y, double z, double w) { m_x = x; m_y = y; m_z = z; m_w = w; }
        public Point4d(Point3d point) { m_x = point.X; m_y = point.Y; m_z = point.Z; m_w = 1.0; }
        public double X { get => m_x; set => m_x = value; }
        public double Y { get => m_y; set => m_y = value; }
        public double Z { get => m_z; set => m_z = value; }
        public double W { get => m_w; set => m_w = value; }
        public static Point4d Unset => new Point4d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public bool IsValid => RhinoMath.IsValidDouble(m_x) && RhinoMath.IsValidDouble(m_y) && RhinoMath.IsValidDouble(m_z) && RhinoMath.IsValidDouble(m_w);
        public void Transform(Transform xform)
        {
            double x = xform.M00 * m_x + xform.M01 * m_y + xform.M02 * m_z + xform.M03 * m_w;
            double y = xform.M10 * m_x + xform.M11 * m_y + xform.M12 * m_z + xform.M13 * m_w;
            double z = xform.M20 * m_x + xform.M21 * m_y + xform.M22 * m_z + xform.M23 * m_w;
            double w = xform.M30 * m_x + xform.M31 * m_y + xform.M32 * m_z + xform.M33 * m_w;
            m_x = x; m_y = y; m_z = z; m_w = w;
        }
        public bool Equals(Point4d other) => this == other;
        public override bool Equals(object obj) => obj is Point4d p && this == p;
        public override int GetHashCode() => m_x.GetHashCode() ^ (m_y.GetHashCode() * 397) ^ (m_z.GetHashCode() * 7919) ^ (m_w.GetHashCode() * 104729);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", m_x, m_y, m_z, m_w);
        public static bool operator ==(Point4d a, Point4d b) => a.m_x == b.m_x && a.m_y == b.m_y && a.m_z == b.m_z && a.m_w == b.m_w;
        public static bool operator !=(Point4d a, Point4d b) => !(a == b);
        public static Point4d operator +(Point4d a, Point4d b) => new Point4d(a.m_x + b.m_x, a.m_y + b.m_y, a.m_z + b.m_z, a.m_w + b.m_w);
        public static Point4d operator -(Point4d a, Point4d b) => new Point4d(a.m_x - b.m_x, a.m_y - b.m_y, a.m_z - b.m_z, a.m_w - b.m_w);
        public static Point4d operator *(Point4d p, double t) => new Point4d(p.m_x * t, p.m_y * t, p.m_z * t, p.m_w * t);
    }
}
