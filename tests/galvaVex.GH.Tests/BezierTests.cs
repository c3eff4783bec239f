/*
 * Covers the Bezier mapper at three levels: the pure graph model (BezierGraph), the component's
 * canvas attributes driven by synthetic mouse events, and its context menu and serialization.
 * Placed puts a component in a document at PIVOT and runs its layout, so At can turn graph
 * coordinates into canvas points inside the default 90 px graph square. Menu right-clicks first
 * and only then builds the menu, because the items depend on where the click landed. Many checks
 * lean on the default graph, whose points, as the panel and removal checks show, are (0,0),
 * (0.25,0.1), (0.75,0.9) and (1,1).
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using galvaVex.GH.Components.Utils;
using galvaVex.GH.Core;
using galvaVex.GH.UI;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Special;
using Rhino.Geometry;
using Xunit;

namespace galvaVex.GH.Tests
{
    /// <summary>The Bezier mapper: its graph's rules, its canvas attributes, its menu and its saved state.</summary>
    public class BezierTests
    {
        /// <summary>
        /// ValueAt takes an x, not a curve parameter, so for each point the curve passes through,
        /// ValueAt of its x must give back its y.
        /// </summary>
        [Fact]
        public void Graph_MapsXToTheCurvesY_GivesItsCurve()
        {
            var v_graph = new BezierGraph();
            foreach (double t in new[] { 0.1, 0.3, 0.6, 0.9 })
            {
                Point2d p = v_graph.PointAt(t);
                Assert.Equal(p.Y, v_graph.ValueAt(p.X), 6);
            }

            // With only the two ends the graph is a straight line, so every x maps to itself.
            v_graph.SetPoints(new[] { new Point2d(0, 0), new Point2d(1, 1) });
            Assert.Equal(0.3, v_graph.ValueAt(0.3), 9);

            // Worked example at t = 0.5 of a cubic: x = (0 + 3·0.9 + 3·0.1 + 1)/8 = 0.5 and y = (1
            // + 3·0.2 + 3·0.2 + 1)/8 = 0.4, which is the point checked below.
            v_graph.SetPoints(new[] { new Point2d(0, 1), new Point2d(0.9, 0.2), new Point2d(0.1, 0.2), new Point2d(1, 1) });
            NurbsCurve v_crv = v_graph.ToCurve();
            Assert.Equal(3, v_crv.Degree);
            Assert.Equal(v_graph.ControlPoints3d(), Kit.Cps(v_crv));
            Kit.Near(v_crv.PointAt(v_crv.Domain.ParameterAt(0.5)), new Point3d(0.5, 0.4, 0));
        }

        [Fact]
        public void Graph_KeepsPointsInTheUnitSquare_EndsPinnedToXZeroAndOne()
        {
            var v_graph = new BezierGraph();
            // This is the default graph. P0 keeps x 0 and clamps y 2.0 to 1. P3 keeps x 1 and
            // clamps y to 0. P1's x of -0.5 clamps to 0. Index 9 does not exist, so P2 stays at
            // (0.75,0.9).
            v_graph.SetPoint(0, 0.5, 2.0);
            v_graph.SetPoint(3, 0.2, -1.0);
            v_graph.SetPoint(1, -0.5, 0.5);
            v_graph.SetPoint(9, 0.5, 0.5);
            Assert.Equal(new[] { new Point2d(0, 1), new Point2d(0, 0.5), new Point2d(0.75, 0.9), new Point2d(1, 0) }, v_graph.ControlPoints);

            // Fifteen points would make degree 14, so the list is cut to MAX_DEGREE. Every x is at
            // least 0.5 and every y is 2.0, so after clamping the first point is pinned to (0,1).
            v_graph.SetPoints(Enumerable.Range(0, 15).Select(i => new Point2d(i / 14.0 + 0.5, 2.0)).ToList());
            Assert.Equal(BezierGraph.MAX_DEGREE, v_graph.Degree);
            Assert.Equal(new Point2d(0, 1), v_graph.ControlPoints[0]);
            Assert.Equal(new Point2d(1, 1), v_graph.ControlPoints[10]);

            // A single point cannot form a graph, so the call is refused and the degree stays the
            // same.
            v_graph.SetPoints(new[] { new Point2d(0.5, 0.5) });
            Assert.Equal(BezierGraph.MAX_DEGREE, v_graph.Degree);
        }

        [Fact]
        public void Graph_InsertsInXOrder_UpToTheMaximumDegree_RemovesOnlyInteriorPoints()
        {
            var v_graph = new BezierGraph();
            // An x of 0.5 falls between P1 (0.25) and P2 (0.75), so the new point lands at index
            // 2, with y 1.5 clamped to 1.
            Assert.Equal(2, v_graph.InsertPoint(0.5, 1.5));
            Assert.Equal(new Point2d(0.5, 1.0), v_graph.ControlPoints[2]);
            // An x of 2.0 clamps to 1. It goes in before the end point, which moves from index 4
            // to 5, so two points now share x = 1.
            Assert.Equal(4, v_graph.InsertPoint(2.0, 0.3));
            Assert.Equal(new Point2d(1.0, 0.3), v_graph.ControlPoints[4]);
            Assert.Equal(new Point2d(1.0, 1.0), v_graph.ControlPoints[5]);

            while (v_graph.Degree < BezierGraph.MAX_DEGREE) v_graph.InsertPoint(0.5, 0.5);
            // At the maximum degree no more points fit, and -1 signals the refusal.
            Assert.Equal(-1, v_graph.InsertPoint(0.5, 0.5));

            // The two end points can never be removed. Repeatedly removing index 1 leaves just the
            // pinned ends of the default graph.
            Assert.False(v_graph.RemovePoint(0));
            Assert.False(v_graph.RemovePoint(v_graph.Degree));
            while (v_graph.Degree > 1) Assert.True(v_graph.RemovePoint(1));
            Assert.False(v_graph.RemovePoint(1));
            Assert.Equal(new[] { new Point2d(0, 0), new Point2d(1, 1) }, v_graph.ControlPoints);
        }

        [Fact]
        public void Graph_IgnoresAnIncompleteRecord()
        {
            var v_read = new BezierGraph();
            v_read.InsertPoint(0.5, 0.7);
            Point2d[] a_before = v_read.ControlPoints.ToArray();

            // The chunk declares degree 2 but holds only one X/Y pair, so Read must leave the
            // three points already in the graph untouched.
            var v_partial = new GH_Chunk();
            v_partial.SetInt32("BezierDegree", 2);
            v_partial.SetDouble("BezierX", 0, 0.0);
            v_partial.SetDouble("BezierY", 0, 0.0);
            v_read.Read(v_partial);
            Assert.Equal(a_before, v_read.ControlPoints);
        }

        // ------------------------------------------------------------------
        // the canvas attributes
        // ------------------------------------------------------------------

        private static readonly PointF PIVOT = new PointF(150, 150);

        /// <summary>
        /// Only a subclass can reach the protected Solve, so Run exposes it with a fresh structure
        /// iterator.
        /// </summary>
        private sealed class Mapper : BezierMapperComponent { public void Run() => Solve(new GH_StructureIterator(this)); }

        /// <summary>A mapper in a document, laid out at PIVOT: its graph is the 90 px square centred there.</summary>
        private static Mapper Placed(out GH_Document v_doc)
        {
            // The pivot is set after AddObject, and the old layout is expired before it is run
            // again, so Bounds and the graph rectangle are built around PIVOT.
            var c = new Mapper();
            v_doc = new GH_Document();
            v_doc.AddObject(c, false);
            c.Attributes.Pivot = PIVOT;
            c.Attributes.ExpireLayout();
            c.Attributes.PerformLayout();
            return c;
        }

        /// <summary>Canvas point of a graph point.</summary>
        private static PointF At(double x, double y) => new PointF(PIVOT.X - 45 + (float)x * 90, PIVOT.Y + 45 - (float)y * 90);

        /// <summary>
        /// Each call builds a new event at a canvas point, and null is passed for the canvas
        /// wherever this event is handed to a responder.
        /// </summary>
        private static GH_CanvasMouseEvent Mouse(MouseButtons e_button, PointF pt) => new GH_CanvasMouseEvent(e_button, pt);

        [Fact]
        public void Attributes_DrawTheGraphIntoABitmap_HandlesOnlyWhenZoomedIn()
        {
            var c = Placed(out _);
            Assert.IsType<BezierMapperAttributes>(c.Attributes);
            // The layout must leave room for the whole 90 × 90 graph square centred on PIVOT.
            Assert.True(c.Attributes.Bounds.Contains(new RectangleF(PIVOT.X - 45, PIVOT.Y - 45, 90, 90)));

            using (var v_bmp = new Bitmap(300, 300))
            using (Graphics g = Graphics.FromImage(v_bmp))
            {
                // The pixel reads below use the canvas points from At directly, so they rely on
                // the viewport mapping one canvas unit to one bitmap pixel until the zoom is
                // changed.
                var v_canvas = new GH_Canvas { Graphics = g };
                g.Clear(Color.Black);
                c.Attributes.RenderToCanvas(v_canvas, GH_CanvasChannel.Objects);

                // The curve is drawn dark where the graph has it; the field around is light; P1 is a white handle.
                Point2d v_on = c.Graph.PointAt(0.25);
                PointF v_at = At(v_on.X, v_on.Y);
                // The minimum over a 3 × 3 patch allows for the stroke being antialiased or
                // landing a pixel off the exact curve point.
                int n_darkest = Enumerable.Range(-1, 3).SelectMany(dx => Enumerable.Range(-1, 3).Select(dy => (int)v_bmp.GetPixel((int)v_at.X + dx, (int)v_at.Y + dy).R)).Min();
                Assert.True(n_darkest < 60, n_darkest.ToString());
                // The point (0.15, 0.85) in the upper left is far from the default curve, so it
                // shows the field colour.
                Color v_field = v_bmp.GetPixel((int)At(0.15, 0.85).X, (int)At(0.15, 0.85).Y);
                Assert.True(v_field.R > 200, v_field.ToString());
                // At(0.25, 0.1) is P1 of the default graph, where a white handle is drawn.
                PointF v_p1 = At(0.25, 0.1);
                Assert.Equal(Color.White.ToArgb(), v_bmp.GetPixel((int)v_p1.X, (int)v_p1.Y).ToArgb());

                g.Clear(Color.Black);
                // At half zoom the handles are not drawn, so the same pixel no longer reads white.
                v_canvas.Viewport.Zoom = 0.5f;
                c.Attributes.RenderToCanvas(v_canvas, GH_CanvasChannel.Objects);
                Assert.NotEqual(Color.White.ToArgb(), v_bmp.GetPixel((int)v_p1.X, (int)v_p1.Y).ToArgb());
            }
        }

        [Fact]
        public void Attributes_DragMovesAPoint_SolvesOnRelease_ClickAloneDoesNot_GripResizes()
        {
            var c = Placed(out GH_Document v_doc);
            IGH_Attributes a = c.Attributes;

            // a click in place: captured, released, not solved
            Assert.Equal(GH_ObjectResponse.Capture, a.RespondToMouseDown(null, Mouse(MouseButtons.Left, At(0.25, 0.1))));
            Assert.Equal(GH_ObjectResponse.Release, a.RespondToMouseUp(null, Mouse(MouseButtons.Left, At(0.25, 0.1))));
            Assert.Empty(Kit.Messages(c));

            a.RespondToMouseDown(null, Mouse(MouseButtons.Left, At(0.25, 0.1)));
            // While dragging, the component's message shows the point's name and its current
            // coordinates, and it is cleared again on release.
            Assert.Equal(GH_ObjectResponse.Handled, a.RespondToMouseMove(null, Mouse(MouseButtons.Left, At(0.4, 0.6))));
            Assert.Equal("P1  0.4, 0.6", c.Message);
            a.RespondToMouseUp(null, Mouse(MouseButtons.Left, At(0.4, 0.6)));
            Kit.Near(new Point3d(c.Graph.ControlPoints[1].X, c.Graph.ControlPoints[1].Y, 0), new Point3d(0.4, 0.6, 0), 1e-5);
            Assert.Null(c.Message);
            // solved on release: the evaluation error shows the document ran the component
            Assert.Single(c.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            // There are two records, one for each press on P1 so far, so even the click that moved
            // nothing left a record.
            Assert.Equal(new[] { "Bezier control point", "Bezier control point" }, v_doc.UndoUtil.RecordNames);

            // an end point keeps its x; a point dragged off the graph stops at its edge
            a.RespondToMouseDown(null, Mouse(MouseButtons.Left, At(0, 0)));
            a.RespondToMouseMove(null, Mouse(MouseButtons.Left, At(0.5, -0.5)));
            a.RespondToMouseUp(null, Mouse(MouseButtons.Left, At(0.5, -0.5)));
            Assert.Equal(new Point2d(0, 0), c.Graph.ControlPoints[0]);

            // the grip in the bottom-right corner resizes, between 40 and 500 px
            PointF v_grip = new PointF(PIVOT.X + 45 - 3, PIVOT.Y + 45 - 3);
            Assert.Equal(GH_ObjectResponse.Capture, a.RespondToMouseDown(null, Mouse(MouseButtons.Left, v_grip)));
            // Width grows by 30 to 120. Height would grow by 1000 but clamps to the 500 px
            // maximum.
            a.RespondToMouseMove(null, Mouse(MouseButtons.Left, new PointF(v_grip.X + 30, v_grip.Y + 1000)));
            // The release happens back at the grip, yet the size holds, so the size is taken from
            // the moves, not from the release point.
            Assert.Equal(GH_ObjectResponse.Release, a.RespondToMouseUp(null, Mouse(MouseButtons.Left, v_grip)));
            Assert.Equal(new Size(120, 500), c.GraphSize);
            // Bounds follow GraphSize only after a new layout, and they then cover the 500 px
            // graph plus a margin.
            a.PerformLayout();
            Assert.True(a.Bounds.Height >= 508);
        }

        private static ToolStripDropDown Menu(BezierMapperComponent c, PointF v_rightClick)
        {
            // The right-click comes first so the component knows where it was clicked before it
            // builds the point items.
            c.Attributes.RespondToMouseDown(null, Mouse(MouseButtons.Right, v_rightClick));
            var v_menu = new ToolStripDropDown();
            c.AppendAdditionalMenuItems(v_menu);
            return v_menu;
        }

        private static ToolStripMenuItem Item(ToolStripDropDown v_menu, string s_start)
            => v_menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text.StartsWith(s_start, System.StringComparison.Ordinal));

        [Fact]
        public void Menu_EditsPointsWhereRightClicked_AddsOutputs()
        {
            var c = Placed(out GH_Document v_doc);

            using (ToolStripDropDown v_menu = Menu(c, At(0.75, 0.9)))
            {
                // A right-click on P2 offers edit and delete for P2, then the fixed items. The
                // output labels contain two spaces.
                Assert.Equal(new[] { "Edit point P2...", "Delete point P2", "Control points from inputs", "Output  curve", "Output  mapped points", "Output  control points" },
                    v_menu.Items.OfType<ToolStripMenuItem>().Select(i => i.Text));
                Item(v_menu, "Delete point P2").PerformClick();
            }

            // Removing P2 from the four default points leaves three, so the degree is 2.
            Assert.Equal(2, c.Graph.Degree);

            using (ToolStripDropDown v_menu = Menu(c, At(0, 0)))
                Assert.False(Item(v_menu, "Delete point P0").Enabled);

            // After the delete, the x values are 0, 0.25 and 1, so a new point at x 0.5 becomes
            // index 2.
            using (ToolStripDropDown v_menu = Menu(c, At(0.5, 0.9)))
                Item(v_menu, "Add point here  (0.5, 0.9)").PerformClick();
            Kit.Near(new Point3d(c.Graph.ControlPoints[2].X, c.Graph.ControlPoints[2].Y, 0), new Point3d(0.5, 0.9, 0), 1e-5);

            // outside the graph the menu has no point items
            using (ToolStripDropDown v_menu = Menu(c, new PointF(0, 0)))
                Assert.DoesNotContain(v_menu.Items.OfType<ToolStripMenuItem>(), i => i.Text.Contains("point P") || i.Text.StartsWith("Add", System.StringComparison.Ordinal));

            // Each toggle needs a fresh menu, because a menu is built once per right-click.
            using (ToolStripDropDown v_menu = Menu(c, new PointF(0, 0)))
                Item(v_menu, "Output  control points").PerformClick();
            using (ToolStripDropDown v_menu = Menu(c, new PointF(0, 0)))
            {
                Assert.True(Item(v_menu, "Output  control points").Checked);
                Item(v_menu, "Output  curve").PerformClick();
            }

            // The curve output was added after control points but still comes before it, so
            // outputs keep a fixed order, not the order in which they were switched on.
            Assert.Equal(new[] { "y", "crv", "cpts" }, c.Params.Output.Select(p => p.NickName));
            // Each output toggle leaves its own "Bezier outputs" record.
            Assert.Equal(new[] { "Delete bezier point", "Add bezier point", "Bezier outputs", "Bezier outputs" }, v_doc.UndoUtil.RecordNames);
        }

        [Fact]
        public void Menu_PointsFromInputs_AddsSlotInputsFedByPanels_AndTakesThemBack()
        {
            var c = Placed(out GH_Document v_doc);
            using (ToolStripDropDown v_menu = Menu(c, new PointF(0, 0)))
                Item(v_menu, "Control points from inputs").PerformClick();

            Assert.Equal(BezierMapperComponent.PointSource.Inputs, c.Source);
            // The end points get only a y slot because their x is pinned. The interior points get
            // both an x and a y slot.
            Assert.Equal(new[] { "x", "y0", "x1", "y1", "x2", "y2", "y3" }, c.Params.Input.Select(p => p.NickName));
            // In input mode the graph is not drawn, so the component returns to the standard
            // attributes and keeps its pivot.
            Assert.IsType<GH_ComponentAttributes>(c.Attributes);
            Assert.Equal(PIVOT, c.Attributes.Pivot);

            // one panel per slot, left of it, holding the point's coordinate
            List<GH_Panel> v_panels = v_doc.Objects.OfType<GH_Panel>().ToList();
            // The panels follow the slot order y0, x1, y1, x2, y2, y3 and hold the default graph's
            // coordinates.
            Assert.Equal(new[] { "0", "0.25", "0.1", "0.75", "0.9", "1" }, v_panels.Select(p => p.UserText));
            Assert.All(c.Params.Input.Skip(1), p => Assert.IsType<GH_Panel>(p.Sources.Single()));
            Assert.True(v_panels[0].Attributes.Pivot.X < c.Params.Input[1].Attributes.Bounds.X);

            // the slot inputs set the graph when the mapper solves; inputs without data keep the point
            c.SetInput("y1", 0.8);
            c.SetInput("x2", 0.6);
            c.Run();
            // y1 becomes 0.8 and x2 becomes 0.6. P0 and P3 keep their values because their slots
            // got no data here.
            Assert.Equal(new[] { new Point2d(0, 0), new Point2d(0.25, 0.8), new Point2d(0.6, 0.9), new Point2d(1, 1) }, c.Graph.ControlPoints);

            // The same item toggles input mode off: the slots and their panels are removed, and
            // the graph attributes come back.
            using (ToolStripDropDown v_menu = Menu(c, new PointF(0, 0)))
                Item(v_menu, "Control points from inputs").PerformClick();
            Assert.Equal(new[] { "x" }, c.Params.Input.Select(p => p.NickName));
            Assert.Empty(v_doc.Objects.OfType<GH_Panel>());
            Assert.IsType<BezierMapperAttributes>(c.Attributes);
        }

        [Fact]
        public void Mapper_ReadsBackItsGraphSizeSourceAndOutputs()
        {
            var c = Placed(out _);
            using (ToolStripDropDown v_menu = Menu(c, new PointF(0, 0)))
                Item(v_menu, "Control points from inputs").PerformClick();
            using (ToolStripDropDown v_menu = Menu(c, new PointF(0, 0)))
                Item(v_menu, "Output  mapped points").PerformClick();
            c.GraphSize = new Size(200, 120);
            c.Graph.SetPoint(1, 0.3, 0.4);
            var v_chunk = new GH_Chunk();
            c.Write(v_chunk);

            var v_read = new BezierMapperComponent();
            v_read.Read(v_chunk);
            Assert.Equal(BezierMapperComponent.PointSource.Inputs, v_read.Source);
            Assert.Equal(new Size(200, 120), v_read.GraphSize);
            Assert.Equal(c.Graph.ControlPoints, v_read.Graph.ControlPoints);
            Assert.Equal(c.Params.Input.Select(p => p.NickName), v_read.Params.Input.Select(p => p.NickName));
            // "pts" is the nickname the mapped points output takes.
            Assert.Equal(new[] { "y", "pts" }, v_read.Params.Output.Select(p => p.NickName));
            Assert.IsType<GH_ComponentAttributes>(v_read.Attributes);
        }
    }
}
