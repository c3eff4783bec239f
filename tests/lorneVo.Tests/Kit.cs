using System.Runtime.CompilerServices;
using galvaVex.Physics.Analysis;
using galvaVex.Physics.Model;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

// The stand-in keeps one document, one command line and one language for the whole process.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace lorneVo.Tests
{
    /// <summary>Bodies the tests build: closed mesh boxes in a fresh document, and the steps that turn them into bodies.</summary>
    internal static class Kit
    {
        /// <summary>
        /// The plug-in sits in the output folder as lorneVo.rhp: the tests' references to it load that file.
        /// The settings folder (galvaVex.ini) lives under a private temporary config home, never the user's.
        /// </summary>
        [ModuleInitializer]
        internal static void Start()
        {
            System.Runtime.Loader.AssemblyLoadContext.Default.Resolving += (ctx, name) =>
                name.Name == "lorneVo" ? System.Reflection.Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "lorneVo.rhp")) : null;
            string s_home = Path.Combine(Path.GetTempPath(), "lorneVo-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(s_home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", s_home);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(s_home, true); } catch (IOException) { } };
        }

        public static RhinoDoc Doc() => RhinoDoc.Create(null);

        /// <summary>A closed mesh box between two corners, added to the document.</summary>
        public static RhinoObject Box(RhinoDoc p_doc, double x0, double y0, double z0, double x1, double y1, double z1, ObjectAttributes p_attr = null)
            => p_doc.Objects.Find(p_doc.Objects.AddMesh(BoxMesh(x0, y0, z0, x1, y1, z1), p_attr));

        public static Mesh BoxMesh(double x0, double y0, double z0, double x1, double y1, double z1)
            => Mesh.CreateFromBox(new Box(new BoundingBox(x0, y0, z0, x1, y1, z1)), 1, 1, 1);

        /// <summary>A box added after a transform (e.g. tilted).</summary>
        public static RhinoObject Box(RhinoDoc p_doc, BoundingBox p_box, Transform p_xform)
        {
            Mesh v_mesh = Mesh.CreateFromBox(new Box(p_box), 1, 1, 1);
            v_mesh.Transform(p_xform);
            return p_doc.Objects.Find(p_doc.Objects.AddMesh(v_mesh));
        }

        /// <summary>An open mesh (a single square sheet), added to the document: it has no volume.</summary>
        public static RhinoObject Sheet(RhinoDoc p_doc)
        {
            var v_mesh = new Mesh();
            v_mesh.Vertices.Add(0, 0, 0);
            v_mesh.Vertices.Add(1, 0, 0);
            v_mesh.Vertices.Add(1, 1, 0);
            v_mesh.Vertices.Add(0, 1, 0);
            v_mesh.Faces.AddFace(0, 1, 2, 3);
            return p_doc.Objects.Find(p_doc.Objects.AddMesh(v_mesh));
        }

        public static ObjectAttributes Text(string s_key, string s_value)
        {
            var v_attr = new ObjectAttributes();
            v_attr.SetUserString(s_key, s_value);
            return v_attr;
        }

        /// <summary>One rigid body from the objects, measured as the analyzer does.</summary>
        public static galvaVex.Physics.Model.RigidBody Body(RhinoDoc p_doc, params RhinoObject[] a_objects)
        {
            MassResult v_mass = MassResolver.Compute(a_objects, MassOptions.FromDocument(p_doc));
            var v_body = new galvaVex.Physics.Model.RigidBody();
            v_body.Parts.AddRange(v_mass.Parts);
            v_body.RecomputeMassProperties();
            return v_body;
        }

        /// <summary>Analyzes the objects with default options, ground through the lowest point.</summary>
        public static AnalysisResult Analyze(RhinoDoc p_doc, BodyMode e_mode, params RhinoObject[] a_objects)
            => BalanceAnalyzer.Run(p_doc, a_objects, new AnalysisOptions { Bodies = e_mode });

        public static ExternalLoad Push(Point3d p_at, Vector3d p_dir, double f_newton)
            => new ExternalLoad { Point = p_at, Direction = p_dir, Newton = f_newton };

        /// <summary>What the action writes to the command line.</summary>
        public static string Output(Action p_action)
        {
            TextWriter v_old = Console.Out;
            var v_writer = new StringWriter();
            Console.SetOut(v_writer);
            try { p_action(); }
            finally { Console.SetOut(v_old); }
            return v_writer.ToString();
        }

        /// <summary>Where the point lands under the transform.</summary>
        public static Point3d Moved(Point3d p_point, Transform p_xform)
        {
            p_point.Transform(p_xform);
            return p_point;
        }
    }
}
