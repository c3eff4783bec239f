/*
 * Rebuilds a surface at chosen u and v degrees. The input is reused if it is already a NURBS
 * surface and converted otherwise, and SurfaceUtil.ChangeDegree does the rebuild. Each failing
 * step (a degree below 1, a failed conversion or a null rebuild) raises a warning and leaves the
 * output empty.
 */
using galvaVex.GH.Core;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace galvaVex.GH.Components.Surfaces
{
    /// <summary>
    /// Rebuilds a surface at another u/v degree keeping its control points.
    /// </summary>
    public class ChangeDegreePtsSrfComponent : GadgetComponent
    {
        public ChangeDegreePtsSrfComponent()
          : base("Change Surface Degree by Points", "ChangeDegree Pts",
              "Rebuild a surface at another u/v degree, keeping its control points",
              "galvaVex", "Surface")
        { }

        public override Guid ComponentGuid
        {
            get { return new Guid("7cdcfb04-602f-404b-8dfe-77e68122fe1c"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Res.Icon("icon__ChangeDegreePtSrf"); }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surface To Change Degree", "srf", "Surface to rebuild", GH_ParamAccess.item);
            pManager.AddIntegerParameter("du", "du", "Target degree in u", GH_ParamAccess.item, 3);
            pManager.AddIntegerParameter("dv", "dv", "Target degree in v", GH_ParamAccess.item, 3);
            pManager[1].Optional = true;
            // Both degrees default to 3 when left empty.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddSurfaceParameter("srf", "srf", "Rebuilt surface", GH_ParamAccess.item);
        }

        protected override void Solve(IGH_DataAccess DA)
        {
            Surface input = null;
            int du = 3, dv = 3;

            if (!DA.GetData(0, ref input) || input == null) return;
            DA.GetData(1, ref du);
            DA.GetData(2, ref dv);

            // Either degree below 1 stops the solve: du 3 with dv 0 is rejected as a whole, not
            // rebuilt in u alone.
            if (du < 1 || dv < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                  "du and dv must be 1 or more.");
                return;
            }

            // The as-cast keeps a surface that already is a NurbsSurface, so only other surface
            // types go through ToNurbsSurface, which may return null.
            NurbsSurface nurbs = input as NurbsSurface ?? input.ToNurbsSurface();
            if (nurbs == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                  "Could not convert the input to a NURBS surface.");
                return;
            }

            // Both degrees go in one call, and a null return is taken as failure.
            NurbsSurface rebuilt = SurfaceUtil.ChangeDegree(nurbs, du, dv);
            if (rebuilt == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                  "Could not rebuild this surface at that degree.");
                return;
            }

            // The output is set only once every check above has passed.
            DA.SetData(0, rebuilt);
        }
    }
}
