using System;
using System.Collections.Generic;
using galvaVex.Physics.Analysis;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace galvaVex.Physics.Solvers
{
    // Collects the candidate contact points of an object.
    //
    // Two sources:
    //
    //   1. Brep vertices. These are exact -- the true corners and edge ends. Only
    //      for breps and extrusions.
    //
    //   2. The mesh vertices of the object's geometry.
    //
    // Block instances are followed into their definitions.
    public static class ContactCloud
    {
        // Vertices only, plus the lowest point over the ground when a ground plane
        // is given.
        public static List<Point3d> Build(IList<RhinoObject> v_objects, ContactOptions p_options,
            Plane? p_ground = null)
        {
            List<Point3d> v_cloud = new List<Point3d>();
            if (v_objects == null) { return v_cloud; }
            foreach (RhinoObject v_object in v_objects)
            {
                // Top-level objects start untransformed; only block instances add a transform.
                Collect(v_object, Transform.Identity, p_options, v_cloud, 0);
                Point3d v_seed;
                if (p_ground.HasValue &&
                    GroundPlaneResolver.TryLowestPoint(v_object, p_ground.Value, p_options, out v_seed))
                {
                    v_cloud.Add(v_seed);
                }
            }
            // Seeds and collected vertices are deduplicated together, so a seed landing on a
            // vertex is kept once.
            return Dedupe(v_cloud, p_options.Tolerance);
        }

        // A multi-body table may contain duplicate seeds or shared vertices.
        // Removing only xyz coincidences changes neither support nor CoM, but
        // avoids paying for the identical points.
        private static List<Point3d> Dedupe(List<Point3d> v_cloud, double f_tolerance)
        {
            // A zero or negative tolerance falls back to a tiny cell, which avoids dividing by
            // zero.
            double v_cell = f_tolerance > 0.0 ? f_tolerance : 1e-9;
            HashSet<string> v_seen = new HashSet<string>();
            List<Point3d> v_unique = new List<Point3d>(v_cloud.Count);
            foreach (Point3d v_p in v_cloud)
            {
                // Invalid points are dropped before keying.
                if (!v_p.IsValid) { continue; }
                // The key is the point's rounded cell index per axis. With tolerance 0.01, x =
                // 1.001 and x = 1.002 both key to 100. Points closer than the tolerance but on
                // either side of a cell boundary get different keys, and both are kept.
                string v_key = Math.Round(v_p.X / v_cell) + "|" + Math.Round(v_p.Y / v_cell)
                    + "|" + Math.Round(v_p.Z / v_cell);
                if (v_seen.Add(v_key)) { v_unique.Add(v_p); }
            }
            return v_unique;
        }

        private static void Collect(RhinoObject p_object, Transform p_xform, ContactOptions p_options,
            List<Point3d> v_cloud, int n_depth)
        {
            // The depth cap ends recursion through deeply nested or self-referencing block
            // definitions.
            if (p_object == null || n_depth >= 16) { return; }

            // A block instance's vertices live in its definition, behind a transform.
            InstanceObject v_instance = p_object as InstanceObject;
            if (v_instance != null)
            {
                InstanceDefinition v_definition = v_instance.InstanceDefinition;
                if (v_definition == null) { return; }
                // The outer transform is applied after the instance's own transform, so nested
                // blocks compose from the inside out.
                Transform v_inner = p_xform * v_instance.InstanceXform;
                foreach (RhinoObject v_child in v_definition.GetObjects())
                {
                    Collect(v_child, v_inner, p_options, v_cloud, n_depth + 1);
                }
                return;
            }

            GeometryBase v_geometry = p_object.Geometry;
            if (v_geometry == null) { return; }
            // Under identity, the per-point and per-mesh transforms are skipped.
            bool v_identity = p_xform.Equals(Transform.Identity);

            // (1) Exact brep vertices -- the true corners.
            Brep v_brep = v_geometry as Brep;
            if (v_brep == null)
            {
                Extrusion v_extrusion = v_geometry as Extrusion;
                if (v_extrusion != null) { v_brep = v_extrusion.ToBrep(); }
            }
            if (v_brep != null)
            {
                foreach (BrepVertex v_vertex in v_brep.Vertices)
                {
                    Point3d v_point = v_vertex.Location;
                    if (!v_identity) { v_point.Transform(p_xform); }
                    v_cloud.Add(v_point);
                }
            }

            // (2) The mesh closes the gap on a curved face, where no brep vertex
            // lies near the point of contact.
            Mesh v_mesh = MeshUtil.FromGeometry(v_geometry, p_options.SubDMeshLevel);
            if (v_mesh == null) { return; }
            // If the mesh fails to transform, its vertices are left out. Brep vertices already
            // added stay in the cloud.
            if (!v_identity && !v_mesh.Transform(p_xform)) { return; }
            for (int i = 0; i < v_mesh.Vertices.Count; i++)
            {
                v_cloud.Add(v_mesh.Vertices[i]);
            }
        }

        public static List<Point3d> Apply(List<Point3d> v_points, Transform p_xform)
        {
            // Under identity, the same list instance is returned, not a copy.
            if (p_xform.Equals(Transform.Identity)) { return v_points; }
            List<Point3d> v_out = new List<Point3d>(v_points.Count);
            foreach (Point3d v_p in v_points)
            {
                Point3d v_q = v_p;
                v_q.Transform(p_xform);
                v_out.Add(v_q);
            }
            return v_out;
        }

        // Lowest point of the cloud above the ground plane, or 0 for an empty cloud.
        public static double LowestHeight(IList<Point3d> v_points, Plane p_ground)
        {
            Vector3d v_normal = p_ground.ZAxis;
            double v_lowest = double.PositiveInfinity;
            foreach (Point3d v_p in v_points)
            {
                // Signed distance along the plane's Z axis. With the origin at z = 0 and normal
                // +Z, a point at z = -2 gives -2, so points below the ground count as lowest.
                double v_height = (v_p - p_ground.Origin) * v_normal;
                if (v_height < v_lowest) { v_lowest = v_height; }
            }
            return double.IsPositiveInfinity(v_lowest) ? 0.0 : v_lowest;
        }
    }
}
