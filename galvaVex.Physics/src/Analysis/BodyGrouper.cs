/*
 * Splits a selection of Rhino objects into bodies according to a mode. Group first drops nulls and
 * repeated ids. In ByTopGroup mode it then pulls in the rest of every top group reachable from the
 * selection; in other modes it only counts groups the selection covers partly. It then partitions:
 * by top group, by proximity through a union-find over object indices, one body per object, or one
 * body for everything. Warnings and id lists gathered on the way all land in the returned
 * GroupingResult.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using System;
using System.Collections.Generic;

namespace galvaVex.Physics.Analysis
{
	public static class BodyGrouper
	{
		/// <summary>
		/// Returns -1 for a null object or one in no group. Sorting first makes ties go to the
		/// lowest index, because only a strictly larger member count replaces the best; groups {5,
		/// 2} with 3 members each give 2.
		/// </summary>
		public static int TopGroup(RhinoDoc p_doc, RhinoObject p_object)
		{
			int[] groups = p_object?.GetGroupList();
			if (groups == null || groups.Length == 0)
				return -1;

			Array.Sort(groups);
			int best = -1;
			int bestSize = -1;
			foreach (int index in groups)
			{
				int size = p_doc.Groups.GroupObjectCount(index);
				if (size > bestSize)
				{
					bestSize = size;
					best = index;
				}
			}
			return best;
		}

		/// <summary>
		/// An empty or all-null selection returns a result with no bodies and no warnings; the gap
		/// tolerance is read only in ByProximity mode.
		/// </summary>
		public static GroupingResult Group(RhinoDoc p_doc, IEnumerable<RhinoObject> v_selected,
			BodyMode e_mode, double f_gapTolerance)
		{
			GroupingResult result = new GroupingResult();
			List<RhinoObject> selected = new List<RhinoObject>();
			HashSet<Guid> selectedIds = new HashSet<Guid>();
			foreach (RhinoObject obj in v_selected)
			{
				// Add returns false for an id already seen, so each object is kept once, at its
				// first position.
				if (obj != null && selectedIds.Add(obj.Id))
					selected.Add(obj);
			}
			if (selected.Count == 0)
				return result;

			// Only ByTopGroup widens the selection; every other mode, including unlisted values,
			// keeps it as is and at most warns.
			List<RhinoObject> objects = e_mode switch
			{
				BodyMode.ByTopGroup => ExpandToWholeGroups(p_doc, selected, selectedIds, result),
				_ => WarnOnPartialGroups(p_doc, selected, selectedIds, result),
			};

			switch (e_mode)
			{
				case BodyMode.ByTopGroup:
					PartitionByTopGroup(p_doc, objects, result);
					break;
				case BodyMode.ByProximity:
					PartitionByProximity(p_doc, objects, f_gapTolerance, result);
					break;
				case BodyMode.Separate:
					foreach (RhinoObject obj in objects)
					{
						BodyGroup body = new BodyGroup();
						body.Objects.Add(obj);
						result.Bodies.Add(body);
					}
					break;
				// Any mode not listed above gets a single body holding every object.
				default:
					BodyGroup whole = new BodyGroup();
					whole.Objects.AddRange(objects);
					result.Bodies.Add(whole);
					break;
			}
			return result;
		}

		/// <summary>
		/// Breadth-first closure: each object pulls in the members of its own top group, and those
		/// may lead on to their top groups. With A in {A,B} and B's top group {B,C}, the result is
		/// A, B, C. The included map stops revisits, so overlapping groups still end.
		/// </summary>
		private static List<RhinoObject> ExpandToWholeGroups(RhinoDoc p_doc, List<RhinoObject> v_selected,
			HashSet<Guid> v_selectedIds, GroupingResult p_result)
		{
			Dictionary<Guid, RhinoObject> included = new Dictionary<Guid, RhinoObject>();
			Queue<RhinoObject> pending = new Queue<RhinoObject>(v_selected);
			while (pending.Count > 0)
			{
				RhinoObject current = pending.Dequeue();
				if (current == null || included.ContainsKey(current.Id))
					continue;
				included[current.Id] = current;

				int group = TopGroup(p_doc, current);
				if (group < 0)
					continue;
				RhinoObject[] members = p_doc.Groups.GroupMembers(group);
				if (members == null)
					continue;

				foreach (RhinoObject member in members)
				{
					if (member != null && !included.ContainsKey(member.Id))
						pending.Enqueue(member);
				}
			}

			List<RhinoObject> objects = new List<RhinoObject>();
			foreach (KeyValuePair<Guid, RhinoObject> pair in included)
			{
				objects.Add(pair.Value);
				// Only objects reached through a group, not picked, are reported, and only these
				// are checked for being hidden or locked.
				if (!v_selectedIds.Contains(pair.Key))
				{
					p_result.AutoIncludedIds.Add(pair.Key);
					if (!pair.Value.Visible || pair.Value.IsLocked)
						p_result.HiddenOrLockedIds.Add(pair.Key);
				}
			}
			if (p_result.AutoIncludedIds.Count > 0)
				p_result.Warnings.Add(GL.L.STR("Group members auto included",
					p_result.AutoIncludedIds.Count));
			if (p_result.HiddenOrLockedIds.Count > 0)
				p_result.Warnings.Add(GL.L.STR("Hidden or locked members included",
					p_result.HiddenOrLockedIds.Count));
			return objects;
		}

		/// <summary>
		/// Counts each distinct top group of a selected object once if any non-null member lies
		/// outside the selection; the selection itself is returned unchanged.
		/// </summary>
		private static List<RhinoObject> WarnOnPartialGroups(RhinoDoc p_doc,
			List<RhinoObject> v_selected, HashSet<Guid> v_selectedIds, GroupingResult p_result)
		{
			int partial = 0;
			HashSet<int> checkedGroups = new HashSet<int>();
			foreach (RhinoObject obj in v_selected)
			{
				int group = TopGroup(p_doc, obj);
				if (group < 0 || !checkedGroups.Add(group))
					continue;

				RhinoObject[] members = p_doc.Groups.GroupMembers(group);
				if (members == null)
					continue;
				foreach (RhinoObject member in members)
				{
					if (member != null && !v_selectedIds.Contains(member.Id))
					{
						partial++;
						// One missing member is enough; the break keeps a group from being counted
						// more than once.
						break;
					}
				}
			}
			if (partial > 0)
				p_result.Warnings.Add(GL.L.STR("Partial group selection", partial));
			return v_selected;
		}

		/// <summary>
		/// True when the object sits in another group that has a member outside its top group, so
		/// its groups do not nest. An object in fewer than two groups is never ambiguous.
		/// </summary>
		private static bool IsAmbiguous(RhinoDoc p_doc, RhinoObject p_object, int n_topGroup)
		{
			int[] groups = p_object.GetGroupList();
			if (groups == null || groups.Length < 2)
				return false;

			HashSet<Guid> topMembers = new HashSet<Guid>();
			RhinoObject[] topObjects = p_doc.Groups.GroupMembers(n_topGroup);
			if (topObjects == null)
				return false;
			foreach (RhinoObject obj in topObjects)
			{
				if (obj != null)
					topMembers.Add(obj.Id);
			}
			foreach (int group in groups)
			{
				if (group == n_topGroup)
					continue;
				RhinoObject[] objects = p_doc.Groups.GroupMembers(group);
				if (objects == null)
					continue;
				foreach (RhinoObject obj in objects)
				{
					if (obj != null && !topMembers.Contains(obj.Id))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Ungrouped objects become bodies of their own; the rest collect per top group index, and
		/// a body joins the result when its group is first met. Ambiguous objects still go to their
		/// top group and are only flagged.
		/// </summary>
		private static void PartitionByTopGroup(RhinoDoc p_doc, List<RhinoObject> v_objects,
			GroupingResult p_result)
		{
			Dictionary<int, BodyGroup> byGroup = new Dictionary<int, BodyGroup>();
			foreach (RhinoObject obj in v_objects)
			{
				int top = TopGroup(p_doc, obj);
				if (top < 0)
				{
					BodyGroup body = new BodyGroup();
					body.Objects.Add(obj);
					p_result.Bodies.Add(body);
					continue;
				}
				if (IsAmbiguous(p_doc, obj, top))
					p_result.AmbiguousIds.Add(obj.Id);
				if (!byGroup.TryGetValue(top, out BodyGroup group))
				{
					group = new BodyGroup { TopGroupIndex = top };
					byGroup[top] = group;
					p_result.Bodies.Add(group);
				}
				group.Objects.Add(obj);
			}
			if (p_result.AmbiguousIds.Count > 0)
				p_result.Warnings.Add(GL.L.STR("Ambiguous group membership", p_result.AmbiguousIds.Count));
		}

		/// <summary>
		/// Single link pass: two objects land in the same body when their tolerance-inflated boxes
		/// overlap and their meshes come within the tolerance.
		/// </summary>
		private static void PartitionByProximity(RhinoDoc p_doc, List<RhinoObject> v_objects,
			double f_gapTolerance, GroupingResult p_result)
		{
			// Union-find over list indices: parent[i] == i marks a root.
			int count = v_objects.Count;
			int[] parent = new int[count];
			for (int i = 0; i < count; i++)
				parent[i] = i;
			BoundingBox[] boxes = new BoundingBox[count];
			Mesh[] meshes = new Mesh[count];
			for (int i = 0; i < count; i++)
			{
				// Box and mesh are computed once per object and reused for every pair it takes
				// part in.
				boxes[i] = v_objects[i].Geometry?.GetBoundingBox(true) ?? BoundingBox.Empty;
				meshes[i] = MeshUtil.FromObject(v_objects[i]);
			}

			for (int i = 0; i < count; i++)
			{
				for (int j = i + 1; j < count; j++)
				{
					// Pairs already in one set skip the costly mesh test.
					if (Find(parent, i) == Find(parent, j))
						continue;
					BoundingBox a = boxes[i];
					BoundingBox b = boxes[j];
					// BoundingBox is a struct, so only this copy grows; widening one box by the
					// tolerance is enough to catch a gap of up to the tolerance on each axis.
					a.Inflate(f_gapTolerance);
					bool overlap = BoundingBox.Intersection(a, b).IsValid;
					// The box test is a cheap filter; the mesh distance decides. A null mesh gives
					// infinity and never joins.
					if (overlap && MinDistance(meshes[i], meshes[j], f_gapTolerance) <= f_gapTolerance)
						Union(parent, i, j);
				}
			}

			Dictionary<int, BodyGroup> byRoot = new Dictionary<int, BodyGroup>();
			for (int i = 0; i < count; i++)
			{
				int root = Find(parent, i);
				if (!byRoot.TryGetValue(root, out BodyGroup body))
				{
					body = new BodyGroup();
					byRoot[root] = body;
					p_result.Bodies.Add(body);
				}
				body.Objects.Add(v_objects[i]);
			}
		}

		/// <summary>
		/// Smallest distance from the vertices of either mesh to the other mesh, stopping as soon
		/// as it falls within the tolerance.
		/// </summary>
		private static double MinDistance(Mesh p_a, Mesh p_b, double f_gapTolerance)
		{
			// Without both meshes the pair is treated as apart.
			if (p_a == null || p_b == null)
				return double.PositiveInfinity;
			double a = MinVertexDistance(p_a, p_b, f_gapTolerance);
			// The reverse pass runs only when the first direction is still beyond the tolerance.
			if (a <= f_gapTolerance)
				return a;
			return Math.Min(a, MinVertexDistance(p_b, p_a, f_gapTolerance));
		}

		/// <summary>
		/// Returns infinity when the source has no vertices or no closest point is valid.
		/// </summary>
		private static double MinVertexDistance(Mesh p_from, Mesh p_to, double f_gapTolerance)
		{
			double best = double.PositiveInfinity;
			MeshVertexList vertices = p_from.Vertices;
			for (int i = 0; i < vertices.Count; i++)
			{
				Point3d point = vertices[i];
				Point3d closest = p_to.ClosestPoint(point);
				if (!closest.IsValid)
					continue;
				double distance = point.DistanceTo(closest);
				if (distance < best)
				{
					best = distance;
					if (best <= f_gapTolerance)
						return best;
				}
			}
			return best;
		}

		/// <summary>
		/// Path halving: each step points a node at its grandparent. With parent [0,0,1,2], Find(3)
		/// sets parent[3] to 1, then parent[1] to 0, and returns 0.
		/// </summary>
		private static int Find(int[] v_parent, int n_index)
		{
			while (v_parent[n_index] != n_index)
			{
				v_parent[n_index] = v_parent[v_parent[n_index]];
				n_index = v_parent[n_index];
			}
			return n_index;
		}

		/// <summary>
		/// The root of the second argument's set is hung under the first's; there is no ranking by
		/// size.
		/// </summary>
		private static void Union(int[] v_parent, int n_a, int n_b)
		{
			int rootA = Find(v_parent, n_a);
			int rootB = Find(v_parent, n_b);
			if (rootA != rootB)
				v_parent[rootB] = rootA;
		}
	}
}
