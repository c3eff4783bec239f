/*
 * Standalone geometry helpers: center points of curve or Brep sets, SubD-to-Brep conversion, a
 * slot-shape test, extrusion of a planar face into a solid, outward offsets of closed curves and a
 * side-aware projection onto a Brep. The methods share no state. Failures come back as null,
 * Point3d.Unset or false; ShrinkTrimmedPolySurface changes and returns the Brep it is given rather
 * than a copy.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.DocObjects;

namespace galvaVex.Utilities
{
    public static class GadgetUtilities
    {
        /// <summary>
        /// Shrinks each face to its trimmed region and compacts the Brep in place; the same
        /// instance is returned.
        /// </summary>
        public static Brep ShrinkTrimmedPolySurface(Brep brep)
        {
            if (brep == null) return null;
            brep.Faces.ShrinkFaces();
            brep.Compact();
            return brep;
        }

        /// <summary>
        /// Averages one point per curve without weighting: the area centroid when
        /// AreaMassProperties can be computed, otherwise the accurate bounding-box center. Circles
        /// centered at (0,0,0) and (10,0,0) give (5,0,0); an empty or null sequence returns false
        /// with center Unset.
        /// </summary>
        public static bool GetCurvesCenterPoint(IEnumerable<Curve> curves, out Point3d center, out List<Point3d> individualCenters)
        {
            center = Point3d.Unset;
            individualCenters = new List<Point3d>();

            if (curves == null) return false;

            Vector3d sum = Vector3d.Zero;
            int count = 0;

            foreach (Curve crv in curves)
            {
                AreaMassProperties amp = AreaMassProperties.Compute(crv);
                if (amp != null)
                {
                    individualCenters.Add(amp.Centroid);
                    sum += (Vector3d)amp.Centroid;
                    count++;
                    continue;
                }

                BoundingBox bbox = crv.GetBoundingBox(true);
                individualCenters.Add(bbox.Center);
                sum += (Vector3d)bbox.Center;
                count++;
            }

            if (count > 0)
            {
                center = new Point3d(sum / count);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same averaging as GetCurvesCenterPoint, but the fallback uses the faster non-accurate
        /// bounding box, whose center can differ from the tight box's center.
        /// </summary>
        public static bool GetSurfacesCenterPoint(IEnumerable<Brep> breps, out Point3d center, out List<Point3d> individualCenters)
        {
            center = Point3d.Unset;
            individualCenters = new List<Point3d>();

            if (breps == null) return false;

            Vector3d sum = Vector3d.Zero;
            int count = 0;

            foreach (Brep brep in breps)
            {
                AreaMassProperties amp = AreaMassProperties.Compute(brep);
                if (amp != null)
                {
                    individualCenters.Add(amp.Centroid);
                    sum += (Vector3d)amp.Centroid;
                    count++;
                    continue;
                }

                BoundingBox bbox = brep.GetBoundingBox(false);
                individualCenters.Add(bbox.Center);
                sum += (Vector3d)bbox.Center;
                count++;
            }

            if (count > 0)
            {
                center = new Point3d(sum / count);
                return true;
            }

            return false;
        }

        /// <summary>
        /// SubD geometry is converted with packed default options; anything else goes through
        /// objRef.Brep().
        /// </summary>
        public static Brep EnsureBrep(ObjRef objRef)
        {
            SubD subd = objRef.Geometry() as SubD;
            if (subd != null)
                return subd.ToBrep(SubDToBrepOptions.DefaultPacked);

            return objRef.Brep();
        }

        /// <summary>
        /// Accepts exactly four pieces, two linear and two arcs, a slot shape; a rectangle with
        /// four rounded corners explodes into eight pieces and is rejected.
        /// </summary>
        public static bool IsRoundedRect(Curve[] explodedCurves)
        {
            if (explodedCurves == null || explodedCurves.Length != 4)
                return false;

            int lineCount = 0;
            int arcCount = 0;

            foreach (Curve crv in explodedCurves)
            {
                if (crv.IsLinear()) 
                    lineCount++;
                else if (crv.IsArc()) 
                    arcCount++;
            }

            return (lineCount == 2 && arcCount == 2);
        }

        /// <summary>
        /// Extrudes each naked edge along path, adds the input face and a copy moved by path, then
        /// joins them. Only the first joined Brep is kept; remaining planar holes are capped when
        /// possible and the result is flipped if its normals point inward.
        /// </summary>
        public static Brep ExtrudePlanarBrep(Brep planarBrep, Vector3d path, double tolerance)
        {
            if (planarBrep == null || !planarBrep.IsValid) return null;

            Curve[] edges = planarBrep.DuplicateEdgeCurves(true);
            List<Brep> sideFaces = new List<Brep>();

            foreach (var edge in edges)
            {
                Surface sideSurface = Surface.CreateExtrusion(edge, path);
                if (sideSurface != null)
                    sideFaces.Add(Brep.CreateFromSurface(sideSurface));
            }

            Brep cap = planarBrep.DuplicateBrep();
            cap.Transform(Transform.Translation(path));

            List<Brep> joinList = new List<Brep> { planarBrep, cap };
            joinList.AddRange(sideFaces);

            var joined = Brep.JoinBreps(joinList, tolerance);
            if (joined != null && joined.Length > 0)
            {
                var solid = joined[0].CapPlanarHoles(tolerance) ?? joined[0];
                if (solid.SolidOrientation == BrepSolidOrientation.Inward)
                    solid.Flip();
                return solid;
            }

            return null;
        }

        /// <summary>
        /// The offset side comes from a probe on the ray from centroid through start point, ten
        /// times as far: centroid (0,0,0) and start (2,0,0) give (20,0,0). Only the plane's Z axis
        /// is used; open curves give null, and only the first offset segment is returned.
        /// </summary>
        public static Curve GetOutwardOffset(Curve curve, double distance, Plane plane, double tolerance)
        {
            if (!curve.IsClosed)
                return null;

            // 1. Curve의 Area Centroid 계산
            AreaMassProperties amp = AreaMassProperties.Compute(curve);
            Point3d center = (amp != null)
                ? amp.Centroid
                : curve.GetBoundingBox(true).Center;

            // 2. plane 기준 center도 가능하지만 여기서는 curve center 기반으로
            Point3d outwardProbe = center + (curve.PointAtStart - center) * 10.0;

            // 3. Offset
            var segments = curve.Offset(
                outwardProbe,
                plane.ZAxis,
                distance,
                tolerance,
                CurveOffsetCornerStyle.Sharp
            );

            if (segments != null && segments.Length > 0)
                return segments[0];
            else
                return null;
        }


        /// <summary>
        /// Projects along direction and its reverse, then keeps the hit whose Brep normal is most
        /// aligned with direction; ties keep the earlier hit, and hits along direction are listed
        /// first.
        /// </summary>
        public static Point3d ProjectPointToBrepBySide(Brep body, Point3d startPt, Vector3d direction, double tolerance)
        {
            var pts1 = Intersection.ProjectPointsToBreps(new[] { body }, new[] { startPt }, direction, tolerance);
            var pts2 = Intersection.ProjectPointsToBreps(new[] { body }, new[] { startPt }, -direction, tolerance);

            List<Point3d> projected = new List<Point3d>();
            if (pts1 != null) 
                projected.AddRange(pts1);
            if (pts2 != null) 
                projected.AddRange(pts2);

            if (projected.Count == 0) 
                return Point3d.Unset;
            if (projected.Count == 1) 
                return projected[0];

            Point3d chosen = projected[0];
            // -2 is below any dot product of two unit vectors, so the first hit replaces the
            // initial choice.
            double bestDot = -2;
            Vector3d refDir = direction;
            refDir.Unitize();

            foreach (Point3d pt in projected)
            {
                body.ClosestPoint(pt, out _, out _, out _, out _, tolerance, out Vector3d normal);
                normal.Unitize();
                double dot = Vector3d.Multiply(normal, refDir);

                if (dot > bestDot)
                {
                    bestDot = dot;
                    chosen = pt;
                }
            }

            return chosen;
        }

    }
}
