// Stand-in for RhinoCommon's Rhino.Geometry.Plane: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Rhino.Geometry
{
    public enum PlaneFitResult { Failure = -1, Success = 0, Inconclusive = 1 }

    /// An origin and a right-handed orthonormal frame.
    [Serializable]
    public struct Plane : IEquatable<Plane>
    {
        Point3d m_origin;
        Vector3d m_xaxis, m_yaxis, m_zaxis;

        /// Plane through origin with the given normal; X and Y axes are chosen.
        public Plane(Point3d origin, Vector3d normal)
        {
            m_origin = origin;
            m_zaxis = normal;
            m_xaxis = Vector3d.Zero;
            m_yaxis = Vector3d.Zero;
            if (!m_zaxis.Unitize()) { this = Unset; return; }
            m_xaxis.PerpendicularTo(m_zaxis);
            m_xaxis.Unitize();
            m_yaxis = Vector3d.CrossProduct(m_zaxis, m_xaxis);
            m_yaxis.Unitize();
        }

        /// Plane through origin; X along xDirection, Y from yDirection made perpendicular.
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            m_origin = origin;
            m_xaxis = xDirection;
            m_yaxis = Vector3d.Zero;
            m_zaxis = Vector3d.Zero;
            if (!m_xaxis.Unitize()) { this = Unset; return; }
            m_yaxis = yDirection - (yDirection * m_xaxis) * m_xaxis;
            if (!m_yaxis.Unitize() || m_yaxis.Length < 0.5) { this = Unset; return; }
            m_zaxis = Vector3d.CrossProduct(m_xaxis, m_yaxis);
            if (!m_zaxis.Unitize()) { this = Unset; return; }
            // keep Y exactly perpendicular after rounding
            m_yaxis = Vector3d.CrossProduct(m_zaxis, m_xaxis);
            m_yaxis.Unitize();
        }

        /// Plane through three points: origin, a point on the X axis, a point in the Y direction.
        public Plane(Point3d origin, Point3d xPoint, Point3d yPoint) : this(origin, xPoint - origin, yPoint - origin) { }

        public Point3d Origin { get => m_origin; set => m_origin = value; }
        public double OriginZ { get => m_origin.Z; set => m_origin.Z = value; }
        public Vector3d XAxis { get => m_xaxis; set => m_xaxis = value; }
        public Vector3d YAxis { get => m_yaxis; set => m_yaxis = value; }
        public Vector3d ZAxis { get => m_zaxis; set => m_zaxis = value; }
        public Vector3d Normal => m_zaxis;

        public static Plane WorldXY => Make(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);
        public static Plane WorldYZ => Make(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis, Vector3d.XAxis);
        public static Plane WorldZX => Make(Point3d.Origin, Vector3d.ZAxis, Vector3d.XAxis, Vector3d.YAxis);
        public static Plane Unset => Make(Point3d.Unset, Vector3d.Unset, Vector3d.Unset, Vector3d.Unset);

        static Plane Make(Point3d o, Vector3d x, Vector3d y, Vector3d z)
        {
            var p = new Plane();
            p.m_origin = o; p.m_xaxis = x; p.m_yaxis = y; p.m_zaxis = z;
            return p;
        }

        public bool IsValid
        {
            get
            {
                if (!m_origin.IsValid || !m_xaxis.IsValid || !m_yaxis.IsValid || !m_zaxis.IsValid) return false;
                const double tol = 1e-8;
                if (Math.Abs(m_xaxis.Length - 1) > tol || Math.Abs(m_yaxis.Length - 1) > tol || Math.Abs(m_zaxis.Length - 1) > tol) return false;
                if (Math.Abs(m_xaxis * m_yaxis) > tol || Math.Abs(m_yaxis * m_zaxis) > tol || Math.Abs(m_zaxis * m_xaxis) > tol) return false;
                return Vector3d.CrossProduct(m_xaxis, m_yaxis) * m_zaxis > 0.0;
            }
        }

        public Point3d PointAt(double u, double v) => m_origin + u * m_xaxis + v * m_yaxis;
        public Point3d PointAt(double u, double v, double w) => m_origin + u * m_xaxis + v * m_yaxis + w * m_zaxis;

        public bool ClosestParameter(Point3d testPoint, out double s, out double t)
        {
            var v = testPoint - m_origin;
            s = v * m_xaxis;
            t = v * m_yaxis;
            return IsValid || (m_xaxis.IsValid && m_yaxis.IsValid && m_origin.IsValid);
        }

        public Point3d ClosestPoint(Point3d testPoint)
        {
            var v = testPoint - m_origin;
            return PointAt(v * m_xaxis, v * m_yaxis);
        }

        /// Signed distance: positive on the side the normal points to.
        public double DistanceTo(Point3d testPoint) => (testPoint - m_origin) * m_zaxis;

        /// Coordinates of ptSample in this plane's frame (x, y along the axes, z above the plane).
        public bool RemapToPlaneSpace(Point3d ptSample, out Point3d ptPlane)
        {
            var v = ptSample - m_origin;
            ptPlane = new Point3d(v * m_xaxis, v * m_yaxis, v * m_zaxis);
            return true;
        }

        public bool Transform(Transform xform)
        {
            if (!xform.IsValid) return false;
            Point3d o = xform * m_origin;
            Vector3d x = (xform * (m_origin + m_xaxis)) - o;
            Vector3d y = (xform * (m_origin + m_yaxis)) - o;
            var p = new Plane(o, x, y);
            if (!p.IsValid) return false;
            this = p;
            return true;
        }

        public bool Rotate(double angle, Vector3d axis)
        {
            var t = Geometry.Transform.Rotation(angle, axis, m_origin);
            var o = t * m_origin;
            var x = t * m_xaxis; var y = t * m_yaxis; var z = t * m_zaxis;
            m_origin = o; m_xaxis = x; m_yaxis = y; m_zaxis = z;
            return true;
        }

        /// Swaps the X and Y axes and reverses Z, so the frame stays right-handed.
        public void Flip()
        {
            var x = m_xaxis;
            m_xaxis = m_yaxis; m_yaxis = x; m_zaxis = -m_zaxis;
        }

        public bool Equals(Plane other) => this == other;
        public override bool Equals(object obj) => obj is Plane p && this == p;
        public override int GetHashCode() => m_origin.GetHashCode() ^ (m_xaxis.GetHashCode() * 31) ^ (m_yaxis.GetHashCode() * 17) ^ (m_zaxis.GetHashCode() * 7);
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "Origin={0} XAxis={1}, YAxis={2}, ZAxis={3}", m_origin, m_xaxis, m_yaxis, m_zaxis);

        public static bool operator ==(Plane a, Plane b) =>
            a.m_origin == b.m_origin && a.m_xaxis == b.m_xaxis && a.m_yaxis == b.m_yaxis && a.m_zaxis == b.m_zaxis;
        public static bool operator !=(Plane a, Plane b) => !(a == b);

        /// Least-squares plane through the points: origin at their centroid, normal along the
        /// direction of least spread, X along the direction of most spread.
        public static PlaneFitResult FitPlaneToPoints(IEnumerable<Point3d> points, out Plane plane)
        {
            plane = Unset;
            if (points == null) return PlaneFitResult.Failure;
            var pts = points.Where(p => p.IsValid).ToList();
            if (pts.Count < 2) return PlaneFitResult.Failure;
            double cx = 0, cy = 0, cz = 0;
            foreach (var p in pts) { cx += p.X; cy += p.Y; cz += p.Z; }
            var c = new Point3d(cx / pts.Count, cy / pts.Count, cz / pts.Count);
            var m = new double[3, 3];
            foreach (var p in pts)
            {
                var d = p - c;
                for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) m[i, j] += d[i] * d[j];
            }
            SymmetricEigen(m, out double[] values, out Vector3d[] vectors);
            // sort descending
            int[] idx = { 0, 1, 2 };
            Array.Sort(idx, (a, b) => values[b].CompareTo(values[a]));
            double scale = Math.Max(values[idx[0]], 0.0);
            if (!(scale > 0.0)) return PlaneFitResult.Failure;
            var x = vectors[idx[0]]; x.Unitize();
            var z = vectors[idx[2]]; z.Unitize();
            var y = Vector3d.CrossProduct(z, x); y.Unitize();
            z = Vector3d.CrossProduct(x, y); z.Unitize();
            plane = Make(c, x, y, z);
            bool collinear = values[idx[1]] <= scale * 1e-20 || pts.Count < 3;
            return collinear ? PlaneFitResult.Inconclusive : PlaneFitResult.Success;
        }

        // Jacobi eigen decomposition of a symmetric 3x3 matrix.
        static void SymmetricEigen(double[,] src, out double[] values, out Vector3d[] vectors)
        {
            var a = (double[,])src.Clone();
            var v = new double[3, 3];
            for (int i = 0; i < 3; i++) v[i, i] = 1.0;
            for (int sweep = 0; sweep < 50; sweep++)
            {
                double off = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]);
                if (off == 0.0) break;
                for (int p = 0; p < 2; p++)
                    for (int q = p + 1; q < 3; q++)
                    {
                        if (a[p, q] == 0.0) continue;
                        double theta = (a[q, q] - a[p, p]) / (2.0 * a[p, q]);
                        double t = Math.Sign(theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1.0));
                        if (theta == 0.0) t = 1.0;
                        double c = 1.0 / Math.Sqrt(t * t + 1.0), s = t * c;
                        for (int k = 0; k < 3; k++)
                        {
                            double akp = a[k, p], akq = a[k, q];
                            a[k, p] = c * akp - s * akq;
                            a[k, q] = s * akp + c * akq;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double apk = a[p, k], aqk = a[q, k];
                            a[p, k] = c * apk - s * aqk;
                            a[q, k] = s * apk + c * aqk;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double vkp = v[k, p], vkq = v[k, q];
                            v[k, p] = c * vkp - s * vkq;
                            v[k, q] = s * vkp + c * vkq;
                        }
                    }
            }
            values = new[] { a[0, 0], a[1, 1], a[2, 2] };
            vectors = new[] { new Vector3d(v[0, 0], v[1, 0], v[2, 0]), new Vector3d(v[0, 1], v[1, 1], v[2, 1]), new Vector3d(v[0, 2], v[1, 2], v[2, 2]) };
        }
    }
}
