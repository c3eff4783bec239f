/*
 * Shows one paper size's name, width, height and unit for editing, without saving anything. The
 * caller passes the starting size to the constructor and reads the result from Entered. Changing
 * the unit only updates the label beside the height and does not convert the numbers. Acceptance
 * needs a non-blank name and positive lengths.
 */
using galvaVex.UI;
using galvaVex.Utilities;
using Eto.Forms;

namespace galvaVex.LayoutCommands
{
    // 종이 크기 하나를 손보는 창 — 이름, 가로·세로 길이, 단위. 저장은 하지 않고 손본 값을 Entered로 돌려준다
    internal class PaperSizeEditDialog : GadgetDialog<bool>
    {
        /// <summary>
        /// Builds a new PaperSize from the current controls on each read. A null name becomes
        /// empty, and surrounding whitespace is trimmed.
        /// </summary>
        public PaperSize Entered => new PaperSize((_name.Text ?? "").Trim(), _across.Value, _down.Value, Unit);

        /// <summary>
        /// Index 1 means inches, and anything else reads as mm.
        /// </summary>
        private string Unit => _unit.SelectedIndex == 1 ? "in" : "mm";

        private readonly TextBox _name = new TextBox { Width = 150 };
        private readonly NumericStepper _across = new NumericStepper { DecimalPlaces = 1, Increment = 1, MinValue = 1, Width = 70 };
        private readonly NumericStepper _down = new NumericStepper { DecimalPlaces = 1, Increment = 1, MinValue = 1, Width = 70 };
        private readonly DropDown _unit = new DropDown { Width = 55 };
        private readonly Label _echo = new Label();
        public PaperSizeEditDialog(PaperSize paper)
        {
            L.RegSTR("Title", ("en-US", "Edit paper size"), ("ko-KR", "종이 크기 편집"), ("ja-JP", "用紙サイズを編集"),
                ("zh-CN", "编辑纸张大小"), ("zh-TW", "編輯紙張大小"),
                ("fr-FR", "Modifier le format de papier"), ("de-DE", "Papierformat bearbeiten"), ("it-IT", "Modifica formato carta"),
                ("es-ES", "Editar tamaño de papel"), ("cs-CZ", "Upravit velikost papíru"), ("pl-PL", "Edytuj rozmiar papieru"),
                ("pt-PT", "Editar tamanho do papel"), ("pt-BR", "Editar tamanho do papel"), ("ru-RU", "Изменить размер бумаги"));
            L.RegSTR("Size", ("en-US", "Size"), ("ko-KR", "크기"), ("ja-JP", "サイズ"), ("zh-CN", "大小"), ("zh-TW", "大小"),
                ("fr-FR", "Taille"), ("de-DE", "Größe"), ("it-IT", "Dimensione"),
                ("es-ES", "Tamaño"), ("cs-CZ", "Velikost"), ("pl-PL", "Rozmiar"),
                ("pt-PT", "Tamanho"), ("pt-BR", "Tamanho"), ("ru-RU", "Размер"));
            L.RegSTR("Name", ("en-US", "Name:"), ("ko-KR", "이름:"), ("ja-JP", "名前:"), ("zh-CN", "名称:"), ("zh-TW", "名稱:"),
                ("fr-FR", "Nom:"), ("de-DE", "Name:"), ("it-IT", "Nome:"),
                ("es-ES", "Nombre:"), ("cs-CZ", "Název:"), ("pl-PL", "Nazwa:"),
                ("pt-PT", "Nome:"), ("pt-BR", "Nome:"), ("ru-RU", "Имя:"));

            Title = L.STR("Title");
            _unit.Items.Add("mm");
            _unit.Items.Add("in");
            // Any unit other than exactly "in" opens as mm.
            _unit.SelectedIndex = paper.Unit == "in" ? 1 : 0;
            // Only the label changes here; the width and height keep their numbers in the new
            // unit.
            _unit.SelectedIndexChanged += (sender, e) => _echo.Text = Unit;
            _echo.Text = Unit;
            _name.Text = paper.Name;
            // The values go straight into the steppers, whose MinValue is 1.
            _across.Value = paper.Across;
            _down.Value = paper.Down;

            Build(new TableLayout
            {
                Spacing = new Eto.Drawing.Size(5, 8),
                Rows =
                {
                    new TableRow(new TableCell(new Label { Text = L.STR("Size") })),
                    new TableRow(new TableCell(new TableLayout
                    {
                        Spacing = new Eto.Drawing.Size(5, 5),
                        Rows =
                        {
                            new TableRow(new Label { Text = L.STR("Name") }, _name, null, null, null),
                            new TableRow("W:", _across, _unit, "H:", _down, _echo)
                        }
                    }))
                }
            });
        }

        /// <summary>
        /// Reads the name through Entered, so a name made only of spaces counts as empty and is
        /// rejected.
        /// </summary>
        protected override bool Accepted() =>
            Entered.Name.Length > 0 && _across.Value > 0 && _down.Value > 0;
    }
}
