// Stand-in for GH_IO's chunk: a set of values kept in memory, written through GH_IWriter and read back through GH_IReader.
using System;
using System.Collections.Generic;

namespace GH_IO.Serialization
{
    public class GH_Chunk : GH_IWriter, GH_IReader
    {
        // Values are keyed by name and index; an item set without an index has index -1.
        private readonly Dictionary<(string, int), object> _items = new Dictionary<(string, int), object>();

        private static (string, int) Key(string name, int index) => ((name ?? string.Empty).ToLowerInvariant(), index);

        private void Set(string name, int index, object value) => _items[Key(name, index)] = value;

        private bool TryGet<T>(string name, int index, ref T value)
        {
            if (_items.TryGetValue(Key(name, index), out object stored) && stored is T typed)
            {
                value = typed;
                return true;
            }

            return false;
        }

        public void SetInt32(string item_name, int item_value) => Set(item_name, -1, item_value);
        public void SetDouble(string item_name, int item_index, double item_value) => Set(item_name, item_index, item_value);
        public void SetBoolean(string item_name, bool item_value) => Set(item_name, -1, item_value);
        public void SetString(string item_name, string item_value) => Set(item_name, -1, item_value);
        public void SetGuid(string item_name, Guid item_value) => Set(item_name, -1, item_value);
        public void SetGuid(string item_name, int item_index, Guid item_value) => Set(item_name, item_index, item_value);

        public bool TryGetInt32(string item_name, ref int value) => TryGet(item_name, -1, ref value);
        public bool TryGetDouble(string item_name, int item_index, ref double value) => TryGet(item_name, item_index, ref value);
        public bool TryGetBoolean(string item_name, ref bool value) => TryGet(item_name, -1, ref value);
        public bool TryGetString(string item_name, ref string value) => TryGet(item_name, -1, ref value);
        public bool TryGetGuid(string item_name, ref Guid value) => TryGet(item_name, -1, ref value);
        public bool TryGetGuid(string item_name, int item_index, ref Guid value) => TryGet(item_name, item_index, ref value);
    }
}
