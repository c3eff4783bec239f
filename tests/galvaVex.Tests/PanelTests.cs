/*
 * Tests the rendering panel command, the align panel's private click handlers and the lighting
 * section's sliders, each against a fresh headless document. Lines builds selected horizontal
 * lines, Click reaches a handler by reflection after optionally choosing a distribute mode, and
 * Box reads each result back as a tight bounding box. Each alignment click measures the selection
 * as the previous click left it, so the asserts within a test build on one another.
 */
using Align = galvaVex.AlignPanel.AlignPanel;
using galvaVex.RenderingPanelPlugin;
using Rhino;
using Rhino.Geometry;
using Rhino.UI;
using Xunit;

namespace galvaVex.Tests;

public class PanelTests
{
    [Fact]
    public void RenderPanel_opens_the_panel_with_its_sections_then_closes_it()
    {
        Host.Run("RenderPanel", out var doc);
        Assert.True(Panels.IsPanelVisible(RenderingPanel.PanelId));
        var v_panel = Assert.IsType<RenderingPanel>(Panels.GetPanel(RenderingPanel.PanelId));
        Assert.NotNull(v_panel.Content);

        // The same command a second time, in the same session, closes the open panel.
        Host.Capture(() => RhinoApp.RunScript("RenderPanel", false));
        Assert.False(Panels.IsPanelVisible(RenderingPanel.PanelId));
    }

    /// <summary>Lines along X, one per (centre, length), all selected, in a fresh document.</summary>
    private static (RhinoDoc, Guid[]) Lines(params (double, double)[] a_lines)
    {
        Host.Start();
        var doc = RhinoDoc.Create(null);
        // Each line is offset by its index in Y and Z so the lines stay apart; (5, 4) at index 1
        // runs from (3, 1, 1) to (7, 1, 1).
        var a_ids = a_lines.Select((v, i) => doc.Objects.AddLine(new Line(new Point3d(v.Item1 - v.Item2 / 2, i, i), new Point3d(v.Item1 + v.Item2 / 2, i, i)))).ToArray();
        foreach (var id in a_ids) doc.Objects.Select(id);
        return (doc, a_ids);
    }

    private static BoundingBox Box(RhinoDoc doc, Guid id) => doc.Objects.FindId(id).Geometry.GetBoundingBox(true);

    /// <summary>
    /// Handlers get a null sender and empty event args; when a distribute key is given, it is
    /// chosen on the private radio list first so the handler sees it.
    /// </summary>
    private static void Click(Align v_panel, string s_handler, string s_distribute = null)
    {
        var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        if (s_distribute != null)
            ((Eto.Forms.RadioButtonList)typeof(Align).GetField("_distributeRbl", flags).GetValue(v_panel)).SelectedKey = s_distribute;
        typeof(Align).GetMethod(s_handler, flags).Invoke(v_panel, new object[] { null, EventArgs.Empty });
    }

    [Fact]
    public void Align_buttons_move_each_object_to_the_left_centre_or_right_of_the_whole_selection()
    {
        // The lines span x -1..1, 3..7 and 11..13. Left aligns every minimum to -1, leaving -1..1,
        // -1..3, -1..1, so Right then aligns every maximum to 3, and Centre puts each centre at 1,
        // the middle of -1..3.
        var (doc, a_ids) = Lines((0, 2), (5, 4), (12, 2));
        var v_panel = new Align(0);
        Click(v_panel, "OnXL_Button_Clicked");
        Assert.All(a_ids, id => Assert.Equal(-1, Box(doc, id).Min.X, 9));
        Click(v_panel, "OnXR_Button_Clicked");
        Assert.All(a_ids, id => Assert.Equal(3, Box(doc, id).Max.X, 9));
        Click(v_panel, "OnXC_Button_Clicked");
        Assert.All(a_ids, id => Assert.Equal(1, Box(doc, id).Center.X, 9));
        // Y and Z are left as they were.
        Assert.Equal(2, Box(doc, a_ids[2]).Min.Y, 9);
    }

    [Fact]
    public void Align_in_the_construction_plane_measures_along_its_axes()
    {
        var (doc, a_ids) = Lines((0, 2), (6, 2));
        var v_viewport = doc.Views.ActiveView.ActiveViewport;
        // This plane's X axis points along world -X, so its leftmost extent is the largest world
        // X, which is 7 on the line spanning 5..7.
        v_viewport.SetConstructionPlane(new Plane(Point3d.Origin, -Vector3d.XAxis, -Vector3d.YAxis));
        var v_panel = new Align(0);
        // Left along the plane's X axis is the largest world X.
        Click(v_panel, "OnXL_Button_Clicked");
        Assert.All(a_ids, id => Assert.Equal(7, Box(doc, id).Max.X, 9));
    }

    [Fact]
    public void Distribute_spaces_centres_or_gaps_evenly_between_the_outer_objects()
    {
        // Centres 0, 3 and 10: the middle centre moves halfway between the outer ones, to 5.
        var (doc, a_ids) = Lines((0, 2), (3, 4), (10, 2));
        var v_panel = new Align(0);
        Click(v_panel, "OnXE_Button_Clicked", "center");
        Assert.Equal(5, Box(doc, a_ids[1]).Center.X, 9);

        (doc, a_ids) = Lines((0, 2), (3, 6), (10, 2));
        v_panel = new Align(0);
        Click(v_panel, "OnXE_Button_Clicked", "gap");
        // Half of 2, a gap, 6, a gap, half of 2 span the 10 between the outer centres: gaps of 1.
        Assert.Equal(2, Box(doc, a_ids[1]).Min.X, 9);
        // The outer objects stay where they were.
        Assert.Equal(0, Box(doc, a_ids[0]).Center.X, 9);
        Assert.Equal(10, Box(doc, a_ids[2]).Center.X, 9);
    }

    [Fact]
    public void Distribute_in_the_construction_plane_moves_along_its_axes()
    {
        // With the plane's X along world -X the order reverses, but the middle still lands halfway
        // between the outer centres 0 and 10.
        var (doc, a_ids) = Lines((0, 2), (3, 4), (10, 2));
        doc.Views.ActiveView.ActiveViewport.SetConstructionPlane(new Plane(Point3d.Origin, -Vector3d.XAxis, -Vector3d.YAxis));
        Click(new Align(0), "OnXE_Button_Clicked", "center");
        Assert.Equal(5, Box(doc, a_ids[1]).Center.X, 9);

        (doc, a_ids) = Lines((0, 2), (3, 6), (10, 2));
        doc.Views.ActiveView.ActiveViewport.SetConstructionPlane(new Plane(Point3d.Origin, -Vector3d.XAxis, -Vector3d.YAxis));
        // In plane X the outer lines span -11..-9 and -1..1; the 8 between them, less the middle's
        // width of 6, leaves gaps of 1, so the middle spans plane -8..-2, which is world 2..8.
        Click(new Align(0), "OnXE_Button_Clicked", "gap");
        Assert.Equal(8, Box(doc, a_ids[1]).Max.X, 9);
    }

    [Fact]
    public void Lighting_section_shows_the_sun_in_slider_units_and_writes_a_user_move_back()
    {
        Host.Start();
        var doc = RhinoDoc.Create(null);
        doc.RenderSettings.Sun.Azimuth = 123.4;
        doc.RenderSettings.Sun.Intensity = 1.5;
        var v_section = new SectionLighting();
        var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        var v_azimuth = (CustomSlider)typeof(SectionLighting).GetField("_azimuthSldr", flags).GetValue(v_section);
        // Azimuth 123.4 shows as 1234 and intensity 1.5 as 150, so the azimuth slider counts
        // tenths and the intensity slider hundredths.
        Assert.Equal(1234, v_azimuth.Value);
        Assert.Equal(150, ((CustomSlider)typeof(SectionLighting).GetField("_sunIntensitySldr", flags).GetValue(v_section)).Value);

        // A move of the slider itself is the user's: tenths of a degree go back to the sun, and the
        // label shows the one decimal of DisplayScale 0.1.
        var v_slider = (Eto.Forms.Slider)typeof(CustomSlider).GetField("_slider", flags).GetValue(v_azimuth);
        v_slider.Value = 900;
        Assert.Equal(90, doc.RenderSettings.Sun.Azimuth, 9);
        // The expected text is formatted with the current culture, as the label's F1 is, so the
        // check also holds where the decimal mark is a comma.
        Assert.Equal(90.0.ToString("F1") + "°", ((Eto.Forms.Label)typeof(CustomSlider).GetField("_valueLbl", flags).GetValue(v_azimuth)).Text);
        // A value set in code is not.
        v_azimuth.Value = 100;
        Assert.Equal(90, doc.RenderSettings.Sun.Azimuth, 9);
    }
}
