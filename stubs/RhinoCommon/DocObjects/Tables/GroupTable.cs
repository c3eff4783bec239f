// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.GroupTable: only the members this project calls.
// Membership lives in each object's attributes (ObjectAttributes.GetGroupList).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public sealed class GroupTable : IEnumerable<Group>
    {
        readonly List<Group> m_groups = new List<Group>();

        internal GroupTable(RhinoDoc doc) { Document = doc; }

        public RhinoDoc Document { get; }
        public int Count => m_groups.Count;

        public Group FindIndex(int groupIndex) => groupIndex >= 0 && groupIndex < m_groups.Count ? m_groups[groupIndex] : null;
        public Group FindName(string groupName) => m_groups.FirstOrDefault(g => !g.IsDeleted && string.Equals(g.Name, groupName, StringComparison.OrdinalIgnoreCase));

        /// <summary>Adds an empty group with a new unique name ("Group01", "Group02"...); returns its index.</summary>
        public int Add()
        {
            int n = m_groups.Count + 1;
            string name;
            do { name = "Group" + n.ToString("00"); n++; } while (FindName(name) != null);
            return Add(name);
        }

        public int Add(string groupName)
        {
            if (string.IsNullOrEmpty(groupName) || FindName(groupName) != null) return -1;
            var g = new Group { Name = groupName, Index = m_groups.Count };
            m_groups.Add(g);
            Document.Modified = true;
            return g.Index;
        }

        public int Add(IEnumerable<Guid> objectIds)
        {
            int index = Add();
            if (index >= 0 && objectIds != null) AddToGroup(index, objectIds);
            return index;
        }

        public int Add(string groupName, IEnumerable<Guid> objectIds)
        {
            int index = Add(groupName);
            if (index >= 0 && objectIds != null) AddToGroup(index, objectIds);
            return index;
        }

        public bool AddToGroup(int groupIndex, Guid objectId)
        {
            var g = FindIndex(groupIndex);
            var o = Document.Objects.FindId(objectId);
            if (g == null || g.IsDeleted || o == null) return false;
            var groups = o.Attributes.GetGroupList();
            if (groups != null && groups.Contains(groupIndex)) return true;
            var attributes = o.Attributes.Duplicate();
            attributes.AddToGroup(groupIndex);
            return Document.Objects.ModifyAttributes(o, attributes, true);
        }

        public bool AddToGroup(int groupIndex, IEnumerable<Guid> objectIds)
        {
            if (objectIds == null) return false;
            bool ok = true, any = false;
            foreach (Guid id in objectIds) { any = true; ok &= AddToGroup(groupIndex, id); }
            return any && ok;
        }

        /// <summary>The live objects in the group (an empty array when none).</summary>
        public RhinoObject[] GroupMembers(int groupIndex)
            => Document.Objects.Where(o => (o.Attributes.GetGroupList() ?? new int[0]).Contains(groupIndex)).ToArray();

        public int GroupObjectCount(int groupIndex) => GroupMembers(groupIndex).Length;

        /// <summary>Deletes the group; its objects leave it but stay in the document.</summary>
        public bool Delete(int groupIndex)
        {
            var g = FindIndex(groupIndex);
            if (g == null || g.IsDeleted) return false;
            foreach (var o in GroupMembers(groupIndex)) o.Attributes.RemoveFromGroup(groupIndex);
            g.IsDeleted = true;
            Document.Modified = true;
            return true;
        }

        public IEnumerator<Group> GetEnumerator() => ((IEnumerable<Group>)m_groups.ToArray()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
