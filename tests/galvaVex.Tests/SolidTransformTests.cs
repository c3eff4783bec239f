/*
 * Exercises the trim-box, z-alignment, exploded-view, third-angle and mk command code directly,
 * skipping the commands' licence check, and reaches private members by reflection where needed.
 * Tests that build a document call Host.Start before RhinoDoc.Create, and tests that build Eto
 * forms also start the headless platform. The small helpers below build boxes, read object bounds,
 * compare points by distance, convert world points to rounded pixels and read private fields. Some
 * settings written to galvaVex.ini outlive a test, so those tests write the values they changed
 * back at the end.
 */
using System.Reflection;
using Eto.Forms;
using galvaVex.mkCommands;
using galvaVex.SolidCommands;
using galvaVex.TransformCommands;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Xunit;

namespace galvaVex.Tests;

/// <summary>
/// Behind the licence check of the solid, transform and mk commands: the trim-box frame, maths,
/// handles and session, z alignment, the exploded-view and third-angle placement, and the
/// rounded-rectangle rule of mkButtonsDome.
/// </summary>
public class SolidTransformTests
{
    /// <summary>A box 10 by 4 by 2 with its low corner at the origin.</summary>
    static TrimFrame Frame() => TrimFrame.From(new Box(Plane.WorldXY, new Interval(0, 10), new Interval(0, 4), new Interval(0, 2)));

    /// <summary>
    /// Adds a mesh box with one face per side, spanning min to max, and returns its id; internal,
    /// so the rest of the test assembly can use it.
    /// </summary>
    internal static Guid AddBox(RhinoDoc doc, Point3d min, Point3d max)
        => doc.Objects.AddMesh(Mesh.CreateFromBox(new Box(new BoundingBox(min, max)), 1, 1, 1));

    /// <summary>
    /// Tight bounding box of a document object; an unknown id makes FindId return null, so the test
    /// fails with an exception rather than an assertion.
    /// </summary>
    static BoundingBox BoxOf(RhinoDoc doc, Guid id) => doc.Objects.FindId(id).Geometry.GetBoundingBox(true);

    /// <summary>
    /// Compares points by straight-line distance rather than per coordinate, so the tolerance
    /// bounds the total error.
    /// </summary>
    static void Near(Point3d expected, Point3d actual, double tol = 1e-6)
        => Assert.True(expected.DistanceTo(actual) < tol, $"expected {expected}, got {actual}");

    // ---------------------------------------------------------------- trim box

    [Fact]
    public void TrimFrame_is_centred_on_the_box_and_its_clip_planes_face_inward()
    {
        // For the 10 by 4 by 2 box the frame origin is the centre (5,2,1), and each range is held
        // relative to it, so X is (-5,5).
        TrimFrame box = Frame();
        Near(new Point3d(5, 2, 1), box.Frame.Origin);
        Assert.Equal(new Interval(-5, 5), box.X);
        Assert.Equal(new Interval(-1, 1), box.Along(7));
        // The checked cases show even faces on the positive side and odd ones on the negative side
        // of axis face/2: face 0 is +X at (10,2,1), and face 3 is -Y at (5,0,1).
        Near(new Point3d(10, 2, 1), box.FaceCentre(0));
        Near(new Point3d(5, 0, 1), box.FaceCentre(3));
        Assert.Equal(-Vector3d.YAxis, box.Outward(3));
        Assert.Equal((1, false), (TrimFrame.AxisOf(3), TrimFrame.Positive(3)));
        for (int face = 0; face < 6; face++)
        {
            Plane clip = box.ClipPlane(face);
            Near(box.FaceCentre(face), clip.Origin);
            // A clip plane's normal is the opposite of the face's outward vector, so their sum
            // must be a tiny vector.
            Assert.True((clip.ZAxis + box.Outward(face)).IsTiny(1e-9), $"face {face} normal {clip.ZAxis}");
        }
        // ToBox turns the centred ranges back into world coordinates, giving the original corners.
        BoundingBox back = box.ToBox().BoundingBox;
        Near(new Point3d(0, 0, 0), back.Min);
        Near(new Point3d(10, 4, 2), back.Max);
    }

    [Fact]
    public void TrimBoxMath_pushes_offsets_and_sizes_faces_without_inverting_the_box()
    {
        TrimFrame box = Frame();
        // The expected value is the box diagonal, sqrt(10² + 4² + 2²) = sqrt(120), times 1e-4.
        double gap = TrimBoxMath.Smallest(box);
        Assert.Equal(Math.Sqrt(120) * 1e-4, gap, 12);

        // Offsetting face 0 (+X) by 3 moves only X.Max, from 5 to 8, and leaves X.Min at -5.
        Assert.Equal(new Interval(-5, 8), TrimBoxMath.Offset(box, 0, 3).X);
        // A negative face pulled past its partner stops one smallest width short of it.
        Assert.Equal(5 - gap, TrimBoxMath.Offset(box, 1, -20).X.Min, 12);
        // Pushed takes a world point: face 4 (+Z) dragged down to z = -50 passes its partner at -1
        // and stops at -1 + gap.
        Assert.Equal(new Interval(-1, -1 + gap), TrimBoxMath.Pushed(box, 4, new Point3d(0, 0, -50)).Z);

        // Sizing keeps the middle of the range, however off-centre it is, and never goes below the least width.
        TrimFrame shifted = TrimBoxMath.Offset(box, 2, 2);
        // The frame origin stays put, so the range becomes off-centre: (-2,2) grows to (-2,4).
        Assert.Equal(new Interval(-2, 4), shifted.Y);
        // The middle of (-2,4) is 1, so a size of 2 gives (0,2).
        Assert.Equal(new Interval(0, 2), TrimBoxMath.Sized(shifted, 1, 2).Y);
        // A requested size of 0 is raised to the smallest width.
        Assert.Equal(TrimBoxMath.Smallest(shifted), TrimBoxMath.Sized(shifted, 1, 0).Y.Length, 12);
    }

    [Fact]
    public void TrimBoxMath_turns_about_the_box_centre_and_moves_the_frame()
    {
        // X becomes (-5,15) while the frame origin stays at x = 5, so Centre, the middle of the
        // ranges, lies at x = 10 and differs from Frame.Origin.
        TrimFrame box = TrimBoxMath.Offset(Frame(), 0, 10);
        Near(new Point3d(10, 2, 1), box.Centre);

        // A quarter turn about axis 2 (Z) pivots on Centre rather than on the frame origin, turns
        // the X axis onto +Y and leaves the ranges as they were.
        TrimFrame turned = TrimBoxMath.Turned(box, 2, Math.PI / 2);
        Near(box.Centre, turned.Centre);
        Assert.True((turned.Frame.XAxis - Vector3d.YAxis).IsTiny(1e-9));
        Assert.Equal(box.X, turned.X);
        // A turn of 1e-14 radians must leave the axis exactly equal, not merely near.
        Assert.Equal(box.Frame.XAxis, TrimBoxMath.Turned(box, 2, 1e-14).Frame.XAxis);

        // Moved shifts the whole frame by the vector and keeps every range.
        TrimFrame moved = TrimBoxMath.Moved(box, new Vector3d(1, 2, 3));
        Near(new Point3d(11, 4, 4), moved.Centre);
        Assert.Equal(box.Y, moved.Y);
    }

    [Fact]
    public void TrimBoxHandles_hit_the_centre_then_face_arrows_then_turn_arcs()
    {
        Host.Start();
        var doc = RhinoDoc.Create(null);
        var session = new TrimBoxSession(doc, Frame(), new[] { AddBox(doc, new Point3d(1, 1, 0), new Point3d(2, 2, 1)) }, true, System.Drawing.Color.Red, true);
        var handles = new TrimBoxHandles(session);
        var viewport = new RhinoViewport();
        // The 200-unit zoom fixes the screen scale, and the pixel offsets below (45, 49.5, 200)
        // depend on it.
        viewport.ZoomBoundingBox(new BoundingBox(new Point3d(-95, -98, -99), new Point3d(105, 102, 101)));
        try
        {
            Point2d centre = viewport.WorldToClient(session.Box.Centre);
            // Converts a pixel offset from the box centre's screen position to the nearest whole
            // pixel and asks the handles what it hits.
            Grip At(double dx, double dy) => handles.Hit(viewport, new System.Drawing.Point((int)Math.Round(centre.X + dx), (int)Math.Round(centre.Y + dy)));

            // The centre grip is checked first. Then 45 pixels right hits the +X arrow, 45 left
            // hits -X and 45 down hits -Y, because screen y grows downward.
            Assert.True(At(0, 0).Is(GripKind.Centre, 0));
            Assert.True(At(45, 0).Is(GripKind.Face, 0));
            Assert.True(At(-45, 0).Is(GripKind.Face, 1));
            Assert.True(At(0, 45).Is(GripKind.Face, 3));
            // The quarter arc about Z runs from +X to +Y: up and right on screen.
            Assert.True(At(49.5, -49.5).Is(GripKind.Turn, 2));
            // A point far from every grip gives Grip.None, which is compared by Same rather than
            // Is.
            Assert.True(At(200, 200).Same(Grip.None));

            // The grips follow the session's box as it moves.
            session.MoveTo(TrimBoxMath.Moved(session.Box, new Vector3d(60, 0, 0)));
            // After a 60-unit move the old centre pixel hits nothing, so hit testing reads the
            // session's current box.
            Assert.True(At(0, 0).Same(Grip.None));
            Assert.True(handles.Hit(viewport, ToScreen(viewport, session.Box.Centre)).Is(GripKind.Centre, 0));
        }
        finally { session.End(); }
    }

    /// <summary>
    /// Rounds the client-space point to the nearest pixel, as mouse events carry whole pixels.
    /// </summary>
    static System.Drawing.Point ToScreen(RhinoViewport viewport, Point3d at)
    {
        Point2d p = viewport.WorldToClient(at);
        return new System.Drawing.Point((int)Math.Round(p.X), (int)Math.Round(p.Y));
    }

    [Fact]
    public void TrimBoxSession_keeps_six_hidden_planes_on_the_box_and_restores_everything_on_End()
    {
        Host.Start();
        var doc = RhinoDoc.Create(null);
        Guid a = AddBox(doc, new Point3d(1, 1, 0), new Point3d(2, 2, 1));
        Guid b = AddBox(doc, new Point3d(3, 1, 0), new Point3d(4, 2, 1));
        // One solid lies wholly inside the 10 by 4 by 2 frame and the other lies far outside it;
        // both are used by Extract below.
        Guid inside = doc.Objects.AddBrep(new Box(new BoundingBox(new Point3d(5, 1, 0.5), new Point3d(6, 2, 1.5))).ToBrep());
        Guid outside = doc.Objects.AddBrep(new Box(new BoundingBox(new Point3d(50, 1, 0), new Point3d(60, 2, 1))).ToBrep());
        // The original section source is kept to check that Drop and End put it back.
        var source = doc.Objects.FindId(a).Attributes.SectionAttributesSource;
        Assert.NotEqual(ObjectSectionAttributesSource.FromSectioner, source);
        var mode = doc.Views.ActiveView.ActiveViewport.DisplayMode;
        // The display mode's fill and section-style flags are captured so that End can be checked
        // to restore them.
        bool fills = mode.DisplayAttributes.ShowClippingFills, styles = mode.DisplayAttributes.UseSectionStyles;

        // The same id is passed twice; Targets must list it once.
        var session = new TrimBoxSession(doc, Frame(), new[] { a, a }, true, System.Drawing.Color.Red, false);
        // Counts only the objects the session says it owns, which are its clip planes.
        List<RhinoObject> Planes() => doc.Objects.Where(o => session.Owns(o.Id)).ToList();

        Assert.Equal(new[] { a }, session.Targets);
        Assert.Equal(6, Planes().Count);
        Assert.All(Planes(), p => Assert.Equal(("TrimBox", false), (p.Attributes.Name, p.Attributes.Visible)));
        // While targeted, an object takes its section attributes from the sectioner, and the
        // active display mode shows clipping fills.
        Assert.Equal(ObjectSectionAttributesSource.FromSectioner, doc.Objects.FindId(a).Attributes.SectionAttributesSource);
        Assert.True(DisplayModeDescription.GetDisplayMode(mode.Id).DisplayAttributes.ShowClippingFills);

        // Moving the box carries the planes along; each still lies on its face, facing in.
        TrimFrame wider = TrimBoxMath.Offset(session.Box, 0, 5);
        session.MoveTo(wider);
        // Each plane object is a planar surface, and TryGetPlane recovers its origin and normal.
        var origins = Planes().Select(p => { ((Surface)p.Geometry).TryGetPlane(out Plane pl); return pl; }).ToList();
        // After widening the +X face by 5, a plane sits on the new face centre with its normal -X,
        // facing in.
        Assert.Contains(origins, pl => pl.Origin.DistanceTo(wider.FaceCentre(0)) < 1e-6 && (pl.ZAxis + Vector3d.XAxis).IsTiny(1e-9));

        // Adding and dropping targets keeps the six planes and gives a dropped object back its old
        // section source.
        session.Add(new[] { b, inside, outside });
        session.Drop(new[] { a });
        Assert.Equal(new[] { b, inside, outside }, session.Targets);
        Assert.Equal(6, Planes().Count);
        Assert.Equal(source, doc.Objects.FindId(a).Attributes.SectionAttributesSource);

        // Where no kernel cut is had, a piece lying inside the box is kept whole and one outside is skipped.
        List<Guid> made = session.Extract();
        Assert.Single(made);
        Near(new Point3d(5.5, 1.5, 1), BoxOf(doc, made[0]).Center);

        // A second End must do nothing harmful.
        session.End();
        session.End();
        Assert.Empty(Planes());
        Assert.Equal(source, doc.Objects.FindId(b).Attributes.SectionAttributesSource);
        var after = DisplayModeDescription.GetDisplayMode(mode.Id).DisplayAttributes;
        Assert.Equal((fills, styles), (after.ShowClippingFills, after.UseSectionStyles));
    }

    [Fact]
    public void TrimBoxForm_carries_mouse_drags_and_typed_sizes_to_the_session_and_keeps_its_settings()
    {
        Host.Start();
        // The headless Eto platform lets the form and its controls be built without a screen.
        Eto.Headless.HeadlessPlatform.Start();
        var doc = RhinoDoc.Create(null);
        Guid a = AddBox(doc, new Point3d(1, 1, 0), new Point3d(2, 2, 1));
        // Fill is stored as on before opening, so the later uncheck and the next panel's reading
        // show a change.
        ZensaVan.Utilities.UTL.SaveSetting(IniPath, "trimbox", "fill", true);
        TrimBoxForm.Open(doc, Frame(), new List<Guid> { a });
        // Reads the private static _open field, which holds the panel that is currently open.
        TrimBoxForm Open() => (TrimBoxForm)typeof(TrimBoxForm).GetField("_open", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        var form = Open();
        var session = Field<TrimBoxSession>(form, "_session");
        var sizes = Field<NumericStepper[]>(form, "_sizes");
        // The three steppers start at the box's sizes along X, Y and Z.
        Assert.Equal(new[] { 10.0, 4, 2 }, sizes.Select(s => s.Value));

        // A drag on the +X arrow in the Top view pushes that face by the pointer's travel, and the steppers follow.
        var view = doc.Views.Find("Top", false);
        view.ActiveViewport.ZoomBoundingBox(new BoundingBox(new Point3d(-95, -98, -99), new Point3d(105, 102, 101)));
        // Gives pixels per world unit at the centre, used to turn pixel travel into model
        // distance.
        view.ActiveViewport.GetWorldToScreenScale(session.Box.Centre, out double pixels);
        // Raises down, optional move and up at horizontal pixel offsets from the box centre's
        // current screen position, so each drag starts from wherever the box now is.
        void Drag(int from, int to)
        {
            System.Drawing.Point centre = ToScreen(view.ActiveViewport, session.Box.Centre);
            MouseCallbackEventArgs At(int dx) => new(view, MouseButton.Left, new System.Drawing.Point(centre.X + dx, centre.Y));
            MouseCallback.RaiseMouseDown(At(from));
            if (to != from) MouseCallback.RaiseMouseMove(At(to));
            MouseCallback.RaiseMouseUp(At(to));
        }
        // Starting on the +X arrow (45 px) and ending at 75 px is 30 px of travel, so X.Max
        // becomes 5 + 30/pixels and the stepper shows 10 + 30/pixels rounded to six places.
        Drag(45, 75);
        Assert.Equal(5 + 30 / pixels, session.Box.X.Max, 6);
        Assert.Equal(Math.Round(10 + 30 / pixels, 6), sizes[0].Value);
        // A drag on the centre moves the whole box; a click without travel on a face asks for a
        // number, and none typed changes nothing.
        Drag(0, -60);
        Assert.Equal(5 + (15 - 60) / pixels, session.Box.Centre.X, 6);
        TrimFrame before = session.Box;
        // With no text typed, the prompt counts as cancelled, so centre and range stay the same
        // and the handles leave drag mode.
        Drag(45, 45);
        Assert.Equal((before.Centre, before.X), (session.Box.Centre, session.Box.X));
        Assert.False(Field<TrimBoxHandles>(form, "_handles").Dragging);

        // A typed size spreads about the middle; one at or below the least width is put back.
        sizes[1].Value = 20;
        Assert.Equal(20, session.Box.Y.Length, 9);
        // A size of 0 is at or below the least width, so the stepper returns to 2 and the box
        // keeps its depth of 2.
        sizes[2].Value = 0;
        Assert.Equal((2.0, 2.0), (sizes[2].Value, session.Box.Z.Length));

        // Unchecking fill changes the planes' custom section style to no background fill.
        Field<CheckBox>(form, "_fill").Checked = false;
        var plane = doc.Objects.First(o => session.Owns(o.Id));
        Assert.Equal(SectionBackgroundFillMode.None, plane.Attributes.CustomSectionStyle.BackgroundFillMode);
        // Hiding handles turns off both the grip drawing and the mouse hook.
        Field<CheckBox>(form, "_showHandles").Checked = false;
        Assert.False(Field<TrimBoxHandles>(form, "_handles").Enabled || Field<TrimBoxMouse>(form, "_mouse").Enabled);

        // Opening another panel closes this one, ends its session and hands its settings on.
        TrimBoxForm.Open(doc, Frame(), new List<Guid> { a });
        Assert.True(session.Ended);
        Assert.DoesNotContain(doc.Objects, o => session.Owns(o.Id));
        var next = Open();
        Assert.NotSame(form, next);
        // The new panel reads fill and showhandles from settings, both now off.
        Assert.Equal((false, false), (Field<CheckBox>(next, "_fill").Checked, Field<CheckBox>(next, "_showHandles").Checked));
        next.Close();
        Assert.False(TrimBoxForm.IsOpen);
        // Writes showhandles back as on for later runs; fill was set at the start of this test.
        ZensaVan.Utilities.UTL.SaveSetting(IniPath, "trimbox", "showhandles", true);
    }

    [Fact]
    public void TrimBoxInput_reads_a_number_and_takes_blank_or_unreadable_text_as_cancel()
    {
        // Parse is private and static, so it is called by reflection and returns a nullable
        // double, where null means cancel.
        MethodInfo parse = typeof(TrimBoxInput).GetMethod("Parse", BindingFlags.NonPublic | BindingFlags.Static);
        double? Parse(string text) => (double?)parse.Invoke(null, new object[] { text });
        Assert.Equal(-2.5, Parse("-2.5"));
        // Exponent notation is accepted.
        Assert.Equal(1e3, Parse("1e3"));
        Assert.Null(Parse("  "));
        Assert.Null(Parse("ten"));
    }

    // ---------------------------------------------------------------- z alignment

    [Fact]
    public void ZAlign_reads_a_stray_stored_index_as_Bottom()
    {
        Host.Start();
        // Stored indexes 7 and -1 are out of range and read back as 2, the Bottom choice; a valid
        // 0 reads back unchanged.
        ZAlign.SaveAlign(7);
        Assert.Equal(2, ZAlign.LoadAlign());
        ZAlign.SaveAlign(-1);
        Assert.Equal(2, ZAlign.LoadAlign());
        ZAlign.SaveAlign(0);
        Assert.Equal(0, ZAlign.LoadAlign());
        // Writes the default back, since the stored value outlives the test.
        ZAlign.SaveAlign(ZAlign.DEFAULT_INDEX);
    }

    [Fact]
    public void ZAlign_moves_each_loose_object_and_each_outermost_group_as_one_to_the_level()
    {
        Host.Start();
        var doc = RhinoDoc.Create(null);
        Guid loose = doc.Objects.AddLine(new Point3d(0, 0, 0), new Point3d(0, 0, 2));
        Guid b = doc.Objects.AddLine(new Point3d(1, 0, 5), new Point3d(1, 0, 6));
        Guid c = doc.Objects.AddLine(new Point3d(2, 0, 8), new Point3d(2, 0, 10));
        Guid d = doc.Objects.AddPoint(new Point3d(3, 0, 7));
        // c is put in an inner group of its own, then into an outer group with b and d, so it
        // belongs to two groups.
        doc.Groups.Add(new[] { c });
        doc.Groups.Add(new[] { b, c, d });
        // b and c are both in the outer group, so they must come out as one bundle; d is not
        // picked.
        var picked = new[] { loose, c, b }.Select(id => doc.Objects.FindId(id)).ToList();

        // The loose line makes one bundle. The outermost group makes the other, holding all three
        // members, including the unpicked d.
        var bundles = ZAlign.Bundle(doc, picked);
        Assert.Equal(2, bundles.Count);
        Assert.Equal(new[] { b, c, d }.OrderBy(g => g), bundles[1].Select(o => o.Id).OrderBy(g => g));

        // Index 0 reads the bundle's combined top (10), 1 the middle ((5+10)/2 = 7.5) and 2 the
        // bottom (5).
        Assert.True(ZAlign.SourceZ(bundles[1], 0, out double top));
        Assert.True(ZAlign.SourceZ(bundles[1], 1, out double middle));
        Assert.True(ZAlign.SourceZ(bundles[1], 2, out double bottom));
        Assert.Equal((10.0, 7.5, 5.0), (top, middle, bottom));
        // A bundle holding a null object has no bounds, so SourceZ reports false.
        Assert.False(ZAlign.SourceZ(new RhinoObject[] { null }, 0, out _));

        // Moving tops to 20 lifts the loose line from 2 to 20. The group's top goes from 10 to 20,
        // so every member rises by 10: b to 15, c to 18–20 and d to 17.
        ZAlign.MoveAll(doc, bundles, 0, 20);
        Assert.Equal(20, BoxOf(doc, loose).Max.Z, 9);
        Assert.Equal((15.0, 18.0, 20.0, 17.0), (BoxOf(doc, b).Min.Z, BoxOf(doc, c).Min.Z, BoxOf(doc, c).Max.Z, BoxOf(doc, d).Min.Z));
    }

    // ---------------------------------------------------------------- exploded view

    [Fact]
    public void ExplodedView_pushes_bundles_out_per_axis_links_the_sliders_and_cancel_brings_them_home()
    {
        Host.Start();
        Eto.Headless.HeadlessPlatform.Start();
        var doc = RhinoDoc.Create(null);
        Guid one = doc.Objects.AddPoint(new Point3d(10, 0, 0));
        Guid two = doc.Objects.AddPoint(new Point3d(-10, 4, 2));
        var bundles = new List<List<Guid>> { new() { one }, new() { two } };
        var homes = new List<Point3d> { new(10, 0, 0), new(-10, 4, 2) };
        // Link is stored as off so the dialog opens with three independent sliders.
        ZensaVan.Utilities.UTL.SaveSetting(IniPath, "exploded view", "linked", false);

        var dialog = new ExplodedViewDialog(bundles, homes, new Point3d(0, 2, 1));
        var x = Field<Slider>(dialog, "_alongX");
        var y = Field<Slider>(dialog, "_alongY");
        var z = Field<Slider>(dialog, "_alongZ");
        Point3d At(Guid id) => BoxOf(doc, id).Min;
        // The checks run in the Shown handler, inside the modal loop, and the abort click ends
        // that loop.
        dialog.Shown += delegate
        {
            Field<NumericStepper>(dialog, "_scale").Value = 3;
            // Slider 100 of 200 at scale 3 pushes each home one and a half times its distance out along X.
            x.Value = 100;
            Near(new Point3d(25, 0, 0), At(one));
            Near(new Point3d(-25, 4, 2), At(two));
            // 50/200 × 3 = 0.75, and one's Y offset from the centre is 0 - 2 = -2, so its y
            // becomes 0 + (-2)(0.75) = -1.5.
            y.Value = 50;
            Near(new Point3d(25, -1.5, 0), At(one));

            // Linking copies X's value into Y and Z and disables them. At factor 1.5, one gets y =
            // -3 and z = 0 + (-1)(1.5) = -1.5.
            Field<CheckBox>(dialog, "_linked").Checked = true;
            Assert.False(y.Enabled || z.Enabled);
            Assert.Equal((100, 100), (y.Value, z.Value));
            Near(new Point3d(25, -3, -1.5), At(one));
            // A slider at 0 means no push, so the point is back home.
            x.Value = 0;
            Near(new Point3d(10, 0, 0), At(one));
            // At 200 the factor is 3: two goes to x = -10 - 30, y = 4 + 2·3 and z = 2 + 1·3.
            x.Value = 200;
            Near(new Point3d(-40, 10, 5), At(two));
            dialog.AbortButton.PerformClick();
        };
        dialog.ShowModal();

        // Cancel puts every bundle back at its home.
        Near(new Point3d(10, 0, 0), At(one));
        Near(new Point3d(-10, 4, 2), At(two));
        // Scale and link are remembered even on cancel, and read back by the next dialog.
        var again = new ExplodedViewDialog(bundles, homes, Point3d.Origin);
        Assert.Equal(3, Field<NumericStepper>(again, "_scale").Value);
        // The stored link is on, so the new dialog opens with Y disabled.
        Assert.False(Field<Slider>(again, "_alongY").Enabled);
    }

    /// <summary>
    /// The settings file shared with the commands; values written here persist between tests.
    /// </summary>
    static string IniPath => Path.Combine(ZensaVan.Utilities.UTL.GalvaVexDirectory(), "galvaVex.ini");

    /// <summary>
    /// Reads a private instance field by name; a wrong name gives null from GetField and then a
    /// NullReferenceException.
    /// </summary>
    internal static T Field<T>(object owner, string name)
        => (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

    // ---------------------------------------------------------------- third-angle layout

    [Fact]
    public void ThirdAngleLayout_places_five_views_around_the_front_with_dimensions_titles_and_new_groups()
    {
        Host.Start();
        var doc = RhinoDoc.Create(null);
        Guid body = AddBox(doc, new Point3d(0, 0, 0), new Point3d(10, 4, 2));
        Guid p = doc.Objects.AddPoint(new Point3d(1, 1, 1));
        Guid q = doc.Objects.AddPoint(new Point3d(2, 1, 1));
        int group = doc.Groups.Add(new[] { p, q });
        var picked = new[] { body, p, q }.Select(id => doc.Objects.FindId(id)).ToList();
        var box = new BoundingBox(new Point3d(0, 0, 0), new Point3d(10, 4, 2));
        var added = new List<Guid>();

        // Lay is private and static; every object it adds is collected into added.
        typeof(ThirdAngleLayoutCommand).GetMethod("Lay", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { doc, Plane.WorldXY, box, picked, true, 1.0, true, 5.0, 3.0, "Arial", added });

        var objects = added.Select(id => doc.Objects.FindId(id)).ToList();
        var meshes = objects.Where(o => o.Geometry is Mesh).Select(o => o.Geometry.GetBoundingBox(true)).ToList();
        // One mesh copy of the body per view, in the order right, left, top, bottom, back.
        Assert.Equal(5, meshes.Count);
        // right, left, top, bottom, back: each a gap of 5 from the front view, turned to show its side
        var expected = new[]
        {
            (new Point3d(15, 0, 0), new Point3d(17, 4, 10)),
            (new Point3d(-7, 0, 0), new Point3d(-5, 4, 10)),
            (new Point3d(0, 9, 0), new Point3d(10, 11, 4)),
            (new Point3d(0, -7, 0), new Point3d(10, -5, 4)),
            (new Point3d(22, 0, 0), new Point3d(32, 4, 2)),
        };
        // The right view starts at the front's x = 10 plus the gap of 5, and its x width of 2 is
        // the box's depth; the back view starts a further gap of 5 beyond the right view's x = 17,
        // at 22.
        for (int i = 0; i < 5; i++)
        {
            Near(expected[i].Item1, meshes[i].Min);
            Near(expected[i].Item2, meshes[i].Max);
        }
        // The layout adds three linear dimensions and six text entities.
        Assert.Equal(3, objects.Count(o => o.Geometry is LinearDimension));
        Assert.Equal(6, objects.Count(o => o.Geometry is TextEntity));

        // Each view's copy of the group gets a group of its own in place of the original one.
        var copies = objects.Where(o => o.Geometry is Rhino.Geometry.Point).ToList();
        // Two grouped points times five views gives ten point copies.
        Assert.Equal(10, copies.Count);
        // No copy keeps the original group, each copy is in exactly one group, and the five views
        // give five distinct groups.
        Assert.All(copies, o => Assert.DoesNotContain(group, o.Attributes.GetGroupList()));
        Assert.Equal(5, copies.Select(o => o.Attributes.GetGroupList().Single()).Distinct().Count());
    }

    // ---------------------------------------------------------------- mk commands

    [Fact]
    public void OrientByFlatFaceToXY_rests_a_solid_on_XY_above_its_largest_flat_face()
    {
        Host.Start();
        var doc = RhinoDoc.Create(null);
        var box = new Box(new BoundingBox(new Point3d(0, 0, 0), new Point3d(4, 3, 1)));
        RhinoObject obj = doc.Objects.FindId(doc.Objects.AddBrep(box.ToBrep()));
        // Index 2 and 3 hold the out parameters; Invoke writes them back into this array, and
        // index 2 is read below as a Plane.
        object[] args = { obj, 0.001, null, null };
        Assert.True((bool)typeof(OrientByFlatFaceToXYCommand).GetMethod("Resting", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args));

        var placed = box.ToBrep();
        // Mapping the found plane onto world XY must rest the 4 by 3 face on z = 0, leaving the
        // height of 1 above it.
        placed.Transform(Transform.PlaneToPlane((Plane)args[2], Plane.WorldXY));
        BoundingBox bbox = placed.GetBoundingBox(true);
        Assert.Equal((0.0, 1.0), (Math.Round(bbox.Min.Z, 9), Math.Round(bbox.Max.Z, 9)));
    }

    [Fact]
    public void mkButtonsDome_takes_only_two_lines_and_two_arcs_as_a_rounded_rectangle()
    {
        Host.Start();
        // IsRoundedRect is a private instance method, called on the shared command instance with
        // null as its second argument.
        MethodInfo rounded = typeof(mkButtonsDomeCommand).GetMethod("IsRoundedRect", BindingFlags.NonPublic | BindingFlags.Instance);
        bool Rounded(Curve curve) => (bool)rounded.Invoke(mkButtonsDomeCommand.Instance, new object[] { curve, null });

        // Two lines of length 10 and two half arcs of radius 2 join end to end into a single
        // closed slot outline.
        var slot = Curve.JoinCurves(new Curve[]
        {
            new LineCurve(new Point3d(0, 0, 0), new Point3d(10, 0, 0)),
            new ArcCurve(new Arc(new Point3d(10, 0, 0), new Point3d(12, 2, 0), new Point3d(10, 4, 0))),
            new LineCurve(new Point3d(10, 4, 0), new Point3d(0, 4, 0)),
            new ArcCurve(new Arc(new Point3d(0, 4, 0), new Point3d(-2, 2, 0), new Point3d(0, 0, 0))),
        });
        Assert.Single(slot);
        Assert.True(slot[0].IsClosed);
        Assert.True(Rounded(slot[0]));

        var square = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 4, 0), new Point3d(0, 4, 0), new Point3d(0, 0, 0) });
        // A square with no arcs, a full circle made of a single arc, and null are each rejected.
        Assert.False(Rounded(square));
        Assert.False(Rounded(new ArcCurve(new Circle(3))));
        Assert.False(Rounded(null));
    }
}
