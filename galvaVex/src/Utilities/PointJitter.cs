/*
 * Moves every control point, mesh vertex or SubD control-net point of a curve, surface,
 * single-face untrimmed brep, mesh or SubD by an independent random offset on each axis, within
 * plus or minus the spread. Shaken picks the path by type, and curves and surfaces are converted
 * to NURBS first. Unsupported types, failed conversions and invalid results all come back as null.
 * Every offset is drawn from the caller's Random in point order, so the same seed and geometry
 * give the same result.
 */
using System;
using Rhino.Geometry;

namespace galvaVex.Utilities
{
  /// <summary>Copies of geometry with every control point moved by a random amount, up to the spread
  /// on each axis.</summary>
  internal static class PointJitter
  {
    public static GeometryBase Shaken(GeometryBase geometry, Vector3d spread, Random dice)
    {
      if (geometry == null) return null;
      if (geometry is Mesh mesh) return ShakenMesh(mesh, spread, dice);
      if (geometry is SubD subD) return ShakenSubD(subD, spread, dice);
      if (geometry is Curve curve) return ShakenCurve(curve, spread, dice);

      // Anything that is neither mesh, SubD nor curve must read as a surface; a brep with more
      // than one face, for example, returns null here.
      Surface surface = AsSurface(geometry);
      if (surface == null) return null;
      return ShakenSurface(surface, spread, dice);
    }

    /// <remarks>A brep counts only when it is a single untrimmed face, which stands for its surface.</remarks>
    private static Surface AsSurface(GeometryBase geometry)
    {
      if (geometry is Surface surface) return surface;
      if (geometry is not Brep brep || brep.Faces.Count != 1) return null;
      return brep.Faces[0].IsSurface ? brep.Faces[0].UnderlyingSurface() : null;
    }

    private static Vector3d Nudge(Vector3d spread, Random dice)
    {
      // Three separate draws, X then Y then Z, so each axis moves on its own, and an axis with
      // zero spread never moves.
      return new Vector3d(Spin(spread.X, dice), Spin(spread.Y, dice), Spin(spread.Z, dice));
    }

    private static double Spin(double f_spread, Random dice)
    {
      // NextDouble lies in [0, 1), so the factor lies in [-1, 1); for example, 0.75 with a spread
      // of 2 gives (1.5 - 1) × 2 = 1.0.
      return (dice.NextDouble() * 2.0 - 1.0) * f_spread;
    }

    private static GeometryBase ShakenCurve(Curve curve, Vector3d spread, Random dice)
    {
      NurbsCurve nurbs = curve.ToNurbsCurve();
      if (nurbs == null) return null;
      for (int i = 0; i < nurbs.Points.Count; i++)
      {
        ControlPoint controlpoint = nurbs.Points[i];
        // The weight is passed back unchanged, so a rational curve keeps its weights and only the
        // location moves.
        nurbs.Points.SetPoint(i, controlpoint.Location + Nudge(spread, dice), controlpoint.Weight);
      }
      return nurbs.IsValid ? nurbs : null;
    }

    private static GeometryBase ShakenSurface(Surface surface, Vector3d spread, Random dice)
    {
      NurbsSurface nurbs = surface.ToNurbsSurface();
      if (nurbs == null) return null;
      for (int iu = 0; iu < nurbs.Points.CountU; iu++)
        for (int iv = 0; iv < nurbs.Points.CountV; iv++)
        {
          // A point that cannot be read is skipped and stays where it was.
          if (!nurbs.Points.GetPoint(iu, iv, out Point3d point3d)) continue;
          nurbs.Points.SetPoint(iu, iv, point3d + Nudge(spread, dice), nurbs.Points.GetWeight(iu, iv));
        }
      return nurbs.IsValid ? nurbs : null;
    }

    /// <remarks>Normals are not control points: they are recomputed rather than moved.</remarks>
    private static GeometryBase ShakenMesh(Mesh mesh, Vector3d spread, Random dice)
    {
      Mesh result = mesh.DuplicateMesh();
      if (result == null) return null;
      for (int i = 0; i < result.Vertices.Count; i++)
      {
        Point3d point3d = (Point3d)result.Vertices[i];
        result.Vertices.SetVertex(i, point3d + Nudge(spread, dice));
      }
      result.Normals.ComputeNormals();
      return result.IsValid ? result : null;
    }

    /// <remarks>The control net points move; the evaluation cache is cleared and the tags updated so
    /// the surface follows them.</remarks>
    private static GeometryBase ShakenSubD(SubD subD, Vector3d spread, Random dice)
    {
      SubD result = subD.Duplicate() as SubD;
      if (result == null) return null;
      for (SubDVertex subDVertex = result.Vertices.First; subDVertex != null; subDVertex = subDVertex.Next)
        subDVertex.ControlNetPoint = subDVertex.ControlNetPoint + Nudge(spread, dice);
      result.ClearEvaluationCache();
      result.UpdateAllTagsAndSectorCoefficients();
      return result.IsValid ? result : null;
    }
  }
}
