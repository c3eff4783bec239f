using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace galvaVex.GH.Components.Meshes
{
    /// <summary>
    /// Returns the render mesh of an object. When the object is referenced from
    /// the document, this reuses the render mesh Rhino already keeps on it,
    /// unpacking blocks into what they place. Anything else is meshed here.
    /// </summary>
    public class RenderMeshesComponent : GadgetComponent
    {
        public RenderMeshesComponent()
          : base("Render Meshes", "Render Meshes", "Get the render mesh of an object, reusing the one Rhino already has when the object is referenced",
              "galvaVex", "Mesh")
        { }

        /// <summary>
        /// The GUID identifies the component in saved definitions and must stay fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("3707b9ce-4b45-4880-bbfb-c1d4c5080711"); }
        }

        protected override System.Drawing.Bitmap Icon => Res.Icon("RenderMeshes");

        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

        /// <summary>
        /// Subdivision density passed to Mesh.CreateFromSubD for a SubD that has no render mesh of
        /// its own.
        /// </summary>
        static int SubDDensity { get { return 4; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geo", "Geo", "Geometry to get the render mesh of",
              GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Render mesh", GH_ParamAccess.item);
        }

        protected override void Solve(IGH_DataAccess DA)
        {
            IGH_GeometricGoo goo = null;
            if (!DA.GetData(0, ref goo) || goo == null) return;

            // The referenced document object, if there is one.
            Guid id = goo.ReferenceID;
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            // Only referenced geometry has a non-empty ReferenceID; without an active document
            // there is nothing to look it up in.
            RhinoObject obj = id != Guid.Empty && doc != null ? doc.Objects.FindId(id) : null;

            List<Mesh> meshes = new List<Mesh>();

            if (obj != null)
            {
                // A block carries its geometry on its children, not on its own
                // rendermesh, so an instance is unpacked into what it places.
                if (obj is InstanceObject inst)
                    meshes.AddRange(FromInstance(inst.InstanceDefinition, inst.InstanceXform, 0));
                else
                {
                    // An object that has not been meshed for rendering yet returns no meshes, and
                    // the code then falls through to the meshing below.
                    Mesh[] rendered = obj.GetMeshes(MeshType.Render);
                    if (rendered != null)
                        foreach (Mesh m in rendered)
                            if (m != null) meshes.Add(m);
                }
            }

            // Anything Rhino has not meshed for itself, such as a grasshopper-made mesh.
            if (meshes.Count == 0) meshes.AddRange(FromGeometry(GeometryOf(goo)));

            if (meshes.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                  "No render mesh could be produced for this object.");
                return;
            }

            // All meshes are appended into one, so the output is always a single mesh.
            Mesh output = new Mesh();
            output.Append(meshes);
            DA.SetData(0, output);
        }

        static GeometryBase GeometryOf(IGH_GeometricGoo goo)
        {
            // If GH_Convert cannot turn the goo into geometry, its script value is tried as a
            // second route.
            return GH_Convert.ToGeometryBase(goo)
                ?? goo.ScriptVariable() as GeometryBase;
        }

        /// <summary>
        /// The render mesh of a geometry that does not come with one: a
        /// MeshingParameters mesh for the objects that have no meshing of their
        /// own, the subdivision for a SubD.
        /// </summary>
        static List<Mesh> FromGeometry(GeometryBase geo)
        {
            var meshes = new List<Mesh>();
            if (geo == null) return meshes;

            if (geo is Mesh mesh)
            {
                // A mesh is returned as it is, with no copy made.
                meshes.Add(mesh);
                return meshes;
            }

            // A SubD gives its subdivision mesh directly.
            if (geo is SubD subd)
            {
                Mesh sub = Mesh.CreateFromSubD(subd, SubDDensity);
                if (sub != null) meshes.Add(sub);
                return meshes;
            }

            if (geo is Extrusion ext)
            {
                // The extrusion's own render mesh is used when it has one; otherwise a fast render
                // mesh is made.
                Mesh rm = ext.GetMesh(MeshType.Render)
                  ?? Mesh.CreateFromExtrusion(ext, MeshingParameters.FastRenderMesh);
                if (rm != null) meshes.Add(rm);
                return meshes;
            }

            if (geo is Brep brep)
            {
                Mesh[] made = Mesh.CreateFromBrep(brep, MeshingParameters.FastRenderMesh);
                if (made != null) foreach (Mesh m in made) if (m != null) meshes.Add(m);
                return meshes;
            }

            if (geo is Surface surf)
            {
                // A surface is meshed through a brep made from it, the same way as a brep.
                Mesh[] made = Mesh.CreateFromBrep(surf.ToBrep(), MeshingParameters.FastRenderMesh);
                if (made != null) foreach (Mesh m in made) if (m != null) meshes.Add(m);
                return meshes;
            }

            if (geo is InstanceReferenceGeometry iref)
            {
                RhinoDoc doc = RhinoDoc.ActiveDoc;
                InstanceDefinition idef = doc?.InstanceDefinitions.FindId(iref.ParentIdefId);
                meshes.AddRange(FromInstance(idef, iref.Xform, 0));
            }

            return meshes;
        }

        /// <summary>
        /// The render meshes placed by a block, the block's transform applied.
        /// Nested blocks are unpacked the same way, so what comes out is in the
        /// coordinates the expanded block would be drawn at.
        /// </summary>
        static List<Mesh> FromInstance(InstanceDefinition idef, Transform xform, int n_depth)
        {
            var meshes = new List<Mesh>();
            // The depth cap stops recursion at 17 levels, so a block that nests itself cannot
            // recurse without end.
            if (idef == null || n_depth > 16) return meshes;

            foreach (RhinoObject child in idef.GetObjects())
            {
                if (child == null) continue;

                if (child is InstanceObject sub)
                {
                    // Transforms compose from the outside in: the outer transform times the nested
                    // one places the grandchild in world coordinates.
                    meshes.AddRange(FromInstance(sub.InstanceDefinition,
                      xform * sub.InstanceXform, n_depth + 1));
                    continue;
                }

                var child_meshes = new List<Mesh>();
                Mesh[] rendered = child.GetMeshes(MeshType.Render);
                if (rendered != null)
                    foreach (Mesh m in rendered)
                        if (m != null) child_meshes.Add(m);

                if (child_meshes.Count == 0)
                    child_meshes.AddRange(FromGeometry(child.Geometry));

                foreach (Mesh m in child_meshes)
                {
                    // Each mesh is copied before it is transformed, so the child object's own mesh
                    // stays unchanged.
                    Mesh copy = m.DuplicateMesh();
                    copy.Transform(xform);
                    meshes.Add(copy);
                }
            }

            return meshes;
        }
    }
}
