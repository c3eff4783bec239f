/*
 * Builds arrow, open-arrow and dotted marker surfaces or solids that follow each curve the user
 * picks. RunCommand loads the last options from an ini section and lets AskOptions show a live
 * preview, drawn by the nested Preview class at the curve ends, while options change. It then
 * saves the chosen options and calls Draw for every curve. Draw has Flat lay out closed outlines
 * along the X axis from 0 to the curve length, and Sided places them at the start, the end or both
 * ends. The resulting planar breps are optionally thickened, moved onto the construction plane and
 * carried onto the curve by Flow, with dot pieces moved rigidly instead of bent.
 */
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Geometry.Morphs;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Xml.Linq;
using galvaVex.Utilities;
using ZensaVan.Localization;
using System.Drawing;
using ZensaVan.Utilities;
#pragma warning disable CS8600, CS8601, CS8618, CS8602, CS8625, CS0219, CS0169, CS8073, CS8604, CS8605, CS8632

namespace galvaVex.CurveCommands
{
    /// <summary>
    /// Rhino command that turns picked curves into arrow-shaped breps, keeping its options between
    /// runs in galvaVex.ini.
    /// </summary>
    public class ArrowsByCrvsCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        public ArrowsByCrvsCommand()
        {
            // Instance is overwritten each time a command object is constructed, so it refers to
            // the most recent one.
            Instance = this;
            RegisterLocalization();
        }

        ///<summary>The only instance of this command.</summary>
        public static ArrowsByCrvsCommand Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "ArrowsByCrvs"; }
        }

        /// <summary>
        /// Section name under which every option of this command is read from and written to the
        /// ini file.
        /// </summary>
        private const string SECTION = "arrowsbycrvs";
        private static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        /// <summary>
        /// Option names are saved to the ini by text and shown as list options, so their order must
        /// match the index constants below.
        /// </summary>
        private static readonly string[] TYPES = { "Arrow", "OpenArrow", "OpenArrowDots", "Dots" };
        private static readonly string[] SIDES = { "Start", "End", "Both" };
        private const int ARROW = 0, OPEN_ARROW = 1, OPEN_ARROW_DOTS = 2, DOTS = 3;
        private const int AT_START = 0, AT_END = 1, AT_BOTH = 2;


        /// <summary>
        /// Registers per-culture prompt texts under the keys that L.STR looks up in RunCommand and
        /// AskOptions.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("Select curves", new[] {
                ("en-US", "Select curves to make arrow surfaces"),
                ("ko-KR", "화살표를 생성한 커브들을 선택하세요."),
                ("ja-JP", "矢印サーフェスを作成するカーブを選択"),
                ("zh-CN", "选择要生成箭头曲面的曲线"),
                ("zh-TW", "選取要建立箭頭曲面的曲線"),
                ("fr-FR", "Sélectionnez les courbes pour créer des surfaces en flèche"),
                ("de-DE", "Kurven für Pfeilflächen wählen"),
                ("it-IT", "Seleziona le curve per creare superfici a freccia"),
                ("es-ES", "Seleccione las curvas para crear superficies de flecha"),
                ("cs-CZ", "Vyberte křivky pro vytvoření ploch šipek"),
                ("pl-PL", "Wybierz krzywe do utworzenia powierzchni strzałek"),
                ("pt-PT", "Selecione as curvas para criar superfícies de seta"),
                ("pt-BR", "Selecione as curvas para criar superfícies de seta"),
                ("ru-RU", "Выберите кривые для создания поверхностей стрелок")
            });

            L.RegSTR("Options", new[] {
                ("en-US", "Arrow options"),
                ("ko-KR", "화살표 옵션"),
                ("ja-JP", "矢印オプション"),
                ("zh-CN", "箭头选项"),
                ("zh-TW", "箭頭選項"),
                ("fr-FR", "Options de flèche"),
                ("de-DE", "Pfeiloptionen"),
                ("it-IT", "Opzioni freccia"),
                ("es-ES", "Opciones de flecha"),
                ("cs-CZ", "Možnosti šipky"),
                ("pl-PL", "Opcje strzałki"),
                ("pt-PT", "Opções de seta"),
                ("pt-BR", "Opções de seta"),
                ("ru-RU", "Параметры стрелки")
            });
        }
        /// <summary>
        /// Validates the licence, collects curves, loads and edits options, saves them, and then
        /// builds geometry for each curve with redraw suspended.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser()) return Rhino.Commands.Result.Cancel;

            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select curves"));
            go.GeometryFilter = ObjectType.Curve;
            // Requires at least one curve and sets no upper limit.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            List<Curve> v_curves = new List<Curve>();
            for (int i = 0; i < go.ObjectCount; i++)
            {
                Curve curve = go.Object(i).Curve();
                // Selected objects that yield no curve are skipped; if none remain the command
                // ends with Nothing.
                if (curve != null) v_curves.Add(curve);
            }
            if (v_curves.Count == 0) return Result.Nothing;

            double tol = doc.ModelAbsoluteTolerance;
            string ini = IniPath;
            // A missing or unknown stored name makes IndexOf return -1, which Math.Max turns into
            // index 0, so Arrow and Start are the fallbacks.
            int n_type = Math.Max(0, Array.IndexOf(TYPES,
                UTL.GetSetting(ini, SECTION, "type", TYPES[ARROW])));
            int n_side = Math.Max(0, Array.IndexOf(SIDES,
                UTL.GetSetting(ini, SECTION, "direction", SIDES[AT_START])));
            // Each size option is given the model tolerance as its lower limit, so widths, lengths
            // and thickness cannot go below it.
            var line = new OptionDouble(UTL.GetSetting(ini, SECTION, "linewidth", 1.0), true, tol);
            var headWide = new OptionDouble(UTL.GetSetting(ini, SECTION, "headwidth", 5.0), true, tol);
            var headLong = new OptionDouble(UTL.GetSetting(ini, SECTION, "headheight", 3.0), true, tol);
            var thick = new OptionDouble(UTL.GetSetting(ini, SECTION, "thickness", 1.0), true, tol);
            var solid = new OptionToggle(UTL.GetSetting(ini, SECTION, "solid", true), "No", "Yes");

            // Without an active view the world XY plane stands in as the construction plane for
            // preview and output.
            Plane cplane = doc.Views.ActiveView == null
                ? Plane.WorldXY
                : doc.Views.ActiveView.ActiveViewport.ConstructionPlane();

            // Cancelling here returns before any setting is saved, so the ini keeps its previous
            // values.
            if (!AskOptions(v_curves, cplane, ref n_type, ref n_side, line, headWide, headLong, thick, solid))
                return Result.Cancel;

            UTL.SaveSetting(ini, SECTION, "type", TYPES[n_type]);
            UTL.SaveSetting(ini, SECTION, "direction", SIDES[n_side]);
            UTL.SaveSetting(ini, SECTION, "linewidth", line.CurrentValue);
            UTL.SaveSetting(ini, SECTION, "headwidth", headWide.CurrentValue);
            UTL.SaveSetting(ini, SECTION, "headheight", headLong.CurrentValue);
            UTL.SaveSetting(ini, SECTION, "thickness", thick.CurrentValue);
            UTL.SaveSetting(ini, SECTION, "solid", solid.CurrentValue);

            // Solid and thickness stay out of Shape; they only matter in Draw and are passed to it
            // separately.
            Shape shape = new Shape { Kind = n_type, Side = n_side, Line = line.CurrentValue, HeadWide = headWide.CurrentValue, HeadLong = headLong.CurrentValue };
            doc.Objects.UnselectAll();
            // Redraw is suspended while all curves are processed and re-enabled with a single
            // redraw at the end.
            doc.Views.RedrawEnabled = false;
            foreach (Curve curve in v_curves)
            {
                Draw(doc, curve, shape, cplane, solid.CurrentValue, thick.CurrentValue, tol);
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            return Result.Success;
        }

        /// <summary>
        /// Point getter whose dynamic draw shows the current head and dot layout at the chosen ends
        /// of every picked curve.
        /// </summary>
        private class Preview : GetPoint
        {
            public List<Curve> Curves;
            public Plane CPlane;
            /// <summary>
            /// Read on every redraw, so option changes made in AskOptions appear in the preview
            /// straight away.
            /// </summary>
            public Func<Shape> Now;

            protected override void OnDynamicDraw(GetPointDrawEventArgs e)
            {
                base.OnDynamicDraw(e);
                Shape shape = Now();
                Color color = Color.Black;
                foreach (Curve curve in Curves)
                {
                    Plane atStart, atEnd;
                    // Curves whose end frames cannot be built, for example with an invalid
                    // tangent, are skipped in the preview.
                    if (!Ends(curve, CPlane, out atStart, out atEnd)) continue;
                    Transform xform0 = Transform.PlaneToPlane(Plane.WorldXY, atStart);
                    Transform xform1 = Transform.PlaneToPlane(Plane.WorldXY, atEnd);
                    // Dots has no head outline and is previewed only through the circles from
                    // Beads.
                    if (shape.Kind != DOTS)
                    {
                        Polyline line = Head(shape);
                        // Side != AT_END covers Start and Both, and Side != AT_START covers End
                        // and Both.
                        if (shape.Side != AT_END) e.Display.DrawPolyline(Moved(line, xform0), color);
                        if (shape.Side != AT_START) e.Display.DrawPolyline(Moved(line, xform1), color);
                    }
                    foreach (Point3d pt in Beads(shape))
                    {
                        // Each dot is a circle of radius Line / 2 in the construction plane,
                        // centred on the bead point carried into the end frame.
                        if (shape.Side != AT_END) e.Display.DrawCircle(new Circle(CPlane, Moved(pt, xform0), shape.Line / 2), color);
                        if (shape.Side != AT_START) e.Display.DrawCircle(new Circle(CPlane, Moved(pt, xform1), shape.Line / 2), color);
                    }
                }
            }

            private static Polyline Moved(Polyline line, Transform xform)
            {
                Polyline copy = new Polyline(line);
                copy.Transform(xform);
                return copy;
            }
            /// <summary>
            /// Point3d is a struct, so the caller's point is left unchanged and the moved copy is
            /// returned.
            /// </summary>
            private static Point3d Moved(Point3d at, Transform xform)
            {
                at.Transform(xform);
                return at;
            }
            /// <summary>
            /// Builds a frame at each curve end whose X axis points from the end into the curve and
            /// whose Y axis lies in the construction plane, so a head drawn with its tip at the
            /// origin pointing toward −X sits on the curve end.
            /// </summary>
            private static bool Ends(Curve curve, Plane cplane, out Plane atStart, out Plane atEnd)
            {
                atStart = atEnd = Plane.Unset;
                Point3d a = curve.PointAtStart, b = curve.PointAtEnd;
                // The end tangent is negated so that the end frame also points back along the
                // curve, as the start frame does.
                Vector3d start = curve.TangentAtStart, end = -curve.TangentAtEnd;
                if (!start.IsValid || !end.IsValid) return false;
                Vector3d a0 = start; a0.Rotate(+Math.PI / 2, cplane.ZAxis);
                Vector3d a1 = end; a1.Rotate(-Math.PI / 2, cplane.ZAxis);
                atStart = new Plane(a, a + start, a + a0);
                atEnd = new Plane(b, b + end, b + a1);
                return atStart.IsValid && atEnd.IsValid;
            }
            /// <summary>
            /// Returns the head outline in local coordinates with its tip at the origin and its
            /// body along +X, or an empty polyline when the geometry degenerates.
            /// </summary>
            private static Polyline Head(Shape shape)
            {
                double f_long = shape.HeadLong, f_line = shape.Line, f_wide = shape.HeadWide;
                if (shape.Kind == ARROW)
                {
                    return new Polyline(new[] {
                        new Point3d(f_long * 2, -f_line / 2, 0), new Point3d(f_long, -f_line / 2, 0), new Point3d(f_long, -f_wide / 2, 0),
                        Point3d.Origin,
                        new Point3d(f_long, +f_wide / 2, 0), new Point3d(f_long, +f_line / 2, 0), new Point3d(f_long * 2, +f_line / 2, 0) });
                }
                Point3d p0 = Point3d.Origin, p1 = new Point3d(f_long, -f_wide / 2, 0);
                // Rotating the tip-to-barb vector by +90° gives the inward normal of the lower
                // barb edge; stepping Line along it sets the inner edge of the open head.
                Vector3d path = new Vector3d(p1); path.Rotate(+Math.PI / 2, Vector3d.ZAxis);
                // Unitize fails only for a zero vector, that is when HeadLong and HeadWide are
                // both 0.
                if (!path.Unitize()) return new Polyline();
                path *= f_line;
                Point3d p2 = p1 + path;
                Point3d cut;
                // The inner edge, parallel to the barb, is cut against the lower shaft edge for
                // OpenArrow or against the X axis for OpenArrowDots, which closes the V on the
                // axis.
                if (!Meet(shape.Kind == OPEN_ARROW
                    ? new Line(new Point3d(f_long * 2, -f_line / 2, 0), new Point3d(0, -f_line / 2, 0))
                    : new Line(Point3d.Origin, new Point3d(1, 0, 0)),
                    new Line(p2, p2 - new Vector3d(p1)), out cut)) return new Polyline();
                List<Point3d> pts = new List<Point3d>();
                // Only OpenArrow gets shaft ends; the other points run round the lower half and
                // then mirror it in Y.
                if (shape.Kind == OPEN_ARROW) pts.Add(new Point3d(f_long * 2, -f_line / 2, 0));
                pts.Add(cut); pts.Add(p2); pts.Add(p1); pts.Add(p0);
                pts.Add(new Point3d(p1.X, -p1.Y, 0)); pts.Add(new Point3d(p2.X, -p2.Y, 0));
                pts.Add(new Point3d(cut.X, -cut.Y, 0));
                if (shape.Kind == OPEN_ARROW) pts.Add(new Point3d(f_long * 2, +f_line / 2, 0));
                return new Polyline(pts);
            }
            /// <summary>
            /// Returns the dot centres for the two dotted kinds in head-local coordinates; other
            /// kinds get an empty list.
            /// </summary>
            private static List<Point3d> Beads(Shape shape)
            {
                List<Point3d> pts = new List<Point3d>();
                if (shape.Kind != OPEN_ARROW_DOTS && shape.Kind != DOTS) return pts;
                double f_line = shape.Line;
                // For OpenArrowDots the axis dots start behind the head, at the X of the first
                // head point, which is the cut point.
                double from = shape.Kind == DOTS ? 0 : Head(shape)[0].X;
                if (shape.Kind == DOTS)
                {
                    pts.Add(Point3d.Origin);
                    pts.Add(new Point3d(f_line, -f_line, 0));
                    pts.Add(new Point3d(f_line * 2, -f_line * 2, 0));
                    pts.Add(new Point3d(f_line, +f_line, 0));
                    pts.Add(new Point3d(f_line * 2, +f_line * 2, 0));
                }
                for (int i = 1; i <= 3; i++) pts.Add(new Point3d(from + f_line * 1.5 * i, 0, 0));
                return pts;
            }
        }

        /// <summary>
        /// Size and layout values that are shared by the preview and the geometry builders.
        /// </summary>
        private struct Shape { public int Kind, Side; public double Line, HeadWide, HeadLong; }

        /// <summary>
        /// Runs the option loop with live preview; it writes the chosen type and side back only
        /// when the user accepts, and returns false on cancel.
        /// </summary>
        private bool AskOptions(List<Curve> v_curves, Plane cplane,
            ref int n_type, ref int n_side,
            OptionDouble line, OptionDouble headWide, OptionDouble headLong,
            OptionDouble thick, OptionToggle solid)
        {
            // Local copies are changed inside the loop and captured by the Now lambda, so the
            // preview follows them before they are committed.
            int n_typeNow = n_type, n_sideNow = n_side;

            Preview G = new Preview
            {
                Curves = v_curves,
                CPlane = cplane,
                Now = () => new Shape
                {
                    Kind = n_typeNow, Side = n_sideNow,
                    Line = line.CurrentValue, HeadWide = headWide.CurrentValue, HeadLong = headLong.CurrentValue
                }
            };
            G.SetCommandPrompt(L.STR("Options"));
            // Enter with no input accepts the current options.
            G.AcceptNothing(true);

            while (true)
            {
                // Options are rebuilt on every pass because the set shown depends on the current
                // type and on the Solid toggle.
                G.ClearCommandOptions();
                int n_typeIdx = G.AddOptionList("Type", TYPES, n_typeNow);
                // For Dots the Line value serves as the dot diameter, so one stored value feeds
                // both meanings.
                if (n_typeNow == DOTS)
                    G.AddOptionDouble("DotDiameter", ref line);
                else
                {
                    G.AddOptionDouble("LineWidth", ref line);
                    G.AddOptionDouble("HeadWidth", ref headWide);
                    G.AddOptionDouble("HeadHeight", ref headLong);
                }
                int n_sideIdx = G.AddOptionList("Direction", SIDES, n_sideNow);
                G.AddOptionToggle("Solid", ref solid);
                if (solid.CurrentValue) G.AddOptionDouble("Thickness", ref thick);

                GetResult res = G.Get();
                // Picking a point also accepts; any result other than Nothing, Point or Option,
                // such as Cancel, aborts.
                if (res == GetResult.Nothing || res == GetResult.Point) break;
                if (res != GetResult.Option) return false;
                // Numeric and toggle options update their shared objects by themselves; only the
                // two list indexes need copying.
                if (G.OptionIndex() == n_typeIdx) n_typeNow = G.Option().CurrentListOptionIndex;
                else if (G.OptionIndex() == n_sideIdx) n_sideNow = G.Option().CurrentListOptionIndex;
            }

            n_type = n_typeNow;
            n_side = n_sideNow;
            return true;
        }
        /// <summary>
        /// Lays out the flat shape, turns it into planar breps, optionally thickens them, and flows
        /// each piece onto the curve before adding it to the document.
        /// </summary>
        private static void Draw(RhinoDoc doc, Curve curve, Shape shape, Plane cplane,
            bool b_solid, double f_thick, double tol)
        {
            double f_length = curve.GetLength();
            // Curves no longer than the tolerance produce nothing.
            if (f_length <= tol) return;
            List<Curve> v_flat = Flat(shape, f_length, tol);
            if (v_flat.Count == 0) return;
            Brep[] v_breeps = Brep.CreatePlanarBreps(v_flat, tol);
            if (v_breeps == null || v_breeps.Length == 0) return;
            Transform local = Transform.PlaneToPlane(Plane.WorldXY, cplane);
            List<GeometryBase> v_made = new List<GeometryBase>(v_breeps.Length);
            foreach (var made in v_breeps)
            {
                Brep brep = made;
                if (b_solid)
                {
                    // Offsetting by half the thickness to both sides as a solid gives a total
                    // thickness of f_thick; if the offset fails, the flat brep is kept.
                    Brep offset = Brep.CreateFromOffsetFace(brep.Faces[0],
                        f_thick / 2, tol, true, true);
                    if (offset != null) brep = offset;
                }
                // The flat shapes are laid on the active construction plane before flowing,
                // and the source line of the flow is moved onto that plane with them.
                brep.Transform(local);
                v_made.Add(brep);
            }
            // Dotted kinds are flowed rigidly so that each dot keeps its round shape instead of
            // being bent.
            bool b_flow = shape.Kind == OPEN_ARROW_DOTS || shape.Kind == DOTS;
            // The source line runs HeadLong past the curve length along the X axis and is moved
            // onto the construction plane to match the pieces.
            LineCurve straight = new LineCurve(Point3d.Origin, new Point3d(f_length + shape.HeadLong, 0, 0));
            straight.Transform(local);
            var avail = doc.CreateDefaultAttributes();
            avail.WireDensity = -1;
            List<Guid> v_guids = new List<Guid>(v_made.Count);
            foreach (GeometryBase gb in v_made)
            {
                // Pieces whose flow fails are not added.
                if (!Flow(gb, straight, curve, b_flow, tol)) continue;
                Guid guid = doc.Objects.Add(gb, avail);
                if (guid != Guid.Empty) v_guids.Add(guid);
            }
            // Dot pieces are grouped so that one marker selects as one unit.
            if (b_flow && v_guids.Count > 1)
            {
                int n_grp = doc.Groups.Add();
                foreach (Guid guid in v_guids) doc.Groups.AddToGroup(n_grp, guid);
            }
        }
        /// <summary>
        /// Bends the geometry onto the target curve or, when b_rigid is set, moves it as a whole so
        /// that its bounding-box centre lands where the morph sends that point.
        /// </summary>
        private static bool Flow(GeometryBase what, Curve from, Curve to, bool b_rigid, double tol)
        {
            // The flow runs from a straight line along the construction plane X axis onto the picked curve. The flat
            // pieces are built along X from 0 to the curve length, so each X maps to the same
            // distance along the curve.
            var warp = new FlowSpaceMorph(from, to, false, false, true) { Tolerance = tol };
            // Without b_rigid the geometry is deformed in place and the morph result is returned.
            if (!b_rigid) return warp.Morph(what);
            BoundingBox box = what.GetBoundingBox(true);
            if (!box.IsValid) return false;
            // A world-XY-oriented frame at the box centre is morphed and serves as the target for
            // a plane-to-plane move, so shape and size are kept.
            Plane start = Plane.WorldXY;
            start.Origin = box.Center;
            Plane end = start;
            if (!warp.Morph(ref end)) return false;
            return what.Transform(Transform.PlaneToPlane(start, end));
        }
        /// <summary>
        /// Builds the closed outlines and dot circles on world XY, with the head tip at x =
        /// f_length pointing along +X, then hands them to Sided for placement.
        /// </summary>
        private static List<Curve> Flat(Shape shape, double f_length, double tol)
        {
            double f_line = shape.Line, f_long = shape.HeadLong, f_half = shape.HeadWide / 2;
            // With both ends chosen, the shaft starts at HeadLong so that its mirror about the
            // middle meets the second head.
            double f_from = shape.Side == AT_BOTH ? f_long : 0;
            List<Curve> v_outline = new List<Curve>(), v_beads = new List<Curve>();
            // Default mirror axis for both ends; Dots replaces it with the centre of its dot run.
            double f_axis = f_length / 2;
            switch (shape.Kind)
            {
                case ARROW:
                    v_outline.Add(Closed(
                        new Point3d(f_from, -f_line / 2, 0),
                        new Point3d(f_length - f_long, -f_line / 2, 0),
                        new Point3d(f_length - f_long, -f_half, 0), new Point3d(f_length, 0, 0),
                        new Point3d(f_length - f_long, +f_half, 0),
                        new Point3d(f_length - f_long, +f_line / 2, 0),
                        new Point3d(f_from, +f_line / 2, 0)));
                    break;
                case OPEN_ARROW:
                    Curve chevron = Chevron(f_length, f_long, f_half, f_line, f_from, true);
                    if (chevron == null) return v_outline;
                    v_outline.Add(chevron);
                    break;
                case OPEN_ARROW_DOTS:
                    Curve open = Chevron(f_length, f_long, f_half, f_line, f_from, false);
                    if (open == null) return v_outline;
                    v_outline.Add(open);
                    int n_beads = (int)((f_length - f_long * 2) / (f_line * 2));
                    if (n_beads < 1) n_beads = 1;
                    for (int n = 0; n <= n_beads; n++)
                    {
                        double at = ((f_length - f_long * 2) / n_beads) * n + f_long;
                        v_beads.Add(Bead(at, 0, f_line / 2));
                    }
                    break;
                default:
                    // Four dots form a V behind the tip, one and two Line steps back and out on
                    // each side.
                    v_outline.Add(Bead(f_length - f_line * 2, +f_line * 2, f_line / 2));
                    v_outline.Add(Bead(f_length - f_line * 1, +f_line * 1, f_line / 2));
                    v_outline.Add(Bead(f_length - f_line * 2, -f_line * 2, f_line / 2));
                    v_outline.Add(Bead(f_length - f_line * 1, -f_line * 1, f_line / 2));
                    int n_run = (int)(f_length / (f_line * 1.5));
                    if (n_run < 1) n_run = 1;
                    for (int n = 0; n <= n_run; n++)
                    {
                        v_beads.Add(Bead(f_length - n * (f_line * 1.5), 0, f_line / 2));
                    }
                    // Midpoint of the axis run: 20 − 13 × 1.5 / 2 = 10.25 in the example above.
                    f_axis = f_length - n_run * f_line * 1.5 / 2;
                    break;
            }
            return Sided(shape, v_outline, v_beads, f_axis, f_length, tol);
        }
        /// <summary>
        /// Places the outlines for the chosen side: as built for End, mirrored about the middle for
        /// Start, and both orientations for Both.
        /// </summary>
        private static List<Curve> Sided(Shape shape, List<Curve> v_outline, List<Curve> v_beads,
            double f_axis, double f_length, double tol)
        {
            List<Curve> v_made = new List<Curve>();
            if (shape.Side == AT_END)
            {
                v_made.AddRange(v_outline);
                v_made.AddRange(v_beads);
                return v_made;
            }
            if (shape.Side == AT_START)
            {
                Transform mirror = Mirror(shape.Kind == DOTS ? f_length / 2 : f_length / 2);
                foreach (Curve curve in v_outline) v_made.Add(Turned(curve, mirror));
                foreach (Curve curve in v_beads) v_made.Add(Turned(curve, mirror));
                return v_made;
            }
            // For both ends the outlines are also reflected across x = f_axis, the plane of
            // reflection normal to X.
            Transform back = Mirror(f_axis);
            // Dot outlines are mirrored but the axis dots are not, since they lie on the axis; the
            // whole set is then shifted so that its X extent is centred on f_length / 2.
            if (shape.Kind == OPEN_ARROW_DOTS || shape.Kind == DOTS)
            {
                v_made.AddRange(v_outline);
                foreach (Curve curve in v_outline) v_made.Add(Turned(curve, back));
                v_made.AddRange(v_beads);
                BoundingBox box = BoundingBox.Empty;
                foreach (Curve curve in v_made) box.Union(curve.GetBoundingBox(true));
                Transform balance = Transform.Translation(f_length / 2 - (box.Min.X + box.Max.X) / 2, 0, 0);
                for (int i = 0; i < v_made.Count; i++) v_made[i] = Turned(v_made[i], balance);
                return v_made;
            }
            // Solid outlines are joined with their mirror into one double-ended shape; if the
            // union fails or returns nothing, the separate outlines are used.
            List<Curve> doubled = new List<Curve>(v_outline);
            foreach (Curve curve in v_outline) doubled.Add(Turned(curve, Mirror(f_length / 2)));
            Curve[] joined = Curve.CreateBooleanUnion(doubled, tol);
            v_made.AddRange(joined != null && joined.Length != 0 ? joined : doubled.ToArray());
            return v_made;
        }
        /// <summary>
        /// Reflection across the plane x = x with normal along X.
        /// </summary>
        private static Transform Mirror(double x)
        {
            return Transform.Mirror(new Point3d(x, 0, 0), Vector3d.XAxis);
        }
        /// <summary>
        /// Returns a transformed duplicate and leaves the input curve unchanged.
        /// </summary>
        private static Curve Turned(Curve curve, Transform xform)
        {
            Curve copy = curve.DuplicateCurve();
            copy.Transform(xform);
            return copy;
        }
        /// <summary>
        /// Builds a closed chevron outline with its tip at (f_length,0), and with a shaft back to
        /// f_from when b_shaft is set; returns null if the inner edge cannot be found.
        /// </summary>
        private static Curve Chevron(double f_length, double f_long, double f_half, double f_line,
            double f_from, bool b_shaft)
        {
            Point3d p0 = new Point3d(f_length, 0, 0), p1 = new Point3d(f_length - f_long, -f_half, 0);
            Vector3d axis = p1 - p0;
            // Rotating the tip-to-barb vector (−f_long,−f_half) by −90° gives (−f_half, f_long),
            // the inward normal of the lower barb.
            Vector3d turn = axis; turn.Rotate(-Math.PI / 2, Vector3d.ZAxis);
            if (!turn.Unitize()) return null;
            Point3d o0 = p1 + turn * f_line, o1;
            // The inner edge through o0, parallel to the barb, meets the shaft's lower edge or,
            // without a shaft, the X axis.
            if (!Meet(b_shaft
                ? new Line(new Point3d(f_from, -f_line / 2, 0), new Point3d(f_length, -f_line / 2, 0))
                : new Line(Point3d.Origin, new Point3d(1, 0, 0)),
                new Line(o0, o0 + axis), out o1)) return null;
            List<Point3d> pts = new List<Point3d>() { p0, p1, o0, o1 };
            if (b_shaft) pts.Add(new Point3d(f_from, -f_line / 2, 0));
            // Mirrors the lower points in reverse order, leaving out the tip, so the outline runs
            // back along the upper side before returning to p0 to close.
            for (int i = pts.Count - 1; i >= 1; i--) pts.Add(new Point3d(pts[i].X, -pts[i].Y, pts[i].Z));
            pts.Add(p0);
            return new PolylineCurve(pts);
        }
        /// <summary>
        /// Closes the outline by repeating its first point at the end.
        /// </summary>
        private static Curve Closed(params Point3d[] v_at)
        {
            return new PolylineCurve(new List<Point3d>(v_at) { v_at[0] });
        }
        /// <summary>
        /// Circle of radius f_radius centred at (x, y) on world XY.
        /// </summary>
        private static Curve Bead(double x, double y, double f_radius)
        {
            Plane at = Plane.WorldXY;
            at.Origin = new Point3d(x, y, 0);
            return new ArcCurve(new Circle(at, f_radius));
        }
        /// <summary>
        /// Returns the point on the first line where the two lines come closest; gives false when
        /// LineLine finds no answer, as with parallel lines.
        /// </summary>
        private static bool Meet(Line a, Line b, out Point3d at)
        {
            at = Point3d.Unset;
            double f_a;
            if (!Intersection.LineLine(a, b, out f_a, out _)) return false;
            at = a.PointAt(f_a);
            return at.IsValid;
        }
    }
}
