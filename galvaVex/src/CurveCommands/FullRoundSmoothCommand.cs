/*
 * Rhino command FullRoundSmooth: it reads a stored Transition, lets the user change it while
 * picking, saves it, and runs FullRound.Apply with a maker built on SmoothCorner.SolveFullRound.
 * The maker reuses FullRound.Prepare and moves the trimmed sides, middle, circle and middle touch
 * point into world XY. It solves there, trims both sides at the returned parameters, moves the
 * pieces back and joins them. On success it returns the circle centre so Apply adds a point there;
 * a failure returns a message key instead.
 */
namespace galvaVex.CurveCommands;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Collections.Generic;
using System.IO;
using galvaVex.Utilities;
using ZensaVan.Localization;
using ZensaVan.Utilities;

/// <summary>
/// Like FullRoundCrv, but the arc is replaced by a smooth round that blends into both sides.
/// The Transition value controls the blend and is remembered between runs.
/// </summary>
public class FullRoundSmoothCommand : Command
{
    /// <summary>
    /// Section under which "transition" is read from and saved to the file at IniPath.
    /// </summary>
    const string SECTION = "fullroundsmooth";

    readonly Localizer L = Localizer.Create();

    public FullRoundSmoothCommand()
    {
        Instance = this;
        RegisterLocalization();
    }

    void RegisterLocalization()
    {
        L.RegSTR("Select polylines",
            ("en-US", "Select polylines or 3 curves to make smooth full-round"),
            ("ko-KR", "매끄러운 풀라운드로 그릴 폴리라인이나 곡선 3개를 선택하세요."),
            ("ja-JP", "スムーズなフルラウンドにするポリライン、または 3 本のカーブを選択"),
            ("zh-CN", "选择要做成平滑全圆角的多段线或 3 条曲线"),
            ("zh-TW", "選取要做成平滑全圓角的多重線或 3 條曲線"),
            ("fr-FR", "Sélectionnez les polylignes ou 3 courbes à arrondir entièrement en continu"),
            ("de-DE", "Polylinien oder 3 Kurven für glatte Vollrundung wählen"),
            ("it-IT", "Seleziona le polilinee o 3 curve da arrotondare completamente in modo continuo"),
            ("es-ES", "Seleccione las polilíneas o 3 curvas que redondear por completo de forma suave"),
            ("cs-CZ", "Vyberte polyčáry nebo 3 křivky k plynulému úplnému zaoblení"),
            ("pl-PL", "Wybierz polilinie lub 3 krzywe do płynnego pełnego zaokrąglenia"),
            ("pt-PT", "Selecione as polilinhas ou 3 curvas a arredondar totalmente de forma suave"),
            ("pt-BR", "Selecione as polilinhas ou 3 curvas a arredondar totalmente de forma suave"),
            ("ru-RU", "Выберите полилинии или 3 кривые для плавного полного скругления"));

        // Reported when Prepare succeeded but no smooth round could be built or joined.
        L.RegSTR(NoSmooth,
            ("en-US", "Could not make a smooth full-round here. Try a smaller Transition."),
            ("ko-KR", "이 자리에는 매끄러운 풀라운드를 만들 수 없습니다. Transition 을 줄여 보세요."),
            ("ja-JP", "ここにはスムーズなフルラウンドを作成できません。Transition を小さくしてください。"),
            ("zh-CN", "无法在此处生成平滑全圆角。请尝试较小的 Transition。"),
            ("zh-TW", "無法在此處產生平滑全圓角。請嘗試較小的 Transition。"),
            ("fr-FR", "Impossible de créer un arrondi complet continu ici. Essayez un Transition plus petit."),
            ("de-DE", "Hier kann keine glatte Vollrundung erstellt werden. Kleineren Transition-Wert versuchen."),
            ("it-IT", "Impossibile creare qui un arrotondamento completo continuo. Prova un Transition più piccolo."),
            ("es-ES", "No se pudo crear aquí un redondeo completo suave. Pruebe con un Transition menor."),
            ("cs-CZ", "Zde nelze vytvořit plynulé úplné zaoblení. Zkuste menší Transition."),
            ("pl-PL", "Nie można tu utworzyć płynnego pełnego zaokrąglenia. Spróbuj mniejszego Transition."),
            ("pt-PT", "Não foi possível criar aqui um arredondamento total suave. Tente um Transition menor."),
            ("pt-BR", "Não foi possível criar aqui um arredondamento total suave. Tente um Transition menor."),
            ("ru-RU", "Здесь не удалось построить плавное полное скругление. Попробуйте меньший Transition."));

        /// <summary>
        /// The shared keys are registered by FullRoundCrv.
        /// </summary>
        FullRoundCrvCommand.RegisterShared(L);
    }

    public static FullRoundSmoothCommand Instance { get; private set; }

    public override string EnglishName => "FullRoundSmooth";

    /// <summary>
    /// Passed as the default argument when reading the stored Transition.
    /// </summary>
    const double DEFAULT_LAMBDA = 0.15;

    const string NoSmooth = "No smooth round";

    static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        if (!LicenseValidator.ValidateOrPromptUser())
            return Result.Cancel;

        var v_ini = IniPath;
        var preset = UTL.GetSetting(v_ini, SECTION, "transition", DEFAULT_LAMBDA);
        // The stored value is clamped to 0.05..1.0, the option's own bounds; a stored 1.5, for
        // example, starts at 1.0.
        var transition = new OptionDouble(System.Math.Max(0.05, System.Math.Min(1.0, preset)), 0.05, 1.0);

        var go = new GetObject();
        go.SetCommandPrompt(L.STR("Select polylines"));
        go.GeometryFilter = ObjectType.Curve;

        GetResult _r;
        while (true)
        {
            // Options are cleared and re-added each pass so the prompt carries the current
            // Transition.
            go.ClearCommandOptions();
            go.AddOptionDouble("Transition", ref transition);

            _r = go.GetMultiple(1, 0);

            /// <summary>
            /// Option change -> redo the picking with the new value.
            /// </summary>
            if (_r != GetResult.Option)
                break;

            // After an option change, pre-selection is switched off so the repeated prompt asks
            // for a pick again.
            go.EnablePreSelect(false, true);
        }

        // Any result other than picked objects ends as Cancel without saving the Transition.
        if (_r != GetResult.Object)
            return Result.Cancel;

        var tol = doc.ModelAbsoluteTolerance;
        var f_lambda = transition.CurrentValue;
        // Saved only after a successful pick, so the next run starts from the value used here.
        UTL.SaveSetting(v_ini, SECTION, "transition", f_lambda);

        var v_picked = new List<ObjRef>(go.Objects());

        doc.Views.RedrawEnabled = false;
        // Unlike FullRoundCrv, the maker's own key and point pass through, so Apply can report
        // NoSmooth and mark the centre.
        var v_result = FullRound.Apply(doc, v_picked,
            (a, middle, b) => Make(a, middle, b, f_lambda, tol),
            key => RhinoApp.WriteLine(L.STR(key)));
        doc.Views.RedrawEnabled = true;
        doc.Views.Redraw();
        return v_result;
    }

    /// <summary>
    /// Returns the round, or the key that says why there is none.
    /// The circle's centre is handed back too, to be marked with a point.
    /// </summary>
    static (Curve round, string key, Point3d textPoint) Make(Curve a, Curve middle, Curve b
        , double f_lambda, double tol)
    {
        /// <summary>
        /// The same corner and the same trim as FullRoundCrv.
        /// </summary>
        var v_set = FullRound.Prepare(a, middle, b, tol);
        // No tangent circle gets the shared message rather than NoSmooth.
        if (v_set == null)
            return (null, FullRound.NO_FULL_ROUND, Point3d.Unset);

        /// <summary>
        /// Build in the world XY plane, then bring everything back.
        /// </summary>
        var plane = v_set.Round.Plane;
        // Prepare already rejected curves not in the circle's plane, so mapping that plane to
        // world XY flattens all three.
        var toWorld = Transform.PlaneToPlane(plane, Plane.WorldXY);
        var toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);

        // Duplicates are moved so the Setup's curves stay in place.
        var s = v_set.SideA.DuplicateCurve();
        var k = v_set.SideB.DuplicateCurve();
        var m = v_set.Middle.DuplicateCurve();
        s.Transform(toWorld);
        k.Transform(toWorld);
        m.Transform(toWorld);

        // Circle and Point3d are structs, so c0 and textPoint are moved copies, and v_set.Round
        // keeps its model-space centre.
        var c0 = v_set.Round;
        c0.Transform(toWorld);
        var textPoint = v_set.TouchMiddle;
        textPoint.Transform(toWorld);

        var round = SmoothCorner.SolveFullRound(s, m, k, c0, textPoint
            , f_lambda, out var tA, out var tB);

        /// <summary>
        /// The touch point is the seam: without trimming there the corner is a doubled line.
        /// </summary>
        Curve trimA = round == null ? null : s.Trim(s.Domain.Min, tA);
        // Side A keeps its start up to tA, and side B keeps everything from tB, matching Prepare's
        // orientation. A null round skips both trims and yields NoSmooth.
        Curve trimB = round == null ? null : k.Trim(tB, k.Domain.Max);
        if (trimA == null || trimB == null)
            return (null, NoSmooth, Point3d.Unset);

        /// <summary>
        /// Back into the corner's own plane.
        /// </summary>
        trimA.Transform(toPlane);
        // All three pieces return to the corner's plane before joining.
        trimB.Transform(toPlane);
        round.Transform(toPlane);

        var parts = Curve.JoinCurves(new Curve[] { trimA, round, trimB }, tol * 2.1);
        // More than one piece means the round did not meet both trimmed sides.
        if (parts is not { Length: 1 })
            return (null, NoSmooth, Point3d.Unset);

        // The key is null on success; the centre comes from the unmoved v_set.Round.
        return (parts[0], null, v_set.Round.Center);
    }
}
