/*
 * Rebuilds an input curve at a chosen degree through CurveUtil.ChangeDegree, optionally asking it
 * to insert mid points between control points. The degree is checked before the rebuild and the
 * result after it. A degree below 1 or a null rebuild stops the solve with a warning and no
 * output. A curve that comes back at a different degree is still output, with a remark naming both
 * degrees.
 */
using galvaVex.GH.Core;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;

namespace galvaVex.GH.Components.Curves
{
    /// <summary>
    /// Rebuilds a curve at another degree keeping its control points.
    /// </summary>
    public class ChangeDegreePtsCrvComponent : GadgetComponent
    {
        public ChangeDegreePtsCrvComponent()
          : base("Change Degree by Points", "ChangeDegree Pts",
              "Rebuild a curve at another degree, keeping its control points",
              "galvaVex", "Curve")
        { }

        public override Guid ComponentGuid
        {
            get { return new Guid("c1f82ae6-4e81-4699-9424-03ebf1b09fef"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Res.Icon("icon__ChangeDegreePtCrv"); }
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve To Change Degree", "crv", "Curve to rebuild", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Use middle point", "mid", "Insert a mid point between every pair of control points", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Degree", "d", "Target degree", GH_ParamAccess.item, 3);
            // The mid flag and the degree are optional and fall back to false and 3 when left
            // empty.
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("C", "C", "Rebuilt curve", GH_ParamAccess.item);
        }

        protected override void Solve(IGH_DataAccess DA)
        {
            Curve input = null;
            bool useMid = false;
            int degree = 3;

            if (!DA.GetData(0, ref input) || input == null) return;
            DA.GetData(1, ref useMid);
            DA.GetData(2, ref degree);

            // Degree 0 or any negative value is rejected here, before CurveUtil is called, and the
            // output stays empty.
            if (degree < 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                  "Degree must be 1 or more.");
                return;
            }

            // useMid is passed through unchanged, and a null return is the only failure checked.
            NurbsCurve rebuilt = CurveUtil.ChangeDegree(input, degree, useMid);
            if (rebuilt == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                  "Could not rebuild this curve.");
                return;
            }

            // A NURBS curve cannot get fewer control points than its degree plus
            // one, so the curve may come back at another degree than asked for:
            // say so, and still hand it on.
            if (rebuilt.Degree != degree)
            {
                // This uses the Blank level rather than Warning, so a changed degree is only
                // remarked on. For example, asking for 5 and getting 3 reads "Degree 5 needs more
                // control points; rebuilt at degree 3."
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                  string.Format("Degree {0} needs more control points; rebuilt at degree {1}.",
                  degree, rebuilt.Degree));
            }

            DA.SetData(0, rebuilt);
        }
    }
}
