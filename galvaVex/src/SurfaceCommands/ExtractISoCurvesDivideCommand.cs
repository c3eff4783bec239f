/*
 * Extracts isocurves from picked surfaces or Brep faces at positions spread along a guide
 * isocurve, and adds them to the document as selected curves. RunCommand reads the direction,
 * spacing mode and spacing values from an INI section, lets the user change them while picking,
 * and saves them back. It then calls Pull once or twice per surface. Pull takes a guide isocurve
 * across the middle of the surface, asks Cuts for parameters along it, and hands each parameter to
 * IsoCurves, which follows trims when the surface is a Brep face.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using System;
using System.Collections.Generic;
using System.IO;


namespace galvaVex.SurfaceCommands
{
    public class ExtractISoCurvesDivideCommand : Command
    {
        /// <summary>
        /// INI section under which all five settings of this command are read and written.
        /// </summary>
        private const string SECTION = "extractisocurvesdivide";

        private readonly Localizer L = Localizer.Create();
        public ExtractISoCurvesDivideCommand()
        {
            // Instance refers to the most recently constructed command object.
            Instance = this;
            RegisterLocalization();
        }

        public static ExtractISoCurvesDivideCommand Instance { get; private set; }

        public override string EnglishName => "ExtractISoCurvesDivide";

        /// <summary>
        /// Index order matters: RunCommand, Pull and Cuts compare against these positions, 0 U, 1
        /// V, 2 Both and 0 Numbers, 1 Length, 2 LengthRounded, 3 EquiDistance.
        /// </summary>
        private static readonly string[] DIRECTIONS = { "U", "V", "Both" };
        private static readonly string[] MODES = { "Numbers", "Length", "LengthRounded", "EquiDistance" };

        private static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        private void RegisterLocalization()
        {
            // The key "Select surfaces" is the one RunCommand later looks up with L.STR for the
            // pick prompt.
            L.RegSTR("Select surfaces", new[]
            {
                ("en-US",  "Select surfaces to extract isocurves"),
                ("ko-KR",  "아이소커브를 추출할 서피스들을 선택하세요"),
                ("ja-JP",  "アイソカーブを抽出するサーフェスを選択"),
                ("zh-CN",  "选取要提取结构线的曲面"),
                ("zh-TW",  "選取要擷取結構線的曲面"),
                ("fr-FR",  "Sélectionnez les surfaces dont extraire les isocourbes"),
                ("de-DE",  "Flächen zum Extrahieren von Isokurven wählen"),
                ("it-IT",  "Selezionare le superfici da cui estrarre le isocurve"),
                ("es-ES",  "Seleccione las superficies de las que extraer isocurvas"),
                ("cs-CZ",  "Vyberte plochy pro extrakci izokřivek"),
                ("pl-PL",  "Wybierz powierzchnie do wyodrębnienia izokrzywych"),
                ("pt-PT",  "Selecione as superfícies de onde extrair isocurvas"),
                ("pt-BR",  "Selecione as superfícies de onde extrair isocurvas"),
                ("ru-RU",  "Выберите поверхности для извлечения изокривых")
            });
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // When the license check fails, the command stops with Cancel before any settings are
            // read.
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            string ini = IniPath;

            // Clamp sends a stored index that is out of range back to 0, not to the nearest valid
            // entry.
            int n_direction = Clamp(UTL.GetSetting(ini, SECTION, "direction", 0), DIRECTIONS.Length);
            int n_mode = Clamp(UTL.GetSetting(ini, SECTION, "mode", 0), MODES.Length);
            int n_number = UTL.GetSetting(ini, SECTION, "number", 10);
            double f_length = UTL.GetSetting(ini, SECTION, "length", 1.0);
            double f_distance = UTL.GetSetting(ini, SECTION, "distance", 1.0);

            double tol = doc.ModelAbsoluteTolerance;
            // These floors match the option minimums below, so a stored value under them cannot
            // start an option below its own limit.
            if (n_number < 2) n_number = 2;
            if (f_length < tol) f_length = tol;
            if (f_distance < tol) f_distance = tol;

            var segmentOption = new OptionInteger(n_number, true, 2);
            var lengthOption = new OptionDouble(f_length, true, tol);
            var gapOption = new OptionDouble(f_distance, true, tol);

            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select surfaces"));
            go.GeometryFilter = ObjectType.Surface;
            go.SubObjectSelect = false;

            var targets = new List<ObjRef>();
            bool cancelled = false;

            while (true)
            {
                // Options are rebuilt on every pass because the chosen mode decides which single
                // measure option is shown.
                go.ClearCommandOptions();
                int directionOption = go.AddOptionList("Direction", DIRECTIONS, n_direction);
                int modeOption = go.AddOptionList("Modes", MODES, n_mode);

                AddMeasure(go, n_mode, segmentOption, lengthOption, gapOption);

                // At least one surface is required, with no upper limit.
                GetResult result = go.GetMultiple(1, 0);

                if (result == GetResult.Object)
                {
                    for (int i = 0; i < go.ObjectCount; i++) targets.Add(go.Object(i));
                    break;
                }
                if (result == GetResult.Option)
                {
                    if (go.OptionIndex() == directionOption)
                        n_direction = go.Option().CurrentListOptionIndex;
                    else if (go.OptionIndex() == modeOption)
                        n_mode = go.Option().CurrentListOptionIndex;
                }
                else if (result == GetResult.Number)
                {
                    // A typed number goes to whichever measure the current mode uses, with the
                    // same minimums. Math.Round rounds halves to even, so 2.5 becomes 2.
                    if (n_mode == 0) segmentOption.CurrentValue = Math.Max(2, (int)Math.Round(go.Number()));
                    else if (n_mode == 3) gapOption.CurrentValue = Math.Max(tol, go.Number());
                    else lengthOption.CurrentValue = Math.Max(tol, go.Number());
                }
                else
                {
                    cancelled = true;
                    break;
                }
            }

            n_number = segmentOption.CurrentValue;
            f_length = lengthOption.CurrentValue;
            f_distance = gapOption.CurrentValue;

            // Settings are saved before the cancel check, so changes made during a cancelled pick
            // still persist.
            UTL.SaveSetting(ini, SECTION, "direction", n_direction);
            UTL.SaveSetting(ini, SECTION, "mode", n_mode);
            UTL.SaveSetting(ini, SECTION, "number", n_number);
            UTL.SaveSetting(ini, SECTION, "length", f_length);
            UTL.SaveSetting(ini, SECTION, "distance", f_distance);

            if (cancelled || targets.Count == 0) return Result.Cancel;

            // Clearing the selection first leaves only the new curves selected at the end.
            doc.Objects.UnselectAll();
            doc.Views.RedrawEnabled = false;

            foreach (var objRef in targets)
            {
                Surface surface = objRef.Surface();
                if (surface == null) continue;
                var face = surface as BrepFace;
                // One attributes copy per source object is shared by the curves of both
                // directions.
                var attributes = Attributes(doc, objRef);

                // For U, the guide runs in V across the middle of the U domain and the extracted
                // curves run in U. V swaps the roles, and Both runs both passes.
                if (n_direction == 0 || n_direction == 2)
                    Pull(doc, surface, face, attributes, 1, 0, n_mode, n_number, f_length, f_distance);
                if (n_direction == 1 || n_direction == 2)
                    Pull(doc, surface, face, attributes, 0, 1, n_mode, n_number, f_length, f_distance);
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            return Result.Success;
        }

        /// <summary>
        /// Falls back to the document's default attributes when the reference has no object.
        /// Otherwise it copies the source's layer, colour and other attributes.
        /// </summary>
        private static ObjectAttributes Attributes(RhinoDoc doc, ObjRef objRef)
        {
            RhinoObject obj = objRef.Object();
            return obj == null ? doc.CreateDefaultAttributes() : obj.Attributes.Duplicate();
        }

        private static void AddMeasure(GetObject go, int n_mode, OptionInteger segments, OptionDouble length, OptionDouble gap)
        {
            if (n_mode == 0) go.AddOptionInteger("Segments", ref segments);
            else if (n_mode == 3) go.AddOptionDouble("Distance", ref gap);
            else go.AddOptionDouble("Length", ref length);
        }

        private static void Pull(RhinoDoc doc, Surface surface, BrepFace face, ObjectAttributes attributes,
                                 int n_guide, int n_pull, int n_mode, int n_segments, double f_length, double f_gap)
        {
            // The middle of the pulled direction's domain is the constant parameter of the guide.
            // The guide's own curve parameters are then used directly as constant surface
            // parameters for the extracted curves.
            Interval domain = surface.Domain(n_pull);
            // Only the first piece of a trim-split guide is used, so the cuts cover that piece
            // only.
            Curve guide = First(IsoCurves(surface, face, n_guide, domain.Mid));
            if (guide == null) return;

            double[] cuts = Cuts(guide, n_mode, n_segments, f_length, f_gap);
            // A null or empty result leaves this surface without curves in this direction.
            if (cuts == null || cuts.Length == 0) return;

            foreach (double t in cuts)
            {
                foreach (Curve curve in IsoCurves(surface, face, n_pull, t))
                {
                    if (curve == null) continue;
                    System.Guid id = doc.Objects.AddCurve(curve, attributes);
                    if (id != System.Guid.Empty) doc.Objects.Select(id);
                }
            }
        }

        private static Curve[] IsoCurves(Surface surface, BrepFace face, int n_direction, double t)
        {
            if (face != null)
            {
                // On a trimmed face one parameter can give several pieces, and Pull adds every
                // one.
                Curve[] curves = face.TrimAwareIsoCurve(n_direction, t);
                return curves == null || curves.Length == 0 ? new Curve[0] : curves;
            }
            Curve single = surface.IsoCurve(n_direction, t);
            return single == null ? new Curve[0] : new Curve[] { single };
        }

        private static Curve First(Curve[] v_curves)
        {
            return v_curves == null || v_curves.Length == 0 ? null : v_curves[0];
        }

        private static double[] Cuts(Curve guide, int n_mode, int n_segments, double f_length, double f_gap)
        {
            switch (n_mode)
            {
                case 0:
                    // With ends included, n segments give n+1 parameters, for example 10 segments
                    // produce 11 curves including both edges.
                    return guide.DivideByCount(n_segments, true);
                case 1:
                    return guide.DivideByLength(f_length, true);
                case 2:
                {
                    // The length is rounded to the nearest whole number of segments, then divided
                    // evenly. A guide of 10.4 with length 3 gives round(3.47) = 3 segments and 4
                    // parameters. The floor of 1 keeps at least both ends.
                    int count = (int)Math.Round(guide.GetLength() / f_length);
                    if (count < 1) count = 1;
                    return guide.DivideByCount(count, true);
                }
                default:
                {
                    // Points are spaced by straight-line distance, not arc length. ClosestPoint
                    // maps each one back to a guide parameter, and points it cannot map are
                    // dropped.
                    Point3d[] points = guide.DivideEquidistant(f_gap);
                    if (points == null || points.Length == 0) return null;
                    var parameters = new List<double>(points.Length);
                    foreach (var point in points)
                    {
                        if (guide.ClosestPoint(point, out double t)) parameters.Add(t);
                    }
                    return parameters.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns the value only when it is a valid index below n_count. Anything else, including
        /// negatives, becomes 0.
        /// </summary>
        private static int Clamp(int n_value, int n_count)
        {
            return n_value >= 0 && n_value < n_count ? n_value : 0;
        }
    }
}
