// Stand-in for RhinoCommon's Rhino.Input.Custom.GetObject: takes the objects selected in RhinoDoc.ActiveDoc that pass
// the geometry filter (none selected gives Cancel); options still come from the words of the running script.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
    public delegate bool GetObjectGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex);

    public class GetObject : GetBaseClass
    {
        readonly List<ObjRef> m_objects = new List<ObjRef>();
        GetObjectGeometryFilter m_customFilter;

        public ObjectType GeometryFilter { get; set; } = ObjectType.AnyObject;
        /// <summary>
        /// Like GroupSelect and the other switches below it, this is only stored and never read in
        /// this stub, so whole objects are always taken and the custom filter always gets
        /// ComponentIndex.Unset, unlike RhinoCommon, where it lets faces or edges be picked.
        /// </summary>
        public bool SubObjectSelect { get; set; } = true;
        public bool GroupSelect { get; set; }
        public bool AlreadySelectedObjectSelect { get; set; }
        public bool DeselectAllBeforePostSelect { get; set; } = true;
        public bool InactiveDetailPickEnabled { get; set; }
        public bool ProxyBrepFromSubD { get; set; } = true;
        public bool ObjectsWerePreselected { get; private set; }
        public int ObjectCount => m_objects.Count;

        /// <summary>
        /// Both pre-select switches have empty bodies in this stub, so objects already selected in
        /// the document are taken whatever is passed, unlike RhinoCommon, where these calls decide
        /// whether preselected objects are accepted.
        /// </summary>
        public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects) { }
        public void DisablePreSelect() { }
        public void SetCustomGeometryFilter(GetObjectGeometryFilter filter) => m_customFilter = filter;

        public virtual bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
            => m_customFilter == null || m_customFilter(rhObject, geometry, componentIndex);

        public ObjRef Object(int index) => index >= 0 && index < m_objects.Count ? m_objects[index] : null;
        public ObjRef[] Objects() => m_objects.ToArray();

        public GetResult Get() => GetMultiple(1, 1);

        public GetResult GetMultiple(int minimumNumber, int maximumNumber)
        {
            ClearResults();
            m_objects.Clear();
            ObjectsWerePreselected = false;

            // Options and Enter still come from the words of the running script.
            if (CommandLineInput.TryPeekScript(out string word))
            {
                if (CommandLineInput.IsCancel(word)) { CommandLineInput.DequeueScript(); return SetResult(GetResult.Cancel); }
                if (CommandLineInput.IsEnter(word))
                {
                    CommandLineInput.DequeueScript();
                    if (AcceptsNothing) return SetResult(GetResult.Nothing);
                }
                else if (FindOptionWord(word))
                {
                    CommandLineInput.DequeueScript();
                    TryOption(word, out var r);
                    return SetResult(r);
                }
            }

            var doc = RhinoDoc.ActiveDoc;
            if (doc == null) return SetResult(GetResult.Cancel);
            var picked = doc.Objects.GetSelectedObjects(false, false).Where(Passes).ToList();
            if (minimumNumber < 1) minimumNumber = 1;
            if (picked.Count < minimumNumber) return SetResult(GetResult.Cancel);
            if (maximumNumber > 0 && picked.Count > maximumNumber) picked = picked.Take(maximumNumber).ToList();
            foreach (var o in picked) m_objects.Add(new ObjRef(o));
            ObjectsWerePreselected = true;
            return SetResult(GetResult.Object);
        }

        bool FindOptionWord(string word)
        {
            string text = CommandLineInput.StripPrefixes(word, out _);
            int eq = text.IndexOf('=');
            if (eq > 0) text = text.Substring(0, eq);
            return FindOption(text) != null;
        }

        bool Passes(RhinoObject obj)
        {
            if (obj == null) return false;
            var geometry = obj.Geometry;
            if (!TypeMatches(obj.ObjectType, geometry, GeometryFilter)) return false;
            return CustomGeometryFilter(obj, geometry, ComponentIndex.Unset);
        }

        static bool TypeMatches(ObjectType type, GeometryBase geometry, ObjectType filter)
        {
            if (filter == ObjectType.None || filter == ObjectType.AnyObject) return true;
            if ((filter & type) != 0) return true;
            // A single-face brep and an extrusion also count as a surface; an extrusion also as a polysurface.
            if (type == ObjectType.Brep && (filter & ObjectType.Surface) != 0 && geometry is Brep b && SingleFace(b)) return true;
            if (type == ObjectType.Extrusion && (filter & (ObjectType.Surface | ObjectType.Brep)) != 0) return true;
            if (type == ObjectType.Brep && (filter & ObjectType.PolysrfFilter) != 0) return true;
            return false;
        }

        static bool SingleFace(Brep b) => b.Faces.Count == 1;
    }
}
