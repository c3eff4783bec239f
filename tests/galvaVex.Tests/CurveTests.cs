/*
 * Tests the curve commands' core routines directly, without running a command: fairing, end
 * matching, polyline splitting and thinning, full rounds, arrows and the rounded rectangle. Small
 * helpers build open cubics from coordinate tuples, read control points, knots and end
 * derivatives, and score smoothness, so each test can compare a result with its source in numbers.
 * Private static members of the command types are reached by reflection through CallPrivate, and a
 * private nested type is filled field by field. Tests that add objects to a RhinoDoc or draw
 * through a command call Host.Start first, then work on a fresh document.
 */
using System.Globalization;
using System.Reflection;
using galvaVex.CurveCommands;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace galvaVex.Tests;

/// <summary>
/// The rules the curve commands rest on, behind their licence check: the fairing solver, the end-match
/// solver, full-round and smooth-corner construction, the polyline splitter and the point thinning.
/// </summary>
public class CurveTests
{
    /// <summary>
    /// Default tolerance of the Near helpers, as a distance for points and as a length scale for
    /// vectors.
    /// </summary>
    internal const double EPS = 1e-6;

    /// <summary>
    /// The tuples become the control points of a non-periodic degree-3 curve, so the count of
    /// tuples is the count of control points; at least four are needed for a cubic.
    /// </summary>
    internal static NurbsCurve Cubic(params (double x, double y, double z)[] p)
        => NurbsCurve.Create(false, 3, p.Select(q => new Point3d(q.x, q.y, q.z)));

    /// <summary>An open cubic with one bump in its control polygon.</summary>
    internal static NurbsCurve Bumpy()
        => Cubic((0, 0, 0), (1, 0, 0), (2, 0.05, 0), (3, 0.6, 0), (4, -0.3, 0), (5, 0.1, 0), (6, 0, 0), (7, 0, 0));

    /// <summary>
    /// Only the locations are read, so weights are dropped; CurveFair_refuses... relies on Prepare,
    /// not on this, to deal with weights.
    /// </summary>
    internal static Point3d[] Cvs(NurbsCurve c) => c.Points.Select(p => p.Location).ToArray();

    /// <summary>Sum of squared third differences of the control points (cyclic when asked).</summary>
    static double Roughness(NurbsCurve c, bool b_cyclic = false)
    {
        // The sum adds the squared third difference P3 - 3P2 + 3P1 - P0 over each run of four
        // neighbouring points, which is zero only where the points lie on a quadratic.
        var p = Cvs(c);
        // A periodic curve's control list repeats its first Degree points at the end, so n counts
        // only the distinct ones: the 10-point ring below gives n = 10.
        int n = b_cyclic ? p.Length - c.Degree : p.Length;
        double sum = 0;
        // Open curves stop three short of the end, giving 5 terms for 8 points; cyclic ones take
        // all n runs and wrap their indices modulo n.
        for (int i = 0; i + (b_cyclic ? 0 : 3) < n; i++)
        {
            Point3d P(int k) => p[(i + k) % n];
            var d = (P(3) - P(2)) - 2 * (P(2) - P(1)) + (P(1) - P(0));
            sum += d.SquareLength;
        }
        return sum;
    }

    /// <summary>
    /// A tolerance of 0 demands the two points be exactly equal, which the fairing tests use for
    /// points that must not move at all.
    /// </summary>
    internal static void Near(Point3d a, Point3d b, double tol = EPS) => Assert.True(a.DistanceTo(b) <= tol, $"{a} != {b}");
    /// <summary>
    /// The tolerance grows with the expected vector's length once it is over 1, so long derivatives
    /// are judged relatively and short ones absolutely.
    /// </summary>
    internal static void Near(Vector3d a, Vector3d b, double tol = EPS) => Assert.True((a - b).Length <= tol * Math.Max(1, b.Length), $"{a} != {b}");

    /// <summary>
    /// Only static non-public methods are found. Values a method writes to out parameters come back
    /// in the args array, which the rounded-rectangle test reads, and any exception it throws
    /// arrives wrapped in a TargetInvocationException.
    /// </summary>
    internal static object CallPrivate(Type type, string s_name, object[] args)
        => type.GetMethod(s_name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

    // ---- curve fairing ---------------------------------------------------------------------------------------

    [Fact]
    public void CurveFair_smooths_within_tolerance_and_holds_the_kept_end_points()
    {
        var src = Bumpy();
        // The arguments are the tolerance, the number of passes and the end conditions at the
        // start and at the end; code 0 keeps only the end point itself.
        var fair = CurveFair.Fair(src, 0.2, 1, 0, 0);

        Assert.NotNull(fair);
        Assert.Equal(src.Points.Count, fair.Points.Count);
        // Fairing may move control points only: the count and every knot must be as they were.
        Assert.Equal(Enumerable.Range(0, src.Knots.Count).Select(i => src.Knots[i]), Enumerable.Range(0, fair.Knots.Count).Select(i => fair.Knots[i]));
        // The bump must be at least halved by the roughness measure above.
        Assert.True(Roughness(fair) < 0.5 * Roughness(src), $"{Roughness(fair)} vs {Roughness(src)}");
        // The 1% slack allows for rounding in Deviation when the solver works right up to the
        // tolerance.
        Assert.True(CurveFair.Deviation(src, fair) <= 0.2 * 1.01);
        Near(src.Points[0].Location, fair.Points[0].Location, 0);
        Near(src.Points[7].Location, fair.Points[7].Location, 0);
        Assert.True(src.Points[1].Location.DistanceTo(fair.Points[1].Location) > 1e-4);

        // Tangency at the start keeps two points, Curvature at the end keeps three; more passes smooth more
        var kept = CurveFair.Fair(src, 0.2, 2, 1, 2);
        var p = Cvs(kept);
        foreach (int i in new[] { 0, 1, 5, 6, 7 })
            Near(src.Points[i].Location, p[i], 0);
        // Point 3 carries the bump, so it must still move while both ends are held.
        Assert.True(p[3].DistanceTo(src.Points[3].Location) > 1e-3);
        // Two passes may each use the full tolerance, so the bound doubles.
        Assert.True(CurveFair.Deviation(src, kept) <= 2 * 0.2 * 1.01);
    }

    [Fact]
    public void CurveFair_refuses_what_it_cannot_fair_and_makes_equal_weights_polynomial()
    {
        // A line has nothing to fair, and the test expects no prepared curve for it.
        Assert.Null(CurveFair.Prepare(new LineCurve(Point3d.Origin, new Point3d(5, 0, 0))));
        // A zero tolerance leaves no room to move a point, so Fair gives null.
        Assert.Null(CurveFair.Fair(Bumpy(), 0, 1, 0, 0));
        // 5 points, 3 kept at each end: nothing is left free
        var five = Cubic((0, 0, 0), (1, 1, 0), (2, 0, 0), (3, 1, 0), (4, 0, 0));
        // Keeping three points at each end of five would overlap, leaving no free point; with code
        // 1 two are kept at each end and point 2 stays free.
        Assert.Null(CurveFair.Fair(five, 0.1, 1, 2, 2));
        Assert.NotNull(CurveFair.Fair(five, 0.1, 1, 1, 1));

        var even = Bumpy();
        // Every weight set to the same 2.0 describes the same shape as a polynomial curve, so
        // Prepare may drop the weights.
        for (int i = 0; i < even.Points.Count; i++) even.Points.SetPoint(i, even.Points[i].Location, 2.0);
        var prepared = CurveFair.Prepare(even);
        Assert.NotNull(prepared);
        Assert.False(prepared.IsRational);
        // Dropping equal weights must not change the shape: both curves are compared at one sample
        // parameter.
        Near(even.PointAt(2.3), prepared.PointAt(2.3));

        var uneven = Bumpy();
        uneven.Points.SetPoint(3, uneven.Points[3].Location, 1.5);
        // One unequal weight makes the curve truly rational, which Prepare refuses.
        Assert.Null(CurveFair.Prepare(uneven));
    }

    [Fact]
    public void CurveFair_keeps_a_periodic_curve_closed_and_smooths_it_all_round()
    {
        var ring = new List<Point3d>();
        for (int i = 0; i < 10; i++)
        {
            // A circle of ten points of radius 5 with the fourth pushed out to 6 gives the one
            // bump to smooth.
            double a = 2 * Math.PI * i / 10, r = i == 3 ? 6.0 : 5.0;
            ring.Add(new Point3d(r * Math.Cos(a), r * Math.Sin(a), 0));
        }
        // The first argument asks for a periodic curve, so the ring closes smoothly with no seam
        // point.
        var src = NurbsCurve.Create(true, 3, ring);
        Assert.True(src.IsPeriodic);

        var fair = CurveFair.Fair(src, 0.3, 1, 0, 0);

        Assert.NotNull(fair);
        Assert.True(fair.IsPeriodic);
        Assert.True(fair.IsClosed);
        // Roughness is measured cyclically here, so the seam counts like every other place.
        Assert.True(Roughness(fair, true) < 0.5 * Roughness(src, true));
        Assert.True(CurveFair.Deviation(src, fair) <= 0.3 * 1.01);
    }

    [Fact]
    public void FairAll_keeps_one_entry_per_curve_counts_failures_and_reports_the_worst_gap()
    {
        var five = Cubic((0, 0, 0), (1, 1, 0), (2, 0, 0), (3, 1, 0), (4, 0, 0));
        // Keep codes 2 and 2 need three points at each end, which the five-point curve cannot
        // give, so it must fail while both Bumpy curves fair.
        var choice = new FairChoice { Tolerance = 0.2, Passes = 1, KeepStart = 2, KeepEnd = 2 };

        // The results stay in input order, with null for each curve that failed, and the out
        // values give the largest deviation, the failure count and one gap per faired curve.
        var faired = FairCrvPtsCommand.FairAll(new List<Curve> { Bumpy(), five, Bumpy() }, choice, out double f_worst, out int n_failed, out var gaps);

        Assert.Equal(3, faired.Count);
        Assert.NotNull(faired[0]);
        Assert.Null(faired[1]);
        Assert.Equal(1, n_failed);
        Assert.Equal(2, gaps.Count);
        Assert.Equal(CurveFair.Deviation(Bumpy(), faired[0]), f_worst, 9);
        // Both faired curves are the same, so the first gap is as long as the worst deviation.
        Assert.Equal(f_worst, gaps[0].Length, 6);

        var culture = CultureInfo.CurrentCulture;
        // Invariant culture makes the decimal point a dot; the previous culture is restored in
        // finally so later tests keep their own.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            var L = ZensaVan.Localization.Localizer.Create();
            FairCrvPtsCommand.Strings.Register(L);
            // The deviation is shown rounded to five decimals: 0.123456 becomes 0.12346.
            Assert.Equal("Maximum deviation: 0.12346", FairCrvPtsCommand.Report(L, 0.123456, 0));
            // A non-zero failure count adds its sentence after two spaces.
            Assert.Equal("Maximum deviation: 0  2 curve(s) could not be faired (too few control points for the end conditions).",
                FairCrvPtsCommand.Report(L, 0, 2));
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    // ---- end match -------------------------------------------------------------------------------------------

    internal static NurbsCurve Source()
        => Cubic((0, 0, 0), (1, 0.1, 0), (2, 0.3, 0), (3, 0.2, 0), (4, 0, 0), (5, -0.2, 0), (6, 0, 0), (7, 0.1, 0));

    /// <summary>
    /// This cubic ends at the origin, where Source starts, so the end match starts from curves
    /// already touching.
    /// </summary>
    internal static NurbsCurve Target() => Cubic((-4, -2, 0), (-3, -0.5, 0.5), (-1.5, 0.2, 0.8), (0, 0.3, 0));

    /// <summary>
    /// Knot values in order, as the EndMatch constructor takes them.
    /// </summary>
    internal static double[] Knots(NurbsCurve c) => Enumerable.Range(0, c.Knots.Count).Select(i => c.Knots[i]).ToArray();

    /// <summary>The target's point and derivatives at its end, as MatchG3 hands them to the solver.</summary>
    internal static Vector3d[] TargetJet(NurbsCurve target) => target.DerivativeAt(target.Domain.Max, 3, CurveEvaluationSide.Below);

    internal static EndMatch Match(NurbsCurve work, NurbsCurve target, int n_level, int n_keep)
    {
        // Index 0 is the end point and 1 to 3 the first three derivatives, each wrapped as a
        // one-element array.
        var d = TargetJet(target);
        // The control points are passed as a single row, so row 0 is the only one the tests read
        // back.
        return new EndMatch(new[] { Cvs(work) }, Knots(work), work.Degree, new[] { new[] { d[0] }, new[] { d[1] }, new[] { d[2] }, new[] { d[3] } }, n_level, n_keep);
    }

    internal static NurbsCurve Shape(NurbsCurve work, EndMatch s)
    {
        // The duplicate keeps the work curve's degree and knots; only its control points are
        // replaced by the solver's row 0.
        var shape = (NurbsCurve)work.Duplicate();
        for (int j = 0; j < shape.Points.Count; j++) shape.Points.SetPoint(j, s.Result[0][j]);
        return shape;
    }

    /// <summary>Unit tangent, curvature vector and its arc-length derivative at the start of a curve.</summary>
    internal static Vector3d[] StartJet(Curve c)
    {
        // Derivatives are taken from above at the start, the side that meets the target's end.
        var d = c.DerivativeAt(c.Domain.Min, 3, CurveEvaluationSide.Above);
        return EndMatch.ArcJet(d[1], d[2], d[3]);
    }

    [Fact]
    public void EndMatch_meets_the_target_up_to_its_level_and_leaves_the_kept_tail()
    {
        var work = Source();
        var target = Target();
        var d = TargetJet(target);
        // The target's jet is expressed by arc length, so it can be compared with the result
        // regardless of how either curve is parameterised.
        var want = EndMatch.ArcJet(d[1], d[2], d[3]);

        // Level n must match position plus the first n entries of the jet: tangent, curvature,
        // then the curvature's arc-length derivative.
        for (int n_level = 0; n_level <= 3; n_level++)
        {
            var match = Match(work, target, n_level, 1);
            var shape = Shape(work, match);
            var got = StartJet(shape);

            Near(new Point3d(d[0]), shape.PointAtStart);
            for (int k = 0; k < n_level; k++)
                Near(want[k], got[k], 1e-6);
            // Below level 3 the next entry must still differ, so a level never matches more than
            // it asks for.
            if (n_level < 3)
                Assert.True((want[n_level] - got[n_level]).Length > 1e-3, $"level {n_level} matched order {n_level + 1} too");
            // A positive Alpha keeps the new tangent running the same way as the target's.
            Assert.True(match.Alpha > 0);
            // keep 1: the last two points stay
            Near(work.Points[6].Location, shape.Points[6].Location, 1e-12);
            Near(work.Points[7].Location, shape.Points[7].Location, 1e-12);
            Assert.True(shape.Points[5].Location.DistanceTo(work.Points[5].Location) > 1e-6);
        }

        // The test expects six rows for level 3 with one kept point.
        Assert.Equal(6, EndMatch.RowsNeeded(3, 1));
        // A four-point cubic has too few points for level 2 with one kept, and the constructor
        // throws.
        Assert.Throws<ArgumentException>(() => Match(Cubic((0, 0, 0), (1, 0, 0), (2, 0, 0), (3, 0, 0)), target, 2, 1));
        var quadratic = NurbsCurve.Create(false, 2, Cvs(work));
        // A quadratic cannot carry the third-order match of level 3, even with nothing kept.
        Assert.Throws<ArgumentException>(() => Match(quadratic, target, 3, 0));
    }

    [Fact]
    public void EndMatch_drag_sets_and_holds_its_value_and_save_restore_reset_undo_it()
    {
        var work = Source();
        var target = Target();
        var want = EndMatch.ArcJet(TargetJet(target)[1], TargetJet(target)[2], TargetJet(target)[3]);
        // Level 2 matches tangent and curvature, which leaves the handles free to be dragged.
        var match = Match(work, target, 2, 0);
        // The saved state is restored further down to undo the drag.
        var saved = match.Save();
        var h1 = match.Handle(0, 1);
        var slide = match.Slide(0);
        // A direction at right angles to the slide, lying in the XY plane, lets the test drag off
        // the slide line.
        var across = Vector3d.CrossProduct(slide, Vector3d.ZAxis);
        across.Unitize();

        // only the part of the drag along the slide counts
        match.Drag(0, 1, h1 + 2 * slide + 5 * across);
        // Dragging handle 1 fixes Alpha by hand, while Beta stays automatic.
        Assert.False(match.AutoAlpha);
        Assert.True(match.AutoBeta);
        Near(h1 + 2 * slide, match.Handle(0, 1), 1e-9);
        // Even with Alpha set by hand, tangent and curvature still match at level 2.
        var jet = StartJet(Shape(work, match));
        Near(want[0], jet[0]);
        Near(want[1], jet[1]);

        match.Restore(saved);
        Assert.True(match.AutoAlpha);
        Near(h1, match.Handle(0, 1), 1e-9);

        // dragged far behind the end the tangent is never reversed
        match.Drag(0, 1, h1 - 1000 * slide);
        Assert.True(match.Alpha > 0);
        Assert.True(StartJet(Shape(work, match))[0] * want[0] > 0.999);

        // Holding index 2 fixes Beta only; Gamma stays automatic.
        match.Hold(2);
        Assert.False(match.AutoBeta);
        Assert.True(match.AutoGamma);
        // Reset returns every factor to automatic and the handle to where it started.
        match.Reset();
        Assert.True(match.AutoAlpha && match.AutoBeta && match.AutoGamma);
        Near(h1, match.Handle(0, 1), 1e-9);
    }

    [Fact]
    public void EndMatch_splits_the_longest_span_first_and_the_earliest_on_a_tie()
    {
        // Bezier cubic: knots 0,0,0,1,1,1
        Assert.Equal(new[] { 0.5, 0.25 }, EndMatch.Splits(new double[] { 0, 0, 0, 1, 1, 1 }, 3, 4, 6));
        // spans 0..1 and 1..3: 2 first, then the tie goes to 0..1
        Assert.Equal(new[] { 2.0, 0.5 }, EndMatch.Splits(new double[] { 0, 0, 0, 1, 3, 3, 3 }, 3, 5, 7));
        // The third and fourth arguments differ by the number of splits each case expects, 2, 2
        // and then 0, so equal values give none.
        Assert.Empty(EndMatch.Splits(new double[] { 0, 0, 0, 1, 3, 3, 3 }, 3, 5, 5));
    }

    [Fact]
    public void EndMatch_arc_jets_ignore_the_parameter_speed_and_the_linear_solver_pivots()
    {
        // circle of radius 2 run at speed 6: tangent, curvature 1/2 towards the centre, -k^2 T
        var circle = EndMatch.ArcJet(new Vector3d(0, 6, 0), new Vector3d(-18, 0, 0), new Vector3d(0, -54, 0));
        Near(new Vector3d(0, 1, 0), circle[0]);
        Near(new Vector3d(-0.5, 0, 0), circle[1]);
        Near(new Vector3d(0, -0.25, 0), circle[2]);

        // the same point of a curve reparameterised by u(t) with u' = 2, u'' = 3, u''' = 5
        Vector3d c1 = new Vector3d(1, 2, 0.5), c2 = new Vector3d(-0.3, 0.4, 1), c3 = new Vector3d(0.7, -1, 0.2);
        var a = EndMatch.ArcJet(c1, c2, c3);
        var b = EndMatch.ArcJet(2 * c1, 4 * c2 + 3 * c1, 8 * c3 + 18 * c2 + 5 * c1);
        for (int k = 0; k < 3; k++) Near(a[k], b[k], 1e-9);

        // the average keeps a unit tangent, a curvature square to it, and the -k^2 T part in the third
        var mirror = EndMatch.ArcJet(new Vector3d(2, 1, 0), new Vector3d(0.1, -0.5, 0.3), new Vector3d(0, 0.2, 0.1));
        // The averaged jet is checked for the three properties any arc-length jet has: a unit
        // tangent, curvature at right angles to it, and the third entry's tangent part equal to
        // -k².
        var avg = EndMatch.AverageJet(a, mirror);
        Assert.Equal(1, avg[0].Length, 12);
        Assert.Equal(0, avg[1] * avg[0], 12);
        Assert.Equal(-(avg[1] * avg[1]), avg[2] * avg[0], 12);
        // A second jet with a reversed tangent is brought into line, so the average still runs
        // along a.
        Near(a[0], EndMatch.AverageJet(a, new[] { -a[0], a[1], a[2] })[0]);

        // The zero in the first pivot forces a row exchange; the two columns of the right side are
        // solved together, (1, 2) and (1, 4).
        var x = EndMatch.SolveLinear(new double[,] { { 0, 2 }, { 3, 1 } }, new double[,] { { 4, 8 }, { 5, 7 } });
        // Rounding to 12 places absorbs floating-point noise in the elimination.
        Assert.Equal(new[] { 1.0, 2.0, 1.0, 4.0 }, new[] { x[0, 0], x[1, 0], x[0, 1], x[1, 1] }.Select(v => Math.Round(v, 12)));
    }

    [Fact]
    public void MatchChoice_clones_independently_and_SameTarget_ignores_level_and_keep()
    {
        // Level and Keep set how closely to match, the other fields what to match against.
        var a = new MatchChoice { Level = 3, Keep = 1, Average = true, IsoMode = 2 };
        var b = a.Clone();
        b.Level = 0;
        b.Keep = -1;
        Assert.Equal(3, a.Level);
        // Changing only Level and Keep leaves the target the same, and a null choice never
        // matches.
        Assert.True(a.SameTarget(b));
        Assert.False(a.SameTarget(null));
        // Each change below touches one of the remaining fields, and every one of them must count
        // as a new target.
        foreach (Action<MatchChoice> change in new Action<MatchChoice>[]
            { c => c.Average = false, c => c.IsoMode = 1, c => c.Refine = false, c => c.RefineDistance = 0.02, c => c.RefineAngle = 2, c => c.RefineCurvature = 0.1 })
        {
            var c = a.Clone();
            change(c);
            Assert.False(a.SameTarget(c));
        }
    }

    // ---- polyline splitter and point thinning ------------------------------------------------------------

    static Polyline Poly(params (double x, double y)[] p) => new Polyline(p.Select(q => new Point3d(q.x, q.y, 0)));

    [Fact]
    public void PolylineSplitter_splits_open_lines_at_turns_beyond_the_limit_sharing_the_corner()
    {
        // a doubled vertex on a straight run, a 30 degree bend, then a 90 degree corner
        var s30 = Math.Tan(Math.PI / 6) * 5;
        // The doubled (5, 0) makes a zero-length segment, which must not count as a turn.
        var line = Poly((0, 0), (5, 0), (5, 0), (10, 0), (15, s30), (15, 20));
        // A 45° limit passes the 30° bend and splits only at the 60° one.
        Assert.Equal(new[] { new Point3d(15, s30, 0) }, PolylineSplitter.Corners(line, 45));
        Assert.Equal(new[] { new Point3d(10, 0, 0), new Point3d(15, s30, 0) }, PolylineSplitter.Corners(line, 20));

        var pieces = PolylineSplitter.Split(line, 20);
        Assert.Equal(3, pieces.Count);
        // The first piece keeps the doubled vertex, so it has four points and ends on the first
        // corner.
        Assert.Equal(4, pieces[0].Count);
        Assert.Equal(new Point3d(10, 0, 0), pieces[0][3]);
        // Neighbouring pieces share their corner point, so together they cover the whole length.
        Assert.Equal(new Point3d(10, 0, 0), pieces[1][0]);
        Assert.Equal(new Point3d(15, s30, 0), pieces[2][0]);
        Assert.Equal(line.Length, pieces.Sum(p => p.Length), 9);

        // A limit above every turn leaves one piece equal to the input.
        Assert.Equal(line, Assert.Single(PolylineSplitter.Split(line, 95)));
        var two = Poly((0, 0), (1, 1));
        // A two-point line has no inner vertex to turn at and comes back as the very same object.
        Assert.Same(two, Assert.Single(PolylineSplitter.Split(two, 1)));
        Assert.Empty(PolylineSplitter.Split(null, 1));
    }

    [Fact]
    public void PolylineSplitter_turns_a_closed_line_to_start_at_its_first_corner()
    {
        var square = Poly((0, 0), (10, 0), (10, 10), (0, 10), (0, 0));
        var pieces = PolylineSplitter.Split(square, 45);
        Assert.Equal(4, pieces.Count);
        Assert.All(pieces, p => Assert.Equal(2, p.Count));
        // The pieces run from (10, 0) and the last one closes back on it, yet the origin still
        // starts a piece of its own.
        Assert.Equal(new Point3d(10, 0, 0), pieces[0][0]);
        Assert.Equal(new Point3d(10, 0, 0), pieces[3][1]);
        Assert.Contains(pieces, p => p[0] == Point3d.Origin);
        // the seam vertex is a corner too
        Assert.Equal(new[] { Point3d.Origin, new Point3d(10, 0, 0), new Point3d(10, 10, 0), new Point3d(0, 10, 0) }, PolylineSplitter.Corners(square, 45));

        // 36 segments of 10° each, every turn well under 45°.
        var round = new Polyline(Enumerable.Range(0, 37).Select(i => new Point3d(Math.Cos(i * Math.PI / 18), Math.Sin(i * Math.PI / 18), 0)));
        // The last point is set to the first so the loop closes exactly despite rounding in cos
        // and sin of 2π.
        round[36] = round[0];
        Assert.Same(round, Assert.Single(PolylineSplitter.Split(round, 45)));
    }

    [Fact]
    public void PolylineSplitter_smooths_by_interpolation_or_rebuild()
    {
        var line = Poly((0, 0), (3, 2), (6, 1), (9, 4), (12, 0));
        // Mode 0 builds a degree-3 curve that must pass through every vertex.
        var through = PolylineSplitter.Smoothed(line, 0, 3, 0, 0, 0);
        foreach (var p in line)
        {
            Assert.True(through.ClosestPoint(p, out double t));
            Near(p, through.PointAt(t), 1e-6);
        }
        // Mode 1 rebuilds to the given count of points and degree, 7 and 2, keeping the two end
        // points.
        var rebuilt = (NurbsCurve)PolylineSplitter.Smoothed(line, 1, 2, 7, 0, 0);
        Assert.Equal(7, rebuilt.Points.Count);
        Assert.Equal(2, rebuilt.Degree);
        Near(line[0], rebuilt.PointAtStart);
        Near(line[4], rebuilt.PointAtEnd);
        // A single point has nothing to smooth, so the result is null.
        Assert.Null(PolylineSplitter.Smoothed(Poly((1, 1)), 0, 3, 0, 0, 0));
    }

    [Fact]
    public void PolylineToCrv_thins_from_the_last_kept_vertex_and_divides_other_curves()
    {
        var xs = new[] { 0, 1, 1.5, 2.2, 5, 5.3 };
        var line = new PolylineCurve(xs.Select(x => new Point3d(x, x * x / 10, 0)));
        // Each vertex is measured from the last one kept: 1.5 lies about 0.52 from 1 and is
        // dropped, 2.2 lies 1.2 from 1 and stays; the last vertex, 5.3, is kept though it lies
        // about 0.43 from 5.
        var kept = PolylineToCrvCommand.Kept(line, 1.0);
        Assert.Equal(new[] { 0, 1, 2.2, 5, 5.3 }, kept.Select(p => p.X));

        // a closed polyline keeps its closing vertex once
        var loop = new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(4, 4, 0), new Point3d(0, 4, 0), new Point3d(0, 0, 0) });
        // The sides are 4 long against a distance of 3, so all five points stay, the first
        // repeated as the closing vertex.
        var ring = PolylineToCrvCommand.Kept(loop, 3);
        Assert.Equal(5, ring.Count);
        Assert.Equal(ring[0], ring[4]);

        // a circle of length 20 pi at distance 5: 12 pieces, 13 points closing on the start
        var circle = new ArcCurve(new Circle(Plane.WorldXY, 10));
        // 20π ≈ 62.8 divided by 5 gives 12 equal pieces, so each chord is 2·10·sin(π/12).
        var divided = PolylineToCrvCommand.Kept(circle, 5);
        Assert.Equal(13, divided.Count);
        Near(divided[0], divided[12]);
        Assert.Equal(20 * Math.Sin(Math.PI / 12), divided[0].DistanceTo(divided[1]), 6);
        var arc = new ArcCurve(new Arc(Plane.WorldXY, 10, Math.PI / 2));
        // A quarter arc 15.7 long against a distance of 50 still comes back as three points.
        Assert.Equal(3, PolylineToCrvCommand.Kept(arc, 50).Count);

        // The smooth curve runs from the first kept point to the last and passes through the inner
        // ones.
        var smooth = PolylineToCrvCommand.Smooth(kept);
        Near(kept[0], smooth.PointAtStart);
        Near(kept[4], smooth.PointAtEnd);
        Assert.True(smooth.ClosestPoint(kept[2], out double t));
        Near(kept[2], smooth.PointAt(t), 1e-6);
        Assert.Null(PolylineToCrvCommand.Smooth(new List<Point3d> { Point3d.Origin }));
    }

    // ---- full round and smooth corner ---------------------------------------------------------------------

    static (Curve, string, Point3d) FullRoundMake(Curve a, Curve middle, Curve b)
        => ((Curve)CallPrivate(typeof(FullRoundCrvCommand), "Make", new object[] { a, middle, b, 0.001 }), FullRound.NO_FULL_ROUND, Point3d.Unset);

    static Curve Line(double x0, double y0, double x1, double y1) => new LineCurve(new Point3d(x0, y0, 0), new Point3d(x1, y1, 0));

    [Fact]
    public void FullRoundCrv_rounds_three_lines_with_the_circle_tangent_to_all_three()
    {
        // In a U 4 wide, the circle touching all three lines has radius 2 and centre (2, 8), so
        // each side shrinks to 8 and a half circle of length 2π replaces the top: 16 + 2π.
        var (u, _, _) = FullRoundMake(Line(0, 0, 0, 10), Line(0, 10, 4, 10), Line(4, 10, 4, 0));
        Assert.NotNull(u);
        Near(Point3d.Origin, u.PointAtStart);
        Near(new Point3d(4, 0, 0), u.PointAtEnd);
        Assert.Equal(16 + 2 * Math.PI, u.GetLength(), 4);
        Assert.True(u.ClosestPoint(new Point3d(2, 10, 0), out double t));
        Near(new Point3d(2, 10, 0), u.PointAt(t), 1e-6);

        // a skewed trio: the arc is tangent where it leaves each side and its centre is one radius off all three
        var sides = new[] { new Line(0, 0, 0, 0, 10, 0), new Line(0, 10, 0, 6, 13, 0), new Line(6, 13, 0, 7, 2, 0) };
        var (skew, _, _) = FullRoundMake(new LineCurve(sides[0]), new LineCurve(sides[1]), new LineCurve(sides[2]));
        var segs = skew.DuplicateSegments();
        Assert.Equal(3, segs.Length);
        // Tangents agree at both joins, so the arc leaves each side smoothly.
        Near(segs[0].TangentAtEnd, segs[1].TangentAtStart, 1e-6);
        Near(segs[1].TangentAtEnd, segs[2].TangentAtStart, 1e-6);
        Assert.True(segs[1].TryGetArc(out Arc arc, 1e-9));
        // The distance is taken to the infinite lines, as the third argument asks, so the centre
        // is checked against each line and not just its segment.
        Assert.All(sides, side => Assert.Equal(arc.Radius, side.DistanceTo(arc.Center, false), 6));
    }

    [Fact]
    public void FullRound_Apply_replaces_each_three_segment_polyline_or_joins_three_curves_into_one()
    {
        Host.Start();
        var doc = RhinoDoc.Create(null);
        var u = doc.Objects.AddPolyline(new[] { Point3d.Origin, new Point3d(0, 10, 0), new Point3d(4, 10, 0), new Point3d(4, 0, 0) });
        var two = doc.Objects.AddPolyline(new[] { Point3d.Origin, new Point3d(5, 5, 0), new Point3d(9, 0, 0) });
        var reports = new List<string>();

        // The three-segment polyline is replaced, while the two-segment one is only reported and
        // left as it was; the run still counts as a success.
        var rc = FullRound.Apply(doc, new[] { new ObjRef(doc, u), new ObjRef(doc, two) }, FullRoundMake, reports.Add);

        Assert.Equal(Rhino.Commands.Result.Success, rc);
        Assert.Equal(new[] { FullRound.NEED_3_SEGMENTS }, reports);
        Assert.Equal(16 + 2 * Math.PI, ((Curve)doc.Objects.FindId(u).Geometry).GetLength(), 4);
        Assert.Equal(2, ((Curve)doc.Objects.FindId(two).Geometry).DuplicateSegments().Length);

        // three separate lines, picked in any order: the middle is found, the sides follow it cyclically
        doc = RhinoDoc.Create(null);
        var a = doc.Objects.AddLine(new Point3d(0, 10, 0), Point3d.Origin);
        var m = doc.Objects.AddLine(new Point3d(4, 10, 0), new Point3d(0, 10, 0));
        // Only the last line has a name, which lets the test see whose attributes the joined curve
        // keeps.
        var b = doc.Objects.AddLine(new Point3d(4, 0, 0), new Point3d(4, 10, 0), new ObjectAttributes { Name = "side" });
        var picked = new[] { a, m, b }.Select(id => new ObjRef(doc, id)).ToList();

        rc = FullRound.Apply(doc, picked, FullRoundMake, reports.Add);

        Assert.Equal(Rhino.Commands.Result.Success, rc);
        // The three lines are replaced by one object, which keeps the name "side".
        var made = Assert.Single(doc.Objects.GetObjectList(ObjectType.AnyObject));
        Assert.Equal("side", made.Attributes.Name);
        Assert.Equal(16 + 2 * Math.PI, ((Curve)made.Geometry).GetLength(), 4);

        // no round: the key is reported and the three stay
        doc = RhinoDoc.Create(null);
        // Three parallel lines admit no round.
        var ids = new[] { doc.Objects.AddLine(Point3d.Origin, new Point3d(0, 10, 0)), doc.Objects.AddLine(new Point3d(3, 0, 0), new Point3d(3, 10, 0)), doc.Objects.AddLine(new Point3d(9, 0, 0), new Point3d(9, 10, 0)) };
        reports.Clear();
        // The stub returns no curve, so Apply reports NO_FULL_ROUND, returns Nothing and leaves
        // all three lines.
        rc = FullRound.Apply(doc, ids.Select(id => new ObjRef(doc, id)).ToList(), (x, y, z) => (null, null, Point3d.Unset), reports.Add);
        Assert.Equal(Rhino.Commands.Result.Nothing, rc);
        Assert.Equal(new[] { FullRound.NO_FULL_ROUND }, reports);
        Assert.Equal(3, doc.Objects.Count);
    }

    [Fact]
    public void FilletCornerCutting_takes_the_clicked_end_even_on_its_end_parameter()
    {
        var line = Line(0, 0, 10, 0);
        // A click exactly on either end parameter must give that same end back.
        Assert.Equal(line.Domain.Min, (double)CallPrivate(typeof(FilletCornerCuttingCommand), "NearEnd", new object[] { line, line.Domain.Min }));
        Assert.Equal(line.Domain.Max, (double)CallPrivate(typeof(FilletCornerCuttingCommand), "NearEnd", new object[] { line, line.Domain.Max }));
    }

    [Fact]
    public void ArrowsByCrvs_lays_the_arrow_on_the_curve_under_a_moved_construction_plane()
    {
        Host.Start();
        // Shape is a private nested type, so it is created and filled through reflection by field
        // name.
        Type shape_type = typeof(ArrowsByCrvsCommand).GetNestedType("Shape", BindingFlags.NonPublic);
        object shape = Activator.CreateInstance(shape_type);
        foreach (var (s_field, v) in new (string, object)[] { ("Kind", 0), ("Side", 1), ("Line", 1.0), ("HeadWide", 3.0), ("HeadLong", 2.0) })
            shape_type.GetField(s_field).SetValue(shape, v);
        var cplane = Plane.WorldXY;
        // The moved plane stays parallel to world XY but sits at a height of 5.
        cplane.Origin = new Point3d(3, 4, 5);
        BoundingBox Drawn(Plane p_plane)
        {
            var doc = RhinoDoc.Create(null);
            // The private Draw adds its arrow to the fresh document, where it must be the only
            // object.
            CallPrivate(typeof(ArrowsByCrvsCommand), "Draw", new object[] { doc, Line(0, 0, 20, 0), shape, p_plane, false, 0.0, 0.001 });
            return Assert.Single(doc.Objects.GetObjectList(ObjectType.AnyObject)).Geometry.GetBoundingBox(true);
        }

        // a construction plane parallel to world XY gives the same arrow on the curve
        var box = Drawn(Plane.WorldXY);
        Near(box.Min, Drawn(cplane).Min, 1e-6);
        Near(box.Max, Drawn(cplane).Max, 1e-6);
        // The arrow lies flat at z 0, on the curve, not on the plane's height of 5.
        Assert.Equal(0, box.Min.Z, 6);
        Assert.Equal(0, box.Max.Z, 6);
    }

    [Fact]
    public void RoundedRectangleSmooth_builds_a_closed_stadium_whose_ends_rise_smoothly_to_the_round()
    {
        // The two nulls receive the out values; Invoke writes them back into args.
        var args = new object[] { Point3d.Origin, new Point3d(20, 0, 0), new Point3d(14, 0, 0), Plane.WorldXY, 0.5, 0.001, null, null };
        var outline = (Curve)CallPrivate(typeof(RoundedRectangleSmoothCommand), "Make", args);

        Assert.NotNull(outline);
        Assert.True(outline.IsClosed);
        // The two points returned lie 3 in from each end, matching the round's radius 3 below.
        Near(new Point3d(17, 0, 0), (Point3d)args[6]);
        Near(new Point3d(3, 0, 0), (Point3d)args[7]);
        var segs = outline.DuplicateSegments();
        var box = BoundingBox.Empty;
        foreach (var s in segs) box.Union(s.GetBoundingBox(true));
        // The outline fills x 0 to 20 and y -3 to 3.
        Near(new Point3d(0, -3, 0), box.Min, 1e-3);
        Near(new Point3d(20, 3, 0), box.Max, 1e-3);
        // each end leaves its straight sides with zero curvature and tangent to them, and touches the end line
        var ends = segs.OfType<NurbsCurve>().ToList();
        Assert.Equal(2, ends.Count);
        foreach (var c in ends)
        {
            // Both ends of each round start from zero curvature, so the straight sides flow into
            // it.
            Assert.True(c.CurvatureAt(c.Domain.Min).Length < 1e-6 && c.CurvatureAt(c.Domain.Max).Length < 1e-6);
            Assert.Equal(1, Math.Abs(c.TangentAtStart.X), 9);
            Assert.Equal(1, Math.Abs(c.TangentAtEnd.X), 9);
            // At its middle the round bends like a circle of radius 3; one decimal place leaves
            // room for the smooth blend.
            Assert.Equal(1 / 3.0, c.CurvatureAt(c.Domain.Mid).Length, 1);
        }
        // The round reaches the end line at x 20.
        Assert.Equal(20, ends.Max(c => c.PointAt(c.Domain.Mid).X), 3);

        // the third point must set the width on the line through the first two
        args = new object[] { Point3d.Origin, new Point3d(20, 0, 0), new Point3d(14, 3, 0), Plane.WorldXY, 0.5, 0.001, null, null };
        // A third point off the line through the first two gives no outline, and the out point
        // stays Unset.
        Assert.Null(CallPrivate(typeof(RoundedRectangleSmoothCommand), "Make", args));
        Assert.Equal(Point3d.Unset, (Point3d)args[6]);

        // a fillet between parallel sides has no corner to smooth
        var fillet = new ArcCurve(new Arc(new Point3d(-2, 0, 0), new Vector3d(1, 0, 0), new Point3d(0, 2, 0)));
        // With both sides on one line there is no corner to smooth, so Solve gives null.
        Assert.Null(SmoothCorner.Solve(Line(-10, 0, 0, 0), Line(0, 0, 10, 0), fillet, 2, 0.5, out _, out _));
    }
}
