using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace galvaVex.CurveCommands
{
    /// <summary>
    /// Interactive handle editor for the curve and surface matching commands.
    /// A display conduit draws the current shape, its curvature graphs and the
    /// draggable grips, while the command runs the editing loop and lets the user
    /// drag the grips until the dialog answers or the prompt ends.
    /// </summary>
    internal sealed class MatchEditor : IDisposable
    {
        #region Private constants

        /// <summary>
        /// Hit radius in screen pixels; a grip farther than this from the cursor is not picked, and
        /// at equal distance the later code wins.
        /// </summary>
        private const int GRIP_PIXELS = 12;
        private const int MAX_HAIRS = 1024;
        /// <summary>
        /// Minimum hue distance in degrees between the pen and another color, measured round the
        /// color wheel, so 350 and 10 are 20 apart and clash.
        /// </summary>
        private const double HUE_GAP = 40;
        /// <summary>
        /// Colors with saturation below this are treated as gray and never cause a clash.
        /// </summary>
        private const double GRAY = 0.25;

        #endregion

        #region Palette

        // Candidate pen colors, tried in order by AvoidColors.
        private static readonly System.Drawing.Color[] PALETTE =
        {
            System.Drawing.Color.FromArgb(0, 90, 220),    // blue
            System.Drawing.Color.FromArgb(200, 0, 160),   // magenta
            System.Drawing.Color.FromArgb(0, 150, 60),    // green
            System.Drawing.Color.FromArgb(230, 120, 0)    // orange
        };

        /// <summary>
        /// Option list order matters: the selected index is stored directly as MatchChoice.Level.
        /// </summary>
        private static readonly string[] CONTINUITY = { "Position", "Tangency", "Curvature", "G3" };
        /// <summary>
        /// Shifted by one against MatchChoice.Keep, so "Free" is stored as -1 and "Position" as 0.
        /// </summary>
        private static readonly string[] PRESERVE = { "Free", "Position", "Tangency", "Curvature", "G3" };
        /// <summary>
        /// The selected index is stored directly as MatchChoice.IsoMode.
        /// </summary>
        private static readonly string[] ISO = { "Automatic", "Preserve", "MatchTarget", "Perpendicular" };

        #endregion

        #region Shape builders

        /// <summary>
        /// Rebuilds the current shape from the match. Returns the solved
        /// curve or the surface depending on the command.
        /// </summary>
        public Func<EndMatch, GeometryBase> Shape;
        public Func<GeometryBase, IEnumerable<Curve>> Sections;
        public Func<Surface, Brep> Skin;

        /// <summary>
        /// Builders for the optional partner match, drawn alongside the current shape.
        /// </summary>
        public Func<GeometryBase, IEnumerable<Curve>> PartnerSections;
        public Func<EndMatch, GeometryBase> PartnerShape;

        #endregion

        #region Overlay geometry

        // Display breps of the shapes when they are surfaces.
        private Brep m_brep;
        private Brep m_partnerBrep;

        private bool m_dragging;

        // Highlighted code: 1 to 4 for the first match, 5 to 8 for its partner.
        private int m_active = -1;

        #endregion

        #region Partner match

        /// <summary>
        /// Grip codes are split at this value: codes 1 to 4 address the main match and 5 to 8 the
        /// partner, and code % PARTNER gives the grip index, so a code of 4 or 8 yields grip 0 and
        /// is never treated as a grip.
        /// </summary>
        private const int PARTNER = 4;
        private readonly Conduit m_conduit;

        #endregion

        #region Properties

        public EndMatch Solver { get; private set; }
        public int Column { get; private set; }
        public GeometryBase Current { get; private set; }

        /// <summary>The optional partner match and its shape.</summary>
        public EndMatch Partner { get; private set; }
        public int PartnerColumn { get; private set; }
        public GeometryBase PartnerCurrent { get; private set; }

        #endregion

        #region Private fields

        /// <summary>
        /// Set through Paint so the shaded material tint stays in step with the pen.
        /// </summary>
        private System.Drawing.Color m_color = PALETTE[0];
        public bool ShowCurvature = true;
        private List<Curve> m_targetSections = new List<Curve>();
        private readonly List<Curve> m_sections = new List<Curve>();

        #endregion

        #region Constructor

        public MatchEditor()
        {
            // Enabled at construction, so the overlay shows as soon as an editor exists; Dispose
            // is the only place that turns it off.
            m_conduit = new Conduit(this) { Enabled = true };
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            m_conduit.Enabled = false;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Makes a fresh match the edited shape and rebuilds the display.
        /// </summary>
        public void Load(EndMatch solver, int n_column, IEnumerable<Curve> v_targetSections, EndMatch partner = null)
        {
            Solver = solver;
            Partner = partner;
            Column = n_column;

            // The partner's grips ride in its middle column.
            PartnerColumn = partner == null ? 0 : partner.Columns / 2;

            // A null section list becomes empty so drawing and bounding box code can iterate
            // without checks.
            m_targetSections = new List<Curve>(v_targetSections ?? new Curve[0]);

            // Built without the dragging shortcut so the first display gets shaded breps.
            Update(false);
        }

        public void Update(bool b_dragging)
        {
            m_sections.Clear();
            // Stale breps are cleared first, so a surface shape that gets no brep this time is
            // drawn as a plain surface rather than with an old brep.
            m_brep = m_partnerBrep = null;

            Current = Solver == null ? null : Shape(Solver);
            PartnerCurrent = Partner == null || PartnerShape == null ? null : PartnerShape(Partner);

            if (Current == null)
                return;

            // A command supplied skin runs on every refresh; the plain brep of a
            // surface is only built when not dragging.
            if (Current is Surface surface && Skin != null)

                m_brep = Skin(surface);

            else if (!b_dragging && Current is Surface plain)

                m_brep = Brep.CreateFromSurface(plain);

            // The partner brep is skipped during a drag to keep mouse moves cheap; DrawOne then
            // falls back to drawing the plain surface.
            if (!b_dragging && PartnerCurrent is Surface partnerSurface)

                m_partnerBrep = Brep.CreateFromSurface(partnerSurface);

            // Sections has no null check, so a command must set it before Load is called.
            m_sections.AddRange(Sections(Current));

            if (PartnerCurrent != null)

                m_sections.AddRange((PartnerSections ?? Sections)(PartnerCurrent));
        }

        // Wipes the hand placements from both matches.
        public void ResetHandles()
        {
            Solver?.Reset();
            Partner?.Reset();
            Update(false);
        }

        /// <summary>
        /// Picks the first palette color whose hue is not close to any of the
        /// given colors, and falls back to the first palette color.
        /// </summary>
        public void AvoidColors(params System.Drawing.Color[] v_colors)
        {
            foreach (System.Drawing.Color pen in PALETTE)
            {
                bool b_clash = false;

                foreach (System.Drawing.Color other in v_colors)
                {
                    // Grayish or dark colors have no meaningful hue.
                    if (other.GetSaturation() < GRAY || other.GetBrightness() < 0.15)
                        continue;

                    // Hues are 0 to 360, so the raw difference is at most 360; the next line takes
                    // the shorter way round the wheel.
                    double d_gap = System.Math.Abs(pen.GetHue() - other.GetHue()) % 360;

                    if (System.Math.Min(d_gap, 360 - d_gap) < HUE_GAP)
                    {
                        b_clash = true;
                        break;
                    }
                }

                if (!b_clash)
                {
                    Paint(pen);
                    return;
                }
            }

            // A crowded session falls back to blue.
            Paint(PALETTE[0]);
        }

        private void Paint(System.Drawing.Color color)
        {
            m_color = color;

            // The shaded ghost uses a pale tint of the pen color.
            m_conduit.Material.Diffuse = System.Drawing.Color.FromArgb(
                (int)(color.R * 0.3 + 178.5),
                (int)(color.G * 0.3 + 178.5),
                (int)(color.B * 0.3 + 178.5));
        }

        /// <summary>
        /// Runs the edit loop for one command. A click near a grip starts a drag;
        /// the loop ends when the dialog answers or the prompt is left.
        /// </summary>
        public Result Run(RhinoDoc doc, MatchDialog dialog, string s_prompt, string s_drag)
        {
            GetResult via;

            while (true)
            {
                // The dialog is checked before each prompt so an answer given while no prompt was
                // running ends the loop at once.
                if (dialog.Answer == true)

                    return Result.Success;

                if (dialog.Answer == false)

                    return Result.Cancel;

                HoverGetter get = new HoverGetter(this);

                get.SetCommandPrompt(s_prompt);
                get.AcceptNothing(true);

                via = get.Get();

                // An answer given while this prompt was open wins over whatever the prompt
                // returned.
                if (dialog.Answer != null)

                    continue;

                if (via != GetResult.Point)

                    break;

                int n_code = Hit(get.View()?.ActiveViewport, get.Point2d());

                if (n_code > 0)

                    Drag(doc, n_code, s_drag);
            }

            // Pressing Enter with nothing picked counts as accepting; any other result cancels.
            return via == GetResult.Nothing ? Result.Success : Result.Cancel;
        }

        /// <summary>
        /// Edit loop with the match options on the command line. Option changes
        /// that affect the shape ask the command to reload; 'ResetHandles'
        /// wipes the placements.
        /// </summary>
        public Result RunScripted(RhinoDoc doc, MatchChoice choice, string s_preserve,
            bool b_surface, bool b_canAverage, Action reload, string s_prompt, string s_drag)
        {
            GetResult via;

            while (true)
            {
                HoverGetter get = new HoverGetter(this);

                get.SetCommandPrompt(s_prompt);
                get.AcceptNothing(true);

                // Option objects are rebuilt each pass so they start from the current choice
                // values.
                OptionToggle average = new OptionToggle(choice.Average, "No", "Yes");
                OptionToggle refine = new OptionToggle(choice.Refine, "No", "Yes");
                OptionDouble dist = new OptionDouble(choice.RefineDistance, 0.000001, 1e6);
                OptionDouble ang = new OptionDouble(choice.RefineAngle, 0.001, 45);
                OptionDouble curv = new OptionDouble(choice.RefineCurvature, 0.001, 100);
                OptionToggle graph = new OptionToggle(ShowCurvature, "No", "Yes");

                int n_level = get.AddOptionList("Continuity", CONTINUITY, choice.Level);
                // Index shifted by one because Keep starts at -1 for "Free".
                int n_preserve = get.AddOptionList(s_preserve, PRESERVE, choice.Keep + 1);
                if (b_canAverage)

                    get.AddOptionToggle("Average", ref average);

                // -1 never equals a valid option index, so the iso branch below cannot match when
                // the option was not added.
                int n_iso = -1;

                // The iso and refine options only apply to surface blends.
                if (b_surface)
                {
                    n_iso = get.AddOptionList("IsoDirection", ISO, choice.IsoMode);

                    get.AddOptionToggle("Refine", ref refine);
                    get.AddOptionDouble("RefineDistance", ref dist);
                    get.AddOptionDouble("RefineTangency", ref ang);
                    get.AddOptionDouble("RefineCurvature", ref curv);
                }

                get.AddOptionToggle("CurvatureGraph", ref graph);

                int n_reset = get.AddOption("ResetHandles");
                via = get.Get();

                if (via == GetResult.Point)
                {
                    int n_code = Hit(get.View()?.ActiveViewport, get.Point2d());

                    if (n_code > 0) Drag(doc, n_code, s_drag);

                    continue;
                }

                if (via != GetResult.Option) break;

                int n_idx = get.OptionIndex();
                // Toggles and numbers change through their ref objects, not the option index, so
                // they are copied back after every option pick.
                ShowCurvature = graph.CurrentValue;

                // Compared before the copy below; once the values are written back the difference
                // can no longer be seen.
                bool b_reload = choice.Average != average.CurrentValue
                    || choice.Refine != refine.CurrentValue
                    || choice.RefineDistance != dist.CurrentValue
                    || choice.RefineAngle != ang.CurrentValue
                    || choice.RefineCurvature != curv.CurrentValue;

                choice.Average = average.CurrentValue;
                choice.Refine = refine.CurrentValue;
                choice.RefineDistance = dist.CurrentValue;
                choice.RefineAngle = ang.CurrentValue;
                choice.RefineCurvature = curv.CurrentValue;

                if (n_idx == n_level)
                {
                    choice.Level = get.Option().CurrentListOptionIndex;
                    b_reload = true;
                }
                else if (n_idx == n_preserve)
                {
                    choice.Keep = get.Option().CurrentListOptionIndex - 1;
                    b_reload = true;
                }
                else if (n_idx == n_iso)
                {
                    choice.IsoMode = get.Option().CurrentListOptionIndex;
                    b_reload = true;
                }
                else if (n_idx == n_reset)
                {
                    ResetHandles();
                }

                // A reload lets the command rebuild the matches, which may discard hand
                // placements.
                if (b_reload) reload();

                doc.Views.Redraw();
            }

            return via == GetResult.Nothing ? Result.Success : Result.Cancel;
        }

        #endregion

        #region Private helpers

        /// <summary>Code of the grip nearest the cursor within GRIP_PIXELS, or -1.</summary>
        /// <remarks> Codes 1 to 4 belong to the main match, 5 to 8 to the partner. </remarks>
        public int Hit(RhinoViewport viewport, System.Drawing.Point screen)
        {
            if (Solver == null || viewport == null) return -1;

            int n_best = -1;
            double d_best = GRIP_PIXELS;

            // Scans codes up to PARTNER + Solver.Level, so partner grips above the main match's
            // level are never hit.
            for (int n_code = 1; n_code <= PARTNER + Solver.Level; n_code++)
            {
                EndMatch match = SolverOf(n_code);
                int n_grip = n_code % PARTNER;

                if (match == null || n_grip < 1 || n_grip > match.Level) continue;

                Point2d client = viewport.WorldToClient(match.Handle(ColumnOf(n_code), n_grip));
                double dx = client.X - screen.X;
                double dy = client.Y - screen.Y;
                double d_dist = System.Math.Sqrt(dx * dx + dy * dy);

                // Less-or-equal lets a later code on the same spot win the tie.
                if (d_dist <= d_best)
                {
                    d_best = d_dist;
                    n_best = n_code;
                }
            }

            return n_best;
        }

        /// <summary>Match holding the grip with the given code.</summary>
        private EndMatch SolverOf(int n_code) => n_code <= PARTNER ? Solver : Partner;

        /// <summary>Column the grip with the given code sits in.</summary>
        private int ColumnOf(int n_code) => n_code <= PARTNER ? Column : PartnerColumn;

        /// <summary>
        /// Picks one grip up and moves it with the cursor, constrained to its
        /// column slide. A picked point keeps the new placement, anything else
        /// restores both matches.
        /// </summary>
        public void Drag(RhinoDoc doc, int n_code, string s_prompt)
        {
            EndMatch match = SolverOf(n_code);
            int n_grip = n_code % PARTNER;
            int n_col = ColumnOf(n_code);

            Link link = new Link(this, n_code);
            // Both matches are saved because a Link move also changes the partner.
            EndMatch.State saved = Solver.Save();
            EndMatch.State keep = Partner?.Save() ?? default(EndMatch.State);

            // Hold is called before the first Update so the dragged grip is held while the shape
            // is rebuilt.
            match.Hold(n_grip);

            m_dragging = true;
            m_active = n_code;

            Update(true);

            doc.Views.Redraw();

            // The drag runs along the column's slide direction.
            Point3d base_ = match.Handle(n_col, n_grip);
            Vector3d slide_ = match.Slide(n_col);

            DragGetter drag = new DragGetter(this, link);

            drag.SetCommandPrompt(s_prompt);
            drag.SetBasePoint(base_, false);

            // A zero or invalid slide leaves the drag unconstrained instead of building a
            // degenerate line.
            if (slide_.IsValid && !slide_.IsZero)

                drag.Constrain(new Line(base_, base_ + slide_));

            drag.AcceptNothing(true);

            if (drag.Get(true) == GetResult.Point)

                link.Move(drag.Point());

            else
            {
                // Anything other than a picked point, including Enter, puts both matches back as
                // they were.
                Solver.Restore(saved);
                Partner?.Restore(keep);
            }

            // Flags are cleared before the final Update so it rebuilds shaded breps for the static
            // display.
            m_dragging = false;
            m_active = -1;

            Update(false);

            doc.Views.Redraw();
        }
        #endregion

        #region Drawing

        #region DrawShape

        private void DrawShape(DisplayPipeline display)
        {
            DrawOne(display, Current, m_brep);
            DrawOne(display, PartnerCurrent, m_partnerBrep);

            if (!ShowCurvature)

                return;

            System.Drawing.Color hairs = Rhino.ApplicationSettings.CurvatureGraphSettings.CurveHairColor;
            int n_scale = Rhino.ApplicationSettings.CurvatureGraphSettings.HairScale;
            int n_density = Rhino.ApplicationSettings.CurvatureGraphSettings.HairDensity;

            foreach (Curve curve in m_targetSections)

                display.DrawCurvatureGraph(curve, hairs, n_scale, n_density, MAX_HAIRS);

            foreach (Curve curve in m_sections)

                display.DrawCurvatureGraph(curve, hairs, n_scale, n_density, MAX_HAIRS);
        }

        /// <summary>Paints one shape, the brep shaded when there is one.</summary>
        private void DrawOne(DisplayPipeline display, GeometryBase shape, Brep brep)
        {
            if (shape is Curve curve)

                display.DrawCurve(curve, m_color, 2);

            else if (shape is Surface surface)
            {
                if (brep != null)
                {
                    // Shading is skipped while dragging.
                    if (!m_dragging) display.DrawBrepShaded(brep, m_conduit.Material);

                    display.DrawBrepWires(brep, m_color, 1);

                    return;
                }

                display.DrawSurface(surface, m_color, 6);
            }
        }

        /// <summary>Marks the highlighted grip.</summary>
        private void DrawActive(DisplayPipeline display)
        {
            EndMatch match = m_active < 1 ? null : SolverOf(m_active);
            // With m_active at -1 no match is chosen, so the remainder is never used.
            int n_grip = m_active % PARTNER;

            if (match == null || n_grip < 1 || n_grip > match.Level) return;

            display.DrawPoint(
                match.Handle(ColumnOf(m_active), n_grip),
                PointStyle.ActivePoint, 5, m_color);
        }

        /// <summary>Dotted ribs with their grips, and the end markers of the main column.</summary>
        private void DrawHandles(DisplayPipeline display)
        {
            if (Solver == null) return;

            DrawHandles(display, Solver, Column);

            if (Partner != null)

                DrawHandles(display, Partner, PartnerColumn);

            // Markers "1" and "2" mark the first and last points of the main column only.
            Point3d[] column = Solver.Result[Column];

            display.DrawDot(column[0], "1", System.Drawing.Color.Black, System.Drawing.Color.White);
            display.DrawDot(column[column.Length - 1], "2", System.Drawing.Color.Black, System.Drawing.Color.White);
        }

        /// <summary>Dotted rib with its draggable grips for one match's column.</summary>
        private void DrawHandles(DisplayPipeline display, EndMatch solver, int n_column)
        {
            if (solver.Level < 1) return;

            Point3d[] column = solver.Result[n_column];
            Polyline rib = new Polyline();

            // The rib joins points 0 through Level; point 0 is drawn only as part of the line, not
            // as a grip.
            for (int n_i = 0; n_i <= solver.Level; n_i++)

                rib.Add(column[n_i]);

            display.DrawDottedPolyline(rib, m_color, false);

            for (int n_i = 1; n_i <= solver.Level; n_i++)

                display.DrawPoint(rib[n_i], PointStyle.RoundActivePoint, 3, m_color);
        }

        #endregion

        /// <summary>
        /// Moves the dragged grip and carries the same grip of the other match
        /// along by the same progress along its slide.
        /// </summary>
        private sealed class Link
        {
            private readonly MatchEditor _editor;
            private readonly EndMatch _driver;
            private readonly EndMatch _follower;
            private readonly int _k;
            private readonly int _driverColumn;
            private readonly int _followerColumn;
            private readonly Point3d _driverStart;
            private readonly Point3d _followerStart;
            private readonly EndMatch.State _followerState;

            public Link(MatchEditor editor, int n_code)
            {
                _editor = editor;
                // Grip index in 1 to 3 for a valid code; the same index is carried to the
                // follower.
                _k = n_code % PARTNER;

                bool b_partner = n_code > PARTNER;

                _driver = b_partner ? editor.Partner : editor.Solver;
                _follower = b_partner ? editor.Solver : editor.Partner;
                _driverColumn = b_partner ? editor.PartnerColumn : editor.Column;
                _followerColumn = b_partner ? editor.Column : editor.PartnerColumn;
                _driverStart = _driver.Handle(_driverColumn, _k);

                // A follower without this grip is not carried.
                if (_follower == null || _k > _follower.Level)
                {
                    _follower = null;

                    return;
                }

                _followerStart = _follower.Handle(_followerColumn, _k);
                // The follower state is taken once so every Mirror starts again from the position
                // before the drag.
                _followerState = _follower.Save();
            }

            public void Move(Point3d at)
            {
                _driver.Drag(_driverColumn, _k, at);
                Mirror();
            }

            private void Mirror()
            {
                if (_follower == null) return;

                // Only the progress along the driver's slide is carried over,
                // applied along the follower's own slide.
                double d_progress = (_driver.Handle(_driverColumn, _k) - _driverStart)
                    * _driver.Slide(_driverColumn);

                // Restoring first makes each mirror absolute rather than adding to the previous
                // mouse move.
                _follower.Restore(_followerState);
                _follower.Hold(_k);
                _follower.Drag(_followerColumn, _k, _followerStart + d_progress * _follower.Slide(_followerColumn));
            }
        }

        /// <summary>
        /// Point getter that highlights the grip under the cursor.
        /// </summary>
        private class HoverGetter : GetPoint
        {
            private readonly MatchEditor _editor;

            public HoverGetter(MatchEditor editor)
            {
                _editor = editor;
            }

            protected override void OnMouseMove(GetPointMouseEventArgs e)
            {
                base.OnMouseMove(e);

                _editor.m_active = _editor.Hit(e.Viewport, e.WindowPoint);
            }

            protected override void OnDynamicDraw(GetPointDrawEventArgs e)
            {
                base.OnDynamicDraw(e);

                _editor.DrawActive(e.Display);
            }
        }

        /// <summary>
        /// Point getter that carries the grip with the cursor and draws the
        /// live shape so a placement is judged against it.
        /// </summary>
        private class DragGetter : GetPoint
        {
            private readonly MatchEditor _editor;
            private readonly Link _link;

            public DragGetter(MatchEditor editor, Link link)
            {
                _editor = editor;
                _link = link;
            }

            protected override void OnMouseMove(GetPointMouseEventArgs e)
            {
                base.OnMouseMove(e);

                _link.Move(e.Point);
                // The shape is rebuilt in drag mode on every mouse move, so shading and breps are
                // skipped while it runs.
                _editor.Update(true);
            }

            protected override void OnDynamicDraw(GetPointDrawEventArgs e)
            {
                base.OnDynamicDraw(e);

                _editor.DrawShape(e.Display);
                _editor.DrawHandles(e.Display);
                _editor.DrawActive(e.Display);
            }
        }

        /// <summary>
        /// Draws the shape after the document objects and the handles in the
        /// foreground while no drag is running.
        /// </summary>
        private class Conduit : DisplayConduit
        {
            private readonly MatchEditor _editor;

            public readonly DisplayMaterial Material = new DisplayMaterial(
                System.Drawing.Color.FromArgb(200, 215, 230), 0.35);

            public Conduit(MatchEditor editor)
            {
                _editor = editor;
            }

            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                base.CalculateBoundingBox(e);

                if (_editor.Current != null)

                    e.IncludeBoundingBox(_editor.Current.GetBoundingBox(false));
                if (_editor.PartnerCurrent != null)

                    e.IncludeBoundingBox(_editor.PartnerCurrent.GetBoundingBox(false));
                foreach (Curve curve in _editor.m_targetSections)

                    e.IncludeBoundingBox(curve.GetBoundingBox(false));
            }

            protected override void PostDrawObjects(DrawEventArgs e)
            {
                base.PostDrawObjects(e);

                // During a drag DragGetter draws the live shape itself, so the conduit stays out
                // to avoid drawing it twice.
                if (!_editor.m_dragging)

                    _editor.DrawShape(e.Display);
            }

            protected override void DrawForeground(DrawEventArgs e)
            {
                base.DrawForeground(e);

                if (!_editor.m_dragging)

                    _editor.DrawHandles(e.Display);
            }
        }
        #endregion
    }
}
