/*
 * Tests the Randomize, TransformObjects and VolumeOverlapped windows directly on the headless
 * platform, reaching their private controls through Field and adding boxes through AddBox, both
 * from SolidTransformTests. Settings are written to galvaVex.ini before a window is built, because
 * the window reads them when it is constructed; some tests read them again afterwards to see what
 * the window saved. Buttons are pressed by their caption, and geometry is checked through tight
 * bounding boxes within 1e-6. VolumeOverlapped's Calculate waits for the form's running token to
 * clear before any result is checked.
 */
using System.Reflection;
using System.Threading;
using Eto.Forms;
using galvaVex.SolidCommands;
using galvaVex.TransformCommands;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using static galvaVex.Tests.SolidTransformTests;
using UTL = ZensaVan.Utilities.UTL;

namespace galvaVex.Tests;

/// <summary>
/// The Randomize, TransformObjects and VolumeOverlapped windows' own rules on the headless platform:
/// what they read back from the settings, the ranges they draw from, the moves they make and take
/// back, and the values they hand back.
/// </summary>
public class SolidTransformDialogTests
{
    static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

    /// <summary>
    /// Every test starts here: the plug-ins are loaded, Eto's headless platform is running, and a
    /// new document holds the objects.
    /// </summary>
    static RhinoDoc Start()
    {
        Host.Start();
        Eto.Headless.HeadlessPlatform.Start();
        return RhinoDoc.Create(null);
    }

    static BoundingBox BoxOf(RhinoDoc doc, Guid id) => doc.Objects.FindId(id).Geometry.GetBoundingBox(true);

    /// <summary>
    /// Presses the first button whose caption matches exactly; if none matches, First throws.
    /// </summary>
    static void Click(Container window, string text) => window.Children.OfType<Button>().First(b => b.Text == text).PerformClick();

    /// <summary>
    /// Points are compared by distance within 1e-6, and both appear in the failure message.
    /// </summary>
    static void Near(Point3d expected, Point3d actual) => Assert.True(expected.DistanceTo(actual) < 1e-6, $"expected {expected}, got {actual}");

    // ---------------------------------------------------------------- Randomize

    static RandomizeDialog Randomize(RhinoDoc doc, params Guid[] ids)
        => new RandomizeDialog(doc, ids.Select(id => doc.Objects.FindId(id)).ToList(), 3);

    /// <summary>
    /// Writes each pair under the randomize section and chooses the overload by boxed type: bool
    /// and int are stored as they are, and anything else is unboxed as double. That is why spreads
    /// below are written as 3.0 or 0.0, since 3 or 0 would be stored as an int.
    /// </summary>
    static void Save(params (string key, object value)[] settings)
    {
        foreach (var (key, value) in settings)
        {
            if (value is bool b) UTL.SaveSetting(IniPath, "randomize", key, b);
            else if (value is int n) UTL.SaveSetting(IniPath, "randomize", key, n);
            else UTL.SaveSetting(IniPath, "randomize", key, (double)value);
        }
    }

    [Fact]
    public void Randomize_reads_its_mode_and_clamped_colour_ranges_back_and_enables_only_that_mode()
    {
        var doc = Start();
        // radio2 and radio3 are both true, so the dialog must pick one mode. colorr1 at 300 and
        // colorg0 at -5 lie outside the channel range and come back clamped to 255 and 0.
        Save(("radio2", true), ("radio3", true), ("colorr1", 300), ("colorg0", -5), ("t_sync", true), ("s_uniform", true));
        var dialog = Randomize(doc, doc.Objects.AddPoint(Point3d.Origin));
        NumericStepper S(string name) => Field<NumericStepper>(dialog, name);

        // Points wins over Colour when both were saved, and only its row is live.
        Assert.Equal((false, true, false), (Field<RadioButton>(dialog, "_whole").Checked, Field<RadioButton>(dialog, "_points").Checked, Field<RadioButton>(dialog, "_colour").Checked));
        // In points mode only the jitter steppers are live; the move and colour steppers are off.
        Assert.Equal((true, false, false), (S("_jitterX").Enabled, S("_moveX").Enabled, S("_redLow").Enabled));
        Assert.Equal((255.0, 0.0), (S("_redHigh").Value, S("_greenLow").Value));

        Field<RadioButton>(dialog, "_whole").Checked = true;
        // Checking Whole clears Points and swaps which rows are live.
        Assert.Equal((false, true, false), (Field<RadioButton>(dialog, "_points").Checked, S("_moveX").Enabled, S("_jitterX").Enabled));
        // Uniform scaling leaves only the X range of the scale live.
        Assert.Equal((true, false, false), (S("_sizeLowX").Enabled, S("_sizeLowY").Enabled, S("_sizeHighZ").Enabled));

        // The step list sets the increment of every stepper but the colour channels.
        Assert.Equal(0.1, S("_moveX").Increment);
        // Index 3 gives turn and jitter an increment of 10, while the blue channel keeps 1.
        Field<DropDown>(dialog, "_step").SelectedIndex = 3;
        Assert.Equal((10.0, 10.0, 1.0), (S("_turnZ").Increment, S("_jitterY").Increment, S("_blueHigh").Increment));

        // With X=Y=Z on, X drives Y and Z; Y does not drive X.
        S("_moveX").Value = 7;
        // t_sync, saved as true, turns X=Y=Z on for moves, so a new X value is copied to Y and Z.
        Assert.Equal((7.0, 7.0), (S("_moveY").Value, S("_moveZ").Value));
        S("_moveY").Value = 2;
        Assert.Equal(7.0, S("_moveX").Value);
        // Ticking X=Y=Z copies at once.
        S("_turnX").Value = 30;
        Field<CheckBox>(dialog, "_turnSame").Checked = true;
        Assert.Equal(30.0, S("_turnZ").Value);
    }

    [Fact]
    public void Randomize_moves_within_the_spread_scales_about_the_centre_and_Reset_and_Cancel_put_back()
    {
        var doc = Start();
        // Only translation is on, with a spread of 3 along X alone; scaling is set here to exactly
        // 2 for use later in the test.
        Save(("radio2", false), ("radio3", false), ("translation", true), ("rotate", false), ("scale", false), ("t_sync", false),
            ("transx", 3.0), ("transy", 0.0), ("transz", 0.0), ("s_uniform", true), ("scalex0", 2.0), ("scalex1", 2.0));
        // Twenty boxes, with box i starting at x = 10i, so each shift is read as the box's minimum
        // less that start.
        var ids = Enumerable.Range(0, 20).Select(i => AddBox(doc, new Point3d(i * 10, 0, 0), new Point3d(i * 10 + 2, 2, 2))).ToArray();
        var dialog = Randomize(doc, ids);

        Click(dialog, "Apply");
        var shifts = ids.Select((id, i) => BoxOf(doc, id).Min - new Point3d(i * 10, 0, 0)).ToList();
        // Every shift lies in [-3, 3) on X and is zero on Y and Z. More than ten distinct values
        // among twenty shows that each box draws its own shift.
        Assert.All(shifts, v => Assert.True(v.X >= -3 && v.X < 3 && v.Y == 0 && v.Z == 0, v.ToString()));
        Assert.True(shifts.Select(v => v.X).Distinct().Count() > 10);

        Click(dialog, "Reset");
        // Reset returns box 3 to its start at x = 30.
        Near(new Point3d(30, 0, 0), BoxOf(doc, ids[3]).Min);

        // Scaling alone, uniform from a range of exactly 2: each box doubles about its own centre.
        Field<CheckBox>(dialog, "_moveOn").Checked = false;
        Field<CheckBox>(dialog, "_sizeOn").Checked = true;
        Field<NumericStepper>(dialog, "_sizeLowY").Value = 5;
        Click(dialog, "Apply");
        // Box 3 spans (30,0,0)-(32,2,2) with centre (31,1,1); doubling about that centre gives
        // (29,-1,-1)-(33,3,3). The Y value of 5 set above has no effect because uniform scaling
        // uses only the X range.
        Near(new Point3d(29, -1, -1), BoxOf(doc, ids[3]).Min);
        Near(new Point3d(33, 3, 3), BoxOf(doc, ids[3]).Max);

        Click(dialog, "Cancel");
        Assert.False(dialog.Result);
        // Cancel takes back the scaling, so the maximum returns to (32,2,2).
        Near(new Point3d(32, 2, 2), BoxOf(doc, ids[3]).Max);
        // The move box unticked during the session is saved as false even though the dialog was
        // cancelled.
        Assert.False(UTL.GetSetting(IniPath, "randomize", "translation", true));
    }

    [Fact]
    public void Randomize_paints_each_object_within_the_channel_ranges_and_Cancel_restores_its_colour_source()
    {
        var doc = Start();
        // Red 10..10 pins that channel and green spans the full range. Blue is saved with high
        // below low, yet every result still lands in 100..200.
        Save(("radio2", false), ("radio3", true), ("colorr0", 10), ("colorr1", 10), ("colorg0", 0), ("colorg1", 255),
            ("colorb0", 200), ("colorb1", 100), ("col_sync", false));
        var ids = Enumerable.Range(0, 10).Select(i => doc.Objects.AddPoint(new Point3d(i, 0, 0))).ToArray();
        var source = doc.Objects.FindId(ids[0]).Attributes.ColorSource;
        var dialog = Randomize(doc, ids);

        Click(dialog, "Apply");
        var painted = ids.Select(id => doc.Objects.FindId(id).Attributes).ToList();
        Assert.All(painted, a => Assert.Equal(ObjectColorSource.ColorFromObject, a.ColorSource));
        Assert.All(painted, a => Assert.True(a.ObjectColor.R == 10 && a.ObjectColor.B >= 100 && a.ObjectColor.B <= 200, a.ObjectColor.ToString()));
        // Green drawn from 0..255 over ten points gives more than three distinct values.
        Assert.True(painted.Select(a => a.ObjectColor.G).Distinct().Count() > 3);

        Click(dialog, "Cancel");
        Assert.False(dialog.Result);
        // Cancel restores the colour source each point had before painting.
        Assert.All(ids, id => Assert.Equal(source, doc.Objects.FindId(id).Attributes.ColorSource));

        // The next dialog opens in colour mode again; OK keeps the paint.
        var again = Randomize(doc, ids);
        // radio3 is still saved as true, so the next dialog opens in colour mode.
        Assert.True(Field<RadioButton>(again, "_colour").Checked);
        Click(again, "Apply");
        Click(again, "OK");
        Assert.True(again.Result);
        Assert.Equal(ObjectColorSource.ColorFromObject, doc.Objects.FindId(ids[0]).Attributes.ColorSource);
    }

    [Fact]
    public void Randomize_in_points_mode_shakes_each_vertex_within_the_point_spread()
    {
        var doc = Start();
        // Points mode with a vertex spread of 1, on X only.
        Save(("radio2", true), ("radio3", false), ("cp_sync", false), ("cptransx", 1.0), ("cptransy", 0.0), ("cptransz", 0.0));
        Guid id = AddBox(doc, new Point3d(0, 0, 0), new Point3d(2, 2, 2));
        // AddBox's object is read back as a mesh, so its vertices are the points being shaken.
        Point3d[] Vertices() => ((Mesh)doc.Objects.FindId(id).Geometry).Vertices.ToPoint3dArray();
        Point3d[] home = Vertices();
        var dialog = Randomize(doc, id);

        Click(dialog, "Apply");
        var moves = Vertices().Zip(home, (now, was) => now - was).ToList();
        Assert.All(moves, v => Assert.True(Math.Abs(v.X) <= 1 && v.Y == 0 && v.Z == 0, v.ToString()));
        // More than half the vertices get distinct X shifts, so each vertex draws its own.
        Assert.True(moves.Select(v => v.X).Distinct().Count() > home.Length / 2);

        Click(dialog, "Reset");
        // Reset puts every vertex back exactly, not merely within tolerance.
        Assert.Equal(home, Vertices());
    }

    // ---------------------------------------------------------------- TransformObjects

    [Fact]
    public void TransformObjects_steppers_move_by_the_change_turn_about_the_first_centre_and_undo_redo_reset()
    {
        var doc = Start();
        Guid id = doc.Objects.AddLine(new Point3d(0, 0, 0), new Point3d(2, 0, 0));
        var dialog = new TransformObjectsDialog(doc, new List<Guid> { id });
        NumericStepper S(string name) => Field<NumericStepper>(dialog, name);
        Line Now() => new Line(((Curve)doc.Objects.FindId(id).Geometry).PointAtStart, ((Curve)doc.Objects.FindId(id).Geometry).PointAtEnd);

        S("_moveX").Value = 0.5;
        // Steppers move by the change: 0.5 and then 2 is a move of 0.5 followed by 1.5, so the
        // line now starts at x = 2.
        S("_moveX").Value = 2;
        Near(new Point3d(2, 0, 0), Now().From);
        S("_turnZ").Value = 90;
        // about the centre of the first selection, (1, 0, 0)
        Near(new Point3d(1, 1, 0), Now().From);
        // The turn is about the line's centre when the dialog opened, not its current centre
        // (3,0,0). Its ends lie 1 and 3 from (1,0,0), so a quarter turn about Z puts them at
        // (1,1,0) and (1,3,0).
        Near(new Point3d(1, 3, 0), Now().To);

        // The two undos take back the turn and then the 1.5 step, and restore the steppers along
        // with the geometry.
        Click(dialog, "Undo");
        Click(dialog, "Undo");
        Near(new Point3d(0.5, 0, 0), Now().From);
        Assert.Equal((0.5, 0.0), (S("_moveX").Value, S("_turnZ").Value));
        // Redo reapplies only the move to 2; the turn is still waiting to be redone.
        Click(dialog, "Redo");
        Near(new Point3d(2, 0, 0), Now().From);
        Assert.Equal(2.0, S("_moveX").Value);

        // A new move after an undo drops what could be redone.
        S("_moveY").Value = 1;
        // This Redo changes nothing because the new move dropped the turn.
        Click(dialog, "Redo");
        Near(new Point3d(2, 1, 0), Now().From);

        // Reset returns the line to where it was when the dialog opened and zeroes the steppers,
        // so the next value of 1 is a move of 1 from the start.
        Click(dialog, "Reset");
        Near(new Point3d(0, 0, 0), Now().From);
        Near(new Point3d(2, 0, 0), Now().To);
        Assert.Equal((0.0, 0.0), (S("_moveX").Value, S("_moveY").Value));
        S("_moveX").Value = 1;
        Near(new Point3d(1, 0, 0), Now().From);
        Click(dialog, "OK");
        Assert.True(dialog.Result);
    }

    [Fact]
    public void TransformObjects_mirror_and_clipping_previews_follow_the_objects_and_go_on_close()
    {
        var doc = Start();
        Guid id = doc.Objects.AddLine(new Point3d(1, 0, 1), new Point3d(1, 0, 3));
        var dialog = new TransformObjectsDialog(doc, new List<Guid> { id });
        List<RhinoObject> Others() => doc.Objects.Where(o => o.Id != id).ToList();

        // The previews are checked inside Shown, while ShowModal is running, and the window is
        // closed from there with Cancel.
        dialog.Shown += delegate
        {
            // The mirror plane starts as YZ through the world origin.
            Field<CheckBox>(dialog, "_mirrorOn").Checked = true;
            var copy = Others().Single();
            Near(new Point3d(-1, 0, 1), copy.Geometry.GetBoundingBox(true).Min);
            // The mirror copy is the only other object, and it takes its red (R 255, G 0) from its
            // own object colour.
            Assert.Equal((ObjectColorSource.ColorFromObject, 255, 0), (copy.Attributes.ColorSource, (int)copy.Attributes.ObjectColor.R, (int)copy.Attributes.ObjectColor.G));
            // Moving the line up by 1 moves the copy with it.
            Field<NumericStepper>(dialog, "_moveZ").Value = 1;
            Near(new Point3d(-1, 0, 2), Others().Single().Geometry.GetBoundingBox(true).Min);

            Field<CheckBox>(dialog, "_mirrorOn").Checked = false;
            // Unticking mirror deletes its copy.
            Assert.Empty(Others());
            // The clipping plane starts halfway through the objects, facing down, and the slider spans their depth.
            Field<CheckBox>(dialog, "_clipOn").Checked = true;
            var clip = Others().Single();
            Assert.True(((Surface)clip.Geometry).TryGetPlane(out Plane plane));
            // After the move of 1 the line spans z 2..4, so the plane sits at its middle, 3, with
            // its normal along -Z.
            Assert.Equal((3.0, -1.0), (plane.Origin.Z, plane.ZAxis.Z));
            // A slider value of 250 moves the clipping plane to z 2.5.
            Field<Slider>(dialog, "_depth").Value = 250;
            ((Surface)Others().Single().Geometry).TryGetPlane(out plane);
            Assert.Equal(2.5, plane.Origin.Z, 9);
            Field<CheckBox>(dialog, "_mirrorOn").Checked = true;
            // Both previews can be shown at the same time.
            Assert.Equal(2, Others().Count);
            Click(dialog, "Cancel");
        };
        dialog.ShowModal();

        // Cancel removed both previews and took back the move, leaving the line at (1,0,1).
        Assert.False(dialog.Result);
        Assert.Empty(Others());
        Near(new Point3d(1, 0, 1), BoxOf(doc, id).Min);
    }

    // ---------------------------------------------------------------- VolumeOverlapped

    static OverlapVolumeForm Overlap(RhinoDoc doc, bool weigh, params Guid[] ids)
        => (OverlapVolumeForm)Activator.CreateInstance(typeof(OverlapVolumeForm), BindingFlags.NonPublic | BindingFlags.Instance, null,
            new object[] { doc, ids.Select(id => doc.Objects.FindId(id)).ToList(), "Overlapped volume", weigh }, null);

    /// <summary>
    /// The second column of each row, in the order the form keeps its rows.
    /// </summary>
    static string[] Values(OverlapVolumeForm form) => Field<List<string[]>>(form, "_rows").Select(r => r[1]).ToArray();

    static void Calculate(OverlapVolumeForm form)
    {
        Click(form, "Calculate");
        // Polls every 50 ms, up to 200 times or about ten seconds, until the form clears its
        // running token; the assert below fails the test if it never clears.
        for (int i = 0; i < 200 && Field<CancellationTokenSource>(form, "_running") != null; i++) Thread.Sleep(50);
        Assert.Null(Field<CancellationTokenSource>(form, "_running"));
    }

    [Fact]
    public void VolumeOverlapped_counts_shared_volume_once_copies_its_rows_and_marks_a_changed_step_stale()
    {
        var doc = Start();
        Guid a = AddBox(doc, new Point3d(0, 0, 0), new Point3d(2, 2, 2));
        Guid b = AddBox(doc, new Point3d(1, 0, 0), new Point3d(3, 2, 2));
        var form = Overlap(doc, false, a, b);
        var step = Field<NumericStepper>(form, "_step");
        // The boxes span 0..2 and 1..3 on X and share a 1x2x2 block; a step of 0.5 slices their
        // height of 2 into 4 layers.
        step.Value = 0.5;

        Assert.Equal("4 layers", Field<Label>(form, "_layers").Text);
        // Before a run the rows show the object count, 2, and placeholders, and copy stays off
        // because there is nothing to copy.
        Assert.Equal(new[] { "2", "-", "-", "-" }, Values(form));
        Assert.False(Field<Button>(form, "_copy").Enabled);

        Calculate(form);
        // 8 + 8 less the shared 4 gives 12, so the shared part is counted once.
        Assert.Equal(new[] { "2", "0.5", "Normal", "12" }, Values(form));
        Assert.True(Field<Button>(form, "_copy").Enabled);
        Field<Button>(form, "_copy").PerformClick();
        Assert.Contains("Volume,12,", Clipboard.Instance.Text);

        // A step of 0.25 gives 8 layers and marks the result stale, which disables the table;
        // going back to 0.5, the step of the last result, enables it again.
        step.Value = 0.25;
        Assert.Equal("8 layers", Field<Label>(form, "_layers").Text);
        Assert.Equal((true, false), (Field<Label>(form, "_status").Text.Contains("changed"), Field<TableLayout>(form, "_table").Enabled));
        step.Value = 0.5;
        Assert.True(Field<TableLayout>(form, "_table").Enabled);

        // After the form is shown and closed, SavedStep returns the last step set, 0.3.
        form.Show();
        step.Value = 0.3;
        form.Close();
        Assert.Equal(0.3, galvaVex.Utilities.OverlapVolume.SavedStep(), 9);
    }

    [Fact]
    public void VolumeOverlapped_keeps_a_layer_whose_middle_meets_a_ring_of_mesh_vertices()
    {
        var doc = Start();
        // Side rings at z 0.25 and 0.75, the very middles of the two 0.5 layers.
        Guid a = doc.Objects.AddMesh(Mesh.CreateFromBox(new Box(new BoundingBox(new Point3d(0, 0, 0), new Point3d(2, 2, 1))), 1, 1, 4));
        var form = Overlap(doc, false, a);
        Field<NumericStepper>(form, "_step").Value = 0.5;

        Calculate(form);
        // The volume is 2 x 2 x 1 = 4, so neither layer is lost at the vertex rings.
        Assert.Equal("4", Values(form)[3]);
    }

    [Fact]
    public void VolumeOverlapped_reports_no_mesh_and_keeps_its_table_empty_when_nothing_meshes()
    {
        var doc = Start();
        // For these Brep boxes the form gets no mesh and reports that in its status.
        Guid a = doc.Objects.AddBrep(new Box(new BoundingBox(new Point3d(0, 0, 0), new Point3d(2, 2, 2))).ToBrep());
        Guid b = doc.Objects.AddBrep(new Box(new BoundingBox(new Point3d(1, 0, 0), new Point3d(3, 2, 2))).ToBrep());
        var form = Overlap(doc, false, a, b);

        Calculate(form);
        Assert.Equal("Could not mesh the selected objects.", Field<Label>(form, "_status").Text);
        Assert.Equal(new[] { "2", "-", "-", "-" }, Values(form));
        // After the failed run the button reads Calculate again, the step can be edited and copy
        // stays off.
        Assert.Equal(("Calculate", true, false), (Field<Button>(form, "_calculate").Text, Field<NumericStepper>(form, "_step").Enabled, Field<Button>(form, "_copy").Enabled));
    }

    [Fact]
    public void VolumeOverlapped_weighs_in_grams_or_kilograms_from_a_custom_or_library_density()
    {
        var doc = Start();
        // In centimetres the boxes have a 10 x 10 base and span z 0..10 and 5..15; they overlap by
        // 500, giving 1000 + 1000 - 500 = 1500 cc.
        doc.ModelUnitSystem = UnitSystem.Centimeters;
        UTL.SaveSetting(IniPath, "weightdensity", "fromlibrary", false);
        UTL.SaveSetting(IniPath, "weightdensity", "customvalue", 2.5);
        Guid a = AddBox(doc, new Point3d(0, 0, 0), new Point3d(10, 10, 10));
        Guid b = AddBox(doc, new Point3d(0, 0, 5), new Point3d(10, 10, 15));
        var form = Overlap(doc, true, a, b);
        var density = Field<DropDown>(form, "_density");
        var custom = Field<NumericStepper>(form, "_densityValue");
        Field<NumericStepper>(form, "_step").Value = 1;

        Assert.Equal((true, 2.5), (custom.Enabled, custom.Value));
        // The custom density is the last entry in the list.
        Assert.Equal(density.Items.Count - 1, density.SelectedIndex);
        Calculate(form);
        // 1500 cc at 2.5 g/cc
        Assert.Equal(new[] { "1500", "2.5", "3.75" }, Values(form)[4..]);
        // 1500 cc at 2.5 g/cc is 3750 g, which is shown as 3.75 in Kg.
        Assert.Equal("Kg", Field<List<string[]>>(form, "_rows").Last()[2]);
        custom.Value = 0.5;
        // At 0.5 g/cc the weight is 750, less than a kilogram, so it is shown in g.
        Assert.Equal(("750", "g"), (Values(form)[6], Field<List<string[]>>(form, "_rows").Last()[2]));

        // A library entry fixes the density and locks the stepper.
        density.SelectedIndex = 0;
        Assert.False(custom.Enabled);
        // Choosing entry 0 loads its library density into the stepper.
        Assert.Equal(galvaVex.Utilities.DensityLibrary.Load()[0].Density, custom.Value);
        form.Show();
        form.Close();
        // Closing saves the library choice and its name; the list entry's text starts with that
        // name followed by " (".
        Assert.True(UTL.GetSetting(IniPath, "weightdensity", "fromlibrary", false));
        Assert.StartsWith(UTL.GetSetting(IniPath, "weightdensity", "comboselect", "?") + " (", density.Items[0].Text);
    }
}
