// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.FontTable: only the members this project calls.
using System;
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
    public sealed class FontTable
    {
        readonly List<Font> m_fonts = new List<Font>();

        internal FontTable() { }

        public Font this[int index] => index >= 0 && index < m_fonts.Count ? m_fonts[index] : null;

        /// <summary>The index of the font with the face and style, added when missing.</summary>
        public int FindOrCreate(string face, bool bold, bool italic)
        {
            if (string.IsNullOrEmpty(face)) return -1;
            for (int i = 0; i < m_fonts.Count; i++)
                if (string.Equals(m_fonts[i].FaceName, face, StringComparison.OrdinalIgnoreCase) && m_fonts[i].Bold == bold && m_fonts[i].Italic == italic)
                    return i;
            var font = Font.FromQuartetProperties(face, bold, italic);
            font.Index = m_fonts.Count;
            m_fonts.Add(font);
            return font.Index;
        }
    }
}
