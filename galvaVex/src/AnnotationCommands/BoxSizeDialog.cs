/*
 * Shows three lengths, headed X, Y and Z, as one read-only grid row, and copies them to the
 * clipboard when the dialog's OK button is used. The constructor keeps the values in one array
 * that is both the grid's only row and the source Accepted reads to build the clipboard text. The
 * grid formats numbers in the current culture for reading, while the copy uses the invariant
 * culture joined by commas. A German user therefore sees 12,5 in the grid but copies 12.5.
 */
using galvaVex.UI;
using Eto.Forms;
using System.Globalization;

#pragma warning disable IDE0130
namespace galvaVex.AnnotationCommands;
#pragma warning restore IDE0130

// ── result dialog ───────────────────────────────────────────────────────────
internal class BoxSizeDialog : GadgetDialog<bool>
{
    /// <summary>
    /// Holds X, Y and Z at indexes 0, 1 and 2. The column bindings and Accepted both index into
    /// this same array, so what is shown and what is copied come from the same values.
    /// </summary>
    private readonly double[] _lengths;

    /// <summary>
    /// Accepting this dialog copies to the clipboard, so the OK button is labelled for copying and
    /// the Cancel button for closing.
    /// </summary>
    protected override string OkText => L.STR("Copy Clipboard");
    protected override string CancelText => L.STR("Close");

    public BoxSizeDialog(double f_x, double f_y, double f_z)
    {
        L.RegSTR("Title", ("en-US", "Bounding box size"),
                          ("ko-KR", "경계 상자 크기"),
                          ("ja-JP", "バウンディングボックスのサイズ"),
                          ("zh-CN", "边界框尺寸"),
                          ("zh-TW", "邊界框尺寸"),

                          ("fr-FR", "Taille de la boîte englobante"),
                          ("de-DE", "Größe des Begrenzungsrahmens"),
                          ("it-IT", "Dimensioni del riquadro di delimitazione"),
                          ("es-ES", "Tamaño del cuadro delimitador"),
                          ("cs-CZ", "Velikost ohraničujícího kvádru"),
                          ("pl-PL", "Rozmiar prostopadłościanu ograniczającego"),
                          ("pt-PT", "Tamanho da caixa delimitadora"),
                          ("pt-BR", "Tamanho da caixa delimitadora"),
                          ("ru-RU", "Размер ограничивающего параллелепипеда"));
        L.RegSTR("Copy Clipboard", ("en-US", "Copy Clipboard"),
                                   ("ko-KR", "클립보드 복사"),
                                   ("ja-JP", "クリップボードにコピー"),
                                   ("zh-CN", "复制到剪贴板"),
                                   ("zh-TW", "複製到剪貼簿"),
                                   
                                   ("fr-FR", "Copier"),
                                   ("de-DE", "Kopieren"),
                                   ("it-IT", "Copia"),
                                   ("es-ES", "Copiar"),
                                   ("cs-CZ", "Kopírovat"),
                                   ("pl-PL", "Kopiuj"),
                                   ("pt-PT", "Copiar"),
                                   ("pt-BR", "Copiar"),
                                   ("ru-RU", "Копировать"));
        L.RegSTR("Close",           ("en-US", "Close"),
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
                                   ("ru-RU", "Закрыть"));
        L.RegSTR("Copied", ("en-US", "Copied to clipboard."),
                                    ("ko-KR", "클립보드에 복사되었습니다."),
                                    ("ja-JP", "クリップボードにコピーしました。"),
                                    ("zh-CN", "已复制到剪贴板。"),
                                    ("zh-TW", "已複製到剪貼簿。"),
                                    
                                    ("fr-FR", "Copié dans le presse-papiers."),
                                    ("de-DE", "In die Zwischenablage kopiert."),
                                    ("it-IT", "Copiato negli appunti."),
                                    ("es-ES", "Copiado al portapapeles."),
                                    ("cs-CZ", "Zkopírováno do schránky."),
                                    ("pl-PL", "Skopiowano do schowka."),
                                    ("pt-PT", "Copiado para a área de transferência."),
                                    ("pt-BR", "Copiado para a área de transferência."),
                                    ("ru-RU", "Скопировано в буфер обмена."));
        // ── title ───────────────────────────────────────────────────────────
        Title = L.STR("Title");
        // The values keep the order they are passed in, so callers must pass X, Y, Z in that order
        // for the column headers to match.
        _lengths = [f_x, f_y, f_z];

        // Sized for a header and a single data row, with three 108-pixel columns fitting inside
        // the 330-pixel width.
        var grid_view = new GridView
        {
            ShowHeader = true,
            RowHeight = 24,
            Height = 56,
            Width = 330,
            DataStore = new[] { _lengths },
        };

        // Each tuple pairs a column header with the index that column reads from the row array.
        foreach (var (s_col, n_at) in new[] { ("X", 0), ("Y", 1), ("Z", 2) })
        {
            int n_at_cur = n_at; // capture for the delegate
            // The data store is an array whose one element is _lengths, so each binding receives
            // that double[] itself as its row object and formats one element of it with the
            // current culture.
            grid_view.Columns.Add(new GridColumn
            {
                HeaderText = s_col,
                HeaderTextAlignment = TextAlignment.Center,
                Width = 108,
                Editable = false,
                DataCell = new TextBoxCell
                {
                    Binding = Binding.Delegate<double[], string>(v_row =>
                        v_row[n_at_cur].ToString(CultureInfo.CurrentCulture)),
                    TextAlignment = TextAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                },
            });
        }

        Build(grid_view);
    }

    /// <summary>
    /// Each length is formatted with the invariant culture and the results are joined with commas.
    /// For lengths 1234.5, 0.25 and 10 the text is 1234.5,0.25,10. A culture such as fr-FR would
    /// instead give 1234,5 and split one value into two comma-separated fields.
    /// </summary>
    protected override bool Accepted()
    {
        var s_invariant = new string[_lengths.Length];
        for (int i = 0; i < _lengths.Length; ++i)
            s_invariant[i] = _lengths[i].ToString(CultureInfo.InvariantCulture);

        Clipboard.Instance.Text = string.Join(",", s_invariant); //for invariant culture transfer across the world
        // The confirmation uses the dialog's own title as its caption.
        Rhino.UI.Dialogs.ShowMessage(L.STR("Copied"), Title);
        return true;
    }
}
