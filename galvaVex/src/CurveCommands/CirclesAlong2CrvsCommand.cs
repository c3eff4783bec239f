/*
 * Fills the gap between two picked rail curves with a chain of circles, each fitted tangent to
 * both rails and to the curve before it. RunCommand picks the rails and rejects an open/closed
 * mix. It copies the second rail and aligns its start, direction and, if closed, its seam with the
 * first through LineUpWith, then calls Fill with redraw off. Fill fits the first circle against
 * the segment joining the rail starts and each later one against the previous circle, seeding a
 * three-tangent fit from Advance, Farthest and Seeds. The chain ends when a fit fails or turns
 * back, when the reach gets too small, or at MAX_CIRCLES.
 */
using System;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input.Custom;

using galvaVex.Utilities;

using ZensaVan.Localization;

namespace galvaVex.CurveCommands
{
    public class CirclesAlong2CrvsCommand : Command
    {
        /// <summary>
        /// Cap on circles per run; Fill's loop stops at this count even if fits would keep
        /// succeeding.
        /// </summary>
        private const int MAX_CIRCLES = 5000;

        /// <summary>
        /// Multipliers on the seed reach, tried in order: a wider push is used only when the nearer
        /// seeds give an invalid, stalled or backward circle. With reach 1.5 the seeds sit 1.5, 3
        /// and 6 ahead.
        /// </summary>
        private readonly static double[] PUSHES = { 1.0, 2.0, 4.0 };

        public CirclesAlong2CrvsCommand()
        {
            Instance = this;
            // Keys must be registered before RunCommand looks them up through L.STR.
            RegisterLocalization();
        }

        public static CirclesAlong2CrvsCommand Instance { get; private set; } = null!;

        public override string EnglishName => "CirclesAlong2Crvs";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            var first = new GetObject();
            first.SetCommandPrompt(L.STR("Select first rail"));
            first.GeometryFilter = ObjectType.Curve;
            first.Get();
            if (first.CommandResult() != Result.Success) return first.CommandResult();
            var refA = first.Object(0);

            var second = new GetObject();
            second.SetCommandPrompt(L.STR("Select second rail"));
            second.GeometryFilter = ObjectType.Curve;
            // Preselected objects are not taken for the second rail, and the first pick stays
            // selected while choosing.
            second.EnablePreSelect(false, true);
            second.DeselectAllBeforePostSelect = false;
            // Rejects the object already picked as the first rail; a different object with the
            // same geometry still passes.
            second.SetCustomGeometryFilter((rhObject, geometry, componentIndex) =>
                rhObject.Id != refA.ObjectId);
            second.Get();
            if (second.CommandResult() != Result.Success) return second.CommandResult();
            var refB = second.Object(0);

            doc.Objects.UnselectAll();

            var a = refA.Curve();
            var b = refB.Curve();
            if (a is null || b is null) return Result.Failure;
            // Both rails must be open or both closed, since LineUpWith aligns the two cases
            // differently.
            if (a.IsClosed != b.IsClosed)
            {
                RhinoApp.WriteLine(L.STR("Mixed"));
                return Result.Nothing;
            }

            // LineUpWith may reverse b and move its seam, so it works on a copy and the document's
            // curve is left as it was.
            b = b.DuplicateCurve();
            if (!LineUpWith(a, b)) return Result.Failure;

            double tol = doc.ModelAbsoluteTolerance;
            // A new circle within this distance of the previous one in radius and center counts as
            // a stall; with tolerance 0.01 that is 0.001.
            double f_settle = tol / 10.0;

            doc.Views.RedrawEnabled = false;
            int added = Fill(doc, a, b, tol, f_settle);
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            RhinoApp.WriteLine(L.STR("Added {0}", added));
            // Reports Nothing when no circle was added.
            return added > 0 ? Result.Success : Result.Nothing;
        }

        // Direction, a start for b, and its seam for a closed b.
        private static bool LineUpWith(Curve a, Curve b)
        {
            // The start of a is the reference that b is aligned to.
            var anchor = a.PointAtStart;

            if (a.IsClosed)
            {
                // For closed rails, b's seam moves to its closest point to a's start, so both
                // rails begin side by side, then b is reversed if it runs the other way.
                if (!b.ClosestPoint(anchor, out var seam_b)) return false;
                b.ChangeClosedCurveSeam(seam_b);
                if (!Curve.DoDirectionsMatch(a, b))
                    b.Reverse();
                return true;
            }

            // For open rails, b is reversed when its end is nearer a's start or just as near: with
            // distances 3 to b's start and 5 to its end, b stays as it is.
            if (anchor.DistanceTo(b.PointAtStart) >= anchor.DistanceTo(b.PointAtEnd))
                b.Reverse();
            return true;
        }

        private static int Fill(RhinoDoc doc, Curve a, Curve b,
            double tol, double f_settle)
        {
            // The first circle is fitted tangent to this segment between the rail starts; after
            // that, the previous circle plays this role.
            Curve lastCircle = new LineCurve(a.PointAtStart, b.PointAtStart);
            bool first = true;
            // r_grid and f_converged hold the last circle's radius and center, last_spot is the
            // start of the next ray, and t_last is the last accepted normalized parameter on a,
            // starting at -1 so the first seed always passes.
            double r_grid = 0;
            var f_converged = Point3d.Unset;
            var last_spot = Point3d.Unset;
            double t_last = -1;
            int made = 0;

            var attributes = doc.CreateDefaultAttributes();

            while (made < MAX_CIRCLES)
            {
                // The seed reach is a quarter of the starting segment, then half the last radius:
                // a segment of length 8 gives 2, then a radius of 3 gives 1.5.
                double f_reach = first ? lastCircle.GetLength() / 4.0 : r_grid / 2.0;
                if (f_reach <= RhinoMath.ZeroTolerance) break;

                Point3d next;
                if (first)
                {
                    // The first tangent guess on the segment is its midpoint.
                    next = last_spot = Middle(lastCircle);
                }
                else
                {
                    // Later guesses cast a ray from last_spot along the averaged rail direction at
                    // the previous center and take its farthest crossing with the previous circle,
                    // or that center when there is none.
                    var along = Advance(a, b, f_converged, f_reach);
                    if (!along.IsValid) break;
                    next = Farthest(lastCircle, new Line(last_spot, along), last_spot,
                        tol, fallback: f_converged);
                    last_spot = next;
                }

                if (!lastCircle.ClosestPoint(next, out var t_spot)) break;

                var f_converged_r = Circle.Unset;
                bool exhausted = false;

                foreach (double push in PUSHES)
                {
                    // If either rail cannot be stepped, the push loop ends with no candidate and
                    // so does the outer loop.
                    if (!Seeds(a, b, next, f_reach * push, out double t_a, out double t_b)) break;

                    var t_a_n = a.Domain.NormalizedParameterAt(t_a);
                    // A seed that moves backward on a, such as after wrapping past a closed rail's
                    // seam, ends the chain instead of trying wider pushes.
                    if (t_a_n - t_last < 0) { exhausted = true; break; }

                    var candidate = Circle.TryFitCircleTTT(lastCircle, a, b, t_spot, t_a, t_b);
                    if (!candidate.IsValid || candidate.Radius <= RhinoMath.ZeroTolerance) continue;
                    // Such a candidate is the previous circle found again, so a wider push is
                    // tried.
                    if (!first && Math.Abs(r_grid - candidate.Radius) < f_settle
                        && f_converged.DistanceTo(candidate.Center) < f_settle)
                        continue;                                                     // a stall

                    // Candidates whose center falls back along the first rail are skipped.
                    if (!first && !IsAhead(a, f_converged, candidate.Center)) continue;

                    f_converged_r = candidate;
                    t_last = t_a_n;
                    break;
                }

                if (exhausted || !f_converged_r.IsValid) break;

                doc.Objects.AddCircle(f_converged_r, attributes);
                made++;

                // The new circle becomes the third tangent curve for the next fit.
                lastCircle = new ArcCurve(f_converged_r);
                first = false;
                r_grid = f_converged_r.Radius;
                f_converged = f_converged_r.Center;
            }

            return made;
        }

        // Direction of travel at a shared point:  both tangents, averaged.
        private static Vector3d Advance(Curve a, Curve b, Point3d at, double f_reach)
        {
            // Each tangent is unitized and scaled to f_reach before averaging, so the result is at
            // most f_reach long, and opposed tangents cancel out.
            if (!Heading(a, at, f_reach, out var to_a)) return Vector3d.Unset;
            if (!Heading(b, at, f_reach, out var to_b)) return Vector3d.Unset;
            return (to_a + to_b) * 0.5;
        }

        private static bool Heading(Curve curve, Point3d at, double f_reach, out Vector3d along)
        {
            along = Vector3d.Unset;
            if (!curve.ClosestPoint(at, out var t)) return false;
            // The tangent is taken at the closest point to the shared point, not at the point
            // itself.
            var tangent = curve.TangentAt(t);
            if (!tangent.Unitize()) return false;
            along = tangent * f_reach;
            return true;
        }

        // Two parameters a short way further along each rail.  Both must reach.
        private static bool Seeds(Curve a, Curve b, Point3d at, double f_reach,
            out double t_a, out double t_b)
        {
            t_a = t_b = 0;
            // The && short-circuits, so b is not stepped when a fails, and t_b then stays 0.
            return Ahead(a, at, f_reach, out t_a) && Ahead(b, at, f_reach, out t_b);
        }

        private static bool Ahead(Curve curve, Point3d at, double f_reach, out double t_ahead)
        {
            t_ahead = 0;
            if (!curve.ClosestPoint(at, out var t_here)) return false;
            var tangent = curve.TangentAt(t_here);
            if (!tangent.Unitize()) return false;
            // Steps from the closest point on the curve along its tangent, then projects back onto
            // the curve. On a straight rail this is f_reach of arc length; on a bent rail it is
            // less; past an open end it stops at the end.
            return curve.ClosestPoint(curve.PointAt(t_here) + tangent * f_reach, out t_ahead);
        }

        // Along the rail itself, never the circle's travel.
        private static bool IsAhead(Curve rail, Point3d previous, Point3d next)
        {
            if (!rail.ClosestPoint(previous, out var t_prev)) return false;
            if (!rail.ClosestPoint(next, out var t_next)) return false;
            // Strictly greater: equal parameters do not count as ahead.
            return t_next > t_prev;
        }

        // Farthest crossing along a ray.
        private static Point3d Farthest(Curve curve, Line ray, Point3d from,
            double tol, Point3d fallback)
        {
            // An overlap tolerance of 0 asks for single crossing points between the circle and the
            // ray.
            var xs = Intersection.CurveLine(curve, ray, tol, 0.0);
            if (xs is null) return fallback;

            double r = 0;
            var farthest = Point3d.Unset;
            // Keeps the crossing farthest from `from`; crossings at distance 0 are never kept
            // because r starts at 0, and if none remain the fallback is returned.
            foreach (var x in xs)
            {
                double f = from.DistanceTo(x.PointB);
                if (f <= r) continue;
                r = f;
                farthest = x.PointB;
            }
            return farthest.IsValid ? farthest : fallback;
        }

        private static Point3d Middle(Curve curve)
        {
            // Point at half the arc length, falling back to the normalized-length evaluation when
            // no parameter is returned.
            return curve.NormalizedLengthParameter(0.5, out double t)
                 ? curve.PointAt(t)
                 : curve.PointAtNormalizedLength(0.5);
        }

        private readonly Localizer L = Localizer.Create();
        private void RegisterLocalization()
        {
            // Each key is the text passed to L.STR, mapped to its message per culture; "Added {0}"
            // keeps the placeholder that RunCommand fills with the circle count.
            L.RegSTR("Select first rail", new[] {
                ("en-US", "Select 1st rail curve."),
                ("ko-KR", "첫 번째 레일 커브를 선택하세요."),
                ("ja-JP", "1 本目のレールカーブを選択。"),
                ("zh-CN", "选择第一条路径曲线。"),
                ("zh-TW", "選取第一條路徑曲線。"),
                ("fr-FR", "Sélectionnez la 1re courbe de rail."),
                ("de-DE", "1. Leitkurve wählen."),
                ("it-IT", "Seleziona la 1ª curva guida."),
                ("es-ES", "Seleccione la 1.ª curva de rail."),
                ("cs-CZ", "Vyberte 1. vodicí křivku."),
                ("pl-PL", "Wybierz 1. krzywą prowadzącą."),
                ("pt-PT", "Selecione a 1.ª curva de trilho."),
                ("pt-BR", "Selecione a 1.ª curva de trilho."),
                ("ru-RU", "Выберите 1-ю направляющую кривую.")});

            L.RegSTR("Select second rail", new[] {
                ("en-US", "Select 2nd rail curve."),
                ("ko-KR", "두 번째 레일 커브를 선택하세요."),
                ("ja-JP", "2 本目のレールカーブを選択。"),
                ("zh-CN", "选择第二条路径曲线。"),
                ("zh-TW", "選取第二條路徑曲線。"),
                ("fr-FR", "Sélectionnez la 2e courbe de rail."),
                ("de-DE", "2. Leitkurve wählen."),
                ("it-IT", "Seleziona la 2ª curva guida."),
                ("es-ES", "Seleccione la 2.ª curva de rail."),
                ("cs-CZ", "Vyberte 2. vodicí křivku."),
                ("pl-PL", "Wybierz 2. krzywą prowadzącą."),
                ("pt-PT", "Selecione a 2.ª curva de trilho."),
                ("pt-BR", "Selecione a 2.ª curva de trilho."),
                ("ru-RU", "Выберите 2-ю направляющую кривую.")});

            L.RegSTR("Mixed", new[] {
                ("en-US", "Both curves must be open or closed."),
                ("ko-KR", "두 커브 모두 열린 곡선이거나 닫힘 곡선이어야 합니다."),
                ("ja-JP", "両方のカーブが開いているか、閉じている必要があります。"),
                ("zh-CN", "两条曲线必须同为开放或同为封闭。"),
                ("zh-TW", "兩條曲線必須同為開放或同為封閉。"),
                ("fr-FR", "Les deux courbes doivent être ouvertes ou fermées."),
                ("de-DE", "Beide Kurven müssen offen oder geschlossen sein."),
                ("it-IT", "Entrambe le curve devono essere aperte o chiuse."),
                ("es-ES", "Ambas curvas deben ser abiertas o cerradas."),
                ("cs-CZ", "Obě křivky musí být otevřené, nebo uzavřené."),
                ("pl-PL", "Obie krzywe muszą być otwarte albo zamknięte."),
                ("pt-PT", "Ambas as curvas têm de ser abertas ou fechadas."),
                ("pt-BR", "Ambas as curvas têm de ser abertas ou fechadas."),
                ("ru-RU", "Обе кривые должны быть либо разомкнутыми, либо замкнутыми.")});

            L.RegSTR("Added {0}", new[] {
                ("en-US", "{0} circles added."),
                ("ko-KR", "원 {0}개를 만들었습니다."),
                ("ja-JP", "円を {0} 個追加しました。"),
                ("zh-CN", "已添加 {0} 个圆。"),
                ("zh-TW", "已新增 {0} 個圓。"),
                ("fr-FR", "{0} cercles ajoutés."),
                ("de-DE", "{0} Kreise hinzugefügt."),
                ("it-IT", "{0} cerchi aggiunti."),
                ("es-ES", "{0} círculos añadidos."),
                ("cs-CZ", "Přidáno kružnic: {0}."),
                ("pl-PL", "Dodano okręgów: {0}."),
                ("pt-PT", "{0} círculos adicionados."),
                ("pt-BR", "{0} círculos adicionados."),
                ("ru-RU", "Добавлено окружностей: {0}.")});
        }
    }
}
