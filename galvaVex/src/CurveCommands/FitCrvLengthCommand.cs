/*
 * Fits a picked curve to a typed target length while keeping its two ends where they are. It shows
 * the current length in a temporary text dot and asks for the target. A target no longer than the
 * end-to-end distance gives a straight line between the ends. Otherwise the curve is converted to
 * NURBS, and Smoothed is applied repeatedly, pulling the interior control points in to shorten it
 * or pushing them out to lengthen it, with a smaller step each round. The fitted copy then
 * replaces the original object.
 */
using galvaVex.Utilities;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using System;
using System.Collections.Generic;

namespace galvaVex.CurveCommands
{
    /// <summary>
    /// Adjusts the length of a curve
    /// </summary>
    /// <remarks>
    /// It moves the interior control points towards or away from their
    /// neighbours' middle until the curve reaches the target length
    /// </remarks>
    public class FitCrvLengthCommand : Command
    {
        /// <summary>
        /// The step shrinks tenfold per round, so the twelfth round uses the first step times
        /// 10^-11.
        /// </summary>
        private const int ROUNDS   = 12;
        /// <summary>
        /// Caps the steps in one round; if the target is not crossed within them, the round simply
        /// ends and the length may stay short of the target.
        /// </summary>
        private const int MAX_STEPS = 2000;

        private void RegisterLocalization()
        {
            L.RegSTR("Select curve", new[] {
                ("en-US", "Select curve to fit"), ("ko-KR", "피팅할 커브를 선택하세요."),
                ("ja-JP", "フィットするカーブを選択"), ("zh-CN", "选择要拟合的曲线"),
                ("zh-TW", "選取要擬合的曲線"),
                ("fr-FR", "Sélectionnez la courbe à ajuster"), ("de-DE", "Kurve zum Anpassen wählen"),
                ("it-IT", "Seleziona la curva da adattare"), ("es-ES", "Seleccione la curva que ajustar"),
                ("cs-CZ", "Vyberte křivku k přizpůsobení"), ("pl-PL", "Wybierz krzywą do dopasowania"),
                ("pt-PT", "Selecione a curva a ajustar"), ("pt-BR", "Selecione a curva a ajustar"),
                ("ru-RU", "Выберите кривую для подгонки")
            });

            L.RegSTR("Linear", new[] {
                ("en-US", "Linear curve can not fitted."), ("ko-KR", "직선은 피팅할 수 없습니다."),
                ("ja-JP", "直線はフィットできません。"), ("zh-CN", "直线无法拟合。"),
                ("zh-TW", "直線無法擬合。"),
                ("fr-FR", "Une courbe linéaire ne peut pas être ajustée."), ("de-DE", "Eine gerade Kurve kann nicht angepasst werden."),
                ("it-IT", "Una curva lineare non può essere adattata."), ("es-ES", "Una curva lineal no se puede ajustar."),
                ("cs-CZ", "Přímou křivku nelze přizpůsobit."), ("pl-PL", "Krzywej liniowej nie można dopasować."),
                ("pt-PT", "Uma curva linear não pode ser ajustada."), ("pt-BR", "Uma curva linear não pode ser ajustada."),
                ("ru-RU", "Линейную кривую подогнать нельзя.")
            });

            L.RegSTR("Target {0}", new[] {
                ("en-US", "Target curve length (distance between ends is {0})"), ("ko-KR", "목표 커브 길이 (끝점 간의 거리: {0})"),
                ("ja-JP", "目標カーブ長 (端点間の距離: {0})"), ("zh-CN", "目标曲线长度 (端点间距离: {0})"),
                ("zh-TW", "目標曲線長度 (端點間距離: {0})"),
                ("fr-FR", "Longueur de courbe cible (distance entre les extrémités : {0})"), ("de-DE", "Ziel-Kurvenlänge (Abstand zwischen den Enden: {0})"),
                ("it-IT", "Lunghezza curva di destinazione (distanza tra le estremità: {0})"), ("es-ES", "Longitud de curva objetivo (distancia entre extremos: {0})"),
                ("cs-CZ", "Cílová délka křivky (vzdálenost mezi konci: {0})"), ("pl-PL", "Docelowa długość krzywej (odległość między końcami: {0})"),
                ("pt-PT", "Comprimento de curva pretendido (distância entre extremos: {0})"), ("pt-BR", "Comprimento de curva pretendido (distância entre extremos: {0})"),
                ("ru-RU", "Целевая длина кривой (расстояние между концами: {0})")
            });

            L.RegSTR("Fitted {0}", new[] {
                ("en-US", "The fitted curve length: {0}"), ("ko-KR", "수정된 커브 길이: {0}"),
                ("ja-JP", "フィット後のカーブ長: {0}"), ("zh-CN", "拟合后的曲线长度: {0}"),
                ("zh-TW", "擬合後的曲線長度: {0}"),
                ("fr-FR", "Longueur de la courbe ajustée : {0}"), ("de-DE", "Angepasste Kurvenlänge: {0}"),
                ("it-IT", "Lunghezza della curva adattata: {0}"), ("es-ES", "Longitud de la curva ajustada: {0}"),
                ("cs-CZ", "Délka přizpůsobené křivky: {0}"), ("pl-PL", "Długość dopasowanej krzywej: {0}"),
                ("pt-PT", "Comprimento da curva ajustada: {0}"), ("pt-BR", "Comprimento da curva ajustada: {0}"),
                ("ru-RU", "Длина подогнанной кривой: {0}")
            });
        }


        #region members

        // localization object,
        private readonly Localizer L = Localizer.Create();

        public FitCrvLengthCommand()
        {
            Instance = this;

            RegisterLocalization();
        }

        ///<summary>The only instance of the FitCrvLengthCommand command.</summary>
        public static FitCrvLengthCommand Instance { get; private set; }

        public override string EnglishName => "FitCrvLength";

        #endregion


        #region RunCommand
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Validate license
            if (!galvaVex.Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            //# Select curve
            var result_getobject = RhinoGet.GetOneObject(L.STR("Select curve"), false,
                ObjectType.Curve, out var objRef);

            if (result_getobject != Result.Success)
                return result_getobject;

            if (objRef.Curve() is not Curve curve)
                return Result.Failure;

            // Straight curves are turned away here, before any NURBS copy is made or control point
            // moved.
            if (curve.IsLinear(doc.ModelAbsoluteTolerance))
            {
                RhinoApp.WriteLine(L.STR("Linear"));
                return Result.Nothing;
            }

            var nurbs = curve.ToNurbsCurve();
            // Smoothed needs at least one interior control point, so fewer than three points
            // cannot be fitted.
            if (nurbs == null || nurbs.Points.Count < 3)
                return Result.Failure;

            //> Find out what the target can be at least
            int tolDigits = ToleranceDigits.Of(doc);

            // The straight distance between the ends is the shortest length reachable with the
            // ends fixed; it is shown in the prompt as the lower bound.
            double f_end_to_end  = curve.PointAtStart.DistanceTo(curve.PointAtEnd);
            double f_length      = curve.GetLength();

            //< Add TextDot
            Guid id = doc.Objects.AddTextDot(Math.Round(f_length, tolDigits).ToString(), Middle(curve));
            doc.Views.Redraw();

            //# Input target length (any positive, even below the current one)
            double f_target = 0;
            // The target starts at 0 and no default is accepted, so the user must type a number.
            result_getobject = RhinoGet.GetNumber(L.STR("Target {0}", Math.Round(f_end_to_end, tolDigits)),
                false, ref f_target);

            //< Remove TextDot
            if (id != Guid.Empty)
                doc.Objects.Delete(id, true);

            // The dot is removed before the result is checked, so a cancelled prompt also clears
            // it.
            doc.Views.Redraw();

            if (result_getobject != Result.Success)
                return result_getobject;

            // A zero or negative target changes nothing.
            if (f_target <= 0)
                return Result.Nothing;

            //# A target no longer than the distance between the ends gives
            //# the straight line between them.
            if (f_target <= f_end_to_end)
            {
                // For example, ends 10 apart with a target of 8 give a 10-long line, and 10 is the
                // length reported.
                doc.Objects.Replace(objRef, (Curve)new LineCurve(curve.PointAtStart, curve.PointAtEnd));
                doc.Views.Redraw();

                RhinoApp.WriteLine(L.STR("Fitted {0}", Math.Round(f_end_to_end, tolDigits)));

                return Result.Success;
            }

            //< Smooth towards the target
            bool shorten = f_length > f_target;     // length reduction or extension?
            // The step is a fraction of each point's distance to its neighbours' middle, not a
            // length: with a tolerance of 0.001 the first round moves each point 1% of that
            // distance per step.
            double step  = doc.ModelAbsoluteTolerance * 10;

            doc.Views.RedrawEnabled = false;

            // Every round moves a tenth of what the one before moved, so the
            // length closes in on the target.
            for (int ROUND = 0; ROUND < ROUNDS; ROUND++)
            {
                for (int i = 0; i < MAX_STEPS; i++)
                {
                    // A positive amount pulls points towards their neighbours' middles and
                    // shortens the curve; a negative one pushes them out and lengthens it.
                    var next = Smoothed(nurbs, shorten ? step : -step);
                    // An invalid copy ends the round, keeping the last accepted curve.
                    if (next == null)
                        break;

                    double f_next = next.GetLength();

                    // A step that would cross the target is not taken, so the length closes in
                    // from the starting side: from above when shortening, from below when
                    // lengthening. A step landing exactly on the target is kept.
                    if (shorten ? f_next < f_target : f_next > f_target)
                        break;

                    nurbs = next;
                }

                step /= 10;
            }

            //< Replace the old curve with the fitted one
            doc.Objects.Replace(objRef, (Curve)nurbs);

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            // The reported length may differ slightly from the target, since the last step never
            // crosses it.
            RhinoApp.WriteLine(L.STR("Fitted {0}", Math.Round(nurbs.GetLength(), tolDigits)));

            return Result.Success;
        }

        /// <summary>
        /// A copy of a NURBS curve, with each interior control point moved
        /// towards its two neighbours' middle
        ///
        /// The first and last control points stay where they are.
        /// </summary>
        /// <param name="curve">The curve being adjusted</param>
        /// <param name="f_amount">The amount which every interior control point moved towards the neighbours' middle,
        ///  negative to pull it out again</param>
        private static NurbsCurve Smoothed(NurbsCurve curve, double f_amount)
        {
            int count = curve.Points.Count;
            if (count < 3)
                return null;

            var points = new List<Point3d>(count);
            for (int i = 0; i < count; i++)
                points.Add(curve.Points[i].Location);

            // Shifts are computed from the original curve's points, not from the list being
            // rewritten, so a point moved earlier in this pass does not affect the next point's
            // shift.
            for (int i = 1; i < count - 1; i++)
            {
                Point3d prev   = curve.Points[i - 1].Location;
                Point3d next   = curve.Points[i + 1].Location;
                Point3d point  = curve.Points[i].Location;
                Vector3d shift = (prev + next) / 2.0 - point;

                // Example: neighbours (0,0,0) and (2,0,0), point (1,2,0), amount 0.1. The middle
                // is (1,0,0), the shift is (0,-2,0), and the point moves to (1,1.8,0). With -0.1
                // it moves to (1,2.2,0).
                points[i] = point + (shift * f_amount);
            }

            var copy = curve.Duplicate() as NurbsCurve;
            if (copy == null)
                return null;

            // Each point keeps its original weight, and the knots come unchanged with the
            // duplicate, so only the locations change.
            for (int i = 0; i < count; i++)
                copy.Points.SetPoint(i, points[i], curve.Points[i].Weight);

            // Returning null for an invalid copy lets the caller stop the round.
            return copy.IsValid ? copy : null;
        }

        /// <summary>
        /// Half way along a curve
        /// </summary>
        private static Point3d Middle(Curve curve)
        {
            // Gets the parameter at half the arc length; if that fails, the point is taken
            // directly at the normalized length instead.
            if (!curve.NormalizedLengthParameter(0.5, out double t))
                return curve.PointAtNormalizedLength(0.5);

            return curve.PointAt(t);
        }
        #endregion
    }
}
