/*
 * After a license check, prompts for objects and passes them to ColorSourceHelper with the
 * by-layer color source, returning the helper's Result unchanged.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;

using ZensaVan;


namespace galvaVex.ColorCommands
{
    public class ObjectColorFromLayerCommand : Rhino.Commands.Command
    {
        #region Localization
        /// <summary>
        /// Localizer for the prompt, looked up in RunCommand under the key "Select objects".
        /// </summary>
        private readonly ZensaVan.Localization.Localizer L
            = ZensaVan.Localization.Localizer.Create();

        private void RegisterLocalization()
        {
            // Each tuple pairs a culture name with the prompt text shown in that culture.
            L.RegSTR("Select objects", (
            "en-US", "Select objects to change color to layer color."
            ), (
            "ko-KR", "레이어 색상으로 변경할 개체를 선택하세요."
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
        public ObjectColorFromLayerCommand()
        {
            // Instance refers to the most recently constructed command object.
            Instance = this;
            RegisterLocalization();
        }

        public static ObjectColorFromLayerCommand Instance { get; private set; }

        /// <summary>
        /// Name typed at the Rhino command line.
        /// </summary>
        public override string EnglishName => "ObjectColorFromLayer";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A failed license check ends the command with Failure before any prompt appears.
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Failure;

            // Unlike ObjectColorToLayerColor, which copies the layer's color into the object, this
            // passes ColorFromLayer. Under that source Rhino displays the object in its layer's
            // current color, so later layer color changes follow through.
            return ColorSourceHelper.PickAndSetSource(
                doc,
                L.STR("Select objects"),
                ObjectColorSource.ColorFromLayer);
        }
    }
}
