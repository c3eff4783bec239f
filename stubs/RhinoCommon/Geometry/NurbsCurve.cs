// Stand-in for RhinoCommon's Rhino.Geometry.NurbsCurve: only the members this project calls.
// Real NURBS: Rhino-style knot vector (count = points + order - 2), homogeneous control points, de Boor evaluation.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    public class NurbsCurve : Curve
    {
        internal int m_order;
        internal bool m_rational;
        internal int m_dim = 3;
        internal double[][] m_cv;   // homogeneous: x*w, y*w, z*w, w
        internal double[] m_knots;  // Rhino style

        /// <summary>
        /// The dimension argument is only stored. Every control point is kept as x, y, z and a
        /// weight, whatever the dimension or rational flag. RhinoCommon sizes each control point by
        /// the dimension, plus a weight only when the curve is rational.
        /// </summary>
        public NurbsCurve(int dimension, bool rational, int order, int pointCount)
        {
            m_dim = dimension; m_rational = rational; m_order = Math.Max(2, order);
            pointCount = Math.Max(pointCount, 0);
            m_cv = new double[pointCount][];
            for (int i = 0; i < pointCount; i++) m_cv[i] = new double[] { 0, 0, 0, 1 };
            m_knots = new double[Math.Max(0, pointCount + m_order - 2)];
            if (pointCount >= m_order) m_knots = NurbsKit.ClampedUniform(m_order, pointCount);
        }
        internal NurbsCurve(NurbsCurve other)
        {
            m_order = other.m_order; m_rational = other.m_rational; m_dim = other.m_dim;
            m_cv = other.m_cv.Select(c => (double[])c.Clone()).ToArray();
            m_knots = (double[])other.m_knots.Clone();
        }
        internal NurbsCurve(int order, double[] knots, double[][] cv, bool rational)
        {
            m_order = order; m_knots = knots; m_cv = cv; m_rational = rational;
        }

        public override GeometryBase Duplicate() => CopyBaseTo(new NurbsCurve(this));
        public override NurbsCurve ToNurbsCurve() => new NurbsCurve(this);

        public NurbsCurvePointList Points => new NurbsCurvePointList(this);
        public NurbsCurveKnotList Knots => new NurbsCurveKnotList(this);
        public override int Degree => m_order - 1;
        public bool IsRational => m_rational;
        internal override int SpanCount
        {
            get
            {
                int n = 0;
                for (int i = m_order - 2; i < m_cv.Length - 1; i++) if (m_knots[i + 1] > m_knots[i]) n++;
                return Math.Max(1, n);
            }
        }
        /// <summary>
        /// Validity here checks only the control-point and knot counts and a non-empty domain.
        /// RhinoCommon's IsValid also rejects a knot vector whose values decrease.
        /// </summary>
        public override bool IsValid => m_cv.Length >= m_order && m_knots.Length == m_cv.Length + m_order - 2 && Domain.T1 > Domain.T0;

        public override Interval Domain
        {
            get => m_cv.Length >= m_order && m_knots.Length > 0 ? new Interval(m_knots[m_order - 2], m_knots[m_cv.Length - 1]) : new Interval(0, 0);
            set
            {
                var d = Domain;
                if (value.T1 <= value.T0 || d.T1 <= d.T0) return;
                double s = (value.T1 - value.T0) / (d.T1 - d.T0);
                for (int i = 0; i < m_knots.Length; i++) m_knots[i] = value.T0 + (m_knots[i] - d.T0) * s;
            }
        }

        internal Point3d Cv(int i) { var c = m_cv[i]; double w = c[3] == 0 ? 1 : c[3]; return new Point3d(c[0] / w, c[1] / w, c[2] / w); }
        internal void SetCv(int i, Point3d p, double w) { m_cv[i] = new[] { p.X * w, p.Y * w, p.Z * w, w }; if (w != 1.0) m_rational = true; }

        internal override Point3d Eval(double t)
        {
            if (m_cv.Length < m_order) return Point3d.Unset;
            var d = NurbsKit.CurveDerivs(m_knots, m_order, m_cv, t, 0, false);
            return new Point3d(d[0][0], d[0][1], d[0][2]);
        }
        internal override Vector3d[] Derivs(double t, int count, CurveEvaluationSide side)
        {
            var r = new Vector3d[count + 1];
            if (m_cv.Length < m_order) return r;
            var d = NurbsKit.CurveDerivs(m_knots, m_order, m_cv, t, count, side == CurveEvaluationSide.Below);
            for (int i = 0; i <= count; i++) r[i] = new Vector3d(d[i][0], d[i][1], d[i][2]);
            return r;
        }
        internal override IEnumerable<double> SpanBreaks()
        {
            var d = Domain;
            return m_knots.Where(k => k > d.T0 && k < d.T1).Distinct();
        }
        internal override IEnumerable<double> SampleParams()
        {
            var b = new List<double> { Domain.T0 };
            b.AddRange(SpanBreaks()); b.Add(Domain.T1);
            for (int i = 0; i + 1 < b.Count; i++)
                for (int j = 0; j < 8; j++) yield return b[i] + (b[i + 1] - b[i]) * j / 8;
            yield return Domain.T1;
        }
        internal override IEnumerable<Point3d> HullPoints()
        {
            for (int i = 0; i < m_cv.Length; i++) yield return Cv(i);
        }
        /// <summary>
        /// The accurate box is built from 400 sampled points plus the two ends, so an extreme lying
        /// between samples can be missed. RhinoCommon returns a tight box when accurate is true.
        /// </summary>
        public override BoundingBox GetBoundingBox(bool accurate) => accurate ? K.Box(DenseParams(400).Select(Eval).Concat(new[] { PointAtStart, PointAtEnd })) : K.Box(HullPoints());

        internal override IEnumerable<double> Kinks()
        {
            var d = Domain;
            foreach (var k in SpanBreaks())
            {
                if (NurbsKit.Multiplicity(m_knots, k) < Degree) continue;
                var a = K.Unit(Derivs(k, 1, CurveEvaluationSide.Below)[1]);
                var b = K.Unit(Derivs(k, 1, CurveEvaluationSide.Above)[1]);
                if (K.Dot(a, b) < 1 - 1e-9) yield return k;
            }
        }

        public override bool IsClosed => m_cv.Length >= m_order && (IsPeriodic || K.Dist(PointAtStart, PointAtEnd) <= 1e-12 * Math.Max(1.0, K.Len(new Vector3d(PointAtStart))) && m_cv.Length > 2);
        public override bool IsPeriodic
        {
            get
            {
                int p = Degree, n = m_cv.Length;
                if (n < 2 * p || p < 1) return false;
                if (m_knots[0] == m_knots[p - 1]) return false; // clamped start
                for (int i = 0; i < p; i++)
                {
                    var a = m_cv[i]; var b = m_cv[n - p + i];
                    for (int c = 0; c < 4; c++) if (Math.Abs(a[c] - b[c]) > 1e-12 * (1 + Math.Abs(a[c]))) return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Each control point is mapped as a Euclidean point and keeps its old weight, so weights
        /// never change here. RhinoCommon transforms the homogeneous control points, so a
        /// projective transform also changes the weights there.
        /// </summary>
        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < m_cv.Length; i++)
            {
                double w = m_cv[i][3];
                SetCv(i, K.Xf(xform, Cv(i)), w);
            }
            return true;
        }

        public override bool Reverse()
        {
            Array.Reverse(m_cv);
            var k = m_knots.Reverse().Select(x => -x).ToArray();
            m_knots = k;
            return true;
        }

        internal override bool SetStartPoint(Point3d point) { if (m_cv.Length == 0) return false; SetCv(0, point, m_cv[0][3]); return true; }
        internal override bool SetEndPoint(Point3d point) { if (m_cv.Length == 0) return false; SetCv(m_cv.Length - 1, point, m_cv[m_cv.Length - 1][3]); return true; }

        public override bool IsPolyline() => Degree == 1 || (IsLinear() && Degree >= 1);
        internal override List<Point3d> PolylinePoints()
        {
            if (Degree == 1) return HullPoints().ToList();
            if (IsLinear()) return new List<Point3d> { PointAtStart, PointAtEnd };
            return null;
        }

        public override Curve Trim(double t0, double t1)
        {
            var d = Domain;
            if (t0 > t1)
            {
                if (!IsClosed) { var tmp = t0; t0 = t1; t1 = tmp; }
                else
                {
                    var a = Trim(t0, d.T1); var b = Trim(d.T0, t1);
                    if (a == null) return b; if (b == null) return a;
                    var na = (NurbsCurve)a; var nb = (NurbsCurve)b;
                    return Join(na, nb);
                }
            }
            t0 = Math.Max(t0, d.T0); t1 = Math.Min(t1, d.T1);
            if (t1 - t0 <= 1e-14 * Math.Max(1, Math.Abs(d.T1 - d.T0))) return null;
            return Extract(t0, t1);
        }

        NurbsCurve Extract(double t0, double t1)
        {
            int p = Degree;
            var U = NurbsKit.Full(m_knots);
            var cv = m_cv.Select(c => (double[])c.Clone()).ToArray();
            foreach (var t in new[] { t0, t1 })
            {
                int have = U.Count(u => u == t);
                for (int r = have; r < p; r++) GeometryKit.InsertKnot(ref U, ref cv, p, t);
            }
            int last0 = Array.LastIndexOf(U, t0);
            int i0 = last0 - p;
            int first1 = Array.IndexOf(U, t1);
            int i1 = first1 - 1;
            if (i0 < 0 || i1 >= cv.Length || i1 - i0 + 1 < p + 1) return null;
            var ncv = new double[i1 - i0 + 1][];
            Array.Copy(cv, i0, ncv, 0, ncv.Length);
            var nU = new double[ncv.Length + p + 1];
            Array.Copy(U, i0, nU, 0, nU.Length);
            var nk = new double[nU.Length - 2];
            Array.Copy(nU, 1, nk, 0, nk.Length);
            var res = new NurbsCurve(m_order, nk, ncv, m_rational);
            return res;
        }

        /// <summary>Joins two clamped curves of equal degree (end of a at start of b) into one.</summary>
        internal static NurbsCurve Join(NurbsCurve a, NurbsCurve b)
        {
            if (a.Degree != b.Degree) return null;
            int p = a.Degree;
            double shift = a.Domain.T1 - b.Domain.T0;
            var k = new List<double>(a.m_knots);
            // a ends with p copies of its end knot; b starts with p copies of its start knot. Keep p copies at the joint.
            k.AddRange(b.m_knots.Skip(p).Select(x => x + shift));
            var cv = new List<double[]>(a.m_cv.Select(c => (double[])c.Clone()));
            cv.AddRange(b.m_cv.Skip(1).Select(c => (double[])c.Clone()));
            return new NurbsCurve(a.m_order, k.ToArray(), cv.ToArray(), a.m_rational || b.m_rational);
        }

        public override bool ChangeClosedCurveSeam(double t)
        {
            if (!IsClosed) return false;
            var d = Domain;
            if (t <= d.T0 || t >= d.T1) return true;
            var a = Extract(t, d.T1); var b = Extract(d.T0, t);
            if (a == null || b == null) return false;
            var j = Join(a, b);
            if (j == null) return false;
            m_cv = j.m_cv; m_knots = j.m_knots; m_rational = j.m_rational;
            Domain = new Interval(t, t + (d.T1 - d.T0));
            return true;
        }

        public bool IncreaseDegree(int desiredDegree)
        {
            if (desiredDegree < Degree) return false;
            while (Degree < desiredDegree) if (!ElevateOnce()) return false;
            return true;
        }

        bool ElevateOnce()
        {
            // split into Bezier pieces, elevate each, reassemble with full-multiplicity interior knots, then remove what can be removed
            int p = Degree;
            var d = Domain;
            var breaks = new List<double> { d.T0 };
            breaks.AddRange(SpanBreaks()); breaks.Add(d.T1);
            var pieces = new List<double[][]>();
            for (int i = 0; i + 1 < breaks.Count; i++)
            {
                var seg = Extract(breaks[i], breaks[i + 1]);
                if (seg == null || seg.m_cv.Length != p + 1) return false;
                var q = new double[p + 2][];
                for (int j = 0; j <= p + 1; j++)
                {
                    double a = (double)j / (p + 1);
                    q[j] = new double[4];
                    for (int c = 0; c < 4; c++)
                        q[j][c] = (j > 0 ? a * seg.m_cv[j - 1][c] : 0) + (j <= p ? (1 - a) * seg.m_cv[j][c] : 0);
                }
                pieces.Add(q);
            }
            var multiplicity = new Dictionary<double, int>();
            foreach (var b in breaks.Skip(1).Take(breaks.Count - 2)) multiplicity[b] = NurbsKit.Multiplicity(m_knots, b) + 1;
            int np = p + 1;
            var knots = new List<double>();
            for (int i = 0; i < np; i++) knots.Add(d.T0);
            var cvs = new List<double[]>();
            cvs.AddRange(pieces[0]);
            for (int i = 1; i < pieces.Count; i++)
            {
                for (int r = 0; r < np; r++) knots.Add(breaks[i]);
                cvs.AddRange(pieces[i].Skip(1));
            }
            for (int i = 0; i < np; i++) knots.Add(d.T1);
            var res = new NurbsCurve(np + 1, knots.ToArray(), cvs.ToArray(), m_rational);
            // knot removal back to the original continuity
            for (int i = 1; i + 1 < breaks.Count; i++)
            {
                int target = multiplicity[breaks[i]];
                while (NurbsKit.Multiplicity(res.m_knots, breaks[i]) > target && res.RemoveKnot(breaks[i])) { }
            }
            m_order = res.m_order; m_knots = res.m_knots; m_cv = res.m_cv;
            return true;
        }

        /// <summary>Removes one copy of interior knot u when the curve shape allows (Tiller's test, exact tolerance).</summary>
        internal bool RemoveKnot(double u)
        {
            int p = Degree;
            var U = NurbsKit.Full(m_knots);
            int r = Array.LastIndexOf(U, u);
            int s = U.Count(x => x == u);
            if (r < 0 || s == 0) return false;
            int first = r - p, last = r - s;
            int n = m_cv.Length;
            var temp = new double[2 * p + 1][];
            int off = first - 1;
            temp[0] = m_cv[off];
            temp[last + 1 - off] = m_cv[last + 1];
            int i = first, j = last, ii = 1, jj = last - off;
            while (j - i > 0)
            {
                double ai = (u - U[i]) / (U[i + p + 1] - U[i]);
                double aj = (u - U[j]) / (U[j + p + 1] - U[j]);
                temp[ii] = new double[4]; temp[jj] = new double[4];
                for (int c = 0; c < 4; c++)
                {
                    temp[ii][c] = (m_cv[i][c] - (1 - ai) * temp[ii - 1][c]) / ai;
                    temp[jj][c] = (m_cv[j][c] - aj * temp[jj + 1][c]) / (1 - aj);
                }
                i++; ii++; j--; jj--;
            }
            bool ok;
            double scale = 1e-9 * (1 + m_cv.Max(c => Math.Abs(c[0]) + Math.Abs(c[1]) + Math.Abs(c[2])));
            if (j - i < 0)
            {
                double dd = 0; for (int c = 0; c < 4; c++) dd += Math.Abs(temp[ii - 1][c] - temp[jj + 1][c]);
                ok = dd <= scale;
            }
            else
            {
                double ai = (u - U[i]) / (U[i + p + 1] - U[i]);
                double dd = 0; for (int c = 0; c < 4; c++) dd += Math.Abs(m_cv[i][c] - (ai * temp[ii + 1][c] + (1 - ai) * temp[ii - 1][c]));
                ok = dd <= scale;
            }
            if (!ok) return false;
            var ncv = m_cv.Select(c => (double[])c.Clone()).ToList();
            i = first; j = last;
            while (j - i > 0)
            {
                ncv[i] = temp[i - off]; ncv[j] = temp[j - off];
                i++; j--;
            }
            ncv.RemoveAt((2 * r - s - p) / 2);
            var nU = U.ToList(); nU.RemoveAt(r);
            var nk = nU.Skip(1).Take(nU.Count - 2).ToArray();
            var test = new NurbsCurve(m_order, nk, ncv.ToArray(), m_rational);
            // verify the shape is unchanged before accepting
            var d = Domain;
            for (int q = 0; q <= 16; q++)
            {
                double t = d.T0 + (d.T1 - d.T0) * q / 16;
                if (K.Dist(test.Eval(t), Eval(t)) > 1e-7 * (1 + scale * 1e9)) return false;
            }
            m_cv = test.m_cv; m_knots = test.m_knots;
            return true;
        }


        public Polyline ControlPolygon() => new Polyline(HullPoints());

        // ---- creation -------------------------------------------------------------------------------------------
        public static NurbsCurve Create(bool periodic, int degree, IEnumerable<Point3d> points)
        {
            var pts = points?.ToList();
            if (pts == null || degree < 1) return null;
            if (!periodic)
            {
                if (pts.Count < degree + 1) return null;
                var c = new NurbsCurve(3, false, degree + 1, pts.Count);
                for (int i = 0; i < pts.Count; i++) c.SetCv(i, pts[i], 1.0);
                return c;
            }
            if (pts.Count > 1 && K.Dist(pts[0], pts[pts.Count - 1]) <= RhinoMath.ZeroTolerance) pts.RemoveAt(pts.Count - 1);
            if (pts.Count < degree + 1) return null;
            int n = pts.Count + degree;
            var pc = new NurbsCurve(3, false, degree + 1, n);
            for (int i = 0; i < n; i++) pc.SetCv(i, pts[i % pts.Count], 1.0);
            pc.m_knots = NurbsKit.PeriodicUniform(degree + 1, n);
            return pc;
        }



        internal static NurbsCurve ArcNurbs(Plane plane, double radius, double a0, double a1, Interval domain)
        {
            double sweep = a1 - a0;
            int segs = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / (Math.PI / 2) - 1e-9));
            double step = sweep / segs;
            double w = Math.Cos(step / 2);
            int n = 2 * segs + 1;
            var cv = new double[n][];
            var knots = new double[n + 1];
            for (int s = 0; s <= segs; s++)
            {
                double a = a0 + step * s;
                var p = K.FromPlane(plane, radius * Math.Cos(a), radius * Math.Sin(a));
                cv[2 * s] = new[] { p.X, p.Y, p.Z, 1.0 };
                if (s < segs)
                {
                    double am = a + step / 2;
                    double r2 = radius / w;
                    var q = K.FromPlane(plane, r2 * Math.Cos(am), r2 * Math.Sin(am));
                    cv[2 * s + 1] = new[] { q.X * w, q.Y * w, q.Z * w, w };
                }
            }
            for (int s = 0; s <= segs; s++)
            {
                double kv = domain.T0 + (domain.T1 - domain.T0) * s / segs;
                knots[2 * s] = kv; knots[2 * s + 1] = kv;
            }
            return new NurbsCurve(3, knots, cv, true);
        }

        static double[] Params(IList<Point3d> pts, CurveKnotStyle style)
        {
            var u = new double[pts.Count];
            for (int i = 1; i < pts.Count; i++)
            {
                double d = K.Dist(pts[i], pts[i - 1]);
                switch (style)
                {
                    case CurveKnotStyle.Chord: case CurveKnotStyle.ChordPeriodic: u[i] = u[i - 1] + d; break;
                    case CurveKnotStyle.ChordSquareRoot: case CurveKnotStyle.ChordSquareRootPeriodic: u[i] = u[i - 1] + Math.Sqrt(d); break;
                    default: u[i] = u[i - 1] + 1.0; break;
                }
                if (u[i] <= u[i - 1]) u[i] = u[i - 1] + 1e-9;
            }
            return u;
        }

        internal static NurbsCurve Interpolate(List<Point3d> pts, int degree, CurveKnotStyle style, Vector3d startTangent, Vector3d endTangent)
        {
            if (pts == null || pts.Count < 2) return null;
            bool periodic = style == CurveKnotStyle.UniformPeriodic || style == CurveKnotStyle.ChordPeriodic || style == CurveKnotStyle.ChordSquareRootPeriodic;
            if (periodic && K.Dist(pts[0], pts[pts.Count - 1]) > RhinoMath.ZeroTolerance) pts = new List<Point3d>(pts) { pts[0] };
            if (degree < 1) degree = 1;
            if (degree == 1 || pts.Count == 2) return Create(false, 1, pts);
            bool hasStart = startTangent.IsValid && !startTangent.IsZero;
            bool hasEnd = endTangent.IsValid && !endTangent.IsZero;
            if (periodic)
            {
                var t = K.Unit(K.Sub(pts[1], pts[pts.Count - 2]));
                startTangent = t; endTangent = t; hasStart = hasEnd = true;
            }
            var u = Params(pts, style);
            int m = pts.Count;
            if (degree != 3 || m < 3)
            {
                if (degree > m - 1) degree = m - 1;
                if (degree == 1) return Create(false, 1, pts);
                if (degree != 3) return GlobalInterp(pts, u, degree);
            }
            // cubic with knots at the data parameters and two end conditions (given tangents or natural ends)
            int n = m + 2, order = 4;
            var knots = new double[n + order - 2];
            for (int i = 0; i < 3; i++) { knots[i] = u[0]; knots[knots.Length - 1 - i] = u[m - 1]; }
            for (int i = 1; i < m - 1; i++) knots[i + 2] = u[i];
            var A = new double[n, n]; var B = new double[n, 3];
            var basis = new double[n][];
            for (int i = 0; i < n; i++) { basis[i] = new double[n]; basis[i][i] = 1; }
            var U = NurbsKit.Full(knots);
            int row = 0;
            for (int k = 0; k < m; k++)
            {
                var d = NurbsKit.HomDerivs(U, 3, basis, u[k], 0, false);
                for (int j = 0; j < n; j++) A[row, j] = d[0][j];
                B[row, 0] = pts[k].X; B[row, 1] = pts[k].Y; B[row, 2] = pts[k].Z;
                row++;
            }
            double chord0 = K.Dist(pts[1], pts[0]) / (u[1] - u[0]);
            double chord1 = K.Dist(pts[m - 1], pts[m - 2]) / (u[m - 1] - u[m - 2]);
            {
                var d = NurbsKit.HomDerivs(U, 3, basis, u[0], 2, false);
                if (hasStart)
                {
                    var t = K.Scale(K.Unit(startTangent), chord0);
                    for (int j = 0; j < n; j++) A[row, j] = d[1][j];
                    B[row, 0] = t.X; B[row, 1] = t.Y; B[row, 2] = t.Z;
                }
                else for (int j = 0; j < n; j++) A[row, j] = d[2][j];
                row++;
            }
            {
                var d = NurbsKit.HomDerivs(U, 3, basis, u[m - 1], 2, true);
                if (hasEnd)
                {
                    var t = K.Scale(K.Unit(endTangent), chord1);
                    for (int j = 0; j < n; j++) A[row, j] = d[1][j];
                    B[row, 0] = t.X; B[row, 1] = t.Y; B[row, 2] = t.Z;
                }
                else for (int j = 0; j < n; j++) A[row, j] = d[2][j];
                row++;
            }
            if (!K.Solve(A, B)) return GlobalInterp(pts, u, 3);
            var cv = new double[n][];
            for (int i = 0; i < n; i++) cv[i] = new[] { B[i, 0], B[i, 1], B[i, 2], 1.0 };
            return new NurbsCurve(order, knots, cv, false);
        }

        static NurbsCurve GlobalInterp(List<Point3d> pts, double[] u, int p)
        {
            int n = pts.Count, order = p + 1;
            var full = new double[n + p + 1];
            for (int i = 0; i <= p; i++) { full[i] = u[0]; full[full.Length - 1 - i] = u[n - 1]; }
            for (int j = 1; j < n - p; j++)
            {
                double s = 0; for (int i = j; i < j + p; i++) s += u[i];
                full[j + p] = s / p;
            }
            var basis = new double[n][];
            for (int i = 0; i < n; i++) { basis[i] = new double[n]; basis[i][i] = 1; }
            var A = new double[n, n]; var B = new double[n, 3];
            for (int k = 0; k < n; k++)
            {
                var d = NurbsKit.HomDerivs(full, p, basis, u[k], 0, false);
                for (int j = 0; j < n; j++) A[k, j] = d[0][j];
                B[k, 0] = pts[k].X; B[k, 1] = pts[k].Y; B[k, 2] = pts[k].Z;
            }
            if (!K.Solve(A, B)) return Create(false, Math.Min(p, n - 1), pts);
            var cv = new double[n][];
            for (int i = 0; i < n; i++) cv[i] = new[] { B[i, 0], B[i, 1], B[i, 2], 1.0 };
            var knots = full.Skip(1).Take(full.Length - 2).ToArray();
            return new NurbsCurve(order, knots, cv, false);
        }

        /// <summary>Least-squares fit with fixed end points and clamped uniform knots.</summary>
        internal static NurbsCurve LeastSquares(List<Point3d> pts, int cvCount, int degree, bool closed, Vector3d startTangent, Vector3d endTangent)
        {
            int m = pts.Count, n = cvCount, order = degree + 1;
            if (m < n) return null;
            var u = Params(pts, CurveKnotStyle.Chord);
            double total = u[m - 1];
            if (total <= 0) return null;
            for (int i = 0; i < m; i++) u[i] /= total;
            var knots = NurbsKit.ClampedUniform(order, n, 1.0 / (n - degree));
            var U = NurbsKit.Full(knots);
            var basis = new double[n][];
            for (int i = 0; i < n; i++) { basis[i] = new double[n]; basis[i][i] = 1; }
            var N = new double[m][];
            for (int k = 0; k < m; k++) N[k] = NurbsKit.HomDerivs(U, degree, basis, u[k], 0, false)[0];
            int inner = n - 2;
            var cvs = new Point3d[n];
            cvs[0] = pts[0]; cvs[n - 1] = pts[m - 1];
            if (inner > 0)
            {
                var A = new double[inner, inner]; var B = new double[inner, 3];
                for (int k = 1; k < m - 1; k++)
                {
                    double rx = pts[k].X - N[k][0] * pts[0].X - N[k][n - 1] * pts[m - 1].X;
                    double ry = pts[k].Y - N[k][0] * pts[0].Y - N[k][n - 1] * pts[m - 1].Y;
                    double rz = pts[k].Z - N[k][0] * pts[0].Z - N[k][n - 1] * pts[m - 1].Z;
                    for (int i = 0; i < inner; i++)
                    {
                        double ni = N[k][i + 1];
                        if (ni == 0) continue;
                        for (int j = 0; j < inner; j++) A[i, j] += ni * N[k][j + 1];
                        B[i, 0] += ni * rx; B[i, 1] += ni * ry; B[i, 2] += ni * rz;
                    }
                }
                if (!K.Solve(A, B)) return null;
                for (int i = 0; i < inner; i++) cvs[i + 1] = new Point3d(B[i, 0], B[i, 1], B[i, 2]);
            }
            var c = Create(false, degree, cvs);
            return c;
        }
    }
}
