// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.InstanceDefinitionTable: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public sealed class InstanceDefinitionTable : IEnumerable<InstanceDefinition>
    {
        readonly List<InstanceDefinition> m_defs = new List<InstanceDefinition>();

        internal InstanceDefinitionTable(RhinoDoc doc) { Document = doc; }

        public RhinoDoc Document { get; }

        public InstanceDefinition FindIndex(int index) => index >= 0 && index < m_defs.Count ? m_defs[index] : null;
        public InstanceDefinition FindId(Guid id) => m_defs.FirstOrDefault(d => !d.IsDeleted && d.Id == id);
        public InstanceDefinition Find(string instanceDefinitionName)
            => m_defs.FirstOrDefault(d => !d.IsDeleted && string.Equals(d.Name, instanceDefinitionName, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Adds a definition from copies of the geometry, moved so the base point lands on the origin.
        /// Returns its index, or -1 when the name is taken or there is no geometry.
        /// </summary>
        public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
        {
            if (string.IsNullOrEmpty(name) || Find(name) != null || geometry == null) return -1;
            var pieces = geometry.ToList();
            if (pieces.Count == 0 || pieces.Any(g => g == null)) return -1;
            var attrs = attributes?.ToList() ?? new List<ObjectAttributes>();
            // The description argument is never stored here, unlike RhinoCommon, where it becomes
            // the new definition's Description.
            var idef = new InstanceDefinition { m_doc = Document, Name = name, Id = Guid.NewGuid(), Index = m_defs.Count };
            var move = Transform.Translation(Point3d.Origin - basePoint);
            for (int i = 0; i < pieces.Count; i++)
            {
                var g = pieces[i].Duplicate();
                g.Transform(move);
                var a = (i < attrs.Count && attrs[i] != null ? attrs[i] : Document.CreateDefaultAttributes()).Duplicate();
                a.Mode = ObjectMode.InstanceDefinitionObject;
                idef.m_objects.Add(RhinoObject.Make(Document, g, a, Guid.NewGuid()));
            }
            m_defs.Add(idef);
            Document.Modified = true;
            return idef.Index;
        }

        public int Add(string name, string description, Point3d basePoint, GeometryBase geometry, ObjectAttributes attributes)
            => Add(name, description, basePoint, new[] { geometry }, new[] { attributes });

        public IEnumerator<InstanceDefinition> GetEnumerator() => ((IEnumerable<InstanceDefinition>)m_defs.ToArray()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
