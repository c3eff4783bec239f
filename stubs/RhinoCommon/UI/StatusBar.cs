// Stand-in for RhinoCommon's Rhino.UI.StatusBar and Toolbar: the headless host has no status bar; values are kept in memory.
namespace Rhino.UI
{
    public static class StatusBar
    {
        public static string MessagePane { get; private set; } = string.Empty;
        public static bool ProgressMeterVisible { get; private set; }
        public static int ProgressPosition { get; private set; }

        public static int ShowProgressMeter(int lowerLimit, int upperLimit, string label, bool embedLabel, bool showPercentComplete)
        {
            ProgressMeterVisible = true;
            ProgressPosition = lowerLimit;
            return 1;
        }
        public static int UpdateProgressMeter(string label, int position, bool absolute)
        {
            ProgressPosition = absolute ? position : ProgressPosition + position;
            return 1;
        }
        public static void HideProgressMeter() => ProgressMeterVisible = false;
        public static void SetMessagePane(string message) => MessagePane = message ?? string.Empty;
        public static void ClearMessagePane() => MessagePane = string.Empty;
    }

    public static class Toolbar
    {
        /// <summary>Size of toolbar button images (Rhino's default, 24 x 24).</summary>
        public static System.Drawing.Size BitmapSize => new System.Drawing.Size(24, 24);
    }
}
