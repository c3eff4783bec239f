/*
 * Makes a surface mirror-symmetric about a plane. It converts the surface to NURBS when needed,
 * then passes it, the plane and the side choice to SurfaceUtil.Symmetric. The plane defaults to
 * world XY and flip to false. An invalid plane, a failed conversion or a null result each stop the
 * solve with a warning and no output.
 */
using galvaVex.GH.Core;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace galvaVex.GH.Components.Surfaces
{
    /// <summary>
    /// Rebuilds a surface so it is mirror-symmetric about a plane.
    /// </summary>
    public class SymmetricSrfComponent : GadgetComponent
    {
        public SymmetricSrfComponent()
          : base("Symmetric Surface", "SymmetricSrf",
              "Rebuild a surface so that it is mirror-symmetric about a plane",
              "galvaVex", "Surface")
        { }

        public override Guid ComponentGuid
        {
            get { return new Guid("80f5653c-5fd5-4e2e-a9d1-c0006a7b40ab"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Res.Icon("icon__SymmetricSrf"); }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("srf", "srf", "Surface to rebuild", GH_ParamAccess.item);
            pManager.AddPlaneParameter("plane", "plane", "Mirror plane", GH_ParamAccess.item, Plane.WorldXY);
            // flip picks which side of the plane is kept: false keeps one side and true the other.
            pManager.AddBooleanParameter("flip", "flip", "Keep the other side of the plane", GH_ParamAccess.item, false);
            pManager[1].Optional = true;
            // Because plane and flip are optional, a surface alone is mirrored about world XY with
            // flip false.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("srf", "srf", "Symmetric surface", GH_ParamAccess.item);
        }

        protected override void Solve(IGH_DataAccess DA)
        {
            Surface input = null;
            Plane plane = Plane.WorldXY;
            bool flip = false;

            if (!DA.GetData(0, ref input) || input == null) return;
            DA.GetData(1, ref plane);
            DA.GetData(2, ref flip);

            // An invalid plane, such as one with zero-length axes, is caught here before any
            // conversion.
            if (!plane.IsValid)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mirror plane is not valid.");
                return;
            }

            // A surface that already is a NurbsSurface is used directly; other types go through
            // ToNurbsSurface, which may return null.
            NurbsSurface nurbs = input as NurbsSurface ?? input.ToNurbsSurface();
            if (nurbs == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                  "Could not convert the input to a NURBS surface.");
                return;
            }

            // The plane and flip pass through unchanged, and a null return is the only failure
            // checked.
            NurbsSurface mirror = SurfaceUtil.Symmetric(nurbs, plane, flip, GL.Tolerance);
            if (mirror == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                  "Could not rebuild this surface symmetrically.");
                return;
            }

            DA.SetData(0, mirror);
        }
    }
}
