// Stand-in for RhinoCommon's Rhino.ApplicationSettings.AppearanceSettings: plain in-memory values with Rhino's defaults.
using System.Drawing;

namespace Rhino.ApplicationSettings
{
    public static class AppearanceSettings
    {
        /// <summary>Windows LCID of the interface language; 1033 (en-US) until set.</summary>
        public static int LanguageIdentifier { get; set; } = 1033;
        public static Color FeedbackColor { get; set; } = Color.FromArgb(0, 0, 0);
        public static Color SelectedObjectColor { get; set; } = Color.FromArgb(255, 255, 0);
        public static Color LockedObjectColor { get; set; } = Color.FromArgb(100, 100, 100);
        public static Color ViewportBackgroundColor { get; set; } = Color.FromArgb(190, 190, 190);
        public static Color WorldCoordIconXAxisColor { get; set; } = Color.FromArgb(150, 75, 75);
        public static Color WorldCoordIconYAxisColor { get; set; } = Color.FromArgb(75, 150, 75);
        public static Color WorldCoordIconZAxisColor { get; set; } = Color.FromArgb(75, 75, 150);
        public static Color CrosshairColor { get; set; } = Color.FromArgb(0, 0, 0);
        public static Color DefaultLayerColor { get; set; } = Color.FromArgb(0, 0, 0);
        public static bool ShowCrosshairs { get; set; }
        public static bool ShowFullPathInTitleBar { get; set; } = true;
        public static bool ShowStatusBar { get; set; } = true;
        public static bool ShowOsnapBar { get; set; } = true;
        public static bool ShowSideBar { get; set; }
        public static bool ShowTitleBar { get; set; } = true;
        public static bool MenuVisible { get; set; } = true;
        public static bool UsePaintColors { get; set; }
        public static void RestoreDefaults()
        {
            LanguageIdentifier = 1033;
            FeedbackColor = Color.FromArgb(0, 0, 0);
            SelectedObjectColor = Color.FromArgb(255, 255, 0);
            ViewportBackgroundColor = Color.FromArgb(190, 190, 190);
        }
    }
}
