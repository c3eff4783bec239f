/*
 * Selects every instance of the blocks the user points at. After confirming that LookAt instances
 * exist, the user picks block instances, and each picked instance's definition is collected once.
 * SelectInstancesOf then selects all top-level references of those definitions and reports how
 * many it selected. LookAtSelAllCommand also calls SelectInstancesOf with all LookAt definitions,
 * so any change to its counting or redraw handling affects both commands.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using ZensaVan.Localization;

namespace galvaVex.LookAtCommands
{
    /// <summary>
    /// Selects every instance of the LookAt block(s) the user picks.
    /// </summary>
    public class LookAtSelCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        /// <summary>
        /// Records itself in Instance and registers its strings before any run.
        /// </summary>
        public LookAtSelCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static LookAtSelCommand Instance
        {
            get; private set;
        }

        public override string EnglishName
        {
            get { return "LookAtSel"; }
        }

        /// <summary>
        /// Selects all instances of the given definitions; returns the count.
        /// </summary>
        internal static int SelectInstancesOf(RhinoDoc doc, IEnumerable<InstanceDefinition> definitions)
        {
            // Counts only instances whose Select call reported success, so the total can be lower
            // than the number of references. Nothing is deselected first, so the result adds to
            // the existing selection.
            int selected = 0;
            // Redraw is held off for the whole loop, followed by a single redraw instead of one
            // per selected instance.
            doc.Views.RedrawEnabled = false;
            foreach (InstanceDefinition definition in definitions)
            {
                // 0 asks for top-level references in the active document, so instances nested
                // inside other block definitions are not included.
                InstanceObject[] instances = definition.GetReferences(0);
                // A null result is treated as a definition with no instances.
                if (instances == null)
                    continue;
                foreach (InstanceObject instance in instances)
                {
                    // Select(true) returns how many objects became selected; an instance for which
                    // it returns 0 is not counted.
                    if (instance.Select(true) > 0)
                        selected++;
                }
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return selected;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            // Checks placed instances rather than definitions: the command needs at least one
            // LookAt instance before it prompts.
            if (LookAtBlocks.Instances(doc).Count == 0)
            {
                RhinoApp.WriteLine(L.STR("No LookAt blocks"));
                return Result.Nothing;
            }

            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select blocks"));
            // Any block instance can be picked, not only LookAt ones; the definitions of whatever
            // is picked are the ones used.
            go.GeometryFilter = ObjectType.InstanceReference;
            // Accepts one or more picks; a cancel or other non-success result is returned
            // unchanged.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            List<InstanceDefinition> definitions = new List<InstanceDefinition>();
            // Holds the definition indices already collected. Picking instances of A, A and B
            // yields the list [A, B], so each definition's references are walked only once.
            HashSet<int> seen = new HashSet<int>();
            foreach (ObjRef objRef in go.Objects())
            {
                if (!(objRef.Object() is InstanceObject instance))
                    continue;
                InstanceDefinition definition = instance.InstanceDefinition;
                // A pick that is not an instance, or whose definition is null, contributes
                // nothing.
                if (definition != null && seen.Add(definition.Index))
                    definitions.Add(definition);
            }

            int selected = SelectInstancesOf(doc, definitions);
            // Prints the count and returns Success even when the count is 0.
            RhinoApp.WriteLine(L.STR("{0} selected", selected));

            return Result.Success;
        }
        /// <summary>
        /// Registers text for the three keys used above; "No LookAt blocks" and "{0} selected"
        /// carry the same text as in LookAtSelAllCommand.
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
            L.RegSTR("Select blocks", new[] {
                ("en-US", "Select blocks to select all same instances."),
                ("ko-KR", "모든 같은 인스턴스를 선택할 블록 개체를 선택하세요."),
                ("ja-JP", "同じインスタンスをすべて選択するブロックを選択。"),
                ("zh-CN", "选择图块以选择所有相同的实例。"),     // Simplified Chinese
                ("zh-TW", "選擇圖塊以選擇所有相同的實體。"),     // Traditional Chinese
                ("fr-FR", "Sélectionnez des blocs pour sélectionner toutes les instances identiques."),      // French
                ("de-DE", "Blöcke wählen, um alle gleichen Instanzen zu wählen."),      // German
                ("it-IT", "Selezionare i blocchi per selezionare tutte le istanze uguali."),          // Italian
                ("es-ES", "Seleccione bloques para seleccionar todas las instancias iguales."),          // Spanish
                ("cs-CZ", "Vyberte bloky pro výběr všech shodných instancí."),                // Czech
                ("pl-PL", "Wybierz bloki, aby zaznaczyć wszystkie takie same instancje."),                  // Polish
                ("pt-PT", "Selecione blocos para selecionar todas as instâncias iguais."),           // Portuguese (Portugal)
                ("pt-BR", "Selecione blocos para selecionar todas as instâncias iguais."),           // Portuguese (Brazil)
                ("ru-RU", "Выберите блоки, чтобы выбрать все такие же экземпляры.")                 // Russian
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
