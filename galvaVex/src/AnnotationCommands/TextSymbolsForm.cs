/*
 * Shows a modeless Rhino window with the symbols read from TextSymbolFile, laid out as a grid of
 * glyph buttons. Clicking a button copies its glyph to the clipboard and writes a message on the
 * Rhino command line. The constructor is private, so windows are created only through ShowSingle,
 * which tracks the open one in the static _open field; OnClosed clears that field. Grid fills
 * _buttons and _names in the same order, so OnSearch can pair them by index. Searching only
 * recolors buttons and never hides or reorders them.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using ZensaVan.Localization;
using System.Collections.Generic;

namespace galvaVex.AnnotationCommands
{
    internal class TextSymbolsForm : Form
    {
        /// <summary>
        /// Number of buttons per grid row; a last, partial row is padded with blank panels up to
        /// this count.
        /// </summary>
        private const int COLUMNS = 10;
        /// <summary>
        /// Side length of each glyph button and filler panel. The search box and edit button also
        /// use it as their height, so the rows line up.
        /// </summary>
        private const int CELL = 24;
        private const int GAP = 4;
        /// <summary>
        /// The currently open window, or null. ShowSingle sets it after Show, and OnClosed clears
        /// it.
        /// </summary>
        private static TextSymbolsForm _open;
        private static readonly Color PAPER = Colors.White;
        /// <summary>
        /// Background for buttons whose name does not contain the search text.
        /// </summary>
        private static readonly Color MISS = Colors.LightGrey;

        private readonly Localizer L;
        private readonly List<Button> _buttons;
        private readonly List<string> _names; // parallel to _buttons.
        private readonly TextBox _search;

        /// <summary>
        /// If a window is already open, brings it to the front instead of creating a second one.
        /// Otherwise creates a window with Rhino's main window as its owner and remembers it in
        /// _open.
        /// </summary>
        public static void ShowSingle()
        {
            if (_open != null) { _open.BringToFront(); return; }
            var f = new TextSymbolsForm { Owner = RhinoEtoApp.MainWindow };
            f.Show();
            _open = f;
        }

        /// <summary>
        /// The lists and search box are created before the layout below, because the layout and
        /// Grid refer to them.
        /// </summary>
        private TextSymbolsForm()
        {
            L = Localizer.Create();
            _buttons = new List<Button>();
            _names = new List<string>();
            _search = new TextBox { Size = new Size(180, CELL) };
            // Must run before the first L.STR call below, because that call reads the strings
            // registered here.
            InitializeLocalization();

            Title = L.STR("Title");
            Resizable = true;
            Size = new Size(330, 400);

            _search.TextChanged += OnSearch;
            var edit = new Button { Text = L.STR("Edit symbol file"), Size = new Size(110, CELL) };
            // The grid is built only once, in the constructor, so changes made to the file appear
            // only in a window built afterwards.
            edit.Click += (s, e) => TextSymbolFile.OpenForEditing();

            var close = new Button { Text = L.STR("Close"), Size = new Size(100, 25) };
            close.Click += (s, e) => Close();
            // The rows are: search label, box and edit button; the hint label; the symbol grid,
            // whose ScaleHeight row takes the extra height when the window is resized; and the
            // close button, centered between two empty cells.
            var c = new TableLayout
            {
                Padding = new Padding(10),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(new TableCell(new TableLayout
                    {
                        Spacing = new Size(5, 5),
                        Rows = { new TableRow(new Label { Text = L.STR("Search"), VerticalAlignment = VerticalAlignment.Top }, new TableCell(_search, true), edit) },
                    })),
                    new TableRow(new Label { Text = L.STR("Click to copy") }),
                    new TableRow(Grid()) { ScaleHeight = true },
                    new TableRow(new TableLayout { Spacing = new Size(5, 5), Rows = { new TableRow(null, close, null) } }),
                },
            };
            Content = c;
        }

        /// <summary>
        /// Creates one button per symbol and groups the buttons into rows of COLUMNS. Each row sits
        /// between two scaling empty cells, so the fixed-size buttons stay centered. For example,
        /// 23 symbols give rows of 10 and 10, then 3 buttons plus 7 blank panels.
        /// </summary>
        private Control Grid()
        {
            var layout = new TableLayout { Spacing = new Size(GAP, GAP), BackgroundColor = PAPER };
            var row = new List<Control>();

            // Captures row and layout. It moves the pending controls into a TableRow between two
            // stretching empty cells, then clears row for the next group.
            void AddRow()
            {
                var tr = new TableRow(new TableCell(null, true));
                foreach (var c in row) tr.Cells.Add(new TableCell(c, false));
                tr.Cells.Add(new TableCell(null, true));
                layout.Rows.Add(tr);
                row.Clear();
            }

            foreach (var s in TextSymbolFile.Read())
            {
                var b = new Button
                {
                    Text = s.Glyph,
                    Size = new Size(CELL, CELL),
                    MinimumSize = new Size(CELL, CELL),
                    ToolTip = s.Name,
                    BackgroundColor = PAPER,
                };
                // Keeps the family of the button's default font but sets the size to 11.
                b.Font = new Font(b.Font.FamilyName, 11);
                b.Click += OnSymbol;
                _buttons.Add(b);
                // A null name is stored as an empty string so that OnSearch can call IndexOf
                // without a null check. An empty name matches only an empty query.
                _names.Add(s.Name ?? "");
                row.Add(b);
                // Flushes the row as soon as it holds exactly COLUMNS buttons.
                if (row.Count == COLUMNS) AddRow();
            }
            // Pads a leftover partial row with empty panels so that its cells line up with the
            // full rows above.
            if (row.Count > 0)
            {
                while (row.Count < COLUMNS)
                    row.Add(new Panel { Size = new Size(CELL, CELL) });
                AddRow();
            }
            // A final scaling row takes up the spare height, which keeps the button rows packed at
            // the top.
            layout.Rows.Add(new TableRow { ScaleHeight = true });

            // Wraps the grid so that long symbol lists can scroll. ExpandContentWidth stretches
            // the layout to the visible width, which lets the centering cells work.
            return new Scrollable
            {
                Padding = new Padding(GAP),
                Border = BorderType.None,
                BackgroundColor = PAPER,
                ExpandContentWidth = true,
                Content = layout,
            };
        }

        /// <summary>맞지 않는 문자는 회색으로 표시한다 (표의 자리는 유지).</summary>
        private void OnSearch(object sender, System.EventArgs e)
        {
            // Matching is a case-insensitive substring test on the name. For example, "arr"
            // matches "Arrow left". An empty query resets every button to PAPER. The loop stops at
            // the shorter of the two lists.
            string query = _search.Text ?? "";
            for (int i = 0; i < _buttons.Count && i < _names.Count; i++)
            {
                bool hit = query.Length == 0
                    || _names[i].IndexOf(query, System.StringComparison.OrdinalIgnoreCase) >= 0;
                _buttons[i].BackgroundColor = hit ? PAPER : MISS;
            }
        }

        private void OnSymbol(object sender, System.EventArgs e)
        {
            // Ignores senders that are not buttons and buttons with no glyph, so nothing empty is
            // put on the clipboard.
            var button = sender as Button;
            if (button is null || string.IsNullOrEmpty(button.Text))
                return;
            Clipboard.Instance.Text = button.Text;

            // The tooltip holds the symbol name set in Grid. It decides whether the message
            // includes the name.
            if (string.IsNullOrEmpty(button.ToolTip))
                RhinoApp.WriteLine(L.STR("Copied {0}", button.Text));
            else
                RhinoApp.WriteLine(L.STR("Copied {0} {1}", button.Text, button.ToolTip));
        }

        /// <summary>
        /// Clears _open only when it still refers to this instance.
        /// </summary>
        protected override void OnClosed(System.EventArgs e)
        {
            if (_open == this)
                _open = null;
            base.OnClosed(e);
        }

        /// <summary>
        /// Each RegSTR call maps a key used by L.STR to text for each culture. In the two "Copied"
        /// strings, OnSymbol fills {0} with the glyph and {1} with the name, so every translation
        /// must keep those placeholders.
        /// </summary>
        private void InitializeLocalization()
        {
            L.RegSTR("Title",
                ("en-US", "Symbol Letters"),
                ("ko-KR", "심볼 문자"),
                ("ja-JP", "記号文字"),
                ("zh-CN", "符号字符"),
                ("zh-TW", "符號字元"),
                ("fr-FR", "Caractères de symbole"),
                ("de-DE", "Symbolzeichen"),
                ("it-IT", "Caratteri simbolo"),
                ("es-ES", "Caracteres de símbolo"),
                ("cs-CZ", "Znaky symbolů"),
                ("pl-PL", "Znaki symboli"),
                ("pt-PT", "Caracteres de símbolo"),
                ("pt-BR", "Caracteres de símbolo"),
                ("ru-RU", "Символы")
            );
            L.RegSTR("Edit symbol file",
                ("en-US", "Edit symbol file"),
                ("ko-KR", "심볼 파일 편집"),
                ("ja-JP", "記号ファイルを編集"),
                ("zh-CN", "编辑符号文件"),
                ("zh-TW", "編輯符號檔案"),
                ("fr-FR", "Modifier le fichier de symboles"),
                ("de-DE", "Symboldatei bearbeiten"),
                ("it-IT", "Modifica file simboli"),
                ("es-ES", "Editar archivo de símbolos"),
                ("cs-CZ", "Upravit soubor symbolů"),
                ("pl-PL", "Edytuj plik symboli"),
                ("pt-PT", "Editar ficheiro de símbolos"),
                ("pt-BR", "Editar ficheiro de símbolos"),
                ("ru-RU", "Изменить файл символов")
            );
            L.RegSTR("Search",
                ("en-US", "Search:"),
                ("ko-KR", "검색:"),
                ("ja-JP", "検索:"),
                ("zh-CN", "搜索:"),
                ("zh-TW", "搜尋:"),
                ("fr-FR", "Rechercher :"),
                ("de-DE", "Suchen:"),
                ("it-IT", "Cerca:"),
                ("es-ES", "Buscar:"),
                ("cs-CZ", "Hledat:"),
                ("pl-PL", "Szukaj:"),
                ("pt-PT", "Pesquisar:"),
                ("pt-BR", "Pesquisar:"),
                ("ru-RU", "Поиск:")
            );
            L.RegSTR("Click to copy",
                ("en-US", "Click button to copy to clipboard."),
                ("ko-KR", "버튼을 클릭하면 클립보드에 복사됩니다."),
                ("ja-JP", "ボタンをクリックするとクリップボードにコピーされます。"),
                ("zh-CN", "单击按钮可复制到剪贴板。"),
                ("zh-TW", "按一下按鈕可複製到剪貼簿。"),
                ("fr-FR", "Cliquez sur le bouton pour copier dans le presse-papiers."),
                ("de-DE", "Schaltfläche anklicken, um in die Zwischenablage zu kopieren."),
                ("it-IT", "Fare clic sul pulsante per copiare negli appunti."),
                ("es-ES", "Haga clic en el botón para copiar al portapapeles."),
                ("cs-CZ", "Kliknutím na tlačítko zkopírujete do schránky."),
                ("pl-PL", "Kliknij przycisk, aby skopiować do schowka."),
                ("pt-PT", "Clique no botão para copiar para a área de transferência."),
                ("pt-BR", "Clique no botão para copiar para a área de transferência."),
                ("ru-RU", "Нажмите кнопку, чтобы скопировать в буфер обмена.")
            );
            L.RegSTR("Copied {0}",
                ("en-US", "\"{0}\" copied to clipboard."),
                ("ko-KR", "\"{0}\" 문자가 복사되었습니다."),
                ("ja-JP", "\"{0}\" をクリップボードにコピーしました。"),
                ("zh-CN", "已将 \"{0}\" 复制到剪贴板。"),
                ("zh-TW", "已將 \"{0}\" 複製到剪貼簿。"),
                ("fr-FR", "\"{0}\" copié dans le presse-papiers."),
                ("de-DE", "\"{0}\" in die Zwischenablage kopiert."),
                ("it-IT", "\"{0}\" copiato negli appunti."),
                ("es-ES", "\"{0}\" copiado al portapapeles."),
                ("cs-CZ", "\"{0}\" zkopírováno do schránky."),
                ("pl-PL", "Skopiowano \"{0}\" do schowka."),
                ("pt-PT", "\"{0}\" copiado para a área de transferência."),
                ("pt-BR", "\"{0}\" copiado para a área de transferência."),
                ("ru-RU", "\"{0}\" скопировано в буфер обмена.")
            );
            L.RegSTR("Copied {0} {1}",
                ("en-US", "\"{0}\" ({1}) copied to clipboard."),
                ("ko-KR", "\"{0}\" ({1}) 문자가 복사되었습니다."),
                ("ja-JP", "\"{0}\" ({1}) をクリップボードにコピーしました。"),
                ("zh-CN", "已将 \"{0}\" ({1}) 复制到剪贴板。"),
                ("zh-TW", "已將 \"{0}\" ({1}) 複製到剪貼簿。"),
                ("fr-FR", "\"{0}\" ({1}) copié dans le presse-papiers."),
                ("de-DE", "\"{0}\" ({1}) in die Zwischenablage kopiert."),
                ("it-IT", "\"{0}\" ({1}) copiato negli appunti."),
                ("es-ES", "\"{0}\" ({1}) copiado al portapapeles."),
                ("cs-CZ", "\"{0}\" ({1}) zkopírováno do schránky."),
                ("pl-PL", "Skopiowano \"{0}\" ({1}) do schowka."),
                ("pt-PT", "\"{0}\" ({1}) copiado para a área de transferência."),
                ("pt-BR", "\"{0}\" ({1}) copiado para a área de transferência."),
                ("ru-RU", "\"{0}\" ({1}) скопировано в буфер обмена.")
            );
            L.RegSTR("Close",
                ("en-US", "Close"),
                ("ko-KR", "닫기"),
                ("ja-JP", "閉じる"),
                ("zh-CN", "关闭"),
                ("zh-TW", "關閉"),
                ("fr-FR", "Fermer"),
                ("de-DE", "Schließen"),
                ("it-IT", "Chiudi"),
                ("es-ES", "Cerrar"),
                ("cs-CZ", "Zavřít"),
                ("pl-PL", "Zamknij"),
                ("pt-PT", "Fechar"),
                ("pt-BR", "Fechar"),
                ("ru-RU", "Закрыть")
            );
        }
    }
}
