/*
 * Reads a text and its styling from the inputs, passes them to TextObjectBuilder.Build together
 * with the document tolerance, and receives one Line entry per text line. Each entry's curves and
 * breps go into two data trees under the same branch index, so branch i of both outputs always
 * refers to the same text line. A warning is raised when no geometry at all comes back, and the
 * trees are still written.
 */
using System;
using System.Collections.Generic;
using galvaVex.GH.Core;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace galvaVex.GH.Components.Utils
{
    public class MultilineTextObjectComponent : GadgetComponent
    {
        public MultilineTextObjectComponent()
          : base(
                "Multiline Text Object",
                "Multiline Text Object",
                "Build curves and surfaces from a multiline text, one branch per line",
                "galvaVex",
                "Util"
          )
        { }

        public override Guid ComponentGuid => new Guid("bed19a03-c035-4b00-a03e-85a08d6db847");
        protected override System.Drawing.Bitmap Icon => Res.Icon("Multiline_Text_Object");
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("text", "text", "Text to build; line breaks make separate branches", GH_ParamAccess.item, "Rhino");
            pManager.AddPlaneParameter("pln", "pln", "Plane the text sits on", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntegerParameter("weight", "weight", "1=Thin, 2=Ultralight, 3=Light, 4=Normal, 5=Medium, 6=Semibold, 7=Bold, 8=Ultrabold, 9=Heavy", GH_ParamAccess.item, 4);
            pManager.AddBooleanParameter("italic", "italic", "Italic", GH_ParamAccess.item, false);
            pManager.AddTextParameter("font", "font", "Font name. Empty picks Arial, or SLF-RHN Architect when single is true.", GH_ParamAccess.item, string.Empty);
            pManager.AddNumberParameter("lineheight", "lineheight", "Line spacing. 0 means size * 1.5.", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("size", "size", "Text height", GH_ParamAccess.item, 2.0);
            pManager.AddNumberParameter("space", "space", "Extra space between glyphs", GH_ParamAccess.item, 0.0);
            pManager.AddIntegerParameter("hor", "hor", "0=Left, 1=Center, 2=Right", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("ver", "ver", "0=Top, 1=Middle, 2=Bottom", GH_ParamAccess.item, 0);
            pManager.AddBooleanParameter("single", "single", "True=SingleStroke", GH_ParamAccess.item, false);

            // Starts at 0, so even the text input is optional and falls back to its registered
            // default.
            for (int i = 0; i < pManager.ParamCount; i++)
                pManager[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("crvs", "crvs", "Outline curves, one branch per line", GH_ParamAccess.tree);
            pManager.AddBrepParameter("srfs", "srfs", "Filled faces, one branch per line. Empty when single is true.", GH_ParamAccess.tree);
        }

        protected override void Solve(IGH_DataAccess DA)
        {
            // These locals repeat the registered defaults, so an input that yields nothing keeps
            // the same value the parameter declares.
            string s_text = "Rhino";
            Plane v_plane = Plane.WorldXY;
            int i_weight = 4;
            bool b_italic = false;
            string s_font = string.Empty;
            double d_line = 0.0;
            double d_size = 2.0;
            double d_space = 0.0;
            int i_hor = 0;
            int i_ver = 0;
            bool b_single = false;

            DA.GetData(0, ref s_text);
            DA.GetData(1, ref v_plane);
            DA.GetData(2, ref i_weight);
            DA.GetData(3, ref b_italic);
            DA.GetData(4, ref s_font);
            DA.GetData(5, ref d_line);
            DA.GetData(6, ref d_size);
            DA.GetData(7, ref d_space);
            DA.GetData(8, ref i_hor);
            DA.GetData(9, ref i_ver);
            DA.GetData(10, ref b_single);

            // Horizontal and vertical choices are clamped before the cast, so 3 becomes 2 (Right
            // or Bottom) and -1 becomes 0 (Left or Top); weight, sizes and font go through
            // unchanged.
            List<TextObjectBuilder.Line> v_lines = TextObjectBuilder.Build(
              s_text, v_plane, i_weight, b_italic, s_font, d_line, d_size, d_space,
              (TextObjectBuilder.HAlign)Clamp(i_hor, 0, 2),
              (TextObjectBuilder.VAlign)Clamp(i_ver, 0, 2),
              b_single, GL.Tolerance);

            DataTree<GH_Curve> v_crvs = new DataTree<GH_Curve>();
            DataTree<GH_Brep> v_srfs = new DataTree<GH_Brep>();

            // Stays true only if not a single curve or brep is produced across all lines.
            bool b_empty = true;
            for (int i = 0; i < v_lines.Count; i++)
            {
                // Branch {i} holds the geometry of line i in both trees.
                GH_Path v_path = new GH_Path(i);
                // Making the path up front creates the branch even for a line with no geometry,
                // such as a blank line, so later branch numbers stay aligned with line numbers.
                v_crvs.EnsurePath(v_path);
                v_srfs.EnsurePath(v_path);

                foreach (Curve v_c in v_lines[i].Curves)
                {
                    v_crvs.Add(new GH_Curve(v_c), v_path);
                    b_empty = false;
                }
                foreach (Brep v_b in v_lines[i].Breps)
                {
                    v_srfs.Add(new GH_Brep(v_b), v_path);
                    b_empty = false;
                }
            }

            // The wording depends on single, since an empty result there points to a missing
            // single stroke font rather than a wrong font name.
            if (b_empty)
                AddRuntimeMessage(
                  GH_RuntimeMessageLevel.Warning,
                  b_single
                    ? "Nothing was drawn. A single stroke font such as SLF-RHN Architect has to be installed."
                    : "Nothing was drawn. Check the font name.");

            // Both trees are written even when empty, keeping any empty branches that were
            // created.
            DA.SetDataTree(0, v_crvs);
            DA.SetDataTree(1, v_srfs);
        }

        /// <summary>
        /// Same range limit as in the other components, for example Clamp(7, 0, 2) gives 2.
        /// </summary>
        private static int Clamp(int v, int lo, int hi)
        {
            return v < lo ? lo : (v > hi ? hi : v);
        }

    }
}
