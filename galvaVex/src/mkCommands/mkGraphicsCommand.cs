/*
 * Builds raised graphic panels on a body from closed outline curves. The user picks closed curves
 * and then body objects (surfaces, polysurfaces or SubDs). An on-screen arrow at each curve's
 * center shows one shared direction, which the user can redirect or flip, and a Gap value can be
 * set. Each closed curve is filled into a planar brep, extruded toward the body and
 * boolean-intersected with it. The trimmed result and a copy of the planar brep are then moved by
 * the gap along the direction and joined. The gap is kept in plugin settings between runs, and
 * selected SubD bodies are deleted once all cutting is done.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using ZensaVan.Localization;
using galvaVex.Utilities;

namespace galvaVex.mkCommands
{
    public class mkGraphicsCommand : Command
    {
        private readonly Localizer L = Localizer.Create();
        public mkGraphicsCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static mkGraphicsCommand Instance { get; private set; }

        public override string EnglishName => "mkGraphics";

        private void RegisterLocalization()
        {
            // RunCommand looks up each prompt with L.STR using these exact key strings, so
            // renaming a key here needs the same change there.
            L.RegSTR("Select closed graphic curves",
                ("en-US", "Select closed graphic curves"),
                ("ko-KR", "그래픽을 생성할 닫힘 커브들을 선택하세요"),
                ("ja-JP", "グラフィックにする閉じたカーブを選択"),
                ("zh-CN", "选择用于图形的封闭曲线"),
                ("zh-TW", "選擇用於圖形的封閉曲線"),
                ("fr-FR", "Sélectionnez les courbes fermées du graphisme"),
                ("de-DE", "Geschlossene Grafikkurven wählen"),
                ("it-IT", "Seleziona le curve chiuse della grafica"),
                ("es-ES", "Seleccione las curvas cerradas del gráfico"),
                ("cs-CZ", "Vyberte uzavřené křivky grafiky"),
                ("pl-PL", "Wybierz zamknięte krzywe grafiki"),
                ("pt-PT", "Selecione as curvas fechadas do gráfico"),
                ("pt-BR", "Selecione as curvas fechadas do gráfico"),
                ("ru-RU", "Выберите замкнутые кривые графики"));
            
            L.RegSTR("Selected curves are not closed",
                ("en-US", "Selected curves are not closed"),
                ("ko-KR", "선택한 커브가 폐곡선이 아닙니다"),
                ("ja-JP", "選択したカーブは閉じていません"),
                ("zh-CN", "所选曲线不是封闭的"),
                ("zh-TW", "所選曲線不是封閉的"),
                ("fr-FR", "Les courbes sélectionnées ne sont pas fermées"),
                ("de-DE", "Die gewählten Kurven sind nicht geschlossen"),
                ("it-IT", "Le curve selezionate non sono chiuse"),
                ("es-ES", "Las curvas seleccionadas no están cerradas"),
                ("cs-CZ", "Vybrané křivky nejsou uzavřené"),
                ("pl-PL", "Wybrane krzywe nie są zamknięte"),
                ("pt-PT", "As curvas selecionadas não estão fechadas"),
                ("pt-BR", "As curvas selecionadas não estão fechadas"),
                ("ru-RU", "Выбранные кривые не замкнуты"));

            L.RegSTR("Select body surfaces or polysurfaces",
                ("en-US", "Select body surfaces or polysurfaces"),
                ("ko-KR", "바디 서피스나 폴리서피스를 선택하세요"),
                ("ja-JP", "ボディのサーフェスまたはポリサーフェスを選択"),
                ("zh-CN", "选择主体曲面或多重曲面"),
                ("zh-TW", "選擇主體曲面或多重曲面"),
                ("fr-FR", "Sélectionnez les surfaces ou polysurfaces du corps"),
                ("de-DE", "Körperflächen oder Polyflächen wählen"),
                ("it-IT", "Seleziona le superfici o polisuperfici del corpo"),
                ("es-ES", "Seleccione las superficies o polisuperficies del cuerpo"),
                ("cs-CZ", "Vyberte plochy nebo sdružené plochy těla"),
                ("pl-PL", "Wybierz powierzchnie lub polipowierzchnie korpusu"),
                ("pt-PT", "Selecione as superfícies ou polissuperfícies do corpo"),
                ("pt-BR", "Selecione as superfícies ou polissuperfícies do corpo"),
                ("ru-RU", "Выберите поверхности или полиповерхности тела"));

            L.RegSTR("Graphics options",
                ("en-US", "Graphics options"),
                ("ko-KR", "그래픽 옵션"),
                ("ja-JP", "グラフィックオプション"),
                ("zh-CN", "图形选项"),
                ("zh-TW", "圖形選項"),
                ("fr-FR", "Options graphiques"),
                ("de-DE", "Grafikoptionen"),
                ("it-IT", "Opzioni grafiche"),
                ("es-ES", "Opciones de gráficos"),
                ("cs-CZ", "Možnosti grafiky"),
                ("pl-PL", "Opcje grafiki"),
                ("pt-PT", "Opções de gráficos"),
                ("pt-BR", "Opções de gráficos"),
                ("ru-RU", "Параметры графики"));

            L.RegSTR("Base point for direction",
                ("en-US", "Base point for direction"),
                ("ko-KR", "방향 설정을 위한 기준점"),
                ("ja-JP", "方向の基点"),
                ("zh-CN", "方向基点"),
                ("zh-TW", "方向基點"),
                ("fr-FR", "Point de base pour la direction"),
                ("de-DE", "Basispunkt für die Richtung"),
                ("it-IT", "Punto base per la direzione"),
                ("es-ES", "Punto base para la dirección"),
                ("cs-CZ", "Základní bod pro směr"),
                ("pl-PL", "Punkt bazowy kierunku"),
                ("pt-PT", "Ponto base para a direção"),
                ("pt-BR", "Ponto base para a direção"),
                ("ru-RU", "Базовая точка направления"));

            L.RegSTR("Second direction point",
                ("en-US", "Second direction point"),
                ("ko-KR", "방향 설정 두 번째 점"),
                ("ja-JP", "方向の2点目"),
                ("zh-CN", "方向第二点"),
                ("zh-TW", "方向第二點"),
                ("fr-FR", "Deuxième point de direction"),
                ("de-DE", "Zweiter Richtungspunkt"),
                ("it-IT", "Secondo punto di direzione"),
                ("es-ES", "Segundo punto de dirección"),
                ("cs-CZ", "Druhý bod směru"),
                ("pl-PL", "Drugi punkt kierunku"),
                ("pt-PT", "Segundo ponto de direção"),
                ("pt-BR", "Segundo ponto de direção"),
                ("ru-RU", "Вторая точка направления"));
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A failed license check cancels before any prompt.
            if (!LicenseValidator.ValidateOrPromptUser())
            {
                return Result.Cancel;
            }

            // Every prompt string is resolved once up front and reused throughout the run.
            string closedCurvePrompt = L.STR("Select closed graphic curves");
            string notClosedMsg = L.STR("Selected curves are not closed");
            string bodyPrompt = L.STR("Select body surfaces or polysurfaces");
            string optionsPrompt = L.STR("Graphics options");
            string basePointPrompt = L.STR("Base point for direction");
            string secondPointPrompt = L.STR("Second direction point");

            // Get initial gap value from settings
            double gap = galvaVex_Plugin.Instance.Settings.GetDouble("mkGraphics_gap", 0.1);

            // 닫힌 커브 선택
            GetObject go1 = new GetObject();
            go1.SetCommandPrompt(closedCurvePrompt);
            // Only curve objects can be picked; closedness is checked afterwards, one curve at a
            // time.
            go1.GeometryFilter = ObjectType.Curve;
            go1.GetMultiple(1, 0);
            if (go1.CommandResult() != Result.Success) return go1.CommandResult();

            List<Curve> selectedCurves = new List<Curve>();
            foreach (ObjRef objRef in go1.Objects())
            {
                Curve crv = objRef.Curve();
                // Open curves are dropped with a message while the closed ones go on, so a mixed
                // selection still runs.
                if (crv != null && crv.IsClosed)
                {
                    selectedCurves.Add(crv);
                }
                else
                {
                    RhinoApp.WriteLine(notClosedMsg);
                }
            }

            // If no closed curve remains, the command ends before the body prompt.
            if (selectedCurves.Count == 0)
                return Result.Cancel;

            // 바디/폴리서피스 선택
            GetObject go2 = new GetObject();
            go2.SetCommandPrompt(bodyPrompt);
            // SubD bodies are accepted here and turned into breps later through EnsureBrep.
            go2.GeometryFilter = ObjectType.Surface | ObjectType.PolysrfFilter | ObjectType.SubD;
            go2.GetMultiple(1, 0);
            if (go2.CommandResult() != Result.Success) return go2.CommandResult();


            // 첫번째 커브 기준 평면 추출
            selectedCurves[0].TryGetPlane(out Plane basePlane);
            // The first curve's plane normal is the starting direction for every arrow, every
            // projection and every gap offset; other curves' planes are not consulted.
            Vector3d direction = basePlane.ZAxis;

            // 커브 중앙 좌표 구하기
            GadgetUtilities.GetCurvesCenterPoint(selectedCurves, out Point3d basePoint, out List<Point3d> centerPoints);

            // 브렙면 방향 설정을 위한 방향 화살표 표시 (커브 길이 기준)
            double avgLength = selectedCurves.Sum(c => c.GetLength()) / selectedCurves.Count;
            // Example: curves 30 and 60 long give an average of 45 and an arrow length of 15.
            double defaultArrowSize = avgLength / 3.0; // 커브 평균 길이의 1/3
            // Direction is rescaled to arrow length. That length is also the fallback distance
            // used further down when a hit point lies on the brep center.
            direction.Unitize();
            direction *= defaultArrowSize;
            
            // 모든 커브의 중앙 좌표를 표시용으로 생성 (정방향으로 시작)
            List<Line> allCurveCenterLines = centerPoints.Select(pt => new Line(pt, pt + direction)).ToList();
            // The conduit draws the arrow lines while options are edited; it is switched off on
            // both the cancel and the Enter paths.
            DirectionArrowConduit arrowConduit = new DirectionArrowConduit(allCurveCenterLines);
            arrowConduit.Enabled = true;
            doc.Views.Redraw();


            // 간격, 방향, 플립 옵션을 갖는 GetOption
            OptionDouble gapOption = new OptionDouble(gap);
            GetOption getOption = new GetOption();
            getOption.SetCommandPrompt(optionsPrompt);
            // Pressing Enter returns Nothing, which ends the option loop and starts the geometry
            // work.
            getOption.AcceptNothing(true);
            // The gap option is bound by reference, and its CurrentValue is read only after the
            // loop ends.
            getOption.AddOptionDouble("Gap", ref gapOption);
            int dirIndex = getOption.AddOption("Direction");
            int flipIndex = getOption.AddOption("Flip");


            // 옵션 처리 및 실시간 방향 표시 업데이트
            while (true)
            {
                var getRes = getOption.Get();
                // A typed number updates the Gap option in place and needs no redraw, because gap
                // does not affect the arrows.
                if (getRes == GetResult.Number)
                {
                    // 간격값이 실시간으로 변경됨
                    continue;
                }
                else if (getRes == GetResult.Cancel)
                {
                    // Cancel turns the arrows off and redraws before returning, so no preview is
                    // left on screen.
                    arrowConduit.Enabled = false;
                    doc.Views.Redraw();
                    return Result.Cancel;
                }
                else if (getRes == GetResult.Option)
                {
                    // Any GetResult not handled here just repeats the prompt.
                    if (getOption.Option().Index == dirIndex)
                    {
                        // 방향 변경 중에도 커브 실시간 표시
                        GetPoint gp1 = new GetPoint();
                        gp1.SetCommandPrompt(basePointPrompt);
                        // If either point pick is cancelled, direction stays as it was, though the
                        // arrows are still rebuilt below.
                        if (gp1.Get() == GetResult.Point)
                        {
                            GetPoint gp2 = new GetPoint();
                            gp2.SetCommandPrompt(secondPointPrompt);
                            gp2.SetBasePoint(gp1.Point(), true);
                            gp2.DrawLineFromPoint(gp1.Point(), true);
                            if (gp2.Get() == GetResult.Point)
                            {
                                Line dirLine = new Line(gp1.Point(), gp2.Point());
                                // A zero-length pick is ignored; a valid pick keeps only its
                                // direction and is rescaled to the arrow length, e.g. a 200-unit
                                // line still draws 15-unit arrows.
                                if (dirLine.IsValid && dirLine.Length > 0)
                                {
                                    direction = dirLine.Direction;
                                    direction.Unitize();
                                    direction *= defaultArrowSize; // 동일한 크기 유지
                                }
                            }
                        }
                    }
                    else if (getOption.Option().Index == flipIndex)
                    {
                        // Flipping negates the vector, so two flips restore the original
                        // direction.
                        direction = -direction;
                    }
                    
                    // 모든 커브 중앙 좌표를 표시용으로 업데이트
                    allCurveCenterLines = centerPoints.Select(pt => new Line(pt, pt + direction)).ToList();
                    // The conduit gets a new list built from the same center points and the
                    // current direction.
                    arrowConduit.Lines = allCurveCenterLines;
                    doc.Views.Redraw();
                    continue;
                }
                else if (getRes == GetResult.Nothing)
                {
                    break;
                }
            }
            
            // 실제 간격 정보 저장
            gap = gapOption.CurrentValue;
            
            // 표시 정보 먼저 클리어
            arrowConduit.Enabled = false;
            // The arrows are cleared before any geometry is built, and the gap is saved even if
            // the planar fill below fails.
            doc.Views.Redraw();
            
            // 설정값 저장
            galvaVex_Plugin.Instance.Settings.SetDouble("mkGraphics_gap", gap);

            // 바디 추출 및 직교방향 이동시키기
            // 닫힌 커브를 폐합니다.
            var breps = Brep.CreatePlanarBreps(selectedCurves, doc.ModelAbsoluteTolerance);
            // If no planar brep can be made from the curves, the command fails with no objects
            // added.
            if (breps == null || breps.Length == 0)
            {
                return Result.Failure;
            }
            // This list holds the ids of selected SubD bodies, which are deleted after all cutting
            // ends.
            List<Guid> removeCurves = new List<Guid>();
            foreach (ObjRef objRef in go2.Objects())
            {
                // 폴리서피스 생성
                var body = GadgetUtilities.EnsureBrep(objRef);
                // A selection that EnsureBrep cannot turn into a brep is skipped.
                if (body != null)
                {
                    // The SubD is queued for deletion here but still cut now, in its brep form.
                    if (objRef.Geometry() is SubD)
                    {
                        removeCurves.Add(objRef.ObjectId);
                    }

                    // Every planar brep is cut against every body, so 2 bodies and 3 outlines can
                    // add up to 6 joined results.
                    foreach (var brep in breps)
                    {
                        // 브렙면 중심점 계산 (예: AreaMassProperties의 Centroid 혹은 BoundingBox 중심)
                        AreaMassProperties amp = AreaMassProperties.Compute(brep);
                        // The area centroid is preferred; if area mass properties cannot be
                        // computed, the bounding-box center is used.
                        Point3d brepCenter = (amp != null) ? amp.Centroid : brep.GetBoundingBox(false).Center;

                        // 중심점 위치에 일정 방향으로 무한대로 뻗어나가는 레이를 발사하여 바디와 충돌점 생성
                        // 여기서는 brepCenter에서 "direction" 방향으로 ray를 발사하여 충돌점을 구함
                        Point3d[] ips = Intersection.ProjectPointsToBreps(new[] { body }, new[] { brepCenter }, direction, doc.ModelAbsoluteTolerance);
                        // When the projection from the center along the direction misses the body,
                        // this outline and body pair adds nothing.
                        if (ips != null && ips.Length > 0)
                        {
                            // 중심점에서 가장 방향에 가까운 충돌점 찾기 (필요 시)
                            Point3d closestPoint = ips[0];
                            // With several hits, every hit whose unit offset from the center has a
                            // dot product above 0.9 with the unit direction (about 25.8 degrees or
                            // less) replaces the choice, so the last such hit wins; if none
                            // qualifies, the first hit stays.
                            if (ips.Length > 1)
                            {
                                foreach (Point3d ip in ips)
                                {
                                    Vector3d d1 = ip - brepCenter;
                                    Vector3d d2 = direction;
                                    d2.Unitize();
                                    Vector3d d3 = d1;
                                    d3.Unitize();
                                    if (Vector3d.Multiply(d2, d3) > 0.9)
                                    {
                                        closestPoint = ip;
                                    }
                                }
                            }

                            // 브렙면 그대로를 바디와 충돌한 점보다 약간 연장 (여유치)하여 잘라내기 위한 extrusion 생성
                            double ampLength = brep.GetBoundingBox(false).Diagonal.Length; // 브렙면 길이(Diagonal)
                            // Extrusion length comes from the center-to-hit distance plus the
                            // brep's bounding-box diagonal, times 5. Example: hit distance 10 and
                            // diagonal 4 scale the vector by (14/10)*5 = 7, giving a 70-unit
                            // extrusion.
                            double DtoIP = brepCenter.DistanceTo(closestPoint);
                            Vector3d extendedVec = closestPoint - brepCenter;
                            // A hit at the center would make DtoIP zero and the scale factor
                            // divide by zero. The arrow-length direction is used instead, so with
                            // arrow length 15 and diagonal 4 the vector becomes 15*(19/15)*5 = 95
                            // units long.
                            if (DtoIP <= doc.ModelAbsoluteTolerance)
                            {
                                extendedVec = direction;
                                DtoIP = direction.Length;
                            }
                            // 여유분의 추가 여유 감안하여 비율 조정
                            extendedVec = extendedVec * ((DtoIP + ampLength) / DtoIP)*5;

                            // 잘라내기용 브렙면 생성방향 정리
                            var bodyNurb = GadgetUtilities.ExtrudePlanarBrep(brep, extendedVec, doc.ModelAbsoluteTolerance);
                            // If the extrusion fails, this pair is skipped.
                            if (bodyNurb == null)
                                continue;

                            // 바디를 이끝 지점 브렙만큼 자르기
                            var cutBody = Brep.CreateBooleanIntersection(body, bodyNurb, doc.ModelAbsoluteTolerance);
                            // Only the first piece of the boolean intersection is used; an empty
                            // or null result adds nothing for this pair.
                            if (cutBody != null && cutBody.Length > 0)
                            {
                                // Retopoed가 적용된 BooleanIntersection 사용 시
                                // Trim된 면만 따로 추출하여 복제 후 이동시킨다.
                                var retopoedPs = GadgetUtilities.ShrinkTrimmedPolySurface(cutBody[0]);
                                // The offset is the unit direction times gap, so it does not
                                // depend on arrow size; gap 0.1 moves the faces exactly 0.1 units.
                                Vector3d gapVector = direction;
                                gapVector.Unitize();
                                Vector3d actualOffset = gapVector * gap;
                                retopoedPs.Transform(Transform.Translation(actualOffset));

                                // 원본 브렙 복제본 (아웃라인 부분)을 복제하고 이동
                                Brep clonePs = brep.DuplicateBrep();
                                // The planar outline copy gets the same translation, so its edges
                                // stay aligned with the moved trimmed faces for joining.
                                clonePs.Transform(Transform.Translation(actualOffset));

                                // 복제한 브렙면의 면을 하나씩 떼어(Trim된 면) 이동된 브렙면과 합치기
                                // 합쳐진 폴리서피스가 1개가 아니면 합치기 실패
                                List<Brep> joinResults = new List<Brep>();
                                // joinResults[0] is the growing joined brep, seeded with the moved
                                // outline copy.
                                joinResults.Add(clonePs);
                                foreach (var dfs in retopoedPs.Faces.Select(f => f.DuplicateFace(false)).ToArray())
                                {
                                    // Each face is joined to the result so far; a face that joins
                                    // becomes part of that result, and faces that fail to join are
                                    // added as separate objects.
                                    Brep[] joinedBreps = Brep.JoinBreps(new Brep[] { joinResults[0], dfs }, doc.ModelAbsoluteTolerance);
                                    if (joinedBreps != null && joinedBreps.Length == 1)
                                    {
                                        joinResults[0] = joinedBreps[0];
                                    }
                                    else
                                    {
                                        // 합치기 실패 시 면을 개별 객체로 추가
                                        // 객체 생성 시 속성 설정
                                        int materialIndex = doc.Materials.Add();
                                        // Each face that fails to join adds its own new material
                                        // to the document's material table.
                                        Material grayMaterial = doc.Materials[materialIndex];
                                        grayMaterial.DiffuseColor = Color.FromArgb(90, 90, 90);
                                        grayMaterial.CommitChanges();
                                        
                                        // Object-sourced material and color, both gray 90,90,90,
                                        // mark the faces that stayed separate.
                                        ObjectAttributes attrs = new ObjectAttributes();
                                        attrs.MaterialIndex = materialIndex;
                                        attrs.MaterialSource = ObjectMaterialSource.MaterialFromObject;
                                        attrs.ObjectColor = Color.FromArgb(90, 90, 90);
                                        attrs.ColorSource = ObjectColorSource.ColorFromObject;
                                        doc.Objects.AddBrep(dfs, attrs);
                                    }
                                }
                                // The joined brep is added with default attributes, whether or not
                                // some faces failed to join.
                                doc.Objects.AddBrep(joinResults[0]);
                            }
                        }
                    }
                }
            }
            // The SubD sources are deleted only after every outline and body pair is processed,
            // because their brep forms were used for cutting; true asks for a quiet delete.
            foreach (Guid objId in removeCurves)
            {
                doc.Objects.Delete(objId, true);
            }
            doc.Views.Redraw();



            // Success is returned even if no pair produced any geometry.
            return Result.Success;
        }
    }
}
