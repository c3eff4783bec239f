// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.LayerTable: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    /// <summary>The layers by index. A new document holds one layer, "Default", which is current.</summary>
    public sealed class LayerTable : IEnumerable<Layer>
    {
        readonly List<Layer> m_layers = new List<Layer>();
        int m_current;

        internal LayerTable(RhinoDoc doc)
        {
            Document = doc;
            Add(new Layer { Name = "Default" });
            m_current = 0;
        }

        public RhinoDoc Document { get; }
        public int Count => m_layers.Count;
        public int ActiveCount => m_layers.Count(l => !l.IsDeleted);

        /// <summary>A copy of the layer at the index, or null.</summary>
        public Layer this[int index] => index >= 0 && index < m_layers.Count ? m_layers[index].Copy() : null;

        public Layer FindIndex(int index) => this[index];
        public Layer FindId(Guid id) => m_layers.FirstOrDefault(l => l.Id == id && id != Guid.Empty)?.Copy();

        public int FindByFullPath(string layerPath, int notFoundReturnValue)
        {
            if (string.IsNullOrEmpty(layerPath)) return notFoundReturnValue;
            var found = m_layers.FirstOrDefault(l => !l.IsDeleted && string.Equals(l.FullPath, layerPath, StringComparison.OrdinalIgnoreCase));
            return found?.Index ?? notFoundReturnValue;
        }

        public int CurrentLayerIndex => m_current;
        public Layer CurrentLayer => this[m_current];

        public bool SetCurrentLayerIndex(int layerIndex, bool quiet)
        {
            if (layerIndex < 0 || layerIndex >= m_layers.Count || m_layers[layerIndex].IsDeleted) return false;
            m_current = layerIndex;
            return true;
        }

        /// <summary>Adds a copy of the layer; -1 when the name is empty or already used under the same parent.</summary>
        public int Add(Layer layer)
        {
            if (layer == null || string.IsNullOrEmpty(layer.Name)) return -1;
            if (m_layers.Any(l => !l.IsDeleted && l.ParentLayerId == layer.ParentLayerId && string.Equals(l.Name, layer.Name, StringComparison.OrdinalIgnoreCase))) return -1;
            var entry = layer.Copy();
            entry.m_doc = Document;
            entry.Index = m_layers.Count;
            entry.IsDeleted = false;
            if (entry.Id == Guid.Empty || m_layers.Any(l => l.Id == entry.Id)) entry.Id = Guid.NewGuid();
            m_layers.Add(entry);
            return entry.Index;
        }

        /// <summary>Writes the layer's settings into the entry at the index.</summary>
        public bool Modify(Layer newSettings, int layerIndex, bool quiet)
        {
            if (newSettings == null || layerIndex < 0 || layerIndex >= m_layers.Count) return false;
            var old = m_layers[layerIndex];
            var entry = newSettings.Copy();
            entry.m_doc = Document;
            entry.Index = layerIndex;
            entry.Id = old.Id;
            entry.IsDeleted = old.IsDeleted;
            m_layers[layerIndex] = entry;
            Document.Modified = true;
            return true;
        }

        bool HasObjects(Layer layer) => Document.Objects.Any(o => o.Attributes.LayerIndex == layer.Index);

        IEnumerable<Layer> Subtree(Layer layer)
        {
            yield return layer;
            foreach (var child in m_layers.Where(l => !l.IsDeleted && l.ParentLayerId == layer.Id && layer.Id != Guid.Empty).ToArray())
                foreach (var l in Subtree(child)) yield return l;
        }

        /// <summary>Deletes the layer and its sub-layers; refused for the current layer or when they hold objects.</summary>
        public bool Delete(int layerIndex, bool quiet)
        {
            if (layerIndex < 0 || layerIndex >= m_layers.Count) return false;
            var layer = m_layers[layerIndex];
            if (layer.IsDeleted) return false;
            var all = Subtree(layer).ToArray();
            if (all.Any(l => l.Index == m_current) || all.Any(HasObjects)) return false;
            if (ActiveCount - all.Length < 1) return false;
            foreach (var l in all) l.IsDeleted = true;
            Document.Modified = true;
            return true;
        }

        /// <summary>Deletes the layer, its sub-layers and every object on them.</summary>
        public bool Purge(int layerIndex, bool quiet)
        {
            if (layerIndex < 0 || layerIndex >= m_layers.Count) return false;
            var layer = m_layers[layerIndex];
            if (layer.IsDeleted) return false;
            var all = Subtree(layer).ToArray();
            if (all.Any(l => l.Index == m_current) || ActiveCount - all.Length < 1) return false;
            foreach (var l in all)
                foreach (var o in Document.Objects.Where(o => o.Attributes.LayerIndex == l.Index).ToArray())
                    Document.Objects.Delete(o, true, true);
            foreach (var l in all) l.IsDeleted = true;
            Document.Modified = true;
            return true;
        }

        public IEnumerator<Layer> GetEnumerator() => m_layers.Select(l => l.Copy()).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
