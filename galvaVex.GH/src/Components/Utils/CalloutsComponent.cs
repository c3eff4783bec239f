/*
 * Collects a mesh list and layout, sorting and text settings from the inputs, packs them into one
 * CalloutEngine.Options and hands the placement work to CalloutEngine.Run. The Result that comes
 * back is copied to the ten outputs in registration order, and its text entities are wrapped for
 * Grasshopper on the way. The solve stops before writing any output when no meshes arrive, when
 * Run throws, or when the result carries a message. A count of callouts with no free spot is added
 * as a plain remark alongside the outputs.
 */
using System;
using System.Collections.Generic;
using galvaVex.GH.Core;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace galvaVex.GH.Components.Utils
{
    /// <summary>
    /// Thin Grasshopper front end: it only gathers inputs, range-limits two enum-like integers and
    /// forwards everything else to CalloutEngine unchanged.
    /// </summary>
    public class CalloutsComponent : GadgetComponent
    {
        public CalloutsComponent()
          : base(
                "Callouts",
                "Callouts",
                "Place numbered callouts around parts, avoiding overlaps, as seen from a viewport",
                "galvaVex",
                "Util"
          )
        { }

        public override Guid ComponentGuid => new Guid("7a1c35f6-2652-4fb2-bfa8-4ac6050856e7");
        protected override System.Drawing.Bitmap Icon => Res.Icon("Callouts");
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Input indices 0 to 20 set here are the same indices Solve reads with DA.GetData, so any
        /// reordering has to be mirrored there.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Meshes", "Meshes", "Parts to label", GH_ParamAccess.list);
            pManager.AddBooleanParameter("UpdateView", "UpdateView", "Flip to recalculate after the viewport has moved", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("NumDir", "NumDir", "0=four ways, 1=left and right, 2=one way", GH_ParamAccess.item, 0);
            pManager.AddTextParameter("View", "View", "Viewport to look from. Empty uses the active one.", GH_ParamAccess.item, String.Empty);
            pManager.AddNumberParameter("PlaneAngle", "PlaneAngle", "Rotate the sorting plane, in degrees", GH_ParamAccess.item, 0.0);
            pManager.AddIntegerParameter("CalloutType", "CalloutType", "0=circle, 1=rectangle", GH_ParamAccess.item, 0);
            pManager.AddTextParameter("SortType", "SortType", "X, Y, XY, Radial, Spiral or Zigzag", GH_ParamAccess.item, "X");
            pManager.AddNumberParameter("GuideSpace", "GuideSpace", "Grid spacing of the Spiral / Zigzag guide", GH_ParamAccess.item, 10.0);
            pManager.AddNumberParameter("W", "W", "Callout width, and the diameter of a circular one", GH_ParamAccess.item, 20.0);
            pManager.AddNumberParameter("H", "H", "Callout height, used by rectangular callouts", GH_ParamAccess.item, 20.0);
            pManager.AddNumberParameter("Dist", "Dist", "Distance from the part to the first row of candidates", GH_ParamAccess.item, 30.0);
            pManager.AddNumberParameter("Angle", "Angle", "Direction the candidates fan out to, in degrees", GH_ParamAccess.item, 45.0);
            pManager.AddNumberParameter("AngleRange", "AngleRange", "How wide the fan is, in degrees", GH_ParamAccess.item, 90.0);
            pManager.AddIntegerParameter("MaxStep", "MaxStep", "How many rows of candidates to try", GH_ParamAccess.item, 5);
            pManager.AddBooleanParameter("SortCrv", "SortCrv", "Output the sorting guide as a curve", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("PlaneAxis", "PlaneAxis", "Output the axes of the top plane", GH_ParamAccess.item, false);
            pManager.AddTextParameter("Font", "Font", "Font of the numbers", GH_ParamAccess.item, "Arial");
            pManager.AddIntegerParameter("FontWeight", "FontWeight", "1=Thin … 4=Normal … 9=Heavy", GH_ParamAccess.item, 4);
            pManager.AddNumberParameter("TextHeight", "TextHeight", "Height of the numbers", GH_ParamAccess.item, 5.0);
            pManager.AddNumberParameter("PlaneShift", "PlaneShift", "Push the callouts towards the camera by this much", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("CalloutOffset", "CalloutOffset", "Offset the callout outline by this much", GH_ParamAccess.item, 0.0);

            // Starts at 1 so every input except Meshes is optional; the missing meshes case is
            // then caught by the early return in Solve.
            for (int i = 1; i < pManager.ParamCount; i++)
                pManager[i].Optional = true;
        }

        /// <summary>
        /// Output indices 0 to 9 match the DA.SetData calls at the end of Solve; PlaneTop is the
        /// only single-item output.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Param_TextEntity(), "Texts", "Texts", "Number text of every callout", GH_ParamAccess.list);
            pManager.AddIntegerParameter("SNs", "SNs", "Serial number of every callout", GH_ParamAccess.list);
            pManager.AddCurveParameter("Callouts", "Callouts", "Callout outlines", GH_ParamAccess.list);
            pManager.AddCurveParameter("Lines", "Lines", "Leader lines", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Planes", "Planes", "Plane of every callout", GH_ParamAccess.list);
            pManager.AddBooleanParameter("NotFound", "NotFound", "True where no free spot was found", GH_ParamAccess.list);
            pManager.AddPlaneParameter("PlaneTop", "PlaneTop", "Plane at the top of the parts, facing the camera", GH_ParamAccess.item);
            pManager.AddCurveParameter("SortRef", "SortRef", "Sorting guide and its direction arrow", GH_ParamAccess.list);
            pManager.AddCurveParameter("AxisX", "AxisX", "X axis of PlaneTop with an arrow", GH_ParamAccess.list);
            pManager.AddCurveParameter("AxisY", "AxisY", "Y axis of PlaneTop with an arrow", GH_ParamAccess.list);
        }

        protected override void Solve(IGH_DataAccess DA)
        {
            // Meshes are read straight into the options' own list, so the engine receives the same
            // list Grasshopper filled.
            CalloutEngine.Options v_In = new CalloutEngine.Options();

            // An empty or missing mesh list returns before any output is set, so every output
            // stays empty.
            if (!DA.GetDataList(0, v_In.Meshes) || v_In.Meshes.Count == 0)
                return;

            // Each local starts at the same default the input was registered with, so an input
            // that yields nothing still leaves a sensible value.
            int i_numDir = 0;
            int i_type = 0;
            string s_sortType = "X";
            string s_font = "Arial";
            string s_viewName = String.Empty;
            double d_planeAngle = 0.0;
            double d_guideSpace = 10.0;
            double d_w = 20.0;
            double d_h = 20.0;
            double d_dist = 30.0;
            double d_angle = 45.0;
            double d_angleRange = 90.0;
            double d_textHeight = 5.0;
            double d_planeShift = 0.0;
            double d_calloutOffset = 0.0;
            int i_maxStep = 5;
            int i_fontWeight = 4;
            bool b_update = false;
            bool b_sortCrv = false;
            bool b_planeAxis = false;

            DA.GetData(1, ref b_update);
            DA.GetData(2, ref i_numDir);
            DA.GetData(3, ref s_viewName);
            DA.GetData(4, ref d_planeAngle);
            DA.GetData(5, ref i_type);
            DA.GetData(6, ref s_sortType);
            DA.GetData(7, ref d_guideSpace);
            DA.GetData(8, ref d_w);
            DA.GetData(9, ref d_h);
            DA.GetData(10, ref d_dist);
            DA.GetData(11, ref d_angle);
            DA.GetData(12, ref d_angleRange);
            DA.GetData(13, ref i_maxStep);
            DA.GetData(14, ref b_sortCrv);
            DA.GetData(15, ref b_planeAxis);
            DA.GetData(16, ref s_font);
            DA.GetData(17, ref i_fontWeight);
            DA.GetData(18, ref d_textHeight);
            DA.GetData(19, ref d_planeShift);
            DA.GetData(20, ref d_calloutOffset);

            // Out-of-range values are pulled to the nearest end before the cast, so -1 becomes 0
            // (four ways) and 5 becomes 2 (one way).
            v_In.NumDir = (CalloutEngine.Spread)Clamp(i_numDir, 0, 2);
            v_In.View = s_viewName;
            v_In.PlaneAngle = d_planeAngle;
            // Only 1 selects a rectangle; 0, 2 or any other integer falls back to the circle
            // shape.
            v_In.CalloutType = (CalloutEngine.Shape)(i_type == 1 ? 1 : 0);
            // The sort name, font weight, step count and the numeric settings pass through as
            // given, with no range check here.
            v_In.SortType = s_sortType;
            v_In.GuideSpace = d_guideSpace;
            v_In.W = d_w;
            v_In.H = d_h;
            v_In.Dist = d_dist;
            v_In.Angle = d_angle;
            v_In.AngleRange = d_angleRange;
            v_In.MaxStep = i_maxStep;
            v_In.SortCrv = b_sortCrv;
            v_In.PlaneAxis = b_planeAxis;
            v_In.Font = s_font;
            v_In.FontWeight = i_fontWeight;
            v_In.TextHeight = d_textHeight;
            v_In.PlaneShift = d_planeShift;
            v_In.CalloutOffset = d_calloutOffset;

            CalloutEngine.Result v_Out;
            // Any exception from the engine becomes an error on the component and the solve ends
            // with no outputs set.
            try
            {
                v_Out = CalloutEngine.Run(v_In);
            }
            catch (Exception v_Ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Callouts failed. " + v_Ex.Message);
                return;
            }

            // A non-null message from the engine is shown as a warning and also stops the solve
            // before any output is written.
            if (v_Out.Message != null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, v_Out.Message);
                return;
            }

            // The Texts output is a Param_TextEntity, so each raw TextEntity is wrapped in
            // GH_TextEntity, keeping the engine's order.
            List<GH_TextEntity> v_Texts = new List<GH_TextEntity>(v_Out.Texts.Count);
            foreach (TextEntity v_T in v_Out.Texts)
                v_Texts.Add(new GH_TextEntity(v_T));

            // Counts the true entries, so a NotFound list of false, true, true gives 2 and raises
            // the remark; all false gives no message.
            int i_miss = v_Out.NotFound.FindAll(b => b).Count;
            if (i_miss > 0)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                  string.Format("{0} callout(s) had no free spot and were placed on the first candidate.", i_miss));

            DA.SetDataList(0, v_Texts);
            DA.SetDataList(1, v_Out.SNs);
            DA.SetDataList(2, v_Out.Callouts);
            DA.SetDataList(3, v_Out.Lines);
            DA.SetDataList(4, v_Out.Planes);
            DA.SetDataList(5, v_Out.NotFound);
            // PlaneTop is set as a single item, unlike the list outputs around it.
            DA.SetData(6, v_Out.PlaneTop);
            DA.SetDataList(7, v_Out.SortRef);
            DA.SetDataList(8, v_Out.AxisX);
            DA.SetDataList(9, v_Out.AxisY);
        }

        /// <summary>
        /// Limits v to the closed range lo to hi, for example Clamp(5, 0, 2) gives 2 and Clamp(-3,
        /// 0, 2) gives 0.
        /// </summary>
        private static int Clamp(int v, int lo, int hi)
        {
            return v < lo ? lo : (v > hi ? hi : v);
        }

    }
}
