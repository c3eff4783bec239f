/*
 * Builds a 2D convex hull with a tolerance, sorts it into empty, point, segment or polygon, and
 * measures a point against it. Compute merges near duplicates, sorts the points and builds lower
 * and upper monotone chains. It joins them counter-clockwise and demotes slivers to Segment.
 * SignedMargin combines Contains and DistanceToBoundary into a distance that is positive only
 * inside a polygon hull.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace galvaVex.Physics.Analysis
{
	public enum HullKind
	{
		Empty,
		Point,
		Segment,
		Polygon,
	}

	/// <summary>
	/// For a polygon, Points run counter-clockwise without repeating the first point. A sliver
	/// keeps its full ring with Kind Segment.
	/// </summary>
	public class Hull2d
	{
		public List<Point2d> Points = new List<Point2d>();
		public HullKind Kind = HullKind.Empty;
		public double Area;

		public bool IsDegenerate => Kind != HullKind.Polygon;
	}

	/// <summary>
	/// Convex hull and point-in-hull work on the support plane.
	/// </summary>
	public static class ConvexHull2d
	{
		/// <summary>
		/// Andrew's monotone chain, working in the plane's absolute units: duplicates merge
		/// within the tolerance and turns whose cross product is swamped by it are collinear.
		/// </summary>
		public static Hull2d Compute(IList<Point2d> v_points, double f_tolerance)
		{
			Hull2d hull = new Hull2d();
			// Null or empty input gives an Empty hull with no points.
			if (v_points == null || v_points.Count == 0)
				return hull;

			List<Point2d> points = Deduplicate(v_points, f_tolerance);

			if (points.Count == 1)
			{
				hull.Points.Add(points[0]);
				hull.Kind = HullKind.Point;
				return hull;
			}

			// Monotone chain needs points ordered by X, then Y.
			points.Sort((p, q) => p.X != q.X ? p.X.CompareTo(q.X) : p.Y.CompareTo(q.Y));

			// The lower chain walks left to right and the upper right to left, so each ends where
			// the other starts.
			List<Point2d> lower = BuildChain(points, f_tolerance, false);
			List<Point2d> upper = BuildChain(points, f_tolerance, true);

			// Points that are all collinear within tolerance leave just the two extremes in each
			// chain.
			if (lower.Count == 2 && upper.Count == 2)
			{
				hull.Points.Add(lower[0]);
				hull.Points.Add(lower[1]);
				hull.Kind = HullKind.Segment;
				return hull;
			}

			// Each chain's last point repeats the other chain's first, so it is dropped.
			for (int i = 0; i < lower.Count - 1; i++)
				hull.Points.Add(lower[i]);
			for (int i = 0; i < upper.Count - 1; i++)
				hull.Points.Add(upper[i]);

			hull.Area = SignedArea(hull.Points);
			// Reversing makes the order counter-clockwise, which Contains relies on.
			if (hull.Area < 0)
			{
				hull.Points.Reverse();
				hull.Area = -hull.Area;
			}

			// An area that is small against the perimeter is a sliver left by points that are
			// collinear within the tolerance, and it cannot hold a point either way.
			hull.Kind = hull.Points.Count >= 3 && hull.Area > f_tolerance * Perimeter(hull.Points)
				? HullKind.Polygon
				: HullKind.Segment;
			return hull;
		}

		/// <summary>
		/// A point counts as inside when no edge sees it more than the tolerance outside:
		/// a point sitting exactly on the outline is inside.
		/// </summary>
		public static bool Contains(IList<Point2d> v_hull, Point2d p_point, double f_tolerance)
		{
			// Needs counter-clockwise order. Cross divided by edge length is the signed distance
			// to the left of the edge. For the unit square, (0.5, -0.001) with tolerance 0.01
			// gives -0.001 on the bottom edge, above -0.01, so it is inside.
			if (v_hull == null || v_hull.Count < 3)
				return false;

			for (int i = 0; i < v_hull.Count; i++)
			{
				Point2d a = v_hull[i];
				Point2d b = v_hull[(i + 1) % v_hull.Count];
				double cross = (b.X - a.X) * (p_point.Y - a.Y) - (b.Y - a.Y) * (p_point.X - a.X);
				if (cross < -f_tolerance * Length(a, b))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Unsigned distance; two points are treated as a single segment rather than a closed ring.
		/// </summary>
		public static double DistanceToBoundary(IList<Point2d> v_hull, Point2d p_point)
		{
			if (v_hull == null || v_hull.Count == 0)
				return double.PositiveInfinity;
			if (v_hull.Count == 1)
				return Length(v_hull[0], p_point);

			double best = double.PositiveInfinity;
			int edgeCount = v_hull.Count == 2 ? 1 : v_hull.Count;
			for (int i = 0; i < edgeCount; i++)
			{
				double distance = DistanceToSegment(v_hull[i], v_hull[(i + 1) % v_hull.Count], p_point);
				if (distance < best)
					best = distance;
			}
			return best;
		}

		/// <summary>
		/// An empty hull gives negative infinity, and point or segment hulls are always negative,
		/// so only a polygon can report a positive margin.
		/// </summary>
		public static double SignedMargin(Hull2d p_hull, Point2d p_point, double f_tolerance)
		{
			if (p_hull == null || p_hull.Kind == HullKind.Empty)
				return double.NegativeInfinity;

			double boundary = DistanceToBoundary(p_hull.Points, p_point);
			if (p_hull.Kind != HullKind.Polygon)
				return -boundary;
			return Contains(p_hull.Points, p_point, f_tolerance) ? boundary : -boundary;
		}

		/// <summary>
		/// Invalid points are dropped, and each point is compared with those already kept, so the
		/// first of a near-duplicate cluster survives.
		/// </summary>
		private static List<Point2d> Deduplicate(IList<Point2d> v_points, double f_tolerance)
		{
			List<Point2d> list = new List<Point2d>();
			double squared = f_tolerance * f_tolerance;
			foreach (Point2d p in v_points)
			{
				if (!p.IsValid)
					continue;
				bool duplicate = false;
				for (int i = 0; i < list.Count; i++)
				{
					double dx = list[i].X - p.X;
					double dy = list[i].Y - p.Y;
					if (dx * dx + dy * dy <= squared)
					{
						duplicate = true;
						break;
					}
				}
				if (!duplicate)
					list.Add(p);
			}
			return list;
		}

		/// <summary>
		/// Cross(a, last, point) equals the length of a to point times the distance of last from
		/// that line. The last point is popped unless it lies more than the tolerance to the left,
		/// which removes collinear and near-collinear points.
		/// </summary>
		private static List<Point2d> BuildChain(List<Point2d> v_sorted, double f_tolerance, bool b_upper)
		{
			List<Point2d> chain = new List<Point2d>();
			int count = v_sorted.Count;
			for (int n = 0; n < count; n++)
			{
				Point2d point = b_upper ? v_sorted[count - 1 - n] : v_sorted[n];
				while (chain.Count >= 2)
				{
					Point2d a = chain[chain.Count - 2];
					double epsilon = f_tolerance * Length(a, point);
					if (Cross(a, chain[chain.Count - 1], point) > epsilon)
						break;
					chain.RemoveAt(chain.Count - 1);
				}
				chain.Add(point);
			}
			return chain;
		}

		private static double Perimeter(IList<Point2d> v_polygon)
		{
			double sum = 0;
			for (int i = 0; i < v_polygon.Count; i++)
				sum += Length(v_polygon[i], v_polygon[(i + 1) % v_polygon.Count]);
			return sum;
		}

		private static double Cross(Point2d p_o, Point2d p_a, Point2d p_b)
		{
			return (p_a.X - p_o.X) * (p_b.Y - p_o.Y) - (p_a.Y - p_o.Y) * (p_b.X - p_o.X);
		}

		/// <summary>
		/// Shoelace formula: positive for counter-clockwise order.
		/// </summary>
		private static double SignedArea(IList<Point2d> v_polygon)
		{
			double sum = 0;
			for (int i = 0; i < v_polygon.Count; i++)
			{
				Point2d a = v_polygon[i];
				Point2d b = v_polygon[(i + 1) % v_polygon.Count];
				sum += a.X * b.Y - b.X * a.Y;
			}
			return sum * 0.5;
		}

		private static double Length(Point2d p_a, Point2d p_b)
		{
			double dx = p_b.X - p_a.X;
			double dy = p_b.Y - p_a.Y;
			return Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>
		/// Projects onto the segment's line, clamping t to [0, 1]. A zero-length segment falls back
		/// to the distance to its point.
		/// </summary>
		private static double DistanceToSegment(Point2d p_a, Point2d p_b, Point2d p_point)
		{
			double dx = p_b.X - p_a.X;
			double dy = p_b.Y - p_a.Y;
			double squared = dx * dx + dy * dy;
			if (squared <= 0)
				return Length(p_a, p_point);
			double t = ((p_point.X - p_a.X) * dx + (p_point.Y - p_a.Y) * dy) / squared;
			t = Math.Max(0, Math.Min(1, t));
			double x = p_a.X + t * dx;
			double y = p_a.Y + t * dy;
			return Length(new Point2d(x, y), p_point);
		}
	}
}
