/*
 * Shows the given layer paths as a one-column, multi-select grid, selects the rows whose indexes
 * are passed in, and on acceptance returns the paths of the selected rows. Rows are built from the
 * path list in the same order, so a grid row index is also an index into that list, and Accepted
 * relies on this to map the selection back to strings.
 */
using galvaVex.UI;
using Eto.Drawing;
using Eto.Forms;
using System.Collections.Generic;

namespace galvaVex.LayerCommands
{
    /// <summary>
    /// Lists the layers by their full path as a GridView. Ctrl/Shift click
    /// to mark the ones to export, then click Select.
    /// </summary>
    internal class SelectLayersDialog : GadgetDialog<List<string>>
    {
        /// <summary>
        /// The grid is sized to show at most this many rows; longer lists need scrolling.
        /// </summary>
        private const int VISIBLE_ROWS = 25;
        private const int ROW_HEIGHT = 18;
        private const int COLUMN_WIDTH = 350;

        private readonly GridView _grid;
        private readonly List<string> _paths;

        public SelectLayersDialog(List<string> v_paths, IEnumerable<int> v_preselect)
        {
            L.RegSTR("Title",
                ("en-US", "Select layers to export"),
                ("ko-KR", "내보내기할 레이어를 선택하세요."),
                ("ja-JP", "エクスポートするレイヤを選択"),
                ("zh-CN", "选择要导出的图层"),
                ("zh-TW", "選擇要匯出的圖層"),
                ("fr-FR", "Sélectionnez les calques à exporter"),
                ("de-DE", "Zu exportierende Ebenen wählen"),
                ("it-IT", "Selezionare i livelli da esportare"),
                ("es-ES", "Seleccione las capas que desea exportar"),
                ("cs-CZ", "Vyberte hladiny k exportu"),
                ("pl-PL", "Wybierz warstwy do eksportu"),
                ("pt-PT", "Selecione as camadas a exportar"),
                ("pt-BR", "Selecione as camadas a exportar"),
                ("ru-RU", "Выберите слои для экспорта"));
            L.RegSTR("Select",
                ("en-US", "Select"),
                ("ko-KR", "선택"),
                ("ja-JP", "選択"),
                ("zh-CN", "选择"),
                ("zh-TW", "選擇"),
                ("fr-FR", "Sélectionner"),
                ("de-DE", "Wählen"),
                ("it-IT", "Seleziona"),
                ("es-ES", "Seleccionar"),
                ("cs-CZ", "Vybrat"),
                ("pl-PL", "Wybierz"),
                ("pt-PT", "Selecionar"),
                ("pt-BR", "Selecionar"),
                ("ru-RU", "Выбрать"));
            Title = L.STR("Title");

            _paths = v_paths;
            _grid = new GridView { ShowHeader = false, AllowMultipleSelection = true };

            List<Row> rows = new List<Row>(v_paths.Count);
            foreach (string s_path in v_paths) rows.Add(new Row { Path = s_path });

            // Height follows the row count up to the cap: 10 paths give 10 × 18 + 1 = 181 pixels,
            // 40 paths stop at 25 × 18 + 1 = 451; an empty list still gets one row's height so the
            // grid never collapses.
            int n_height = v_paths.Count < VISIBLE_ROWS ? v_paths.Count : VISIBLE_ROWS;
            if (n_height < 1) n_height = 1;
            _grid.Size = new Size(COLUMN_WIDTH + 20, n_height * ROW_HEIGHT + 1);

            _grid.DataStore = rows;
            GridColumnCollection columns = _grid.Columns;
            GridColumn column = new GridColumn
            {
                AutoSize = false,
                Width = COLUMN_WIDTH,
                Editable = false,
                DataCell = new TextBoxCell { Binding = Binding.Property<Row, string>(r => r.Path) },
            };
            columns.Add(column);

            // Out-of-range preselect indexes are ignored rather than passed to SelectRow.
            foreach (int n_preselect in v_preselect)
            {
                if (n_preselect >= 0 && n_preselect < rows.Count) _grid.SelectRow(n_preselect);
            }

            Build(new Scrollable { Border = BorderType.None, ExpandContentWidth = true, Content = _grid });
        }

        protected override string OkText => L.STR("Select");

        protected override List<string> Accepted()
        {
            List<string> paths = new List<string>();
            // Indexes outside the path list are skipped; the result follows the order SelectedRows
            // yields and is empty when nothing is selected.
            foreach (int n_row in _grid.SelectedRows)
            {
                if (n_row < 0 || n_row >= _paths.Count) continue;
                paths.Add(_paths[n_row]);
            }
            return paths;
        }

        /// <summary>
        /// Wraps each path in an object with a property so the column's binding can read it.
        /// </summary>
        private class Row
        {
            public string Path { get; set; }
        }
    }
}
