/*
 * Finds a ground plane under a set of Rhino objects and the footprint where they touch it.
 * ResolvePlane builds a base plane from the options and measures each object's lowest height along
 * the plane normal. It seeds from the lowest mesh vertices, refines them by closest-point descent
 * on the B-Rep, and recurses into block instances with combined transforms; in DominantObject mode
 * it then moves the plane to the lowest point found. Resolve reuses a valid known plane result or
 * calls ResolvePlane, then keeps every sampled point whose height is within ContactTolerance,
 * drawn from meshes, SubDs, B-Rep vertices, edges, planar face loops and curved face patches. Each
 * kept point is projected into plane coordinates; two 2D lists feed two convex hulls, and the
 * result records flags and warnings.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;

namespace galvaVex.Physics.Analysis
{
    /// <summary>
    /// Ground plane and support contact determination.
    /// </summary>
    public static class GroundPlaneResolver
    {
        /// <summary>
        /// Used only by TryLowestOnFace: the first closest-point query starts this far below the
        /// face's box centre, so it lands on the face's underside. Refine uses the per-Brep
        /// ProbeDistance instead.
        /// </summary>
        const double PROBE_DISTANCE = 1000000.0;   // probe offset below a face for closest-point descent
        /// <summary>
        /// Size of the sorted pool of lowest vertices in LowestSeeds; ExtendAlongIso also reuses it
        /// as its number of coarse steps.
        /// </summary>
        const int    SEED_POOL      = 64;          // lowest seed mesh vertices retained per object
        const int    SEED_COUNT     = 6;           // cap on distinct descent seeds per object
        /// <summary>
        /// Example: a bounds diagonal of 50 gives a cluster radius of 1.0, measured across the
        /// plane.
        /// </summary>
        const double SEED_SPREAD    = 0.02;        // seeds within this fraction of the bounds diagonal are clustered

        /// <summary>The contact plane only. Cheap: no contact solve. May raise the plane to the dominant object.</summary>
        public static GroundPlaneResult ResolvePlane(RhinoDoc p_doc, IList<RhinoObject> v_objects, ContactOptions p_options)
        {
            // Returned as constructed for null or empty input; Resolve checks IsValid before using
            // it.
            var v_result = new GroundPlaneResult();
            if (v_objects == null || v_objects.Count == 0) return v_result;

            Plane v_plane = BasePlane(p_doc, p_options);
            // LowestHeight yields positive infinity for objects with no usable geometry, so if
            // every object fails this stays infinite and the result returns at the next check.
            double f_lowest = double.PositiveInfinity;
            foreach (RhinoObject v_object in v_objects)
            {
                double f_height = LowestHeight(v_object, v_plane, p_options);
                if (f_height < f_lowest) f_lowest = f_height;
            }
            // Here no object produced a height.
            if (double.IsPositiveInfinity(f_lowest)) return v_result;

            // Example: a lowest height of -2.5 moves the origin 2.5 down the normal and resets the
            // height to 0, so this mode never reports penetration.
            if (p_options.Mode == GroundMode.DominantObject)
            {
                // The plane passes through the lowest point.
                v_plane.Origin += v_plane.ZAxis * f_lowest;
                f_lowest = 0.0;
            }

            v_result.Plane = v_plane;
            v_result.LowestHeight = f_lowest;
            v_result.IsValid = true;
            // Penetration counts only beyond tolerance: with tolerance 0.01 and lowest height
            // -0.05 the depth is 0.05, formatted as "0.0500".
            if (f_lowest < -p_options.ContactTolerance)
            {
                v_result.PenetrationDepth = -f_lowest;
                v_result.Warnings.Add(GL.L.STR("Below ground plane", v_result.PenetrationDepth.ToString("F4")));
            }
            return v_result;
        }

        /// <summary>Resolves the ground plane and collects the support footprint of the objects on it.</summary>
        public static ContactResult Resolve(RhinoDoc p_doc, IList<RhinoObject> v_objects, ContactOptions p_options, GroundPlaneResult p_known = null)
        {
            var v_result = new ContactResult();
            if (v_objects == null || v_objects.Count == 0) return v_result;

            // Reusing a valid earlier plane result skips a repeat of the per-object lowest-point
            // search.
            GroundPlaneResult v_plane_result = p_known != null && p_known.IsValid ? p_known : ResolvePlane(p_doc, v_objects, p_options);
            if (!v_plane_result.IsValid) return v_result;

            Plane v_plane = v_plane_result.Plane;
            v_result.GroundPlane     = v_plane;
            v_result.LowestHeight    = v_plane_result.LowestHeight;
            v_result.PenetrationDepth = v_plane_result.PenetrationDepth;
            v_result.Warnings.AddRange(v_plane_result.Warnings);

            // Points at or below this height count as contact, including points below the plane.
            double f_threshold = p_options.ContactTolerance;
            var v_points2d = new ContactPoints2d();

            // Every call appends to the same result and the same 2D point lists.
            foreach (RhinoObject v_object in v_objects)
                Collect(v_object, v_plane, f_threshold, p_options, v_result, v_points2d);

            if (v_points2d.All.Count == 0)
            {
                v_result.Warnings.Add(GL.L.STR("No contact found", p_options.ContactTolerance.ToString("G")));
                return v_result;
            }

            // Hull covers all contact points; NonCurvedHull leaves out curved-face footprint
            // samples but keeps the curved tangency points themselves.
            v_result.Hull          = ConvexHull2d.Compute(v_points2d.All, p_options.Tolerance);
            v_result.NonCurvedHull = ConvexHull2d.Compute(v_points2d.NonCurved, p_options.Tolerance);

            // The degenerate-hull warning takes precedence; ToleranceInduced is consulted only
            // when the hull is non-degenerate.
            if (v_result.Hull.IsDegenerate)
                v_result.Warnings.Add(GL.L.STR("Degenerate contact", v_result.Hull.Kind.ToString()));
            else if (v_result.ToleranceInduced)
                v_result.Warnings.Add(GL.L.STR("Tolerance induced support", p_options.ContactTolerance.ToString("G")));

            return v_result;
        }

        #region Base Plane

        /// <summary>
        /// Plane is a struct, so the shifted copy leaves the caller's plane unchanged; a zero level
        /// returns the input directly.
        /// </summary>
        static Plane Raise(Plane p_plane, double f_level)
        {
            if (f_level == 0.0) return p_plane;
            Plane v_plane = p_plane;
            v_plane.Origin += v_plane.ZAxis * f_level;
            return v_plane;
        }

        /// <summary>
        /// Custom uses CustomPlane with no GroundLevel offset. FromCPlane falls back to WorldXY
        /// when there is no active view. Every other mode, DominantObject included, gets plain
        /// WorldXY, and ResolvePlane relocates it afterwards.
        /// </summary>
        static Plane BasePlane(RhinoDoc p_doc, ContactOptions p_options)
        {
            switch (p_options.Mode)
            {
                case GroundMode.Custom:
                    return p_options.CustomPlane;
                case GroundMode.FromCPlane:
                {
                    RhinoView v_view = p_doc.Views.ActiveView;
                    return Raise(v_view != null ? v_view.MainViewport.ConstructionPlane() : Plane.WorldXY, p_options.GroundLevel);
                }
                case GroundMode.WorldXY:
                {
                    return Raise(Plane.WorldXY, p_options.GroundLevel);
                }
                default:
                    return Plane.WorldXY;
            }
        }

        /// <summary>
        /// Signed distance along the plane normal. Example: origin (0,0,5), world Z normal, point
        /// (1,2,3) gives -2.
        /// </summary>
        static double Height(Plane p_plane, Point3d p_point)
        {
            return (p_point - p_plane.Origin) * p_plane.ZAxis;
        }

        /// <summary>
        /// The parameters along the plane's X and Y axes give the point's orthogonal projection in
        /// plane coordinates.
        /// </summary>
        static Point2d To2d(Plane p_plane, Point3d p_point)
        {
            p_plane.ClosestParameter(p_point, out double u, out double v);
            return new Point2d(u, v);
        }

        #endregion

        #region Lowest Point

        /// <summary>
        /// Height of the lowest point of the geometry along the contact plane normal.
        /// The lowest mesh vertices serve as seeds; where a B-Rep exists they are refined
        /// onto its surface with closest-point descent.
        /// </summary>
        static double LowestHeight(RhinoObject p_object, Plane p_plane, ContactOptions p_options)
        {
            return LowestHeight(p_object, p_plane, p_options, out _);
        }

        /// <summary>
        /// True only when some height was found and a valid point came with it.
        /// </summary>
        public static bool TryLowestPoint(RhinoObject p_object, Plane p_plane, ContactOptions p_options, out Point3d o_point)
        {
            return !double.IsPositiveInfinity(LowestHeight(p_object, p_plane, p_options, out o_point)) && o_point.IsValid;
        }

        static double LowestHeight(RhinoObject p_object, Plane p_plane, ContactOptions p_options, out Point3d o_point)
        {
            o_point = Point3d.Unset;
            return LowestOf(p_object, Transform.Identity, p_plane, p_options, 0, ref o_point);
        }

        /// <summary>
        /// Recursion through nested blocks stops at depth 16. Each level composes the transforms as
        /// outer times InstanceXform, so the member's own placement is applied first.
        /// </summary>
        static double LowestOf(RhinoObject p_object, Transform p_xform, Plane p_plane, ContactOptions p_options, int n_depth, ref Point3d o_point)
        {
            if (p_object == null || n_depth >= 16) return double.PositiveInfinity;

            if (p_object is InstanceObject v_instance)
            {
                InstanceDefinition v_definition = v_instance.InstanceDefinition;
                if (v_definition == null) return double.PositiveInfinity;
                Transform v_combined = p_xform * v_instance.InstanceXform;
                double f_lowest = double.PositiveInfinity;
                foreach (RhinoObject v_member in v_definition.GetObjects())
                {
                    // Each member gets its own point, so o_point changes only when that member is
                    // the new lowest.
                    Point3d v_point = Point3d.Unset;
                    double f_height = LowestOf(v_member, v_combined, p_plane, p_options, n_depth + 1, ref v_point);
                    if (f_height < f_lowest) { f_lowest = f_height; o_point = v_point; }
                }
                return f_lowest;
            }

            GeometryBase v_geometry = p_object.Geometry;
            if (v_geometry == null) return double.PositiveInfinity;

            // Untransformed geometry is read in place; otherwise a transformed duplicate is used
            // and the document geometry stays untouched.
            bool b_identity = p_xform.Equals(Transform.Identity);
            if (!b_identity)
            {
                v_geometry = v_geometry.Duplicate();
                if (v_geometry == null || !v_geometry.Transform(p_xform)) return double.PositiveInfinity;
            }

            Brep v_brep = AsBrep(v_geometry);
            // The cached render mesh is usable only without a transform; transformed members are
            // meshed from their transformed geometry so the seeds lie in world space.
            List<Point3d> v_seeds = LowestSeeds(b_identity ? SeedMesh(p_object, v_brep, v_geometry, p_options) : (v_brep != null ? MeshFace(v_brep) : MeshUtil.FromGeometry(v_geometry, p_options.SubDMeshLevel)), p_plane, v_brep);
            if (v_seeds.Count == 0)
                return double.PositiveInfinity;

            // Exact height: clamp seeds onto the support surface and keep the lowest.
            double f_low = Height(p_plane, v_seeds[0]);
            o_point = v_seeds[0];
            if (v_brep == null) return f_low;

            // No point on the B-Rep can lie below its bounding box's lowest corner, so descent
            // results more than Tolerance below it are rejected as landing elsewhere.
            double f_floor = HullFloor(v_brep, p_plane) - p_options.Tolerance;
            double f_probe = ProbeDistance(v_brep, p_options);
            foreach (Point3d v_seed in v_seeds)
            {
                // Each seed is refined on its own and the lowest refined height wins.
                double f_height = Refine(v_brep, p_plane, v_seed, f_probe, f_floor, p_options, out Point3d v_point);
                if (f_height < f_low) { f_low = f_height; o_point = v_point; }
            }
            return f_low;
        }

        /// <summary>
        /// Prefers the object's cached render mesh when it has vertices; otherwise meshes the B-Rep
        /// or the raw geometry.
        /// </summary>
        static Mesh SeedMesh(RhinoObject p_object, Brep p_brep, GeometryBase p_geometry, ContactOptions p_options)
        {
            if (!(p_object is InstanceObject))
            {
                Mesh v_mesh = MeshUtil.CachedRenderMesh(p_object);
                if (v_mesh != null && v_mesh.Vertices.Count > 0) return v_mesh;
            }
            return p_brep != null ? MeshFace(p_brep) : MeshUtil.FromGeometry(p_geometry, p_options.SubDMeshLevel);
        }

        /// <summary>Lowest distinct mesh vertices: the SEED_POOL lowest, clustered down to <see cref="SEED_COUNT"/>.</summary>
        static List<Point3d> LowestSeeds(Mesh p_mesh, Plane p_plane, Brep p_brep)
        {
            var v_seeds = new List<Point3d>();
            // An empty list makes LowestOf report positive infinity for the object.
            if (p_mesh == null || p_mesh.Vertices.Count == 0) return v_seeds;

            var v_pool   = new List<Point3d>(SEED_POOL + 1);
            var v_height = new List<double>(SEED_POOL + 1);
            for (int i = 0; i < p_mesh.Vertices.Count; i++)
            {
                Point3d v_point = p_mesh.Vertices[i];
                double f_height = Height(p_plane, v_point);
                // Once the pool is full, a vertex no lower than the highest kept one cannot enter.
                if (v_pool.Count == SEED_POOL && f_height >= v_height[v_pool.Count - 1]) continue;
                // BinarySearch on the ascending heights returns the complement of the insertion
                // index when the value is absent; an equal height is inserted at the found index.
                int n_slot = v_height.BinarySearch(f_height);
                if (n_slot < 0) n_slot = ~n_slot;
                v_pool.Insert(n_slot, v_point);
                v_height.Insert(n_slot, f_height);
                // Dropping the highest entry keeps the pool at SEED_POOL.
                if (v_pool.Count > SEED_POOL) { v_pool.RemoveAt(v_pool.Count - 1); v_height.RemoveAt(v_height.Count - 1); }
            }

            // Without a B-Rep the radius stays zero, so only vertices at the same in-plane
            // position are merged.
            double f_cluster = 0.0;
            if (p_brep != null)
            {
                BoundingBox v_box = ((GeometryBase)p_brep).GetBoundingBox(false);
                if (v_box.IsValid) f_cluster = v_box.Diagonal.Length * SEED_SPREAD;
            }
            foreach (Point3d v_candidate in v_pool)
            {
                bool b_duplicate = false;
                foreach (Point3d v_seed in v_seeds)
                    if (PlaneDistance(p_plane, v_seed, v_candidate) <= f_cluster) { b_duplicate = true; break; }
                if (!b_duplicate) v_seeds.Add(v_candidate);
                if (v_seeds.Count >= SEED_COUNT) break;
            }
            return v_seeds;
        }

        /// <summary>
        /// Up to eight steps: probe far below the current point and take the B-Rep's closest point
        /// to it, which tends to lie on the underside.
        /// </summary>
        static double Refine(Brep p_brep, Plane p_plane, Point3d p_seed, double f_probe, double f_floor, ContactOptions p_options, out Point3d o_point)
        {
            double f_height = Height(p_plane, p_seed);
            Point3d v_point = p_seed;
            for (int i = 0; i < 8; i++)
            {
                Point3d v_probe = v_point - p_plane.ZAxis * f_probe;
                Point3d v_closest = p_brep.ClosestPoint(v_probe);
                if (!v_closest.IsValid) break;
                double f_candidate = Height(p_plane, v_closest);
                if (f_candidate < f_floor) break;                          // tunnelled to another surface
                // Continues only on a drop larger than a thousandth of Tolerance; a smaller gain
                // is taken and the descent ends.
                if (f_candidate >= f_height - p_options.Tolerance * 0.001) // lifted back to the seed's own region
                {
                    if (f_candidate < f_height) { f_height = f_candidate; v_point = v_closest; }
                    break;
                }
                f_height = f_candidate;
                v_point  = v_closest;
            }
            // If the first step breaks, the seed and its own height are returned.
            o_point = v_point;
            return f_height;
        }

        static double HullFloor(Brep p_brep, Plane p_plane)
        {
            BoundingBox v_box = ((GeometryBase)p_brep).GetBoundingBox(false);
            // An invalid box gives negative infinity, which turns off the floor check in Refine.
            if (!v_box.IsValid) return double.NegativeInfinity;
            double f_floor = double.PositiveInfinity;
            foreach (Point3d v_corner in v_box.GetCorners())
            {
                double f_height = Height(p_plane, v_corner);
                if (f_height < f_floor) f_floor = f_height;
            }
            return f_floor;
        }

        /// <summary>
        /// Removes the normal component of the difference. Example: (0,0,0) to (3,4,7) on world XY
        /// gives 5.
        /// </summary>
        static double PlaneDistance(Plane p_plane, Point3d p_a, Point3d p_b)
        {
            var v_delta = p_b - p_a;
            v_delta -= p_plane.ZAxis * (v_delta * p_plane.ZAxis);
            return v_delta.Length;
        }

        #endregion

        #region Collection

        static void Collect(RhinoObject p_object, Plane p_plane, double f_threshold, ContactOptions p_options, ContactResult p_result, ContactPoints2d p_points2d)
        {
            GeometryBase v_geometry = p_object != null ? p_object.Geometry : null;
            if (v_geometry == null) return;

            // Instances go through CollectInstance; other objects are sampled in place,
            // untransformed.
            if (p_object is InstanceObject v_instance)
            {
                CollectInstance(v_instance, Transform.Identity, p_plane, f_threshold, p_options, p_result, p_points2d, 0);
                return;
            }

            CollectGeometry(v_geometry, Transform.Identity, true, p_plane, f_threshold, p_options, p_result, p_points2d);
        }

        static void CollectInstance(InstanceObject p_instance, Transform p_xform, Plane p_plane, double f_threshold, ContactOptions p_options, ContactResult p_result, ContactPoints2d p_points2d, int n_depth)
        {
            // Same depth cap of 16 as LowestOf. Members are passed with b_identity false, so they
            // are sampled from transformed copies.
            if (n_depth >= 16) return;
            InstanceDefinition v_definition = p_instance.InstanceDefinition;
            if (v_definition == null) return;

            Transform v_combined = p_xform * p_instance.InstanceXform;
            foreach (var v_object in v_definition.GetObjects())
            {
                if (v_object == null) continue;
                if (v_object is InstanceObject v_nested)
                    CollectInstance(v_nested, v_combined, p_plane, f_threshold, p_options, p_result, p_points2d, n_depth + 1);
                else if (v_object.Geometry != null)
                    CollectGeometry(v_object.Geometry, v_combined, false, p_plane, f_threshold, p_options, p_result, p_points2d);
            }
        }

        /// <summary>
        /// Gathers candidate contact vertices from one piece of geometry, in world space
        /// (transformed by <paramref name="p_xform"/>; <paramref name="b_identity"/> skips a wasted duplicate).
        /// </summary>
        static void CollectGeometry(GeometryBase p_geometry, Transform p_xform, bool b_identity, Plane p_plane, double f_threshold, ContactOptions p_options, ContactResult p_result, ContactPoints2d p_points2d)
        {
            // Checked in this order: mesh, SubD, then types AsBrep converts; any other geometry
            // adds nothing.
            if (p_geometry is Mesh v_mesh)
            {
                Mesh v_transformed = b_identity ? v_mesh : Transformed(v_mesh, p_xform);
                if (v_transformed != null) AddMeshVertices(v_transformed, p_plane, f_threshold, p_result, p_points2d, ContactSource.MeshVertex);
                return;
            }

            if (p_geometry is SubD v_subd)
            {
                // The SubD is meshed at SubDMeshLevel; that fresh mesh is transformed in place,
                // and the result of Transform is not checked.
                Mesh v_mesh_subd = Mesh.CreateFromSubD(v_subd, p_options.SubDMeshLevel);
                if (v_mesh_subd == null) return;
                if (!b_identity) v_mesh_subd.Transform(p_xform);
                AddMeshVertices(v_mesh_subd, p_plane, f_threshold, p_result, p_points2d, ContactSource.MeshVertex);
                return;
            }

            Brep v_brep = AsBrep(p_geometry);
            if (v_brep == null) return;
            if (!b_identity)
            {
                // The duplicate keeps the block definition's geometry untouched.
                v_brep = (Brep)v_brep.Duplicate();
                if (!v_brep.Transform(p_xform)) return;
            }
            CollectBrep(v_brep, p_plane, f_threshold, p_options, p_result, p_points2d);
        }

        static void CollectBrep(Brep p_brep, Plane p_plane, double f_threshold, ContactOptions p_options, ContactResult p_result, ContactPoints2d p_points2d)
        {
            // Polylines use ContactTolerance as chord tolerance and a one-degree angle tolerance.
            const double F_POLYLINE_ANGLE = Math.PI / 180.0;

            // Vertices are tested with no box pre-check; Add discards those above the threshold.
            foreach (BrepVertex v_vertex in p_brep.Vertices)
                Add(v_vertex.Location, p_plane, f_threshold, p_result, p_points2d, ContactSource.EdgeOrVertex);

            foreach (BrepEdge v_edge in p_brep.Edges)
            {
                // Edges whose whole box sits above the threshold cannot yield contact and are not
                // polylined.
                if (SkipByBox(((GeometryBase)v_edge).GetBoundingBox(false), p_plane, f_threshold)) continue;
                PolylineCurve v_polyline = v_edge.ToPolyline(p_options.ContactTolerance, F_POLYLINE_ANGLE, 0.0, 0.0);
                if (v_polyline == null) continue;
                for (int i = 0; i < v_polyline.PointCount; i++)
                    Add(v_polyline.Point(i), p_plane, f_threshold, p_result, p_points2d, ContactSource.EdgeOrVertex);
            }

            foreach (BrepFace v_face in p_brep.Faces)
            {
                if (SkipByBox(((GeometryBase)v_face).GetBoundingBox(false), p_plane, f_threshold)) continue;

                // Planar faces that are tilted or off the plane are skipped whole; their contact
                // comes from the edge samples above.
                if (v_face.TryGetPlane(out Plane v_face_plane, p_options.Tolerance))
                {
                    if (!IsParallel(v_face_plane, p_plane, p_options.AngleTolerance)) continue;
                    // For a parallel face every point has the same height, so the face plane
                    // origin decides.
                    if (Math.Abs(Height(p_plane, v_face_plane.Origin)) > f_threshold) continue;
                    // Only the outer trim loop of the planar face.
                    Curve v_curve = v_face.OuterLoop?.To3dCurve();
                    if (v_curve == null) continue;
                    PolylineCurve v_polyline = v_curve.ToPolyline(p_options.ContactTolerance, F_POLYLINE_ANGLE, 0.0, 0.0);
                    if (v_polyline == null) continue;
                    for (int i = 0; i < v_polyline.PointCount; i++)
                        Add(v_polyline.Point(i), p_plane, f_threshold, p_result, p_points2d, ContactSource.PlanarFace);
                }
                else
                {
                    CollectCurvedFace(v_face, p_plane, f_threshold, p_options, p_result, p_points2d);
                }
            }
        }

        /// <summary>
        /// Classifies the contact of a curved face with the principal curvatures at the
        /// lowest point: a zero curvature in either direction is line contact; otherwise an
        /// ellipse bounded by the tangent plane, with the trace sagitta <c>sqrt(2f/kappa)</c> as
        /// semi-axes. The footprint is extended along both isocurves through the lowest point.
        /// </summary>
        static void CollectCurvedFace(BrepFace p_face, Plane p_plane, double f_threshold, ContactOptions p_options, ContactResult p_result, ContactPoints2d p_points2d)
        {
            // No contact from this face if the descent fails or ends in a trimmed-away region.
            if (!TryLowestOnFace(p_face, p_plane, p_options, out Point3d v_lowest, out double f_u, out double f_v))
                return;
            if (Height(p_plane, v_lowest) > f_threshold) return;

            Add(v_lowest, p_plane, f_threshold, p_result, p_points2d, ContactSource.CurvedTangency);
            // The extension along each isocurve also feeds the planar footprint.
            double f_extent_u = ExtendAlongIso(p_face, 0, f_v, f_u, p_plane, f_threshold, p_result, p_points2d, v_lowest);
            double f_extent_v = ExtendAlongIso(p_face, 1, f_u, f_v, p_plane, f_threshold, p_result, p_points2d, v_lowest);
            // Without curvature, a circle whose radius is the larger isocurve reach stands in for
            // the ellipse.
            SurfaceCurvature v_curvature = p_face.CurvatureAt(f_u, f_v);
            if (v_curvature == null)
            {
                double f_extent = Math.Max(f_extent_u, f_extent_v);
                if (f_extent > 0.0) AddEllipse(v_lowest, p_plane.XAxis * f_extent, p_plane.YAxis * f_extent, p_plane, f_threshold, p_result, p_points2d);
                return;
            }
            // Near-zero curvature in either principal direction means the face lies flat along a
            // line there, as a cylinder on its side does.
            double f_k_u = Math.Abs(v_curvature.Kappa(0));
            double f_k_v = Math.Abs(v_curvature.Kappa(1));
            bool b_line_u = f_k_u <= RhinoMath.SqrtEpsilon;
            bool b_line_v = f_k_v <= RhinoMath.SqrtEpsilon;
            if (b_line_u || b_line_v)
            {
                // Line contact: the isocurve samples registered above bound the footprint.
                p_result.HasLineContact = true;
                return;
            }

            // Example: a sphere of radius 10 (kappa 0.1) and threshold 0.01 give semi-axes
            // sqrt(0.2), about 0.447.
            AddEllipse(v_lowest,
                v_curvature.Direction(0) * Math.Sqrt(2.0 * f_threshold / f_k_u),
                v_curvature.Direction(1) * Math.Sqrt(2.0 * f_threshold / f_k_v),
                p_plane, f_threshold, p_result, p_points2d);
        }

        static void AddEllipse(Point3d p_center, Vector3d p_semiAxis0, Vector3d p_semiAxis1, Plane p_plane, double f_threshold, ContactResult p_result, ContactPoints2d p_points2d)
        {
            // 16 samples at 22.5-degree steps, each tagged CurvedFace and so kept out of
            // NonCurved.
            const int N_ELLIPSE_SAMPLES = 16;
            for (int i = 0; i < N_ELLIPSE_SAMPLES; i++)
            {
                double f_theta = 2.0 * Math.PI * i / N_ELLIPSE_SAMPLES;
                Add(p_center + p_semiAxis0 * Math.Cos(f_theta) + p_semiAxis1 * Math.Sin(f_theta), p_plane, f_threshold, p_result, p_points2d, ContactSource.CurvedFace);
            }
        }

        /// <summary>
        /// Closest-point descent from far below the face's tight bounding box centre. The
        /// trimmed-face check matters because closest points come from the underlying surface.
        /// </summary>
        static bool TryLowestOnFace(BrepFace p_face, Plane p_plane, ContactOptions p_options, out Point3d p_lowest, out double f_u, out double f_v)
        {
            p_lowest = Point3d.Unset;
            f_u = 0.0;
            f_v = 0.0;

            BoundingBox v_box = ((GeometryBase)p_face).GetBoundingBox(true);
            if (!v_box.IsValid) return false;

            Point3d v_seed = v_box.Center - p_plane.ZAxis * PROBE_DISTANCE;
            for (int i = 0; i < 8; i++)
            {
                if (!p_face.ClosestPoint(v_seed, out double f_closest_u, out double f_closest_v)) return false;
                Point3d v_candidate = p_face.PointAt(f_closest_u, f_closest_v);
                if (!v_candidate.IsValid) return false;
                if (p_face.IsPointOnFace(f_closest_u, f_closest_v) == PointFaceRelation.Exterior) return false;

                // The first step always sets p_lowest; later steps stop once the height no longer
                // drops by more than a thousandth of Tolerance.
                if (p_lowest.IsValid && Height(p_plane, v_candidate) >= Height(p_plane, p_lowest) - p_options.Tolerance * 0.001)
                {
                    if (Height(p_plane, v_candidate) < Height(p_plane, p_lowest))
                    {
                        p_lowest = v_candidate;
                        f_u = f_closest_u;
                        f_v = f_closest_v;
                    }
                    return true;
                }

                p_lowest = v_candidate;
                f_u = f_closest_u;
                f_v = f_closest_v;
                // Each new probe starts straight below the latest candidate.
                v_seed = v_candidate - p_plane.ZAxis * PROBE_DISTANCE;
            }

            // After eight steps without settling, the last candidate is still returned.
            return p_lowest.IsValid;
        }

        /// <summary>
        /// Footprint extension along one isocurve: in each direction, uniform steps
        /// v' = f_start + n/64*(edge-f_start), n=1..64, until a point leaves the face or rises
        /// above the threshold, then a bisection of that bracket. The last accepted point is added.
        /// </summary>
        static double ExtendAlongIso(BrepFace p_face, int n_direction, double f_fixed, double f_start, Plane p_plane, double f_threshold, ContactResult p_result, ContactPoints2d p_points2d, Point3d p_lowest)
        {
            // Largest 3D distance from the lowest point to an accepted endpoint; CollectCurvedFace
            // uses it as the fallback circle radius.
            double f_extent = 0.0;
            Interval v_domain = p_face.Domain(n_direction);
            if (!v_domain.IsValid || v_domain.Length <= 0.0) return f_extent;

            for (int i_direction = -1; i_direction <= 1; i_direction += 2)
            {
                // Signed parameter span from the start to this side's domain end.
                double f_end = (i_direction < 0 ? v_domain.T0 : v_domain.T1) - f_start;
                if (Math.Abs(f_end) <= RhinoMath.ZeroTolerance) continue; // already at the edge

                double f_low = f_start;   // highest v' proven acceptable; starts at the lowest point
                double f_high = double.NaN; // lowest v' proven unacceptable

                // Coarse uniform probes n=1..SEED_POOL bracket the last contact point.
                for (int n = 1; n <= SEED_POOL; n++)
                {
                    // Example: start 0.3, domain [0,1], upward side: span 0.7, so step 1 probes
                    // about 0.3109.
                    double f_variable = f_start + f_end * n / SEED_POOL;
                    if (Accepts(p_face, n_direction, f_fixed, f_variable, p_plane, f_threshold))
                        f_low = f_variable;
                    else
                    {
                        f_high = f_variable;
                        break;
                    }
                }

                // Bisect only a proven bracket.
                if (!double.IsNaN(f_high))
                {
                    // Forty halvings shrink the bracket by a factor of 2^40; if all 64 steps
                    // passed, f_low is already the domain end and no bisection runs.
                    for (int i = 0; i < 40; i++)
                    {
                        double f_mid = (f_low + f_high) * 0.5;
                        if (Accepts(p_face, n_direction, f_fixed, f_mid, p_plane, f_threshold)) f_low = f_mid;
                        else f_high = f_mid;
                    }
                }

                // Exact equality means no step was accepted, so this side adds nothing.
                if (f_low == f_start) continue;

                // Single boundary sample: the last accepted endpoint.
                Point3d v_last = PointOnIso(p_face, n_direction, f_fixed, f_low);
                Add(v_last, p_plane, f_threshold, p_result, p_points2d, ContactSource.CurvedFace);
                double f_distance = v_last.DistanceTo(p_lowest);
                if (f_distance > f_extent) f_extent = f_distance;
            }

            return f_extent;
        }

        static bool Accepts(BrepFace p_face, int n_direction, double f_fixed, double f_variable, Plane p_plane, double f_threshold)
        {
            // Direction 0 puts the variable in u; direction 1 puts it in v.
            double f_u = n_direction == 0 ? f_variable : f_fixed;
            double f_v = n_direction == 0 ? f_fixed : f_variable;
            // Points in trimmed-away regions end the extension even if they lie low enough.
            if (p_face.IsPointOnFace(f_u, f_v) == PointFaceRelation.Exterior) return false;
            Point3d v_point = p_face.PointAt(f_u, f_v);
            return v_point.IsValid && Height(p_plane, v_point) <= f_threshold;
        }

        static Point3d PointOnIso(BrepFace p_face, int n_direction, double f_fixed, double f_variable)
        {
            return p_face.PointAt(n_direction == 0 ? f_variable : f_fixed, n_direction == 0 ? f_fixed : f_variable);
        }

        static void AddMeshVertices(Mesh p_mesh, Plane p_plane, double f_threshold, ContactResult p_result, ContactPoints2d p_points2d, ContactSource e_source)
        {
            for (int i = 0; i < p_mesh.Vertices.Count; i++)
                Add(p_mesh.Vertices[i], p_plane, f_threshold, p_result, p_points2d, e_source);
        }

        static void Add(Point3d p_point, Plane p_plane, double f_threshold, ContactResult p_result, ContactPoints2d p_points2d, ContactSource e_source)
        {
            // The single filter for every collector: invalid points and points above the threshold
            // are dropped.
            if (!p_point.IsValid || Height(p_plane, p_point) > f_threshold) return;
            p_result.ContactPoints.Add(p_point);
            Point2d v_2d = To2d(p_plane, p_point);
            p_points2d.All.Add(v_2d);
            // A point sets at most one support flag; mesh and edge-or-vertex sources set none.
            if (e_source == ContactSource.PlanarFace) p_result.HasPlanarSupport = true;
            else if (e_source == ContactSource.CurvedFace || e_source == ContactSource.CurvedTangency) p_result.HasCurvedSupport = true;
            // Only CurvedFace samples are withheld from NonCurved; CurvedTangency points stay.
            if (e_source != ContactSource.CurvedFace) p_points2d.NonCurved.Add(v_2d);
        }

        static double ProbeDistance(Brep p_brep, ContactOptions p_options)
        {
            // Large enough to start the closest-point descent outside the geometry:
            // four bounding-box diagonals, at least 10000 tolerances and at least 1.
            BoundingBox v_box = ((GeometryBase)p_brep).GetBoundingBox(false);
            // Example: diagonal 20 and tolerance 0.001 give max(80, max(10, 1)) = 80.
            return Math.Max((v_box.IsValid ? v_box.Diagonal.Length : 0.0) * 4.0, Math.Max(p_options.Tolerance * 10000.0, 1.0));
        }

        static bool SkipByBox(BoundingBox p_box, Plane p_plane, double f_threshold)
        {
            // An invalid box never skips, so the element is still sampled.
            if (!p_box.IsValid) return false;
            double f_floor = double.PositiveInfinity;
            foreach (Point3d v_corner in p_box.GetCorners())
            {
                double f_height = Height(p_plane, v_corner);
                if (f_height < f_floor) f_floor = f_height;
            }
            // Skips only when even the lowest corner is above the threshold.
            return f_floor > f_threshold; // entirely above the contact threshold
        }

        static bool IsParallel(Plane p_face, Plane p_ground, double f_angleTolerance)
        {
            // Uses the absolute dot product, so downward-facing normals also count; the tolerance
            // is in radians.
            return Math.Abs(p_face.Normal * p_ground.ZAxis) > Math.Cos(f_angleTolerance);
        }

        /// <summary>
        /// Extrusions and surfaces become new B-Reps on each call; other types return null.
        /// </summary>
        static Brep AsBrep(GeometryBase p_geometry)
        {
            if (p_geometry is Brep v_brep) return v_brep;
            if (p_geometry is Extrusion v_extrusion) return v_extrusion.ToBrep();
            if (p_geometry is Surface v_surface) return v_surface.ToBrep();
            return null;
        }

        static Mesh Transformed(Mesh p_mesh, Transform p_xform)
        {
            var v_mesh = (Mesh)p_mesh.Duplicate();
            // Null when the transform fails, and CollectGeometry then skips the mesh.
            return v_mesh.Transform(p_xform) ? v_mesh : null;
        }

        static Mesh MeshFace(Brep p_brep)
        {
            // The meshes CreateFromBrep returns are passed to MeshUtil.Join to produce the single
            // mesh the seed search reads.
            return MeshUtil.Join(Mesh.CreateFromBrep(p_brep, MeshingParameters.FastRenderMesh));
        }

        /// <summary>
        /// Both lists are filled only by Add, in step with ContactPoints.
        /// </summary>
        class ContactPoints2d
        {
            public readonly List<Point2d> All = new List<Point2d>();
            public readonly List<Point2d> NonCurved = new List<Point2d>();
        }

        #endregion
    }
}
