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
        public static Color ViewportBackgroundColor { get; set; } = Color.FromArgb(190, 190, 190);
    }
}
