// Stand-in for RhinoCommon's Rhino.Geometry.CurveProxy: only the members this project calls.
// A curve that stands on another (a Brep edge or trim): every evaluation goes to the curve it holds.
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public class CurveProxy : Curve
    {
        internal Curve m_inner;

        protected CurveProxy() { }

        /// <summary>
        /// Setting Domain here reparameterises the held curve itself; the library's proxy changes
        /// only its own domain and leaves the held curve as it is.
        /// </summary>
        public override Interval Domain { get => m_inner?.Domain ?? new Interval(0, 0); set { if (m_inner != null) m_inner.Domain = value; } }
        public override int Degree => m_inner?.Degree ?? 1;
        internal override int SpanCount => m_inner?.SpanCount ?? 1;
        public override bool IsValid => m_inner != null && m_inner.IsValid;
        internal override Point3d Eval(double t) => m_inner?.Eval(t) ?? Point3d.Unset;
        internal override Vector3d[] Derivs(double t, int count, CurveEvaluationSide side) => m_inner?.Derivs(t, count, side) ?? new Vector3d[count + 1];
        internal override IEnumerable<double> SpanBreaks() => m_inner?.SpanBreaks() ?? new double[0];
        internal override IEnumerable<double> SampleParams() => m_inner?.SampleParams() ?? new double[0];
        internal override IEnumerable<Point3d> HullPoints() => m_inner?.HullPoints() ?? new Point3d[0];
        internal override IEnumerable<double> Kinks() => m_inner?.Kinks() ?? new double[0];
        internal override double LengthOf(double t0, double t1) => m_inner?.LengthOf(t0, t1) ?? 0;
        internal override double ClosestParam(Point3d p) => m_inner?.ClosestParam(p) ?? 0;
        internal override List<Point3d> PolylinePoints() => m_inner?.PolylinePoints();
        public override bool IsClosed => m_inner?.IsClosed ?? false;
        public override NurbsCurve ToNurbsCurve() => m_inner?.ToNurbsCurve();
        public override GeometryBase Duplicate() => m_inner?.Duplicate();
        public override Curve Trim(double t0, double t1) => m_inner?.Trim(t0, t1);
        public override bool IsPolyline() => m_inner?.IsPolyline() ?? false;
        public override bool IsLinear(double tolerance) => m_inner?.IsLinear(tolerance) ?? false;
        public override bool TryGetArc(out Arc arc, double tolerance) { arc = Arc.Unset; return m_inner != null && m_inner.TryGetArc(out arc, tolerance); }
        public override bool TryGetPlane(out Plane plane, double tolerance) { plane = Plane.Unset; return m_inner != null && m_inner.TryGetPlane(out plane, tolerance); }
        public override Curve[] DuplicateSegments() => m_inner?.DuplicateSegments() ?? new Curve[0];
        internal override Curve OffsetExact(Plane plane, double distance) => m_inner?.OffsetExact(plane, distance);
        public override bool Transform(Transform xform) => m_inner != null && m_inner.Transform(xform);
    }
}
