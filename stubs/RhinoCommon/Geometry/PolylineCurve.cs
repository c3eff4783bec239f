// Stand-in for RhinoCommon's Rhino.Geometry.PolylineCurve: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    public class PolylineCurve : Curve
    {
        internal List<Point3d> m_pts;
        internal List<double> m_t;

        public PolylineCurve(IEnumerable<Point3d> points)
        {
            m_pts = points?.ToList() ?? new List<Point3d>();
            m_t = Enumerable.Range(0, m_pts.Count).Select(i => (double)i).ToList();
        }
        internal PolylineCurve(IEnumerable<Point3d> points, IEnumerable<double> parameters)
        {
            m_pts = points.ToList(); m_t = parameters.ToList();
        }
        internal PolylineCurve(PolylineCurve other) { m_pts = new List<Point3d>(other.m_pts); m_t = new List<double>(other.m_t); }

        public int PointCount => m_pts.Count;
        public Point3d Point(int index) => m_pts[index];

        public override Interval Domain
        {
            get => m_t.Count > 1 ? new Interval(m_t[0], m_t[m_t.Count - 1]) : new Interval(0, 0);
            set
            {
                var d = Domain;
                if (d.T1 == d.T0) return;
                double s = (value.T1 - value.T0) / (d.T1 - d.T0);
                for (int i = 0; i < m_t.Count; i++) m_t[i] = value.T0 + (m_t[i] - d.T0) * s;
            }
        }
        public override int Degree => 1;
        internal override int SpanCount => Math.Max(1, m_pts.Count - 1);
        public override bool IsValid => m_pts.Count >= 2 && Domain.T1 > Domain.T0;
        public override GeometryBase Duplicate() => CopyBaseTo(new PolylineCurve(this));

        int Seg(double t)
        {
            int n = m_pts.Count;
            if (n < 2) return 0;
            int i = 0;
            while (i < n - 2 && t >= m_t[i + 1]) i++;
            return i;
        }
        internal override Point3d Eval(double t)
        {
            if (m_pts.Count == 0) return Point3d.Unset;
            if (m_pts.Count == 1) return m_pts[0];
            int i = Seg(t);
            double dt = m_t[i + 1] - m_t[i];
            return K.Lerp(m_pts[i], m_pts[i + 1], dt == 0 ? 0 : (t - m_t[i]) / dt);
        }
        internal override Vector3d[] Derivs(double t, int count, CurveEvaluationSide side)
        {
            var r = new Vector3d[count + 1];
            r[0] = new Vector3d(Eval(t));
            if (count >= 1 && m_pts.Count > 1)
            {
                int i = Seg(t);
                if (side == CurveEvaluationSide.Below && i > 0 && t <= m_t[i]) i--;
                double dt = m_t[i + 1] - m_t[i];
                r[1] = dt == 0 ? new Vector3d(0, 0, 0) : K.Scale(K.Sub(m_pts[i + 1], m_pts[i]), 1.0 / dt);
            }
            for (int k = 2; k <= count; k++) r[k] = new Vector3d(0, 0, 0);
            return r;
        }
        internal override IEnumerable<double> SpanBreaks() => m_t.Skip(1).Take(Math.Max(0, m_t.Count - 2));
        internal override IEnumerable<double> Kinks()
        {
            for (int i = 1; i + 1 < m_pts.Count; i++)
            {
                var a = K.Unit(K.Sub(m_pts[i], m_pts[i - 1])); var b = K.Unit(K.Sub(m_pts[i + 1], m_pts[i]));
                if (K.Dot(a, b) < 1 - 1e-9) yield return m_t[i];
            }
        }
        internal override IEnumerable<double> SampleParams() => m_t;
        internal override IEnumerable<Point3d> HullPoints() => m_pts;
        internal override double LengthOf(double t0, double t1)
        {
            double sign = 1;
            if (t1 < t0) { var tmp = t0; t0 = t1; t1 = tmp; sign = -1; }
            double len = 0;
            for (int i = 0; i + 1 < m_pts.Count; i++)
            {
                double a = Math.Max(t0, m_t[i]), b = Math.Min(t1, m_t[i + 1]);
                if (b <= a) continue;
                double dt = m_t[i + 1] - m_t[i];
                if (dt > 0) len += K.Dist(m_pts[i], m_pts[i + 1]) * (b - a) / dt;
            }
            return sign * len;
        }
        internal override double ClosestParam(Point3d p)
        {
            double best = double.MaxValue, bt = Domain.T0;
            for (int i = 0; i + 1 < m_pts.Count; i++)
            {
                var d = K.Sub(m_pts[i + 1], m_pts[i]);
                double l2 = K.Dot(d, d);
                double s = l2 > 0 ? K.Clamp(K.Dot(K.Sub(p, m_pts[i]), d) / l2, 0, 1) : 0;
                double dist = K.Dist(K.Lerp(m_pts[i], m_pts[i + 1], s), p);
                if (dist < best) { best = dist; bt = m_t[i] + s * (m_t[i + 1] - m_t[i]); }
            }
            return bt;
        }
        public override bool IsClosed => m_pts.Count > 3 && K.Dist(m_pts[0], m_pts[m_pts.Count - 1]) <= RhinoMath.ZeroTolerance;
        public override bool Transform(Transform xform) { for (int i = 0; i < m_pts.Count; i++) m_pts[i] = K.Xf(xform, m_pts[i]); return true; }
        public override bool Reverse()
        {
            m_pts.Reverse();
            m_t = m_t.Select(x => -x).Reverse().ToList();
            return true;
        }
        public override NurbsCurve ToNurbsCurve()
        {
            if (m_pts.Count < 2) return null;
            var n = NurbsCurve.Create(false, 1, m_pts);
            n.m_knots = m_t.ToArray();
            return n;
        }
        internal override bool SetStartPoint(Point3d point) { if (m_pts.Count == 0) return false; m_pts[0] = point; return true; }
        internal override bool SetEndPoint(Point3d point) { if (m_pts.Count == 0) return false; m_pts[m_pts.Count - 1] = point; return true; }
        public override bool IsPolyline() => true;
        internal override List<Point3d> PolylinePoints() => new List<Point3d>(m_pts);
        public override Curve[] DuplicateSegments()
        {
            var r = new List<Curve>();
            for (int i = 0; i + 1 < m_pts.Count; i++) r.Add(new LineCurve(m_pts[i], m_pts[i + 1]));
            return r.ToArray();
        }
        public override Curve Trim(double t0, double t1)
        {
            var d = Domain;
            if (t0 > t1)
            {
                if (!IsClosed) { var tmp = t0; t0 = t1; t1 = tmp; }
                else
                {
                    var a = (PolylineCurve)Trim(t0, d.T1); var b = (PolylineCurve)Trim(d.T0, t1);
                    if (a == null) return b; if (b == null) return a;
                    var pts = new List<Point3d>(a.m_pts); pts.AddRange(b.m_pts.Skip(1));
                    return new PolylineCurve(pts);
                }
            }
            t0 = Math.Max(t0, d.T0); t1 = Math.Min(t1, d.T1);
            if (t1 <= t0) return null;
            var np = new List<Point3d> { Eval(t0) }; var nt = new List<double> { t0 };
            for (int i = 0; i < m_pts.Count; i++) if (m_t[i] > t0 && m_t[i] < t1) { np.Add(m_pts[i]); nt.Add(m_t[i]); }
            np.Add(Eval(t1)); nt.Add(t1);
            return new PolylineCurve(np, nt);
        }
        public override bool ChangeClosedCurveSeam(double t)
        {
            if (!IsClosed) return false;
            var d = Domain;
            if (t <= d.T0 || t >= d.T1) return true;
            var a = (PolylineCurve)Trim(t, d.T1); var b = (PolylineCurve)Trim(d.T0, t);
            var pts = new List<Point3d>(a.m_pts); pts.AddRange(b.m_pts.Skip(1));
            m_pts = pts;
            m_t = Enumerable.Range(0, pts.Count).Select(i => (double)i).ToList();
            return true;
        }
        internal override Curve OffsetExact(Plane plane, double distance)
        {
            int n = m_pts.Count;
            if (n < 2) return null;
            bool closed = IsClosed;
            var z = K.Unit(plane.ZAxis);
            var dirs = new List<Vector3d>();
            for (int i = 0; i + 1 < n; i++) dirs.Add(K.Unit(K.Sub(m_pts[i + 1], m_pts[i])));
            var res = new List<Point3d>();
            for (int i = 0; i < n; i++)
            {
                Vector3d dPrev, dNext;
                if (i == 0) { dNext = dirs[0]; dPrev = closed ? dirs[dirs.Count - 1] : dirs[0]; }
                else if (i == n - 1) { dPrev = dirs[dirs.Count - 1]; dNext = closed ? dirs[0] : dirs[dirs.Count - 1]; }
                else { dPrev = dirs[i - 1]; dNext = dirs[i]; }
                var nPrev = K.Unit(K.Cross(dPrev, z)); var nNext = K.Unit(K.Cross(dNext, z));
                var bis = K.AddV(nPrev, nNext);
                double c = K.Dot(K.Unit(bis), nNext);
                if (K.Len(bis) < 1e-12 || Math.Abs(c) < 1e-9) return null;
                res.Add(K.Add(m_pts[i], K.Scale(K.Unit(bis), distance / c)));
            }
            return new PolylineCurve(res);
        }
    }
}
