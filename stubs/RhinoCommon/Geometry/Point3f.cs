// Stand-in for RhinoCommon's Rhino.Geometry.Point3f: only the members this project calls.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Point3f : IEquatable<Point3f>
    {
        float m_x, m_y, m_z;

        public Point3f(float x, float y, float z) { m_x = x; m_y = y; m_z = z; }

        public float X { get => m_x; set => m_x = value; }
        public float Y { get => m_y; set => m_y = value; }
        public float Z { get => m_z; set => m_z = value; }

        public static Point3f Origin => new Point3f(0f, 0f, 0f);
        public static Point3f Unset => new Point3f(RhinoMath.UnsetSingle, RhinoMath.UnsetSingle, RhinoMath.UnsetSingle);
        public bool IsValid => RhinoMath.IsValidSingle(m_x) && RhinoMath.IsValidSingle(m_y) && RhinoMath.IsValidSingle(m_z);

        public double DistanceTo(Point3f other) => ((Point3d)this).DistanceTo(other);
        public void Transform(Transform xform)
        {
            Point3d p = this;
            p.Transform(xform);
            m_x = (float)p.X; m_y = (float)p.Y; m_z = (float)p.Z;
        }

        public bool Equals(Point3f other) => this == other;
        public override bool Equals(object obj) => obj is Point3f p && this == p;
        public override int GetHashCode() => m_x.GetHashCode() ^ (m_y.GetHashCode() * 397) ^ (m_z.GetHashCode() * 7919);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", m_x, m_y, m_z);

        public static bool operator ==(Point3f a, Point3f b) => a.m_x == b.m_x && a.m_y == b.m_y && a.m_z == b.m_z;
        public static bool operator !=(Point3f a, Point3f b) => !(a == b);
        public static Point3f operator +(Point3f p, Vector3f v) => new Point3f(p.m_x + v.X, p.m_y + v.Y, p.m_z + v.Z);
        public static Vector3f operator -(Point3f a, Point3f b) => new Vector3f(a.m_x - b.m_x, a.m_y - b.m_y, a.m_z - b.m_z);
        public static Point3f operator -(Point3f p, Vector3f v) => new Point3f(p.m_x - v.X, p.m_y - v.Y, p.m_z - v.Z);
        public static Point3f operator *(Point3f p, float t) => new Point3f(p.m_x * t, p.m_y * t, p.m_z * t);

        public static explicit operator Point3f(Point3d p) => new Point3f((float)p.X, (float)p.Y, (float)p.Z);
    }
}
