// Stand-in for RhinoCommon's Rhino.Geometry.Collections mesh lists (vertices, faces, normals): only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList : IEnumerable<Point3f>
    {
        private readonly Mesh m_mesh;
        internal MeshVertexList(Mesh mesh) { m_mesh = mesh; }

        public int Count
        {
            get => m_mesh.m_vertices.Count;
            set
            {
                var v = m_mesh.m_vertices;
                if (value < v.Count) v.RemoveRange(value, v.Count - value);
                while (v.Count < value) v.Add(Point3d.Origin);
            }
        }

        public Point3f this[int index]
        {
            get { Point3d p = m_mesh.m_vertices[index]; return new Point3f((float)p.X, (float)p.Y, (float)p.Z); }
            set => m_mesh.m_vertices[index] = new Point3d(value.X, value.Y, value.Z);
        }

        public bool UseDoublePrecisionVertices { get => true; set { } }

        public Point3d Point3dAt(int index) => m_mesh.m_vertices[index];

        public int Add(float x, float y, float z) => Add((double)x, y, z);
        public int Add(double x, double y, double z) { m_mesh.m_vertices.Add(new Point3d(x, y, z)); return m_mesh.m_vertices.Count - 1; }
        public int Add(Point3f vertex) => Add((double)vertex.X, vertex.Y, vertex.Z);
        public int Add(Point3d vertex) => Add(vertex.X, vertex.Y, vertex.Z);

        public void AddVertices(IEnumerable<Point3d> vertices) { if (vertices != null) m_mesh.m_vertices.AddRange(vertices); }
        public void AddVertices(IEnumerable<Point3f> vertices)
        {
            if (vertices == null) return;
            foreach (Point3f p in vertices) Add(p);
        }

        public bool SetVertex(int index, double x, double y, double z)
        {
            if (index < 0 || index > m_mesh.m_vertices.Count) return false;
            if (index == m_mesh.m_vertices.Count) m_mesh.m_vertices.Add(new Point3d(x, y, z));
            else m_mesh.m_vertices[index] = new Point3d(x, y, z);
            return true;
        }
        public bool SetVertex(int index, float x, float y, float z) => SetVertex(index, (double)x, y, z);
        public bool SetVertex(int index, Point3f vertex) => SetVertex(index, (double)vertex.X, vertex.Y, vertex.Z);
        public bool SetVertex(int index, Point3d vertex) => SetVertex(index, vertex.X, vertex.Y, vertex.Z);

        public void Clear() { m_mesh.m_vertices.Clear(); m_mesh.m_normals.Clear(); }

        /// <summary>Joins vertices at the same location; returns true when any were joined.</summary>
        public bool CombineIdentical(bool ignoreNormals, bool ignoreAdditional) => m_mesh.CombineIdenticalCore() > 0;

        public Point3d[] ToPoint3dArray() => m_mesh.m_vertices.ToArray();
        public Point3f[] ToPoint3fArray() => this.ToArray();

        public float[] ToFloatArray()
        {
            float[] a = new float[Count * 3];
            for (int i = 0; i < Count; i++)
            {
                Point3d p = m_mesh.m_vertices[i];
                a[3 * i] = (float)p.X; a[3 * i + 1] = (float)p.Y; a[3 * i + 2] = (float)p.Z;
            }
            return a;
        }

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
        public int QuadCount => m_mesh.m_faces.Count(f => f.IsQuad);
        public int TriangleCount => m_mesh.m_faces.Count(f => f.IsTriangle);

        public MeshFace this[int index]
        {
            get => m_mesh.m_faces[index];
            set => m_mesh.m_faces[index] = value;
        }

        public MeshFace GetFace(int index) => m_mesh.m_faces[index];

        public int AddFace(MeshFace face) { m_mesh.m_faces.Add(face); m_mesh.m_faceNormals.Clear(); return m_mesh.m_faces.Count - 1; }
        public int AddFace(int vertex1, int vertex2, int vertex3) => AddFace(new MeshFace(vertex1, vertex2, vertex3));
        public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4) => AddFace(new MeshFace(vertex1, vertex2, vertex3, vertex4));

        public int[] AddFaces(IEnumerable<MeshFace> faces)
        {
            List<int> indices = new List<int>();
            if (faces != null) foreach (MeshFace f in faces) indices.Add(AddFace(f));
            return indices.ToArray();
        }

        public bool SetFace(int index, MeshFace face)
        {
            if (index < 0 || index > Count) return false;
            if (index == Count) AddFace(face); else m_mesh.m_faces[index] = face;
            return true;
        }
        public bool SetFace(int index, int vertex1, int vertex2, int vertex3) => SetFace(index, new MeshFace(vertex1, vertex2, vertex3));
        public bool SetFace(int index, int vertex1, int vertex2, int vertex3, int vertex4) => SetFace(index, new MeshFace(vertex1, vertex2, vertex3, vertex4));

        public bool GetFaceVertices(int faceIndex, out Point3f a, out Point3f b, out Point3f c, out Point3f d)
        {
            MeshFace f = m_mesh.m_faces[faceIndex];
            MeshVertexList v = m_mesh.Vertices;
            a = v[f.A]; b = v[f.B]; c = v[f.C]; d = v[f.D];
            return true;
        }

        public Point3d GetFaceCenter(int faceIndex)
        {
            MeshFace f = m_mesh.m_faces[faceIndex];
            var v = m_mesh.m_vertices;
            if (f.IsQuad) return new Point3d((v[f.A].X + v[f.B].X + v[f.C].X + v[f.D].X) / 4, (v[f.A].Y + v[f.B].Y + v[f.C].Y + v[f.D].Y) / 4, (v[f.A].Z + v[f.B].Z + v[f.C].Z + v[f.D].Z) / 4);
            return new Point3d((v[f.A].X + v[f.B].X + v[f.C].X) / 3, (v[f.A].Y + v[f.B].Y + v[f.C].Y) / 3, (v[f.A].Z + v[f.B].Z + v[f.C].Z) / 3);
        }

        public bool ConvertQuadsToTriangles()
        {
            var faces = m_mesh.m_faces;
            bool any = false;
            for (int i = faces.Count - 1; i >= 0; i--)
            {
                MeshFace f = faces[i];
                if (!f.IsQuad) continue;
                faces[i] = new MeshFace(f.A, f.B, f.C);
                faces.Add(new MeshFace(f.A, f.C, f.D));
                any = true;
            }
            if (any) m_mesh.m_faceNormals.Clear();
            return any;
        }

        public int DeleteFaces(IEnumerable<int> faceIndexes)
        {
            HashSet<int> drop = new HashSet<int>(faceIndexes ?? Enumerable.Empty<int>());
            int before = Count;
            List<MeshFace> kept = m_mesh.m_faces.Where((f, i) => !drop.Contains(i)).ToList();
            m_mesh.m_faces.Clear(); m_mesh.m_faces.AddRange(kept);
            m_mesh.m_faceNormals.Clear();
            return before - Count;
        }

        public void RemoveAt(int index) { m_mesh.m_faces.RemoveAt(index); m_mesh.m_faceNormals.Clear(); }

        public void Clear() { m_mesh.m_faces.Clear(); m_mesh.m_faceNormals.Clear(); }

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

        public Vector3f this[int index]
        {
            get => m_mesh.m_normals[index];
            set => m_mesh.m_normals[index] = value;
        }

        public int Add(Vector3f normal) { m_mesh.m_normals.Add(normal); return Count - 1; }
        public int Add(Vector3d normal) => Add(new Vector3f((float)normal.X, (float)normal.Y, (float)normal.Z));
        public int Add(double x, double y, double z) => Add(new Vector3f((float)x, (float)y, (float)z));

        public bool SetNormal(int index, Vector3d normal)
        {
            if (index < 0 || index > Count) return false;
            Vector3f n = new Vector3f((float)normal.X, (float)normal.Y, (float)normal.Z);
            if (index == Count) m_mesh.m_normals.Add(n); else m_mesh.m_normals[index] = n;
            return true;
        }

        /// <summary>Each vertex normal is the unit sum of the normals of the faces around it.</summary>
        public bool ComputeNormals() => m_mesh.ComputeVertexNormalsCore();

        public bool UnitizeNormals()
        {
            for (int i = 0; i < Count; i++)
            {
                Vector3d v = m_mesh.m_normals[i];
                v.Unitize();
                m_mesh.m_normals[i] = new Vector3f((float)v.X, (float)v.Y, (float)v.Z);
            }
            return true;
        }

        public void Clear() => m_mesh.m_normals.Clear();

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

        public void Clear() => m_mesh.m_faceNormals.Clear();

        public IEnumerator<Vector3f> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return m_mesh.m_faceNormals[i];
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
