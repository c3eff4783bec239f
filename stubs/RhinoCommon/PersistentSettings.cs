// Stand-in for RhinoCommon's Rhino.PersistentSettings: a tree of named values kept in memory for the session.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Rhino
{
    public class PersistentSettings
    {
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, PersistentSettings> m_children = new Dictionary<string, PersistentSettings>(StringComparer.OrdinalIgnoreCase);

        public PersistentSettings() { }

        static PersistentSettings s_app;

        /// <summary>Rhino's own settings; holds Options/General with StartupCommands (empty until set).</summary>
        public static PersistentSettings RhinoAppSettings
        {
            get
            {
                if (s_app == null)
                {
                    s_app = new PersistentSettings();
                    // In this stub the settings start with only this one empty value, unlike
                    // Rhino, where this tree holds the application's stored settings.
                    s_app.AddChild("Options").AddChild("General").SetString("StartupCommands", string.Empty);
                }
                return s_app;
            }
        }

        public PersistentSettings AddChild(string key)
        {
            if (!m_children.TryGetValue(key, out var child))
                m_children[key] = child = new PersistentSettings();
            return child;
        }

        public PersistentSettings GetChild(string key)
        {
            if (m_children.TryGetValue(key, out var child)) return child;
            throw new KeyNotFoundException(key);
        }

        public bool TryGetChild(string key, out PersistentSettings value)
            => m_children.TryGetValue(key ?? string.Empty, out value);

        // ---- typed values ----
        bool TryGet<T>(string key, Func<object, T> convert, out T value)
        {
            value = default(T);
            if (key == null || !m_values.TryGetValue(key, out var o)) return false;
            try { value = convert(o); return true; }
            catch (Exception) { return false; }
        }

        static string ToStr(object o) => o is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : o?.ToString();
        static bool ToBool(object o) => o is bool b ? b : bool.Parse(ToStr(o));
        static int ToInt(object o) => o is int i ? i : Convert.ToInt32(o is string s ? int.Parse(s, CultureInfo.InvariantCulture) : o, CultureInfo.InvariantCulture);
        static double ToDouble(object o) => o is double d ? d : (o is string s ? double.Parse(s, CultureInfo.InvariantCulture) : Convert.ToDouble(o, CultureInfo.InvariantCulture));

        public string GetString(string key) => TryGetString(key, out var v) ? v : throw new KeyNotFoundException(key);
        public string GetString(string key, string defaultValue) => TryGetString(key, out var v) ? v : defaultValue;
        public bool TryGetString(string key, out string value) => TryGet(key, ToStr, out value);
        public void SetString(string key, string value) => m_values[key] = value;

        public bool GetBool(string key, bool defaultValue) => TryGetBool(key, out var v) ? v : defaultValue;
        public bool TryGetBool(string key, out bool value) => TryGet(key, ToBool, out value);
        public void SetBool(string key, bool value) => m_values[key] = value;

        public int GetInteger(string key, int defaultValue) => TryGetInteger(key, out var v) ? v : defaultValue;
        public bool TryGetInteger(string key, out int value) => TryGet(key, ToInt, out value);
        public void SetInteger(string key, int value) => m_values[key] = value;

        public double GetDouble(string key, double defaultValue) => TryGetDouble(key, out var v) ? v : defaultValue;
        public bool TryGetDouble(string key, out double value) => TryGet(key, ToDouble, out value);
        public void SetDouble(string key, double value) => m_values[key] = value;
    }
}
