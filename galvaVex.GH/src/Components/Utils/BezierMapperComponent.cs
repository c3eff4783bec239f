/*
 * Remaps a list of numbers through a bezier graph whose control points are either dragged on the
 * canvas graph or read from per-coordinate number inputs. Solve optionally pulls the points from
 * those inputs, evaluates the graph at each x, and writes y plus whichever curve, mapped-point and
 * control-point outputs are switched on in the context menu. Switching the source or the point
 * count rebuilds the dynamic inputs through SyncInputs and Rewire, swaps the attributes, and adds
 * or removes number panels wired into the slot inputs. The panel guids are kept in _panels so
 * later mode changes can remove those panels, and they are saved with the file. Read restores the
 * mode and flags before syncing the params, so that base.Read finds every param it must rewire.
 */
namespace galvaVex.GH.Components.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using galvaVex.GH.Core;
    using galvaVex.GH.UI;
    using Grasshopper.Kernel;
    using Grasshopper.Kernel.Attributes;
    using Grasshopper.Kernel.Parameters;
    using Grasshopper.Kernel.Special;
    using Grasshopper.Kernel.Types;
    using Rhino.Geometry;

    public class BezierMapperComponent : GadgetComponent
    {
        /// <summary>
        /// Get-only, so the same graph instance lives for the whole component; Read and SetPoints
        /// change it in place rather than replacing it.
        /// </summary>
        public BezierGraph Graph { get; } = new BezierGraph();
        /// <summary>
        /// Saved and restored by Write and Read; the default is 90 by 90.
        /// </summary>
        public Size GraphSize { get; set; } = new Size(90, 90);

        public enum PointSource
        {
            Graph,
            Inputs
        }

        /// <summary>
        /// Changed only by ToggleSource and Read, and decides both the attribute type and whether
        /// the slot inputs exist.
        /// </summary>
        public PointSource Source { get; private set; }

        // input/output nicknames
        private const string IN_X = "x";
        private const string OUT_Y = "y";
        private const string OUT_CRV = "crv";
        private const string OUT_PTS = "pts";
        private const string OUT_CPTS = "cpts";

        // output visibility toggles
        private bool _showCurve;
        private bool _showPoints;
        private bool _showControlPoints;

        // value panels floated to the left of the point inputs
        private const float PANEL_W = 50f;
        private const float PANEL_H = 20f;
        private const float PANEL_GAP = 16f;

        /// <summary>
        /// Instance guids of the panels this component created, so DropValuePanels can find them in
        /// the document later.
        /// </summary>
        private readonly List<Guid> _panels = new List<Guid>();

        // 0~1 values pushed in on the last solve
        public IList<double> LastInputs { get; private set; }

        // one input slot per control point coordinate
        private struct Slot
        {
            /// <summary>
            /// Doubles as the param Name and NickName, which is how FindOrMake, GetData and
            /// MakeValuePanels locate the param.
            /// </summary>
            public string Nick;
            /// <summary>
            /// Index into Graph.ControlPoints.
            /// </summary>
            public int Point;
            /// <summary>
            /// True for the x coordinate, false for y.
            /// </summary>
            public bool IsX;
        }

        public BezierMapperComponent() : base("Bezier Mapper", "Bezier Mapper", "Remap 0~1 values through a bezier graph. Drag the control points, or double click one to type its coordinates.", "galvaVex", "Util")
        {
        }

        public override Guid ComponentGuid => new Guid("b369a660-e00c-452d-b2c1-50e4d46912ee");
        protected override Bitmap Icon => Res.Icon("Bezier_Mapper");
        public override GH_Exposure Exposure => GH_Exposure.primary;

        // the graph editor only while the points come from the graph
        public override void CreateAttributes()
        {
            // Picks the attribute type from the current Source, so it must run again whenever
            // Source changes; RefreshAttributes does that.
            m_attributes = Source == PointSource.Graph
                ? (IGH_Attributes)new BezierMapperAttributes(this)
                : new GH_ComponentAttributes(this);
        }

        // expire in place when the attributes already match the source; otherwise rebuild
        // them at the same pivot
        private void RefreshAttributes()
        {
            // Both sides are true, or both false, when the attribute type already suits the
            // source, and a layout refresh is then enough.
            if ((Source == PointSource.Graph) == (Attributes is BezierMapperAttributes))
            {
                Attributes.ExpireLayout();
                return;
            }

            // The pivot is taken before rebuilding and put back afterwards, so the component keeps
            // its place on the canvas.
            PointF pivot = Attributes.Pivot;
            CreateAttributes();
            Attributes.Pivot = pivot;
            Attributes.ExpireLayout();
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter(IN_X, IN_X, "Values to remap, 0~1", GH_ParamAccess.list);
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter(OUT_Y, OUT_Y, "Remapped values", GH_ParamAccess.list);
        }

        // ------------------------------------------------------------------
        // dynamic inputs and outputs
        // ------------------------------------------------------------------

        private List<Slot> NumberSlots()
        {
            var v_slots = new List<Slot>();

            // With degree 3 this yields y0, x1, y1, x2, y2, y3, six slots in that order; with
            // degree 1 only y0 and y1.
            int i_degree = Graph.Degree;
            for (int i = 0; i <= i_degree; i++)
            {
                // X1 ... X(degree - 1) only; the outer points are pinned to 0 and 1
                if (i != 0 && i != i_degree)
                {
                    v_slots.Add(new Slot { Nick = IN_X + i, Point = i, IsX = true });
                }

                v_slots.Add(new Slot { Nick = OUT_Y + i, Point = i, IsX = false });
            }

            return v_slots;
        }

        private void SyncInputs()
        {
            // the value input is always there; the point inputs only appear when fed from the inputs
            var v_want = new List<IGH_Param>
            {
                FindOrMake(Params.Input, IN_X, MakeXInput)
            };

            if (Source == PointSource.Inputs)
            {
                foreach (var s_slot in NumberSlots())
                {
                    // Existing params are found by nickname, so an input that already exists keeps
                    // its wires and values across a resync.
                    IGH_Param s_param = FindOrMake(Params.Input, s_slot.Nick, () => MakeSlotInput(s_slot));
                    Seed(s_param, s_slot);
                    v_want.Add(s_param);
                }
            }

            // The x input is first in the list, and Rewire registers in list order, so it stays at
            // index 0.
            Rewire(v_want, true);
        }

        private void SyncOutputs()
        {
            // Outputs are ordered y, crv, pts, cpts, with the switched-off ones left out.
            var v_want = new List<IGH_Param>
            {
                FindOrMake(Params.Output, OUT_Y, MakeYOutput)
            };

            if (_showCurve)
            {
                v_want.Add(FindOrMake(Params.Output, OUT_CRV, MakeCurveOutput));
            }

            if (_showPoints)
            {
                v_want.Add(FindOrMake(Params.Output, OUT_PTS, MakePointsOutput));
            }

            if (_showControlPoints)
            {
                v_want.Add(FindOrMake(Params.Output, OUT_CPTS, MakeControlPointsOutput));
            }

            Rewire(v_want, false);
        }

        // reuse the param so wires survive, or build a fresh one on first use
        private static IGH_Param FindOrMake(IList<IGH_Param> v_have, string s_nick, Func<IGH_Param> make)
        {
            foreach (IGH_Param s_param in v_have)
            {
                // The first param with a matching nickname wins.
                if (s_param.NickName == s_nick)
                {
                    return s_param;
                }
            }

            return make();
        }

        // register/unregister only when the layout differs from what is wired
        private void Rewire(List<IGH_Param> v_want, bool b_input)
        {
            List<IGH_Param> v_have = b_input
                ? Params.Input.ToList()
                : Params.Output.ToList();

            // Reference comparison in order; when the wanted layout already matches, nothing is
            // unregistered and no parameter-changed event fires.
            if (v_have.Count == v_want.Count && !v_have.Where((p, i) => p != v_want[i]).Any())
            {
                return;
            }

            foreach (IGH_Param s_param in v_have)
            {
                // Params that stay in the layout are unregistered without cutting their wires,
                // then registered again below; only dropped params lose their wires.
                bool b_keep = v_want.Contains(s_param);

                if (b_input)
                {
                    Params.UnregisterInputParameter(s_param, !b_keep);
                }
                else
                {
                    Params.UnregisterOutputParameter(s_param, !b_keep);
                }
            }

            // Registering in v_want order is what fixes the final order of the inputs or outputs.
            foreach (IGH_Param s_param in v_want)
            {
                if (b_input)
                {
                    Params.RegisterInputParam(s_param);
                }
                else
                {
                    Params.RegisterOutputParam(s_param);
                }
            }

            // Needed after any registration change so the component and canvas pick up the new
            // param layout.
            Params.OnParametersChanged();
        }

        private static IGH_Param MakeXInput()
        {
            var s_param = new Param_Number
            {
                Name = IN_X,
                NickName = IN_X,
                Description = "Values to remap, 0~1",
                // a list of 0~1 values to remap
                Access = GH_ParamAccess.list,
                Optional = true
            };

            return s_param;
        }

        private static IGH_Param MakeSlotInput(Slot slot)
        {
            var s_param = new Param_Number
            {
                Name = slot.Nick,
                NickName = slot.Nick,
                Description = string.Format("{0} of control point P{1}, 0~1", slot.IsX ? "x" : "y", slot.Point),
                // a single coordinate of one control point
                Access = GH_ParamAccess.item,
                Optional = true
            };

            return s_param;
        }

        // hand an unwired, empty input the point's current coordinate
        private void Seed(IGH_Param param, Slot slot)
        {
            var v_number = param as Param_Number;
            // Leaves alone any input that is wired or already holds a typed value, so user data is
            // never overwritten with the graph's coordinate.
            if (v_number == null || v_number.SourceCount > 0 || v_number.PersistentDataCount > 0)
            {
                return;
            }

            Point2d s_point = Graph.ControlPoints[slot.Point];

            // Clear runs first so the input holds exactly one value.
            v_number.PersistentData.Clear();
            v_number.PersistentData.Append(new GH_Number(slot.IsX ? s_point.X : s_point.Y));
        }

        private static IGH_Param MakeYOutput()
        {
            var s_param = new Param_Number
            {
                Name = OUT_Y,
                NickName = OUT_Y,
                Description = "Remapped values",
                // the remapped value of every x
                Access = GH_ParamAccess.list
            };

            return s_param;
        }

        private static IGH_Param MakeCurveOutput()
        {
            var s_param = new Param_Curve
            {
                Name = OUT_CRV,
                NickName = OUT_CRV,
                Description = "The bezier graph as a curve",
                // the graph is exactly one curve
                Access = GH_ParamAccess.item
            };

            return s_param;
        }

        private static IGH_Param MakePointsOutput()
        {
            var s_param = new Param_Point
            {
                Name = OUT_PTS,
                NickName = OUT_PTS,
                Description = "(x, y) of every remapped value",
                // z is always 0
                Access = GH_ParamAccess.list
            };

            return s_param;
        }

        private static IGH_Param MakeControlPointsOutput()
        {
            var s_param = new Param_Point
            {
                Name = OUT_CPTS,
                NickName = OUT_CPTS,
                Description = "Control points of the graph",
                // one per control point
                Access = GH_ParamAccess.list
            };

            return s_param;
        }

        protected override void Solve(IGH_DataAccess DA)
        {
            if (Source == PointSource.Inputs)
            {
                ReadPointsFromInputs(DA);
            }

            var v_xs = new List<double>();
            // An unconnected optional x input leaves v_xs empty, so all outputs built from it are
            // empty lists.
            DA.GetDataList(IN_X, v_xs);

            // Stores the same list instance that was just filled, not a copy.
            LastInputs = v_xs;

            var v_ys = new List<double>(v_xs.Count);
            var v_pts = new List<Point3d>(v_xs.Count);

            bool b_outOfRange = false;

            foreach (double d_x in v_xs)
            {
                // Only flags the value; the x is still passed to ValueAt unchanged.
                if (d_x < 0 || d_x > 1)
                {
                    b_outOfRange = true;
                }

                double d_y = Graph.ValueAt(d_x);
                v_ys.Add(d_y);
                // The mapped point keeps the original x, even one outside 0 to 1.
                v_pts.Add(new Point3d(d_x, d_y, 0));
            }

            if (b_outOfRange)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Some x values fall outside 0~1; those results are clamped to the ends of the graph.");
            }

            // the y output is always written
            DA.SetDataList(OUT_Y, v_ys);

            // The optional outputs are written only when their flags are set; SyncOutputs
            // registers those params only under the same flags.
            if (_showCurve)
            {
                DA.SetData(OUT_CRV, Graph.ToCurve());
            }

            if (_showPoints)
            {
                DA.SetDataList(OUT_PTS, v_pts);
            }

            if (_showControlPoints)
            {
                DA.SetDataList(OUT_CPTS, Graph.ControlPoints3d());
            }
        }

        // inputs without data keep the point's current coordinate
        private void ReadPointsFromInputs(IGH_DataAccess DA)
        {
            // Starts from the graph's current points, so endpoint x coordinates, which have no
            // slot, keep their present values.
            var v_points = Graph.ControlPoints.ToList();

            foreach (var s_slot in NumberSlots())
            {
                // The current coordinate is the fallback; GetData returns false when the slot has
                // no data, and the point is then left as it was.
                double d_value = s_slot.IsX ? v_points[s_slot.Point].X : v_points[s_slot.Point].Y;
                if (!DA.GetData(s_slot.Nick, ref d_value))
                {
                    continue;
                }

                // Point2d values are replaced whole, keeping the other coordinate.
                v_points[s_slot.Point] = s_slot.IsX
                    ? new Point2d(d_value, v_points[s_slot.Point].Y)
                    : new Point2d(v_points[s_slot.Point].X, d_value);
            }

            // Applied once after all slots are read, not slot by slot.
            Graph.SetPoints(v_points);
        }

        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);

            // The graph's own menu items appear only while the graph editor attributes are in use.
            if (Attributes is BezierMapperAttributes s_attribs)
            {
                s_attribs.AppendGraphMenu(menu);
            }

            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Control points from inputs",
                (s, e) => ToggleSource(),
                true, Source == PointSource.Inputs);

            Menu_AppendSeparator(menu);
            // Each toggle flips the backing field by reference, so one helper serves all three
            // outputs.
            Menu_AppendItem(menu, "Output  curve", (s, e) => ToggleOutput(ref _showCurve), true, _showCurve);
            Menu_AppendItem(menu, "Output  mapped points", (s, e) => ToggleOutput(ref _showPoints), true, _showPoints);
            Menu_AppendItem(menu, "Output  control points", (s, e) => ToggleOutput(ref _showControlPoints), true, _showControlPoints);
        }

        private void ToggleSource()
        {
            // Recorded before any change so the undo step captures the prior state.
            RecordUndoEvent("Bezier point source");

            bool b_fromGraph = Source == PointSource.Graph;

            // the value panels only belong to the input mode
            if (!b_fromGraph)
            {
                // Runs before SyncInputs removes the slot inputs, so the recipient check in
                // DropValuePanels still sees those inputs on this component.
                DropValuePanels();
            }

            Source = b_fromGraph ? PointSource.Inputs : PointSource.Graph;

            // SyncInputs must add the slot inputs and RefreshAttributes lay them out before
            // MakeValuePanels reads their bounds.
            SyncInputs();
            RefreshAttributes();

            if (b_fromGraph)
            {
                // Panels are made only when switching into input mode.
                MakeValuePanels();
            }

            ExpireSolution(true);
        }

        private void ToggleOutput(ref bool b_flag)
        {
            RecordUndoEvent("Bezier outputs");
            b_flag = !b_flag;

            SyncOutputs();
            Attributes.ExpireLayout();
            ExpireSolution(true);
        }

        // called after the degree steps; the slot inputs follow the point count
        public void OnPointCountChanged()
        {
            // The slot inputs are dropped and rebuilt fresh, so every slot for the new point count
            // starts unwired and Seed gives it the current coordinate.
            if (Source == PointSource.Inputs)
            {
                DropValuePanels();
                DropSlotInputs();
                SyncInputs();
                MakeValuePanels();
            }

            Attributes.ExpireLayout();
            ExpireSolution(true);
        }

        private void DropSlotInputs()
        {
            // Every input except x is a slot input; each is unregistered with its wires cut.
            foreach (IGH_Param s_param in Params.Input.Where(p => p.NickName != IN_X).ToList())
            {
                Params.UnregisterInputParameter(s_param, true);
            }

            Params.OnParametersChanged();
        }

        // ------------------------------------------------------------------
        // point panels, floated to the left of the slot inputs
        // ------------------------------------------------------------------

        private void MakeValuePanels()
        {
            GH_Document s_doc = OnPingDocument();
            // Without a document there is nowhere to add panels, so nothing is made.
            if (s_doc == null) return;

            Attributes.ExpireLayout();
            // Forces a layout now so the slot params' bounds are current before panels are
            // positioned against them.
            Attributes.PerformLayout();

            var v_added = new List<IGH_DocumentObject>();

            foreach (var s_slot in NumberSlots())
            {
                IGH_Param s_param = Params.Input.FirstOrDefault(p => p.NickName == s_slot.Nick);
                // Slots that are already wired get no panel, so existing sources are not doubled.
                if (s_param == null || s_param.SourceCount > 0)
                {
                    continue;
                }

                Point2d s_point = Graph.ControlPoints[s_slot.Point];
                var s_panel = MakePanel(s_slot.IsX ? s_point.X : s_point.Y, s_param.Attributes.Bounds);

                s_doc.AddObject(s_panel, false, int.MaxValue);
                // Wiring the panel as the slot's source means its text becomes the slot's value on
                // the next solve.
                s_param.AddSource(s_panel);

                v_added.Add(s_panel);
                _panels.Add(s_panel.InstanceGuid);
            }

            if (v_added.Count > 0)
            {
                // One undo record covers all panels added in this call.
                s_doc.UndoUtil.RecordAddObjectEvent("Bezier point panels", v_added);
            }
        }

        private static GH_Panel MakePanel(double d_value, RectangleF slotBox)
        {
            var v_panel = new GH_Panel
            {
                Properties = { Multiline = false, DrawPaths = false, DrawIndices = false }
            };

            // Formats with at most three decimals and an invariant dot, for example 0.33333
            // becomes 0.333 and 1 becomes 1.
            v_panel.SetUserText(d_value.ToString("0.###", CultureInfo.InvariantCulture));

            v_panel.CreateAttributes();
            v_panel.Attributes.Bounds = new RectangleF(0, 0, PANEL_W, PANEL_H);
            // Right-aligns the panel PANEL_GAP left of the slot and centres it vertically; for a
            // slot box at x 100, y 40, height 30 the pivot is (34, 45).
            v_panel.Attributes.Pivot = new PointF(
                slotBox.X - PANEL_GAP - PANEL_W,
                slotBox.Y + 0.5f * (slotBox.Height - PANEL_H));

            return v_panel;
        }

        private void DropValuePanels()
        {
            GH_Document s_doc = OnPingDocument();
            if (s_doc == null)
            {
                // With no document the guids cannot be resolved, so they are only forgotten.
                _panels.Clear();

                return;
            }

            var v_removed = new List<IGH_DocumentObject>();

            foreach (Guid s_guid in _panels)
            {
                // Guids whose object was deleted, or is not a param, are skipped.
                if (s_doc.FindObject(s_guid, true) is not IGH_Param s_panel)
                {
                    continue;
                }

                // a panel also wired to other objects is the user's to keep
                if (s_panel.Recipients.Any(r => !Params.Input.Contains(r)))
                {
                    continue;
                }

                v_removed.Add(s_panel);
            }

            // Cleared whether or not each panel was removed, so panels kept for their other wires
            // are no longer tracked.
            _panels.Clear();

            if (v_removed.Count == 0)
            {
                return;
            }

            // The undo event is recorded before the removal so the removal can be undone.
            s_doc.UndoUtil.RecordRemoveObjectEvent("Bezier point panels", v_removed);
            s_doc.RemoveObjects(v_removed, false);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            Graph.Write(writer);

            // The keys written here are the ones Read looks up, and they must stay in step.
            writer.SetInt32("BezierGraphW", GraphSize.Width);
            writer.SetInt32("BezierGraphH", GraphSize.Height);

            writer.SetInt32("BezierSource", (int)Source);

            writer.SetBoolean("BezierOutCrv", _showCurve);
            writer.SetBoolean("BezierOutPts", _showPoints);
            writer.SetBoolean("BezierOutCpts", _showControlPoints);

            writer.SetInt32("BezierPanelCount", _panels.Count);
            for (int i = 0; i < _panels.Count; i++)
            {
                // Guids are written as an indexed list under one key, with the count stored
                // separately.
                writer.SetGuid("BezierPanel", i, _panels[i]);
            }

            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            Graph.Read(reader);

            int i_width = GraphSize.Width, i_height = GraphSize.Height;
            // Single & runs both reads even when the first fails; the size changes only when both
            // values are present.
            if (reader.TryGetInt32("BezierGraphW", ref i_width)
                & reader.TryGetInt32("BezierGraphH", ref i_height))
            {
                GraphSize = new Size(i_width, i_height);
            }

            int i_source = (int)Source;
            if (reader.TryGetInt32("BezierSource", ref i_source))
            {
                // Any stored value other than the Inputs one falls back to Graph.
                Source = i_source == (int)PointSource.Inputs ? PointSource.Inputs : PointSource.Graph;
            }

            bool b_flag = false;
            // Each flag changes only when its key is present, so missing keys keep the current
            // setting.
            if (reader.TryGetBoolean("BezierOutCrv", ref b_flag)) _showCurve = b_flag;
            if (reader.TryGetBoolean("BezierOutPts", ref b_flag)) _showPoints = b_flag;
            if (reader.TryGetBoolean("BezierOutCpts", ref b_flag)) _showControlPoints = b_flag;

            _panels.Clear();
            int i_panels = 0;
            if (reader.TryGetInt32("BezierPanelCount", ref i_panels))
            {
                for (int i = 0; i < i_panels; i++)
                {
                    Guid s_guid = Guid.Empty;
                    if (reader.TryGetGuid("BezierPanel", i, ref s_guid))
                    {
                        _panels.Add(s_guid);
                    }
                }
            }

            // the params must exist before base.Read restores their wires
            SyncInputs();
            SyncOutputs();

            bool b_base = base.Read(reader);

            // the attributes follow the restored source
            RefreshAttributes();

            return b_base;
        }
    }
}
