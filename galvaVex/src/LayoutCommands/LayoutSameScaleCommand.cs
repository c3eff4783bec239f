/*
 * Creates a layout by running the _Layout command, then brings every detail on the resulting
 * active page to one common scale. Each detail's page-to-model ratio is inverted into model units
 * per page unit, and the largest of these becomes the base scale. A second pass rewrites only the
 * details whose scale differs from the base, with redraw paused while the changes are committed.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using ZensaVan.Localization;

namespace galvaVex.LayoutCommands
{
    /// <summary>
    /// The script-runner style lets this command run another command through the macro below.
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class LayoutSameScaleCommand : Command
    {
        public LayoutSameScaleCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static LayoutSameScaleCommand Instance { get; private set; }

        public override string EnglishName => "LayoutSameScale";

        private readonly Localizer L = Localizer.Create();
        private void RegisterLocalization()
        {
            L.RegSTR("No layout", ("en-US", "No layout was made."), ("ko-KR", "레이아웃이 만들어지지 않았습니다."), ("ja-JP", "レイアウトは作成されませんでした。"), ("zh-CN", "未创建配置。"), ("zh-TW", "未建立配置。"), ("fr-FR", "Aucune mise en page créée."), ("de-DE", "Es wurde kein Layout erstellt."), ("it-IT", "Nessun layout creato."), ("es-ES", "No se creó ningún diseño."), ("cs-CZ", "Nebylo vytvořeno žádné rozvržení."), ("pl-PL", "Nie utworzono układu."), ("pt-PT", "Nenhum layout criado."), ("pt-BR", "Nenhum layout criado."), ("ru-RU", "Макет не создан."));
            L.RegSTR("No detail", ("en-US", "The layout has no detail view."), ("ko-KR", "레이아웃에 디테일이 없습니다."), ("ja-JP", "レイアウトに詳細ビューがありません。"), ("zh-CN", "此配置没有子视图。"), ("zh-TW", "此配置沒有子視圖。"), ("fr-FR", "La mise en page ne contient aucun détail."), ("de-DE", "Das Layout enthält kein Detail."), ("it-IT", "Il layout non contiene dettagli."), ("es-ES", "El diseño no tiene detalles."), ("cs-CZ", "Rozvržení neobsahuje žádný detail."), ("pl-PL", "Układ nie zawiera detalu."), ("pt-PT", "O layout não tem detalhes."), ("pt-BR", "O layout não tem detalhes."), ("ru-RU", "В макете нет деталей."));
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
            {
                return Result.Cancel;
            }

            if (!Utilities.Macro.Run("_Layout", true))
            {
                return Result.Cancel;
            }

            // The macro is expected to leave the new page active; if any other kind of view is
            // active, the command reports that no layout was made.
            RhinoPageView layout = doc.Views.ActiveView as RhinoPageView;
            if (layout == null)
            {
                // 출력한 창이 레이아웃이 아닐 경우 메시지 출력
                RhinoApp.WriteLine(L.STR("No layout"));
                return Result.Nothing;
            }

            DetailViewObject[] details = layout.GetDetailViews();
            if (details == null || details.Length == 0)
            {
                // 현재 레이아웃에 디테일 뷰가 없을 경우 출력 메시지
                RhinoApp.WriteLine(L.STR("No detail"));
                return Result.Nothing;
            }

            // 기준 스케일 = layout에서 가장 큰 배율(= 가장 큰 스케일)
            double baseScale = 0.0;
            foreach (DetailViewObject d in details)
            {
                // For example, ratios 0.01 and 0.02 give scales 100 and 50, so baseScale becomes
                // 100.
                double r = Ratio(d);
                // Details with no usable ratio are skipped here and again in the second pass, so
                // their scale is never changed.
                if (r <= 0.0)
                {
                    continue;
                }
                double s = 1.0 / r;
                if (s > baseScale)
                {
                    baseScale = s;
                }
            }
            // No detail had a usable ratio, so nothing is changed.
            if (baseScale <= 0.0)
            {
                return Result.Nothing;
            }

            doc.Views.RedrawEnabled = false;

            // 모든 디테일 스케일을 baseScale로 변경한다. 이미 baseScale과 같은 디테일은 건너뛴다.
            foreach (DetailViewObject d in details)
            {
                double r = Ratio(d);
                if (r <= 0.0)
                {
                    continue;
                }

                double ds = 1.0 / r;
                // The tolerance comparison avoids rewriting details whose scale already matches
                // apart from rounding.
                if (Math.Abs(ds - baseScale) <= RhinoMath.ZeroTolerance)
                {
                    continue;
                }

                // Sets baseScale model units per one page unit, in the same form that Ratio reads
                // back.
                d.DetailGeometry.SetScale(baseScale, doc.ModelUnitSystem, 1.0, doc.PageUnitSystem);
                d.CommitChanges();
            }

            doc.Views.RedrawEnabled = true;
            // Redraw is re-enabled before repainting only this page.
            layout.Redraw();
            return Result.Success;
        }

        // 디테일의 Page:Model 스케일 비율(= PageToModelRatio). 스케일 = 1 / 이 값.
        private static double Ratio(DetailViewObject detail)
        {
            // A null detail or geometry yields 0, which both callers treat as unusable.
            Rhino.Geometry.DetailView geom = detail == null ? null : detail.DetailGeometry;
            return geom == null ? 0.0 : geom.PageToModelRatio;
        }
    }
}
