/*
 * Turns each picked drawing frame into its own layout page holding one detail view that covers the
 * paper and is aimed at the frame. RunCommand collects the frames and asks for a paper size.
 * OnPaper converts that size into page units, Facing picks a projection from the active viewport,
 * and the active construction plane is captured. Each frame then goes through Already, which finds
 * pages tagged with the frame's id, and through Sheet, which builds, tags, zooms and scales a new
 * page with help from Fitting. Redraw is off during the loop, and the view that was active before
 * is restored afterward.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;

namespace galvaVex.LayoutCommands
{
    public class AddLayoutsCommand : Command
    {
        public AddLayoutsCommand()
        {
            // Instance is the most recently constructed command object.
            Instance = this;
            RegisterLocalization();
        }

        public static AddLayoutsCommand Instance { get; private set; }

        public override string EnglishName => "AddLayouts";

        /// <summary>
        /// User-string key stored on a page's main viewport; its value is the frame's Guid text.
        /// Sheet writes it and Already reads it, so both must use this same key for duplicate
        /// detection to work.
        /// </summary>
        private const string TAG = "Layout bounding object";

        private readonly Localizer L = Localizer.Create();
        private void RegisterLocalization()
        {
            L.RegSTR("Select frames", ("en-US", "Select drawing frames to add to layout"), ("ko-KR", "레이아웃에 추가할 도면 프레임을 선택하세요"), ("ja-JP", "レイアウトに追加する図面フレームを選択"), ("zh-CN", "选择要添加到配置的图框"), ("zh-TW", "選擇要加入配置的圖框"), ("fr-FR", "Sélectionnez les cadres de dessin à ajouter à la mise en page"), ("de-DE", "Zeichnungsrahmen wählen, die zum Layout hinzugefügt werden"), ("it-IT", "Selezionare i riquadri di disegno da aggiungere al layout"), ("es-ES", "Seleccione los marcos de dibujo que se añadirán al diseño"), ("cs-CZ", "Vyberte výkresové rámy k přidání do rozvržení"), ("pl-PL", "Wybierz ramki rysunku do dodania do układu"), ("pt-PT", "Selecione as molduras de desenho a adicionar ao layout"), ("pt-BR", "Selecione as molduras de desenho a adicionar ao layout"), ("ru-RU", "Выберите рамки чертежа для добавления в макет"));
            L.RegSTR("Added {0}", ("en-US", "{0} layout(s) added."), ("ko-KR", "{0}개의 레이아웃이 추가되었습니다."), ("ja-JP", "{0} 個のレイアウトを追加しました。"), ("zh-CN", "已添加 {0} 个配置。"), ("zh-TW", "已加入 {0} 個配置。"), ("fr-FR", "{0} mise(s) en page ajoutée(s)."), ("de-DE", "{0} Layout(s) hinzugefügt."), ("it-IT", "{0} layout aggiunti."), ("es-ES", "{0} diseño(s) añadido(s)."), ("cs-CZ", "Přidáno rozvržení: {0}."), ("pl-PL", "Dodano układy: {0}."), ("pt-PT", "{0} layout(s) adicionado(s)."), ("pt-BR", "{0} layout(s) adicionado(s)."), ("ru-RU", "Добавлено макетов: {0}."));
            L.RegSTR("None added", ("en-US", "No layout added."), ("ko-KR", "레이아웃이 추가되지 않았습니다."), ("ja-JP", "追加されたレイアウトはありません。"), ("zh-CN", "未添加配置。"), ("zh-TW", "未加入配置。"), ("fr-FR", "Aucune mise en page ajoutée."), ("de-DE", "Kein Layout hinzugefügt."), ("it-IT", "Nessun layout aggiunto."), ("es-ES", "No se añadió ningún diseño."), ("cs-CZ", "Nebylo přidáno žádné rozvržení."), ("pl-PL", "Nie dodano układu."), ("pt-PT", "Nenhum layout adicionado."), ("pt-BR", "Nenhum layout adicionado."), ("ru-RU", "Макет не добавлен."));
            L.RegSTR("Skipped {0}", ("en-US", "{0} page(s) already exist."), ("ko-KR", "{0}개의 레이아웃이 이미 존재하여 생성하지 않았습니다."), ("ja-JP", "{0} 個のページは既に存在します。"), ("zh-CN", "{0} 个页面已存在。"), ("zh-TW", "{0} 個頁面已存在。"), ("fr-FR", "{0} page(s) existent déjà."), ("de-DE", "{0} Seite(n) existieren bereits."), ("it-IT", "{0} pagine esistono già."), ("es-ES", "{0} página(s) ya existen."), ("cs-CZ", "Stránky již existují: {0}."), ("pl-PL", "Strony już istnieją: {0}."), ("pt-PT", "{0} página(s) já existem."), ("pt-BR", "{0} página(s) já existem."), ("ru-RU", "Страниц уже существует: {0}."));
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
            {
                return Result.Cancel;
            }

            // Ask the user to pipe in a bounding objects
            GetObject get = new GetObject();
            get.SetCommandPrompt(L.STR("Select frames"));
            // Pre-selected objects are not taken, so frames must be picked at this prompt.
            get.EnablePreSelect(false, true);
            // At least one object is required, with no upper limit.
            get.GetMultiple(1, 0);
            if (get.CommandResult() != Result.Success)
            {
                return get.CommandResult();
            }

            // Collect selected bounding
            List<RhinoObject> selected_rhobjs = new List<RhinoObject>();
            // References that resolve to no object are dropped, so the count can be lower than
            // ObjectCount.
            for (int i = 0; i < get.ObjectCount; i++)
            {
                RhinoObject r_obj = get.Object(i).Object();
                if (r_obj != null)
                {
                    selected_rhobjs.Add(r_obj);
                }
            }
            if (selected_rhobjs.Count == 0)
            {
                return Result.Nothing;
            }

            // Ask for a paper size
            LayoutSizeDialog ask = new LayoutSizeDialog();
            if (!ask.Ask(doc))
            {
                return Result.Cancel;
            }

            // Convert paper size into a page's unit, see OnPaper()
            OnPaper(doc, ask, out double f_across, out double f_down);
            // A zero or negative size from the dialog survives the unit conversion unchanged, so
            // it is rejected here before any page is made.
            if (f_across <= 0 || f_down <= 0)
            {
                return Result.Failure;
            }

            // Projection and plane are read once and shared by every frame, so all the new details
            // face the same way.
            DefinedViewportProjection projection = Facing(doc);
            // Construction plane of the active view, or world xy without one
            Plane cplane = doc.Views.ActiveView == null ? Plane.WorldXY : doc.Views.ActiveView.ActiveViewport.ConstructionPlane();

            // Disables model space dimension scaling, see https://discourse.mcneel.com/t/api-page-views-and-annotation-scaling/17935/13
            if (doc.LayoutSpaceAnnotationScalingEnabled)
            {
                doc.LayoutSpaceAnnotationScalingEnabled = false;
            }

            // Captured before the loop because Sheet makes each new page active; without this the
            // last new page would stay in front.
            RhinoView curView = doc.Views.ActiveView;

            doc.Objects.UnselectAll();
            // Paused so the pages are not repainted one by one; it is turned back on below, and no
            // return lies between the two calls.
            doc.Views.RedrawEnabled = false;

            int added = 0;
            int skipped = 0;
            foreach (RhinoObject frame in selected_rhobjs)
            {
                // A frame that already has a tagged page counts as skipped. Rerunning the command
                // on the same frames therefore adds nothing for them.
                if (Already(doc, frame.Id))
                {
                    skipped++;
                    continue;
                }

                // A false result from Sheet counts as neither added nor skipped.
                if (Sheet(doc, frame, f_across, f_down, projection, cplane))
                {
                    added++;
                }
            }

            doc.Views.RedrawEnabled = true;
            if (curView != null)
            {
                doc.Views.ActiveView = curView;
            }
            doc.Views.Redraw();

            if (skipped > 0)
            {
                RhinoApp.WriteLine(L.STR("Skipped {0}", skipped));
            }
            RhinoApp.WriteLine(added > 0 ? L.STR("Added {0}", added) : L.STR("None added"));

            // Nothing is returned when every frame was skipped or failed.
            return added > 0 ? Result.Success : Result.Nothing;
        }

        // Returns how big the layout should be based on PageUnit, rather than Model Unit.
        // 패널 단위가 "in"이면 Inches, 그 외는 Millimeters.
        private static void OnPaper(RhinoDoc doc, LayoutSizeDialog ask, out double f_across, out double f_down)
        {
            // Any unit string other than "in" is treated as millimetres. For example, Across 11 in
            // on a millimetre page gives 11 × 25.4 = 279.4.
            UnitSystem panelSys = ask.Unit == "in" ? UnitSystem.Inches : UnitSystem.Millimeters;
            UnitSystem pageSys = doc.PageUnitSystem;
            // An unset page unit is treated as millimetres, so the scale factor stays defined.
            if (pageSys == UnitSystem.None || pageSys == UnitSystem.Unset)
            {
                pageSys = UnitSystem.Millimeters;
            }
            double scale = RhinoMath.UnitScale(panelSys, pageSys);
            f_across = ask.Across * scale;
            f_down = ask.Down * scale;
        }

        // Infers the projection from the active viewport name; falls back to Top.
        private static DefinedViewportProjection Facing(RhinoDoc doc)
        {
            if (doc.Views.ActiveView == null)
            {
                return DefinedViewportProjection.Top;
            }
            // Only exact standard viewport names match; a renamed or custom viewport falls through
            // to Top.
            switch (doc.Views.ActiveView.ActiveViewport.Name)
            {
                case "Bottom":
                    return DefinedViewportProjection.Bottom;
                case "Left":
                    return DefinedViewportProjection.Left;
                case "Right":
                    return DefinedViewportProjection.Right;
                case "Front":
                    return DefinedViewportProjection.Front;
                case "Back":
                    return DefinedViewportProjection.Back;
                case "Perspective":
                    return DefinedViewportProjection.Perspective;
                default:
                    return DefinedViewportProjection.Top;
            }
        }

        // Already checks if there's already a page for the selected frame.
        private static bool Already(RhinoDoc doc, Guid id)
        {
            // Linear scan over every page. A match needs the stored text to equal the Guid in its
            // default string form.
            for (int j = 0; j < doc.Views.GetPageViews().Length; j++)
            {
                RhinoPageView page_view = doc.Views.GetPageViews()[j];
                string tag = page_view.MainViewport.GetUserString(TAG);
                if (tag == id.ToString())
                {
                    return true;
                }
            }
            return false;
        }

        // Creates a page + detail view, then fits the Detail to the target frame.
        private static bool Sheet(RhinoDoc doc, RhinoObject frame, double f_across, double f_down, DefinedViewportProjection projection, Plane cplane)
        {
            string name = frame.Attributes.Name;

            // An unnamed frame gets a fixed name, so several pages can share it; the tag, not the
            // name, identifies the frame.
            if (string.IsNullOrEmpty(name))
            {
                name = "Layout";
            }

            RhinoPageView pv = doc.Views.AddPageView(name, f_across, f_down);
            if (pv == null)
            {
                return false;
            }

            // The tag is written before the detail is added, so Already will see this page even
            // when the detail step below returns false.
            pv.MainViewport.SetUserString(TAG, frame.Id.ToString());
            // The detail spans the whole sheet, from the page origin to the paper width and
            // height.
            DetailViewObject detail = pv.AddDetailView(name, new Point2d(0.0, 0.0), new Point2d(f_across, f_down), projection);
            if (detail == null)
            {
                return false;
            }

            // Zoom into the Geometry's bounding box
            BoundingBox bbox = frame.Geometry.GetBoundingBox(true);
            if (bbox.IsValid)
            {
                // Zooming centres the frame; the exact scale is set afterward for non-perspective
                // views.
                detail.Viewport.ZoomBoundingBox(bbox);
                detail.CommitViewportChanges();
            }

            // Scale a Detail as a World (unit) ÷ a Page (unit) size ratio
            // 3D World viewport doesn't affect by a Detail's scale.
            if (projection != DefinedViewportProjection.Perspective)
            {
                // Size of printed paper against size of a target rectangle
                double fit = Fitting(frame, cplane, f_across, f_down);

                // apply as ratio "Page unit size : World unit size"
                if (fit > 0.0 && detail.DetailGeometry.SetScale(fit, doc.ModelUnitSystem, 1.0, doc.PageUnitSystem))
                {
                    // SetScale makes fit model units equal one page unit. Changes are committed
                    // only when fit is positive and the call succeeds; otherwise the zoomed view
                    // stays as it is.
                    detail.CommitChanges();
                }
            }

            // Each new page is made active here, and RunCommand restores the original view at the
            // end.
            pv.SetPageAsActive();
            return true;
        }

        // Returns the model size per page unit so the frame's box fits the paper
        // (f_across × f_down) without warping, along its limiting side.
        private static double Fitting(RhinoObject frame, Plane cplane, double f_across, double f_down)
        {
            // Flatten into a construction plane
            frame.Geometry.GetBoundingBox(cplane, out Box box);
            // Zero tells Sheet to skip scaling.
            if (!box.IsValid)
            {
                return 0.0;
            }

            // Extents along the plane's X and Y axes, so depth along the plane normal is ignored.
            double width = box.X.Length;
            double height = box.Y.Length;
            // A frame that is flat on either in-plane axis cannot be fitted.
            if (width <= 0 || height <= 0)
            {
                return 0.0;
            }

            // Compares aspect ratios to find the limiting side. A 4200 × 2970 frame on 420 × 297
            // paper gives 0.707 ≤ 0.707, so the width governs and the result is 10. A 1000 × 2000
            // frame gives 2 > 0.707, so the height governs and the result is 2000 / 297 ≈ 6.73.
            bool fitWidth = height / width <= f_down / f_across;
            return fitWidth ? (width / f_across) : (height / f_down);
        }

    }
}
