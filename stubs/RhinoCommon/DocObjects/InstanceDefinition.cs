// Stand-in for RhinoCommon's Rhino.DocObjects.InstanceDefinition: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects
{
    /// <summary>A block definition: its pieces are objects kept apart from the object table.</summary>
    public class InstanceDefinition
    {
        internal RhinoDoc m_doc;
        internal readonly List<RhinoObject> m_objects = new List<RhinoObject>();

        internal InstanceDefinition() { }

        public string Name { get; internal set; } = "";
        public Guid Id { get; internal set; }
        public int Index { get; internal set; } = -1;
        public bool IsDeleted { get; internal set; }

        public RhinoObject[] GetObjects() => m_objects.ToArray();

        /// <summary>The instances of this definition in the document (wheretoLook is not used here).</summary>
        public InstanceObject[] GetReferences(int wheretoLook)
        {
            if (m_doc == null) return new InstanceObject[0];
            return m_doc.Objects.OfType<InstanceObject>().Where(o => ReferenceEquals(o.InstanceDefinition, this)).ToArray();
        }
    }
}
