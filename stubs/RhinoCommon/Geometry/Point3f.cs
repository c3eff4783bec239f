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

        public bool Equals(Point3f other) => this == other;
        public override bool Equals(object obj) => obj is Point3f p && this == p;
        public override int GetHashCode() => m_x.GetHashCode() ^ (m_y.GetHashCode() * 397) ^ (m_z.GetHashCode() * 7919);

        public static bool operator ==(Point3f a, Point3f b) => a.m_x == b.m_x && a.m_y == b.m_y && a.m_z == b.m_z;
        public static bool operator !=(Point3f a, Point3f b) => !(a == b);
    }
}
