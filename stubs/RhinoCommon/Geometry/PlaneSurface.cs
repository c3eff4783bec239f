// Stand-in for RhinoCommon's Rhino.Geometry.PlaneSurface: only the members this project calls.
using System.Collections.Generic;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    public class PlaneSurface : Surface
    {
        Plane m_plane;
        Interval m_x, m_y;   // extents in plane coordinates
        Interval m_u, m_v;   // parameter domains

        public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents)
        {
            m_plane = plane; m_x = xExtents; m_y = yExtents; m_u = xExtents; m_v = yExtents;
        }
        protected PlaneSurface() : this(Plane.WorldXY, new Interval(0, 1), new Interval(0, 1)) { }

        public override GeometryBase Duplicate() => base.Duplicate();
        public override Interval Domain(int direction) => direction == 0 ? m_u : m_v;
        /// <summary>
        /// This stub stores any interval and returns true, and any direction other than 0 sets the
        /// V domain, while RhinoCommon returns false for a direction other than 0 or 1 or for a
        /// domain whose start is not below its end.
        /// </summary>
        public override bool SetDomain(int direction, Interval domain) { if (direction == 0) m_u = domain; else m_v = domain; return true; }
        public override int Degree(int direction) => 1;
        internal override int SpanCount(int direction) => 1;
        internal override double[] GetSpanVector(int direction) { var d = Domain(direction); return new[] { d.T0, d.T1 }; }

        double X(double u) => m_x.T0 + (u - m_u.T0) / (m_u.T1 - m_u.T0) * (m_x.T1 - m_x.T0);
        double Y(double v) => m_y.T0 + (v - m_v.T0) / (m_v.T1 - m_v.T0) * (m_y.T1 - m_y.T0);
        internal override Vector3d[,] Derivs(double u, double v, int count)
        {
            var r = new Vector3d[count + 1, count + 1];
            for (int k = 0; k <= count; k++) for (int l = 0; k + l <= count; l++) r[k, l] = new Vector3d(0, 0, 0);
            r[0, 0] = new Vector3d(K.FromPlane(m_plane, X(u), Y(v)));
            if (count >= 1)
            {
                r[1, 0] = K.Scale(m_plane.XAxis, (m_x.T1 - m_x.T0) / (m_u.T1 - m_u.T0));
                r[0, 1] = K.Scale(m_plane.YAxis, (m_y.T1 - m_y.T0) / (m_v.T1 - m_v.T0));
            }
            return r;
        }
        internal override IEnumerable<Point3d> HullPoints()
        {
            yield return K.FromPlane(m_plane, m_x.T0, m_y.T0); yield return K.FromPlane(m_plane, m_x.T1, m_y.T0);
            yield return K.FromPlane(m_plane, m_x.T1, m_y.T1); yield return K.FromPlane(m_plane, m_x.T0, m_y.T1);
        }
        internal override void ClosestParams(Point3d p, out double u, out double v)
        {
            var q = K.ToPlane(m_plane, p);
            double x = K.Clamp(q.X, System.Math.Min(m_x.T0, m_x.T1), System.Math.Max(m_x.T0, m_x.T1));
            double y = K.Clamp(q.Y, System.Math.Min(m_y.T0, m_y.T1), System.Math.Max(m_y.T0, m_y.T1));
            u = m_u.T0 + (x - m_x.T0) / (m_x.T1 - m_x.T0) * (m_u.T1 - m_u.T0);
            v = m_v.T0 + (y - m_y.T0) / (m_y.T1 - m_y.T0) * (m_v.T1 - m_v.T0);
        }
        public override bool Transform(Transform xform)
        {
            var o = K.Xf(xform, m_plane.Origin);
            var x = K.Sub(K.Xf(xform, K.Add(m_plane.Origin, m_plane.XAxis)), o);
            var y = K.Sub(K.Xf(xform, K.Add(m_plane.Origin, m_plane.YAxis)), o);
            double sx = K.Len(x), sy = K.Len(y);
            m_plane = new Plane(o, x, y);
            m_x = new Interval(m_x.T0 * sx, m_x.T1 * sx); m_y = new Interval(m_y.T0 * sy, m_y.T1 * sy);
            return true;
        }
        public override bool TryGetPlane(out Plane plane, double tolerance)
        {
            plane = new Plane(K.FromPlane(m_plane, X(m_u.Mid), Y(m_v.Mid)), m_plane.XAxis, m_plane.YAxis);
            return true;
        }
        public override bool IsClosed(int direction) => false;
        public override NurbsSurface ToNurbsSurface()
        {
            var s = NurbsSurface.CreateFromCorners(K.FromPlane(m_plane, m_x.T0, m_y.T0), K.FromPlane(m_plane, m_x.T1, m_y.T0), K.FromPlane(m_plane, m_x.T1, m_y.T1), K.FromPlane(m_plane, m_x.T0, m_y.T1));
            s.SetDomain(0, m_u); s.SetDomain(1, m_v);
            return s;
        }
        public override Surface Trim(Interval u, Interval v)
        {
            var s = (PlaneSurface)Duplicate();
            s.m_x = new Interval(X(u.T0), X(u.T1)); s.m_y = new Interval(Y(v.T0), Y(v.T1));
            s.m_u = u; s.m_v = v;
            return s;
        }
        public override Curve IsoCurve(int direction, double constantParameter)
        {
            if (direction == 0) return new LineCurve(new Line(K.FromPlane(m_plane, m_x.T0, Y(constantParameter)), K.FromPlane(m_plane, m_x.T1, Y(constantParameter))), m_u.T0, m_u.T1);
            return new LineCurve(new Line(K.FromPlane(m_plane, X(constantParameter), m_y.T0), K.FromPlane(m_plane, X(constantParameter), m_y.T1)), m_v.T0, m_v.T1);
        }
    }
}
