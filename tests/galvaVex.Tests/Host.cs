using Rhino;
using Rhino.Input;
using Rhino.PlugIns;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace galvaVex.Tests;

/// <summary>
/// Starts the plug-ins once per test run as the host does: galvaVex.rhp and lanviNex.rhp loaded by
/// path, then one idle tick. Settings go to a temporary folder.
/// </summary>
internal static class Host
{
    public const string EVALUATION = "galvaVex does not work in the evaluation version.";
    public static readonly Guid GALVAVEX = new Guid("745de2c1-6042-4acb-9827-caf24ce3c863");
    public static readonly Guid LORNEVO = new Guid("1bbbca76-9972-4029-a799-d6b9aa5c0a1e");

    /// <summary>What the host printed while loading and on the first idle tick.</summary>
    public static readonly string StartupOutput;

    static Host()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("galvaVex.Tests").FullName);
        Eto.Headless.HeadlessPlatform.Start();
        RhinoDoc.Create(null);
        PersistentSettings.RhinoAppSettings.AddChild("Options").AddChild("General").SetString("StartupCommands", "_galvaVexHello");
        StartupOutput = Capture(() =>
        {
            foreach (string s_file in new[] { "galvaVex.rhp", "lanviNex.rhp" })
                PlugIn.LoadPlugIn(Path.Combine(AppContext.BaseDirectory, s_file), out _);
            RhinoApp.RaiseIdle();
        });
    }

    public static void Start() { }

    /// <summary>Test code names plug-in types, so their assembly names resolve to the .rhp files here.</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void ResolvePlugIns()
    {
        System.Runtime.Loader.AssemblyLoadContext.Default.Resolving += (v_context, v_name) =>
        {
            string s_path = Path.Combine(AppContext.BaseDirectory, v_name.Name + ".rhp");
            return File.Exists(s_path) ? System.Reflection.Assembly.LoadFrom(s_path) : null;
        };
    }

    /// <summary>Runs the action with standard output captured and nothing to read as typed input.</summary>
    public static string Capture(Action v_action, string s_typed = "")
    {
        var v_out = Console.Out;
        var v_writer = new StringWriter();
        CommandLineInput.Input = new StringReader(s_typed);
        Console.SetOut(v_writer);
        try { v_action(); }
        finally { Console.SetOut(v_out); CommandLineInput.Input = null; }
        return v_writer.ToString();
    }

    /// <summary>Runs one command line in a fresh document and returns what it printed.</summary>
    public static string Run(string s_line, out RhinoDoc v_doc)
    {
        Start();
        var doc = RhinoDoc.Create(null);
        v_doc = doc;
        return Capture(() => RhinoApp.RunScript(s_line, false));
    }
}
