/*
 * Rhino command FullRoundCrv: after a license check it collects curves and passes them to
 * FullRound.Apply, with a maker that builds the rounded curve and a callback that writes localized
 * failure messages to the command line. The maker first tries an exact construction for three
 * LineCurves chained end to end. Otherwise it uses FullRound.Prepare's tangent circle and trimmed
 * sides and bridges them with the arc through the three touch points. RegisterShared registers the
 * two message keys FullRound reports, and the smooth command calls it as well.
 */
namespace galvaVex.CurveCommands;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input.Custom;
using System.Collections.Generic;
using galvaVex.Utilities;
using ZensaVan.Localization;
using ZensaVan.Utilities;

public class FullRoundCrvCommand : Command
{
    readonly Localizer L = Localizer.Create();

    /// <summary>
    /// Strings are registered at construction, before RunCommand first looks any of them up.
    /// </summary>
    public FullRoundCrvCommand()
    {
        Instance = this;
        RegisterLocalization();
    }

    public static FullRoundCrvCommand Instance { get; private set; }

    public override string EnglishName => "FullRoundCrv";

    void RegisterLocalization()
    {
        L.RegSTR("Select polylines",
            ("en-US", "Select polylines or 3 curves to make full-round"),
            ("ko-KR", "풀라운드로 그릴 폴리라인이나 곡선 3개를 선택하세요."),
            ("ja-JP", "フルラウンドにするポリライン、または 3 本のカーブを選択"),
            ("zh-CN", "选择要做成全圆角的多段线或 3 条曲线"),
            ("zh-TW", "選取要做成全圓角的多重線或 3 條曲線"),
            ("fr-FR", "Sélectionnez les polylignes ou 3 courbes à arrondir entièrement"),
            ("de-DE", "Polylinien oder 3 Kurven für Vollrundung wählen"),
            ("it-IT", "Seleziona le polilinee o 3 curve da arrotondare completamente"),
            ("es-ES", "Seleccione las polilíneas o 3 curvas que redondear por completo"),
            ("cs-CZ", "Vyberte polyčáry nebo 3 křivky k úplnému zaoblení"),
            ("pl-PL", "Wybierz polilinie lub 3 krzywe do pełnego zaokrąglenia"),
            ("pt-PT", "Selecione as polilinhas ou 3 curvas a arredondar totalmente"),
            ("pt-BR", "Selecione as polilinhas ou 3 curvas a arredondar totalmente"),
            ("ru-RU", "Выберите полилинии или 3 кривые для полного скругления"));

        /// <summary>
        /// The shared keys are used by the smooth version too.
        /// </summary>
        RegisterShared(L);
    }

    /// <summary>
    /// The key strings here must stay equal to FullRound.NEED_3_SEGMENTS and
    /// FullRound.NO_FULL_ROUND. Apply reports those constants and the report callback looks them up
    /// verbatim.
    /// </summary>
    internal static void RegisterShared(Localizer L)
    {
        L.RegSTR("Need 3 segments",
            ("en-US", "Use a polyline with 3 segments, or select 3 curves"),
            ("ko-KR", "3구간 폴리라인이나 곡선 3개를 선택하세요."),
            ("ja-JP", "3 区間のポリライン、または 3 本のカーブを選択してください"),
            ("zh-CN", "请使用含 3 段的多段线，或选择 3 条曲线"),
            ("zh-TW", "請使用含 3 段的多重線，或選取 3 條曲線"),
            ("fr-FR", "Utilisez une polyligne de 3 segments, ou sélectionnez 3 courbes"),
            ("de-DE", "Polylinie mit 3 Segmenten verwenden oder 3 Kurven wählen"),
            ("it-IT", "Usa una polilinea con 3 segmenti oppure seleziona 3 curve"),
            ("es-ES", "Use una polilínea de 3 segmentos o seleccione 3 curvas"),
            ("cs-CZ", "Použijte polyčáru se 3 segmenty nebo vyberte 3 křivky"),
            ("pl-PL", "Użyj polilinii z 3 segmentami lub wybierz 3 krzywe"),
            ("pt-PT", "Utilize uma polilinha com 3 segmentos ou selecione 3 curvas"),
            ("pt-BR", "Utilize uma polilinha com 3 segmentos ou selecione 3 curvas"),
            ("ru-RU", "Используйте полилинию из 3 сегментов или выберите 3 кривые"));

        L.RegSTR("No full round",
            ("en-US", "Could not find a circle touching all three curves."),
            ("ko-KR", "세 곡선에 모두 닿는 원을 찾지 못했습니다."),
            ("ja-JP", "3 本のカーブすべてに接する円が見つかりませんでした。"),
            ("zh-CN", "找不到与三条曲线都相切的圆。"),
            ("zh-TW", "找不到與三條曲線都相切的圓。"),
            ("fr-FR", "Impossible de trouver un cercle tangent aux trois courbes."),
            ("de-DE", "Kein Kreis gefunden, der alle drei Kurven berührt."),
            ("it-IT", "Impossibile trovare un cerchio tangente a tutte e tre le curve."),
            ("es-ES", "No se encontró un círculo tangente a las tres curvas."),
            ("cs-CZ", "Nepodařilo se najít kružnici dotýkající se všech tří křivek."),
            ("pl-PL", "Nie znaleziono okręgu stycznego do wszystkich trzech krzywych."),
            ("pt-PT", "Não foi possível encontrar um círculo tangente às três curvas."),
            ("pt-BR", "Não foi possível encontrar um círculo tangente às três curvas."),
            ("ru-RU", "Не удалось найти окружность, касающуюся всех трёх кривых."));
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        // A failed check cancels before any prompt, leaving the document untouched.
        if (!LicenseValidator.ValidateOrPromptUser())
            return Result.Cancel;

        var go = new GetObject();
        go.SetCommandPrompt(L.STR("Select polylines"));
        go.GeometryFilter = ObjectType.Curve;
        // Asks for at least one curve with no upper limit; any non-success result is returned as
        // is.
        go.GetMultiple(1, 0);
        if (go.CommandResult() != Result.Success)
            return go.CommandResult();

        var tol = doc.ModelAbsoluteTolerance;
        var v_picked = new List<ObjRef>(go.Objects());

        // Redraw is suspended while Apply adds, replaces and deletes objects, then restored and
        // forced once.
        doc.Views.RedrawEnabled = false;
        // The maker always returns NO_FULL_ROUND and an unset point, so this command never adds a
        // marker point; the key is only reported when Make returns null.
        var _r = FullRound.Apply(doc, v_picked,
            (a, middle, b) => (Make(a, middle, b, tol), FullRound.NO_FULL_ROUND, Point3d.Unset),
            key => RhinoApp.WriteLine(L.STR(key)));
        doc.Views.RedrawEnabled = true;
        doc.Views.Redraw();
        return _r;
    }

    /// <summary>
    /// Three straight lines are rounded directly. Anything else uses the arc
    /// through the points where the tangent circle touches the three curves.
    /// </summary>
    static Curve Make(Curve a, Curve middle, Curve b, double tol)
    {
        // If RoundLines returns null (lines not chained head to tail, or a degenerate corner), the
        // general path below still runs.
        if (a is LineCurve && middle is LineCurve && b is LineCurve)
        {
            var v_band = RoundLines(a, middle, b, tol);
            if (v_band != null)
                return v_band;
        }

        // Prepare trims side A to end and side B to start at their touch points, so the arc's ends
        // meet them.
        var v_set = FullRound.Prepare(a, middle, b, tol);
        if (v_set == null)
            return null;

        // Three points on Prepare's circle (checked to within 10 x tol) give an arc on that
        // circle; collinear touches give an invalid arc and no result.
        var arc = new Arc(v_set.TouchA, v_set.TouchMiddle, v_set.TouchB);
        if (!arc.IsValid)
            return null;

        // The 2.1 x tolerance absorbs small gaps at the arc ends; anything but exactly one joined
        // curve counts as failure.
        var v_parts = Curve.JoinCurves(new Curve[]
            {
                v_set.SideA,
                new ArcCurve(arc),
                v_set.SideB
            }, tol * 2.1);
        return v_parts is not { Length: 1 } ? null : v_parts[0];
    }

    /// <summary>
    /// Replaces three joined lines by a line, an arc through the points nearest the
    /// constructed centre, and a line.
    /// Returns null when the three lines are not joined end to end.
    /// </summary>
    static Curve RoundLines(Curve s0, Curve s1, Curve s2, double tol)
    {
        var p0 = s0.PointAtStart;
        var p1 = s0.PointAtEnd;
        var p2 = s1.PointAtEnd;
        var p3 = s2.PointAtEnd;

        // Both corners must meet within tol, so reversed or separated lines return null and Make
        // falls back to Prepare.
        if (p1.DistanceTo(s1.PointAtStart) > tol
          || p2.DistanceTo(s2.PointAtStart) > tol)
            return null;

        // Collinear outer ends and first corner make the plane invalid. p2 is projected into it so
        // both bisectors lie in one plane.
        var plane = new Plane(p0, p1, p3);
        if (!plane.IsValid)
            return null;
        p2 = plane.ClosestPoint(p2);

        // d0 runs from p1 back to p0, d1 from p1 to p2, and d2 from p2 to p3; a zero-length line
        // fails Unitize.
        var d0 = p0 - p1;
        var d1 = p2 - p1;
        var d2 = p3 - p2;
        if (!d0.Unitize() || !d1.Unitize() || !d2.Unitize())
            return null;

        /// <summary>
        /// Centre from the bisectors at both corners, the same construction as the chord centre.
        /// </summary>
        var via1 = new Line(p1, p1 + d0 + d1);
        // At p2 the bisector adds d2 to the unit vector back to p1, which is -d1. Example: p0
        // (0,10), p1 (0,0), p2 (10,0), p3 (10,10). Then via1 runs along (1,1) from the origin and
        // via2 along (-1,1) from (10,0), and they meet at centre (5,5).
        var via2 = new Line(p2, p2 + d2 - d1);
        if (!Intersection.LineLine(via1, via2, out var t_a, out _))
            return null;

        // The centre's closest points on the lines become the touches; in the example these are
        // (0,5), (5,0) and (10,5), giving a radius-5 arc.
        var centre = via1.PointAt(t_a);
        var v = new Curve[] { s0, s1, s2 };
        var v_touch = new Point3d[3];
        for (var i = 0; i < 3; i++)
        {
            if (!v[i].ClosestPoint(centre, out var t))
                return null;
            v_touch[i] = v[i].PointAt(t);
        }

        var arc = new Arc(v_touch[0], v_touch[1], v_touch[2]);
        if (!arc.IsValid)
            return null;

        var v_parts = Curve.JoinCurves(new List<Curve>
        {
            new LineCurve(p0, v_touch[0]),
            new ArcCurve(arc),
            new LineCurve(v_touch[2], p3)
        }, tol);
        // Unlike Make, the first joined piece is returned even when the join yields several.
        return v_parts is not { Length: > 0 } ? null : v_parts[0];
    }
}
