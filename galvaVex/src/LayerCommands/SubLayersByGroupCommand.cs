using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using galvaVex.Utilities;
using ZensaVan.Localization;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace galvaVex.LayerCommands
{
    /// <summary>
    /// Sorts the picked objects into one sub-layer per top-level group,
    /// nested under the current layer and named by the current layer's name.
    /// </summary>
    public class SubLayersByGroupCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        private void RegisterLocalization()
        {
            L.RegSTR("Select objects",
                ("en-US", "Select objects to be distributed to sub-layers by groups"),
                ("ko-KR", "그룹별 서브레이어 분류할 개체를 선택하세요."),
                ("ja-JP", "グループ別にサブレイヤへ振り分けるオブジェクトを選択"),
                ("zh-CN", "选择要按群组分配到子图层的物件"),
                ("zh-TW", "選擇要依群組分配到子圖層的物件"),
                ("fr-FR", "Sélectionnez les objets à répartir par groupe dans des sous-calques"),
                ("de-DE", "Objekte wählen, die gruppenweise auf Unterebenen verteilt werden"),
                ("it-IT", "Selezionare gli oggetti da distribuire nei sottolivelli per gruppo"),
                ("es-ES", "Seleccione los objetos que se distribuirán en subcapas por grupos"),
                ("cs-CZ", "Vyberte objekty k rozdělení do podhladin podle skupin"),
                ("pl-PL", "Wybierz obiekty do rozdzielenia na podwarstwy według grup"),
                ("pt-PT", "Selecione os objetos a distribuir por subcamadas segundo os grupos"),
                ("pt-BR", "Selecione os objetos a distribuir por subcamadas segundo os grupos"),
                ("ru-RU", "Выберите объекты для распределения по подслоям по группам"));
        }

        public SubLayersByGroupCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static SubLayersByGroupCommand Instance { get; private set; }

        public override string EnglishName => "SubLayersByGroup";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            GetObject getObject = new GetObject();
            getObject.SetCommandPrompt(L.STR("Select objects"));
            // Minimum 1 and maximum 0 means at least one object with no upper limit.
            getObject.GetMultiple(1, 0);
            if (getObject.CommandResult() != Result.Success) return getObject.CommandResult();

            // Group ids collected in first-seen order, deduplicated, so sub-layers
            // are numbered in the order the groups were picked.
            List<int> group_order = new List<int>();
            HashSet<int> seen = new HashSet<int>();
            List<RhinoObject> loose = new List<RhinoObject>();

            foreach (ObjRef obj_ref in getObject.Objects())
            {
                RhinoObject obj = obj_ref.Object();
                if (obj == null) continue;

                // Objects in nested groups are keyed by their outermost group, so all members of
                // one top group share a sub-layer.
                int n_group = TopGroup(obj);
                if (n_group < 0)
                {
                    loose.Add(obj);
                    continue;
                }
                if (seen.Add(n_group)) group_order.Add(n_group);
            }

            // Every group and every ungrouped object claims its own counter slot, so 7 groups plus
            // 5 loose objects give 12 sub-layers numbered with two digits.
            int n_total = group_order.Count + loose.Count;
            if (n_total == 0) return Result.Nothing;

            // Pad the counter to the width of the object count so they sort naturally.
            int n_digits = n_total.ToString().Length;

            Layer parent = doc.Layers.CurrentLayer;
            if (parent == null) return Result.Failure;
            string s_stem = parent.Name;

            Random random = new Random();
            // Redraw stays off during the moves and is switched back on before returning; an
            // exception before then leaves it off.
            doc.Views.RedrawEnabled = false;
            int n_layer_index = 0;

            foreach (int n_group in group_order)
            {
                int n_layer = EnsureSubLayer(doc, parent, s_stem, n_layer_index++, n_digits, random);
                if (n_layer < 0) continue;

                // Group members can sit on assorted layers even though they belong to one
                // group, so we move the group as an object set rather than by objects
                // currently residing on the source layer.
                RhinoObject[] members = doc.Groups.GroupMembers(n_group);
                // All members of the group move, including ones that were not picked.
                if (members != null)
                {
                    foreach (RhinoObject obj in members) MoveToLayer(doc, obj, n_layer);
                }
            }

            foreach (RhinoObject obj in loose)
            {
                int n_layer = EnsureSubLayer(doc, parent, s_stem, n_layer_index++, n_digits, random);
                if (n_layer < 0) continue;
                MoveToLayer(doc, obj, n_layer);
            }

            // Children of the current layer left empty after the moves are purged, including ones
            // that were empty before this command.
            Layer[] n_children = parent.GetChildren();
            if (n_children != null)
            {
                foreach (Layer layer in n_children)
                {
                    if (!HoldsObjects(doc, layer))
                        doc.Layers.Purge(layer.Index, true);
                }
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            return Result.Success;
        }

        /// <summary>
        /// True when the layer or any of its sub-layers holds an object, so purging it would
        /// delete objects.
        /// </summary>
        private static bool HoldsObjects(RhinoDoc doc, Layer layer)
        {
            RhinoObject[] inside = doc.Objects.FindByLayer(layer);
            if (inside != null && inside.Length > 0) return true;

            Layer[] sub_layers = layer.GetChildren();
            if (sub_layers != null)
            {
                foreach (Layer sub_layer in sub_layers)
                {
                    if (HoldsObjects(doc, sub_layer)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Largest group id is the outermost one in Rhino's nested group scheme.
        /// Returns -1 for an ungrouped object.
        /// </summary>
        private static int TopGroup(RhinoObject obj)
        {
            int[] n_groups = obj.Attributes.GetGroupList();
            if (n_groups == null || n_groups.Length == 0) return -1;

            int n_top = n_groups[0];
            foreach (int n_each in n_groups)
            {
                if (n_each > n_top) n_top = n_each;
            }
            return n_top;
        }

        /// <summary>
        /// Finds or creates a sub-layer of <paramref name="parent"/> named
        /// "{stem}-{index}". Existing matches are reused so re-running the
        /// command does not spawn a parallel set.
        /// </summary>
        private static int EnsureSubLayer(RhinoDoc doc, Layer parent, string s_stem, int n_index, int n_digits, Random random)
        {
            // With stem "Walls", index 3 and 2 digits the name is "Walls-03"; an existing child
            // matching regardless of case is reused.
            string s_name = s_stem + "-" + n_index.ToString().PadLeft(n_digits, '0');

            Layer[] n_children = parent.GetChildren();
            if (n_children != null)
            {
                foreach (Layer child in n_children)
                {
                    if (string.Equals(child.Name, s_name, StringComparison.OrdinalIgnoreCase))
                        return child.Index;
                }
            }

            Layer layer = new Layer();
            layer.Name = s_name;
            layer.ParentLayerId = parent.Id;

            // A colour assigned to every new layer keeps the branches distinguishable
            // at a glance.
            layer.Color = Color.FromArgb(random.Next(256), random.Next(256), random.Next(256));
            layer.IsVisible = true;
            layer.IsLocked = false;

            // Returns the new layer's index, or a negative value when adding fails, which callers
            // skip.
            return doc.Layers.Add(layer);
        }

        private static void MoveToLayer(RhinoDoc doc, RhinoObject obj, int n_layer)
        {
            if (obj == null) return;
            // Objects already on the target layer are left unmodified to avoid a needless undo
            // record.
            if (obj.Attributes.LayerIndex == n_layer) return;

            // Attributes are duplicated so the live object's attributes are not edited in place.
            ObjectAttributes attributes = obj.Attributes.Duplicate();
            attributes.LayerIndex = n_layer;
            doc.Objects.ModifyAttributes(obj, attributes, true);
        }
    }
}
