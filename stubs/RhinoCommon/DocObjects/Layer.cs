// Stand-in for RhinoCommon's Rhino.DocObjects.Layer: only the members this project calls.
using System;
using System.Drawing;

namespace Rhino.DocObjects
{
    /// <summary>A layer. The table hands out copies: edits take effect through LayerTable.Modify or CommitChanges.</summary>
    public class Layer
    {
        internal RhinoDoc m_doc;

        public Layer() { }

        public string Name { get; set; } = "";
        public Guid Id { get; set; }
        public int Index { get; internal set; } = -1;
        public Guid ParentLayerId { get; set; }
        public Color Color { get; set; } = Color.Black;
        public Color PlotColor { get; set; } = Color.Black;
        public double PlotWeight { get; set; }
        public int LinetypeIndex { get; set; } = -1;
        public int RenderMaterialIndex { get; set; } = -1;
        public Rhino.Render.RenderMaterial RenderMaterial { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsLocked { get; set; }
        public bool IsDeleted { get; internal set; }
        /// <summary>
        /// Always false in this stub, whereas in Rhino a layer that comes from a linked or
        /// worksession file reports true.
        /// </summary>
        public bool IsReference => false;

        /// <summary>Names from the top parent down, joined by "::".</summary>
        public string FullPath
        {
            get
            {
                if (m_doc == null || ParentLayerId == Guid.Empty) return Name;
                var parent = m_doc.Layers.FindId(ParentLayerId);
                return parent == null ? Name : parent.FullPath + "::" + Name;
            }
        }

        public Layer[] GetChildren()
        {
            if (m_doc == null || Id == Guid.Empty) return null;
            var list = new System.Collections.Generic.List<Layer>();
            foreach (Layer l in m_doc.Layers)
                if (!l.IsDeleted && l.ParentLayerId == Id) list.Add(l);
            return list.Count == 0 ? null : list.ToArray();
        }

        internal Layer Copy() => (Layer)MemberwiseClone();
    }
}
