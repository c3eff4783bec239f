// Stand-in for GH_IO's GH_IO.Serialization.GH_IWriter: only the members this project calls.
using System;

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        void SetInt32(string item_name, int item_value);
        void SetDouble(string item_name, int item_index, double item_value);
        void SetBoolean(string item_name, bool item_value);
        void SetString(string item_name, string item_value);
        void SetGuid(string item_name, Guid item_value);
        void SetGuid(string item_name, int item_index, Guid item_value);
    }
}
