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

        public static event EventHandler<ExceptionReportEventArgs> OnExceptionReport;

        /// <summary>Writes the exception to the command line (standard output) and tells subscribers.</summary>
        public static void ExceptionReport(Exception ex) => ExceptionReport(null, ex);

        public static void ExceptionReport(string source, Exception ex)
        {
            if (ex == null) return;
            RhinoApp.WriteLine((string.IsNullOrEmpty(source) ? "" : source + ": ") + ex.GetType().Name + ": " + ex.Message);
            OnExceptionReport?.Invoke(null, new ExceptionReportEventArgs(source, ex));
        }
    }

    public class ExceptionReportEventArgs : EventArgs
    {
        public ExceptionReportEventArgs(string source, Exception ex) { Source = source; Exception = ex; }
        public string Source { get; }
        public Exception Exception { get; }
    }
}
