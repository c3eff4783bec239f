// Stand-in for RhinoCommon's Rhino.Geometry.SurfaceProxy: only the members this project calls.
// A surface that stands on another (a Brep face): evaluation goes to the surface it holds.
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public class SurfaceProxy : Surface
    {
        internal Surface m_inner;

        protected SurfaceProxy() { }

        public override Interval Domain(int direction) => m_inner?.Domain(direction) ?? new Interval(0, 0);
        public override bool SetDomain(int direction, Interval domain) => m_inner != null && m_inner.SetDomain(direction, domain);
        public override int Degree(int direction) => m_inner?.Degree(direction) ?? 1;
        internal override int SpanCount(int direction) => m_inner?.SpanCount(direction) ?? 1;
        internal override double[] GetSpanVector(int direction) => m_inner?.GetSpanVector(direction);
        internal override Vector3d[,] Derivs(double u, double v, int count) => m_inner?.Derivs(u, v, count) ?? new Vector3d[count + 1, count + 1];
        internal override IEnumerable<Point3d> HullPoints() => m_inner?.HullPoints() ?? new Point3d[0];
        internal override void ClosestParams(Point3d p, out double u, out double v) { u = 0; v = 0; m_inner?.ClosestParams(p, out u, out v); }
        public override NurbsSurface ToNurbsSurface() => m_inner?.ToNurbsSurface();
        public override bool IsClosed(int direction) => m_inner?.IsClosed(direction) ?? false;
        public override bool IsPeriodic(int direction) => m_inner?.IsPeriodic(direction) ?? false;
        public override Curve IsoCurve(int direction, double constantParameter) => m_inner?.IsoCurve(direction, constantParameter);
        public override bool TryGetPlane(out Plane plane, double tolerance) { plane = Plane.Unset; return m_inner != null && m_inner.TryGetPlane(out plane, tolerance); }
        public override Surface Trim(Interval u, Interval v) => m_inner?.Trim(u, v);
        public override BoundingBox GetBoundingBox(bool accurate) => m_inner?.GetBoundingBox(accurate) ?? BoundingBox.Empty;
    }
}
