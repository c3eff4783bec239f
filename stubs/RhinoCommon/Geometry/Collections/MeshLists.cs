// Stand-in for RhinoCommon's Rhino.Geometry.Collections mesh lists (vertices, faces, normals): only the members this project calls.
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList : IEnumerable<Point3f>
    {
        private readonly Mesh m_mesh;
        internal MeshVertexList(Mesh mesh) { m_mesh = mesh; }

        public int Count => m_mesh.m_vertices.Count;

        public Point3f this[int index]
        {
            get { Point3d p = m_mesh.m_vertices[index]; return new Point3f((float)p.X, (float)p.Y, (float)p.Z); }
            set => m_mesh.m_vertices[index] = new Point3d(value.X, value.Y, value.Z);
        }

        public int Add(double x, double y, double z) { m_mesh.m_vertices.Add(new Point3d(x, y, z)); return m_mesh.m_vertices.Count - 1; }
        public int Add(Point3d vertex) => Add(vertex.X, vertex.Y, vertex.Z);

        public void AddVertices(IEnumerable<Point3d> vertices) { if (vertices != null) m_mesh.m_vertices.AddRange(vertices); }

        public bool SetVertex(int index, Point3d vertex)
        {
            if (index < 0 || index > m_mesh.m_vertices.Count) return false;
            if (index == m_mesh.m_vertices.Count) m_mesh.m_vertices.Add(vertex);
            else m_mesh.m_vertices[index] = vertex;
            return true;
        }

        /// <summary>Joins vertices at the same location; returns true when any were joined.</summary>
        public bool CombineIdentical(bool ignoreNormals, bool ignoreAdditional) => m_mesh.CombineIdenticalCore() > 0;

        public Point3d[] ToPoint3dArray() => m_mesh.m_vertices.ToArray();

        public IEnumerator<Point3f> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return this[i];
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshFaceList : IEnumerable<MeshFace>
    {
        private readonly Mesh m_mesh;
        internal MeshFaceList(Mesh mesh) { m_mesh = mesh; }

        public int Count => m_mesh.m_faces.Count;

        public MeshFace this[int index]
        {
            get => m_mesh.m_faces[index];
            set => m_mesh.m_faces[index] = value;
        }

        internal int AddFace(MeshFace face) { m_mesh.m_faces.Add(face); m_mesh.m_faceNormals.Clear(); return m_mesh.m_faces.Count - 1; }
        public int AddFace(int vertex1, int vertex2, int vertex3) => AddFace(new MeshFace(vertex1, vertex2, vertex3));
        public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4) => AddFace(new MeshFace(vertex1, vertex2, vertex3, vertex4));

        public int[] AddFaces(IEnumerable<MeshFace> faces)
        {
            List<int> indices = new List<int>();
            if (faces != null) foreach (MeshFace f in faces) indices.Add(AddFace(f));
            return indices.ToArray();
        }

        internal bool SetFace(int index, MeshFace face)
        {
            if (index < 0 || index > Count) return false;
            if (index == Count) AddFace(face); else m_mesh.m_faces[index] = face;
            return true;
        }
        public bool SetFace(int index, int vertex1, int vertex2, int vertex3) => SetFace(index, new MeshFace(vertex1, vertex2, vertex3));
        public bool SetFace(int index, int vertex1, int vertex2, int vertex3, int vertex4) => SetFace(index, new MeshFace(vertex1, vertex2, vertex3, vertex4));

        public IEnumerator<MeshFace> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return m_mesh.m_faces[i];
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshVertexNormalList : IEnumerable<Vector3f>
    {
        private readonly Mesh m_mesh;
        internal MeshVertexNormalList(Mesh mesh) { m_mesh = mesh; }

        public int Count => m_mesh.m_normals.Count;

        /// <summary>Each vertex normal is the unit sum of the normals of the faces around it.</summary>
        public bool ComputeNormals() => m_mesh.ComputeVertexNormalsCore();

        public IEnumerator<Vector3f> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return m_mesh.m_normals[i];
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshFaceNormalList : IEnumerable<Vector3f>
    {
        private readonly Mesh m_mesh;
        internal MeshFaceNormalList(Mesh mesh) { m_mesh = mesh; }

        public int Count => m_mesh.m_faceNormals.Count;

        public Vector3f this[int index]
        {
            get => m_mesh.m_faceNormals[index];
            set => m_mesh.m_faceNormals[index] = value;
        }

        /// <summary>Unit normals of every face: the cross product of the sides, or of the diagonals for a quad.</summary>
        public bool ComputeFaceNormals() => m_mesh.ComputeFaceNormalsCore();

        public IEnumerator<Vector3f> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return m_mesh.m_faceNormals[i];
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
