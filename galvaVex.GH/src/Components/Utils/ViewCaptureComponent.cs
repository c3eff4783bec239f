/*
 * Reads ten inputs, packs them into a ViewCaptureRunner.Options and, only when Capture is true,
 * calls ViewCaptureRunner.Run to write the image. Inputs are read by index in Solve, so their
 * order must match the registration order in RegisterInputParams. The runner's returned text, or a
 * failure text built from any exception it throws, goes to the single output R. A result not
 * starting with "Capture saved" is also raised as a warning.
 */
using System;
using System.Drawing;
using galvaVex.GH.Core;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace galvaVex.GH.Components.Utils
{
    /// <summary>
    /// Saves a viewport image through ViewCaptureRunner; R reports the result.
    /// </summary>
    public class ViewCaptureComponent : GadgetComponent
    {
        public ViewCaptureComponent()
          : base(
                "View Capture",
                "View Capture",
                "Save a viewport to an image file, optionally framed on a planar object",
                "galvaVex",
                "Util"
          )
        { }

        /// <summary>
        /// Grasshopper uses this id to match placed components to this class, so it must stay the
        /// same across builds.
        /// </summary>
        public override Guid ComponentGuid => new Guid("a25a4b39-c439-449b-a7fd-e5e982d1747a");
        protected override System.Drawing.Bitmap Icon => Res.Icon("View_Capture");
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // A capture happens on every solve while this is true, so a toggle left on writes
            // again each time the definition recomputes.
            pManager.AddBooleanParameter("Capture", "Capture", "Set to true to capture", GH_ParamAccess.item, false);
            pManager.AddTextParameter("ViewNames", "ViewNames", "Viewport to capture. Empty uses the active one.", GH_ParamAccess.item, string.Empty);
            pManager.AddTextParameter("Path", "Path", "Folder to write into", GH_ParamAccess.item);
            pManager.AddTextParameter("FileName", "FileName", "File name. .png and .jpg are honoured; anything else gets .png.", GH_ParamAccess.item);
            // Passed to the runner unchanged; this component does not check the range.
            pManager.AddIntegerParameter("Width in pixel", "Width", "Image width. 0 uses the viewport width.", GH_ParamAccess.item, 0);
            pManager.AddGeometryParameter("Rectangle", "Rect", "Planar object the capture is framed on", GH_ParamAccess.item);
            pManager.AddColourParameter("Background color", "BgColor", "Background colour of the capture", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Transparacy background", "Trans", "Leave the background out of the image", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Draw grid", "Grid", "Draw the construction grid", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Draw axies", "Axis", "Draw the world axes", GH_ParamAccess.item, false);

            // Capture, Path and FileName stay required; Path and FileName are read before Capture
            // is checked.
            pManager[1].Optional = true;
            pManager[4].Optional = true;
            pManager[5].Optional = true;
            pManager[6].Optional = true;
            pManager[7].Optional = true;
            pManager[8].Optional = true;
            pManager[9].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("R", "R", "What happened", GH_ParamAccess.item);
        }

        /// <summary>
        /// Indices 0–9 here follow the order of the AddXxxParameter calls above; inserting or
        /// reordering an input shifts every index below.
        /// </summary>
        protected override void Solve(IGH_DataAccess DA)
        {
            bool b_capture = false;
            string s_viewName = string.Empty;
            string s_folder = null, s_fileName = null;
            int i_width = 0;
            GeometryBase v_rect = null;
            // Only used when input 6 supplies a value; otherwise Background is set to null.
            Color v_bg = Color.Empty;
            bool b_transparent = false;
            bool b_grid = false;
            bool b_axis = false;

            DA.GetData(0, ref b_capture);
            // When nothing is connected, the empty-string default is kept and passed on as
            // ViewName.
            DA.GetData(1, ref s_viewName);
            // A missing folder or file name ends the solve before Capture is checked, leaving R
            // empty.
            if (!DA.GetData(2, ref s_folder)) return;
            if (!DA.GetData(3, ref s_fileName)) return;
            DA.GetData(4, ref i_width);
            // Stays null when no geometry is connected, and Rect is then null.
            DA.GetData(5, ref v_rect);
            // The success flag is kept so an unset colour becomes a null Background rather than
            // Color.Empty.
            bool b_hasBg = DA.GetData(6, ref v_bg);
            DA.GetData(7, ref b_transparent);
            DA.GetData(8, ref b_grid);
            DA.GetData(9, ref b_axis);

            // With Capture false nothing is written and R stays empty.
            if (!b_capture) return;

            ViewCaptureRunner.Options v_opt = new ViewCaptureRunner.Options
            {
                ViewName = s_viewName,
                Folder = s_folder,
                FileName = s_fileName,
                WidthInPixel = i_width,
                Rect = v_rect,
                Background = b_hasBg ? v_bg : null,
                Transparent = b_transparent,
                DrawGrid = b_grid,
                DrawAxis = b_axis,
            };

            string s_msg;
            // Catching here turns a thrown error into text. For example, an exception with message
            // "X" makes R "Capture failed. X", which then fails the "Capture saved" test below and
            // is also shown as a warning.
            try { s_msg = ViewCaptureRunner.Run(v_opt); }
            catch (Exception v_Ex) { s_msg = "Capture failed. " + v_Ex.Message; }

            // Any text not starting with "Capture saved" counts as a problem and is also raised as
            // a warning; R always gets the text.
            if (s_msg != null && !s_msg.StartsWith("Capture saved", StringComparison.Ordinal))
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, s_msg);

            // If Run returns null, no warning is added and R is set to null.
            DA.SetData(0, s_msg);
        }

    }
}
