/*
 * Tests the helpers the utility commands rely on by calling them directly: decimal counting of the
 * model tolerance, the density table kept in an ini file, closed-mesh volume, and the density and
 * report dialogs. The dialogs run on Eto's headless platform and are driven through reflection on
 * their private controls and methods. Tests that touch the density table begin with FreshIni so
 * Load starts from its seed data.
 */
using galvaVex.UI;
using galvaVex.Utilities;
using Rhino;
using Rhino.Geometry;
using Button = Eto.Forms.Button;
using Xunit;
using ZensaVan.Utilities;

namespace galvaVex.Tests;

/// <summary>The rules the utility commands rest on, behind their licence check.</summary>
public class UtilityTests
{
    /// <summary>
    /// Start-up comes first so IniPath is resolved; deleting the file makes the next Load fall back
    /// to its seed table.
    /// </summary>
    private static void FreshIni()
    {
        Host.Start();
        File.Delete(DensityLibrary.IniPath);
    }

    [Fact]
    public void ToleranceDigits_counts_the_decimals_of_the_model_tolerance()
    {
        Host.Start();
        var doc = RhinoDoc.Create(null);
        // Each pair is a tolerance and its expected digit count: 0.001 gives 3 and 1.0 gives 0,
        // while 0.25 gives 2, so the count follows the written decimals rather than the magnitude.
        foreach (var (f_tolerance, n_digits) in new[] { (0.001, 3), (0.00001, 5), (1.0, 0), (0.25, 2) })
        {
            doc.ModelAbsoluteTolerance = f_tolerance;
            Assert.Equal(n_digits, ToleranceDigits.Of(doc));
        }
    }

    [Fact]
    public void DensityLibrary_seeds_saves_pairs_by_position_and_skips_bad_entries()
    {
        FreshIni();
        var v_seed = DensityLibrary.Load();
        Assert.Contains(v_seed, e => e.Name == "ABS");

        // The blank-named middle entry does not come back, and the rest keep their order, so Steel
        // and Gold return at positions 0 and 1 with Text kept as 7.85.
        DensityLibrary.Save(new List<DensityEntry> { new DensityEntry("Steel", 7.85), new DensityEntry(" ", 1), new DensityEntry("Gold", 19.3) });
        var v_back = DensityLibrary.Load();
        Assert.Equal(new[] { "Steel", "Gold" }, v_back.Select(e => e.Name));
        Assert.Equal("7.85", v_back[0].Text);

        // Lookup ignores surrounding spaces and letter case: " steel " finds Steel, and a name
        // absent from the table gives false.
        Assert.True(DensityLibrary.Find(v_back, " steel ", out double f_density));
        Assert.Equal(7.85, f_density);
        Assert.False(DensityLibrary.Find(v_back, "Tin", out _));
        // Parse accepts only positive numbers: 0 and -2 are refused, 1.05 reads as 1.05.
        Assert.False(DensityLibrary.Parse("0", out _));
        Assert.False(DensityLibrary.Parse("-2", out _));
        Assert.True(DensityLibrary.Parse("1.05", out f_density));
        Assert.Equal(1.05, f_density);
    }

    [Fact]
    public void DensityLibrary_reads_density_from_attributes_then_geometry_then_material_and_assigns_to_attributes()
    {
        FreshIni();
        var doc = RhinoDoc.Create(null);
        var v_table = new List<DensityEntry> { new DensityEntry("Steel", 7.85) };
        var v_line = new LineCurve(new Line(Point3d.Origin, new Point3d(1, 0, 0)));
        // The density sits on the curve geometry's user strings while the attributes hold nothing
        // yet, so Of returns 2.5 from the geometry.
        v_line.SetUserString(DensityLibrary.USER_DENSITY, "2.5");
        var v_obj = doc.Objects.FindId(doc.Objects.AddCurve(v_line));
        Assert.True(DensityLibrary.Of(v_obj, v_table, out double f_density));
        Assert.Equal(2.5, f_density);

        // Assign writes the material name into the attributes; Of then gives Steel's 7.85 even
        // though the geometry still carries 2.5, so the attribute entry wins.
        Assert.Equal(1, DensityLibrary.Assign(doc, new[] { v_obj }, v_table[0]));
        // The object is fetched again by id so the check reads the attributes as stored after
        // Assign, not the earlier instance.
        v_obj = doc.Objects.FindId(v_obj.Id);
        Assert.Equal("Steel", v_obj.Attributes.GetUserString(DensityLibrary.USER_MATERIAL));
        Assert.True(DensityLibrary.Of(v_obj, v_table, out f_density));
        Assert.Equal(7.85, f_density);
    }

    [Fact]
    public void SolidVolume_measures_closed_meshes_and_refuses_open_ones()
    {
        Host.Start();
        var doc = RhinoDoc.Create(null);
        // Builds a 2 x 3 x 4 box from its eight corners; all six quads close it, with volume 24,
        // while taking five leaves one side open.
        Mesh Box(int n_faces)
        {
            var v_mesh = new Mesh();
            foreach (var pt in new BoundingBox(Point3d.Origin, new Point3d(2, 3, 4)).GetCorners()) v_mesh.Vertices.Add(pt);
            var a_faces = new[] { (0, 3, 2, 1), (4, 5, 6, 7), (0, 1, 5, 4), (1, 2, 6, 5), (2, 3, 7, 6), (3, 0, 4, 7) };
            foreach (var f in a_faces.Take(n_faces)) v_mesh.Faces.AddFace(f.Item1, f.Item2, f.Item3, f.Item4);
            return v_mesh;
        }
        var v_closed = doc.Objects.FindId(doc.Objects.AddMesh(Box(6)));
        Assert.True(SolidVolume.IsSolid(v_closed));
        Assert.Equal(24, SolidVolume.Of(v_closed), 6);

        var v_open = doc.Objects.FindId(doc.Objects.AddMesh(Box(5)));
        // An open mesh measures 0 rather than a partial volume.
        Assert.Equal(0, SolidVolume.Of(v_open));
        // The open one is left selected for the user to find.
        Assert.False(SolidVolume.OnlyClosed(doc, new[] { v_closed, v_open }, "open", "title"));
        Assert.Equal(new[] { v_open.Id }, doc.Objects.GetSelectedObjects(false, false).Select(o => o.Id));
        doc.ModelUnitSystem = UnitSystem.Millimeters;
        // In millimetres the factor is 0.1, a length scale: 1 mm is 0.1 cm.
        Assert.Equal(0.1, SolidVolume.ToCentimetres(doc), 9);
    }

    [Fact]
    public void Density_dialogs_accept_library_or_typed_density_and_remember_the_choice()
    {
        FreshIni();
        Eto.Headless.HeadlessPlatform.Start();
        DensityLibrary.Save(new List<DensityEntry> { new DensityEntry("Steel", 7.85), new DensityEntry("Gold", 19.3) });
        // The dialogs' controls and Accepted method are private, so they are reached by name;
        // renaming those members breaks this test.
        var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        T Field<T>(object v_owner, string s_name) => (T)v_owner.GetType().GetField(s_name, flags).GetValue(v_owner);
        bool Accept(object v_dialog) => (bool)v_dialog.GetType().GetMethod("Accepted", flags).Invoke(v_dialog, null);

        var v_choice = new DensityChoiceDialog();
        // Index 1 is Gold in the saved table, so accepting gives 19.3.
        Field<Eto.Forms.DropDown>(v_choice, "_named").SelectedIndex = 1;
        Assert.True(Accept(v_choice));
        Assert.Equal(19.3, v_choice.Density);

        v_choice = new DensityChoiceDialog();
        // A new dialog opens with index 1 already selected, so the last library choice is
        // remembered.
        Assert.Equal(1, Field<Eto.Forms.DropDown>(v_choice, "_named").SelectedIndex);
        Field<Eto.Forms.RadioButton>(v_choice, "_custom").Checked = true;
        Field<Eto.Forms.RadioButton>(v_choice, "_fromLibrary").Checked = false;
        Field<Eto.Forms.NumericStepper>(v_choice, "_typed").Value = 0;
        // A typed density of 0 is refused; after 2.7 is accepted, the ini records that the library
        // was not used.
        Assert.False(Accept(v_choice));
        Field<Eto.Forms.NumericStepper>(v_choice, "_typed").Value = 2.7;
        Assert.True(Accept(v_choice));
        Assert.Equal(2.7, v_choice.Density);
        Assert.False(UTL.GetSetting(DensityLibrary.IniPath, "weightdensity", "fromlibrary", true));

        var v_grid = new DensityGridPanel("hint");
        // The grid's rows come from the saved table in its order.
        Assert.Equal(new[] { "Steel", "Gold" }, v_grid.Rows.Select(e => e.Name));
    }

    [Fact]
    public void Report_dialogs_copy_their_text_and_sort_numbers_as_numbers()
    {
        Host.Start();
        Eto.Headless.HeadlessPlatform.Start();
        var v_report = new ReportDialog("Title", "a\nb");
        // The default button copies the report text to the clipboard unchanged.
        v_report.DefaultButton.PerformClick();
        Assert.Equal("a\nb", Eto.Forms.Clipboard.Instance.Text);

        var v_sections = new List<ReportSection>
        {
            new ReportSection("First", new[] { "N", "Name" }, new List<string[]> { new[] { "10", "b" }, new[] { "9", "a" } }),
            new ReportSection(null, new[] { "X" }, new List<string[]> { new[] { "1" } }),
        };
        // Finds the single button whose text starts with Copy among the dialog's children.
        Button Copy(Eto.Forms.Dialog<bool> v_dialog) => v_dialog.Children.OfType<Button>().Single(b => b.Text.StartsWith("Copy"));
        var v_stacked = new TableReportDialog("T", v_sections);
        // Header clicks sort numbers as numbers, descending first.
        var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
        // Reaches the first section's private sheet and its grid so header clicks can be
        // simulated.
        var v_sheet = ((System.Collections.IList)typeof(TableReportDialog).GetField("_sheets", flags).GetValue(v_stacked))[0];
        var v_grid = (Eto.Forms.GridView)v_sheet.GetType().GetField("Grid").GetValue(v_sheet);
        var v_click = typeof(TableReportDialog).GetMethod("OnHeaderClick", flags);
        // Two clicks on column N: the first sorts descending (10, 9), the second ascending (9,
        // 10); text order would have put "10" before "9".
        v_click.Invoke(null, new[] { v_sheet, new Eto.Forms.GridColumnEventArgs(v_grid.Columns[0]) });
        v_click.Invoke(null, new[] { v_sheet, new Eto.Forms.GridColumnEventArgs(v_grid.Columns[0]) });
        Copy(v_stacked).PerformClick();
        // The stacked copy gives each section its title line when it has one, its header, its rows
        // and a blank line.
        Assert.Equal("First\nN\tName\n9\ta\n10\tb\n\nX\n1\n\n", Eto.Forms.Clipboard.Instance.Text.Replace("\r", ""));

        // Side by side, sections share rows with an empty column between them and short sections
        // pad with empty cells; this new dialog keeps the rows in their given order, 10 then 9.
        Copy(new TableReportDialog("T", v_sections, true)).PerformClick();
        Assert.Equal("First\t\t\t\nN\tName\t\tX\n10\tb\t\t1\n9\ta\t\t\n", Eto.Forms.Clipboard.Instance.Text.Replace("\r", ""));
    }
}
