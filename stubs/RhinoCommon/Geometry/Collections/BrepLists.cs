// Stand-in for RhinoCommon's Brep component lists of Rhino.Geometry.Collections (BrepFaceList, BrepEdgeList, BrepTrimList, BrepVertexList): only the members this project calls.
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
    public class BrepFaceList : IEnumerable<BrepFace>
    {
        readonly Brep m_brep;
        internal BrepFaceList(Brep brep) { m_brep = brep; }
        public int Count => m_brep.m_faces.Count;
        public BrepFace this[int index] => m_brep.m_faces[index];
        /// <summary>Takes the face out of its Brep and gives it back as a Brep of its own.</summary>
        public Brep ExtractFace(int faceIndex)
        {
            var b = m_brep.m_faces[faceIndex].DuplicateFace(false);
            var rest = new Brep();
            for (int i = 0; i < m_brep.m_faces.Count; i++) if (i != faceIndex) rest.CopyFace(m_brep.m_faces[i]);
            rest.Finish();
            m_brep.TakeFrom(rest);
            return b;
        }
        /// <summary>
        /// Returns true without touching any surface, whereas RhinoCommon shrinks each face's
        /// underlying surface to its trimmed region.
        /// </summary>
        public bool ShrinkFaces() => true;
        public IEnumerator<BrepFace> GetEnumerator() => m_brep.m_faces.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BrepEdgeList : IEnumerable<BrepEdge>
    {
        readonly Brep m_brep;
        internal BrepEdgeList(Brep brep) { m_brep = brep; }
        public int Count => m_brep.m_edges.Count;
        public BrepEdge this[int index] => m_brep.m_edges[index];
        public IEnumerator<BrepEdge> GetEnumerator() => m_brep.m_edges.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BrepVertexList : IEnumerable<BrepVertex>
    {
        readonly Brep m_brep;
        internal BrepVertexList(Brep brep) { m_brep = brep; }
        public IEnumerator<BrepVertex> GetEnumerator() => m_brep.m_vertices.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BrepTrimList
    {
        readonly List<BrepTrim> m_list;
        internal BrepTrimList(List<BrepTrim> list) { m_list = list; }
        public int Count => m_list.Count;
        public BrepTrim this[int index] => m_list[index];
    }
}
