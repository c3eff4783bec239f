/*
 * Prompts for objects of any type and, for each one, copies the current color of its layer into
 * the object's own color and switches the color source to by-object. The result is a fixed
 * snapshot: an object on a red layer becomes red by object and stays red if the layer later turns
 * blue. Redraw is suspended during the edits and restored with one redraw at the end.
 */
using System;

using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;

using ZensaVan;


namespace galvaVex.ColorCommands
{
    public class ObjectColorToLayerColorCommand : Rhino.Commands.Command
    {
        #region Localization
        /// <summary>
        /// Localizer holding the prompt, fetched by the key "Select objects".
        /// </summary>
        private readonly ZensaVan.Localization.Localizer L
            = ZensaVan.Localization.Localizer.Create();

        private void RegisterLocalization()
        {
            L.RegSTR("Select objects", (
            "en-US", "Select objects to change color to layer's color."
            ), (
            "ko-KR", "레이어의 색상으로 개체 색상을 변경할 개체를 선택하세요."
            ), (
            "ja-JP", "レイヤの色に変更するオブジェクトを選択してください。"
            ), (
            "zh-CN", "选择要改为图层颜色的物件。"
            ), (
            "zh-TW", "選取要改為圖層顏色的物件。"
            ), (
            "fr-FR", "Sélectionnez les objets dont la couleur devient celle du calque."
            ), (
            "de-DE", "Objekte wählen, deren Farbe auf Ebenenfarbe gesetzt wird."
            ), (
            "it-IT", "Seleziona gli oggetti da portare al colore del livello."
            ), (
            "es-ES", "Seleccione los objetos cuyo color cambiará al de la capa."
            ), (
            "cs-CZ", "Vyberte objekty, které se přebarví na barvu hladiny."
            ), (
            "pl-PL", "Wybierz obiekty, którym zmienić kolor na kolor warstwy."
            ), (
            "pt-PT", "Selecione os objetos cuja cor muda para a cor da camada."
            ), (
            "pt-BR", "Selecione os objetos cuja cor muda para a cor da camada."
            ), (
            "ru-RU", "Выберите объекты, цвет которых станет цветом слоя."
            ));
        }
        #endregion
        public ObjectColorToLayerColorCommand()
        {
            // Instance refers to the most recently constructed command object.
            Instance = this;
            RegisterLocalization();
        }

        public static ObjectColorToLayerColorCommand Instance { get; private set; }

        public override string EnglishName => "ObjectColorToLayerColor";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A failed license check ends the command with Failure before any prompt appears.
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Failure;

            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select objects"));
            // No geometry filter is set, so any object type can be picked. At least one object is
            // required and there is no upper limit.
            go.GetMultiple(1, 0);
            // Cancel and other non-success results are returned unchanged before any attribute is
            // touched.
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            doc.Views.RedrawEnabled = false;
            foreach (ObjRef objref in go.Objects())
            {
                RhinoObject obj = objref.Object();
                // Refs whose object cannot be resolved are skipped silently.
                if (null != obj)
                {
                    // The layer table is indexed by the object's layer index. A null layer leaves
                    // that object unchanged.
                    Layer layer = doc.Layers[obj.Attributes.LayerIndex];
                    if (layer != null)
                    {
                        ObjectAttributes attr = obj.Attributes.Duplicate();
                        // Both assignments are needed. With the source left by-layer the new
                        // ObjectColor would not be displayed, and switching the source alone would
                        // show whatever color the object held before.
                        attr.ColorSource = ObjectColorSource.ColorFromObject;
                        attr.ObjectColor = layer.Color;
                        // The attributes are changed on a duplicate and written back. The true
                        // argument makes the modification quiet.
                        doc.Objects.ModifyAttributes(obj, attr, true);
                    }
                }
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            // Success is returned even when no object was changed.
            return Result.Success;
        }
    }
}
