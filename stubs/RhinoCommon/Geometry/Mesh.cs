// Stand-in for RhinoCommon's Rhino.Geometry.Mesh, MeshFace, MeshPoint and the mesh enums: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public enum MeshType { Default = 0, Render = 1, Analysis = 2, Preview = 3, Any = 4 }

    public enum MeshPipeCapStyle { None = 0, Flat = 1, Box = 2, Dome = 3, Round = 4 }

    public struct MeshFace
    {
        public MeshFace(int a, int b, int c) { A = a; B = b; C = c; D = c; }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }

        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }

        internal int this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return A;
                    case 1: return B;
                    case 2: return C;
                    case 3: return D;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: A = value; break;
                    case 1: B = value; break;
                    case 2: C = value; break;
                    case 3: D = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public bool IsTriangle => C == D;
        public bool IsQuad => C != D;
        internal bool IsValid(int vertexCount) => A >= 0 && B >= 0 && C >= 0 && D >= 0 && A != B && B != C && C != A && (IsTriangle || (D != A && D != B))
            && A < vertexCount && B < vertexCount && C < vertexCount && D < vertexCount;

        internal MeshFace Flip() => IsQuad ? new MeshFace(A, D, C, B) : new MeshFace(A, C, B);
    }

    /// <summary>A point on a mesh and the face it lies on.</summary>
    public class MeshPoint
    {
        /// <summary>
        /// Only the face index and the point are kept. RhinoCommon's MeshPoint also carries the
        /// mesh, the face parameters T and edge data.
        /// </summary>
        public int FaceIndex { get; internal set; } = -1;
        public Point3d Point { get; internal set; }
    }

    public class Mesh : GeometryBase
    {
        internal readonly List<Point3d> m_vertices = new List<Point3d>();
        internal readonly List<MeshFace> m_faces = new List<MeshFace>();
        internal readonly List<Vector3f> m_normals = new List<Vector3f>();
        internal readonly List<Vector3f> m_faceNormals = new List<Vector3f>();

        public Mesh() { }

        public MeshVertexList Vertices => new MeshVertexList(this);
        public MeshFaceList Faces => new MeshFaceList(this);
        public MeshVertexNormalList Normals => new MeshVertexNormalList(this);
        public MeshFaceNormalList FaceNormals => new MeshFaceNormalList(this);

        // ---- copies ------------------------------------------------------------------------

        public Mesh DuplicateMesh()
        {
            Mesh copy = new Mesh();
            copy.CopyFrom(this);
            return CopyBaseTo(copy);
        }

        internal void CopyFrom(Mesh other)
        {
            m_vertices.Clear(); m_vertices.AddRange(other.m_vertices);
            m_faces.Clear(); m_faces.AddRange(other.m_faces);
            m_normals.Clear(); m_normals.AddRange(other.m_normals);
            m_faceNormals.Clear(); m_faceNormals.AddRange(other.m_faceNormals);
        }

        // ---- appending and cleaning --------------------------------------------------------

        public void Append(Mesh other)
        {
            if (other == null) return;
            int offset = m_vertices.Count;
            List<Point3d> v_points = new List<Point3d>(other.m_vertices);
            List<MeshFace> v_faces = new List<MeshFace>(other.m_faces);
            bool b_normals = (m_normals.Count == m_vertices.Count || m_vertices.Count == 0) && other.m_normals.Count == other.m_vertices.Count && other.m_vertices.Count > 0;
            bool b_faceNormals = (m_faceNormals.Count == m_faces.Count || m_faces.Count == 0) && other.m_faceNormals.Count == other.m_faces.Count && other.m_faces.Count > 0;
            List<Vector3f> v_normals = new List<Vector3f>(other.m_normals);
            List<Vector3f> v_faceNormals = new List<Vector3f>(other.m_faceNormals);
            m_vertices.AddRange(v_points);
            foreach (MeshFace f in v_faces) m_faces.Add(new MeshFace(f.A + offset, f.B + offset, f.C + offset, f.D + offset));
            if (b_normals) m_normals.AddRange(v_normals); else m_normals.Clear();
            if (b_faceNormals) m_faceNormals.AddRange(v_faceNormals); else m_faceNormals.Clear();
        }

        public void Append(IEnumerable<Mesh> meshes)
        {
            if (meshes == null) return;
            foreach (Mesh m in meshes.ToList()) Append(m);
        }

        /// <summary>Drops invalid faces and the vertices no face uses.</summary>
        public bool Compact()
        {
            bool b_normals = m_normals.Count == m_vertices.Count;
            bool b_faceNormals = m_faceNormals.Count == m_faces.Count;
            List<MeshFace> v_faces = new List<MeshFace>();
            List<Vector3f> v_faceNormals = new List<Vector3f>();
            for (int i = 0; i < m_faces.Count; i++)
            {
                MeshFace f = m_faces[i];
                if (!f.IsValid(m_vertices.Count)) continue;
                v_faces.Add(f);
                if (b_faceNormals) v_faceNormals.Add(m_faceNormals[i]);
            }
            int[] map = Enumerable.Repeat(-1, m_vertices.Count).ToArray();
            List<Point3d> v_points = new List<Point3d>();
            List<Vector3f> v_normals = new List<Vector3f>();
            foreach (MeshFace f in v_faces)
                for (int k = 0; k < 4; k++)
                {
                    int n = f[k];
                    if (map[n] >= 0) continue;
                    map[n] = v_points.Count;
                    v_points.Add(m_vertices[n]);
                    if (b_normals) v_normals.Add(m_normals[n]);
                }
            m_vertices.Clear(); m_vertices.AddRange(v_points);
            m_faces.Clear();
            foreach (MeshFace f in v_faces) m_faces.Add(new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D]));
            m_normals.Clear(); if (b_normals) m_normals.AddRange(v_normals);
            m_faceNormals.Clear(); if (b_faceNormals) m_faceNormals.AddRange(v_faceNormals);
            return true;
        }

        public void RebuildNormals()
        {
            m_normals.Clear();
            m_faceNormals.Clear();
            ComputeFaceNormalsCore();
            ComputeVertexNormalsCore();
        }

        /// <summary>Joins coincident vertices. The angle is not looked at: every coincident pair is joined.</summary>
        public void Weld(double angleToleranceRadians)
        {
            CombineIdenticalCore();
            if (m_normals.Count > 0 || m_faceNormals.Count > 0) RebuildNormals();
        }


        internal int CombineIdenticalCore()
        {
            Dictionary<(float, float, float), int> seen = new Dictionary<(float, float, float), int>();
            int[] map = new int[m_vertices.Count];
            List<Point3d> v_points = new List<Point3d>();
            List<Vector3f> v_normals = new List<Vector3f>();
            bool b_normals = m_normals.Count == m_vertices.Count;
            for (int i = 0; i < m_vertices.Count; i++)
            {
                var key = Key(m_vertices[i]);
                if (!seen.TryGetValue(key, out int at))
                {
                    at = v_points.Count;
                    seen[key] = at;
                    v_points.Add(m_vertices[i]);
                    if (b_normals) v_normals.Add(m_normals[i]);
                }
                map[i] = at;
            }
            int n_removed = m_vertices.Count - v_points.Count;
            m_vertices.Clear(); m_vertices.AddRange(v_points);
            for (int i = 0; i < m_faces.Count; i++)
            {
                MeshFace f = m_faces[i];
                m_faces[i] = new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D]);
            }
            m_normals.Clear(); if (b_normals) m_normals.AddRange(v_normals);
            return n_removed;
        }

        // ---- normals -----------------------------------------------------------------------

        internal Vector3d FaceNormal(MeshFace f)
        {
            Point3d a = m_vertices[f.A], b = m_vertices[f.B], c = m_vertices[f.C], d = m_vertices[f.D];
            // The cross product of the diagonals gives the normal of a quad as well as of a triangle.
            Vector3d n = f.IsQuad ? Vector3d.CrossProduct(c - a, d - b) : Vector3d.CrossProduct(b - a, c - a);
            n.Unitize();
            return n;
        }

        internal bool ComputeFaceNormalsCore()
        {
            m_faceNormals.Clear();
            foreach (MeshFace f in m_faces)
            {
                if (!f.IsValid(m_vertices.Count)) { m_faceNormals.Add(new Vector3f(0f, 0f, 0f)); continue; }
                Vector3d n = FaceNormal(f);
                m_faceNormals.Add(new Vector3f((float)n.X, (float)n.Y, (float)n.Z));
            }
            return m_faces.Count > 0;
        }

        internal bool ComputeVertexNormalsCore()
        {
            if (m_faceNormals.Count != m_faces.Count) ComputeFaceNormalsCore();
            Vector3d[] sums = new Vector3d[m_vertices.Count];
            for (int i = 0; i < m_faces.Count; i++)
            {
                MeshFace f = m_faces[i];
                if (!f.IsValid(m_vertices.Count)) continue;
                Vector3d n = m_faceNormals[i];
                sums[f.A] += n; sums[f.B] += n; sums[f.C] += n;
                if (f.IsQuad) sums[f.D] += n;
            }
            m_normals.Clear();
            foreach (Vector3d s in sums)
            {
                Vector3d n = s;
                n.Unitize();
                m_normals.Add(new Vector3f((float)n.X, (float)n.Y, (float)n.Z));
            }
            return m_vertices.Count > 0;
        }

        // ---- orientation -------------------------------------------------------------------

        public void Flip(bool vertexNormals, bool faceNormals, bool faceOrientation)
        {
            if (vertexNormals)
                for (int i = 0; i < m_normals.Count; i++) { Vector3f n = m_normals[i]; m_normals[i] = new Vector3f(-n.X, -n.Y, -n.Z); }
            if (faceNormals)
                for (int i = 0; i < m_faceNormals.Count; i++) { Vector3f n = m_faceNormals[i]; m_faceNormals[i] = new Vector3f(-n.X, -n.Y, -n.Z); }
            if (faceOrientation)
                for (int i = 0; i < m_faces.Count; i++) m_faces[i] = m_faces[i].Flip();
        }

        /// <summary>Turns faces so that neighbours across each shared edge agree; returns how many were turned.</summary>
        public int UnifyNormals()
        {
            int[] topo = TopologyMap(out _);
            Dictionary<(int, int), List<int>> edges = EdgeFaces(topo);
            bool[] done = new bool[m_faces.Count];
            int n_flipped = 0;
            for (int start = 0; start < m_faces.Count; start++)
            {
                if (done[start] || !m_faces[start].IsValid(m_vertices.Count)) continue;
                done[start] = true;
                Queue<int> queue = new Queue<int>();
                queue.Enqueue(start);
                while (queue.Count > 0)
                {
                    int fi = queue.Dequeue();
                    foreach (var (u, v) in Sides(m_faces[fi], topo))
                    {
                        if (!edges.TryGetValue(Ordered(u, v), out List<int> v_around)) continue;
                        foreach (int gi in v_around)
                        {
                            if (gi == fi || done[gi]) continue;
                            // A consistent neighbour runs the shared side the other way.
                            bool b_same = Sides(m_faces[gi], topo).Any(s => s.Item1 == u && s.Item2 == v);
                            if (b_same) { m_faces[gi] = m_faces[gi].Flip(); n_flipped++; }
                            done[gi] = true;
                            queue.Enqueue(gi);
                        }
                    }
                }
            }
            if (n_flipped > 0 && (m_normals.Count > 0 || m_faceNormals.Count > 0)) RebuildNormals();
            return n_flipped;
        }

        /// <summary>+1 when a closed mesh's normals point outward, -1 inward, 0 when it is not closed.</summary>
        public int SolidOrientation()
        {
            if (!IsClosed) return 0;
            double v = SignedVolume();
            return v > 0 ? 1 : v < 0 ? -1 : 0;
        }

        // ---- topology ----------------------------------------------------------------------

        private static (float, float, float) Key(Point3d p) => ((float)p.X, (float)p.Y, (float)p.Z);

        /// <summary>Vertex index to topology vertex index: coincident vertices share one.</summary>
        internal int[] TopologyMap(out int count)
        {
            Dictionary<(float, float, float), int> seen = new Dictionary<(float, float, float), int>();
            int[] map = new int[m_vertices.Count];
            for (int i = 0; i < m_vertices.Count; i++)
            {
                var key = Key(m_vertices[i]);
                if (!seen.TryGetValue(key, out int at)) { at = seen.Count; seen[key] = at; }
                map[i] = at;
            }
            count = seen.Count;
            return map;
        }

        private static (int, int) Ordered(int a, int b) => a < b ? (a, b) : (b, a);

        private static IEnumerable<(int, int)> Sides(MeshFace f, int[] topo)
        {
            int n = f.IsQuad ? 4 : 3;
            for (int k = 0; k < n; k++)
            {
                int u = topo[f[k]], v = topo[f[(k + 1) % n]];
                if (u != v) yield return (u, v);
            }
        }

        private Dictionary<(int, int), List<int>> EdgeFaces(int[] topo)
        {
            Dictionary<(int, int), List<int>> edges = new Dictionary<(int, int), List<int>>();
            for (int i = 0; i < m_faces.Count; i++)
            {
                if (!m_faces[i].IsValid(m_vertices.Count)) continue;
                foreach (var (u, v) in Sides(m_faces[i], topo))
                {
                    var key = Ordered(u, v);
                    if (!edges.TryGetValue(key, out List<int> list)) edges[key] = list = new List<int>();
                    if (!list.Contains(i)) list.Add(i);
                }
            }
            return edges;
        }

        /// <summary>Closed when every edge has two or more faces.</summary>
        public bool IsClosed
        {
            get
            {
                if (m_faces.Count == 0) return false;
                int[] topo = TopologyMap(out _);
                Dictionary<(int, int), List<int>> edges = EdgeFaces(topo);
                return edges.Count > 0 && edges.Values.All(l => l.Count >= 2);
            }
        }


        /// <summary>The edges used by one face only, chained into polylines.</summary>
        public Polyline[] GetNakedEdges()
        {
            int[] topo = TopologyMap(out int n_topo);
            Point3d[] at = new Point3d[n_topo];
            for (int i = 0; i < m_vertices.Count; i++) at[topo[i]] = m_vertices[i];
            Dictionary<(int, int), List<int>> edges = EdgeFaces(topo);
            List<(int, int)> naked = edges.Where(e => e.Value.Count == 1).Select(e => e.Key).ToList();
            if (naked.Count == 0) return null;

            Dictionary<int, List<int>> links = new Dictionary<int, List<int>>();
            for (int i = 0; i < naked.Count; i++)
            {
                foreach (int end in new[] { naked[i].Item1, naked[i].Item2 })
                {
                    if (!links.TryGetValue(end, out List<int> l)) links[end] = l = new List<int>();
                    l.Add(i);
                }
            }
            bool[] used = new bool[naked.Count];
            List<Polyline> result = new List<Polyline>();
            // Open chains start from an end that meets a single naked edge; loops start anywhere.
            IEnumerable<int> starts = links.Where(p => p.Value.Count == 1).Select(p => p.Key).Concat(links.Keys).ToList();
            foreach (int s in starts)
            {
                int current = s;
                Polyline pl = null;
                while (true)
                {
                    int next_edge = links[current].FirstOrDefault(e => !used[e]);
                    if (!links[current].Any(e => !used[e])) break;
                    used[next_edge] = true;
                    if (pl == null) { pl = new Polyline(); pl.Add(at[current]); }
                    int other = naked[next_edge].Item1 == current ? naked[next_edge].Item2 : naked[next_edge].Item1;
                    pl.Add(at[other]);
                    current = other;
                }
                if (pl != null) result.Add(pl);
            }
            return result.ToArray();
        }

        public Mesh[] SplitDisjointPieces()
        {
            List<List<int>> parts = Components();
            List<Mesh> pieces = new List<Mesh>();
            foreach (List<int> part in parts)
            {
                Mesh piece = new Mesh();
                piece.m_vertices.AddRange(m_vertices);
                foreach (int fi in part) piece.m_faces.Add(m_faces[fi]);
                piece.Compact();
                if (m_normals.Count > 0) piece.RebuildNormals();
                pieces.Add(piece);
            }
            return pieces.ToArray();
        }

        private List<List<int>> Components()
        {
            int[] topo = TopologyMap(out int n_topo);
            int[] parent = Enumerable.Range(0, n_topo).ToArray();
            int Find(int x) { while (parent[x] != x) { parent[x] = parent[parent[x]]; x = parent[x]; } return x; }
            List<int> valid = new List<int>();
            for (int i = 0; i < m_faces.Count; i++)
            {
                MeshFace f = m_faces[i];
                if (!f.IsValid(m_vertices.Count)) continue;
                valid.Add(i);
                int r = Find(topo[f.A]);
                foreach (int k in new[] { f.B, f.C, f.D }) { int q = Find(topo[k]); if (q != r) parent[q] = r; }
            }
            Dictionary<int, List<int>> groups = new Dictionary<int, List<int>>();
            foreach (int i in valid)
            {
                int r = Find(topo[m_faces[i].A]);
                if (!groups.TryGetValue(r, out List<int> l)) groups[r] = l = new List<int>();
                l.Add(i);
            }
            return groups.Values.ToList();
        }

        // ---- measures ----------------------------------------------------------------------

        internal IEnumerable<(Point3d, Point3d, Point3d)> Triangles()
        {
            foreach (MeshFace f in m_faces)
            {
                if (!f.IsValid(m_vertices.Count)) continue;
                yield return (m_vertices[f.A], m_vertices[f.B], m_vertices[f.C]);
                if (f.IsQuad) yield return (m_vertices[f.A], m_vertices[f.C], m_vertices[f.D]);
            }
        }

        internal double SignedVolume()
        {
            double v = 0;
            foreach (var (a, b, c) in Triangles())
                v += (a.X * (b.Y * c.Z - b.Z * c.Y) - a.Y * (b.X * c.Z - b.Z * c.X) + a.Z * (b.X * c.Y - b.Y * c.X)) / 6.0;
            return v;
        }



        /// <summary>Signed volume of a closed mesh (positive when its faces point outward); zero for an open mesh.</summary>
        public double Volume() => IsClosed ? SignedVolume() : 0.0;


        // ---- closest points ----------------------------------------------------------------

        public Point3d ClosestPoint(Point3d testPoint)
        {
            MeshPoint mp = ClosestMeshPoint(testPoint, 0.0);
            return mp == null ? Point3d.Unset : mp.Point;
        }


        /// <summary>The nearest point on any face; a maximum distance of zero or less means no limit.</summary>
        public MeshPoint ClosestMeshPoint(Point3d testPoint, double maximumDistance)
        {
            MeshPoint best = null;
            double d_best = double.MaxValue;
            for (int i = 0; i < m_faces.Count; i++)
            {
                MeshFace f = m_faces[i];
                if (!f.IsValid(m_vertices.Count)) continue;
                Point3d a = m_vertices[f.A], b = m_vertices[f.B], c = m_vertices[f.C];
                Point3d p = ClosestOnTriangle(testPoint, a, b, c, out double wa, out double wb, out double wc);
                                if (f.IsQuad)
                {
                    Point3d q = ClosestOnTriangle(testPoint, a, c, m_vertices[f.D], out double qa, out double qc, out double qd);
                    if (q.DistanceToSquared(testPoint) < p.DistanceToSquared(testPoint)) { p = q; }
                }
                double d = p.DistanceTo(testPoint);
                if (d < d_best)
                {
                    d_best = d;
                    best = new MeshPoint { FaceIndex = i, Point = p };
                }
            }
            if (best == null) return null;
            if (maximumDistance > 0 && d_best > maximumDistance) return null;
            return best;
        }

        internal static Point3d ClosestOnTriangle(Point3d p, Point3d a, Point3d b, Point3d c, out double wa, out double wb, out double wc)
        {
            Vector3d ab = b - a, ac = c - a, ap = p - a;
            double d1 = ab * ap, d2 = ac * ap;
            if (d1 <= 0 && d2 <= 0) { wa = 1; wb = 0; wc = 0; return a; }
            Vector3d bp = p - b;
            double d3 = ab * bp, d4 = ac * bp;
            if (d3 >= 0 && d4 <= d3) { wa = 0; wb = 1; wc = 0; return b; }
            double vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0)
            {
                double v = d1 / (d1 - d3);
                wa = 1 - v; wb = v; wc = 0; return a + ab * v;
            }
            Vector3d cp = p - c;
            double d5 = ab * cp, d6 = ac * cp;
            if (d6 >= 0 && d5 <= d6) { wa = 0; wb = 0; wc = 1; return c; }
            double vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0)
            {
                double w = d2 / (d2 - d6);
                wa = 1 - w; wb = 0; wc = w; return a + ac * w;
            }
            double va = d3 * d6 - d5 * d4;
            if (va <= 0 && (d4 - d3) >= 0 && (d5 - d6) >= 0)
            {
                double w = (d4 - d3) / ((d4 - d3) + (d5 - d6));
                wa = 0; wb = 1 - w; wc = w; return b + (c - b) * w;
            }
            double denom = va + vb + vc;
            if (Math.Abs(denom) < 1e-300) { wa = 1; wb = 0; wc = 0; return a; }
            double vv = vb / denom, ww = vc / denom;
            wa = 1 - vv - ww; wb = vv; wc = ww;
            return a + ab * vv + ac * ww;
        }

        // ---- kernel work answered plainly --------------------------------------------------

        /// <summary>Splitting needs the kernel: none is done here.</summary>
        public Mesh[] Split(Plane plane) => null;

        // ---- construction ------------------------------------------------------------------


        /// <summary>A box with each side divided into a grid, faces pointing outward.</summary>
        public static Mesh CreateFromBox(Box box, int xCount, int yCount, int zCount)
        {
            if (!box.IsValid) return null;
            return CreateFromCorners(box.GetCorners(), xCount, yCount, zCount);
        }


        private static Mesh CreateFromCorners(Point3d[] c, int nx, int ny, int nz)
        {
            if (c == null || c.Length != 8) return null;
            nx = Math.Max(1, nx); ny = Math.Max(1, ny); nz = Math.Max(1, nz);
            Mesh m = new Mesh();
            // Corners run 0-3 round the bottom and 4-7 round the top; each side lists its corners
            // counter-clockwise seen from outside.
            void Side(Point3d p0, Point3d p1, Point3d p2, Point3d p3, int nu, int nv)
            {
                int start = m.m_vertices.Count;
                for (int j = 0; j <= nv; j++)
                    for (int i = 0; i <= nu; i++)
                    {
                        double u = (double)i / nu, v = (double)j / nv;
                        Point3d bottom = p0 + (p1 - p0) * u;
                        Point3d top = p3 + (p2 - p3) * u;
                        m.m_vertices.Add(bottom + (top - bottom) * v);
                    }
                for (int j = 0; j < nv; j++)
                    for (int i = 0; i < nu; i++)
                    {
                        int a = start + j * (nu + 1) + i;
                        m.m_faces.Add(new MeshFace(a, a + 1, a + nu + 2, a + nu + 1));
                    }
            }
            Side(c[0], c[3], c[2], c[1], ny, nx); // bottom, facing down
            Side(c[4], c[5], c[6], c[7], nx, ny); // top
            Side(c[0], c[1], c[5], c[4], nx, nz); // front
            Side(c[1], c[2], c[6], c[5], ny, nz); // right
            Side(c[2], c[3], c[7], c[6], nx, nz); // back
            Side(c[3], c[0], c[4], c[7], ny, nz); // left
            m.CombineIdenticalCore();
            if (m.SignedVolume() < 0) m.Flip(false, false, true);
            m.RebuildNormals();
            return m;
        }

        /// <summary>A fan of triangles from the first corner (a triangle or a quad for three or four
        /// corners). Right for convex outlines; concave outlines are not triangulated properly.</summary>
        public static Mesh CreateFromClosedPolyline(Polyline polyline)
        {
            if (polyline == null || polyline.Count < 4 || polyline[0].DistanceTo(polyline[polyline.Count - 1]) > RhinoMath.ZeroTolerance) return null;
            List<Point3d> pts = new List<Point3d>();
            for (int i = 0; i < polyline.Count - 1; i++) pts.Add(polyline[i]);
            if (pts.Count < 3) return null;
            Mesh m = new Mesh();
            m.m_vertices.AddRange(pts);
            if (pts.Count == 3) m.m_faces.Add(new MeshFace(0, 1, 2));
            else if (pts.Count == 4) m.m_faces.Add(new MeshFace(0, 1, 2, 3));
            else for (int i = 1; i + 1 < pts.Count; i++) m.m_faces.Add(new MeshFace(0, i, i + 1));
            m.RebuildNormals();
            return m;
        }

        /// <summary>Meshing a brep needs the kernel: an empty array.</summary>
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters) => new Mesh[0];


        /// <summary>Meshing an extrusion needs the kernel: null.</summary>
        public static Mesh CreateFromExtrusion(Extrusion extrusion, MeshingParameters meshingParameters) => null;

        /// <summary>Subdividing needs the kernel: null.</summary>
        public static Mesh CreateFromSubD(SubD subd, int displayDensity) => null;

        /// <summary>Piping needs the kernel: null.</summary>
        public static Mesh CreateFromCurvePipe(Curve curve, double radius, int segments, int accuracy, MeshPipeCapStyle capType, bool faceted, IEnumerable<Interval> intervals) => null;

        /// <summary>Mesh booleans need the kernel: null.</summary>
        public static Mesh[] CreateBooleanIntersection(IEnumerable<Mesh> firstSet, IEnumerable<Mesh> secondSet) => null;

        // ---- geometry base -----------------------------------------------------------------

        public override Rhino.DocObjects.ObjectType ObjectType => Rhino.DocObjects.ObjectType.Mesh;

        /// <summary>Valid when it has vertices and faces and every face names three or four distinct vertices in range.</summary>
        public override bool IsValid => m_vertices.Count > 0 && m_faces.Count > 0 && m_faces.All(f => f.IsValid(m_vertices.Count)) && m_vertices.All(p => p.IsValid);

        public override GeometryBase Duplicate() => DuplicateMesh();

        /// <summary>Moves every vertex; normals that were there are computed again.</summary>
        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < m_vertices.Count; i++)
            {
                Point3d p = m_vertices[i];
                p.Transform(xform);
                m_vertices[i] = p;
            }
            // Any existing normals are recomputed from the moved faces, so custom normals are
            // lost. RhinoCommon transforms the existing normal vectors instead.
            bool b_faceNormals = m_faceNormals.Count > 0, b_normals = m_normals.Count > 0;
            if (b_faceNormals || b_normals) ComputeFaceNormalsCore();
            if (b_normals) ComputeVertexNormalsCore();
            return true;
        }

        internal override IEnumerable<Point3d> HullPoints() => m_vertices;

    }
}
