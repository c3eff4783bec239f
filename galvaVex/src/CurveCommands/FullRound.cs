namespace galvaVex.CurveCommands;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;

/// <summary>
/// Shared full-round workflow for FullRoundCrv / FullRoundSmooth.
///
/// A full-round replaces the middle of three segments by one round tangent to all three,
/// so the two sides are joined through it.
///
///             |   side A
///             |
///             *
///              \
///               \
///          middle side
///                 \
///                  \
///                   *
///         side B    |
///                   |
/// </summary>
internal static class FullRound
{
    public const string NEED_3_SEGMENTS = "Need 3 segments";
    public const string NO_FULL_ROUND = "No full round";

    /// <summary>
    /// Result of preparing one corner: the two kept sides, the middle and the one circle tangent to all of them.
    /// </summary>
    public sealed class Setup
    {
        public Curve SideA;
        public Curve SideB;
        public Curve Middle;
        public Circle Round;
        public Point3d TouchA;
        public Point3d TouchMiddle;
        public Point3d TouchB;
    }

    /// <summary>
    /// Run the shared pick -> make -> replace workflow.
    /// Either a three-segment polyline, or the three curves themselves: for three separate curves we wait for all three,
    /// then round the two that meet at the middle one's ends. The middle is the one whose other two lie farthest apart.
    ///
    /// Each corner is built on its own.
    /// </summary>
    public static Result Apply(RhinoDoc doc, IList<ObjRef> v_picked
        , Func<Curve, Curve, Curve, (Curve, string, Point3d)> make, Action<string> report)
    {
        /// <summary>
        /// Three separate curves: collect them all first.
        /// </summary>
        var v_curves = new List<Curve>();
        // Stays true only while every picked curve splits into exactly three segments; one curve
        // that does not, or a null curve, switches to the three-separate-curves path below.
        var b_any = true;
        foreach (var by in v_picked)
        {
            var v = by.Curve();
            v_curves.Add(v);
            var v_segs = v?.DuplicateSegments();
            if (v_segs == null || v_segs.Length != 3)
            {
                b_any = false;
            }
        }

        // Three separate curves are taken only when exactly three are picked and none is null; any
        // other mix falls through to the per-polyline loop, which reports each curve that is not
        // three segments.
        if (!b_any && v_picked.Count == 3 && !v_curves.Contains(null))
        {
            var middle = MiddleOf(v_curves);
            // The two sides follow the middle cyclically, so with middle 1 side A is curve 2 and
            // side B is curve 0.
            var i_a = (middle + 1) % 3;
            var i_b = (middle + 2) % 3;

            var (circle, key, textPoint) = make(v_curves[i_a], v_curves[middle], v_curves[i_b]);
            if (circle == null)
            {
                report(key ?? NO_FULL_ROUND);
                return Result.Nothing;
            }

            /// <summary>
            /// The three originals are replaced by one round.
            /// </summary>
            doc.Objects.AddCurve(circle, v_picked[i_a].Object().Attributes);
            if (textPoint.IsValid)
            {
                doc.Objects.AddPoint(textPoint);
            }

            foreach (var by in v_picked)
            {
                // Deletion comes after the add, so a failed make above leaves all three originals
                // untouched.
                doc.Objects.Delete(by, true);
            }
            return Result.Success;
        }

        foreach (var by_corner in v_picked)
        {
            // Each corner is built on its own: a failing curve is reported and skipped, and the
            // others are still replaced.
            var v_segs = by_corner.Curve()?.DuplicateSegments();
            if (v_segs == null || v_segs.Length != 3)
            {
                report(NEED_3_SEGMENTS);
                continue;
            }

            var (circle, key, textPoint) = make(v_segs[0], v_segs[1], v_segs[2]);
            if (circle == null)
            {
                report(key ?? NO_FULL_ROUND);
                continue;
            }

            /// <summary>
            /// A polyline is replaced under its own id so its name / color / layer are kept.
            /// </summary>
            doc.Objects.Replace(by_corner, circle);

            /// <summary>
            /// A point is added where the maker hands one back.
            /// </summary>
            if (textPoint.IsValid)
            {
                doc.Objects.AddPoint(textPoint);
            }
        }
        // Success is returned even when every corner was skipped; the reports are the only sign of
        // failure.
        return Result.Success;
    }

    /// <summary>
    /// The segment removed by the round. With three separate curves it is the one whose two partners lie farthest apart.
    /// </summary>
    private static int MiddleOf(List<Curve> v_curves)
    {
        var i_best = 0;
        // MinValue rather than zero, so a triple whose gaps all measure zero still picks index 0.
        var v_best = double.MinValue;
        for (var i = 0; i < 3; i++)
        {
            var v = v_curves[(i + 1) % 3];
            var other = v_curves[(i + 2) % 3];
            // A pair whose closest points cannot be found counts as gap zero, so it is never
            // chosen over a pair that has a measured gap.
            var gap = v.ClosestPoints(other, out var p_a, out var p_b)
                ? p_a.DistanceTo(p_b) : 0.0;
            if (gap > v_best)
            {
                v_best = gap;
                i_best = i;
            }
        }
        return i_best;
    }

    /// <summary>
    /// Finds the circle tangent to side A, the middle and side B, and cuts both sides back to where they touch it.
    /// </summary>
    public static Setup Prepare(Curve a, Curve middle, Curve b, double tol)
    {
        var v = new Point3d[4];
        // The argument order matters: v[0] is A's meet with the middle, chosen nearest to B, and
        // v[2] is B's meet, chosen nearest to A.
        v[0] = Meet(a, middle, b, tol);
        v[2] = Meet(b, middle, a, tol);
        if (!v[0].IsValid || !v[2].IsValid)
            return null;

        // The chain runs far end of A, A meet, B meet, far end of B, matching the p0..p3 order
        // ChordCentre expects.
        v[1] = FarEnd(a, v[0]);
        v[3] = FarEnd(b, v[2]);

        if (!ChordCentre(v[1], v[0], v[2], v[3], out var centre))
            return null;

        /// <summary>
        /// Start parameters for the fit: each curve's closest point to the chord centre.
        /// </summary>
        if (!a.ClosestPoint(centre, out var t_a)
          || !middle.ClosestPoint(centre, out var t_m)
          || !b.ClosestPoint(centre, out var t_b))
            return null;

        // The fit is iterative and needs the start parameters found above; a poor centre guess can
        // land on a different tangent circle, which the checks below reject.
        var circle = Circle.TryFitCircleTTT(a, middle, b, t_a, t_m, t_b);
        if (!circle.IsValid || circle.Radius <= tol)
            return null;

        /// <summary>
        /// All three have to lie in that circle's own plane.
        /// </summary>
        var plane = circle.Plane;
        if (!a.IsInPlane(plane, tol)
          || !middle.IsInPlane(plane, tol)
          || !b.IsInPlane(plane, tol))
            return null;

        var s = new Setup { Middle = middle, Round = circle };

        if (!a.ClosestPoint(circle.Center, out var t_ta)
          || !middle.ClosestPoint(circle.Center, out var t_tm)
          || !b.ClosestPoint(circle.Center, out var t_tb))
            return null;

        s.TouchA = a.PointAt(t_ta);
        s.TouchMiddle = middle.PointAt(t_tm);
        s.TouchB = b.PointAt(t_tb);

        /// <summary>
        /// A curve that does not actually touch it is a mismatched triple, not a filet.
        /// </summary>
        foreach (var p in new[] { s.TouchA, s.TouchMiddle, s.TouchB })
        {
            // The allowance is ten times the model tolerance, looser than the plane test, because
            // the fit itself is only approximate.
            if (Math.Abs(p.DistanceTo(circle.Center) - circle.Radius) > 10.0 * tol)
                return null;
        }

        // Side A is oriented to end at its touch point and side B to start at its own, so the
        // pieces join as A, round, B.
        s.SideA = Kept(a, t_ta, v[1], true);
        s.SideB = Kept(b, t_tb, v[3], false);
        if (s.SideA == null || s.SideB == null)
            return null;

        return s;
    }

    /// <summary>
    /// The part of a side between its far end and its touch point, oriented so it runs end-to-end round the corner.
    /// </summary>
    private static Curve Kept(Curve side, double t_touch, Point3d far, bool b_endAtTouch)
    {
        // The far end decides which half is kept; on a tie the start is taken as the far end.
        var b_start = side.PointAtStart.DistanceTo(far) <= side.PointAtEnd.DistanceTo(far);
        var d = side.Domain;

        var seg = b_start
            ? side.Trim(d.Min, t_touch)
            : side.Trim(t_touch, d.Max);
        if (seg == null)
            return null;

        // A trim kept from the start already ends at the touch point, so reversal is needed only
        // when that does not match the requested direction.
        if (b_start != b_endAtTouch)
            seg.Reverse();
        return seg;
    }

    /// <summary>
    /// Where one side meets the middle. When the two do not intersect,
    /// the midpoint of their closest points is used instead.
    /// </summary>
    private static Point3d Meet(Curve side, Curve middle, Curve other, double tol)
    {
        var evts = Intersection.CurveCurve(side, middle, tol, tol);
        if (evts != null && evts.Count > 0)
        {
            var pt = Point3d.Unset;
            var best = double.MaxValue;
            foreach (IntersectionEvent evt in evts)
            {
                /// <summary>
                /// Prefer the meet point nearest the other side.
                /// </summary>
                if (!other.ClosestPoint(evt.PointA, out var t))
                    continue;
                var d = other.PointAt(t).DistanceTo(evt.PointA);
                if (d < best)
                {
                    best = d;
                    pt = evt.PointA;
                }
            }
            if (pt.IsValid)
                return pt;
        }

        // Fallback for sides that stop short of the middle; Unset here makes Prepare give up.
        if (!side.ClosestPoints(middle, out var p, out var q))
            return Point3d.Unset;
        return (p + q) / 2.0;
    }

    private static Point3d FarEnd(Curve side, Point3d near)
        => side.PointAtStart.DistanceTo(near) >= side.PointAtEnd.DistanceTo(near)
            ? side.PointAtStart
            : side.PointAtEnd;

    /// <summary>
    /// The centre from the bisector lines at the two corners p1 and p2
    /// of the chain p0, p1, p2, p3.
    /// </summary>
    private static bool ChordCentre(Point3d p0, Point3d p1, Point3d p2, Point3d p3, out Point3d centre)
    {
        centre = Point3d.Unset;

        // The plane goes through p0, p1 and p3, and p2 is pushed onto it, so a slightly non-planar
        // chain still yields one centre; collinear points give an invalid plane and no centre.
        var plane = new Plane(p0, p1, p3);
        if (!plane.IsValid)
            return false;
        p2 = plane.ClosestPoint(p2);

        var d0 = p0 - p1;
        var d1 = p2 - p1;
        var d2 = p3 - p2;
        if (!d0.Unitize() || !d1.Unitize() || !d2.Unitize())
            return false;

        // The sum of the two unit directions at p1 bisects the corner there; at p2 the inward
        // direction to p1 is -d1, so d2 - d1 bisects that corner.
        var via1 = new Line(p1, p1 + d0 + d1);
        var via2 = new Line(p2, p2 + d2 - d1);
        // Parallel bisectors, as for two parallel sides, have no intersection and give no centre.
        if (!Intersection.LineLine(via1, via2, out var a, out _))
            return false;

        centre = via1.PointAt(a);
        return centre.IsValid;
    }
}
