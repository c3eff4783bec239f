/*
 * Tests the support footprint. ConvexHull2d turns 2D points into a hull with a merge tolerance,
 * names its kind and gives signed margins. GroundPlaneResolver picks a ground plane for each
 * GroundMode and finds the contact hull of the objects that touch it. Each geometry test builds
 * mesh boxes in a fresh document through Kit, then checks plane heights, hull kinds, areas and the
 * warning text.
 */
using galvaVex.Physics.Analysis;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace lorneVo.Tests
{
    /// <summary>The support footprint: the 2D hull, the ground plane and the contact found on it.</summary>
    public class GroundTests
    {
        private static Point2d P(double x, double y) => new Point2d(x, y);

        [Fact]
        public void Hull_MergesNearPoints_DropsInnerAndCollinearOnes_AndNamesItsKind()
        {
            // With no points the hull is Empty. Two points 0.005 apart are within the 0.01
            // tolerance, so they merge into a single Point.
            Assert.Equal(HullKind.Empty, ConvexHull2d.Compute(new Point2d[0], 0.01).Kind);
            Assert.Equal(HullKind.Point, ConvexHull2d.Compute(new[] { P(1, 1), P(1.005, 1) }, 0.01).Kind);

            // (1, 0.001) lies within tolerance of the line from (0,0) to (3,0), and (2,0) lies
            // between its ends, so only the two end points are expected to remain.
            Hull2d v_line = ConvexHull2d.Compute(new[] { P(0, 0), P(1, 0.001), P(2, 0), P(3, 0) }, 0.01);
            Assert.Equal(HullKind.Segment, v_line.Kind);
            Assert.Equal(new[] { P(0, 0), P(3, 0) }, v_line.Points);

            // Clockwise input with an inner point and a point mid-edge: a counter-clockwise square.
            Hull2d v_square = ConvexHull2d.Compute(new[] { P(0, 2), P(2, 2), P(1, 1), P(2, 0), P(1, 0), P(0, 0) }, 0.01);
            // The inner point (1,1) and the mid-edge point (1,0) are dropped. The corners are
            // expected to start at (0,0) and run counter-clockwise.
            Assert.Equal(HullKind.Polygon, v_square.Kind);
            Assert.Equal(new[] { P(0, 0), P(2, 0), P(2, 2), P(0, 2) }, v_square.Points);
            // The square is 2 by 2, so its area is 4.
            Assert.Equal(4.0, v_square.Area);
            // A sliver thinner than the tolerance reads as a segment.
            Assert.Equal(HullKind.Segment, ConvexHull2d.Compute(new[] { P(0, 0), P(10, 0), P(5, 0.005) }, 0.01).Kind);
        }

        [Fact]
        public void Hull_SignedMargin_IsInsideDistance_OutsideNegative_AndNeverPositiveOnADegenerateHull()
        {
            Hull2d v_square = ConvexHull2d.Compute(new[] { P(0, 0), P(4, 0), P(4, 4), P(0, 4) }, 0.01);
            // In the 4 by 4 square, (1,2) is nearest the edge x=0, at distance 1. (6,2) lies 2
            // beyond the edge x=4, so its margin is -2.
            Assert.Equal(1.0, ConvexHull2d.SignedMargin(v_square, P(1, 2), 0.01));
            Assert.Equal(-2.0, ConvexHull2d.SignedMargin(v_square, P(6, 2), 0.01));
            // Within the tolerance outside an edge still counts as inside.
            Assert.True(ConvexHull2d.Contains(v_square.Points, P(2, -0.005), 0.01));
            // 0.05 outside the edge is past the 0.01 tolerance.
            Assert.False(ConvexHull2d.Contains(v_square.Points, P(2, -0.05), 0.01));

            Hull2d v_line = ConvexHull2d.Compute(new[] { P(0, 0), P(4, 0) }, 0.01);
            // A segment hull encloses no area, so a point on it gets margin 0, never more. A point
            // 1 off the segment gets -1.
            Assert.Equal(0.0, ConvexHull2d.SignedMargin(v_line, P(2, 0), 0.01));
            Assert.Equal(-1.0, ConvexHull2d.SignedMargin(v_line, P(2, 1), 0.01));
            // A default Hull2d has no points, so any point is infinitely outside.
            Assert.Equal(double.NegativeInfinity, ConvexHull2d.SignedMargin(new Hull2d(), P(0, 0), 0.01));
        }

        [Fact]
        public void GroundPlane_ThroughTheLowestPoint_OnWorldXYRaised_OrAsGiven_AndReportsSinking()
        {
            using RhinoDoc v_doc = Kit.Doc();
            // The lowest box bottom is at z=5. The second box starts at z=7.
            var v_objects = new List<RhinoObject> { Kit.Box(v_doc, 0, 0, 5, 10, 10, 15), Kit.Box(v_doc, 20, 0, 7, 30, 10, 9) };
            var v_options = ContactOptions.FromDocument(v_doc);

            // In the default mode the plane passes through the lowest point, so the origin Z is 5
            // and the lowest height above it is 0.
            GroundPlaneResult v_auto = GroundPlaneResolver.ResolvePlane(v_doc, v_objects, v_options);
            Assert.True(v_auto.IsValid);
            Assert.Equal((5.0, 0.0), (v_auto.Plane.OriginZ, v_auto.LowestHeight));

            v_options.Mode = GroundMode.WorldXY;
            v_options.GroundLevel = 2;
            // WorldXY raised by GroundLevel 2 puts the plane at z=2. The lowest point at z=5 is
            // then 3 above it, and nothing sinks, so there are no warnings.
            GroundPlaneResult v_world = GroundPlaneResolver.ResolvePlane(v_doc, v_objects, v_options);
            Assert.Equal((2.0, 3.0), (v_world.Plane.OriginZ, v_world.LowestHeight));
            Assert.Empty(v_world.Warnings);

            // With no active view the construction plane is world XY.
            v_options.Mode = GroundMode.FromCPlane;
            // GroundLevel 2 still lifts the plane in this mode, so the origin Z is 2.
            Assert.Equal(2.0, GroundPlaneResolver.ResolvePlane(v_doc, v_objects, v_options).Plane.OriginZ);

            v_options.Mode = GroundMode.Custom;
            v_options.CustomPlane = new Plane(new Point3d(0, 0, 8), Vector3d.ZAxis);
            // A custom plane at z=8 leaves the lowest point at 5 - 8 = -3. That gives a
            // penetration depth of 3, reported with four decimals.
            GroundPlaneResult v_sunk = GroundPlaneResolver.ResolvePlane(v_doc, v_objects, v_options);
            Assert.Equal((-3.0, 3.0), (v_sunk.LowestHeight, v_sunk.PenetrationDepth));
            Assert.Equal("Geometry reaches 3.0000 below the ground plane.", v_sunk.Warnings.Single());
        }

        [Fact]
        public void Contact_OfAFlatBottomIsItsFace_OfATiltedBoxAnEdge_AndNoneWhenAboveTheGround()
        {
            using RhinoDoc v_doc = Kit.Doc();
            var v_options = ContactOptions.FromDocument(v_doc);

            // A 10 by 4 box resting on z=0 gives a polygon footprint of 10 × 4 = 40, touching at
            // its four bottom corners.
            ContactResult v_flat = GroundPlaneResolver.Resolve(v_doc, new[] { Kit.Box(v_doc, 0, 0, 0, 10, 4, 3) }, v_options);
            Assert.Equal((HullKind.Polygon, 40.0), (v_flat.Hull.Kind, v_flat.Hull.Area));
            Assert.Equal(4, v_flat.ContactPoints.Count);
            Assert.Empty(v_flat.Warnings);

            // Turned 30 degrees about its bottom edge, it stands on that edge alone.
            RhinoObject v_tilted = Kit.Box(v_doc, new BoundingBox(0, 0, 0, 10, 4, 3), Transform.Rotation(Math.PI / 6, Vector3d.XAxis, Point3d.Origin));
            // Only the rotation edge stays on z=0, so the hull degenerates to a Segment and a
            // warning names that kind.
            ContactResult v_edge = GroundPlaneResolver.Resolve(v_doc, new[] { v_tilted }, v_options);
            Assert.Equal(HullKind.Segment, v_edge.Hull.Kind);
            Assert.StartsWith("Contact is a Segment", v_edge.Warnings.Single());

            v_options.Mode = GroundMode.Custom;
            v_options.CustomPlane = new Plane(new Point3d(0, 0, -1), Vector3d.ZAxis);
            // The box bottom at z=0 is 1 above the plane at z=-1, so no points lie within the
            // contact distance and the hull is Empty.
            ContactResult v_none = GroundPlaneResolver.Resolve(v_doc, new[] { Kit.Box(v_doc, 0, 0, 0, 1, 1, 1) }, v_options);
            Assert.Equal(HullKind.Empty, v_none.Hull.Kind);
            Assert.StartsWith("No contact points found within", v_none.Warnings.Single());
        }
    }
}
