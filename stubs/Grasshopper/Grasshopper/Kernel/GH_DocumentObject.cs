// Stand-in for Grasshopper's GH_DocumentObject and GH_ActiveObject: names, attributes, the document link, undo records, menu helpers and runtime messages.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;

namespace Grasshopper.Kernel
{
    public abstract class GH_DocumentObject : IGH_DocumentObject
    {
        protected IGH_Attributes m_attributes;

        protected GH_DocumentObject()
        {
        }

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
        }

        public Guid InstanceGuid { get; private set; } = Guid.NewGuid();
        public abstract Guid ComponentGuid { get; }

        public string Name { get; set; } = string.Empty;
        public string NickName { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Category { get; set; } = string.Empty;
        public string SubCategory { get; set; } = string.Empty;

        public virtual GH_Exposure Exposure => GH_Exposure.primary;

        protected virtual Bitmap Icon => null;

        /// <summary>Made on first use by CreateAttributes.</summary>
        public IGH_Attributes Attributes
        {
            get
            {
                if (m_attributes == null)
                {
                    CreateAttributes();
                }

                return m_attributes;
            }
            set => m_attributes = value;
        }

        public abstract void CreateAttributes();

        internal GH_Document Document { get; set; }

        /// <summary>
        /// The document here is only the one AddObject stored, so a parameter that sits on a
        /// component gets null from OnPingDocument, unlike Grasshopper, where a parameter reaches
        /// the document through its owning component.
        /// </summary>
        public virtual GH_Document OnPingDocument() => Document;

        /// <summary>
        /// With recompute false nothing happens here, and with true the whole document solves
        /// again; Grasshopper instead expires this object and everything downstream of it, and
        /// recomputes only when asked.
        /// </summary>
        public virtual void ExpireSolution(bool recompute)
        {
            if (recompute)
            {
                OnPingDocument()?.NewSolution(false);
            }
        }

        /// <summary>Records an undo step in the document's undo list, when the object is in a document.</summary>
        public Guid RecordUndoEvent(string undoName)
        {
            GH_Document doc = OnPingDocument();
            return doc == null ? Guid.Empty : doc.UndoUtil.RecordEvent(undoName);
        }

        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
        }

        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetGuid("InstanceGuid", InstanceGuid);
            writer.SetString("Name", Name);
            writer.SetString("NickName", NickName);
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            Guid id = InstanceGuid;
            if (reader.TryGetGuid("InstanceGuid", ref id))
            {
                InstanceGuid = id;
            }

            string nick = NickName;
            if (reader.TryGetString("NickName", ref nick))
            {
                NickName = nick;
            }

            return true;
        }

        public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
        {
            // Like Grasshopper, no separator goes first or twice in a row.
            if (menu.Items.Count == 0 || menu.Items[menu.Items.Count - 1] is ToolStripSeparator)
            {
                return null;
            }

            var separator = new ToolStripSeparator();
            menu.Items.Add(separator);
            return separator;
        }

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click)
            => Menu_AppendItem(menu, text, click, true, false);

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled)
            => Menu_AppendItem(menu, text, click, enabled, false);

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked)
        {
            var item = new ToolStripMenuItem(text) { Enabled = enabled, Checked = @checked };
            if (click != null)
            {
                item.Click += click;
            }

            menu.Items.Add(item);
            return item;
        }

        public override string ToString() => string.IsNullOrEmpty(NickName) ? Name : NickName;
    }

    public abstract class GH_ActiveObject : GH_DocumentObject
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> _messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        protected GH_ActiveObject()
        {
        }

        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
        }

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            _messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level)
            => _messages.Where(m => m.Key == level).Select(m => m.Value).ToList();

        /// <summary>The heaviest level among the messages, Blank when there are none.</summary>
        public GH_RuntimeMessageLevel RuntimeMessageLevel
            => _messages.Count == 0 ? GH_RuntimeMessageLevel.Blank : _messages.Max(m => m.Key);

        public virtual void ClearRuntimeMessages() => _messages.Clear();
    }
}
