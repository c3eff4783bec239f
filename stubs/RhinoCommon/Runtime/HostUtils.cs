// Stand-in for RhinoCommon's Rhino.Runtime.HostUtils: what the host runs on (never macOS, never dark mode) and exception reports.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Runtime
{
    public static class HostUtils
    {
        public static bool RunningOnOSX => false;
        public static bool RunningOnWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        public static bool RunningInDarkMode => false;

        /// <summary>Writes the exception to the command line (standard output).</summary>
        public static void ExceptionReport(Exception ex)
        {
            if (ex == null) return;
            RhinoApp.WriteLine(ex.GetType().Name + ": " + ex.Message);
        }
    }
}
