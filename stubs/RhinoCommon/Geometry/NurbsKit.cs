// Stand-in helper (no RhinoCommon counterpart): NURBS evaluation (de Boor, hodographs, rational derivatives) for the curve and surface stand-ins.
using System;

namespace Rhino.Geometry
{
    internal static class NurbsKit
    {
        /// <summary>Full knot vector (with the two superfluous end knots) from Rhino-style knots.</summary>
        public static double[] Full(double[] knots)
        {
            var u = new double[knots.Length + 2];
            u[0] = knots[0];
            Array.Copy(knots, 0, u, 1, knots.Length);
            u[u.Length - 1] = knots[knots.Length - 1];
            return u;
        }

        static int Span(double[] U, int p, int n, double t, bool below)
        {
            int k = GeometryKit.FindSpan(U, p, n, t);
            if (below)
            {
                while (k > p && t <= U[k] && U[k] > U[p]) k--;
                while (k > p && U[k] >= U[k + 1]) k--;
            }
            return k;
        }

        static double[] DeBoor(double[] U, int p, double[][] cv, double t, bool below)
        {
            int n = cv.Length;
            int dim = cv[0].Length;
            if (p == 0)
            {
                int s = Span(U, 0, n, t, below);
                return (double[])cv[Math.Max(0, Math.Min(n - 1, s))].Clone();
            }
            int k = Span(U, p, n, t, below);
            var d = new double[p + 1][];
            for (int j = 0; j <= p; j++) d[j] = (double[])cv[j + k - p].Clone();
            for (int r = 1; r <= p; r++)
            {
                for (int j = p; j >= r; j--)
                {
                    int i = j + k - p;
                    double den = U[i + p - r + 1] - U[i];
                    double a = den == 0 ? 0 : (t - U[i]) / den;
                    for (int c = 0; c < dim; c++) d[j][c] = (1 - a) * d[j - 1][c] + a * d[j][c];
                }
            }
            return d[p];
        }

        /// <summary>Homogeneous derivatives 0..nd of a B-spline with full knots U, degree p, control points cv.</summary>
        public static double[][] HomDerivs(double[] U, int p, double[][] cv, double t, int nd, bool below)
        {
            int dim = cv[0].Length;
            var res = new double[nd + 1][];
            double[] u = U; double[][] q = cv; int deg = p;
            for (int k = 0; k <= nd; k++)
            {
                if (q == null || q.Length == 0 || deg < 0) { res[k] = new double[dim]; continue; }
                res[k] = DeBoor(u, deg, q, t, below);
                if (k == nd) break;
                if (deg == 0) { q = null; continue; }
                int n = q.Length;
                var nq = new double[n - 1][];
                for (int i = 0; i < n - 1; i++)
                {
                    double den = u[i + deg + 1] - u[i + 1];
                    double f = den == 0 ? 0 : deg / den;
                    nq[i] = new double[dim];
                    for (int c = 0; c < dim; c++) nq[i][c] = f * (q[i + 1][c] - q[i][c]);
                }
                var nu = new double[u.Length - 2];
                Array.Copy(u, 1, nu, 0, nu.Length);
                u = nu; q = nq; deg--;
                if (q.Length == 0) q = null;
            }
            return res;
        }

        static double Binom(int n, int k)
        {
            double r = 1;
            for (int i = 1; i <= k; i++) r = r * (n - k + i) / i;
            return r;
        }

        /// <summary>Euclidean derivatives from homogeneous ones (last coordinate is the weight).</summary>
        public static double[][] Rational(double[][] A)
        {
            int nd = A.Length - 1;
            int dim = A[0].Length - 1;
            var C = new double[nd + 1][];
            double w0 = A[0][dim];
            if (w0 == 0) w0 = 1;
            for (int k = 0; k <= nd; k++)
            {
                var v = new double[dim];
                for (int c = 0; c < dim; c++) v[c] = A[k][c];
                for (int i = 1; i <= k; i++)
                {
                    double f = Binom(k, i) * A[i][dim];
                    for (int c = 0; c < dim; c++) v[c] -= f * C[k - i][c];
                }
                for (int c = 0; c < dim; c++) v[c] /= w0;
                C[k] = v;
            }
            return C;
        }

        public static double[][] CurveDerivs(double[] knots, int order, double[][] cv, double t, int nd, bool below)
        {
            var A = HomDerivs(Full(knots), order - 1, cv, t, nd, below);
            return Rational(A);
        }

        /// <summary>Surface derivatives S[k][l] (k in u, l in v, k+l &lt;= nd) as euclidean 3-vectors.</summary>
        public static double[,][] SurfaceDerivs(double[] ku, double[] kv, int orderU, int orderV, double[,][] cv, double u, double v, int nd)
        {
            int nu = cv.GetLength(0), nv = cv.GetLength(1);
            var Uu = Full(ku); var Uv = Full(kv);
            // v-derivatives of each u-row
            var rows = new double[nu][][];
            for (int i = 0; i < nu; i++)
            {
                var row = new double[nv][];
                for (int j = 0; j < nv; j++) row[j] = cv[i, j];
                rows[i] = HomDerivs(Uv, orderV - 1, row, v, nd, false);
            }
            var A = new double[nd + 1, nd + 1][];
            for (int l = 0; l <= nd; l++)
            {
                var col = new double[nu][];
                for (int i = 0; i < nu; i++) col[i] = rows[i][l];
                var du = HomDerivs(Uu, orderU - 1, col, u, nd - l, false);
                for (int k = 0; k + l <= nd; k++) A[k, l] = du[k];
            }
            var S = new double[nd + 1, nd + 1][];
            for (int k = 0; k <= nd; k++)
            {
                for (int l = 0; k + l <= nd; l++)
                {
                    var val = new double[3];
                    for (int c = 0; c < 3; c++) val[c] = A[k, l][c];
                    for (int j = 1; j <= l; j++)
                    {
                        double f = Binom(l, j) * A[0, j][3];
                        for (int c = 0; c < 3; c++) val[c] -= f * S[k, l - j][c];
                    }
                    for (int i = 1; i <= k; i++)
                    {
                        double f = Binom(k, i) * A[i, 0][3];
                        for (int c = 0; c < 3; c++) val[c] -= f * S[k - i, l][c];
                        double s2 = 0;
                        for (int j = 1; j <= l; j++)
                        {
                            double g = Binom(k, i) * Binom(l, j) * A[i, j][3];
                            for (int c = 0; c < 3; c++) val[c] -= g * S[k - i, l - j][c];
                            s2 += g;
                        }
                    }
                    double w = A[0, 0][3];
                    if (w == 0) w = 1;
                    for (int c = 0; c < 3; c++) val[c] /= w;
                    S[k, l] = val;
                }
            }
            return S;
        }

        /// <summary>Clamped uniform knots (Rhino style, length n+order-2) over [0, n-order+1] times spacing.</summary>
        public static double[] ClampedUniform(int order, int n, double spacing = 1.0)
        {
            int p = order - 1;
            var k = new double[n + order - 2];
            int spans = n - p;
            for (int i = 0; i < k.Length; i++)
            {
                int idx = i - (p - 1);
                k[i] = spacing * Math.Max(0, Math.Min(spans, idx));
            }
            return k;
        }

        public static double[] PeriodicUniform(int order, int n, double spacing = 1.0)
        {
            var k = new double[n + order - 2];
            int p = order - 1;
            for (int i = 0; i < k.Length; i++) k[i] = spacing * (i - (p - 1));
            return k;
        }

        /// <summary>Inserts knot t up to multiplicity m (Rhino-style knots, homogeneous cvs).</summary>
        public static void Insert(ref double[] knots, ref double[][] cv, int order, double t, int times)
        {
            var U = Full(knots);
            int p = order - 1;
            for (int r = 0; r < times; r++) GeometryKit.InsertKnot(ref U, ref cv, p, t);
            var k = new double[U.Length - 2];
            Array.Copy(U, 1, k, 0, k.Length);
            knots = k;
        }

        public static int Multiplicity(double[] knots, double t, double tol = 0.0)
        {
            int m = 0;
            foreach (var k in knots) if (Math.Abs(k - t) <= tol) m++;
            return m;
        }
    }
}
