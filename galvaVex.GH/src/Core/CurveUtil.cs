/*
 * Builds and rebuilds NURBS curves: AddNurbsCurve and AddControlPointCurve create curves from
 * point lists, ControlPoints and Knots read a curve back into plain lists, and ChangeDegree and
 * Symmetric join them by extracting control points, reworking them and building a new curve.
 * Symmetric mirrors each curve in a list across a plane by keeping control points from one side,
 * mirroring them onto the other and putting middle points on the plane. Closed curves pass through
 * Rotate and CloseControlPointCurve. Many failures fall back to the input converted to NURBS
 * instead of null. Symmetric emits one entry per input curve so positions stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Collections;
using Rhino.Geometry;

namespace galvaVex.GH.Core
{
    /// <summary>
    /// Static helpers for creating NURBS curves from point lists and for querying
    /// their control structure.
    /// </summary>
    public static class CurveUtil
    {
        /// <summary>
        /// Create a clamped NURBS curve passing through the supplied control points with
        /// explicit knots and optional weights.
        /// </summary>
        /// <param name="v_points">Ordered control points.</param>
        /// <param name="v_knots">Knot vector (clamped, length = points.Count + degree - 1).</param>
        /// <param name="n_degree">Polynomial degree (>= 1).</param>
        /// <param name="v_weights">Optional per-point weights; same length as points if provided.</param>
        public static NurbsCurve AddNurbsCurve(
            IList<Point3d> v_points,
            IList<double> v_knots,
            int n_degree,
            IList<double> v_weights = null)
        {
            // Needs at least two points and more points than the degree, so degree 3 needs four.
            if (v_points == null || v_points.Count < 2) return null;
            if (n_degree < 1) return null;
            if (v_points.Count <= n_degree) return null;

            int n_cpCount = v_points.Count;
            // Rhino stores cp + degree - 1 knots, with no extra end knots. For example, 4 points
            // at degree 3 give 6 knots, and this caps how many supplied knots are copied.
            int n_knotCount = n_cpCount + n_degree - 1;
            // Weights are used only when there is exactly one per point. A weight list of any
            // other length is ignored and the curve is built non-rational.
            bool b_rational = v_weights != null && v_weights.Count == n_cpCount;

            // The constructor takes the order, which is degree + 1.
            NurbsCurve crv_new = new NurbsCurve(3, b_rational, n_degree + 1, n_cpCount);

            for (int i = 0; i < n_cpCount; i++)
            {
                if (b_rational)
                {
                    crv_new.Points.SetPoint(i, v_points[i], v_weights[i]);
                }
                else
                {
                    crv_new.Points.SetPoint(i, v_points[i]);
                }
            }

            if (v_knots != null)
            {
                // Copies the smallest of the expected, supplied and allocated knot counts. A short
                // knot list leaves the remaining knots as the constructor set them, and an
                // overlong one is cut off.
                int n_knt = Math.Min(n_knotCount, Math.Min(v_knots.Count, crv_new.Knots.Count));
                for (int i = 0; i < n_knt; i++)
                {
                    crv_new.Knots[i] = v_knots[i];
                }
            }

            // The curve is returned without an IsValid check.
            return crv_new;
        }

        /// <summary>
        /// Create a NURBS curve using Rhino's control-point curve builder.
        /// </summary>
        public static NurbsCurve AddControlPointCurve(IList<Point3d> v_points, int n_degree)
        {
            // Fewer than two points gives null before Rhino's builder is called, and a builder
            // failure also gives null.
            if (v_points == null || v_points.Count < 2) return null;

            Curve crv_cp = Curve.CreateControlPointCurve(v_points, n_degree);
            // The builder returns a general Curve, so it is converted for callers that read Points
            // and Knots.
            if (crv_cp != null) return crv_cp.ToNurbsCurve();

            return null;
        }

        /// <summary>Return all control points of a NURBS curve in order.</summary>
        public static List<Point3d> ControlPoints(NurbsCurve nc)
        {
            List<Point3d> result = new List<Point3d>();

            // A null curve yields an empty list rather than null. SymmetricPoints relies on this
            // for null entries.
            if (nc == null) return result;

            for (int i = 0; i < nc.Points.Count; i++)
            {
                // Only the location is stored, and weights are not carried into the list.
                result.Add(nc.Points[i].Location);
            }

            return result;
        }

        /// <summary>Return all knot values of a NURBS curve in order.</summary>
        public static double[] Knots(NurbsCurve nc)
        {
            // Null gives an empty array, not null.
            if (nc == null) return new double[0];

            double[] result = new double[nc.Knots.Count];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = nc.Knots[i];
            }

            return result;
        }

        /// <summary>
        /// Re-degree a NURBS curve by re-fitting it with control points sampled from
        /// the existing curve at midpoints (when <paramref name="b_mid"/> is true) or
        /// at the existing control points.
        /// </summary>
        /// <param name="crv">Source curve.</param>
        /// <param name="n_degreeTarget">Desired degree.</param>
        /// <param name="b_mid">When true, sample intermediate points (doubles control count).</param>
        public static NurbsCurve ChangeDegree(Curve crv, int n_degreeTarget, bool b_mid)
        {
            if (crv == null) return null;

            // Working on the NURBS form lets lines, arcs and polycurves share one path.
            NurbsCurve nc_crv = crv.ToNurbsCurve();
            if (nc_crv == null) return null;

            List<Point3d> v_cp = ControlPoints(nc_crv);

            int n_originDegree = nc_crv.Degree;
            // The wrapped control points of a periodic curve are trimmed from both ends: degree /
            // 2 at the start and the rest at the end. For degree 3 with seven control points, that
            // is 1 and 2, so indices 1 to 4 are kept, four points.
            int n_beforeCount = n_originDegree / 2;
            int n_afterCount = n_originDegree - n_beforeCount;

            // At degree 1, closedness stands in for periodicity. The split is then 0 and 1, which
            // drops only the last point that closes the polygon.
            bool b_periodic = n_originDegree == 1 ? nc_crv.IsClosed : nc_crv.IsPeriodic;

            List<Point3d> list_new;

            if (b_periodic)
            {
                List<Point3d> list_periodic = new List<Point3d>();

                for (int i = n_beforeCount; i < v_cp.Count - n_afterCount; i++)
                {
                    list_periodic.Add(v_cp[i]);
                }

                // If trimming leaves nothing, the input's NURBS form is returned unchanged.
                if (list_periodic.Count == 0) return nc_crv;

                if (b_mid)
                {
                    List<Point3d> v_mid = new List<Point3d>();

                    // Each point is followed by the midpoint to the next one.
                    for (int i = 0; i < list_periodic.Count - 1; i++)
                    {
                        v_mid.Add(list_periodic[i]);
                        v_mid.Add((list_periodic[i] + list_periodic[i + 1]) / 2.0);
                    }

                    v_mid.Add(list_periodic[list_periodic.Count - 1]);
                    // A final midpoint between the last and first points closes the loop, so n
                    // points become 2n; for example, 4 give 8.
                    v_mid.Add((list_periodic[0] + list_periodic[list_periodic.Count - 1]) / 2.0);

                    list_new = v_mid;
                }
                else
                {
                    list_new = list_periodic;
                }
            }
            else if (b_mid)
            {
                List<Point3d> v_mid = new List<Point3d>();

                // Open curves get no closing midpoint, so n points become 2n - 1; for example, 4
                // give 7.
                for (int i = 0; i < v_cp.Count - 1; i++)
                {
                    v_mid.Add(v_cp[i]);
                    v_mid.Add((v_cp[i] + v_cp[i + 1]) / 2.0);
                }

                v_mid.Add(v_cp[v_cp.Count - 1]);
                list_new = v_mid;
            }
            else
            {
                // Without midpoints, an open curve is re-fitted through its own control points.
                list_new = v_cp;
            }

            // Tries the target degree first and steps down one at a time until Rhino builds a
            // curve, so the result can have a lower degree than requested. A target below 1 skips
            // the loop and returns the input.
            for (int d = n_degreeTarget; d >= 1; d--)
            {
                NurbsCurve nc_built = NurbsCurve.Create(b_periodic, d, list_new);
                if (nc_built != null) return nc_built;
            }

            return nc_crv;
        }

        /// <summary>
        /// Mirror a list of curves across a plane to produce symmetric NURBS counterparts.
        /// </summary>
        /// <param name="v_crvs">Input curves (lines, arcs, splines). Null entries yield null.</param>
        /// <param name="plane">Mirror plane.</param>
        /// <param name="b_flip">Flip the side classification of control points.</param>
        public static List<NurbsCurve> Symmetric(IList<Curve> v_crvs, Plane plane, bool b_flip)
        {
            List<NurbsCurve> list_curves = new List<NurbsCurve>();

            if (v_crvs == null) return list_curves;

            // Mapping the plane onto WorldXY makes a point's Z its signed offset along the plane
            // normal. That Z, times d_flipMul, is the side test used throughout.
            Transform xform_transPlane = Transform.PlaneToPlane(plane, Plane.WorldXY);
            double d_flipMul = b_flip ? -1.0 : 1.0;
            // The mirror builds the opposite half, and the projection puts points onto the plane
            // itself.
            Transform xform_symmetry = Transform.Mirror(plane.Origin, plane.Normal);
            Transform xform_planeProject = Transform.PlanarProjection(plane);

            // Shared across the whole list: the index of the control point nearest the plane is
            // found on the first closed curve with at least three unique points. It is reused,
            // reset to 0 when out of range, for every later closed curve.
            bool b_checkMove = true;
            int n_symIdx = 0;

            foreach (Curve crv in v_crvs)
            {
                if (crv == null)
                {
                    // A null is added rather than skipped, so output positions match input
                    // positions.
                    list_curves.Add(null);
                    continue;
                }

                // Zero-length curves pass through as NURBS without mirroring.
                if (crv.GetLength() == 0)
                {
                    list_curves.Add(crv.ToNurbsCurve());
                    continue;
                }

                bool b_periodic = crv.IsPeriodic;
                int n_degree = crv.Degree;
                NurbsCurve nc_new;

                if (crv.IsClosed)
                {
                    NurbsCurve nc_curve = crv.ToNurbsCurve();
                    Polyline poly_cp = nc_curve.ControlPolygon();
                    List<Point3d> v_cp = new List<Point3d>();

                    // The control polygon of a closed curve repeats its first point at the end,
                    // a periodic curve repeats its first degree-many points, and the loop leaves
                    // those copies out.
                    int n_wrapped = b_periodic ? Math.Max(1, n_degree) : 1;
                    for (int i = 0; i < poly_cp.Count - n_wrapped; i++)
                    {
                        v_cp.Add(poly_cp[i]);
                    }

                    // With fewer than three unique points, the curve is returned unmirrored.
                    if (v_cp.Count < 3)
                    {
                        list_curves.Add(nc_curve);
                        continue;
                    }

                    if (b_checkMove)
                    {
                        double d_nearestDist = double.MaxValue;

                        // Picks the control point nearest the plane; on ties the earlier index is
                        // kept.
                        for (int i = 0; i < v_cp.Count; i++)
                        {
                            double d_dist = v_cp[i].DistanceTo(plane.ClosestPoint(v_cp[i]));
                            if (d_dist < d_nearestDist)
                            {
                                d_nearestDist = d_dist;
                                n_symIdx = i;
                            }
                        }

                        b_checkMove = false;
                    }

                    if (n_symIdx >= v_cp.Count) n_symIdx = 0;

                    int n_count = v_cp.Count;
                    List<Point3d> v_build = new List<Point3d>();

                    // The side of the point after the walk's start sets the walking direction, so
                    // one half is always taken from the same side of the plane.
                    bool Side(int n_start)
                    {
                        // For example, with start 2 among six points, the point at index 3 is
                        // tested. A negative side makes Rotate walk backwards.
                        Point3d pt_criterion = v_cp[(n_start + 1) % n_count];
                        pt_criterion.Transform(xform_transPlane);
                        return pt_criterion.Z * d_flipMul < 0;
                    }

                    // An even count has no single middle point. This branch first decides whether
                    // the nearest point lies on the plane; if it does, that point and its opposite
                    // are projected onto it.
                    if (n_count % 2 == 0)
                    {
                        double d_nearest = v_cp[n_symIdx].DistanceTo(plane.ClosestPoint(v_cp[n_symIdx]));
                        BoundingBox bb = crv.GetBoundingBox(Transform.ChangeBasis(Plane.WorldXY, plane));
                        double d_distanceZ = Math.Abs(bb.Max.Z - bb.Min.Z);
                        // "On the plane" means closer than a tenth of the height of the curve's
                        // bounding box taken in the plane's basis. For example, a height of 10
                        // with the nearest point 0.5 away counts as on the plane.
                        bool b_onPlane = d_nearest < d_distanceZ / 10;

                        int n_offset = n_symIdx;

                        // Otherwise the walk starts at the first point on the positive side after
                        // flipping, or at index 0 if there is none.
                        if (!b_onPlane)
                        {
                            n_offset = 0;
                            for (int i = 0; i < n_count; i++)
                            {
                                Point3d pt = v_cp[i];
                                pt.Transform(xform_transPlane);
                                if (pt.Z * d_flipMul > 0)
                                {
                                    n_offset = i;
                                    break;
                                }
                            }
                        }

                        // Rotation makes the start entry 0, and Side picks which way the walk
                        // goes.
                        List<Point3d> v_rotated = Rotate(v_cp, n_offset, Side(n_offset));

                        for (int i = 0; i < n_count; i++)
                        {
                            if (b_onPlane)
                            {
                                // On-plane layout for n = 6: entries 0 and 3 are projected onto
                                // the plane, 1 and 2 are kept, and 4 and 5 are mirrors of 2 and 1.
                                if (i == 0 || i == n_count / 2)
                                {
                                    Point3d pt = v_rotated[i];
                                    pt.Transform(xform_planeProject);
                                    v_build.Add(pt);
                                }
                                else if (i > n_count / 2)
                                {
                                    Point3d pt = v_rotated[n_count - i];
                                    pt.Transform(xform_symmetry);
                                    v_build.Add(pt);
                                }
                                else
                                {
                                    v_build.Add(v_rotated[i]);
                                }
                            }
                            else
                            {
                                // Off-plane layout for n = 6: entries 0 to 2 are kept, and 3, 4
                                // and 5 are mirrors of 2, 1 and 0.
                                if (i >= n_count / 2)
                                {
                                    Point3d pt = v_rotated[n_count - i - 1];
                                    pt.Transform(xform_symmetry);
                                    v_build.Add(pt);
                                }
                                else
                                {
                                    v_build.Add(v_rotated[i]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With an odd count, the nearest point is moved onto the plane and becomes
                        // the start. For n = 5, entries 0 to 2 are kept and 3 and 4 are mirrors of
                        // 2 and 1. Only the local copy of the points changes.
                        v_cp[n_symIdx] = plane.ClosestPoint(v_cp[n_symIdx]);
                        List<Point3d> v_rotated = Rotate(v_cp, n_symIdx, Side(n_symIdx));

                        for (int i = 0; i < n_count; i++)
                        {
                            if (i > n_count / 2)
                            {
                                Point3d pt = v_rotated[n_count - i];
                                pt.Transform(xform_symmetry);
                                v_build.Add(pt);
                            }
                            else
                            {
                                v_build.Add(v_rotated[i]);
                            }
                        }
                    }

                    // Repeating the first point closes the control polygon before it goes to
                    // CloseControlPointCurve.
                    v_build.Add(v_build[0]);

                    NurbsCurve nc_closed = CloseControlPointCurve(v_build, n_degree, b_periodic);
                    // If rebuilding fails, the unmirrored NURBS is kept.
                    nc_new = nc_closed ?? nc_curve;
                }
                else
                {
                    // The input is duplicated so that reversing does not change the caller's
                    // curve.
                    Curve crv_new = crv.DuplicateCurve();
                    Point3d pt_criterion = crv_new.PointAtStart;
                    pt_criterion.Transform(xform_transPlane);
                    // The curve is reversed when its start lies on the negative side after
                    // flipping, so the kept first half begins on the non-negative side.
                    if (pt_criterion.Z * d_flipMul < 0) crv_new.Reverse();

                    NurbsCurve nc_split = crv_new.ToNurbsCurve();
                    if (nc_split == null)
                    {
                        list_curves.Add(null);
                        continue;
                    }

                    List<Point3d> v_cp = ControlPoints(nc_split);
                    int n_count = v_cp.Count;
                    int n_half = n_count / 2;

                    // A single control point has no half to mirror.
                    if (n_half < 1)
                    {
                        list_curves.Add(nc_split);
                        continue;
                    }

                    // The layout keeps the count. Four points give p0, p1, mirror(p1), mirror(p0).
                    // Five give p0, p1, p2 moved onto the plane, mirror(p1), mirror(p0).
                    List<Point3d> v_build = new List<Point3d>(v_cp.GetRange(0, n_half));

                    if (n_count % 2 != 0) v_build.Add(plane.ClosestPoint(v_cp[n_half]));

                    for (int i = 0; i < n_half; i++)
                    {
                        Point3d pt = v_cp[n_half - i - 1];
                        pt.Transform(xform_symmetry);
                        v_build.Add(pt);
                    }

                    // Rhino's control-point builder rebuilds the curve at the source degree, so
                    // source knots and weights are not carried over. On failure, the reoriented
                    // curve is kept.
                    NurbsCurve nc_built = AddControlPointCurve(v_build, nc_split.Degree);
                    nc_new = nc_built ?? nc_split;
                }

                list_curves.Add(nc_new);
            }

            return list_curves;
        }

        /// <summary>
        /// Mirror a list of curves across a plane and return their control points as
        /// nested Point3d lists (one inner list per curve).
        /// </summary>
        public static List<List<Point3d>> SymmetricPoints(IList<Curve> v_crvs, Plane plane, bool b_flip)
        {
            List<List<Point3d>> ll_result = new List<List<Point3d>>();

            // A null curve becomes an empty inner list, so inner lists line up with the input
            // curves.
            List<NurbsCurve> list_curves = Symmetric(v_crvs, plane, b_flip);
            foreach (NurbsCurve nc in list_curves)
            {
                ll_result.Add(ControlPoints(nc));
            }

            return ll_result;
        }

        /// <summary>
        /// Reads the points cyclically from n_start. With b_reverse the order runs backwards while
        /// n_start stays first: [a, b, c, d] from 1 gives [b, c, d, a], or [b, a, d, c] when
        /// reversed. The list must not be empty.
        /// </summary>
        private static List<Point3d> Rotate(List<Point3d> v_pts, int n_start, bool b_reverse)
        {
            int n_count = v_pts.Count;
            List<Point3d> v_rotated = new List<Point3d>(n_count);

            for (int i = 0; i < n_count; i++)
            {
                v_rotated.Add(v_pts[(n_start + i) % n_count]);
            }

            if (b_reverse)
            {
                v_rotated.Reverse();
                Point3d pt_last = v_rotated[n_count - 1];
                v_rotated.RemoveAt(n_count - 1);
                v_rotated.Insert(0, pt_last);
            }

            return v_rotated;
        }

        /// <summary>
        /// Convert a list of control points into a closed NURBS curve. When
        /// <paramref name="b_periodic"/> is true the points are passed straight to the
        /// control-point curve builder. Otherwise the last point is temporarily nudged
        /// diagonally, the curve is built, and its last control point is then set back
        /// onto the first one.
        /// </summary>
        private static NurbsCurve CloseControlPointCurve(List<Point3d> v_pts, int n_degree, bool b_periodic)
        {
            if (b_periodic)
            {
                // Periodic input goes straight to the builder, closing duplicate included.
                return AddControlPointCurve(v_pts, n_degree);
            }

            List<Point3d> v_workaround = new List<Point3d>(v_pts);
            // The nudge is a fixed offset of one unit on each axis, whatever the model's scale.
            v_workaround[v_workaround.Count - 1] = v_workaround[v_workaround.Count - 1] + new Vector3d(1.0, 1.0, 1.0);
            NurbsCurve nc_temp = AddControlPointCurve(v_workaround, n_degree);
            // If the nudged build fails, the unmodified points are tried instead.
            if (nc_temp == null) return AddControlPointCurve(v_pts, n_degree);

            List<Point3d> v_controlPointLoc = ControlPoints(nc_temp);
            // Setting the last control point back onto the first closes the curve while keeping
            // the knots the builder produced.
            v_controlPointLoc[v_controlPointLoc.Count - 1] = v_controlPointLoc[0];

            // No weights are passed, so the result is non-rational. If AddNurbsCurve returns null,
            // the nudged curve is returned.
            return AddNurbsCurve(v_controlPointLoc, Knots(nc_temp), n_degree) ?? nc_temp;
        }
    }
}
