/*
 * Collects render meshes of solid objects and hands them, with their object ids, to
 * AddCalloutsDialog. RunCommand checks the license and reads saved toggles from an ini file, then
 * calls Gather. Gather runs the prompt loop and fills two index-aligned lists in one of two ways:
 * Picked takes objects the user clicks, and Inside takes every model-space solid whose centre
 * falls inside a chosen layout detail. On a layout, meshes are moved into page space through the
 * detail's world-to-page transform so they match what is drawn on the sheet. Only the picking-mode
 * toggle is written back to the ini file.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using galvaVex.Utilities;
using ZensaVan.Localization;
using ZensaVan.Utilities;

namespace galvaVex.AnnotationCommands
{
    public class AddCalloutsCommand : Command
    {
        /// <summary>
        /// One localizer per command instance; RegisterLocalization fills it from the constructor
        /// before any L.STR lookup runs.
        /// </summary>
        private readonly Localizer L = Localizer.Create();
        private const string SECTION = "addcallouts";
        /// <summary>
        /// Flag mask used in two places: as the GetObject filter when picking, and as a bitwise
        /// test on each object's type inside Inside.
        /// </summary>
        private const ObjectType SOLIDS = ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh | ObjectType.InstanceReference | ObjectType.SubD | ObjectType.Extrusion;

        #region Local
        /// <summary>
        /// Registers one text per culture under each key, and RunCommand and Gather look these
        /// texts up by the same keys.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("Select objects", new (string L, string v)[] {
            ("en-US", "Select objects to add callouts"),
            ("ko-KR", "번호 풍선을 추가할 개체들을 선택하세요"),
            ("ja-JP", "コールアウトを追加するオブジェクトを選択"),
            ("zh-CN", "选择要添加标注的物件"),
            ("zh-TW", "選取要加入標註的物件"),
            ("fr-FR", "Sélectionnez les objets auxquels ajouter des légendes"),
            ("de-DE", "Objekte für Beschriftungen wählen"),
            ("it-IT", "Seleziona gli oggetti a cui aggiungere i callout"),
            ("es-ES", "Seleccione los objetos a los que añadir llamadas"),
            ("cs-CZ", "Vyberte objekty pro přidání popisků"),
            ("pl-PL", "Wybierz obiekty, do których dodać oznaczenia"),
            ("pt-PT", "Selecione os objetos para adicionar chamadas"),
            ("pt-BR", "Selecione os objetos para adicionar chamadas"),
            ("ru-RU", "Выберите объекты для добавления выносок")
            });
            L.RegSTR("One by one", new (string L, string v)[] {
            ("en-US", "Select objects one by one picking."),
            ("ko-KR", "개체를 하나씩 선택(picking)하세요."),
            ("ja-JP", "オブジェクトを 1 つずつクリックして選択します。"),
            ("zh-CN", "逐个点选物件。"),
            ("zh-TW", "逐一點選物件。"),
            ("fr-FR", "Sélectionnez les objets un par un par pointage."),
            ("de-DE", "Objekte einzeln durch Anklicken wählen."),
            ("it-IT", "Seleziona gli oggetti uno alla volta cliccando."),
            ("es-ES", "Seleccione los objetos uno por uno haciendo clic."),
            ("cs-CZ", "Vybírejte objekty jeden po druhém klepnutím."),
            ("pl-PL", "Wybieraj obiekty pojedynczo, klikając."),
            ("pt-PT", "Selecione os objetos um a um clicando."),
            ("pt-BR", "Selecione os objetos um a um clicando."),
            ("ru-RU", "Выбирайте объекты по одному щелчком.")
            });
            L.RegSTR("Select detail", new (string L, string v)[] {
            ("en-US", "Select a detail."),
            ("ko-KR", "디테일을 선택하세요."),
            ("ja-JP", "詳細ビューを選択します。"),
            ("zh-CN", "选择子视图。"),
            ("zh-TW", "選取子視圖。"),
            ("fr-FR", "Sélectionnez un détail."),
            ("de-DE", "Detail wählen."),
            ("it-IT", "Seleziona un dettaglio."),
            ("es-ES", "Seleccione un detalle."),
            ("cs-CZ", "Vyberte detail."),
            ("pl-PL", "Wybierz detal."),
            ("pt-PT", "Selecione um detalhe."),
            ("pt-BR", "Selecione um detalhe."),
            ("ru-RU", "Выберите деталь.")
            });
            L.RegSTR("No mesh", new (string L, string v)[] {
            ("en-US", "No object with render mesh."),
            ("ko-KR", "렌더 메시가 있는 개체가 없습니다."),
            ("ja-JP", "レンダーメッシュを持つオブジェクトがありません。"),
            ("zh-CN", "没有带渲染网格的物件。"),
            ("zh-TW", "沒有帶彩現網格的物件。"),
            ("fr-FR", "Aucun objet avec maillage de rendu."),
            ("de-DE", "Kein Objekt mit Rendernetz."),
            ("it-IT", "Nessun oggetto con mesh di rendering."),
            ("es-ES", "Ningún objeto con malla de render."),
            ("cs-CZ", "Žádný objekt s renderovací sítí."),
            ("pl-PL", "Brak obiektu z siatką renderowania."),
            ("pt-PT", "Nenhum objeto com malha de render."),
            ("pt-BR", "Nenhum objeto com malha de render."),
            ("ru-RU", "Нет объектов с сеткой рендера.")
            });
        }
        #endregion

        public AddCalloutsCommand()
        {
            // Keeps the most recently constructed instance reachable through the static property.
            Instance = this;
            RegisterLocalization();
        }

        public static AddCalloutsCommand Instance { get; private set; }

        public override string EnglishName => "AddCallouts";
        private static string IniPath => System.IO.Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!galvaVex.Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            // The cast gives null in model views, so isOnPage is false there and neither the
            // Selection option nor detail picking is offered.
            var page = doc.Views.ActiveView as RhinoPageView;
            bool isOnPage = page != null;

            // Makes the page itself active rather than a detail, so selection and transforms start
            // from page space.
            if (isOnPage)
                page.SetPageAsActive();

            var ini = IniPath;
            // The first argument is the initial value, and true selects the second label, so
            // CurrentValue true means ByDetail here and Yes for the table toggle; both default to
            // true when the ini has no entry.
            var op_pickingMode = new OptionToggle(UTL.GetSetting(ini, SECTION, "detailselection", true), "OneByOne", "ByDetail");
            var op_drawTable = new OptionToggle(UTL.GetSetting(ini, SECTION, "drawtable", true), "No", "Yes");

            // Parallel lists, where v_meshes[i] is the render mesh of the object whose id is
            // v_ids[i].
            List<Mesh> v_meshes = new List<Mesh>();
            List<Guid> v_ids = new List<Guid>();

            // Gather sets this to false after detail selection and true after individual picking,
            // and the dialog receives it.
            bool b_CanPickOneByOne = true;
            if (!Gather(doc, page, isOnPage, op_pickingMode, op_drawTable, v_meshes, v_ids, ref b_CanPickOneByOne))
                return Result.Cancel;
            if (v_meshes.Count == 0)
            {
                RhinoApp.WriteLine(L.STR("No mesh"));
                return Result.Nothing;
            }

            // Saved only after meshes were found, so a cancelled or empty run keeps the previous
            // setting.
            UTL.SaveSetting(ini, SECTION, "detailselection", op_pickingMode.CurrentValue);
            // Clears the selection left by GetObject before the dialog opens.
            doc.Objects.UnselectAll();

            // Create and show the dialog
            var dialog = new AddCalloutsDialog(doc, v_meshes, v_ids, isOnPage, b_CanPickOneByOne, op_drawTable.CurrentValue);

            dialog.Ask(doc);

            doc.Views.Redraw();

            return Result.Success;
        }

        /// <summary>
        /// Returns false on cancel or when no object yields a mesh. The ref toggles are updated in
        /// place by Rhino when the user clicks an option.
        /// </summary>
        private bool Gather(RhinoDoc doc, RhinoPageView page, bool b_onLayout, OptionToggle byDetail, OptionToggle table, List<Mesh> v_meshes, List<Guid> v_ids, ref bool b_canPick)
        {
            var go = new GetObject();
            go.SubObjectSelect = false;

            // Lets a click land on a detail, or on objects seen through one, without first
            // activating that detail.
            if (b_onLayout)
                go.InactiveDetailPickEnabled = true;

            bool pickDetail;
            GetResult tdr;
            do
            {
                // Options and the prompt are rebuilt on every pass because flipping Selection
                // changes the prompt, the filter and the Get call used.
                go.ClearCommandOptions();

                if (b_onLayout)
                    go.AddOptionToggle("Selection", ref byDetail);

                go.AddOptionToggle("DrawTable", ref table);

                // In model views the Selection toggle is ignored even if it was saved as true.
                pickDetail = (b_onLayout && byDetail.CurrentValue);
                if (pickDetail)
                {
                    go.SetCommandPrompt(L.STR("Select detail"));
                    go.GeometryFilter = ObjectType.Detail;
                    tdr = go.Get();
                }
                else
                {
                    go.SetCommandPrompt(b_onLayout ? L.STR("One by one") : L.STR("Select objects"));
                    go.GeometryFilter = SOLIDS;
                    // Requires at least one object; zero means there is no upper limit.
                    tdr = go.GetMultiple(1, 0);
                }
                // Do nothing and continue the loop when an option selected by user.
            } while (tdr == GetResult.Option);

            // Any result other than an object, such as Cancel or Nothing, ends the command.
            if (tdr != GetResult.Object)
                return false;

            if (pickDetail)
            {
                b_canPick = false;
                return Inside(doc, page, go.Object(0), v_meshes, v_ids);
            }
            else
            {
                b_canPick = true;
                return Picked(doc, b_onLayout, go, v_meshes, v_ids);
            }
        }

        /// <summary>
        /// Objects whose merged render mesh is null are skipped silently, and the result is true
        /// only if at least one mesh was added.
        /// </summary>
        private static bool Picked(RhinoDoc doc, bool b_onLayout, GetObject go, List<Mesh> v_meshes, List<Guid> v_ids)
        {
            for (int i = 0; i < go.ObjectCount; ++i)
            {
                var objRef = go.Object(i);
                var rhObj = objRef.Object();
                if (rhObj == null)
                    continue;

                var mesh = RenderMeshUtil.MergedMeshOf(rhObj);
                if (mesh == null)
                    continue;
                // Objects picked directly on the page keep their coordinates, and only those
                // picked through a detail are moved to page space.
                if (b_onLayout && ToPage(doc, objRef, out var toPage))
                    mesh.Transform(toPage);
                v_meshes.Add(mesh);
                v_ids.Add(rhObj.Id);
            }
            return v_meshes.Count > 0;
        }

        /// <summary>
        /// Returns false with Identity when the pick did not come through a detail (serial number
        /// 0) or the serial does not resolve to a detail.
        /// </summary>
        private static bool ToPage(RhinoDoc doc, ObjRef objRef, out Transform toPage)
        {
            toPage = Transform.Identity;
            // Get the serial number of the detail view
            uint sn = objRef.SelectionViewDetailSerialNumber();
            if (sn == 0)
                return false;

            // Get the detail view object
            if (doc.Objects.Find(sn) is not DetailViewObject detailView)
                return false;

            toPage = detailView.WorldToPageTransform;
            return true;
        }

        /// <summary>
        /// Rejects anything that is not a detail, or a call with no page view, before scanning
        /// every document object.
        /// </summary>
        private static bool Inside(RhinoDoc doc, RhinoPageView page, ObjRef objRef, List<Mesh> v_meshes, List<Guid> v_ids)
        {
            if (objRef.Object() is not DetailViewObject detailView || page == null)
                return false;

            // Transform from detail-view world space to page space
            Transform World2Dtl = detailView.WorldToPageTransform;
            // Positions are flattened onto the page viewport's construction plane before only
            // their X and Y are compared.
            Transform planar2Cp = Transform.PlanarProjection(page.MainViewport.ConstructionPlane());

            // Retrieve the detail view boundary (near-rect of the detail viewport)
            Point3d[] detailPts = detailView.Viewport.GetNearRect();

            if (detailPts == null || detailPts.Length < 4)
                return false;

            // Indices 0 and 3 are opposite corners of the near rectangle, and the Min/Max below
            // make their order irrelevant.
            Point3d dtl_0 = detailPts[0], dtl_1 = detailPts[3];

            dtl_0.Transform(World2Dtl);
            dtl_0.Transform(planar2Cp);
            dtl_1.Transform(World2Dtl);
            dtl_1.Transform(planar2Cp);

            // For example, corners at (10,20) and (110,90) give X 10..110 and Y 20..90, so a
            // centre mapped to (50,95) is rejected because 95 > 90.
            double minX = Math.Min(dtl_0.X, dtl_1.X), maxX = Math.Max(dtl_0.X, dtl_1.X), minY = Math.Min(dtl_0.Y, dtl_1.Y), maxY = Math.Max(dtl_0.Y, dtl_1.Y);
            var ettings = new ObjectEnumeratorSettings { NormalObjects = true, DeletedObjects = false };
            foreach (var rhObj in doc.Objects.GetObjectList(ettings))
            {
                // Page-space objects such as the layout's own annotations are excluded, as are
                // types outside SOLIDS.
                if (rhObj.Attributes.Space != ActiveSpace.ModelSpace || (rhObj.ObjectType & SOLIDS) == 0)
                    continue;

                var mesh = RenderMeshUtil.MergedMeshOf(rhObj);
                if (mesh == null)
                    continue;

                // Only the bounding-box centre is tested, so an object that mostly overhangs the
                // detail but has its centre inside is kept, and the reverse case is dropped.
                var p = mesh.GetBoundingBox(true).Center;
                p.Transform(World2Dtl);
                p.Transform(planar2Cp);

                if (p.X < minX || p.X > maxX || p.Y < minY || p.Y > maxY)
                    continue;
                // The stored mesh gets only the world-to-page transform, not the planar projection
                // used for the test, so it keeps its Z extent.
                mesh.Transform(World2Dtl);
                v_meshes.Add(mesh);
                v_ids.Add(rhObj.Id);
            }
            return v_meshes.Count > 0;
        }
    }
}
