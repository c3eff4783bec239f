/*
 * Shows a block of text read-only in a fixed-size box, reusing the GadgetDialog footer. OK is
 * relabeled Copy and keeps the window open, and Cancel is relabeled Close. Closing with Close or
 * Esc returns Cancelled(), which is false. ReportSection only holds a table's title, headers, rows
 * and a set of centered column indexes.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using ZensaVan.Localization;
using System.Collections.Generic;
namespace galvaVex.UI;

/// <summary>결과 텍스트를 읽기 전용으로 보여주고 Copy·Close·위치 기억·Esc를 붙인 결과창 베이스</summary>
internal class ReportDialog : GadgetDialog<bool>
{
    /// <summary>
    /// The passed string is kept as-is, and Copy always puts this value on the clipboard.
    /// </summary>
    private readonly string _text;

    /// <param name="s_text">Copy 버튼용으로 건네받은 전체 텍스트</param>
    /// <param name="n_lines">본문 영역의 세로 줄 수</param>
    public ReportDialog(string s_title, string s_text, int n_lines = 6)
    {
        // These strings must be registered before Build runs, because Build reads the overridden
        // OkText and CancelText.
        L.RegSTR("Copy", new[] { ("en-US","Copy"),("ko-KR","복사"),("ja-JP","コピー"),("zh-CN","复制"),("zh-TW","複製"),
            ("fr-FR","Copier"),("de-DE","Kopieren"),("it-IT","Copia"),("es-ES","Copiar"),("cs-CZ","Kopírovat"),
            ("pl-PL","Kopiuj"),("pt-PT","Copiar"),("pt-BR","Copiar"),("ru-RU","Копировать") });
        L.RegSTR("Close", new[] { ("en-US","Close"),("ko-KR","닫기"),("ja-JP","閉じる"),("zh-CN","关闭"),("zh-TW","關閉"),
            ("fr-FR","Fermer"),("de-DE","Schließen"),("it-IT","Chiudi"),("es-ES","Cerrar"),("cs-CZ","Zavřít"),
            ("pl-PL","Zamknij"),("pt-PT","Fechar"),("pt-BR","Fechar"),("ru-RU","Закрыть") });
        L.RegSTR("Copied", new[] { ("en-US","Copied to clipboard"),("ko-KR","클립보드에 복사되었습니다."),("ja-JP","クリップボードにコピーしました"),("zh-CN","已复制到剪贴板"),("zh-TW","已複製到剪貼簿"),
            ("fr-FR","Copié dans le presse-papiers"),("de-DE","In die Zwischenablage kopiert"),("it-IT","Copiato negli appunti"),("es-ES","Copiado al portapapeles"),
            ("cs-CZ","Zkopírováno do schránky"),("pl-PL","Skopiowano do schowka"),("pt-PT","Copiado para a área de transferência"),("pt-BR","Copiado para a área de transferência"),
            ("ru-RU","Скопировано в буфер обмена") });

        _text = s_text;
        Title = s_title;

        // The height is 18 pixels per line. With the default of 6 lines, the box is 280×108.
        var text = new TextArea { Text = s_text, ReadOnly = true, Size = new Size(280, 18 * n_lines) };
        // Build is called last, after Title and the text box are set.
        Build(text);
    }

    protected override string OkText => L.STR("Copy");
    protected override string CancelText => L.STR("Close");
    /// <summary>Copy는 닫지 않고 남겨둔다</summary>
    protected override bool OkCloses => false;

    protected override bool Accepted()
    {
        // Copies the text and then confirms with a message box. Because OkCloses is false, the
        // returned true does not close the dialog.
        Clipboard.Instance.Text = _text;
        Dialogs.ShowMessage(L.STR("Copied"), Title);
        return true;
    }
}

/// <summary>보고서의 한 표 = 제목줄 + 헤더 + 본문</summary>
internal class ReportSection
{
    /// <summary>
    /// The fields are public and mutable. The constructor stores the caller's array and list
    /// references directly.
    /// </summary>
    public string Title;
    public string[] Headers;
    public List<string[]> Rows;

    /// <summary>가운데 정렬할 열 번호</summary>
    public readonly HashSet<int> Centered = new HashSet<int>();

    public ReportSection(string s_title, string[] v_headers, List<string[]> v_rows)
    {
        Title = s_title;
        Headers = v_headers;
        Rows = v_rows;
    }

    /// <summary>열 전체를 가운데 정렬로 표시한다</summary>
    public ReportSection CenterAll()
    {
        // Adds every header index. For example, 3 headers gives {0,1,2}. A repeated call adds
        // nothing, because Centered is a set. The method returns the same section so calls can be
        // chained.
        for (int i = 0; i < Headers.Length; i++) Centered.Add(i);
        return this;
    }
}
