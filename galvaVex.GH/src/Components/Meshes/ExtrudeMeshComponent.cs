/*
 * Extrudes a mesh into a closed solid. A copy of the base is turned so its faces point away from
 * the extrusion vector, a translated and reversed copy becomes the top, and a quad wall is built
 * over each segment of the base's naked edges. The three parts are appended and their shared
 * vertices merged. Orient then splits the result into disjoint pieces and makes each one face
 * outward through Unify. The input mesh is left unchanged because all work happens on a duplicate.
 * A zero vector or a base with no naked edges stops with a warning, and an unclosed result is
 * still output with a remark.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace galvaVex.GH.Components.Meshes
{
    /// <summary>
    /// Extrudes a mesh along a vector: a copy of the base raised by the
    /// vector, closed with walls along the naked edges.
    /// </summary>
    public class ExtrudeMeshComponent : GadgetComponent
    {
        public ExtrudeMeshComponent()
          : base("Extrude Mesh", "Extr", "Extrude a mesh along a vector, closing it with walls and a top",
              "galvaVex", "Mesh")
        { }

        public override Guid ComponentGuid
        {
            get { return new Guid("68a1132d-fdd0-487b-8426-eb0426df6e37"); }
        }

        protected override System.Drawing.Bitmap Icon => Res.Icon("Extrude_Mesh");

        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh (M)", "M", "Base mesh", GH_ParamAccess.item);
            pManager.AddVectorParameter("Direction (D)", "D", "Extrusion direction", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Extruded mesh (E)", "E", "Extruded mesh", GH_ParamAccess.item);
        }

        protected override void Solve(IGH_DataAccess DA)
        {
            Mesh input = null;
            Vector3d dir = Vector3d.Zero;

            if (!DA.GetData(0, ref input) || input == null) return;
            // Direction has no default and is not optional, so without it nothing is output.
            if (!DA.GetData(1, ref dir)) return;

            // A zero vector would put the top on the base and give walls of no height.
            if (dir.IsZero)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Direction is a zero vector.");
                return;
            }

            // Working on a copy keeps the face flips below from changing the caller's mesh.
            Mesh src = input.DuplicateMesh();

            // Face normals must be current before the loop, which tests each one against dir.
            src.FaceNormals.ComputeFaceNormals();
            for (int i = 0; i < src.Faces.Count; i++)
            {
                // Turn any face that points along the extrusion the other way.
                if (src.FaceNormals[i] * dir <= 0) continue;
                // Reversing the vertex order turns the face: A,B,C,D becomes D,C,B,A for a quad,
                // and A,B,C becomes C,B,A for a triangle. Only faces whose dot product with dir is
                // above 0 reach here; a face at exactly 0 is left as it is.
                MeshFace f = src.Faces[i];
                if (f.IsQuad) src.Faces.SetFace(i, f.D, f.C, f.B, f.A);
                else if (f.IsTriangle) src.Faces.SetFace(i, f.C, f.B, f.A);
            }

            // Normals are recomputed because the windings changed, and the summed check below
            // reads these face normals.
            src.FaceNormals.ComputeFaceNormals();
            src.Normals.ComputeNormals();

            // If the summed normals still point along the extrusion, flip the
            // whole base so it faces away from it.
            Vector3d avg = Vector3d.Zero;
            for (int i = 0; i < src.FaceNormals.Count; i++) avg += src.FaceNormals[i];
            // Flip with all three flags reverses vertex normals, face normals and face orientation
            // together.
            if (avg * dir > 0) src.Flip(true, true, true);

            // A base with no boundary has no naked edges, so there is nothing to raise walls from.
            Polyline[] pls = src.GetNakedEdges();
            if (pls == null || pls.Length == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                  "The mesh has no naked edges, so no walls can be built.");
                return;
            }

            Mesh walls = new Mesh();
            foreach (Polyline pline in pls)
            {
                var pts = new List<Point3d>(pline);
                // Each pair of consecutive polyline points makes one quad from the edge and its
                // copy moved by dir, so a polyline of n points gives n-1 quads. Vertices are added
                // fresh for every quad and merged later.
                for (int i = 0; i < pts.Count - 1; i++)
                {
                    int a = walls.Vertices.Add(pts[i]);
                    int b = walls.Vertices.Add(pts[i + 1]);
                    int c = walls.Vertices.Add(pts[i + 1] + dir);
                    int d = walls.Vertices.Add(pts[i] + dir);
                    walls.Faces.AddFace(a, b, c, d);
                }
            }

            // The top is the turned base moved by dir and then flipped, so it faces the opposite
            // way from the base.
            Mesh top = src.DuplicateMesh();
            top.Translate(dir);
            top.Flip(true, true, true);

            src.Normals.ComputeNormals();
            top.Normals.ComputeNormals();

            // Adjacent wall quads share points but were added separately, and merging joins them
            // into one connected strip.
            walls.Vertices.CombineIdentical(true, true);
            walls.FaceNormals.ComputeFaceNormals();
            walls.Normals.ComputeNormals();

            Mesh result = new Mesh();
            result.Append(src);
            result.Append(top);
            result.Append(walls);
            // This second merge stitches the walls to the base and top where their boundary
            // vertices coincide, and Compact drops anything left unused.
            result.Vertices.CombineIdentical(true, true);
            result.Compact();

            // Orient may return a new mesh built from the pieces, so its return value replaces
            // result.
            result = Orient(result);

            // An open result is still passed on; only a remark is raised.
            if (!result.IsClosed)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank,
                  "The result is not closed. Check the base mesh for gaps or non-manifold edges.");

            DA.SetData(0, result);
        }

        /// <summary>
        /// Orients every disjoint piece of the result so that its normals point
        /// out of the solid.
        /// </summary>
        static Mesh Orient(Mesh mesh)
        {
            // Pieces are unified one by one, so one piece's orientation does not decide another's.
            Mesh[] pieces = mesh.SplitDisjointPieces();
            // With a single piece, or when splitting returns nothing, the mesh is oriented in
            // place and returned as is.
            if (pieces == null || pieces.Length <= 1)
            {
                Unify(mesh);
                return mesh;
            }

            Mesh joined = new Mesh();
            foreach (Mesh piece in pieces)
            {
                Unify(piece);
                joined.Append(piece);
            }
            joined.Compact();
            return joined;
        }

        /// <summary>
        /// Changes the given mesh in place, and callers keep using the same object.
        /// </summary>
        static void Unify(Mesh mesh)
        {
            mesh.UnifyNormals();
            // UnifyNormals only agrees the winding; it does not say which way is
            // out, so the piece is turned if its orientation comes out inward.
            if (mesh.SolidOrientation() < 0) mesh.Flip(true, true, true);
            // Normals are rebuilt last so they follow the final winding after any flip.
            mesh.RebuildNormals();
        }
    }
}
