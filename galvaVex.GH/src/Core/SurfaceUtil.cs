/*
 * Works on NURBS surfaces by splitting them into curves. RowV and RowU turn each line of the
 * control grid into a NURBS curve with the surface's own knots and degree, CurveUtil mirrors or
 * re-degrees those curves, and AddNurbsSurface reassembles the resulting points into a surface.
 * Symmetric mirrors the grid direction whose curves cross the plane more often. ChangeDegree
 * re-fits grid lines in both directions and rebuilds from the curves running along U. Both depend
 * on the U-major flat point order AddNurbsSurface reads, and they return null when the grid cannot
 * be reassembled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace galvaVex.GH.Core
{
    /// <summary>
    /// Static helpers for creating NURBS surfaces from grid point lists, querying
    /// their control structure, mirroring across a plane, and changing degree.
    /// </summary>
    public static class SurfaceUtil
    {
        /// <summary>
        /// Create a NURBS surface from a flat control point list with explicit knot vectors.
        /// </summary>
        public static NurbsSurface AddNurbsSurface(
            int n_u,
            int n_v,
            IList<Point3d> v_points,
            IList<double> v_knotsU,
            IList<double> v_knotsV,
            int n_degreeU,
            int n_degreeV)
        {
            if (v_points == null) return null;
            // At least n_u * n_v points are needed, and extra points are ignored.
            if (v_points.Count < n_u * n_v) return null;

            // The surface is non-rational, and Create takes the order, degree + 1, in each
            // direction.
            NurbsSurface ns_new = NurbsSurface.Create(3, false, n_degreeU + 1, n_degreeV + 1, n_u, n_v);
            if (ns_new == null) return null;

            int n_count = 0;
            // Points are read U-major, at flat index i * n_v + j. For example, with n_v = 4, index
            // 5 goes to (1, 1).
            for (int i = 0; i < n_u; i++)
            {
                for (int j = 0; j < n_v; j++)
                {
                    ns_new.Points.SetControlPoint(i, j, new ControlPoint(v_points[n_count++]));
                }
            }

            if (v_knotsU != null)
            {
                // Knots are copied up to the shorter of the two lengths, and the rest keep the
                // values Create gave them.
                for (int i = 0; i < ns_new.KnotsU.Count && i < v_knotsU.Count; i++)
                {
                    ns_new.KnotsU[i] = v_knotsU[i];
                }
            }
            if (v_knotsV != null)
            {
                for (int i = 0; i < ns_new.KnotsV.Count && i < v_knotsV.Count; i++)
                {
                    ns_new.KnotsV[i] = v_knotsV[i];
                }
            }

            // An invalid surface is reported as null rather than returned.
            if (!ns_new.IsValid) return null;
            return ns_new;
        }

        /// <summary>Build a NURBS curve from the control points along V at a fixed U index.</summary>
        private static NurbsCurve RowV(NurbsSurface ns, int i, double[] k_v, int d_v)
        {
            // The curve reuses the surface's V knots and degree. Through AddNurbsCurve, it is null
            // when there are no more control points than the degree.
            List<Point3d> list_cp = new List<Point3d>();
            for (int j = 0; j < ns.Points.CountV; j++)
            {
                list_cp.Add(ns.Points.GetControlPoint(i, j).Location);
            }
            return CurveUtil.AddNurbsCurve(list_cp, k_v, d_v);
        }

        /// <summary>Build a NURBS curve from the control points along U at a fixed V index.</summary>
        private static NurbsCurve RowU(NurbsSurface ns, int j, double[] k_u, int d_u)
        {
            List<Point3d> list_cp = new List<Point3d>();
            for (int i = 0; i < ns.Points.CountU; i++)
            {
                list_cp.Add(ns.Points.GetControlPoint(i, j).Location);
            }
            return CurveUtil.AddNurbsCurve(list_cp, k_u, d_u);
        }

        private static double[] KnotsU(NurbsSurface ns)
        {
            // Copies the U knot vector into an array that can be passed on to curve and surface
            // builders.
            double[] result = new double[ns.KnotsU.Count];
            for (int i = 0; i < result.Length; i++) result[i] = ns.KnotsU[i];
            return result;
        }

        private static double[] KnotsV(NurbsSurface ns)
        {
            double[] result = new double[ns.KnotsV.Count];
            for (int i = 0; i < result.Length; i++) result[i] = ns.KnotsV[i];
            return result;
        }

        /// <summary>
        /// Whether the curve actually crosses the plane (vs. lying fully on one side
        /// or being on the plane without proper crossings).
        /// </summary>
        private static bool CrossesPlane(Curve crv, Plane plane, double d_tol)
        {
            // Null or zero-length curves never count as crossing.
            if (crv == null || crv.GetLength() <= 0) return false;

            CurveIntersections ci = Intersection.CurvePlane(crv, plane, d_tol);
            if (ci == null) return false;

            Point3d pt_end = crv.PointAtEnd;
            Point3d pt_start = crv.PointAtStart;

            foreach (IntersectionEvent evt in ci)
            {
                // Overlap events are skipped, as are points within tolerance of either end. A
                // curve that meets the plane only at its ends therefore does not count.
                if (!evt.IsPoint) continue;
                if (evt.PointA.DistanceTo(pt_end) <= d_tol) continue;
                if (evt.PointA.DistanceTo(pt_start) <= d_tol) continue;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirror a NURBS surface across a plane by symmetrizing the row/column curves
        /// of the direction that crosses the plane more often. Returns null when the
        /// mirrored surface cannot be rebuilt.
        /// </summary>
        /// <param name="ns">Source surface.</param>
        /// <param name="plane">Mirror plane.</param>
        /// <param name="b_flip">Flip the side classification of control points.</param>
        /// <param name="d_tol">Plane-intersection tolerance.</param>
        public static NurbsSurface Symmetric(NurbsSurface ns, Plane plane, bool b_flip, double d_tol)
        {
            if (ns == null) return null;

            int n_uCount = ns.Points.CountU;
            int n_vCount = ns.Points.CountV;
            int n_uDegree = ns.Degree(0);
            int n_vDegree = ns.Degree(1);

            double[] k_u = KnotsU(ns);
            double[] k_v = KnotsV(ns);

            // v_crvsU holds one curve per U index, each running along V. v_crvsV holds one curve
            // per V index, each running along U.
            List<Curve> v_crvsU = new List<Curve>();
            for (int i = 0; i < n_uCount; i++)
            {
                v_crvsU.Add(RowV(ns, i, k_v, n_vDegree));
            }

            List<Curve> v_crvsV = new List<Curve>();
            for (int j = 0; j < n_vCount; j++)
            {
                v_crvsV.Add(RowU(ns, j, k_u, n_uDegree));
            }

            int n_uInt = 0;
            int n_vInt = 0;

            // n_uInt counts crossing curves that run along U, and n_vInt counts those that run
            // along V.
            foreach (Curve crv in v_crvsV)
            {
                if (CrossesPlane(crv, plane, d_tol)) n_uInt++;
            }
            foreach (Curve crv in v_crvsU)
            {
                if (CrossesPlane(crv, plane, d_tol)) n_vInt++;
            }

            // A strict majority selects the curves along U, and a tie selects the curves along V.
            bool b_uDirection = n_uInt > n_vInt;

            // Null grid curves come back as empty lists, which leads to a null result below.
            List<List<Point3d>> ll_symmetric = CurveUtil.SymmetricPoints(
                b_uDirection ? v_crvsV : v_crvsU,
                plane,
                b_flip);

            // An empty first list means nothing could be mirrored.
            if (ll_symmetric.Count == 0 || ll_symmetric[0].Count == 0) return null;

            List<Point3d> v_controlPoints = new List<Point3d>();
            if (b_uDirection)
            {
                // Curves along U arrive one per V index, so the grid is transposed into U-major
                // order. A curve with fewer points than the first one aborts with null.
                for (int j = 0; j < ll_symmetric[0].Count; j++)
                {
                    for (int i = 0; i < ll_symmetric.Count; i++)
                    {
                        if (j >= ll_symmetric[i].Count) return null;
                        v_controlPoints.Add(ll_symmetric[i][j]);
                    }
                }
            }
            else
            {
                // Curves along V come one per U index, so concatenating them already gives U-major
                // order.
                foreach (List<Point3d> v_row in ll_symmetric)
                {
                    v_controlPoints.AddRange(v_row);
                }
            }

            // The original counts, knots and degrees are reused, so each mirrored curve must keep
            // its control-point count for the points to line up.
            return AddNurbsSurface(n_uCount, n_vCount, v_controlPoints, k_u, k_v, n_uDegree, n_vDegree);
        }

        /// <summary>
        /// Re-degree a NURBS surface by re-fitting its rows and columns with the
        /// target degrees and rebuilding the surface from the re-fitted columns.
        /// </summary>
        public static NurbsSurface ChangeDegree(NurbsSurface ns, int n_du, int n_dv)
        {
            if (ns == null) return null;

            int n_uCount = ns.Points.CountU;
            int n_vCount = ns.Points.CountV;
            int n_uDegree = ns.Degree(0);
            int n_vDegree = ns.Degree(1);

            double[] k_u = KnotsU(ns);
            double[] k_v = KnotsV(ns);

            List<NurbsCurve> v_updatedU = new List<NurbsCurve>();
            for (int i = 0; i < n_uCount; i++)
            {
                // With b_mid false, an open curve is re-fitted through its own control points, so
                // its count stays the same.
                v_updatedU.Add(CurveUtil.ChangeDegree(RowV(ns, i, k_v, n_vDegree), n_dv, false));
            }

            List<NurbsCurve> v_updatedV = new List<NurbsCurve>();
            for (int i = 0; i < n_vCount; i++)
            {
                v_updatedV.Add(CurveUtil.ChangeDegree(RowU(ns, i, k_u, n_uDegree), n_du, false));
            }

            if (v_updatedU.Count == 0 || v_updatedV.Count == 0) return null;
            // Only the first entry of each list supplies counts, degree and knots. The degree is
            // read back because CurveUtil.ChangeDegree may step below the target.
            if (v_updatedU[0] == null || v_updatedV[0] == null) return null;

            // n_uCountNew is the control count of a curve along V, and n_vCountNew is that of a
            // curve along U.
            int n_uCountNew = v_updatedU[0].Points.Count;
            int n_vCountNew = v_updatedV[0].Points.Count;
            int n_uDegreeNew = v_updatedV[0].Degree;
            int n_vDegreeNew = v_updatedU[0].Degree;

            double[] k_uNew = CurveUtil.Knots(v_updatedV[0]);
            double[] k_vNew = CurveUtil.Knots(v_updatedU[0]);

            List<Point3d> v_controlPoints = new List<Point3d>(n_vCountNew * n_uCountNew);
            // Points come only from the curves along U. The outer j walks a curve's control points
            // and the inner i walks the curves, giving index j * n_uCountNew + i. That is U-major
            // order with a U size of n_vCountNew.
            for (int j = 0; j < n_vCountNew; j++)
            {
                for (int i = 0; i < n_uCountNew; i++)
                {
                    // Null is returned when a curve along U is missing, null, or shorter than
                    // required.
                    if (i >= v_updatedV.Count || v_updatedV[i] == null) return null;
                    if (j >= v_updatedV[i].Points.Count) return null;
                    v_controlPoints.Add(v_updatedV[i].Points[j].Location);
                }
            }

            // The argument order puts the control count along U as the U size and the count along
            // V as the V size.
            return AddNurbsSurface(n_vCountNew, n_uCountNew, v_controlPoints, k_uNew, k_vNew, n_uDegreeNew, n_vDegreeNew);
        }

    }
}
