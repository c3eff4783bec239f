// Stand-in for RhinoCommon's Rhino.Geometry.Vector3d: only the members this project calls.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Vector3d : IEquatable<Vector3d>, IComparable<Vector3d>, IComparable, IFormattable
    {
        double m_x, m_y, m_z;

        public Vector3d(double x, double y, double z) { m_x = x; m_y = y; m_z = z; }
        public Vector3d(Point3d point) { m_x = point.X; m_y = point.Y; m_z = point.Z; }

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

        public static Vector3d Zero => new Vector3d(0, 0, 0);
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

        public bool IsValid => RhinoMath.IsValidDouble(m_x) && RhinoMath.IsValidDouble(m_y) && RhinoMath.IsValidDouble(m_z);
        public double Length => Len(m_x, m_y, m_z);
        public double SquareLength => m_x * m_x + m_y * m_y + m_z * m_z;
        public bool IsZero => m_x == 0.0 && m_y == 0.0 && m_z == 0.0;

        public bool IsTiny() => IsTiny(RhinoMath.ZeroTolerance);
        public bool IsTiny(double tolerance) => Math.Abs(m_x) <= tolerance && Math.Abs(m_y) <= tolerance && Math.Abs(m_z) <= tolerance;

        // Length without overflow for large coordinates.
        internal static double Len(double x, double y, double z)
        {
            x = Math.Abs(x); y = Math.Abs(y); z = Math.Abs(z);
            double m = Math.Max(x, Math.Max(y, z));
            if (m == 0.0 || double.IsInfinity(m) || double.IsNaN(m)) return m == 0.0 ? 0.0 : m;
            x /= m; y /= m; z /= m;
            return m * Math.Sqrt(x * x + y * y + z * z);
        }

        public bool Unitize()
        {
            if (!IsValid) return false;
            double d = Length;
            if (d <= 0.0) return false;
            m_x /= d; m_y /= d; m_z /= d;
            return true;
        }

        public bool Reverse()
        {
            m_x = -m_x; m_y = -m_y; m_z = -m_z;
            return true;
        }

        public void Transform(Transform transformation)
        {
            double x = transformation.M00 * m_x + transformation.M01 * m_y + transformation.M02 * m_z;
            double y = transformation.M10 * m_x + transformation.M11 * m_y + transformation.M12 * m_z;
            double z = transformation.M20 * m_x + transformation.M21 * m_y + transformation.M22 * m_z;
            m_x = x; m_y = y; m_z = z;
        }

        public bool Rotate(double angleRadians, Vector3d rotationAxis)
        {
            if (!RhinoMath.IsValidDouble(angleRadians) || !rotationAxis.IsValid) return false;
            Transform(Geometry.Transform.Rotation(angleRadians, rotationAxis, Point3d.Origin));
            return true;
        }

        /// Sets this vector to one perpendicular to <paramref name="other"/> (not unitized).
        public bool PerpendicularTo(Vector3d other)
        {
            double ax = Math.Abs(other.m_x), ay = Math.Abs(other.m_y), az = Math.Abs(other.m_z);
            if (az >= ax && az >= ay)
            {
                if (az == 0.0) { this = Zero; return false; }
                this = new Vector3d(other.m_z, 0.0, -other.m_x);
            }
            else if (ax >= ay)
                this = new Vector3d(-other.m_y, other.m_x, 0.0);
            else
                this = new Vector3d(0.0, -other.m_z, other.m_y);
            return true;
        }

        public bool EpsilonEquals(Vector3d other, double epsilon) =>
            RhinoMath.EpsilonEquals(m_x, other.m_x, epsilon) && RhinoMath.EpsilonEquals(m_y, other.m_y, epsilon) && RhinoMath.EpsilonEquals(m_z, other.m_z, epsilon);

        public bool Equals(Vector3d other) => this == other;
        public override bool Equals(object obj) => obj is Vector3d v && this == v;
        public override int GetHashCode() => m_x.GetHashCode() ^ (m_y.GetHashCode() * 397) ^ (m_z.GetHashCode() * 7919);
        public int CompareTo(Vector3d other)
        {
            if (m_x < other.m_x) return -1; if (m_x > other.m_x) return 1;
            if (m_y < other.m_y) return -1; if (m_y > other.m_y) return 1;
            if (m_z < other.m_z) return -1; if (m_z > other.m_z) return 1;
            return 0;
        }
        public int CompareTo(object obj) => obj is Vector3d v ? CompareTo(v) : throw new ArgumentException("Input must be of type Vector3d", nameof(obj));

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", m_x, m_y, m_z);
        public string ToString(string format, IFormatProvider formatProvider)
        {
            formatProvider = formatProvider ?? CultureInfo.InvariantCulture;
            return m_x.ToString(format, formatProvider) + "," + m_y.ToString(format, formatProvider) + "," + m_z.ToString(format, formatProvider);
        }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.m_y * b.m_z - a.m_z * b.m_y, a.m_z * b.m_x - a.m_x * b.m_z, a.m_x * b.m_y - a.m_y * b.m_x);

        /// Angle in [0, pi] between two vectors; UnsetValue when one cannot be unitized.
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            if (!a.Unitize() || !b.Unitize()) return RhinoMath.UnsetValue;
            double d = a * b;
            if (d > 1.0) d = 1.0; else if (d < -1.0) d = -1.0;
            // acos loses precision near 0 and pi: use atan2 of |a x b| and a.b
            return Math.Atan2(CrossProduct(a, b).Length, d);
        }

        /// Angle in [0, 2pi) from a to b measured counter-clockwise about the plane's normal, both projected into the plane.
        public static double VectorAngle(Vector3d a, Vector3d b, Plane plane)
        {
            double ax = a * plane.XAxis, ay = a * plane.YAxis;
            double bx = b * plane.XAxis, by = b * plane.YAxis;
            if ((ax == 0.0 && ay == 0.0) || (bx == 0.0 && by == 0.0)) return RhinoMath.UnsetValue;
            double f = Math.Atan2(ay, ax), g = Math.Atan2(by, bx);
            double r = g - f;
            if (r < 0.0) r += 2.0 * Math.PI;
            if (r >= 2.0 * Math.PI) r -= 2.0 * Math.PI;
            return r;
        }

        public static double Multiply(Vector3d a, Vector3d b) => a * b;

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.m_x + b.m_x, a.m_y + b.m_y, a.m_z + b.m_z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.m_x - b.m_x, a.m_y - b.m_y, a.m_z - b.m_z);
        public static Vector3d operator -(Vector3d v) => new Vector3d(-v.m_x, -v.m_y, -v.m_z);
        public static Vector3d operator *(Vector3d v, double t) => new Vector3d(v.m_x * t, v.m_y * t, v.m_z * t);
        public static Vector3d operator *(double t, Vector3d v) => new Vector3d(v.m_x * t, v.m_y * t, v.m_z * t);
        public static double operator *(Vector3d a, Vector3d b) => a.m_x * b.m_x + a.m_y * b.m_y + a.m_z * b.m_z;
        public static Vector3d operator /(Vector3d v, double t) => new Vector3d(v.m_x / t, v.m_y / t, v.m_z / t);

        public static bool operator ==(Vector3d a, Vector3d b) => a.m_x == b.m_x && a.m_y == b.m_y && a.m_z == b.m_z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);

        public static implicit operator Vector3d(Vector3f v) => new Vector3d(v.X, v.Y, v.Z);
    }
}
