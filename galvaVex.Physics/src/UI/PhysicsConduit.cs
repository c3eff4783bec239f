/*
 * Draws a stability analysis overlay in the Rhino viewport from public fields that the caller
 * fills in and then redraws. CalculateBoundingBox joins every point the overlay could draw, so the
 * view does not clip any of them. DrawOverlay draws the highlight curves first. While Animating it
 * then draws only the tipping preview and returns. Otherwise it draws each body's support, weight
 * line, critical axis, centre of mass and label in its verdict colour, then the applied forces.
 */
using System.Collections.Generic;
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;
using galvaVex.Physics.Analysis;

namespace galvaVex.Physics.UI;

/// <summary>
/// The analysis display: each body's support, centre of mass and label,
/// coloured by its verdict, the applied forces, the tipping preview and the
/// highlighted selection on top.
/// </summary>
public class PhysicsConduit : DisplayConduit {
  /// <summary>
  /// Verdict colours, picked by VerdictColor. STABLE and UNSTABLE also colour the resultant point,
  /// and UNSTABLE colours a failing force.
  /// </summary>
  private static readonly Color STABLE = Color.FromArgb(60, 170, 80);
  private static readonly Color MARGINAL = Color.FromArgb(230, 160, 40);
  private static readonly Color UNSTABLE = Color.FromArgb(215, 60, 50);
  private static readonly Color UNDEFINED = Color.FromArgb(140, 140, 140);
  private static readonly Color ROLLING = Color.FromArgb(40, 165, 190);
  private static readonly Color SUPPORTED = Color.FromArgb(120, 130, 160);

  /// <summary>
  /// Fixed colours that do not depend on a verdict: the weight line, the critical or pivot axis,
  /// the applied forces and the highlight curves.
  /// </summary>
  private static readonly Color GRAVITY = Color.FromArgb(90, 130, 210);
  private static readonly Color AXIS = Color.FromArgb(255, 130, 0);
  private static readonly Color FORCE = Color.FromArgb(180, 60, 200);
  private static readonly Color HIGHLIGHT = Color.FromArgb(255, 150, 200);

  /// <summary>
  /// Alpha on the 0–255 scale for the support polygon fill, so 70 is about 27% opacity.
  /// </summary>
  private const int FILL_ALPHA = 70;

  /// <summary>
  /// Read only when Animating is false.
  /// </summary>
  public List<BodyDisplay> Bodies = new List<BodyDisplay>();
  public bool ShowLabels = true;
  public bool ShowSupport = true;
  public bool ShowCenter = true;
  public bool ShowForce = true;
  /// <summary>
  /// An empty label draws no text dot.
  /// </summary>
  public string ForceLabel = "";

  // Highlighted items, drawn over everything.
  public List<Curve> Highlight = new List<Curve>();

  // The applied load(s) and their resultant.
  public bool HasForce;
  /// <summary>
  /// Only read when HasResultant is true.
  /// </summary>
  public Point3d ResultantPoint = Point3d.Unset;
  public List<Line> ForceArrows = new List<Line>();
  /// <summary>
  /// Only drawn when HasForceEdge is true.
  /// </summary>
  public Line ForceEdge;
  public bool HasForceEdge;
  public bool HasResultant;
  /// <summary>
  /// ResultantHolds picks a green or red asterisk for the resultant, and ForceFails turns the
  /// arrows and the edge red.
  /// </summary>
  public bool ResultantHolds;
  public bool ForceFails;

  // Animation preview (tipping): each body's centre of mass and pivot edge.
  public bool Animating;
  /// <summary>
  /// Read only while Animating. GroundPlane gives the foot of each animated weight line.
  /// </summary>
  public List<AnimatedBody> Animated = new List<AnimatedBody>();
  public Plane GroundPlane = Plane.WorldXY;

  /// <summary>
  /// Any verdict other than the five listed falls to the grey UNDEFINED.
  /// </summary>
  private static Color VerdictColor(galvaVex.Physics.Analysis.StabilityVerdict e_verdict) {
    switch (e_verdict) {
      case galvaVex.Physics.Analysis.StabilityVerdict.Stable:       return STABLE;
      case galvaVex.Physics.Analysis.StabilityVerdict.Marginal:     return MARGINAL;
      case galvaVex.Physics.Analysis.StabilityVerdict.Unstable:     return UNSTABLE;
      case galvaVex.Physics.Analysis.StabilityVerdict.Rolling:      return ROLLING;
      case galvaVex.Physics.Analysis.StabilityVerdict.Supported:    return SUPPORTED;
      default:                                                            return UNDEFINED;
    }
  }

  /// <summary>
  /// Joins both the animated and the static items, whichever mode is on, so switching modes needs
  /// no new bounds. If nothing is added, v_box stays invalid and nothing is included.
  /// </summary>
  protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e) {
    BoundingBox v_box = BoundingBox.Empty;
    foreach (var body in Animated) {
      if (body.CenterOfMass.IsValid) v_box.Union(body.CenterOfMass);
      if (body.HasPivot) {
        v_box.Union(body.Pivot.From);
        v_box.Union(body.Pivot.To);
      }
    }
    foreach (var e_item in Bodies) {
      if (e_item.CenterOfMass.IsValid) v_box.Union(e_item.CenterOfMass);
      if (e_item.Projected.IsValid) v_box.Union(e_item.Projected);
      if (e_item.LabelPoint.IsValid) v_box.Union(e_item.LabelPoint);
      foreach (var p in e_item.Support) v_box.Union(p);
      if (e_item.HasAxis) {
        v_box.Union(e_item.CriticalAxis.From);
        v_box.Union(e_item.CriticalAxis.To);
      }
    }
    if (HasResultant) v_box.Union(ResultantPoint);
    foreach (var e_arrow in ForceArrows) {
      v_box.Union(e_arrow.From);
      v_box.Union(e_arrow.To);
    }
    foreach (var e_curve in Highlight) {
      // false asks for the fast box, which may be larger than the curve.
      if (e_curve != null) v_box.Union(e_curve.GetBoundingBox(false));
    }

    if (v_box.IsValid) e.IncludeBoundingBox(v_box);
  }

  protected override void DrawOverlay(DrawEventArgs e) {
    foreach (var e_curve in Highlight) {
      if (e_curve != null) e.Display.DrawCurve(e_curve, HIGHLIGHT, 3);
    }
    // While animating, the static bodies and the forces are skipped entirely.
    if (Animating) {
      DrawAnimated(e);
      return;
    }
    foreach (var e_item in Bodies) {
      Color v_color = VerdictColor(e_item.Verdict);

      // DrawSupport chooses between a point, edges or a filled polygon from the support count.
      if (ShowSupport) DrawSupport(e, e_item, v_color);

      // Both ends must be valid. The X marks where the centre of mass falls on the support.
      if (ShowCenter && e_item.CenterOfMass.IsValid && e_item.Projected.IsValid) {
        e.Display.DrawDottedLine(e_item.CenterOfMass, e_item.Projected, GRAVITY);
        e.Display.DrawPoint(e_item.Projected, PointStyle.X, 6, v_color);
      }

      // The critical axis follows ShowSupport, not ShowCenter.
      if (ShowSupport && e_item.HasAxis) e.Display.DrawLine(e_item.CriticalAxis, AXIS, 3);

      // Drawn after the dotted line so the point sits on top of it.
      if (ShowCenter && e_item.CenterOfMass.IsValid)
        e.Display.DrawPoint(e_item.CenterOfMass, PointStyle.RoundActivePoint, 7, GRAVITY);

      // A label needs both text and a valid point. The leader line to the centre is added only
      // when the centre is valid.
      if (ShowLabels && !string.IsNullOrEmpty(e_item.Label) && e_item.LabelPoint.IsValid) {
        if (e_item.CenterOfMass.IsValid)
          e.Display.DrawDottedLine(e_item.LabelPoint, e_item.CenterOfMass, v_color);
        e.Display.DrawDot(e_item.LabelPoint, e_item.Label, v_color, Color.White);
      }
    }
    DrawForce(e);
  }

  private void DrawAnimated(DrawEventArgs e) {
    // Only the pivot edge and the weight path are drawn here.
    foreach (var e_body in Animated) {
      if (ShowSupport && e_body.HasPivot)
        e.Display.DrawLine(e_body.Pivot, AXIS, 4);
      if (ShowCenter && e_body.CenterOfMass.IsValid) {
        // Animated bodies carry no projected point, so the foot is found each frame on
        // GroundPlane.
        Point3d v_foot = GroundPlane.ClosestPoint(e_body.CenterOfMass);
        e.Display.DrawDottedLine(e_body.CenterOfMass, v_foot, GRAVITY);
        e.Display.DrawPoint(v_foot, PointStyle.X, 6, GRAVITY);
        e.Display.DrawPoint(e_body.CenterOfMass, PointStyle.RoundActivePoint, 7, GRAVITY);
      }
    }
  }

  private void DrawForce(DrawEventArgs e) {
    if (!ShowForce) return;
    // HasForce with no arrows still draws the edge and the resultant.
    if (!HasForce && ForceArrows.Count == 0) return;
    Color v_color = ForceFails ? UNSTABLE : FORCE;
    if (HasForceEdge) e.Display.DrawLine(ForceEdge, v_color, 4);

    foreach (var v_arrow in ForceArrows) {
      e.Display.DrawArrow(v_arrow, v_color);
      e.Display.DrawPoint(v_arrow.From, PointStyle.ActivePoint, 7, v_color);
    }
    if (HasResultant) {
      // The resultant's colour comes from ResultantHolds alone, apart from ForceFails.
      Color v_point = ResultantHolds ? STABLE : UNSTABLE;
      e.Display.DrawPoint(ResultantPoint, PointStyle.Asterisk, 10, v_point);
      if (!string.IsNullOrEmpty(ForceLabel)) e.Display.DrawDot(ResultantPoint, ForceLabel, v_color, Color.White);
    } else if (!string.IsNullOrEmpty(ForceLabel) && ForceArrows.Count > 0) {
      // No resultant: the label goes at the tip of the first force.
      e.Display.DrawDot(ForceArrows[0].To, ForceLabel, v_color, Color.White);
    }
  }

  /// <summary>
  /// For example, 1 point draws one dot, 2 points draw one segment, and 4 points with a non-Polygon
  /// HullKind draw 3 segments as an open path. Three or more points of a Polygon draw a fill and a
  /// closed outline.
  /// </summary>
  private static void DrawSupport(DrawEventArgs e, BodyDisplay p_body, Color p_color) {
    List<Point3d> v_support = p_body.Support;
    if (v_support.Count == 0) return;

    if (v_support.Count == 1) {
      // A single support point.
      e.Display.DrawPoint(v_support[0], PointStyle.ActivePoint, 9, p_color);
      return;
    }

    if (v_support.Count == 2 || p_body.HullKind != HullKind.Polygon) {
      // Not a polygon: edges, not a filled polygon.
      for (int v_i = 0; v_i + 1 < v_support.Count; v_i++)
        e.Display.DrawLine(v_support[v_i], v_support[v_i + 1], p_color, 3);
      return;
    }

    // The support polygon, transparent over the model, with its edges.
    Color v_fill = Color.FromArgb(FILL_ALPHA, p_color);
    e.Display.DrawPolygon(v_support, v_fill, true);
    // The polyline is open, so Closed repeats the first point to draw the last edge back to the
    // start.
    e.Display.DrawPolyline(Closed(v_support), p_color, 2);
  }

  /// <summary>
  /// Works on a copy, so the body's Support list is left unchanged. An empty list stays empty.
  /// </summary>
  private static List<Point3d> Closed(List<Point3d> p_points) {
    var v_closed = new List<Point3d>(p_points);
    if (v_closed.Count > 0) v_closed.Add(v_closed[0]);
    return v_closed;
  }
}
