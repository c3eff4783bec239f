// Grasshopper's part, and no more: load galvaVex.gha by path, read its GH_AssemblyInfo, list its
// components, and solve one named on the command line with the inputs given after its name.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace GrasshopperHost
{
    public static class Program
    {
        /// <summary>
        /// GrasshopperHost.exe [component [input ...]]: with no arguments only the assembly and its
        /// components are shown.
        /// </summary>
        public static int Main(string[] args)
        {
            string s_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "galvaVex.gha");
            Assembly v_gha = GhaHost.Load(s_path);
            Console.WriteLine("Loaded " + s_path);

            GH_AssemblyInfo v_info = GhaHost.Info(v_gha);
            if (v_info != null)
            {
                Console.WriteLine("  Name:        " + v_info.Name);
                Console.WriteLine("  Id:          " + v_info.Id);
                Console.WriteLine("  Version:     " + v_info.Version);
                Console.WriteLine("  Description: " + v_info.Description);
                Console.WriteLine("  Author:      " + v_info.AuthorName + " <" + v_info.AuthorContact + ">");
                Console.WriteLine("  Icon:        " + (v_info.Icon == null ? "none" : v_info.Icon.Width + "x" + v_info.Icon.Height));
            }

            List<GH_Component> v_components = GhaHost.Components(v_gha);
            Console.WriteLine();
            Console.WriteLine(v_components.Count + " components:");
            foreach (GH_Component v_c in v_components)
            {
                Console.WriteLine(string.Format("  {0,-32} {1,-24} {2}/{3}", v_c.Name, v_c.NickName, v_c.Category, v_c.SubCategory));
            }

            if (args.Length == 0)
            {
                return 0;
            }

            GH_Component v_component = GhaHost.Find(v_components, args[0]);
            if (v_component == null)
            {
                Console.WriteLine("No component named " + args[0] + ".");
                return 1;
            }

            Console.WriteLine();
            Console.WriteLine("Solving " + v_component.Name + ":");
            string[] a_inputs = args.Skip(1).ToArray();
            for (int i = 0; i < v_component.Params.Input.Count; i++)
            {
                IGH_Param v_param = v_component.Params.Input[i];
                string s_text = i < a_inputs.Length ? a_inputs[i] : string.Empty;
                Console.WriteLine(string.Format("  in  {0} ({1}, {2}): {3}", v_param.NickName, v_param.TypeName, v_param.Access,
                    s_text.Length == 0 ? "default" : s_text));
            }

            if (a_inputs.Length > v_component.Params.Input.Count)
            {
                Console.WriteLine("  (" + (a_inputs.Length - v_component.Params.Input.Count) + " extra argument(s) ignored)");
            }

            GhaHost.SetInputs(v_component, a_inputs);
            GhaHost.Solve(v_component);

            foreach (IGH_Param v_param in v_component.Params.Output)
            {
                List<IGH_Goo> v_data = v_param.VolatileData.AllData(false).ToList();
                Console.WriteLine(string.Format("  out {0} ({1}): {2} item(s)", v_param.NickName, v_param.TypeName, v_data.Count));
                foreach (IGH_Goo v_goo in v_data)
                {
                    Console.WriteLine("      " + (v_goo == null ? "<null>" : v_goo.ToString()));
                }
            }

            foreach (GH_RuntimeMessageLevel e_level in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark, GH_RuntimeMessageLevel.Blank })
            {
                foreach (string s_message in v_component.RuntimeMessages(e_level))
                {
                    Console.WriteLine("  [" + e_level + "] " + s_message);
                }
            }

            return 0;
        }
    }

    /// <summary>What the host does with a .gha: load it, read it, make its components and solve one.</summary>
    public static class GhaHost
    {
        public static Assembly Load(string s_path) => Assembly.LoadFrom(s_path);

        /// <summary>The assembly's GH_AssemblyInfo, made as Grasshopper makes it; null when it has none.</summary>
        public static GH_AssemblyInfo Info(Assembly v_gha)
        {
            Type v_type = v_gha.GetTypes().FirstOrDefault(t => !t.IsAbstract && typeof(GH_AssemblyInfo).IsAssignableFrom(t));
            return v_type == null ? null : (GH_AssemblyInfo)Activator.CreateInstance(v_type);
        }

        /// <summary>One instance of every public component class with a parameterless constructor, by subcategory and name.</summary>
        public static List<GH_Component> Components(Assembly v_gha)
            => v_gha.GetTypes()
                .Where(t => t.IsPublic && !t.IsAbstract && typeof(GH_Component).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (GH_Component)Activator.CreateInstance(t))
                .OrderBy(c => c.SubCategory, StringComparer.Ordinal)
                .ThenBy(c => c.Name, StringComparer.Ordinal)
                .ToList();

        /// <summary>By name first, then by nickname, ignoring case.</summary>
        public static GH_Component Find(IEnumerable<GH_Component> v_components, string s_name)
            => v_components.FirstOrDefault(c => string.Equals(c.Name, s_name, StringComparison.OrdinalIgnoreCase))
            ?? v_components.FirstOrDefault(c => string.Equals(c.NickName, s_name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Input i gets the i-th text; an empty text keeps the input's default. A list input takes items
        /// separated by ';'.
        /// </summary>
        public static void SetInputs(GH_Component v_component, IList<string> v_texts)
        {
            for (int i = 0; i < v_component.Params.Input.Count && i < v_texts.Count; i++)
            {
                IGH_Param v_param = v_component.Params.Input[i];
                string s_text = v_texts[i]?.Trim() ?? string.Empty;
                if (s_text.Length == 0)
                {
                    continue;
                }

                if (v_param.Access == GH_ParamAccess.item)
                {
                    v_component.SetInput(i, Parse(v_param.Type, s_text));
                }
                else
                {
                    v_component.SetInputList(i, s_text.Split(';').Select(s => Parse(v_param.Type, s.Trim())).ToList());
                }
            }
        }

        /// <summary>Puts the component in a new document and solves the document once.</summary>
        public static void Solve(GH_Component v_component)
        {
            var v_doc = new GH_Document();
            v_doc.AddObject(v_component, false);
            v_doc.NewSolution(false);
        }

        /// <summary>
        /// Text to the value an input of this goo type takes. Points and vectors are "x,y,z"; a plane
        /// is its origin, then optionally its normal; a line, curve or geometry is its points
        /// separated by spaces (two make a line, more a polyline); a mesh is its 3 or 4 corners (one
        /// face); a surface or brep its 4 corners; a colour "r,g,b". Anything else is handed over as
        /// text, which numbers, integers, booleans and texts convert themselves.
        /// </summary>
        public static object Parse(Type v_goo, string s_text)
        {
            if (v_goo == typeof(GH_Point)) return Point(s_text);
            if (v_goo == typeof(GH_Vector)) return new Vector3d(Point(s_text));
            if (v_goo == typeof(GH_Colour))
            {
                int[] a_rgb = s_text.Split(',').Select(s => int.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
                return Color.FromArgb(a_rgb[0], a_rgb[1], a_rgb[2]);
            }

            if (v_goo == typeof(GH_Plane))
            {
                List<Point3d> v_pts = Points(s_text);
                return v_pts.Count > 1 ? new Plane(v_pts[0], new Vector3d(v_pts[1])) : new Plane(v_pts[0], Vector3d.ZAxis);
            }

            if (v_goo == typeof(GH_Line))
            {
                List<Point3d> v_pts = Points(s_text);
                return new Line(v_pts[0], v_pts[1]);
            }

            if (v_goo == typeof(GH_Curve) || v_goo == typeof(IGH_GeometricGoo))
            {
                List<Point3d> v_pts = Points(s_text);
                return v_pts.Count == 2 ? new LineCurve(v_pts[0], v_pts[1]) : (Curve)new PolylineCurve(v_pts);
            }

            if (v_goo == typeof(GH_Mesh))
            {
                List<Point3d> v_pts = Points(s_text);
                var v_mesh = new Mesh();
                foreach (Point3d v_pt in v_pts) v_mesh.Vertices.Add(v_pt);
                if (v_pts.Count == 4) v_mesh.Faces.AddFace(0, 1, 2, 3);
                else v_mesh.Faces.AddFace(0, 1, 2);
                return v_mesh;
            }

            if (v_goo == typeof(GH_Surface) || v_goo == typeof(GH_Brep))
            {
                List<Point3d> v_pts = Points(s_text);
                NurbsSurface v_srf = NurbsSurface.Create(3, false, 2, 2, 2, 2);
                v_srf.Points.SetControlPoint(0, 0, new ControlPoint(v_pts[0]));
                v_srf.Points.SetControlPoint(1, 0, new ControlPoint(v_pts[1]));
                v_srf.Points.SetControlPoint(1, 1, new ControlPoint(v_pts[2]));
                v_srf.Points.SetControlPoint(0, 1, new ControlPoint(v_pts[3]));
                return v_goo == typeof(GH_Brep) ? (object)v_srf.ToBrep() : v_srf;
            }

            return s_text;
        }

        private static List<Point3d> Points(string s_text)
            => s_text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Point).ToList();

        /// <summary>"x,y" or "x,y,z", invariant culture.</summary>
        private static Point3d Point(string s_text)
        {
            double[] a_xyz = s_text.Split(',').Select(s => double.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
            return new Point3d(a_xyz[0], a_xyz[1], a_xyz.Length > 2 ? a_xyz[2] : 0.0);
        }
    }
}
