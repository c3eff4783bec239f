// Stand-in for RhinoCommon's Rhino.Geometry.Transform: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Rhino.Geometry
{
    public enum TransformSimilarityType { OrientationReversing = -1, NotSimilarity = 0, OrientationPreserving = 1 }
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

        public Transform(Transform xform) : this() { this = xform; }

        public double this[int row, int column]
        {
            get
            {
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
        public static Transform Unset
        {
            get
            {
                var t = new Transform();
                for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) t[i, j] = RhinoMath.UnsetValue;
                return t;
            }
        }

        public bool IsValid
        {
            get
            {
                for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) if (!RhinoMath.IsValidDouble(this[i, j])) return false;
                return true;
            }
        }
        public bool IsIdentity => this == Identity;
        public bool IsZero
        {
            get
            {
                for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) if (this[i, j] != 0.0) return false;
                return true;
            }
        }
        public bool IsZero4x4 => IsZero;
        public bool IsAffine => M30 == 0.0 && M31 == 0.0 && M32 == 0.0 && M33 == 1.0;
        public bool IsLinear => IsAffine && M03 == 0.0 && M13 == 0.0 && M23 == 0.0;
        public bool IsRotation
        {
            get
            {
                if (!IsLinear) return false;
                var x = new Vector3d(M00, M10, M20); var y = new Vector3d(M01, M11, M21); var z = new Vector3d(M02, M12, M22);
                const double tol = 1e-9;
                return Math.Abs(x * x - 1) < tol && Math.Abs(y * y - 1) < tol && Math.Abs(z * z - 1) < tol &&
                       Math.Abs(x * y) < tol && Math.Abs(y * z) < tol && Math.Abs(z * x) < tol && Determinant > 0;
            }
        }

        public double Determinant
        {
            get
            {
                double[,] a = ToArray();
                return Det(a, 4);
            }
        }

        double[,] ToArray()
        {
            var a = new double[4, 4];
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) a[i, j] = this[i, j];
            return a;
        }

        static double Det(double[,] src, int n)
        {
            var a = (double[,])src.Clone();
            double det = 1.0;
            for (int c = 0; c < n; c++)
            {
                int p = c;
                for (int r = c + 1; r < n; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                if (a[p, c] == 0.0) return 0.0;
                if (p != c) { for (int k = 0; k < n; k++) { double t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t; } det = -det; }
                det *= a[c, c];
                for (int r = c + 1; r < n; r++)
                {
                    double f = a[r, c] / a[c, c];
                    for (int k = c; k < n; k++) a[r, k] -= f * a[c, k];
                }
            }
            return det;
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

        public Transform Transpose()
        {
            var t = new Transform();
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) t[i, j] = this[j, i];
            return t;
        }

        public TransformSimilarityType SimilarityType
        {
            get
            {
                if (!IsAffine) return TransformSimilarityType.NotSimilarity;
                var x = new Vector3d(M00, M10, M20); var y = new Vector3d(M01, M11, M21); var z = new Vector3d(M02, M12, M22);
                double s = x.Length;
                if (!(s > 0.0)) return TransformSimilarityType.NotSimilarity;
                double tol = 1e-9 * s * s;
                if (Math.Abs(y * y - s * s) > tol || Math.Abs(z * z - s * s) > tol || Math.Abs(x * y) > tol || Math.Abs(y * z) > tol || Math.Abs(z * x) > tol)
                    return TransformSimilarityType.NotSimilarity;
                return Vector3d.CrossProduct(x, y) * z > 0 ? TransformSimilarityType.OrientationPreserving : TransformSimilarityType.OrientationReversing;
            }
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

        public Point3d[] TransformList(IEnumerable<Point3d> points)
        {
            if (points == null) return null;
            var t = this;
            return points.Select(p => t * p).ToArray();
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

        public override string ToString()
        {
            var ci = CultureInfo.InvariantCulture;
            return string.Format(ci, "R0=({0},{1},{2},{3}), R1=({4},{5},{6},{7}), R2=({8},{9},{10},{11}), R3=({12},{13},{14},{15})",
                M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33);
        }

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
        public static Point3f operator *(Transform m, Point3f p) { p.Transform(m); return p; }
        public static Point4d operator *(Transform m, Point4d p) { p.Transform(m); return p; }
        public static Transform Multiply(Transform a, Transform b) => a * b;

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

        /// Rotation (linear map) taking x0, y0, z0 onto x1, y1, z1.
        public static Transform Rotation(Vector3d x0, Vector3d y0, Vector3d z0, Vector3d x1, Vector3d y1, Vector3d z1)
        {
            var f0 = new Transform(1.0);
            f0.M00 = x0.X; f0.M01 = y0.X; f0.M02 = z0.X;
            f0.M10 = x0.Y; f0.M11 = y0.Y; f0.M12 = z0.Y;
            f0.M20 = x0.Z; f0.M21 = y0.Z; f0.M22 = z0.Z;
            var f1 = new Transform(1.0);
            f1.M00 = x1.X; f1.M01 = y1.X; f1.M02 = z1.X;
            f1.M10 = x1.Y; f1.M11 = y1.Y; f1.M12 = z1.Y;
            f1.M20 = x1.Z; f1.M21 = y1.Z; f1.M22 = z1.Z;
            if (!f0.TryGetInverse(out Transform inv)) return ZeroTransformation;
            return f1 * inv;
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

        /// Coordinates in basis (initialBasisX, Y, Z) become coordinates in basis (finalBasisX, Y, Z).
        public static Transform ChangeBasis(Vector3d initialBasisX, Vector3d initialBasisY, Vector3d initialBasisZ,
                                            Vector3d finalBasisX, Vector3d finalBasisY, Vector3d finalBasisZ)
        {
            var f0 = new Transform(1.0);
            f0.M00 = initialBasisX.X; f0.M01 = initialBasisY.X; f0.M02 = initialBasisZ.X;
            f0.M10 = initialBasisX.Y; f0.M11 = initialBasisY.Y; f0.M12 = initialBasisZ.Y;
            f0.M20 = initialBasisX.Z; f0.M21 = initialBasisY.Z; f0.M22 = initialBasisZ.Z;
            var f1 = new Transform(1.0);
            f1.M00 = finalBasisX.X; f1.M01 = finalBasisY.X; f1.M02 = finalBasisZ.X;
            f1.M10 = finalBasisX.Y; f1.M11 = finalBasisY.Y; f1.M12 = finalBasisZ.Y;
            f1.M20 = finalBasisX.Z; f1.M21 = finalBasisY.Z; f1.M22 = finalBasisZ.Z;
            if (!f1.TryGetInverse(out Transform inv)) return ZeroTransformation;
            return inv * f0;
        }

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

        /// Maps the plane's X, Y, Z axes onto x, y, z about the plane's origin.
        public static Transform Shear(Plane plane, Vector3d x, Vector3d y, Vector3d z)
        {
            var m = Identity;
            // in plane-local coordinates the images of the unit axes are the local coordinates of x, y, z
            var toLocal = ToFrame(plane);
            Vector3d lx = toLocal * x, ly = toLocal * y, lz = toLocal * z;
            m.M00 = lx.X; m.M01 = ly.X; m.M02 = lz.X;
            m.M10 = lx.Y; m.M11 = ly.Y; m.M12 = lz.Y;
            m.M20 = lx.Z; m.M21 = ly.Z; m.M22 = lz.Z;
            return FromFrame(plane) * m * toLocal;
        }
    }
}
