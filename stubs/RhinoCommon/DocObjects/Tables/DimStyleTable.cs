// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.DimStyleTable: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
    /// <summary>The dimension styles. A new document holds one, "Default", which is current.</summary>
    public sealed class DimStyleTable : IEnumerable<DimensionStyle>
    {
        readonly List<DimensionStyle> m_styles = new List<DimensionStyle>();
        int m_current;

        internal DimStyleTable()
        {
            m_styles.Add(new DimensionStyle { Name = "Default", Id = Guid.NewGuid() });
        }

        public DimensionStyle Current => m_styles[m_current];

        public IEnumerator<DimensionStyle> GetEnumerator() => ((IEnumerable<DimensionStyle>)m_styles.ToArray()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
