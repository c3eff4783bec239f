// Grasshopper's part, and no more: load galvaVex.gha by path, create its components, and solve the one
// named on the command line with the inputs given after its name.
using System;
using System.Collections.Generic;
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
        /// <summary>GrasshopperHost.exe [component [input ...]]: with no component named, the names are listed.</summary>
        public static int Main(string[] args)
        {
            List<GH_Component> v_components = GhaHost.Components(GhaHost.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "galvaVex.gha")));
            GH_Component v_component = v_components.FirstOrDefault(c => args.Length > 0 && c.Name == args[0]);
            if (v_component == null)
            {
                v_components.ForEach(c => Console.WriteLine(c.Name));
                return args.Length == 0 ? 0 : 1;
            }

            for (int i = 0; i < v_component.Params.Input.Count && i + 1 < args.Length; i++)
            {
                v_component.SetInput(i, GhaHost.Parse(v_component.Params.Input[i].Type, args[i + 1]));
            }

            GhaHost.Solve(v_component);
            foreach (IGH_Param v_param in v_component.Params.Output)
            {
                Console.WriteLine(v_param.NickName + ": [" + string.Join(", ", v_param.VolatileData.AllData(false)) + "]");
            }

            foreach (GH_RuntimeMessageLevel e_level in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark })
            {
                foreach (string s_message in v_component.RuntimeMessages(e_level))
                {
                    Console.WriteLine(e_level + ": " + s_message);
                }
            }

            return 0;
        }
    }

    /// <summary>What the host does with a .gha: load it, make its components and solve one.</summary>
    public static class GhaHost
    {
        public static Assembly Load(string s_path) => Assembly.LoadFrom(s_path);

        /// <summary>One instance of every public component class with a parameterless constructor, by subcategory and name.</summary>
        public static List<GH_Component> Components(Assembly v_gha)
            => v_gha.GetTypes()
                .Where(t => t.IsPublic && !t.IsAbstract && typeof(GH_Component).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (GH_Component)Activator.CreateInstance(t))
                .OrderBy(c => c.SubCategory, StringComparer.Ordinal)
                .ThenBy(c => c.Name, StringComparer.Ordinal)
                .ToList();

        /// <summary>Puts the component in a new document and solves the document once.</summary>
        public static void Solve(GH_Component v_component)
        {
            var v_doc = new GH_Document();
            v_doc.AddObject(v_component, false);
            v_doc.NewSolution(false);
        }

        /// <summary>
        /// Text to the value an input of this goo type takes: a point is "x,y,z", a curve its points
        /// separated by spaces; numbers, integers, booleans and texts are handed over as typed.
        /// </summary>
        public static object Parse(Type v_goo, string s_text)
        {
            if (v_goo == typeof(GH_Point)) return Point(s_text);
            if (v_goo != typeof(GH_Curve)) return s_text;
            return new PolylineCurve(s_text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Point));
        }

        /// <summary>"x,y" or "x,y,z", invariant culture.</summary>
        private static Point3d Point(string s_text)
        {
            double[] a_xyz = s_text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Point3d(a_xyz[0], a_xyz[1], a_xyz.Length > 2 ? a_xyz[2] : 0.0);
        }
    }
}
