/*
 * Provides a dialog that fairs a list of curves with a live viewport preview, and a command that
 * finds the two farthest-apart points on each selected curve. The dialog starts from a FairChoice.
 * Each change of tolerance, passes or end condition calls FairCrvPtsCommand.FairAll with a fresh
 * Choice, then refills the FairPreview conduit's curve and gap lists and redraws the views. The
 * curvature display controls write straight into the application's curvature graph settings and
 * only redraw. Faired keeps the last result for the caller after the dialog closes. The command
 * runs a coarse-to-fine grid search over parameter pairs, adds and selects a line between the
 * winning points, and prints the rounded distance.
 */
using galvaVex.UI;
using Eto.Forms;
using Rhino;
using ApplicationSettings = Rhino.ApplicationSettings;
using Rhino.Commands;
using Command = Rhino.Commands.Command;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace galvaVex.CurveCommands
{
    // The tunables the dialog yields: how far the fair may drift, how many
    // points are kept at each end, how many passes it makes, and whether the
    // input is deleted
    sealed class FairChoice
    {
        public double Tolerance;
        public int KeepStart;
        public int KeepEnd;
        /// <summary>
        /// Passes defaults to 1 and DeleteInput to true, while Tolerance and both keep values start
        /// at zero; in the dialog KeepStart and KeepEnd serve as indices 0 to 2 into the
        /// three-entry end-condition list.
        /// </summary>
        public int Passes = 1;
        public bool DeleteInput = true;

        /// <summary>
        /// A shallow copy is enough because every field is a value type, so the clone shares no
        /// state with the original.
        /// </summary>
        public FairChoice Clone()
        {
            return (FairChoice)MemberwiseClone();
        }
    }

    // Draws the faired curves with their control points and curvature graph,
    // and marks both ends of every gap
    sealed class FairPreview : DisplayConduit
    {
        // Curvature hair is the expensive part of the preview, so its density is clamped
        const int MAX_HAIRS = 1024;

        /// <summary>
        /// The dialog's Refresh clears and refills both lists; the conduit only reads them while
        /// drawing.
        /// </summary>
        public readonly List<Curve> Curves = new List<Curve>();
        public readonly List<Line> Gaps = new List<Line>();

        public bool ShowCurvature = true;

        /// <summary>
        /// Only the preview curves widen the view's bounding box; the gap markers add nothing to
        /// it.
        /// </summary>
        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            base.CalculateBoundingBox(e);

            foreach (Curve curve in Curves)
            {
                e.IncludeBoundingBox(curve.GetBoundingBox(false));
            }
        }

        /// <summary>
        /// Each curve is drawn in black at width 2, then its curvature graph in the current
        /// application hair color, scale and density with at most MAX_HAIRS hairs, then its control
        /// points; the gap markers come after every curve.
        /// </summary>
        protected override void DrawForeground(DrawEventArgs e)
        {
            base.DrawForeground(e);

            Color color = Color.Black;
            foreach (Curve curve in Curves)
            {
                e.Display.DrawCurve(curve, color, 2);

                if (ShowCurvature)
                {
                    e.Display.DrawCurvatureGraph(curve,
                        ApplicationSettings.CurvatureGraphSettings.CurveHairColor,
                        ApplicationSettings.CurvatureGraphSettings.HairScale,
                        ApplicationSettings.CurvatureGraphSettings.HairDensity,
                        MAX_HAIRS);
                }

                // Only a NurbsCurve exposes control points, so other curve types get no point
                // markers.
                NurbsCurve nurbs = curve as NurbsCurve;
                if (nurbs != null)
                {
                    for (int i = 0; i < nurbs.Points.Count; i++)
                    {
                        e.Display.DrawPoint(nurbs.Points[i].Location, PointStyle.ControlPoint, 3, color);
                    }
                }
            }

            foreach (Line gap in Gaps)
            {
                e.Display.DrawPoint(gap.From, PointStyle.RoundControlPoint, 5, Color.Red);
                e.Display.DrawPoint(gap.To, PointStyle.RoundControlPoint, 5, Color.Red);
            }
        }
    }

    // Dialog that fairs the source curves and previews the result live until OK or Cancel
    sealed class FairCrvPtsDialog : GadgetDialog<bool>
    {
        /// <summary>
        /// The same source list goes to FairAll on every Refresh, so each preview is faired from
        /// the sources rather than from the previous result.
        /// </summary>
        readonly List<Curve> _sources;
        readonly FairPreview _preview;

        readonly NumericStepper _tolerance;
        readonly NumericStepper _passes;
        readonly DropDown _start;
        readonly DropDown _end;
        readonly CheckBox _deleteInput;
        readonly CheckBox _curvature;
        readonly NumericStepper _scale;
        readonly NumericStepper _density;
        readonly ColorPicker _hair;
        readonly Label _deviation;
        readonly Label _failed;

        /// <summary>
        /// Holds the output of the last Refresh, including any null entries, which the preview
        /// skips but this list keeps.
        /// </summary>
        public List<NurbsCurve> Faired { get; private set; }

        /// <summary>
        /// Builds the controls from the last choice, starts the preview and fairs the sources once,
        /// so the dialog opens with the result of that choice already shown.
        /// </summary>
        public FairCrvPtsDialog(List<Curve> v_sources, FairChoice choice, bool b_curvature, double f_modelTolerance, int n_digits)
        {
            // The strings must be registered with L before the first STR call just below.
            FairCrvPtsCommand.Strings.Register(L);
            Title = L.STR("Title");
            _sources = v_sources;
            _preview = new FairPreview { ShowCurvature = b_curvature, Enabled = true };

            // The tolerance steps by the model tolerance and shows as many decimals as the model
            // tolerance needs; the bounds match the scripted options.
            _tolerance = new NumericStepper { MinValue = 1e-9, MaxValue = 1e6, Increment = f_modelTolerance, DecimalPlaces = n_digits, Value = choice.Tolerance };
            // Passes range from 1 to 50 and are truncated to int when Choice is read.
            _passes = new NumericStepper { MinValue = 1, MaxValue = 50, Value = choice.Passes };
            _start = KeepList(choice.KeepStart);
            _end = KeepList(choice.KeepEnd);
            _deleteInput = new CheckBox { Text = L.STR("Delete input"), Checked = choice.DeleteInput };
            _curvature = new CheckBox { Text = L.STR("Show curvature"), Checked = b_curvature };
            // Scale and density are seeded from the application settings, and their handlers write
            // back to the same settings.
            _scale = new NumericStepper { MinValue = 1, MaxValue = 1000, Value = ApplicationSettings.CurvatureGraphSettings.HairScale };
            _density = new NumericStepper { MinValue = 1, MaxValue = 100, Value = ApplicationSettings.CurvatureGraphSettings.HairDensity };
            Color hair = ApplicationSettings.CurvatureGraphSettings.CurveHairColor;
            // Converts the System.Drawing color to an Eto color channel by channel, alpha last in
            // this overload.
            _hair = new ColorPicker { Value = Eto.Drawing.Color.FromArgb(hair.R, hair.G, hair.B, hair.A) };
            _deviation = new Label();
            _failed = new Label { Visible = false, Wrap = WrapMode.Word, TextColor = Eto.Drawing.Colors.Red };

            // Tolerance, passes and the end conditions change the geometry and so re-fair, while
            // the curvature controls below only redraw.
            _tolerance.ValueChanged += OnToleranceChanged;
            _passes.ValueChanged += OnPassesChanged;
            _start.SelectedIndexChanged += OnStartChanged;
            _end.SelectedIndexChanged += OnEndChanged;
            _curvature.CheckedChanged += OnCurvatureChanged;
            _scale.ValueChanged += OnScaleChanged;
            _density.ValueChanged += OnDensityChanged;
            _hair.ValueChanged += OnHairChanged;

            var body = new TableLayout { Spacing = new Eto.Drawing.Size(5, 5) };
            body.Rows.Add(new TableRow(new Label { Text = L.STR("Tolerance") }, _tolerance));
            body.Rows.Add(new TableRow(new Label { Text = L.STR("Passes") }, _passes));
            body.Rows.Add(new TableRow(new Label { Text = L.STR("Keep start") }, _start));
            body.Rows.Add(new TableRow(new Label { Text = L.STR("Keep end") }, _end));
            body.Rows.Add(new TableRow(null, _deleteInput));
            body.Rows.Add(new TableRow(null, _curvature));
            body.Rows.Add(new TableRow(new Label { Text = L.STR("Display scale") }, _scale));
            body.Rows.Add(new TableRow(new Label { Text = L.STR("Density") }, _density));
            body.Rows.Add(new TableRow(new Label { Text = L.STR("Hair color") }, _hair));
            body.Rows.Add(new TableRow(new Label { Text = L.STR("Deviation") }, _deviation));
            // The failure label spans the whole row and stays hidden until some curve fails.
            body.Rows.Add(new TableRow(new TableCell(_failed, true)));
            Build(body);

            // EnableGraph runs first so the graph controls match the initial checkbox, then one
            // Refresh fills Faired and the preview, so OK is usable straight away.
            EnableGraph();
            Refresh();
        }

        // One entry per end condition, in the order of FairChoice.KeepStart/KeepEnd
        DropDown KeepList(int n_selected)
        {
            var list = new DropDown();
            // Entries are added in index order, so index 0 is Position, 1 is Tangency and 2 is
            // Curvature, and n_selected selects by that index.
            foreach (string key in new[] { "Position", "Tangency", "Curvature" }) list.Items.Add(L.STR(key));
            list.SelectedIndex = n_selected;
            return list;
        }

        public FairChoice Choice
        {
            get
            {
                // A new FairChoice is built from the controls on every read; Max(0, ...) maps an
                // unselected drop-down index of -1 to 0, and a null checkbox state counts as
                // unchecked.
                return new FairChoice
                {
                    Tolerance = _tolerance.Value,
                    Passes = (int)_passes.Value,
                    KeepStart = System.Math.Max(0, _start.SelectedIndex),
                    KeepEnd = System.Math.Max(0, _end.SelectedIndex),
                    DeleteInput = _deleteInput.Checked.GetValueOrDefault()
                };
            }
        }

        public bool ShowCurvature
        {
            // A null (indeterminate) checkbox state counts as off.
            get { return _curvature.Checked.GetValueOrDefault(); }
        }

        // Curvature controls are only meaningful while the hair is switched on
        void EnableGraph()
        {
            _scale.Enabled = ShowCurvature;
            _density.Enabled = ShowCurvature;
            _hair.Enabled = ShowCurvature;
        }

        void Refresh()
        {
            double deviation;
            int failed;
            List<Line> gaps;

            // Fairs all sources with the current Choice and receives the largest deviation, the
            // failure count and the gap lines.
            Faired = FairCrvPtsCommand.FairAll(_sources, Choice, out deviation, out failed, out gaps);

            _preview.Curves.Clear();
            foreach (NurbsCurve curve in Faired)
            {
                // Null results are left out of the preview but stay in Faired.
                if (curve != null) _preview.Curves.Add(curve);
            }

            _preview.Gaps.Clear();
            _preview.Gaps.AddRange(gaps);

            _deviation.Text = FairCrvPtsCommand.Number(deviation);
            // The red label appears only when at least one curve failed, and is cleared and hidden
            // otherwise.
            _failed.Text = failed > 0 ? L.STR("Failed", failed) : "";
            _failed.Visible = failed > 0;

            Redraw();
        }

        void Redraw()
        {
            // The conduit's flag is synced before every redraw so the checkbox takes effect
            // without re-fairing.
            _preview.ShowCurvature = ShowCurvature;

            // Redraws the views so the conduit shows the current preview
            RhinoDoc.ActiveDoc?.Views.Redraw();
        }

        protected override bool Accepted()
        {
            // OK keeps whatever the preview last produced, it does not redo the work
            return true;
        }

        protected override void OnClosed(EventArgs e)
        {
            // The conduit is switched off together with the dialog
            _preview.Enabled = false;
            // Redraw once more so the disabled conduit's preview disappears from the views.
            RhinoDoc.ActiveDoc?.Views.Redraw();
            base.OnClosed(e);
        }

        void OnToleranceChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        void OnPassesChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        void OnStartChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        void OnEndChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        void OnCurvatureChanged(object sender, EventArgs e)
        {
            EnableGraph();
            Redraw();
        }

        void OnScaleChanged(object sender, EventArgs e)
        {
            // The value goes straight into the application settings, so it outlasts the dialog and
            // Cancel does not undo it.
            ApplicationSettings.CurvatureGraphSettings.HairScale = (int)_scale.Value;
            Redraw();
        }

        void OnDensityChanged(object sender, EventArgs e)
        {
            ApplicationSettings.CurvatureGraphSettings.HairDensity = (int)_density.Value;
            Redraw();
        }

        void OnHairChanged(object sender, EventArgs e)
        {
            Eto.Drawing.Color c = _hair.Value;
            // Color.FromArgb takes alpha first, so the channels are passed as A, R, G, B.
            ApplicationSettings.CurvatureGraphSettings.CurveHairColor = Color.FromArgb(c.Ab, c.Rb, c.Gb, c.Bb);
            Redraw();
        }
    }

    public class Farthest2PtsInCrvCommand : Command
    {
        /// <summary>
        /// Each pass evaluates 30 points on one side and 30 × 30 = 900 on the other, and MAX_DEPTH
        /// caps the passes at 40.
        /// </summary>
        const int SAMPLES = 30;
        const int MAX_DEPTH = 40;

        readonly ZensaVan.Localization.Localizer L = ZensaVan.Localization.Localizer.Create();

        // Registered in the constructor, before any STR call
        void RegisterLocalization()
        {
            L.RegSTR("Select curves", new[]
            {
                ("en-US", "Select curves to check farthest 2 points"),
                ("ko-KR", "가장 먼 2점을 추출한 커브들을 선택하세요."),
                ("ja-JP", "最も離れた 2 点を調べるカーブを選択"),
                ("zh-CN", "选择要查找最远两点的曲线"),
                ("zh-TW", "選取要查找最遠兩點的曲線"),
                ("fr-FR", "Sélectionnez les courbes dont vérifier les 2 points les plus éloignés"),
                ("de-DE", "Kurven zur Prüfung der 2 am weitesten entfernten Punkte wählen"),
                ("it-IT", "Seleziona le curve di cui controllare i 2 punti più lontani"),
                ("es-ES", "Seleccione las curvas cuyos 2 puntos más lejanos comprobar"),
                ("cs-CZ", "Vyberte křivky ke kontrole 2 nejvzdálenějších bodů"),
                ("pl-PL", "Wybierz krzywe do sprawdzenia 2 najdalszych punktów"),
                ("pt-PT", "Selecione as curvas para verificar os 2 pontos mais afastados"),
                ("pt-BR", "Selecione as curvas para verificar os 2 pontos mais afastados"),
                ("ru-RU", "Выберите кривые для поиска двух самых удалённых точек"),
            });

            L.RegSTR("Curve-{0} distance: {1}", new[]
            {
                ("en-US", "Curve-{0} distance: {1}"),
                ("ko-KR", "커브-{0} 거리: {1}"),
                ("ja-JP", "カーブ-{0} 距離: {1}"),
                ("zh-CN", "曲线-{0} 距离: {1}"),
                ("zh-TW", "曲線-{0} 距離: {1}"),
                ("fr-FR", "Courbe-{0} distance : {1}"),
                ("de-DE", "Kurve-{0} Abstand: {1}"),
                ("it-IT", "Curva-{0} distanza: {1}"),
                ("es-ES", "Curva-{0} distancia: {1}"),
                ("cs-CZ", "Křivka-{0} vzdálenost: {1}"),
                ("pl-PL", "Krzywa-{0} odległość: {1}"),
                ("pt-PT", "Curva-{0} distância: {1}"),
                ("pt-BR", "Curva-{0} distância: {1}"),
                ("ru-RU", "Кривая-{0} расстояние: {1}"),
            });
        }

        /// <summary>
        /// Registering in the constructor means every string exists before RunCommand calls STR.
        /// </summary>
        public Farthest2PtsInCrvCommand()
        {
            Instance = this;

            RegisterLocalization();
        }

        /// <summary>
        /// Set by the constructor, so it holds the most recently constructed command.
        /// </summary>
        public static Farthest2PtsInCrvCommand Instance
        {
            get;
            private set;
        }

        public override string EnglishName
        {
            get { return "Farthest2PtsInCrv"; }
        }

        /// <summary>
        /// Each pass samples SAMPLES evenly spaced parameters from lo up to, but not including, hi
        /// in both windows and keeps the farthest pair. It then narrows each window to one step
        /// either side of the winner, so the window shrinks by a factor of 15 per pass; for
        /// example, domain [0,3] gives step 0.1, and a winner at 0.5 gives the window [0.4,0.6]. It
        /// stops when the best distance changes by less than f_settle, when a window collapses, or
        /// after MAX_DEPTH passes, and it reports success when a positive distance was found.
        /// </summary>
        static bool Farthest(Curve curve, double f_settle, out double t_a, out double t_b)
        {
            Interval domain = curve.Domain;
            double lo_a = domain.Min;
            double hi_a = domain.Max;
            double lo_b = domain.Min;
            double hi_b = domain.Max;
            double best = 0.0;
            t_a = domain.Min;
            t_b = domain.Max;

            for (int iter = 0; iter < MAX_DEPTH; iter++)
            {
                double step_a = (hi_a - lo_a) / SAMPLES;
                double step_b = (hi_b - lo_b) / SAMPLES;
                // A window of zero or negative width ends the search, keeping the parameters from
                // the last pass that improved.
                if (step_a <= 0.0 || step_b <= 0.0)
                {
                    return best > 0.0;
                }

                double iter_best = 0.0;
                double iter_a = 0.0;
                double iter_b = 0.0;
                bool sampled = false;

                for (int i = 0; i < SAMPLES; i++)
                {
                    Point3d pa = curve.PointAt(lo_a + i * step_a);
                    for (int j = 0; j < SAMPLES; j++)
                    {
                        Point3d pb = curve.PointAt(lo_b + j * step_b);
                        double dist = pa.DistanceTo(pb);
                        if (dist > iter_best)
                        {
                            iter_best = dist;
                            iter_a = lo_a + i * step_a;
                            iter_b = lo_b + j * step_b;
                            sampled = true;
                        }
                    }
                }

                // No pair lay apart at all, so this pass found nothing better
                if (!sampled)
                {
                    // This happens only when every sampled pair coincides, for instance on a curve
                    // that collapses to one point.
                    return best > 0.0;
                }

                // On the first pass best is still 0, so this test passes only if the whole curve
                // spans less than f_settle.
                if (Math.Abs(iter_best - best) < f_settle)
                {
                    t_a = Clamp(iter_a, domain.Min, domain.Max);
                    t_b = Clamp(iter_b, domain.Min, domain.Max);

                    return true;
                }

                best = iter_best;
                // The new window can reach past the domain, for example [-0.1,0.1] around a winner
                // at 0; only the reported parameters are clamped.
                lo_a = iter_a - step_a;
                hi_a = iter_a + step_a;
                lo_b = iter_b - step_b;
                hi_b = iter_b + step_b;
                t_a = Clamp(iter_a, domain.Min, domain.Max);
                t_b = Clamp(iter_b, domain.Min, domain.Max);
            }

            return best > 0.0;
        }

        static double Clamp(double f_value, double f_low, double f_high)
        {
            if (f_value < f_low) return f_low;
            if (f_value > f_high) return f_high;
            return f_value;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!galvaVex.Utilities.LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            var go = new GetObject();
            go.SetCommandPrompt(L.STR("Select curves"));
            go.GeometryFilter = ObjectType.Curve;
            // At least one curve, with no upper limit.
            go.GetMultiple(1, 0);            
            if (go.CommandResult() != Result.Success)
            {
                return go.CommandResult();
            }

            // 1/100 of document tolerance
            double f_settle = doc.ModelAbsoluteTolerance / 100.0;

            int digits = galvaVex.Utilities.ToleranceDigits.Of(doc);
            int count = 0;

            // Redraw is switched off while lines are added and switched back on after the loop.
            doc.Views.RedrawEnabled = false;
            foreach (var objref in go.Objects())
            {
                Curve curve = objref.Curve();
                if (curve == null)
                {
                    continue;
                }

                // The counter rises for every curve read, even one where Farthest fails, so the
                // printed number is the curve's place among the usable selections.
                ++count;

                // f_settle is a hundredth of the model tolerance, so a tolerance of 0.01 makes the
                // search settle once its best distance moves by less than 0.0001.
                if (!Farthest(curve, f_settle, out double t0, out double t1)) continue;

                Point3d p_far0 = curve.PointAt(t0);
                Point3d p_far1 = curve.PointAt(t1);

                Guid id = doc.Objects.AddLine(p_far0, p_far1);
                // An empty id means the line could not be added, so nothing is selected or printed
                // for this curve.
                if (id == Guid.Empty) continue;

                doc.Objects.Select(id, true);

                // The distance is rounded to the document's tolerance digits; with 3 digits,
                // 12.34567 prints as 12.346.
                double d_far = Math.Round(p_far0.DistanceTo(p_far1), digits);
                RhinoApp.WriteLine(L.STR("Curve-{0} distance: {1}", count, d_far));
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
