// Stand-in for Grasshopper's Grasshopper.Kernel.Special.GH_Panel: a text panel whose text is its data when no wire feeds it.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Special
{
    public class GH_Panel : GH_Param<GH_String>
    {
        public GH_Panel()
        {
            Name = "Panel";
            NickName = "Panel";
            Access = GH_ParamAccess.tree;
        }

        public override Guid ComponentGuid => new Guid("0d2c5e8b-9a77-4c6e-8c41-7a0f3b6f1e52");

        public GH_PanelProperties Properties { get; } = new GH_PanelProperties();

        public string UserText { get; private set; } = string.Empty;

        public bool SetUserText(string text)
        {
            UserText = text ?? string.Empty;
            return true;
        }

        /// <summary>One item holding the whole text when Multiline, else one item per line.</summary>
        protected override void CollectLocalData()
        {
            if (Properties.Multiline)
            {
                m_data.Append(new GH_String(UserText));
                return;
            }

            foreach (string line in UserText.Replace("\r\n", "\n").Split('\n'))
            {
                m_data.Append(new GH_String(line));
            }
        }
    }

    public class GH_PanelProperties
    {
        public bool Multiline { get; set; } = true;
        public bool DrawPaths { get; set; } = true;
        public bool DrawIndices { get; set; } = true;
    }
}
