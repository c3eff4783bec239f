using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using UTL = ZensaVan.Utilities.UTL;

namespace galvaVex.CurveCommands
{
    public class RevCloudsBySketchCommand : Command
    {
        public RevCloudsBySketchCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static RevCloudsBySketchCommand Instance { get; private set; }

        public override string EnglishName => "RevCloudsBySketch";

        private const string SECTION = "revcloud";
        private const string KEY_DIST = "dist";
        private const string KEY_ANGLE = "angle";
        private const string KEY_BULGE = "bulge";

        // The bulge options, as numbers to remember.
        private const int BULGE_OUT = 0;
        private const int BULGE_IN = 1;
        private const int BULGE_STROKE = 2;
        private static readonly string[] BULGES = { "Outward", "Inward", "ByStroke" };

        // How far apart, in screen pixels, the dragged points must be to be kept.
        private const double STEP_PIXELS = 3.0;

        // Above this many arcs the live preview is skipped, to stay fluid on a long outline.
        private const int PREVIEW_ARCS = 3000;

        private static readonly System.Drawing.Color STROKE = System.Drawing.Color.FromArgb(120, 120, 120);
        private static readonly System.Drawing.Color CLOUD = System.Drawing.Color.FromArgb(255, 60, 60);

        private readonly Localizer L = Localizer.Create();

        private static string IniPath => System.IO.Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        private void RegisterLocalization()
        {
            // The prompt a user sees.
            L.RegSTR("Sketch", new[]
            {
                ("en-US", "Drag to sketch a closed outline. Press Enter when done"),
                ("ko-KR", "마우스를 누른 채 끌어 둘레를 그리세요. 끝나면 엔터"),
                ("ja-JP", "ドラッグして閉じた輪郭をスケッチ。完了したらEnter"),
                ("zh-CN", "拖动以绘制闭合轮廓。完成后按 Enter"),
                ("zh-TW", "拖曳以繪製封閉輪廓。完成後按 Enter"),
                ("fr-FR", "Faites glisser pour dessiner un contour fermé. Appuyez sur Entrée une fois terminé"),
                ("de-DE", "Ziehen, um eine geschlossene Kontur zu skizzieren. Zum Beenden Eingabetaste drücken"),
                ("it-IT", "Trascinare per disegnare un contorno chiuso. Premere Invio al termine"),
                ("es-ES", "Arrastre para dibujar un contorno cerrado. Pulse Intro al terminar"),
                ("cs-CZ", "Tažením nakreslete uzavřený obrys. Po dokončení stiskněte Enter"),
                ("pl-PL", "Przeciągnij, aby naszkicować zamknięty kontur. Po zakończeniu naciśnij Enter"),
                ("pt-PT", "Arraste para desenhar um contorno fechado. Prima Enter ao terminar"),
                ("pt-BR", "Arraste para desenhar um contorno fechado. Prima Enter ao terminar"),
                ("ru-RU", "Перетащите, чтобы нарисовать замкнутый контур. По завершении нажмите Enter"),
            });

            // Not really an error. The sketch comes out too small to leave any length.
            L.RegSTR("Too short", new[]
            {
                ("en-US", "The sketch is too short for that Distance."),
                ("ko-KR", "그린 선이 Distance 에 비해 너무 짧습니다."),
                ("ja-JP", "スケッチが Distance に対して短すぎます。"),
                ("zh-CN", "草图相对于 Distance 太短。"),
                ("zh-TW", "草圖相對於 Distance 太短。"),
                ("fr-FR", "Le tracé est trop court pour cette valeur de Distance."),
                ("de-DE", "Die Skizze ist für diese Distance zu kurz."),
                ("it-IT", "Lo schizzo è troppo corto per questa Distance."),
                ("es-ES", "El boceto es demasiado corto para esa Distance."),
                ("cs-CZ", "Náčrt je pro tuto Distance příliš krátký."),
                ("pl-PL", "Szkic jest zbyt krótki dla tej wartości Distance."),
                ("pt-PT", "O esboço é demasiado curto para essa Distance."),
                ("pt-BR", "O esboço é demasiado curto para essa Distance."),
                ("ru-RU", "Эскиз слишком короткий для этого значения Distance."),
            });
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!galvaVex.Utilities.LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            double tol = doc.ModelAbsoluteTolerance;

            string s_ini = IniPath;
            double f_spacing = UTL.GetSetting(s_ini, SECTION, KEY_DIST, 5.0);
            double f_angle = UTL.GetSetting(s_ini, SECTION, KEY_ANGLE, 110.0);
            int n_bulge = UTL.GetSetting(s_ini, SECTION, KEY_BULGE, BULGE_OUT);
            // A stored bulge outside 0..2 would index past BULGES in the list option, so it falls
            // back to Outward.
            if (n_bulge < 0 || n_bulge >= BULGES.Length) n_bulge = BULGE_OUT;

            // Let go of anything selected beforehand, so only the clouds drawn here
            // end up selected.
            doc.Objects.UnselectAll();

            int n_made = 0;
            while(true)
            {
                // Options and getter are rebuilt each pass, so a changed Distance, Angle or Bulge
                // takes effect in the next sketch's preview.
                var opt_spacing = new OptionDouble(f_spacing, true, tol);
                // Angle is held between 90 and 180 degrees; half of it is the turn applied to each
                // arc's start tangent.
                var opt_angle = new OptionDouble(f_angle, 90.0, 180.0);
                var get = new SketchGetter(f_spacing, f_angle, n_bulge, tol);
                get.SetCommandPrompt(L.STR("Sketch"));
                get.AcceptNothing(true);
                get.PermitObjectSnap(false);
                get.PermitOrthoSnap(false);
                get.PermitConstraintOptions(false);

                // The three options that set the cloud. Keep an eye on the list option's reply,
                // so a pick made in its window is written down too, not only a typed one.
                get.AddOptionDouble("Distance", ref opt_spacing);
                get.AddOptionDouble("Angle", ref opt_angle);
                int i_bulge = get.AddOptionList("Bulge", BULGES, n_bulge);

                GetResult res = get.Get(true);

                // A double option keeps filling in .CurrentValue as the user accepts it.
                f_spacing = opt_spacing.CurrentValue;
                f_angle = opt_angle.CurrentValue;

                if(res == GetResult.Option)
                {
                    // Only the list option needs this; double options update their own
                    // CurrentValue.
                    if(get.OptionIndex() == i_bulge)
                        n_bulge = get.Option().CurrentListOptionIndex;
                    continue;
                }

                // Enter ends the command and keeps the values.
                if(res == GetResult.Nothing) break;

                if(res != GetResult.Point) {
                    // Once a cloud has been made, the values are kept on a cancel too.
                    if(n_made > 0) return Save(s_ini, f_spacing, f_angle, n_bulge);
                    return Result.Cancel;
                }

                RhinoView view = get.View();
                // The arcs turn about the construction plane's up axis, so the cloud lies flat in
                // the view the user sketched in.
                Plane cplane = view == null ? Plane.WorldXY : view.ActiveViewport.ConstructionPlane();

                Curve curve_out = Cloud(get.Stroke, f_spacing, f_angle, n_bulge,
                                        cplane.ZAxis, tol);

                if(curve_out == null) {
                    // Just too short for that Distance, so there is no error to speak of.
                    if(get.Stroke.Count > 2)
                        RhinoApp.WriteLine(L.STR("Too short"));
                    continue;
                }

                Guid id = doc.Objects.AddCurve(curve_out);
                // Only curves actually added are selected and counted, and the count decides
                // whether a cancel still saves.
                if(id != Guid.Empty) {
                    doc.Objects.Select(id, true);
                    n_made++;
                }
                doc.Views.Redraw();
            }

            return Save(s_ini, f_spacing, f_angle, n_bulge);
        }

        /// <summary>
        /// Doubles are written in the invariant culture so a comma-decimal locale does not change
        /// how the file is read back.
        /// </summary>
        private static Result Save(string s_ini, double f_spacing, double f_angle, int n_bulge)
        {
            var C = CultureInfo.InvariantCulture;
            UTL.SaveSetting(s_ini, SECTION, KEY_DIST, f_spacing.ToString(C));
            UTL.SaveSetting(s_ini, SECTION, KEY_ANGLE, f_angle.ToString(C));
            UTL.SaveSetting(s_ini, SECTION, KEY_BULGE, n_bulge);
            return Result.Success;
        }

        /// <summary>
        /// The drag path as given, closed back up. Nothing extra is needed. The cloud itself
        /// is drawn in from any closed curve.
        /// </summary>
        private static Curve Outline(List<Point3d> v_stroke)
        {
            // Three points are the fewest that can enclose an area once closed back to the first.
            if(v_stroke == null || v_stroke.Count < 3) return null;

            var pts = new List<Point3d>(v_stroke);
            // Repeating the first point makes the polyline closed, which Area and DivideByCount
            // rely on.
            pts.Add(v_stroke[0]);

            var pl = new PolylineCurve(pts);
            return pl.IsValid ? pl : null;
        }

        private static Curve Cloud(List<Point3d> v_stroke, double f_spacing, double f_angle,
                                   int n_bulge, Vector3d axis, double tol)
        {
            Curve c_outline = Outline(v_stroke);
            if(c_outline == null) return null;

            Curve c_cloud = Puff(c_outline, f_spacing, f_angle, axis, tol);
            // ByStroke keeps whatever side the stroke direction gives, so no area test is made.
            if(c_cloud == null || n_bulge == BULGE_STROKE) return c_cloud;

            // The stroke can run either way. What matters is whether the bumps end up on
            // the stroke's own outer side or its inner side, recorded here.
            bool? b_out = Outward(c_outline, c_cloud);
            // No measurable area means the side cannot be judged, so the first cloud is kept as
            // is.
            if(b_out == null || b_out.Value == (n_bulge == BULGE_OUT)) return c_cloud;

            // The bumps ended up on the wrong side. Try it the other way round.
            c_outline.Reverse();
            return Puff(c_outline, f_spacing, f_angle, axis, tol) ?? c_cloud;
        }

        /// <summary>
        /// Which way round the cloud is, by its area. The flip is there for the case of
        /// Bulge being Outward or Inward.
        /// </summary>
        private static bool? Outward(Curve outline, Curve cloud)
        {
            // Bumps pushed outward enclose more than the outline, bumps pulled inward less.
            double f_outline = Area(outline);
            double f_cloud = Area(cloud);
            if(f_outline <= 0 || f_cloud <= 0) return null;
            return f_cloud > f_outline;
        }

        /// <summary>The 2D area a closed curve encloses. 0 when it is not closed.</summary>
        private static double Area(Curve curve)
        {
            if(curve == null || !curve.IsClosed) return 0;
            var mp = AreaMassProperties.Compute(curve);
            // The absolute value is taken so the stroke's winding direction cannot make the area
            // negative.
            return mp == null ? 0 : Math.Abs(mp.Area);
        }

        /// <summary>
        /// The closed outline given, split into equal steps of about the given Distance. Between
        /// each step and the next comes an arc, drawn from the next step back to this one, with
        /// its start tangent turned by half the Angle round the plane's up direction. The arcs
        /// are then joined into one curve.
        /// </summary>
        private static Curve Puff(Curve curve, double f_spacing, double f_angle, Vector3d axis,
                                  double tol)
        {
            double f_length = curve.GetLength();
            // A zero Distance would divide by zero below, and a zero-length curve gives no steps.
            if(f_length <= tol || f_spacing <= tol) return null;

            // A whole number of Distance apart. The last joint lands back on the first one.
            int n_steps = (int)Math.Round(f_length / f_spacing, MidpointRounding.AwayFromZero);
            if(n_steps < 3) return null; // A triangle is the fewest steps that still close.

            Point3d[] v_steps;
            // With the ends included, a closed curve yields n_steps distinct points, the end not
            // repeating the start.
            if(curve.DivideByCount(n_steps, true, out v_steps) == null) return null;
            if(v_steps == null || v_steps.Length < 3) return null;

            double f_half = RhinoMath.ToRadians(f_angle / 2.0);
            var list = new List<Curve>();

            for(int i_step = 0; i_step < v_steps.Length; i_step++) {
                Point3d pt_a = v_steps[i_step];
                // The last step wraps round to the first, closing the ring of arcs.
                Point3d pt_b = i_step == v_steps.Length - 1 ? v_steps[0] : v_steps[i_step + 1];

                // From the next step back to this one, turned by half the Angle, is the
                // arc's start tangent.
                Vector3d v_centre = pt_a - pt_b;
                // Two coinciding steps give no direction, so that arc is skipped.
                if(!v_centre.Unitize()) continue;

                v_centre.Rotate(f_half, axis);

                // The arc between the two, leaving pt_b along that tangent.
                var arc = new Arc(pt_b, v_centre, pt_a);
                // Arcs that come out degenerate are dropped, which can leave a gap that JoinCurves
                // then splits into several pieces.
                if(arc.IsValid) list.Add(new ArcCurve(arc));
            }

            if(list.Count == 0) return null;

            Curve[] v_crossings = Curve.JoinCurves(list, tol);
            // Only the first joined piece is returned, so with gaps part of the cloud is lost.
            return v_crossings != null && v_crossings.Length > 0 ? v_crossings[0] : null;
        }

        // The drag, tracked while the button is held. This keeps the path and a live
        // cloud in between.
        private class SketchGetter : GetPoint
        {
            private readonly List<Point3d> _stroke = new List<Point3d>();
            public List<Point3d> Stroke => _stroke;

            private readonly double _spacing, _angle, _tol;
            private readonly int _bulge;
            private bool _drawing;
            private Curve _preview;

            public SketchGetter(double f_spacing, double f_angle, int n_bulge, double tol)
            {
                _spacing = f_spacing;
                _angle = f_angle;
                _bulge = n_bulge;
                _tol = tol;
            }

            protected override void OnMouseDown(GetPointMouseEventArgs e)
            {
                base.OnMouseDown(e);
                if(!e.LeftButtonDown) return;
                // Each new press starts a fresh stroke, dropping any earlier path and preview.
                _stroke.Clear();
                _stroke.Add(e.Point);
                _preview = null;
                _drawing = true;
            }

            protected override void OnMouseMove(GetPointMouseEventArgs e)
            {
                base.OnMouseMove(e);
                if(!_drawing || !e.LeftButtonDown) return;

                double d_pixel = PixelSize(e.Viewport, e.Point);
                // Points closer than three screen pixels are dropped, keeping the path light
                // whatever the zoom; when the scale can't be read the step is 0 and every move is
                // kept.
                if(e.Point.DistanceTo(_stroke[_stroke.Count - 1]) < STEP_PIXELS * d_pixel) return;
                _stroke.Add(e.Point);

                Vector3d axis = e.Viewport.ConstructionPlane().ZAxis;
                double len = Outline(_stroke)?.GetLength() ?? 0;

                // The length over Distance estimates the arc count; at Distance 5 the preview
                // stops beyond 15000 units of outline.
                _preview = (len / _spacing <= PREVIEW_ARCS)
                           ? Cloud(_stroke, _spacing, _angle, _bulge, axis, _tol)
                           : null;
            }

            protected override void OnDynamicDraw(GetPointDrawEventArgs e)
            {
                base.OnDynamicDraw(e);
                if(!_drawing || _stroke.Count < 2) return;

                e.Display.DrawPolyline(_stroke, STROKE, 1);
                if(_preview != null) e.Display.DrawCurve(_preview, CLOUD, 2);
            }

            /// <summary>The world width of one screen pixel at the given point.</summary>
            private static double PixelSize(RhinoViewport viewport, Point3d at)
            {
                // GetWorldToScreenScale gives pixels per world unit, so its reciprocal is world
                // units per pixel.
                if(!viewport.GetWorldToScreenScale(at, out double d)) return 0;
                return d > 0 ? 1.0 / d : 0;
            }
        }
    }
}
