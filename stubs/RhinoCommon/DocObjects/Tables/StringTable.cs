// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.StringTable: the document's section/entry text store.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public sealed class StringTable
    {
        /// <summary>
        /// Values live only in this dictionary, keyed section\entry; RhinoCommon stores document
        /// strings in the model, so they are saved with the file.
        /// </summary>
        readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

        internal StringTable(RhinoDoc doc) { Document = doc; }

        public RhinoDoc Document { get; }

        static string Key(string section, string entry) => section + "\\" + entry;

        public string GetValue(string key) => key != null && m_values.TryGetValue(key, out var v) ? v : null;
        public string GetValue(string section, string entry) => GetValue(Key(section, entry));

        /// <summary>Stores the value; returns the one it replaced (null when there was none).</summary>
        public string SetString(string section, string entry, string value)
        {
            string key = Key(section, entry);
            string old = GetValue(key);
            if (value == null) m_values.Remove(key); else m_values[key] = value;
            Document.Modified = true;
            return old;
        }

        public void Delete(string section, string entry)
        {
            if (entry == null)
                foreach (var k in m_values.Keys.Where(k => k.StartsWith(section + "\\")).ToArray()) m_values.Remove(k);
            else if (m_values.Remove(Key(section, entry))) Document.Modified = true;
        }
    }
}
