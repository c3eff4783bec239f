// Stand-in for RhinoCommon's Rhino.Geometry.ArcCurve: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    public class ArcCurve : Curve
    {
        Plane m_plane;
        double m_radius, m_a0, m_a1;
        Interval m_domain;

        public ArcCurve(Arc arc) : this(arc, 0, arc.Radius * Math.Abs(arc.AngleDomain.T1 - arc.AngleDomain.T0) > 0 ? arc.Radius * Math.Abs(arc.AngleDomain.T1 - arc.AngleDomain.T0) : 1.0) { }
        ArcCurve(Arc arc, double t0, double t1)
        {
            m_plane = arc.Plane; m_radius = arc.Radius; m_a0 = arc.AngleDomain.T0; m_a1 = arc.AngleDomain.T1;
            m_domain = new Interval(t0, t1);
        }
        public ArcCurve(Circle circle) : this(circle, 0, circle.Radius > 0 ? 2 * Math.PI * circle.Radius : 1.0) { }
        ArcCurve(Circle circle, double t0, double t1)
        {
            m_plane = circle.Plane; m_radius = circle.Radius; m_a0 = 0; m_a1 = 2 * Math.PI;
            m_domain = new Interval(t0, t1);
        }
        ArcCurve(ArcCurve other)
        {
            m_plane = other.m_plane; m_radius = other.m_radius; m_a0 = other.m_a0; m_a1 = other.m_a1; m_domain = other.m_domain;
        }

        internal Arc Arc => new Arc(new Circle(m_plane, m_radius), new Interval(m_a0, m_a1));
        bool IsCompleteCircle => Math.Abs(Math.Abs(m_a1 - m_a0) - 2 * Math.PI) < RhinoMath.ZeroTolerance;
        public override Interval Domain { get => m_domain; set => m_domain = value; }
        public override int Degree => 2;
        /// <summary>
        /// The plane and the angle span go unchecked here, and a decreasing domain passes;
        /// RhinoCommon also requires a valid arc and an increasing domain.
        /// </summary>
        public override bool IsValid => m_radius > 0 && m_a1 != m_a0 && m_domain.T1 != m_domain.T0;
        public override GeometryBase Duplicate() => CopyBaseTo(new ArcCurve(this));

        double Ang(double t) => m_a0 + (t - m_domain.T0) / (m_domain.T1 - m_domain.T0) * (m_a1 - m_a0);
        internal override Point3d Eval(double t)
        {
            double a = Ang(t);
            return K.FromPlane(m_plane, m_radius * Math.Cos(a), m_radius * Math.Sin(a));
        }
        internal override Vector3d[] Derivs(double t, int count, CurveEvaluationSide side)
        {
            var r = new Vector3d[count + 1];
            double a = Ang(t);
            double s = (m_a1 - m_a0) / (m_domain.T1 - m_domain.T0);
            r[0] = new Vector3d(Eval(t));
            double f = 1;
            for (int k = 1; k <= count; k++)
            {
                f *= s;
                // k-th derivative of (cos a, sin a) is (cos(a + k pi/2), sin(a + k pi/2))
                double c = Math.Cos(a + k * Math.PI / 2), sn = Math.Sin(a + k * Math.PI / 2);
                r[k] = K.AddV(K.Scale(m_plane.XAxis, m_radius * f * c), K.Scale(m_plane.YAxis, m_radius * f * sn));
            }
            return r;
        }
        internal override double LengthOf(double t0, double t1) => m_radius * Math.Abs(m_a1 - m_a0) * (t1 - t0) / (m_domain.T1 - m_domain.T0);
        internal override IEnumerable<double> SampleParams()
        {
            int n = Math.Max(8, (int)Math.Ceiling(Math.Abs(m_a1 - m_a0) / (Math.PI / 16)));
            for (int i = 0; i <= n; i++) yield return m_domain.T0 + (m_domain.T1 - m_domain.T0) * i / n;
        }
        internal override double ClosestParam(Point3d p)
        {
            var q = K.ToPlane(m_plane, p);
            double a = Math.Atan2(q.Y, q.X);
            double lo = Math.Min(m_a0, m_a1), hi = Math.Max(m_a0, m_a1);
            while (a < lo) a += 2 * Math.PI;
            while (a > lo + 2 * Math.PI) a -= 2 * Math.PI;
            if (a > hi)
            {
                // outside the sweep: nearest end
                double t0 = m_domain.T0, t1 = m_domain.T1;
                return K.Dist(Eval(t0), p) <= K.Dist(Eval(t1), p) ? t0 : t1;
            }
            return m_domain.T0 + (a - m_a0) / (m_a1 - m_a0) * (m_domain.T1 - m_domain.T0);
        }
        public override bool IsClosed => IsCompleteCircle;
        public override bool Transform(Transform xform)
        {
            var c = K.Xf(xform, m_plane.Origin);
            var x = K.Sub(K.Xf(xform, K.Add(m_plane.Origin, K.Scale(m_plane.XAxis, m_radius))), c);
            var y = K.Sub(K.Xf(xform, K.Add(m_plane.Origin, K.Scale(m_plane.YAxis, m_radius))), c);
            double r = 0.5 * (K.Len(x) + K.Len(y));
            var z = K.Cross(x, y);
            m_plane = K.MakePlane(c, x, z);
            m_radius = r;
            return true;
        }
        public override bool Reverse()
        {
            m_plane = new Plane(m_plane.Origin, m_plane.XAxis, -m_plane.YAxis);
            double a0 = -m_a1, a1 = -m_a0;
            m_a0 = a0; m_a1 = a1;
            m_domain = new Interval(-m_domain.T1, -m_domain.T0);
            return true;
        }
        public override NurbsCurve ToNurbsCurve() => NurbsCurve.ArcNurbs(m_plane, m_radius, m_a0, m_a1, m_domain);
        public override bool TryGetArc(out Arc arc, double tolerance) { arc = Arc; return true; }
        public override bool TryGetPlane(out Plane plane, double tolerance) { plane = m_plane; return true; }
        public override bool IsLinear(double tolerance) => false;
        public override Curve Trim(double t0, double t1)
        {
            if (t0 > t1 && !IsClosed) { var tmp = t0; t0 = t1; t1 = tmp; }
            if (t0 > t1) t1 += m_domain.T1 - m_domain.T0;
            if (t1 <= t0) return null;
            var a = new ArcCurve(this);
            a.m_a0 = Ang(t0); a.m_a1 = Ang(t1);
            a.m_domain = new Interval(t0, t1);
            return a;
        }
        public override bool ChangeClosedCurveSeam(double t)
        {
            if (!IsClosed) return false;
            double a = Ang(t);
            double len = m_domain.T1 - m_domain.T0;
            m_a1 = a + (m_a1 - m_a0); m_a0 = a;
            m_domain = new Interval(t, t + len);
            return true;
        }
        internal override Curve OffsetExact(Plane plane, double distance)
        {
            // right side = tangent x plane normal: outward for a counter-clockwise arc about the plane normal
            bool ccw = K.Dot(K.Cross(m_plane.XAxis, m_plane.YAxis), plane.ZAxis) * (m_a1 - m_a0) > 0;
            double r = ccw ? m_radius + distance : m_radius - distance;
            if (r <= 0) return null;
            var a = new ArcCurve(this);
            a.m_radius = r;
            return a;
        }
    }
}
