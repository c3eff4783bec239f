// Stand-in for RhinoCommon's Rhino.RhinoApp: the command line (standard output and input), the command runner, the idle event and the licence answers.
using System;
using System.Globalization;
using Rhino.Input;

namespace Rhino
{
    public static class RhinoApp
    {
        // ---- events the code subscribes to; the host raises them ----
        public static event EventHandler Idle;
        public static event EventHandler EscapeKeyPressed;

        /// <summary>Raises Idle once, as Rhino does when it has nothing to do (the host calls this).</summary>
        public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);
        public static void RaiseEscapeKeyPressed() => EscapeKeyPressed?.Invoke(null, EventArgs.Empty);

        // ---- licence: always the evaluation version here ----
        public static bool IsLicenseValidated => false;
        public static bool IsCloudZooNode => false;
        public static Installation InstallationType => Installation.Evaluation;

        // ---- command line output ----
        static readonly object s_lock = new object();

        public static void WriteLine(string message)
        {
            lock (s_lock) { Console.Out.WriteLine(message); Console.Out.Flush(); }
        }
        public static void WriteLine(string format, object arg0) => WriteLine(Format(format, arg0));

        static string Format(string format, params object[] args)
        {
            try { return string.Format(CultureInfo.CurrentCulture, format ?? string.Empty, args); }
            catch (FormatException) { return format; }
        }

        // ---- prompt ----
        public static void SetCommandPrompt(string prompt) { }
        public static void SetCommandPromptMessage(string prompt) { }

        // ---- window and message loop: nothing to do headless ----
        public static void Wait() { }
        public static void SetFocusToMainWindow() { }
        public static bool InFullScreen() => false;

        /// <summary>Types text on the command line: it becomes input for the running command's next Get call.</summary>
        public static void SendKeystrokes(string characters, bool appendReturn)
        {
            CommandLineInput.Type(characters ?? string.Empty, appendReturn);
        }

        // ---- running commands ----

        public static bool RunScript(string script, bool echo) => CommandLineInput.RunScript(script, echo);
    }
}
