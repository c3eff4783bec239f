using System;
using System.Collections.Generic;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;

using galvaVex.Utilities;
using Rhino.Input.Custom;

using ZensaVan.Localization;

namespace galvaVex.LayerCommands {
    /// <summary>
    /// Hides every visible layer that holds none of the picked objects and is no parent of a layer
    /// that holds one, and makes the first picked object's layer current.
    /// </summary>
    public class LayerOnByObjectsCommand : Command {
        private readonly Localizer L = Localizer.Create();
        private void RegisterLocalization() {
            L.RegSTR("Select objects", [new("en-US", "Select objects to turn on layers."), new("ko-KR", "레이어를 켤 개체들을 선택하세요."), new("ja-JP", "レイヤをオンにするオブジェクトを選択。"), new("zh-CN", "选择要打开图层的物件。"), new("zh-TW", "選擇要開啟圖層的物件。"), new("fr-FR", "Sélectionnez les objets dont les calques doivent être activés."), new("de-DE", "Objekte wählen, um Ebenen einzuschalten."), new("it-IT", "Selezionare gli oggetti per attivare i livelli."), new("es-ES", "Seleccione los objetos para activar las capas."), new("cs-CZ", "Vyberte objekty pro zapnutí hladin."), new("pl-PL", "Wybierz obiekty, aby włączyć warstwy."), new("pt-PT", "Selecione os objetos para ativar as camadas."), new("pt-BR", "Selecione os objetos para ativar as camadas."), new("ru-RU", "Выберите объекты для включения слоев.")]);
        }

        public LayerOnByObjectsCommand() {
            Instance = this;
            RegisterLocalization();
        }

        ///<returns>The only instance of the LayerOnByObjectsCommand command.</returns>
        public static LayerOnByObjectsCommand Instance { get; private set; }

        public override string EnglishName => "LayerOnByObjects";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
            if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select objects"));
            // At least one object must be picked, with no upper limit.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            HashSet<int> layerIndices = new HashSet<int>();
            int currentIdx = -1;
            foreach (ObjRef objRef in go.Objects()) {
                RhinoObject obj = objRef.Object();
                if (obj == null) continue;

                int idx = obj.Attributes.LayerIndex;
                // The first object whose layer is read becomes the source of the current layer. A
                // hidden layer cannot be current, and this layer is never hidden below because it
                // is in the set.
                if (currentIdx < 0) currentIdx = idx;
                layerIndices.Add(idx);
                // Parent layers of a kept layer are kept too, so the kept layer stays visible.
                Layer parent = doc.Layers.FindIndex(idx);
                while (parent != null && parent.ParentLayerId != Guid.Empty) {
                    parent = doc.Layers.FindId(parent.ParentLayerId);
                    if (parent != null && !layerIndices.Add(parent.Index)) break;
                }
            }
            if (layerIndices.Count == 0) return Result.Nothing;

            doc.Layers.SetCurrentLayerIndex(currentIdx, quiet: true);
            doc.Views.RedrawEnabled = false;

            foreach (Layer layer in doc.Layers) {
                if (layer == null || layer.IsDeleted) continue;
                if (layerIndices.Contains(layer.Index)) continue;
                // Layers that are already hidden are left alone, so they are not modified again.
                if (!layer.IsVisible) continue;

                // Only IsVisible is changed. A child of a kept layer can still be hidden here.
                layer.IsVisible = false;
                doc.Layers.Modify(layer, layer.Index, true);
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
