/*
 * Caches the mass parts computed for each top-level object, keyed by object id and guarded by a
 * stamp string that the caller supplies. MassResolver.Compute passes the stamp on every lookup. An
 * entry whose stamp differs is thrown away when it is read, so stale entries disappear lazily.
 * Move carries an entry to a new id under a rigid transform by transforming each part. Under any
 * other transform it drops the entry, so the next Compute recalculates it.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using galvaVex.Physics.Model;
namespace galvaVex.Physics.Analysis
{
    public class MassCache
    {
        private readonly Dictionary<Guid, Entry> _parts = new Dictionary<Guid, Entry>();
        private class Entry
        {
            public List<MassPart> Parts;
            public string Stamp;
        }
        public int Count => _parts.Count;
        public void Clear()
        {
            _parts.Clear();
        }
        public void Forget(Guid p_id)
        {
            _parts.Remove(p_id);
        }
        /// <summary>
        /// Returns the stored list itself, not a copy. A stamp mismatch removes the entry and
        /// reports a miss.
        /// </summary>
        public bool TryGet(Guid p_id, string s_stamp, out List<MassPart> v_parts)
        {
            v_parts = null;
            if (!_parts.TryGetValue(p_id, out var v_entry))
            {
                return false;
            }
            if (!string.Equals(v_entry.Stamp, s_stamp, StringComparison.Ordinal))
            {
                _parts.Remove(p_id);
                return false;
            }
            v_parts = v_entry.Parts;
            return true;
        }
        public void Store(Guid p_id, IList<MassPart> v_parts, string s_stamp)
        {
            // Empty ids and null or empty lists are not cached, so objects that produced no parts
            // are recomputed every time.
            if (p_id == Guid.Empty || v_parts == null || v_parts.Count == 0)
            {
                return;
            }
            _parts[p_id] = new Entry
            {
                Parts = new List<MassPart>(v_parts),
                Stamp = s_stamp
            };
        }
        public void Move(Guid p_oldId, Guid p_newId, Transform p_xform)
        {
            if (!_parts.TryGetValue(p_oldId, out var v_entry))
            {
                return;
            }
            _parts.Remove(p_oldId);
            // The old entry is already removed, so a scaling or shearing transform leaves nothing
            // cached under either id.
            if (!IsRigid(p_xform))
            {
                return;
            }
            List<MassPart> v_moved = new List<MassPart>(v_entry.Parts.Count);
            foreach (MassPart v_part in v_entry.Parts)
            {
                MassPart v_transformed = v_part.Transformed(p_xform);
                // Only ids equal to the old one are rewritten; parts from inside a block keep
                // their own inner ObjectId.
                if (v_transformed.InstanceObjectId == p_oldId)
                {
                    v_transformed.InstanceObjectId = p_newId;
                }
                if (v_transformed.ObjectId == p_oldId)
                {
                    v_transformed.ObjectId = p_newId;
                }
                v_moved.Add(v_transformed);
            }
            _parts[p_newId] = new Entry
            {
                Parts = v_moved,
                Stamp = v_entry.Stamp
            };
        }
        private static bool IsRigid(Transform p_xform)
        {
            return p_xform.IsRigid(2.3283064365386963E-10) != TransformRigidType.NotRigid;
        }
    }
}
