// Stand-in for RhinoCommon's Rhino.Input.Custom.GetBaseClass: prompt, options and results shared by every Get;
// input is read from the headless command line (see Rhino.Input.CommandLineInput).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Commands;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
    public class GetBaseClass : IDisposable
    {
        readonly List<CommandLineOption> m_options = new List<CommandLineOption>();
        string m_prompt = string.Empty;
        string m_promptDefault;

        bool m_acceptNothing, m_acceptNumber, m_acceptPoint, m_acceptString, m_acceptUndo;

        GetResult m_result = GetResult.NoResult;
        CommandLineOption m_option;
        double m_number = RhinoMath.UnsetValue;
        Point3d m_point = Point3d.Unset;
        string m_string;

        /// <summary>
        /// Dispose does nothing in this stub, unlike RhinoCommon, where it releases the native
        /// getter object behind the instance.
        /// </summary>
        public void Dispose() { }

        // ---- prompt ----
        public void SetCommandPrompt(string prompt) => m_prompt = prompt ?? string.Empty;
        public void SetCommandPromptDefault(string defaultValue) => m_promptDefault = defaultValue;

        // ---- what may be typed ----
        public void AcceptNothing(bool enable) => m_acceptNothing = enable;
        /// <summary>
        /// The acceptZero argument is ignored in this stub, so zero is read like any other number,
        /// unlike RhinoCommon, where it decides whether zero is accepted.
        /// </summary>
        public void AcceptNumber(bool enable, bool acceptZero) => m_acceptNumber = enable;
        public void AcceptNumber(bool enable) => m_acceptNumber = enable;
        public void AcceptPoint(bool enable) => m_acceptPoint = enable;
        public void AcceptString(bool enable) => m_acceptString = enable;
        /// <summary>
        /// This stub ignores the flag entirely, unlike RhinoCommon, where it lets Enter finish a
        /// selection.
        /// </summary>
        public void AcceptEnterWhenDone(bool enable) { }

        internal bool AcceptsNothing => m_acceptNothing;
        internal bool AcceptsNumber => m_acceptNumber;
        internal bool AcceptsPoint => m_acceptPoint;
        internal bool AcceptsString => m_acceptString;

        // ---- options ----
        CommandLineOption NewOption(string englishName, string localName)
        {
            var o = new CommandLineOption(m_options.Count + 1, englishName, localName);
            m_options.Add(o);
            return o;
        }

        public int AddOption(string englishOption) => NewOption(englishOption, null).Index;
        public int AddOption(string englishOption, string englishOptionValue)
        {
            var o = NewOption(englishOption, null);
            if (englishOptionValue != null) { o.OptionKind = CommandLineOption.Kind.Value; o.StringOptionValue = englishOptionValue; }
            return o.Index;
        }

        public int AddOptionToggle(string englishName, ref OptionToggle toggleValue)
        {
            var o = NewOption(englishName, null);
            o.OptionKind = CommandLineOption.Kind.Toggle;
            o.Toggle = toggleValue;
            return o.Index;
        }

        public int AddOptionDouble(string englishName, ref OptionDouble numberValue)
        {
            var o = NewOption(englishName, null);
            o.OptionKind = CommandLineOption.Kind.Double;
            o.Double = numberValue;
            return o.Index;
        }

        public int AddOptionInteger(string englishName, ref OptionInteger intValue)
        {
            var o = NewOption(englishName, null);
            o.OptionKind = CommandLineOption.Kind.Integer;
            o.Integer = intValue;
            return o.Index;
        }

        public int AddOptionList(string englishOptionName, IEnumerable<string> listValues, int listCurrentIndex)
        {
            var o = NewOption(englishOptionName, null);
            o.OptionKind = CommandLineOption.Kind.List;
            o.ListValues = listValues?.ToArray() ?? new string[0];
            o.CurrentListOptionIndex = listCurrentIndex;
            return o.Index;
        }

        public void ClearCommandOptions() => m_options.Clear();

        // ---- results ----
        public Result CommandResult()
        {
            switch (m_result)
            {
                case GetResult.Cancel: case GetResult.NoResult: case GetResult.ExitRhino: return Commands.Result.Cancel;
                case GetResult.Nothing: return Commands.Result.Nothing;
                default: return Commands.Result.Success;
            }
        }
        public CommandLineOption Option() => m_option;
        public int OptionIndex() => m_option?.Index ?? -1;
        public double Number() => m_number;
        public Point3d Point() => m_point;
        public string StringResult() => m_string;
        /// <summary>
        /// This stub always gives the document's active view, unlike RhinoCommon, which gives the
        /// view where the point was picked.
        /// </summary>
        public Display.RhinoView View() => RhinoDoc.ActiveDoc?.Views?.ActiveView;
        /// <summary>
        /// This stub always gives an empty point, unlike RhinoCommon, which gives the screen
        /// location of the pick.
        /// </summary>
        public System.Drawing.Point Point2d() => System.Drawing.Point.Empty;

        // ---- defaults: Enter answers the default when one is set ----
        double? m_defaultNumber;
        Point3d? m_defaultPoint;
        string m_defaultString;
        public void SetDefaultNumber(double defaultNumber)
        {
            m_defaultNumber = defaultNumber;
            SetCommandPromptDefault(defaultNumber.ToString(CultureInfo.InvariantCulture));
        }
        public void SetDefaultInteger(int defaultValue) => SetDefaultNumber(defaultValue);
        public void SetDefaultString(string defaultValue)
        {
            m_defaultString = defaultValue;
            SetCommandPromptDefault(defaultValue);
        }

        // ---- setting results (derived classes) ----
        internal GetResult SetResult(GetResult result)
        {
            m_result = result;
            return result;
        }
        internal void ClearResults()
        {
            m_result = GetResult.NoResult;
            m_option = null;
            m_number = RhinoMath.UnsetValue;
            m_point = Point3d.Unset;
            m_string = null;
        }
        internal GetResult SetNumber(double value) { m_number = value; return SetResult(GetResult.Number); }
        internal GetResult SetPoint(Point3d value) { m_point = value; return SetResult(GetResult.Point); }
        internal GetResult SetString(string value) { m_string = value; return SetResult(GetResult.String); }

        // ---- reading the command line ----

        internal string PromptLine()
        {
            var sb = new System.Text.StringBuilder(m_prompt);
            if (!string.IsNullOrEmpty(m_promptDefault)) sb.Append(" <").Append(m_promptDefault).Append(">");
            if (m_options.Count > 0) sb.Append(" ( ").Append(string.Join(" ", m_options.Select(o => o.Display()))).Append(" )");
            sb.Append(":");
            return sb.ToString();
        }

        /// <summary>
        /// Reads typed words until one is understood: Cancel/Escape or the end of input gives Cancel, an empty word
        /// (Enter) gives OnEnter(), an option name gives Option, anything else goes to TryValue.
        /// </summary>
        internal GetResult ReadInput()
        {
            ClearResults();
            while (true)
            {
                string word = CommandLineInput.Next(PromptLine());
                if (word == null) return SetResult(GetResult.Cancel);
                if (CommandLineInput.IsCancel(word))
                {
                    RhinoApp.RaiseEscapeKeyPressed();
                    return SetResult(GetResult.Cancel);
                }
                if (CommandLineInput.IsEnter(word)) return SetResult(OnEnter());
                // This stub has no AcceptUndo method and never sets m_acceptUndo, so a typed Undo
                // is not recognised here and falls through to options and values, unlike
                // RhinoCommon, where AcceptUndo lets Undo end the get.
                if (m_acceptUndo && string.Equals(CommandLineInput.StripPrefixes(word, out _), "Undo", StringComparison.OrdinalIgnoreCase))
                    return SetResult(GetResult.Undo);
                if (TryOption(word, out var optionResult)) return SetResult(optionResult);
                if (TryValue(word, out var valueResult)) return valueResult;
                RhinoApp.WriteLine("Unknown command option or value: " + word);
            }
        }

        /// <summary>What Enter gives: Nothing when accepted, otherwise Cancel. Getters with defaults answer the default.</summary>
        internal virtual GetResult OnEnter()
        {
            if (m_defaultPoint.HasValue) { m_point = m_defaultPoint.Value; return GetResult.Point; }
            if (m_defaultNumber.HasValue) { m_number = m_defaultNumber.Value; return GetResult.Number; }
            if (m_defaultString != null) { m_string = m_defaultString; return GetResult.String; }
            return m_acceptNothing ? GetResult.Nothing : GetResult.Cancel;
        }

        /// <summary>Reads a typed value that is not an option.</summary>
        internal virtual bool TryValue(string word, out GetResult result)
        {
            result = GetResult.NoResult;
            if (m_acceptPoint && CommandLineInput.TryParsePoint(word, out var pt)) { result = SetPoint(pt); return true; }
            if (m_acceptNumber && CommandLineInput.TryParseNumber(word, out var d)) { result = SetNumber(d); return true; }
            if (m_acceptString) { result = SetString(word); return true; }
            return false;
        }

        internal CommandLineOption FindOption(string name)
        {
            if (string.IsNullOrEmpty(name) || m_options.Count == 0) return null;
            var exact = m_options.FirstOrDefault(o => string.Equals(o.EnglishName, name, StringComparison.OrdinalIgnoreCase)
                                                   || string.Equals(o.LocalName, name, StringComparison.OrdinalIgnoreCase));
            if (exact != null) return exact;
            var starts = m_options.Where(o => o.EnglishName.StartsWith(name, StringComparison.OrdinalIgnoreCase)).ToList();
            return starts.Count == 1 ? starts[0] : null;
        }

        /// <summary>An option typed as "Name" or "Name=Value" (leading '_' allowed): its value is set and Option is the result.</summary>
        internal bool TryOption(string word, out GetResult result)
        {
            result = GetResult.NoResult;
            string text = CommandLineInput.StripPrefixes(word, out _);
            string value = null;
            int eq = text.IndexOf('=');
            if (eq > 0) { value = text.Substring(eq + 1); text = text.Substring(0, eq); }
            var o = FindOption(text);
            if (o == null) return false;

            switch (o.OptionKind)
            {
                case CommandLineOption.Kind.Toggle:
                    if (value == null) o.Toggle.CurrentValue = !o.Toggle.CurrentValue;
                    else if (TryToggle(o.Toggle, value, out bool b)) o.Toggle.CurrentValue = b;
                    else RhinoApp.WriteLine("Unknown value for " + o.EnglishName + ": " + value);
                    break;
                case CommandLineOption.Kind.Double:
                    {
                        string w = value ?? CommandLineInput.Next(o.EnglishName + " <" + o.Double.CurrentValue.ToString(CultureInfo.InvariantCulture) + ">:");
                        if (w == null || CommandLineInput.IsCancel(w)) { result = GetResult.Cancel; return true; }
                        if (!CommandLineInput.IsEnter(w))
                        {
                            if (CommandLineInput.TryParseNumber(w, out double d) && o.Double.Accepts(d)) o.Double.CurrentValue = d;
                            else RhinoApp.WriteLine("Invalid value for " + o.EnglishName + ": " + w);
                        }
                        break;
                    }
                case CommandLineOption.Kind.Integer:
                    {
                        string w = value ?? CommandLineInput.Next(o.EnglishName + " <" + o.Integer.CurrentValue.ToString(CultureInfo.InvariantCulture) + ">:");
                        if (w == null || CommandLineInput.IsCancel(w)) { result = GetResult.Cancel; return true; }
                        if (!CommandLineInput.IsEnter(w))
                        {
                            if (int.TryParse(w, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) && o.Integer.Accepts(n)) o.Integer.CurrentValue = n;
                            else RhinoApp.WriteLine("Invalid value for " + o.EnglishName + ": " + w);
                        }
                        break;
                    }
                case CommandLineOption.Kind.List:
                    {
                        string w = value ?? CommandLineInput.Next(o.EnglishName + " <" + (o.ListValue ?? "") + "> ( " + string.Join(" ", o.ListValues) + " ):");
                        if (w == null || CommandLineInput.IsCancel(w)) { result = GetResult.Cancel; return true; }
                        if (!CommandLineInput.IsEnter(w))
                        {
                            int i = FindListItem(o.ListValues, CommandLineInput.StripPrefixes(w, out _));
                            if (i >= 0) o.CurrentListOptionIndex = i;
                            else RhinoApp.WriteLine("Unknown value for " + o.EnglishName + ": " + w);
                        }
                        break;
                    }
                case CommandLineOption.Kind.Value:
                    if (value != null) o.StringOptionValue = value;
                    break;
                case CommandLineOption.Kind.Color:
                    break;
            }
            m_option = o;
            result = GetResult.Option;
            return true;
        }

        static bool TryToggle(OptionToggle t, string value, out bool b)
        {
            string v = CommandLineInput.StripPrefixes(value, out _);
            b = false;
            if (string.Equals(v, t.OnValue, StringComparison.OrdinalIgnoreCase)) { b = true; return true; }
            if (string.Equals(v, t.OffValue, StringComparison.OrdinalIgnoreCase)) { b = false; return true; }
            switch (v.ToLowerInvariant())
            {
                case "yes": case "true": case "on": case "1": b = true; return true;
                case "no": case "false": case "off": case "0": b = false; return true;
            }
            return false;
        }

        static int FindListItem(string[] items, string value)
        {
            for (int i = 0; i < items.Length; i++)
                if (string.Equals(items[i], value, StringComparison.OrdinalIgnoreCase)) return i;
            var starts = Enumerable.Range(0, items.Length).Where(i => items[i].StartsWith(value, StringComparison.OrdinalIgnoreCase)).ToList();
            if (starts.Count == 1) return starts[0];
            if (int.TryParse(value, out int n) && n >= 0 && n < items.Length) return n;
            return -1;
        }
    }
}
