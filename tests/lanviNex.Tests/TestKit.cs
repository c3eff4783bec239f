using System.Reflection;
using Rhino;
using Rhino.Render;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace lanviNex.Tests
{
    // Plain render contents the tests put in a document.
    public class TestMaterial : RenderMaterial { }
    public class TestEnvironment : RenderEnvironment { }
    public class TestTexture : RenderTexture
    {
        public TestTexture() { }
        public TestTexture(string s_file) { Filename = s_file; }
    }

    /// <summary>A content whose file can be read (or not) but never set.</summary>
    public class StuckTexture : RenderTexture
    {
        public string Stored;
        public bool ThrowOnRead;
        public override string Filename
        {
            get => ThrowOnRead ? throw new InvalidOperationException("read") : Stored;
            set => throw new InvalidOperationException("write");
        }
    }

    /// <summary>
    /// The host's Save command, which the stand-in does not hold: it takes the SaveTextures answer the
    /// packer types and writes the document to its path.
    /// </summary>
    public class HostSave : Rhino.Commands.Command
    {
        public static readonly HostSave Instance = new HostSave();
        public static readonly List<string> Answers = new List<string>();
        public override string EnglishName => "Save";

        protected override Rhino.Commands.Result RunCommand(RhinoDoc p_doc, Rhino.Commands.RunMode e_mode)
        {
            string str_answer = "";
            Rhino.Input.RhinoGet.GetString("Save textures", true, ref str_answer);
            Answers.Add(str_answer);
            return p_doc.Save() ? Rhino.Commands.Result.Success : Rhino.Commands.Result.Failure;
        }
    }

    /// <summary>A temporary folder holding a saved model.3dm and the image files a test writes.</summary>
    public sealed class Scene : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "lanviNex-" + Guid.NewGuid().ToString("N"));
        public readonly RhinoDoc Doc = RhinoDoc.Create(null);

        public Scene(bool b_saved = true)
        {
            Rhino.Commands.Command.Register(HostSave.Instance, null);
            HostSave.Answers.Clear();
            Directory.CreateDirectory(Dir);
            if (b_saved)
                Doc.Path = File(@"model.3dm", 16);
        }

        /// <summary>model_Embedded beside model.3dm.</summary>
        public string ExportDir => Path.Combine(Dir, "model_Embedded");

        public string PathOf(string s_rel) => Path.Combine(Dir, s_rel);

        /// <summary>Writes a file of n bytes (creating its folder) and returns its full path.</summary>
        public string File(string s_rel, int n_bytes)
        {
            string str_path = PathOf(s_rel);
            Directory.CreateDirectory(Path.GetDirectoryName(str_path));
            System.IO.File.WriteAllBytes(str_path, Enumerable.Range(0, n_bytes).Select(i => (byte)(i * 7 + n_bytes)).ToArray());
            return str_path;
        }

        public TestTexture Texture(string s_file)
        {
            var tex = new TestTexture(s_file);
            Doc.RenderTextures.Add(tex);
            return tex;
        }

        public void Dispose()
        {
            Doc.Dispose();
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    public static class Kit
    {
        /// <summary>The plug-in sits in the output folder as lanviNex.rhp: the tests' references to it load that file.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void ResolvePlugIn()
        {
            System.Runtime.Loader.AssemblyLoadContext.Default.Resolving += (ctx, name) =>
                name.Name == "lanviNex" ? Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "lanviNex.rhp")) : null;
        }

        /// <summary>A private field of a dialog (its controls).</summary>
        public static T Field<T>(object p_owner, string s_name)
            => (T)p_owner.GetType().GetField(s_name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(p_owner);

        /// <summary>What the action writes to the command line.</summary>
        public static string Capture(Action p_action)
        {
            TextWriter old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try { p_action(); }
            finally { Console.SetOut(old); }
            return sw.ToString();
        }
    }
}
