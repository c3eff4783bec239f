using galvaVex.Utilities;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.IO;

namespace galvaVex.CurveCommands
{
    /// <summary>
    /// FilletSmooth command
    /// A cross between Fillet and FilletSurface. Fillets two planar curves
    /// exactly as the Fillet command does (CreateFilletCurves), then redraws
    /// the corner from the rounded curves' tangent instead of that circular
    /// arc, so both join the new corner smoothly. Unlike FilletSurface it
    /// works on curves, in any plane.
    ///
    /// Two ways to pick:
    ///   - two curves: the fillet goes across the corner they share.
    ///   - one closed curve (a rectangle, a polyline): the two clicks choose
    ///     which corner, the rest of the curve is left alone.
    /// </summary>
    public class FilletSmoothCommand : Command
    {
        /// <summary>
        /// Key under which this command's settings sit in the shared ini file; the radius and
        /// transition are read and saved under it.
        /// </summary>
        private const string SECTION        = "smoothfillet";
        /// <summary>
        /// Transition used when neither a saved transition nor a usable old smoothness index is
        /// found.
        /// </summary>
        private const double DEFAULT_LAMBDA = 0.15;

        private void RegisterLocalization()
        {
            L.RegSTR("First curve", new[] {
                ("en-US", "First curve to fillet"), ("ko-KR", "필렛할 첫번째 커브"),
                ("ja-JP", "フィレットする 1 本目のカーブ"), ("zh-CN", "要倒圆角的第一条曲线"),
                ("zh-TW", "要倒圓角的第一條曲線"),
                ("fr-FR", "Première courbe à raccorder"), ("de-DE", "Erste Kurve zum Verrunden"),
                ("it-IT", "Prima curva da raccordare"), ("es-ES", "Primera curva que empalmar"),
                ("cs-CZ", "První křivka k zaoblení"), ("pl-PL", "Pierwsza krzywa do zaokrąglenia"),
                ("pt-PT", "Primeira curva a arredondar"), ("pt-BR", "Primeira curva a arredondar"),
                ("ru-RU", "Первая кривая для скругления")
            });

            L.RegSTR("Second curve", new[] {
                ("en-US", "Second curve to fillet"), ("ko-KR", "필렛할 두번째 커브"),
                ("ja-JP", "フィレットする 2 本目のカーブ"), ("zh-CN", "要倒圆角的第二条曲线"),
                ("zh-TW", "要倒圓角的第二條曲線"),
                ("fr-FR", "Deuxième courbe à raccorder"), ("de-DE", "Zweite Kurve zum Verrunden"),
                ("it-IT", "Seconda curva da raccordare"), ("es-ES", "Segunda curva que empalmar"),
                ("cs-CZ", "Druhá křivka k zaoblení"), ("pl-PL", "Druga krzywa do zaokrąglenia"),
                ("pt-PT", "Segunda curva a arredondar"), ("pt-BR", "Segunda curva a arredondar"),
                ("ru-RU", "Вторая кривая для скругления")
            });

            L.RegSTR("No fillet", new[] {
                ("en-US", "Could not fillet there. Try a smaller radius."),
                ("ko-KR", "그 자리에는 필렛을 만들 수 없습니다. 반지름을 줄여 보세요."),
                ("ja-JP", "そこにはフィレットを作成できません。半径を小さくしてください。"),
                ("zh-CN", "无法在此处倒圆角。请尝试较小的半径。"),
                ("zh-TW", "無法在此處倒圓角。請嘗試較小的半徑。"),
                ("fr-FR", "Impossible de raccorder à cet endroit. Essayez un rayon plus petit."),
                ("de-DE", "Dort kann keine Verrundung erstellt werden. Kleineren Radius versuchen."),
                ("it-IT", "Impossibile creare il raccordo in quel punto. Prova un raggio più piccolo."),
                ("es-ES", "No se pudo empalmar ahí. Pruebe con un radio menor."),
                ("cs-CZ", "Zde nelze vytvořit zaoblení. Zkuste menší poloměr."),
                ("pl-PL", "Nie można tam utworzyć zaokrąglenia. Spróbuj mniejszego promienia."),
                ("pt-PT", "Não foi possível arredondar ali. Tente um raio menor."),
                ("pt-BR", "Não foi possível arredondar ali. Tente um raio menor."),
                ("ru-RU", "Здесь скругление создать нельзя. Попробуйте меньший радиус.")
            });

            L.RegSTR("No corner", new[] {
                ("en-US", "No single corner found between the two picks."),
                ("ko-KR", "찍은 두 자리 사이에 꺾인 곳이 하나가 아닙니다."),
                ("ja-JP", "指定した 2 点の間にコーナーが 1 つではありません。"),
                ("zh-CN", "所选两点之间的拐角不是一个。"),
                ("zh-TW", "所選兩點之間的轉角不是一個。"),
                ("fr-FR", "Il n'y a pas exactement un angle entre les deux points désignés."),
                ("de-DE", "Zwischen den beiden gewählten Punkten liegt nicht genau eine Ecke."),
                ("it-IT", "Tra i due punti indicati non c'è un solo angolo."),
                ("es-ES", "No hay exactamente una esquina entre los dos puntos indicados."),
                ("cs-CZ", "Mezi dvěma zvolenými místy není právě jeden roh."),
                ("pl-PL", "Między dwoma wskazanymi punktami nie ma dokładnie jednego narożnika."),
                ("pt-PT", "Não existe exatamente um canto entre os dois pontos indicados."),
                ("pt-BR", "Não existe exatamente um canto entre os dois pontos indicados."),
                ("ru-RU", "Между двумя указанными точками не ровно один угол.")
            });
        }

        #region members

        /// <summary>
        /// Created before the constructor body runs, so RegisterLocalization can register strings
        /// on it.
        /// </summary>
        private readonly Localizer L = Localizer.Create();

        /// <summary>
        /// Transition levels of the older saved "smoothness" setting, by index
        /// </summary>
        private static readonly double[] OLD_STYLE_LAMBDA = { 0.15, 0.22 };

        public FilletSmoothCommand()
        {
            // The last constructed command is the one Instance returns.
            Instance = this;

            RegisterLocalization();
        }

        public static FilletSmoothCommand Instance { get; private set; }
        public override string EnglishName => "FilletSmooth";

        private static string IniPath =>
            Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        #endregion


        #region RunCommand

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            double tol = doc.ModelAbsoluteTolerance;
            string s_ini = IniPath;

            // A radius below twice the model tolerance is refused, so the fillet is never smaller
            // than what the tolerance can tell apart.
            var radius     = new OptionDouble(UTL.GetSetting(s_ini, SECTION, "radius", 1.0),
                                              true, tol * 2);
            // Transition is kept between 0.05 and 1; SavedLambda clamps to the same range so the
            // stored value always fits.
            var transition = new OptionDouble(SavedLambda(s_ini), 0.05, 1.0);

            // the point at which a curve is picked is needed, that is how a
            // closed curve says which corner is meant
            if (!Ask(L.STR("First curve"), radius, transition, out ObjRef refA))
                return Result.Cancel;

            // the first pick stays highlighted while the second is chosen
            doc.Objects.Select(refA.ObjectId);
            // Redraw so the highlight of the first pick shows before the second prompt.
            doc.Views.Redraw();

            // The selection is cleared whether or not the second pick succeeds, so a cancel leaves
            // nothing highlighted.
            bool s_second = Ask(L.STR("Second curve"), radius, transition, out ObjRef refB);
            doc.Objects.UnselectAll();
            if (!s_second)
                return Result.Cancel;

            double f_radius = radius.CurrentValue;
            double f_lambda = transition.CurrentValue;

            // Settings are saved before the fillet is tried, so a failed fillet still remembers
            // the values typed.
            UTL.SaveSetting(s_ini, SECTION, "radius", f_radius);
            UTL.SaveSetting(s_ini, SECTION, "transition", f_lambda);

            // Redraw stays off while curves are added and deleted, so the view updates once at the
            // end.
            doc.Views.RedrawEnabled = false;
            // Both picks on the same object means two corners of one curve are meant, not two
            // curves.
            Result result = refA.ObjectId == refB.ObjectId
                ? Alone(doc, refA, refB, f_radius, f_lambda, tol)   // the same picked twice
                : Pair(doc, refA, refB, f_radius, f_lambda, tol);
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return result;
        }

        /// <summary>
        /// The last run's Transition, or, before that was saved, the level
        /// taken from the older smoothness setting (kept within 0.05..1)
        /// </summary>
        private static double SavedLambda(string s_ini)
        {
            // A negative value marks "not saved yet", since a real transition is never below 0.05.
            double f_lambda = UTL.GetSetting(s_ini, SECTION, "transition", -1.0);
            if (f_lambda < 0)
            {
                int n = UTL.GetSetting(s_ini, SECTION, "smoothness", -1);
                // An index outside the old table, including the -1 for "not saved", falls back to
                // DEFAULT_LAMBDA.
                f_lambda = n >= 0 && n < OLD_STYLE_LAMBDA.Length ? OLD_STYLE_LAMBDA[n]
                                                                 : DEFAULT_LAMBDA;
            }
            // Clamped again because an ini file edited by hand could hold any number.
            return Math.Max(0.05, Math.Min(1.0, f_lambda));
        }

        /// <summary>
        /// Picks one curve, while Radius and Transition can be set as
        /// options; a typed number sets the radius
        /// </summary>
        private bool Ask(string s_prompt, OptionDouble radius, OptionDouble transition, out ObjRef objRef)
        {
            // Set first because an out parameter must be assigned on every return path, including
            // a cancel.
            objRef = null;

            var gx = new GetObject();
            gx.SetCommandPrompt(s_prompt);
            gx.GeometryFilter = ObjectType.Curve;
            gx.SubObjectSelect = false;   // whole curves only
            // The first pick stays selected, and may be picked again to choose a corner of it.
            gx.AlreadySelectedObjectSelect = true;
            gx.DisablePreSelect();
            // A bare number typed at the prompt is taken as a new radius instead of ending the
            // pick.
            gx.AcceptNumber(true, true);

            while (true)
            {
                // The options are rebuilt each round so the prompt shows the values just changed.
                gx.ClearCommandOptions();
                gx.AddOptionDouble("Radius", ref radius);
                gx.AddOptionDouble("Transition", ref transition);

                GetResult rc = gx.Get();

                if (rc == GetResult.Object)
                {
                    objRef = gx.Object(0);
                    return true;
                }
                else if (rc == GetResult.Number)
                    radius.CurrentValue = gx.Number();
                else if (rc != GetResult.Option)
                    break;
            }

            return false;
        }

        /// <summary>
        /// The usual case: two curves, with their corner somewhere between them
        ///
        /// The pick points decide which side the fillet lands on.
        /// </summary>
        private Result Pair(RhinoDoc doc, ObjRef refA, ObjRef refB,
                            double f_radius, double f_lambda, double tol)
        {
            Curve curveA = refA.Curve();
            Curve curveB = refB.Curve();
            if (curveA == null || curveB == null)
                return Result.Failure;

            Point3d centre;
            var pieces = Smooth(curveA, curveB,
                                refA.SelectionPoint(), refB.SelectionPoint(),
                                f_radius, f_lambda, tol, out centre);

            if (pieces == null)
            {
                RhinoApp.WriteLine(L.STR("No fillet"));
                return Result.Nothing;
            }

            // The new pieces take the first curve's attributes, including layer and colour, even
            // where a piece came from the second curve.
            foreach (var piece in pieces)
                doc.Objects.AddCurve(piece, refA.Object().Attributes);

            MarkCentre(doc, centre);

            // Originals are deleted only after the new pieces are added, so a failure above leaves
            // the document as it was.
            doc.Objects.Delete(refA, true);
            doc.Objects.Delete(refB, true);

            return Result.Success;
        }

        /// <summary>
        /// The same curve given twice
        ///
        /// The curve is broken into its segments, and the segments nearest the
        /// two picks are the ones that get filleted. The other segments are
        /// joined back with the result.
        /// </summary>
        private Result Alone(RhinoDoc doc, ObjRef refA, ObjRef refB,
                             double f_radius, double f_lambda, double tol)
        {
            Curve curve = refA.Curve();
            if (curve == null)
                return Result.Failure;

            Point3d clickA = refA.SelectionPoint();
            Point3d clickB = refB.SelectionPoint();
            ObjectAttributes attributes = refA.Object().Attributes;

            // A closed polyline or rectangle splits into its straight segments here; a smooth
            // single-span curve gives fewer than two and cannot have a corner picked.
            Curve[] pieces = curve.DuplicateSegments();
            if (pieces == null || pieces.Length < 2)
            {
                RhinoApp.WriteLine(L.STR("No corner"));
                return Result.Nothing;
            }

            int ia = NearestTo(pieces, clickA);
            int ib = NearestTo(pieces, clickB);
            // Both clicks nearest the same segment, or nearest segments that share no joint,
            // means no single corner lies between them.
            int n_gap = Math.Abs(ia - ib);
            if (ia == ib || (n_gap != 1 && !(curve.IsClosed && n_gap == pieces.Length - 1)))
            {
                RhinoApp.WriteLine(L.STR("No corner"));
                return Result.Nothing;
            }

            Point3d centre;
            var result = Smooth(pieces[ia], pieces[ib], clickA, clickB,
                                f_radius, f_lambda, tol, out centre);
            if (result == null)
            {
                RhinoApp.WriteLine(L.STR("No fillet"));
                return Result.Nothing;
            }

            // the rest of the curve, joined back together with the fillet,
            // stays one curve instead of coming apart into a pile of pieces
            for (int i = 0; i < pieces.Length; i++)
                if (i != ia && i != ib)
                    result.Add(pieces[i]);

            // Joined with a little over twice the tolerance, so ends that the fillet and trim each
            // moved by up to the tolerance still meet.
            Curve[] joined = Curve.JoinCurves(result, tol * 2.1);
            // If joining gives nothing, the loose pieces are added instead, so the result is never
            // lost.
            Curve[] out_pieces = (joined != null && joined.Length > 0) ? joined : result.ToArray();

            foreach (var piece in out_pieces)
                doc.Objects.AddCurve(piece, attributes);

            MarkCentre(doc, centre);

            // Only one object is deleted, since both picks refer to the same curve.
            doc.Objects.Delete(refA, true);

            return Result.Success;
        }

        /// <summary>
        /// Adds a point at the centre of the fillet, if it has one
        /// </summary>
        private static void MarkCentre(RhinoDoc doc, Point3d centre)
        {
            // Smooth leaves the centre Unset when the fillet is not a circular arc, so no point is
            // added then.
            if (centre.IsValid)
                doc.Objects.AddPoint(centre);
        }

        /// <summary>
        /// The index of the piece that comes closest to a point
        /// </summary>
        private static int NearestTo(Curve[] pieces, Point3d at)
        {
            int best = 0;
            double dis_best = double.MaxValue;

            for (int i = 0; i < pieces.Length; i++)
            {
                // A segment whose closest point cannot be found is skipped; if none is found,
                // index 0 is returned.
                if (!pieces[i].ClosestPoint(at, out double t))
                    continue;

                double d = pieces[i].PointAt(t).DistanceTo(at);
                if (d < dis_best)
                {
                    dis_best = d;
                    best     = i;
                }
            }

            return best;
        }

        /// <summary>
        /// Fillets the corner between the two curves and redraws it, so the
        /// round part and the curves join smoothly
        ///
        /// Returns the two trimmed curves and the new corner, or null when
        /// there is no fillet or the curves are not in one plane.
        /// </summary>
        private static List<Curve> Smooth(Curve curveA, Curve curveB,
                                          Point3d clickA, Point3d clickB,
                                          double f_radius, double f_lambda, double tol,
                                          out Point3d centre)
        {
            centre = Point3d.Unset;

            // The corner is first rounded exactly as the Fillet command does.
            if (!Fillet(curveA, curveB, clickA, clickB, f_radius, tol,
                        out Curve cutA, out Curve cutB, out Curve arc))
                return null;

            // Smoothing is kept to open, flat curves, as FilletSurface does.
            if (cutA.IsClosed || cutB.IsClosed)
                return null;

            // The fillet arc fixes the plane; a degenerate arc with no plane ends the command.
            if (!arc.TryGetPlane(out Plane plane, tol))
                return null;

            // Both trimmed curves must lie in the arc's plane, otherwise flattening to XY would
            // distort them.
            if (!cutA.IsInPlane(plane, tol) || !cutB.IsInPlane(plane, tol))
                return null;

            // The corner is solved on the world XY plane: the curves are
            // moved there from the fillet's plane and back afterwards.
            var to_plane   = Transform.PlaneToPlane(plane, Plane.WorldXY);
            var from_plane = Transform.PlaneToPlane(Plane.WorldXY, plane);

            var a   = cutA.DuplicateCurve();
            var b   = cutB.DuplicateCurve();
            var arc_local = arc.DuplicateCurve();
            a.Transform(to_plane);
            b.Transform(to_plane);
            arc_local.Transform(to_plane);

            // Which end of each curve is at the corner, taken from the
            // flat copies.
            bool reverse_a = NearerStart(a, arc_local);
            // The result of NearerStart is negated for b, so that after reversing a runs into the
            // corner and b runs away from it.
            bool reverse_b = !NearerStart(b, arc_local);   // opposite reading

            // With this orientation a ends at the corner and b starts at it, as SmoothCorner.Solve
            // expects.
            if (reverse_a) a.Reverse();
            if (reverse_b) b.Reverse();

            // Solve returns where the new corner leaves a and meets b, as parameters on these
            // oriented flat copies.
            var nurbs = SmoothCorner.Solve(a, b, arc_local,
                                           f_radius, f_lambda,
                                           out double end_a, out double start_b);
            if (nurbs == null)
                return null;

            // Away from the corner each curve is left exactly as it was, so
            // the command only ever changes the one corner.
            var trim_a = a.Trim(a.Domain.Min, end_a);
            var trim_b = b.Trim(start_b, b.Domain.Max);
            if (trim_a == null || trim_b == null)
                return null;

            // Back to the curves' own orientation and place, which is the
            // inverse of what was done above.
            if (reverse_a) trim_a.Reverse();
            if (reverse_b) trim_b.Reverse();

            trim_a.Transform(from_plane);
            trim_b.Transform(from_plane);
            nurbs.Transform(from_plane);

            // A circular fillet has a centre to mark, nothing otherwise
            if (arc.TryGetArc(out Arc round, tol))
                centre = round.Center;

            return new List<Curve> { trim_a, trim_b, nurbs };
        }

        /// <summary>
        /// Whether a curve's start is the end nearer to its corner
        /// </summary>
        private static bool NearerStart(Curve curve, Curve arc)
        {
            // Each end is measured against both ends of the arc, since the arc's direction is not
            // known.
            double a = Math.Min(curve.PointAtStart.DistanceTo(arc.PointAtStart),
                                curve.PointAtStart.DistanceTo(arc.PointAtEnd));
            double b = Math.Min(curve.PointAtEnd.DistanceTo(arc.PointAtStart),
                                curve.PointAtEnd.DistanceTo(arc.PointAtEnd));
            // Equal distances count as the end being nearer, as with a curve whose ends both touch
            // the arc.
            return a < b;
        }

        /// <summary>
        /// Rounds the corner the same way the Fillet command does
        ///
        /// CreateFilletCurves is called with trimming on and joining off; the
        /// arc comes back last, after the trimmed curves.
        /// </summary>
        private static bool Fillet(Curve a, Curve b, Point3d clickA, Point3d clickB, double f_radius, double tol,
                                   out Curve cutA, out Curve cutB, out Curve arc)
        {
            // Defaults are the uncut curves, kept when the fillet leaves one or both untrimmed.
            cutA = a;
            cutB = b;
            arc  = null;

            var curves = Curve.CreateFilletCurves(
                a, clickA, b, clickB, f_radius,
                false, true, false, tol, RhinoMath.ToRadians(1.0));

            if (curves == null || curves.Length == 0)
                return false;

            // The arc is the last piece; the others are the two curves,
            // trimmed or not.
            arc = curves[curves.Length - 1];
            if (arc == null)
                return false;

            // With three or more pieces the first two are taken as A and B in order; a null falls
            // back to the original.
            if (curves.Length >= 3)             // both trimmed curves and the arc
            {
                cutA = curves[0] ?? a;
                cutB = curves[1] ?? b;
            }
            else if (curves.Length == 2)        // the arc and one trimmed curve
            {
                // With only two pieces it is not known which curve was trimmed, so the piece is
                // matched by lying on curve a.
                if (Belongs(a, curves[0], tol))
                    cutA = curves[0];
                else
                    cutB = curves[0];
            }

            return true;
        }

        /// <summary>
        /// Whether a piece is part of a particular curve, to within the tolerance
        /// </summary>
        private static bool Belongs(Curve curve, Curve piece, double tol)
        {
            if (piece == null)
                return false;

            if (!curve.ClosestPoint(piece.PointAtStart, out double t))
                return false;

            // Both ends of the piece must lie on the curve; checking only the start could match a
            // piece that merely touches it.
            if (curve.PointAt(t).DistanceTo(piece.PointAtStart) > tol)
                return false;

            if (!curve.ClosestPoint(piece.PointAtEnd, out t))
                return false;

            return curve.PointAt(t).DistanceTo(piece.PointAtEnd) <= tol;
        }

        #endregion
    }
}
