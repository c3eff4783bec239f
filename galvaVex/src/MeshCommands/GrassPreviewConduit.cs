/*
 * Previews a patch of grass blades as a shaded mesh while a command runs. Rebuild lays a jittered
 * 9x9 grid of roots from the corner point, adds one to four blades per root through GrassBlade,
 * and then swaps in the finished mesh and its bounds. PostDrawObjects draws that mesh with the
 * conduit's own material until Dispose disables the conduit and releases the material.
 */
using Rhino.Display;
using Rhino.Geometry;

namespace galvaVex.MeshCommands
{
    /// <summary>
    /// Transient grass draw for command preview. Holds its own persistent
    /// <see cref="DisplayMaterial"/>, disposed with the conduit.
    /// </summary>
    internal sealed class GrassPreviewConduit : DisplayConduit, System.IDisposable
    {
        private const int PATCH = 9;   // 9x9 root grid per patch
        private const int MAX_LEAVES = 4;

        private readonly DisplayMaterial _material = new DisplayMaterial(System.Drawing.Color.FromArgb(86, 140, 62));
        private Mesh _mesh;
        private BoundingBox _box = BoundingBox.Empty;

        /// <summary>World bounds of the grass, for the ground snap probe.</summary>
        public BoundingBox Box { get { return _box; } }

        /// <summary>
        /// Rebuilds the whole 9x9 patch in one pass, including the jittered roots.
        /// </summary>
        public void Rebuild(
            double f_space, double f_angleMin, double f_angleMax,
            double f_width, double f_length, Point3d at, System.Random rand)
        {
            var l_mesh = new Mesh();
            // Scratch buffers for one blade's eight vertices and four faces, shared by every
            // AddLeaf call.
            var v_shape = new Point3d[8];
            var v_faces = new MeshFace[4];

            for (int i = 0; i < PATCH; i++)
            {
                for (int j = 0; j < PATCH; j++)
                {
                    // Each root is offset from its grid point by a jitter in [-space/4, space/4);
                    // with space 1 and i 2, x lands in [1.75, 2.25).
                    double f_x = i * f_space + rand.NextDouble() * f_space / 2 - f_space / 4;
                    double f_y = j * f_space + rand.NextDouble() * f_space / 2 - f_space / 4;
                    var root = new Point3d(at.X + f_x, at.Y + f_y, at.Z);

                    // Gives one to four blades per root.
                    int count = (int)(rand.NextDouble() * 4) + 1;
                    for (int k = 0; k < count; k++)
                        AddLeaf(l_mesh, root, f_angleMin, f_angleMax, f_width, f_length, rand, v_shape, v_faces);
                }
            }

            if (l_mesh.Faces.Count > 0)
            {
                l_mesh.Normals.ComputeNormals();
                l_mesh.Compact();
            }

            // An empty build leaves no mesh, so nothing is drawn and Box is empty.
            _mesh = l_mesh.Faces.Count > 0 ? l_mesh : null;
            _box = _mesh == null ? BoundingBox.Empty : _mesh.GetBoundingBox(true);
        }

        private static void AddLeaf(
            Mesh mesh, Point3d root,
            double f_angleMin, double f_angleMax,
            double f_width, double f_length, System.Random rand,
            Point3d[] v_shape, MeshFace[] v_faces)
        {
            Point3d pt_new = GrassBlade.Tip(root, f_angleMin, f_angleMax, f_length, rand);

            double dz = pt_new.Z - root.Z;
            // Flat or drooping tips get a fixed rise of 0.2, so the curve point still lifts.
            if (dz <= 0.01)
                dz = 0.2;

            // The control point sits 30% of the way to the tip and is raised by less than dz/1.5;
            // with dz 0.3 the lift stays below 0.2.
            var pt_curve = root + (pt_new - root) * 0.3
                           + new Vector3d(0, 0, rand.NextDouble() * dz / 1.5);

            // Skip the whole leaf on a degenerate curve.
            if (!GrassBlade.Shape(root, pt_curve, pt_new, f_width, v_shape, 0))
                return;

            // Offsets this blade's face indices past the vertices already in the mesh.
            int start = mesh.Vertices.Count;
            mesh.Vertices.AddVertices(v_shape);
            GrassBlade.Faces(start, v_faces, 0);
            mesh.Faces.AddFaces(v_faces);
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            if (_mesh == null)
                return;

            e.Display.DrawMeshShaded(_mesh, _material);
        }

        /// <summary>Releases the material the conduit owns.</summary>
        public void Dispose()
        {
            // Stops drawing before the material is released.
            Enabled = false;
            _material.Dispose();
        }
    }
}
