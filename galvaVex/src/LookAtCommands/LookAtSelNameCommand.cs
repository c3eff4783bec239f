/*
 * Lets the user pick LookAt block definitions by name from a checklist and then selects their
 * instances in the document. RunCommand checks the license and gets the definitions from
 * LookAtBlocks.Definitions. It shows their names with every box unchecked and maps the checked
 * positions back to definitions by index. That list goes to LookAtSelCommand.SelectInstancesOf,
 * and the returned count is printed. The localized strings are registered in the constructor, and
 * every message is looked up later through the same Localizer field.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using System.Collections.Generic;
using ZensaVan.Localization;
using galvaVex.Utilities;

namespace galvaVex.LookAtCommands
{
    public class LookAtSelNameCommand : Command
    {
        /// <summary>
        /// UI 텍스트 번역(L.STR) 등록.
        /// </summary>
        private void RegisterLocalization()
        {
            // The first argument is the key and each tuple pairs a culture code with its text;
            // RunCommand looks messages up by these keys, so they must match the strings passed to
            // L.STR exactly.
            L.RegSTR(
              "No LookAt blocks",
              ("en-US", "No LookAt block instances, please define block with LookAtSetBlock command."),
              ("ko-KR", "룩앳 블록이 없습니다. LookAtSetBlock 명령으로 블록은 먼저 정의하세요."),
              ("ja-JP", "LookAt ブロックのインスタンスがありません。先に LookAtSetBlock コマンドでブロックを定義してください。"),
              ("zh-CN", "没有 LookAt 图块实例，请先用 LookAtSetBlock 命令定义图块。"),
              ("zh-TW", "沒有 LookAt 圖塊實體，請先用 LookAtSetBlock 指令定義圖塊。"),
              ("fr-FR", "Aucune instance de bloc LookAt, définissez d'abord un bloc avec la commande LookAtSetBlock."),
              ("de-DE", "Keine LookAt-Blockinstanzen vorhanden. Block zuerst mit dem Befehl LookAtSetBlock definieren."),
              ("it-IT", "Nessuna istanza di blocco LookAt, definire prima un blocco con il comando LookAtSetBlock."),
              ("es-ES", "No hay instancias de bloque LookAt; defina primero un bloque con el comando LookAtSetBlock."),
              ("cs-CZ", "Žádné instance bloku LookAt, nejdříve definujte blok příkazem LookAtSetBlock."),
              ("pl-PL", "Brak instancji bloku LookAt, najpierw zdefiniuj blok poleceniem LookAtSetBlock."),
              ("pt-PT", "Não há instâncias de bloco LookAt; defina primeiro um bloco com o comando LookAtSetBlock."),
              ("pt-BR", "Não há instâncias de bloco LookAt; defina primeiro um bloco com o comando LookAtSetBlock."),
              ("ru-RU", "Нет экземпляров блока LookAt, сначала определите блок командой LookAtSetBlock.")
            );
            L.RegSTR(
              "Check to select",
              ("en-US", "Check to select"),
              ("ko-KR", "선택할 블록 체크"),
              ("ja-JP", "選択するものにチェック"),
              ("zh-CN", "勾选要选择的项"),
              ("zh-TW", "勾選要選擇的項目"),
              ("fr-FR", "Cochez pour sélectionner"),
              ("de-DE", "Zum Auswählen ankreuzen"),
              ("it-IT", "Spunta per selezionare"),
              ("es-ES", "Marque para seleccionar"),
              ("cs-CZ", "Zaškrtněte pro výběr"),
              ("pl-PL", "Zaznacz, aby wybrać"),
              ("pt-PT", "Marque para selecionar"),
              ("pt-BR", "Marque para selecionar"),
              ("ru-RU", "Отметьте для выбора")
            );
            L.RegSTR(
              "Select LookAt blocks",
              ("en-US", "Select LookAt blocks"),
              ("ko-KR", "룩앳 블록 선택"),
              ("ja-JP", "LookAt ブロックを選択"),
              ("zh-CN", "选择 LookAt 图块"),
              ("zh-TW", "選擇 LookAt 圖塊"),
              ("fr-FR", "Sélectionnez les blocs LookAt"),
              ("de-DE", "LookAt-Blöcke wählen"),
              ("it-IT", "Selezionare i blocchi LookAt"),
              ("es-ES", "Seleccione bloques LookAt"),
              ("cs-CZ", "Vyberte bloky LookAt"),
              ("pl-PL", "Wybierz bloki LookAt"),
              ("pt-PT", "Selecione os blocos LookAt"),
              ("pt-BR", "Selecione os blocos LookAt"),
              ("ru-RU", "Выберите блоки LookAt")
            );
            // The {0} placeholder is filled with the count passed to L.STR at the end of
            // RunCommand, so every translation has to keep it.
            L.RegSTR(
              "{0} selected",
              ("en-US", "{0} block instances selected."),
              ("ko-KR", "{0} 개의 블록 인스턴스가 선택되었습니다."),
              ("ja-JP", "{0} 個のブロックインスタンスを選択しました。"),
              ("zh-CN", "已选择 {0} 个图块实例。"),
              ("zh-TW", "已選取 {0} 個圖塊實體。"),
              ("fr-FR", "{0} instances de bloc sélectionnées."),
              ("de-DE", "{0} Blockinstanzen gewählt."),
              ("it-IT", "{0} istanze di blocco selezionate."),
              ("es-ES", "{0} instancias de bloque seleccionadas."),
              ("cs-CZ", "Vybráno instancí bloku: {0}."),
              ("pl-PL", "Wybrano instancji bloku: {0}."),
              ("pt-PT", "{0} instâncias de bloco selecionadas."),
              ("pt-BR", "{0} instâncias de bloco selecionadas."),
              ("ru-RU", "Выбрано экземпляров блока: {0}.")
            );
        }
        /// <summary>
        /// Field initializers run before the constructor body, so L already exists when the
        /// constructor calls RegisterLocalization.
        /// </summary>
        private readonly Localizer L = Localizer.Create();
        public LookAtSelNameCommand()
        {
            // Instance refers to the most recently constructed command object.
            Instance = this;
            RegisterLocalization();
        }

        public static LookAtSelNameCommand Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "LookAtSelName";

        /// <summary>
        /// Returns Cancel when the license check fails or the dialog is closed, and Nothing when
        /// the document has no LookAt definitions. Otherwise it returns Success, even when no box
        /// was checked.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            //정의된 LookAt 블록 이름 목록 수집
            var defs = LookAtBlocks.Definitions(doc);
            // With no definitions there is nothing to list, so the command prints a hint and stops
            // without opening the dialog.
            if (defs.Count == 0)
            {
                RhinoApp.WriteLine(L.STR("No LookAt blocks"));
                return Result.Nothing;
            }

            //체크리스트(Multi-select) 다이얼로그로 선택받기: 블록 이름 목록을 보여주고 여러 개 체크.
            var names = new List<string>();
            // names is filled in the same order as defs, which lets position i in the dialog
            // result be matched to defs[i] below.
            foreach (var definition in defs)
            {
                names.Add(definition.Name);
            }
            // A new bool array is all false, so the list opens with nothing checked.
            bool[] checkedNames = new bool[names.Count];
            bool[] result = Rhino.UI.Dialogs.ShowCheckListBox(L.STR("Select LookAt blocks"), L.STR("Check to select"), names, checkedNames);
            // A null array from the dialog is treated as the user cancelling.
            if (result is null) return Result.Cancel;

            var selectedDefinitions = new List<InstanceDefinition>();
            // Bounding by both lengths keeps the loop inside both collections if the dialog
            // returns a different number of entries than there are definitions. For example, with
            // three definitions and result {true, false, true}, the first and third definitions
            // are chosen.
            for (int i = 0; i < defs.Count && i < result.Length; i++)
            {
                if (result[i]) selectedDefinitions.Add(defs[i]);
            }

            // The selecting itself happens in LookAtSelCommand.SelectInstancesOf; this command
            // only decides which definitions to pass.
            int count = LookAtSelCommand.SelectInstancesOf(doc, selectedDefinitions);

            RhinoApp.WriteLine(L.STR("{0} selected", count));
            return Result.Success;
        }
    }
}
