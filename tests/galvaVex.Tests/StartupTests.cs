/*
 * Checks what start-up leaves behind and how the installed commands answer. After Host.Start, the
 * stored startup command string must no longer name galvaVexHello, and the lorneVo plug-in must be
 * loaded from lorneVo.rhp with BalanceSim among its commands. Every command of the three plug-in
 * ids, apart from a short free list, is run on a fresh document; each must print the evaluation
 * text and leave the document as it found it. The free commands are checked on their own for the
 * view changes or addresses they print.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;
using Xunit;

namespace galvaVex.Tests;

public class StartupTests
{
    [Fact]
    public void Startup_removes_the_obsolete_command_and_loads_the_sibling_plugin()
    {
        Host.Start();
        // Reads the stored setting rather than only start-up output, so the removal must have been
        // written to the persistent options, not just reported.
        string s_left = PersistentSettings.RhinoAppSettings.GetChild("Options").GetChild("General").GetString("StartupCommands");
        Assert.DoesNotContain("galvaVexHello", s_left);
        Assert.Contains("'galvaVexHello' is no longer needed", Host.StartupOutput);

        PlugIn.PlugInExists(Host.LORNEVO, out bool b_loaded, out _);
        Assert.True(b_loaded);
        Assert.Contains("BalanceSim", PlugIn.GetEnglishCommandNames(Host.LORNEVO));
        Assert.EndsWith("lorneVo.rhp", PlugIn.PathFromId(Host.LORNEVO));
    }

    [Fact]
    public void Every_licence_checked_command_answers_with_the_evaluation_text_and_changes_nothing()
    {
        Host.Start();
        // These commands run without the licence check, so they are left out of the loop and
        // tested one by one below.
        var v_free = new HashSet<string> { "FullscreenNoTitleMax", "galvaVexHelp", "selvaNixHome", "RenderPanel" };
        var v_names = new[] { Host.GALVAVEX, Host.LORNEVO, PlugIn.IdFromName("lanviNex") }
            .SelectMany(id => PlugIn.GetEnglishCommandNames(id)).Where(n => !v_free.Contains(n)).ToList();
        Assert.Contains("ImagePacker", v_names);
        // The count floor keeps an empty or partial command list from passing the loop with
        // nothing checked.
        Assert.True(v_names.Count > 100);

        var v_refused = new List<string>();
        foreach (string s_name in v_names)
        {
            // Each command gets a new document holding one selected line, so commands that act on
            // a selection have something to act on; any object or layer count other than one
            // afterwards counts as a change.
            var doc = RhinoDoc.Create(null);
            var id = doc.Objects.AddLine(new Line(Point3d.Origin, new Point3d(1, 0, 0)));
            doc.Objects.Select(id);
            string s_out = Host.Capture(() => RhinoApp.RunScript(s_name, false));
            // Offenders are collected rather than asserted one at a time, so a failure names every
            // command that printed no evaluation text or changed the document.
            if (!s_out.Contains(Host.EVALUATION) || doc.Objects.Count != 1 || doc.Layers.Count != 1)
                v_refused.Add(s_name);
        }
        Assert.Empty(v_refused);
    }

    [Fact]
    public void FullscreenNoTitleMax_hides_title_grid_and_axes_and_asks_for_Fullscreen()
    {
        string s_out = Host.Run("FullscreenNoTitleMax", out var doc);
        var view = doc.Views.ActiveView;
        Assert.True(view.Maximized);
        Assert.False(view.TitleVisible);
        Assert.False(view.ActiveViewport.ConstructionGridVisible);
        Assert.False(view.ActiveViewport.ConstructionAxesVisible);
        Assert.False(view.ActiveViewport.WorldAxesVisible);
        Assert.Contains("Fullscreen", s_out);
    }

    [Theory]
    [InlineData("galvaVexHelp", "https://www.plugin-docs.example/help_en/index.html")]
    [InlineData("selvaNixHome", "https://www.plugin-docs.example")]
    public void Web_commands_print_the_address_where_no_browser_opens(string s_command, string s_url)
    {
        string s_out = Host.Run(s_command, out _);
        Assert.Contains(s_url, s_out);
    }
}
