// Stand-in for RhinoCommon's Rhino.UI.Dialogs and the ShowMessage enums: a headless host has no user, so each dialog
// answers as if it were dismissed (None / Cancel / false / null); messages are written to the command line.
using System.Collections;
using System.Collections.Generic;

namespace Rhino.UI
{
    public enum ShowMessageResult { None = 0, OK = 1, Cancel = 2, Abort = 3, Retry = 4, Ignore = 5, Yes = 6, No = 7 }
    public enum ShowMessageButton { OK = 0, OKCancel = 1, AbortRetryIgnore = 2, YesNoCancel = 3, YesNo = 4, RetryCancel = 5 }
    public enum ShowMessageIcon { None = 0, Error = 16, Hand = 16, Stop = 16, Question = 32, Exclamation = 48, Warning = 48, Information = 64, Asterisk = 64 }

    public static class Dialogs
    {
        public static ShowMessageResult ShowMessage(string message, string title)
        {
            RhinoApp.WriteLine(string.IsNullOrEmpty(title) ? message : title + ": " + message);
            return ShowMessageResult.None;
        }
        /// <summary>
        /// Buttons and icon are ignored here; in Rhino they choose the dialog's buttons and icon.
        /// </summary>
        public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
            => ShowMessage(message, title);

        public static void ShowTextDialog(string message, string title) => ShowMessage(message, title);

        public static bool ShowEditBox(string title, string message, string defaultText, bool multiline, out string text)
        {
            text = null;
            return false;
        }

        public static object ShowListBox(string title, string message, IList items, object selectedItem) => null;

        public static bool[] ShowCheckListBox(string title, string message, IList items, IList<bool> checkState) => null;

        public static bool ShowColorDialog(ref System.Drawing.Color color) => false;

        public static bool ShowSunDialog(Rhino.Render.Sun sun) => false;

        public static bool ShowSelectLayerDialog(ref int layerIndex, string dialogTitle, bool showNewLayerButton, bool showSetCurrentButton, ref bool initialSetCurrentState)
            => false;

        public static bool ShowSelectMultipleLayersDialog(IEnumerable<int> defaultLayerIndices, string dialogTitle, bool showNewLayerButton, out int[] layerIndices)
        {
            layerIndices = null;
            return false;
        }
    }
}
