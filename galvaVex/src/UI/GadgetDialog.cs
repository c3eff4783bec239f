using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using System.Collections.Generic;
using ZensaVan.Localization;

namespace galvaVex.UI;

/// <summary>OK/Cancel 하단줄·위치 기억·Esc·모달을 한 군데에 모은 다이얼로그 베이스.
/// 새 창을 만들 때는 Build()에 본문만 넘기면 버튼·저장·취소 동작이 그대로 붙는다</summary>
internal abstract class GadgetDialog<T> : Dialog<T>
{
    protected readonly Localizer L = Localizer.Create();

    protected GadgetDialog()
    {
        L.RegSTR("OK", new[] { ("en-US","OK"),("ko-KR","확인"),("ja-JP","OK"),("zh-CN","确定"),("zh-TW","確定"),
            ("fr-FR","OK"),("de-DE","OK"),("it-IT","OK"),("es-ES","Aceptar"),("cs-CZ","OK"),("pl-PL","OK"),
            ("pt-PT","OK"),("pt-BR","OK"),("ru-RU","ОК") });
        L.RegSTR("Cancel", new[] { ("en-US","Cancel"),("ko-KR","취소"),("ja-JP","キャンセル"),("zh-CN","取消"),("zh-TW","取消"),
            ("fr-FR","Annuler"),("de-DE","Abbrechen"),("it-IT","Annulla"),("es-ES","Cancelar"),("cs-CZ","Zrušit"),
            ("pl-PL","Anuluj"),("pt-PT","Cancelar"),("pt-BR","Cancelar"),("ru-RU","Отмена") });

        Resizable = false;
        Maximizable = false;
        Minimizable = false;
    }

    /// <summary>OK 버튼 — 창을 닫을 때 돌려줄 결과</summary>
    protected abstract T Accepted();
    /// <summary>Cancel/Esc — 기본은 default(T)</summary>
    protected virtual T Cancelled() => default(T);

    protected virtual string OkText => L.STR("OK");
    protected virtual string CancelText => L.STR("Cancel");
    /// <summary>false면 OK 눌러도 창을 닫지 않는다</summary>
    protected virtual bool OkCloses => true;

    /// <summary>본문이 남은 세로 공간을 차지해야 하는 대화상자(예: 목록을 키우는 표)는 true — 기본은 false</summary>
    protected virtual bool BodyGrows => false;
    /// <summary>Cancel 버튼 유무</summary>
    protected virtual bool HasCancel => true;
    /// <summary>OK/Cancel 사이 추가 버튼 — 순서대로</summary>
    protected virtual IEnumerable<Button> MoreButtons()
    {
        yield break;
    }
    /// <summary>OK 왼쪽 추가 버튼</summary>
    protected virtual IEnumerable<Button> ButtonsBefore()
    {
        yield break;
    }

    /// <summary>본문을 한 번만 완성하며 하단 줄에 OK/Cancel을 붙인다 — 생성자 끝에서 호출</summary>
    protected void Build(Control body)
    {
        DefaultButton = new Button { Text = OkText };
        // Accepted() runs on every OK click even when OkCloses is false, so its side effects
        // repeat on each press.
        DefaultButton.Click += (sender, e) => { T result = Accepted(); if (OkCloses) Close(result); };

        // The first cell scales horizontally and the trailing null also takes space, so the
        // buttons stay centered as a group.
        var buttonRow = new TableRow(new TableCell(null, true));
        foreach (Button before in ButtonsBefore()) buttonRow.Cells.Add(before);
        buttonRow.Cells.Add(DefaultButton);
        foreach (Button more in MoreButtons()) buttonRow.Cells.Add(more);
        if (HasCancel)
        {
            // AbortButton is set only when HasCancel is true; without it, Escape still cancels
            // through OnKeyDown.
            AbortButton = new Button { Text = CancelText };
            AbortButton.Click += (sender, e) => Close(Cancelled());
            buttonRow.Cells.Add(AbortButton);
        }
        buttonRow.Cells.Add(null);

        var buttons = new TableLayout {
            Padding = new Padding(0, 10, 0, 0),
            Spacing = new Size(5, 5),
            Rows = { buttonRow },
        };
        var layout = new TableLayout {
            Padding = new Padding(15, 12, 15, 10),
            Spacing = new Size(5, 5),
        };
        layout.Rows.Add(new TableRow(body) { ScaleHeight = BodyGrows });
        // With BodyGrows false, this empty scaling row takes the extra height so the button row
        // stays at the bottom.
        if (!BodyGrows) layout.Rows.Add(new TableRow { ScaleHeight = true }); // 빈 행이 본문을 위로 붙잡는다
        layout.Rows.Add(new TableRow(buttons));
        Content = layout;
    }

    protected override void OnLoadComplete(System.EventArgs e)
    {
        base.OnLoadComplete(e);
        // The saved position is restored only after loading completes, once the window size is
        // known.
        this.RestorePosition();
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        // The position is saved on every close path, whether OK, Cancel or Escape.
        this.SavePosition();
        base.OnClosing(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Key == Keys.Escape)
        {
            // Escape is marked handled so the base class does not process it a second time.
            e.Handled = true;
            Close(Cancelled());
            return;
        }
        base.OnKeyDown(e);
    }

    /// <summary>모달로 띄워 사용자 입력을 받는다. 취소하면 default(T)</summary>
    public T Ask(RhinoDoc doc)
    {
        doc?.Views.Redraw();
        if (!string.IsNullOrEmpty(Title)) RhinoApp.SetCommandPrompt(Title);
        // Semi-modal display keeps Rhino's main window as the owner; a null doc is allowed because
        // line 323 guards it.
        return this.ShowSemiModal(doc, RhinoEtoApp.MainWindow);
    }
}
