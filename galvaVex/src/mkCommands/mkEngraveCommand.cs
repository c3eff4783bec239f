/*
 * Embosses or engraves the outlines of closed curves onto selected bodies. The command collects
 * the closed curves and the target bodies. It then shows direction arrows through a display
 * conduit while the user sets a height, picks a direction from two points or flips it. After Enter
 * it stores the height in the plugin settings and builds planar breps from the curves. For each
 * body it applies every profile in turn to a duplicate: it projects the profile's centroid onto
 * the body, extrudes a cutter, and unions (positive height) or subtracts (negative height) a piece
 * moved by the height. The accumulated result replaces the body in the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using galvaVex.Utilities;

namespace galvaVex.mkCommands
{
    /// <summary>
    /// Rhino command run as "mkEngrave"; the constructor publishes the instance through the static
    /// Instance property and registers the prompt strings before any lookup.
    /// </summary>
    public class mkEngraveCommand : Command
    {
        #region Localization
        /// <summary>
        /// Prompt strings are looked up by their English key through L.STR, so a key must be
        /// registered in RegisterLocalization before RunCommand asks for it.
        /// </summary>
        private readonly ZensaVan.Localization.Localizer L = ZensaVan.Localization.Localizer.Create();
        /// <summary>
        /// Each call maps one English key to its text per locale; the key itself is the en-US text.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("Select closed engraving curves", ("en-US", "Select closed engraving curves"), ("ko-KR", "음양각을 생성할 닫힘 커브들을 선택하세요"), ("ja-JP", "彫刻にする閉じたカーブを選択"), ("zh-CN", "选择用于雕刻的封闭曲线"), ("zh-TW", "選擇用於雕刻的封閉曲線"), ("fr-FR", "Sélectionnez les courbes fermées de gravure"), ("de-DE", "Geschlossene Gravurkurven wählen"), ("it-IT", "Seleziona le curve chiuse di incisione"), ("es-ES", "Seleccione las curvas cerradas de grabado"), ("cs-CZ", "Vyberte uzavřené křivky rytiny"), ("pl-PL", "Wybierz zamknięte krzywe grawerunku"), ("pt-PT", "Selecione as curvas fechadas de gravação"), ("pt-BR", "Selecione as curvas fechadas de gravação"), ("ru-RU", "Выберите замкнутые кривые гравировки"));
            L.RegSTR("Selected curves are not closed", ("en-US", "Selected curves are not closed"), ("ko-KR", "선택한 커브가 폐곡선이 아닙니다"), ("ja-JP", "選択したカーブは閉じていません"), ("zh-CN", "所选曲线不是封闭的"), ("zh-TW", "所選曲線不是封閉的"), ("fr-FR", "Les courbes sélectionnées ne sont pas fermées"), ("de-DE", "Die gewählten Kurven sind nicht geschlossen"), ("it-IT", "Le curve selezionate non sono chiuse"), ("es-ES", "Las curvas seleccionadas no están cerradas"), ("cs-CZ", "Vybrané křivky nejsou uzavřené"), ("pl-PL", "Wybrane krzywe nie są zamknięte"), ("pt-PT", "As curvas selecionadas não estão fechadas"), ("pt-BR", "As curvas selecionadas não estão fechadas"), ("ru-RU", "Выбранные кривые не замкнуты"));
            L.RegSTR("Select body surfaces or polysurfaces", ("en-US", "Select body surfaces or polysurfaces"), ("ko-KR", "바디 서피스나 폴리서피스를 선택하세요"), ("ja-JP", "ボディのサーフェスまたはポリサーフェスを選択"), ("zh-CN", "选择主体曲面或多重曲面"), ("zh-TW", "選擇主體曲面或多重曲面"), ("fr-FR", "Sélectionnez les surfaces ou polysurfaces du corps"), ("de-DE", "Körperflächen oder Polyflächen wählen"), ("it-IT", "Seleziona le superfici o polisuperfici del corpo"), ("es-ES", "Seleccione las superficies o polisuperficies del cuerpo"), ("cs-CZ", "Vyberte plochy nebo sdružené plochy těla"), ("pl-PL", "Wybierz powierzchnie lub polipowierzchnie korpusu"), ("pt-PT", "Selecione as superfícies ou polissuperfícies do corpo"), ("pt-BR", "Selecione as superfícies ou polissuperfícies do corpo"), ("ru-RU", "Выберите поверхности или полиповерхности тела"));
            L.RegSTR("Engraving options", ("en-US", "Engraving options"), ("ko-KR", "음양각 옵션"), ("ja-JP", "彫刻オプション"), ("zh-CN", "雕刻选项"), ("zh-TW", "雕刻選項"), ("fr-FR", "Options de gravure"), ("de-DE", "Gravuroptionen"), ("it-IT", "Opzioni di incisione"), ("es-ES", "Opciones de grabado"), ("cs-CZ", "Možnosti rytiny"), ("pl-PL", "Opcje grawerunku"), ("pt-PT", "Opções de gravação"), ("pt-BR", "Opções de gravação"), ("ru-RU", "Параметры гравировки"));
            L.RegSTR("Base point for direction", ("en-US", "Base point for direction"), ("ko-KR", "방향 설정을 위한 기준점"), ("ja-JP", "方向の基点"), ("zh-CN", "方向基点"), ("zh-TW", "方向基點"), ("fr-FR", "Point de base pour la direction"), ("de-DE", "Basispunkt für die Richtung"), ("it-IT", "Punto base per la direzione"), ("es-ES", "Punto base para la dirección"), ("cs-CZ", "Základní bod pro směr"), ("pl-PL", "Punkt bazowy kierunku"), ("pt-PT", "Ponto base para a direção"), ("pt-BR", "Ponto base para a direção"), ("ru-RU", "Базовая точка направления"));
            L.RegSTR("Second direction point", ("en-US", "Second direction point"), ("ko-KR", "방향 설정 두 번째 점"), ("ja-JP", "方向の2点目"), ("zh-CN", "方向第二点"), ("zh-TW", "方向第二點"), ("fr-FR", "Deuxième point de direction"), ("de-DE", "Zweiter Richtungspunkt"), ("it-IT", "Secondo punto di direzione"), ("es-ES", "Segundo punto de dirección"), ("cs-CZ", "Druhý bod směru"), ("pl-PL", "Drugi punkt kierunku"), ("pt-PT", "Segundo ponto de direção"), ("pt-BR", "Segundo ponto de direção"), ("ru-RU", "Вторая точка направления"));
            // Printed once per profile per body when the stored height is exactly zero, in which
            // case no geometry changes.
            L.RegSTR("Height is 0", ("en-US", "Height is 0"), ("ko-KR", "높이가 0입니다."), ("ja-JP", "高さが 0 です"), ("zh-CN", "高度为 0"), ("zh-TW", "高度為 0"), ("fr-FR", "La hauteur est 0"), ("de-DE", "Die Höhe ist 0"), ("it-IT", "L'altezza è 0"), ("es-ES", "La altura es 0"), ("cs-CZ", "Výška je 0"), ("pl-PL", "Wysokość wynosi 0"), ("pt-PT", "A altura é 0"), ("pt-BR", "A altura é 0"), ("ru-RU", "Высота равна 0"));
        }
        #endregion
        public mkEngraveCommand()
        {
            // Holds whichever instance was constructed last.
            Instance = this;
            RegisterLocalization();
        }

        public static mkEngraveCommand Instance { get; private set; }

        public override string EnglishName => "mkEngrave";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // License validation
            if (!LicenseValidator.ValidateOrPromptUser())
            {
                // A failed license check ends the command before any prompt appears.
                return Result.Cancel;
            }
            var curveSelectPrompt = L.STR("Select closed engraving curves");
            var curveNotClosedPrompt = L.STR("Selected curves are not closed");
            var breptSelectPrompt = L.STR("Select body surfaces or polysurfaces");
            var optionPrompt = L.STR("Engraving options");
            var directionBasePrompt = L.STR("Base point for direction");
            var directionSecondPrompt = L.STR("Second direction point");
            // The sign of this value picks the mode later: positive embosses, negative engraves,
            // zero does nothing; it is written back under the same key once options are confirmed.
            double height = galvaVex_Plugin.Instance.Settings.GetDouble("mkEngrave_height", 1.0);

            // Select multiple closed curves
            var goCrv = new GetObject();
            goCrv.SetCommandPrompt(curveSelectPrompt);
            goCrv.GeometryFilter = ObjectType.Curve;
            // GetMultiple(1, 0) requires at least one object and sets no upper limit.
            goCrv.GetMultiple(1, 0);
            if (goCrv.CommandResult() != Result.Success)
            {
                return goCrv.CommandResult();
            }

            // Collect closed curves
            List<Curve> profiles = new List<Curve>();
            // Open or non-curve picks are reported and skipped rather than ending the command.
            foreach (var objref in goCrv.Objects())
            {
                var curve = objref.Curve();
                if (curve != null && curve.IsClosed)
                {
                    profiles.Add(curve);
                }
                else
                {
                    RhinoApp.WriteLine(curveNotClosedPrompt);
                }
            }
            // Cancels only when none of the picked curves is closed.
            if (profiles.Count == 0)
            {
                return Result.Cancel;
            }

            // Select target breps
            var goBrep = new GetObject();
            goBrep.SetCommandPrompt(breptSelectPrompt);
            // Surfaces, SubD and polysurfaces are accepted here; each is turned into a brep by
            // EnsureBrep later, and bodies for which that yields null are left untouched.
            goBrep.GeometryFilter = ObjectType.Surface | ObjectType.SubD | ObjectType.PolysrfFilter;
            goBrep.GetMultiple(1, 0);
            if (goBrep.CommandResult() != Result.Success)
            {
                return goBrep.CommandResult();
            }

            // Only the first profile's plane is read, so its normal sets the initial direction for
            // every profile.
            profiles[0].TryGetPlane(out Plane plane);
            Vector3d direction = plane.ZAxis;
            // Compute projection start points: average centroid of all curves
            GadgetUtilities.GetCurvesCenterPoint(profiles, out Point3d curveCenter, out List<Point3d> pointsOnCurves);
            // Preview arrow length: a third of average curve length
            double arrowLength = profiles.Sum(c => c.GetLength()) / profiles.Count / 3.0;
            // Normalising and rescaling gives the arrow, and the fallback extrusion length further
            // down, the value arrowLength; curves of lengths 30 and 60 average 45, so each arrow
            // is 15 long.
            direction.Unitize();
            direction = direction * arrowLength;
            var previewLines = pointsOnCurves.Select(pt => new Line(pt, pt + direction)).ToList();
            // Once enabled the conduit keeps drawing until disabled, so both the cancel path and
            // the normal exit of the option loop switch it off and redraw.
            var conduit = new DirectionArrowConduit(previewLines);
            conduit.Enabled = true;
            doc.Views.Redraw();

            var optHeight = new OptionDouble(height);
            var go = new GetOption();
            go.SetCommandPrompt(optionPrompt);
            // Accepting nothing lets Enter end the loop with GetResult.Nothing and keep the
            // current settings.
            go.AcceptNothing(true);
            go.AddOptionDouble("Height", ref optHeight);
            // The returned indices are compared with go.Option().Index to tell which option was
            // clicked.
            int direction2Point = go.AddOption("Direction");
            int reversedDirection = go.AddOption("Flip");

            // Repeats until Enter or cancel; the Height option is stored in optHeight by Rhino and
            // needs no branch of its own.
            while (true)
            {
                var res = go.Get();
                if (res == GetResult.Nothing) break;
                if (res == GetResult.Cancel)
                {
                    conduit.Enabled = false;
                    doc.Views.Redraw();
                    return Result.Cancel;
                }
                if (res == GetResult.Option)
                {
                    if (go.Option().Index == direction2Point)
                    {
                        var gpBase = new GetPoint();
                        gpBase.SetCommandPrompt(directionBasePrompt);
                        // If either point pick is cancelled or fails, the direction stays as it
                        // was and the loop asks for options again.
                        var bres = gpBase.Get();
                        if (bres == GetResult.Point)
                        {
                            var gpSecond = new GetPoint();
                            gpSecond.SetCommandPrompt(directionSecondPrompt);
                            gpSecond.SetBasePoint(gpBase.Point(), true);
                            gpSecond.DrawLineFromPoint(gpBase.Point(), true);
                            var sres = gpSecond.Get();
                            if (sres == GetResult.Point)
                            {
                                Line tempLine = new Line(gpBase.Point(), gpSecond.Point());
                                // Coincident points are rejected so a zero vector is never
                                // unitised; the new direction is rescaled to arrowLength to keep
                                // the preview length.
                                if (tempLine.IsValid && tempLine.Length > 0)
                                {
                                    direction = tempLine.Direction;
                                    direction.Unitize();
                                    direction = direction * arrowLength;
                                }
                            }
                        }
                    }
                    else if (go.Option().Index == reversedDirection)
                    {
                        // Flip negates the vector and keeps its length.
                        direction *= -1;
                    }
                    // The preview lines are rebuilt after any option, including Height, which
                    // leaves them unchanged.
                    previewLines = pointsOnCurves.Select(pt => new Line(pt, pt + direction)).ToList();
                    conduit.Lines = previewLines;
                    doc.Views.Redraw();
                }
            }

            // The height is read only after Enter, so values typed during the loop take effect at
            // once and cancelled runs store nothing.
            height = optHeight.CurrentValue;
            conduit.Enabled = false;
            doc.Views.Redraw();
            galvaVex_Plugin.Instance.Settings.SetDouble("mkEngrave_height", height);

            // Create planar breps from profiles
            var profileBreps = Brep.CreatePlanarBreps(profiles, doc.ModelAbsoluteTolerance);
            // Fails when no planar brep can be made, after the height has already been saved.
            if (profileBreps == null || profileBreps.Length == 0)
            {
                return Result.Failure;
            }

            // Bodies are processed independently; every profile is applied to the same duplicate,
            // so the document object changes only through the Replace call at the end.
            foreach (var brepObjRef in goBrep.Objects())
            {
                var brep = GadgetUtilities.EnsureBrep(brepObjRef);
                if (brep != null)
                {
                    var modifiedBrep = brep.DuplicateBrep(); // 누적 적용용
                    foreach (var profile in profileBreps)
                    {
                        var areaProps = AreaMassProperties.Compute(profile);
                        // The start point is the area centroid, or the bounding-box centre when
                        // the mass properties cannot be computed.
                        Point3d startPt = areaProps != null ? areaProps.Centroid : profile.GetBoundingBox(false).Center;

                        // Project via Intersection.ProjectPointsToBreps (single point is valid as IEnumerable<Point3d>)
                        var projected = Intersection.ProjectPointsToBreps(
                            new List<Brep> { modifiedBrep },
                            new List<Point3d> { startPt },
                            direction,
                            doc.ModelAbsoluteTolerance
                        );
                        Point3d projPt = Point3d.Unset;
                        if (projected != null && projected.Length > 0)
                        {
                            // A single hit is taken as is; with several hits, the first whose
                            // direction from the start point has a dot product above 0.99 with the
                            // unit direction (within about 8 degrees) is used, so hits behind the
                            // start are skipped.
                            if (projected.Length == 1)
                            {
                                projPt = projected[0];
                            }
                            else
                            {
                                // 중심에서 투영된 점들 중 투영 방향과 가장 일치하는 점 선택
                                Vector3d projDir = direction;
                                projDir.Unitize();
                                foreach (var pPt in projected)
                                {
                                    Vector3d v = pPt - startPt;
                                    v.Unitize();
                                    if (Vector3d.Multiply(projDir, v) > 0.99)
                                    {
                                        projPt = pPt;
                                        break;
                                    }
                                }
                            }
                        }
                        // Without a usable hit projPt stays Unset and this profile is skipped for
                        // this body.
                        if (projPt.IsValid)
                        {
                            // 보정치: 프로파일 subD
                            var bbox = profile.GetBoundingBox(false);
                            // subD is the profile's extent along world X, whatever way the profile
                            // faces.
                            double subD = bbox.Max.X - bbox.Min.X;
                            double dist = startPt.DistanceTo(projPt);
                            Vector3d extrudeVec = projPt - startPt;
                            // When the start point already lies on the body within tolerance, the
                            // chosen direction and its length replace the zero vector, so the
                            // scaling below never divides by zero.
                            if (dist <= doc.ModelAbsoluteTolerance)
                            {
                                extrudeVec = direction;
                                dist = direction.Length;
                            }
                            // Scale the stretch so the cutter runs past the projected point: (dist
                            // + subD) / dist lengthens the vector by the profile's X extent, and
                            // the factor 5 stretches it further. With dist 2 and an X extent of 10
                            // the vector becomes 30 times its length, 60 units. If the projected
                            // point coincides with the start point, the chosen direction is used in
                            // its place.
                            extrudeVec *= (dist + subD) / dist * 5.0;
                            // The cutter is the profile swept along extrudeVec; a null result
                            // skips the profile.
                            var cutter = GadgetUtilities.ExtrudePlanarBrep(profile, extrudeVec, doc.ModelAbsoluteTolerance);
                            if (cutter != null)
                            {
                                // offsetV points back against the extrusion, scaled by the signed
                                // height: height 2 moves a piece 2 units toward the profile side,
                                // while height -2 moves it 2 units along the extrusion.
                                Vector3d offsetDir = -extrudeVec; offsetDir.Unitize();
                                var offsetV = offsetDir * height;

                                if (height > 0)
                                {
                                    // 양각: intersection 후 union
                                    var intersectBreps = Brep.CreateBooleanIntersection(modifiedBrep, cutter, doc.ModelAbsoluteTolerance);
                                    if (intersectBreps != null && intersectBreps.Length > 0)
                                    {
                                        // The shrunk intersection piece is moved by the signed
                                        // height against the extrude direction, then unioned back. A
                                        // positive height therefore raises the region of the body
                                        // under the outline.
                                        var modIntersect = GadgetUtilities.ShrinkTrimmedPolySurface(intersectBreps[0]);
                                        modIntersect.Transform(Transform.Translation(offsetV));
                                        // Only the first union result is kept; if the union fails,
                                        // modifiedBrep stays as it was and the next profile
                                        // continues from it.
                                        var subtractBreps = Brep.CreateBooleanUnion(new[] { modIntersect, modifiedBrep }, doc.ModelAbsoluteTolerance);
                                        if (subtractBreps != null && subtractBreps.Length > 0)
                                        {
                                            modifiedBrep = subtractBreps[0];
                                        }
                                    }
                                }
                                else if (height < 0)
                                {
                                    // 음각: cutter subtract brep
                                    var diff = Brep.CreateBooleanDifference(cutter, modifiedBrep, doc.ModelAbsoluteTolerance);
                                    if (diff != null && diff.Length > 0)
                                    {
                                        var shrinked = GadgetUtilities.ShrinkTrimmedPolySurface(diff[0]);
                                        shrinked.Transform(Transform.Translation(offsetV));
                                        // 음각
                                        var diffCut = Brep.CreateBooleanDifference(modifiedBrep, shrinked, doc.ModelAbsoluteTolerance);
                                        if (diffCut != null && diffCut.Length > 0)
                                        {
                                            modifiedBrep = diffCut[0];
                                        }
                                    }
                                }
                                else if (height == 0)
                                {
                                    RhinoApp.WriteLine(L.STR("Height is 0"));
                                }
                            }
                        }
                    }
                    // Replace original brep in doc
                    if (modifiedBrep != null && modifiedBrep.IsValid)
                    {
                        // Replace keeps the object's id and is skipped when the accumulated brep
                        // is null or invalid.
                        doc.Objects.Replace(brepObjRef.ObjectId, modifiedBrep);
                    }
                }
            }
            doc.Views.Redraw();
            // Success is returned even when some profiles or bodies were skipped along the way.
            return Result.Success;
        }
    }
}
