// Stand-in for RhinoCommon's Rhino.Geometry.Vector3f: only the members this project calls.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Vector3f : IEquatable<Vector3f>
    {
        float m_x, m_y, m_z;

        public Vector3f(float x, float y, float z) { m_x = x; m_y = y; m_z = z; }

        public float X { get => m_x; set => m_x = value; }
        public float Y { get => m_y; set => m_y = value; }
        public float Z { get => m_z; set => m_z = value; }

        public static Vector3f Zero => new Vector3f(0f, 0f, 0f);
        public static Vector3f XAxis => new Vector3f(1f, 0f, 0f);
        public static Vector3f YAxis => new Vector3f(0f, 1f, 0f);
        public static Vector3f ZAxis => new Vector3f(0f, 0f, 1f);
        public static Vector3f Unset => new Vector3f(RhinoMath.UnsetSingle, RhinoMath.UnsetSingle, RhinoMath.UnsetSingle);

        public bool IsValid => RhinoMath.IsValidSingle(m_x) && RhinoMath.IsValidSingle(m_y) && RhinoMath.IsValidSingle(m_z);
        public float Length => (float)Vector3d.Len(m_x, m_y, m_z);

        public bool Unitize()
        {
            double d = Vector3d.Len(m_x, m_y, m_z);
            if (!(d > 0.0)) return false;
            m_x = (float)(m_x / d); m_y = (float)(m_y / d); m_z = (float)(m_z / d);
            return true;
        }
        public bool Reverse() { m_x = -m_x; m_y = -m_y; m_z = -m_z; return true; }
        public void Transform(Transform xform)
        {
            Vector3d v = this;
            v.Transform(xform);
            m_x = (float)v.X; m_y = (float)v.Y; m_z = (float)v.Z;
        }

        public bool Equals(Vector3f other) => this == other;
        public override bool Equals(object obj) => obj is Vector3f v && this == v;
        public override int GetHashCode() => m_x.GetHashCode() ^ (m_y.GetHashCode() * 397) ^ (m_z.GetHashCode() * 7919);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", m_x, m_y, m_z);

        public static bool operator ==(Vector3f a, Vector3f b) => a.m_x == b.m_x && a.m_y == b.m_y && a.m_z == b.m_z;
        public static bool operator !=(Vector3f a, Vector3f b) => !(a == b);
        public static Vector3f operator +(Vector3f a, Vector3f b) => new Vector3f(a.m_x + b.m_x, a.m_y + b.m_y, a.m_z + b.m_z);
        public static Vector3f operator -(Vector3f a, Vector3f b) => new Vector3f(a.m_x - b.m_x, a.m_y - b.m_y, a.m_z - b.m_z);
        public static Vector3f operator -(Vector3f v) => new Vector3f(-v.m_x, -v.m_y, -v.m_z);
        public static Vector3f operator *(Vector3f v, float t) => new Vector3f(v.m_x * t, v.m_y * t, v.m_z * t);
        public static Vector3f operator *(float t, Vector3f v) => new Vector3f(v.m_x * t, v.m_y * t, v.m_z * t);
        public static float operator *(Vector3f a, Vector3f b) => a.m_x * b.m_x + a.m_y * b.m_y + a.m_z * b.m_z;

        public static explicit operator Vector3f(Vector3d v) => new Vector3f((float)v.X, (float)v.Y, (float)v.Z);
    }
}
