/*
 * Copies the objects of an attached worksession into local layers and can then detach the
 * worksession files. RunCommand asks whether to detach and snapshots the live layers. For each
 * top-level reference layer it walks that layer and its reference sub-layers, ensures a mirrored
 * target under the "WS-" prefix, copies the source layer's colour, plot settings and linetype to
 * it, and clones the source objects into it once. Afterwards the reference layer is hidden if the
 * worksession stays attached; otherwise Detach runs a Worksession macro for each model path.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using galvaVex.Utilities;
using ZensaVan.Localization;
using System;
using System.Collections.Generic;

namespace galvaVex.LayerCommands
{
    /// <summary>
    /// ScriptRunner style is needed because Detach runs a command macro while this command is still
    /// running.
    /// </summary>
    [CommandStyle(Style.ScriptRunner)]
    public class WorksessionMergeCommand : Command
    {
        /// <summary>
        /// Marks the local copies: target paths start with it, and any path containing it is never
        /// used as a source.
        /// </summary>
        private const string PREFIX = "WS-";

        private readonly Localizer L = Localizer.Create();

        private void RegisterLocalization()
        {
            L.RegSTR("Detach?",
                ("en-US", "Do you want to detach worksession files?"),
                ("ko-KR", "워크세션 파일을 닫겠습니까?"),
                ("ja-JP", "ワークセッションファイルをデタッチしますか?"),
                ("zh-CN", "要分离工作段文件吗？"),
                ("zh-TW", "要分離工作階段檔案嗎？"),
                ("fr-FR", "Voulez-vous détacher les fichiers de session de travail ?"),
                ("de-DE", "Möchten Sie die Arbeitssitzungsdateien lösen?"),
                ("it-IT", "Scollegare i file della sessione di lavoro?"),
                ("es-ES", "¿Desea separar los archivos de la sesión de trabajo?"),
                ("cs-CZ", "Chcete odpojit soubory pracovní relace?"),
                ("pl-PL", "Czy odłączyć pliki sesji roboczej?"),
                ("pt-PT", "Deseja desanexar os arquivos da sessão de trabalho?"),
                ("pt-BR", "Deseja desanexar os arquivos da sessão de trabalho?"),
                ("ru-RU", "Отсоединить файлы рабочей сессии?"));
            L.RegSTR("Copied {0} to {1}",
                ("en-US", "Objects in [{0}] copied to [{1}]"),
                ("ko-KR", "[{0}] 의 개체를 [{1}] 로 복사했습니다"),
                ("ja-JP", "[{0}] のオブジェクトを [{1}] にコピーしました"),
                ("zh-CN", "已将 [{0}] 中的物件复制到 [{1}]"),
                ("zh-TW", "已將 [{0}] 中的物件複製到 [{1}]"),
                ("fr-FR", "Objets de [{0}] copiés dans [{1}]"),
                ("de-DE", "Objekte aus [{0}] nach [{1}] kopiert"),
                ("it-IT", "Oggetti di [{0}] copiati in [{1}]"),
                ("es-ES", "Objetos de [{0}] copiados en [{1}]"),
                ("cs-CZ", "Objekty z [{0}] zkopírovány do [{1}]"),
                ("pl-PL", "Obiekty z [{0}] skopiowano do [{1}]"),
                ("pt-PT", "Objetos de [{0}] copiados para [{1}]"),
                ("pt-BR", "Objetos de [{0}] copiados para [{1}]"),
                ("ru-RU", "Объекты из [{0}] скопированы в [{1}]"));
            L.RegSTR("{0} detached",
                ("en-US", "{0} worksession detached."),
                ("ko-KR", "{0} 워크세션을 떼어냈습니다."),
                ("ja-JP", "ワークセッション {0} をデタッチしました。"),
                ("zh-CN", "已分离工作段 {0}。"),
                ("zh-TW", "已分離工作階段 {0}。"),
                ("fr-FR", "Session de travail {0} détachée."),
                ("de-DE", "Arbeitssitzung {0} gelöst."),
                ("it-IT", "Sessione di lavoro {0} scollegata."),
                ("es-ES", "Sesión de trabajo {0} separada."),
                ("cs-CZ", "Pracovní relace {0} odpojena."),
                ("pl-PL", "Odłączono sesję roboczą {0}."),
                ("pt-PT", "Sessão de trabalho {0} desanexada."),
                ("pt-BR", "Sessão de trabalho {0} desanexada."),
                ("ru-RU", "Рабочая сессия {0} отсоединена."));
            L.RegSTR("No reference layer",
                ("en-US", "No worksession reference layer in this document."),
                ("ko-KR", "이 문서에 워크세션 참조 레이어가 없습니다."),
                ("ja-JP", "このドキュメントにワークセッションの参照レイヤがありません。"),
                ("zh-CN", "此文档中没有工作段参考图层。"),
                ("zh-TW", "此文件中沒有工作階段參考圖層。"),
                ("fr-FR", "Aucun calque de référence de session de travail dans ce document."),
                ("de-DE", "Keine Arbeitssitzungs-Referenzebene in diesem Dokument."),
                ("it-IT", "Nessun livello di riferimento della sessione di lavoro in questo documento."),
                ("es-ES", "No hay ninguna capa de referencia de sesión de trabajo en este documento."),
                ("cs-CZ", "V tomto dokumentu není žádná referenční hladina pracovní relace."),
                ("pl-PL", "Brak warstwy referencyjnej sesji roboczej w tym dokumencie."),
                ("pt-PT", "Não há nenhuma camada de referência de sessão de trabalho neste documento."),
                ("pt-BR", "Não há nenhuma camada de referência de sessão de trabalho neste documento."),
                ("ru-RU", "В этом документе нет слоя-ссылки рабочей сессии."));
        }

        public WorksessionMergeCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static WorksessionMergeCommand Instance { get; private set; }

        public override string EnglishName => "WorksessionMerge";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            bool detach = true;

            // Enter keeps the default true (Yes), which is why Nothing counts as success; Escape
            // or any other result returns at once.
            Result rc = RhinoGet.GetBool(L.STR("Detach?"), true, "No", "Yes", ref detach);
            if ((rc != Result.Success) && (rc != Result.Nothing))
                return rc;

            {
                List<Layer> reference_layers = new List<Layer>();
                // The snapshot is taken before any target layer is made, so layers created by the
                // copy loop are never visited as sources.
                List<Layer> all_layers = new List<Layer>();
                foreach (Layer each in doc.Layers)
                {
                    if (each == null || each.IsDeleted) continue;
                    all_layers.Add(each);

                    // Only top-level reference layers are collected.
                    if (each.IsReference && each.FullPath.IndexOf("::") < 0)
                        reference_layers.Add(each);
                }

                // With no reference layer the command stops before redraw is switched off, and
                // nothing is detached even if Yes was chosen.
                if (reference_layers.Count == 0)
                {
                    RhinoApp.WriteLine(L.STR("No reference layer"));
                    return Result.Nothing;
                }

                // Redraw stays off during all copying and is switched back on before Detach runs.
                doc.Views.RedrawEnabled = false;

                foreach (Layer reference in reference_layers)
                {
                    foreach (Layer each in all_layers)
                    {
                        string s_each_path = each.FullPath;
                        // The check is Contains, not StartsWith, so a layer such as "Site::WS-Old"
                        // is skipped as well.
                        if (s_each_path.Contains(PREFIX)) continue;
                        // Only reference layers under this top-level reference layer are copied.
                        if (!each.IsReference) continue;
                        // Matching the path plus "::" takes the reference layer itself and its
                        // descendants, while keeping a sibling like "Site2" from matching "Site".
                        if (s_each_path != reference.FullPath &&
                            !s_each_path.StartsWith(reference.FullPath + "::", StringComparison.Ordinal)) continue;

                        // The copy mirrors the source path under the prefix, so "Site::Roads"
                        // becomes "WS-Site::Roads" and reruns land on the same target, which
                        // keeps the copies it holds.
                        string s_target_path = PREFIX + s_each_path;
                        int n_target = LayerPath.Ensure(doc, s_target_path);
                        // A negative index means no target layer is available, and that source is
                        // skipped.
                        if (n_target < 0) continue;

                        // Each worksession layer carries its own look (colour, linetype),
                        // so the local twin should inherit it rather than the ctor default.
                        CopyLayerLook(doc, each, n_target);
                        // The look is copied before this check, so even an empty source layer gets
                        // a styled twin, and every rerun refreshes the look of each twin.
                        RhinoObject[] objs = doc.Objects.FindByLayer(each);
                        if (objs == null || objs.Length == 0) continue;
                        // A target that already holds objects has the copies of an earlier run.
                        RhinoObject[] copies = doc.Objects.FindByLayer(doc.Layers[n_target]);
                        // Copying is all or nothing per target: if any object is already there,
                        // none are added, so a rerun never duplicates but also misses objects
                        // added to the source since.
                        if (copies != null && copies.Length > 0) continue;

                        // Clone rather than re-home, because the source layer belongs to
                        // the attached file and must keep its objects untouched.
                        foreach (RhinoObject obj in objs)
                        {
                            if (obj == null || obj.Geometry == null) continue;
                            // The duplicate keeps every attribute of the source object except the
                            // layer index, so its other settings travel with the copy.
                            ObjectAttributes attributes = obj.Attributes.Duplicate();
                            attributes.LayerIndex = n_target;
                            doc.Objects.Add(obj.Geometry, attributes);
                        }

                        // Printed only for source layers that actually received copies; layers
                        // skipped above print nothing.
                        RhinoApp.WriteLine(L.STR("Copied {0} to {1}", s_each_path, s_target_path));
                    }

                    // When the worksession stays attached, its reference layer is hidden.
                    if (!detach && reference.IsVisible)
                    {
                        reference.IsVisible = false;
                        doc.Layers.Modify(reference, reference.Index, true);
                    }
                }

                doc.Views.RedrawEnabled = true;
                doc.Views.Redraw();

                // Detach runs only after all copying and the redraw, so the objects are already
                // local when the files are detached.
                if (detach) Detach(doc, L);

                return Result.Success;
            }
        }

        private static void Detach(RhinoDoc doc, Localizer L)
        {
            // No worksession or no model paths means there is nothing to detach, and the method
            // returns quietly.
            Rhino.DocObjects.Worksession worksession = doc.Worksession;
            if (worksession == null) return;

            string[] paths = worksession.ModelPaths;
            if (paths == null) return;

            foreach (string s_path in paths)
            {
                if (string.IsNullOrEmpty(s_path)) continue;
                // The path is wrapped in double quotes in the macro, so a path containing one
                // would end the argument early; such paths stay attached.
                if (s_path.IndexOf('"') >= 0) continue;

                // The leading hyphen runs the command-line form of Worksession without a dialog,
                // underscores keep the English command and option names, and _EnterEnd closes the
                // command's prompt.
                bool ok = Macro.Run("-_Worksession _Detach \"" + s_path + "\" _EnterEnd", true);
                // A message is printed only when the macro reports success; failures are silent.
                if (ok) RhinoApp.WriteLine(L.STR("{0} detached", s_path));
            }
        }

        /// <summary>
        /// Copies colour, plot colour, plot weight and linetype index onto the target and commits
        /// them with Modify; the target's other layer settings stay as they are.
        /// </summary>
        private static void CopyLayerLook(RhinoDoc doc, Layer source, int n_target)
        {
            Layer target = doc.Layers[n_target];
            // An index that does not resolve to a layer leaves nothing to style.
            if (target == null) return;

            target.Color = source.Color;
            target.PlotColor = source.PlotColor;
            target.PlotWeight = source.PlotWeight;
            target.LinetypeIndex = source.LinetypeIndex;

            doc.Layers.Modify(target, n_target, true);
        }
    }
}
