/*
 * Shows one or more string tables as read-only sortable grids and copies all of them to the
 * clipboard as tab-separated text. Each ReportSection that has rows becomes a Sheet, whose rows
 * sit in an ObservableCollection bound to its grid. Because of that binding, refilling the
 * collection after a header click re-orders what the grid shows. Layout and copying follow the
 * same choice: stacked tables sit in one scrollable column and copy one after another, while
 * side-by-side tables share rows in the window and lines in the copied text.
 */
using System.Collections.ObjectModel;
using System.Text;
using Eto.Drawing;
using Eto.Forms;
using ZensaVan.Localization;

namespace galvaVex.UI;

// A report window showing one or more tables.
// Each column sorts by its own click, and everything can be copied as tab-separated text.

internal class TableReportDialog : GadgetDialog<Boolean>
{
    private class Row
    {
        public String[] Cells { get; set; }

        public Row(String[] v_cells)
        {
            Cells = v_cells;
        }
    }

    // One table's rows, sorting state, grid and the column heads it sorts by.

    private class Sheet
    {
        public readonly String Title;
        public readonly String[] Headers;
        public readonly ObservableCollection<Row> Rows;
        /// <summary>
        /// One flag per column, flipped on each click of that column's header, so each column keeps
        /// its own direction.
        /// </summary>
        public readonly Boolean[] Descending;
        public readonly GridView Grid;

        public Sheet(ReportSection section)
        {
            Rows = new ObservableCollection<Row>();
            Grid = new GridView
            {
                ShowHeader = true,
                AllowColumnReordering = true,
            };
            Title = section.Title;
            Headers = section.Headers;
            Descending = new Boolean[section.Headers.Length];
            foreach (var v_cells in section.Rows)
            {
                Rows.Add(new Row(v_cells));
            }
        }
    }

    /// <summary>
    /// Only sections that have rows get a sheet, so empty sections appear neither in the window nor
    /// in the copied text.
    /// </summary>
    private readonly List<Sheet> _sheets = new();

    // Starts the dialog up.
    // One table passes its headers and rows through here, the rows in a list.
    // A command holding several tables calls the other constructor instead.

    public TableReportDialog(String s_title, String[] v_headers, List<String[]> v_rows) :
        this(s_title, new List<ReportSection> { new(null, v_headers, v_rows) })
    {
    }

    // Several tables.
    // Stacked in one column by default, placed next to one another with b_sideBySide.

    public TableReportDialog(String s_title, List<ReportSection> v_sections, Boolean b_sideBySide = false)
    {
        L.RegSTR("Copy", new[]
        {
            ("en-US", "Copy Ctrl+C"), ("ko-KR", "복사 Ctrl+C"), ("ja-JP", "コピー Ctrl+C"), ("zh-CN", "复制 Ctrl+C"), ("zh-TW", "複製 Ctrl+C"),
            ("fr-FR", "Copier Ctrl+C"), ("de-DE", "Kopieren Ctrl+C"), ("it-IT", "Copia Ctrl+C"), ("es-ES", "Copiar Ctrl+C"),
            ("cs-CZ", "Kopírovat Ctrl+C"), ("pl-PL", "Kopiuj Ctrl+C"), ("pt-PT", "Copiar Ctrl+C"), ("pt-BR", "Copiar Ctrl+C"), ("ru-RU", "Копировать Ctrl+C")
        });
        L.RegSTR("Copied", new[]
        {
            ("en-US", "Copied to clipboard."), ("ko-KR", "클립보드에 복사되었습니다."), ("ja-JP", "クリップボードにコピーしました。"), ("zh-CN", "已复制到剪贴板。"),
            ("zh-TW", "已複製到剪貼簿。"), ("fr-FR", "Copié dans le presse-papiers."), ("de-DE", "In die Zwischenablage kopiert."), ("it-IT", "Copiato negli appunti."),
            ("es-ES", "Copiado al portapapeles."), ("cs-CZ", "Zkopírováno do schránky."), ("pl-PL", "Skopiowano do schowka."), ("pt-PT", "Copiado para a área de transferência."),
            ("pt-BR", "Copiado para a área de transferência."), ("ru-RU", "Скопировано в буфер обмена.")
        });
        Title = s_title;
        Resizable = true;
        _sideBySide = b_sideBySide;

        // Side by side, every grid is sized for the longest section so all grids share one height.
        // Sections of 3 and 12 rows both get GridHeight(12) = 12*24+28+4 = 320 pixels.
        Int32 n_longest = 0;
        foreach (var sec in v_sections)
        {
            n_longest = Math.Max(n_longest, sec.Rows.Count);
        }

        // Side by side uses two layout rows, with the titles across the top and the grids below in
        // a row that takes up spare height.
        var beside = new TableRow();
        var underTop = new TableRow { ScaleHeight = true };
        var layout = new TableLayout { Spacing = new Size(10, 5) };
        foreach (var sec in v_sections)
        {
            if (sec.Rows.Count == 0)
            {
                continue;
            }

            var sheet = Make(sec, b_sideBySide ? n_longest : sec.Rows.Count);
            _sheets.Add(sheet);

            // The table's title shows above its grid.
            var v_name = new Label { Text = sec.Title ?? "" };

            if (b_sideBySide)
            {
                beside.Cells.Add(v_name);
                // A label is added even without a title, which keeps each title above its own
                // grid.
                underTop.Cells.Add(new TableCell(sheet.Grid, true));
            }
            else
            {
                if (!String.IsNullOrEmpty(sec.Title))
                {
                    layout.Rows.Add(new TableRow(new TableCell(v_name)));
                }

                layout.Rows.Add(new TableRow(new TableCell(sheet.Grid)) { ScaleHeight = true });
            }
        }

        if (b_sideBySide)
        {
            layout.Rows.Add(beside);
            layout.Rows.Add(underTop);
            Build(layout);
            return;
        }

        // Stacked tables scroll inside an area 520 pixels wide, whose height fits the content up
        // to 640 pixels.
        Build(new Scrollable
        {
            Border = BorderType.None,
            ExpandContentWidth = true,
            ExpandContentHeight = true,
            Content = layout,
            Size = new Size(520, Math.Min(640, Tall(v_sections))),
        });
    }

    // How tall the stacked tables are in full.
    // Each grid plus spacing, and one line more for a title.

    private static Int32 Tall(List<ReportSection> v_sections)
    {
        var n_tall = 0;
        foreach (var sec in v_sections)
        {
            if (sec.Rows.Count == 0)
            {
                continue;
            }

            // A titled section of 5 rows adds 152 for the grid, 10 for spacing and 24 for the
            // title, 186 in all. Two such sections give 372, which is under the 640 cap.
            n_tall += GridHeight(sec.Rows.Count) + 10;
            if (!String.IsNullOrEmpty(sec.Title))
            {
                n_tall += LINE;
            }
        }

        return n_tall;
    }

    // Row height, header height, and the tallest a grid grows.
    private const Int32 LINE = 24;
    private const Int32 HEADER = 28;
    private const Int32 TALLEST = 420;

    // A grid's height in pixels, its header row plus every line it holds.
    private static Int32 GridHeight(Int32 n_rows)
    {
        // Twenty rows would need 20*24+32 = 512 pixels and are capped at 420.
        return Math.Min(TALLEST, n_rows * LINE + HEADER + 4);
    }

    private readonly Boolean _sideBySide;

    private Sheet Make(ReportSection section, Int32 n_rowsTall)
    {
        var sheet = new Sheet(section);
        // Binding the grid to the sheet's own collection is what lets OnHeaderClick reorder the
        // view by reordering Rows.
        sheet.Grid.DataStore = sheet.Rows;
        sheet.Grid.RowHeight = LINE;

        // Tall enough for its rows, up to the cap.
        sheet.Grid.Height = GridHeight(n_rowsTall);

        for (var i = 0; i < section.Headers.Length; i++)
        {
            // A fresh copy of i is made on each pass. The binding lambda runs later, and without
            // the copy every column would read the loop's final value.
            var n_at = i;
            // Columns whose index is in Centered align both header and cells to the centre; all
            // other columns align left.
            var v_align = section.Centered.Contains(i) ? TextAlignment.Center : TextAlignment.Left;
            sheet.Grid.Columns.Add(new GridColumn
            {
                HeaderText = section.Headers[i],
                HeaderTextAlignment = v_align,
                AutoSize = true,
                Editable = false,
                Sortable = true,
                DataCell = new TextBoxCell
                {
                    Binding = Binding.Delegate<Row, String>(row => At(row, n_at)),
                    TextAlignment = v_align,
                    VerticalAlignment = VerticalAlignment.Top,
                },
            });
        }

        sheet.Grid.ColumnHeaderClick += (sender, e) => OnHeaderClick(sheet, e);
        return sheet;
    }

    private static String At(Row row, Int32 n_at)
    {
        // Missing cells read as empty text, so rows that are short or null still fill every
        // column.
        return row.Cells != null && n_at < row.Cells.Length ? row.Cells[n_at] : "";
    }

    private static void OnHeaderClick(Sheet sheet, GridColumnEventArgs e)
    {
        if (e.Column == null)
        {
            return;
        }

        // The column is found by its header text, not by position. If two headers share a text,
        // both resolve to the first.
        var n_at = Array.IndexOf(sheet.Headers, e.Column.HeaderText);
        if (n_at < 0)
        {
            return;
        }

        // Flags start false, so the first click on a column sorts it descending and the second
        // click sorts it ascending.
        sheet.Descending[n_at] = !sheet.Descending[n_at];
        var sorted = new List<Row>(sheet.Rows);
        // The sort runs on a copy and is reversed for descending order, so Compare only ever
        // defines ascending order.
        sorted.Sort((one, other) => Compare(At(one, n_at), At(other, n_at)));
        if (sheet.Descending[n_at])
        {
            sorted.Reverse();
        }

        // The grid shows the new order because the bound collection is cleared and refilled rather
        // than replaced.
        sheet.Rows.Clear();
        foreach (var v_row in sorted)
        {
            sheet.Rows.Add(v_row);
        }
    }

    // Numbers against numbers as numbers, otherwise the two compare as text.
    // A '10' say comes after a '9' this way, which text sorting would get wrong.
    private static Int32 Compare(String s_one, String s_other)
    {
        // Both strings are parsed in the current culture, so the accepted decimal separator
        // follows the user's settings. If either string fails to parse, the two are compared as
        // text with case ignored.
        if (Double.TryParse(s_one, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out var d_one) &&
            Double.TryParse(s_other, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out var d_other))
        {
            return d_one.CompareTo(d_other);
        }

        return String.Compare(s_one, s_other, StringComparison.OrdinalIgnoreCase);
    }

    protected override Boolean BodyGrows => true;
    /// <summary>
    /// There is no Cancel button and acceptance always succeeds.
    /// </summary>
    protected override Boolean HasCancel => false;
    protected override Boolean Accepted()
    {
        return true;
    }

    protected override IEnumerable<Button> MoreButtons()
    {
        var copy = new Button { Text = L.STR("Copy") };
        copy.Click += (sender, e) => CopyAll();
        yield return copy;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Ctrl+C is marked handled and not passed on to the base handler; every other key is
        // passed on.
        if (e.KeyData == (Keys.Control | Keys.C))
        {
            e.Handled = true;
            CopyAll();
            return;
        }

        base.OnKeyDown(e);
    }

    private void CopyAll()
    {
        // Tables next to one another when shown side by side, stacked when not.
        Clipboard.Instance.Text = _sideBySide ? Beside() : Stacked();
        Rhino.UI.Dialogs.ShowMessage(L.STR("Copied"), Title);
    }

    private String Stacked()
    {
        var sb = new StringBuilder();
        foreach (var sheet in _sheets)
        {
            if (!String.IsNullOrEmpty(sheet.Title))
            {
                sb.AppendLine(sheet.Title);
            }

            // Each table is written as its optional title, a header line and then its rows, with a
            // blank line after it.
            sb.AppendLine(String.Join("\t", sheet.Headers));
            foreach (var row in sheet.Rows)
            {
                sb.AppendLine(String.Join("\t", row.Cells));
            }

            sb.AppendLine();
        }

        return sb.ToString();
    }

    private String Beside()
    {
        var n_wide = 0;
        foreach (var sheet in _sheets)
        {
            n_wide = Math.Max(n_wide, sheet.Rows.Count);
        }

        var sb = new StringBuilder();

        // Each line holds every table's share of it, tables two tabs apart.
        sb.AppendLine(Line(sheet => Pad(new[] { sheet.Title ?? "" }, sheet.Headers.Length)));
        sb.AppendLine(Line(sheet => sheet.Headers));
        for (var at = 0; at < n_wide; at++)
        {
            var n_at = at;
            // A table with fewer rows than the longest one contributes empty cells here, so the
            // tables to its right stay in their columns.
            sb.AppendLine(Line(sheet => Pad(n_at < sheet.Rows.Count ? sheet.Rows[n_at].Cells : Array.Empty<String>(), sheet.Headers.Length)));
        }

        return sb.ToString();
    }

    /// <summary>
    /// Cells within a sheet are joined by one tab and sheets by two, which leaves one empty column
    /// between tables. Sheets with cells x, y and z give x, y, an empty cell, then z.
    /// </summary>
    private String Line(Func<Sheet, String[]> cells)
    {
        var parts = new List<String>();
        foreach (var sheet in _sheets)
        {
            parts.Add(String.Join("\t", cells(sheet)));
        }

        return String.Join("\t\t", parts);
    }

    /// <summary>
    /// Missing cells become empty strings and cells past n_wide are dropped, so every line carries
    /// exactly the header count for each table.
    /// </summary>
    private static String[] Pad(String[] v_cells, Int32 n_wide)
    {
        var padded = new String[n_wide];
        for (var i = 0; i < n_wide; i++)
        {
            padded[i] = i < v_cells.Length ? v_cells[i] : "";
        }

        return padded;
    }
}
