using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using galvaVex.EditCommands;
using galvaVex.MeshCommands;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace galvaVex.Tests;

/// <summary>
/// Behind the licence check of the edit, surface and mesh commands: the control-point rules
/// (degree change, kink split, transposing and reversing grids, symmetry of control points), the
/// grass blades and their preview, and (in the .Surface part) the surface commands' own maths.
/// </summary>
public partial class EditSurfaceMeshTests
{
    const BindingFlags ALL = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

    /// <summary>Calls a method a command keeps to itself, by name and argument count; a Type calls a static one.</summary>
    static object Call(object on, string s_name, params object[] args)
    {
        Type t = on as Type ?? on.GetType();
        MethodInfo m = t.GetMethods(ALL).Single(x => x.Name == s_name && x.GetParameters().Length == args.Length);
        try { return m.Invoke(on is Type ? null : on, args); }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
    }

    /// <summary>An instance of a command's private nested class.</summary>
    static object Make(Type owner, string s_nested, params object[] args)
        => Activator.CreateInstance(owner.GetNestedType(s_nested, BindingFlags.NonPublic), ALL, null, args, null);

    static void Set(object o, string s_field, object value) => o.GetType().GetField(s_field, ALL).SetValue(o, value);
    static T Get<T>(object o, string s_field) => (T)o.GetType().GetField(s_field, ALL).GetValue(o);

    static void Near(Point3d expected, Point3d actual, double tol = 1e-6)
        => Assert.True(expected.DistanceTo(actual) < tol, $"expected {expected}, got {actual}");

    static void Near(IList<Point3d> expected, IList<Point3d> actual, double tol = 1e-6)
    {
        Assert.Equal(expected.Count, actual.Count);
        for (int i = 0; i < expected.Count; i++) Near(expected[i], actual[i], tol);
    }

    /// <summary>A control grid of distinct points (or the given ones) at the given degrees.</summary>
    static NurbsSurface Grid(int nu, int nv, int du, int dv, Func<int, int, Point3d> at = null)
    {
        NurbsSurface s = NurbsSurface.Create(3, false, du + 1, dv + 1, nu, nv);
        for (int i = 0; i < nu; i++)
            for (int j = 0; j < nv; j++)
                s.Points.SetPoint(i, j, at?.Invoke(i, j) ?? new Point3d(i * 2, j * 3, (i * j) % 3));
        return s;
    }

    static Point3d Cp(NurbsSurface s, int i, int j) => s.Points.GetControlPoint(i, j).Location;

    static IEnumerable<(double u, double v)> Samples(Surface s)
    {
        foreach (double a in new[] { 0.0, 0.31, 0.77, 1.0 })
            foreach (double b in new[] { 0.0, 0.45, 1.0 })
                yield return (s.Domain(0).ParameterAt(a), s.Domain(1).ParameterAt(b));
    }

    // ---------------------------------------------------------------- control points

    [Fact]
    public void ChangeDegreePtSrf_rebuilds_rows_at_the_new_degrees_on_the_same_points()
    {
        Host.Start();
        var cmd = ChangeDegreePtSrfCommand.Instance;
        NurbsSurface s = Grid(5, 4, 3, 3);

        // V asks degree 5, which four points cannot carry: it falls back to 3.
        var made = (NurbsSurface)Call(cmd, "ChangeDegreeSrf", s, 2, 5);
        Assert.Equal((2, 3, 5, 4), (made.Degree(0), made.Degree(1), made.Points.CountU, made.Points.CountV));
        Assert.True(made.IsValid);
        for (int i = 0; i < 5; i++)
            for (int j = 0; j < 4; j++)
                Near(Cp(s, i, j), Cp(made, i, j));
        Near(s.PointAt(s.Domain(0).Max, s.Domain(1).Min), made.PointAt(made.Domain(0).Max, made.Domain(1).Min));

        // A periodic row keeps only its distinct points and stays periodic at the new degree.
        var ring = NurbsCurve.Create(true, 3, new[] { new Point3d(0, 0, 0), new Point3d(4, 0, 0), new Point3d(5, 3, 0), new Point3d(2, 5, 0), new Point3d(-1, 3, 0) });
        var again = (NurbsCurve)Call(cmd, "ChangeDegreeCrv", ring, 2);
        Assert.True(again.IsPeriodic);
        Assert.Equal((2, 7), (again.Degree, again.Points.Count));
    }

    [Fact]
    public void ControlPoint2KinkSrf_splits_at_the_row_nearest_the_grip_and_both_pieces_share_it()
    {
        Host.Start();
        var cmd = ControlPoint2KinkSrfCommand.Instance;
        NurbsSurface s = Grid(6, 4, 3, 2);

        var pieces = (List<NurbsSurface>)Call(cmd, "DivideSrfAtPt", s, Cp(s, 2, 1) + new Vector3d(0.2, 0.1, 0));
        Assert.Equal(2, pieces.Count);
        Assert.Equal((3, 2), (pieces[0].Points.CountU, pieces[0].Degree(0)));
        Assert.Equal((4, 3), (pieces[1].Points.CountU, pieces[1].Degree(0)));
        for (int j = 0; j < 4; j++)
        {
            Near(Cp(s, 0, j), Cp(pieces[0], 0, j));
            Near(Cp(s, 2, j), Cp(pieces[0], 2, j));
            Near(Cp(s, 2, j), Cp(pieces[1], 0, j));
            Near(Cp(s, 5, j), Cp(pieces[1], 3, j));
        }
        double v = s.Domain(1).ParameterAt(0.4);
        Near(pieces[0].PointAt(pieces[0].Domain(0).Max, v), pieces[1].PointAt(pieces[1].Domain(0).Min, v));

        // Row 1 leaves a first piece of two rows, so of degree 1; the first and last rows split nothing.
        pieces = (List<NurbsSurface>)Call(cmd, "DivideSrfAtPt", s, Cp(s, 1, 3));
        Assert.Equal((1, 3), (pieces[0].Degree(0), pieces[1].Degree(0)));
        Assert.Empty((List<NurbsSurface>)Call(cmd, "DivideSrfAtPt", s, Cp(s, 0, 2)));
        Assert.Empty((List<NurbsSurface>)Call(cmd, "DivideSrfAtPt", s, Cp(s, 5, 0)));
    }

    [Fact]
    public void ControlPoint2KinkSrf_transposes_grid_and_knots_and_takes_the_nearest_grip()
    {
        Type type = typeof(ControlPoint2KinkSrfCommand);
        NurbsSurface s = Grid(5, 4, 3, 2);
        s.KnotsU[3] = 0.3 * s.KnotsU[2] + 0.7 * s.KnotsU[4];   // uneven, so swapped knots show

        var t = (NurbsSurface)Call(type, "TransposeNurbsSurface", s);
        Assert.Equal((4, 5, 2, 3), (t.Points.CountU, t.Points.CountV, t.Degree(0), t.Degree(1)));
        foreach (var (u, v) in Samples(s))
            Near(s.PointAt(u, v), t.PointAt(v, u));

        var grips = new[] { new GripObject(Guid.Empty, 0, Point3d.Origin), new GripObject(Guid.Empty, 1, new Point3d(5, 0, 0)), new GripObject(Guid.Empty, 2, new Point3d(9, 0, 0)) };
        Assert.Same(grips[1], Call(type, "FindGripNearPoint", grips, new Point3d(6, 3, 0)));
        Assert.Null(Call(type, "FindGripNearPoint", new GripObject[0], Point3d.Origin));
    }

    [Fact]
    public void ControlPoint2KinkSrf_keeps_the_weights_of_a_rational_surface()
    {
        Host.Start();
        NurbsSurface s = Grid(6, 4, 3, 2);
        s.Points.SetPoint(2, 1, Cp(s, 2, 1), 2.5);

        var t = (NurbsSurface)Call(typeof(ControlPoint2KinkSrfCommand), "TransposeNurbsSurface", s);
        foreach (var (u, v) in Samples(s))
            Near(s.PointAt(u, v), t.PointAt(v, u));

        var pieces = (List<NurbsSurface>)Call(ControlPoint2KinkSrfCommand.Instance, "DivideSrfAtPt", s, Cp(s, 3, 0));
        Assert.Equal(2.5, pieces[0].Points.GetControlPoint(2, 1).Weight);
        Assert.Equal(1.0, pieces[1].Points.GetControlPoint(0, 0).Weight);
    }

    [Fact]
    public void SymmetricDiagonalSrf_reverses_v_points_and_mirrors_the_v_knots()
    {
        Host.Start();
        NurbsSurface s = Grid(4, 5, 3, 3);
        double lo = s.KnotsV[0], hi = s.KnotsV[s.KnotsV.Count - 1];
        s.KnotsV[3] = lo + 0.3 * (hi - lo);

        var r = (NurbsSurface)Call(SymmetricDiagonalSrfCommand.Instance, "ReverseNurbsSurfaceV", s);
        Assert.Equal(lo + 0.7 * (hi - lo), r.KnotsV[3], 12);
        Assert.Equal((lo, hi), (r.Domain(1).Min, r.Domain(1).Max));
        foreach (var (u, v) in Samples(s))
            Near(s.PointAt(u, v), r.PointAt(u, lo + hi - v));
        // The middle column of an odd count stays; the source is left as it was.
        Near(Cp(s, 1, 2), Cp(r, 1, 2));
        Near(Cp(s, 1, 0), Cp(r, 1, 4));
        Near(new Point3d(2, 0, 0), Cp(s, 1, 0));
    }

    [Fact]
    public void SymmetricCrv_closes_the_symmetric_polygon_on_its_first_point_either_way()
    {
        var ring = new List<Point3d> { new(0, 0, 0), new(4, -2, 0), new(8, 0, 0), new(4, 2, 0), new(0, 0, 0) };
        foreach (bool b_periodic in new[] { false, true })
        {
            NurbsCurve c = SymmetricCrvCommand.BuildSymmetricClosedCurve(ring, 3, b_periodic);
            Assert.True(c.IsClosed, $"periodic {b_periodic}");
            Assert.Equal(3, c.Degree);
            Near(ring, SymmetricCrvCommand.PtsFromCurve(c));
        }
        // A degree the points cannot carry drops to the highest they can; the input is untouched.
        Assert.Equal(4, SymmetricCrvCommand.BuildSymmetricClosedCurve(ring, 7, false).Degree);
        Near(new Point3d(0, 0, 0), ring[4]);
    }

    /// <summary>The symmetry plane x = 0 built as the commands build it, kept side x &lt; 0.</summary>
    static object[] MirrorArgs(List<NurbsCurve> rows)
    {
        Point3d p0 = new(0, -10, 0), p1 = new(0, 10, 0);
        var plane = new Plane(p0, p0 + Vector3d.ZAxis * 10, p1);
        Transform toPlane = Transform.PlaneToPlane(plane, Plane.WorldXY);
        Point3d keep = new(-5, 1, 0);
        keep.Transform(toPlane);
        return new object[] { rows, plane, keep.Z, toPlane, Transform.Mirror(plane), Transform.PlanarProjection(plane) };
    }

    static List<List<Point3d>> SymmetricRows(params NurbsCurve[] rows)
        => (List<List<Point3d>>)Call(typeof(SymmetricSrfCommand), "SymmetricCrv", MirrorArgs(rows.ToList()));

    [Fact]
    public void SymmetricSrf_mirrors_open_rows_from_the_kept_side_and_leaves_empty_rows()
    {
        var odd = new[] { new Point3d(-6, 0, 0), new(-3, 1, 0), new(0.5, 2, 1), new(2, 3, 0), new(5, 4, 0) };
        var expected = new List<Point3d> { new(-6, 0, 0), new(-3, 1, 0), new(0, 2, 1), new(3, 1, 0), new(6, 0, 0) };
        Near(expected, SymmetricRows(NurbsCurve.Create(false, 3, odd))[0]);
        // A row starting on the other side is turned first, so the same half is kept.
        Near(expected, SymmetricRows(NurbsCurve.Create(false, 3, odd.Reverse()))[0]);

        var even = new[] { new Point3d(-6, 0, 0), new(-2, 1, 0), new(3, 2, 0), new(7, 5, 0) };
        Near(new List<Point3d> { new(-6, 0, 0), new(-2, 1, 0), new(2, 1, 0), new(6, 0, 0) }, SymmetricRows(NurbsCurve.Create(false, 3, even))[0]);

        // A row of no length keeps its points, in its place in the list.
        var still = NurbsCurve.Create(false, 2, new[] { new Point3d(1, 1, 1), new(1, 1, 1), new(1, 1, 1) });
        var rows = SymmetricRows(still, NurbsCurve.Create(false, 3, even));
        Assert.Equal(2, rows.Count);
        Near(new List<Point3d> { new(1, 1, 1), new(1, 1, 1), new(1, 1, 1) }, rows[0]);
    }

    [Fact]
    public void SymmetricSrf_makes_closed_rows_symmetric_about_their_seam_and_builds_the_grid_u_major()
    {
        NurbsCurve Closed(params Point3d[] p) => NurbsCurve.Create(false, 3, p.Append(p[0]));

        // Even count with the seam on the plane: seam and its opposite are projected, the rest mirrored.
        var even = new List<Point3d> { new(0, -5, 0), new(-3, -3, 0), new(-4, 1, 0), new(0, 5, 0), new(4, 1, 0), new(3, -3, 0), new(0, -5, 0) };
        Near(even, SymmetricRows(Closed(new(0.1, -5, 0), new(-3, -3, 0), new(-4, 1, 0), new(0.3, 5, 0), new(3.5, 2, 0), new(4, -2, 0)))[0]);
        // Running the other way round the seam gives the same row.
        Near(even, SymmetricRows(Closed(new(0.1, -5, 0), new(4, -2, 0), new(3.5, 2, 0), new(0.3, 5, 0), new(-4, 1, 0), new(-3, -3, 0)))[0]);

        // Odd count: the seam is snapped onto the plane and the points past the middle mirrored.
        Near(new List<Point3d> { new(0, -5, 0), new(-3, -2, 0), new(-2, 3, 0), new(2, 3, 0), new(3, -2, 0), new(0, -5, 0) },
             SymmetricRows(Closed(new(0.2, -5, 0), new(-3, -2, 0), new(-2, 3, 0), new(2.5, 3, 0), new(3, -2, 0)))[0]);

        // The rows go back into a grid read u-major; too few points make no surface.
        var pp = Enumerable.Range(0, 12).Select(k => new Point3d(k, k * k, 0)).ToList();
        double[] ku = { 0, 0, 1, 1 }, kv = { 0, 0, 0, 1, 1, 1 };
        var grid = (NurbsSurface)Call(typeof(SymmetricSrfCommand), "AddNurbsSurface", 3, 4, pp, ku, kv, 2, 3);
        Near(pp[1 * 4 + 2], Cp(grid, 1, 2));
        Assert.Null(Call(typeof(SymmetricSrfCommand), "AddNurbsSurface", 3, 4, pp.Take(11).ToList(), ku, kv, 2, 3));
    }

    [Fact]
    public void SymmetricSrf_keeps_the_picked_side_of_closed_rows_whatever_their_seam_and_drops_periodic_wraps()
    {
        var even = new List<Point3d> { new(0, -5, 0), new(-3, -3, 0), new(-4, 1, 0), new(0, 5, 0), new(4, 1, 0), new(3, -3, 0), new(0, -5, 0) };
        // The point nearest the plane is the fifth, so the walk from it is checked, not the row's own second point.
        Near(even, SymmetricRows(NurbsCurve.Create(false, 3, new Point3d[] { new(-4, 1, 0), new(0.3, 5, 0), new(3.5, 2, 0), new(4, -2, 0), new(0.1, -5, 0), new(-3, -3, 0), new(-4, 1, 0) }))[0]);
        // A periodic row stores its first three points again at its end; they are not counted twice.
        Near(even, SymmetricRows(NurbsCurve.Create(true, 3, new Point3d[] { new(0.1, -5, 0), new(-3, -3, 0), new(-4, 1, 0), new(0.3, 5, 0), new(3.5, 2, 0), new(4, -2, 0) }))[0]);
    }

    // ---------------------------------------------------------------- grass

    [Fact]
    public void GrassBlade_Shape_bends_on_the_parabola_through_the_mid_point_and_widens_sideways()
    {
        var v = new Point3d[16];
        // a = 10, b = 5, c = 2: z(x) = -0.08 x² + 0.8 x, side = -Y, half widths 1, 2, 1 for width 4.
        Assert.True(GrassBlade.Shape(Point3d.Origin, new Point3d(5, 0, 2), new Point3d(10, 0, 0), 4, v, 8));
        Near(new List<Point3d>
        {
            new(0, 0, 0), new(2, -1, 1.28), new(2, 1, 1.28), new(6, -2, 1.92), new(6, 2, 1.92),
            new(8, -1, 1.28), new(8, 1, 1.28), new(10, 0, 0),
        }, v.Skip(8).ToList());

        // Root on tip, mid in line with them, mid level with the root, and a vertical blade are refused.
        Assert.False(GrassBlade.Shape(Point3d.Origin, new Point3d(1, 0, 1), Point3d.Origin, 1, v, 0));
        Assert.False(GrassBlade.Shape(Point3d.Origin, new Point3d(5, 0, 0), new Point3d(10, 0, 0), 1, v, 0));
        Assert.False(GrassBlade.Shape(Point3d.Origin, new Point3d(0, 0, 2), new Point3d(10, 0, 0), 1, v, 0));
        Assert.False(GrassBlade.Shape(Point3d.Origin, new Point3d(1, 0, 3), new Point3d(0, 0, 10), 1, v, 0));
    }

    [Fact]
    public void GrassBlade_faces_wind_one_way_and_tips_stay_in_the_angle_cone()
    {
        var shape = new Point3d[8];
        Assert.True(GrassBlade.Shape(new Point3d(3, 4, 1), new Point3d(5, 5, 4), new Point3d(9, 8, 6), 2, shape, 0));
        var faces = new MeshFace[8];
        GrassBlade.Faces(8, faces, 4);
        Assert.Equal((8, 10, 9), (faces[4].A, faces[4].B, faces[4].C));
        Assert.True(faces[4].IsTriangle && faces[5].IsQuad && faces[6].IsQuad && faces[7].IsTriangle);

        GrassBlade.Faces(0, faces, 0);
        var mesh = new Mesh();
        mesh.Vertices.AddVertices(shape);
        mesh.Faces.AddFaces(faces.Take(4));
        mesh.FaceNormals.ComputeFaceNormals();
        for (int k = 1; k < 4; k++)
            Assert.True(mesh.FaceNormals[k] * mesh.FaceNormals[k - 1] > 0, $"face {k} turns over");

        var rand = new Random(11);
        for (int k = 0; k < 200; k++)
        {
            Vector3d d = GrassBlade.Tip(new Point3d(1, 2, 3), 30, 80, 10, rand) - new Point3d(1, 2, 3);
            double f_angle = RhinoMath.ToDegrees(Vector3d.VectorAngle(d, Vector3d.ZAxis));
            Assert.InRange(f_angle, 30 - 1e-9, 80 + 1e-9);
            Assert.InRange(d.Length, 5 - 1e-9, 10);
        }
        Near(new Point3d(1, 2, 3 + 10 * 0.75), GrassBlade.Tip(new Point3d(1, 2, 3), 0, 0, 10, new FixedRandom(0.5)));
    }

    sealed class FixedRandom : Random
    {
        readonly double _value;
        public FixedRandom(double value) => _value = value;
        public override double NextDouble() => _value;
    }

    [Fact]
    public void GrassPreviewConduit_builds_a_nine_by_nine_tuft_and_bounds_it_or_none()
    {
        Host.Start();
        using var preview = new GrassPreviewConduit();
        preview.Enabled = true;
        preview.Rebuild(10, 30, 60, 1, 5, new Point3d(100, 200, 0), new Random(3));

        var mesh = Get<Mesh>(preview, "_mesh");
        Assert.Equal(0, mesh.Vertices.Count % 8);
        Assert.InRange(mesh.Vertices.Count / 8, 81, 81 * 4);
        Assert.Equal(mesh.Vertices.Count / 2, mesh.Faces.Count);
        BoundingBox box = preview.Box;
        Assert.True(box.IsValid);
        // Roots lie within a quarter cell of the 9 x 9 nodes, blades reach at most 5 sideways.
        Assert.InRange(box.Min.X, 97.5 - 5, 102.5);
        Assert.InRange(box.Max.X, 177.5, 182.5 + 5);
        Assert.InRange(box.Min.Y, 197.5 - 5, 202.5);
        Assert.InRange(box.Max.Y, 277.5, 282.5 + 5);
        Assert.InRange(box.Min.Z, -1e-9, 1);
        Assert.True(box.Contains(mesh.GetBoundingBox(true)));

        // Upright blades have no side: nothing is kept and the box empties.
        preview.Rebuild(10, 0, 0, 1, 5, Point3d.Origin, new Random(3));
        Assert.Null(Get<Mesh>(preview, "_mesh"));
        Assert.False(preview.Box.IsValid);

        preview.Dispose();
        Assert.False(preview.Enabled);
    }

    static object GrassOptions(double f_angleMin, double f_angleMax, double f_length = 100, double f_width = 6, double f_space = 30)
    {
        object o = Activator.CreateInstance(typeof(LawnGrassMeshCommand).GetNestedType("GrassOptions", BindingFlags.NonPublic));
        Set(o, "AngleMin", f_angleMin);
        Set(o, "AngleMax", f_angleMax);
        Set(o, "Length", f_length);
        Set(o, "Width", f_width);
        Set(o, "Space", f_space);
        return o;
    }

    [Fact]
    public void LawnGrassMesh_grows_one_blade_per_root_and_none_from_upright_blades()
    {
        Host.Start();
        var roots = Enumerable.Range(0, 60).Select(k => new Point3d(k % 10 * 30, k / 10 * 30, 2)).ToList();
        Mesh mesh = null;
        Host.Capture(() => mesh = (Mesh)Call(LawnGrassMeshCommand.Instance, "Grow", roots, GrassOptions(30, 80), 30.0, 30.0));
        Assert.Equal((480, 240), (mesh.Vertices.Count, mesh.Faces.Count));
        Assert.True(mesh.Faces.All(f => f.A < 480 && f.B < 480 && f.C < 480 && f.D < 480));
        // Each blade's root is its first corner, within a quarter step of its grid root.
        for (int k = 0; k < 60; k++)
            Assert.True(new Point3d(mesh.Vertices[k * 8]).DistanceTo(roots[k]) <= 7.5 * Math.Sqrt(2) + 1e-9, $"blade {k}");

        Host.Capture(() => mesh = (Mesh)Call(LawnGrassMeshCommand.Instance, "Grow", roots, GrassOptions(0, 0), 30.0, 30.0));
        Assert.Null(mesh);
    }

    static Mesh Square(double x0, double y0, double x1, double y1, double z)
    {
        var m = new Mesh();
        m.Vertices.Add(x0, y0, z); m.Vertices.Add(x1, y0, z); m.Vertices.Add(x1, y1, z); m.Vertices.Add(x0, y1, z);
        m.Faces.AddFace(0, 1, 2, 3);
        m.Normals.ComputeNormals();
        return m;
    }

    [Fact]
    public void LawnGrassMesh_keeps_grid_roots_inside_the_region_and_drops_them_onto_the_top_ground()
    {
        Type type = typeof(LawnGrassMeshCommand);
        // 200 x 100 box, space 30: four columns 50 apart from x = 30, one row at y = 30.
        var box = new BoundingBox(0, 0, 0, 200, 100, 0);
        var roots = (List<Point3d>)Call(type, "InsidePoints", Square(0, 0, 100.05, 100, 0), box, 4, 1, 50.0, 100.0, 30.0);
        Near(new List<Point3d> { new(30, 30, 0), new(80, 30, 0) }, roots);

        roots = new List<Point3d> { new(10, 10, 0), new(40, 40, 0), new(80, 80, 0) };
        Call(type, "DropOnto", roots, new List<Brep>(), new List<Mesh> { Square(0, 0, 50, 50, 7), Square(0, 0, 20, 20, 9) }, 0.001);
        Near(new List<Point3d> { new(10, 10, 9), new(40, 40, 7), new(80, 80, 0) }, roots);

        Call(type, "DropOnto", roots, new List<Brep>(), new List<Mesh>(), 0.001);
        Assert.Equal(9, roots[0].Z);
    }

    [Fact]
    public void LawnGrassMesh_saves_its_options_with_a_dot_under_any_culture()
    {
        Host.Start();
        Type type = typeof(LawnGrassMeshCommand);
        CultureInfo was = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Call(type, "Save", GrassOptions(12.5, 70.25, 33.5, 1.5, 20.75));
            object back = Call(type, "Load");
            Assert.Equal((12.5, 70.25, 33.5, 1.5, 20.75),
                (Get<double>(back, "AngleMin"), Get<double>(back, "AngleMax"), Get<double>(back, "Length"), Get<double>(back, "Width"), Get<double>(back, "Space")));
            Assert.Equal("0.125", Call(type, "Text", 0.125));
        }
        finally { CultureInfo.CurrentCulture = was; }
    }

    [Fact]
    public void ExtractJoinedRenderMeshByGroup_buckets_an_object_by_its_highest_group()
    {
        var doc = RhinoDoc.Create(null);
        var attributes = new ObjectAttributes();
        foreach (int n in new[] { 2, 5, 3 }) attributes.AddToGroup(n);
        RhinoObject grouped = doc.Objects.FindId(doc.Objects.AddPoint(Point3d.Origin, attributes));
        RhinoObject single = doc.Objects.FindId(doc.Objects.AddPoint(Point3d.Origin));
        Type type = typeof(ExtractJoinedRenderMeshByGroupCommand);
        Assert.Equal((5, -1), ((int)Call(type, "TopGroup", grouped), (int)Call(type, "TopGroup", single)));
    }
}
