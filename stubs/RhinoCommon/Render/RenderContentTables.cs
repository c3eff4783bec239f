// Stand-in for RhinoCommon's Rhino.Render document content tables (RenderMaterialTable, RenderEnvironmentTable, RenderTextureTable).
// Each keeps what is added, in order, and raises RenderContent.ContentAdded / ContentDeleted.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Render
{
    public abstract class RenderContentTable<T> : IEnumerable<T>, IRenderContentTable where T : RenderContent
    {
        readonly List<T> m_items = new List<T>();

        internal RenderContentTable(RhinoDoc doc) { Document = doc; }

        public RhinoDoc Document { get; }

        public bool Add(T content)
        {
            if (content == null || m_items.Contains(content)) return false;
            m_items.Add(content);
            content.Document = Document;
            content.Table = this;
            RenderContent.RaiseAdded(content);
            return true;
        }

        public bool Remove(T content)
        {
            if (content == null || !m_items.Remove(content)) return false;
            RenderContent.RaiseDeleted(content);
            content.Document = null;
            content.Table = null;
            return true;
        }

        public T Find(Guid id) => m_items.FirstOrDefault(c => c.Id == id);

        bool IRenderContentTable.ReplaceItem(RenderContent oldContent, RenderContent newContent)
        {
            if (!(newContent is T n)) return false;
            int i = m_items.FindIndex(c => ReferenceEquals(c, oldContent));
            if (i < 0) return false;
            var old = m_items[i];
            m_items[i] = n;
            RenderContent.RaiseDeleted(old);
            old.Document = null;
            old.Table = null;
            n.Document = Document;
            n.Table = this;
            RenderContent.RaiseAdded(n);
            return true;
        }

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)m_items.ToArray()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class RenderMaterialTable : RenderContentTable<RenderMaterial>
    {
        public RenderMaterialTable(RhinoDoc doc) : base(doc) { }
    }

    public sealed class RenderEnvironmentTable : RenderContentTable<RenderEnvironment>
    {
        public RenderEnvironmentTable(RhinoDoc doc) : base(doc) { }
    }

    public sealed class RenderTextureTable : RenderContentTable<RenderTexture>
    {
        public RenderTextureTable(RhinoDoc doc) : base(doc) { }
    }

    interface IRenderContentTable
    {
        bool ReplaceItem(RenderContent oldContent, RenderContent newContent);
    }
}
