/*
 * Flattens the chosen control points onto a straight 3D line. The user picks grips first, then two
 * points that define the line. Each grip's target is its perpendicular projection onto the line
 * through those points. Targets are collected per owning object and passed in one call to
 * SetPtLinearCommand.CommitGripUpdates, which applies them. Redraw is turned off only after all
 * picks succeed, so a cancelled pick leaves the document and view unchanged.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using galvaVex.Utilities;

namespace galvaVex.EditCommands
{
    public class SetPtLinear3DCommand : Command
    {
        public SetPtLinear3DCommand()
        {
            // Each construction replaces the static Instance, so it points to the most recently
            // created command object.
            Instance = this;
            RegisterLocalization();
        }

        public static SetPtLinear3DCommand Instance { get; private set; }

        public override string EnglishName => "SetPtLinear3D";

        /// <summary>
        /// The localizer is filled in the constructor before RunCommand can call L.STR, so every
        /// prompt lookup finds a registered entry.
        /// </summary>
        private readonly ZensaVan.Localization.Localizer L = ZensaVan.Localization.Localizer.Create();

        private void RegisterLocalization()
        {
            // The first argument is the key that L.STR looks up later, and RunCommand passes this
            // exact English literal, so the key and the call must be changed together.
            L.RegSTR("Select control points.",
                ("en-US", "Select control points."),
                ("ko-KR", "제어점들을 선택하세요."),
                ("ja-JP", "制御点を選択。"),
                ("zh-CN", "选择控制点。"),
                ("zh-TW", "選取控制點。"),
                ("fr-FR", "Sélectionnez les points de contrôle."),
                ("de-DE", "Kontrollpunkte wählen."),
                ("it-IT", "Selezionare i punti di controllo."),
                ("es-ES", "Seleccione los puntos de control."),
                ("cs-CZ", "Vyberte řídicí body."),
                ("pl-PL", "Wybierz punkty kontrolne."),
                ("pt-PT", "Selecione os pontos de controlo."),
                ("pt-BR", "Selecione os pontos de controlo."),
                ("ru-RU", "Выберите контрольные точки."));
            L.RegSTR("Pick the first point.",
                ("en-US", "Pick the first point."),
                ("ko-KR", "첫번째 점을 입력하세요."),
                ("ja-JP", "1点目を指定。"),
                ("zh-CN", "拾取第一点。"),
                ("zh-TW", "選取第一點。"),
                ("fr-FR", "Pointez le premier point."),
                ("de-DE", "Ersten Punkt wählen."),
                ("it-IT", "Indicare il primo punto."),
                ("es-ES", "Designe el primer punto."),
                ("cs-CZ", "Zadejte první bod."),
                ("pl-PL", "Wskaż pierwszy punkt."),
                ("pt-PT", "Indique o primeiro ponto."),
                ("pt-BR", "Indique o primeiro ponto."),
                ("ru-RU", "Укажите первую точку."));
            L.RegSTR("Pick second point.",
                ("en-US", "Pick second point."),
                ("ko-KR", "두번째 점을 입력하세요."),
                ("ja-JP", "2点目を指定。"),
                ("zh-CN", "拾取第二点。"),
                ("zh-TW", "選取第二點。"),
                ("fr-FR", "Pointez le deuxième point."),
                ("de-DE", "Zweiten Punkt wählen."),
                ("it-IT", "Indicare il secondo punto."),
                ("es-ES", "Designe el segundo punto."),
                ("cs-CZ", "Zadejte druhý bod."),
                ("pl-PL", "Wskaż drugi punkt."),
                ("pt-PT", "Indique o segundo ponto."),
                ("pt-BR", "Indique o segundo ponto."),
                ("ru-RU", "Укажите вторую точку."));
            L.RegSTR("The second point should not be the same as the first point.",
                ("en-US", "The second point should not be the same as the first point."),
                ("ko-KR", "두번째 점은 첫번째 점과 같을 수 없습니다."),
                ("ja-JP", "2点目は1点目と同じにできません。"),
                ("zh-CN", "第二点不能与第一点相同。"),
                ("zh-TW", "第二點不能與第一點相同。"),
                ("fr-FR", "Le deuxième point ne doit pas être identique au premier."),
                ("de-DE", "Der zweite Punkt darf nicht mit dem ersten identisch sein."),
                ("it-IT", "Il secondo punto non deve coincidere con il primo."),
                ("es-ES", "El segundo punto no debe ser igual al primero."),
                ("cs-CZ", "Druhý bod nesmí být shodný s prvním."),
                ("pl-PL", "Drugi punkt nie może być taki sam jak pierwszy."),
                ("pt-PT", "O segundo ponto não pode ser igual ao primeiro."),
                ("pt-BR", "O segundo ponto não pode ser igual ao primeiro."),
                ("ru-RU", "Вторая точка не должна совпадать с первой."));
        }

        protected override Result RunCommand(RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            // The license is checked before any prompt, so a refusal ends the command with nothing
            // selected or moved.
            if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            var go = new GetObject();
            go.SetCommandPrompt(L.STR("Select control points."));
            go.GeometryFilter = ObjectType.Grip;
            // At least one grip is needed and there is no upper limit; cancelling returns the
            // picker's own result.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            // The same GetPoint is reused for the second pick, with the first point set as its
            // base point and rubber-band anchor.
            var gp = new GetPoint();
            gp.SetCommandPrompt(L.STR("Pick the first point."));
            if (gp.Get() != GetResult.Point) return Result.Cancel;
            Point3d startPt = gp.Point();

            gp.SetCommandPrompt(L.STR("Pick second point."));
            gp.SetBasePoint(startPt, true);
            gp.DrawLineFromPoint(startPt, true);

            Point3d endPt;
            while (true)
            {
                // Any result other than a point, such as Escape, cancels here; redraw has not been
                // disabled yet, so nothing needs restoring.
                if (gp.Get() != GetResult.Point) return Result.Cancel;
                endPt = gp.Point();
                // A second point within model tolerance of the first would give a zero-length
                // line, so the user is asked to pick again.
                if (startPt.DistanceTo(endPt) > doc.ModelAbsoluteTolerance) break;
                RhinoApp.WriteLine(L.STR("The second point should not be the same as the first point."));
            }

            // Worked example: with a line from (0,0,0) to (10,0,0), a grip at (3,4,5) goes to
            // (3,0,0), and a grip at (15,2,0) goes to (15,0,0), past the picked end.
            var spLn = new Line(startPt, endPt);
            // Redraw stays off while grips are moved, so the view refreshes only once at the end.
            doc.Views.RedrawEnabled = false;

            // Grips are grouped by owner object, so each object can have all of its grip moves
            // applied together.
            var updated = new Dictionary<Guid, List<(GripObject grip, Point3d newPos)>>();
            foreach (var objRef in go.Objects())
            {
                // A picked object that does not cast to GripObject is skipped without an error.
                var grip = objRef.Object() as GripObject;
                if (grip != null)
                {
                    // With false, the line is treated as infinite, so points can land beyond
                    // either picked end; each grip moves perpendicular onto the line.
                    Point3d closestPt = spLn.ClosestPoint(grip.CurrentLocation, false);
                    // The first grip of an owner creates its list, and later grips of the same
                    // owner are appended in the order they were picked.
                    if (!updated.ContainsKey(grip.OwnerId))
                        updated[grip.OwnerId] = new List<(GripObject, Point3d)>();
                    updated[grip.OwnerId].Add((grip, closestPt));
                }
            }

            // The grouped targets are handed to SetPtLinearCommand's shared routine, which applies
            // the grip moves; this command only works out where each grip should go.
            SetPtLinearCommand.CommitGripUpdates(doc, updated);

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            return Result.Success;
        }
    }
}
