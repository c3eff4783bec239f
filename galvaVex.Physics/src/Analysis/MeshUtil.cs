/*
 * Turns Rhino document objects into single joined meshes and judges whether a rigid body resting
 * on a ground contact stays upright, tips, rolls or is marginal. For meshes, FromObject prefers
 * the object's cached render meshes and falls back to meshing its geometry, while ForBody walks
 * block instances recursively and appends every piece, transformed to world space, into one mesh.
 * For stability, Evaluate projects the centre of mass onto the contact's ground plane and measures
 * its margin against the support hull. BuildEdges then turns each hull edge into a tipping angle
 * and force, Judge picks the verdict, and AddVerdictNotes appends warnings.
 */
namespace galvaVex.Physics.Analysis
{
  public static class MeshUtil
  {
    public static Rhino.Geometry.Mesh FromObject(Rhino.DocObjects.RhinoObject p_object)
    {
      if (p_object == null) return null;
      // Cached render meshes win; geometry is meshed only when Join finds no faces in them.
      return CachedRenderMesh(p_object) ?? FromGeometry(p_object.Geometry);
    }

    public static Rhino.Geometry.Mesh CachedRenderMesh(Rhino.DocObjects.RhinoObject p_object)
    {
      if (p_object == null) return null;
      Rhino.Geometry.Mesh[] meshes;
      // An exception from GetMeshes is treated as having no cached mesh, so FromObject falls back
      // to meshing the geometry.
      try { meshes = p_object.GetMeshes(Rhino.Geometry.MeshType.Render); }
      catch { meshes = null; }
      return Join(meshes);
    }

    public static Rhino.Geometry.Mesh ForBody(System.Collections.Generic.IList<Rhino.DocObjects.RhinoObject> v_objects)
    {
      if (v_objects == null) return null;
      Rhino.Geometry.Mesh a_mesh = new Rhino.Geometry.Mesh();
      foreach (Rhino.DocObjects.RhinoObject a_object in v_objects) Collect(a_object, Rhino.Geometry.Transform.Identity, a_mesh, 0);
      // An empty result is returned as null, never as a mesh with no faces.
      return a_mesh.Faces.Count > 0 ? a_mesh : null;
    }

    private static void Collect(Rhino.DocObjects.RhinoObject p_object, Rhino.Geometry.Transform p_xform, Rhino.Geometry.Mesh p_target, int n_depth)
    {
      // Recursion stops after 16 nesting levels, and anything deeper adds nothing to the mesh.
      if (p_object == null || n_depth >= 16) return;

      Rhino.DocObjects.InstanceObject a_instance = p_object as Rhino.DocObjects.InstanceObject;
      if (a_instance != null)
      {
        Rhino.DocObjects.InstanceDefinition a_definition = a_instance.InstanceDefinition;
        if (a_definition == null) return;
        // The outer transform is applied after the instance's own transform, so children of nested
        // blocks land in world space.
        Rhino.Geometry.Transform a_nested = p_xform * a_instance.InstanceXform;
        foreach (Rhino.DocObjects.RhinoObject a_child in a_definition.GetObjects()) Collect(a_child, a_nested, p_target, n_depth + 1);
        return;
      }

      Rhino.Geometry.Mesh a_copy = FromObject(p_object);
      if (a_copy == null) return;
      // The identity case skips transforming, and a piece whose Transform fails is dropped rather
      // than appended in the wrong place.
      if (!p_xform.Equals(Rhino.Geometry.Transform.Identity) && !a_copy.Transform(p_xform)) return;
      p_target.Append(a_copy);
    }

    public static Rhino.Geometry.Mesh FromGeometry(Rhino.Geometry.GeometryBase p_geometry, int n_subDLevel = 3)
    {
      switch (p_geometry)
      {
        case null: return null;
        // The document's mesh is duplicated so that callers can transform or append the result
        // without altering it.
        case Rhino.Geometry.Mesh a_mesh: return (Rhino.Geometry.Mesh) a_mesh.Duplicate();
        case Rhino.Geometry.Brep a_brep: return Join(Rhino.Geometry.Mesh.CreateFromBrep(a_brep, Rhino.Geometry.MeshingParameters.FastRenderMesh));
        // An Extrusion is a Surface in RhinoCommon, so this case must stay above the Surface case.
        case Rhino.Geometry.Extrusion a_extrusion: return Join(Rhino.Geometry.Mesh.CreateFromBrep(a_extrusion.ToBrep(), Rhino.Geometry.MeshingParameters.FastRenderMesh));
        // A SubD is meshed at subdivision level n_subDLevel (default 3) and is not passed through
        // Join.
        case Rhino.Geometry.SubD a_subD: return Rhino.Geometry.Mesh.CreateFromSubD(a_subD, n_subDLevel);
        case Rhino.Geometry.Surface a_surface: return Join(Rhino.Geometry.Mesh.CreateFromBrep(a_surface.ToBrep(), Rhino.Geometry.MeshingParameters.FastRenderMesh));
        default: return null;
      }
    }

    public static Rhino.Geometry.Mesh Join(Rhino.Geometry.Mesh[] v_meshes)
    {
      if (v_meshes == null || v_meshes.Length == 0) return null;
      Rhino.Geometry.Mesh a_mesh = new Rhino.Geometry.Mesh();
      // Null pieces are skipped, and the result is null when no piece had faces.
      foreach (Rhino.Geometry.Mesh a_piece in v_meshes) if (a_piece != null) a_mesh.Append(a_piece);
      return a_mesh.Faces.Count > 0 ? a_mesh : null;
    }
  }

  // Stability verdict
  public enum StabilityVerdict {
    Undefined, Stable, Marginal, Unstable, Rolling, Supported
  }
  public class TippingEdge {
    public Rhino.Geometry.Point3d Start;
    public Rhino.Geometry.Point3d End;
    public double Distance;
    public double AngleDegrees;
    public double TippingForceNewton;
  }
  public class StabilityOptions {
    public double FrictionCoefficient = 0.4;
    /// <summary>
    /// NaN or a non-positive value makes Evaluate push at the centre-of-mass height.
    /// </summary>
    public double PushHeight = double.NaN;
    /// <summary>
    /// Below this tipping angle, an otherwise stable verdict becomes Marginal.
    /// </summary>
    public double MarginalAngleDegrees = 5.0;
  }
  public class StabilityResult {
    public Rhino.Geometry.Point3d CenterOfMass = Rhino.Geometry.Point3d.Unset;
    public Rhino.Geometry.Point3d ProjectedCenter = Rhino.Geometry.Point3d.Unset;
    public StabilityVerdict Verdict;
    public System.Collections.Generic.List<TippingEdge> Edges = new System.Collections.Generic.List<TippingEdge>();
    public TippingEdge CriticalEdge;
    public double CenterHeight;
    public double Margin;
    public double TippingAngleDegrees = double.NaN;
    public double WeightNewton;
    public double SlidingForceNewton;
    public bool SlidesBeforeTipping;
    public double SeismicCoefficient = double.NaN;
    public double PushHeightUsed = double.NaN;
    public double SupportArea;
    public HullKind HullKind;
    public System.Collections.Generic.List<string> Warnings = new System.Collections.Generic.List<string>();
  }
  public static class StabilityEvaluator
  {
    public const double STANDARD_GRAVITY = 9.80665;
    // Thinness ratio below which a curved support's footprint is treated as
    // strip-like, making the body roll rather than tip.
    private const double ROLLING_THINNESS = 0.05;

    public static StabilityResult Evaluate(Model.RigidBody p_body, ContactResult p_contact, StabilityOptions p_options, double f_tolerance)
    {
      StabilityResult a_result = new StabilityResult();
      // With null inputs the result stays Undefined and carries no warnings.
      if (p_body == null || p_contact == null) return a_result;
      a_result.HullKind = p_contact.Hull.Kind;
      a_result.SupportArea = p_contact.Hull.Area;

      // A degenerate body returns with hull kind and area filled in, but with zero weight.
      if (p_body.IsDegenerate) { a_result.Warnings.Add(GL.L.STR("Mass is zero")); return a_result; }

      // Mass is divided by 1000 before gravity is applied, so a Mass of 2000 gives 2 × 9.80665 =
      // 19.6133 N.
      a_result.WeightNewton = p_body.Mass / 1000.0 * STANDARD_GRAVITY;
      a_result.SlidingForceNewton = p_options.FrictionCoefficient * a_result.WeightNewton;

      a_result.CenterOfMass = p_body.CenterOfMass;
      Rhino.Geometry.Plane a_plane = p_contact.GroundPlane;
      // This is the signed height along the plane normal, and it is negative when the centre lies
      // below the ground.
      a_result.CenterHeight = (p_body.CenterOfMass - a_plane.Origin) * a_plane.ZAxis;

      double d_u, d_v;
      // The centre's plane parameters give the 2D point that is compared with the hull points.
      a_plane.ClosestParameter(p_body.CenterOfMass, out d_u, out d_v);
      Rhino.Geometry.Point2d a_projected = new Rhino.Geometry.Point2d(d_u, d_v);
      a_result.ProjectedCenter = a_plane.PointAt(d_u, d_v);

      if (p_contact.Hull.Kind == HullKind.Empty) { a_result.Warnings.Add(GL.L.STR("Cannot judge without contact")); return a_result; }

      a_result.Margin = ConvexHull2d.SignedMargin(p_contact.Hull, a_projected, f_tolerance);

      // At zero height the seismic coefficient would divide by about zero, so the verdict comes
      // only from the margin's sign.
      if (a_result.CenterHeight <= f_tolerance)
      {
        a_result.Warnings.Add(GL.L.STR("Center of mass at or below ground"));
        a_result.Verdict = a_result.Margin >= 0.0 ? StabilityVerdict.Stable : StabilityVerdict.Unstable;
        return a_result;
      }

      double d_pushHeight = double.IsNaN(p_options.PushHeight) || p_options.PushHeight <= 0.0 ? a_result.CenterHeight : p_options.PushHeight;
      a_result.PushHeightUsed = d_pushHeight;

      BuildEdges(p_contact.Hull, a_plane, a_projected, a_result, d_pushHeight);
      if (a_result.CriticalEdge != null)
      {
        a_result.TippingAngleDegrees = a_result.CriticalEdge.AngleDegrees;
        // The seismic coefficient is the critical distance over the height, for example 0.2 / 0.5
        // = 0.4.
        a_result.SeismicCoefficient = a_result.CriticalEdge.Distance / a_result.CenterHeight;
        // The body slides first when the friction force is smaller than the push needed to tip it
        // over the critical edge.
        a_result.SlidesBeforeTipping = a_result.SlidingForceNewton < a_result.CriticalEdge.TippingForceNewton;
      }

      a_result.Verdict = Judge(p_contact, a_result, p_options);
      AddVerdictNotes(p_contact, a_result);
      return a_result;
    }

    private static StabilityVerdict Judge(ContactResult p_contact, StabilityResult p_result, StabilityOptions p_options)
    {
      // The checks run in order, so rolling overrides every other verdict, and a negative margin
      // is unstable even with a steep tipping angle.
      if (IsRolling(p_contact)) return StabilityVerdict.Rolling;
      if (p_contact.Hull.IsDegenerate) return StabilityVerdict.Unstable;
      if (p_contact.ToleranceInduced) return StabilityVerdict.Unstable;
      if (p_result.Margin < 0.0) return StabilityVerdict.Unstable;
      if (!double.IsNaN(p_result.TippingAngleDegrees) && p_result.TippingAngleDegrees < p_options.MarginalAngleDegrees) return StabilityVerdict.Marginal;
      return StabilityVerdict.Stable;
    }

    private static bool IsRolling(ContactResult p_contact)
    {
      // Rolling needs curved support and no planar support at all.
      if (!p_contact.HasCurvedSupport || p_contact.HasPlanarSupport) return false;
      // No planar support: a degenerate ground foot is an edge or a point.
      if (p_contact.NonCurvedHull.IsDegenerate) return true;
      return Thinness(p_contact.NonCurvedHull) <= ROLLING_THINNESS;
    }

    /// <summary>
    /// For each hull edge, the width is the largest perpendicular distance of any hull point from
    /// that edge's line. The ratio of the smallest width to the largest is returned. For a 10 × 0.4
    /// rectangle the widths are 0.4 and 10, giving 0.04, which is at most ROLLING_THINNESS, so the
    /// body rolls.
    /// </summary>
    private static double Thinness(Hull2d p_hull)
    {
      System.Collections.Generic.List<Rhino.Geometry.Point2d> a_points = p_hull.Points;
      // A hull of one or two points counts as perfectly thin (0).
      if (a_points.Count < 3) return 0.0;
      double d_minHalfWidth = double.MaxValue;
      double d_maxHalfWidth = 0.0;
      for (int i = 0; i < a_points.Count; i++)
      {
        Rhino.Geometry.Point2d a_origin = a_points[i];
        Rhino.Geometry.Vector2d a_edge = a_points[(i + 1) % a_points.Count] - a_origin;
        // Zero-length edges give no direction and are skipped.
        if (!a_edge.Unitize()) continue;
        double d_halfWidth = 0.0;
        foreach (Rhino.Geometry.Point2d a_point in a_points)
        {
          Rhino.Geometry.Vector2d a_relative = a_point - a_origin;
          double d_across = System.Math.Abs(a_relative.X * a_edge.Y - a_relative.Y * a_edge.X);
          if (d_across > d_halfWidth) d_halfWidth = d_across;
        }
        if (d_halfWidth < d_minHalfWidth) d_minHalfWidth = d_halfWidth;
        if (d_halfWidth > d_maxHalfWidth) d_maxHalfWidth = d_halfWidth;
      }
      if (d_maxHalfWidth <= Rhino.RhinoMath.ZeroTolerance || d_minHalfWidth == double.MaxValue) return 0.0;
      return d_minHalfWidth / d_maxHalfWidth;
    }

    private static void AddVerdictNotes(ContactResult p_contact, StabilityResult p_result)
    {
      if (p_contact.Hull.Kind == HullKind.Point) p_result.Warnings.Add(GL.L.STR("Point contact verdict"));
      else if (p_contact.Hull.Kind == HullKind.Segment) p_result.Warnings.Add(GL.L.STR("Line contact verdict"));
      // The message shows both forces to three decimals.
      if (p_result.SlidesBeforeTipping) p_result.Warnings.Add(GL.L.STR("Slides before tipping", p_result.SlidingForceNewton.ToString("F3"), p_result.CriticalEdge.TippingForceNewton.ToString("F3")));
    }

    private static void BuildEdges(Hull2d p_hull, Rhino.Geometry.Plane p_plane, Rhino.Geometry.Point2d p_projected, StabilityResult p_result, double f_pushHeight)
    {
      System.Collections.Generic.List<Rhino.Geometry.Point2d> a_points = p_hull.Points;
      if (a_points.Count == 0) return;

      // A single contact point becomes one edge with Start equal to End, and the distance is
      // measured to that point.
      if (a_points.Count == 1)
      {
        double d_distance = p_projected.DistanceTo(a_points[0]);
        TippingEdge a_point = new TippingEdge {
          Start = p_plane.PointAt(a_points[0].X, a_points[0].Y), End = p_plane.PointAt(a_points[0].X, a_points[0].Y),
          Distance = d_distance,
          AngleDegrees = Rhino.RhinoMath.ToDegrees(System.Math.Atan2(d_distance, p_result.CenterHeight)),
          TippingForceNewton = f_pushHeight > 0.0 ? p_result.WeightNewton * d_distance / f_pushHeight : double.PositiveInfinity };
        p_result.Edges.Add(a_point);
        p_result.CriticalEdge = a_point;
        return;
      }

      // A two-point hull is one segment, so it is not closed back to its start.
      int n_segmentCount = a_points.Count == 2 ? 1 : a_points.Count;
      for (int i = 0; i < n_segmentCount; i++)
      {
        Rhino.Geometry.Point2d a_a = a_points[i];
        Rhino.Geometry.Point2d a_b = a_points[(i + 1) % a_points.Count];
        double d_distance = DistanceToLine(a_a, a_b, p_projected);
        TippingEdge a_edge = new TippingEdge {
          Start = p_plane.PointAt(a_a.X, a_a.Y), End = p_plane.PointAt(a_b.X, a_b.Y),
          Distance = d_distance,
          AngleDegrees = Rhino.RhinoMath.ToDegrees(System.Math.Atan2(d_distance, p_result.CenterHeight)) };
        // The force comes from a moment balance, W·d = F·h. For example, 19.6133 N × 0.1 / 0.5 =
        // 3.92 N, and the force is infinite when the push height is zero or less.
        a_edge.TippingForceNewton = f_pushHeight > 0.0 ? p_result.WeightNewton * d_distance / f_pushHeight : double.PositiveInfinity;
        p_result.Edges.Add(a_edge);
        // The critical edge is the one nearest the projected centre, and it has both the smallest
        // angle and the smallest force. When distances tie, the first edge is kept.
        if (p_result.CriticalEdge == null || d_distance < p_result.CriticalEdge.Distance) p_result.CriticalEdge = a_edge;
      }
    }

    private static double DistanceToLine(Rhino.Geometry.Point2d p_a, Rhino.Geometry.Point2d p_b, Rhino.Geometry.Point2d p_point)
    {
      double d_dx = p_b.X - p_a.X;
      double d_dy = p_b.Y - p_a.Y;
      double d_length = System.Math.Sqrt(d_dx * d_dx + d_dy * d_dy);
      // When the endpoints coincide, the point-to-point distance is used instead.
      if (d_length <= 0.0) return p_point.DistanceTo(p_a);
      // The 2D cross product divided by the edge length gives the distance to the infinite line.
      // For a = (0,0), b = (2,0) and p = (1,3), this is |2·3 − 0| / 2 = 3.
      return System.Math.Abs(d_dx * (p_point.Y - p_a.Y) - d_dy * (p_point.X - p_a.X)) / d_length;
    }
  }

  public enum AccuracyMode { Exact, Fast }
  public enum BodyMode { AllAsOne, ByTopGroup, ByProximity, Separate }
  public enum GroundMode { DominantObject, WorldXY, FromCPlane, Custom }
  public enum DensityOrigin { AttributeUserText, GeometryUserText, MaterialTable, Inherited, Override, Default }
  public enum FrictionOrigin { UserText, MaterialTable, Override, Default }
  public enum ForceFailureMode { None, Tip, Slide, Lift }
  public enum ContactSource { PlanarFace, EdgeOrVertex, CurvedFace, CurvedTangency, MeshVertex }

  public delegate void AnalysisProgress(int n_done, int n_total, string s_stage);
}
