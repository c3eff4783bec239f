/*
 * Reads a curve and pipe settings, clamps the counts to workable minimums, maps the cap code to a
 * cap style and builds the pipe through Mesh.CreateFromCurvePipe. Only the curve is required. A
 * radius of zero or less, or a null pipe, stops the solve with a warning and no output.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace galvaVex.GH.Components.Meshes
{
    /// <summary>
    /// Builds a polygon mesh pipe around a curve through Mesh.CreateFromCurvePipe.
    /// </summary>
    public class MeshPipeComponent : GadgetComponent
    {
        public MeshPipeComponent()
          : base("Mesh Pipe", "Mesh Pipe", "Create a polygon mesh pipe around a curve",
              "galvaVex", "Mesh")
        { }

        public override Guid ComponentGuid
        {
            get { return new Guid("bb3fe19b-a489-4b1b-bfbc-d910d1e0cbf7"); }
        }

        protected override System.Drawing.Bitmap Icon => Res.Icon("Mesh_Pipe");

        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve (C)", "C", "Base curve", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius (R)", "R", "Pipe radius", GH_ParamAccess.item, 1.0);
            pManager.AddIntegerParameter("Segments (S)", "S", "Number of segments around the pipe", GH_ParamAccess.item, 8);
            pManager.AddIntegerParameter("Accuracy (A)", "A", "Number of segments along the curve", GH_ParamAccess.item, 50);
            pManager.AddIntegerParameter("Caps (E)", "E", "0=None, 1=Flat, 2=Round", GH_ParamAccess.item, 0);
            // Radius, segments, accuracy and caps are optional and fall back to 1.0, 8, 50 and 0
            // when left empty.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh pipe (P)", "P", "Resulting mesh pipe", GH_ParamAccess.item);
        }

        protected override void Solve(IGH_DataAccess DA)
        {
            Curve crv = null;
            double radius = 1.0;
            int segments = 8;
            int accuracy = 50;
            int capsMode = 0;

            if (!DA.GetData(0, ref crv) || crv == null) return;
            DA.GetData(1, ref radius);
            DA.GetData(2, ref segments);
            DA.GetData(3, ref accuracy);
            DA.GetData(4, ref capsMode);

            // Radius is the only setting rejected outright; the counts below are corrected
            // instead.
            if (radius <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                  "Radius must be greater than zero.");
                return;
            }

            // Fewer than three segments cannot enclose a cross-section, so 0, 1 or 2 becomes 3,
            // and any accuracy below 1 becomes 1.
            if (segments < 3) segments = 3;
            if (accuracy < 1) accuracy = 1;

            // Only 2 and 1 pick a cap; every other value, including negatives and anything above
            // 2, gives no cap. So 2 gives Dome, 1 gives Flat and 5 gives None.
            MeshPipeCapStyle cap =
                capsMode == 2 ? MeshPipeCapStyle.Dome :
                capsMode == 1 ? MeshPipeCapStyle.Flat :
                MeshPipeCapStyle.None;

            // false asks for a smooth rather than faceted pipe, and null intervals pipe the whole
            // curve.
            Mesh pipe = Mesh.CreateFromCurvePipe(crv, radius, segments, accuracy,
              cap, false, null);
            // A null mesh is the only failure checked after the call.
            if (pipe == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                  "Could not build a pipe around this curve.");
                return;
            }

            DA.SetData(0, pipe);
        }
    }
}
