/*
 * Reads two curves and an optional bulge, then passes the end point and end tangent of the first
 * curve and the start point and start tangent of the second to Curve.CreateArcBlend. Besides the
 * arc, it outputs the straight line between those two points and three points: the two ends and a
 * point on that line at the bulge parameter. The line and points are written even when no arc can
 * be built; in that case the arc output carries null and a warning is raised.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace galvaVex.GH.Components.Curves
{
    /// <summary>
    /// Blends the end of one curve to the start of another with a tangent arc.
    /// </summary>
    public class ArcBlendComponent : GadgetComponent
    {
        public ArcBlendComponent()
          : base("Arc Blend", "ArcBlend", "Blend the end of one curve to the start of another with a tangent arc",
              "galvaVex", "Curve")
        { }

        /// <summary>
        /// The GUID identifies this component in saved definitions, so it has to stay fixed.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("21b8b1cb-5ee7-4932-8612-55fd4fc28e8e"); }
        }

        protected override System.Drawing.Bitmap Icon => Res.Icon("Arc_Blend");

        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("crv0", "crv0", "Curve to blend from (uses its end)", GH_ParamAccess.item);
            pManager.AddCurveParameter("crv1", "crv1", "Curve to blend to (uses its start)", GH_ParamAccess.item);
            pManager.AddNumberParameter("adjust", "adjust", "Bulge factor, 0~1", GH_ParamAccess.item, 0.5);
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("arc", "arc", "Blend arc", GH_ParamAccess.item);
            pManager.AddLineParameter("line", "line", "Line between the two end points", GH_ParamAccess.item);
            pManager.AddPointParameter("pts", "pts", "Start point, end point and the adjusted mid point",
              GH_ParamAccess.list);
        }

        protected override void Solve(IGH_DataAccess DA)
        {
            Curve crv0 = null, crv1 = null;
            double bulge = 0.5;

            if (!DA.GetData(0, ref crv0) || crv0 == null) return;
            if (!DA.GetData(1, ref crv1) || crv1 == null) return;
            // If adjust is left empty, GetData fails and bulge keeps the 0.5 set above.
            DA.GetData(2, ref bulge);

            var pt0 = crv0.PointAtEnd;
            var pt1 = crv1.PointAtStart;
            var tan0 = crv0.TangentAtEnd;
            var tan1 = crv1.TangentAtStart;

            // The bulge value is passed straight through, and a null result marks a failed blend.
            Curve blend = Curve.CreateArcBlend(pt0, tan0, pt1, tan1, bulge);
            var line = new Line(pt0, pt1);
            // Line.PointAt takes a normalized parameter, so bulge 0.5 gives the chord midpoint and
            // 0.25 gives a point a quarter of the way from pt0. This point lies on the straight
            // line, not on the arc.
            var pt_mid = line.PointAt(bulge);

            // A null blend does not stop the solve: the arc output gets null while the line and
            // points are still filled.
            if (blend == null)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                  "Could not build a blend arc from these tangents.");

            DA.SetData(0, blend);
            DA.SetData(1, line);
            DA.SetDataList(2, new List<Point3d> { pt0, pt1, pt_mid });
        }
    }
}
