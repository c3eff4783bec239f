/*
 * Selects, after a licence check, the instances of every block definition used by the block
 * instances the user picks. Picked objects are reduced to a list of distinct InstanceDefinition
 * objects, keyed by their Index. Each definition's GetReferences result is then walked, and its
 * instances are selected one by one while redraw is held off. The number of successful selections
 * is written to the command line. Prompt texts are registered in the constructor and fetched by
 * key in RunCommand, so the two keys must match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;

using ZensaVan;

namespace galvaVex.BlockCommands
{
    /// <summary>
    /// Selects every instance of each block definition used by the picked instances.
    /// </summary>
    public class SelBlockInstanceSameNamesCommand : Rhino.Commands.Command
    {
        #region Localization
        /// <summary>
        /// One localizer per command object; it holds only the strings registered by
        /// RegisterLocalization.
        /// </summary>
        private readonly ZensaVan.Localization.Localizer L
            = ZensaVan.Localization.Localizer.Create();

        private void RegisterLocalization()
        {
            // This key is looked up by L.STR when the prompt is set, so renaming it on one side
            // alone breaks the lookup.
            L.RegSTR("Select block instances", (
            "en-US", "Select Block Instances to select same Block names."
            ), (
            "ko-KR", "같은 이름의 블록인스턴스를 선택할 블록인스턴스를 선택 하세요."
            ), (
            "ja-JP", "同じ名前のブロックを選択するブロックインスタンスを選択します。"
            ), (
            "zh-CN", "选取图块实例以选取同名图块。"
            ), (
            "zh-TW", "選取圖塊實體以選取同名圖塊。"
            ), (
            "fr-FR", "Sélectionnez des instances de bloc pour sélectionner les blocs de même nom."
            ), (
            "de-DE", "Blockinstanzen wählen, um Blöcke gleichen Namens zu wählen."
            ), (
            "it-IT", "Selezionare istanze di blocco per selezionare i blocchi con lo stesso nome."
            ), (
            "es-ES", "Seleccione instancias de bloque para seleccionar los bloques con el mismo nombre."
            ), (
            "cs-CZ", "Vyberte instance bloků pro výběr bloků se stejným názvem."
            ), (
            "pl-PL", "Wybierz instancje bloków, aby wybrać bloki o tej samej nazwie."
            ), (
            "pt-PT", "Selecione instâncias de bloco para selecionar os blocos com o mesmo nome."
            ), (
            "pt-BR", "Selecione instâncias de bloco para selecionar os blocos com o mesmo nome."
            ), (
            "ru-RU", "Выберите экземпляры блоков, чтобы выбрать блоки с тем же именем."
            ));
            // {0} receives totalSelected; for example, picking two instances of a definition that
            // has five instances in the document reports 5.
            L.RegSTR("{0} selected", (
            "en-US", "{0} block instances selected."
            ), (
            "ko-KR", "{0} 개의 블록 인스턴스가 선택되었습니다."
            ), (
            "ja-JP", "{0} 個のブロックインスタンスを選択しました。"
            ), (
            "zh-CN", "已选择 {0} 个图块实例。"
            ), (
            "zh-TW", "已選取 {0} 個圖塊實體。"
            ), (
            "fr-FR", "{0} instances de bloc sélectionnées."
            ), (
            "de-DE", "{0} Blockinstanzen gewählt."
            ), (
            "it-IT", "{0} istanze di blocco selezionate."
            ), (
            "es-ES", "{0} instancias de bloque seleccionadas."
            ), (
            "cs-CZ", "Vybráno instancí bloku: {0}."
            ), (
            "pl-PL", "Wybrano instancji bloku: {0}."
            ), (
            "pt-PT", "{0} instâncias de bloco selecionadas."
            ), (
            "pt-BR", "{0} instâncias de bloco selecionadas."
            ), (
            "ru-RU", "Выбрано экземпляров блока: {0}."
            ));
        }
        #endregion
        public SelBlockInstanceSameNamesCommand()
        {
            // Instance stays null until the host has constructed this command.
            Instance = this;
            RegisterLocalization();
        }

        public static SelBlockInstanceSameNamesCommand Instance { get; private set; }

        public override string EnglishName => "SelBlockInstanceSameNames";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The licence check comes before any prompt, so a failed check returns Failure with
            // the document untouched.
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Failure;

            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select block instances"));
            // The filter limits picking to block instances; the type test below still skips
            // anything else.
            go.GeometryFilter = ObjectType.InstanceReference;
            // At least one object is required, and there is no upper limit.
            go.GetMultiple(1, 0);
            // Cancel or any other non-success result ends the command without selecting anything.
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            // Definitions are collected once each; seenIndices drops duplicates when several
            // picked instances share one definition.
            List<InstanceDefinition> instanceList = new List<InstanceDefinition>();
            HashSet<int> seenIndices = new HashSet<int>();

            foreach (ObjRef objref in go.Objects())
            {
                if (objref.Object() is InstanceObject instObj)
                {
                    // Matching goes through the definition and its Index, not through a name
                    // string.
                    InstanceDefinition idef = instObj.InstanceDefinition;
                    // HashSet.Add returns false for an index already seen, so each definition is
                    // added only once.
                    if (idef != null && seenIndices.Add(idef.Index))
                        instanceList.Add(idef);
                }
            }

            // Counts only successful Select calls, so it may be lower than the total number of
            // references.
            int totalSelected = 0;
            // Held off so that the many Select calls below trigger a single refresh, which is
            // turned back on after the loop.
            doc.Views.RedrawEnabled = false;

            foreach (InstanceDefinition idef in instanceList)
            {
                // The 0 argument is passed to GetReferences unchanged; a null result is treated as
                // no instances.
                InstanceObject[] instances = idef.GetReferences(0);
                // A null reference array is treated like an empty one, and that definition adds
                // nothing.
                if (instances != null)
                {
                    foreach (InstanceObject inst in instances)
                    {
                        // Only instances whose Select call returns more than 0 are counted, so
                        // instances that fail to select are left out of the total.
                        if (inst.Select(true) > 0)
                            totalSelected++;
                    }
                }
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            // The total covers all instances of the matched definitions, picked ones included.
            RhinoApp.WriteLine(L.STR("{0} selected", totalSelected));
            // Success is returned even when nothing ended up selected and the reported count is 0.
            return Result.Success;
        }
    }
}
