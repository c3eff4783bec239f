using Rhino;
using Rhino.Geometry;
using System;

namespace galvaVex.MeshCommands
{
    /// <summary>
    /// Procedural grass blade geometry generator.
    /// Each blade: root → mid → tip, 5 along-stations
    /// ALONG = {0, 0.2, 0.6, 0.8, 1} × WIDE = {0, 0.5, 1, 0.5, 0}, fitted with parabola z(t) = f·t²+g·t.
    /// </summary>
    internal static class GrassBlade
    {
        public const int VERTICES = 8;
        public const int FACES = 4;

        private static readonly double[] ALONG = { 0.0, 0.2, 0.6, 0.8, 1.0 };
        private static readonly double[] WIDE = { 0.0, 0.5, 1.0, 0.5, 0.0 };

        /// <summary>
        /// Random tip placement inside the angle cone around +Z, scaled by random length factor.
        /// </summary>
        public static Point3d Tip(Point3d root, double f_angleMin, double f_angleMax, double f_length, Random rand)
        {
            double angle = RhinoMath.ToRadians(rand.NextDouble() * (f_angleMax - f_angleMin) + f_angleMin);
            double rot = RhinoMath.ToRadians(rand.NextDouble() * 360.0);
            double len = (rand.NextDouble() * 0.5 + 0.5) * f_length;

            Vector3d dir = Vector3d.ZAxis;
            dir.Rotate(angle, Vector3d.YAxis);
            dir.Rotate(rot, Vector3d.ZAxis);
            return root + dir * len;
        }

        /// <summary>
        /// Populate 8 vertices for a blade starting at index `n_at`. Writes into shared array `v_out`.
        /// Returns false on degenerate input (caller should fall back).
        /// </summary>
        public static bool Shape(Point3d root, Point3d mid, Point3d tip, double f_width, Point3d[] v_out, int n_at)
        {
            double a = root.DistanceTo(tip);
            // The threshold is 2^-32, used to reject a root and tip that coincide.
            if (a < RhinoMath.ZeroTolerance) return false;

            // Fails when mid is collinear with root and tip, since the plane's Y axis cannot be
            // defined.
            Plane plane = new Plane(root, tip, mid);
            if (!plane.IsValid) return false;
            if (!plane.ClosestParameter(mid, out double b, out double c)) return false;
            // The parabola through (0,0), (a,0) and (b,c) gives f = c/(b²−ab) and g = −a·f.
            // Example: a=10, b=5, c=2 gives d=−25, f=−0.08, g=0.8, so z(5)=2.
            double d = b * b - b * a;
            if (Math.Abs(d) < RhinoMath.ZeroTolerance) return false;
            double f = c / d;
            double g = -a * f;

            // Side is horizontal, perpendicular to the blade's projection; a vertical blade has no
            // side and is rejected.
            Vector3d side = Vector3d.CrossProduct(tip - root, Vector3d.ZAxis);
            if (!side.Unitize()) return false;

            int last = ALONG.Length - 1;
            for (int i = 0; i <= last; ++i)
            {
                double x = a * ALONG[i];
                Point3d pt = plane.PointAt(x, f * x * x + g * x);

                if (i == 0)
                    v_out[n_at] = pt;
                else if (i == last)
                    v_out[n_at + VERTICES - 1] = pt;
                else
                {
                    Vector3d w = side * (WIDE[i] * f_width * 0.5);
                    // Stations 1–3 write slots 1/2, 3/4, 5/6; v_out needs at least n_at+8 entries.
                    v_out[n_at + i * 2 - 1] = pt + w;
                    v_out[n_at + i * 2] = pt - w;
                }
            }
            return true;
        }

        /// <summary>
        /// Emit 4 faces for a blade with 8 consecutive vertices starting at `n_at`.
        /// Vertex layout: 0=root, 1/2=pair1, 3/4=pair2, 5/6=pair3, 7=tip.
        /// </summary>
        public static void Faces(int n_vertexBase, MeshFace[] v_faces, int n_at)
        {
            // Winding is root triangle, two quads, tip triangle; keep the order consistent with
            // Shape's pair layout so normals agree.
            int b = n_vertexBase;
            v_faces[n_at + 0] = new MeshFace(b + 0, b + 2, b + 1);           // root triangle
            v_faces[n_at + 1] = new MeshFace(b + 1, b + 2, b + 4, b + 3);
            v_faces[n_at + 2] = new MeshFace(b + 3, b + 4, b + 6, b + 5);
            v_faces[n_at + 3] = new MeshFace(b + 5, b + 6, b + 7);           // tip triangle
        }
    }
}
