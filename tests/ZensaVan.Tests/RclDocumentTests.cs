/*
 * Checks RCL's document helpers against a fresh document from RhinoDoc.Create in each test; the
 * RCL calls, which take no document, act on the document just made. Objects are added through
 * RCL.AddGeometry and, where the result matters, read back by id with Objects.FindId, so each
 * check sees what the document holds after a move, transform, group or delete. The cases cover
 * moving and copying, bounding boxes in a plane, groups, selection, colour, deletion, tolerances,
 * distances and redraw.
 */
using System.Drawing;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;
using ZensaVan.RhinoCommonLib;

namespace ZensaVan.Tests
{
    public class RclDocumentTests
    {
        /// <summary>An object that was never added to a document: its id is empty.</summary>
        private class LooseObject : RhinoObject { }

        /// <summary>
        /// Adds with null attributes; the returned object carries the id used in later lookups.
        /// </summary>
        private static RhinoObject AddPoint(double x, double y, double z) => RCL.AddGeometry(new Rhino.Geometry.Point(new Point3d(x, y, z)), null);

        private static RhinoObject AddLine(Point3d a, Point3d b) => RCL.AddGeometry(new LineCurve(new Line(a, b)), null);

        /// <summary>
        /// Finds the object by id and reads its point; this throws when the object is not a point.
        /// </summary>
        private static Point3d Location(RhinoDoc v_doc, RhinoObject v_obj) => ((Rhino.Geometry.Point)v_doc.Objects.FindId(v_obj.Id).Geometry).Location;

        [Fact]
        public void MoveObjects_TranslatesTheObjectsInTheDocument()
        {
            var v_doc = RhinoDoc.Create(null);
            var v_pt = AddPoint(1, 2, 3);
            var v_line = AddLine(Point3d.Origin, new Point3d(1, 0, 0));

            var v_moved = RCL.MoveObjects(new List<RhinoObject> { v_pt, v_line }, new Vector3d(10, 0, 0));

            // Moving replaces rather than copies, so the document still holds two objects.
            Assert.Equal(2, v_moved.Count);
            Assert.Equal(2, v_doc.Objects.Count);
            Assert.Equal(new Point3d(11, 2, 3), Location(v_doc, v_pt));
            // The line's start moves from the origin to (10, 0, 0).
            Assert.Equal(new Point3d(10, 0, 0), ((Curve)v_doc.Objects.FindId(v_line.Id).Geometry).PointAtStart);

            // One object, and an invalid vector that becomes no move at all.
            Assert.Equal(new Point3d(11, 2, 4), ((Rhino.Geometry.Point)RCL.MoveObject(v_pt, new Vector3d(0, 0, 1)).Geometry).Location);
            // Vector3d.Unset is no move: the point stays at (11, 2, 4).
            RCL.MoveObject(v_doc.Objects.FindId(v_pt.Id), Vector3d.Unset);
            Assert.Equal(new Point3d(11, 2, 4), Location(v_doc, v_pt));
        }

        [Fact]
        public void TransformObjects_CopyKeepsOriginals_AndBadInputIsHandled()
        {
            var v_doc = RhinoDoc.Create(null);
            var v_pt = AddPoint(1, 1, 1);

            // With copy set, the original stays at (1, 1, 1) and the document gains a copy at (1,
            // 1, 6).
            var v_done = RCL.TransformObjects(new List<RhinoObject> { v_pt }, Transform.Translation(0, 0, 5), true);
            Assert.Equal(new Point3d(1, 1, 6), ((Rhino.Geometry.Point)Assert.Single(v_done).Geometry).Location);
            Assert.Equal(2, v_doc.Objects.Count);
            Assert.Equal(new Point3d(1, 1, 1), Location(v_doc, v_pt));
            Assert.Contains(v_doc.Objects, o => ((Rhino.Geometry.Point)o.Geometry).Location == new Point3d(1, 1, 6));

            // An invalid transform is the identity: a copy lands in place.
            RCL.TransformObjects(new List<RhinoObject> { v_pt }, Transform.Translation(Vector3d.Unset), true);
            // The original and its in-place copy both sit at (1, 1, 1).
            Assert.Equal(2, v_doc.Objects.Count(o => ((Rhino.Geometry.Point)o.Geometry).Location == new Point3d(1, 1, 1)));

            // A deleted object is left out; an object without id stops the whole call with a message.
            v_doc.Objects.Delete(v_pt, true);
            // A deleted object gives an empty list, not null.
            Assert.Empty(RCL.TransformObjects(new List<RhinoObject> { v_pt }, Transform.Translation(1, 0, 0)));
            // The empty id of LooseObject makes the call return null and write the message, which
            // Kit.Output captures.
            string s_out = Kit.Output(() => Assert.Null(RCL.TransformObjects(new List<RhinoObject> { new LooseObject() }, Transform.Identity)));
            Assert.Contains("Error: Invalid object id.", s_out);
        }

        [Fact]
        public void BoundingBox_IsTakenInThePlanesCoordinates()
        {
            RhinoDoc.Create(null);
            // A point at (2, 0, 0) and a line from the origin to (0, 3, 1).
            var v_objs = new List<RhinoObject> { AddPoint(2, 0, 0), AddLine(Point3d.Origin, new Point3d(0, 3, 1)) };
            // The plane's x axis is world y, its y axis world -x.
            var v_plane = new Plane(Point3d.Origin, Vector3d.YAxis, -Vector3d.XAxis);

            // In this plane a world point (x, y, z) has coordinates (y, -x, z): (2, 0, 0) becomes
            // (0, -2, 0) and (0, 3, 1) becomes (3, 0, 1), giving the min and max below.
            var v_box = RCL.BoundingBox(v_objs, v_plane);

            Assert.Equal(new Point3d(0, -2, 0), v_box.Min);
            Assert.Equal(new Point3d(3, 0, 1), v_box.Max);
            // In world XY the box's max is (2, 3, 1).
            Assert.Equal(new Point3d(2, 3, 1), RCL.BoundingBox(v_objs, Plane.WorldXY).Max);
            // No objects give an invalid box.
            Assert.False(RCL.BoundingBox(new List<RhinoObject>(), Plane.WorldXY).IsValid);
        }

        [Fact]
        public void Groups_TopGroupMembersAndListOfGroups()
        {
            var v_doc = RhinoDoc.Create(null);
            var v_a = AddPoint(0, 0, 0);
            var v_b = AddPoint(1, 0, 0);
            var v_c = AddPoint(2, 0, 0);
            var v_free1 = AddPoint(3, 0, 0);
            var v_free2 = AddPoint(4, 0, 0);
            // Inner is added first, so Outer has the higher index.
            v_doc.Groups.Add("Inner", new[] { v_a.Id, v_b.Id });
            v_doc.Groups.Add("Outer", new[] { v_a.Id, v_b.Id, v_c.Id });

            // The group of highest index is the top one.
            Assert.Equal("Outer", RCL.TopGroupName(v_a));
            // An ungrouped object has the empty string as its top group.
            Assert.Equal("", RCL.TopGroupName(v_free1));
            Assert.Equal(2, RCL.GroupObjects("Inner").Count);
            // An unknown group name gives an empty list.
            Assert.Empty(RCL.GroupObjects("Nowhere"));

            // Ungrouped objects one list each, in order; then each top group once, with all its members.
            var v_lists = RCL.ListOfGroupObjects(new List<RhinoObject> { v_free1, v_a, v_b, v_free2 });
            Assert.Equal(3, v_lists.Count);
            Assert.Equal(v_free1.Id, Assert.Single(v_lists[0]).Id);
            Assert.Equal(v_free2.Id, Assert.Single(v_lists[1]).Id);
            // The group list holds c, though c was not passed in.
            Assert.Equal(new[] { v_a.Id, v_b.Id, v_c.Id }, v_lists[2].Select(o => o.Id));

            v_doc.Objects.Delete(v_a, true);
            // After deletion the object no longer reports a group.
            Assert.Equal("", RCL.TopGroupName(v_a));
        }

        [Fact]
        public void SelectionAddDeleteAndColour()
        {
            var v_doc = RhinoDoc.Create(null);
            // The name comes from the attributes passed to AddGeometry.
            var v_named = RCL.AddGeometry(new TextDot("A", Point3d.Origin), new ObjectAttributes { Name = "dot" });
            var v_pt = AddPoint(1, 1, 1);
            AddPoint(2, 2, 2);
            Assert.Equal("dot", v_named.Attributes.Name);
            Assert.Same(v_named, v_doc.Objects.FindId(v_named.Id));

            v_named.Select(true);
            v_pt.Select(true);
            Assert.Equal(new[] { v_named.Id, v_pt.Id }, RCL.GetSelectedObjects().Select(o => o.Id));
            Assert.Equal(2, RCL.GetSelectedObjectsCnt());

            // Colouring sets the colour and switches the colour source to the object; an empty
            // list returns false.
            Assert.True(RCL.SetObjectsColor(RCL.GetSelectedObjects(), Color.Red));
            Assert.Equal(Color.Red.ToArgb(), v_doc.Objects.FindId(v_pt.Id).Attributes.ObjectColor.ToArgb());
            Assert.Equal(ObjectColorSource.ColorFromObject, v_doc.Objects.FindId(v_named.Id).Attributes.ColorSource);
            Assert.False(RCL.SetObjectsColor(new List<RhinoObject>(), Color.Red));

            // Only deletes that succeed are counted: the second delete of the same object fails.
            Assert.Equal(2, RCL.DeleteObjects(new List<RhinoObject> { v_named, v_pt, v_named }));
            Assert.Equal(1, v_doc.Objects.Count);
            // Deleted objects no longer count as selected.
            Assert.Equal(0, RCL.GetSelectedObjectsCnt());
        }

        [Fact]
        public void UnitAbsoluteTolerance_ReturnsThePreviousValue()
        {
            var v_doc = RhinoDoc.Create(null);
            v_doc.ModelAbsoluteTolerance = 0.001;
            v_doc.PageAbsoluteTolerance = 0.1;

            // With no argument the call only reads the model tolerance.
            Assert.Equal(0.001, RCL.UnitAbsoluteTolerance());
            // Setting returns the old value, 0.001, and stores 0.01.
            Assert.Equal(0.001, RCL.UnitAbsoluteTolerance(0.01));
            Assert.Equal(0.01, v_doc.ModelAbsoluteTolerance);
            // Passing false works on the page tolerance and leaves the model tolerance as it was.
            Assert.Equal(0.1, RCL.UnitAbsoluteTolerance(0.5, false));
            Assert.Equal(0.5, v_doc.PageAbsoluteTolerance);
            Assert.Equal(0.01, v_doc.ModelAbsoluteTolerance);
        }

        [Fact]
        public void DistancesAndVector()
        {
            var v_origin = new Point3d(1, 1, 0);
            // A 3-4-5 triangle: the distance is 5.
            Assert.Equal(5.0, RCL.Distance(v_origin, new Point3d(4, 5, 0)), 12);
            // The list overload returns a List<double> with one distance per point, in order.
            var v_many = Assert.IsType<List<double>>(RCL.Distance(v_origin, new List<Point3d> { new Point3d(4, 5, 0), v_origin }));
            Assert.Equal(new[] { 5.0, 0.0 }, v_many);
            Assert.Empty((List<double>)RCL.Distance(v_origin, new List<Point3d>()));
            // VectorCreate takes the second point from the first: (3, 4, 0) minus (1, 1, 0) is (2,
            // 3, 0).
            Assert.Equal(new Vector3d(2, 3, 0), RCL.VectorCreate(new Point3d(3, 4, 0), v_origin));
        }

        [Fact]
        public void RedrawAllViews_KeepsTheRedrawState()
        {
            var v_doc = RhinoDoc.Create(null);
            v_doc.Views.RedrawEnabled = false;
            // Redrawing does not turn redraw back on.
            RCL.RedrawAllViews();
            Assert.False(v_doc.Views.RedrawEnabled);
        }
    }
}
