/*
 * Lets the user pick a named paper size and orientation, or type the width and height directly,
 * and keeps the three kinds of control in agreement. Choosing a name loads its unit and sides.
 * Toggling orientation swaps the two numbers. Typing numbers works out the orientation again and
 * looks for a matching name. The handlers share the _busy flag, so values set by code do not fire
 * the other handlers in turn. The last name, orientation and lengths are read from an INI file
 * when the dialog opens and written back on acceptance, and callers then read Across, Down and
 * Unit.
 */
using galvaVex.UI;
using galvaVex.Utilities;
using Eto.Forms;
using ZensaVan.Utilities;
using System.Collections.Generic;
using System.IO;

namespace galvaVex.LayoutCommands
{
    // 종이 크기 이름과 방향을 고르면 가로·세로 길이가 따라 바뀐다. 가로·세로를 직접 넣을 수도 있다.
    internal class LayoutSizeDialog : GadgetDialog<bool>
    {
        // INI파일 섹션 이름 — 크기 이름, 방향, 가로·세로 길이를 여기에 보존한다
        private const string SECTION = "layout_size";
        /// <summary>
        /// Always sits at index 0 of the name list, so list position i corresponds to _papers[i -
        /// 1] and position 0 means no named size.
        /// </summary>
        private const string CUSTOM = "Custom";

        /// <summary>
        /// Reloaded by Fill, in the same order as the name list after the leading Custom entry.
        /// </summary>
        private List<PaperSize> _papers;
        private readonly Button _edit;
        /// <summary>
        /// Set while code changes controls, and OnNamed, OnTurn and OnTyped return at once while it
        /// is true. This stops, for example, the values written by Lay from reaching OnTyped and
        /// reselecting a name.
        /// </summary>
        private bool _busy;

        public double Across => _across.Value;
        public double Down => _down.Value;
        /// <summary>
        /// Only index 1 means inches, and any other index, including no selection, reads as mm.
        /// </summary>
        public string Unit => _unit.SelectedIndex == 1 ? "in" : "mm";

        private readonly DropDown _named = new DropDown { Width = 190 };
        private readonly RadioButtonList _turn = new RadioButtonList { Orientation = Orientation.Horizontal };
        private readonly NumericStepper _across = new NumericStepper { DecimalPlaces = 1, Increment = 1, MinValue = 1, Width = 70 };
        private readonly NumericStepper _down = new NumericStepper { DecimalPlaces = 1, Increment = 1, MinValue = 1, Width = 70 };
        private readonly DropDown _unit = new DropDown { Width = 55 };
        /// <summary>
        /// Shows the unit next to the height field and is refreshed whenever the unit changes.
        /// </summary>
        private readonly Label _echo = new Label();

        public LayoutSizeDialog()
        {
            L.RegSTR("Title", ("en-US", "Layout size"), ("ko-KR", "레이아웃 크기"), ("ja-JP", "レイアウトサイズ"),
                ("zh-CN", "配置大小"), ("zh-TW", "配置大小"),
                ("fr-FR", "Taille de la mise en page"), ("de-DE", "Layoutgröße"), ("it-IT", "Dimensione layout"),
                ("es-ES", "Tamaño del diseño"), ("cs-CZ", "Velikost rozvržení"), ("pl-PL", "Rozmiar układu"),
                ("pt-PT", "Tamanho do layout"), ("pt-BR", "Tamanho do layout"), ("ru-RU", "Размер макета"));
            L.RegSTR("Size", ("en-US", "Size:"), ("ko-KR", "크기:"), ("ja-JP", "サイズ:"), ("zh-CN", "大小:"), ("zh-TW", "大小:"),
                ("fr-FR", "Taille:"), ("de-DE", "Größe:"), ("it-IT", "Dimensione:"),
                ("es-ES", "Tamaño:"), ("cs-CZ", "Velikost:"), ("pl-PL", "Rozmiar:"),
                ("pt-PT", "Tamanho:"), ("pt-BR", "Tamanho:"), ("ru-RU", "Размер:"));
            L.RegSTR("Edit Size", ("en-US", "Edit Size"), ("ko-KR", "크기편집"), ("ja-JP", "サイズ編集"),
                ("zh-CN", "编辑大小"), ("zh-TW", "編輯大小"),
                ("fr-FR", "Modifier taille"), ("de-DE", "Größe ändern"), ("it-IT", "Modifica dimensione"),
                ("es-ES", "Editar tamaño"), ("cs-CZ", "Upravit velikost"), ("pl-PL", "Edytuj rozmiar"),
                ("pt-PT", "Editar tamanho"), ("pt-BR", "Editar tamanho"), ("ru-RU", "Изменить размер"));
            L.RegSTR("Landscape", ("en-US", "Landscape"), ("ko-KR", "가로"), ("ja-JP", "横"), ("zh-CN", "横向"), ("zh-TW", "橫向"),
                ("fr-FR", "Paysage"), ("de-DE", "Querformat"), ("it-IT", "Orizzontale"),
                ("es-ES", "Horizontal"), ("cs-CZ", "Na šířku"), ("pl-PL", "Pozioma"),
                ("pt-PT", "Paisagem"), ("pt-BR", "Paisagem"), ("ru-RU", "Альбомная"));
            L.RegSTR("Portrait", ("en-US", "Portrait"), ("ko-KR", "세로"), ("ja-JP", "縦"), ("zh-CN", "纵向"), ("zh-TW", "直向"),
                ("fr-FR", "Portrait"), ("de-DE", "Hochformat"), ("it-IT", "Verticale"),
                ("es-ES", "Vertical"), ("cs-CZ", "Na výšku"), ("pl-PL", "Pionowa"),
                ("pt-PT", "Retrato"), ("pt-BR", "Retrato"), ("ru-RU", "Книжная"));

            Title = L.STR("Title");
            _turn.Items.Add(L.STR("Landscape"));
            _turn.Items.Add(L.STR("Portrait"));
            _unit.Items.Add("mm");
            _unit.Items.Add("in");
            _edit = new Button { Text = L.STR("Edit Size"), Width = 80 };
            _edit.Click += OnEditLibrary;

            // Fill must run before Restore because Restore indexes _papers. Both run before the
            // handlers below are attached, so restoring values triggers no matching or swapping.
            Fill();
            Restore();

            _named.SelectedIndexChanged += (sender, e) => OnNamed();
            _turn.SelectedIndexChanged += (sender, e) => OnTurn();
            _across.ValueChanged += (sender, e) => OnTyped();
            _down.ValueChanged += (sender, e) => OnTyped();
            // 단위를 바꿔도 숫자는 환산하지 않는다
            _unit.SelectedIndexChanged += (sender, e) => { _echo.Text = Unit; OnTyped(); };
            _echo.Text = Unit;

            Build(new TableLayout
            {
                Spacing = new Eto.Drawing.Size(5, 6),
                Rows =
                {
                    new TableRow(new TableCell(new TableLayout
                    {
                        Spacing = new Eto.Drawing.Size(5, 5),
                        Rows = { new TableRow(new Label { Text = L.STR("Size") }, _named) }
                    })),
                    new TableRow(new TableCell(new TableLayout
                    {
                        Spacing = new Eto.Drawing.Size(5, 5),
                        Rows = { new TableRow(_edit, null, _turn) }
                    })),
                    new TableRow(new TableCell(new TableLayout
                    {
                        Spacing = new Eto.Drawing.Size(5, 5),
                        Rows = { new TableRow("W:", _across, _unit, null, "H:", _down, _echo) }
                    }))
                }
            });
        }

        private static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        // 맨 앞은 Custom, 그다음은 종이 크기 목록 순서
        private void Fill()
        {
            _papers = PaperSizes.Load();
            _busy = true;
            _named.Items.Clear();
            _named.Items.Add(CUSTOM);
            foreach (PaperSize paper in _papers)
                _named.Items.Add(paper.Name);
            // Resets the selection to Custom, so a caller that wants to keep a name must reselect
            // it afterwards, as OnEditLibrary does.
            _named.SelectedIndex = 0;
            _busy = false;
        }

        // 마지막에 저장한 크기 이름, 방향, 가로·세로 길이를 되살린다
        private void Restore()
        {
            string path = IniPath;
            // The defaults apply when a key is missing, giving landscape with width 297 and height
            // 210.
            string name = UTL.GetSetting(path, SECTION, "sizename", "A4 (210mm x 297mm)");
            int portrait = UTL.GetSetting(path, SECTION, "portrait", 0);
            double saved_across = UTL.GetSetting(path, SECTION, "width", 297.0);
            double saved_down = UTL.GetSetting(path, SECTION, "height", 210.0);
            _busy = true;
            _turn.SelectedIndex = portrait == 1 ? 1 : 0;
            // Clamped to at least 1 to stay within the steppers' MinValue.
            _across.Value = System.Math.Max(1, saved_across);
            _down.Value = System.Math.Max(1, saved_down);
            int index = IndexOf(name);
            _named.SelectedIndex = index;
            // The unit is not stored in the file. It comes from the restored named size, and a
            // Custom restore falls back to mm.
            _unit.SelectedIndex = index > 0 && _papers[index - 1].Unit == "in" ? 1 : 0;
            _busy = false;
        }

        // 이름으로 목록 위치를 찾는다 — 없으면 0(Custom)
        private int IndexOf(string s_name)
        {
            // The comparison ignores case, the first match wins, and the +1 skips the Custom slot.
            for (int i = 0; i < _papers.Count; i++)
            {
                if (string.Equals(_papers[i].Name, s_name, System.StringComparison.OrdinalIgnoreCase))
                    return i + 1;
            }
            return 0;
        }

        // 크기 목록 편집 창을 열고, 확인하면 고른 이름을 기억해 목록을 다시 채운다
        private void OnEditLibrary(object sender, System.EventArgs e)
        {
            // Nothing changes when the library dialog is not confirmed.
            if (!new PaperSizeGridDialog().Ask(Rhino.RhinoDoc.ActiveDoc)) return;

            // The name is captured before Fill clears the list. If the edited library no longer
            // holds it, IndexOf returns 0 and Custom is shown, while width and height keep their
            // current values.
            string s_name = _named.SelectedIndex > 0
                ? _named.Items[_named.SelectedIndex].Text : CUSTOM;
            Fill();
            _busy = true;
            _named.SelectedIndex = IndexOf(s_name);
            _busy = false;
        }

        // 이름을 고르면 그 크기의 단위와 가로·세로 길이로 맞춘다
        private void OnNamed()
        {
            // Custom carries no sizes of its own, so selecting it leaves the numbers alone.
            if (_busy || _named.SelectedIndex <= 0) return;

            PaperSize paper = _papers[_named.SelectedIndex - 1];
            _busy = true;
            _unit.SelectedIndex = paper.Unit == "in" ? 1 : 0;
            _echo.Text = Unit;
            // Passes Across as the short side and Down as the long side. In landscape, an entry
            // stored as 210 by 297 therefore becomes width 297 and height 210.
            Lay(paper.Across, paper.Down);
            _busy = false;
        }

        // 가로 놓음과 세로 놓음 사이에서 바꾼다 — 크기 이름은 그대로다
        private void OnTurn()
        {
            if (_busy) return;
            _busy = true;
            // Taking the min and max makes the result depend only on the new orientation, so 297
            // by 210 switched to portrait becomes width 210 and height 297. The name stays
            // selected because _busy blocks OnTyped.
            Lay(System.Math.Min(_across.Value, _down.Value), System.Math.Max(_across.Value, _down.Value));
            _busy = false;
        }

        /// <summary>
        /// In portrait the short side goes across, and in landscape the long side goes across.
        /// </summary>
        private void Lay(double f_short, double f_long)
        {
            bool portrait = _turn.SelectedIndex == 1;
            _across.Value = portrait ? f_short : f_long;
            _down.Value = portrait ? f_long : f_short;
        }

        // 숫자칸에 직접 넣으면 방향과 그 숫자에 맞는 크기 이름을 찾는다
        private void OnTyped()
        {
            if (_busy) return;

            double f_short = System.Math.Min(_across.Value, _down.Value);
            double f_long = System.Math.Max(_across.Value, _down.Value);
            _busy = true;
            // Equal sides count as portrait.
            _turn.SelectedIndex = _down.Value >= _across.Value ? 1 : 0;
            // For example, width 297.02 and height 210 give short 210 and long 297.02. These match
            // an mm entry of 210 by 297 within the 0.05 tolerance, and when nothing matches,
            // Custom is selected.
            _named.SelectedIndex = Matching(f_short, f_long);
            _busy = false;
        }

        // 단위가 같고 두 길이가 0.05 안에서 같은 크기를 찾는다
        private int Matching(double f_short, double f_long)
        {
            for (int i = 0; i < _papers.Count; i++)
            {
                PaperSize paper = _papers[i];
                // There is no unit conversion, so an inch entry is skipped while mm is shown even
                // if its physical size is equal.
                if (paper.Unit != Unit) continue;
                // The entry's Across is compared with the short side and its Down with the long
                // side, so only entries stored short side first can match.
                if (System.Math.Abs(paper.Across - f_short) > 0.05) continue;
                if (System.Math.Abs(paper.Down - f_long) > 0.05) continue;
                return i + 1;
            }
            return 0;
        }

        protected override bool Accepted()
        {
            string path = IniPath;
            // The settings are written before the check below, so they are saved whichever value
            // is returned.
            UTL.SaveSetting(path, SECTION, "sizename",
                _named.SelectedIndex > 0 ? _papers[_named.SelectedIndex - 1].Name : CUSTOM);
            UTL.SaveSetting(path, SECTION, "portrait", _turn.SelectedIndex);
            UTL.SaveSetting(path, SECTION, "width", _across.Value);
            UTL.SaveSetting(path, SECTION, "height", _down.Value);
            // Returns true only when both lengths are positive.
            return _across.Value > 0 && _down.Value > 0;
        }
    }
}
