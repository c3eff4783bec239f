/*
 * Moves the selected control points (grips) onto a plane that contains two picked points and the
 * active view's construction-plane normal. RunCommand gathers the grips and the two points. It
 * builds that plane, projects each grip onto it, and groups the new locations by the object that
 * owns the grip. CommitGripUpdates then writes those locations back and rebuilds each owner once.
 * The other grip-editing commands call it too. Redraw stays off while the owners are replaced and
 * is turned back on afterwards.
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
    public class SetPtLinearCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        /// <summary>
        /// Publishes the instance through Instance and registers the prompt translations once, so
        /// every later L.STR call in RunCommand finds its key.
        /// </summary>
        public SetPtLinearCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static SetPtLinearCommand Instance { get; private set; }

        public override string EnglishName => "SetPtLinear";

        private void RegisterLocalization()
        {
            // Each key must match the text later passed to L.STR exactly, trailing period
            // included; every key is paired with one text per culture name.
            L.RegSTR("Select control points.",
                ("en-US", "Select control points."), ("ko-KR", "제어점들을 선택하세요."), ("ja-JP", "制御点を選択。"),
                ("zh-CN", "选择控制点。"), ("zh-TW", "選取控制點。"), ("fr-FR", "Sélectionnez les points de contrôle."),
                ("de-DE", "Kontrollpunkte wählen."), ("it-IT", "Selezionare i punti di controllo."), ("es-ES", "Seleccione los puntos de control."),
                ("cs-CZ", "Vyberte řídicí body."), ("pl-PL", "Wybierz punkty kontrolne."), ("pt-PT", "Selecione os pontos de controlo."),
                ("pt-BR", "Selecione os pontos de controlo."), ("ru-RU", "Выберите контрольные точки."));

            L.RegSTR("Pick the first point.",
                ("en-US", "Pick the first point."), ("ko-KR", "첫번째 점을 입력하세요."), ("ja-JP", "1点目を指定。"),
                ("zh-CN", "拾取第一点。"), ("zh-TW", "選取第一點。"), ("fr-FR", "Pointez le premier point."),
                ("de-DE", "Ersten Punkt wählen."), ("it-IT", "Indicare il primo punto."), ("es-ES", "Designe el primer punto."),
                ("cs-CZ", "Zadejte první bod."), ("pl-PL", "Wskaż pierwszy punkt."), ("pt-PT", "Indique o primeiro ponto."),
                ("pt-BR", "Indique o primeiro ponto."), ("ru-RU", "Укажите первую точку."));

            L.RegSTR("Pick second point.",
                ("en-US", "Pick second point."), ("ko-KR", "두번째 점을 입력하세요."), ("ja-JP", "2点目を指定。"),
                ("zh-CN", "拾取第二点。"), ("zh-TW", "選取第二點。"), ("fr-FR", "Pointez le deuxième point."),
                ("de-DE", "Zweiten Punkt wählen."), ("it-IT", "Indicare il secondo punto."), ("es-ES", "Designe el segundo punto."),
                ("cs-CZ", "Zadejte druhý bod."), ("pl-PL", "Wskaż drugi punkt."), ("pt-PT", "Indique o segundo ponto."),
                ("pt-BR", "Indique o segundo ponto."), ("ru-RU", "Укажите вторую точку."));

            L.RegSTR("The second point should not be the same as the first point.",
                ("en-US", "The second point should not be the same as the first point."), ("ko-KR", "두번째 점은 첫번째 점과 같을 수 없습니다."), ("ja-JP", "2点目は1点目と同じにできません。"),
                ("zh-CN", "第二点不能与第一点相同。"), ("zh-TW", "第二點不能與第一點相同。"), ("fr-FR", "Le deuxième point ne doit pas être identique au premier."),
                ("de-DE", "Der zweite Punkt darf nicht mit dem ersten identisch sein."), ("it-IT", "Il secondo punto non deve coincidere con il primo."), ("es-ES", "El segundo punto no debe ser igual al primero."),
                ("cs-CZ", "Druhý bod nesmí být shodný s prvním."), ("pl-PL", "Drugi punkt nie może być taki sam jak pierwszy."), ("pt-PT", "O segundo ponto não pode ser igual ao primeiro."),
                ("pt-BR", "O segundo ponto não pode ser igual ao primeiro."), ("ru-RU", "Вторая точка не должна совпадать с первой."));

            L.RegSTR("Plane is not defined.",
                ("en-US", "Plane is not defined."), ("ko-KR", "평면이 정의되지 않았습니다."), ("ja-JP", "平面が定義されていません。"),
                ("zh-CN", "未定义平面。"), ("zh-TW", "未定義平面。"), ("fr-FR", "Le plan n'est pas défini."),
                ("de-DE", "Ebene ist nicht definiert."), ("it-IT", "Il piano non è definito."), ("es-ES", "El plano no está definido."),
                ("cs-CZ", "Rovina není definována."), ("pl-PL", "Płaszczyzna nie jest zdefiniowana."), ("pt-PT", "O plano não está definido."),
                ("pt-BR", "O plano não está definido."), ("ru-RU", "Плоскость не определена."));
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A failed or declined license check ends the command as Cancel before any input is
            // requested.
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            var go = new GetObject();
            go.SetCommandPrompt(L.STR("Select control points."));
            go.GeometryFilter = ObjectType.Grip;
            // Minimum 1 and maximum 0 accept any number of grips, at least one; a cancelled
            // selection returns the selector's own result unchanged.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            var gp = new GetPoint();
            gp.SetCommandPrompt(L.STR("Pick the first point."));
            if (gp.Get() != GetResult.Point)
                return Result.Cancel;
            var p0 = gp.Point();

            gp.SetCommandPrompt(L.STR("Pick second point."));
            // The base point and the rubber-band line from p0 show the direction being defined
            // while the second point is picked.
            gp.SetBasePoint(p0, true);
            gp.DrawLineFromPoint(p0, true);
            Point3d p1;
            // Picks are asked for again until the two points are farther apart than
            // ModelAbsoluteTolerance; with a tolerance of 0.001, a pick 0.0005 from p0 prints the
            // warning and loops, and Escape leaves as Cancel.
            while (true)
            {
                if (gp.Get() != GetResult.Point)
                    return Result.Cancel;
                p1 = gp.Point();
                if (p0.DistanceTo(p1) > doc.ModelAbsoluteTolerance)
                    break;
                RhinoApp.WriteLine(L.STR("The second point should not be the same as the first point."));
            }

            var view = doc.Views.ActiveView;
            var plane = view.MainViewport.ConstructionPlane();
            // p2 makes the plane contain the p0–p1 line and the construction-plane normal: with
            // World XY, p0 = (0,0,0) and p1 = (10,0,0), p2 is (0,0,1), the plane is the XZ plane,
            // and a grip at (3,5,2) lands on (3,0,2).
            Point3d p2 = p0 + plane.ZAxis;
            var targetPlane = new Plane(p0, p1, p2);
            // The plane is invalid when p0–p1 runs along the construction-plane normal, for
            // example p1 = (0,0,5) in World XY, because the three points are then collinear.
            if (!targetPlane.IsValid)
            {
                RhinoApp.WriteLine(L.STR("Plane is not defined."));
                return Result.Failure;
            }

            // Redraw is switched off so that replacing several owner objects does not repaint the
            // views once per object.
            doc.Views.RedrawEnabled = false;

            // Grips are grouped by owner id so that each owning object is rebuilt only once, with
            // all of its moved grips applied together.
            var ownerGrips = new Dictionary<System.Guid, List<(GripObject grip, Point3d newLocation)>>();
            foreach (var objRef in go.Objects())
            {
                if (objRef.Object() is GripObject grip)
                {
                    // ClosestPoint drops the grip straight onto the plane along its normal, so any
                    // movement within the plane is kept.
                    Point3d newLocation = targetPlane.ClosestPoint(grip.CurrentLocation);
                    if (!ownerGrips.ContainsKey(grip.OwnerId))
                    {
                        ownerGrips[grip.OwnerId] = new List<(GripObject, Point3d)>();
                    }
                    ownerGrips[grip.OwnerId].Add((grip, newLocation));
                }
            }

            CommitGripUpdates(doc, ownerGrips);

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }

        /// <summary>
        /// Applies grouped grip moves to the document and is shared with the other grip commands.
        /// For each owner id it looks the object up again and skips owners that are gone or have no
        /// grips. It writes each new location into the owner's grip array by the grip's Index, then
        /// calls GripUpdate once for that owner.
        /// </summary>
        internal static void CommitGripUpdates(RhinoDoc doc, Dictionary<System.Guid, List<(GripObject grip, Point3d newLocation)>> ownerGrips)
        {
            foreach (var ownerGroup in ownerGrips)
            {
                var rhinoObj = doc.Objects.FindId(ownerGroup.Key);
                if (rhinoObj == null) continue;

                var allGrips = rhinoObj.GetGrips();
                if (allGrips == null) continue;

                foreach (var (grip, newLocation) in ownerGroup.Value)
                {
                    // Indices outside the owner's current grip array are skipped instead of
                    // throwing.
                    if (grip.Index >= 0 && grip.Index < allGrips.Length)
                    {
                        allGrips[grip.Index].CurrentLocation = newLocation;
                    }
                }

                // The true argument makes GripUpdate replace the original object with the edited
                // one, so it runs only after all of this owner's grips have been set.
                doc.Objects.GripUpdate(rhinoObj, true);
            }
        }
    }
}
