// Stand-in for GH_IO's GH_IO.Serialization.GH_IReader: only the members this project calls.
using System;

namespace GH_IO.Serialization
{
    public interface GH_IReader
    {
        bool TryGetInt32(string item_name, ref int value);
        bool TryGetDouble(string item_name, int item_index, ref double value);
        bool TryGetBoolean(string item_name, ref bool value);
        bool TryGetString(string item_name, ref string value);
        bool TryGetGuid(string item_name, ref Guid value);
        bool TryGetGuid(string item_name, int item_index, ref Guid value);
    }
}
