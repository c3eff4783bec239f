// Stand-in for RhinoCommon's Rhino.Collections.ArchivableDictionary: only the members this project calls.
using System;
using System.Collections.Generic;

namespace Rhino.Collections
{
    /// A string-keyed bag of settings (file-writer options are handed over in one).
    [Serializable]
    public class ArchivableDictionary
    {
        readonly Dictionary<string, object> m_items = new Dictionary<string, object>();

        public ArchivableDictionary() { }

        public bool Set(string key, bool value) { m_items[key] = value; return true; }
        public bool Set(string key, int value) { m_items[key] = value; return true; }

        public bool TryGetInteger(string key, out int value)
        {
            value = 0;
            if (!m_items.TryGetValue(key, out object v) || !(v is int i)) return false;
            value = i;
            return true;
        }

        public bool TryGetBool(string key, out bool value)
        {
            value = false;
            if (!m_items.TryGetValue(key, out object v) || !(v is bool b)) return false;
            value = b;
            return true;
        }
    }
}
