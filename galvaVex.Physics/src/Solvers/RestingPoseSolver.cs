/*
 * Finds a resting pose for a rigid body by tipping it again and again about the edge of its
 * contact footprint. Solve builds a point cloud from the objects once. Each pass applies the
 * accumulated transform to that cloud and to the centre of mass, puts the lowest points onto a
 * support plane as a 2D hull, and checks whether the weight, or weight plus loads, lands inside
 * that hull. If it does not, TryTippingAxis picks the pivot, FindTipAngle marches and bisects the
 * rotation until another point touches, and the rotation is composed onto the transform. A final
 * translation drops the body onto the target ground.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using galvaVex.Physics.Analysis;
using galvaVex.Physics.Model;
namespace galvaVex.Physics.Solvers
{
    public static class RestingPoseSolver
    {
        /// <summary>
        /// Limit on tips; the loop makes MAX_TIPS + 1 pose checks, so the pose after the last
        /// allowed tip is still tested for stability.
        /// </summary>
        public const int MAX_TIPS = 64;
        /// <summary>
        /// Coarse steps across π radians, so each march step is exactly one degree.
        /// </summary>
        private const int MARCH_STEPS = 180;
        /// <summary>
        /// Bisection halvings of the one-degree bracket, which narrow it to about 1.6e-14 radians.
        /// </summary>
        private const int BISECT_STEPS = 40;
        public static RestingPoseResult Solve(RigidBody p_body, IList<RhinoObject> v_objects,
            ContactOptions p_options, Plane p_targetGround, IList<ExternalLoad> v_loads = null, bool b_sustained = false)
        {
            RestingPoseResult result = new RestingPoseResult();
            if (p_body == null || p_body.IsDegenerate || v_objects == null || v_objects.Count == 0)
            {
                result.Warnings.Add(GL.L.STR("Cannot settle"));
                return result;
            }
            // Points are built once in the rest frame; every later pass applies the whole
            // accumulated transform to these originals rather than moving points step by step.
            List<Point3d> rest_points = ContactCloud.Build(v_objects, p_options, p_targetGround);
            if (rest_points.Count == 0)
            {
                result.Warnings.Add(GL.L.STR("Cannot settle"));
                return result;
            }
            // Up is the target ground's normal; all heights, hulls and pivots below are measured
            // along it.
            Vector3d up = p_targetGround.ZAxis;
            Transform transform = Transform.Identity;
            double total_angle = 0;
            List<ExternalLoad> loads = new List<ExternalLoad>();
            if (v_loads != null)
            {
                foreach (ExternalLoad load in v_loads)
                {
                    if (load != null && load.IsActive)
                    {
                        // Null and inactive loads are dropped here, and the duplicates leave the
                        // caller's loads untouched when this list is cleared.
                        loads.Add(load.Duplicate());
                    }
                }
            }
            bool has_load = loads.Count > 0;
            // Scales Mass by 1/1000 and by standard gravity 9.80665; a Mass of 2000 gives 19.6133.
            double weight = p_body.Mass / 1000.0 * 9.80665;
            for (int i = 0; i <= MAX_TIPS; i++)
            {
                List<Point3d> posed_points = ContactCloud.Apply(rest_points, transform);
                Point3d posed_com = p_body.CenterOfMass;
                posed_com.Transform(transform);
                if (!TryPose(posed_points, posed_com, up, p_options, out Plane pose, out Hull2d hull, out Point2d projected))
                {
                    result.Warnings.Add(GL.L.STR("Cannot settle"));
                    break;
                }
                // Without loads, the pressure point is the centre of mass projected straight onto
                // the support plane.
                Point2d load_point = projected;
                List<ExternalLoad> posed_loads = new List<ExternalLoad>();
                if (has_load)
                {
                    foreach (ExternalLoad load in loads)
                    {
                        // Only the application point follows the body; the load vector keeps its
                        // world direction.
                        ExternalLoad copy = load.Duplicate();
                        Point3d point = copy.Point;
                        point.Transform(transform);
                        copy.Point = point;
                        posed_loads.Add(copy);
                    }
                    if (!TryResultant(posed_com, weight, pose, up, posed_loads, out load_point))
                    {
                        result.Warnings.Add(GL.L.STR("Load lifts or slides"));
                        break;
                    }
                }
                double margin = ConvexHull2d.SignedMargin(hull, load_point, p_options.Tolerance);
                // Only a polygon footprint can hold the body, and the margin must be strictly
                // positive; a point or segment footprint always goes on to a tip attempt.
                if (hull.Kind == HullKind.Polygon && margin > 0)
                {
                    result.Converged = true;
                    result.AlreadyStable = i == 0;
                    break;
                }
                if (i == MAX_TIPS)
                {
                    result.Warnings.Add(GL.L.STR("Settle did not converge", MAX_TIPS));
                    break;
                }
                // Fails when no pivot qualifies, for example a single contact point lying directly
                // under the load point.
                if (!TryTippingAxis(hull, load_point, pose, out Point3d tip, out Vector3d axis))
                {
                    result.Warnings.Add(GL.L.STR("Balanced on edge"));
                    break;
                }
                double angle = FindTipAngle(posed_points, posed_com, pose, tip, axis, p_options, weight, posed_loads);
                if (double.IsNaN(angle))
                {
                    result.Warnings.Add(GL.L.STR("Cannot settle"));
                    break;
                }
                // Pivot and axis are in posed coordinates, so the rotation is multiplied on the
                // left and applies after everything accumulated so far.
                transform = Transform.Rotation(angle, axis, tip) * transform;
                total_angle += Math.Abs(angle);
                result.Iterations++;
                // Unless loads are sustained, they act only on the first tip, and later passes
                // settle under weight alone.
                if (!b_sustained)
                {
                    loads.Clear();
                    has_load = false;
                    result.ReleasedAfterFirstTip = true;
                }
            }
            // Tipping pivots on the current lowest contact, so the final pose may float above or
            // sink below the target ground; this measures that gap.
            double height = ContactCloud.LowestHeight(ContactCloud.Apply(rest_points, transform), p_targetGround);
            if (Math.Abs(height) > RhinoMath.ZeroTolerance)
            {
                // Shifting by -height along up puts the lowest point on the ground; a positive
                // DropDistance means the body moved down.
                transform = Transform.Translation(up * -height) * transform;
                result.DropDistance = height;
            }
            result.Transform = transform;
            // Sums absolute step angles, so tips in opposite directions add up instead of
            // cancelling.
            result.TotalRotationDegrees = RhinoMath.ToDegrees(total_angle);
            return result;
        }
        /// <summary>
        /// Builds a support plane through the lowest point with up as its normal. It returns the 2D
        /// hull of the points within ContactTolerance of that plane, plus the centre's projection,
        /// and fails on an empty list or when no point counts as a contact.
        /// </summary>
        private static bool TryPose(List<Point3d> v_points, Point3d p_center, Vector3d p_up, ContactOptions p_options,
            out Plane p_plane, out Hull2d p_hull, out Point2d p_projected)
        {
            p_plane = new Plane(Point3d.Origin, p_up);
            p_hull = new Hull2d();
            p_projected = Point2d.Origin;
            double lowest = double.PositiveInfinity;
            foreach (Point3d point in v_points)
            {
                double height = (point - p_plane.Origin) * p_up;
                if (height < lowest)
                {
                    lowest = height;
                }
            }
            if (double.IsPositiveInfinity(lowest))
            {
                return false;
            }
            // Moving the origin to the lowest height makes the plane coordinates and heights
            // relative to the current support.
            p_plane.Origin = p_plane.Origin + p_up * lowest;
            List<Point2d> points2 = new List<Point2d>();
            foreach (Point3d point in v_points)
            {
                if ((point - p_plane.Origin) * p_up > p_options.ContactTolerance)
                {
                    continue;
                }
                p_plane.ClosestParameter(point, out double x, out double y);
                points2.Add(new Point2d(x, y));
            }
            if (points2.Count == 0)
            {
                return false;
            }
            p_hull = ConvexHull2d.Compute(points2, p_options.Tolerance);
            p_plane.ClosestParameter(p_center, out double projected_x, out double projected_y);
            p_projected = new Point2d(projected_x, projected_y);
            return true;
        }
        /// <summary>
        /// Picks the pivot line. For a one-point hull it is the line through that point, square to
        /// the point's offset from the load point; otherwise it is the nearest hull edge that the
        /// load point lies beyond.
        /// </summary>
        private static bool TryTippingAxis(Hull2d p_hull, Point2d p_projected, Plane p_plane, out Point3d p_origin, out Vector3d p_direction)
        {
            p_origin = Point3d.Unset;
            p_direction = Vector3d.Unset;
            List<Point2d> hull_points = p_hull.Points;
            if (hull_points.Count == 0)
            {
                return false;
            }
            if (hull_points.Count == 1)
            {
                Vector2d off = p_projected - hull_points[0];
                if (off.Length <= RhinoMath.ZeroTolerance)
                {
                    return false;
                }
                off.Unitize();
                p_origin = p_plane.PointAt(hull_points[0].X, hull_points[0].Y);
                Vector3d toward = p_plane.XAxis * off.X + p_plane.YAxis * off.Y;
                // Up crossed with the offset gives an in-plane axis square to it; a load point
                // exactly on the contact has no offset and yields no pivot.
                p_direction = Vector3d.CrossProduct(p_plane.ZAxis, toward);
                return p_direction.Unitize();
            }
            // A two-point hull is one segment, so only its single edge is tested and not the
            // closing edge back as well.
            int count = hull_points.Count == 2 ? 1 : hull_points.Count;
            double best = double.PositiveInfinity;
            Point2d origin2 = Point2d.Origin;
            Point2d dir2 = Point2d.Origin;
            for (int i = 0; i < count; i++)
            {
                Point2d a = hull_points[i];
                Point2d b = hull_points[(i + 1) % hull_points.Count];
                double dx = b.X - a.X;
                double dy = b.Y - a.Y;
                double len = Math.Sqrt(dx * dx + dy * dy);
                if (len <= RhinoMath.ZeroTolerance)
                {
                    continue;
                }
                // Signed distance from the edge line, positive to the left of a→b; for example, a
                // (0,0), b (1,0) and point (0.5,-0.2) give -0.2.
                double signed = (dx * (p_projected.Y - a.Y) - dy * (p_projected.X - a.X)) / len;
                // For polygons, edges with the point on their nonnegative side are skipped, which
                // leaves only edges the point lies beyond.
                if (p_hull.Kind == HullKind.Polygon && signed >= 0)
                {
                    continue;
                }
                double d = Math.Abs(signed);
                if (d < best)
                {
                    best = d;
                    origin2 = a;
                    dir2 = b;
                }
            }
            if (double.IsPositiveInfinity(best))
            {
                return false;
            }
            p_origin = p_plane.PointAt(origin2.X, origin2.Y);
            // The axis runs along the edge from a to b; its sense fixes which rotation sign is
            // positive, and FindTipAngle resolves that by probing energy.
            p_direction = p_plane.PointAt(dir2.X, dir2.Y) - p_origin;
            return p_direction.Unitize();
        }
        /// <summary>
        /// Returns the signed rotation about the pivot that brings the next point down to the
        /// support plane, or NaN if none is found within half a turn.
        /// </summary>
        private static double FindTipAngle(List<Point3d> v_points, Point3d p_center, Plane p_plane, Point3d p_axisOrigin, Vector3d p_axisDirection,
            ContactOptions p_options, double f_weight, IList<ExternalLoad> v_loads)
        {
            double probe = RhinoMath.ToRadians(0.05);
            double inward = Energy(p_center, p_plane, p_axisOrigin, p_axisDirection, probe, f_weight, v_loads);
            double outward = Energy(p_center, p_plane, p_axisOrigin, p_axisDirection, -probe, f_weight, v_loads);
            // Probes ±0.05 degrees and marches toward the side with lower energy; a tie goes
            // negative.
            double sign = inward < outward ? 1.0 : -1.0;
            List<Point3d> far = new List<Point3d>();
            Line axis = new Line(p_axisOrigin, p_axisOrigin + p_axisDirection);
            // Points on the pivot stay at zero height as the body rotates, so they are left out;
            // otherwise the first step would already count as contact.
            foreach (Point3d point in v_points)
            {
                if (axis.DistanceTo(point, false) > p_options.ContactTolerance)
                {
                    far.Add(point);
                }
            }
            if (far.Count == 0)
            {
                return double.NaN;
            }
            double limit = Math.PI;
            double low = 0;
            double high = double.NaN;
            for (int i = 1; i <= MARCH_STEPS; i++)
            {
                // Step i is i degrees in the chosen direction; the first angle where some far
                // point reaches or passes the plane brackets the hit between that angle and the
                // last clear one.
                double angle = sign * limit * i / MARCH_STEPS;
                if (MinHeight(far, p_plane, p_axisOrigin, p_axisDirection, angle) > 0)
                {
                    low = angle;
                    continue;
                }
                high = angle;
                break;
            }
            if (double.IsNaN(high))
            {
                return double.NaN;
            }
            for (int i = 0; i < BISECT_STEPS; i++)
            {
                double middle = (low + high) * 0.5;
                if (MinHeight(far, p_plane, p_axisOrigin, p_axisDirection, middle) > 0)
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }
            // The returned angle is high, the contact side of the bracket, so it leaves the
            // touching point at the plane or just below it.
            double result = high;
            // A near-zero result means the body cannot turn before touching, and Solve treats NaN
            // as a failure.
            return Math.Abs(result) <= RhinoMath.ZeroTolerance ? double.NaN : result;
        }
        /// <summary>
        /// Potential energy after a trial rotation about the tipping pivot, less the work done by the external loads.
        /// </summary>
        private static double Energy(Point3d p_center, Plane p_plane, Point3d p_axisOrigin, Vector3d p_axisDirection,
            double f_angle, double f_weight, IList<ExternalLoad> v_loads)
        {
            // Weight times the rotated centre's height above the support plane, less each load's
            // work over its point's displacement along the fixed load vector.
            Transform transform = Transform.Rotation(f_angle, p_axisDirection, p_axisOrigin);
            Point3d center = p_center;
            center.Transform(transform);
            double energy = f_weight * ((center - p_plane.Origin) * p_plane.ZAxis);
            if (v_loads == null)
            {
                return energy;
            }
            foreach (ExternalLoad load in v_loads)
            {
                if (load == null || !load.IsActive)
                {
                    continue;
                }
                Point3d point = load.Point;
                point.Transform(transform);
                energy -= (point - load.Point) * load.Vector;
            }
            return energy;
        }
        /// <summary>
        /// Intersects the line of action of weight plus loads with the support plane. This fails if
        /// the net force is zero, lies parallel to the plane or points away from it.
        /// </summary>
        private static bool TryResultant(Point3d p_center, double f_weight, Plane p_plane, Vector3d p_up, IList<ExternalLoad> v_loads, out Point2d p_result)
        {
            p_result = Point2d.Origin;
            Vector3d force = Vector3d.Zero;
            Vector3d moment = Vector3d.Zero;
            foreach (ExternalLoad load in v_loads)
            {
                if (load == null || !load.IsActive)
                {
                    continue;
                }
                force += load.Vector;
                // Moments are taken about the centre, so the weight, which acts through it, adds
                // none.
                moment += Vector3d.CrossProduct(load.Point - p_center, load.Vector);
            }
            Vector3d applied = p_up * -f_weight + force;
            double square = applied.SquareLength;
            if (square <= RhinoMath.ZeroTolerance)
            {
                return false;
            }
            // (F × M)/|F|² gives the point on the resultant's line of action closest to the
            // centre.
            Point3d line_point = p_center + Vector3d.CrossProduct(applied, moment) / square;
            double normal = applied * p_up;
            if (normal >= -RhinoMath.ZeroTolerance)
            {
                return false;
            }
            // Line parameter where the force meets the plane. With no loads, applied is -w·up, the
            // line point is the centre, distance is h/w, and the result is the centre dropped by
            // its height h.
            double distance = (p_plane.Origin - line_point) * p_up / normal;
            Point3d point = line_point + applied * distance;
            if (!point.IsValid)
            {
                return false;
            }
            p_plane.ClosestParameter(point, out double x, out double y);
            p_result = new Point2d(x, y);
            return true;
        }
        /// <summary>
        /// Gives the lowest height above the support plane of the points after rotating them by the
        /// angle about the pivot; an empty list gives positive infinity.
        /// </summary>
        private static double MinHeight(List<Point3d> v_points, Plane p_plane, Point3d p_axisOrigin, Vector3d p_axisDirection, double f_angle)
        {
            Transform transform = Transform.Rotation(f_angle, p_axisDirection, p_axisOrigin);
            double lowest = double.PositiveInfinity;
            foreach (Point3d point in v_points)
            {
                Point3d moved = point;
                moved.Transform(transform);
                double height = (moved - p_plane.Origin) * p_plane.ZAxis;
                if (height < lowest)
                {
                    lowest = height;
                }
            }
            return lowest;
        }
    }
}
