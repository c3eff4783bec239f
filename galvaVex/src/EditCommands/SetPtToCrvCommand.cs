/*
 * Snaps the selected control points onto a picked curve, either in full 3D or only within the
 * active construction plane. The Planar toggle starts from a stored plugin setting, and the chosen
 * value is saved back once a curve is picked. In planar mode both the curve and each grip are
 * projected onto the construction plane. The grip is then shifted by the in-plane offset to the
 * projected curve, which keeps its height above the plane. The new locations are grouped by owner
 * and written back through SetPtLinearCommand.CommitGripUpdates.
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
    public class SetPtToCrvCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        public SetPtToCrvCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static SetPtToCrvCommand Instance { get; private set; }

        public override string EnglishName => "SetPtToCrv";

        private void RegisterLocalization()
        {
            L.RegSTR("Select control points",
                ("en-US", "Select control points"), ("ko-KR", "커브에 정렬할 제어점들을 선택하세요"), ("ja-JP", "制御点を選択"),
                ("zh-CN", "选择控制点"), ("zh-TW", "選取控制點"), ("fr-FR", "Sélectionnez les points de contrôle"),
                ("de-DE", "Kontrollpunkte wählen"), ("it-IT", "Selezionare i punti di controllo"), ("es-ES", "Seleccione los puntos de control"),
                ("cs-CZ", "Vyberte řídicí body"), ("pl-PL", "Wybierz punkty kontrolne"), ("pt-PT", "Selecione os pontos de controlo"),
                ("pt-BR", "Selecione os pontos de controlo"), ("ru-RU", "Выберите контрольные точки"));

            L.RegSTR("Select a target curve",
                ("en-US", "Select a target curve"), ("ko-KR", "대상 커브를 선택하세요"), ("ja-JP", "ターゲットカーブを選択"),
                ("zh-CN", "选择目标曲线"), ("zh-TW", "選取目標曲線"), ("fr-FR", "Sélectionnez une courbe cible"),
                ("de-DE", "Zielkurve wählen"), ("it-IT", "Selezionare una curva di destinazione"), ("es-ES", "Seleccione una curva de destino"),
                ("cs-CZ", "Vyberte cílovou křivku"), ("pl-PL", "Wybierz krzywą docelową"), ("pt-PT", "Selecione uma curva de destino"),
                ("pt-BR", "Selecione uma curva de destino"), ("ru-RU", "Выберите целевую кривую"));

            L.RegSTR("Planar",
                ("en-US", "Planar"), ("ko-KR", "평면기준이동"), ("ja-JP", "平面"),
                ("zh-CN", "平面"), ("zh-TW", "平面"), ("fr-FR", "Planaire"),
                ("de-DE", "Planar"), ("it-IT", "Planare"), ("es-ES", "Planar"),
                ("cs-CZ", "Rovinne"), ("pl-PL", "Planarnie"), ("pt-PT", "Planar"),
                ("pt-BR", "Planar"), ("ru-RU", "Плоско"));
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            var go = new GetObject();
            go.SetCommandPrompt(L.STR("Select control points"));
            go.GeometryFilter = ObjectType.Grip;
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            // The setting defaults to true when it has never been saved, so the first run starts
            // in planar mode.
            bool planar = galvaVex_Plugin.Instance.Settings.GetBool("setpttocrv_planar", true);
            var gs = new GetObject();
            gs.SetCommandPrompt(L.STR("Select a target curve"));
            gs.GeometryFilter = ObjectType.Curve;
            // The toggle shows "Yes" for true and "No" for false and opens with the stored value.
            var toggle = new OptionToggle(planar, "No", "Yes");
            gs.AddOptionToggle(L.STR("Planar"), ref toggle);

            while (true)
            {
                var res = gs.Get();
                // Clicking the Planar option flips the toggle and asks for the curve again without
                // leaving the loop.
                if (res == GetResult.Option)
                    continue;

                if (res != GetResult.Object)
                    return Result.Cancel;

                // The toggle is read only after a curve is picked, and it is saved before the
                // curve check so that the next run starts with the same choice.
                planar = toggle.CurrentValue;
                galvaVex_Plugin.Instance.Settings.SetBool("setpttocrv_planar", planar);

                var curve = gs.Object(0).Curve();
                if (curve == null)
                    return Result.Failure;

                // PlanarProjection flattens geometry onto the active construction plane along its
                // normal.
                var projXform = Transform.PlanarProjection(doc.Views.ActiveView.MainViewport.ConstructionPlane());
                Curve projCrv = null;
                if (planar)
                {
                    // The curve is duplicated first, so the projection never alters the curve in
                    // the document.
                    projCrv = curve.DuplicateCurve();
                    projCrv.Transform(projXform);
                }

                doc.Views.RedrawEnabled = false;

                var ownerGrips = new Dictionary<System.Guid, List<(GripObject grip, Point3d newLocation)>>();
                foreach (var objRef in go.Objects())
                {
                    if (objRef.Object() is GripObject grip)
                    {
                        var oldLoc = grip.CurrentLocation;
                        Point3d newLoc;

                        if (planar)
                        {
                            var offCrvPt = oldLoc;
                            offCrvPt.Transform(projXform);
                            // A grip whose closest point cannot be found is left where it is and
                            // is not added to any owner group.
                            if (!projCrv.ClosestPoint(offCrvPt, out double t))
                                continue;
                            // Only the in-plane offset is added, so height is kept: with World XY
                            // and a curve from (0,0,10) to (10,0,10), a grip at (3,4,7) projects
                            // to (3,4,0), the nearest projected-curve point is (3,0,0), and the
                            // grip moves to (3,0,7).
                            newLoc = oldLoc + (projCrv.PointAt(t) - offCrvPt);
                        }
                        else
                        {
                            if (!curve.ClosestPoint(oldLoc, out double t))
                                continue;
                            // Without Planar the grip jumps onto the 3D curve itself: in the same
                            // example, (3,4,7) moves to (3,0,10).
                            newLoc = curve.PointAt(t);
                        }

                        if (!ownerGrips.ContainsKey(grip.OwnerId))
                        {
                            ownerGrips[grip.OwnerId] = new List<(GripObject, Point3d)>();
                        }
                        ownerGrips[grip.OwnerId].Add((grip, newLoc));
                    }
                }

                SetPtLinearCommand.CommitGripUpdates(doc, ownerGrips);

                doc.Views.RedrawEnabled = true;
                doc.Views.Redraw();
                // The loop exits after a single curve has been applied; it repeats only for option
                // clicks.
                break;
            }

            return Result.Success;
        }
    }
}
