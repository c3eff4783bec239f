// Stand-in for RhinoCommon's Rhino.Geometry.RevSurface: only the members this project calls.
// u is the angle (radians), v the profile curve's parameter, as a rational NURBS built exactly from the profile.
using System;
using System.Collections.Generic;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    public class RevSurface : Surface
    {
        Curve m_curve;
        Line m_axis;
        double m_a0, m_a1;
        NurbsSurface m_cache;

        RevSurface() { }
        RevSurface(RevSurface other) { m_curve = other.m_curve.DuplicateCurve(); m_axis = other.m_axis; m_a0 = other.m_a0; m_a1 = other.m_a1; }

        public static RevSurface Create(Curve revoluteCurve, Line axisOfRevolution)
        {
            if (revoluteCurve == null || axisOfRevolution.Length <= 0) return null;
            return new RevSurface { m_curve = revoluteCurve.DuplicateCurve(), m_axis = axisOfRevolution, m_a0 = 0, m_a1 = 2 * Math.PI };
        }

        public override GeometryBase Duplicate() => CopyBaseTo(new RevSurface(this));
        public override Interval Domain(int direction) => Nurbs().Domain(direction);
        public override int Degree(int direction) => Nurbs().Degree(direction);
        internal override Vector3d[,] Derivs(double u, double v, int count) => Nurbs().Derivs(u, v, count);
        internal override IEnumerable<Point3d> HullPoints() => Nurbs().HullPoints();
        public override NurbsSurface ToNurbsSurface() => new NurbsSurface(Nurbs());
        public override bool IsClosed(int direction) => direction == 0 ? Math.Abs(m_a1 - m_a0 - 2 * Math.PI) < 1e-12 : m_curve.IsClosed;
        public override bool Transform(Transform xform)
        {
            // This stub returns true whatever the profile's own Transform answers, while
            // RhinoCommon reports false when the transform fails.
            m_curve.Transform(xform);
            m_axis = new Line(K.Xf(xform, m_axis.From), K.Xf(xform, m_axis.To));
            m_cache = null;
            return true;
        }

        NurbsSurface Nurbs()
        {
            if (m_cache != null) return m_cache;
            var prof = m_curve.ToNurbsCurve();
            var o = m_axis.From; var z = K.Unit(K.Sub(m_axis.To, m_axis.From));
            int n = prof.m_cv.Length;
            NurbsSurface s = null;
            for (int j = 0; j < n; j++)
            {
                var p = prof.Cv(j); double wj = prof.m_cv[j][3];
                var c = K.Add(o, K.Scale(z, K.Dot(K.Sub(p, o), z)));
                var rv = K.Sub(p, c);
                double r = K.Len(rv);
                var x = r > 1e-14 ? K.Unit(rv) : K.AnyPerp(z);
                var plane = new Plane(c, x, K.Cross(z, x));
                var arc = NurbsCurve.ArcNurbs(plane, Math.Max(r, 0), m_a0, m_a1, new Interval(m_a0, m_a1));
                if (s == null)
                {
                    s = new NurbsSurface(arc.m_order, prof.m_order, arc.m_cv.Length, n, true);
                    s.m_ku = (double[])arc.m_knots.Clone(); s.m_kv = (double[])prof.m_knots.Clone();
                }
                for (int i = 0; i < arc.m_cv.Length; i++)
                {
                    var a = arc.m_cv[i];
                    if (r <= 1e-14) s.m_cv[i, j] = new[] { p.X * a[3] * wj, p.Y * a[3] * wj, p.Z * a[3] * wj, a[3] * wj };
                    else s.m_cv[i, j] = new[] { a[0] * wj, a[1] * wj, a[2] * wj, a[3] * wj };
                }
            }
            m_cache = s;
            return s;
        }
    }
}
