/*
 * Explodes the block instances the user picks into their pieces, moves each resulting piece onto
 * the layer the source instance was on, and groups each instance's pieces together. The
 * constructor calls RegisterLocalization, which fills L with the prompt and summary texts that
 * RunCommand later looks up by key. RunCommand checks the license and collects the instances. For
 * each instance it reads the layer, explodes it with nested blocks flattened and the instance
 * deleted, then relayers and groups every new object it can find. Redraw stays off for the whole
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.DocObjects;

using ZensaVan;


namespace galvaVex.BlockCommands
{
    public class ExplodeBlockInSameLayerCommand : Rhino.Commands.Command
    {
        #region Localization
        /// <summary>
        /// The command's own localizer. Both keys registered below are fetched from it, and the
        /// constructor registers them before RunCommand can do any lookup.
        /// </summary>
        private readonly ZensaVan.Localization.Localizer L
            = ZensaVan.Localization.Localizer.Create();

        private void RegisterLocalization()
        {
            // Key for the selection prompt. Each tuple pairs a culture name with that culture's
            // text.
            L.RegSTR("Select block instances", (
            "en-US", "Select block instances to explode. The exploded objects' layers will be set to the instances' layers."
            ), (
            "ko-KR", "블록 인스턴스를 선택하세요. 개체들의 레이어는 블록 인스턴스와 같게 설정합니다."
            ), (
            "ja-JP", "分解するブロックインスタンスを選択します。分解後のオブジェクトのレイヤはインスタンスのレイヤに設定されます。"
            ), (
            "zh-CN", "选取要炸开的图块实例。炸开后物件的图层将设为实例所在的图层。"
            ), (
            "zh-TW", "選取要分解的圖塊實體。分解後物件的圖層將設為實體所在的圖層。"
            ), (
            "fr-FR", "Sélectionnez les instances de bloc à éclater. Les calques des objets éclatés seront ceux des instances."
            ), (
            "de-DE", "Zu explodierende Blockinstanzen wählen. Die Ebenen der explodierten Objekte werden auf die Ebenen der Instanzen gesetzt."
            ), (
            "it-IT", "Selezionare le istanze di blocco da esplodere. I livelli degli oggetti esplosi saranno impostati su quelli delle istanze."
            ), (
            "es-ES", "Seleccione las instancias de bloque que desea explotar. Las capas de los objetos explotados se establecerán en las capas de las instancias."
            ), (
            "cs-CZ", "Vyberte instance bloků k rozbití. Hladiny rozbitých objektů budou nastaveny na hladiny instancí."
            ), (
            "pl-PL", "Wybierz instancje bloków do rozbicia. Warstwy rozbitych obiektów zostaną ustawione na warstwy instancji."
            ), (
            "pt-PT", "Selecione as instâncias de bloco a explodir. As camadas dos objetos explodidos serão definidas como as camadas das instâncias."
            ), (
            "pt-BR", "Selecione as instâncias de bloco a explodir. As camadas dos objetos explodidos serão definidas como as camadas das instâncias."
            ), (
            "ru-RU", "Выберите экземпляры блоков для разбиения. Слои разбитых объектов будут заменены слоями экземпляров."
            ));
            // Key for the summary. {0} receives the number of picked instances and {1} the number
            // of pieces relayered and grouped.
            L.RegSTR("{0} exploded to {1}", (
            "en-US", "{0} block instances exploded to {1} objects."
            ), (
            "ko-KR", "{0}개의 블록 인스턴스가 {1}개의 개체로 폭파되었습니다."
            ), (
            "ja-JP", "{0} 個のブロックインスタンスを {1} 個のオブジェクトに分解しました。"
            ), (
            "zh-CN", "已将 {0} 个图块实例炸开为 {1} 个物件。"
            ), (
            "zh-TW", "已將 {0} 個圖塊實體分解為 {1} 個物件。"
            ), (
            "fr-FR", "{0} instances de bloc éclatées en {1} objets."
            ), (
            "de-DE", "{0} Blockinstanzen in {1} Objekte explodiert."
            ), (
            "it-IT", "{0} istanze di blocco esplose in {1} oggetti."
            ), (
            "es-ES", "{0} instancias de bloque explotadas en {1} objetos."
            ), (
            "cs-CZ", "Instancí bloků rozbito: {0}, vzniklo objektů: {1}."
            ), (
            "pl-PL", "Rozbito instancji bloków: {0}, powstało obiektów: {1}."
            ), (
            "pt-PT", "{0} instâncias de bloco explodidas em {1} objetos."
            ), (
            "pt-BR", "{0} instâncias de bloco explodidas em {1} objetos."
            ), (
            "ru-RU", "Экземпляров блоков разбито: {0}, получено объектов: {1}."
            ));
        }
        #endregion
        public ExplodeBlockInSameLayerCommand()
        {
            // Instance refers to the most recently constructed command object.
            Instance = this;
            RegisterLocalization();
        }

        public static ExplodeBlockInSameLayerCommand Instance { get; private set; }

        /// <summary>
        /// Name typed at the Rhino command line to run the command.
        /// </summary>
        public override string EnglishName => "ExplodeBlockInSameLayer";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A failed license check ends the command with Failure before any prompt is shown.
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Failure;
            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select block instances"));
            // Restricts picking to block instances. GetMultiple(1, 0) then requires at least one
            // object and sets no upper limit.
            go.GeometryFilter = ObjectType.InstanceReference;
            go.GetMultiple(1, 0);
            // Cancel and other non-success results from the picker are returned unchanged, so the
            // document is left untouched.
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            // Only objects that really are InstanceObject are kept, because the explode call takes
            // that type.
            var picked = new List<InstanceObject>();
            foreach (ObjRef objref in go.Objects())
                if (objref.Object() is InstanceObject ip)
                    picked.Add(ip);

            if (picked.Count == 0)
                return Result.Nothing;

            int totalCount = 0;
            // Redraw is off while objects are added, changed and grouped, and one explicit redraw
            // follows at the end.
            doc.Views.RedrawEnabled = false;

            foreach (var inst in picked)
            {
                // Read before exploding, because the call below deletes the instance.
                int sourceLayer = inst.Attributes.LayerIndex;
                // The flags mean explode nested instances too and delete the source instance. The
                // call returns the ids of the added pieces.
                Guid[] newIds =
                    doc.Objects.AddExplodedInstancePieces(inst, true, true);

                // An instance that yields no pieces is skipped before a group is made, so it
                // leaves no empty group behind.
                if (newIds is null || newIds.Length == 0)
                    continue;

                // One new group per instance, so each block's pieces stay selectable together. Add
                // returns the new group's index.
                int groupIndex = doc.Groups.Add();

                foreach (Guid id in newIds)
                {
                    // Ids whose object cannot be found are skipped and are not counted.
                    var robj = doc.Objects.FindId(id);
                    if (robj is null)
                        continue;

                    // The attributes are edited on a copy and written back. The true argument
                    // makes the change quiet.
                    var attrs = robj.Attributes.Duplicate();
                    attrs.LayerIndex = sourceLayer;
                    doc.Objects.ModifyAttributes(robj, attrs, true);

                    doc.Groups.AddToGroup(groupIndex, id);
                    totalCount++;
                }
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            // Example: two instances exploding to 3 and 4 pieces print 2 and 7. An instance that
            // yielded nothing still counts in picked.Count.
            RhinoApp.WriteLine(L.STR("{0} exploded to {1}", picked.Count, totalCount));
            return Result.Success;
        }
    }
}
