using System.Globalization;
using System.Reflection;
using Eto.Drawing;
using Eto.Forms;
using galvaVex.AnnotationCommands;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using ZensaVan.Localization;
using ZensaVan.Utilities;

namespace galvaVex.Tests;

/// <summary>
/// The rules behind AddCallouts and the text-symbol list: callout planning, the column strip,
/// the dialog's preview, the parts table and the symbol file.
/// </summary>
public class AnnotationTests
{
    // galvaVex.rhp is loaded by path, as the host loads it, before any test method needing its types is compiled.
    public AnnotationTests() => Host.Start();

    static Mesh Cube(double x, double y, double h = 1) =>
        Mesh.CreateFromBox(new Box(new BoundingBox(new Point3d(x - h, y - h, -h), new Point3d(x + h, y + h, h))), 1, 1, 1);

    // Four cubes around the origin, one per quadrant, listed out of X order; ids a, b, c, d.
    static readonly Point2d[] SITES = { new(45, 55), new(-60, 40), new(55, -45), new(-40, -50) };
    static readonly Guid[] IDS = { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };

    static CalloutResult Plan(CalloutRecipe recipe, Point2d[] sites = null)
    {
        sites ??= SITES;
        var meshes = sites.Select(p => Cube(p.X, p.Y)).ToList();
        return CalloutPlan.Build(meshes, IDS.Take(sites.Length).ToList(), Plane.WorldXY, recipe, 0.001);
    }

    static Guid[] Order(CalloutResult r) => r.Spots.Select(s => s.Id).ToArray();

    [Fact]
    public void Callouts_are_sorted_numbered_and_sent_outward_from_their_quadrant()
    {
        var r = Plan(new CalloutRecipe());
        // Sorted by X: (-60,40), (-40,-50), (45,55), (55,-45).
        Assert.Equal(new[] { IDS[1], IDS[3], IDS[0], IDS[2] }, Order(r));
        Assert.Equal(new[] { "1", "2", "3", "4" }, r.Spots.Select(s => s.Text));
        foreach (var s in r.Spots)
        {
            Assert.False(s.Crowded);
            Assert.Equal(1, s.Anchor.Z, 9);                     // the centroid lifted to the top
            Assert.Equal(30, s.At.DistanceTo(s.Anchor), 6);      // first ring, Distance away
            Assert.Equal(s.Anchor, s.Leader.From);
            Assert.Equal(25, s.Leader.Length, 3);                // stops on the badge's edge
            Assert.True(s.Badge.IsClosed);
            var box = s.Badge.GetBoundingBox(true);
            Assert.Equal(10, box.Max.X - box.Min.X, 3);          // a circle of diameter Width
            // Quadrants: the badge goes the way its object lies from the middle.
            Assert.Equal(Math.Sign(s.Anchor.X), Math.Sign(s.At.X - s.Anchor.X));
            Assert.Equal(Math.Sign(s.Anchor.Y), Math.Sign(s.At.Y - s.Anchor.Y));
        }
        // The X ruler spans the smallest to the largest coordinate, level with the top.
        var guide = Assert.IsType<LineCurve>(r.Guide);
        Assert.Equal(new Point3d(-60, 0, 1), guide.PointAtStart);
        Assert.Equal(new Point3d(55, 0, 1), guide.PointAtEnd);
        Assert.Equal(new Point3d(-2.5, 2.5, 1), r.Top.Origin);
        Assert.True(r.Whole.IsValid);
    }

    [Fact]
    public void Spread_Opposite_and_Directional_narrow_the_quadrants_searched()
    {
        // The recipe holds the dialog's Direction index: "4", "2", "1".
        var r = Plan(new CalloutRecipe { Spread = 2 });
        Assert.All(r.Spots, s => Assert.True(s.At.X > s.Anchor.X && s.At.Y > s.Anchor.Y));

        // Opposite: the upper half aims at the first quadrant, the lower half at the third.
        r = Plan(new CalloutRecipe { Spread = 1 });
        foreach (var s in r.Spots)
        {
            int n_side = Math.Sign(s.Anchor.Y);
            Assert.Equal(n_side, Math.Sign(s.At.X - s.Anchor.X));
            Assert.Equal(n_side, Math.Sign(s.At.Y - s.Anchor.Y));
        }
    }

    [Fact]
    public void Each_sort_orders_the_callouts_and_draws_its_own_guide()
    {
        var r = Plan(new CalloutRecipe { Sort = "Y" });
        Assert.Equal(new[] { IDS[3], IDS[2], IDS[1], IDS[0] }, Order(r));
        Assert.Equal(r.Guide.PointAtStart.X, r.Guide.PointAtEnd.X, 9);

        r = Plan(new CalloutRecipe { Sort = "X+Y" });
        Assert.Equal(new[] { IDS[3], IDS[1], IDS[2], IDS[0] }, Order(r));
        Assert.Equal(new Point3d(-60, -60, 1), r.Guide.PointAtStart);

        // Radial: by angle from +X counter-clockwise, guided by an arc.
        r = Plan(new CalloutRecipe { Sort = "Radial" });
        Assert.Equal(new[] { IDS[0], IDS[1], IDS[3], IDS[2] }, Order(r));
        Assert.IsType<ArcCurve>(r.Guide);

        // Pick keeps the order given and has no guide.
        r = Plan(new CalloutRecipe { Sort = "Pick" });
        Assert.Equal(IDS, Order(r));
        Assert.Null(r.Guide);

        // Spiral and Zigzag: by where each object falls along a path over a grid of GuideSpace cells
        // (6 x 5 here), the path itself the guide. The spiral starts in a corner and walks round;
        // the zigzag turns back on every other row, ending on the far row's start.
        r = Plan(new CalloutRecipe { Sort = "Spiral" });
        Assert.Equal(new[] { IDS[3], IDS[2], IDS[0], IDS[1] }, Order(r));
        Assert.Equal(new Point3d(-60, -50, 1), Assert.IsType<PolylineCurve>(r.Guide).PointAtStart);
        r = Plan(new CalloutRecipe { Sort = "Zigzag" });
        Assert.Equal(new[] { IDS[3], IDS[2], IDS[1], IDS[0] }, Order(r));
        Assert.Equal(new Point3d(-60, 55, 1), r.Guide.PointAtEnd);

        // Reverse runs the order and the guide backwards; numbers still count from 1.
        var ahead = Plan(new CalloutRecipe());
        r = Plan(new CalloutRecipe { Reverse = true });
        Assert.Equal(Order(ahead).Reverse(), Order(r));
        Assert.Equal("1", r.Spots[0].Text);
        Assert.Equal(ahead.Guide.PointAtEnd, r.Guide.PointAtStart);
    }

    [Fact]
    public void Rectangle_badges_plane_shift_and_lettered_numbering()
    {
        // Kind and Numbering hold the dialog's indexes: Circle, Rectangle; "1,2,3", "a,b,c", "A,B,C".
        var r = Plan(new CalloutRecipe { Kind = 1, Width = 10, Height = 4, PlaneShift = 4, Numbering = 1 });
        Assert.Equal(new[] { "a", "b", "c", "d" }, r.Spots.Select(s => s.Text));
        foreach (var s in r.Spots)
        {
            var box = s.Badge.GetBoundingBox(true);
            Assert.Equal(10, box.Max.X - box.Min.X, 6);
            Assert.Equal(4, box.Max.Y - box.Min.Y, 6);
            Assert.True(s.Badge.IsClosed);
            // The badge rises by the shift; the leader still starts on the object and ends on the badge.
            Assert.Equal(5, s.At.Z, 9);
            Assert.Equal(1, s.Leader.From.Z, 9);
            Assert.True(s.Badge.ClosestPoint(s.Leader.To, out double t) && s.Badge.PointAt(t).DistanceTo(s.Leader.To) < 1e-6);
        }

        Assert.Equal("7", CalloutPlan.Numbered(7, 0));
        Assert.Equal("z", CalloutPlan.Numbered(26, 1));
        Assert.Equal("aa", CalloutPlan.Numbered(27, 1));
        Assert.Equal("zz", CalloutPlan.Numbered(702, 1));
        Assert.Equal("aaa", CalloutPlan.Numbered(703, 1));
        Assert.Equal("AB", CalloutPlan.Numbered(28, 2));
        Assert.Equal("", CalloutPlan.Numbered(0, 1));
    }

    [Fact]
    public void A_callout_with_no_free_candidate_is_marked_crowded_and_stacked_on_the_first()
    {
        // A plate far wider than every ring: each candidate lands over it.
        var plate = CalloutPlan.Build(new List<Mesh> { Cube(0, 0, 500) }, new List<Guid> { IDS[0] }, Plane.WorldXY, new CalloutRecipe { MaxStep = 3 }, 0.001);
        var spot = Assert.Single(plate.Spots);
        Assert.True(spot.Crowded);
        Assert.Equal(30, spot.At.DistanceTo(spot.Anchor), 6);

        // Two objects in one place: the second leader would touch the first, so it is crowded on top of it.
        var twins = CalloutPlan.Build(new List<Mesh> { Cube(5, 5), Cube(5, 5) }, IDS.Take(2).ToList(), Plane.WorldXY, new CalloutRecipe { MaxStep = 2 }, 0.001);
        Assert.False(twins.Spots[0].Crowded);
        Assert.True(twins.Spots[1].Crowded);
        Assert.Equal(twins.Spots[0].At, twins.Spots[1].At);
    }

    [Fact]
    public void Build_gives_an_empty_result_without_usable_meshes()
    {
        foreach (var meshes in new[] { new List<Mesh>(), new List<Mesh> { Cube(0, 0), new Mesh() } })
        {
            var r = CalloutPlan.Build(meshes, new List<Guid>(), Plane.WorldXY, new CalloutRecipe(), 0.001);
            Assert.Empty(r.Spots);
            Assert.Null(r.Guide);
            Assert.False(r.Top.IsValid);
        }
    }

    static void Mouse(Control c, string s_what, float x, MouseButtons buttons = MouseButtons.Primary) =>
        typeof(Control).GetMethod("OnMouse" + s_what, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(c, new object[] { new MouseEventArgs(buttons, Keys.None, new PointF(x, 5)) });

    [Fact]
    public void Column_strip_toggles_on_click_and_reorders_on_drag()
    {
        Eto.Headless.HeadlessPlatform.Start();
        var strip = new CalloutColumnStrip(new List<PartsColumn> { PartsColumn.Num, PartsColumn.Name, PartsColumn.Layer },
            new List<bool> { true }, c => c.ToString());
        int n_changed = 0;
        strip.Changed += (s, e) => n_changed++;
        // Marks missing from a short list are off.
        Assert.Equal(new[] { true, false, false }, strip.Used);

        // A click on the second chip switches it on.
        float x_name = strip.Width / 2f;
        Mouse(strip, "Down", x_name); Mouse(strip, "Up", x_name);
        Assert.Equal(new[] { true, true, false }, strip.Used);
        Assert.Equal(1, n_changed);

        // Another button does nothing.
        Mouse(strip, "Down", x_name, MouseButtons.Alternate); Mouse(strip, "Up", x_name, MouseButtons.Alternate);
        Assert.Equal(1, n_changed);

        // Dragging the first chip past the middle of the last moves it to the end, its mark with it.
        Mouse(strip, "Down", 3); Mouse(strip, "Move", strip.Width - 2); Mouse(strip, "Up", strip.Width - 2);
        Assert.Equal(new[] { PartsColumn.Name, PartsColumn.Layer, PartsColumn.Num }, strip.Order);
        Assert.Equal(new[] { true, false, true }, strip.Used);
        Assert.Equal(2, n_changed);

        // A drag that lands in the chip's own slot changes nothing and says nothing.
        Mouse(strip, "Down", 3); Mouse(strip, "Move", 10); Mouse(strip, "Up", 10);
        Assert.Equal(new[] { PartsColumn.Name, PartsColumn.Layer, PartsColumn.Num }, strip.Order);
        Assert.Equal(2, n_changed);
    }

    [Fact]
    public void Callout_dialog_previews_grouped_callouts_with_a_table_and_a_cancel_removes_them()
    {
        var doc = RhinoDoc.Create(null);
        string s_ini = Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");
        // Remembered table columns: unknown and repeated names are dropped, missing ones follow.
        UTL.SaveSetting(s_ini, "addcallouts", "tablecolumns", "Weight,Bogus,Num,Weight");
        UTL.SaveSetting(s_ini, "addcallouts", "tableused", "False,junk");
        UTL.SaveSetting(s_ini, "addcallouts", "addendpt", true);
        var meshes = SITES.Take(2).Select(p => Cube(p.X, p.Y)).ToList();
        var ids = meshes.Select(m => doc.Objects.AddMesh(m)).ToList();
        int n_before = doc.Objects.Count;

        var dialog = new AddCalloutsDialog(doc, meshes, ids, false, true, true);
        // Per callout: badge, leader, number and end point, in a group of their own; then the table.
        Assert.Equal(3, doc.Groups.Count);
        var grouped = doc.Objects.Where(o => o.Attributes.GetGroupList()?.Length > 0).ToList();
        Assert.True(grouped.Count >= 8);
        Assert.Contains(doc.Objects, o => o.Geometry is TextEntity t && t.PlainText == "1");
        Assert.Contains(doc.Objects, o => o.Geometry is TextEntity t && t.PlainText == "Num");
        Assert.DoesNotContain(doc.Objects, o => o.Geometry is TextEntity t && t.PlainText == "Weight");

        dialog.AbortButton.PerformClick();
        Assert.Equal(n_before, doc.Objects.Count);
        Assert.Equal("Weight,Num,Name,Layer,Material,Color,Density,Note", UTL.GetSetting(s_ini, "addcallouts", "tablecolumns", ""));
        Assert.Equal("False,True,True,True,True,True,True,True", UTL.GetSetting(s_ini, "addcallouts", "tableused", ""));
    }

    [Fact]
    public void Callout_table_keeps_each_weight_beside_its_part_after_a_reverse()
    {
        var doc = RhinoDoc.Create(null);
        doc.ModelUnitSystem = UnitSystem.Millimeters;
        string s_ini = Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");
        UTL.SaveSetting(s_ini, "addcallouts", "tablecolumns", "Name,Weight");
        UTL.SaveSetting(s_ini, "addcallouts", "tableused", "True,True,False,False,False,False,False,False");
        UTL.SaveSetting(s_ini, "addcallouts", "reversesort", false);
        var meshes = SITES.Take(2).Select(p => Cube(p.X, p.Y, 5)).ToList();
        var ids = meshes.Select((m, i) => Add(doc, m, a => { a.Name = "P" + (i + 1); a.SetUserString("Density", (i + 1).ToString()); })).ToList();

        var dialog = new AddCalloutsDialog(doc, meshes, ids, false, true, true);
        var reverse = (CheckBox)typeof(AddCalloutsDialog).GetField("_reverse", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
        reverse.Checked = true;

        double Row(string s_text) => doc.Objects.Select(o => o.Geometry).OfType<TextEntity>().Single(t => t.PlainText == s_text).Plane.Origin.Y;
        Assert.Equal(Row("P1"), Row("1 g"), 6);
        Assert.Equal(Row("P2"), Row("2 g"), 6);
        dialog.AbortButton.PerformClick();
        UTL.SaveSetting(s_ini, "addcallouts", "reversesort", false);
    }

    [Fact]
    public void Block_weight_follows_the_instance_scale()
    {
        var doc = RhinoDoc.Create(null);
        doc.ModelUnitSystem = UnitSystem.Millimeters;
        var dense = Cube(0, 0, 5); dense.SetUserString("Density", "1");
        int n_def = doc.InstanceDefinitions.Add("Scaled", "", Point3d.Origin, new GeometryBase[] { dense }, new[] { new ObjectAttributes() });
        var id = doc.Objects.AddInstanceObject(n_def, Transform.Scale(Point3d.Origin, 2));
        Assert.Equal(8.ToString(CultureInfo.CurrentCulture) + " g", PartsTable.WeightOf(doc, doc.Objects.FindId(id), Texts(), 2));
    }

    static Localizer Texts()
    {
        var L = Localizer.Create();
        foreach (string s in new[] { "No name", "Not assigned", "Varies", "Num", "Name", "Layer", "Material", "Color", "Density", "Weight", "Note" })
            L.RegSTR(s, ("en-US", s));
        return L;
    }

    static Guid Add(RhinoDoc doc, GeometryBase g, Action<ObjectAttributes> set = null)
    {
        var a = new ObjectAttributes();
        set?.Invoke(a);
        return doc.Objects.Add(g, a);
    }

    [Fact]
    public void Parts_table_reads_each_column_from_the_objects_row_for_row()
    {
        var doc = RhinoDoc.Create(null);
        var L = Texts();
        int n_parts = doc.Layers.Add(new Layer { Name = "Parts" });
        var parts = doc.Layers[n_parts];
        int n_bolts = doc.Layers.Add(new Layer { Name = "Bolts", ParentLayerId = parts.Id });
        int n_steel = doc.Materials.Add(new Material { Name = "Steel" });

        var named = Add(doc, Cube(0, 0), a => { a.Name = "Bracket"; a.LayerIndex = n_bolts; a.SetUserString("Material", "Steel"); a.MaterialSource = ObjectMaterialSource.MaterialFromObject; a.MaterialIndex = n_steel; });
        var g = Cube(5, 0); g.SetUserString("Density", "7.85");
        var plain = Add(doc, g, a => a.MaterialSource = ObjectMaterialSource.MaterialFromParent);
        // A block of a set part and an unset one.
        var one = Cube(9, 9); one.SetUserString("Material", "Oak");
        int n_def = doc.InstanceDefinitions.Add("Drawer", "", Point3d.Origin, new GeometryBase[] { one, Cube(8, 8) }, new[] { new ObjectAttributes(), new ObjectAttributes() });
        var block = doc.Objects.AddInstanceObject(n_def, Transform.Identity);

        var spots = new[] { named, plain, block, Guid.NewGuid() }.Select((id, i) => new CalloutSpot { Id = id, Text = "" + (i + 1) }).ToList();
        List<string> Col(PartsColumn c) => PartsTable.Values(doc, L, c, spots, new List<string> { "1 g", "2 g" });

        Assert.Equal(new[] { "1", "2", "3", "4" }, Col(PartsColumn.Num));
        Assert.Equal(new[] { "Bracket", "No name", "Drawer", "No name" }, Col(PartsColumn.Name));
        Assert.Equal("Parts::Bolts", Col(PartsColumn.Layer)[0]);
        Assert.Equal("", Col(PartsColumn.Layer)[3]);
        Assert.Equal(new[] { "1 g", "2 g", "-", "-" }, Col(PartsColumn.Weight));
        Assert.All(Col(PartsColumn.Note), s => Assert.Equal("", s));
        // Attribute first, then geometry; a block mixing set and unset parts varies.
        Assert.Equal(new[] { "Steel", "Not assigned", "Varies", "Not assigned" }, Col(PartsColumn.Material));
        Assert.Equal(new[] { "Not assigned", "7.85", "Not assigned", "Not assigned" }, Col(PartsColumn.Density));
        // Colour reads the render material: the object's, the parent's, the layer's default.
        Assert.Equal(new[] { "Steel", "Parent", "Default", "" }, Col(PartsColumn.Color));

        Assert.Equal(PartsTable.ALL.Select(c => c.ToString()), PartsTable.ALL.Select(c => PartsTable.Title(L, c)));
    }

    [Fact]
    public void Part_weight_is_volume_times_density_in_grams_or_kilograms()
    {
        var doc = RhinoDoc.Create(null);
        doc.ModelUnitSystem = UnitSystem.Millimeters;
        var L = Texts();
        string Weight(Mesh m, string s_density, string s_on = "attr")
        {
            if (s_on == "geometry") m.SetUserString("Density", s_density);
            var id = Add(doc, m, a => { if (s_on == "attr") a.SetUserString("Density", s_density); });
            return PartsTable.WeightOf(doc, doc.Objects.FindId(id), L, 2);
        }
        string Text(double f, string s_unit) => f.ToString(CultureInfo.CurrentCulture) + s_unit;

        Assert.Equal(Text(7.85, " g"), Weight(Cube(0, 0, 5), "7.85"));            // 1 cm³
        Assert.Equal(Text(7.85, " Kg"), Weight(Cube(0, 0, 50), "7.85", "geometry")); // 1000 cm³
        Assert.Equal("-", Weight(Cube(0, 0, 5), "none"));
        Assert.Equal("-", Weight(Cube(0, 0, 5), "0"));
        Assert.Equal("-", PartsTable.WeightOf(doc, null, L, 2));

        // An open part weighs nothing; a block with a part of unknown density is unknown.
        var open = new Mesh();
        open.Vertices.Add(0, 0, 0); open.Vertices.Add(10, 0, 0); open.Vertices.Add(10, 10, 0);
        open.Faces.AddFace(0, 1, 2);
        Assert.Equal(Text(0, " g"), Weight(open, "7.85"));
        var dense = Cube(0, 0, 5); dense.SetUserString("Density", "1");
        int n_def = doc.InstanceDefinitions.Add("Pair", "", Point3d.Origin, new GeometryBase[] { dense, Cube(0, 0, 5) }, new[] { new ObjectAttributes(), new ObjectAttributes() });
        Assert.Equal("-", PartsTable.WeightOf(doc, doc.Objects.FindId(doc.Objects.AddInstanceObject(n_def, Transform.Identity)), L, 2));
    }

    [Fact]
    public void Parts_table_draws_text_for_filled_cells_and_one_group_of_rules()
    {
        var doc = RhinoDoc.Create(null);
        var columns = new List<PartsColumn> { PartsColumn.Num, PartsColumn.Note };
        var values = new List<List<string>> { new() { "1", "2" }, new() { "", "" } };
        var made = PartsTable.Draw(doc, new Point3d(0, 100, 0), columns, new List<string> { "Num", "Note" }, values, "Arial", 3, 5, 2);

        var objects = made.Select(id => doc.Objects.FindId(id)).ToList();
        // Two headings and two numbers (blank notes make no text), 3 upright and 4 level rules.
        Assert.Equal(4, objects.Count(o => o.Geometry is TextEntity));
        var rules = objects.Where(o => o.Geometry is LineCurve).ToList();
        Assert.Equal(7, rules.Count);
        Assert.Single(rules.SelectMany(o => o.Attributes.GetGroupList()).Distinct());
        var box = BoundingBox.Empty;
        foreach (var o in rules) box.Union(o.Geometry.GetBoundingBox(true));
        Assert.Equal(100, box.Max.Y, 9);
        Assert.Equal(85, box.Min.Y, 9);   // heading row plus two rows of 5
        Assert.Equal(0, box.Min.X, 9);
        Assert.True(box.Max.X >= 8);      // each column is at least its two margins wide

        Assert.Empty(PartsTable.Draw(doc, Point3d.Origin, new List<PartsColumn>(), new List<string>(), new List<List<string>>(), "Arial", 3, 5, 2));
    }

    [Fact]
    public void Text_symbol_file_is_seeded_once_and_read_glyph_then_name()
    {
        string s_work = Path.Combine(UTL.GalvaVexDirectory(), "TextSymbols.txt");
        File.Delete(s_work);
        // First use copies the seed shipped next to the plug-in.
        Assert.Equal(s_work, TextSymbolFile.Path());
        Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "TextSymbols.txt")), File.ReadAllText(s_work));
        var seeded = TextSymbolFile.Read();
        Assert.Contains(seeded, s => s.Glyph == "°" && s.Name == "Degree");
        Assert.DoesNotContain(seeded, s => s.Glyph == "#");

        // The working copy is never overwritten; comments, blank lines and a lone glyph are skipped.
        File.WriteAllLines(s_work, new[] { "# mine", "", "x", "µ   Micro  ", "→Arrow" });
        var mine = TextSymbolFile.Read();
        Assert.Equal(new[] { "µ", "→" }, mine.Select(s => s.Glyph));
        Assert.Equal(new[] { "Micro", "Arrow" }, mine.Select(s => s.Name));
        File.Delete(s_work);
    }
}
