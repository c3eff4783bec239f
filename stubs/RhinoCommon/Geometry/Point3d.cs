// Stand-in for RhinoCommon's Rhino.Geometry.Point3d: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Point3d : IEquatable<Point3d>, IComparable<Point3d>, IComparable, IFormattable
    {
        double m_x, m_y, m_z;

        public Point3d(double x, double y, double z) { m_x = x; m_y = y; m_z = z; }
        public Point3d(Vector3d vector) { m_x = vector.X; m_y = vector.Y; m_z = vector.Z; }
        public Point3d(Point3f point) { m_x = point.X; m_y = point.Y; m_z = point.Z; }

        public double X { get => m_x; set => m_x = value; }
        public double Y { get => m_y; set => m_y = value; }
        public double Z { get => m_z; set => m_z = value; }

        public double this[int index]
        {
            get
            {
                switch (index) { case 0: return m_x; case 1: return m_y; case 2: return m_z; }
                throw new IndexOutOfRangeException();
            }
            set
            {
                switch (index) { case 0: m_x = value; break; case 1: m_y = value; break; case 2: m_z = value; break; default: throw new IndexOutOfRangeException(); }
            }
        }

        public static Point3d Origin => new Point3d(0, 0, 0);
        public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

        public bool IsValid => RhinoMath.IsValidDouble(m_x) && RhinoMath.IsValidDouble(m_y) && RhinoMath.IsValidDouble(m_z);

        public double DistanceTo(Point3d other) => Math.Sqrt(DistanceToSquared(other));
        public double DistanceToSquared(Point3d other)
        {
            double dx = other.m_x - m_x, dy = other.m_y - m_y, dz = other.m_z - m_z;
            return dx * dx + dy * dy + dz * dz;
        }

        public void Transform(Transform xform)
        {
            double w = xform.M30 * m_x + xform.M31 * m_y + xform.M32 * m_z + xform.M33;
            if (w != 0.0) w = 1.0 / w;
            double x = w * (xform.M00 * m_x + xform.M01 * m_y + xform.M02 * m_z + xform.M03);
            double y = w * (xform.M10 * m_x + xform.M11 * m_y + xform.M12 * m_z + xform.M13);
            double z = w * (xform.M20 * m_x + xform.M21 * m_y + xform.M22 * m_z + xform.M23);
            m_x = x; m_y = y; m_z = z;
        }

        public bool EpsilonEquals(Point3d other, double epsilon) =>
            RhinoMath.EpsilonEquals(m_x, other.m_x, epsilon) && RhinoMath.EpsilonEquals(m_y, other.m_y, epsilon) && RhinoMath.EpsilonEquals(m_z, other.m_z, epsilon);

        public bool Equals(Point3d other) => this == other;
        public override bool Equals(object obj) => obj is Point3d p && this == p;
        public override int GetHashCode() => m_x.GetHashCode() ^ (m_y.GetHashCode() * 397) ^ (m_z.GetHashCode() * 7919);

        public int CompareTo(Point3d other)
        {
            if (m_x < other.m_x) return -1; if (m_x > other.m_x) return 1;
            if (m_y < other.m_y) return -1; if (m_y > other.m_y) return 1;
            if (m_z < other.m_z) return -1; if (m_z > other.m_z) return 1;
            return 0;
        }
        public int CompareTo(object obj) => obj is Point3d p ? CompareTo(p) : throw new ArgumentException("Input must be of type Point3d", nameof(obj));

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", m_x, m_y, m_z);
        public string ToString(string format, IFormatProvider formatProvider)
        {
            formatProvider = formatProvider ?? CultureInfo.InvariantCulture;
            return m_x.ToString(format, formatProvider) + "," + m_y.ToString(format, formatProvider) + "," + m_z.ToString(format, formatProvider);
        }

        public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.m_x + b.m_x, a.m_y + b.m_y, a.m_z + b.m_z);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.m_x + v.X, p.m_y + v.Y, p.m_z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.m_x - v.X, p.m_y - v.Y, p.m_z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.m_x - b.m_x, a.m_y - b.m_y, a.m_z - b.m_z);
        public static Point3d operator *(Point3d p, double t) => new Point3d(p.m_x * t, p.m_y * t, p.m_z * t);
        public static Point3d operator /(Point3d p, double t) => new Point3d(p.m_x / t, p.m_y / t, p.m_z / t);

        public static bool operator ==(Point3d a, Point3d b) => a.m_x == b.m_x && a.m_y == b.m_y && a.m_z == b.m_z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);

        public static implicit operator Point3d(Point3f p) => new Point3d(p.X, p.Y, p.Z);
        public static explicit operator Vector3d(Point3d p) => new Vector3d(p.m_x, p.m_y, p.m_z);
    }
}
