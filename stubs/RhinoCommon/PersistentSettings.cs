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
                    s_app.AddChild("Options").AddChild("General").SetString("StartupCommands", string.Empty);
                }
                return s_app;
            }
        }

        public static PersistentSettings FromPlugInId(Guid pluginId) => PlugIns.PlugIn.Find(pluginId)?.Settings;

        public ICollection<string> Keys => m_values.Keys.ToList();
        public ICollection<string> ChildKeys => m_children.Keys.ToList();

        public bool ContainsKey(string key) => key != null && m_values.ContainsKey(key);
        public bool ContainsChild(string key) => key != null && m_children.ContainsKey(key);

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

        public void DeleteChild(string key) => m_children.Remove(key);
        public void DeleteItem(string key) => m_values.Remove(key);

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
        static int ToInt(object o) => o is int i ? i : Convert.ToInt32(o is string s ? (object)int.Parse(s, CultureInfo.InvariantCulture) : o, CultureInfo.InvariantCulture);
        static double ToDouble(object o) => o is double d ? d : (o is string s ? double.Parse(s, CultureInfo.InvariantCulture) : Convert.ToDouble(o, CultureInfo.InvariantCulture));

        public string GetString(string key) => TryGetString(key, out var v) ? v : throw new KeyNotFoundException(key);
        public string GetString(string key, string defaultValue) => TryGetString(key, out var v) ? v : defaultValue;
        public bool TryGetString(string key, out string value) => TryGet(key, ToStr, out value);
        public void SetString(string key, string value) => m_values[key] = value;

        public bool GetBool(string key) => TryGetBool(key, out var v) ? v : throw new KeyNotFoundException(key);
        public bool GetBool(string key, bool defaultValue) => TryGetBool(key, out var v) ? v : defaultValue;
        public bool TryGetBool(string key, out bool value) => TryGet(key, ToBool, out value);
        public void SetBool(string key, bool value) => m_values[key] = value;

        public int GetInteger(string key) => TryGetInteger(key, out var v) ? v : throw new KeyNotFoundException(key);
        public int GetInteger(string key, int defaultValue) => TryGetInteger(key, out var v) ? v : defaultValue;
        public bool TryGetInteger(string key, out int value) => TryGet(key, ToInt, out value);
        public void SetInteger(string key, int value) => m_values[key] = value;

        public double GetDouble(string key) => TryGetDouble(key, out var v) ? v : throw new KeyNotFoundException(key);
        public double GetDouble(string key, double defaultValue) => TryGetDouble(key, out var v) ? v : defaultValue;
        public bool TryGetDouble(string key, out double value) => TryGet(key, ToDouble, out value);
        public void SetDouble(string key, double value) => m_values[key] = value;

        public System.Drawing.Color GetColor(string key, System.Drawing.Color defaultValue)
            => m_values.TryGetValue(key ?? string.Empty, out var o) && o is System.Drawing.Color c ? c : defaultValue;
        public void SetColor(string key, System.Drawing.Color value) => m_values[key] = value;

        public string[] GetStringList(string key, string[] defaultValue)
            => m_values.TryGetValue(key ?? string.Empty, out var o) && o is string[] a ? (string[])a.Clone() : defaultValue;
        public bool TryGetStringList(string key, out string[] value)
        {
            value = null;
            if (key == null || !m_values.TryGetValue(key, out var o) || !(o is string[] a)) return false;
            value = (string[])a.Clone();
            return true;
        }
        public void SetStringList(string key, string[] value) => m_values[key] = value == null ? new string[0] : (string[])value.Clone();
    }
}
