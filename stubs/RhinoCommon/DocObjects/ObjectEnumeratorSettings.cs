// Stand-in for RhinoCommon's Rhino.DocObjects.ObjectEnumeratorSettings: the filters the object table applies.
using System;

namespace Rhino.DocObjects
{
    public class ObjectEnumeratorSettings
    {
        public ObjectType ObjectTypeFilter { get; set; } = ObjectType.AnyObject;
        public bool NormalObjects { get; set; } = true;
        public bool LockedObjects { get; set; } = true;
        public bool HiddenObjects { get; set; } = false;
        public bool DeletedObjects { get; set; } = false;
        public bool IdefObjects { get; set; } = false;
        public bool SelectedObjectsFilter { get; set; } = false;
        public bool VisibleFilter { get; set; } = false;
        public string NameFilter { get; set; }
        public int LayerIndexFilter { get; set; } = -1;
        public Type ClassTypeFilter { get; set; }

        internal bool Accepts(RhinoObject o, RhinoDoc doc)
        {
            if (o.IsDeleted && !DeletedObjects) return false;
            if ((o.ObjectType & ObjectTypeFilter) == 0) return false;
            if (o.IsInstanceDefinitionGeometry && !IdefObjects) return false;
            var mode = o.Attributes.Mode;
            bool hidden = mode == ObjectMode.Hidden || !o.Attributes.Visible;
            if (hidden) { if (!HiddenObjects) return false; }
            else if (mode == ObjectMode.Locked) { if (!LockedObjects) return false; }
            else if (!NormalObjects) return false;
            if (SelectedObjectsFilter && o.IsSelected(false) == 0) return false;
            if (VisibleFilter)
            {
                var layer = doc?.Layers.FindIndex(o.Attributes.LayerIndex);
                if (hidden || (layer != null && !layer.IsVisible)) return false;
            }
            if (NameFilter != null && !Like(o.Attributes.Name ?? "", NameFilter)) return false;
            if (LayerIndexFilter >= 0 && o.Attributes.LayerIndex != LayerIndexFilter) return false;
            if (ClassTypeFilter != null && !ClassTypeFilter.IsInstanceOfType(o)) return false;
            return true;
        }

        static bool Like(string s, string pattern)
        {
            string rx = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            return System.Text.RegularExpressions.Regex.IsMatch(s, rx, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
    }
}
