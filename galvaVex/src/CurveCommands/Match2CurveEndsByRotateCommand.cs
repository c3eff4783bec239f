/*
 * Rotates two picked open curves, each about its far end, until their nearest ends meet at one
 * point. RunCommand first counts visible, unlocked curves so it can report when there are none or
 * none open, and then picks exactly two open curves through GetOpenCurve. NearestEnds decides
 * which end of each curve moves and which one stays as the pivot. MeetingPoint intersects two
 * circles, parallel to the construction plane, centred on the pivots and reaching the moving ends.
 * Turn then rotates each curve about its pivot onto the chosen point. Circles around pivots at
 * different heights along the construction-plane normal lie in different planes and do not meet.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan;
using galvaVex.Utilities;

namespace galvaVex.CurveCommands;

public class Match2CurveEndsByRotateCommand : Command
{
    public Match2CurveEndsByRotateCommand()
    {
        Instance = this;
        RegisterLocalization();
    }

    public static Match2CurveEndsByRotateCommand Instance { get; private set; }

    private readonly ZensaVan.Localization.Localizer L =
        ZensaVan.Localization.Localizer.Create();

    private void RegisterLocalization()
    {
        L.RegSTR("No curve", new[] {
            ("en-US", "No curve object in the document."),
            ("ko-KR", "현재 문서에 커브가 없습니다."),
            ("ja-JP", "ドキュメントにカーブオブジェクトがありません。"),
            ("zh-CN", "文档中没有曲线物件。"),
            ("zh-TW", "文件中沒有曲線物件。"),
            ("fr-FR", "Aucune courbe dans le document."),
            ("de-DE", "Kein Kurvenobjekt im Dokument."),
            ("it-IT", "Nessuna curva nel documento."),
            ("es-ES", "No hay ninguna curva en el documento."),
            ("cs-CZ", "V dokumentu není žádná křivka."),
            ("pl-PL", "W dokumencie nie ma krzywych."),
            ("pt-PT", "Nenhuma curva no documento."),
            ("pt-BR", "Nenhuma curva no documento."),
            ("ru-RU", "В документе нет кривых."),
        });
        L.RegSTR("No open curve", new[] {
            ("en-US", "No open curve object in the document."),
            ("ko-KR", "현재 문서에 열린 커브가 없습니다."),
            ("ja-JP", "ドキュメントに開いたカーブオブジェクトがありません。"),
            ("zh-CN", "文档中没有开放曲线物件。"),
            ("zh-TW", "文件中沒有開放曲線物件。"),
            ("fr-FR", "Aucune courbe ouverte dans le document."),
            ("de-DE", "Kein offenes Kurvenobjekt im Dokument."),
            ("it-IT", "Nessuna curva aperta nel documento."),
            ("es-ES", "No hay ninguna curva abierta en el documento."),
            ("cs-CZ", "V dokumentu není žádná otevřená křivka."),
            ("pl-PL", "W dokumencie nie ma otwartych krzywych."),
            ("pt-PT", "Nenhuma curva aberta no documento."),
            ("pt-BR", "Nenhuma curva aberta no documento."),
            ("ru-RU", "В документе нет разомкнутых кривых."),
        });
        L.RegSTR("Select two", new[] {
            ("en-US", "Select two curves to match"),
            ("ko-KR", "끝점을 일시시킬 두 커브를 선택하세요."),
            ("ja-JP", "端点を合わせる 2 本のカーブを選択"),
            ("zh-CN", "选择要对齐端点的两条曲线"),
            ("zh-TW", "選取要對齊端點的兩條曲線"),
            ("fr-FR", "Sélectionnez les deux courbes à faire coïncider"),
            ("de-DE", "Zwei Kurven zum Angleichen wählen"),
            ("it-IT", "Seleziona le due curve da far coincidere"),
            ("es-ES", "Seleccione las dos curvas que hacer coincidir"),
            ("cs-CZ", "Vyberte dvě křivky ke sesazení"),
            ("pl-PL", "Wybierz dwie krzywe do dopasowania"),
            ("pt-PT", "Selecione as duas curvas a fazer coincidir"),
            ("pt-BR", "Selecione as duas curvas a fazer coincidir"),
            ("ru-RU", "Выберите две кривые для совмещения"),
        });
        L.RegSTR("No meeting point", new[] {
            ("en-US", "No intersect point, check 2 curves are in a plane and close enought to meet"),
            ("ko-KR", "두 커브가 회전해서 만날 수 없습니다."),
            ("ja-JP", "交点がありません。2 本のカーブが同一平面上にあり、交わる程度に近いか確認してください"),
            ("zh-CN", "没有交点，请检查两条曲线是否在同一平面内且距离足够近以相交"),
            ("zh-TW", "沒有交點，請檢查兩條曲線是否在同一平面內且距離足夠近以相交"),
            ("fr-FR", "Aucun point d'intersection, vérifiez que les 2 courbes sont dans un même plan et assez proches pour se rencontrer"),
            ("de-DE", "Kein Schnittpunkt, prüfen Sie, ob beide Kurven in einer Ebene liegen und nahe genug für einen Schnitt sind"),
            ("it-IT", "Nessun punto di intersezione, verifica che le 2 curve siano su un piano e abbastanza vicine da incontrarsi"),
            ("es-ES", "Sin punto de intersección, compruebe que las 2 curvas están en un plano y lo bastante cerca para cortarse"),
            ("cs-CZ", "Žádný průsečík, zkontrolujte, zda jsou 2 křivky v jedné rovině a dost blízko, aby se protly"),
            ("pl-PL", "Brak punktu przecięcia, sprawdź, czy 2 krzywe leżą w jednej płaszczyźnie i są dość blisko, by się spotkać"),
            ("pt-PT", "Sem ponto de interseção, verifique se as 2 curvas estão num plano e suficientemente próximas para se encontrarem"),
            ("pt-BR", "Sem ponto de interseção, verifique se as 2 curvas estão num plano e suficientemente próximas para se encontrarem"),
            ("ru-RU", "Нет точки пересечения, проверьте, что 2 кривые лежат в одной плоскости и достаточно близки, чтобы встретиться"),
        });
    }

    public override string EnglishName => "Match2CurveEndsByRotate";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        if (!LicenseValidator.ValidateOrPromptUser())
        {
            return Result.Cancel;
        }
        // Counting first lets the command explain an empty pick before the prompt appears.
        Count(doc, out int n_curve, out int n_open);
        if (n_curve == 0)
        {
            RhinoApp.WriteLine(L.STR("No curve"));
            return Result.Nothing;
        }
        if (n_open == 0)
        {
            RhinoApp.WriteLine(L.STR("No open curve"));
            return Result.Nothing;
        }

        GetOpenCurve go = new GetOpenCurve();
        go.SetCommandPrompt(L.STR("Select two"));
        go.GeometryFilter = ObjectType.Curve;
        // Exactly two curves must be picked.
        go.GetMultiple(2, 2);
        if (go.CommandResult() != Result.Success)
        {
            return go.CommandResult();
        }

        ObjRef ref_a = go.Object(0);
        ObjRef ref_b = go.Object(1);
        Curve a = ref_a.Curve();
        Curve b = ref_b.Curve();
        if (a == null || b == null)
        {
            return Result.Failure;
        }

        // Without an active view the circles lie parallel to world XY.
        Plane cplane = doc.Views.ActiveView == null ? Plane.WorldXY : doc.Views.ActiveView.ActiveViewport.ConstructionPlane();
        NearestEnds(a, b, out Point3d near_a, out Point3d pivot_a, out Point3d near_b, out Point3d pivot_b);
        if (!MeetingPoint(cplane, pivot_a, near_a, pivot_b, near_b, doc.ModelAbsoluteTolerance, out Point3d meeting))
        {
            RhinoApp.WriteLine(L.STR("No meeting point"));
            return Result.Nothing;
        }

        doc.Views.RedrawEnabled = false;
        // Both turns aim at the same meeting point, and each rotates only its own curve about its
        // own pivot.
        Turn(doc, ref_a, pivot_a, near_a, meeting);
        Turn(doc, ref_b, pivot_b, near_b, meeting);
        doc.Views.RedrawEnabled = true;
        doc.Views.Redraw();
        return Result.Success;
    }

    private class GetOpenCurve : GetObject
    {
        /// <summary>
        /// Closed curves are rejected while picking, because a closed curve has no separate far end
        /// to act as a pivot.
        /// </summary>
        public override bool CustomGeometryFilter(RhinoObject obj, GeometryBase geometry, ComponentIndex index)
        {
            return geometry is Curve curve && !curve.IsClosed;
        }
    }

    /// <summary>
    /// Counts only normal objects, leaving out hidden, locked and deleted ones, so n_open is never
    /// larger than n_curves.
    /// </summary>
    private static void Count(RhinoDoc doc, out int n_curves, out int n_open)
    {
        n_curves = 0;
        n_open = 0;
        ObjectEnumeratorSettings settings = new ObjectEnumeratorSettings
        {
            ObjectTypeFilter = ObjectType.Curve,
            NormalObjects = true,
            LockedObjects = false,
            HiddenObjects = false,
            DeletedObjects = false,
        };
        foreach (RhinoObject obj in doc.Objects.GetObjectList(settings))
        {
            if (obj.Geometry is Curve curve)
            {
                n_curves++;
                if (!curve.IsClosed) n_open++;
            }
        }
    }

    /// <summary>
    /// Checks all four end pairings, and the closest pair becomes the moving ends. For a from
    /// (0,0,0) to (10,0,0) and b from (12,1,0) to (20,5,0), the closest pair is a's end and b's
    /// start, 2.24 apart, so near_a=(10,0,0), pivot_a=(0,0,0), near_b=(12,1,0) and
    /// pivot_b=(20,5,0). Because the comparison is strict, a tie keeps the earlier pair.
    /// </summary>
    private static void NearestEnds(Curve a, Curve b, out Point3d nearA, out Point3d pivotA, out Point3d nearB, out Point3d pivotB)
    {
        Point3d[] ends_a = { a.PointAtStart, a.PointAtEnd };
        Point3d[] ends_b = { b.PointAtStart, b.PointAtEnd };
        int idx_a = 0, idx_b = 0;
        double best = double.MaxValue;
        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                double d = ends_a[i].DistanceTo(ends_b[j]);
                if (d < best) { best = d; idx_a = i; idx_b = j; }
            }
        }
        nearA = ends_a[idx_a];
        pivotA = ends_a[1 - idx_a];
        nearB = ends_b[idx_b];
        pivotB = ends_b[1 - idx_b];
    }

    private static bool MeetingPoint(Plane cplane, Point3d pivotA, Point3d nearA, Point3d pivotB, Point3d nearB, double tol, out Point3d meeting)
    {
        meeting = Point3d.Unset;
        double radius_a = pivotA.DistanceTo(nearA);
        double radius_b = pivotB.DistanceTo(nearB);
        // A radius at or below tolerance means the curve's ends nearly coincide, so a circle about
        // its pivot cannot reach a new point.
        if (radius_a <= tol || radius_b <= tol) return false;

        // Both planes are copies of the construction plane moved to the pivots, so the two circles
        // have the same orientation.
        Plane plane_a = cplane;
        plane_a.Origin = pivotA;
        Plane plane_b = cplane;
        plane_b.Origin = pivotB;
        Curve cir_a = new ArcCurve(new Circle(plane_a, radius_a));
        Curve cir_b = new ArcCurve(new Circle(plane_b, radius_b));

        CurveIntersections isects = Intersection.CurveCurve(cir_a, cir_b, tol, tol);
        if (isects == null || isects.Count == 0) return false;

        double best = double.MaxValue;
        foreach (IntersectionEvent ie in isects)
        {
            // Overlap events, as between identical circles, give no single point and are skipped.
            if (!ie.IsPoint) continue;
            // Of the usual two crossings, the one nearest near_a is kept. With pivot_a=(0,0,0),
            // radius 10, pivot_b=(20,0,0) and radius 12, the crossings are (8.9,±4.56); for
            // near_a=(6,8,0) the crossing at +4.56 is 4.5 away and the other is about 12.9 away,
            // so +4.56 is chosen.
            double d = ie.PointA.DistanceTo(nearA);
            if (d >= best) continue;
            best = d;
            meeting = ie.PointA;
        }
        // If every event was an overlap, meeting stays Unset and this returns false.
        return meeting.IsValid;
    }

    private static void Turn(RhinoDoc doc, ObjRef objRef, Point3d pivot, Point3d from, Point3d to)
    {
        Vector3d v_from = from - pivot;
        Vector3d v_to = to - pivot;
        if (!v_from.IsValid || !v_to.IsValid) return;

        // Rotates about the pivot to carry the pivot-to-end direction onto the pivot-to-meeting
        // direction; the radii match, so the end lands on the meeting point within tolerance.
        Transform rot = Transform.Rotation(v_from, v_to, pivot);
        if (!rot.IsValid) return;
        // Passing true replaces the picked object with the rotated one.
        doc.Objects.Transform(objRef, rot, true);
    }
}
