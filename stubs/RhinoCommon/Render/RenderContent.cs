// Stand-in for RhinoCommon's Rhino.Render.RenderContent and its kinds (RenderMaterial, RenderEnvironment, RenderTexture):
// only the members this project calls. A content keeps its name, fields and child slots in memory; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Rhino.Render
{
    public abstract class RenderContent
    {
        public enum ChangeContexts { UI = 0, Drop = 1, Program = 2, Ignore = 3, Tree = 4, Undo = 5, FieldInit = 6, Serialize = 7, RealTimeUI = 8 }

        public static event EventHandler<RenderContentEventArgs> ContentAdded;
        public static event EventHandler<RenderContentEventArgs> ContentDeleted;
        public static event EventHandler<RenderContentEventArgs> ContentRenamed;
        public static event EventHandler<RenderContentEventArgs> ContentChanged;

        readonly List<KeyValuePair<string, RenderContent>> m_children = new List<KeyValuePair<string, RenderContent>>();
        string m_name;
        int m_changeDepth;

        protected RenderContent()
        {
            Id = Guid.NewGuid();
            Fields = new Fields.FieldDictionary();
        }

        public Guid Id { get; private set; }
        public virtual string TypeName { get; internal set; }
        public Fields.FieldDictionary Fields { get; }
        public RhinoDoc Document { get; internal set; }
        internal IRenderContentTable Table { get; set; }
        public RhinoDoc DocumentAssoc => Document ?? Parent?.DocumentAssoc;
        public RenderContent Parent { get; private set; }
        public string ChildSlotName { get; set; }

        public string Name
        {
            get => m_name;
            set
            {
                if (m_name == value) return;
                m_name = value;
                if (DocumentAssoc != null) ContentRenamed?.Invoke(this, new RenderContentEventArgs(this));
            }
        }

        public string DisplayName => string.IsNullOrEmpty(m_name) ? TypeName : m_name;

        /// <summary>The file this content refers to (a bitmap texture's image); kept in the "filename" field.</summary>
        public virtual string Filename
        {
            get => Fields.GetField("filename")?.GetValue<string>();
            set { Fields.Set("filename", value); Changed(); }
        }

        // ---- children ---------------------------------------------------------------------------
        public RenderContent FirstChild => m_children.Count > 0 ? m_children[0].Value : null;
        public RenderContent NextSibling
        {
            get
            {
                if (Parent == null) return null;
                var list = Parent.m_children;
                int i = list.FindIndex(kv => ReferenceEquals(kv.Value, this));
                return i >= 0 && i + 1 < list.Count ? list[i + 1].Value : null;
            }
        }

        public RenderContent FindChild(string childSlotName)
        {
            foreach (var kv in m_children) if (kv.Key == childSlotName) return kv.Value;
            return null;
        }

        /// <summary>Puts a child in a slot (null empties the slot).</summary>
        public bool SetChild(RenderContent renderContent, string childSlotName)
        {
            if (string.IsNullOrEmpty(childSlotName) || ReferenceEquals(renderContent, this)) return false;
            int i = m_children.FindIndex(kv => kv.Key == childSlotName);
            if (i >= 0)
            {
                m_children[i].Value.Parent = null;
                m_children.RemoveAt(i);
            }
            if (renderContent != null)
            {
                renderContent.Parent?.RemoveChild(renderContent);
                renderContent.Parent = this;
                renderContent.ChildSlotName = childSlotName;
                if (i >= 0) m_children.Insert(i, new KeyValuePair<string, RenderContent>(childSlotName, renderContent));
                else m_children.Add(new KeyValuePair<string, RenderContent>(childSlotName, renderContent));
            }
            Changed();
            return true;
        }

        void RemoveChild(RenderContent child)
        {
            int i = m_children.FindIndex(kv => ReferenceEquals(kv.Value, child));
            if (i >= 0) m_children.RemoveAt(i);
            child.Parent = null;
        }

        // ---- parameters -------------------------------------------------------------------------
        public bool SetParameter(string parameterName, object value)
        {
            if (string.IsNullOrEmpty(parameterName)) return false;
            Fields.Set(parameterName, value);
            Changed();
            return true;
        }

        // ---- changes ----------------------------------------------------------------------------
        public void BeginChange(ChangeContexts changeContext)
        {
            // The change context is ignored in this stub and never reaches ContentChanged, unlike
            // RhinoCommon, whose content-changed event arguments carry it.
            m_changeDepth++;
        }

        public bool EndChange()
        {
            if (m_changeDepth == 0) return false;
            if (--m_changeDepth == 0 && m_pendingChange)
            {
                m_pendingChange = false;
                RaiseChanged();
            }
            return true;
        }

        bool m_pendingChange;

        void Changed()
        {
            if (m_changeDepth > 0) { m_pendingChange = true; return; }
            RaiseChanged();
        }

        void RaiseChanged()
        {
            if (DocumentAssoc != null) ContentChanged?.Invoke(this, new RenderContentEventArgs(this));
        }

        // ---- UI and rendering: nothing here -----------------------------------------------------
        /// <summary>No preview is rendered here: the bitmap is null and the answer false.</summary>
        public bool DynamicIcon(Size size, out Bitmap bitmap, DynamicIconUsage usage)
        {
            bitmap = null;
            return false;
        }

        /// <summary>No editor here: nothing was edited, so null.</summary>
        public RenderContent Edit() => null;

        /// <summary>Puts another content in this one's place (in its document table or its parent's slot).</summary>
        public bool Replace(RenderContent newContent)
        {
            if (newContent == null || ReferenceEquals(newContent, this)) return false;
            if (Parent != null) return Parent.SetChild(newContent, ChildSlotName);
            return Table != null && Table.ReplaceItem(this, newContent);
        }

        internal static void RaiseAdded(RenderContent c) => ContentAdded?.Invoke(c, new RenderContentEventArgs(c));
        internal static void RaiseDeleted(RenderContent c) => ContentDeleted?.Invoke(c, new RenderContentEventArgs(c));
    }

    public abstract class RenderMaterial : RenderContent
    {
        /// <summary>A basic render material made from a document material: its name and colours.</summary>
        public static RenderMaterial CreateBasicMaterial(DocObjects.Material material, RhinoDoc doc)
        {
            var m = (RenderMaterial)RenderContentType.NewContentFromTypeId(RenderContentType.BasicMaterialTypeId);
            // Only the name and diffuse colour are carried over in this stub and doc is unused,
            // whereas RhinoCommon builds the basic material from the whole document material.
            if (material != null)
            {
                m.Name = material.Name;
                m.Fields.Set("diffuse", material.DiffuseColor);
            }
            return m;
        }
    }

    public abstract class RenderEnvironment : RenderContent { }

    public abstract class RenderTexture : RenderContent { }

    sealed class BasicRenderMaterial : RenderMaterial { }
    sealed class BasicRenderEnvironment : RenderEnvironment { }
    sealed class BasicRenderTexture : RenderTexture { }

    public class RenderContentEventArgs : EventArgs
    {
        internal RenderContentEventArgs(RenderContent content) { Content = content; }

        public RenderContent Content { get; }
    }

    public enum DynamicIconUsage { General = 0, SubnodeControl = 1, ContentControl = 2, MaterialSwatch = 3 }
}
