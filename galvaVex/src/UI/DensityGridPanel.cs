/*
 * Shows an editable list of material names and densities: a hint label, a centered row of Add,
 * Edit and Delete buttons, and a grid that takes all remaining height. Rows are read from
 * DensityLibrary into one observable collection that is the grid's data store, so adding,
 * replacing, deleting and sorting all change that collection and the grid follows it. Nothing is
 * written back until the host calls Store. A double-click on a cell only raises Activated and
 * leaves the response to the host.
 */
using Eto.Forms;
using ZensaVan.Localization;
using System.Collections.ObjectModel;
using galvaVex.Utilities;
namespace galvaVex.UI;

/// <summary>리스트(그리드) + 추가·편집·삭제 버튼을 한 덩어리로 묶은 패널.
/// 그리드는 남은 세로 공간을 전부 차지한다</summary>
internal class DensityGridPanel : Panel
{
    /// <summary>
    /// Each panel has its own localizer. The constructor registers every string that this panel
    /// later looks up with STR.
    /// </summary>
    private readonly Localizer L = Localizer.Create();
    /// <summary>
    /// This same instance stays bound as the grid's DataStore for the panel's lifetime. Sorting
    /// clears and refills it instead of replacing it, so the binding never has to be reset.
    /// </summary>
    private readonly ObservableCollection<DensityEntry> _rows = new ObservableCollection<DensityEntry>();
    private readonly GridView _grid;
    /// <summary>
    /// Each column keeps its own direction flag. Clicking one column leaves the other column's flag
    /// as it was.
    /// </summary>
    private bool _byNameDescending, _byDensityDescending;

    /// <summary>
    /// Raised on a cell double-click with empty arguments. The panel does nothing else on that
    /// gesture.
    /// </summary>
    public event System.EventHandler Activated;

    /// <summary>그리드에서 선택된 항목</summary>
    public DensityEntry Chosen => _grid.SelectedItem as DensityEntry;

    /// <summary>현재 행 목록(정렬 변경 포함)의 복사본</summary>
    public System.Collections.Generic.List<DensityEntry> Rows => new System.Collections.Generic.List<DensityEntry>(_rows);

    /// <summary>
    /// s_hint is shown as plain label text above the buttons.
    /// </summary>
    public DensityGridPanel(string s_hint)
    {
        // All registrations must come before the first STR call when the columns are built.
        // OnHeaderClick also compares header text against these same lookups.
        L.RegSTR("Material Name", new[] {
            ("en-US","Material Name"),("ko-KR","재질 이름"),("ja-JP","材質名"),("zh-CN","材质名称"),("zh-TW","材質名稱"),
            ("fr-FR","Nom du matériau"),("de-DE","Materialname"),("it-IT","Nome materiale"),("es-ES","Nombre del material"),
            ("cs-CZ","Název materiálu"),("pl-PL","Nazwa materiału"),("pt-PT","Nome do material"),("pt-BR","Nome do material"),
            ("ru-RU","Название материала"),
        });
        L.RegSTR("Density", new[] {
            ("en-US","Density(g/cc)"),("ko-KR","밀도(g/cc)"),("ja-JP","密度(g/cc)"),("zh-CN","密度(g/cc)"),("zh-TW","密度(g/cc)"),
            ("fr-FR","Densité(g/cc)"),("de-DE","Dichte(g/cc)"),("it-IT","Densità(g/cc)"),("es-ES","Densidad(g/cc)"),
            ("cs-CZ","Hustota(g/cc)"),("pl-PL","Gęstość(g/cc)"),("pt-PT","Densidade(g/cc)"),("pt-BR","Densidade(g/cc)"),
            ("ru-RU","Плотность(g/cc)"),
        });
        L.RegSTR("Add", new[] {
            ("en-US","Add"),("ko-KR","추가"),("ja-JP","追加"),("zh-CN","添加"),("zh-TW","新增"),
            ("fr-FR","Ajouter"),("de-DE","Hinzufügen"),("it-IT","Aggiungi"),("es-ES","Añadir"),
            ("cs-CZ","Přidat"),("pl-PL","Dodaj"),("pt-PT","Adicionar"),("pt-BR","Adicionar"),
            ("ru-RU","Добавить"),
        });
        L.RegSTR("Edit", new[] {
            ("en-US","Edit"),("ko-KR","편집"),("ja-JP","編集"),("zh-CN","编辑"),("zh-TW","編輯"),
            ("fr-FR","Modifier"),("de-DE","Bearbeiten"),("it-IT","Modifica"),("es-ES","Editar"),
            ("cs-CZ","Upravit"),("pl-PL","Edytuj"),("pt-PT","Editar"),("pt-BR","Editar"),
            ("ru-RU","Изменить"),
        });
        L.RegSTR("Delete", new[] {
            ("en-US","Delete"),("ko-KR","삭제"),("ja-JP","削除"),("zh-CN","删除"),("zh-TW","刪除"),
            ("fr-FR","Supprimer"),("de-DE","Löschen"),("it-IT","Elimina"),("es-ES","Eliminar"),
            ("cs-CZ","Smazat"),("pl-PL","Usuń"),("pt-PT","Apagar"),("pt-BR","Apagar"),
            ("ru-RU","Удалить"),
        });
        L.RegSTR("Pick to edit", new[] {
            ("en-US","Select an item and press edit button."),("ko-KR","하나의 아이템을 선택하고 편집 버튼을 누르세요."),
            ("ja-JP","項目を選択して編集ボタンを押してください。"),("zh-CN","请选择一项并按编辑按钮。"),("zh-TW","請選擇一個項目並按編輯按鈕。"),
            ("fr-FR","Sélectionnez un élément et appuyez sur le bouton Modifier."),("de-DE","Element wählen und auf Bearbeiten klicken."),
            ("it-IT","Selezionare un elemento e premere il pulsante Modifica."),("es-ES","Seleccione un elemento y pulse el botón Editar."),
            ("cs-CZ","Vyberte položku a stiskněte tlačítko Upravit."),("pl-PL","Wybierz element i naciśnij przycisk Edytuj."),
            ("pt-PT","Selecione um item e clique no botão Editar."),("pt-BR","Selecione um item e clique no botão Editar."),
            ("ru-RU","Выберите элемент и нажмите кнопку «Изменить».")
        });
        L.RegSTR("Pick to delete", new[] {
            ("en-US","Select item and press delete button."),("ko-KR","아이템을 선택하고 삭제 버튼을 누르세요."),
            ("ja-JP","項目を選択して削除ボタンを押してください。"),("zh-CN","请选择项目并按删除按钮。"),("zh-TW","請選擇項目並按刪除按鈕。"),
            ("fr-FR","Sélectionnez un élément et appuyez sur le bouton Supprimer."),("de-DE","Element wählen und auf Löschen klicken."),
            ("it-IT","Selezionare un elemento e premere il pulsante Elimina."),("es-ES","Seleccione un elemento y pulse el botón Eliminar."),
            ("cs-CZ","Vyberte položku a stiskněte tlačítko Smazat."),("pl-PL","Wybierz element i naciśnij przycisk Usuń."),
            ("pt-PT","Selecione um item e clique no botão Apagar."),("pt-BR","Selecione um item e clique no botão Apagar."),
            ("ru-RU","Выберите элемент и нажмите кнопку «Удалить».")
        });

        // The size is only the starting size. Single selection keeps Chosen to one entry.
        _grid = new GridView {
            AllowMultipleSelection = false,
            ShowHeader = true,
            Size = new Eto.Drawing.Size(259, 360),
            AllowColumnReordering = true,
        };

        // 유저 팔레트 값으로부터 그리드에 행을 채운다
        foreach (DensityEntry entry in DensityLibrary.Load())
        {
            // Entries keep the order Load returns until the user sorts or edits them.
            _rows.Add(entry);
        }
        _grid.DataStore = _rows;

        // The density column binds to Text for display, while sorting reads the numeric Density.
        _grid.Columns.Add(Column(L.STR("Material Name"), 150, new TextBoxCell { Binding = Binding.Delegate<DensityEntry, string>(e => e.Name) }));
        _grid.Columns.Add(Column(L.STR("Density"), 90, new TextBoxCell { Binding = Binding.Delegate<DensityEntry, string>(e => e.Text) }));
        // Sortable columns only produce the header click. The reordering itself is done in
        // OnHeaderClick.
        _grid.ColumnHeaderClick += OnHeaderClick;
        _grid.CellDoubleClick += (sender, e) => Activated?.Invoke(this, System.EventArgs.Empty);

        // The null cells before and after the buttons absorb spare width, which centers the
        // buttons.
        Content = new TableLayout {
            Spacing = new Eto.Drawing.Size(5, 5),
            Rows =
            {
                new TableRow(new Label { Text = s_hint }),
                new TableRow(new TableLayout {
                    Spacing = new Eto.Drawing.Size(5, 5),
                    Rows = { new TableRow(
                        null,
                        Small(L.STR("Add"),    OnAdd),
                        Small(L.STR("Edit"),   OnEdit),
                        Small(L.STR("Delete"), OnDelete),
                        null) },
                }),
                new TableRow(_grid){ ScaleHeight = true }, // 그리드가 남은 세로 공간을 전부 차지
            },
        };
    }

    /// <summary>현재 행 목록을 유저 팔레트에 저장한다</summary>
    public void Store() => DensityLibrary.Save(Rows);

    /// <summary>
    /// Cells are not editable and the width is fixed. Values change only through the Edit dialog.
    /// </summary>
    private static GridColumn Column(string s_header, int n_width, Cell cell) =>
        new GridColumn {
            HeaderText = s_header, Editable = false, AutoSize = false, Width = n_width,
            Sortable = true, DataCell = cell,
        };

    /// <summary>
    /// Every button gets the same 86×24 size. The handler is attached before the button is
    /// returned.
    /// </summary>
    private static Button Small(string s_text, System.EventHandler<System.EventArgs> onClick)
    {
        Button button = new Button { Text = s_text, Size = new Eto.Drawing.Size(86, 24) };
        button.Click += onClick;
        return button;
    }

    /// <summary>
    /// Appends a placeholder entry and selects it. For example, with 3 rows the new entry lands at
    /// index 3 and SelectedRow becomes 3.
    /// </summary>
    private void OnAdd(object sender, System.EventArgs e)
    {
        _rows.Add(new DensityEntry("name", 1.0));
        _grid.SelectedRow = _rows.Count - 1;
    }

    /// <summary>
    /// Does nothing and prints a prompt to the command line when no row is selected. When the
    /// dialog returns false, the row is left unchanged.
    /// </summary>
    public void OnEdit(object sender, System.EventArgs e)
    {
        DensityEntry selected = Chosen;
        if (selected is null) { Rhino.RhinoApp.WriteLine(L.STR("Pick to edit")); return; }

        DensityEditDialog dialog = new DensityEditDialog(selected);
        if (!dialog.Ask(Rhino.RhinoDoc.ActiveDoc)) return;

        // The index is looked up again after the dialog closes. If the entry is no longer in the
        // list, the edit is dropped instead of being written to a wrong slot.
        var idx = _rows.IndexOf(selected);
        if (idx < 0) return;
        // The entry is replaced rather than changed in place, so the collection reports a replace
        // and the grid redraws that row. The same index is then selected again.
        _rows[idx] = new DensityEntry(dialog.EnteredName, dialog.EnteredDensity);
        _grid.SelectedRow = idx;
    }

    /// <summary>
    /// With no selection, it only prints a prompt. Otherwise, it removes the first item equal to
    /// the selected entry.
    /// </summary>
    private void OnDelete(object sender, System.EventArgs e)
    {
        DensityEntry selected = Chosen;
        if (selected is null) { Rhino.RhinoApp.WriteLine(L.STR("Pick to delete")); return; }
        // Nothing is saved here. The removal reaches DensityLibrary only when Store runs.
        _rows.Remove(selected);
    }

    /// <summary>헤더 클릭 → 이름/밀도 오름·내림 토글 정렬</summary>
    private void OnHeaderClick(object sender, GridColumnEventArgs e)
    {
        // The clicked column is identified by its localized header text, so both sides must come
        // from the same localizer.
        if (e.Column is null) return;
        bool byName = e.Column.HeaderText == L.STR("Material Name");
        bool byDensity = e.Column.HeaderText == L.STR("Density");
        if (!byName && !byDensity) return;

        // The sort works on a copy, so the bound collection changes only once, in the refill
        // below.
        var v_sorted = new System.Collections.Generic.List<DensityEntry>(_rows);
        if (byName)
        {
            // The flag starts false and is flipped before sorting. The first click therefore sorts
            // and then reverses, which gives descending order, and the second click gives
            // ascending order.
            _byNameDescending = !_byNameDescending;
            // Names are compared ordinally, ignoring case, so "Steel" and "steel" tie. List.Sort
            // is not stable, so tied entries may come out in either order.
            v_sorted.Sort((one, other) => string.Compare(one.Name, other.Name, System.StringComparison.OrdinalIgnoreCase));
            if (_byNameDescending) v_sorted.Reverse();
        }
        else
        {
            _byDensityDescending = !_byDensityDescending;
            // The order follows the numeric Density value, not the displayed text. For example,
            // 7.85, 2.7 and 11.3 become 2.7, 7.85, 11.3 before any reversal.
            v_sorted.Sort((one, other) => one.Density.CompareTo(other.Density));
            if (_byDensityDescending) v_sorted.Reverse();
        }

        // The collection is cleared and refilled with the sorted items, so the same bound instance
        // ends up in the new order.
        _rows.Clear();
        foreach (DensityEntry row in v_sorted) _rows.Add(row);
    }
}
