/*
 * Selects all instances of every LookAt block definition. LookAtBlocks.Definitions supplies the
 * definitions, LookAtSelCommand.SelectInstancesOf selects their instances and returns how many it
 * selected, and that count is printed. When there are no definitions, a message is printed and the
 * command returns Nothing without changing the selection. License validation runs first, and a
 * failure cancels the command.
 */
#pragma warning disable 1591

using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using ZensaVan.Localization;

namespace galvaVex.LookAtCommands
{
    /// <summary>
    /// Selects every instance of every LookAt block in the document.
    /// </summary>
    public class LookAtSelAllCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        /// <summary>
        /// Records itself in Instance and registers its strings so the L.STR calls in RunCommand
        /// find them.
        /// </summary>
        public LookAtSelAllCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static LookAtSelAllCommand Instance
        {
            get; private set;
        }

        public override string EnglishName
        {
            get { return "LookAtSelAll"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            List<InstanceDefinition> definitions = LookAtBlocks.Definitions(doc);
            // Checks definitions, not instances: a definition with no placed instances passes this
            // check and simply yields a count of 0.
            if (definitions.Count == 0)
            {
                RhinoApp.WriteLine(L.STR("No LookAt blocks"));
                return Result.Nothing;
            }

            // Adds to the current selection rather than replacing it, since nothing is deselected
            // first. The count covers only instances whose Select call reported a selection.
            int selected = LookAtSelCommand.SelectInstancesOf(doc, definitions);
            // {0} receives the count; for example, it is 3 when three instances were selected.
            RhinoApp.WriteLine(L.STR("{0} selected", selected));

            // Returns Success even when the count is 0.
            return Result.Success;
        }
        /// <summary>
        /// Registers text for the two keys used above; {0} in the count message takes the number of
        /// selected instances.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("No LookAt blocks", new[] {
                ("en-US", "No LookAt block instances, please define block with LookAtSetBlock command."),
                ("ko-KR", "룩앳 블록이 없습니다. LookAtSetBlock 명령으로 블록은 먼저 정의하세요."),
                ("ja-JP", "LookAt ブロックのインスタンスがありません。先に LookAtSetBlock コマンドでブロックを定義してください。"),
                ("zh-CN", "没有 LookAt 图块实例，请先用 LookAtSetBlock 命令定义图块。"),          // Simplified Chinese
                ("zh-TW", "沒有 LookAt 圖塊實體，請先用 LookAtSetBlock 指令定義圖塊。"),          // Traditional Chinese
                ("fr-FR", "Aucune instance de bloc LookAt, définissez d'abord un bloc avec la commande LookAtSetBlock."),   // French
                ("de-DE", "Keine LookAt-Blockinstanzen vorhanden. Block zuerst mit dem Befehl LookAtSetBlock definieren."),   // German
                ("it-IT", "Nessuna istanza di blocco LookAt, definire prima un blocco con il comando LookAtSetBlock."),       // Italian
                ("es-ES", "No hay instancias de bloque LookAt; defina primero un bloque con el comando LookAtSetBlock."),      // Spanish
                ("cs-CZ", "Žádné instance bloku LookAt, nejdříve definujte blok příkazem LookAtSetBlock."),                    // Czech
                ("pl-PL", "Brak instancji bloku LookAt, najpierw zdefiniuj blok poleceniem LookAtSetBlock."),                  // Polish
                ("pt-PT", "Não há instâncias de bloco LookAt; defina primeiro um bloco com o comando LookAtSetBlock."),         // Portuguese (Portugal)
                ("pt-BR", "Não há instâncias de bloco LookAt; defina primeiro um bloco com o comando LookAtSetBlock."),         // Portuguese (Brazil)
                ("ru-RU", "Нет экземпляров блока LookAt, сначала определите блок командой LookAtSetBlock.")                    // Russian
            });
            L.RegSTR("{0} selected", new[] {
                ("en-US", "{0} block instances selected."),
                ("ko-KR", "{0} 개의 블록 인스턴스가 선택되었습니다."),
                ("ja-JP", "{0} 個のブロックインスタンスを選択しました。"),
                ("zh-CN", "已选择 {0} 个图块实例。"),       // Simplified Chinese
                ("zh-TW", "已選取 {0} 個圖塊實體。"),       // Traditional Chinese
                ("fr-FR", "{0} instances de bloc sélectionnées."),      // French
                ("de-DE", "{0} Blockinstanzen gewählt."),      // German
                ("it-IT", "{0} istanze di blocco selezionate."),            // Italian
                ("es-ES", "{0} instancias de bloque seleccionadas."),           // Spanish
                ("cs-CZ", "Vybráno instancí bloku: {0}."),                // Czech
                ("pl-PL", "Wybrano instancji bloku: {0}."),                 // Polish
                ("pt-PT", "{0} instâncias de bloco selecionadas."),              // Portuguese (Portugal)
                ("pt-BR", "{0} instâncias de bloco selecionadas."),              // Portuguese (Brazil)
                ("ru-RU", "Выбрано экземпляров блока: {0}.")                    // Russian
            });
        }
    }
}
