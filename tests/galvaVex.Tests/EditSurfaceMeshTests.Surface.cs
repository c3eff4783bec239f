/*
 * Checks the internal geometry helpers of several surface commands. Each helper is called by name
 * on small hand-built Rhino inputs, and the test asserts exact numbers. The MatchSrfG3 tests cover
 * table lookup, curvature, dropping equal weights, turning edges, containing knots, fitting edges
 * and choosing directions; the PipeSmooth tests cover profiles, radii and wiring. The later tests
 * cover angle reading, distance probes and labels, edge trimming and picking, isocurve division,
 * sphere meridians and kept edge loops. Inputs are mostly Grid surfaces, the Rectangle patch and
 * Segment lines, and any test that adds objects starts from a fresh RhinoDoc so object counts
 * begin at zero. Out values come back in the trailing null slots of an argument array and are read
 * after the call.
 */
using System.Collections;
using System.Globalization;
using galvaVex.SurfaceCommands;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace galvaVex.Tests;

/// <summary>The surface commands' own computations on points, vectors, planes and control grids.</summary>
public partial class EditSurfaceMeshTests
{
    /// <summary>
    /// Type handles passed to Call and Make so the MatchSrfG3 and PipeSmooth helpers can be reached
    /// by name.
    /// </summary>
    static readonly Type MATCH = typeof(MatchSrfG3Command);
    static readonly Type PIPE = typeof(PipeSmoothCommand);

    /// <summary>
    /// A flat bilinear patch: control point (i, j) sits at (i·f_x, j·f_y, f_z), so its corners span
    /// f_x by f_y at height f_z.
    /// </summary>
    static NurbsSurface Rectangle(double f_x, double f_y, double f_z = 0)
        => Grid(2, 2, 1, 1, (i, j) => new Point3d(i * f_x, j * f_y, f_z));

    /// <summary>
    /// A straight degree-1 curve from a to b, used as a spine, guide or trim.
    /// </summary>
    static NurbsCurve Segment(Point3d a, Point3d b) => NurbsCurve.Create(false, 1, new[] { a, b });

    // ---------------------------------------------------------------- MatchSrfG3

    [Fact]
    public void MatchSrfG3_interpolates_tables_measures_curvature_and_drops_equal_weights_only()
    {
        // The repeated x of 1 tests ties. Tracing the lookup: −1 clamps to the first y, 0; 0.5
        // interpolates to 5; 1 takes 10, the first of its two values; 2 lies halfway between (1,
        // 20) and (3, 40), giving 30; 5 clamps to 40.
        double[] xs = { 0, 1, 1, 3 }, ys = { 0, 10, 20, 40 };
        double Lookup(double x) => (double)Call(MATCH, "Lookup", xs, ys, x);
        Assert.Equal(new[] { 0.0, 5, 10, 30, 40 }, new[] { -1, 0.5, 1, 2, 5 }.Select(Lookup));

        // A circle of radius 4 has curvature 1/4; no first derivative gives 0.
        Assert.Equal(0.25, (double)Call(MATCH, "Curvature", new Vector3d(0, 4, 0), new Vector3d(-4, 0, 0)), 12);
        // Worked value for the line above: |d1 × d2| / |d1|³ = 16 / 64 = 0.25.
        Assert.Equal(0.0, (double)Call(MATCH, "Curvature", Vector3d.Zero, new Vector3d(1, 0, 0)));

        NurbsSurface s = Grid(3, 3, 2, 2);
        Point3d before = s.PointAt(0.3, 0.6);
        // Every weight is set to 2, so all weights are equal and the shape is still polynomial;
        // Polynomial must make the surface non-rational without moving the point at (0.3, 0.6).
        for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) s.Points.SetPoint(i, j, Cp(s, i, j), 2.0);
        Assert.True((bool)Call(MATCH, "Polynomial", s));
        Assert.False(s.IsRational);
        Near(before, s.PointAt(0.3, 0.6));

        // A single differing weight can't be dropped, so Polynomial reports false and the surface
        // stays rational.
        s.Points.SetPoint(1, 1, Cp(s, 1, 1), 3.0);
        Assert.False((bool)Call(MATCH, "Polynomial", s));
        Assert.True(s.IsRational);
    }

    [Fact]
    public void MatchSrfG3_turns_each_side_to_the_start_of_v_and_restores_it()
    {
        // Domains off [0, 1] in both directions check that ToStart and Restore don't assume unit
        // parameter ranges.
        NurbsSurface src = Grid(4, 3, 3, 2);
        src.SetDomain(0, new Interval(2, 7));
        src.SetDomain(1, new Interval(-1, 1));
        Interval u = src.Domain(0), v = src.Domain(1);
        // The two end points of each side, read from the source before any turning.
        var corners = new Dictionary<IsoStatus, (Point3d, Point3d)>
        {
            [IsoStatus.South] = (src.PointAt(u.Min, v.Min), src.PointAt(u.Max, v.Min)),
            [IsoStatus.North] = (src.PointAt(u.Min, v.Max), src.PointAt(u.Max, v.Max)),
            [IsoStatus.West] = (src.PointAt(u.Min, v.Min), src.PointAt(u.Min, v.Max)),
            [IsoStatus.East] = (src.PointAt(u.Max, v.Min), src.PointAt(u.Max, v.Max)),
        };
        foreach (var (side, (a, b)) in corners)
        {
            // A fresh Side record; ToStart fills it, and Restore later reads it together with
            // Source and FlipU.
            object into = Make(MATCH, "Side");
            var turned = (NurbsSurface)Call(MATCH, "ToStart", (NurbsSurface)src.Duplicate(), side, into);
            Point3d ta = turned.PointAt(turned.Domain(0).Min, turned.Domain(1).Min);
            Point3d tb = turned.PointAt(turned.Domain(0).Max, turned.Domain(1).Min);
            // Either order of end points passes, because turning a side onto v min may also
            // reverse its direction.
            Assert.True(ta.DistanceTo(a) + tb.DistanceTo(b) < 1e-9 || ta.DistanceTo(b) + tb.DistanceTo(a) < 1e-9, $"{side} edge not at v min");

            // The work copy has u on [0, 1], and may have u flipped; Restore undoes both and the turn.
            Set(into, "Source", turned);
            foreach (bool b_flip in new[] { false, true })
            {
                Set(into, "FlipU", b_flip);
                var work = (NurbsSurface)turned.Duplicate();
                if (b_flip) work = (NurbsSurface)((Surface)work).Reverse(0).ToNurbsSurface();
                work.SetDomain(0, new Interval(0, 1));
                var back = (NurbsSurface)Call(MATCH, "Restore", into, work);
                // Restore must give back the same 4 by 3 net with each control point in its
                // original slot, not just the same shape.
                Assert.Equal((4, 3), (back.Points.CountU, back.Points.CountV));
                for (int i = 0; i < 4; i++)
                    for (int j = 0; j < 3; j++)
                        Near(Cp(src, i, j), Cp(back, i, j));
            }
        }
    }

    /// <summary>
    /// Counts how many U knots equal f_knot within 1e-10.
    /// </summary>
    static int Multiplicity(NurbsSurface s, double f_knot)
        => Enumerable.Range(0, s.KnotsU.Count).Count(i => Math.Abs(s.KnotsU[i] - f_knot) < 1e-10);

    [Fact]
    public void MatchSrfG3_contains_the_target_knots_without_changing_the_shape()
    {
        NurbsSurface work = Grid(4, 3, 3, 2);
        Point3d before = work.PointAt(0.37, 0.5);
        // Its rows are translates of one another, so they lift to one knot vector.
        NurbsSurface target = Grid(6, 3, 2, 2, (i, j) => new Point3d(2 * i, 3 * j, i * i % 3));
        target.SetDomain(0, new Interval(0, 1));
        target.KnotsU[3] = target.KnotsU[2];      // 0.25 twice at degree 2

        // Contain works in place on work, which starts with no interior knots.
        Call(MATCH, "Contain", work, target);
        // Lifted to degree 3 the target holds 0.25 three times and 0.75 twice; so must the work.
        Assert.Equal(3, work.Degree(0));
        Assert.Equal((3, 2), (Multiplicity(work, 0.25), Multiplicity(work, 0.75)));
        // Knot insertion and degree raising must leave the surface point unchanged.
        Near(before, work.PointAt(0.37, 0.5));
    }

    /// <summary>
    /// Builds a FitLimits with the given refine flag and distance and fixed angle, curvature and
    /// edge-length limits; Fit and FitRefined write WorstDistance back into it.
    /// </summary>
    static object Limits(bool b_refine, double f_distance)
    {
        object limits = Make(MATCH, "FitLimits");
        Set(limits, "Refine", b_refine);
        Set(limits, "Distance", f_distance);
        Set(limits, "Angle", 1.0);
        Set(limits, "Curvature", 1.0);
        Set(limits, "EdgeLength", 10.0);
        return limits;
    }

    [Fact]
    public void MatchSrfG3_fits_an_edge_in_its_spline_space_exactly_and_refines_one_outside_it()
    {
        // Degree 3 by 3 work surface with u on [0, 1], which the edge's knots are copied from.
        NurbsSurface work = Grid(6, 4, 3, 3);
        work.SetDomain(0, new Interval(0, 1));
        // Degree 3, order 4, six control points: the same spline space as a row of work once its
        // knots are copied.
        var edge = new NurbsCurve(3, false, 4, 6);
        for (int k = 0; k < 6; k++)
        {
            edge.Points.SetPoint(k, new Point3d(2 * k, k * k % 5, 1));
        }
        // With identical knots the edge lies in the work's spline space, so an exact fit is
        // possible.
        for (int k = 0; k < edge.Knots.Count; k++) edge.Knots[k] = work.KnotsU[k];
        // The jet gives position, a constant first derivative across the edge of (0, 0, 2), and
        // zero higher derivatives.
        Func<double, Vector3d[]> jet = f => new[] { new Vector3d(edge.PointAt(f)), new Vector3d(0, 0, 2), Vector3d.Zero, Vector3d.Zero };

        object limits = Limits(true, 1e-6);
        object[] args = { work, jet, limits, null };
        // The null slot receives a list that must come back empty when the fit is exact; memo[0]
        // holds the fitted positions and memo[1] the next row's derivative values.
        var memo = (Vector3d[][])Call(MATCH, "Fit", args);
        Assert.Empty((List<int>)args[3]);
        Assert.True(Get<double>(limits, "WorstDistance") < 1e-9);
        for (int k = 0; k < 6; k++)
        {
            Near(edge.Points[k].Location, new Point3d(memo[0][k]));
            Near(new Point3d(0, 0, 2), new Point3d(memo[1][k]));
        }

        // A wave is not in the space: refinement adds columns and brings the fit closer.
        Func<double, Vector3d[]> wave = f => new[] { new Vector3d(10 * f, 3 * Math.Sin(6 * f), 0), new Vector3d(0, 0, 1), Vector3d.Zero, Vector3d.Zero };
        NurbsSurface plain = Grid(6, 4, 3, 3), refined = Grid(6, 4, 3, 3);
        object plainLimits = Limits(false, 1e-4), refinedLimits = Limits(true, 1e-4);
        // The same wave is fitted with refinement off and on, at the same distance limit, so their
        // column counts and worst distances can be compared.
        Call(MATCH, "FitRefined", plain, wave, plainLimits);
        Call(MATCH, "FitRefined", refined, wave, refinedLimits);
        Assert.Equal(6, plain.Points.CountU);
        Assert.InRange(refined.Points.CountU, 7, 200);
        // Refinement must cut the worst distance at least tenfold.
        Assert.True(Get<double>(refinedLimits, "WorstDistance") < Get<double>(plainLimits, "WorstDistance") / 10);
    }

    [Fact]
    public void MatchSrfG3_takes_directions_across_the_edge_per_mode_and_maps_edges_by_arc_length()
    {
        // The surface's first partials are Su = (2, 0, 0) and Sv = (0, 3, 0); the last argument
        // supplies the original direction only when the mode asks for it.
        Vector3d[] d = { new(2, 0, 0), new(0, 3, 0) };
        Vector2d Across(int n_mode, bool b_acrossV, Vector3d tangent, Vector3d original = default)
            => (Vector2d)Call(MATCH, "Across", n_mode, b_acrossV, tangent, d, () => original);
        void Same(Vector2d expected, Vector2d actual)
            => Assert.True((expected - actual).Length < 1e-9, $"expected {expected}, got {actual}");

        // Target iso direction, turned to the side of the tangent's perpendicular.
        Same(new Vector2d(0, -1), Across(2, true, new Vector3d(1, 0, 0)));
        // Reversing the tangent flips the side, so the result becomes +v.
        Same(new Vector2d(0, 1), Across(2, true, new Vector3d(-1, 0, 0)));
        Same(new Vector2d(1, 0), Across(2, false, new Vector3d(0, 1, 0)));
        // Perpendicular in the metric, scaled to unit length in space.
        Same(new Vector2d(0, -1.0 / 3), Across(3, true, new Vector3d(1, 0, 0)));
        // Preserve: the (u,v) direction whose image is the given one, unit in space.
        Vector2d kept = Across(1, true, new Vector3d(1, 0, 0), new Vector3d(1, 1, 0));
        // Solving a·Su + b·Sv = −(1, 1, 0)/√2 gives kept = (−1/(2√2), −1/(3√2)). Its image is the
        // unit original reversed, on the same −v side as the other modes for this tangent.
        Assert.True((kept.X * d[0] + kept.Y * d[1] + new Vector3d(1, 1, 0) / Math.Sqrt(2)).Length < 1e-9, $"{kept}");
        // One along the normal has no image in the plane: the perpendicular stands in.
        Same(new Vector2d(0, -1.0 / 3), Across(1, true, new Vector3d(1, 0, 0), new Vector3d(0, 0, 5)));

        // A trim running mostly in its first coordinate (1 against 0.2) is crossed in v; one
        // running mostly in its second (1 against 0.1) is not.
        Assert.True((bool)Call(MATCH, "AcrossV", new LineCurve(Point3d.Origin, new Point3d(1, 0.2, 0))));
        Assert.False((bool)Call(MATCH, "AcrossV", new LineCurve(Point3d.Origin, new Point3d(0.1, 1, 0))));

        // The target's x runs as 10 u²: a quarter of the way along is u = 0.5.
        NurbsSurface source = Rectangle(10, 1);
        // Control x values 0, 0, 10 at degree 2 make x = 10u² on the target edge.
        NurbsSurface target = Grid(3, 2, 2, 1, (i, j) => new Point3d(i == 2 ? 10 : 0, j, 0));
        var trim = new LineCurve(Point3d.Origin, new Point3d(1, 0, 0));
        var map = (Func<double, double>)Call(MATCH, "ArcLengthMap", source, trim, target, false);
        var flipped = (Func<double, double>)Call(MATCH, "ArcLengthMap", source, trim, target, true);
        // At 0.64 of the length x is 6.4, so u = √0.64 = 0.8.
        Assert.Equal(0.5, map(0.25), 3);
        Assert.Equal(0.8, map(0.64), 3);
        // Flipped, a quarter from the start is three quarters from the other end: x = 7.5, so u =
        // √0.75.
        Assert.Equal(Math.Sqrt(0.75), flipped(0.25), 3);
    }

    // ---------------------------------------------------------------- PipeSmooth

    static IList Handles(object session = null, params (double t, double r)[] v_handles)
    {
        // Handle is a non-public nested type, so the list's element type is built at run time.
        Type handle = PIPE.GetNestedType("Handle", System.Reflection.BindingFlags.NonPublic);
        // Without a session a new empty List of Handle is made; with one, handles go into the
        // session's own Handles list, so the session sees them.
        var list = session == null
            ? (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(handle))
            : Get<IList>(session, "Handles");
        foreach (var (t, r) in v_handles) list.Add(Make(PIPE, "Handle", t, r));
        return list;
    }

    [Fact]
    public void PipeSmooth_profile_orders_handles_along_the_curve_and_drops_ones_too_close()
    {
        Curve spine = Segment(Point3d.Origin, new Point3d(100, 0, 0));   // domain 0..1, length 100
        // LengthTo clamps the parameter: 0.3 gives 30, −1 gives 0 and 2 gives the full 100.
        Assert.Equal(new[] { 30.0, 0, 100 }, new[] { 0.3, -1, 2 }.Select(t => Math.Round((double)Call(PIPE, "LengthTo", spine, t), 9)));
        Assert.Equal(5.0, (double)Call(PIPE, "DefaultRadius", spine), 9);
        // Length 100 gives radius 5; a zero-length spine falls back to 1.
        Assert.Equal(1.0, (double)Call(PIPE, "DefaultRadius", Segment(Point3d.Origin, Point3d.Origin)));

        // Added out of order; the one at 80.01 is within tolerance of the one at 80 and goes.
        var profile = (Curve)Call(PIPE, "Profile", spine, Handles(null, (0.8, 2), (0, 5), (0.8001, 9)), false, 0.1);
        Near(new Point3d(-5, 0, 0), profile.PointAtStart);
        Near(new Point3d(-2, 80, 0), profile.PointAtEnd);
        // With Tangent the ends run up the axis.
        profile = (Curve)Call(PIPE, "Profile", spine, Handles(null, (0, 5), (0.5, 3), (1, 4)), true, 0.1);
        Assert.True((profile.TangentAtStart - Vector3d.YAxis).Length < 1e-6 && (profile.TangentAtEnd - Vector3d.YAxis).Length < 1e-6);
        // A single handle, or two at the same length that collapse to one, leaves no profile.
        Assert.Null(Call(PIPE, "Profile", spine, Handles(null, (0.5, 1)), false, 0.1));
        Assert.Null(Call(PIPE, "Profile", spine, Handles(null, (0.5, 1), (0.5, 3)), false, 0.1));

        // The radius table holds its ends; the nearest handle is counted along the curve.
        double[] lengths = { 10, 20 }, radii = { 2, 4 };
        // Length 5 holds the first radius, 2; 15 lies halfway and gives 3; 25 holds the last
        // radius, 4.
        Assert.Equal(new[] { 2.0, 3, 4 }, new[] { 5.0, 15, 25 }.Select(s => (double)Call(PIPE, "RadiusAt", lengths, radii, s)));
        object session = Make(PIPE, "Session");
        Set(session, "Spine", spine);
        IList handles = Handles(session, (0.1, 1), (0.45, 1));
        // The pick projects to length 30; the handles sit at lengths 10 and 45, 20 and 15 away, so
        // the second wins.
        Assert.Same(handles[1], Call(PIPE, "NearestAlong", session, new Point3d(30, 5, 0)));
    }

    [Fact]
    public void PipeSmooth_wire_rings_the_spine_evenly_with_rails_between()
    {
        object session = Make(PIPE, "Session");
        Set(session, "Spine", Segment(Point3d.Origin, new Point3d(64, 0, 0)));
        Set(session, "Tolerance", 0.01);
        Handles(session, (0, 2), (1, 2));
        // Spine 64 long with radius 2 at both ends.
        Call(PIPE, "Wire", session);

        var wires = Get<List<Curve>>(session, "Wires");
        var rings = wires.OfType<ArcCurve>().ToList();
        // 33 rings means 64 split into 32 steps of 2; the eight polylines are the rails between
        // the rings.
        Assert.Equal((33, 8), (rings.Count, wires.OfType<PolylineCurve>().Count()));
        for (int k = 0; k < 33; k++)
        {
            Assert.True(rings[k].TryGetCircle(out Circle ring));
            Assert.Equal(2, ring.Radius, 9);
            Near(new Point3d(2 * k, 0, 0), ring.Center);
        }

        // Both handles at one spot leave no profile, and the old wires go.
        Handles(session, (0, 3));
        Get<IList>(session, "Handles").RemoveAt(1);
        Call(PIPE, "Wire", session);
        Assert.Empty(Get<List<Curve>>(session, "Wires"));
    }

    // ---------------------------------------------------------------- picks and measures

    [Fact]
    public void ClippingPlaneNormal_turn_reads_signed_angles_about_the_normal_and_applies_only_the_change()
    {
        var doc = RhinoDoc.Create(null);
        Guid id = doc.Objects.AddLine(new Point3d(1, 0, 0), new Point3d(2, 0, 0));
        // The turn is about the z axis through the origin, with angles measured from (1, 0, 0).
        object turn = Make(typeof(ClippingPlaneNormalCommand), "TurnGetter", doc, id, Point3d.Origin, Vector3d.ZAxis, new Point3d(1, 0, 0));
        double Angle(Point3d at) => (double)Call(turn, "AngleTo", at);

        // Points are projected onto the plane first: (0, 3, 5) lands on +y, a quarter turn
        // counter-clockwise about +z.
        Assert.Equal(Math.PI / 2, Angle(new Point3d(0, 3, 5)), 9);
        Assert.Equal(-Math.PI / 2, Angle(new Point3d(0, -1, -2)), 9);
        // (0, 0, 4) projects onto the axis itself and reads as 0.
        Assert.Equal(0.0, Angle(new Point3d(0, 0, 4)));

        Call(turn, "TurnTo", Math.PI / 2);
        // The second call turns by only π/2 more, so the line ends half a turn from where it
        // started; applying each full angle would have left it at three quarters of a turn.
        Call(turn, "TurnTo", Math.PI);
        var line = (Curve)doc.Objects.FindId(id).Geometry;
        Near(new Point3d(-1, 0, 0), line.PointAtStart);
        Near(new Point3d(-2, 0, 0), line.PointAtEnd);
        Assert.Equal(Math.PI, (double)turn.GetType().GetProperty("Applied").GetValue(turn), 12);
    }

    static int Measure(RhinoDoc doc, Surface from, Surface onto)
    {
        Type type = typeof(DistanceBetween2FacesCommand);
        // The from face's plane, whether onto is flat and its plane, and the reach are gathered
        // here as Measure expects.
        from.TryGetPlane(out Plane plane, doc.ModelAbsoluteTolerance);
        bool b_flat = onto.TryGetPlane(out Plane ontoPlane, doc.ModelAbsoluteTolerance);
        double f_far = (double)Call(type, "Reach", from, onto);
        return (int)Call(type, "Measure", doc, from, onto, plane, b_flat, ontoPlane, f_far);
    }

    [Fact]
    public void DistanceBetween2Faces_marks_five_probes_in_one_group_onto_flat_or_curved_faces()
    {
        var doc = RhinoDoc.Create(null);
        // Two 10 by 10 squares 3 apart give five probes, each labelled 3.
        Assert.Equal(5, Measure(doc, Rectangle(10, 10), Rectangle(10, 10, 3)));
        var dots = doc.Objects.Select(o => o.Geometry).OfType<TextDot>().Select(t => t.Text).ToList();
        Assert.Equal(Enumerable.Repeat("3", 5), dots);
        // 20 objects in all, and every one reports the same group.
        Assert.Equal(20, doc.Objects.Count());
        Assert.Single(doc.Objects.Select(o => o.Attributes.GetGroupList()?.Single() ?? -1).Distinct());

        // A dome over the same square: 2 above the corners, 3 above the middle.
        doc = RhinoDoc.Create(null);
        // Biquadratic with a raised middle control point: at u = v = 0.5 the height is 2 +
        // 4·(0.5)² = 3.
        NurbsSurface dome = Grid(3, 3, 2, 2, (i, j) => new Point3d(5 * i, 5 * j, i == 1 && j == 1 ? 6 : 2));
        Assert.Equal(5, Measure(doc, Rectangle(10, 10), dome));
        dots = doc.Objects.Select(o => o.Geometry).OfType<TextDot>().Select(t => t.Text).OrderBy(s => s).ToList();
        Assert.Equal(new[] { "2", "2", "2", "2", "3" }, dots);

        // Touching faces have no gap to label.
        doc = RhinoDoc.Create(null);
        // Coincident faces give no probes and add nothing.
        Assert.Equal(0, Measure(doc, Rectangle(10, 10), Rectangle(10, 10)));
        Assert.Empty(doc.Objects);
    }

    [Fact]
    public void DistancePt2Objs_measures_to_the_face_or_its_plane_and_reports_each_gap()
    {
        Host.Start();
        Type type = typeof(DistancePt2ObjsCommand);
        var doc = RhinoDoc.Create(null);
        var face = new ObjRef(doc, doc.Objects.AddSurface(Rectangle(10, 10)));
        var from = new Point3d(20, 5, 4);
        object[] args = { face, from, true, 0.001, null };
        // With the plane flag set, (20, 5, 4) projects straight down onto the plane, outside the
        // face.
        Assert.True((bool)Call(type, "Nearest", args));
        Near(new Point3d(20, 5, 0), (Point3d)args[4]);
        args = new object[] { face, from, false, 0.001, null };
        // Without it, the closest point stays on the face edge at x = 10.
        Assert.True((bool)Call(type, "Nearest", args));
        Near(new Point3d(10, 5, 0), (Point3d)args[4]);

        // A dot and its line, grouped; a point on the face is skipped.
        var style = doc.DimStyles.Current;
        // The gap is √(10² + 5²·0 + 4²) = √116 ≈ 10.770, shown as 10.77 with two digits.
        Call(type, "Report", doc, new List<ObjRef> { face }, from, 0, 2, false, style);
        // A pick lying on the face has zero gap and adds no mark.
        Call(type, "Report", doc, new List<ObjRef> { face }, new Point3d(5, 5, 0), 0, 2, false, style);
        var marks = doc.Objects.Where(o => !(o.Geometry is Brep || o.Geometry is Surface)).ToList();
        Assert.Equal(2, marks.Count);
        Assert.Equal("10.77", marks.Select(o => o.Geometry).OfType<TextDot>().Single().Text);
        Assert.Single(marks.Select(o => o.Attributes.GetGroupList().Single()).Distinct());

        // Prompt reports number each measured pick.
        string s_out = Host.Capture(() => Call(type, "Report", doc, new List<ObjRef> { face, face }, from, 2, 2, true, style));
        // These picks report 4, the height of (20, 5, 4) above the face's plane.
        Assert.Contains("Distance1 = 4", s_out);
        Assert.Contains("Distance2 = 4", s_out);
        // Tidy turns the space into an underscore and empty text into Default; an unknown name
        // gives index 0.
        Assert.Equal(("Dimension_Style", "Default", 0), ((string)Call(type, "Tidy", "Dimension Style"), (string)Call(type, "Tidy", ""), (int)Call(type, "IndexOf", new[] { "Dot" }, "Nope")));
    }

    [Fact]
    public void DistancePt2Objs_labels_a_dot_when_more_than_fifteen_digits_are_asked()
    {
        Host.Start();
        var doc = RhinoDoc.Create(null);
        // The distance 4 with 16 digits requested still gives the plain label 4.
        Call(typeof(DistancePt2ObjsCommand), "Dot", doc, Point3d.Origin, new Point3d(0, 0, 4), 4.0, 16);
        Assert.Equal("4", doc.Objects.Select(o => o.Geometry).OfType<TextDot>().Single().Text);
    }

    [Fact]
    public void ExtendSrf4Sides_trims_each_side_back_by_a_length_along_the_surface()
    {
        Type type = typeof(ExtendSrf4SidesCommand);
        // A length of −3 moves every side 3 inward along the surface, so the 20 by 10 patch
        // becomes (3, 3) to (17, 7).
        var trimmed = (Surface)Call(type, "Resize", Rectangle(20, 10), -3.0, true);
        Near(new Point3d(3, 3, 0), trimmed.PointAt(trimmed.Domain(0).Min, trimmed.Domain(1).Min));
        Near(new Point3d(17, 7, 0), trimmed.PointAt(trimmed.Domain(0).Max, trimmed.Domain(1).Max));
        // Half the short side or more leaves nothing.
        Assert.Null(Call(type, "Resize", Rectangle(20, 10), -5.0, true));

        object[] args = { Segment(Point3d.Origin, new Point3d(10, 0, 0)), 3.0, 0.0, 0.0 };
        // Trimming 3 off each end of a 10-long segment on [0, 1] gives parameters 0.3 and 0.7.
        Assert.True((bool)Call(type, "Inset", args));
        Assert.Equal((0.3, 0.7), (Math.Round((double)args[2], 9), Math.Round((double)args[3], 9)));
    }

    [Fact]
    public void ExtendSrf4Sides_finds_the_clicked_edge_and_its_outward_line()
    {
        Type type = typeof(ExtendSrf4SidesCommand);
        NurbsSurface s = Rectangle(20, 10);
        object[] args = { s, new Point3d(25, 4, 3), 0.001, null };
        // (25, 4, 3) is closest to the east edge at (20, 4, 0).
        Assert.True((bool)Call(type, "NearestEdgePoint", args));
        Near(new Point3d(20, 4, 0), (Point3d)args[3]);

        Vector3d Along(Point3d at)
        {
            object[] a = { s, at, null };
            return (bool)Call(type, "OutwardAt", a) ? (Vector3d)a[2] : Vector3d.Unset;
        }
        // The absolute value is compared, so only the axis of the outward direction is checked,
        // not its sign.
        Assert.Equal(1, Math.Abs(Along(new Point3d(20, 4, 0)).X), 9);
        Assert.Equal(1, Math.Abs(Along(new Point3d(7, 10, 0)).Y), 9);
        Assert.Equal(1, Math.Abs(Along(new Point3d(20, 10, 0)).Y), 9);   // at a corner v wins
        // An interior point is on no edge, so OutwardAt fails and Along returns Unset.
        Assert.False(Along(new Point3d(7, 4, 0)).IsValid);

        Assert.True((bool)Call(type, "Outside", s, new Point3d(22, 4, 0)));
        Assert.False((bool)Call(type, "Outside", s, new Point3d(15, 4, 0)));
        object getter = Make(type, "ReachGetter", new Point3d(20, 4, 0), Vector3d.XAxis, s, System.Drawing.Color.Red);
        // The getter snaps picks onto the line from (20, 4, 0) along x: (25, 7, 3) becomes (25, 4,
        // 0).
        Near(new Point3d(25, 4, 0), (Point3d)Call(getter, "Snap", new Point3d(25, 7, 3)));
    }

    [Fact]
    public void ExtractISoCurvesDivide_cuts_the_middle_guide_per_mode_and_pulls_isocurves_there()
    {
        Type type = typeof(ExtractISoCurvesDivideCommand);
        Curve guide = Segment(Point3d.Origin, new Point3d(10, 0, 0));
        double[] Cuts(int n_mode, int n, double f_length, double f_gap)
            => ((double[])Call(type, "Cuts", guide, n_mode, n, f_length, f_gap)).Select(t => Math.Round(t, 6)).ToArray();
        // The guide is 10 long on [0, 1]. Mode 0 splits it into n equal parts.
        Assert.Equal(new[] { 0, 0.25, 0.5, 0.75, 1 }, Cuts(0, 4, 0, 0));
        // Mode 1 steps a fixed length of 3 from the start and leaves the remainder of 1 uncut.
        Assert.Equal(new[] { 0, 0.3, 0.6, 0.9 }, Cuts(1, 0, 3, 0));
        // Mode 2 takes its count from the length: 10 / 3 gives three equal parts, and 10 / 30
        // falls back to one.
        Assert.Equal(new[] { 0, 0.333333, 0.666667, 1 }, Cuts(2, 0, 3, 0));
        Assert.Equal(new[] { 0.0, 1 }, Cuts(2, 0, 30, 0));
        // Mode 3 uses a gap of 2.5, which gives four parts.
        Assert.Equal(new[] { 0, 0.25, 0.5, 0.75, 1 }, Cuts(3, 0, 0, 2.5));
        // Out-of-range indices, both too high and negative, clamp to 0; 2 stays.
        Assert.Equal((0, 0, 2), ((int)Call(type, "Clamp", 5, 3), (int)Call(type, "Clamp", -1, 3), (int)Call(type, "Clamp", 2, 3)));

        // Both directions of a 20 x 10 surface in four segments: five curves each way, selected.
        var doc = RhinoDoc.Create(null);
        NurbsSurface s = Rectangle(20, 10);
        var attributes = new ObjectAttributes();
        // The two calls differ only in their direction flags; the first five curves start at even
        // y steps and the next five at even x steps.
        Call(type, "Pull", doc, s, null, attributes, 1, 0, 0, 4, 1.0, 1.0);
        Call(type, "Pull", doc, s, null, attributes, 0, 1, 0, 4, 1.0, 1.0);
        var curves = doc.Objects.Select(o => (Curve)o.Geometry).ToList();
        Assert.Equal(10, curves.Count);
        Assert.True(doc.Objects.All(o => o.IsSelected(false) > 0));
        Assert.Equal(new[] { 0, 2.5, 5, 7.5, 10 }, curves.Take(5).Select(c => Math.Round(c.PointAtStart.Y, 9)));
        Assert.Equal(new[] { 0.0, 5, 10, 15, 20 }, curves.Skip(5).Select(c => Math.Round(c.PointAtStart.X, 9)));
    }

    [Fact]
    public void SphereDeformable_reads_the_meridian_halves_the_circle_and_writes_world_points()
    {
        Type type = typeof(SphereDeformableCommand);
        var doc = RhinoDoc.Create(null);
        // Arc from the south pole through (5, 0, 0) to the north pole, revolved about z into a
        // radius-5 sphere.
        var profile = new ArcCurve(new Arc(new Point3d(0, 0, -5), new Point3d(5, 0, 0), new Point3d(0, 0, 5)));
        var sphere = RevSurface.Create(profile, new Line(new Point3d(0, 0, -5), new Point3d(0, 0, 5)));
        // The same sphere is checked both as a bare surface and as a brep.
        foreach (GeometryBase g in new GeometryBase[] { sphere, Brep.CreateFromSurface(sphere) })
        {
            RhinoObject o = doc.Objects.FindId(g is Brep b ? doc.Objects.AddBrep(b) : doc.Objects.AddSurface((Surface)g));
            object[] args = { o, null, null, null };
            // The slots receive the meridian's start, end and middle points.
            Assert.True((bool)Call(type, "Meridian", args));
            Near(new Point3d(0, 0, -5), (Point3d)args[1]);
            Near(new Point3d(0, 0, 5), (Point3d)args[2]);
            Near(new Point3d(5, 0, 0), (Point3d)args[3], 1e-4);
        }
        RhinoObject line = doc.Objects.FindId(doc.Objects.AddLine(Point3d.Origin, new Point3d(1, 0, 0)));
        Assert.False((bool)Call(type, "Meridian", line, null, null, null));

        // The circle of radius 3 is halved into the arc from (−3, 0, 0) to (3, 0, 0) through (0,
        // −3, 0).
        var half = (Curve)Call(type, "HalfOf", doc.Objects.FindId(doc.Objects.AddCircle(new Circle(Plane.WorldXY, 3))));
        Near(new Point3d(-3, 0, 0), half.PointAtStart);
        Near(new Point3d(3, 0, 0), half.PointAtEnd);
        Near(new Point3d(0, -3, 0), half.PointAtNormalizedLength(0.5));
        Assert.Null(Call(type, "HalfOf", doc.Objects.FindId(doc.Objects.AddPoint(Point3d.Origin))));

        CultureInfo was = CultureInfo.CurrentCulture;
        try
        {
            // Under a culture that writes decimal commas, W must still write 1.5 with a point and
            // separate with commas.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.Equal("W1.5,-2,0.25", Call(type, "W", new Point3d(1.5, -2, 0.25)));
        }
        finally { CultureInfo.CurrentCulture = was; }
        // 3 is raised to 6; 9 is kept.
        Assert.Equal((6, 9), ((int)Call(type, "Clamp", 3), (int)Call(type, "Clamp", 9)));
    }

    [Fact]
    public void UntrimAllP_keeps_the_edges_joined_into_a_selected_loop()
    {
        var doc = RhinoDoc.Create(null);
        var attributes = new ObjectAttributes { Name = "edge" };
        // A 10 by 4 rectangle's four edges join into one closed loop of length 2·(10 + 4) = 28,
        // with the given attributes and selected.
        Call(typeof(UntrimAllPCommand), "KeepEdges", doc, Brep.CreateFromSurface(Rectangle(10, 4)), attributes, 0.001);
        RhinoObject loop = Assert.Single(doc.Objects);
        var curve = (Curve)loop.Geometry;
        Assert.True(curve.IsClosed);
        Assert.Equal(28, curve.GetLength(), 9);
        Assert.Equal("edge", loop.Attributes.Name);
        Assert.True(loop.IsSelected(false) > 0);
    }
}
