using galvaVex.Physics.Model;
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace galvaVex.Physics.Analysis
{
	public class ExternalForceResult
	{
		public Vector3d TotalForce = Vector3d.Zero;
		public double TotalNewton;
		// An infinite factor means the loads cannot fail the body in that mode.
		public double TippingFactor = double.PositiveInfinity;
		public double SlidingFactor = double.PositiveInfinity;
		public double LiftingFactor = double.PositiveInfinity;
		public double SafetyFactor = double.PositiveInfinity;
		public ForceFailureMode FirstMode = ForceFailureMode.None;
		public Point3d ResultantPoint = Point3d.Unset;
		public bool HasResultantPoint;
		public bool ResultantInsideHull;
		public TippingEdge TippingEdge;
		public List<string> Warnings = new List<string>();

		/// <summary>
		/// Whether the applied force fails the body at all. Infinite means
		/// nothing can fail it in that direction, so it fails nothing.
		/// </summary>
		public bool FailsUnderLoad => SafetyFactor < 1;
	}

	public static class ExternalForceEvaluator
	{
		private const double LengthEpsilon = RhinoMath.ZeroTolerance;

		/// <summary>
		/// Safety factors of the active loads against tipping, sliding and lifting; the
		/// smallest one gives the overall factor and the first failure mode.
		/// Sliding uses only the component of the applied force along the support plane.
		/// </summary>
		public static ExternalForceResult Evaluate(RigidBody p_body, ContactResult p_contact,
			StabilityResult p_stability, StabilityOptions p_options, IList<ExternalLoad> v_loads)
		{
			ExternalForceResult result = new ExternalForceResult();
			if (p_body == null || p_contact == null || p_stability == null || v_loads == null)
				return result;

			List<ExternalLoad> active = new List<ExternalLoad>();
			foreach (ExternalLoad load in v_loads)
			{
				if (load != null && load.IsActive)
					active.Add(load);
			}
			if (active.Count == 0)
				return result;

			// Every factor divides by or scales the weight, so a weightless body gets no factors.
			double weight = p_stability.WeightNewton;
			if (weight <= 0)
			{
				result.Warnings.Add(GL.L.STR("Mass is zero"));
				return result;
			}

			foreach (ExternalLoad load in active)
			{
				result.TotalForce += load.Vector;
				result.TotalNewton += load.Newton;
			}

			Plane plane = p_contact.GroundPlane;
			Vector3d up = plane.ZAxis;

			result.TippingFactor = TippingFactor(p_body, p_contact, plane, up, weight, active,
				p_stability, out TippingEdge edge);
			result.TippingEdge = edge;
			result.SlidingFactor = SlidingFactor(up, weight, result.TotalForce,
				p_options.FrictionCoefficient, result);
			result.LiftingFactor = LiftingFactor(up, weight, result.TotalForce);

			// On a tie, tipping wins over sliding and sliding over lifting, because only a
			// strictly smaller factor replaces the current one.
			result.SafetyFactor = result.TippingFactor;
			result.FirstMode = ForceFailureMode.Tip;
			if (result.SlidingFactor < result.SafetyFactor)
			{
				result.SafetyFactor = result.SlidingFactor;
				result.FirstMode = ForceFailureMode.Slide;
			}
			if (result.LiftingFactor < result.SafetyFactor)
			{
				result.SafetyFactor = result.LiftingFactor;
				result.FirstMode = ForceFailureMode.Lift;
			}
			if (double.IsPositiveInfinity(result.SafetyFactor))
			{
				result.FirstMode = ForceFailureMode.None;
				result.Warnings.Add(GL.L.STR("Force never fails"));
			}

			ComputeResultant(result, p_body, p_contact, plane, up, weight, active);
			return result;
		}

		/// <summary>
		/// For every hull edge, the scale of the loads at which their moment about the edge
		/// matches the restoring moment of the weight; the smallest is the first tip. An edge
		/// the weight alone already tips over gives zero, and an edge the loads do not push
		/// over is skipped.
		/// </summary>
		private static double TippingFactor(RigidBody p_body, ContactResult p_contact,
			Plane p_plane, Vector3d p_up, double f_weight, IList<ExternalLoad> v_loads,
			StabilityResult p_stability, out TippingEdge p_edge)
		{
			p_edge = null;
			List<Point2d> hull = p_contact.Hull.Points;
			if (hull.Count == 0)
				return double.PositiveInfinity;
			// A point or segment support has nothing to tip about, so it fails at once and the
			// critical edge comes from the stability result.
			if (p_contact.Hull.IsDegenerate)
			{
				p_edge = p_stability.CriticalEdge;
				return 0;
			}

			Point3d com = p_body.CenterOfMass;
			double best = double.PositiveInfinity;
			for (int i = 0; i < hull.Count; i++)
			{
				Point3d p0 = p_plane.PointAt(hull[i].X, hull[i].Y);
				Point3d p1 = p_plane.PointAt(hull[(i + 1) % hull.Count].X, hull[(i + 1) % hull.Count].Y);
				Vector3d axis = p1 - p0;
				if (!axis.Unitize())
					continue;

				// The weight moment about the edge is negative when it holds the body on the
				// support and zero or more when the centre of mass is on or past the edge.
				double weightMoment = Vector3d.CrossProduct(com - p0, -f_weight * p_up) * axis;
				double loadMoment = 0;
				foreach (ExternalLoad load in v_loads)
					loadMoment += Vector3d.CrossProduct(load.Point - p0, load.Vector) * axis;

				double factor;
				if (weightMoment >= 0)
					factor = 0;
				else if (loadMoment > LengthEpsilon)
					factor = -weightMoment / loadMoment;
				else
					continue;

				if (factor < best)
				{
					best = factor;
					p_edge = new TippingEdge
					{
						Start = p0,
						End = p1,
						Distance = -weightMoment / f_weight,
						AngleDegrees = p_stability.CenterHeight > 0
							? RhinoMath.ToDegrees(Math.Atan2(-weightMoment / f_weight, p_stability.CenterHeight))
							: double.NaN,
						TippingForceNewton = double.NaN
					};
				}
			}

			return best;
		}

		private static double SlidingFactor(Vector3d p_up, double f_weight, Vector3d p_total,
			double f_friction, ExternalForceResult p_result)
		{
			double normal = p_total * p_up;
			Vector3d tangent = p_total - normal * p_up;
			double magnitude = tangent.Length;

			// A load with no sideways part that presses down or acts on the plane cannot cause
			// sliding.
			if (magnitude <= LengthEpsilon && normal <= 0)
				return double.PositiveInfinity;
			if (f_friction <= 0)
			{
				p_result.Warnings.Add(GL.L.STR("Zero friction"));
				return magnitude > LengthEpsilon ? 0 : double.PositiveInfinity;
			}

			// friction works against whatever holds the body down: the weight less any
			// normal lift
			double demand = magnitude + f_friction * normal;
			if (demand <= LengthEpsilon)
				return double.PositiveInfinity;
			// Sliding starts at scale k where k·T = μ(W − k·N). For example μ 0.5, W 100, T 20 and
			// N 0 give 50/20 = 2.5.
			return f_friction * f_weight / demand;
		}

		private static double LiftingFactor(Vector3d p_up, double f_weight, Vector3d p_total)
		{
			double normal = p_total * p_up;
			// Loads that press down or act along the plane never lift.
			if (normal <= LengthEpsilon)
				return double.PositiveInfinity;
			return f_weight / normal;
		}

		/// <summary>
		/// Where the line of action of the body weight plus the applied loads meets the
		/// support plane, and whether that point lies inside the contact hull.
		/// </summary>
		private static void ComputeResultant(ExternalForceResult p_result, RigidBody p_body,
			ContactResult p_contact, Plane p_plane, Vector3d p_up, double f_weight,
			IList<ExternalLoad> v_loads)
		{
			Point3d com = p_body.CenterOfMass;
			Vector3d resultant = p_up * -f_weight + p_result.TotalForce;
			double lengthSquared = resultant.SquareLength;
			if (lengthSquared <= LengthEpsilon)
				return;

			Vector3d moment = Vector3d.Zero;
			foreach (ExternalLoad load in v_loads)
				moment += Vector3d.CrossProduct(load.Point - com, load.Vector);
			// This is the point on the line of action of the resultant that lies closest to the
			// centre of mass, taken from r = (F × M)/|F|², with moments about the centre of mass.
			// The weight acts at the centre of mass, so it adds no moment.
			Point3d point = com + Vector3d.CrossProduct(resultant, moment) / lengthSquared;

			double normal = resultant * p_up;
			// A resultant parallel to the plane never meets it.
			if (Math.Abs(normal) <= LengthEpsilon)
				return;
			double t = (p_plane.Origin - point) * p_up / normal;
			Point3d onPlane = point + resultant * t;
			if (!onPlane.IsValid)
				return;

			p_result.ResultantPoint = onPlane;
			p_result.HasResultantPoint = true;
			p_plane.ClosestParameter(onPlane, out double u, out double v);
			// Uses the same inside test and tolerance as the hull; on a degenerate hull the point
			// is never inside.
			p_result.ResultantInsideHull = !p_contact.Hull.IsDegenerate
				&& ConvexHull2d.Contains(p_contact.Hull.Points, new Point2d(u, v), LengthEpsilon);
		}
	}
}
