// Stand-in for RhinoCommon's Rhino.Geometry.NurbsSurface: only the members this project calls.
// Real tensor-product NURBS: Rhino-style knot vectors, homogeneous control net, de Boor evaluation with derivatives.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    public class NurbsSurface : Surface
    {
        internal int m_orderU, m_orderV;
        internal bool m_rational;
        internal double[,][] m_cv;
        internal double[] m_ku, m_kv;

        internal NurbsSurface(int orderU, int orderV, int countU, int countV, bool rational)
        {
            m_orderU = orderU; m_orderV = orderV; m_rational = rational;
            m_cv = new double[countU, countV][];
            for (int i = 0; i < countU; i++) for (int j = 0; j < countV; j++) m_cv[i, j] = new double[] { 0, 0, 0, 1 };
            m_ku = countU >= orderU ? NurbsKit.ClampedUniform(orderU, countU) : new double[Math.Max(0, countU + orderU - 2)];
            m_kv = countV >= orderV ? NurbsKit.ClampedUniform(orderV, countV) : new double[Math.Max(0, countV + orderV - 2)];
        }
        internal NurbsSurface(NurbsSurface other)
        {
            m_orderU = other.m_orderU; m_orderV = other.m_orderV; m_rational = other.m_rational;
            m_ku = (double[])other.m_ku.Clone(); m_kv = (double[])other.m_kv.Clone();
            m_cv = new double[other.CountU, other.CountV][];
            for (int i = 0; i < CountU; i++) for (int j = 0; j < CountV; j++) m_cv[i, j] = (double[])other.m_cv[i, j].Clone();
        }

        /// <summary>
        /// The dimension argument is ignored in this stub, so every surface gets a 3-D control net
        /// with a weight per point, whereas RhinoCommon builds a surface of the dimension asked
        /// for.
        /// </summary>
        public static NurbsSurface Create(int dimension, bool isRational, int order0, int order1, int controlPointCount0, int controlPointCount1)
        {
            if (order0 < 2 || order1 < 2 || controlPointCount0 < order0 || controlPointCount1 < order1) return null;
            return new NurbsSurface(order0, order1, controlPointCount0, controlPointCount1, isRational);
        }
        internal static NurbsSurface CreateFromCorners(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4)
        {
            var s = new NurbsSurface(2, 2, 2, 2, false);
            s.SetCv(0, 0, corner1, 1); s.SetCv(1, 0, corner2, 1); s.SetCv(1, 1, corner3, 1); s.SetCv(0, 1, corner4, 1);
            return s;
        }

        public override GeometryBase Duplicate() => CopyBaseTo(new NurbsSurface(this));
        public override NurbsSurface ToNurbsSurface() => new NurbsSurface(this);
        public override bool IsValid => CountU >= m_orderU && CountV >= m_orderV && Domain(0).Length > 0 && Domain(1).Length > 0;

        internal int CountU => m_cv.GetLength(0);
        internal int CountV => m_cv.GetLength(1);
        public NurbsSurfacePointList Points => new NurbsSurfacePointList(this);
        public NurbsSurfaceKnotList KnotsU => new NurbsSurfaceKnotList(this, 0);
        public NurbsSurfaceKnotList KnotsV => new NurbsSurfaceKnotList(this, 1);
        public bool IsRational => m_rational;
        /// <summary>Drops the weights, keeping each control point where it is.</summary>
        public bool MakeNonRational()
        {
            for (int i = 0; i < CountU; i++) for (int j = 0; j < CountV; j++) { var p = Cv(i, j); m_cv[i, j] = new[] { p.X, p.Y, p.Z, 1.0 }; }
            m_rational = false;
            return true;
        }
        public override int Degree(int direction) => (direction == 0 ? m_orderU : m_orderV) - 1;
        internal override int SpanCount(int direction) => Math.Max(1, GetSpanVector(direction).Length - 1);
        internal override double[] GetSpanVector(int direction)
        {
            var d = Domain(direction);
            var k = direction == 0 ? m_ku : m_kv;
            var r = new List<double> { d.T0 };
            r.AddRange(k.Where(x => x > d.T0 && x < d.T1).Distinct());
            r.Add(d.T1);
            return r.ToArray();
        }

        public override Interval Domain(int direction)
        {
            var k = direction == 0 ? m_ku : m_kv;
            int order = direction == 0 ? m_orderU : m_orderV;
            int n = direction == 0 ? CountU : CountV;
            if (k.Length == 0 || n < order) return new Interval(0, 0);
            return new Interval(k[order - 2], k[n - 1]);
        }
        public override bool SetDomain(int direction, Interval domain)
        {
            var d = Domain(direction);
            if (domain.T1 <= domain.T0 || d.T1 <= d.T0) return false;
            var k = direction == 0 ? m_ku : m_kv;
            double s = (domain.T1 - domain.T0) / (d.T1 - d.T0);
            for (int i = 0; i < k.Length; i++) k[i] = domain.T0 + (k[i] - d.T0) * s;
            return true;
        }

        internal Point3d Cv(int i, int j) { var c = m_cv[i, j]; double w = c[3] == 0 ? 1 : c[3]; return new Point3d(c[0] / w, c[1] / w, c[2] / w); }
        internal void SetCv(int i, int j, Point3d p, double w) { m_cv[i, j] = new[] { p.X * w, p.Y * w, p.Z * w, w }; if (w != 1.0) m_rational = true; }

        internal override Vector3d[,] Derivs(double u, double v, int count)
        {
            var r = new Vector3d[count + 1, count + 1];
            if (CountU < m_orderU || CountV < m_orderV) return r;
            var s = NurbsKit.SurfaceDerivs(m_ku, m_kv, m_orderU, m_orderV, m_cv, u, v, count);
            for (int k = 0; k <= count; k++) for (int l = 0; k + l <= count; l++) r[k, l] = new Vector3d(s[k, l][0], s[k, l][1], s[k, l][2]);
            return r;
        }
        internal override IEnumerable<Point3d> HullPoints()
        {
            for (int i = 0; i < CountU; i++) for (int j = 0; j < CountV; j++) yield return Cv(i, j);
        }
        public override BoundingBox GetBoundingBox(bool accurate) => accurate ? K.Box(base.HullPoints()) : K.Box(HullPoints());

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < CountU; i++) for (int j = 0; j < CountV; j++) SetCv(i, j, K.Xf(xform, Cv(i, j)), m_cv[i, j][3]);
            return true;
        }

        internal NurbsCurve Row(int direction, int index)
        {
            // direction 0: the curve along u at v-row index; direction 1: along v at u-column index
            if (direction == 0)
            {
                var cv = new double[CountU][];
                for (int i = 0; i < CountU; i++) cv[i] = (double[])m_cv[i, index].Clone();
                return new NurbsCurve(m_orderU, (double[])m_ku.Clone(), cv, m_rational);
            }
            else
            {
                var cv = new double[CountV][];
                for (int j = 0; j < CountV; j++) cv[j] = (double[])m_cv[index, j].Clone();
                return new NurbsCurve(m_orderV, (double[])m_kv.Clone(), cv, m_rational);
            }
        }

        public override Curve IsoCurve(int direction, double constantParameter)
        {
            // direction 0: curve in the u direction (v constant); 1: curve in the v direction (u constant)
            if (direction == 0)
            {
                var cv = new double[CountU][];
                for (int i = 0; i < CountU; i++)
                {
                    var col = new double[CountV][];
                    for (int j = 0; j < CountV; j++) col[j] = m_cv[i, j];
                    cv[i] = NurbsKit.HomDerivs(NurbsKit.Full(m_kv), m_orderV - 1, col, constantParameter, 0, false)[0];
                }
                return new NurbsCurve(m_orderU, (double[])m_ku.Clone(), cv, m_rational);
            }
            else
            {
                var cv = new double[CountV][];
                for (int j = 0; j < CountV; j++)
                {
                    var row = new double[CountU][];
                    for (int i = 0; i < CountU; i++) row[i] = m_cv[i, j];
                    cv[j] = NurbsKit.HomDerivs(NurbsKit.Full(m_ku), m_orderU - 1, row, constantParameter, 0, false)[0];
                }
                return new NurbsCurve(m_orderV, (double[])m_kv.Clone(), cv, m_rational);
            }
        }

        public override bool IsClosed(int direction)
        {
            int nu = CountU, nv = CountV;
            if (direction == 0) { for (int j = 0; j < nv; j++) if (K.Dist(Cv(0, j), Cv(nu - 1, j)) > 1e-12 * Math.Max(1, K.Len(new Vector3d(Cv(0, j))))) return IsPeriodic(0); return true; }
            for (int i = 0; i < nu; i++) if (K.Dist(Cv(i, 0), Cv(i, nv - 1)) > 1e-12 * Math.Max(1, K.Len(new Vector3d(Cv(i, 0))))) return IsPeriodic(1);
            return true;
        }
        public override bool IsPeriodic(int direction) => Row(direction, 0).IsPeriodic;

        /// <summary>Rebuilds the net from rows (curves along direction), which must share order and knots.</summary>
        internal void FromRows(int direction, IList<NurbsCurve> rows)
        {
            int n = rows[0].m_cv.Length, m = rows.Count;
            if (direction == 0)
            {
                m_orderU = rows[0].m_order; m_ku = (double[])rows[0].m_knots.Clone();
                m_cv = new double[n, m][];
                for (int j = 0; j < m; j++) for (int i = 0; i < n; i++) m_cv[i, j] = rows[j].m_cv[i];
            }
            else
            {
                m_orderV = rows[0].m_order; m_kv = (double[])rows[0].m_knots.Clone();
                m_cv = new double[m, n][];
                for (int i = 0; i < m; i++) for (int j = 0; j < n; j++) m_cv[i, j] = rows[i].m_cv[j];
            }
        }
        internal List<NurbsCurve> Rows(int direction) => Enumerable.Range(0, direction == 0 ? CountV : CountU).Select(i => Row(direction, i)).ToList();

        public override Surface Trim(Interval u, Interval v)
        {
            var s = new NurbsSurface(this);
            var rows = s.Rows(0).Select(r => (NurbsCurve)r.Trim(u.T0, u.T1)).ToList();
            if (rows.Any(r => r == null)) return null;
            s.FromRows(0, rows);
            var cols = s.Rows(1).Select(r => (NurbsCurve)r.Trim(v.T0, v.T1)).ToList();
            if (cols.Any(r => r == null)) return null;
            s.FromRows(1, cols);
            return s;
        }
        internal override Surface Transpose(bool inPlace)
        {
            var s = inPlace ? this : new NurbsSurface(this);
            var cv = new double[s.CountV, s.CountU][];
            for (int i = 0; i < s.CountU; i++) for (int j = 0; j < s.CountV; j++) cv[j, i] = s.m_cv[i, j];
            s.m_cv = cv;
            var k = s.m_ku; s.m_ku = s.m_kv; s.m_kv = k;
            var o = s.m_orderU; s.m_orderU = s.m_orderV; s.m_orderV = o;
            return s;
        }
        public override Surface Reverse(int direction, bool inPlace)
        {
            var s = inPlace ? this : new NurbsSurface(this);
            var rows = s.Rows(direction);
            foreach (var r in rows) r.Reverse();
            s.FromRows(direction, rows);
            return s;
        }

        public bool IncreaseDegreeU(int desiredDegree) => IncreaseDegree(0, desiredDegree);
        public bool IncreaseDegreeV(int desiredDegree) => IncreaseDegree(1, desiredDegree);
        bool IncreaseDegree(int direction, int desiredDegree)
        {
            if (desiredDegree < Degree(direction)) return false;
            if (desiredDegree == Degree(direction)) return true;
            var rows = Rows(direction);
            foreach (var r in rows) if (!r.IncreaseDegree(desiredDegree)) return false;
            // all rows must end on the same knots; fall back to the row with most knots when removal differed
            int maxKnots = rows.Max(r => r.m_knots.Length);
            if (rows.Any(r => r.m_knots.Length != maxKnots)) return false;
            FromRows(direction, rows);
            return true;
        }

    }
}
