// Stand-in for RhinoCommon's Rhino.Geometry.Brep: only the members this project calls.
// Holds faces (untrimmed surfaces, or planar faces trimmed by curve loops), finds shared edges by geometry,
// and is solid when every edge has two trims. Booleans, splits, offsets, joins and caps (kernel work) answer plainly.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    public class Brep : GeometryBase
    {
        internal List<BrepFace> m_faces = new List<BrepFace>();
        internal List<BrepEdge> m_edges = new List<BrepEdge>();
        internal List<BrepVertex> m_vertices = new List<BrepVertex>();
        internal List<BrepLoop> m_loops = new List<BrepLoop>();
        internal List<BrepTrim> m_trims = new List<BrepTrim>();

        internal Brep() { }

        public override ObjectType ObjectType => ObjectType.Brep;
        public override bool IsValid => m_faces.Count > 0 && m_faces.All(f => f.m_inner != null && f.m_inner.IsValid);

        public BrepFaceList Faces => new BrepFaceList(this);
        public BrepEdgeList Edges => new BrepEdgeList(this);
        public BrepVertexList Vertices => new BrepVertexList(this);
        public BrepTrimList Trims => new BrepTrimList(m_trims);

        public bool IsSolid => m_faces.Count > 0 && m_edges.Count > 0 && m_edges.All(e => e.m_trims.Count == 2);
        public bool IsSurface => m_faces.Count == 1 && m_faces[0].IsSurface;
        public BrepSolidOrientation SolidOrientation
        {
            get
            {
                if (!IsSolid) return BrepSolidOrientation.None;
                var r = MassKit.FromBrep(this, true);
                return r.Volume > 0 ? BrepSolidOrientation.Outward : r.Volume < 0 ? BrepSolidOrientation.Inward : BrepSolidOrientation.Unknown;
            }
        }

        // ---- building ------------------------------------------------------------------------------------------
        /// <summary>Takes over the faces, edges and the rest of another Brep (used when a face is extracted).</summary>
        internal void TakeFrom(Brep other)
        {
            m_faces = other.m_faces; m_edges = other.m_edges; m_vertices = other.m_vertices; m_loops = other.m_loops; m_trims = other.m_trims;
            foreach (var f in m_faces) f.m_brep = this;
            foreach (var e in m_edges) e.m_brep = this;
        }

        internal BrepFace AddSurfaceFace(Surface surface, bool reversed)
        {
            var f = new BrepFace(this, surface) { m_reversed = reversed, m_index = m_faces.Count };
            m_faces.Add(f);
            var loop = new BrepLoop(f, BrepLoopType.Outer);
            m_loops.Add(loop); f.m_loops.Add(loop);
            var du = surface.Domain(0); var dv = surface.Domain(1);
            var uv = new[] { new Point3d(du.T0, dv.T0, 0), new Point3d(du.T1, dv.T0, 0), new Point3d(du.T1, dv.T1, 0), new Point3d(du.T0, dv.T1, 0) };
            var iso = new[] { IsoStatus.South, IsoStatus.East, IsoStatus.North, IsoStatus.West };
            for (int i = 0; i < 4; i++)
            {
                Curve c3;
                switch (i)
                {
                    case 0: c3 = surface.IsoCurve(0, dv.T0); break;
                    case 1: c3 = surface.IsoCurve(1, du.T1); break;
                    case 2: c3 = surface.IsoCurve(0, dv.T1); c3?.Reverse(); break;
                    default: c3 = surface.IsoCurve(1, du.T0); c3?.Reverse(); break;
                }
                AddTrim(loop, new LineCurve(uv[i], uv[(i + 1) % 4]), c3, iso[i]);
            }
            return f;
        }

        internal BrepFace AddPlanarFace(Plane plane, Curve outer, IEnumerable<Curve> inner, bool reversed)
        {
            var toPlane = Rhino.Geometry.Transform.PlaneToPlane(plane, Plane.WorldXY);
            var loops = new List<Curve> { outer.DuplicateCurve() };
            if (inner != null) loops.AddRange(inner.Select(c => c.DuplicateCurve()));
            var pts = loops.SelectMany(c => c.Samples(64)).Select(p => K.ToPlane(plane, p)).ToList();
            var bb = K.Box(pts);
            var srf = new PlaneSurface(plane, new Interval(bb.Min.X, bb.Max.X), new Interval(bb.Min.Y, bb.Max.Y));
            var f = new BrepFace(this, srf) { m_reversed = reversed, m_index = m_faces.Count, m_trimmed = true };
            m_faces.Add(f);
            for (int li = 0; li < loops.Count; li++)
            {
                var c = loops[li];
                double a = K.PolygonAreaInPlane(c.Samples(64), plane, out _, out _);
                if ((li == 0 && a < 0) || (li > 0 && a > 0)) c.Reverse();
                var loop = new BrepLoop(f, li == 0 ? BrepLoopType.Outer : BrepLoopType.Inner);
                m_loops.Add(loop); f.m_loops.Add(loop);
                foreach (var seg in c.DuplicateSegments())
                {
                    var c2 = seg.DuplicateCurve();
                    c2.Transform(toPlane);
                    AddTrim(loop, c2, seg, IsoStatus.None);
                }
            }
            return f;
        }

        void AddTrim(BrepLoop loop, Curve c2, Curve c3, IsoStatus iso)
        {
            var t = new BrepTrim(c2) { m_index = m_trims.Count, m_face = loop.m_face, m_loop = loop, m_curve3d = c3, m_iso = iso };
            m_trims.Add(t); loop.m_trims.Add(t);
        }

        internal void CopyFace(BrepFace face)
        {
            var f = new BrepFace(this, (Surface)face.m_inner.Duplicate()) { m_reversed = face.m_reversed, m_index = m_faces.Count, m_trimmed = face.m_trimmed };
            m_faces.Add(f);
            foreach (var l in face.m_loops)
            {
                var loop = new BrepLoop(f, l.m_type);
                m_loops.Add(loop); f.m_loops.Add(loop);
                foreach (var t in l.m_trims) AddTrim(loop, t.m_inner.DuplicateCurve(), t.m_curve3d?.DuplicateCurve(), t.m_iso);
            }
        }

        /// <summary>Finds the edges (trims sharing one 3-D curve) and the vertices.</summary>
        internal void Finish()
        {
            m_edges.Clear(); m_vertices.Clear();
            var bb = K.Box(m_faces.SelectMany(f => f.m_inner.HullPoints()));
            double tol = Math.Max(1e-9, 1e-6 * (bb.IsValid ? bb.Min.DistanceTo(bb.Max) : 1.0));
            foreach (var t in m_trims)
            {
                t.m_edge = null;
                var c = t.m_curve3d;
                if (c == null || c.GetLength() <= tol) continue;
                var pts = new[] { 0.0, 0.25, 0.5, 0.75, 1.0 }.Select(s => c.PointAt(c.Domain.ParameterAt(s))).ToArray();
                BrepEdge found = null;
                foreach (var e in m_edges)
                {
                    var ep = new[] { 0.0, 0.25, 0.5, 0.75, 1.0 }.Select(s => e.PointAt(e.Domain.ParameterAt(s))).ToArray();
                    bool same = true, rev = true;
                    for (int i = 0; i < 5; i++)
                    {
                        if (pts[i].DistanceTo(ep[i]) > tol) same = false;
                        if (pts[i].DistanceTo(ep[4 - i]) > tol) rev = false;
                    }
                    if (!same && !rev)
                    {
                        // same curve, different parameterisation: compare by closest points
                        same = pts.All(p => e.PointAt(e.ClosestParam(p)).DistanceTo(p) <= tol) && ep.All(p => c.PointAt(c.ClosestParam(p)).DistanceTo(p) <= tol);
                    }
                    if (same || rev) { found = e; break; }
                }
                if (found == null)
                {
                    found = new BrepEdge(this, c.DuplicateCurve()) { m_index = m_edges.Count };
                    m_edges.Add(found);
                }
                found.m_trims.Add(t);
                t.m_edge = found;
            }
            foreach (var e in m_edges)
            {
                e.m_v0 = VertexAt(e.PointAtStart, tol); e.m_v1 = VertexAt(e.PointAtEnd, tol);
                e.m_v0.m_edges.Add(e); e.m_v1.m_edges.Add(e);
            }
        }

        BrepVertex VertexAt(Point3d p, double tol)
        {
            foreach (var v in m_vertices) if (v.Location.DistanceTo(p) <= tol) return v;
            var nv = new BrepVertex(p);
            m_vertices.Add(nv);
            return nv;
        }

        internal static Brep ExtrudeFace(BrepFace face, Vector3d dir, bool cap)
        {
            if (dir.IsZero) return null;
            var b = new Brep();
            var srf = face.m_inner;
            var du = srf.Domain(0); var dv = srf.Domain(1);
            var ns = srf.NormalAt(du.Mid, dv.Mid);
            var n = face.m_reversed ? -ns : ns;
            bool along = K.Dot(n, dir) > 0;
            if (cap)
            {
                b.CopyFace(face);
                var bottom = b.m_faces[b.m_faces.Count - 1];
                if (along) bottom.m_reversed = !bottom.m_reversed;
            }
            foreach (var loop in face.m_loops)
                foreach (var t in loop.m_trims)
                {
                    if (t.m_curve3d == null || t.m_curve3d.GetLength() <= 0) continue;
                    var side = Surface.CreateExtrusion(t.m_curve3d, dir);
                    if (side == null) continue;
                    b.AddSurfaceFace(side, K.Dot(ns, dir) < 0);
                }
            if (cap)
            {
                b.CopyFace(face);
                var top = b.m_faces[b.m_faces.Count - 1];
                var move = Rhino.Geometry.Transform.Translation(dir);
                top.m_inner.Transform(move);
                foreach (var l in top.m_loops) foreach (var t in l.m_trims) t.m_curve3d?.Transform(move);
                if (!along) top.m_reversed = !top.m_reversed;
            }
            b.Finish();
            if (b.IsSolid && MassKit.FromBrep(b, true).Volume < 0) b.Flip();
            return b;
        }

        // ---- copies and transforms -----------------------------------------------------------------------------
        public Brep DuplicateBrep()
        {
            var b = new Brep();
            foreach (var f in m_faces) b.CopyFace(f);
            b.Finish();
            return CopyBaseTo(b);
        }
        public override GeometryBase Duplicate() => DuplicateBrep();

        public override bool Transform(Transform xform)
        {
            foreach (var f in m_faces) f.m_inner.Transform(xform);
            foreach (var t in m_trims) t.m_curve3d?.Transform(xform);
            foreach (var e in m_edges) e.m_inner?.Transform(xform);
            foreach (var v in m_vertices) v.Location = K.Xf(xform, v.Location);
            return true;
        }

        public void Flip() { foreach (var f in m_faces) f.m_reversed = !f.m_reversed; }
        internal override IEnumerable<Point3d> HullPoints() => m_faces.SelectMany(f => f.IsSurface ? f.m_inner.HullPoints() : f.m_loops.SelectMany(l => l.HullPoints()));

        /// <summary>
        /// Returns true without changing anything, whereas RhinoCommon's Compact removes components
        /// that nothing references.
        /// </summary>
        public bool Compact() => true;
        /// <summary>
        /// Always gives null, so callers only ever see the failure result; RhinoCommon returns a
        /// new Brep with planar holes capped.
        /// </summary>
        public Brep CapPlanarHoles(double tolerance) => null;
        /// <summary>
        /// Both Split overloads always give an empty array here, where RhinoCommon returns the
        /// split pieces.
        /// </summary>
        public Brep[] Split(Brep cutter, double intersectionTolerance) => new Brep[0];
        public Brep[] Split(IEnumerable<Curve> cutters, double intersectionTolerance) => new Brep[0];
        /// <summary>
        /// Always an empty array here, where RhinoCommon returns the pieces of this Brep left after
        /// the cutter trims it.
        /// </summary>
        public Brep[] Trim(Brep cutter, double intersectionTolerance) => new Brep[0];

        public Curve[] DuplicateEdgeCurves() => DuplicateEdgeCurves(false);
        public Curve[] DuplicateEdgeCurves(bool nakedOnly) => m_edges.Where(e => !nakedOnly || e.m_trims.Count == 1).Select(e => e.m_inner.DuplicateCurve()).ToArray();
        public Curve[] DuplicateNakedEdgeCurves(bool outer, bool inner)
            => m_edges.Where(e => e.m_trims.Count == 1 && ((outer && e.m_trims[0].m_loop.m_type == BrepLoopType.Outer) || (inner && e.m_trims[0].m_loop.m_type == BrepLoopType.Inner))).Select(e => e.m_inner.DuplicateCurve()).ToArray();
        /// <summary>
        /// The density argument is ignored and only the edge curves come back, whereas
        /// RhinoCommon's wireframe also includes surface isocurves at that density.
        /// </summary>
        public Curve[] GetWireframe(int density) => DuplicateEdgeCurves(false);

        public Point3d ClosestPoint(Point3d testPoint)
        {
            ClosestPoint(testPoint, out var p, out _, out _, out _, 0.0, out _);
            return p;
        }
        public bool ClosestPoint(Point3d testPoint, out Point3d closestPoint, out ComponentIndex ci, out double s, out double t, double maximumDistance, out Vector3d normal)
        {
            closestPoint = Point3d.Unset; ci = Rhino.Geometry.ComponentIndex.Unset; s = t = 0; normal = Vector3d.Unset;
            double best = double.MaxValue;
            foreach (var f in m_faces)
            {
                f.ClosestParams(testPoint, out double u, out double v);
                var p = f.PointAt(u, v);
                if (f.m_trimmed && f.IsPointOnFace(u, v) == PointFaceRelation.Exterior)
                {
                    // nearest point on the face's loops
                    foreach (var l in f.m_loops) foreach (var tr in l.m_trims)
                        {
                            if (tr.m_curve3d == null) continue;
                            var q = tr.m_curve3d.PointAt(tr.m_curve3d.ClosestParam(testPoint));
                            if (q.DistanceTo(testPoint) < p.DistanceTo(testPoint) || f.IsPointOnFace(u, v) == PointFaceRelation.Exterior) { p = q; f.ClosestParams(q, out u, out v); }
                        }
                }
                double d = p.DistanceTo(testPoint);
                if (d < best)
                {
                    best = d; closestPoint = p; s = u; t = v;
                    ci = new ComponentIndex(ComponentIndexType.BrepFace, f.m_index);
                    normal = f.NormalAt(u, v);
                    if (f.m_reversed) normal = -normal;
                }
            }
            if (maximumDistance > 0 && best > maximumDistance) return false;
            return best < double.MaxValue;
        }

        // ---- creation ------------------------------------------------------------------------------------------
        public static Brep CreateFromSurface(Surface surface)
        {
            if (surface == null || !surface.IsValid) return null;
            if (surface is BrepFace bf) return bf.DuplicateFace(false);
            var b = new Brep();
            b.AddSurfaceFace((Surface)surface.Duplicate(), false);
            b.Finish();
            return b;
        }

        public static Brep CreateFromCornerPoints(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4, double tolerance)
        {
            var b = new Brep();
            b.AddSurfaceFace(NurbsSurface.CreateFromCorners(corner1, corner2, corner3, corner4), false);
            b.Finish();
            return b;
        }

        public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance) => CreatePlanarBreps(new[] { inputLoop }, tolerance);
        public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
        {
            if (inputLoops == null) return null;
            var loops = new List<(Curve c, Plane p, double area)>();
            double tol = Math.Max(tolerance, RhinoMath.ZeroTolerance);
            foreach (var c in inputLoops)
            {
                if (c == null || !c.IsClosed || !c.TryGetPlane(out Plane p, tol)) continue;
                double a = Math.Abs(K.PolygonAreaInPlane(c.Samples(200), p, out _, out _));
                if (a <= 0) continue;
                loops.Add((c, p, a));
            }
            if (loops.Count == 0) return null;
            loops.Sort((x, y) => y.area.CompareTo(x.area));
            // nest: a loop inside an outer loop (same plane) is a hole of it; a loop inside a hole is a new outer
            var depth = new int[loops.Count]; var parent = new int[loops.Count];
            for (int i = 0; i < loops.Count; i++)
            {
                parent[i] = -1;
                for (int j = i - 1; j >= 0; j--)
                {
                    if (Math.Abs(K.Dot(loops[i].p.ZAxis, loops[j].p.ZAxis)) < 1 - 1e-9) continue;
                    if (Math.Abs(K.Dot(K.Sub(loops[i].p.Origin, loops[j].p.Origin), loops[j].p.ZAxis)) > tol) continue;
                    if (loops[j].c.Encloses(loops[i].c.PointAtStart, loops[j].p, tol)) { parent[i] = j; depth[i] = depth[j] + 1; break; }
                }
            }
            var res = new List<Brep>();
            for (int i = 0; i < loops.Count; i++)
            {
                if (depth[i] % 2 == 1) continue;
                var holes = Enumerable.Range(0, loops.Count).Where(k => parent[k] == i && depth[k] % 2 == 1).Select(k => loops[k].c).ToList();
                var b = new Brep();
                b.AddPlanarFace(loops[i].p, loops[i].c, holes, false);
                b.Finish();
                res.Add(b);
            }
            return res.ToArray();
        }

        /// <summary>
        /// Trimming, offsetting and all the Boolean creators down to the split always return null
        /// here, which is the value RhinoCommon returns only when the operation fails.
        /// </summary>
        public static Brep CreateTrimmedSurface(BrepFace trimSource, Surface surfaceSource, double tolerance) => null;
        public static Brep CreateFromOffsetFace(BrepFace face, double offsetDistance, double offsetTolerance, bool bothSides, bool createSolid) => null;
        public static Brep[] CreateBooleanUnion(IEnumerable<Brep> breps, double tolerance) => null;
        public static Brep[] CreateBooleanIntersection(Brep firstBrep, Brep secondBrep, double tolerance) => null;
        public static Brep[] CreateBooleanIntersection(IEnumerable<Brep> firstSet, IEnumerable<Brep> secondSet, double tolerance) => null;
        public static Brep[] CreateBooleanDifference(Brep firstBrep, Brep secondBrep, double tolerance) => null;
        public static Brep[] CreateBooleanDifference(IEnumerable<Brep> firstSet, IEnumerable<Brep> secondSet, double tolerance) => null;
        public static Brep[] CreateBooleanSplit(Brep brep, Brep cutter, double tolerance) => null;
        /// <summary>Joins faces whose edges coincide; each connected group comes back as one Brep.</summary>
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
        {
            // The tolerance argument is not used: edges count as shared when they match within the
            // tolerance that Finish derives from the bounding-box diagonal (a millionth of it),
            // while RhinoCommon joins within the given tolerance.
            if (brepsToJoin == null) return null;
            var all = new Brep();
            foreach (var b in brepsToJoin) if (b != null) foreach (var f in b.m_faces) all.CopyFace(f);
            if (all.m_faces.Count == 0) return new Brep[0];
            all.Finish();
            var group = Enumerable.Range(0, all.m_faces.Count).ToArray();
            int Find(int i) { while (group[i] != i) i = group[i] = group[group[i]]; return i; }
            foreach (var e in all.m_edges)
                for (int i = 1; i < e.m_trims.Count; i++) group[Find(e.m_trims[i].m_face.m_index)] = Find(e.m_trims[0].m_face.m_index);
            var res = new List<Brep>();
            foreach (var g in all.m_faces.GroupBy(f => Find(f.m_index)))
            {
                var b = new Brep();
                foreach (var f in g) b.CopyFace(f);
                b.Finish();
                res.Add(b);
            }
            return res.ToArray();
        }
    }
}
