/*
 * Lists the stored paper sizes in a grid, lets the user add, edit, delete and sort them by name,
 * and writes the list back only when the dialog is accepted. The constructor loads the saved sizes
 * into an observable collection and binds the grid straight to that collection. After that, each
 * button handler changes only the collection, and the grid follows. Edits are made in a separate
 * edit dialog rather than in the grid's cells. On accept, a copy of the collection, in its
 * displayed order, goes to PaperSizes.Save.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using galvaVex.UI;
using galvaVex.Utilities;
using Eto.Drawing;
using Eto.Forms;

namespace galvaVex.LayoutCommands
{
    /// <summary>
    ///     Add, edit and delete paper sizes in a list. The grid shows the
    ///     list itself, and that list is saved when the dialog is accepted.
    /// </summary>
    internal class PaperSizeGridDialog : GadgetDialog<bool>
    {
        /// <summary>
        /// The grid's DataStore and the single source of truth. Adds, removals, index replacements
        /// and Clear made here appear in the grid, and its current order is what gets saved.
        /// </summary>
        private readonly ObservableCollection<PaperSize> _rows;
        private readonly GridView _grid;
        /// <summary>
        /// Starts false, so the first name-header click flips it to true and shows the list in
        /// descending order. The second click gives ascending.
        /// </summary>
        private bool _byNameDescending;

        /// <summary>
        ///     Build the window, load the current sizes into the grid, and wire the buttons.
        /// </summary>
        public PaperSizeGridDialog()
        {
            _rows = new ObservableCollection<PaperSize>();

            // Single selection means Chosen refers to at most one row, so Edit and Delete act on
            // exactly that row.
            _grid = new GridView
            {
                ShowHeader = true,
                AllowMultipleSelection = false,
                Size = new Size(340, 330),
                AllowColumnReordering = true
            };

            L.RegSTR("Title", new[]
            {
                ("en-US", "Paper sizes"), ("ko-KR", "종이 크기"), ("ja-JP", "用紙サイズ"),
                ("zh-CN", "纸张大小"), ("zh-TW", "紙張大小"),
                ("fr-FR", "Formats de papier"), ("de-DE", "Papierformate"),
                ("it-IT", "Formati carta"), ("es-ES", "Tamaños de papel"),
                ("cs-CZ", "Velikosti papíru"), ("pl-PL", "Rozmiary papieru"),
                ("pt-PT", "Tamanhos de papel"), ("pt-BR", "Tamanhos de papel"),
                ("ru-RU", "Размеры бумаги")
            });

            L.RegSTR("Size name", new[]
            {
                ("en-US", "Size name"), ("ko-KR", "크기 이름"), ("ja-JP", "サイズ名"),
                ("zh-CN", "大小名称"), ("zh-TW", "大小名稱"),
                ("fr-FR", "Nom du format"), ("de-DE", "Formatname"),
                ("it-IT", "Nome formato"), ("es-ES", "Nombre del tamaño"),
                ("cs-CZ", "Název velikosti"), ("pl-PL", "Nazwa rozmiaru"),
                ("pt-PT", "Nome do tamanho"), ("pt-BR", "Nome do tamanho"),
                ("ru-RU", "Название размера")
            });

            L.RegSTR("Width", new[]
            {
                ("en-US", "Width"), ("ko-KR", "가로"), ("ja-JP", "幅"),
                ("zh-CN", "宽度"), ("zh-TW", "寬度"),
                ("fr-FR", "Largeur"), ("de-DE", "Breite"),
                ("it-IT", "Larghezza"), ("es-ES", "Ancho"),
                ("cs-CZ", "Šířka"), ("pl-PL", "Szerokość"),
                ("pt-PT", "Largura"), ("pt-BR", "Largura"),
                ("ru-RU", "Ширина")
            });

            L.RegSTR("Height", new[]
            {
                ("en-US", "Height"), ("ko-KR", "세로"), ("ja-JP", "高さ"),
                ("zh-CN", "高度"), ("zh-TW", "高度"),
                ("fr-FR", "Hauteur"), ("de-DE", "Höhe"),
                ("it-IT", "Altezza"), ("es-ES", "Alto"),
                ("cs-CZ", "Výška"), ("pl-PL", "Wysokość"),
                ("pt-PT", "Altura"), ("pt-BR", "Altura"),
                ("ru-RU", "Высота")
            });

            L.RegSTR("Unit", new[]
            {
                ("en-US", "Unit"), ("ko-KR", "단위"), ("ja-JP", "単位"),
                ("zh-CN", "单位"), ("zh-TW", "單位"),
                ("fr-FR", "Unité"), ("de-DE", "Einheit"),
                ("it-IT", "Unità"), ("es-ES", "Unidad"),
                ("cs-CZ", "Jednotka"), ("pl-PL", "Jednostka"),
                ("pt-PT", "Unidade"), ("pt-BR", "Unidade"),
                ("ru-RU", "Единица")
            });

            L.RegSTR("Add", new[]
            {
                ("en-US", "Add"), ("ko-KR", "추가"), ("ja-JP", "追加"),
                ("zh-CN", "添加"), ("zh-TW", "新增"),
                ("fr-FR", "Ajouter"), ("de-DE", "Hinzufügen"),
                ("it-IT", "Aggiungi"), ("es-ES", "Añadir"),
                ("cs-CZ", "Přidat"), ("pl-PL", "Dodaj"),
                ("pt-PT", "Adicionar"), ("pt-BR", "Adicionar"),
                ("ru-RU", "Добавить")
            });

            L.RegSTR("Edit", new[]
            {
                ("en-US", "Edit"), ("ko-KR", "편집"), ("ja-JP", "編集"),
                ("zh-CN", "编辑"), ("zh-TW", "編輯"),
                ("fr-FR", "Modifier"), ("de-DE", "Bearbeiten"),
                ("it-IT", "Modifica"), ("es-ES", "Editar"),
                ("cs-CZ", "Upravit"), ("pl-PL", "Edytuj"),
                ("pt-PT", "Editar"), ("pt-BR", "Editar"),
                ("ru-RU", "Изменить")
            });

            L.RegSTR("Delete", new[]
            {
                ("en-US", "Delete"), ("ko-KR", "삭제"), ("ja-JP", "削除"),
                ("zh-CN", "删除"), ("zh-TW", "刪除"),
                ("fr-FR", "Supprimer"), ("de-DE", "Löschen"),
                ("it-IT", "Elimina"), ("es-ES", "Eliminar"),
                ("cs-CZ", "Smazat"), ("pl-PL", "Usuń"),
                ("pt-PT", "Apagar"), ("pt-BR", "Apagar"),
                ("ru-RU", "Удалить")
            });

            L.RegSTR("Save Close", new[]
            {
                ("en-US", "Save Close"), ("ko-KR", "저장 닫기"), ("ja-JP", "保存して閉じる"),
                ("zh-CN", "保存并关闭"), ("zh-TW", "儲存並關閉"),
                ("fr-FR", "Enregistrer et fermer"), ("de-DE", "Speichern und schließen"),
                ("it-IT", "Salva e chiudi"), ("es-ES", "Guardar y cerrar"),
                ("cs-CZ", "Uložit a zavřít"), ("pl-PL", "Zapisz i zamknij"),
                ("pt-PT", "Salvar e fechar"), ("pt-BR", "Salvar e fechar"),
                ("ru-RU", "Сохранить и закрыть")
            });

            L.RegSTR("Pick to edit", new[]
            {
                ("en-US", "Select an item and press edit button."),
                ("ko-KR", "하나의 아이템을 선택하고 편집 버튼을 누르세요."),
                ("ja-JP", "項目を選択して編集ボタンを押してください。"),
                ("zh-CN", "请选择一项并按编辑按钮。"),
                ("zh-TW", "請選擇一個項目並按編輯按鈕。"),
                ("fr-FR", "Sélectionnez un élément et appuyez sur le bouton Modifier."),
                ("de-DE", "Element wählen und auf Bearbeiten klicken."),
                ("it-IT", "Selezionare un elemento e premere il pulsante Modifica."),
                ("es-ES", "Seleccione un elemento y pulse el botón Editar."),
                ("cs-CZ", "Vyberte položku a stiskněte tlačítko Upravit."),
                ("pl-PL", "Wybierz element i naciśnij przycisk Edytuj."),
                ("pt-PT", "Selecione um item e clique no botão Editar."),
                ("pt-BR", "Selecione um item e clique no botão Editar."),
                ("ru-RU", "Выберите элемент и нажмите кнопку «Изменить».")
            });

            L.RegSTR("Pick to delete", new[]
            {
                ("en-US", "Select item and press delete button."),
                ("ko-KR", "아이템을 선택하고 삭제 버튼을 누르세요."),
                ("ja-JP", "項目を選択して削除ボタンを押してください。"),
                ("zh-CN", "请选择项目并按删除按钮。"),
                ("zh-TW", "請選擇項目並按刪除按鈕。"),
                ("fr-FR", "Sélectionnez un élément et appuyez sur le bouton Supprimer."),
                ("de-DE", "Element wählen und auf Löschen klicken."),
                ("it-IT", "Selezionare un elemento e premere il pulsante Elimina."),
                ("es-ES", "Seleccione un elemento y pulse el botón Eliminar."),
                ("cs-CZ", "Vyberte položku a stiskněte tlačítko Smazat."),
                ("pl-PL", "Wybierz element i naciśnij przycisk Usuń."),
                ("pt-PT", "Selecione um item e clique no botão Apagar."),
                ("pt-BR", "Selecione um item e clique no botão Apagar."),
                ("ru-RU", "Выберите элемент и нажмите кнопку «Удалить».")
            });

            // The title, headers, button labels and messages below look up the same keys
            // registered above.
            Title = L.STR("Title");
            Resizable = true;

            // Rows are filled before DataStore is assigned, so the grid first shows the stored
            // sizes in their saved order.
            foreach (var p in PaperSizes.Load())
            {
                _rows.Add(p);
            }
            // The grid is bound to the collection itself, not to a copy, so later changes to _rows
            // show without rebinding.
            _grid.DataStore = _rows;

            // Width and height are shown through AcrossText and DownText, so every cell is bound
            // to a string.
            _grid.Columns.Add(Column(L.STR("Size name"), 160, p => p.Name));
            _grid.Columns.Add(Column(L.STR("Width"), 60, p => p.AcrossText));
            _grid.Columns.Add(Column(L.STR("Height"), 60, p => p.DownText));
            _grid.Columns.Add(Column(L.STR("Unit"), 45, p => p.Unit));

            // Sorting by name is handled here by reordering _rows, so the reordered list is also
            // what gets saved.
            _grid.ColumnHeaderClick += OnHeaderClick;
            // A double-click runs the same handler as the Edit button. OnEdit ignores its
            // arguments and acts on the selection.
            _grid.CellDoubleClick += OnEdit;

            // The null cells on both sides of the button row take up the spare width, keeping the
            // three buttons together. ScaleHeight gives the grid all the extra height when the
            // window is resized.
            Build(new TableLayout
            {
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow(new TableLayout
                    {
                        Spacing = new Size(5, 5),
                        Rows =
                        {
                            new TableRow(null,
                                Small(L.STR("Add"), OnAdd),
                                Small(L.STR("Edit"), OnEdit),
                                Small(L.STR("Delete"), OnDelete),
                                null)
                        }
                    }),
                    new TableRow(_grid) {ScaleHeight = true}
                }
            });
        }

        protected override string OkText => L.STR("Save Close");
        protected override bool BodyGrows => true;

        /// <summary>
        /// Builds a read-only, fixed-width column whose cell text comes from the delegate. Because
        /// Editable is false, values can only change through the edit dialog.
        /// </summary>
        private static GridColumn Column(string s_header, int n_width, System.Func<PaperSize, string> read)
        {
            return new GridColumn
            {
                HeaderText = s_header,
                Editable = false,
                AutoSize = false,
                Width = n_width,
                Sortable = true,
                DataCell = new TextBoxCell {Binding = Binding.Delegate(read)}
            };
        }

        /// <summary>
        /// Every button gets the same 86 by 24 size, and the handler is attached before the button
        /// is returned.
        /// </summary>
        private static Button Small(string s_text, System.EventHandler<System.EventArgs> onClick)
        {
            var button = new Button {Text = s_text, Size = new Size(86, 24)};
            button.Click += onClick;
            return button;
        }

        /// <summary>
        /// Null when nothing is selected or the selected item is not a PaperSize. Both handlers
        /// below test for this.
        /// </summary>
        private PaperSize Chosen => _grid.SelectedItem as PaperSize;

        private void OnAdd(object sender, System.EventArgs e)
        {
            // A new row always starts as "name", 210 by 297, in "mm". Nothing checks for duplicate
            // names, so pressing Add twice gives two identical rows.
            _rows.Add(new PaperSize("name", 210, 297, "mm"));
            // Selecting the new last row, for example index 3 after adding to three sizes, lets
            // the user press Edit right away.
            _grid.SelectedRow = _rows.Count - 1;
        }

        private void OnEdit(object sender, System.EventArgs e)
        {
            // The selection is read once, before the modal edit dialog opens, and this reference
            // is used afterwards.
            var chosen = Chosen;
            if (chosen is null)
            {
                Rhino.RhinoApp.WriteLine(L.STR("Pick to edit"));
                return;
            }

            var dialog = new PaperSizeEditDialog(chosen);
            // If the edit dialog is cancelled, the row stays untouched.
            if (!dialog.Ask(Rhino.RhinoDoc.ActiveDoc))
                return;

            // The row is found again after the dialog closes. If it is no longer in _rows, the
            // index is -1 and nothing changes.
            var i_at = _rows.IndexOf(chosen);
            if (i_at < 0)
                return;

            // The row is replaced with the dialog's Entered object instead of changing chosen, so
            // assigning by index is what makes the grid show the new values. The same index is
            // then reselected.
            _rows[i_at] = dialog.Entered;
            _grid.SelectedRow = i_at;
        }

        private void OnDelete(object sender, System.EventArgs e)
        {
            var chosen = Chosen;
            if (chosen is null)
            {
                Rhino.RhinoApp.WriteLine(L.STR("Pick to delete"));
                return;
            }

            // Removes the selected object at once, with no confirmation. If nothing is selected,
            // only the message above is written.
            _rows.Remove(chosen);
        }

        /// <summary>
        ///     Click the size name column to re-sort the list by name,
        ///     switching between ascending and descending order.
        /// </summary>
        private void OnHeaderClick(object sender, GridColumnEventArgs e)
        {
            // Only the header whose text equals the localized "Size name" re-sorts. Clicks on
            // width, height or unit headers return without any change.
            if (e.Column is null || e.Column.HeaderText != L.STR("Size name"))
                return;

            // Toggled before sorting, so the order produced matches the new flag.
            _byNameDescending = !_byNameDescending;

            // Sorts a copy because the collection has no in-place sort. OrdinalIgnoreCase puts
            // "a3", "A4", "Letter" in that order regardless of case. List.Sort is not stable, so
            // sizes with equal names may swap places.
            var list = new List<PaperSize>(_rows);
            list.Sort((one, other) => string.Compare(one.Name, other.Name,
                System.StringComparison.OrdinalIgnoreCase));
            // Descending order comes from reversing the ascending result, e.g. "Letter", "A4",
            // "a3".
            if (_byNameDescending)
                list.Reverse();

            // Clearing and re-adding keeps the same collection instance bound to the grid, and the
            // grid refreshes from the change notifications.
            _rows.Clear();
            foreach (var p in list)
            {
                _rows.Add(p);
            }
        }

        protected override bool Accepted()
        {
            // Saves a copy of the rows in their current grid order, including any name sort.
            // Returning true lets acceptance go ahead after every save.
            PaperSizes.Save(new List<PaperSize>(_rows));
            return true;
        }
    }
}
