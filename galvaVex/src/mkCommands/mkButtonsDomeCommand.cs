/*
 * Turns closed planar curves into domed buttons set into one or more selected bodies. The user
 * picks the curves and the bodies, then sets move, height and offset values and the button
 * direction while arrows preview that direction. For every body and curve pair, the curve's
 * centroid is projected onto a working copy of the body. Guide curves, built in one of three ways
 * by curve shape (rounded rectangle, circle or ellipse, anything else), are fed to Rhino's Patch
 * command through a script, and the resulting surface is trimmed by an extrusion of the curve. A
 * pocket from the offset curve is subtracted from the body copy, the trimmed dome is added, and
 * the copy replaces the original body. The option values persist in the plug-in settings between
 * runs.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;
using ZensaVan.Localization;
using galvaVex.Utilities;


namespace galvaVex.mkCommands
{
    /// <summary>
    /// mkButtonsDomeCommand에 대한 요약 설명입니다.
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class mkButtonsDomeCommand : Command
    {
        /// <summary>
        /// Every text that RunCommand looks up through L.STR is first registered here under the
        /// same English key, so renaming a key in one place and not the other breaks that lookup.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("Select closed button curves", ("en-US", "Select closed button curves"), ("ko-KR", "버튼을 생성할 닫힌 커브들을 선택하세요"), ("ja-JP", "ボタンにする閉じたカーブを選択"), ("zh-CN", "选择用于按钮的封闭曲线"), ("zh-TW", "選擇用於按鈕的封閉曲線"), ("fr-FR", "Sélectionnez les courbes fermées du bouton"), ("de-DE", "Geschlossene Kurven für Knöpfe wählen"), ("it-IT", "Seleziona le curve chiuse del pulsante"), ("es-ES", "Seleccione las curvas cerradas del botón"), ("cs-CZ", "Vyberte uzavřené křivky tlačítka"), ("pl-PL", "Wybierz zamknięte krzywe przycisku"), ("pt-PT", "Selecione as curvas fechadas do botão"), ("pt-BR", "Selecione as curvas fechadas do botão"), ("ru-RU", "Выберите замкнутые кривые кнопки"));
            L.RegSTR("Selected curves are not closed", ("en-US", "Selected curves are not closed"), ("ko-KR", "선택한 커브가 폐곡선이 아닙니다"), ("ja-JP", "選択したカーブは閉じていません"), ("zh-CN", "所选曲线不是封闭的"), ("zh-TW", "所選曲線不是封閉的"), ("fr-FR", "Les courbes sélectionnées ne sont pas fermées"), ("de-DE", "Die gewählten Kurven sind nicht geschlossen"), ("it-IT", "Le curve selezionate non sono chiuse"), ("es-ES", "Las curvas seleccionadas no están cerradas"), ("cs-CZ", "Vybrané křivky nejsou uzavřené"), ("pl-PL", "Wybrane krzywe nie są zamknięte"), ("pt-PT", "As curvas selecionadas não estão fechadas"), ("pt-BR", "As curvas selecionadas não estão fechadas"), ("ru-RU", "Выбранные кривые не замкнуты"));
            L.RegSTR("Select body surfaces or polysurfaces", ("en-US", "Select body surfaces or polysurfaces"), ("ko-KR", "바디 서피스나 폴리서피스를 선택하세요"), ("ja-JP", "ボディのサーフェスまたはポリサーフェスを選択"), ("zh-CN", "选择主体曲面或多重曲面"), ("zh-TW", "選擇主體曲面或多重曲面"), ("fr-FR", "Sélectionnez les surfaces ou polysurfaces du corps"), ("de-DE", "Körperflächen oder Polyflächen wählen"), ("it-IT", "Seleziona le superfici o polisuperfici del corpo"), ("es-ES", "Seleccione las superficies o polisuperficies del cuerpo"), ("cs-CZ", "Vyberte plochy nebo sdružené plochy těla"), ("pl-PL", "Wybierz powierzchnie lub polipowierzchnie korpusu"), ("pt-PT", "Selecione as superfícies ou polissuperfícies do corpo"), ("pt-BR", "Selecione as superfícies ou polissuperfícies do corpo"), ("ru-RU", "Выберите поверхности или полиповерхности тела"));
            L.RegSTR("Button options", ("en-US", "Button options"), ("ko-KR", "버튼 옵션"), ("ja-JP", "ボタンオプション"), ("zh-CN", "按钮选项"), ("zh-TW", "按鈕選項"), ("fr-FR", "Options du bouton"), ("de-DE", "Knopfoptionen"), ("it-IT", "Opzioni pulsante"), ("es-ES", "Opciones del botón"), ("cs-CZ", "Možnosti tlačítka"), ("pl-PL", "Opcje przycisku"), ("pt-PT", "Opções do botão"), ("pt-BR", "Opções do botão"), ("ru-RU", "Параметры кнопки"));
            L.RegSTR("Base point for direction", ("en-US", "Base point for direction"), ("ko-KR", "방향 설정을 위한 기준점"), ("ja-JP", "方向の基点"), ("zh-CN", "方向基点"), ("zh-TW", "方向基點"), ("fr-FR", "Point de base pour la direction"), ("de-DE", "Basispunkt für die Richtung"), ("it-IT", "Punto base per la direzione"), ("es-ES", "Punto base para la dirección"), ("cs-CZ", "Základní bod pro směr"), ("pl-PL", "Punkt bazowy kierunku"), ("pt-PT", "Ponto base para a direção"), ("pt-BR", "Ponto base para a direção"), ("ru-RU", "Базовая точка направления"));
            L.RegSTR("Second direction point", ("en-US", "Second direction point"), ("ko-KR", "방향 설정 두 번째 점"), ("ja-JP", "方向の2点目"), ("zh-CN", "方向第二点"), ("zh-TW", "方向第二點"), ("fr-FR", "Deuxième point de direction"), ("de-DE", "Zweiter Richtungspunkt"), ("it-IT", "Secondo punto di direzione"), ("es-ES", "Segundo punto de dirección"), ("cs-CZ", "Druhý bod směru"), ("pl-PL", "Drugi punkt kierunku"), ("pt-PT", "Segundo ponto de direção"), ("pt-BR", "Segundo ponto de direção"), ("ru-RU", "Вторая точка направления"));
            L.RegSTR("This curve is not suitable for dome button", ("en-US", "This curve is not suitable for dome button"), ("ko-KR", "이 커브는 돔 버튼을 생성하기에 적절하지 않습니다"), ("ja-JP", "このカーブはドームボタンに適していません"), ("zh-CN", "此曲线不适合用于圆顶按钮"), ("zh-TW", "此曲線不適合用於圓頂按鈕"), ("fr-FR", "Cette courbe ne convient pas pour un bouton bombé"), ("de-DE", "Diese Kurve ist für einen Kuppelknopf nicht geeignet"), ("it-IT", "Questa curva non è adatta per un pulsante a cupola"), ("es-ES", "Esta curva no es adecuada para un botón abombado"), ("cs-CZ", "Tato křivka není vhodná pro klenuté tlačítko"), ("pl-PL", "Ta krzywa nie nadaje się do przycisku kopułkowego"), ("pt-PT", "Esta curva não é adequada para um botão abaulado"), ("pt-BR", "Esta curva não é adequada para um botão abaulado"), ("ru-RU", "Эта кривая не подходит для выпуклой кнопки"));
            L.RegSTR("Please use more lower height for dome button.", ("en-US", "Please use more lower height for dome button."), ("ko-KR", "돔 버튼의 높이를 좀 더 낮춰서 생성하세요."), ("ja-JP", "ドームボタンの高さをもっと低くしてください。"), ("zh-CN", "请为圆顶按钮使用更低的高度。"), ("zh-TW", "請為圓頂按鈕使用更低的高度。"), ("fr-FR", "Utilisez une hauteur plus faible pour le bouton bombé."), ("de-DE", "Bitte eine geringere Höhe für den Kuppelknopf verwenden."), ("it-IT", "Usa un'altezza inferiore per il pulsante a cupola."), ("es-ES", "Use una altura menor para el botón abombado."), ("cs-CZ", "Pro klenuté tlačítko použijte menší výšku."), ("pl-PL", "Użyj mniejszej wysokości dla przycisku kopułkowego."), ("pt-PT", "Use uma altura menor para o botão abaulado."), ("pt-BR", "Use uma altura menor para o botão abaulado."), ("ru-RU", "Используйте меньшую высоту для выпуклой кнопки."));
            // The {0} placeholder is filled with the skipped pair count when the command reports
            // skipped curves at its end.
            L.RegSTR("{0} curves were skipped.", ("en-US", "{0} curves were skipped."), ("ko-KR", "{0}개의 커브를 제외되었습니다."), ("ja-JP", "{0} 本のカーブをスキップしました。"), ("zh-CN", "已跳过 {0} 条曲线。"), ("zh-TW", "已略過 {0} 條曲線。"), ("fr-FR", "{0} courbes ont été ignorées."), ("de-DE", "{0} Kurven wurden übersprungen."), ("it-IT", "{0} curve sono state saltate."), ("es-ES", "Se omitieron {0} curvas."), ("cs-CZ", "Přeskočeno křivek: {0}."), ("pl-PL", "Pominięto krzywych: {0}."), ("pt-PT", "{0} curvas foram ignoradas."), ("pt-BR", "{0} curvas foram ignoradas."), ("ru-RU", "Пропущено кривых: {0}."));
        }
        /// <summary>
        /// Field initializers run before the constructor body, so L already exists when the
        /// constructor calls RegisterLocalization.
        /// </summary>
        readonly Localizer L = Localizer.Create();
		
		public mkButtonsDomeCommand()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
            // Runs once per command instance, before RunCommand can call L.STR.
            RegisterLocalization();
        }


        ///<summary>The only instance of this command.</summary>
        public static mkButtonsDomeCommand Instance
        {
            get; private set;
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "mkButtonsDome";

        /// <summary>
        /// Runs in a fixed order: license check, curve pick, body pick, direction and option loop,
        /// saving settings, and then building geometry with redraw turned off. The two local
        /// functions at the end capture doc and its absolute tolerance.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
			// 라이선스 검증
            if (!galvaVex.Utilities.LicenseValidator.ValidateOrPromptUser())
            {
                // A failed license check ends the command before any prompt is shown or any
                // setting is read.
                return Result.Cancel;
            }

            // Prompts
            string sPromptClosedCurves = L.STR("Select closed button curves");
            string sPromptOpenCurvePick = L.STR("Selected curves are not closed");
            string sPromptTarget = L.STR("Select body surfaces or polysurfaces");
            string sOptionsTitle = L.STR("Button options");
            string sPromptDirectionBase = L.STR("Base point for direction");
            string sPromptDirectionSecond = L.STR("Second direction point");
            string sErrNotSuit = L.STR("This curve is not suitable for dome button");

            // 이전 설정 로드
            double dMove = galvaVex_Plugin.Instance.Settings.GetDouble("mkButtonDome_move", 0.0);
            // If nothing is stored yet, the defaults are a move of 0.0, a height of 0.5 and an
            // offset of 0.2. The loaded values are only the starting values for the option prompt.
            double dHeight = galvaVex_Plugin.Instance.Settings.GetDouble("mkButtonDome_height", 0.5);
            double dOffset = galvaVex_Plugin.Instance.Settings.GetDouble("mkButtonDome_offset", 0.2);

            GetObject goPickClosedCurves = new GetObject();
            goPickClosedCurves.SetCommandPrompt(sPromptClosedCurves);
            goPickClosedCurves.GeometryFilter = ObjectType.Curve;
            // Requires at least one curve and sets no upper limit (0 means unlimited).
            goPickClosedCurves.GetMultiple(1, 0);
            if (goPickClosedCurves.CommandResult() != Result.Success)
            {
                return goPickClosedCurves.CommandResult();
            }

            List<Curve> closedCurves = new List<Curve>();
            // Filter: keep only closed curves
            foreach (var objRef in goPickClosedCurves.Objects())
            {
                var crv = objRef.Curve();
                // Null or open curves are dropped, with one message for each, and the remaining
                // closed curves are still used.
                if (crv != null && crv.IsClosed)
                {
                    closedCurves.Add(crv);
                }
                else
                {
                    RhinoApp.WriteLine(sPromptOpenCurvePick);
                }
            }

            // If every picked curve was open, the command cancels before asking for bodies.
            if (closedCurves.Count == 0)
                return Result.Cancel;

            GetObject goPickTarget = new GetObject();
            goPickTarget.SetCommandPrompt(sPromptTarget);
            // SubD objects can be picked. EnsureBrep later turns each pick into a Brep, and a pick
            // it cannot convert gives null and is passed over.
            goPickTarget.GeometryFilter = ObjectType.Surface | ObjectType.PolysrfFilter | ObjectType.SubD;

            // The picked bodies are only read after the option loop ends, in the body loop.
            goPickTarget.GetMultiple(1, 0);
            if (goPickTarget.CommandResult() != Result.Success)
            {
                return goPickTarget.CommandResult();
            }

            Plane p;
            // Only the first curve's plane sets the initial arrow direction, its Z axis. The
            // planes of the other curves are not consulted here.
            closedCurves[0].TryGetPlane(out p);
            // 기준 방향 (첫 번째 커브의 수직 방향)
            Vector3d direction = p.ZAxis;
            // pointList supplies the start points of the preview arrows, one arrow per point.
            GadgetUtilities.GetCurvesCenterPoint(closedCurves, out Point3d centroid, out List<Point3d> pointList);

            // 방향 시각화
            double dirLength = closedCurves.Sum(c => c.GetLength()) / closedCurves.Count / 3;
            direction.Unitize();
            direction *= dirLength;

            var dirLines = pointList.Select(pt => new Line(pt, pt + direction)).ToList();

            // The conduit keeps drawing until Enabled is set false. This happens on the Cancel
            // branch and again after the loop, so the arrows do not stay in the viewports.
            var arrowConduit = new galvaVex.Utilities.DirectionArrowConduit(dirLines);
            arrowConduit.Enabled = true;
            doc.Views.Redraw();

            // 초기 OptionDouble 생성
            OptionDouble odMove = new OptionDouble(dMove);
            OptionDouble odHeight = new OptionDouble(dHeight);
            // The Offset option has a lower limit of 0.0, so the user cannot enter a negative
            // offset at this prompt.
            OptionDouble odOffset = new OptionDouble(dOffset, true, 0.0);

            GetOption goBtnOptions = new GetOption();
            goBtnOptions.SetCommandPrompt(sOptionsTitle);
            // Accepting Nothing lets Enter end the loop and keep the current values.
            goBtnOptions.AcceptNothing(true);
            goBtnOptions.AddOptionDouble("MoveButtons", ref odMove);
            goBtnOptions.AddOptionDouble("Height", ref odHeight);
            goBtnOptions.AddOptionDouble("Offset", ref odOffset);
            int iDirOpt = goBtnOptions.AddOption("Direction");
            int iFlipOpt = goBtnOptions.AddOption("Flip");

            while (true)
            {
                GetResult res = goBtnOptions.Get();

                // Enter ends the loop and goes on to build the geometry.
                if (res == GetResult.Nothing)
                    break;

                // On Cancel, the arrows are removed and the command ends without saving the
                // settings or changing any object.
                if (res == GetResult.Cancel)
                {
                    arrowConduit.Enabled = false;
                    doc.Views.Redraw();
                    return Result.Cancel;
                }

                // Any result other than an option ends the loop in the same way as Enter.
                if (res != GetResult.Option)
                    break;

                // Direction asks for two points. If either pick is cancelled, or the two points
                // are the same, the previous direction stays. Otherwise the new direction is
                // rescaled to the arrow length.
                if (goBtnOptions.Option().Index == iDirOpt)
                {
                    var gpBase = new GetPoint();
                    gpBase.SetCommandPrompt(sPromptDirectionBase);
                    if (gpBase.Get() == GetResult.Point)
                    {
                        var gpSecond = new GetPoint();
                        gpSecond.SetCommandPrompt(sPromptDirectionSecond);
                        gpSecond.SetBasePoint(gpBase.Point(), true);
                        gpSecond.DrawLineFromPoint(gpBase.Point(), true);
                        if (gpSecond.Get() == GetResult.Point)
                        {
                            Line dirLine = new Line(gpBase.Point(), gpSecond.Point());
                            if (dirLine.IsValid && dirLine.Length > 0)
                            {
                                direction = dirLine.Direction;
                                direction.Unitize();
                                direction *= dirLength;
                            }
                        }
                    }
                }
                else if (goBtnOptions.Option().Index == iFlipOpt)
                {
                    // Flip reverses the vector and keeps its length.
                    direction = -direction;
                }

                // The arrows are rebuilt after every option, including the numeric ones that do
                // not change the direction.
                dirLines = pointList.Select(pt => new Line(pt, pt + direction)).ToList();
                arrowConduit.Lines = dirLines;
                doc.Views.Redraw();
            }

            // 설정값 저장 (화살표 제거 전에 최종값 확보)
            dMove = odMove.CurrentValue;
            dHeight = odHeight.CurrentValue;
            dOffset = odOffset.CurrentValue;

            arrowConduit.Enabled = false;
            doc.Views.Redraw();

            // The settings are saved before any geometry is made, so they persist even when every
            // curve is later skipped.
            galvaVex_Plugin.Instance.Settings.SetDouble("mkButtonDome_move", dMove);
            galvaVex_Plugin.Instance.Settings.SetDouble("mkButtonDome_height", dHeight);
            galvaVex_Plugin.Instance.Settings.SetDouble("mkButtonDome_offset", dOffset);
            
            // Redraw stays off while objects are added, selected and deleted. The finally block
            // turns it back on even if an exception is thrown.
            doc.Views.RedrawEnabled = false;
            int skippedCount = 0;
            try
            {
                // Each body is processed against every closed curve, so one curve can make a
                // button on several bodies.
                foreach (var objRef in goPickTarget.Objects())
                {
                    // A pick that gives no Brep is passed over without adding to skippedCount.
                    var curBody = GadgetUtilities.EnsureBrep(objRef);
                    if (curBody != null)
                    {
                        // All pockets are cut into this copy, one curve after another, and the
                        // document object is replaced only after the last curve.
                        var sBody = curBody.DuplicateBrep();

                        for (int i = 0; i < closedCurves.Count; i++)
                        {
                            Curve crv = closedCurves[i];
                            var areaProps = AreaMassProperties.Compute(crv);
                            // If the area centroid cannot be computed, the bounding box center is
                            // used instead.
                            Point3d a = areaProps?.Centroid ?? crv.GetBoundingBox(true).Center;
                            // Finds where the centroid, cast along the chosen direction, meets the
                            // body. An invalid result means no hit, and the pair is counted as
                            // skipped.
                            Point3d b = GadgetUtilities.ProjectPointToBrepBySide(sBody, a, direction, doc.ModelAbsoluteTolerance);
                            if (!b.IsValid)
                            {
                                skippedCount++;
                                continue;
                            }

                            var crvBBox = crv.GetBoundingBox(true);
                            // The curve's width is taken as its world X extent, whatever the
                            // curve's orientation.
                            double dCurveMaxLen = crvBBox.Max.X - crvBBox.Min.X;
                            double dCurveHeight = a.DistanceTo(b);
                            // A curve whose centroid lies on the body gives no distance to scale
                            // by, and is counted and skipped for this body.
                            if (dCurveHeight <= doc.ModelAbsoluteTolerance)
                            {
                                skippedCount++;
                                continue;
                            }
                            // The extrusion vector points from the centroid toward the body, with
                            // length 5 × (distance + curve width). For example, a distance of 2
                            // and a width of 10 give a factor of (12/2)×5 = 30, so the vector is
                            // 60 long. This keeps extrusions and projection lines long enough to
                            // pass through the body.
                            Vector3d dirSurface = (b - a) * (((dCurveHeight + dCurveMaxLen) / dCurveHeight) * 5);

                            Curve crvForSurface = crv;
                            // Nonzero offsets are tried one way first. If the first result starts
                            // inside the original curve, it was an inward offset, so the opposite
                            // sign is used. crvForSurface therefore becomes the outward offset
                            // when that offset succeeds. Otherwise, or when the curve has no
                            // plane, it stays the original curve.
                            if (dOffset != 0 && crv.TryGetPlane(out Plane curvePlane))
                            {
                                var offsets = crv.Offset(curvePlane, dOffset, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.Round);
                                if (offsets != null && offsets.Length > 0 && crv.Contains(offsets[0].PointAtStart, curvePlane, doc.ModelAbsoluteTolerance) == PointContainment.Inside)
                                {
                                    offsets = crv.Offset(curvePlane, -dOffset, doc.ModelAbsoluteTolerance, CurveOffsetCornerStyle.Round);
                                }
                                if (offsets != null && offsets.Length > 0)
                                {
                                    crvForSurface = offsets[0];
                                }
                            }

                            // Collects the guide curves and points that are later added to the
                            // document and selected for Patch.
                            var pointRes = new List<GeometryBase>();

                            // 곡면 생성 및 가공
                            Vector3d sVector = dirSurface;
                            sVector.Unitize();
                            // highVec is a unit vector along the centroid-to-body line, scaled by
                            // Height. For example, a Height of 0.5 moves the guide peak 0.5 units
                            // along that line.
                            Vector3d highVec = sVector * dHeight;

                            Curve[] outerBaseCurves = null;
                            // The rounded rectangle branch takes segment 1 as CrvLongA if it is a
                            // line, and otherwise segment 0. The other segments are assigned to
                            // match.
                            if (IsRoundedRect(crv, out outerBaseCurves))
                            {
                                Curve CrvLongA, CrvLongB, CrvShortA, CrvShortB;
                                if (outerBaseCurves[1].IsLinear())
                                {
                                    CrvLongA = outerBaseCurves[1];
                                    CrvLongB = outerBaseCurves[0];
                                    CrvShortA = outerBaseCurves[2];
                                    CrvShortB = outerBaseCurves[3];
                                }
                                else
                                {
                                    CrvLongA = outerBaseCurves[0];
                                    CrvLongB = outerBaseCurves[1];
                                    CrvShortA = outerBaseCurves[3];
                                    CrvShortB = outerBaseCurves[2];
                                }

                                // Reversing CrvShortB lines its start and end up with those of
                                // CrvLongA, so TempCrv joins the midpoints of the two matching
                                // ends and runs between the long edge and the short curve.
                                CrvShortB.Reverse();
                                var TempCrv = new LineCurve((CrvLongA.PointAtStart + CrvShortB.PointAtStart) / 2, (CrvLongA.PointAtEnd + CrvShortB.PointAtEnd) / 2);
                                // Results from GetSurfaceProfile leave out any curve that failed
                                // to meet the body, so surfCrvs may be shorter than the five
                                // inputs.
                                var surfCrvs = GetSurfaceProfile(new[] { CrvLongA, TempCrv, CrvShortB, CrvLongB, CrvShortA }, sBody, dirSurface);

                                // Only the first three profiles are used as sections. The middle
                                // one is raised by highVec, and three cubic curves are fitted
                                // through the starts, the domain midpoints and the ends of the
                                // three, which gives a crown across them.
                                if (surfCrvs.Length >= 3)
                                {
                                    surfCrvs[1].Translate(highVec);
                                    var secondCurve = Curve.CreateInterpolatedCurve(new[] { surfCrvs[0].PointAtEnd, surfCrvs[1].PointAtEnd, surfCrvs[2].PointAtEnd }, 3);
                                    var middleCurve = Curve.CreateInterpolatedCurve(new[] { surfCrvs[0].PointAt(surfCrvs[0].Domain.Mid), surfCrvs[1].PointAt(surfCrvs[1].Domain.Mid), surfCrvs[2].PointAt(surfCrvs[2].Domain.Mid) }, 3);
                                    var firstCurve = Curve.CreateInterpolatedCurve(new[] { surfCrvs[0].PointAtStart, surfCrvs[1].PointAtStart, surfCrvs[2].PointAtStart }, 3);
                                    foreach (var srfCrv in surfCrvs)
                                    {
                                        pointRes.Add(srfCrv);
                                    }

                                    if (secondCurve != null) pointRes.Add(secondCurve);
                                    if (middleCurve != null) pointRes.Add(middleCurve);
                                    if (firstCurve != null) pointRes.Add(firstCurve);
                                }
                            }
                            else if (crv.IsCircle() || crv.IsEllipse())
                            {
                                // The center falls back to the bounding box center and is replaced
                                // by the circle center or the ellipse plane origin when either can
                                // be extracted.
                                Point3d center = crv.GetBoundingBox(true).Center;
                                double[] seg;
                                if (crv.TryGetCircle(out Circle circ))
                                {
                                    center = circ.Center;
                                }
                                else
                                {
                                    if (crv.TryGetEllipse(out Ellipse ell))
                                    {
                                        var plane = ell.Plane;
                                        center = plane.Origin;
                                    }
                                }

                                seg = new[] { crv.Domain.Min, crv.Domain.Max };
                                // Splits the domain into quarters. For example, a domain of [0, 4]
                                // gives dSeg = 1 and samples at 0, 1, 2 and 3, so p1 and p3, and
                                // p2 and p4, lie opposite each other.
                                double dSeg = (seg[1] - seg[0]) / 4;
                                Point3d p1 = crv.PointAt(seg[0]);
                                Point3d p2 = crv.PointAt(seg[0] + dSeg);
                                Point3d p3 = crv.PointAt(seg[0] + dSeg * 2);
                                Point3d p4 = crv.PointAt(seg[0] + dSeg * 3);

                                var outerProfileCurves = GetSurfaceProfile(new[] { crv }, sBody, dirSurface);
                                if (outerProfileCurves.Length > 0)
                                {
                                    pointRes.Add(outerProfileCurves[0]);
                                }

                                // Each point is cast along dirSurface onto the body. Only when all
                                // five hit are the two crossing arcs through the raised center
                                // added. Otherwise Patch gets only the outline.
                                var psCenter = GetPointOnCurve(center, dirSurface, sBody);
                                var ps1 = GetPointOnCurve(p1, dirSurface, sBody);
                                var ps2 = GetPointOnCurve(p2, dirSurface, sBody);
                                var ps3 = GetPointOnCurve(p3, dirSurface, sBody);
                                var ps4 = GetPointOnCurve(p4, dirSurface, sBody);
                                if (psCenter != null && ps1 != null && ps2 != null && ps3 != null && ps4 != null)
                                {
                                    var psCenterTranslated = psCenter.Value + highVec;
                                    var crvMakeSurface1 = Curve.CreateInterpolatedCurve(new Point3d[]{ps1.Value, psCenterTranslated, ps3.Value}, 3);
                                    var crvMakeSurface2 = Curve.CreateInterpolatedCurve(new Point3d[]{ps2.Value, psCenterTranslated, ps4.Value}, 3);
                                    if (crvMakeSurface1 != null)
                                    {
                                        pointRes.Add(crvMakeSurface1);
                                    }
                                    if (crvMakeSurface2 != null)
                                    {
                                        pointRes.Add(crvMakeSurface2);
                                    }
                                }
                            }
                            else
                            {
                                // For any other shape, the outline profile is used together with
                                // four curves through a single peak at b + highVec.
                                var outerProfileCurves = GetSurfaceProfile(new[] { crv }, sBody, dirSurface);
                                if (outerProfileCurves.Length > 0)
                                {
                                    pointRes.Add(outerProfileCurves[0]);
                                }

                                Point3d b_translated = b + highVec;
                                // Eight division parameters, including the ends, are required.
                                // Parameter i pairs with parameter i + 4, which gives four spokes
                                // across the curve.
                                var pts = crv.DivideByCount(8, true);
                                if (pts != null && pts.Length >= 8)
                                {
                                    for (int pointDevide = 0; pointDevide < 4; pointDevide++)
                                    {
                                        int next = pointDevide + 4;
                                        var ps1 = GetPointOnCurve(crv.PointAt(pts[pointDevide]), dirSurface, sBody);
                                        var ps2 = GetPointOnCurve(crv.PointAt(pts[next]), dirSurface, sBody);

                                        if (ps1 != null && ps2 != null)
                                        {
                                            Curve crvCenter = Curve.CreateInterpolatedCurve(new[] { ps1.Value, b_translated, ps2.Value }, 3);
                                            if (crvCenter != null) pointRes.Add(crvCenter);
                                        }
                                    }
                                }
                                // The peak point is added even when no spoke curves could be
                                // built.
                                pointRes.Add(new Rhino.Geometry.Point(b_translated));
                            }

                            // The -Patch script works on the current selection. This is why
                            // everything else is unselected first and only the newly added guides
                            // are selected before the script runs.
                            doc.Objects.UnselectAll();
                            List<Guid> pts_ids = new List<Guid>();
                            foreach (var rs in pointRes)
                            {
                                pts_ids.Add(doc.Objects.Add(rs));
                            }

                            foreach (var pt_guid in pts_ids)
                                doc.Objects.Select(pt_guid);

                            RhinoApp.RunScript("_-Patch _PointSpacing=1 _USpans=5 _VSpans=5 _Stiffness=1 _AutomaticTrim=_No _Enter", false);

                            // If the most recent object is still one of the guides, Patch made
                            // nothing. lastObj is then set to null so that the object is not
                            // deleted a second time below.
                            var lastObj = doc.Objects.MostRecentObject();
                            Brep topBrep = null;

                            if (lastObj != null && pts_ids.Contains(lastObj.Id))
                            {
                                lastObj = null;
                            }
                            else if (lastObj?.Geometry is Brep b_geom)
                            {
                                // The patch result is copied out of the document before its object
                                // is deleted below.
                                topBrep = b_geom.DuplicateBrep();
                            }
                            else if (lastObj?.Geometry is Surface s_geom)
                            {
                                topBrep = s_geom.ToBrep();
                            }

                            // The guides and the raw patch object are both removed. Only the
                            // trimmed copy is added back later.
                            foreach (var id in pts_ids) doc.Objects.Delete(id, true);
                            if (lastObj != null) doc.Objects.Delete(lastObj, true);

                            if (topBrep != null)
                            {
                                // Setting the face domains to [0,1] makes (0.5, 0.5) the center of
                                // the face's parameter space. The normal there is compared with
                                // the chosen direction, and the face is flipped if the angle is
                                // more than 90°.
                                topBrep.Faces[0].SetDomain(0, new Interval(0, 1));
                                topBrep.Faces[0].SetDomain(1, new Interval(0, 1));
                                if (Vector3d.VectorAngle(direction, topBrep.Faces[0].NormalAt(0.5, 0.5)) > (Math.PI / 2.0))
                                {
                                    topBrep.Faces[0].Reverse(0, true);
                                }

                                // The original curve's face is extruded to trim the dome. The
                                // offset curve's face is extruded to cut the pocket, which is
                                // larger than the dome when the offset is outward.
                                var baseFaces = Brep.CreatePlanarBreps(crv, doc.ModelAbsoluteTolerance);
                                var offsetFaces = Brep.CreatePlanarBreps(crvForSurface, doc.ModelAbsoluteTolerance);

                                if (baseFaces != null && offsetFaces != null)
                                {
                                    var extVecHigh = GadgetUtilities.ExtrudePlanarBrep(baseFaces[0], dirSurface, doc.ModelAbsoluteTolerance);
                                    var extVecOuter = GadgetUtilities.ExtrudePlanarBrep(offsetFaces[0], dirSurface, doc.ModelAbsoluteTolerance);

                                    if (extVecHigh != null && extVecOuter != null)
                                    {
                                        Brep topTrimmed = null;
                                        Brep[] booleanHigh = Brep.CreateBooleanSplit(extVecHigh, topBrep, doc.ModelAbsoluteTolerance);
                                        if (booleanHigh != null && booleanHigh.Length > 0)
                                        {
                                            // From the split pieces, the piece whose bounding box
                                            // center is closest to the curve's centroid is kept.
                                            topTrimmed = booleanHigh.OrderBy(bt => bt.GetBoundingBox(true).Center.DistanceTo(a)).First();
                                        }
                                        else
                                        {
                                            // This runs only when the split returns nothing. The
                                            // first intersection piece is then used instead.
                                            Brep[] intersectionHigh = Brep.CreateBooleanIntersection(extVecHigh, topBrep, doc.ModelAbsoluteTolerance);
                                            if (intersectionHigh != null && intersectionHigh.Length > 0)
                                            {
                                                topTrimmed = intersectionHigh[0];
                                            }
                                        }

                                        if (topTrimmed != null)
                                        {
                                            Brep btTrimmed = GadgetUtilities.ShrinkTrimmedPolySurface(topTrimmed);

                                            // If the subtraction fails, the body copy stays as it
                                            // was, but the dome below is still added.
                                            var diffRes = Brep.CreateBooleanDifference(sBody, extVecOuter, doc.ModelAbsoluteTolerance);
                                            if (diffRes != null && diffRes.Length > 0)
                                            {
                                                sBody = diffRes[0];
                                            }

                                            var moveVec = direction;
                                            moveVec.Unitize();
                                            // The dome is moved by Move along the unit direction.
                                            // The default of 0 leaves it where it was built.
                                            btTrimmed.Transform(Transform.Translation(moveVec * dMove));


                                            var options = doc.CreateDefaultAttributes();
                                            options.WireDensity = -1;
                                            doc.Objects.AddBrep(btTrimmed, options);
                                        }
                                    }
                                }
                            }
                        } // end for curve loop

                        // 변경사항 반영
                        if (sBody != null && sBody.IsValid)
                        {
                            // Replacing the object keeps its id. This is skipped when the working
                            // copy is invalid.
                            doc.Objects.Replace(objRef.ObjectId, sBody);
                        }
                    }
                }
            }
            finally
            {
                doc.Views.RedrawEnabled = true;
            }

            if (skippedCount > 0)
            {
                // skippedCount counts curve and body pairs, not distinct curves, so one curve can
                // be counted once for each body.
                RhinoApp.WriteLine(L.STR("{0} curves were skipped.", skippedCount));
            }

            return Result.Success;

            // 커브를 방향으로 돌출하여 바디와의 교차 커브를 구합니다.
            Curve[] GetSurfaceProfile(IEnumerable<Curve> curves, Brep body, Vector3d vec)
            {
                // Each curve is extruded along vec, and the extrusion is intersected with the
                // body. The joined intersection gives one profile. Null curves, failed extrusions
                // and misses are left out, so the output indices do not follow the input indices.
                var profiles = new List<Curve>();
                foreach (var c in curves)
                {
                    if (c == null)
                        continue;

                    var extrusion = Surface.CreateExtrusion(c, vec);
                    if (extrusion == null)
                        continue;

                    Intersection.BrepBrep(body, extrusion.ToBrep(), doc.ModelAbsoluteTolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints);
                    if (intersectionCurves != null && intersectionCurves.Length > 0)
                    {
                        // When the pieces join into more than one curve, only the first joined
                        // curve is kept.
                        profiles.Add(Curve.JoinCurves(intersectionCurves)[0]);
                    }
                }
                return profiles.ToArray();
            }

            // 점에서 방향으로 그은 선과 바디의 첫 교차점을 구합니다.
            Point3d? GetPointOnCurve(Point3d pt, Vector3d vec, Brep body)
            {
                // Intersects a segment of length |vec| that starts at pt. It returns the first
                // point in the order the intersection reports them, or null when the segment
                // misses the body.
                Intersection.CurveBrep(new LineCurve(pt, pt + vec), body, doc.ModelAbsoluteTolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints);
                if (intersectionPoints != null && intersectionPoints.Length > 0)
                {
                    return intersectionPoints[0];
                }
                return null;
            }
        }

        /// <summary>
        /// 둥근 직사각형 커브인지 검사합니다.
        /// 선형 세그먼트 2개와 원호 세그먼트 2개로 만들어졌는지 판단합니다.
        /// </summary>
        private bool IsRoundedRect(Curve crv, out Curve[] exploded)
        {
            // exploded is set on every path that passes the null check, but the caller reads it
            // only when the result is true.
            exploded = null;
            if (crv == null) return false;

            exploded = crv.DuplicateSegments();
            // Only a curve with exactly four segments can qualify.
            if (exploded == null || exploded.Length != 4) return false;

            int lineCount = 0;
            int arcCount = 0;

            foreach (var segment in exploded)
            {
                if (segment.IsLinear())
                {
                    lineCount++;
                }
                else if (segment.IsArc())
                {
                    arcCount++;
                }
            }

            // Checks only the counts of line and arc segments, not their order, so two lines
            // followed by two arcs also qualify.
            return lineCount == 2 && arcCount == 2;
        }
    }

}
