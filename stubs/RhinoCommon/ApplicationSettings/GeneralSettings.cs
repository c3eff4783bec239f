// Stand-in for RhinoCommon's Rhino.ApplicationSettings GeneralSettings and ModelAidSettings: plain in-memory values.
// StartupCommands reads and writes Options/General/StartupCommands of PersistentSettings.RhinoAppSettings.
namespace Rhino.ApplicationSettings
{
    public static class GeneralSettings
    {
        static PersistentSettings General => PersistentSettings.RhinoAppSettings.AddChild("Options").AddChild("General");

        public static string StartupCommands
        {
            get => General.GetString("StartupCommands", string.Empty);
            set => General.SetString("StartupCommands", value ?? string.Empty);
        }
        public static int MaximumPopupMenuLines { get; set; } = 20;
        public static int MinimumUndoSteps { get; set; } = 2;
        public static int MaximumUndoMemoryMb { get; set; } = 256;
        public static int NewObjectIsoparmCount { get; set; } = 1;
        public static bool UseExtrusions { get; set; } = true;
        public static bool EnableContextMenu { get; set; } = true;
    }

    public static class ModelAidSettings
    {
        public static bool GridSnap { get; set; }
        public static bool Ortho { get; set; }
        public static bool Planar { get; set; }
        public static bool Osnap { get; set; }
        public static bool ProjectSnapToCPlane { get; set; }
        public static bool SnappyGumballEnabled { get; set; }
        public static bool UseHorizontalDialog { get; set; }
        public static double OrthoAngle { get; set; } = 90.0;
    }
}
