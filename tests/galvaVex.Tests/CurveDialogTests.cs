/*
 * Drives the curve commands' dialogs and the match editor by reaching their private controls
 * through reflection, setting values as a user would, and checking the results, events, previews
 * and saved settings that follow. Most tests create a fresh document, and Host.Capture scripts
 * command-line input, with its second argument holding the typed lines. Some checks depend on
 * order within a test. A dialog's answer is read back later as a queued key by NextKey, and
 * settings saved by one dialog are read by the next dialog built in the same test.
 */
using System.Reflection;
using Eto.Forms;
using galvaVex.CurveCommands;
using Rhino;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Xunit;
using static galvaVex.Tests.CurveTests;
using Color = System.Drawing.Color;

namespace galvaVex.Tests;

/// <summary>
/// The curve commands' dialogs on the headless platform and the match editor's own rules.
/// </summary>
public class CurveDialogTests
{
    /// <summary>
    /// xUnit builds a new instance of the class for each test, so the host is started before every
    /// test.
    /// </summary>
    public CurveDialogTests() => Host.Start();

    /// <summary>
    /// GetField returns null for a misspelt name, so a wrong name fails as a NullReferenceException
    /// here rather than as a clear assertion.
    /// </summary>
    static T Get<T>(object o, string s_name)
        => (T)o.GetType().GetField(s_name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    /// <summary>
    /// First throws InvalidOperationException when no button in the dialog's Children has exactly
    /// this text.
    /// </summary>
    static Button ButtonOf(Container dialog, string s_text) => dialog.Children.OfType<Button>().First(b => b.Text == s_text);

    /// <summary>What the command line reads next: Enter (Nothing) when a dialog sent one, else Cancel.</summary>
    static GetResult NextKey()
    {
        var result = GetResult.NoResult;
        // No input is scripted, so the GetPoint sees only what is already queued. AcceptNothing
        // lets a queued bare Enter come back as Nothing instead of as a cancel.
        Host.Capture(() => { var gp = new GetPoint(); gp.AcceptNothing(true); result = gp.Get(); });
        return result;
    }

    /// <summary>
    /// This is the settings file the dialogs store into. The PolylineSplit2Crvs test writes to it
    /// directly to seed stored values.
    /// </summary>
    static string Ini => Path.Combine(ZensaVan.Utilities.UTL.GalvaVexDirectory(), "galvaVex.ini");

    // ---- FairCrvPts ------------------------------------------------------------------------------------------

    [Fact]
    public void FairCrvPtsDialog_fairs_on_open_and_again_on_each_fairing_change_only()
    {
        RhinoDoc.Create(null);
        var five = Cubic((0, 0, 0), (1, 1, 0), (2, 0, 0), (3, 1, 0), (4, 0, 0));
        // KeepStart 1 and KeepEnd 2 hold the points counted in the comment below.
        var dlg = new FairCrvPtsDialog(new List<Curve> { Bumpy(), five },
            new FairChoice { Tolerance = 0.2, Passes = 1, KeepStart = 1, KeepEnd = 2, DeleteInput = false }, true, 0.01, 3);
        var failed = Get<Label>(dlg, "_failed");

        // Fairing runs in the constructor, so Faired is already filled, with one entry per input
        // curve in input order.
        Assert.Equal(2, dlg.Faired.Count);
        // Tangency and Curvature: 2 + 3 points held leave none of the five free
        Assert.Null(dlg.Faired[1]);
        // A failed fairing does not lower the stored keep value.
        Assert.Equal(2, dlg.Choice.KeepEnd);
        Assert.True(failed.Visible);
        Assert.Contains("1 curve(s)", failed.Text);

        // Index 0 of each drop-down gives keep 0, as the tuple below shows, which frees enough of
        // the five points to fair.
        Get<DropDown>(dlg, "_start").SelectedIndex = 0;
        Get<DropDown>(dlg, "_end").SelectedIndex = 0;
        Assert.All(dlg.Faired, c => Assert.NotNull(c));
        Assert.False(failed.Visible);
        // The label shows the largest deviation over all curves, measured against freshly built
        // copies of the inputs.
        double worst = dlg.Faired.Zip(new Curve[] { Bumpy(), five }, (f, s) => CurveFair.Deviation(s, f)).Max();
        Assert.Equal(FairCrvPtsCommand.Number(worst), Get<Label>(dlg, "_deviation").Text);

        var choice = dlg.Choice;
        // Each read of Choice builds a new object, so editing a returned choice does not reach the
        // dialog.
        Assert.NotSame(choice, dlg.Choice);
        Assert.Equal((0.2, 1, 0, 0, false), (choice.Tolerance, choice.Passes, choice.KeepStart, choice.KeepEnd, choice.DeleteInput));

        // the hair switch only redraws; the scale goes to the application settings
        var before = dlg.Faired;
        // The curvature switch leaves the same Faired list in place, so no refairing happens.
        Get<CheckBox>(dlg, "_curvature").Checked = false;
        Assert.Same(before, dlg.Faired);
        Assert.False(dlg.ShowCurvature);
        Assert.False(Get<NumericStepper>(dlg, "_scale").Enabled || Get<NumericStepper>(dlg, "_density").Enabled || Get<ColorPicker>(dlg, "_hair").Enabled);
        // The stepper writes to Rhino's application-wide curvature graph settings even while it is
        // disabled.
        Get<NumericStepper>(dlg, "_scale").Value = 7;
        Assert.Equal(7, Rhino.ApplicationSettings.CurvatureGraphSettings.HairScale);

        // Passes is a fairing setting, so changing it replaces Faired with a new list.
        Get<NumericStepper>(dlg, "_passes").Value = 3;
        Assert.NotSame(before, dlg.Faired);
        Assert.Equal(3, dlg.Choice.Passes);
    }

    // ---- MatchDialog -----------------------------------------------------------------------------------------

    [Fact]
    public void MatchDialog_clamps_the_stored_choice_and_tells_shape_changes_from_display_changes()
    {
        // Level 7 is clamped to 3, Keep -5 to -1 and IsoMode 9 to 3. With Refine off, the refine
        // distance stepper is disabled.
        var dlg = new MatchDialog(false, new MatchChoice { Level = 7, Keep = -5, IsoMode = 9, Average = true, Refine = false }, false);
        Assert.Equal(3, dlg.Level);
        Assert.Equal(-1, dlg.Keep);
        Assert.Equal(3, dlg.Choice.IsoMode);
        Assert.False(Get<NumericStepper>(dlg, "_refineDistance").Enabled);
        Assert.False(Get<NumericStepper>(dlg, "_scale").Enabled);

        // These three counters keep shape changes (Changed), display-only changes (Redraw) and the
        // reset button apart.
        int changed = 0, redraw = 0, resets = 0;
        dlg.Changed += delegate { changed++; };
        dlg.Redraw += delegate { redraw++; };
        dlg.ResetHandles += delegate { resets++; };

        var match = Get<RadioButton[]>(dlg, "_match");
        // The radios are exclusive, so selecting index 1 clears index 3, which the clamped level
        // had selected.
        match[1].Checked = true;
        Assert.Equal((1, 1), (changed, dlg.Level));
        Assert.False(match[3].Checked);
        // Index 2 of the other-end radios sets Keep to 1 and counts as the second shape change.
        Get<RadioButton[]>(dlg, "_other")[2].Checked = true;
        Assert.Equal((2, 1), (changed, dlg.Keep));

        // The curvature graph is display-only: it raises Redraw but not Changed, and it enables
        // the scale.
        Get<CheckBox>(dlg, "_curvature").Checked = true;
        Assert.Equal((2, 1), (changed, redraw));
        Assert.True(dlg.ShowCurvature);
        Assert.True(Get<NumericStepper>(dlg, "_scale").Enabled);

        // Refine counts as a shape change and enables the refine angle.
        Get<CheckBox>(dlg, "_refine").Checked = true;
        Assert.Equal(3, changed);
        Assert.True(Get<NumericStepper>(dlg, "_refineAngle").Enabled);
        Assert.True(dlg.Choice.Refine);

        // CanAverage only disables the checkbox; the stored Average stays true.
        dlg.CanAverage = false;
        Assert.False(Get<CheckBox>(dlg, "_average").Enabled);
        Assert.True(dlg.Choice.Average);

        // Reset raises ResetHandles once and leaves Changed at 3.
        ButtonOf(dlg, "Reset handles").PerformClick();
        Assert.Equal((1, 3), (resets, changed));
    }

    [Fact]
    public void MatchDialog_answers_once_with_one_Enter_and_Finish_closes_without_answer()
    {
        var ok = new MatchDialog(false, new MatchChoice(), true);
        ok.Show();
        // OK sets Answer and queues one Enter. The later Close leaves Answer true, and the second
        // read gets Cancel, which shows that only one Enter was sent.
        ButtonOf(ok, "OK").PerformClick();
        Assert.True(ok.Answer);
        ok.Close();
        Assert.True(ok.Answer);
        Assert.Equal(GetResult.Nothing, NextKey());
        Assert.Equal(GetResult.Cancel, NextKey());

        // Closing the window on this dialog answers false but still queues an Enter.
        var closed = new MatchDialog(true, new MatchChoice(), true);
        closed.Show();
        closed.Close();
        Assert.False(closed.Answer);
        Assert.Equal(GetResult.Nothing, NextKey());

        var finished = new MatchDialog(false, new MatchChoice(), true);
        finished.Show();
        // Finish closes with a null Answer and queues nothing, so the next read cancels.
        finished.Finish();
        Assert.Null(finished.Answer);
        Assert.Equal(GetResult.Cancel, NextKey());
    }

    // ---- MatchEditor -----------------------------------------------------------------------------------------

    [Fact]
    public void MatchEditor_picks_a_pen_hue_away_from_the_curves_colours()
    {
        using var editor = new MatchEditor();
        Color Pen() => Get<Color>(editor, "m_color");

        // The pen colour and the conduit's material tint are both set in the same AvoidColors
        // call.
        editor.AvoidColors(Color.Blue);
        Assert.Equal(Color.FromArgb(200, 0, 160), Pen());
        var tint = Get<Rhino.Display.DisplayMaterial>(Get<object>(editor, "m_conduit"), "Material").Diffuse;
        Assert.Equal(Color.FromArgb(238, 178, 226), tint);

        editor.AvoidColors(Color.Blue, Color.Magenta);
        Assert.Equal(Color.FromArgb(0, 150, 60), Pen());
        editor.AvoidColors(Color.Blue, Color.Magenta, Color.Green, Color.Orange);
        Assert.Equal(Color.FromArgb(0, 90, 220), Pen());
        // greys and dark colours have no hue to clash with
        editor.AvoidColors(Color.Magenta);
        // Each call is judged on its own colours. Here the grey and the dark colour leave the pen
        // at the same colour as in the four-colour case.
        editor.AvoidColors(Color.Gray, Color.FromArgb(20, 0, 40));
        Assert.Equal(Color.FromArgb(0, 90, 220), Pen());
    }

    /// <summary>
    /// Both shape callbacks rebuild through CurveTests.Shape on their own work curve. Sections
    /// hands back the geometry itself as the single section.
    /// </summary>
    static MatchEditor Editor(NurbsCurve work, NurbsCurve partnerWork)
        => new MatchEditor
        {
            Shape = s => Shape(work, s),
            PartnerShape = s => Shape(partnerWork, s),
            Sections = g => new[] { (Curve)g },
        };

    [Fact]
    public void MatchEditor_drags_along_the_slide_carries_the_partner_and_restores_on_cancel()
    {
        var doc = RhinoDoc.Create(null);
        var work = Source();
        var shift = Transform.Translation(0, 4, 0);
        var other = Source();
        other.Transform(shift);
        var otherTarget = Target();
        otherTarget.Transform(shift);
        var main = Match(work, Target(), 2, 0);
        // The partner is the same source and target shifted 4 along Y, matched at the same level 2
        // and keep 0.
        var partner = Match(other, otherTarget, 2, 0);
        using var editor = Editor(work, other);
        // Loading with a partner makes PartnerCurrent available as a NurbsCurve.
        editor.Load(main, 0, null, partner);
        Assert.IsType<NurbsCurve>(editor.PartnerCurrent);

        var h1 = main.Handle(0, 1);
        var p1 = partner.Handle(0, 1);
        var slide = main.Slide(0);
        // The cross product with Z gives a direction in the XY plane at right angles to the slide,
        // used to push the drag off the slide.
        var across = Vector3d.CrossProduct(slide, Vector3d.ZAxis);
        across.Unitize();

        // Esc: both matches as they were, the grip not held
        Host.Capture(() => editor.Drag(doc, 1, "drag"), "Escape\n");
        // After Escape, both matches keep AutoAlpha and the handle is back where it started.
        Assert.True(main.AutoAlpha && partner.AutoAlpha);
        Near(h1, main.Handle(0, 1), 1e-9);

        // The typed point lies 2 slides along and 3 units across.
        var to = h1 + 2 * slide + 3 * across;
        Host.Capture(() => editor.Drag(doc, 1, "drag"), $"{to.X},{to.Y},{to.Z}\n");
        // Only the along-slide part of the drag is kept. The partner's handle moves the same 2
        // steps along its own slide.
        Near(h1 + 2 * slide, main.Handle(0, 1), 1e-9);
        Near(p1 + 2 * partner.Slide(0), partner.Handle(0, 1), 1e-9);
        // A manual drag switches AutoAlpha off on both matches.
        Assert.False(main.AutoAlpha || partner.AutoAlpha);
        // Current is rebuilt so that its control point 1 sits on the dragged handle.
        Near(main.Handle(0, 1), ((NurbsCurve)editor.Current).Points[1].Location, 1e-9);

        editor.ResetHandles();
        Assert.True(main.AutoAlpha && partner.AutoAlpha);
        Near(h1, main.Handle(0, 1), 1e-9);

        // a grip is hit within 12 pixels of its projection; partner grips carry codes 5 and up
        var viewport = doc.Views.ActiveView.ActiveViewport;
        // Zooming to the end handles keeps every handle on screen, so its pixel can be hit.
        viewport.ZoomBoundingBox(new BoundingBox(new[] { main.Handle(0, 0), main.Handle(0, 3), partner.Handle(0, 0), partner.Handle(0, 3) }));
        System.Drawing.Point Pixel(Point3d p) { var c = viewport.WorldToClient(p); return new System.Drawing.Point((int)Math.Round(c.X), (int)Math.Round(c.Y)); }
        Assert.Equal(2, editor.Hit(viewport, Pixel(main.Handle(0, 2))));
        // The same handle index on the partner answers 6, not 2.
        Assert.Equal(6, editor.Hit(viewport, Pixel(partner.Handle(0, 2))));
        // A point far off screen and a missing viewport both answer -1.
        Assert.Equal(-1, editor.Hit(viewport, new System.Drawing.Point(-5000, -5000)));
        Assert.Equal(-1, editor.Hit(null, Pixel(main.Handle(0, 2))));
    }

    [Fact]
    public void MatchEditor_loops_until_the_dialog_answers_or_the_prompt_ends_and_scripted_options_reload()
    {
        var doc = RhinoDoc.Create(null);
        var work = Source();
        var main = Match(work, Target(), 1, 0);
        using var editor = Editor(work, work);
        editor.Load(main, 0, new Curve[] { Target() });

        var dlg = new MatchDialog(false, new MatchChoice(), true);
        dlg.Show();
        var rc = Rhino.Commands.Result.Nothing;
        // A scripted Enter ends the loop with Success, and Escape ends it with Cancel.
        Host.Capture(() => rc = editor.Run(doc, dlg, "adjust", "drag"), "\n");
        Assert.Equal(Rhino.Commands.Result.Success, rc);
        Host.Capture(() => rc = editor.Run(doc, dlg, "adjust", "drag"), "Escape\n");
        Assert.Equal(Rhino.Commands.Result.Cancel, rc);
        ButtonOf(dlg, "Cancel").PerformClick();
        // The dialog has already answered Cancel, so Run returns Cancel with no input at all.
        Host.Capture(() => rc = editor.Run(doc, dlg, "adjust", "drag"), "");
        Assert.Equal(Rhino.Commands.Result.Cancel, rc);
        // Draining the queued Enter keeps it from reaching the scripted run below.
        NextKey(); // the Enter the answer sent

        var choice = new MatchChoice { Level = 1, Keep = 0 };
        int reloads = 0;
        // Holding handle 3 first means the scripted ResetHandles shows up as AutoAlpha being true
        // at the end.
        main.Hold(3);
        // The empty last line ends the run. Average is not offered in this run, so it is reported
        // as unknown and stays false.
        string s_out = Host.Capture(() => rc = editor.RunScripted(doc, choice, "PreserveOtherEnd", false, false, () => reloads++, "adjust", "drag"),
            "Continuity=Curvature\nPreserveOtherEnd=Free\nAverage\nCurvatureGraph=No\nResetHandles\n\n");
        Assert.Equal(Rhino.Commands.Result.Success, rc);
        Assert.Equal((2, -1, false), (choice.Level, choice.Keep, choice.Average));
        // Two of the scripted options call the reload callback.
        Assert.Equal(2, reloads);
        Assert.False(editor.ShowCurvature);
        Assert.True(main.AutoAlpha);
        Assert.Contains("Unknown command option or value: Average", s_out);
    }

    // ---- PolylineSplit2Crvs ----------------------------------------------------------------------------------

    [Fact]
    public void PolylineSplit2CrvsDialog_previews_the_split_and_remembers_its_settings()
    {
        RhinoDoc.Create(null);
        // The polyline has two right-angle corners, at (10,0) and (10,10).
        var step = new Polyline(new[] { Point3d.Origin, new Point3d(10, 0, 0), new Point3d(10, 10, 0), new Point3d(20, 10, 0) });
        var dlg = new PolylineSplit2CrvsDialog(new List<Polyline> { step }, 0.01, 0.0174, 2);
        var marks = Get<object>(dlg, "_marks");
        var at = Get<List<Point3d>>(marks, "At");
        var curves = Get<List<Curve>>(marks, "Curves");

        // With nothing stored, the dialog starts at a 125 degree limit, kind 0, degree 3, 10
        // points and delete-input on. The tolerance starts at 0.1 even though the model's is 0.01.
        Assert.Equal((125.0, 0, 3, 10, true), (dlg.Limit, dlg.Kind, dlg.Degree, dlg.Points, dlg.DeleteInput));
        Assert.Equal(0.1, dlg.Tolerance, 9);
        // 125 degrees is above both 90 degree corners, so nothing splits and there is one preview
        // curve.
        Assert.Empty(at);
        Assert.Single(curves);

        Get<NumericStepper>(dlg, "_angle").Value = 45;
        // At 45 degrees both corners split, which gives two marks and three curves.
        Assert.Equal(new[] { new Point3d(10, 0, 0), new Point3d(10, 10, 0) }, at);
        Assert.Equal(3, curves.Count);

        // Rebuild is kind 1. It enables the point count, disables the interpolation degree, and
        // rebuilds every preview curve to 10 points at degree 2.
        Get<RadioButton>(dlg, "_rebuild").Checked = true;
        Get<NumericStepper>(dlg, "_rebuildDegree").Value = 2;
        Assert.Equal((1, 2), (dlg.Kind, dlg.Degree));
        Assert.False(Get<RadioButton>(dlg, "_interpolate").Checked);
        Assert.True(Get<NumericStepper>(dlg, "_points").Enabled);
        Assert.False(Get<NumericStepper>(dlg, "_interpolateDegree").Enabled);
        Assert.All(curves, c => Assert.Equal((10, 2), (((NurbsCurve)c).Points.Count, c.Degree)));

        Get<DropDown>(dlg, "_step").SelectedIndex = 0;
        Assert.Equal(0.1, Get<NumericStepper>(dlg, "_angle").Increment);

        // OK saves the settings, so a new dialog starts from 45, 1 and 2.
        dlg.DefaultButton.PerformClick();
        var again = new PolylineSplit2CrvsDialog(new List<Polyline> { step }, 0.01, 0.0174, 2);
        Assert.Equal((45.0, 1, 2), (again.Limit, again.Kind, again.Degree));

        // both methods stored: Rebuild wins; a stored tolerance under the model's is raised to it
        ZensaVan.Utilities.UTL.SaveSetting(Ini, "polylinesplit2crvs", "refit", true);
        ZensaVan.Utilities.UTL.SaveSetting(Ini, "polylinesplit2crvs", "fittol", 0.001);
        // Rebuild is taken over refit, and the stored 0.001 rises to the model's 0.01.
        var third = new PolylineSplit2CrvsDialog(new List<Polyline> { step }, 0.01, 0.0174, 2);
        Assert.Equal(1, third.Kind);
        Assert.False(Get<RadioButton>(third, "_refit").Checked);
        Assert.Equal(0.01, third.Tolerance, 9);
    }

    // ---- PolylineToCrv ---------------------------------------------------------------------------------------

    [Fact]
    public void PolylineToCrvDialog_counts_the_kept_points_as_the_distance_moves()
    {
        RhinoDoc.Create(null);
        var xs = new[] { 0, 1, 1.5, 2.2, 5, 5.3 };
        // The six points lie on y = x²/10, unevenly spaced along x.
        var line = new PolylineCurve(xs.Select(x => new Point3d(x, x * x / 10, 0)));
        var dlg = new PolylineToCrvDialog(line, 0.001, 3, true);
        var distance = Get<NumericStepper>(dlg, "_distance");
        var count = Get<Label>(dlg, "_count");
        var preview = Get<object>(dlg, "_preview");

        // The distance starts at 0.01 with three decimals and an increment of 1, and at that
        // distance all six points are kept.
        Assert.Equal(0.01, dlg.Distance);
        Assert.Equal(3, distance.DecimalPlaces);
        Assert.Equal(1, distance.Increment);
        Assert.Equal("6 points kept", count.Text);

        distance.Value = 1;
        Assert.Equal("5 points kept", count.Text);
        Assert.Equal(5, Get<List<Point3d>>(preview, "At").Count);
        // Dropping a point does not move the result's end, which stays at the last input point
        // (5.3, 2.809).
        Near(new Point3d(5.3, 2.809, 0), Get<Curve>(preview, "Result").PointAtEnd);

        Get<DropDown>(dlg, "_step").SelectedIndex = 0;
        Assert.Equal(0.01, distance.Increment);
        // Turning off the checkbox updates both the dialog property and the preview.
        Get<CheckBox>(dlg, "_showPoints").Checked = false;
        Assert.False(dlg.ShowPoints);
        Assert.False(Get<bool>(preview, "ShowPoints"));

        // Other constructor arguments give the stepper two decimal places instead of three.
        Assert.Equal(2, Get<NumericStepper>(new PolylineToCrvDialog(line, 5, 1, false), "_distance").DecimalPlaces);
    }

    // ---- RebuildCrvCountByLength -----------------------------------------------------------------------------

    [Fact]
    public void RebuildCrvsDialog_gives_each_curve_points_in_proportion_to_its_length()
    {
        RhinoDoc.Create(null);
        Curve Line(double f_length, double y) => new LineCurve(new Point3d(0, y, 0), new Point3d(f_length, y, 0));
        var curves = new List<Curve> { Line(30, 0), Line(3, 1), Line(0.5, 2) };
        var dlg = new RebuildCrvsDialog(curves, 0.01, 2);
        var preview = Get<List<Curve>>(Get<object>(dlg, "_preview"), "Curves");

        // 16 points per 12: 40 and 4; the short one rounds to 1, is raised to 2 and cannot take degree 3
        Assert.Equal(new[] { 40, 4 }, preview.Select(c => ((NurbsCurve)c).Points.Count));
        var length = Get<NumericStepper>(dlg, "_length");
        // Halving the length doubles the rate: 30/6×16 = 80 and 3/6×16 = 8.
        length.Value = 6;
        Assert.Equal(new[] { 80, 8 }, preview.Select(c => ((NurbsCurve)c).Points.Count));

        // The two picked points are 5 apart, so the length becomes 5 and is printed.
        string s_out = Host.Capture(() => ButtonOf(dlg, "Pick").PerformClick(), "0,0,0\n0,5,0\n");
        Assert.Equal(5, length.Value);
        Assert.Contains("Length is 5", s_out);
        // Two identical picks give zero length, so the input is cancelled and the length stays 5.
        s_out = Host.Capture(() => ButtonOf(dlg, "Pick").PerformClick(), "1,1,0\n1,1,0\n");
        Assert.Equal(5, length.Value);
        Assert.Contains("Length input canceled.", s_out);

        Get<NumericStepper>(dlg, "_degree").Value = 2;
        dlg.DefaultButton.PerformClick();
        Assert.True(dlg.Result);
        // At length 5: 30/5×16 = 96, and 3/5×16 = 9.6 rounds to 10. The 0.5 line is left out of
        // Rebuilt.
        Assert.Equal(new[] { 96, 10 }, dlg.Rebuilt.Select(c => ((NurbsCurve)c).Points.Count));
        Assert.All(dlg.Rebuilt, c => Assert.Equal(2, c.Degree));

        // cancel still remembers; a run where no curve can be rebuilt answers false
        var next = new RebuildCrvsDialog(new List<Curve> { Line(0.5, 0) }, 0.01, 2);
        // The values saved by the OK above come back in this new dialog.
        Assert.Equal((5.0, 2.0), (Get<NumericStepper>(next, "_length").Value, Get<NumericStepper>(next, "_degree").Value));
        Get<NumericStepper>(next, "_count").Value = 8;
        next.AbortButton.PerformClick();
        Assert.False(next.Result);
        var last = new RebuildCrvsDialog(new List<Curve> { Line(0.5, 0) }, 0.01, 2);
        // The count set before Cancel was saved too.
        Assert.Equal(8, Get<NumericStepper>(last, "_count").Value);
        last.DefaultButton.PerformClick();
        // With only the 0.5 line, nothing can be rebuilt, so Result is false and Rebuilt is empty.
        Assert.False(last.Result);
        Assert.Empty(last.Rebuilt);
    }
}
