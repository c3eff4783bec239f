/*
 * Moves the selected control points onto the single plane that best fits their current positions,
 * which flattens them. The positions are collected first, a plane is fitted to them, and each grip
 * is then dropped onto that plane. The results are grouped by owner and written back through
 * SetPtLinearCommand.CommitGripUpdates, with redraw switched off during the write-back.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using System.Collections.Generic;

namespace galvaVex.EditCommands
{
    public class SetPtToFitPlaneCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        public SetPtToFitPlaneCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static SetPtToFitPlaneCommand Instance { get; private set; }

        public override string EnglishName => "SetPtToFitPlane";

        private void RegisterLocalization()
        {
            L.RegSTR("Select control points to fit on plane",
                ("en-US", "Select control points to fit on plane"), ("ko-KR", "평면 정렬할 제어점들을 선택하세요"), ("ja-JP", "平面にフィットさせる制御点を選択"),
                ("zh-CN", "选择要拟合到平面的控制点"), ("zh-TW", "選取要擬合到平面的控制點"), ("fr-FR", "Sélectionnez les points de contrôle à ajuster sur un plan"),
                ("de-DE", "Kontrollpunkte zum Einpassen in eine Ebene wählen"), ("it-IT", "Selezionare i punti di controllo da adattare al piano"), ("es-ES", "Seleccione los puntos de control a ajustar al plano"),
                ("cs-CZ", "Vyberte řídicí body k proložení rovinou"), ("pl-PL", "Wybierz punkty kontrolne do dopasowania do płaszczyzny"), ("pt-PT", "Selecione os pontos de controlo a ajustar ao plano"),
                ("pt-BR", "Selecione os pontos de controlo a ajustar ao plano"), ("ru-RU", "Выберите контрольные точки для подгонки под плоскость"));
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            var go = new GetObject();
            go.SetCommandPrompt(L.STR("Select control points to fit on plane"));
            go.GeometryFilter = ObjectType.Grip;
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            // grips and pts are parallel lists, so index i in one always refers to the same grip
            // as index i in the other, and the projection loop relies on this.
            var grips = new List<GripObject>();
            var pts = new List<Point3d>();
            foreach (var objRef in go.Objects())
            {
                if (objRef.Object() is GripObject grip)
                {
                    grips.Add(grip);
                    pts.Add(grip.CurrentLocation);
                }
            }

            // At least three grips are needed to fit a plane; fewer ends the command as Cancel
            // without any message or change.
            if (grips.Count < 3)
                return Result.Cancel;

            // Any fit result other than Success ends the command as Failure before anything is
            // moved.
            if (Plane.FitPlaneToPoints(pts, out Plane targetPlane) != PlaneFitResult.Success)
                return Result.Failure;

            doc.Views.RedrawEnabled = false;

            var ownerGrips = new Dictionary<System.Guid, List<(GripObject grip, Point3d newLocation)>>();
            for (int i = 0; i < grips.Count; i++)
            {
                var grip = grips[i];
                // Each grip moves along the fitted plane's normal to its closest point on it, so
                // four corners of a unit square with one corner raised by 0.1 all end up on one
                // tilted plane, and each moves only a small distance.
                Point3d newLocation = targetPlane.ClosestPoint(pts[i]);
                if (!ownerGrips.ContainsKey(grip.OwnerId))
                {
                    ownerGrips[grip.OwnerId] = new List<(GripObject, Point3d)>();
                }
                ownerGrips[grip.OwnerId].Add((grip, newLocation));
            }

            SetPtLinearCommand.CommitGripUpdates(doc, ownerGrips);

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
