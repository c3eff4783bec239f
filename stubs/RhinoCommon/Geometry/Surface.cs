// Stand-in for RhinoCommon's Rhino.Geometry.Surface: only the members this project calls.
// Evaluation runs on the concrete surfaces (exact); closest point samples and refines; offsets, extends and
// rebuilds (kernel work) answer null.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    public class Surface : GeometryBase
    {
        protected Surface() { }

        public override ObjectType ObjectType => ObjectType.Surface;
        public override bool IsValid => Domain(0).Length != 0 && Domain(1).Length != 0;

        // ---- primitives -----------------------------------------------------------------------------------------
        public virtual Interval Domain(int direction) => ToNurbsSurface()?.Domain(direction) ?? new Interval(0, 1);
        /// <summary>
        /// This base stub refuses every domain change and answers false. RhinoCommon's
        /// Surface.SetDomain reparameterizes the surface and returns true on success.
        /// </summary>
        public virtual bool SetDomain(int direction, Interval domain) => false;
        public virtual int Degree(int direction) => ToNurbsSurface()?.Degree(direction) ?? 1;
        internal virtual int SpanCount(int direction) => ToNurbsSurface()?.SpanCount(direction) ?? 1;
        internal virtual double[] GetSpanVector(int direction) => ToNurbsSurface()?.GetSpanVector(direction) ?? new[] { Domain(direction).T0, Domain(direction).T1 };
        /// <summary>Derivatives S[k,l] (k in u, l in v, k + l &lt;= count).</summary>
        internal virtual Vector3d[,] Derivs(double u, double v, int count)
        {
            var n = ToNurbsSurface();
            return n != null ? n.Derivs(u, v, count) : new Vector3d[count + 1, count + 1];
        }
        public virtual NurbsSurface ToNurbsSurface() => null;
        public virtual bool IsClosed(int direction)
        {
            var d0 = Domain(0); var d1 = Domain(1);
            for (int i = 0; i <= 4; i++)
            {
                double s = i / 4.0;
                Point3d a, b;
                if (direction == 0) { a = PointAt(d0.T0, d1.T0 + s * (d1.T1 - d1.T0)); b = PointAt(d0.T1, d1.T0 + s * (d1.T1 - d1.T0)); }
                else { a = PointAt(d0.T0 + s * (d0.T1 - d0.T0), d1.T0); b = PointAt(d0.T0 + s * (d0.T1 - d0.T0), d1.T1); }
                if (K.Dist(a, b) > 1e-10 * Math.Max(1, K.Len(new Vector3d(a)))) return false;
            }
            return true;
        }
        /// <summary>
        /// This base stub answers false for every direction. RhinoCommon reports true for a surface
        /// that is periodic in that direction, such as a periodic NURBS surface.
        /// </summary>
        public virtual bool IsPeriodic(int direction) => false;
        public Surface Transpose() => Transpose(false);
        internal virtual Surface Transpose(bool inPlace) => ToNurbsSurface()?.Transpose(true);
        public Surface Reverse(int direction) => Reverse(direction, false);
        public virtual Surface Reverse(int direction, bool inPlace) => ToNurbsSurface()?.Reverse(direction, true);
        internal override IEnumerable<Point3d> HullPoints()
        {
            var d0 = Domain(0); var d1 = Domain(1);
            int n = 16;
            for (int i = 0; i <= n; i++)
                for (int j = 0; j <= n; j++)
                    yield return PointAt(d0.T0 + (d0.T1 - d0.T0) * i / n, d1.T0 + (d1.T1 - d1.T0) * j / n);
        }

        // ---- evaluation -----------------------------------------------------------------------------------------
        public Point3d PointAt(double u, double v) => new Point3d(Derivs(u, v, 0)[0, 0]);
        public virtual Vector3d NormalAt(double u, double v)
        {
            var d = Derivs(u, v, 1);
            var n = K.Cross(d[1, 0], d[0, 1]);
            if (K.Len(n) < 1e-14)
            {
                // singular point: step slightly inside the domain
                var du = Domain(0); var dv = Domain(1);
                double uu = u + (du.Mid - u) * 1e-6, vv = v + (dv.Mid - v) * 1e-6;
                var e = Derivs(uu, vv, 1);
                n = K.Cross(e[1, 0], e[0, 1]);
            }
            return K.Unit(n);
        }
        public bool Evaluate(double u, double v, int numberDerivatives, out Point3d point, out Vector3d[] derivatives)
        {
            var d = Derivs(u, v, numberDerivatives);
            point = new Point3d(d[0, 0]);
            var list = new List<Vector3d>();
            for (int order = 1; order <= numberDerivatives; order++)
                for (int l = 0; l <= order; l++) list.Add(d[order - l, l]);
            derivatives = list.ToArray();
            return true;
        }
        public bool FrameAt(double u, double v, out Plane frame)
        {
            var d = Derivs(u, v, 1);
            var n = NormalAt(u, v);
            var x = d[1, 0];
            if (K.Len(x) < 1e-14) x = K.AnyPerp(n);
            frame = K.MakePlane(new Point3d(d[0, 0]), x, n);
            return true;
        }
        public SurfaceCurvature CurvatureAt(double u, double v)
        {
            var d = Derivs(u, v, 2);
            return SurfaceCurvature.From(u, v, d);
        }

        public bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            // This stub answers true whatever the grid search and Newton steps settle on.
            // RhinoCommon returns false when it finds no closest point.
            ClosestParams(testPoint, out u, out v);
            return true;
        }
        internal virtual void ClosestParams(Point3d p, out double u, out double v)
        {
            var d0 = Domain(0); var d1 = Domain(1);
            int n = 24;
            double bu = d0.T0, bv = d1.T0, bd = double.MaxValue;
            for (int i = 0; i <= n; i++)
                for (int j = 0; j <= n; j++)
                {
                    double uu = d0.T0 + (d0.T1 - d0.T0) * i / n, vv = d1.T0 + (d1.T1 - d1.T0) * j / n;
                    double dd = K.Dist(PointAt(uu, vv), p);
                    if (dd < bd) { bd = dd; bu = uu; bv = vv; }
                }
            // Newton iterations on the distance function
            u = bu; v = bv;
            for (int it = 0; it < 50; it++)
            {
                var d = Derivs(u, v, 2);
                var r = K.Sub(new Point3d(d[0, 0]), p);
                var su = d[1, 0]; var sv = d[0, 1];
                double f = K.Dot(r, su), g = K.Dot(r, sv);
                double a = K.Dot(su, su) + K.Dot(r, d[2, 0]);
                double b = K.Dot(su, sv) + K.Dot(r, d[1, 1]);
                double c = K.Dot(sv, sv) + K.Dot(r, d[0, 2]);
                double det = a * c - b * b;
                if (Math.Abs(det) < 1e-300) break;
                double du = -(c * f - b * g) / det, dv = -(a * g - b * f) / det;
                double nu = K.Clamp(u + du, Math.Min(d0.T0, d0.T1), Math.Max(d0.T0, d0.T1));
                double nv = K.Clamp(v + dv, Math.Min(d1.T0, d1.T1), Math.Max(d1.T0, d1.T1));
                if (K.Dist(PointAt(nu, nv), p) > K.Dist(PointAt(u, v), p) + 1e-15) { du *= 0.5; dv *= 0.5; nu = K.Clamp(u + du, Math.Min(d0.T0, d0.T1), Math.Max(d0.T0, d0.T1)); nv = K.Clamp(v + dv, Math.Min(d1.T0, d1.T1), Math.Max(d1.T0, d1.T1)); }
                bool done = Math.Abs(nu - u) < 1e-14 * (1 + Math.Abs(u)) && Math.Abs(nv - v) < 1e-14 * (1 + Math.Abs(v));
                u = nu; v = nv;
                if (done) break;
            }
        }

        public virtual Curve IsoCurve(int direction, double constantParameter) => ToNurbsSurface()?.IsoCurve(direction, constantParameter);

        public bool IsPlanar(double tolerance) => TryGetPlane(out _, tolerance);
        public bool TryGetPlane(out Plane plane) => TryGetPlane(out plane, RhinoMath.ZeroTolerance);
        public virtual bool TryGetPlane(out Plane plane, double tolerance)
        {
            var d0 = Domain(0); var d1 = Domain(1);
            var pts = HullPoints().ToList();
            if (!K.FitPlane(pts, tolerance, out plane, out double dev) || dev > Math.Max(tolerance, 1e-10)) { plane = Plane.Unset; return false; }
            var n = NormalAt(d0.Mid, d1.Mid);
            FrameAt(d0.Mid, d1.Mid, out var f);
            plane = K.MakePlane(plane.Origin, f.XAxis, K.Dot(n, plane.ZAxis) >= 0 ? plane.ZAxis : -plane.ZAxis);
            return true;
        }
        /// <summary>
        /// This stub counts a surface as solid only when it is closed in both directions.
        /// RhinoCommon also counts a surface closed in one direction and singular at both ends of
        /// the other, such as a sphere.
        /// </summary>
        public virtual bool IsSolid => IsClosed(0) && IsClosed(1);

        public virtual Surface Trim(Interval u, Interval v) => ToNurbsSurface()?.Trim(u, v);
        public Surface Extend(IsoStatus edge, double extensionLength, bool smooth) => null;
        public virtual Brep ToBrep() => Brep.CreateFromSurface(this);

        public static Surface CreateExtrusion(Curve profile, Vector3d direction)
        {
            var n = profile?.ToNurbsCurve();
            if (n == null || direction.IsZero) return null;
            var s = NurbsSurface.Create(3, n.IsRational, n.m_order, 2, n.Points.Count, 2);
            for (int i = 0; i < n.Points.Count; i++)
            {
                var cp = n.Points[i];
                s.Points.SetPoint(i, 0, cp.Location, cp.Weight);
                s.Points.SetPoint(i, 1, K.Add(cp.Location, direction), cp.Weight);
            }
            for (int i = 0; i < n.Knots.Count; i++) s.KnotsU[i] = n.Knots[i];
            s.KnotsV[0] = 0; s.KnotsV[1] = direction.Length;
            return s;
        }
        /// <summary>
        /// This stub always answers null. RhinoCommon returns the periodic surface it builds, or
        /// null only on failure.
        /// </summary>
        public static Surface CreatePeriodicSurface(Surface surface, int direction) => null;
    }

    public class SurfaceCurvature
    {
        double[] m_k = new double[2];
        Vector3d[] m_dir = new Vector3d[2];
        public double Kappa(int direction) => m_k[direction];
        public Vector3d Direction(int direction) => m_dir[direction];

        internal static SurfaceCurvature From(double u, double v, Vector3d[,] d)
        {
            var su = d[1, 0]; var sv = d[0, 1];
            var n = K.Unit(K.Cross(su, sv));
            double E = K.Dot(su, su), F = K.Dot(su, sv), G = K.Dot(sv, sv);
            double L = K.Dot(d[2, 0], n), M = K.Dot(d[1, 1], n), N = K.Dot(d[0, 2], n);
            double det = E * G - F * F;
            var sc = new SurfaceCurvature();
            if (Math.Abs(det) < 1e-300) return sc;
            double H = (E * N - 2 * F * M + G * L) / (2 * det), Kg = (L * N - M * M) / det;
            double disc = Math.Sqrt(Math.Max(0, H * H - Kg));
            sc.m_k[0] = H + disc; sc.m_k[1] = H - disc;
            for (int i = 0; i < 2; i++)
            {
                double k = sc.m_k[i];
                // (L - kE) a + (M - kF) b = 0
                double a = M - k * F, b = -(L - k * E);
                if (Math.Abs(a) + Math.Abs(b) < 1e-14) { a = N - k * G; b = -(M - k * F); }
                if (Math.Abs(a) + Math.Abs(b) < 1e-14) { a = i == 0 ? 1 : 0; b = i == 0 ? 0 : 1; }
                sc.m_dir[i] = K.Unit(K.AddV(K.Scale(su, a), K.Scale(sv, b)));
            }
            return sc;
        }
    }

}
