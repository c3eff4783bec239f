// Stand-in for RhinoCommon's Rhino.Geometry.Quaternion: only the members this project calls.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
    /// a + b*i + c*j + d*k.
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        double m_a, m_b, m_c, m_d;

        public Quaternion(double a, double b, double c, double d) { m_a = a; m_b = b; m_c = c; m_d = d; }

        public double Length => Math.Sqrt(m_a * m_a + m_b * m_b + m_c * m_c + m_d * m_d);
        public bool IsValid => RhinoMath.IsValidDouble(m_a) && RhinoMath.IsValidDouble(m_b) && RhinoMath.IsValidDouble(m_c) && RhinoMath.IsValidDouble(m_d);

        /// Angle (radians, 0..2pi) and unit axis of the rotation this quaternion stands for;
        /// false for a zero quaternion. No rotation gives angle 0 about Z.
        public bool GetRotation(out double angle, out Vector3d axis)
        {
            angle = 0.0;
            axis = Vector3d.ZAxis;
            double l = Length;
            if (!(l > 0.0) || !IsValid) return false;
            double a = m_a / l;
            var v = new Vector3d(m_b / l, m_c / l, m_d / l);
            double s = v.Length;
            if (s <= 0.0) return true;
            angle = 2.0 * Math.Atan2(s, a);
            axis = v / s;
            return true;
        }

        public bool Equals(Quaternion other) => this == other;
        public override bool Equals(object obj) => obj is Quaternion q && this == q;
        public override int GetHashCode() => m_a.GetHashCode() ^ (m_b.GetHashCode() * 3) ^ (m_c.GetHashCode() * 7) ^ (m_d.GetHashCode() * 11);

        public static bool operator ==(Quaternion p, Quaternion q) => p.m_a == q.m_a && p.m_b == q.m_b && p.m_c == q.m_c && p.m_d == q.m_d;
        public static bool operator !=(Quaternion p, Quaternion q) => !(p == q);
    }
}
