/*
 * Stores the vertical alignment choice for moving objects to a Z level, and does the grouping and
 * moving. The choice is an index into VALUES saved in an ini file, and LoadAlign hands back only
 * valid indexes. Bundle turns a selection into rigid sets, SourceZ takes each set's reference
 * height from its combined bounding box, and MoveAll shifts each set up or down so that height
 * lands on the target.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZensaVan.Utilities;
using System.Collections.Generic;
using System.IO;

namespace galvaVex.TransformCommands
{
	internal static class ZAlign
	{
		internal const string SECTION = "movetozlevel";
		internal const string KEY_ALIGN = "align";
		internal const int DEFAULT_INDEX = 2;
		internal static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

		internal static readonly string[] VALUES = { "Top", "Middle", "Bottom" };

		internal static int LoadAlign()
		{
			int n_align = UTL.GetSetting(IniPath, SECTION, KEY_ALIGN, DEFAULT_INDEX);
			// A stored value outside 0 to 2 falls back to 2, "Bottom"; SourceZ indexes VALUES
			// directly and needs this range.
			if(n_align < 0 || n_align >= VALUES.Length) n_align = DEFAULT_INDEX;
			return n_align;
		}

		internal static void SaveAlign(int n_align)
		{
			UTL.SaveSetting(IniPath, SECTION, KEY_ALIGN, n_align);
		}

		// A pick is a standalone object, or an intact group. An object inside several
		// groups (nested ones included) follows the group with the most members; the
		// rest of its groups are ignored.
		internal static List<List<RhinoObject>> Bundle(RhinoDoc doc, IEnumerable<RhinoObject> objects)
		{
			List<List<RhinoObject>> v_bundles = new List<List<RhinoObject>>();
			HashSet<int> v_done = new HashSet<int>();

			foreach(RhinoObject obj in objects)
			{
				if(obj == null) continue;

				int n_group = TopGroup(doc, obj);
				if(n_group < 0)
				{
					v_bundles.Add(new List<RhinoObject> { obj });
					continue;
				}

				// Each group is bundled once, however many of its members were picked, and its
				// bundle holds every member, picked or not.
				if(!v_done.Add(n_group)) continue;

				RhinoObject[] v_members = doc.Groups.GroupMembers(n_group);
				// A group that reports no members is skipped, so the picked object is left out of
				// the result too.
				if(v_members == null || v_members.Length == 0) continue;

				v_bundles.Add(new List<RhinoObject>(v_members));
			}
			return v_bundles;
		}

		private static int TopGroup(RhinoDoc doc, RhinoObject obj)
		{
			int[] v_list = obj.Attributes.GetGroupList();
			if(v_list == null || v_list.Length == 0) return -1;

			int n_top = -1;
			int n_count = -1;

			foreach(int n_id in v_list)
			{
				RhinoObject[] v_members = doc.Groups.GroupMembers(n_id);
				int n_size = (v_members == null) ? 0 : v_members.Length;
				// Since n_count starts at −1 the first group is always taken, and an equal size
				// replaces the current pick: groups 3 and 7 with four members each end on 7.
				if(n_size < n_count) continue;

				n_count = n_size;
				n_top = n_id;
			}
			return n_top;
		}

		internal static bool SourceZ(IEnumerable<RhinoObject> bundle, int n_align, out double f_z)
		{
			f_z = 0.0;

			BoundingBox v_bbox = BoundingBox.Empty;
			foreach(RhinoObject obj in bundle)
			{
				if(obj == null || obj.Geometry == null) continue;
				v_bbox.Union(obj.Geometry.GetBoundingBox(true));
			}
			if(!v_bbox.IsValid) return false;

			// For a combined box from Z 2 to 6, Top gives 6, Middle 4 and Bottom 2.
			switch(VALUES[n_align])
			{
				case "Top":
					f_z = v_bbox.Max.Z;
					break;
				case "Middle":
					f_z = (v_bbox.Max.Z + v_bbox.Min.Z) / 2.0;
					break;
				default:
					f_z = v_bbox.Min.Z;
					break;
			}
			return true;
		}

		internal static void MoveAll(RhinoDoc doc, List<List<RhinoObject>> v_bundles, int n_align, double f_targetZ)
		{
			foreach(List<RhinoObject> v_bundle in v_bundles)
			{
				double f_sourceZ;
				if(!SourceZ(v_bundle, n_align, out f_sourceZ)) continue;

				// Target 10 with a bottom at 2 gives +8, applied as one translation to every
				// member so the set keeps its shape.
				double f_delta = f_targetZ - f_sourceZ;
				if(System.Math.Abs(f_delta) <= RhinoMath.ZeroTolerance) continue;

				Transform v_xform = Transform.Translation(0.0, 0.0, f_delta);
				foreach(RhinoObject obj in v_bundle)
				{
					if(obj == null) continue;
					doc.Objects.Transform(obj.Id, v_xform, true);
				}
			}
		}
	}
}
