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

        public double A { get => m_a; set => m_a = value; }
        public double B { get => m_b; set => m_b = value; }
        public double C { get => m_c; set => m_c = value; }
        public double D { get => m_d; set => m_d = value; }
        public Vector3d Vector => new Vector3d(m_b, m_c, m_d);

        public static Quaternion Identity => new Quaternion(1, 0, 0, 0);
        public static Quaternion Zero => new Quaternion(0, 0, 0, 0);

        public double Length => Math.Sqrt(m_a * m_a + m_b * m_b + m_c * m_c + m_d * m_d);
        public bool IsValid => RhinoMath.IsValidDouble(m_a) && RhinoMath.IsValidDouble(m_b) && RhinoMath.IsValidDouble(m_c) && RhinoMath.IsValidDouble(m_d);
        public Quaternion Conjugate => new Quaternion(m_a, -m_b, -m_c, -m_d);

        public bool Unitize()
        {
            double l = Length;
            if (!(l > 0.0)) return false;
            m_a /= l; m_b /= l; m_c /= l; m_d /= l;
            return true;
        }

        /// Unit quaternion of a right-handed rotation by angle (radians) about axis.
        public static Quaternion Rotation(double angle, Vector3d axisOfRotation)
        {
            var a = axisOfRotation;
            if (!a.Unitize()) return Identity;
            double s = Math.Sin(0.5 * angle);
            return new Quaternion(Math.Cos(0.5 * angle), s * a.X, s * a.Y, s * a.Z);
        }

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

        public bool GetRotation(out Transform xform)
        {
            xform = Transform.Identity;
            if (!GetRotation(out double angle, out Vector3d axis)) return false;
            xform = Transform.Rotation(angle, axis, Point3d.Origin);
            return true;
        }

        public Vector3d Rotate(Vector3d v)
        {
            if (!GetRotation(out Transform x)) return v;
            return x * v;
        }

        public bool Equals(Quaternion other) => this == other;
        public override bool Equals(object obj) => obj is Quaternion q && this == q;
        public override int GetHashCode() => m_a.GetHashCode() ^ (m_b.GetHashCode() * 3) ^ (m_c.GetHashCode() * 7) ^ (m_d.GetHashCode() * 11);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", m_a, m_b, m_c, m_d);

        public static bool operator ==(Quaternion p, Quaternion q) => p.m_a == q.m_a && p.m_b == q.m_b && p.m_c == q.m_c && p.m_d == q.m_d;
        public static bool operator !=(Quaternion p, Quaternion q) => !(p == q);
        public static Quaternion operator +(Quaternion p, Quaternion q) => new Quaternion(p.m_a + q.m_a, p.m_b + q.m_b, p.m_c + q.m_c, p.m_d + q.m_d);
        public static Quaternion operator -(Quaternion p, Quaternion q) => new Quaternion(p.m_a - q.m_a, p.m_b - q.m_b, p.m_c - q.m_c, p.m_d - q.m_d);
        public static Quaternion operator *(Quaternion q, double x) => new Quaternion(q.m_a * x, q.m_b * x, q.m_c * x, q.m_d * x);
        public static Quaternion operator *(Quaternion p, Quaternion q) => new Quaternion(
            p.m_a * q.m_a - p.m_b * q.m_b - p.m_c * q.m_c - p.m_d * q.m_d,
            p.m_a * q.m_b + p.m_b * q.m_a + p.m_c * q.m_d - p.m_d * q.m_c,
            p.m_a * q.m_c - p.m_b * q.m_d + p.m_c * q.m_a + p.m_d * q.m_b,
            p.m_a * q.m_d + p.m_b * q.m_c - p.m_c * q.m_b + p.m_d * q.m_a);
    }
}
