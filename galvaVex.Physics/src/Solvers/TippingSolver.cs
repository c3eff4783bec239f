using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using galvaVex.Physics.Analysis;
using galvaVex.Physics.Model;

namespace galvaVex.Physics.Solvers {
  /// <summary>A rigid body tips from whatever face, corner or edge it rests on.</summary>
  public static class TippingSolver {
    // Angular tolerance below which a returned impulse is treated as damped out - below this the
    // body is at rest rather than tipping back.
    private const double ANGLE_EPSILON = 0.0001;

    // Consecutive return-strikes allowed with no rotation. A return-strike is one that swings the
    // body back towards the ground; several mean it has damped out, one may be normal.
    private const int MAX_STALLS = 4;

    // An animation with this many impacts and this little rotation is rolling, not tipping.
    private const int ROLLING_IMPACTS = 8;
    private const double ROLLING_ANGLE = 5;

    /// <summary>Animates a tip-over.</summary>
    /// <param name="p_body">Rigid body box.</param>
    /// <param name="v_objects">Contact Rhino objects.</param>
    /// <param name="p_contact">Contact sampling options.</param>
    /// <param name="p_ground">Ground plane.</param>
    /// <param name="p_options">Trajectory options.</param>
    /// <param name="v_loads">External loads - a permanent load applies from the first phase, a
    /// live load only until the first impact.</param>
    public static TippingTrajectory Solve(
      RigidBody p_body, IList<RhinoObject> v_objects,
      ContactOptions p_contact, Plane p_ground, TippingOptions p_options,
      IList<ExternalLoad> v_loads = null) {
      TippingTrajectory trajectory = new TippingTrajectory();

      if (p_body == null || p_body.IsDegenerate || v_objects == null || v_objects.Count == 0 ||
          p_options == null) {
        trajectory.Warnings.Add(GL.L.STR("Cannot animate"));
        return trajectory;
      }

      List<Point3d> contacts = ContactCloud.Build(v_objects, p_contact, p_ground);
      if (contacts.Count == 0) {
        trajectory.Warnings.Add(GL.L.STR("Cannot animate"));
        return trajectory;
      }

      // Drop onto the ground first, so the first pivot is a support line along the ground and
      // not a point below it.
      Vector3d normal = p_ground.ZAxis;
      Transform pose = Transform.Identity;
      double lowest = ContactCloud.LowestHeight(contacts, p_ground);
      // The body is shifted onto the plane whenever its lowest contact lies beyond tolerance in
      // either direction. A warning is given only when it is lifted above the plane and has to
      // drop.
      if (Math.Abs(lowest) > p_contact.ContactTolerance) {
        pose = Transform.Translation(normal * (-lowest));
        trajectory.PreDropDistance = lowest;
        if (lowest > p_contact.ContactTolerance) {
          trajectory.Warnings.Add(GL.L.STR("Dropped before animating", lowest.ToString("F3")));
        }
      }

      List<ExternalLoad> loads = ActiveCopies(v_loads);
      // forceWeight appears to treat Mass as grams when turning it into the weight used for
      // TryResultant, while gravityForce drives the torques. Both scalings are kept as they are.
      double forceWeight = p_body.Mass / 1000 * 9.80665;
      double gravityForce = p_body.Mass * p_options.Gravity;

      double time = 0;
      double nextFrame = 0;
      Emit(trajectory, p_body, pose, time, null, 0, ref nextFrame, p_options);

      Vector3d spin = Vector3d.Zero;
      Point3d originPrev = Point3d.Origin;
      double prevInertia = 0;
      TippingEvent pendingEvent = null;
      int stalls = 0;
      int transfers = 0;

      while (true) {
        List<Point3d> current = ContactCloud.Apply(contacts, pose);
        Point3d com = p_body.CenterOfMass;
        com.Transform(pose);
        // The hull is rebuilt from the posed contact points on every transfer, because the support
        // changes after each impact.
        Hull2d hull = ContactHull(current, p_ground, p_contact);
        if (hull.Points.Count == 0) {
          trajectory.Warnings.Add(GL.L.STR("No contact found", p_contact.ContactTolerance.ToString("F4")));
          trajectory.Outcome = TippingOutcome.Aborted;
          break;
        }

        List<ExternalLoad> movedLoads = MoveLoads(loads, pose);

        // Where the vertical line through the centre of mass meets the ground. A load moves this
        // point; otherwise it identifies the first support point to react.
        Point2d balance;
        if (movedLoads.Count > 0) {
          if (!TryResultant(com, forceWeight, p_ground, normal, movedLoads, out balance)) {
            trajectory.Warnings.Add(GL.L.STR("Load lifts or slides"));
            trajectory.Outcome = TippingOutcome.Aborted;
            break;
          }
        } else {
          p_ground.ClosestParameter(com, out double ux, out double uy);
          balance = new Point2d(ux, uy);
        }
        double margin = ConvexHull2d.SignedMargin(hull, balance, p_contact.Tolerance);

        Line pivot;
        double omega;
        // A hull that is only a line or a point, or a balance point on or outside the polygon,
        // means weight and loads alone can tip the body.
        if (hull.Kind != HullKind.Polygon || margin <= 0) {
          // On an edge or a corner the body is carried around the support point best aligned
          // with the asymmetric weight and load vector, not around an arbitrary plan edge.
          if (!TryDrivenPivot(hull, balance, p_ground, out pivot)) {
            trajectory.Warnings.Add(GL.L.STR("Balanced on edge"));
            trajectory.Outcome = TippingOutcome.Aborted;
            break;
          }
          // The pivot direction is flipped so positive theta follows the net driving torque.
          // Integrate depends on this, because it treats theta <= 0 as a return to rest.
          if (DrivingTorque(pivot, com, gravityForce, p_ground, movedLoads, p_options.NewtonScale) < 0) {
            pivot = new Line(pivot.To, pivot.From);
          }
          // A body with no spin starts this pivot from rest. Otherwise the carried-over momentum,
          // scaled by ImpactRetention, becomes the start rate, and a negative transfer is clamped
          // to zero.
          omega = spin.IsZero ? 0 : Math.Max(0, TransferOmega(p_body, pose, com, spin, originPrev, pivot) * p_options.ImpactRetention);
        } else {
          // Strictly inside the hull: only existing spin can carry it over an edge.
          if (spin.IsZero) {
            // With no spin and the balance point inside, the body rests. On the first pass this
            // means it never tipped, so the outcome stays DidNotStart; after any transfer it has
            // settled in a new pose, Overturned.
            trajectory.Outcome = transfers == 0 ? TippingOutcome.DidNotStart : TippingOutcome.Overturned;
            if (transfers == 0) trajectory.Warnings.Add(GL.L.STR("Will not tip"));
            break;
          }
          if (!TryMomentumPivot(p_body, pose, com, spin, originPrev, hull, p_ground,
                                p_options.ImpactRetention, out pivot, out omega)) {
            // A spin that gains rotation about no hull edge ends the run. It is reported as
            // Overturned.
            trajectory.Outcome = TippingOutcome.Overturned;
            break;
          }
        }

        // This check runs after the pivot is chosen, so a body that comes to rest is classed
        // before the impact limit can mark it StillMoving.
        if (transfers >= p_options.MaxImpacts) {
          trajectory.Warnings.Add(GL.L.STR("Too many impacts", p_options.MaxImpacts));
          trajectory.Outcome = TippingOutcome.StillMoving;
          break;
        }
        double inertia = InertiaAboutAxis(p_body, pose, com, pivot.From, pivot.UnitTangent);
        // The test is written as !(x > 0) so that NaN is rejected as well as zero.
        if (!(inertia > 0)) {
          trajectory.Warnings.Add(GL.L.STR("Cannot animate"));
          trajectory.Outcome = TippingOutcome.Aborted;
          break;
        }

        // Finish the previous impact now that its extinction rotation is known.
        if (pendingEvent != null) {
          double inc = 0.5 * prevInertia * pendingEvent.AngularVelocity * pendingEvent.AngularVelocity;
          double del = 0.5 * inertia * omega * omega;
          pendingEvent.AngularVelocityAfter = omega;
          // For example, an inertia of 2 at rate 3 before the impact and an inertia of 2 at rate
          // 1.5 after give 9 and 2.25, a ratio of 0.75. This is clamped at 0 if the transfer ever
          // raises the energy.
          pendingEvent.EnergyLossRatio = inc > 0 ? Math.Max(0, 1 - del / inc) : 0;
          trajectory.ImpactEnergyLoss += Math.Max(0, inc - del);
          pendingEvent = null;
        }

        Phase phase = new Phase {
          Body = p_body,
          Points = current,
          Center = com,
          Ground = p_ground,
          Pivot = pivot,
          Omega = omega,
          Inertia = inertia,
          Loads = movedLoads,
          Sustained = p_options.SustainedLoad,
          GravityForce = gravityForce,
          Start = pose,
          ContactTolerance = p_contact.ContactTolerance
        };

        if (!Integrate(phase, p_options, trajectory, ref time, ref nextFrame))
          break;
        pose = phase.End;
        trajectory.TotalRotationDegrees += RhinoMath.ToDegrees(Math.Abs(phase.Angle));

        if (phase.ReturnedToStart) {
          trajectory.Outcome = transfers == 0 && trajectory.Impacts == 0
            ? TippingOutcome.ReturnedUpright : TippingOutcome.Overturned;
          Record(trajectory, TippingEventKind.Rest, time, 0, 0, 0, 0);
          break;
        }
        if (!phase.HitGround) {
          trajectory.Outcome = TippingOutcome.StillMoving;
          break;
        }

        // Angular momentum ahead of the impact, carried to the next pivot.
        spin = phase.Pivot.UnitTangent * phase.OmegaEnd;
        originPrev = phase.Pivot.From;
        prevInertia = phase.Inertia;
        trajectory.Impacts++;
        pendingEvent = Record(trajectory, TippingEventKind.Impact, time, phase.OmegaEnd, 0, 0, RhinoMath.ToDegrees(phase.Angle));

        // A live load is gone once the body is in the air.
        if (!p_options.SustainedLoad)
          loads.Clear();

        // A return-strike that gains no rotation has damped out: stop rather than chatter.
        if (Math.Abs(phase.Angle) < ANGLE_EPSILON) {
          stalls++;
          if (stalls >= MAX_STALLS) {
            trajectory.Warnings.Add(GL.L.STR("Animation stalled"));
            trajectory.Outcome = TippingOutcome.Aborted;
            break;
          }
        } else {
          stalls = 0;
        }

        if (time >= p_options.MaxSeconds) {
          trajectory.Outcome = TippingOutcome.StillMoving;
          break;
        }
        transfers++;
      }

      // The last impact has no next pivot, so all of its kinetic energy counts as lost.
      if (pendingEvent != null) {
        double inc = 0.5 * prevInertia * pendingEvent.AngularVelocity * pendingEvent.AngularVelocity;
        pendingEvent.AngularVelocityAfter = 0;
        pendingEvent.EnergyLossRatio = inc > 0 ? 1 : 0;
        trajectory.ImpactEnergyLoss += Math.Max(0, inc);
      }

      if (trajectory.Outcome == TippingOutcome.DidNotStart && trajectory.Impacts > 0)
        trajectory.Outcome = TippingOutcome.Overturned;
      // Many impacts with a small average rotation each, under ROLLING_ANGLE degrees per impact,
      // mark the motion as rolling.
      trajectory.Rolling = trajectory.Impacts >= ROLLING_IMPACTS &&
        trajectory.TotalRotationDegrees < ROLLING_ANGLE * trajectory.Impacts;
      trajectory.Duration = time;
      trajectory.FinalTransform = pose;
      // nextFrame is set to the current time so the final pose is always written as a frame.
      nextFrame = time;
      Emit(trajectory, p_body, pose, time, null, 0, ref nextFrame, p_options);

      return trajectory;
    }

    /// <summary>
    /// One free rotation about a fixed pivot line, stepped with semi-implicit Euler: omega is
    /// updated from torque before theta advances. Ends when theta falls back to zero, reaches the
    /// first contact angle, or time passes MaxSeconds. Returns false only on the time limit, which
    /// tells the caller to stop.
    /// </summary>
    private static bool Integrate(
      Phase p_phase, TippingOptions p_options, TippingTrajectory p_trajectory,
      ref double f_time, ref double f_nextFrame) {
      Vector3d axis = p_phase.Pivot.UnitTangent;
      Point3d origin = p_phase.Pivot.From;
      double inertia = p_phase.Inertia;
      // NaN means no contact point swings down to the ground, so the phase can run only until it
      // returns to start or reaches the time limit.
      double limit = FirstContactAngle(p_phase.Points, origin, axis, p_phase.Ground, p_phase.ContactTolerance);
      double theta = 0;
      double omega = p_phase.Omega;

      // Energy drift is tracked to check that the body is not gaining energy out of numerical
      // error.
      double step = p_options.TimeStep > 0 ? p_options.TimeStep : 0.00025;
      double prevEnergy = Energy(p_phase, origin, axis, theta, omega, inertia, p_options, p_phase.Loads != null && p_phase.Loads.Count > 0);
      double maxDrift = 0;
      double referenceEnergy = 0.5 * inertia * omega * omega;

      if (!(omega > 0))
        Record(p_trajectory, TippingEventKind.TipStart, f_time, 0, 0, 0, 0);

      bool loaded = p_phase.Loads != null && p_phase.Loads.Count > 0;
      bool settled = false;
      do {
        double torque = GravityTorque(p_phase, origin, axis, theta);

        // Once the body topples the load no longer works against gravity.
        if (loaded && !p_phase.Sustained && torque > 0) {
          loaded = false;
          prevEnergy = Energy(p_phase, origin, axis, theta, omega, inertia, p_options, false);
          maxDrift = 0;
          Record(p_trajectory, TippingEventKind.Release, f_time, omega, omega, 0, RhinoMath.ToDegrees(theta));
        }
        if (loaded) torque += LoadTorque(p_phase, origin, axis, theta, p_options);

        double omegaBefore = omega;
        double thetaBefore = theta;
        omega += torque / inertia * step;
        theta += omega * step;
        f_time += step;
        if (Math.Abs(omega) > p_trajectory.MaxAngularVelocity)
          p_trajectory.MaxAngularVelocity = Math.Abs(omega);

        // The body swung back past its starting pose, so the phase ends at Start with no rotation
        // and the caller reads this as resting.
        if (theta <= 0) {
          p_phase.Angle = 0;
          p_phase.OmegaEnd = omega;
          p_phase.End = p_phase.Start;
          p_phase.ReturnedToStart = true;
          Emit(p_trajectory, p_phase.Body, p_phase.End, f_time, null, 0, ref f_nextFrame, p_options);
          settled = true;
          break;
        }

        if (!double.IsNaN(limit) && theta >= limit) {
          // Back to the exact moment of contact, so the next pivot is chosen from the true
          // contact state rather than one past it.
          double overshoot = theta - thetaBefore;
          // Fraction of the last step needed to reach the limit exactly. For example, theta 0.98
          // before, 1.02 after and a limit of 1.00 give a span of 0.5, so omega is interpolated
          // halfway and half a step is taken back off the clock.
          double span = overshoot > 0 ? (limit - thetaBefore) / overshoot : 1;
          // Clamped to 0..1 so rounding can never extrapolate omega or move time past the step
          // just taken.
          if (span < 0) span = 0;
          if (span > 1) span = 1;
          omega = omegaBefore + (omega - omegaBefore) * span;
          f_time -= step * (1 - span);
          theta = limit;
          p_phase.Angle = limit;
          p_phase.OmegaEnd = omega;
          p_phase.HitGround = true;
          p_phase.End = Transform.Rotation(limit, axis, origin) * p_phase.Start;
          EmitPhase(p_trajectory, p_phase, f_time, limit, omega, ref f_nextFrame, p_options, true);
          settled = true;
          break;
        }

        double energy = Energy(p_phase, origin, axis, theta, omega, inertia, p_options, loaded);
        // Drift is skipped while a load acts, because a load can add work that the energy
        // expression does not conserve step by step.
        double drift = loaded ? 0 : Math.Abs(energy - prevEnergy);
        if (drift > maxDrift) maxDrift = drift;
        double kinetic = 0.5 * inertia * omega * omega;
        if (kinetic > referenceEnergy) referenceEnergy = kinetic;

        EmitPhase(p_trajectory, p_phase, f_time, theta, omega, ref f_nextFrame, p_options, false);
      } while (f_time < p_options.MaxSeconds);

      if (!settled) {
        p_phase.Angle = theta;
        p_phase.OmegaEnd = omega;
        p_phase.End = Transform.Rotation(theta, axis, origin) * p_phase.Start;
        p_trajectory.Warnings.Add(GL.L.STR("Animation time limit", p_options.MaxSeconds.ToString("F1")));
        EmitPhase(p_trajectory, p_phase, f_time, theta, omega, ref f_nextFrame, p_options, true);
        return false;
      }

      // The worst drift is kept relative to the largest kinetic energy seen in the phase. When the
      // phase never moves there is no scale, so nothing is recorded.
      if (referenceEnergy > 0) {
        double ratio = maxDrift / referenceEnergy;
        if (ratio > p_trajectory.EnergyDriftRatio) p_trajectory.EnergyDriftRatio = ratio;
      }
      return true;
    }

    // Torque about the pivot line at a rotation, from the weight acting at the centre of mass.
    private static double GravityTorque(Phase p_phase, Point3d p_origin, Vector3d p_axis, double f_theta) {
      Point3d center = p_phase.Center;
      Transform xf = Transform.Rotation(f_theta, p_axis, p_origin);
      center.Transform(xf);
      Vector3d weight = p_phase.Ground.ZAxis * -p_phase.GravityForce;
      return Vector3d.CrossProduct(center - p_origin, weight) * p_axis;
    }

    private static double LoadTorque(Phase p_phase, Point3d p_origin, Vector3d p_axis, double f_theta, TippingOptions p_options) {
      if (p_phase.Loads == null) return 0;
      Transform xf = Transform.Rotation(f_theta, p_axis, p_origin);
      double torque = 0;
      foreach (ExternalLoad load in p_phase.Loads) {
        if (load == null || !load.IsActive) continue;
        Point3d point = load.Point;
        point.Transform(xf);
        Vector3d vec = load.Vector * p_options.NewtonScale;
        torque += Vector3d.CrossProduct(point - p_origin, vec) * p_axis;
      }
      return torque;
    }

    // The initial toppling direction along an edge or at a corner, driven by the weight and the
    // load. The support edge nearest the balance point is used, so an eccentric load organises
    // the tip instead of being ignored.
    private static bool TryDrivenPivot(Hull2d p_hull, Point2d p_balance, Plane p_plane, out Line p_pivot) {
      p_pivot = Line.Unset;
      List<Point2d> points = p_hull.Points;
      if (points.Count == 0) return false;

      if (points.Count == 1) {
        // A single contact point: the body pivots freely about it, towards the balance point.
        Vector2d radial = p_balance - points[0];
        // A balance point sitting on the single contact gives no direction to tip, so no pivot is
        // returned.
        if (radial.Length <= RhinoMath.ZeroTolerance) return false;
        radial.Unitize();
        Point3d anchor = p_plane.PointAt(points[0].X, points[0].Y);
        Vector3d tangent = p_plane.XAxis * radial.X + p_plane.YAxis * radial.Y;
        Vector3d axis = Vector3d.CrossProduct(p_plane.ZAxis, tangent);
        if (!axis.Unitize()) return false;
        p_pivot = new Line(anchor, anchor + axis);
        return true;
      }

      // Two points form a single segment. Walking around them as a closed loop would only test the
      // same edge again, reversed.
      int edgeCount = points.Count == 2 ? 1 : points.Count;
      double bestGap = double.PositiveInfinity;
      Point2d from = Point2d.Origin;
      Point2d to = Point2d.Origin;
      for (int i = 0; i < edgeCount; i++) {
        Point2d a = points[i];
        Point2d b = points[(i + 1) % points.Count];
        double dx = b.X - a.X;
        double dy = b.Y - a.Y;
        double length = Math.Sqrt(dx * dx + dy * dy);
        if (length <= RhinoMath.ZeroTolerance) continue;
        // Signed distance of the balance point from edge a->b, positive on the left. The polygon
        // order from ConvexHull2d decides which side counts as inside.
        double signed = (dx * (p_balance.Y - a.Y) - dy * (p_balance.X - a.X)) / length;
        // On a polygon only an edge with the balance point on its outer side (negative gap) can
        // pivot.
        if (p_hull.Kind == HullKind.Polygon && signed >= 0) continue;
        double gap = Math.Abs(signed);
        if (gap < bestGap) {
          bestGap = gap;
          from = a;
          to = b;
        }
      }
      if (double.IsPositiveInfinity(bestGap)) return false;
      p_pivot = new Line(p_plane.PointAt(from.X, from.Y), p_plane.PointAt(to.X, to.Y));
      return p_pivot.Length > RhinoMath.ZeroTolerance;
    }

    // The edge of the support that gains the most rotation as an impact, pivoting about that
    // edge's own line.
    private static bool TryMomentumPivot(
      RigidBody p_body, Transform p_pose, Point3d p_center, Vector3d p_spin,
      Point3d p_previousOrigin, Hull2d p_hull, Plane p_plane, double f_retention,
      out Line p_pivot, out double f_omega) {
      p_pivot = Line.Unset;
      f_omega = 0;
      List<Point2d> points = p_hull.Points;
      // A momentum pivot is looked for only on a polygon. Fewer hull points make the caller end
      // the run.
      if (points.Count < 3) return false;

      for (int i = 0; i < points.Count; i++) {
        Point2d a = points[i];
        Point2d b = points[(i + 1) % points.Count];
        Line line = new Line(p_plane.PointAt(a.X, a.Y), p_plane.PointAt(b.X, b.Y));
        if (line.Length <= RhinoMath.ZeroTolerance) continue;
        double omega = TransferOmega(p_body, p_pose, p_center, p_spin, p_previousOrigin, line) * f_retention;
        if (omega > f_omega) {
          f_omega = omega;
          p_pivot = line;
        }
      }
      return f_omega > 0 && p_pivot.Length > RhinoMath.ZeroTolerance;
    }

    // Angular velocity about the new pivot line, from the angular momentum about that line: the
    // body's own spin plus the motion of the centre of mass, which turns about the previous
    // pivot `p_previousOrigin`.
    private static double TransferOmega(
      RigidBody p_body, Transform p_pose, Point3d p_center, Vector3d p_spin,
      Point3d p_previousOrigin, Line p_pivot) {
      Vector3d axis = p_pivot.UnitTangent;
      Point3d origin = p_pivot.From;
      double inertia = InertiaAboutAxis(p_body, p_pose, p_center, origin, axis);
      if (!(inertia > 0)) return 0;

      // The body-frame tensor is applied to the spin in body coordinates and the result is rotated
      // back to world coordinates. This relies on the pose being a pure rotation plus a
      // translation.
      Vector3d localSpin = InverseRotate(p_pose, p_spin);
      Vector3d transformedSpin = Rotate(p_pose, Multiply(p_body.InertiaTensor, localSpin));
      // Velocity of the centre of mass while it turns about the previous pivot, used to add the
      // orbital part of the angular momentum.
      Vector3d linear = Vector3d.CrossProduct(p_spin, p_center - p_previousOrigin);
      Vector3d angularMomentum = transformedSpin +
        Vector3d.CrossProduct(p_center - origin, linear * p_body.Mass);
      return (angularMomentum * axis) / inertia;
    }

    // Moment of inertia about the line through `p_origin` parallel to `p_axis`: the tensor about
    // the centre of mass, shifted to the pivot line by the perpendicular distance from the pivot
    // to the centre of mass.
    private static double InertiaAboutAxis(RigidBody p_body, Transform p_pose, Point3d p_center, Point3d p_origin, Vector3d p_axis) {
      Vector3d local = InverseRotate(p_pose, p_axis);
      double moment = Quadratic(p_body.InertiaTensor, local);
      Vector3d lever = p_center - p_origin;
      double along = lever * p_axis;
      // Squared perpendicular distance from the centre of mass to the axis, for the parallel-axis
      // shift. It is clamped at zero against rounding.
      double distance2 = lever.SquareLength - along * along;
      return moment + p_body.Mass * Math.Max(distance2, 0);
    }

    /// <summary>
    /// Multiplies by the transpose of the pose's upper 3x3, which is its inverse only while the
    /// pose has no scale or shear.
    /// </summary>
    private static Vector3d InverseRotate(Transform p_pose, Vector3d p_vector) {
      return new Vector3d(
        p_pose.M00 * p_vector.X + p_pose.M10 * p_vector.Y + p_pose.M20 * p_vector.Z,
        p_pose.M01 * p_vector.X + p_pose.M11 * p_vector.Y + p_pose.M21 * p_vector.Z,
        p_pose.M02 * p_vector.X + p_pose.M12 * p_vector.Y + p_pose.M22 * p_vector.Z);
    }

    private static Vector3d Rotate(Transform p_pose, Vector3d p_vector) {
      return new Vector3d(
        p_pose.M00 * p_vector.X + p_pose.M01 * p_vector.Y + p_pose.M02 * p_vector.Z,
        p_pose.M10 * p_vector.X + p_pose.M11 * p_vector.Y + p_pose.M12 * p_vector.Z,
        p_pose.M20 * p_vector.X + p_pose.M21 * p_vector.Y + p_pose.M22 * p_vector.Z);
    }

    private static Vector3d Multiply(double[,] p_tensor, Vector3d p_v) {
      if (p_tensor == null) return Vector3d.Zero;
      return new Vector3d(
        p_tensor[0, 0] * p_v.X + p_tensor[0, 1] * p_v.Y + p_tensor[0, 2] * p_v.Z,
        p_tensor[1, 0] * p_v.X + p_tensor[1, 1] * p_v.Y + p_tensor[1, 2] * p_v.Z,
        p_tensor[2, 0] * p_v.X + p_tensor[2, 1] * p_v.Y + p_tensor[2, 2] * p_v.Z);
    }

    private static double Quadratic(double[,] p_tensor, Vector3d p_v) {
      if (p_tensor == null) return 0;
      double x = p_v.X, y = p_v.Y, z = p_v.Z;
      return p_tensor[0, 0] * x * x + p_tensor[1, 1] * y * y + p_tensor[2, 2] * z * z +
        2 * (p_tensor[0, 1] * x * y + p_tensor[1, 2] * y * z + p_tensor[0, 2] * x * z);
    }

    // Rotation at which the body first meets the ground again - the nearest contact point
    // swinging down towards the ground. NaN when nothing is coming.
    private static double FirstContactAngle(IList<Point3d> p_points, Point3d p_origin, Vector3d p_axis, Plane p_ground, double f_contactTolerance) {
      Vector3d normal = p_ground.ZAxis;
      double limit = double.NaN;
      foreach (Point3d point in p_points) {
        Vector3d to = point - p_origin;
        double along = to * p_axis;
        Vector3d radial = to - along * p_axis;
        // Contact points within the active tolerance of the pivot remain pinned to the support;
        // testing them in the next phase would collapse the phase to zero rotation.
        if (radial.Length <= f_contactTolerance) continue;

        double inNormal = radial * normal;
        double inTangent = Vector3d.CrossProduct(p_axis, radial) * normal;
        // An offset with neither component has no defined angle, and atan2(0, 0) would read
        // as an instant contact.
        if (Math.Abs(inNormal) <= RhinoMath.ZeroTolerance &&
          Math.Abs(inTangent) <= RhinoMath.ZeroTolerance)
          continue;

        // The point meets the ground when theta = -atan2(inNormal, inTangent); half turns are
        // added to find the first such angle ahead of zero.
        double angle = -Math.Atan2(inNormal, inTangent);
        // A resting contact must not trigger an instant zero-length phase.
        while (angle <= ANGLE_EPSILON) angle += Math.PI;
        if (double.IsNaN(limit) || angle < limit) limit = angle;
      }
      return limit;
    }

    // Contact points within tolerance of the ground, projected onto it and reduced to their hull.
    private static Hull2d ContactHull(IList<Point3d> v_points, Plane p_ground, ContactOptions p_options) {
      Vector3d normal = p_ground.ZAxis;
      List<Point2d> plan = new List<Point2d>();
      foreach (Point3d point in v_points) {
        // Only points at or below ContactTolerance above the plane count. Points below the plane
        // are always kept.
        if ((point - p_ground.Origin) * normal > p_options.ContactTolerance) continue;
        p_ground.ClosestParameter(point, out double u, out double v);
        plan.Add(new Point2d(u, v));
      }
      if (plan.Count == 0) return new Hull2d();
      return ConvexHull2d.Compute(plan, p_options.Tolerance);
    }

    // Resultant of the weight and the external loads about the centre of mass at the present
    // pose. Returns the ground point along its line, or false when there is no downward
    // component to balance it (it lifts or slides the body).
    private static bool TryResultant(Point3d p_center, double f_weight, Plane p_plane, Vector3d p_up, IList<ExternalLoad> v_loads, out Point2d p_result) {
      p_result = Point2d.Origin;
      Vector3d total = Vector3d.Zero;
      Vector3d moment = Vector3d.Zero;
      foreach (ExternalLoad load in v_loads) {
        if (load == null || !load.IsActive) continue;
        total += load.Vector;
        moment += Vector3d.CrossProduct(load.Point - p_center, load.Vector);
      }

      Vector3d force = p_up * (-f_weight) + total;
      double along = force.SquareLength;
      if (along <= RhinoMath.ZeroTolerance) return false;
      // Foot of the perpendicular from the centre of mass onto the resultant's line of action,
      // found as (F x M) / |F|^2.
      Point3d origin = p_center + Vector3d.CrossProduct(force, moment) / along;
      double tDown = force * p_up;
      // A resultant with no downward component never presses on the ground, which means the body
      // slides or lifts.
      if (tDown >= -RhinoMath.ZeroTolerance) return false;
      // t is measured from the line origin along the force, and the hit point is where that line
      // meets the ground plane.
      double t = (p_plane.Origin - origin) * p_up / tDown;
      Point3d hit = origin + force * t;
      if (!hit.IsValid) return false;
      p_plane.ClosestParameter(hit, out double u, out double v);
      p_result = new Point2d(u, v);
      return true;
    }

    private static List<ExternalLoad> ActiveCopies(IList<ExternalLoad> v_loads) {
      List<ExternalLoad> list = new List<ExternalLoad>();
      if (v_loads == null) return list;
      foreach (ExternalLoad load in v_loads) {
        // Inactive loads are filtered out here and the rest copied, so clearing live loads after
        // an impact leaves the caller's list untouched.
        if (load != null && load.IsActive) list.Add(load.Duplicate());
      }
      return list;
    }

    private static List<ExternalLoad> MoveLoads(IList<ExternalLoad> v_loads, Transform p_xform) {
      List<ExternalLoad> list = new List<ExternalLoad>();
      foreach (ExternalLoad load in v_loads) {
        // Each pose is applied to the original unposed copies, so transforms are never stacked.
        ExternalLoad copy = load.Duplicate();
        Point3d point = copy.Point;
        point.Transform(p_xform);
        copy.Point = point;
        list.Add(copy);
      }
      return list;
    }

    private static double DrivingTorque(
      Line p_pivot, Point3d p_center, double f_gravityForce, Plane p_ground,
      IList<ExternalLoad> v_loads, double f_newtonScale) {
      Vector3d axis = p_pivot.UnitTangent;
      Point3d origin = p_pivot.From;
      Vector3d weight = p_ground.ZAxis * -f_gravityForce;
      double torque = Vector3d.CrossProduct(p_center - origin, weight) * axis;
      if (v_loads != null) {
        foreach (ExternalLoad load in v_loads) {
          if (load == null || !load.IsActive) continue;
          Vector3d vec = load.Vector * f_newtonScale;
          torque += Vector3d.CrossProduct(load.Point - origin, vec) * axis;
        }
      }
      return torque;
    }

    private static double Energy(
      Phase p_phase, Point3d p_origin, Vector3d p_axis, double f_theta, double f_omega,
      double f_inertia, TippingOptions p_options, bool b_includeLoads) {
      Transform xf = Transform.Rotation(f_theta, p_axis, p_origin);
      Point3d center = p_phase.Center;
      center.Transform(xf);
      double energy = 0.5 * f_inertia * f_omega * f_omega +
        p_phase.GravityForce * ((center - p_phase.Ground.Origin) * p_phase.Ground.ZAxis);
      if (!b_includeLoads || p_phase.Loads == null) return energy;

      foreach (ExternalLoad load in p_phase.Loads) {
        if (load == null || !load.IsActive) continue;
        Point3d point = load.Point;
        point.Transform(xf);
        Vector3d work = load.Vector * p_options.NewtonScale;
        // Load potential is minus the work its fixed force does as its point moves from the
        // phase's starting place.
        energy -= (point - load.Point) * work;
      }
      return energy;
    }

    private static void EmitPhase(TippingTrajectory p_trajectory, Phase p_phase, double f_time, double f_theta, double f_omega, ref double f_nextFrame, TippingOptions p_options, bool b_force) {
      // Frames are thinned to FrameStep, except forced frames at phase ends, which also restart
      // the frame clock.
      if (!b_force && f_time < f_nextFrame) return;
      Vector3d axis = p_phase.Pivot.UnitTangent;
      Transform xf = Transform.Rotation(f_theta, axis, p_phase.Pivot.From) * p_phase.Start;
      if (b_force) f_nextFrame = f_time;
      Emit(p_trajectory, p_phase.Body, xf, f_time, p_phase.Pivot, f_omega, ref f_nextFrame, p_options);
    }

    private static void Emit(
      TippingTrajectory p_trajectory, RigidBody p_body, Transform p_pose,
      double f_time, Line? p_pivot, double f_omega, ref double f_nextFrame, TippingOptions p_options) {
      if (f_time < f_nextFrame) return;
      Point3d com = p_body.CenterOfMass;
      com.Transform(p_pose);
      TippingFrame frame = new TippingFrame {
        Time = f_time,
        Xform = p_pose,
        CenterOfMass = com,
        AngularVelocity = f_omega
      };
      if (p_pivot.HasValue) {
        frame.Pivot = p_pivot.Value;
        frame.HasPivot = true;
      }
      p_trajectory.Frames.Add(frame);
      // The frame step defaults to 1/120 s when none is set.
      double step = p_options.FrameStep > 0 ? p_options.FrameStep : 1.0 / 120;
      f_nextFrame = f_time + step;
    }

    private static TippingEvent Record(
      TippingTrajectory p_trajectory, TippingEventKind e_kind, double f_time,
      double f_before, double f_after, double f_loss, double f_angle) {
      TippingEvent ev = new TippingEvent {
        Kind = e_kind,
        Time = f_time,
        AngularVelocity = f_before,
        AngularVelocityAfter = f_after,
        EnergyLossRatio = f_loss,
        AngleDegrees = f_angle
      };
      p_trajectory.Events.Add(ev);
      return ev;
    }

    // Geometry and state of one free-rotation phase, with the loads already in their posed place.
    private class Phase {
      public RigidBody Body;
      public List<Point3d> Points;
      public Point3d Center;
      public Plane Ground;
      public Line Pivot;
      public double Omega;
      public double Inertia;
      public List<ExternalLoad> Loads;
      public bool Sustained;
      public double GravityForce;
      public Transform Start;
      public Transform End = Transform.Identity;
      public double ContactTolerance;
      public double Angle;
      public double OmegaEnd;
      public bool HitGround;
      public bool ReturnedToStart;
    }
  }
}
