// Stand-in for RhinoCommon's Brep parts (Rhino.Geometry.BrepFace, BrepEdge, BrepLoop, BrepTrim, BrepVertex): only the members this project calls.
// Faces hold their surface and loops; trims are curves in the face's (u, v) space; edges are the 3-D curves shared by trims.
using System;
using System.Collections.Generic;
using System.Linq;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    internal enum BrepLoopType { Unknown = 0, Outer = 1, Inner = 2, Slit = 3, CurveOnSurface = 4, PointOnSurface = 5 }

    public class BrepFace : SurfaceProxy
    {
        internal Brep m_brep;
        internal int m_index;
        internal bool m_reversed;
        internal List<BrepLoop> m_loops = new List<BrepLoop>();
        internal bool m_trimmed;   // planar trimmed face: its uv are the coordinates of its plane surface

        internal BrepFace(Brep brep, Surface surface) { m_brep = brep; m_inner = surface; }

        public Brep Brep => m_brep;
        public int FaceIndex => m_index;
        public bool OrientationIsReversed { get => m_reversed; set => m_reversed = value; }
        public BrepLoop OuterLoop => m_loops.FirstOrDefault(l => l.m_type == BrepLoopType.Outer);
        public bool IsSurface => !m_trimmed;
        public override GeometryBase Duplicate() => DuplicateFace(false);

        public Surface UnderlyingSurface() => m_inner;
        /// <summary>
        /// The duplicateMeshes argument is ignored in this stub, while RhinoCommon also copies the
        /// face's render meshes when it is true.
        /// </summary>
        public Brep DuplicateFace(bool duplicateMeshes)
        {
            var b = new Brep();
            b.CopyFace(this);
            b.Finish();
            return b;
        }


        public PointFaceRelation IsPointOnFace(double u, double v) => IsPointOnFace(u, v, RhinoMath.SqrtEpsilon);
        internal PointFaceRelation IsPointOnFace(double u, double v, double tolerance)
        {
            var d0 = Domain(0); var d1 = Domain(1);
            double tol = Math.Max(tolerance, 1e-12);
            if (u < d0.Min - tol || u > d0.Max + tol || v < d1.Min - tol || v > d1.Max + tol) return PointFaceRelation.Exterior;
            if (IsSurface)
            {
                bool edge = Math.Abs(u - d0.Min) <= tol || Math.Abs(u - d0.Max) <= tol || Math.Abs(v - d1.Min) <= tol || Math.Abs(v - d1.Max) <= tol;
                return edge ? PointFaceRelation.Boundary : PointFaceRelation.Interior;
            }
            bool inside = false;
            foreach (var loop in m_loops)
            {
                // This stub tests each loop as a polygon of sampled trim points (64 samples per
                // trim), not as the exact trim curves that RhinoCommon tests against.
                var poly = loop.UvPolygon();
                for (int i = 0; i < poly.Count; i++)
                {
                    var a = poly[i]; var b = poly[(i + 1) % poly.Count];
                    var ab = new Vector3d(b.X - a.X, b.Y - a.Y, 0); double l2 = ab.X * ab.X + ab.Y * ab.Y;
                    double s = l2 > 0 ? K.Clamp(((u - a.X) * ab.X + (v - a.Y) * ab.Y) / l2, 0, 1) : 0;
                    double dx = a.X + s * ab.X - u, dy = a.Y + s * ab.Y - v;
                    if (Math.Sqrt(dx * dx + dy * dy) <= tol) return PointFaceRelation.Boundary;
                }
                if (Curve.InPolygon(poly, u, v)) inside = !inside;
            }
            return inside ? PointFaceRelation.Interior : PointFaceRelation.Exterior;
        }

        public Curve[] TrimAwareIsoCurve(int direction, double constantParameter)
        {
            var iso = IsoCurve(direction, constantParameter);
            if (iso == null) return new Curve[0];
            if (IsSurface) return new[] { iso };
            // clip the iso line against the loops in (u, v)
            var cuts = new List<double>();
            foreach (var loop in m_loops)
                foreach (var trim in loop.m_trims)
                {
                    double C(double t) { var q = trim.PointAt(t); return (direction == 0 ? q.Y : q.X) - constantParameter; }
                    double Along(double t) { var q = trim.PointAt(t); return direction == 0 ? q.X : q.Y; }
                    var ts = trim.DenseParams(64).ToArray();
                    for (int i = 0; i + 1 < ts.Length; i++)
                    {
                        double ca = C(ts[i]), cb = C(ts[i + 1]);
                        if (ca == 0) { cuts.Add(Along(ts[i])); continue; }
                        if (ca * cb >= 0) continue;
                        double lo = ts[i], hi = ts[i + 1];
                        for (int it = 0; it < 100; it++)
                        {
                            double m = 0.5 * (lo + hi);
                            if (C(m) * ca > 0) lo = m; else hi = m;
                        }
                        cuts.Add(Along(0.5 * (lo + hi)));
                    }
                }
            cuts.Sort();
            var res = new List<Curve>();
            for (int i = 0; i + 1 < cuts.Count; i += 2)
            {
                double mid = 0.5 * (cuts[i] + cuts[i + 1]);
                var rel = direction == 0 ? IsPointOnFace(mid, constantParameter) : IsPointOnFace(constantParameter, mid);
                if (rel == PointFaceRelation.Exterior || cuts[i + 1] <= cuts[i]) continue;
                var c = iso.Trim(cuts[i], cuts[i + 1]);
                if (c != null) res.Add(c);
            }
            return res.ToArray();
        }

        public Brep CreateExtrusion(Curve pathCurve, bool cap)
        {
            if (pathCurve == null || !pathCurve.IsLinear()) return null;
            var dir = K.Sub(pathCurve.PointAtEnd, pathCurve.PointAtStart);
            return Brep.ExtrudeFace(this, dir, cap);
        }

        public override bool Transform(Transform xform) => m_brep != null ? m_brep.Transform(xform) : base.Transform(xform);
    }

    public class BrepEdge : CurveProxy
    {
        internal Brep m_brep;
        internal int m_index;
        internal List<BrepTrim> m_trims = new List<BrepTrim>();
        internal BrepVertex m_v0, m_v1;

        internal BrepEdge(Brep brep, Curve curve) { m_brep = brep; m_inner = curve; }

        public Brep Brep => m_brep;
        public int EdgeIndex => m_index;
        public int TrimCount => m_trims.Count;
        public int[] TrimIndices() => m_trims.Select(t => t.m_index).ToArray();
    }

    public class BrepTrim : CurveProxy
    {
        internal int m_index;
        internal BrepFace m_face;
        internal BrepLoop m_loop;
        internal BrepEdge m_edge;
        internal Curve m_curve3d;   // the 3-D curve this trim runs along (trim direction)
        internal IsoStatus m_iso;

        internal BrepTrim(Curve curve2d) { m_inner = curve2d; }

        public BrepFace Face => m_face;
        public BrepEdge Edge => m_edge;
        public IsoStatus IsoStatus => m_iso;
    }

    public class BrepLoop : GeometryBase
    {
        internal BrepFace m_face;
        internal BrepLoopType m_type;
        internal List<BrepTrim> m_trims = new List<BrepTrim>();

        internal BrepLoop(BrepFace face, BrepLoopType type) { m_face = face; m_type = type; }

        public Curve To3dCurve()
        {
            var parts = m_trims.Where(t => t.m_curve3d != null && t.m_curve3d.GetLength() > 0).Select(t => t.m_curve3d.DuplicateCurve()).ToList();
            if (parts.Count == 0) return null;
            if (parts.Count == 1) return parts[0];
            var pc = new PolyCurve();
            foreach (var p in parts) pc.AppendSegments(p);
            return pc;
        }
        internal List<Point3d> UvPolygon()
        {
            var pts = new List<Point3d>();
            foreach (var t in m_trims)
            {
                var s = t.Samples(64);
                if (pts.Count > 0) s.RemoveAt(0);
                pts.AddRange(s);
            }
            if (pts.Count > 1 && pts[0].DistanceTo(pts[pts.Count - 1]) < 1e-12) pts.RemoveAt(pts.Count - 1);
            return pts;
        }
        internal override IEnumerable<Point3d> HullPoints() => m_trims.Where(t => t.m_curve3d != null).SelectMany(t => t.m_curve3d.HullPoints());
    }

    public class BrepVertex : Point
    {
        internal List<BrepEdge> m_edges = new List<BrepEdge>();

        internal BrepVertex(Point3d location) : base(location) { }

    }
}
