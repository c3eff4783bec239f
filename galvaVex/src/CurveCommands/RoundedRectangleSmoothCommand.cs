/*
 * Builds a closed planar curve with smoothed round ends from three picked points and adds it to
 * the document, along with two marker points at the end-circle centres. RunCommand collects the
 * Transition value and the points interactively and saves Transition to an ini file. It then hands
 * everything to Make, which works in a local frame centred between the first two points. Make
 * solves one end with SmoothCorner, turns a copy by a half-turn to form the other end, and joins
 * the pieces. A null from Make means the picks cannot form the shape, and the command prints a
 * message instead of adding anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using galvaVex.Utilities;

namespace galvaVex.CurveCommands
{
    public class RoundedRectangleSmoothCommand : Command
    {
        /// <summary>
        /// Ini section that holds the stored "transition" key, read and written in RunCommand.
        /// </summary>
        private const string SECTION = "roundedrectsmooth";
        /// <summary>
        /// Transition used when the ini has no stored value; it is clamped like any stored value.
        /// </summary>
        private const double DEFAULT_LAMBDA = 0.15;
        /// <summary>
        /// Key and value written as a user string on every curve this command adds.
        /// </summary>
        private const string USER_KEY = "galvaVex_Type";
        private const string USER_VALUE = "RoundedRectSmooth";

        /// <summary>
        /// Translations are keyed by their English text, so the keys passed to L.STR in RunCommand
        /// must match these exactly.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("First point", new (string, string)[] {
                ("en-US", "First point"),
                ("ko-KR", "기준점 1"),
                ("ja-JP", "1点目"),
                ("zh-CN", "第一点"),
                ("zh-TW", "第一點"),
                ("fr-FR", "Premier point"),
                ("de-DE", "Erster Punkt"),
                ("it-IT", "Primo punto"),
                ("es-ES", "Primer punto"),
                ("cs-CZ", "První bod"),
                ("pl-PL", "Pierwszy punkt"),
                ("pt-PT", "Primeiro ponto"),
                ("pt-BR", "Primeiro ponto"),
                ("ru-RU", "Первая точка")
            });

            L.RegSTR("Second point", new (string, string)[] {
                ("en-US", "Second point"),
                ("ko-KR", "기준점 2"),
                ("ja-JP", "2点目"),
                ("zh-CN", "第二点"),
                ("zh-TW", "第二點"),
                ("fr-FR", "Deuxième point"),
                ("de-DE", "Zweiter Punkt"),
                ("it-IT", "Secondo punto"),
                ("es-ES", "Segundo punto"),
                ("cs-CZ", "Druhý bod"),
                ("pl-PL", "Drugi punkt"),
                ("pt-PT", "Segundo ponto"),
                ("pt-BR", "Segundo ponto"),
                ("ru-RU", "Вторая точка")
            });

            L.RegSTR("Third point", new (string, string)[] {
                ("en-US", "Third point"),
                ("ko-KR", "기준점 3"),
                ("ja-JP", "3点目"),
                ("zh-CN", "第三点"),
                ("zh-TW", "第三點"),
                ("fr-FR", "Troisième point"),
                ("de-DE", "Dritter Punkt"),
                ("it-IT", "Terzo punto"),
                ("es-ES", "Tercer punto"),
                ("cs-CZ", "Třetí bod"),
                ("pl-PL", "Trzeci punkt"),
                ("pt-PT", "Terceiro ponto"),
                ("pt-BR", "Terceiro ponto"),
                ("ru-RU", "Третья точка")
            });

            // Printed when Make returns null, i.e. the picks cannot yield a smooth shape.
            L.RegSTR("No smooth ends", new (string, string)[] {
                ("en-US", "Could not make smooth ends here. Try a smaller Transition or a narrower width."),
                ("ko-KR", "이 크기로는 매끄러운 끝을 만들 수 없습니다. Transition 이나 폭을 줄여 보세요."),
                ("ja-JP", "この大きさでは滑らかな端を作成できません。Transition または幅を小さくしてください。"),
                ("zh-CN", "此尺寸无法生成平滑端部。请减小 Transition 或宽度。"),
                ("zh-TW", "此尺寸無法產生平滑端部。請減小 Transition 或寬度。"),
                ("fr-FR", "Impossible de créer des extrémités continues ici. Réduisez Transition ou la largeur."),
                ("de-DE", "Hier können keine glatten Enden erstellt werden. Transition oder Breite verringern."),
                ("it-IT", "Impossibile creare estremità continue qui. Riduci Transition o la larghezza."),
                ("es-ES", "No se pudieron crear extremos suaves aquí. Reduzca Transition o el ancho."),
                ("cs-CZ", "Zde nelze vytvořit plynulé konce. Zmenšete Transition nebo šířku."),
                ("pl-PL", "Nie można tu utworzyć płynnych końców. Zmniejsz Transition lub szerokość."),
                ("pt-PT", "Não foi possível criar extremidades suaves aqui. Reduza o Transition ou a largura."),
                ("pt-BR", "Não foi possível criar extremidades suaves aqui. Reduza o Transition ou a largura."),
                ("ru-RU", "Здесь не удалось построить плавные концы. Уменьшите Transition или ширину.")
            });
        }

        /// <summary>
        /// Field initializers run before the constructor body, so L already exists when the
        /// constructor calls RegisterLocalization.
        /// </summary>
        private readonly Localizer L = Localizer.Create();

        public RoundedRectangleSmoothCommand()
        {
            // Instance refers to the most recently constructed command.
            Instance = this;
            RegisterLocalization();
        }

        public static RoundedRectangleSmoothCommand Instance { get; private set; }

        public override string EnglishName => "RoundedRectangleSmooth";

        private static string IniPath
            => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            string iniPath = IniPath;
            double stored = UTL.GetSetting(iniPath, SECTION, "transition", DEFAULT_LAMBDA);
            // Clamps the stored value into the option's own range, so 1.4 becomes 1.0 and 0.01
            // becomes 0.05.
            var lambda = new OptionDouble(Math.Max(0.05, Math.Min(1.0, stored)), 0.05, 1.0);

            var gp1 = new GetPoint();
            gp1.SetCommandPrompt(L.STR("First point"));
            GetResult res;
            // Choosing the Transition option returns GetResult.Option and asks again. Options are
            // cleared and re-added on each pass so they are not listed twice, and the loop ends on
            // a point or a cancel.
            do
            {
                gp1.ClearCommandOptions();
                gp1.AddOptionDouble("Transition", ref lambda);
                res = gp1.Get();
            }
            while (res == GetResult.Option);

            if (res != GetResult.Point)
                return Result.Cancel;

            var p1 = gp1.Point();

            var gp2 = new GetPoint();
            gp2.SetCommandPrompt(L.STR("Second point"));
            gp2.SetBasePoint(p1, false);
            gp2.DrawLineFromPoint(p1, true);
            if (gp2.Get() != GetResult.Point)
                return Result.Cancel;

            var p2 = gp2.Point();

            // Falls back to WorldXY when there is no active view. Make uses this plane's Z axis to
            // pick the side direction.
            var plane = doc.Views.ActiveView == null
                ? Plane.WorldXY
                : doc.Views.ActiveView.ActiveViewport.ConstructionPlane();

            var direction = new RoundedRectangleCommand.WidthGetter(p1, p2, plane);
            direction.SetCommandPrompt(L.STR("Third point"));
            // Keeps p3 on the line through p2 and p1, which Make relies on for its check that h
            // plus width equals length.
            direction.Constrain(new Line(p2, p1));
            if (direction.Get() != GetResult.Point)
                return Result.Cancel;

            var p3 = direction.Point();

            // Saved only after all three picks succeed, so cancelling earlier keeps the previously
            // stored Transition.
            double f_lambda = lambda.CurrentValue;
            UTL.SaveSetting(iniPath, SECTION, "transition", f_lambda);

            double tol = doc.ModelAbsoluteTolerance;
            Curve c = Make(p1, p2, p3, plane, f_lambda, tol, out Point3d head, out Point3d tail);
            if (c == null)
            {
                RhinoApp.WriteLine(L.STR("No smooth ends"));
                return Result.Nothing;
            }

            c.SetUserString(USER_KEY, USER_VALUE);
            // Marker points are added only once the curve has been added.
            if (doc.Objects.AddCurve(c) == Guid.Empty)
                return Result.Failure;

            doc.Objects.AddPoint(head);
            doc.Objects.AddPoint(tail);
            doc.Views.Redraw();
            return Result.Success;
        }

        private static Curve Make(
            Point3d p1,
            Point3d p2,
            Point3d p3,
            Plane cplane,
            double f_lambda,
            double tol,
            out Point3d headCentre,
            out Point3d tailCentre)
        {
            // Both outs are set to Unset so they are defined on every null return.
            headCentre = tailCentre = Point3d.Unset;

            var xa = p2 - p1;
            // Half of the p1–p2 distance. Unitize fails for a zero vector, so identical p1 and p2
            // return null.
            double length = xa.Length / 2.0;
            if (!xa.Unitize())
                return null;

            double width = p2.DistanceTo(p3) / 2.0;
            var xb = (p1 + p2) / 2.0;
            // Signed distance along xa from xb to the midpoint of p2 and p3. For p1=(0,0),
            // p2=(10,0), p3=(6,0): length=5, width=2, xb=(5,0), midpoint (8,0), so h=3 and
            // h+width=5=length.
            double h = ((p2 + p3) / 2.0 - xb) * xa;
            // Rejects a p3 that leaves no positive width or head offset, or that does not satisfy
            // h+width=length within tolerance.
            if (!(width > tol && h > tol) || Math.Abs(h + width - length) > tol)
                return null;

            // Local x runs from p1 to p2 and local y is cplane Z × xa. The plane is invalid when
            // xa is parallel to cplane Z, since the cross product is then zero.
            var xy = new Plane(xb, xa, Vector3d.CrossProduct(cplane.ZAxis, xa));
            if (!xy.IsValid)
                return null;

            var xform = Transform.PlaneToPlane(Plane.WorldXY, xy);
            // Sides lie at y=±width from x=0 to x=h. lx0 is the vertical end line at x=length,
            // reaching past both sides to ±2·width.
            var ly0 = new LineCurve(new Point3d(0.0, -width, 0.0),
                new Point3d(h, -width, 0.0));
            Curve ly1 = new LineCurve(new Point3d(h, width, 0.0),
                new Point3d(0.0, width, 0.0));
            Curve lx0 = new LineCurve(new Point3d(length, -2.0 * width, 0.0),
                new Point3d(length, 2.0 * width, 0.0));
            // Circle of radius width centred at (h,0). It touches ly0 and ly1 at (h,±width) and,
            // because h+width=length, touches lx0 at (length,0).
            var arc = new Circle(new Plane(new Point3d(h, 0.0, 0.0), Vector3d.ZAxis), width);

            // The tangency point on lx0 is passed along with Transition. Both extra outputs are
            // discarded.
            var smooth = SmoothCorner.SolveFullRound(
                ly0, lx0, ly1, arc, new Point3d(length, 0.0, 0.0), f_lambda,
                out _, out _);
            if (smooth == null)
                return null;

            Curve other = smooth.DuplicateCurve();
            // A half-turn about the local origin maps the end at +x to the other end around (-h,0)
            // and swaps the sides.
            other.Rotate(Math.PI, Vector3d.ZAxis, Point3d.Origin);

            var joined = new List<Curve> { smooth, other };
            Point3d aEnd = smooth.PointAtEnd;
            Point3d bStart = other.PointAtStart;
            Point3d bEnd = other.PointAtEnd;
            Point3d aStart = smooth.PointAtStart;
            // Straight bridges are added only where the two ends are more than tol apart.
            if (aEnd.DistanceTo(bStart) > tol)
                joined.Add(new LineCurve(aEnd, bStart));
            if (bEnd.DistanceTo(aStart) > tol)
                joined.Add(new LineCurve(bEnd, aStart));

            // Joins with slightly over twice the tolerance. Any result other than exactly one
            // curve returns null.
            var closed = Curve.JoinCurves(joined, tol * 2.1, false);
            if (closed == null || closed.Length != 1)
                return null;

            Curve curve = closed[0];
            // Geometry was built in local coordinates and is mapped to the picked frame here.
            curve.Transform(xform);

            // Head is the circle centre on the p2 side and tail the mirrored centre on the p1
            // side, both mapped to world.
            headCentre = new Point3d(h, 0.0, 0.0);
            headCentre.Transform(xform);
            tailCentre = new Point3d(-h, 0.0, 0.0);
            tailCentre.Transform(xform);
            return curve;
        }
    }
}
