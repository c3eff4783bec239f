// Stand-in for RhinoCommon's Rhino.Geometry.AreaMassProperties and VolumeMassProperties: only the members this project calls.
// Meshes are summed exactly over their triangles; curves and Breps are sampled (curve loops as polygons, surfaces as
// grids of triangles) at two densities and extrapolated (Richardson), so smooth shapes come out to about 1e-6.
using System;
using System.Collections.Generic;
using System.Linq;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    public class AreaMassProperties : IDisposable
    {
        public double Area { get; internal set; }
        public Point3d Centroid { get; internal set; }
        /// <summary>
        /// Empty here. In RhinoCommon, Dispose frees the native mass-properties object.
        /// </summary>
        public void Dispose() { }

        public static AreaMassProperties Compute(Curve closedPlanarCurve)
        {
            if (closedPlanarCurve == null || !closedPlanarCurve.IsClosed) return null;
            if (!closedPlanarCurve.TryGetPlane(out Plane plane, 1e-6)) return null;
            double a1 = K.PolygonAreaInPlane(MassKit.CurvePoints(closedPlanarCurve, 16), plane, out double u1, out double v1);
            double a2 = K.PolygonAreaInPlane(MassKit.CurvePoints(closedPlanarCurve, 32), plane, out double u2, out double v2);
            double a = (4 * a2 - a1) / 3, au = (4 * a2 * u2 - a1 * u1) / 3, av = (4 * a2 * v2 - a1 * v1) / 3;
            if (a == 0) return null;
            return new AreaMassProperties { Area = Math.Abs(a), Centroid = K.FromPlane(plane, au / a, av / a) };
        }
        public static AreaMassProperties Compute(Brep brep)
        {
            if (brep == null || brep.m_faces.Count == 0) return null;
            var r = MassKit.FromBrep(brep, false);
            return r.Area == 0 ? null : new AreaMassProperties { Area = r.Area, Centroid = r.AreaCentroid };
        }
        public static AreaMassProperties Compute(Surface surface) => surface == null ? null : Compute(surface is BrepFace f ? f.DuplicateFace(false) : Brep.CreateFromSurface(surface));
        /// <summary>
        /// The four flags are not read, so area and centroid are always filled in. In RhinoCommon,
        /// the flags choose which values are calculated.
        /// </summary>
        public static AreaMassProperties Compute(Mesh mesh, bool area, bool firstMoments, bool secondMoments, bool productMoments)
        {
            if (mesh == null) return null;
            var r = MassKit.Sum(MassKit.Triangles(mesh), false);
            return r.Area == 0 ? null : new AreaMassProperties { Area = r.Area, Centroid = r.AreaCentroid };
        }
    }

    public class VolumeMassProperties : IDisposable
    {
        public double Volume { get; internal set; }
        public Point3d Centroid { get; internal set; }
        public Vector3d CentroidCoordinatesMomentsOfInertia { get; internal set; }
        public Vector3d CentroidCoordinatesProductMoments { get; internal set; }
        /// <summary>
        /// Empty here. In RhinoCommon, Dispose frees the native mass-properties object.
        /// </summary>
        public void Dispose() { }

        internal static VolumeMassProperties From(MassKit.Result r)
        {
            if (r.Volume == 0) return null;
            var c = r.VolumeCentroid;
            var m = (double[,])r.Second.Clone();
            double[] cc = { c.X, c.Y, c.Z };
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) m[i, j] -= r.Volume * cc[i] * cc[j];
            return new VolumeMassProperties
            {
                Volume = r.Volume,
                Centroid = c,
                CentroidCoordinatesMomentsOfInertia = new Vector3d(m[1, 1] + m[2, 2], m[2, 2] + m[0, 0], m[0, 0] + m[1, 1]),
                CentroidCoordinatesProductMoments = new Vector3d(m[0, 1], m[1, 2], m[2, 0])
            };
        }

        public static VolumeMassProperties Compute(Brep brep)
        {
            if (brep == null || !brep.IsSolid) return null;
            return From(MassKit.FromBrep(brep, true));
        }
        public static VolumeMassProperties Compute(Extrusion extrusion) => extrusion == null ? null : Compute(extrusion.ToBrep());
        public static VolumeMassProperties Compute(Mesh mesh)
        {
            if (mesh == null || !mesh.IsClosed) return null;
            return From(MassKit.Sum(MassKit.Triangles(mesh), true));
        }
    }

    /// <summary>Triangle sums for area and volume properties (divergence theorem over tetrahedra from the origin).</summary>
    internal static class MassKit
    {
        internal struct Tri
        {
            public Point3d A, B, C;
            public Vector3d N;      // non-zero: area is signed along N (fan triangles of planar loops)
        }

        internal class Result
        {
            public double Area, Volume;
            public double[] AreaFirst = new double[3], First = new double[3];
            public double[,] Second = new double[3, 3];
            public Point3d AreaCentroid => Area == 0 ? Point3d.Unset : new Point3d(AreaFirst[0] / Area, AreaFirst[1] / Area, AreaFirst[2] / Area);
            public Point3d VolumeCentroid => Volume == 0 ? Point3d.Unset : new Point3d(First[0] / Volume, First[1] / Volume, First[2] / Volume);

            public static Result Extrapolate(Result coarse, Result fine)
            {
                double E(double a, double b) => (4 * b - a) / 3;
                var r = new Result { Area = E(coarse.Area, fine.Area), Volume = E(coarse.Volume, fine.Volume) };
                for (int i = 0; i < 3; i++)
                {
                    r.AreaFirst[i] = E(coarse.AreaFirst[i], fine.AreaFirst[i]);
                    r.First[i] = E(coarse.First[i], fine.First[i]);
                    for (int j = 0; j < 3; j++) r.Second[i, j] = E(coarse.Second[i, j], fine.Second[i, j]);
                }
                return r;
            }
        }

        public static Result Sum(IEnumerable<Tri> tris, bool volume)
        {
            var r = new Result();
            foreach (var t in tris)
            {
                var ab = K.Sub(t.B, t.A); var ac = K.Sub(t.C, t.A);
                var cr = K.Cross(ab, ac);
                double a = (t.N.X == 0 && t.N.Y == 0 && t.N.Z == 0) ? 0.5 * K.Len(cr) : 0.5 * K.Dot(cr, t.N);
                r.Area += a;
                r.AreaFirst[0] += a * (t.A.X + t.B.X + t.C.X) / 3;
                r.AreaFirst[1] += a * (t.A.Y + t.B.Y + t.C.Y) / 3;
                r.AreaFirst[2] += a * (t.A.Z + t.B.Z + t.C.Z) / 3;
                if (!volume) continue;
                double v = K.Dot(new Vector3d(t.A), K.Cross(new Vector3d(t.B), new Vector3d(t.C))) / 6.0;
                r.Volume += v;
                double[] pa = { t.A.X, t.A.Y, t.A.Z }, pb = { t.B.X, t.B.Y, t.B.Z }, pc = { t.C.X, t.C.Y, t.C.Z };
                for (int i = 0; i < 3; i++)
                {
                    double s_i = pa[i] + pb[i] + pc[i];
                    r.First[i] += v * s_i / 4;
                    for (int j = 0; j < 3; j++)
                    {
                        double s_j = pa[j] + pb[j] + pc[j];
                        r.Second[i, j] += v / 20 * (pa[i] * pa[j] + pb[i] * pb[j] + pc[i] * pc[j] + s_i * s_j);
                    }
                }
            }
            return r;
        }

        public static Result FromBrep(Brep brep, bool volume) => Result.Extrapolate(Sum(Triangles(brep, 8), volume), Sum(Triangles(brep, 16), volume));

        public static List<Point3d> CurvePoints(Curve c, int perSpan)
        {
            var pl = c.PolylinePoints();
            if (pl != null)
            {
                if (pl.Count > 1 && pl[0].DistanceTo(pl[pl.Count - 1]) <= 1e-14) pl.RemoveAt(pl.Count - 1);
                return pl;
            }
            var d = c.Domain;
            var b = new List<double> { d.T0 };
            b.AddRange(c.SpanBreaks().Where(x => x > d.T0 && x < d.T1).OrderBy(x => x));
            b.Add(d.T1);
            var pts = new List<Point3d>();
            perSpan *= Math.Max(1, 64 / (b.Count - 1));
            for (int i = 0; i + 1 < b.Count; i++)
                for (int j = 0; j < perSpan; j++) pts.Add(c.PointAt(b[i] + (b[i + 1] - b[i]) * j / perSpan));
            if (!c.IsClosed) pts.Add(c.PointAtEnd);
            return pts;
        }

        static double[] Grid(Surface s, int dir, int perSpan)
        {
            var sv = s.GetSpanVector(dir) ?? new[] { s.Domain(dir).T0, s.Domain(dir).T1 };
            int spans = sv.Length - 1;
            int per = s.Degree(dir) <= 1 ? 1 : perSpan * Math.Max(1, Math.Min(4, 32 / spans));
            var r = new List<double>();
            for (int i = 0; i + 1 < sv.Length; i++) for (int j = 0; j < per; j++) r.Add(sv[i] + (sv[i + 1] - sv[i]) * j / per);
            r.Add(sv[sv.Length - 1]);
            return r.ToArray();
        }

        public static IEnumerable<Tri> Triangles(Brep brep, int perSpan)
        {
            foreach (var f in brep.m_faces)
            {
                var s = f.m_inner;
                if (!f.m_trimmed)
                {
                    var us = Grid(s, 0, perSpan); var vs = Grid(s, 1, perSpan);
                    var p = new Point3d[us.Length, vs.Length];
                    for (int i = 0; i < us.Length; i++) for (int j = 0; j < vs.Length; j++) p[i, j] = s.PointAt(us[i], vs[j]);
                    for (int i = 0; i + 1 < us.Length; i++)
                        for (int j = 0; j + 1 < vs.Length; j++)
                        {
                            if (!f.m_reversed)
                            {
                                yield return new Tri { A = p[i, j], B = p[i + 1, j], C = p[i + 1, j + 1] };
                                yield return new Tri { A = p[i, j], B = p[i + 1, j + 1], C = p[i, j + 1] };
                            }
                            else
                            {
                                yield return new Tri { A = p[i, j], B = p[i + 1, j + 1], C = p[i + 1, j] };
                                yield return new Tri { A = p[i, j], B = p[i, j + 1], C = p[i + 1, j + 1] };
                            }
                        }
                }
                else
                {
                    var d0 = s.Domain(0); var d1 = s.Domain(1);
                    var n = s.NormalAt(d0.Mid, d1.Mid);
                    if (f.m_reversed) n = -n;
                    foreach (var loop in f.m_loops)
                    {
                        var pts = new List<Point3d>();
                        foreach (var t in loop.m_trims)
                        {
                            if (t.m_curve3d == null) continue;
                            var cp = CurvePoints(t.m_curve3d, perSpan * 2);
                            if (t.m_curve3d.IsClosed) { pts.AddRange(cp); continue; }
                            cp.RemoveAt(cp.Count - 1);
                            pts.AddRange(cp);
                        }
                        for (int i = 1; i + 1 < pts.Count; i++)
                            yield return f.m_reversed ? new Tri { A = pts[0], B = pts[i + 1], C = pts[i], N = n } : new Tri { A = pts[0], B = pts[i], C = pts[i + 1], N = n };
                    }
                }
            }
        }

        public static IEnumerable<Tri> Triangles(Mesh mesh)
        {
            var v = mesh.Vertices;
            foreach (var f in mesh.Faces)
            {
                var a = new Point3d(v[f.A]); var b = new Point3d(v[f.B]); var c = new Point3d(v[f.C]);
                yield return new Tri { A = a, B = b, C = c };
                if (f.IsQuad) yield return new Tri { A = a, B = c, C = new Point3d(v[f.D]) };
            }
        }

    }
}
