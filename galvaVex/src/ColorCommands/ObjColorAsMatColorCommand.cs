/*
 * After a license check, prompts for objects and hands them to ColorSourceHelper together with the
 * material color source, returning whatever Result the helper gives.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

using ZensaVan;


namespace galvaVex.ColorCommands
{
    public class ObjColorAsMatColorCommand : Rhino.Commands.Command
    {
        #region Localization
        /// <summary>
        /// Localizer holding the prompt registered below. RunCommand fetches the prompt by the key
        /// "Select objects".
        /// </summary>
        private readonly ZensaVan.Localization.Localizer L
            = ZensaVan.Localization.Localizer.Create();

        private void RegisterLocalization()
        {
            // Each tuple pairs a culture name with the prompt text for that culture.
            L.RegSTR("Select objects", (
            "en-US", "Select objects to display as material color"
            ), (
            "ko-KR", "재질 색상으로 개체색을 표현할 개체들을 선택하세요"
            ), (
            "ja-JP", "マテリアルの色で表示するオブジェクトを選択"
            ), (
            "zh-CN", "选择要以材质颜色显示的物件"
            ), (
            "zh-TW", "選取要以材質顏色顯示的物件"
            ), (
            "fr-FR", "Sélectionnez les objets à afficher avec la couleur du matériau"
            ), (
            "de-DE", "Objekte zur Anzeige in Materialfarbe wählen"
            ), (
            "it-IT", "Seleziona gli oggetti da visualizzare con il colore del materiale"
            ), (
            "es-ES", "Seleccione los objetos que mostrar con el color de material"
            ), (
            "cs-CZ", "Vyberte objekty k zobrazení barvou materiálu"
            ), (
            "pl-PL", "Wybierz obiekty do wyświetlenia kolorem materiału"
            ), (
            "pt-PT", "Selecione os objetos a exibir com a cor do material"
            ), (
            "pt-BR", "Selecione os objetos a exibir com a cor do material"
            ), (
            "ru-RU", "Выберите объекты для отображения цветом материала"
            ));
        }
        #endregion
        public ObjColorAsMatColorCommand()
        {
            // Instance keeps the most recently constructed command object for static access.
            Instance = this;
            RegisterLocalization();
        }

        public static ObjColorAsMatColorCommand Instance { get; private set; }

        /// <summary>
        /// Name typed at the Rhino command line.
        /// </summary>
        public override string EnglishName => "ObjColorAsMatColor";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A failed license check ends the command with Failure before any prompt appears.
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Failure;

            // Picking and attribute work are left to ColorSourceHelper. Only the prompt and
            // ObjectColorSource.ColorFromMaterial distinguish this command from the layer-source
            // command that shares the helper.
            return ColorSourceHelper.PickAndSetSource(
                doc,
                L.STR("Select objects"),
                ObjectColorSource.ColorFromMaterial);
        }
    }
}
