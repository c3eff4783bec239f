using galvaVex.Utilities;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

namespace galvaVex.SolidCommands
{
    /// <summary>
    /// Runs as a script runner so the hatch macro started at the end of the command can be executed
    /// from inside it.
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class CastVectorShadowCommand : Command
    {
        /// <summary>
        /// One localizer per command instance; strings are registered in the constructor, so every
        /// key used by STR must appear in RegisterLocalization.
        /// </summary>
        readonly Localizer L = Localizer.Create();

        void RegisterLocalization()
        {
            
            L.RegSTR("Select casters", [
                ("en-US", "Select objects that cast shadows"),
                ("ko-KR", "그림자를 생성할 개체들을 선택하세요."),
                ("ja-JP", "影を落とすオブジェクトを選択"),
                ("zh-CN", "选择投射阴影的物件"),
                ("zh-TW", "選取投射陰影的物件"),
                ("fr-FR", "Sélectionnez les objets qui projettent des ombres"),
                ("de-DE", "Objekte wählen, die Schatten werfen"),
                ("it-IT", "Selezionare gli oggetti che proiettano ombre"),
                ("es-ES", "Seleccione los objetos que proyectan sombras"),
                ("cs-CZ", "Vyberte objekty vrhající stíny"),
                ("pl-PL", "Wybierz obiekty rzucające cienie"),
                ("pt-PT", "Selecione os objetos que projetam sombras"),
                ("pt-BR", "Selecione os objetos que projetam sombras"),
                ("ru-RU", "Выберите объекты, отбрасывающие тени"),]);
            L.RegSTR("Select receivers", [
                ("en-US", "Select objects that receive shadows (Press Enter for lower XY plane)"),
                ("ko-KR", "그림자를 받는 개체들을 선택하세요. 개체의 낮은 점 XY평면을 사용하려면 엔터를 누르세요."),
                ("ja-JP", "影を受けるオブジェクトを選択 (Enter で下側の XY 平面)"),
                ("zh-CN", "选择接收阴影的物件(按 Enter 使用下方 XY 平面)"),
                ("zh-TW", "選取接收陰影的物件(按 Enter 使用下方 XY 平面)"),
                ("fr-FR", "Sélectionnez les objets qui reçoivent les ombres (Entrée pour le plan XY inférieur)"),
                ("de-DE", "Objekte wählen, die Schatten empfangen (Eingabe für untere XY-Ebene)"),
                ("it-IT", "Selezionare gli oggetti che ricevono ombre (Invio per il piano XY inferiore)"),
                ("es-ES", "Seleccione los objetos que reciben sombras (Intro para el plano XY inferior)"),
                ("cs-CZ", "Vyberte objekty přijímající stíny (Enter pro spodní rovinu XY)"),
                ("pl-PL", "Wybierz obiekty odbierające cienie (Enter dla dolnej płaszczyzny XY)"),
                ("pt-PT", "Selecione os objetos que recebem sombras (Enter para o plano XY inferior)"),
                ("pt-BR", "Selecione os objetos que recebem sombras (Enter para o plano XY inferior)"),
                ("ru-RU", "Выберите объекты, принимающие тени (Enter — нижняя плоскость XY)"),]);
            L.RegSTR("Direction start", [
                ("en-US", "Select Start-point of the direction"),
                ("ko-KR", "방향의 시작점을 선택하세요."),
                ("ja-JP", "方向の始点を選択"),
                ("zh-CN", "选择方向的起点"),
                ("zh-TW", "選取方向的起點"),
                ("fr-FR", "Sélectionnez le point de départ de la direction"),
                ("de-DE", "Startpunkt der Richtung wählen"),
                ("it-IT", "Selezionare il punto iniziale della direzione"),
                ("es-ES", "Seleccione el punto inicial de la dirección"),
                ("cs-CZ", "Vyberte počáteční bod směru"),
                ("pl-PL", "Wybierz punkt początkowy kierunku"),
                ("pt-PT", "Selecione o ponto inicial da direção"),
                ("pt-BR", "Selecione o ponto inicial da direção"),
                ("ru-RU", "Выберите начальную точку направления"),]);
            L.RegSTR("Direction end", [
                ("en-US", "Select End-point of the direction"),
                ("ko-KR", "방향의 끝점을 선택하세요."),
                ("ja-JP", "方向の終点を選択"),
                ("zh-CN", "选择方向的终点"),
                ("zh-TW", "選取方向的終點"),
                ("fr-FR", "Sélectionnez le point final de la direction"),
                ("de-DE", "Endpunkt der Richtung wählen"),
                ("it-IT", "Selezionare il punto finale della direzione"),
                ("es-ES", "Seleccione el punto final de la dirección"),
                ("cs-CZ", "Vyberte koncový bod směru"),
                ("pl-PL", "Wybierz punkt końcowy kierunku"),
                ("pt-PT", "Selecione o ponto final da direção"),
                ("pt-BR", "Selecione o ponto final da direção"),
                ("ru-RU", "Выберите конечную точку направления"),]);
            L.RegSTR("No silhouette", [
                ("en-US", "No silhouette was found for that direction."),
                ("ko-KR", "그 방향에서는 실루엣을 찾지 못했습니다."),
                ("ja-JP", "その方向ではシルエットが見つかりませんでした。"),
                ("zh-CN", "在该方向上未找到轮廓。"),
                ("zh-TW", "在該方向上未找到輪廓。"),
                ("fr-FR", "Aucune silhouette trouvée dans cette direction."),
                ("de-DE", "Für diese Richtung wurde keine Silhouette gefunden."),
                ("it-IT", "Nessuna silhouette trovata per quella direzione."),
                ("es-ES", "No se encontró ninguna silueta en esa dirección."),
                ("cs-CZ", "V tomto směru nebyla nalezena žádná silueta."),
                ("pl-PL", "Nie znaleziono sylwetki w tym kierunku."),
                ("pt-PT", "Nenhuma silhueta encontrada nessa direção."),
                ("pt-BR", "Nenhuma silhueta encontrada nessa direção."),
                ("ru-RU", "Для этого направления силуэт не найден."),]);
            L.RegSTR("Nothing landed", [
                ("en-US", "The shadow did not land on the receiving objects."),
                ("ko-KR", "그림자가 받는 개체에 닿지 않았습니다."),
                ("ja-JP", "影が受けるオブジェクトに届きませんでした。"),
                ("zh-CN", "阴影未落在接收物件上。"),
                ("zh-TW", "陰影未落在接收物件上。"),
                ("fr-FR", "L'ombre n'a pas atteint les objets récepteurs."),
                ("de-DE", "Der Schatten traf die empfangenden Objekte nicht."),
                ("it-IT", "L'ombra non ha raggiunto gli oggetti riceventi."),
                ("es-ES", "La sombra no llegó a los objetos receptores."),
                ("cs-CZ", "Stín nedopadl na přijímající objekty."),
                ("pl-PL", "Cień nie padł na obiekty odbierające."),
                ("pt-PT", "A sombra não atingiu os objetos recetores."),
                ("pt-BR", "A sombra não atingiu os objetos recetores."),
                ("ru-RU", "Тень не попала на принимающие объекты."),]);

        }

        public CastVectorShadowCommand()
        {
            // Instance is set before registration, and a later construction would overwrite it.
            Instance = this;
            RegisterLocalization();
        }

        /// <summary>Instance of the command class, set in the constructor.</summary>
        public static CastVectorShadowCommand Instance { get; private set; }

        /// <summary>Name of the command as it appears in the Rhino command list.</summary>
        public override string EnglishName => "CastVectorShadow";



        /// <summary>
        /// Casts the outlines of the selected objects along a picked direction onto
        /// the receiving objects, or onto a ground rectangle under the casters when
        /// no receivers are picked. The landed curves are added, selected and, when
        /// closed and coplanar, hatched.
        /// </summary>
        /// <param name="doc">The Rhino document.</param>
        /// <param name="mode">The run mode.</param>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser()) { return Result.Cancel; }

            var tol = doc.ModelAbsoluteTolerance;
            var angle = doc.ModelAngleToleranceRadians;

            var goCaster = new GetObject();
            goCaster.SetCommandPrompt(L.STR("Select casters"));
            goCaster.GeometryFilter = ObjectType.Brep | ObjectType.Surface | ObjectType.Extrusion;
            // At least one caster is required; zero as the maximum lets any number be picked.
            goCaster.GetMultiple(1, 0);
            if (goCaster.CommandResult() != Result.Success) { return goCaster.CommandResult(); }

            var casters = new List<Brep>();
            foreach (var objRef in goCaster.Objects())
            {
                // Picks that give no Brep are dropped; if all are dropped the command ends with
                // Nothing rather than an error.
                var brep = objRef.Brep();
                if (brep is not null) { casters.Add(brep); }
            }
            if (casters.Count == 0) { return Result.Nothing; }


            var goRcvr = new GetObject();
            goRcvr.SetCommandPrompt(L.STR("Select receivers"));
            goRcvr.GeometryFilter = ObjectType.Brep | ObjectType.Surface | ObjectType.Extrusion;
            // Preselected objects were already taken as casters, so receivers must be picked
            // fresh.
            goRcvr.EnablePreSelect(false, true);
            // Enter with nothing picked is accepted and returns Nothing, which selects the ground
            // rectangle below.
            goRcvr.AcceptNothing(true);
            var gr = goRcvr.GetMultiple(1, 0);

            var receivers = new List<Brep>();
            if (gr == GetResult.Object)
            {
                foreach (var objRef in goRcvr.Objects())
                {
                    var brep = objRef.Brep();
                    if (brep is not null) { receivers.Add(brep); }
                }
            }
            else if (gr != GetResult.Nothing) { return Result.Cancel; }


            var resDir = AskDirection(out var along);
            if (resDir != Result.Success) { return resDir; }

            // Nothing to project onto—drop to the ground, under all the casters.
            if (receivers.Count == 0)
            {
                // The ground is only built after the direction is known, and only when no receiver
                // Brep survived the picks.
                var ground = GroundUnder(casters, tol);
                if (ground is null) { return Result.Failure; }
                receivers.Add(ground);
            }

            // Look exactly along the drop, each caster's own silhouette curve is
            // then its outline as seen from there. Take them all.
            var view = LookAlong(doc, along, casters);
            // Without an active view there is no viewport to copy, so the command fails.
            if (view is null) { return Result.Failure; }

            var curves = new List<Curve>();
            foreach (var brep in casters)
            {
                // Projecting and boundary silhouettes are taken per caster, so overlapping casters
                // give separate loops, which are merged later where coplanar.
                var sils = Silhouette.Compute(brep, SilhouetteType.Projecting | SilhouetteType.Boundary, view, tol, angle);
                // A caster without silhouettes is skipped; only an empty total stops the command.
                if (sils is null) { continue; }
                foreach (var sil in sils)
                {
                    if (sil?.Curve is not null) { curves.Add(sil.Curve); }
                }
            }
            if (curves.Count == 0)
            {
                RhinoApp.WriteLine(L.STR("No silhouette"));
                return Result.Nothing;
            }

            // Project them along the direction onto the receivers.
            var landed = Curve.ProjectToBrep(curves, receivers, along, tol);
            if (landed is null || landed.Length == 0)
            {
                RhinoApp.WriteLine(L.STR("Nothing landed"));
                return Result.Nothing;
            }

            // Where the landed curves are coplanar, replace them by the boundaries
            // of the regions they enclose.
            var result = landed;
            // Boolean regions need one plane; on curved or mixed receivers the raw landed curves
            // are kept.
            if (Coplanar(landed, tol, out var plane))
            {
                var outer = OuterRegions(landed, plane, tol);
                // An empty region result falls back to the landed curves rather than adding
                // nothing.
                if (outer.Length > 0) { result = outer; }
            }

            // Select what landed, and hatch it.
            doc.Views.RedrawEnabled = false;
            doc.Objects.UnselectAll();
            var any = false;
            foreach (var crv in result)
            {
                var id = doc.Objects.AddCurve(crv);
                // An empty id means the curve was not added, so it is neither selected nor counted
                // as closed.
                if (id == System.Guid.Empty) { continue; }
                doc.Objects.Select(id, true);
                if (crv.IsClosed) { any = true; }
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            // The hatch runs on the current selection, so it is only started when at least one
            // closed curve was added and all the result curves share a plane.
            if (any && Coplanar(result, tol, out _))
            {
                Utilities.Macro.Run("_Hatch", true);
            }

            return Result.Success;
        }

        /// <summary>
        /// The direction the shadow goes in, as its two ends.
        /// </summary>
        /// <param name="along">The unit drop vector (start toward end).</param>
        /// <returns>Result.Success with the vector set; otherwise the failure.</returns>
        Result AskDirection(out Vector3d along)
        {
            // Unset is left in place when the user cancels, so callers must check the result
            // first.
            along = Vector3d.Unset;

            var gp1 = new GetPoint();
            gp1.SetCommandPrompt(L.STR("Direction start"));
            if (gp1.Get() != GetResult.Point) { return Result.Cancel; }
            var start = gp1.Point();

            while (true)
            {
                var gp2 = new GetPoint();
                gp2.SetCommandPrompt(L.STR("Direction end"));
                // Points are kept off the base so the end point is free, while the rubber line
                // shows the direction.
                gp2.SetBasePoint(start, false);
                gp2.DrawLineFromPoint(start, true);
                if (gp2.Get() != GetResult.Point) { return Result.Cancel; }

                // The same point twice gives a zero vector—ask again.
                along = gp2.Point() - start;
                // Unitize fails on a zero vector, so picking the start point again loops back to
                // the end prompt instead of failing.
                if (along.Unitize()) { break; }
            }

            return Result.Success;
        }

        /// <summary>
        /// A finite rectangle on XY at the lowest height of the casters, centred
        /// under them.
        /// </summary>
        /// <param name="casters">The casters (so the rectangle can be sized).</param>
        /// <param name="tol">Model tolerance.</param>
        /// <returns>The ground plane as a Brep, or null.</returns>
        static Brep? GroundUnder(List<Brep> casters, double tol)
        {
            var bbox = BoundingBox.Empty;
            // The bounding boxes are exact, so the rectangle sits right at the lowest point of the
            // casters.
            foreach (var brep in casters) { bbox.Union(brep.GetBoundingBox(true)); }
            if (!bbox.IsValid) { return null; }

            // Ten times the footprint diagonal.
            var size = bbox.Min.DistanceTo(new Point3d(bbox.Max.X, bbox.Max.Y, bbox.Min.Z)) * 10;
            // A footprint no bigger than the tolerance, such as a vertical panel seen edge-on,
            // falls back to a 1-unit square.
            if (size <= tol) { size = 1.0; }
            var cx = (bbox.Min.X + bbox.Max.X) / 2;
            var cy = (bbox.Min.Y + bbox.Max.Y) / 2;
            var z = bbox.Min.Z;
            var h = size / 2;

            return Brep.CreateFromCornerPoints(
                new Point3d(cx - h, cy - h, z), new Point3d(cx + h, cy - h, z),
                new Point3d(cx + h, cy + h, z), new Point3d(cx - h, cy + h, z), tol);
        }

        /// <summary>
        /// A parallel copy of the active viewport looking along the drop, with its
        /// camera placed clear of the casters.
        /// </summary>
        /// <param name="doc">The Rhino document.</param>
        /// <param name="along">The unit drop vector.</param>
        /// <param name="casters">The casters (so the eye can be put clear of them).</param>
        /// <returns>A viewport set up that way, or null.</returns>
        static ViewportInfo? LookAlong(RhinoDoc doc, Vector3d along, List<Brep> casters)
        {
            var view = doc.Views.ActiveView;
            if (view is null) { return null; }

            var bbox = BoundingBox.Empty;
            foreach (var brep in casters) { bbox.Union(brep.GetBoundingBox(true)); }
            if (!bbox.IsValid) { return null; }

            // Up is perpendicular to the drop. When the drop is vertical the cross product with Z
            // is tiny, so world Y is used instead.
            var up = Vector3d.CrossProduct(along, Vector3d.ZAxis);
            up = up.IsTiny() ? Vector3d.YAxis : Vector3d.CrossProduct(up, along);

            // For a 2-unit diagonal the eye goes 21 units back from the centre, well outside the
            // casters; the added 1 keeps the distance above zero for a degenerate box.
            var dist = bbox.Diagonal.Length * 10 + 1;
            // A copy is used, so the active view's camera is never changed.
            var vp = new ViewportInfo(view.ActiveViewport);
            // A parallel projection keeps silhouette edges equal to the shadow from a parallel
            // source; a perspective camera would give the wrong outline.
            if (!vp.ChangeToParallelProjection(true)) { return null; }
            if (!vp.SetCameraDirection(along)) { return null; }
            if (!vp.SetCameraUp(up)) { return null; }
            if (!vp.SetCameraLocation(bbox.Center - along * dist)) { return null; }

            return vp.IsValidCamera ? vp : null;
        }

        /// <summary>
        /// The boundary curves of the regions that the curves enclose, from Rhino's
        /// boolean regions of the curves in their plane.
        /// </summary>
        /// <param name="curves">Coplanar closed curves (landed silhouette loops).</param>
        /// <param name="plane">Their plane.</param>
        /// <param name="tol">Model tolerance.</param>
        /// <returns>The region curves; empty if the regions were unavailable.</returns>
        static Curve[] OuterRegions(IEnumerable<Curve> curves, Plane plane, double tol)
        {
            var outer = new List<Curve>();
            // With the combine option on, the overlapping loops from separate casters come back as
            // the merged outer boundaries.
            var report = Curve.CreateBooleanRegions(curves, plane, true, tol);
            if (report is null) { return outer.ToArray(); }

            for (var i = 0; i < report.RegionCount; i++)
            {
                var part = report.RegionCurves(i);
                if (part is not null) { outer.AddRange(part); }
            }
            return outer.ToArray();
        }

        /// <summary>
        /// Whether the curves all lie in one plane, and that plane if so.
        /// </summary>
        /// <param name="curves">The curves.</param>
        /// <param name="tol">Model tolerance.</param>
        /// <param name="plane">The shared plane when there is one.</param>
        /// <returns>True when they are all coplanar.</returns>
        static bool Coplanar(IEnumerable<Curve> curves, double tol, out Plane plane)
        {
            plane = Plane.Unset;

            var points = new List<Point3d>();
            foreach (var crv in curves)
            {
                // Control points stand for the curve when the plane is fitted; the curves are then
                // tested against that plane within the tolerance.
                var nurbs = crv.ToNurbsCurve();
                if (nurbs is null) { return false; }
                foreach (var cp in nurbs.Points) { points.Add(cp.Location); }
            }
            // Fewer than three points cannot fix a plane.
            if (points.Count < 3) { return false; }

            var fit = Plane.FitPlaneToPoints(points, out var fitted);
            if (fit != PlaneFitResult.Success) { return false; }

            foreach (var crv in curves)
            {
                if (!crv.IsInPlane(fitted, tol)) { return false; }
            }
            plane = fitted;
            return true;
        }
    }
}
