// Stand-in for RhinoCommon's Rhino.ApplicationSettings.CurvatureGraphSettings: plain in-memory values.
using System.Drawing;

namespace Rhino.ApplicationSettings
{
    /// <summary>
    /// These values are plain statics in this stub, while Rhino reads them from its application
    /// settings.
    /// </summary>
    public static class CurvatureGraphSettings
    {
        public static Color CurveHairColor { get; set; } = Color.FromArgb(255, 0, 0);
        public static int HairScale { get; set; } = 100;
        public static int HairDensity { get; set; } = 1;
    }
}
