// Stand-in for RhinoCommon's Rhino.FileIO.CommonComponentTable<T>: the indexed, enumerable base of the document's tables.
using System.Collections;
using System.Collections.Generic;

namespace Rhino.FileIO
{
    public abstract class CommonComponentTable<T> : IEnumerable<T> where T : class
    {
        internal readonly List<T> m_items = new List<T>();
        public int Count => m_items.Count;
        public T this[int index] => index >= 0 && index < m_items.Count ? m_items[index] : null;
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)m_items.ToArray()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
