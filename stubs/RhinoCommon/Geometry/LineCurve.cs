// Stand-in for RhinoCommon's Rhino.Geometry.LineCurve: only the members this project calls.
using System;
using System.Collections.Generic;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    public class LineCurve : Curve
    {
        Line m_line;
        Interval m_domain;

        public LineCurve(Line line) { m_line = line; m_domain = new Interval(0, line.Length > 0 ? line.Length : 1.0); }
        public LineCurve(Point3d from, Point3d to) : this(new Line(from, to)) { }
        internal LineCurve(Line line, double t0, double t1) { m_line = line; m_domain = new Interval(t0, t1); }
        internal LineCurve(LineCurve other) { m_line = other.m_line; m_domain = other.m_domain; }

        /// <summary>
        /// Any pair is kept here, even a decreasing or zero-length one; in RhinoCommon setting a
        /// domain has no effect unless T0 is less than T1.
        /// </summary>
        public override Interval Domain { get => m_domain; set => m_domain = value; }
        public override int Degree => 1;
        public override GeometryBase Duplicate() => CopyBaseTo(new LineCurve(this));
        public override bool IsValid => m_line.Length > 0 && m_domain.T1 != m_domain.T0;

        double S(double t) => (t - m_domain.T0) / (m_domain.T1 - m_domain.T0);
        internal override Point3d Eval(double t) => K.Lerp(m_line.From, m_line.To, S(t));
        internal override Vector3d[] Derivs(double t, int count, CurveEvaluationSide side)
        {
            var r = new Vector3d[count + 1];
            r[0] = new Vector3d(Eval(t));
            if (count >= 1) r[1] = K.Scale(K.Sub(m_line.To, m_line.From), 1.0 / (m_domain.T1 - m_domain.T0));
            for (int i = 2; i <= count; i++) r[i] = new Vector3d(0, 0, 0);
            return r;
        }
        internal override double LengthOf(double t0, double t1) => m_line.Length * (t1 - t0) / (m_domain.T1 - m_domain.T0);
        internal override IEnumerable<double> SampleParams() { yield return m_domain.T0; yield return m_domain.T1; }
        internal override double ClosestParam(Point3d p)
        {
            var d = K.Sub(m_line.To, m_line.From);
            double l2 = K.Dot(d, d);
            double s = l2 > 0 ? K.Clamp(K.Dot(K.Sub(p, m_line.From), d) / l2, 0, 1) : 0;
            return m_domain.T0 + s * (m_domain.T1 - m_domain.T0);
        }
        public override bool IsClosed => false;
        public override bool Transform(Transform xform) { m_line = new Line(K.Xf(xform, m_line.From), K.Xf(xform, m_line.To)); return true; }
        public override bool Reverse() { m_line = new Line(m_line.To, m_line.From); m_domain = new Interval(-m_domain.T1, -m_domain.T0); return true; }
        public override NurbsCurve ToNurbsCurve()
        {
            var n = NurbsCurve.Create(false, 1, new[] { m_line.From, m_line.To });
            n.m_knots = new[] { m_domain.T0, m_domain.T1 };
            return n;
        }
        internal override bool SetStartPoint(Point3d point) { m_line = new Line(point, m_line.To); return true; }
        internal override bool SetEndPoint(Point3d point) { m_line = new Line(m_line.From, point); return true; }
        public override bool IsPolyline() => true;
        internal override List<Point3d> PolylinePoints() => new List<Point3d> { m_line.From, m_line.To };
        public override bool IsLinear(double tolerance) => true;
        public override Curve Trim(double t0, double t1)
        {
            if (t0 > t1) { var tmp = t0; t0 = t1; t1 = tmp; }
            t0 = Math.Max(t0, m_domain.T0); t1 = Math.Min(t1, m_domain.T1);
            if (t1 <= t0) return null;
            return new LineCurve(new Line(Eval(t0), Eval(t1)), t0, t1);
        }
        internal override Curve OffsetExact(Plane plane, double distance)
        {
            var dir = K.Unit(K.Sub(m_line.To, m_line.From));
            var off = K.Scale(K.Unit(K.Cross(dir, plane.ZAxis)), distance);
            return new LineCurve(K.Add(m_line.From, off), K.Add(m_line.To, off));
        }
        public override bool TryGetPlane(out Plane plane, double tolerance)
        {
            var dir = K.Sub(m_line.To, m_line.From);
            Vector3d n = Math.Abs(dir.Z) < 1e-12 * K.Len(dir) ? new Vector3d(0, 0, 1) : K.Cross(dir, K.AnyPerp(dir));
            plane = K.MakePlane(m_line.From, dir, n);
            return m_line.Length > 0;
        }
    }
}
