// Stand-in for RhinoCommon's Rhino.DocObjects.ObjectAttributes: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Rhino.DocObjects
{
    public class ObjectAttributes
    {
        List<int> m_groups = new List<int>();
        Dictionary<string, string> m_userStrings = new Dictionary<string, string>();
        SectionStyle m_sectionStyle;

        public Guid ObjectId { get; set; }
        public string Name { get; set; } = "";
        public Color ObjectColor { get; set; } = Color.Black;
        public ObjectColorSource ColorSource { get; set; } = ObjectColorSource.ColorFromLayer;
        public int LayerIndex { get; set; }
        public int MaterialIndex { get; set; } = -1;
        public ObjectMaterialSource MaterialSource { get; set; } = ObjectMaterialSource.MaterialFromLayer;
        public int WireDensity { get; set; } = 1;
        public bool Visible { get; set; } = true;
        public ObjectMode Mode { get; set; } = ObjectMode.Normal;
        public ActiveSpace Space { get; set; } = ActiveSpace.ModelSpace;
        public ObjectSectionAttributesSource SectionAttributesSource { get; set; } = ObjectSectionAttributesSource.FromLayer;

        public ObjectAttributes Duplicate()
        {
            var copy = (ObjectAttributes)MemberwiseClone();
            copy.m_groups = new List<int>(m_groups);
            copy.m_userStrings = new Dictionary<string, string>(m_userStrings);
            copy.m_sectionStyle = m_sectionStyle?.Duplicate();
            return copy;
        }

        // ---- groups ----
        public int[] GetGroupList() => m_groups.Count == 0 ? null : m_groups.ToArray();
        public void AddToGroup(int groupIndex) { if (groupIndex >= 0 && !m_groups.Contains(groupIndex)) m_groups.Add(groupIndex); }
        public void RemoveFromGroup(int groupIndex) => m_groups.Remove(groupIndex);
        public void RemoveFromAllGroups() => m_groups.Clear();

        // ---- user strings ----
        public bool SetUserString(string key, string value)
        {
            if (string.IsNullOrEmpty(key)) return false;
            if (value == null) m_userStrings.Remove(key); else m_userStrings[key] = value;
            return true;
        }
        public string GetUserString(string key) => key != null && m_userStrings.TryGetValue(key, out var v) ? v : null;

        // ---- section style ----
        public void SetCustomSectionStyle(SectionStyle sectionStyle) => m_sectionStyle = sectionStyle?.Duplicate();
        public SectionStyle CustomSectionStyle => m_sectionStyle;

        /// <summary>The colour the object is drawn with: its own, its layer's or its material's.</summary>
        public Color DrawColor(RhinoDoc document)
        {
            if (ColorSource == ObjectColorSource.ColorFromObject || document == null) return ObjectColor;
            if (ColorSource == ObjectColorSource.ColorFromMaterial)
            {
                int mi = MaterialSource == ObjectMaterialSource.MaterialFromObject ? MaterialIndex
                    : (document.Layers.FindIndex(LayerIndex)?.RenderMaterialIndex ?? -1);
                var m = document.Materials.FindIndex(mi);
                if (m != null) return m.DiffuseColor;
            }
            return document.Layers.FindIndex(LayerIndex)?.Color ?? ObjectColor;
        }
    }
}
