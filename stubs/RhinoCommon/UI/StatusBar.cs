// Stand-in for RhinoCommon's Rhino.UI.StatusBar and Toolbar: the headless host has no status bar, so its calls do nothing.
namespace Rhino.UI
{
    public static class StatusBar
    {
        public static int ShowProgressMeter(int lowerLimit, int upperLimit, string label, bool embedLabel, bool showPercentComplete) => 1;
        public static int UpdateProgressMeter(string label, int position, bool absolute) => 1;
        public static void HideProgressMeter() { }
        public static void SetMessagePane(string message) { }
        public static void ClearMessagePane() { }
    }

    public static class Toolbar
    {
        /// <summary>Size of toolbar button images (Rhino's default, 24 x 24).</summary>
        public static System.Drawing.Size BitmapSize => new System.Drawing.Size(24, 24);
    }
}
