/*
 * Turns Rhino objects into mass parts. Each top-level object is first checked against the optional
 * cache. On a miss its density is resolved, any override is applied, and Accumulate walks nested
 * block instances, composing their transforms, until AddPart reaches plain geometry. AddPart picks
 * a routine by geometry type that returns volume properties, turns failures into a warning plus an
 * invalid id, and scales mass, inertia and products by a unit-adjusted density. The routines
 * duplicate geometry before transforming or flipping it, so document objects stay unchanged.
 */
using galvaVex.Physics.Model;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
namespace galvaVex.Physics.Analysis
{
    public static class MassResolver
    {
        /// <summary>
        /// Cache hits and fresh computations land in one result; p_onObject fires only on cache
        /// misses, before any geometry work.
        /// </summary>
        public static MassResult Compute(IEnumerable<RhinoObject> v_objects, MassOptions p_options, MassCache p_cache = null, Action<RhinoObject> p_onObject = null)
        {
            MassResult v_result = new MassResult();
            if (v_objects == null)
            {
                return v_result;
            }
            foreach (RhinoObject v_object in v_objects)
            {
                if (v_object == null)
                {
                    continue;
                }
                string s_stamp = Stamp(v_object, p_options);
                // The stamp joins DensityResolver.Stamp with the override value, so changing an
                // override causes a miss and a recomputation.
                if (p_cache != null && p_cache.TryGet(v_object.Id, s_stamp, out List<MassPart> v_cached))
                {
                    v_result.Parts.AddRange(v_cached);
                    continue;
                }
                p_onObject?.Invoke(v_object);
                // n_before marks where this object's parts start; everything after it, including
                // every leaf of a block, is what gets cached.
                int n_before = v_result.Parts.Count;
                // Top-level objects resolve with no enclosing density; block members get the
                // enclosing density passed as the second argument in Accumulate.
                DensityInfo v_density = DensityResolver.Resolve(v_object, null);
                if (p_options.DensityOverrides != null && p_options.DensityOverrides.TryGetValue(v_object.Id, out var f_density))
                {
                    v_density.Density = f_density;
                    v_density.Origin = DensityOrigin.Override;
                }
                Accumulate(v_object, Transform.Identity, Guid.Empty, v_density, p_options, v_result, 0);
                // Objects that added no parts, through failure or having no geometry, are not
                // cached.
                if (p_cache != null && v_result.Parts.Count > n_before)
                {
                    p_cache.Store(v_object.Id, v_result.Parts.GetRange(n_before, v_result.Parts.Count - n_before), s_stamp);
                }
            }
            return v_result;
        }
        private static string Stamp(RhinoObject p_object, MassOptions p_options)
        {
            string s_override = p_options?.DensityOverrides != null && p_options.DensityOverrides.TryGetValue(p_object.Id, out var f_override) ? f_override.ToString("R", CultureInfo.InvariantCulture) : "";
            return DensityResolver.Stamp(p_object) + "\u0001" + s_override;
        }
        private static void Accumulate(RhinoObject p_object, Transform p_xform, Guid p_instanceId, DensityInfo p_density, MassOptions p_options, MassResult p_result, int n_depth)
        {
            if (p_object is InstanceObject v_instance)
            {
                // Depth starts at 0 for the top-level object. An instance reached at depth 16, the
                // seventeenth level of nesting, is refused with a warning and marked invalid.
                if (n_depth >= 16)
                {
                    p_result.Warnings.Add(GL.L.STR("Block nesting too deep", 16));
                    p_result.InvalidObjectIds.Add(v_instance.Id);
                    return;
                }
                InstanceDefinition v_definition = v_instance.InstanceDefinition;
                if (v_definition == null)
                {
                    p_result.Warnings.Add(GL.L.STR("Block definition missing"));
                    p_result.InvalidObjectIds.Add(v_instance.Id);
                    return;
                }
                // The instance's own transform is applied first and the parent placement after it,
                // so a part two levels deep gets outer times inner placement.
                Transform v_combined = p_xform * v_instance.InstanceXform;
                // Every part inside a block, however deep, reports the outermost instance id, so
                // failures mark the top-level object.
                Guid v_outerId = p_instanceId == Guid.Empty ? v_instance.Id : p_instanceId;
                foreach (RhinoObject v_inner in v_definition.GetObjects())
                {
                    if (v_inner != null)
                    {
                        DensityInfo v_innerDensity = DensityResolver.Resolve(v_inner, p_density);
                        Accumulate(v_inner, v_combined, v_outerId, v_innerDensity, p_options, p_result, n_depth + 1);
                    }
                }
            }
            else
            {
                AddPart(p_object, p_xform, p_instanceId, p_density, p_options, p_result);
            }
        }
        private static void AddPart(RhinoObject p_object, Transform p_xform, Guid p_instanceId, DensityInfo p_density, MassOptions p_options, MassResult p_result)
        {
            // Objects with no geometry are skipped with no warning and no invalid id.
            GeometryBase v_geometry = p_object.Geometry;
            if (v_geometry == null)
            {
                return;
            }
            // At identity the routines can use document geometry directly without duplicating it.
            bool b_identity = p_xform.Equals(Transform.Identity);
            MassSource v_source;
            string s_failure;
            VolumeMassProperties v_props;
            // Order matters: in RhinoCommon, Extrusion derives from Surface. The Extrusion test
            // must therefore come before the generic Surface case, which converts to a Brep.
            if (v_geometry is Brep v_brep)
            {
                v_props = ComputeBrep(p_object, v_brep, p_xform, b_identity, p_options, out v_source, out s_failure);
            }
            else if (v_geometry is Extrusion v_extrusion)
            {
                v_props = ComputeExtrusion(p_object, v_extrusion, p_xform, b_identity, p_options, out v_source, out s_failure);
            }
            else if (v_geometry is Mesh v_mesh)
            {
                v_props = ComputeMesh(v_mesh, p_xform, b_identity, out v_source, out s_failure);
            }
            else if (v_geometry is SubD v_subd)
            {
                v_props = ComputeSubD(v_subd, p_xform, b_identity, p_options, out v_source, out s_failure);
            }
            else if (v_geometry is Surface v_surface)
            {
                v_props = ComputeBrep(p_object, v_surface.ToBrep(), p_xform, b_identity, p_options, out v_source, out s_failure);
            }
            else
            {
                // Unsupported types set a failure message so the check below records them as
                // invalid; v_source is assigned only to satisfy definite assignment.
                v_source = MassSource.Brep;
                v_props = null;
                s_failure = GL.L.STR("Unsupported geometry type", v_geometry.ObjectType);
            }
            // Failures are charged to the outermost block instance when inside one, otherwise to
            // the object itself.
            if (v_props == null || s_failure != null)
            {
                p_result.Warnings.Add(s_failure ?? GL.L.STR("Mass computation failed"));
                p_result.InvalidObjectIds.Add((p_instanceId == Guid.Empty) ? p_object.Id : p_instanceId);
                return;
            }
            if (v_props.Volume <= 0.0)
            {
                p_result.Warnings.Add(GL.L.STR("Volume is zero or negative", v_props.Volume));
                p_result.InvalidObjectIds.Add((p_instanceId == Guid.Empty) ? p_object.Id : p_instanceId);
                return;
            }
            double v_scale = p_options.UnitScale;
            // Volume in model units cubed, times the cube of UnitScale, is cubic millimetres;
            // dividing by 1000 makes cubic centimetres, so Density is applied per cubic
            // centimetre. In a centimetre model the factor is 10·10·10/1000 = 1. In a millimetre
            // model it is 0.001, so 5000 mm³ at density 7.85 gives a mass of 39.25.
            double v_density = p_density.Density * v_scale * v_scale * v_scale / 1000.0;
            // Density keeps the raw value, while Mass, the centroid moments and the products use
            // the unit-adjusted factor.
            MassPart v_part = new MassPart
            {
                ObjectId = p_object.Id,
                InstanceObjectId = p_instanceId,
                Density = p_density.Density,
                MaterialName = p_density.MaterialName,
                DensityOrigin = p_density.Origin,
                Volume = v_props.Volume,
                Mass = v_props.Volume * v_density,
                CenterOfMass = v_props.Centroid,
                MomentsOfInertia = v_props.CentroidCoordinatesMomentsOfInertia * v_density,
                ProductMoments = v_props.CentroidCoordinatesProductMoments * v_density,
                Source = v_source
            };
            p_result.Parts.Add(v_part);
            // Counts parts, not objects, so a block with ten default-density leaves adds ten.
            if (p_density.UsedDefault)
            {
                p_result.DefaultedDensityCount++;
            }
            // The unreadable-value warning is added once per part, after the part has been kept.
            if (p_density.UnparsableValue != null)
            {
                p_result.Warnings.Add(GL.L.STR("Density value unreadable", p_density.UnparsableValue));
            }
        }
        private static VolumeMassProperties ComputeBrep(RhinoObject p_object, Brep p_brep, Transform p_xform, bool b_identity, MassOptions p_options, out MassSource e_source, out string s_failure)
        {
            // e_source is set back to Brep before the exact computation, so only a successful mesh
            // route reports a mesh source.
            e_source = MassSource.Brep;
            s_failure = null;
            if (p_brep == null)
            {
                s_failure = GL.L.STR("Mass computation failed");
                return null;
            }
            // Open breps are rejected before any copy or transform.
            if (!p_brep.IsSolid)
            {
                s_failure = GL.L.STR("Brep is not a closed solid");
                return null;
            }
            Brep v_brep = p_brep;
            if (!b_identity)
            {
                // Transforming a duplicate leaves the document's brep untouched.
                v_brep = (Brep)p_brep.Duplicate();
                if (!v_brep.Transform(p_xform))
                {
                    s_failure = GL.L.STR("Transform failed");
                    return null;
                }
            }
            if (v_brep.SolidOrientation == BrepSolidOrientation.Inward)
            {
                // Flipping happens on a copy: the original is duplicated first if no transform has
                // already produced one.
                if (v_brep == p_brep)
                {
                    v_brep = (Brep)p_brep.Duplicate();
                }
                v_brep.Flip();
            }
            // The mesh route is taken when every face is planar and every edge is linear within
            // tolerance, or when Fast accuracy is chosen.
            bool b_useShortcut = p_options.UsePolyhedralShortcut && IsPolyhedral(v_brep, p_options.Tolerance);
            bool b_fast = p_options.Accuracy == AccuracyMode.Fast;
            if (b_useShortcut || b_fast)
            {
                Mesh v_mesh = BuildMesh(p_object, v_brep, p_xform, b_identity);
                if (v_mesh != null)
                {
                    if (!v_mesh.IsClosed)
                    {
                        // Welding with an angle of π merges vertices along every edge whatever its
                        // crease angle, which can close a mesh split along edges; Compact then
                        // drops unused items.
                        v_mesh.Weld(Math.PI);
                        v_mesh.Compact();
                    }
                    // A negative signed volume means the normals face inward; flipping makes the
                    // volume positive.
                    if (v_mesh.Volume() < 0.0)
                    {
                        v_mesh.Flip(true, true, true);
                    }
                    // The shortcut needs a truly closed mesh. Fast accepts the mesh even if it is
                    // open, as long as the brep is solid, and labels the result SubDMesh.
                    bool b_closed = b_useShortcut && v_mesh.IsClosed;
                    bool b_fastClosed = b_fast && (v_mesh.IsClosed || v_brep.IsSolid);
                    if (b_closed || b_fastClosed)
                    {
                        e_source = (b_closed ? MassSource.PolyhedralMesh : MassSource.SubDMesh);
                        VolumeMassProperties v_meshProps = VolumeMassProperties.Compute(v_mesh);
                        if (v_meshProps != null)
                        {
                            return v_meshProps;
                        }
                    }
                }
            }
            e_source = MassSource.Brep;
            return VolumeMassProperties.Compute(v_brep);
        }
        private static VolumeMassProperties ComputeExtrusion(RhinoObject p_object, Extrusion p_extrusion, Transform p_xform, bool b_identity, MassOptions p_options, out MassSource e_source, out string s_failure)
        {
            // The source stays Surface only when the extrusion is measured directly.
            e_source = MassSource.Surface;
            s_failure = null;
            if (!p_extrusion.IsSolid)
            {
                s_failure = GL.L.STR("Extrusion is not a closed solid");
                return null;
            }
            // A transformed extrusion becomes a brep and goes through ComputeBrep, which sets the
            // source and failure itself.
            if (!b_identity)
            {
                return ComputeBrep(p_object, p_extrusion.ToBrep(), p_xform, b_identity: false, p_options, out e_source, out s_failure);
            }
            return VolumeMassProperties.Compute(p_extrusion);
        }
        private static VolumeMassProperties ComputeMesh(Mesh p_mesh, Transform p_xform, bool b_identity, out MassSource e_source, out string s_failure)
        {
            e_source = MassSource.MeshObject;
            s_failure = null;
            // Meshes have no fallback route, so an open mesh fails outright.
            if (!p_mesh.IsClosed)
            {
                s_failure = GL.L.STR("Mesh is not closed");
                return null;
            }
            Mesh v_mesh = p_mesh;
            if (!b_identity)
            {
                v_mesh = (Mesh)p_mesh.Duplicate();
                if (!v_mesh.Transform(p_xform))
                {
                    s_failure = GL.L.STR("Transform failed");
                    return null;
                }
            }
            if (v_mesh.Volume() < 0.0)
            {
                if (v_mesh == p_mesh)
                {
                    v_mesh = (Mesh)p_mesh.Duplicate();
                }
                v_mesh.Flip(true, true, true);
            }
            return VolumeMassProperties.Compute(v_mesh);
        }
        private static VolumeMassProperties ComputeSubD(SubD p_subd, Transform p_xform, bool b_identity, MassOptions p_options, out MassSource e_source, out string s_failure)
        {
            e_source = MassSource.SubDMesh;
            s_failure = null;
            if (!p_subd.IsSolid)
            {
                s_failure = GL.L.STR("SubD is not a closed solid");
                return null;
            }
            // The SubD is meshed at SubDMeshLevel, so the volume is that mesh's approximation; the
            // new mesh belongs to this method and is transformed and flipped in place.
            Mesh v_mesh = Mesh.CreateFromSubD(p_subd, p_options.SubDMeshLevel);
            if (v_mesh == null)
            {
                s_failure = GL.L.STR("SubD to mesh conversion failed");
                return null;
            }
            if (!b_identity && !v_mesh.Transform(p_xform))
            {
                s_failure = GL.L.STR("Transform failed");
                return null;
            }
            if (v_mesh.Volume() < 0.0)
            {
                v_mesh.Flip(true, true, true);
            }
            return VolumeMassProperties.Compute(v_mesh);
        }
        public static bool IsPolyhedral(Brep p_brep, double f_tolerance)
        {
            foreach (BrepFace v_face in p_brep.Faces)
            {
                if (!v_face.IsPlanar(f_tolerance))
                {
                    return false;
                }
            }
            foreach (BrepEdge v_edge in p_brep.Edges)
            {
                if (!v_edge.IsLinear(f_tolerance))
                {
                    return false;
                }
            }
            return true;
        }
        private static Mesh BuildMesh(RhinoObject p_object, Brep p_transformedBrep, Transform p_xform, bool b_identity)
        {
            // The object's own mesh is in object space, so it gets p_xform. The fallback meshes
            // the brep that ComputeBrep already transformed, so no second transform is applied.
            Mesh v_mesh = MeshUtil.FromObject(p_object);
            if (v_mesh != null)
            {
                if (!b_identity && !v_mesh.Transform(p_xform))
                {
                    return null;
                }
                return v_mesh;
            }
            return MeshUtil.FromGeometry(p_transformedBrep, 3);
        }
    }
}
