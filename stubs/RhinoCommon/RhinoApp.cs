// Stand-in for RhinoCommon's Rhino.RhinoApp: the command line (standard output and input), the command runner, the idle event and the licence answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using Rhino.Commands;
using Rhino.Input;

namespace Rhino
{
    public static class RhinoApp
    {
        // ---- events the code subscribes to; the host raises them ----
        public static event EventHandler Idle;
        public static event EventHandler Initialized;
        public static event EventHandler Closing;
        public static event EventHandler EscapeKeyPressed;
        public static event EventHandler AppSettingsChanged;

        /// <summary>Raises Idle once, as Rhino does when it has nothing to do (the host calls this).</summary>
        public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);
        public static void RaiseInitialized() => Initialized?.Invoke(null, EventArgs.Empty);
        public static void RaiseClosing() => Closing?.Invoke(null, EventArgs.Empty);
        public static void RaiseEscapeKeyPressed() => EscapeKeyPressed?.Invoke(null, EventArgs.Empty);
        public static void RaiseAppSettingsChanged() => AppSettingsChanged?.Invoke(null, EventArgs.Empty);

        // ---- licence: always the evaluation version here ----
        public static bool IsLicenseValidated => false;
        public static bool IsCloudZooNode => false;
        public static Installation InstallationType => Installation.Evaluation;

        // ---- identity ----
        public static string Name => "Rhinoceros";
        public static Version Version => new Version(8, 0, 0, 0);
        public static int ExeVersion => 8;
        public static int ExeServiceRelease => 0;
        public static DateTime BuildDate => new DateTime(2024, 1, 1);
        public static Guid CurrentRhinoId => Guid.Empty;
        public static int LocaleId => ApplicationSettings.AppearanceSettings.LanguageIdentifier;
        public static int CurrentLanguageId => ApplicationSettings.AppearanceSettings.LanguageIdentifier;
        public static bool IsRunningHeadless => true;
        public static bool IsClosing => false;
        public static bool IsExiting => false;

        // ---- command line output ----
        static readonly object s_lock = new object();

        public static void Write(string message)
        {
            lock (s_lock) { Console.Out.Write(message); Console.Out.Flush(); }
        }
        public static void Write(string format, object arg0) => Write(Format(format, arg0));
        public static void Write(string format, object arg0, object arg1) => Write(Format(format, arg0, arg1));
        public static void Write(string format, object arg0, object arg1, object arg2) => Write(Format(format, arg0, arg1, arg2));

        public static void WriteLine() => WriteLine(string.Empty);
        public static void WriteLine(string message)
        {
            lock (s_lock) { Console.Out.WriteLine(message); Console.Out.Flush(); }
        }
        public static void WriteLine(string format, object arg0) => WriteLine(Format(format, arg0));
        public static void WriteLine(string format, object arg0, object arg1) => WriteLine(Format(format, arg0, arg1));
        public static void WriteLine(string format, object arg0, object arg1, object arg2) => WriteLine(Format(format, arg0, arg1, arg2));
        public static void WriteLine(string format, params object[] args) => WriteLine(Format(format, args));

        static string Format(string format, params object[] args)
        {
            try { return string.Format(CultureInfo.CurrentCulture, format ?? string.Empty, args); }
            catch (FormatException) { return format; }
        }

        // ---- prompt ----
        public static string CommandPrompt { get; set; } = string.Empty;
        public static string CommandPromptMessage { get; private set; } = string.Empty;
        public static string CommandLineOut => string.Empty;
        public static void SetCommandPrompt(string prompt) => CommandPrompt = prompt ?? string.Empty;
        public static void SetCommandPrompt(string prompt, string promptDefault)
            => CommandPrompt = string.IsNullOrEmpty(promptDefault) ? (prompt ?? string.Empty) : (prompt + " <" + promptDefault + ">");
        public static void SetCommandPromptMessage(string prompt) => CommandPromptMessage = prompt ?? string.Empty;
        public static void ClearCommandHistoryWindow() { }

        // ---- window and message loop: nothing to do headless ----
        public static void Wait() { }
        public static void SetFocusToMainWindow() { }
        public static void SetFocusToMainWindow(RhinoDoc doc) { }
        public static bool InFullScreen() => false;
        public static IntPtr MainWindowHandle() => IntPtr.Zero;
        public static void Exit() => RaiseClosing();
        public static void InvokeOnUiThread(Delegate method, params object[] args) => method?.DynamicInvoke(args);
        public static bool InvokeRequired => false;

        /// <summary>Types text on the command line: it becomes input for the running command's next Get call.</summary>
        public static void SendKeystrokes(string characters, bool appendReturn)
        {
            CommandLineInput.Type(characters ?? string.Empty, appendReturn);
        }

        // ---- running commands ----

        public static bool RunScript(string script, bool echo) => RunScript(script, null, echo);

        public static bool RunScript(uint documentSerialNumber, string script, bool echo) => RunScript(script, null, echo);

        public static bool RunScript(string script, string mruDisplayString, bool echo)
            => CommandLineInput.RunScript(script, echo);

        public static Result ExecuteCommand(RhinoDoc document, string commandName)
            => CommandLineInput.RunOne(document, commandName, false);
    }
}
