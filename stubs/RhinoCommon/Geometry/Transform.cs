// Stand-in for RhinoCommon's Rhino.Geometry.Transform: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Rhino.Geometry
{
    public enum TransformRigidType { RigidReversing = -1, NotRigid = 0, Rigid = 1 }

    /// A 4x4 matrix acting on column vectors: (A * B) applied to p is A(B(p)).
    [Serializable]
    public struct Transform : IEquatable<Transform>, IComparable<Transform>, ICloneable
    {
        public double M00, M01, M02, M03;
        public double M10, M11, M12, M13;
        public double M20, M21, M22, M23;
        public double M30, M31, M32, M33;

        public Transform(double diagonalValue) : this()
        {
            M00 = M11 = M22 = diagonalValue;
            M33 = 1.0;
        }

        public double this[int row, int column]
        {
            get
            {
                // Unlike the setter, this getter checks only the flat index row * 4 + column, so
                // row 0, column 5 returns M11 and row 1, column -1 returns M03; RhinoCommon throws
                // IndexOutOfRangeException for any row or column outside 0..3.
                switch (row * 4 + column)
                {
                    case 0: return M00; case 1: return M01; case 2: return M02; case 3: return M03;
                    case 4: return M10; case 5: return M11; case 6: return M12; case 7: return M13;
                    case 8: return M20; case 9: return M21; case 10: return M22; case 11: return M23;
                    case 12: return M30; case 13: return M31; case 14: return M32; case 15: return M33;
                }
                throw new IndexOutOfRangeException();
            }
            set
            {
                if (row < 0 || row > 3 || column < 0 || column > 3) throw new IndexOutOfRangeException();
                switch (row * 4 + column)
                {
                    case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break;
                    case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break;
                    case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break;
                    case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; case 15: M33 = value; break;
                }
            }
        }

        public static Transform Identity => new Transform(1.0);
        public static Transform ZeroTransformation => new Transform();

        public bool IsValid
        {
            get
            {
                for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) if (!RhinoMath.IsValidDouble(this[i, j])) return false;
                return true;
            }
        }
        public bool IsIdentity => this == Identity;
        public bool IsAffine => M30 == 0.0 && M31 == 0.0 && M32 == 0.0 && M33 == 1.0;

        double[,] ToArray()
        {
            var a = new double[4, 4];
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) a[i, j] = this[i, j];
            return a;
        }

        /// The determinant of the 4x4 matrix, by elimination with row pivoting.
        public double Determinant
        {
            get
            {
                double[,] a = ToArray();
                double det = 1.0;
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                    if (a[p, c] == 0.0) return 0.0;
                    if (p != c)
                    {
                        for (int k = 0; k < 4; k++) { double t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t; }
                        det = -det;
                    }
                    det *= a[c, c];
                    for (int r = c + 1; r < 4; r++)
                    {
                        double f = a[r, c] / a[c, c];
                        for (int k = c; k < 4; k++) a[r, k] -= f * a[c, k];
                    }
                }
                return det;
            }
        }

        public bool TryGetInverse(out Transform inverseTransform)
        {
            inverseTransform = ZeroTransformation;
            double[,] a = ToArray();
            double[,] inv = new double[4, 4];
            for (int i = 0; i < 4; i++) inv[i, i] = 1.0;
            double scale = 0.0;
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) scale = Math.Max(scale, Math.Abs(a[i, j]));
            if (!(scale > 0.0) || double.IsInfinity(scale)) return false;
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                if (Math.Abs(a[p, c]) <= scale * 1e-14) return false;
                if (p != c)
                    for (int k = 0; k < 4; k++)
                    {
                        double t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t;
                        t = inv[c, k]; inv[c, k] = inv[p, k]; inv[p, k] = t;
                    }
                double d = a[c, c];
                for (int k = 0; k < 4; k++) { a[c, k] /= d; inv[c, k] /= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    double f = a[r, c];
                    if (f == 0.0) continue;
                    for (int k = 0; k < 4; k++) { a[r, k] -= f * a[c, k]; inv[r, k] -= f * inv[c, k]; }
                }
            }
            var result = new Transform();
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) result[i, j] = inv[i, j];
            inverseTransform = result;
            return true;
        }

        /// Rigid: a rotation (and translation) keeping lengths within tolerance; reversing when it mirrors.
        public TransformRigidType IsRigid(double tolerance)
        {
            if (!IsAffine) return TransformRigidType.NotRigid;
            var x = new Vector3d(M00, M10, M20); var y = new Vector3d(M01, M11, M21); var z = new Vector3d(M02, M12, M22);
            if (Math.Abs(x * x - 1) > tolerance || Math.Abs(y * y - 1) > tolerance || Math.Abs(z * z - 1) > tolerance ||
                Math.Abs(x * y) > tolerance || Math.Abs(y * z) > tolerance || Math.Abs(z * x) > tolerance)
                return TransformRigidType.NotRigid;
            return Vector3d.CrossProduct(x, y) * z > 0 ? TransformRigidType.Rigid : TransformRigidType.RigidReversing;
        }

        public bool Equals(Transform other) => this == other;
        public override bool Equals(object obj) => obj is Transform t && this == t;
        public override int GetHashCode()
        {
            int h = 17;
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) h = h * 31 + this[i, j].GetHashCode();
            return h;
        }
        public int CompareTo(Transform other)
        {
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    int c = this[i, j].CompareTo(other[i, j]);
                    if (c != 0) return c;
                }
            return 0;
        }
        public object Clone() => this;

        public static bool operator ==(Transform a, Transform b)
        {
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) if (a[i, j] != b[i, j]) return false;
            return true;
        }
        public static bool operator !=(Transform a, Transform b) => !(a == b);

        public static Transform operator *(Transform a, Transform b)
        {
            var r = new Transform();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return r;
        }
        public static Point3d operator *(Transform m, Point3d p) { p.Transform(m); return p; }
        public static Vector3d operator *(Transform m, Vector3d v) { v.Transform(m); return v; }

        // ------------------------------------------------------------ factories

        public static Transform Translation(Vector3d motion) => Translation(motion.X, motion.Y, motion.Z);
        public static Transform Translation(double dx, double dy, double dz)
        {
            var t = Identity;
            t.M03 = dx; t.M13 = dy; t.M23 = dz;
            return t;
        }

        public static Transform Scale(Point3d anchor, double scaleFactor)
        {
            var t = Identity;
            t.M00 = t.M11 = t.M22 = scaleFactor;
            t.M03 = anchor.X * (1.0 - scaleFactor);
            t.M13 = anchor.Y * (1.0 - scaleFactor);
            t.M23 = anchor.Z * (1.0 - scaleFactor);
            return t;
        }

        /// Scales by x, y, z along the plane's axes about the plane's origin.
        public static Transform Scale(Plane plane, double xScaleFactor, double yScaleFactor, double zScaleFactor)
        {
            var s = Identity;
            s.M00 = xScaleFactor; s.M11 = yScaleFactor; s.M22 = zScaleFactor;
            return FromFrame(plane) * s * ToFrame(plane);
        }

        /// Right-handed rotation by angle (radians) about axis through center.
        public static Transform Rotation(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter)
            => Rotation(Math.Sin(angleRadians), Math.Cos(angleRadians), rotationAxis, rotationCenter);

        public static Transform Rotation(double angleRadians, Point3d rotationCenter)
            => Rotation(angleRadians, Vector3d.ZAxis, rotationCenter);

        public static Transform Rotation(double sinAngle, double cosAngle, Vector3d rotationAxis, Point3d rotationCenter)
        {
            var a = rotationAxis;
            if (!a.Unitize()) return Identity;
            double s = sinAngle, c = cosAngle;
            double len = Math.Sqrt(s * s + c * c);
            if (len > 0.0 && Math.Abs(len - 1.0) > 1e-12) { s /= len; c /= len; }
            double x = a.X, y = a.Y, z = a.Z, k = 1.0 - c;
            var t = Identity;
            t.M00 = c + x * x * k; t.M01 = x * y * k - z * s; t.M02 = x * z * k + y * s;
            t.M10 = y * x * k + z * s; t.M11 = c + y * y * k; t.M12 = y * z * k - x * s;
            t.M20 = z * x * k - y * s; t.M21 = z * y * k + x * s; t.M22 = c + z * z * k;
            Point3d p = rotationCenter;
            t.M03 = p.X - (t.M00 * p.X + t.M01 * p.Y + t.M02 * p.Z);
            t.M13 = p.Y - (t.M10 * p.X + t.M11 * p.Y + t.M12 * p.Z);
            t.M23 = p.Z - (t.M20 * p.X + t.M21 * p.Y + t.M22 * p.Z);
            return t;
        }

        /// Rotation turning startDirection onto endDirection about center.
        public static Transform Rotation(Vector3d startDirection, Vector3d endDirection, Point3d rotationCenter)
        {
            var a = startDirection; var b = endDirection;
            if (!a.Unitize() || !b.Unitize()) return Identity;
            var axis = Vector3d.CrossProduct(a, b);
            double s = axis.Length, c = a * b;
            if (s <= RhinoMath.ZeroTolerance)
            {
                if (c > 0.0) return Identity;
                axis.PerpendicularTo(a);
                return Rotation(0.0, -1.0, axis, rotationCenter);
            }
            return Rotation(s, c, axis, rotationCenter);
        }

        // plane-local coordinates -> world
        static Transform FromFrame(Plane p)
        {
            var t = Identity;
            t.M00 = p.XAxis.X; t.M01 = p.YAxis.X; t.M02 = p.ZAxis.X; t.M03 = p.Origin.X;
            t.M10 = p.XAxis.Y; t.M11 = p.YAxis.Y; t.M12 = p.ZAxis.Y; t.M13 = p.Origin.Y;
            t.M20 = p.XAxis.Z; t.M21 = p.YAxis.Z; t.M22 = p.ZAxis.Z; t.M23 = p.Origin.Z;
            return t;
        }

        // world -> plane-local coordinates (axes taken as orthonormal)
        static Transform ToFrame(Plane p)
        {
            var t = Identity;
            Vector3d x = p.XAxis, y = p.YAxis, z = p.ZAxis; var o = (Vector3d)p.Origin;
            t.M00 = x.X; t.M01 = x.Y; t.M02 = x.Z; t.M03 = -(x * o);
            t.M10 = y.X; t.M11 = y.Y; t.M12 = y.Z; t.M13 = -(y * o);
            t.M20 = z.X; t.M21 = z.Y; t.M22 = z.Z; t.M23 = -(z * o);
            return t;
        }

        /// Moves geometry from plane0 to plane1 (plane0's frame lands on plane1's frame).
        public static Transform PlaneToPlane(Plane plane0, Plane plane1) => FromFrame(plane1) * ToFrame(plane0);

        /// Coordinates relative to plane0 become coordinates relative to plane1 of the same world point.
        public static Transform ChangeBasis(Plane plane0, Plane plane1) => ToFrame(plane1) * FromFrame(plane0);

        public static Transform Mirror(Point3d pointOnMirrorPlane, Vector3d normalToMirrorPlane)
        {
            var n = normalToMirrorPlane;
            if (!n.Unitize()) return Identity;
            var t = Identity;
            double d = n * (Vector3d)pointOnMirrorPlane;
            t.M00 = 1 - 2 * n.X * n.X; t.M01 = -2 * n.X * n.Y; t.M02 = -2 * n.X * n.Z; t.M03 = 2 * d * n.X;
            t.M10 = -2 * n.Y * n.X; t.M11 = 1 - 2 * n.Y * n.Y; t.M12 = -2 * n.Y * n.Z; t.M13 = 2 * d * n.Y;
            t.M20 = -2 * n.Z * n.X; t.M21 = -2 * n.Z * n.Y; t.M22 = 1 - 2 * n.Z * n.Z; t.M23 = 2 * d * n.Z;
            return t;
        }

        public static Transform Mirror(Plane mirrorPlane) => Mirror(mirrorPlane.Origin, mirrorPlane.ZAxis);

        /// Orthogonal projection onto the plane.
        public static Transform PlanarProjection(Plane plane)
        {
            var n = plane.ZAxis;
            if (!n.Unitize()) return Identity;
            var t = Identity;
            double d = n * (Vector3d)plane.Origin;
            t.M00 = 1 - n.X * n.X; t.M01 = -n.X * n.Y; t.M02 = -n.X * n.Z; t.M03 = d * n.X;
            t.M10 = -n.Y * n.X; t.M11 = 1 - n.Y * n.Y; t.M12 = -n.Y * n.Z; t.M13 = d * n.Y;
            t.M20 = -n.Z * n.X; t.M21 = -n.Z * n.Y; t.M22 = 1 - n.Z * n.Z; t.M23 = d * n.Z;
            return t;
        }
    }
}
