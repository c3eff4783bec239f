using System.Drawing;
using System.Globalization;
using System.Reflection;
using Eto.Forms;
using galvaVex.ColorCommands;
using galvaVex.LayerCommands;
using galvaVex.LayoutCommands;
using galvaVex.LookAtCommands;
using galvaVex.Utilities;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using ZensaVan.Utilities;

namespace galvaVex.Tests;

/// <summary>
/// The rules behind the colour, layer, layout and LookAt commands, called as the commands call
/// them (the commands themselves stop at the licence check).
/// </summary>
public class LayerLayoutTests
{
    // galvaVex.rhp is loaded by path, as the host loads it, before any test method needing its types is compiled.
    public LayerLayoutTests() => Host.Start();

    static string INI => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

    // A command's own private rule, reached where nothing public leads to it.
    static object Call(Type type, string s_method, params object[] p_args) =>
        type.GetMethod(s_method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, p_args);

    static List<RhinoObject> Points(RhinoDoc doc, params double[] a_x) =>
        a_x.Select(x => doc.Objects.FindId(doc.Objects.AddPoint(new Point3d(x, 0, 0)))).ToList();

    // ---------------------------------------------------------------- colour

    [Fact]
    public void Colour_source_helper_sets_the_source_of_the_picked_objects_only()
    {
        var doc = RhinoDoc.Create(null);
        var v_objects = Points(doc, 0, 1, 2);
        doc.Objects.Select(v_objects[0].Id);
        doc.Objects.Select(v_objects[1].Id);

        Assert.Equal(Rhino.Commands.Result.Success, ColorSourceHelper.PickAndSetSource(doc, "Select", ObjectColorSource.ColorFromMaterial));
        Assert.Equal(new[] { ObjectColorSource.ColorFromMaterial, ObjectColorSource.ColorFromMaterial, ObjectColorSource.ColorFromLayer },
            v_objects.Select(o => o.Attributes.ColorSource));
        Assert.True(doc.Views.RedrawEnabled);

        // Nothing picked: the pick's own result, nothing changed.
        doc.Objects.UnselectAll();
        Assert.Equal(Rhino.Commands.Result.Cancel, ColorSourceHelper.PickAndSetSource(doc, "Select", ObjectColorSource.ColorFromObject));
        Assert.Equal(ObjectColorSource.ColorFromLayer, v_objects[2].Attributes.ColorSource);
    }

    [Fact]
    public void Gradient_steps_each_channel_in_whole_numbers_in_pick_distance_or_direction_order()
    {
        var doc = RhinoDoc.Create(null);
        var v_objects = Points(doc, 2, 0, 4, 1, 3);
        void Paint(int n_order, Vector3d along, Point3d center) => Call(typeof(GradientObjectColorCommand), "Paint",
            doc, v_objects, n_order, along, center, Color.White, Color.Black);
        int[] Reds() => v_objects.Select(o => (int)o.Attributes.ObjectColor.R).ToArray();

        // Pick order: 255 + (-255 * i) / 4, truncated.
        Paint(0, Vector3d.Unset, Point3d.Unset);
        Assert.Equal(new[] { 255, 192, 128, 64, 0 }, Reds());
        Assert.All(v_objects, o => Assert.Equal(ObjectColorSource.ColorFromObject, o.Attributes.ColorSource));
        // Distance from a centre at x = 0: nearest first.
        Paint(1, Vector3d.Unset, Point3d.Origin);
        Assert.Equal(new[] { 128, 255, 0, 192, 64 }, Reds());
        // Along -X: the largest x first.
        Paint(2, -Vector3d.XAxis, Point3d.Unset);
        Assert.Equal(new[] { 128, 0, 255, 64, 192 }, Reds());

        // A repeat paints nothing that already has its colour.
        var v_before = v_objects.Select(o => o.Attributes).ToList();
        Paint(2, -Vector3d.XAxis, Point3d.Unset);
        Assert.All(v_objects.Zip(v_before), p => Assert.Same(p.Second, p.First.Attributes));

        // A stored colour with alpha 0 is made opaque; a missing one gives the fallback.
        UTL.SaveSetting(INI, "gradientobjectcolor", "color1", Color.FromArgb(0, 10, 20, 30).ToArgb());
        Assert.Equal(Color.FromArgb(255, 10, 20, 30), Call(typeof(GradientObjectColorCommand), "ColorSetting", INI, "color1", Color.White));
        Assert.Equal(Color.Red.ToArgb(), ((Color)Call(typeof(GradientObjectColorCommand), "ColorSetting", INI, "none", Color.Red)).ToArgb());
    }

    [Fact]
    public void Object_colour_to_material_makes_or_repaints_the_material_and_points_the_object_at_it()
    {
        var doc = RhinoDoc.Create(null);
        int n_layer = doc.Layers.Add(new Layer { Name = "Red", Color = Color.FromArgb(255, 0, 0) });
        var v_objects = Points(doc, 0, 1, 2);
        var a = v_objects[0].Attributes.Duplicate();
        a.LayerIndex = n_layer;
        doc.Objects.ModifyAttributes(v_objects[0], a, true);
        foreach (var o in v_objects.Skip(1))
        {
            a = o.Attributes.Duplicate();
            a.ObjectColor = Color.FromArgb(1, 2, 3);
            doc.Objects.ModifyAttributes(o, a, true);
        }

        // By layer: the layer gets a material of its colour, kept on the layer, and the object follows it.
        Call(typeof(ObjColor2MatColorCommand), "FromLayer", doc, v_objects[0]);
        int n_material = doc.Layers[n_layer].RenderMaterialIndex;
        Assert.True(n_material >= 0);
        Assert.Equal("rgb(255,0,0)", doc.Materials[n_material].Name);
        Assert.Equal(ObjectMaterialSource.MaterialFromLayer, v_objects[0].Attributes.MaterialSource);

        // By object: a new material for an object without one; an existing one is repainted in place.
        Call(typeof(ObjColor2MatColorCommand), "FromObject", doc, v_objects[1]);
        int n_own = v_objects[1].Attributes.MaterialIndex;
        Assert.Equal(ObjectMaterialSource.MaterialFromObject, v_objects[1].Attributes.MaterialSource);
        Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), doc.Materials[n_own].DiffuseColor.ToArgb());
        a = v_objects[2].Attributes.Duplicate();
        a.MaterialIndex = n_material;
        doc.Objects.ModifyAttributes(v_objects[2], a, true);
        int n_count = doc.Materials.Count;
        Call(typeof(ObjColor2MatColorCommand), "FromObject", doc, v_objects[2]);
        Assert.Equal(n_count, doc.Materials.Count);
        Assert.Equal("rgb(1,2,3)", doc.Materials[n_material].Name);
    }

    // ---------------------------------------------------------------- layers

    [Fact]
    public void Layer_material_replaces_only_the_layers_own_material_when_two_layers_share_a_name()
    {
        var doc = RhinoDoc.Create(null);
        Guid Parent(string s_name) => doc.Layers[doc.Layers.Add(new Layer { Name = s_name })].Id;
        int n_first = doc.Layers.Add(new Layer { Name = "Wall", ParentLayerId = Parent("A") });
        int n_second = doc.Layers.Add(new Layer { Name = "Wall", ParentLayerId = Parent("B") });
        Type type = typeof(RandomizeLayersMaterialColorCommand);

        Call(type, "Dress", doc, doc.Layers[n_first], "Wall", Color.Red);
        Call(type, "Dress", doc, doc.Layers[n_second], "Wall", Color.Blue);
        Assert.Contains(doc.Layers[n_first].RenderMaterial, doc.RenderMaterials);
        // A rerun replaces the layer's own material instead of stacking a new one.
        Call(type, "Dress", doc, doc.Layers[n_first], "Wall", Color.Green);
        Assert.Equal(2, doc.RenderMaterials.Count());
    }

    [Fact]
    public void Layer_path_is_made_level_by_level_once_and_flattened_for_file_names()
    {
        var doc = RhinoDoc.Create(null);
        int n_count = doc.Layers.Count;
        int n_kerb = LayerPath.Ensure(doc, "WS-Site::Roads::Kerb");
        Assert.Equal("WS-Site::Roads::Kerb", doc.Layers[n_kerb].FullPath);
        Assert.Equal(n_count + 3, doc.Layers.Count);
        // Again: found, nothing added; a sibling adds only itself.
        Assert.Equal(n_kerb, LayerPath.Ensure(doc, "WS-Site::Roads::Kerb"));
        LayerPath.Ensure(doc, "WS-Site::Roads::Lamp");
        Assert.Equal(n_count + 4, doc.Layers.Count);
        // Empty paths and empty segments give -1; levels made before the gap stay.
        Assert.Equal(-1, LayerPath.Ensure(doc, ""));
        Assert.Equal(-1, LayerPath.Ensure(doc, "Top::"));
        Assert.True(doc.Layers.FindByFullPath("Top", -1) >= 0);

        // ExportEachLayer's file name part: "::" becomes "_" before the banned characters go.
        Assert.Equal("Parts_Bolts M6", Call(typeof(ExportEachLayerCommand), "Clean", "Parts::Bolts <M6>"));
        Assert.Equal("ab_c", Call(typeof(ExportEachLayerCommand), "Clean", "a|/\\?*\"b::c:"));
    }

    [Fact]
    public void Layer_list_preselects_the_given_rows_and_returns_the_chosen_paths()
    {
        Eto.Headless.HeadlessPlatform.Start();
        var v_paths = new List<string> { "A", "A::B", "C" };
        var dialog = new SelectLayersDialog(v_paths, new[] { 2, 7, -1 });
        var grid = dialog.Children.OfType<GridView>().Single();
        Assert.Equal(new[] { 2 }, grid.SelectedRows);
        Assert.Equal("Select", dialog.DefaultButton.Text);

        // In the order chosen, not row order.
        grid.SelectRow(0);
        dialog.DefaultButton.PerformClick();
        Assert.Equal(new[] { "C", "A" }, dialog.Result);

        dialog = new SelectLayersDialog(v_paths, new int[0]);
        dialog.AbortButton.PerformClick();
        Assert.Null(dialog.Result);
    }

    // ---------------------------------------------------------------- layouts

    static void SeedPapers(string s_name = "A4 (210mm x 297mm)", int n_portrait = 0, double f_across = 297, double f_down = 210)
    {
        UTL.SaveSetting(INI, "layout_size", "sizenames", "");
        UTL.SaveSetting(INI, "layout_size", "sizename", s_name);
        UTL.SaveSetting(INI, "layout_size", "portrait", n_portrait);
        UTL.SaveSetting(INI, "layout_size", "width", f_across);
        UTL.SaveSetting(INI, "layout_size", "height", f_down);
    }

    [Fact]
    public void Paper_sizes_are_seeded_kept_to_one_decimal_and_corrupt_records_dropped()
    {
        SeedPapers();
        var v_papers = PaperSizes.Load();
        Assert.Equal(9, v_papers.Count);
        Assert.Equal(("A0 (841mm x 1189mm)", 841.0, 1189.0, "mm"), (v_papers[0].Name, v_papers[0].Across, v_papers[0].Down, v_papers[0].Unit));
        Assert.Equal("in", v_papers[8].Unit);

        PaperSizes.Save(new List<PaperSize> { new("Mine, wide", 210.55, 99, "mm"), new("Tab", 11, 17, "in") });
        var v_back = PaperSizes.Load();
        Assert.Equal(new[] { "Mine, wide", "Tab" }, v_back.Select(p => p.Name));
        Assert.Equal(210.6, v_back[0].Across);

        // A record that does not read is dropped whole; names beyond the sizes are ignored.
        UTL.SaveSetting(INI, "layout_size", "sizenames", "Bad::Good::Extra");
        UTL.SaveSetting(INI, "layout_size", "sizes", "x,297.0,mm::100.0,200.0,mm");
        Assert.Equal("Good", Assert.Single(PaperSizes.Load()).Name);

        // Invariant first, then the current culture's decimal comma.
        var culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.True(PaperSizes.Parse(" 210,5 ", out double f_comma) && f_comma == 210.5);
            Assert.True(PaperSizes.Parse("210.5", out double f_point) && f_point == 210.5);
            Assert.False(PaperSizes.Parse("  ", out _));
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void Layout_size_dialog_follows_named_sizes_turns_and_typed_numbers_and_remembers_them()
    {
        Eto.Headless.HeadlessPlatform.Start();
        SeedPapers();
        var dialog = new LayoutSizeDialog();
        var named = dialog.Children.OfType<DropDown>().First(d => d.Items.Count > 2);
        var unit = dialog.Children.OfType<DropDown>().First(d => d.Items.Count == 2);
        var turn = dialog.Children.OfType<RadioButtonList>().Single();
        // The dialog is not shown, and a radio list makes its buttons (and answers a change) only
        // once loaded: load it as an opening window would.
        typeof(Control).GetMethod("OnLoad", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(turn, new object[] { EventArgs.Empty });
        var steppers = dialog.Children.OfType<NumericStepper>().ToList();
        // Custom first, then the library: A4 is the sixth entry.
        Assert.Equal(("Custom", 5, 297.0, 210.0, "mm"), (named.Items[0].Text, named.SelectedIndex, dialog.Across, dialog.Down, dialog.Unit));

        // A named size brings its unit and lies landscape; turning swaps the sides.
        named.SelectedIndex = 7;                        // Arch B 12 x 18 in
        Assert.Equal((18.0, 12.0, "in"), (dialog.Across, dialog.Down, dialog.Unit));
        turn.SelectedIndex = 1;
        Assert.Equal((12.0, 18.0, 7), (dialog.Across, dialog.Down, named.SelectedIndex));

        // Typed numbers find their size only in its own unit; no match is Custom.
        steppers[0].Value = 297;
        steppers[1].Value = 420;
        Assert.Equal((0, 1), (named.SelectedIndex, turn.SelectedIndex));
        unit.SelectedIndex = 0;
        Assert.Equal(4, named.SelectedIndex);           // A3
        steppers[1].Value = 200;
        Assert.Equal((0, 0), (named.SelectedIndex, turn.SelectedIndex));
        steppers[1].Value = 420;

        dialog.DefaultButton.PerformClick();
        Assert.True(dialog.Result);
        var again = new LayoutSizeDialog();
        Assert.Equal((297.0, 420.0, "mm", 4), (again.Across, again.Down, again.Unit, again.Children.OfType<DropDown>().First(d => d.Items.Count > 2).SelectedIndex));
    }

    [Fact]
    public void Paper_size_edit_dialog_trims_the_name_keeps_numbers_across_units_and_refuses_a_blank_name()
    {
        Eto.Headless.HeadlessPlatform.Start();
        var dialog = new PaperSizeEditDialog(new PaperSize("  B5 ", 176, 250, "in"));
        var unit = dialog.Children.OfType<DropDown>().Single();
        Assert.Equal(("B5", 176.0, 250.0, "in"), (dialog.Entered.Name, dialog.Entered.Across, dialog.Entered.Down, dialog.Entered.Unit));
        unit.SelectedIndex = 0;
        Assert.Equal((176.0, "mm"), (dialog.Entered.Across, dialog.Entered.Unit));
        Assert.Contains(dialog.Children.OfType<Label>(), l => l.Text == "mm");
        dialog.DefaultButton.PerformClick();
        Assert.True(dialog.Result);

        dialog = new PaperSizeEditDialog(new PaperSize("   ", 176, 250, "mm"));
        dialog.DefaultButton.PerformClick();
        Assert.False(dialog.Result);
    }

    [Fact]
    public void Paper_size_list_adds_deletes_sorts_by_name_and_saves_only_on_Save_Close()
    {
        Eto.Headless.HeadlessPlatform.Start();
        SeedPapers();
        PaperSizeGridDialog Open(out GridView grid, out Func<string, Button> button)
        {
            var d = new PaperSizeGridDialog();
            grid = d.Children.OfType<GridView>().Single();
            button = s => d.Children.OfType<Button>().Single(b => b.Text == s);
            return d;
        }
        List<string> Names(GridView g) => g.DataStore.Cast<PaperSize>().Select(p => p.Name).ToList();

        var dialog = Open(out var grid, out var button);
        // Edit or Delete with nothing chosen says so and changes nothing.
        string s_out = Host.Capture(() => button("Delete").PerformClick());
        Assert.Contains("Select", s_out);
        Assert.Equal(9, Names(grid).Count);

        button("Add").PerformClick();
        Assert.Equal(("name", 9), (Names(grid).Last(), grid.SelectedRow));
        button("Add").PerformClick();
        button("Delete").PerformClick();
        Assert.Equal(10, Names(grid).Count);

        // The name header sorts descending first, then ascending; other headers do nothing.
        void Header(int n) => typeof(Grid).GetMethod("OnColumnHeaderClick", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(grid, new object[] { new GridColumnEventArgs(grid.Columns[n]) });
        Header(0);
        Assert.Equal("name", Names(grid)[0]);
        Header(0);
        Assert.Equal("A0 (841mm x 1189mm)", Names(grid)[0]);
        Header(1);
        Assert.Equal("A0 (841mm x 1189mm)", Names(grid)[0]);
        var v_shown = Names(grid);

        // Cancel discards; Save Close keeps the list as shown.
        dialog.AbortButton.PerformClick();
        Assert.Equal(9, PaperSizes.Load().Count);
        Assert.Equal("Save Close", dialog.DefaultButton.Text);
        dialog.DefaultButton.PerformClick();
        Assert.Equal(v_shown, PaperSizes.Load().Select(p => p.Name));
    }

    // ---------------------------------------------------------------- LookAt

    [Fact]
    public void LookAt_default_outlines_build_closed_planar_cubics_and_bad_data_builds_nothing()
    {
        Curve Build(string s_points, string s_knots) => (Curve)Call(typeof(LookAtLoadDefaultCommand), "BuildCurve",
            new LookAtDefaultData.Outline { Points = s_points, Knots = s_knots });

        var figure = Assert.Single(LookAtDefaultData.FIGURES);
        Assert.Equal("LookAt::Board", LookAtBlocks.FullName(figure.Name));
        Assert.Equal(figure.Name, LookAtBlocks.ShortName(LookAtBlocks.FullName(figure.Name)));
        var v_curves = figure.Outlines.Select(o => Build(o.Points, o.Knots)).ToList();
        foreach (var c in v_curves)
        {
            Assert.True(c.IsValid);
            Assert.True(c.IsClosed);
            Assert.True(c.IsPlanar(0.001));
            Assert.Equal(3, c.Degree);
        }
        // LookAtLoadDefault turns the outlines into one planar face for the block.
        var face = Assert.Single(Brep.CreatePlanarBreps(v_curves, 0.001));
        var box = face.GetBoundingBox(true);
        Assert.Equal(600, box.Max.X - box.Min.X, 3);
        Assert.Equal(1800, box.Max.Z - box.Min.Z, 3);

        // A triple that is not x,y,z, fewer than four points, a knot count not points + 2, or
        // falling knots: no curve.
        Assert.Null(Build("0,0,0 1,0 2,0,0 3,0,0", "0,0,0,1,1,1"));
        Assert.Null(Build("0,0,0 1,0,0 2,0,0", "0,0,0,1,1"));
        Assert.Null(Build("0,0,0 1,0,0 2,0,0 3,0,0", "0,0,0,1,1,1,1"));
        Assert.Null(Build("0,0,0 1,0,0 2,0,0 3,0,0", "1,1,1,0,0,0"));
        Assert.NotNull(Build("0,0,0 1,0,0 2,0,0 3,0,0", "0,0,0,1,1,1"));
    }
}
