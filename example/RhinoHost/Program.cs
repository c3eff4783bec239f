// The host's part of Rhino, and no more: load the plug-ins by path, raise Idle once, then run each
// line typed on standard input as a command line.
using Rhino;
using Rhino.PlugIns;

Eto.Headless.HeadlessPlatform.Start();
RhinoDoc.Create(null);

foreach (string s_file in new[] { "galvaVex.rhp", "lanviNex.rhp" })
{
    string s_path = Path.Combine(AppContext.BaseDirectory, s_file);
    bool b_loaded = PlugIn.LoadPlugIn(s_path, out Guid id);
    Console.WriteLine($"{s_file}: {(b_loaded ? "loaded" : "not loaded")} {id}");
}

RhinoApp.RaiseIdle();

string s_line;
while ((s_line = Console.ReadLine()) != null)
{
    if (s_line.Trim().Length > 0)
        RhinoApp.RunScript(s_line, true);
}
