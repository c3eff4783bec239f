// Stand-in for RhinoCommon's Rhino.Geometry.PolyCurve: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    public class PolyCurve : Curve
    {
        List<Curve> m_segs = new List<Curve>();
        List<double> m_t = new List<double> { 0.0 };

        internal PolyCurve() { }
        internal PolyCurve(PolyCurve other)
        {
            m_segs = other.m_segs.Select(s => s.DuplicateCurve()).ToList();
            m_t = new List<double>(other.m_t);
        }

        internal int SegmentCount => m_segs.Count;
        public override GeometryBase Duplicate() => CopyBaseTo(new PolyCurve(this));
        public override bool IsValid => m_segs.Count > 0 && m_segs.All(s => s.IsValid);
        public override int Degree => m_segs.Count == 0 ? 1 : m_segs.Max(s => s.Degree);
        internal override int SpanCount => m_segs.Sum(s => s.SpanCount);

        internal bool Append(Curve curve)
        {
            if (curve == null) return false;
            var d = curve.Domain;
            double len = d.T1 - d.T0;
            if (len <= 0) len = 1;
            m_segs.Add(curve.DuplicateCurve());
            m_t.Add(m_t[m_t.Count - 1] + len);
            return true;
        }
        internal void AppendSegments(Curve curve)
        {
            // This stub adds the curve unchanged and never checks that its start meets the current
            // end, while RhinoCommon's PolyCurve.Append moves the new curve's start onto the end
            // of the polycurve.
            if (curve is PolyCurve pc) foreach (var s in pc.m_segs) Append(s);
            else Append(curve);
        }
        internal void CloseGaps(double tol)
        {
            for (int i = 0; i + 1 < m_segs.Count; i++)
            {
                var a = m_segs[i].PointAtEnd; var b = m_segs[i + 1].PointAtStart;
                if (a.Equals(b)) continue;
                var m = K.Lerp(a, b, 0.5);
                m_segs[i].SetEndPoint(m); m_segs[i + 1].SetStartPoint(m);
            }
        }
        public Curve[] Explode() => m_segs.Select(s => s.DuplicateCurve()).ToArray();
        internal double PolyCurveParameter(int segmentIndex, double segmentCurveParameter)
        {
            var d = m_segs[segmentIndex].Domain;
            return m_t[segmentIndex] + (segmentCurveParameter - d.T0) / (d.T1 - d.T0) * (m_t[segmentIndex + 1] - m_t[segmentIndex]);
        }

        public override Interval Domain
        {
            get => new Interval(m_t[0], m_t[m_t.Count - 1]);
            set
            {
                var d = Domain;
                if (d.T1 == d.T0) return;
                double s = (value.T1 - value.T0) / (d.T1 - d.T0);
                for (int i = 0; i < m_t.Count; i++) m_t[i] = value.T0 + (m_t[i] - d.T0) * s;
            }
        }

        int Seg(double t)
        {
            int i = 0;
            while (i < m_segs.Count - 1 && t >= m_t[i + 1]) i++;
            return i;
        }
        double Local(int i, double t)
        {
            var d = m_segs[i].Domain;
            double s = (t - m_t[i]) / (m_t[i + 1] - m_t[i]);
            return d.T0 + s * (d.T1 - d.T0);
        }
        internal override Point3d Eval(double t)
        {
            if (m_segs.Count == 0) return Point3d.Unset;
            int i = Seg(t);
            return m_segs[i].Eval(Local(i, t));
        }
        internal override Vector3d[] Derivs(double t, int count, CurveEvaluationSide side)
        {
            if (m_segs.Count == 0) return new Vector3d[count + 1];
            int i = Seg(t);
            if (side == CurveEvaluationSide.Below && i > 0 && t <= m_t[i]) i--;
            var d = m_segs[i].Derivs(Local(i, t), count, side);
            var sd = m_segs[i].Domain;
            double f = (sd.T1 - sd.T0) / (m_t[i + 1] - m_t[i]), g = 1;
            for (int k = 1; k <= count; k++) { g *= f; d[k] = K.Scale(d[k], g); }
            return d;
        }
        internal override IEnumerable<double> SpanBreaks()
        {
            for (int i = 0; i < m_segs.Count; i++)
            {
                if (i > 0) yield return m_t[i];
                foreach (var b in m_segs[i].SpanBreaks()) yield return PolyCurveParameter(i, b);
            }
        }
        internal override IEnumerable<double> Kinks()
        {
            for (int i = 1; i < m_segs.Count; i++)
            {
                var a = m_segs[i - 1].TangentAtEnd; var b = m_segs[i].TangentAtStart;
                if (K.Dot(a, b) < 1 - 1e-9) yield return m_t[i];
            }
            for (int i = 0; i < m_segs.Count; i++) foreach (var k in m_segs[i].Kinks()) yield return PolyCurveParameter(i, k);
        }
        internal override IEnumerable<double> SampleParams()
        {
            for (int i = 0; i < m_segs.Count; i++)
                foreach (var t in m_segs[i].SampleParams()) yield return PolyCurveParameter(i, t);
        }
        internal override IEnumerable<Point3d> HullPoints() => m_segs.SelectMany(s => s.HullPoints());
        internal override double LengthOf(double t0, double t1)
        {
            double sign = 1;
            if (t1 < t0) { var tmp = t0; t0 = t1; t1 = tmp; sign = -1; }
            double len = 0;
            for (int i = 0; i < m_segs.Count; i++)
            {
                double a = Math.Max(t0, m_t[i]), b = Math.Min(t1, m_t[i + 1]);
                if (b <= a) continue;
                len += Math.Abs(m_segs[i].LengthOf(Local(i, a), Local(i, b)));
            }
            return sign * len;
        }
        internal override double ClosestParam(Point3d p)
        {
            double best = double.MaxValue, bt = m_t[0];
            for (int i = 0; i < m_segs.Count; i++)
            {
                double t = m_segs[i].ClosestParam(p);
                double d = K.Dist(m_segs[i].Eval(t), p);
                if (d < best) { best = d; bt = PolyCurveParameter(i, t); }
            }
            return bt;
        }
        public override bool Transform(Transform xform) { foreach (var s in m_segs) s.Transform(xform); return true; }
        public override bool Reverse()
        {
            foreach (var s in m_segs) s.Reverse();
            m_segs.Reverse();
            m_t = m_t.Select(x => -x).Reverse().ToList();
            return true;
        }
        public override NurbsCurve ToNurbsCurve()
        {
            if (m_segs.Count == 0) return null;
            var parts = new List<NurbsCurve>();
            int deg = 1;
            for (int i = 0; i < m_segs.Count; i++)
            {
                var n = m_segs[i].ToNurbsCurve();
                if (n == null) return null;
                n.Domain = new Interval(m_t[i], m_t[i + 1]);
                parts.Add(n);
                deg = Math.Max(deg, n.Degree);
            }
            foreach (var n in parts) n.IncreaseDegree(deg);
            var res = parts[0];
            for (int i = 1; i < parts.Count; i++) res = NurbsCurve.Join(res, parts[i]) ?? res;
            return res;
        }
        internal override bool SetStartPoint(Point3d point) => m_segs.Count > 0 && m_segs[0].SetStartPoint(point);
        internal override bool SetEndPoint(Point3d point) => m_segs.Count > 0 && m_segs[m_segs.Count - 1].SetEndPoint(point);
        public override bool IsPolyline() => m_segs.All(s => s.IsPolyline());
        internal override List<Point3d> PolylinePoints()
        {
            if (!IsPolyline()) return null;
            var pts = new List<Point3d>();
            foreach (var s in m_segs)
            {
                var p = s.PolylinePoints();
                if (p == null) return null;
                if (pts.Count > 0) p.RemoveAt(0);
                pts.AddRange(p);
            }
            return pts;
        }
        public override Curve[] DuplicateSegments() => m_segs.SelectMany(s => s.DuplicateSegments()).ToArray();
        public override Curve Trim(double t0, double t1)
        {
            var d = Domain;
            if (t0 > t1)
            {
                if (!IsClosed) { var tmp = t0; t0 = t1; t1 = tmp; }
                else
                {
                    var pa = Trim(t0, d.T1); var pb = Trim(d.T0, t1);
                    if (pa == null) return pb; if (pb == null) return pa;
                    var j = new PolyCurve(); j.AppendSegments(pa); j.AppendSegments(pb);
                    return j;
                }
            }
            t0 = Math.Max(t0, d.T0); t1 = Math.Min(t1, d.T1);
            if (t1 <= t0) return null;
            var res = new PolyCurve();
            res.m_t[0] = t0;
            for (int i = 0; i < m_segs.Count; i++)
            {
                double a = Math.Max(t0, m_t[i]), b = Math.Min(t1, m_t[i + 1]);
                if (b <= a) continue;
                var piece = (a == m_t[i] && b == m_t[i + 1]) ? m_segs[i].DuplicateCurve() : m_segs[i].Trim(Local(i, a), Local(i, b));
                if (piece == null) continue;
                res.m_segs.Add(piece);
                res.m_t.Add(b);
            }
            if (res.m_segs.Count == 0) return null;
            return res;
        }
        internal override Curve OffsetExact(Plane plane, double distance)
        {
            if (!IsPolyline()) return null;
            return new PolylineCurve(PolylinePoints()).OffsetExact(plane, distance);
        }
    }
}
