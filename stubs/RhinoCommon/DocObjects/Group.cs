// Stand-in for RhinoCommon's Rhino.DocObjects.Group: only the members this project calls.

namespace Rhino.DocObjects
{
    public class Group
    {
        internal Group() { }
        public string Name { get; internal set; } = "";
        public int Index { get; internal set; } = -1;
        public bool IsDeleted { get; internal set; }
    }
}
