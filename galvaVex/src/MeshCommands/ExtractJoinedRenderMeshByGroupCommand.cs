/*
 * Extracts one joined render mesh for each group in the user's selection and adds each one as a
 * new, selected mesh object. RunCommand first sorts the picked objects into buckets. An object
 * with no group forms its own bucket. A grouped object brings in every member of its
 * highest-numbered group, and that group is bucketed only once. The render meshes that
 * RenderMeshUtil.MeshesOf yields for a bucket are appended into one mesh, which takes the first
 * member's attributes with all group memberships removed.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using DocObjects = Rhino.DocObjects;
using Geometry = Rhino.Geometry;
using Input = Rhino.Input;
using Custom = Rhino.Input.Custom;
using ZensaVan.Localization;
using galvaVex.Utilities;

namespace galvaVex.MeshCommands
{
    public class ExtractJoinedRenderMeshByGroupCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        public ExtractJoinedRenderMeshByGroupCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static ExtractJoinedRenderMeshByGroupCommand Instance { get; private set; }

        public override string EnglishName => "ExtractJoinedRenderMeshByGroup";

        private void RegisterLocalization()
        {
            L.RegSTR("Select objects",
                ("en-US", "Select objects to extract joined render meshes by groups."),
                ("ko-KR", "그룹별 조인된 렌더메시를 추출할 개체를 선택하세요."),
                ("ja-JP", "グループごとに結合したレンダーメッシュを抽出するオブジェクトを選択。"),
                ("zh-CN", "选择要按群组提取合并渲染网格的物件。"),
                ("zh-TW", "選擇要依群組擷取合併渲染網格的物件。"),
                ("fr-FR", "Sélectionnez les objets pour extraire les maillages de rendu joints par groupe."),
                ("de-DE", "Objekte wählen, um verbundene Rendernetze gruppenweise zu extrahieren."),
                ("it-IT", "Selezionare gli oggetti per estrarre le mesh di rendering unite per gruppo."),
                ("es-ES", "Seleccione los objetos para extraer mallas de render unidas por grupos."),
                ("cs-CZ", "Vyberte objekty pro extrakci spojených renderovacích sítí podle skupin."),
                ("pl-PL", "Wybierz obiekty, aby wyodrębnić połączone siatki renderujące według grup."),
                ("pt-PT", "Selecione os objetos para extrair malhas de renderização unidas por grupos."),
                ("pt-BR", "Selecione os objetos para extrair malhas de renderização unidas por grupos."),
                ("ru-RU", "Выберите объекты для извлечения объединенных сеток рендера по группам."));
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A failed license check ends the command before any prompt is shown.
            if (!LicenseValidator.ValidateOrPromptUser())
            {
                return Result.Cancel;
            }

            var go = new Custom.GetObject();
            go.SetCommandPrompt(L.STR("Select objects"));
            // At least one object is required and there is no upper limit; on cancel or any other
            // non-success result, that result is returned unchanged.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success) return go.CommandResult();

            // Collect candidates grouped by top-most (highest id) group.
            // Objects with no group become their own bucket.
            var groups = new List<List<DocObjects.RhinoObject>>();
            var seenGroups = new HashSet<int>();
            foreach (var objRef in go.Objects())
            {
                var obj = objRef.Object();
                if (obj == null) continue;
                // Example: an object in groups 3, 7 and 5 is bucketed under group 7; an object in
                // no group gets -1.
                int topGroup = TopGroup(obj);
                if (topGroup < 0)
                {
                    groups.Add(new List<DocObjects.RhinoObject> { obj });
                    continue;
                }
                // HashSet.Add returns false for a group already bucketed, so picking several
                // members of one group still gives one bucket, and that bucket holds all the
                // group's members, picked or not.
                if (!seenGroups.Add(topGroup)) continue;
                var members = doc.Groups.GroupMembers(topGroup);
                // A group id with no members yields no bucket.
                if (members == null || members.Length == 0) continue;
                groups.Add(new List<DocObjects.RhinoObject>(members));
            }

            // Suppress view redraw while adding meshes; one redraw at the end.
            doc.Views.RedrawEnabled = false;

            foreach (var group in groups)
            {
                var joined = new Geometry.Mesh();
                foreach (var obj in group)
                {
                    foreach (var m in Utilities.RenderMeshUtil.MeshesOf(obj))
                    {
                        joined.Append(m);
                    }
                }
                // A bucket whose objects yield no render-mesh faces adds nothing.
                if (joined.Faces.Count == 0) continue;

                // The first member's attributes are copied, and removing all group memberships
                // keeps the new mesh out of the source groups.
                var attrs = group[0].Attributes.Duplicate();
                attrs.RemoveFromAllGroups();

                var id = doc.Objects.AddMesh(joined, attrs);
                // A failed add returns Guid.Empty and is skipped; each added mesh is selected.
                if (id != Guid.Empty) doc.Objects.Select(id, true);
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            return Result.Success;
        }

        // Top-most group (highest id).
        private static int TopGroup(DocObjects.RhinoObject obj)
        {
            int[] ids = obj.Attributes.GetGroupList();
            // -1 is the ungrouped marker that RunCommand tests with topGroup < 0.
            if (ids == null || ids.Length == 0) return -1;
            int best = ids[0];
            foreach (int id in ids) if (id > best) best = id;
            return best;
        }
    }
}
