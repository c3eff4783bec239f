// Stand-in helper (no RhinoCommon counterpart): plain maths shared by the curve, surface and Brep stand-ins.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    internal static class GeometryKit
    {
        public static Point3d Xf(Transform x, Point3d p)
        {
            double w = x.M30 * p.X + x.M31 * p.Y + x.M32 * p.Z + x.M33;
            if (w == 0.0) w = 1.0;
            return new Point3d(
                (x.M00 * p.X + x.M01 * p.Y + x.M02 * p.Z + x.M03) / w,
                (x.M10 * p.X + x.M11 * p.Y + x.M12 * p.Z + x.M13) / w,
                (x.M20 * p.X + x.M21 * p.Y + x.M22 * p.Z + x.M23) / w);
        }

        public static Vector3d XfV(Transform x, Vector3d v) => new Vector3d(
            x.M00 * v.X + x.M01 * v.Y + x.M02 * v.Z,
            x.M10 * v.X + x.M11 * v.Y + x.M12 * v.Z,
            x.M20 * v.X + x.M21 * v.Y + x.M22 * v.Z);

        public static Vector3d SubV(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d AddV(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d Sub(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d Add(Point3d a, Vector3d v) => new Point3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
        public static Point3d Lerp(Point3d a, Point3d b, double t) => new Point3d(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, a.Z + (b.Z - a.Z) * t);
        public static double Dot(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3d Cross(Vector3d a, Vector3d b) => new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static double Len(Vector3d v) => Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);
        public static double Dist(Point3d a, Point3d b) { double dx = a.X - b.X, dy = a.Y - b.Y, dz = a.Z - b.Z; return Math.Sqrt(dx * dx + dy * dy + dz * dz); }
        public static Vector3d Unit(Vector3d v) { double l = Len(v); return l > 0 ? new Vector3d(v.X / l, v.Y / l, v.Z / l) : new Vector3d(0, 0, 0); }
        public static Vector3d Scale(Vector3d v, double s) => new Vector3d(v.X * s, v.Y * s, v.Z * s);

        public static BoundingBox Box(IEnumerable<Point3d> pts)
        {
            bool any = false;
            double x0 = 0, y0 = 0, z0 = 0, x1 = 0, y1 = 0, z1 = 0;
            foreach (var p in pts)
            {
                if (!any) { x0 = x1 = p.X; y0 = y1 = p.Y; z0 = z1 = p.Z; any = true; continue; }
                x0 = Math.Min(x0, p.X); y0 = Math.Min(y0, p.Y); z0 = Math.Min(z0, p.Z);
                x1 = Math.Max(x1, p.X); y1 = Math.Max(y1, p.Y); z1 = Math.Max(z1, p.Z);
            }
            return any ? new BoundingBox(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1)) : BoundingBox.Empty;
        }

        public static BoundingBox BoxIn(IEnumerable<Point3d> pts, Transform x)
        {
            var list = new List<Point3d>();
            foreach (var p in pts) list.Add(Xf(x, p));
            return Box(list);
        }

        public static BoundingBox BoxInPlane(IEnumerable<Point3d> pts, Plane plane)
        {
            var list = new List<Point3d>();
            foreach (var p in pts) list.Add(ToPlane(plane, p));
            return Box(list);
        }

        public static Point3d ToPlane(Plane plane, Point3d p)
        {
            var d = Sub(p, plane.Origin);
            return new Point3d(Dot(d, plane.XAxis), Dot(d, plane.YAxis), Dot(d, plane.ZAxis));
        }

        public static Point3d FromPlane(Plane plane, double u, double v, double w = 0.0) => new Point3d(
            plane.Origin.X + plane.XAxis.X * u + plane.YAxis.X * v + plane.ZAxis.X * w,
            plane.Origin.Y + plane.XAxis.Y * u + plane.YAxis.Y * v + plane.ZAxis.Y * w,
            plane.Origin.Z + plane.XAxis.Z * u + plane.YAxis.Z * v + plane.ZAxis.Z * w);

        public static Vector3d AnyPerp(Vector3d v)
        {
            var a = Math.Abs(v.X) < 0.9 * Len(v) ? new Vector3d(1, 0, 0) : new Vector3d(0, 1, 0);
            return Unit(Cross(v, a));
        }

        public static Plane MakePlane(Point3d origin, Vector3d xAxis, Vector3d normal)
        {
            var z = Unit(normal);
            var x = Unit(xAxis);
            x = Unit(new Vector3d(x.X - z.X * Dot(x, z), x.Y - z.Y * Dot(x, z), x.Z - z.Z * Dot(x, z)));
            if (Len(x) < 0.5) x = AnyPerp(z);
            var y = Cross(z, x);
            return new Plane(origin, x, y);
        }

        /// <summary>Best plane through points: false if fewer than 3 non-collinear points (then a plane through the line is given).</summary>
        public static bool FitPlane(IList<Point3d> pts, double tol, out Plane plane, out double maxDev)
        {
            plane = Plane.Unset; maxDev = 0;
            if (pts == null || pts.Count == 0) return false;
            Point3d a = pts[0];
            int ib = -1; double db = -1;
            for (int i = 0; i < pts.Count; i++) { double d = Dist(a, pts[i]); if (d > db) { db = d; ib = i; } }
            if (db <= 1e-12) { plane = new Plane(a, new Vector3d(1, 0, 0), new Vector3d(0, 1, 0)); return false; }
            Point3d b = pts[ib];
            var ab = Unit(Sub(b, a));
            int ic = -1; double dc = -1;
            for (int i = 0; i < pts.Count; i++)
            {
                var ap = Sub(pts[i], a);
                double d = Len(Cross(ab, ap));
                if (d > dc) { dc = d; ic = i; }
            }
            if (dc <= Math.Max(tol, 1e-12))
            {
                Vector3d n = Math.Abs(ab.Z) < 0.999 ? Unit(Cross(ab, Cross(new Vector3d(0, 0, 1), ab))) : new Vector3d(1, 0, 0);
                if (Math.Abs(ab.Z) < 1e-12) n = new Vector3d(0, 0, 1);
                plane = MakePlane(a, ab, n);
                maxDev = dc;
                return false;
            }
            // Newell normal over the ordered points (gives a consistent orientation), fallback to cross product.
            double nx = 0, ny = 0, nz = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                var p = pts[i]; var q = pts[(i + 1) % pts.Count];
                nx += (p.Y - q.Y) * (p.Z + q.Z); ny += (p.Z - q.Z) * (p.X + q.X); nz += (p.X - q.X) * (p.Y + q.Y);
            }
            var nrm = new Vector3d(nx, ny, nz);
            if (Len(nrm) < 1e-12 * db * db) nrm = Cross(ab, Sub(pts[ic], a));
            nrm = Unit(nrm);
            double cx = 0, cy = 0, cz = 0;
            foreach (var p in pts) { cx += p.X; cy += p.Y; cz += p.Z; }
            var c = new Point3d(cx / pts.Count, cy / pts.Count, cz / pts.Count);
            plane = MakePlane(c, ab, nrm);
            foreach (var p in pts) maxDev = Math.Max(maxDev, Math.Abs(Dot(Sub(p, c), nrm)));
            return true;
        }

        // 5-point Gauss-Legendre on [0,1]
        public static readonly double[] GaussX = { 0.046910077030668, 0.230765344947158, 0.5, 0.769234655052842, 0.953089922969332 };
        public static readonly double[] GaussW = { 0.118463442528095, 0.239314335249683, 0.284444444444444, 0.239314335249683, 0.118463442528095 };

        /// <summary>Solves A x = b (rows of b are right-hand sides with k columns) by Gaussian elimination with pivoting.</summary>
        public static bool Solve(double[,] a, double[,] b)
        {
            int n = a.GetLength(0), k = b.GetLength(1);
            for (int c = 0; c < n; c++)
            {
                int piv = c; double best = Math.Abs(a[c, c]);
                for (int r = c + 1; r < n; r++) if (Math.Abs(a[r, c]) > best) { best = Math.Abs(a[r, c]); piv = r; }
                if (best < 1e-14) return false;
                if (piv != c)
                {
                    for (int j = 0; j < n; j++) { var t = a[c, j]; a[c, j] = a[piv, j]; a[piv, j] = t; }
                    for (int j = 0; j < k; j++) { var t = b[c, j]; b[c, j] = b[piv, j]; b[piv, j] = t; }
                }
                for (int r = 0; r < n; r++)
                {
                    if (r == c) continue;
                    double f = a[r, c] / a[c, c];
                    if (f == 0) continue;
                    for (int j = c; j < n; j++) a[r, j] -= f * a[c, j];
                    for (int j = 0; j < k; j++) b[r, j] -= f * b[c, j];
                }
            }
            for (int r = 0; r < n; r++) for (int j = 0; j < k; j++) b[r, j] /= a[r, r];
            return true;
        }

        /// <summary>Index of the knot span (in a full knot vector) holding t.</summary>
        public static int FindSpan(double[] U, int p, int n, double t)
        {
            // n = number of control points; valid spans p..n-1
            if (t >= U[n]) { int s = n - 1; while (s > p && U[s] >= U[s + 1]) s--; return s; }
            if (t <= U[p]) { int s = p; while (s < n - 1 && U[s + 1] <= U[p]) s++; return s; }
            int lo = p, hi = n;
            int mid = (lo + hi) / 2;
            while (t < U[mid] || t >= U[mid + 1])
            {
                if (t < U[mid]) hi = mid; else lo = mid;
                mid = (lo + hi) / 2;
            }
            return mid;
        }

        /// <summary>Boehm knot insertion on a full knot vector; returns new (U, cv).</summary>
        public static void InsertKnot(ref double[] U, ref double[][] cv, int p, double t)
        {
            int n = cv.Length;
            int k = FindSpan(U, p, n, t);
            int dim = cv[0].Length;
            var q = new double[n + 1][];
            for (int i = 0; i <= n; i++)
            {
                if (i <= k - p) q[i] = (double[])cv[i].Clone();
                else if (i > k) q[i] = (double[])cv[i - 1].Clone();
                else
                {
                    double den = U[i + p] - U[i];
                    double a = den == 0 ? 0 : (t - U[i]) / den;
                    q[i] = new double[dim];
                    for (int c = 0; c < dim; c++) q[i][c] = (1 - a) * cv[i - 1][c] + a * cv[i][c];
                }
            }
            var nu = new double[U.Length + 1];
            for (int i = 0; i <= k; i++) nu[i] = U[i];
            nu[k + 1] = t;
            for (int i = k + 1; i < U.Length; i++) nu[i + 1] = U[i];
            U = nu; cv = q;
        }

        public static double Clamp(double t, double a, double b) => t < a ? a : (t > b ? b : t);

        public static double PolygonAreaInPlane(IList<Point3d> pts, Plane plane, out double cu, out double cv)
        {
            double a = 0; cu = 0; cv = 0;
            int n = pts.Count;
            var uv = new Point3d[n];
            for (int i = 0; i < n; i++) uv[i] = ToPlane(plane, pts[i]);
            for (int i = 0; i < n; i++)
            {
                var p = uv[i]; var q = uv[(i + 1) % n];
                double c = p.X * q.Y - q.X * p.Y;
                a += c; cu += (p.X + q.X) * c; cv += (p.Y + q.Y) * c;
            }
            a *= 0.5;
            if (Math.Abs(a) > 1e-300) { cu /= (6 * a); cv /= (6 * a); }
            return a;
        }
    }
}
