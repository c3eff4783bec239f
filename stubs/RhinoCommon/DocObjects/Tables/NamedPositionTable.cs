// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.NamedPositionTable: named sets of object ids.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public sealed class NamedPositionTable
    {
        readonly List<KeyValuePair<string, Guid[]>> m_positions = new List<KeyValuePair<string, Guid[]>>();

        internal NamedPositionTable() { }

        public string[] Names => m_positions.Select(p => p.Key).ToArray();

        /// <summary>Saves (or replaces) the named position of the objects; returns an id for it, empty on failure.</summary>
        public Guid Save(string name, IEnumerable<Guid> objectIds)
        {
            if (string.IsNullOrEmpty(name) || objectIds == null) return Guid.Empty;
            m_positions.RemoveAll(p => p.Key == name);
            m_positions.Add(new KeyValuePair<string, Guid[]>(name, objectIds.ToArray()));
            return Guid.NewGuid();
        }
    }
}
