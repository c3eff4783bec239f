using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;

namespace galvaVex.CurveCommands
{
  /// <summary>
  /// Pure operations on a <see cref="Polyline"/>: corner detection,
  /// splitting at corners, and smoothing a polyline into a NURBS curve.
  /// </summary>
  internal static class PolylineSplitter
  {
    /// <summary>
    /// Corner points whose turn beats <paramref name="f_limit"/> degrees.
    /// </summary>
    public static List<Point3d> Corners(Polyline line, double f_limit)
    {
      // Points come out in vertex order: the seam vertex of a closed polyline first when it turns,
      // then one per index that Turns reports.
      List<Point3d> list = new List<Point3d>();
      if (line != null && line.IsClosed && line.Count > 2)
      {
        Vector3d direction_0 = line[0] - line[line.Count - 2];
        Vector3d direction_1 = line[1] - line[0];
        if (!direction_0.IsZero && !direction_1.IsZero &&
            RhinoMath.ToDegrees(Vector3d.VectorAngle(direction_0, direction_1)) > f_limit)
          list.Add(line[0]);
      }
      foreach (int n_turn in Turns(line, f_limit))
        list.Add(line[n_turn]);
      return list;
    }

    /// <summary>
    /// Split at corners. A closed polyline is rotated so that its seam is
    /// the first corner. Consecutive pieces share their corner so the
    /// original shape survives intact. No corner -> the line itself.
    /// </summary>
    public static List<Polyline> Split(Polyline line, double f_limit)
    {
      List<Polyline> pieces = new List<Polyline>();
      // Fewer than three vertices means at most one segment, so there is no corner to split at; a
      // null line gives an empty list.
      if (line == null || line.Count < 3)
      {
        if (line != null) pieces.Add(line);
        return pieces;
      }

      Polyline work = line;
      if (line.IsClosed)
      {
        // Turns on a closed polyline never tests the seam vertex itself, since it only compares
        // neighbouring segments.
        List<int> n_seam = Turns(line, f_limit);
        if (n_seam.Count == 0)
        {
          pieces.Add(line);
          return pieces;
        }
        // After rotation the first corner becomes vertex 0 and the last vertex, so no piece runs
        // across the seam.
        work = Rotated(line, n_seam[0]);
      }

      List<int> n_marks = Turns(work, f_limit);
      int n_from = 0;
      foreach (int n_turn in n_marks)
      {
        // The count includes both ends: from vertex 2 to a corner at 5 gives 5 - 2 + 1 = 4 points,
        // and 5 then starts the next piece.
        pieces.Add(Piece(work, n_from, n_turn - n_from + 1));
        n_from = n_turn;
      }
      // The tail runs from the last corner to the final vertex; with no corners it is the whole
      // line.
      pieces.Add(Piece(work, n_from, work.Count - n_from));
      return pieces;
    }

    /// <summary>
    /// Indices into the vertex list whose turn, measured between the two
    /// segments that meet there, beats <paramref name="f_limit"/> degrees.
    /// </summary>
    private static List<int> Turns(Polyline line, double f_limit)
    {
      List<int> list = new List<int>();
      if (line == null) return list;

      Line[] segments = line.GetSegments();
      if (segments == null || segments.Length < 2) return list;

      for (int n_i = 0; n_i < segments.Length - 1; n_i++)
      {
        Vector3d direction_0 = segments[n_i].Direction;
        Vector3d direction_1 = segments[n_i + 1].Direction;
        // A zero-length segment has no direction, so a doubled vertex is never reported as a
        // corner.
        if (direction_0.IsZero || direction_1.IsZero) continue;

        // VectorAngle is 0 for a straight run and 180 for a full reversal, so the limit is
        // compared in that 0 to 180 range.
        double f_turn = RhinoMath.ToDegrees(Vector3d.VectorAngle(direction_0, direction_1));
        // The segment pair n_i and n_i + 1 meets at vertex n_i + 1.
        if (f_turn > f_limit) list.Add(n_i + 1);
      }
      return list;
    }

    private static Polyline Rotated(Polyline line, int n_start)
    {
      // The last vertex of a closed polyline repeats the first, so the distinct vertices are 0 to
      // n_last - 1.
      int n_last = line.Count - 1;
      if (n_last < 1) return line;

      List<Point3d> points = new List<Point3d>(line.Count);
      for (int n_i = 0; n_i <= n_last; n_i++)
        points.Add(line[(n_start + n_i) % n_last]);
      return new Polyline(points);
    }

    private static Polyline Piece(Polyline line, int n_from, int n_count)
    {
      List<Point3d> points = new List<Point3d>(Math.Max(0, n_count));
      // The bound stops at the end of the line even when n_count asks for more.
      for (int n_i = 0; n_i < n_count && n_from + n_i < line.Count; n_i++)
        points.Add(line[n_from + n_i]);
      return new Polyline(points);
    }

    /// <summary>
    /// Smooth a polyline into one NURBS curve: interpolated through its
    /// vertices, rebuilt to a given point count, or fitted within the given
    /// tolerances. Returns null when the polyline is too short to smooth.
    /// </summary>
    public static Curve Smoothed(Polyline line, int n_kind, int n_degree,
      int n_points, double f_tolerance, double f_angleTolerance)
    {
      if (line == null || line.Count < 2) return null;

      // Kind 0 passes through every vertex; kind 1 rebuilds to n_points; any other value fits
      // within the tolerances.
      if (n_kind == 0) return Curve.CreateInterpolatedCurve(line, n_degree);

      NurbsCurve nurbs = line.ToNurbsCurve();
      if (nurbs == null) return null;

      if (n_kind == 1) return nurbs.Rebuild(n_points, n_degree, false);

      return nurbs.Fit(n_degree, f_tolerance, f_angleTolerance);
    }
  }
}
