using Eto.Forms;
using Rhino.UI;

namespace galvaVex.UI;

/// <summary>폴더 선택 다이얼로그 공용 헬퍼 — 기본 폴더를 먼저 보여주고 사용자가 다른 폴더로 바꿀 수 있게 한다</summary>
internal static class FolderPicker
{
    /// <returns>선택한 폴더 경로, 취소하면 null</returns>
    public static string Ask(string s_title, string s_start)
    {
        using (SelectFolderDialog dialog = new SelectFolderDialog { Title = s_title })
        {
            // A null or empty start folder leaves the dialog on its default folder.
            if (!string.IsNullOrEmpty(s_start)) dialog.Directory = s_start;
            // Cancel and closing the dialog both return null, not an empty string.
            return dialog.ShowDialog(RhinoEtoApp.MainWindow) == DialogResult.Ok
                ? dialog.Directory
                : null;
        }
    }
}
