using System.Reflection;
using Rhino.ApplicationSettings;
using Rhino.Input;
using ZensaVan.Localization;
using ZensaVan.RhinoCommonLib;

// The stand-in keeps one document, one command line and one language for the whole process.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZensaVan.Tests
{
    /// <summary>Shared steps of the tests: typed input, captured command-line output, the current language.</summary>
    internal static class Kit
    {
        /// <summary>What the next Get calls read, one answer a line.</summary>
        public static void Type(params string[] a_lines)
        {
            CommandLineInput.Input = new StringReader(string.Join("\n", a_lines) + "\n");
        }

        /// <summary>Runs the action and returns what it wrote to the command line.</summary>
        public static string Output(Action v_action)
        {
            var v_old = Console.Out;
            var v_writer = new StringWriter();
            Console.SetOut(v_writer);
            try { v_action(); }
            finally { Console.SetOut(v_old); }
            return v_writer.ToString();
        }

        /// <summary>Runs the action with Rhino's language set to the tag, then puts en-US back.</summary>
        public static void InLanguage(string s_tag, Action v_action)
        {
            Localizer.SetCurrentLanguage(s_tag);
            try { v_action(); }
            finally { AppearanceSettings.LanguageIdentifier = Localizer.GetLanguageID(Lang.en_US); }
        }

        /// <summary>
        /// RCL's one shared localizer keeps the culture of its first lookup (Rhino changes language only on a restart);
        /// forgetting it lets a test see the text of the language it set.
        /// </summary>
        public static void ForgetRclCulture()
        {
            var v_localizer = typeof(RCL).GetField("L", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            typeof(Localizer).GetField("_culture", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(v_localizer, null);
        }
    }
}
