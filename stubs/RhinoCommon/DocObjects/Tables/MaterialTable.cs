// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.MaterialTable: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public sealed class MaterialTable : IEnumerable<Material>
    {
        readonly List<Material> m_materials = new List<Material>();

        internal MaterialTable(RhinoDoc doc) { Document = doc; }

        public RhinoDoc Document { get; }
        public int Count => m_materials.Count;

        /// <summary>A copy of the material at the index, or null.</summary>
        public Material this[int index] => index >= 0 && index < m_materials.Count ? m_materials[index].Copy() : null;
        public Material FindIndex(int index) => this[index];

        /// <summary>Adds a default material; returns its index.</summary>
        public int Add() => Add(new Material());

        public int Add(Material material)
        {
            if (material == null) return -1;
            var entry = material.Copy();
            entry.m_doc = Document;
            entry.Index = m_materials.Count;
            entry.IsDeleted = false;
            if (entry.Id == Guid.Empty || m_materials.Any(m => m.Id == entry.Id)) entry.Id = Guid.NewGuid();
            m_materials.Add(entry);
            Document.Modified = true;
            return entry.Index;
        }

        public bool Modify(Material newMaterial, int materialIndex, bool quiet)
        {
            if (newMaterial == null || materialIndex < 0 || materialIndex >= m_materials.Count) return false;
            var old = m_materials[materialIndex];
            var entry = newMaterial.Copy();
            entry.m_doc = Document;
            entry.Index = materialIndex;
            entry.Id = old.Id;
            entry.IsDeleted = old.IsDeleted;
            m_materials[materialIndex] = entry;
            Document.Modified = true;
            return true;
        }

        public IEnumerator<Material> GetEnumerator() => m_materials.Select(m => m.Copy()).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
