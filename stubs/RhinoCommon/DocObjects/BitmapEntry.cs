// Stand-in for RhinoCommon's Rhino.DocObjects.BitmapEntry: a bitmap of the document's bitmap table.

namespace Rhino.DocObjects
{
    public class BitmapEntry
    {
        internal BitmapEntry() { }
        public string FileName { get; internal set; } = "";
        public bool IsReference { get; internal set; }
    }
}
