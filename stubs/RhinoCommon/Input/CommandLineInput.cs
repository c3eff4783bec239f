// Stand-in only (no RhinoCommon counterpart): the headless command line. Scripts run through RhinoApp.RunScript
// feed their remaining words to the running command's Get calls; when none are left, a line is read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Rhino.Commands;

namespace Rhino.Input
{
    public static class CommandLineInput
    {
        // One queue of typed words per running script (innermost last); index 0 holds words left from standard input.
        static readonly List<Queue<string>> s_queues = new List<Queue<string>> { new Queue<string>() };

        /// <summary>Where typed lines come from; Console.In unless a host or test sets another reader.</summary>
        public static System.IO.TextReader Input { get; set; }

        /// <summary>When true the prompt is written to standard output before a line is read from the input.</summary>
        public static bool EchoPrompts { get; set; } = true;

        /// <summary>Splits a command line into words as Rhino does: spaces and line breaks end a word, double quotes keep one.</summary>
        public static List<string> Tokenize(string script)
        {
            var words = new List<string>();
            if (script == null) return words;
            var sb = new StringBuilder();
            bool quoted = false, inWord = false;
            foreach (char c in script)
            {
                if (c == '"') { quoted = !quoted; inWord = true; continue; }
                if (!quoted && char.IsWhiteSpace(c))
                {
                    if (inWord) { words.Add(sb.ToString()); sb.Clear(); inWord = false; }
                    continue;
                }
                sb.Append(c);
                inWord = true;
            }
            if (inWord) words.Add(sb.ToString());
            return words;
        }

        /// <summary>Strips Rhino's command-line prefixes: '_' (English name), '-' (scripted), '!' (cancel first), '\'' (transparent).</summary>
        public static string StripPrefixes(string word, out bool scripted)
        {
            scripted = false;
            int i = 0;
            while (i < word.Length && (word[i] == '_' || word[i] == '-' || word[i] == '!' || word[i] == '\'' || word[i] == ' '))
            {
                if (word[i] == '-') scripted = true;
                i++;
            }
            return word.Substring(i);
        }

        internal static bool IsEnter(string word)
        {
            if (word == null) return false;
            string w = StripPrefixes(word, out _);
            return word.Length == 0 || string.Equals(w, "Enter", StringComparison.OrdinalIgnoreCase);
        }

        internal static bool IsCancel(string word)
        {
            if (word == null) return true;
            string w = StripPrefixes(word, out _);
            return string.Equals(w, "Cancel", StringComparison.OrdinalIgnoreCase)
                || string.Equals(w, "Escape", StringComparison.OrdinalIgnoreCase)
                || string.Equals(w, "Esc", StringComparison.OrdinalIgnoreCase)
                || w == "\u001b";
        }

        /// <summary>Adds typed words to the innermost queue (RhinoApp.SendKeystrokes).</summary>
        public static void Type(string characters, bool appendReturn)
        {
            var q = s_queues[s_queues.Count - 1];
            foreach (var w in Tokenize(characters)) q.Enqueue(w);
            if (appendReturn) q.Enqueue(string.Empty);
        }

        /// <summary>The next word from the running script, if any is left there (standard input is not read).</summary>
        internal static bool TryPeekScript(out string word)
        {
            for (int i = s_queues.Count - 1; i >= 0; i--)
            {
                if (s_queues[i].Count > 0) { word = s_queues[i].Peek(); return true; }
                if (i > 0) break; // a nested script does not see words typed for an outer one
            }
            word = null;
            return false;
        }

        internal static string DequeueScript()
        {
            for (int i = s_queues.Count - 1; i >= 0; i--)
            {
                if (s_queues[i].Count > 0) return s_queues[i].Dequeue();
                if (i > 0) break;
            }
            return null;
        }

        /// <summary>
        /// The next typed word: first what the running script still holds, then words left from the last typed line,
        /// then a new line read from the input (an empty line is one empty word, i.e. Enter). Null at the end of input.
        /// </summary>
        internal static string Next(string prompt)
        {
            var top = s_queues[s_queues.Count - 1];
            if (top.Count > 0) return top.Dequeue();
            var console = s_queues[0];
            if (console.Count > 0) return console.Dequeue();

            if (EchoPrompts && !string.IsNullOrEmpty(prompt))
                RhinoApp.WriteLine(prompt);
            string line;
            try { line = (Input ?? Console.In).ReadLine(); }
            catch (Exception) { line = null; }
            if (line == null) return null;
            var words = Tokenize(line);
            if (words.Count == 0) return string.Empty;
            for (int i = 1; i < words.Count; i++) console.Enqueue(words[i]);
            return words[0];
        }

        public static bool TryParseNumber(string word, out double value)
        {
            value = 0;
            if (string.IsNullOrEmpty(word)) return false;
            return double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        public static bool TryParsePoint(string word, out Rhino.Geometry.Point3d point)
        {
            point = Rhino.Geometry.Point3d.Unset;
            if (string.IsNullOrEmpty(word)) return false;
            var parts = word.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var v = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!TryParseNumber(parts[i].Trim(), out v[i])) return false;
            point = new Rhino.Geometry.Point3d(v[0], v[1], v[2]);
            return true;
        }

        // ---- running scripts ----

        internal static bool RunScript(string script, bool echo)
        {
            var words = Tokenize(script);
            var queue = new Queue<string>(words);
            s_queues.Add(queue);
            bool ok = true;
            try
            {
                while (queue.Count > 0)
                {
                    string word = queue.Dequeue();
                    if (IsEnter(word)) continue;
                    string name = StripPrefixes(word, out bool scripted);
                    if (name.Length == 0) continue;
                    // Macro modifiers that only change what is echoed.
                    if (string.Equals(name, "NoEcho", StringComparison.OrdinalIgnoreCase)) { echo = false; continue; }
                    if (string.Equals(name, "Echo", StringComparison.OrdinalIgnoreCase)) { echo = true; continue; }
                    var cmd = Command.Find(name);
                    if (cmd == null)
                    {
                        RhinoApp.WriteLine("Unknown command: " + name + " (the stand-in host does not hold this command)");
                        queue.Clear();
                        ok = false;
                        break;
                    }
                    if (echo) RhinoApp.WriteLine("Command: " + word);
                    var rc = Run(RhinoDoc.ActiveDoc, cmd, scripted ? RunMode.Scripted : RunMode.Interactive);
                    if (rc != Result.Success && rc != Result.Nothing) ok = false;
                }
            }
            finally
            {
                s_queues.Remove(queue);
                if (s_queues.Count == 1) s_queues[0].Clear(); // words left on a typed line do not outlive the command line
            }
            return ok;
        }

        static Result Run(RhinoDoc doc, Command cmd, RunMode mode)
        {
            try { return cmd.Run(doc ?? RhinoDoc.ActiveDoc ?? RhinoDoc.Create(), mode); }
            catch (Exception ex)
            {
                RhinoApp.WriteLine(cmd.EnglishName + ": " + ex.GetType().Name + ": " + ex.Message);
                return Result.Failure;
            }
        }
    }
}
