/*
 * Moves every object on the chosen source layers onto one target layer, then deletes the source
 * layers left empty. Sources come from a multi-layer dialog and the target from a single-layer
 * dialog that starts at the current layer. A source that equals the target, is deleted, or is a
 * reference layer is skipped, the last with a message. Each move goes through MoveToLayer, and
 * when a moved object is a block instance, geometry of its definition that sits on a source layer
 * is moved too, each definition handled once.
 */
using System;
using System.Collections.Generic;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;

using galvaVex.Utilities;

using ZensaVan.Localization;

namespace galvaVex.LayerCommands {
    public class MergeLayersCommand : Command {
        private readonly Localizer L = Localizer.Create();
        private void RegisterLocalization() {
            L.RegSTR("Select layers to merge", [new("en-US", "Selet layers to merge"), new("ko-KR", "병합할 레이어들 선택"), new("ja-JP", "結合するレイヤを選択"), new("zh-CN", "选择要合并的图层"), new("zh-TW", "選擇要合併的圖層"), new("fr-FR", "Sélectionnez les calques à fusionner"), new("de-DE", "Zu vereinigende Ebenen wählen"), new("it-IT", "Selezionare i livelli da unire"), new("es-ES", "Seleccione las capas que desea combinar"), new("cs-CZ", "Vyberte hladiny ke sloučení"), new("pl-PL", "Wybierz warstwy do scalenia"), new("pt-PT", "Selecione as camadas a unir"), new("pt-BR", "Selecione as camadas a unir"), new("ru-RU", "Выберите слои для объединения")]);
            L.RegSTR("Select target layer", [new("en-US", "Selet target layer"), new("ko-KR", "병합될 레이어 선택"), new("ja-JP", "対象レイヤを選択"), new("zh-CN", "选择目标图层"), new("zh-TW", "選擇目標圖層"), new("fr-FR", "Sélectionnez le calque cible"), new("de-DE", "Zielebene wählen"), new("it-IT", "Selezionare il livello di destinazione"), new("es-ES", "Seleccione la capa de destino"), new("cs-CZ", "Vyberte cílovou hladinu"), new("pl-PL", "Wybierz warstwę docelową"), new("pt-PT", "Selecione a camada de destino"), new("pt-BR", "Selecione a camada de destino"), new("ru-RU", "Выберите целевой слой")]);
            L.RegSTR("{0} is referenced", [new("en-US", "{0} is a referenced layer and skipped."), new("ko-KR", "{0}는 레퍼런스 레이어로 병합하지 못합니다."), new("ja-JP", "{0} は参照レイヤのためスキップしました。"), new("zh-CN", "{0} 是参考图层，已跳过。"), new("zh-TW", "{0} 是參考圖層，已略過。"), new("fr-FR", "{0} est un calque référencé et a été ignoré."), new("de-DE", "{0} ist eine referenzierte Ebene und wurde übersprungen."), new("it-IT", "{0} è un livello di riferimento ed è stato saltato."), new("es-ES", "{0} es una capa de referencia y se omitió."), new("cs-CZ", "{0} je odkazovaná hladina a byla přeskočena."), new("pl-PL", "{0} jest warstwą referencyjną i została pominięta."), new("pt-PT", "{0} é uma camada referenciada e foi ignorada."), new("pt-BR", "{0} é uma camada referenciada e foi ignorada."), new("ru-RU", "{0} — слой-ссылка, пропущен.")]);
        }

        public MergeLayersCommand() {
            Instance = this;
            RegisterLocalization();
        }

        public static MergeLayersCommand Instance { get; private set; }

        public override string EnglishName => "MergeLayers";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
            if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            // Both a confirmed dialog and a non-empty selection are required; the picked indices
            // may include the layer later chosen as target.
            if (!Dialogs.ShowSelectMultipleLayersDialog(null, L.STR("Select layers to merge"), false, out int[] aSrc))
                return Result.Cancel;
            if (aSrc == null || aSrc.Length == 0)
                return Result.Cancel;

            int targetIdx = doc.Layers.CurrentLayerIndex;
            bool setCurrent = false;
            // The target dialog starts at the current layer index and writes the choice back into
            // targetIdx.
            if (!Dialogs.ShowSelectLayerDialog(ref targetIdx, L.STR("Select target layer"), true, true, ref setCurrent)) return Result.Cancel;

            // A target index with no layer ends the command as Failure before anything is changed.
            if (doc.Layers[targetIdx] == null) return Result.Failure;

            doc.Views.RedrawEnabled = false;

            // Indices of instance definitions already handled, so a block placed many times has
            // its definition geometry moved only once.
            HashSet<int> instanceDefs = new HashSet<int>();
            foreach (int srcIdx in aSrc) {
                // Skipping the target keeps its objects in place and keeps it out of the deletion
                // pass below.
                if (srcIdx == targetIdx) continue;

                Layer lyr = doc.Layers[srcIdx];
                if (lyr == null || lyr.IsDeleted) continue;
                if (lyr.IsReference) {
                    RhinoApp.WriteLine(L.STR("{0} is referenced", lyr.FullPath));
                    continue;
                }

                RhinoObject[] aObjs = doc.Objects.FindByLayer(lyr);
                if (aObjs == null) continue;

                foreach(RhinoObject obj in aObjs) {
                    MoveToLayer(doc, obj, targetIdx);

                    // Definition geometry moves only if it lies on one of the source layers; with
                    // sources 2 and 5 and a definition holding objects on layers 2 and 7, only the
                    // layer-2 object moves.
                    if (obj is InstanceObject io) {
                        InstanceDefinition iDef = io.InstanceDefinition;
                        if (iDef == null || !instanceDefs.Add(iDef.Index)) continue;

                        RhinoObject[] siblings = iDef.GetObjects();
                        if (siblings == null) continue;

                        foreach(RhinoObject os in siblings) {
                            if (os == null || Array.IndexOf(aSrc, os.Attributes.LayerIndex) < 0) continue;
                            MoveToLayer(doc, os, targetIdx);
                        }
                    }
                }
            }

            // Deletion waits until every source has been processed, so the emptiness check sees
            // the result of all moves; a source that still holds objects is kept.
            foreach (int srcIdx in aSrc) {
                if (srcIdx == targetIdx) continue;

                Layer lyr = doc.Layers[srcIdx];
                if (lyr == null || lyr.IsDeleted || lyr.IsReference) continue;

                RhinoObject[] remaining = doc.Objects.FindByLayer(lyr);
                if (remaining == null || remaining.Length == 0) {
                    doc.Layers.Delete(srcIdx, quiet: true);
                }
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }

        /// <summary>
        /// Returns early when the object is null or already on the target layer; otherwise it sets
        /// the layer on a duplicate of the attributes, not on the object's own attributes, and
        /// passes that duplicate to ModifyAttributes.
        /// </summary>
        private static void MoveToLayer(RhinoDoc doc, RhinoObject obj, int n_layer) {
            if (obj == null) return;
            if (obj.Attributes.LayerIndex == n_layer) return;

            ObjectAttributes atts = obj.Attributes.Duplicate();
            atts.LayerIndex = n_layer;
            doc.Objects.ModifyAttributes(obj, atts, quiet: true);
        }
    }
}
