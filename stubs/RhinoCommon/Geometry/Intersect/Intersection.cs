// Stand-in for RhinoCommon's Rhino.Geometry.Intersect.Intersection: only the members this project calls.
// Line/plane/box cases are exact; curve/curve, curve/plane, curve/surface and point projections sample and refine
// with Newton steps; Brep/Brep and mesh/mesh intersections (kernel work) answer empty.
using System;
using System.Collections.Generic;
using System.Linq;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry.Intersect
{
    public static class Intersection
    {
        // ---- exact cases -----------------------------------------------------------------------------------------
        public static bool LinePlane(Line line, Plane plane, out double lineParameter)
        {
            lineParameter = RhinoMath.UnsetValue;
            var n = plane.ZAxis;
            var d = K.Sub(line.To, line.From);
            double den = K.Dot(n, d);
            if (Math.Abs(den) <= 1e-300 || Math.Abs(den) <= RhinoMath.ZeroTolerance * K.Len(d) * K.Len(n)) return false;
            lineParameter = K.Dot(n, K.Sub(plane.Origin, line.From)) / den;
            return true;
        }

        public static bool LineLine(Line lineA, Line lineB, out double a, out double b) => LineLine(lineA, lineB, out a, out b, 0.0, false);
        public static bool LineLine(Line lineA, Line lineB, out double a, out double b, double tolerance, bool finiteSegments)
        {
            a = b = RhinoMath.UnsetValue;
            var u = K.Sub(lineA.To, lineA.From); var v = K.Sub(lineB.To, lineB.From); var w = K.Sub(lineA.From, lineB.From);
            double aa = K.Dot(u, u), bb = K.Dot(u, v), cc = K.Dot(v, v), dd = K.Dot(u, w), ee = K.Dot(v, w);
            double den = aa * cc - bb * bb;
            if (aa <= 0 || cc <= 0 || den <= 1e-15 * aa * cc) return false;
            double s = (bb * ee - cc * dd) / den, t = (aa * ee - bb * dd) / den;
            if (finiteSegments)
            {
                s = K.Clamp(s, 0, 1);
                t = K.Clamp((bb * s + ee) / cc, 0, 1);
                s = K.Clamp((bb * t - dd) / aa, 0, 1);
            }
            a = s; b = t;
            if (tolerance > 0 && lineA.PointAt(s).DistanceTo(lineB.PointAt(t)) > tolerance) return false;
            return true;
        }


        public static bool LineBox(Line line, Box box, double tolerance, out Interval lineParameters)
            => Slab(line, box.Plane, box.X, box.Y, box.Z, tolerance, out lineParameters);

        static bool Slab(Line line, Plane plane, Interval x, Interval y, Interval z, double tol, out Interval result)
        {
            result = Interval.Unset;
            var a = K.ToPlane(plane, line.From); var b = K.ToPlane(plane, line.To);
            double t0 = double.NegativeInfinity, t1 = double.PositiveInfinity;
            double[] pa = { a.X, a.Y, a.Z }, pb = { b.X, b.Y, b.Z };
            Interval[] iv = { x, y, z };
            for (int i = 0; i < 3; i++)
            {
                double lo = Math.Min(iv[i].T0, iv[i].T1) - tol, hi = Math.Max(iv[i].T0, iv[i].T1) + tol;
                double d = pb[i] - pa[i];
                if (Math.Abs(d) < 1e-300)
                {
                    if (pa[i] < lo || pa[i] > hi) return false;
                    continue;
                }
                double s0 = (lo - pa[i]) / d, s1 = (hi - pa[i]) / d;
                if (s0 > s1) { var tmp = s0; s0 = s1; s1 = tmp; }
                t0 = Math.Max(t0, s0); t1 = Math.Min(t1, s1);
                if (t0 > t1) return false;
            }
            result = new Interval(t0, t1);
            return true;
        }

        // ---- curves ----------------------------------------------------------------------------------------------
        public static CurveIntersections CurvePlane(Curve curve, Plane plane, double tolerance)
        {
            var ev = new List<IntersectionEvent>();
            if (curve == null) return new CurveIntersections(ev);
            var n = K.Unit(plane.ZAxis);
            double tol = Math.Max(tolerance, RhinoMath.ZeroTolerance);
            double F(double t) => K.Dot(K.Sub(curve.PointAt(t), plane.Origin), n);
            var ts = curve.DenseParams(400).ToArray();
            var f = ts.Select(F).ToArray();
            // Only a curve lying wholly within tolerance of the plane becomes an overlap event
            // here, and that event gives only the curve's start point and start parameter;
            // RhinoCommon also reports partial overlaps and gives each overlap's parameter range
            // and end point.
            if (f.All(v => Math.Abs(v) <= tol))
            {
                var d = curve.Domain;
                ev.Add(new IntersectionEvent { m_overlap = true, PointA = curve.PointAtStart, PointB = curve.PointAtStart, ParameterA = d.T0 });
                return new CurveIntersections(ev);
            }
            var roots = new List<double>();
            for (int i = 0; i < ts.Length; i++)
            {
                if (f[i] == 0) { roots.Add(ts[i]); continue; }
                if (i + 1 < ts.Length && f[i] * f[i + 1] < 0) roots.Add(Bisect(F, ts[i], ts[i + 1], f[i]));
                else if (i + 1 < ts.Length && i > 0 && Math.Abs(f[i]) <= tol && Math.Abs(f[i]) < Math.Abs(f[i - 1]) && Math.Abs(f[i]) < Math.Abs(f[i + 1]) && f[i - 1] * f[i + 1] > 0) roots.Add(ts[i]); // tangent touch
            }
            foreach (var t in Dedup(roots, curve))
            {
                var p = curve.PointAt(t);
                ev.Add(new IntersectionEvent { PointA = p, PointB = p, ParameterA = t });
            }
            return new CurveIntersections(ev);
        }

        static double Bisect(Func<double, double> f, double a, double b, double fa)
        {
            for (int i = 0; i < 200; i++)
            {
                double m = 0.5 * (a + b);
                double fm = f(m);
                if (fm == 0 || b - a <= 1e-15 * Math.Max(1, Math.Abs(m))) return m;
                if (fa * fm < 0) b = m; else { a = m; fa = fm; }
            }
            return 0.5 * (a + b);
        }

        static IEnumerable<double> Dedup(List<double> ts, Curve c)
        {
            ts.Sort();
            var res = new List<double>();
            foreach (var t in ts)
                if (res.Count == 0 || c.PointAt(res[res.Count - 1]).DistanceTo(c.PointAt(t)) > 1e-9 * Math.Max(1, c.GetLength())) res.Add(t);
            if (c.IsClosed && res.Count > 1 && c.PointAt(res[0]).DistanceTo(c.PointAt(res[res.Count - 1])) <= 1e-9 * Math.Max(1, c.GetLength())) res.RemoveAt(res.Count - 1);
            return res;
        }

        /// <summary>
        /// overlapTolerance is ignored in this stub and every event it builds is a point event, so
        /// stretches where the curves overlap come back as separate points; RhinoCommon reports
        /// them as overlap events.
        /// </summary>
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            var ev = new List<IntersectionEvent>();
            if (curveA == null || curveB == null) return new CurveIntersections(ev);
            double tol = Math.Max(tolerance, RhinoMath.ZeroTolerance);
            var ta = curveA.DenseParams(200).ToArray(); var pa = ta.Select(curveA.PointAt).ToArray();
            var tb = curveB.DenseParams(200).ToArray(); var pb = tb.Select(curveB.PointAt).ToArray();
            double chord = Math.Max(Sag(pa), Sag(pb));
            var found = new List<(double a, double b)>();
            for (int i = 0; i + 1 < pa.Length; i++)
            {
                var ba = K.Box(new[] { pa[i], pa[i + 1] });
                for (int j = 0; j + 1 < pb.Length; j++)
                {
                    var bb = K.Box(new[] { pb[j], pb[j + 1] });
                    double g = tol + chord;
                    if (ba.Min.X > bb.Max.X + g || bb.Min.X > ba.Max.X + g || ba.Min.Y > bb.Max.Y + g || bb.Min.Y > ba.Max.Y + g || ba.Min.Z > bb.Max.Z + g || bb.Min.Z > ba.Max.Z + g) continue;
                    SegSeg(pa[i], pa[i + 1], pb[j], pb[j + 1], out double s, out double t);
                    double d = K.Lerp(pa[i], pa[i + 1], s).DistanceTo(K.Lerp(pb[j], pb[j + 1], t));
                    if (d > g) continue;
                    double a = ta[i] + s * (ta[i + 1] - ta[i]), b = tb[j] + t * (tb[j + 1] - tb[j]);
                    Refine(curveA, curveB, ref a, ref b);
                    if (curveA.PointAt(a).DistanceTo(curveB.PointAt(b)) <= tol) found.Add((a, b));
                }
            }
            found.Sort((x, y) => x.a.CompareTo(y.a));
            double lenA = Math.Max(1, curveA.GetLength());
            var kept = new List<(double a, double b)>();
            foreach (var f in found)
                if (!kept.Any(k => curveA.PointAt(k.a).DistanceTo(curveA.PointAt(f.a)) <= Math.Max(tol, 1e-9 * lenA))) kept.Add(f);
            foreach (var k in kept)
            {
                var p = curveA.PointAt(k.a); var q = curveB.PointAt(k.b);
                ev.Add(new IntersectionEvent { PointA = p, PointB = q, ParameterA = k.a });
            }
            return new CurveIntersections(ev);
        }

        static double Sag(Point3d[] p)
        {
            double m = 0;
            for (int i = 0; i + 1 < p.Length; i++) m = Math.Max(m, p[i].DistanceTo(p[i + 1]));
            return 0.25 * m;
        }

        static void SegSeg(Point3d a0, Point3d a1, Point3d b0, Point3d b1, out double s, out double t)
        {
            var u = K.Sub(a1, a0); var v = K.Sub(b1, b0); var w = K.Sub(a0, b0);
            double aa = K.Dot(u, u), bb = K.Dot(u, v), cc = K.Dot(v, v), dd = K.Dot(u, w), ee = K.Dot(v, w);
            double den = aa * cc - bb * bb;
            s = den > 1e-300 ? K.Clamp((bb * ee - cc * dd) / den, 0, 1) : 0;
            t = cc > 0 ? K.Clamp((bb * s + ee) / cc, 0, 1) : 0;
            s = aa > 0 ? K.Clamp((bb * t - dd) / aa, 0, 1) : 0;
        }

        static void Refine(Curve ca, Curve cb, ref double a, ref double b)
        {
            var da = ca.Domain; var db = cb.Domain;
            for (int it = 0; it < 40; it++)
            {
                var A = ca.DerivativeAt(a, 1); var B = cb.DerivativeAt(b, 1);
                var r = K.SubV(A[0], B[0]);
                // minimise |r|^2: Gauss-Newton with J = [A', -B']
                double j11 = K.Dot(A[1], A[1]), j12 = -K.Dot(A[1], B[1]), j22 = K.Dot(B[1], B[1]);
                double g1 = K.Dot(A[1], r), g2 = -K.Dot(B[1], r);
                double det = j11 * j22 - j12 * j12;
                if (Math.Abs(det) < 1e-300) break;
                double sa = -(j22 * g1 - j12 * g2) / det, sb = -(j11 * g2 - j12 * g1) / det;
                double na = K.Clamp(a + sa, Math.Min(da.T0, da.T1), Math.Max(da.T0, da.T1));
                double nb = K.Clamp(b + sb, Math.Min(db.T0, db.T1), Math.Max(db.T0, db.T1));
                bool done = Math.Abs(na - a) <= 1e-15 * (1 + Math.Abs(a)) && Math.Abs(nb - b) <= 1e-15 * (1 + Math.Abs(b));
                a = na; b = nb;
                if (done) break;
            }
        }

        public static CurveIntersections CurveLine(Curve curve, Line line, double tolerance, double overlapTolerance)
        {
            if (curve == null) return new CurveIntersections(new List<IntersectionEvent>());
            // the line is infinite: stretch it over the curve's box, keeping the line's own parameters
            var bb = curve.GetBoundingBox(false);
            double reach = bb.IsValid ? bb.Min.DistanceTo(bb.Max) + line.From.DistanceTo(bb.Center) + 1.0 : 1e6;
            double len = line.Length;
            if (len <= 0) return new CurveIntersections(new List<IntersectionEvent>());
            double s = reach / len;
            var lc = new LineCurve(new Line(line.PointAt(-s), line.PointAt(1 + s)), -s, 1 + s);
            return CurveCurve(curve, lc, tolerance, overlapTolerance);
        }

        // ---- surfaces and Breps ----------------------------------------------------------------------------------
        public static CurveIntersections CurveSurface(Curve curve, Surface surface, double tolerance, double overlapTolerance)
        {
            // overlapTolerance goes unused and no overlap event is ever made here; RhinoCommon
            // reports overlap events where the curve lies on the surface.
            var ev = new List<IntersectionEvent>();
            if (curve == null || surface == null) return new CurveIntersections(ev);
            foreach (var h in CurveFaceHits(curve, surface, Math.Max(tolerance, RhinoMath.ZeroTolerance)))
                ev.Add(new IntersectionEvent { PointA = h.p, PointB = h.q, ParameterA = h.t });
            return new CurveIntersections(ev);
        }

        public static bool CurveBrep(Curve curve, Brep brep, double tolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints)
        {
            // overlapCurves is always left empty in this stub, so a curve lying on a face is never
            // returned as an overlap curve; RhinoCommon returns such stretches in overlapCurves.
            overlapCurves = new Curve[0]; intersectionPoints = new Point3d[0];
            if (curve == null || brep == null) return false;
            var pts = new List<(double t, Point3d p)>();
            foreach (var f in brep.m_faces)
                foreach (var h in CurveFaceHits(curve, f, Math.Max(tolerance, RhinoMath.ZeroTolerance)))
                    if (!pts.Any(x => x.p.DistanceTo(h.p) <= Math.Max(tolerance, 1e-9))) pts.Add((h.t, h.p));
            intersectionPoints = pts.OrderBy(x => x.t).Select(x => x.p).ToArray();
            return true;
        }

        public static bool BrepBrep(Brep brepA, Brep brepB, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            // Returns false as well as empty arrays, whereas RhinoCommon computes the intersection
            // curves and points.
            intersectionCurves = new Curve[0]; intersectionPoints = new Point3d[0];
            return false;
        }

        public static Point3d[] ProjectPointsToBreps(IEnumerable<Brep> breps, IEnumerable<Point3d> points, Vector3d direction, double tolerance)
        {
            var res = new List<Point3d>();
            if (breps == null || points == null || direction.IsZero) return res.ToArray();
            var dir = K.Unit(direction);
            var list = breps.Where(b => b != null).ToList();
            foreach (var p in points)
            {
                foreach (var b in list)
                {
                    var bb = b.GetBoundingBox(false);
                    double reach = bb.Min.DistanceTo(bb.Max) + p.DistanceTo(bb.Center) + 1.0;
                    var line = new LineCurve(K.Add(p, K.Scale(dir, -reach)), K.Add(p, K.Scale(dir, reach)));
                    foreach (var f in b.m_faces)
                        foreach (var h in CurveFaceHits(line, f, Math.Max(tolerance, RhinoMath.ZeroTolerance)))
                            if (!res.Any(x => x.DistanceTo(h.p) <= Math.Max(tolerance, 1e-9))) res.Add(h.p);
                }
            }
            return res.ToArray();
        }

        struct Hit { public double t; public Point3d p, q; }

        static List<Hit> CurveFaceHits(Curve curve, Surface surface, double tol)
        {
            var hits = new List<Hit>();
            var face = surface as BrepFace;
            var inner = face != null ? face.m_inner : surface;
            var ts = curve.DenseParams(curve.IsLinear() ? 1 : 120).ToArray();
            if (curve.IsLinear()) ts = new[] { curve.Domain.T0, curve.Domain.T1 };
            var cp = ts.Select(curve.PointAt).ToArray();
            bool planar = inner is PlaneSurface || (inner.Degree(0) == 1 && inner.Degree(1) == 1 && inner.IsPlanar(1e-9));
            if (planar)
            {
                inner.TryGetPlane(out Plane plane, 1e-9);
                var n = K.Unit(plane.ZAxis);
                for (int i = 0; i + 1 < cp.Length; i++)
                {
                    double fa = K.Dot(K.Sub(cp[i], plane.Origin), n), fb = K.Dot(K.Sub(cp[i + 1], plane.Origin), n);
                    if (fa * fb > 0 || (fa == 0 && fb == 0)) continue;
                    double t = fa == fb ? ts[i] : Bisect(x => K.Dot(K.Sub(curve.PointAt(x), plane.Origin), n), ts[i], ts[i + 1], fa);
                    if (fa == 0) t = ts[i];
                    var p = curve.PointAt(t);
                    inner.ClosestParams(p, out double u, out double v);
                    var q = inner.PointAt(u, v);
                    if (q.DistanceTo(p) > tol) continue;
                    if (face != null && face.IsPointOnFace(u, v, Math.Max(tol, 1e-9)) == PointFaceRelation.Exterior) continue;
                    hits.Add(new Hit { t = t, p = p, q = q });
                }
                return Unique(hits, tol);
            }
            // curved surface: triangles of a parameter grid, then Newton on C(t) = S(u, v)
            var du = inner.Domain(0); var dv = inner.Domain(1);
            int n0 = Math.Min(64, Math.Max(8, inner.SpanCount(0) * 6)), n1 = Math.Min(64, Math.Max(8, inner.SpanCount(1) * 6));
            var us = Enumerable.Range(0, n0 + 1).Select(i => du.ParameterAt((double)i / n0)).ToArray();
            var vs = Enumerable.Range(0, n1 + 1).Select(j => dv.ParameterAt((double)j / n1)).ToArray();
            var g = new Point3d[n0 + 1, n1 + 1];
            for (int i = 0; i <= n0; i++) for (int j = 0; j <= n1; j++) g[i, j] = inner.PointAt(us[i], vs[j]);
            for (int k = 0; k + 1 < cp.Length; k++)
            {
                var a = cp[k]; var b = cp[k + 1];
                for (int i = 0; i < n0; i++)
                    for (int j = 0; j < n1; j++)
                    {
                        for (int tri = 0; tri < 2; tri++)
                        {
                            Point3d p0 = g[i, j], p1 = tri == 0 ? g[i + 1, j] : g[i + 1, j + 1], p2 = tri == 0 ? g[i + 1, j + 1] : g[i, j + 1];
                            if (!SegTri(a, b, p0, p1, p2, out double s, out double bu, out double bv)) continue;
                            double t = ts[k] + s * (ts[k + 1] - ts[k]);
                            double u0 = us[i], u1 = us[i + 1], v0 = vs[j], v1 = vs[j + 1];
                            double u = tri == 0 ? u0 + (bu + bv) * (u1 - u0) : u0 + bu * (u1 - u0);
                            double v = tri == 0 ? v0 + bv * (v1 - v0) : v0 + (bu + bv) * (v1 - v0);
                            NewtonCurveSurface(curve, inner, ref t, ref u, ref v);
                            var p = curve.PointAt(t); var q = inner.PointAt(u, v);
                            if (p.DistanceTo(q) > tol) continue;
                            hits.Add(new Hit { t = t, p = p, q = q });
                        }
                    }
            }
            return Unique(hits, tol);
        }

        static List<Hit> Unique(List<Hit> hits, double tol)
        {
            var res = new List<Hit>();
            foreach (var h in hits.OrderBy(x => x.t)) if (!res.Any(r => r.p.DistanceTo(h.p) <= Math.Max(tol, 1e-9))) res.Add(h);
            return res;
        }

        static bool SegTri(Point3d a, Point3d b, Point3d p0, Point3d p1, Point3d p2, out double s, out double bu, out double bv)
        {
            s = bu = bv = 0;
            var d = K.Sub(b, a);
            var e1 = K.Sub(p1, p0); var e2 = K.Sub(p2, p0);
            var h = K.Cross(d, e2);
            double det = K.Dot(e1, h);
            if (Math.Abs(det) < 1e-300) return false;
            var w = K.Sub(a, p0);
            bu = K.Dot(w, h) / det;
            const double eps = 1e-9;
            if (bu < -eps || bu > 1 + eps) return false;
            var q = K.Cross(w, e1);
            bv = K.Dot(d, q) / det;
            if (bv < -eps || bu + bv > 1 + eps) return false;
            s = K.Dot(e2, q) / det;
            return s >= -eps && s <= 1 + eps;
        }

        static void NewtonCurveSurface(Curve c, Surface s, ref double t, ref double u, ref double v)
        {
            var dt = c.Domain; var du = s.Domain(0); var dv = s.Domain(1);
            for (int it = 0; it < 30; it++)
            {
                var C = c.DerivativeAt(t, 1);
                var S = s.Derivs(u, v, 1);
                var F = K.SubV(C[0], S[0, 0]);
                var J = new double[3, 3];
                var cols = new[] { C[1], -S[1, 0], -S[0, 1] };
                for (int r = 0; r < 3; r++) for (int k = 0; k < 3; k++) J[r, k] = k == 0 ? Comp(cols[0], r) : k == 1 ? Comp(cols[1], r) : Comp(cols[2], r);
                var B = new double[3, 1] { { -F.X }, { -F.Y }, { -F.Z } };
                if (!K.Solve(J, B)) break;
                t = K.Clamp(t + B[0, 0], Math.Min(dt.T0, dt.T1), Math.Max(dt.T0, dt.T1));
                u = K.Clamp(u + B[1, 0], Math.Min(du.T0, du.T1), Math.Max(du.T0, du.T1));
                v = K.Clamp(v + B[2, 0], Math.Min(dv.T0, dv.T1), Math.Max(dv.T0, dv.T1));
                if (Math.Abs(B[0, 0]) + Math.Abs(B[1, 0]) + Math.Abs(B[2, 0]) < 1e-14) break;
            }
        }
        static double Comp(Vector3d v, int i) => i == 0 ? v.X : i == 1 ? v.Y : v.Z;

        // ---- meshes ----------------------------------------------------------------------------------------------
        public static Point3d[] MeshLine(Mesh mesh, Line line, out int[] faceIds)
        {
            var pts = new List<(double s, Point3d p, int f)>();
            faceIds = new int[0];
            if (mesh == null) return new Point3d[0];
            var v = mesh.Vertices;
            int fi = 0;
            foreach (var f in mesh.Faces)
            {
                var a = new Point3d(v[f.A]); var b = new Point3d(v[f.B]); var c = new Point3d(v[f.C]);
                if (SegTri(line.From, line.To, a, b, c, out double s, out _, out _)) pts.Add((s, line.PointAt(s), fi));
                else if (f.IsQuad && SegTri(line.From, line.To, a, c, new Point3d(v[f.D]), out s, out _, out _)) pts.Add((s, line.PointAt(s), fi));
                fi++;
            }
            var sorted = pts.OrderBy(x => x.s).ToList();
            faceIds = sorted.Select(x => x.f).ToArray();
            return sorted.Select(x => x.p).ToArray();
        }

        public static Point3d[] ProjectPointsToMeshes(IEnumerable<Mesh> meshes, IEnumerable<Point3d> points, Vector3d direction, double tolerance)
        {
            var res = new List<Point3d>();
            if (meshes == null || points == null || direction.IsZero) return res.ToArray();
            var dir = K.Unit(direction);
            foreach (var p in points)
                foreach (var m in meshes)
                {
                    if (m == null) continue;
                    var bb = m.GetBoundingBox(false);
                    double reach = bb.Min.DistanceTo(bb.Max) + p.DistanceTo(bb.Center) + 1.0;
                    foreach (var h in MeshLine(m, new Line(K.Add(p, K.Scale(dir, -reach)), K.Add(p, K.Scale(dir, reach))), out _))
                        if (!res.Any(x => x.DistanceTo(h) <= Math.Max(tolerance, 1e-9))) res.Add(h);
                }
            return res.ToArray();
        }

        public static Polyline[] MeshPlane(Mesh mesh, Plane plane)
        {
            if (mesh == null) return null;
            var n = K.Unit(plane.ZAxis);
            var v = mesh.Vertices;
            var segs = new List<(Point3d a, Point3d b)>();
            foreach (var f in mesh.Faces)
            {
                var tris = f.IsQuad ? new[] { new[] { f.A, f.B, f.C }, new[] { f.A, f.C, f.D } } : new[] { new[] { f.A, f.B, f.C } };
                foreach (var t in tris)
                {
                    var p = t.Select(i => new Point3d(v[i])).ToArray();
                    var d = p.Select(q => K.Dot(K.Sub(q, plane.Origin), n)).ToArray();
                    var cut = new List<Point3d>();
                    for (int i = 0; i < 3; i++)
                    {
                        int j = (i + 1) % 3;
                        if ((d[i] < 0 && d[j] > 0) || (d[i] > 0 && d[j] < 0)) cut.Add(K.Lerp(p[i], p[j], d[i] / (d[i] - d[j])));
                        else if (d[i] == 0) cut.Add(p[i]);
                    }
                    if (cut.Count >= 2 && cut[0].DistanceTo(cut[1]) > 0) segs.Add((cut[0], cut[1]));
                }
            }
            if (segs.Count == 0) return null;
            var res = new List<Polyline>();
            double tol = 1e-9;
            while (segs.Count > 0)
            {
                var chain = new List<Point3d> { segs[0].a, segs[0].b };
                segs.RemoveAt(0);
                bool grew = true;
                while (grew)
                {
                    grew = false;
                    for (int i = 0; i < segs.Count; i++)
                    {
                        var s = segs[i];
                        var end = chain[chain.Count - 1]; var start = chain[0];
                        if (s.a.DistanceTo(end) <= tol) chain.Add(s.b);
                        else if (s.b.DistanceTo(end) <= tol) chain.Add(s.a);
                        else if (s.b.DistanceTo(start) <= tol) chain.Insert(0, s.a);
                        else if (s.a.DistanceTo(start) <= tol) chain.Insert(0, s.b);
                        else continue;
                        segs.RemoveAt(i); grew = true; break;
                    }
                }
                res.Add(new Polyline(chain));
            }
            return res.ToArray();
        }

        public static Line[] MeshMeshFast(Mesh meshA, Mesh meshB) => new Line[0];
    }
}
