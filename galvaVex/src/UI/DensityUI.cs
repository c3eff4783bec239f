using Eto.Drawing;
using Eto.Forms;
using galvaVex.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using ZensaVan.Utilities;

namespace galvaVex.UI;

/// <summary>
/// Dialog for choosing a weight density. Two modes, one radio selects between: pick from the
/// named-library combo (pre-selected to the remembered comboselect entry, defaulting to the first
/// entry), or type a custom density into the numeric box. Only the active mode's input is used;
/// the chosen mode and library entry are stored in the weightdensity section on accept, so the
/// next dialog reopens in the same mode. Density is in g/cc.
/// </summary>
internal class DensityChoiceDialog : GadgetDialog<bool>
{
    /// <summary>
    /// Holds the value chosen on the last accept. It is set before the positive check, so it may
    /// hold a non-positive value after a rejected accept.
    /// </summary>
    public double Density { get; private set; }

    const string SECTION = "weightdensity";

    // Fresh library read at open, so an edit between runs is what shows up.
    readonly List<DensityEntry> _table = DensityLibrary.Load();

    /// <summary>
    /// Built in the constructor, not here, because it must be chained to _fromLibrary to share its
    /// radio group.
    /// </summary>
    readonly RadioButton _custom;
    readonly ComboBox _named = new()
    {
        ReadOnly = true,
        Width = 190,
    };
    /// <summary>
    /// MinValue keeps the typed density above zero. The check in Accepted still guards the library
    /// path.
    /// </summary>
    readonly NumericStepper _typed = new()
    {
        DecimalPlaces = 3,
        Increment = 0.1,
        MinValue = 0.0001,
        Value = 1.0,
        Width = 80,
    };
    readonly RadioButton _fromLibrary = new();

    public DensityChoiceDialog()
    {
        L.RegSTR("Title",
            ("en-US", "Select density"),
            ("ko-KR", "밀도 선택"),
            ("ja-JP", "密度を選択"),
            ("zh-CN", "选择密度"),
            ("zh-TW", "選擇密度"),
            ("fr-FR", "Sélectionner la densité"),
            ("de-DE", "Dichte wählen"),
            ("it-IT", "Seleziona densità"),
            ("es-ES", "Seleccionar densidad"),
            ("cs-CZ", "Vyberte hustotu"),
            ("pl-PL", "Wybierz gęstość"),
            ("pt-PT", "Selecionar densidade"),
            ("pt-BR", "Selecionar densidade"),
            ("ru-RU", "Выберите плотность"));

        // g/cc is the industry-standard unit.
        L.RegSTR("Heading",
            ("en-US", "Density g/cc"),
            ("ko-KR", "밀도 g/cc"),
            ("ja-JP", "密度 g/cc"),
            ("zh-CN", "密度 g/cc"),
            ("zh-TW", "密度 g/cc"),
            ("fr-FR", "Densité g/cc"),
            ("de-DE", "Dichte g/cc"),
            ("it-IT", "Densità g/cc"),
            ("es-ES", "Densidad g/cc"),
            ("cs-CZ", "Hustota g/cc"),
            ("pl-PL", "Gęstość g/cc"),
            ("pt-PT", "Densidade g/cc"),
            ("pt-BR", "Densidade g/cc"),
            ("ru-RU", "Плотность g/cc"));

        L.RegSTR("From",
            ("en-US", "Select from:"),
            ("ko-KR", "라이브러리 선택:"),
            ("ja-JP", "選択元:"),
            ("zh-CN", "从中选择:"),
            ("zh-TW", "從中選擇:"),
            ("fr-FR", "Sélectionner dans :"),
            ("de-DE", "Auswählen aus:"),
            ("it-IT", "Seleziona da:"),
            ("es-ES", "Seleccionar de:"),
            ("cs-CZ", "Vybrat z:"),
            ("pl-PL", "Wybierz z:"),
            ("pt-PT", "Selecionar de:"),
            ("pt-BR", "Selecionar de:"),
            ("ru-RU", "Выбрать из:"));

        L.RegSTR("Custom",
            ("en-US", "Custom density:"),
            ("ko-KR", "밀도 입력:"),
            ("ja-JP", "カスタム密度:"),
            ("zh-CN", "自定义密度:"),
            ("zh-TW", "自訂密度:"),
            ("fr-FR", "Densité personnalisée :"),
            ("de-DE", "Eigene Dichte:"),
            ("it-IT", "Densità personalizzata:"),
            ("es-ES", "Densidad personalizada:"),
            ("cs-CZ", "Vlastní hustota:"),
            ("pl-PL", "Własna gęstość:"),
            ("pt-PT", "Densidade personalizada:"),
            ("pt-BR", "Densidade personalizada:"),
            ("ru-RU", "Своя плотность:"));

        Title = L.STR("Title");

        // Chained off _fromLibrary so Eto's RadioButton group machinery treats them as one exclusive
        // pair on the same parent; standalone-but-independent checkboxes wouldn't toggle each other off.
        _custom = new RadioButton(_fromLibrary);

        // Combo rows are added in table order, so a combo index is also a _table index.
        foreach (DensityEntry entry in _table)
            _named.Items.Add(entry.Name + "(" + entry.Text + ")");

        string s_ini = DensityLibrary.IniPath;
        // Falls back to the first entry when the remembered name is no longer in the table.
        string s_select = UTL.GetSetting(s_ini, SECTION, "comboselect", _table.Count > 0 ? _table[0].Name : "");
        // IndexOf returns -1 for a name that is gone, so Max turns that into the first row.
        _named.SelectedIndex = Math.Max(0, IndexOf(s_select));

        // Library mode is the default when nothing has been saved yet.
        bool b_from = UTL.GetSetting(s_ini, SECTION, "fromlibrary", true);
        _fromLibrary.Checked = b_from;
        _custom.Checked = !b_from;
        // Only one handler is needed. Clicking _custom unchecks _fromLibrary, which raises this
        // same event.
        _fromLibrary.CheckedChanged += (_, _) => Sync();
        // Runs once by hand so the enabled state matches the mode loaded from settings before the
        // first toggle.
        Sync();

        Build(new TableLayout
        {
            Spacing = new Size(5, 8),
            Rows =
            {
                new TableRow(new Label { Text = L.STR("Heading") }),
                new TableRow(
                    new TableLayout
                    {
                        Spacing = new Size(5, 5),
                        Rows =
                        {
                            new TableRow(_fromLibrary, new Label { Text = L.STR("From") }, _named),
                            new TableRow(_custom, new Label { Text = L.STR("Custom") }, new StackLayout
                            {
                                Orientation = Orientation.Horizontal,
                                Spacing = 5,
                                Items = { _typed, new Label { Text = "g/cc" } },
                            }),
                        },
                    }),
            },
        });
    }

    /// <summary>
    /// The match ignores case, so a saved "Gold" still selects an entry named "gold".
    /// </summary>
    int IndexOf(string s_name)
    {
        for (int i = 0; i < _table.Count; i++)
            if (string.Equals(_table[i].Name, s_name, StringComparison.OrdinalIgnoreCase))
                return i;
        return -1;
    }

    // Grey out the input mode that isn't selected, so the live control is unambiguous.
    void Sync()
    {
        _named.Enabled = _fromLibrary.Checked;
        _typed.Enabled = !_fromLibrary.Checked;
    }

    protected override bool Accepted()
    {
        // The library index is read even in custom mode, so the last library pick is still saved
        // below.
        int n = _named.SelectedIndex;
        // Guard the combo index too so a manually-edited density table with a stale selection
        // doesn't crash the math.
        bool fromLib = _fromLibrary.Checked && n >= 0 && n < _table.Count;
        // In library mode with an out-of-range index, this falls back to the typed value instead
        // of throwing.
        Density = fromLib
            ? _table[n].Density
            : _typed.Value;
        // A library entry can store zero or a negative value. This rejects it before any setting
        // is written, so a bad accept changes nothing on disk.
        if (Density <= 0) return false;

        string s_ini = DensityLibrary.IniPath;
        // Saves the mode that was checked, even when the invalid index forced the typed value
        // above.
        UTL.SaveSetting(s_ini, SECTION, "fromlibrary", _fromLibrary.Checked);
        // Written as the complement of "fromlibrary" so that both keys always agree.
        UTL.SaveSetting(s_ini, SECTION, "custom", !_fromLibrary.Checked);
        // Runs in either mode, so switching to custom does not lose the remembered library entry.
        if (n >= 0 && n < _table.Count)
            UTL.SaveSetting(s_ini, SECTION, "comboselect", _table[n].Name);
        return true;
    }
}

/// <summary>Two-field editor for a density entry's name and value; accept requires a non-empty
/// name and a positive density.</summary>
internal class DensityEditDialog : GadgetDialog<bool>
{
    /// <summary>
    /// Trimmed so a name of only spaces counts as empty. A null Text becomes "".
    /// </summary>
    public string EnteredName => (_name.Text ?? "").Trim();
    public double EnteredDensity => _density.Value;

    readonly TextBox _name = new()
    {
        Size = new Size(120, -1),
    };
    readonly NumericStepper _density = new()
    {
        DecimalPlaces = 3,
        Increment = 0.1,
        MinValue = 0.0001,
        Size = new Size(80, -1),
    };

    public DensityEditDialog(DensityEntry entry)
    {
        L.RegSTR("Title",
            ("en-US", "Edit density"),
            ("ko-KR", "밀도 편집"),
            ("ja-JP", "密度を編集"),
            ("zh-CN", "编辑密度"),
            ("zh-TW", "編輯密度"),
            ("fr-FR", "Modifier la densité"),
            ("de-DE", "Dichte bearbeiten"),
            ("it-IT", "Modifica densità"),
            ("es-ES", "Editar densidad"),
            ("cs-CZ", "Upravit hustotu"),
            ("pl-PL", "Edytuj gęstość"),
            ("pt-PT", "Editar densidade"),
            ("pt-BR", "Editar densidade"),
            ("ru-RU", "Изменить плотность"));

        // g/cc is the industry-standard unit.
        // Reuses the "Density g/cc" strings from the parent dialog for cross-language consistency.
        L.RegSTR("Heading",
            ("en-US", "Density g/cc"),
            ("ko-KR", "밀도 g/cc"),
            ("ja-JP", "密度 g/cc"),
            ("zh-CN", "密度 g/cc"),
            ("zh-TW", "密度 g/cc"),
            ("fr-FR", "Densité g/cc"),
            ("de-DE", "Dichte g/cc"),
            ("it-IT", "Densità g/cc"),
            ("es-ES", "Densidad g/cc"),
            ("cs-CZ", "Hustota g/cc"),
            ("pl-PL", "Gęstość g/cc"),
            ("pt-PT", "Densidade g/cc"),
            ("pt-BR", "Densidade g/cc"),
            ("ru-RU", "Плотность g/cc"));

        L.RegSTR("Name",
            ("en-US", "Name:"),
            ("ko-KR", "이름:"),
            ("ja-JP", "名前:"),
            ("zh-CN", "名称:"),
            ("zh-TW", "名稱:"),
            ("fr-FR", "Nom:"),
            ("de-DE", "Name:"),
            ("it-IT", "Nome:"),
            ("es-ES", "Nombre:"),
            ("cs-CZ", "Název:"),
            ("pl-PL", "Nazwa:"),
            ("pt-PT", "Nome:"),
            ("pt-BR", "Nome:"),
            ("ru-RU", "Имя:"));

        L.RegSTR("Density",
            ("en-US", "Density:"),
            ("ko-KR", "밀도:"),
            ("ja-JP", "密度:"),
            ("zh-CN", "密度:"),
            ("zh-TW", "密度:"),
            ("fr-FR", "Densité :"),
            ("de-DE", "Dichte:"),
            ("it-IT", "Densità:"),
            ("es-ES", "Densidad:"),
            ("cs-CZ", "Hustota:"),
            ("pl-PL", "Gęstość:"),
            ("pt-PT", "Densidade:"),
            ("pt-BR", "Densidade:"),
            ("ru-RU", "Плотность:"));

        Title = L.STR("Title");
        _name.Text = entry.Name;
        // Set after Title so the stepper opens on the entry's own value instead of its default.
        _density.Value = entry.Density;

        Build(new TableLayout
        {
            Spacing = new Size(5, 8),
            Rows =
            {
                new TableRow(new Label { Text = L.STR("Heading") }),
                new TableRow(
                    new TableLayout
                    {
                        Spacing = new Size(5, 5),
                        Rows =
                        {
                            new TableRow(new Label { Text = L.STR("Name") }, _name, null, new Label { Text = L.STR("Density") }, _density),
                        },
                    }),
            },
        });
    }

    /// <summary>
    /// A cancelled edit reports false, the same as a rejected accept.
    /// </summary>
    protected override bool Cancelled() => false;

    /// <summary>
    /// Both checks are needed. EnteredName is trimmed, and the stepper minimum does not rule out an
    /// entry loaded with a zero density.
    /// </summary>
    protected override bool Accepted() => EnteredName.Length > 0 && EnteredDensity > 0;
}
