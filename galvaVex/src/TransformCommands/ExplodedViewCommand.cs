/*
 * Gathers the picked objects into bundles, finds the centre of each bundle and of the whole
 * selection, and hands these to ExplodedViewDialog. A bundle is either all picked members of one
 * top group or a single ungrouped object. The list of centres is built in bundle order, so index i
 * in one list matches index i in the other. The dialog opens only when there are at least two
 * bundles and a valid overall bounding box.
 */
using System;
using System.Collections.Generic;
using Rhino.Commands;
using ZensaVan.Localization;

namespace galvaVex.TransformCommands;

public class ExplodedViewCommand : Rhino.Commands.Command
{
    public ExplodedViewCommand()
    {
        Instance = this;
        RegisterLocalization();
    }

    public static ExplodedViewCommand Instance { get; private set; }

    public override string EnglishName => "ExplodedView";

    void RegisterLocalization()
    {
        L.RegSTR("Select objects", new[]
        {
            ("en-US", "Select objects to locate to exploded view"), ("ko-KR", "분해뷰를 만들 개체들을 선택하세요."),
            ("ja-JP", "分解ビューに配置するオブジェクトを選択"), ("zh-CN", "选取要放置到分解视图的物件"), ("zh-TW", "選取要放置到爆炸視圖的物件"),
            ("fr-FR", "Sélectionnez les objets à placer en vue éclatée"), ("de-DE", "Objekte für die Explosionsdarstellung wählen"),
            ("it-IT", "Selezionare gli oggetti da disporre nella vista esplosa"), ("es-ES", "Seleccione los objetos que colocar en la vista explosionada"),
            ("cs-CZ", "Vyberte objekty pro rozloženého pohled"), ("pl-PL", "Wybierz obiekty do widoku rozstrzelonego"),
            ("pt-PT", "Selecione os objetos a posicionar na vista explodida"), ("pt-BR", "Selecione os objetos a posicionar na vista explodida"),
            ("ru-RU", "Выберите объекты для разнесённого вида")
        });
    }

    readonly Localizer L = Localizer.Create();

    protected override Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
    {
        if (!Utilities.LicenseValidator.ValidateOrPromptUser())
        {
            return Result.Cancel;
        }

        var obj_pick = new Rhino.Input.Custom.GetObject();
        obj_pick.SetCommandPrompt(L.STR("Select objects"));
        // With group selection on, picking one member of a group picks the whole group.
        obj_pick.GroupSelect = true;
        obj_pick.GetMultiple(1, 0);
        if (obj_pick.CommandResult() != Result.Success)
        {
            return obj_pick.CommandResult();
        }

        var v_picked = new List<Rhino.DocObjects.RhinoObject>();
        for (var i = 0; i < obj_pick.ObjectCount; i++)
        {
            // Object() can be null for a reference with no document object, and such entries are
            // left out.
            var obj_one = obj_pick.Object(i).Object();
            if (obj_one != null)
            {
                v_picked.Add(obj_one);
            }
        }

        if (v_picked.Count == 0)
        {
            return Result.Nothing;
        }

        // Grouped objects form one bundle per outermost group; ungrouped ones are bundles of their own.
        doc.Objects.UnselectAll();

        var bundles = Bundles(doc, v_picked);
        // A single bundle, such as one group or one loose object, does not reach the dialog, and
        // the command ends with Nothing.
        if (bundles.Count < 2)
        {
            return Result.Nothing;
        }

        // The centre of each bundle.
        var v_middles = new List<Rhino.Geometry.Point3d>(bundles.Count);
        foreach (var v_ids in bundles)
        {
            v_middles.Add(Middle(doc, v_ids));
        }

        // The centre of everything picked.
        var var_box = Rhino.Geometry.BoundingBox.Empty;
        foreach (var obj in v_picked)
        {
            if (obj.Geometry != null)
            {
                // Accurate bounding boxes are unioned here; if none of the objects has geometry,
                // the box stays invalid.
                var_box.Union(obj.Geometry.GetBoundingBox(true));
            }
        }

        if (!var_box.IsValid)
        {
            return Result.Failure;
        }

        var dialog = new ExplodedViewDialog(bundles, v_middles, var_box.Center);
        dialog.Ask(doc);
        doc.Views.Redraw();
        return Result.Success;
    }

    // One bundle per group, and a loose object on its own.

    private static List<List<Guid>> Bundles(Rhino.RhinoDoc doc, List<Rhino.DocObjects.RhinoObject> v_picked)
    {
        var n_bundles = new List<List<Guid>>();
        var n_byGroup = new Dictionary<Int32, List<Guid>>();
        foreach (var obj in v_picked)
        {
            var n_group = TopGroup(doc, obj);
            if (n_group < 0)
            {
                // Each ungrouped object becomes a bundle at once, so two loose objects make two
                // bundles.
                n_bundles.Add(new List<Guid> { obj.Id });
            }
            else if (n_byGroup.TryGetValue(n_group, out var v_ids))
            {
                // This list is the same instance already placed in n_bundles, so adding to it
                // grows that bundle in place.
                v_ids.Add(obj.Id);
            }
            else
            {
                var v_new = new List<Guid> { obj.Id };
                n_byGroup.Add(n_group, v_new);
                // Bundles keep the order of their first member. Picks A (group 2), B (loose) and C
                // (group 2) give [[A, C], [B]].
                n_bundles.Add(v_new);
            }
        }

        return n_bundles;
    }

    // An object's outermost group, the one with most in it.

    private static Int32 TopGroup(Rhino.RhinoDoc doc, Rhino.DocObjects.RhinoObject obj)
    {
        var n_groups = obj.Attributes.GetGroupList();
        // -1 marks an object that belongs to no group.
        if (n_groups == null || n_groups.Length == 0)
        {
            return -1;
        }

        var n_bestIndex = -1;
        var n_bestHas = -1;
        foreach (var n_group in n_groups)
        {
            var n_has = doc.Groups.GroupObjectCount(n_group);
            // Because the test is >=, the later group in the list wins a tie: groups 3 and 7 with
            // 4 members each give 7. Starting at -1 means the first group is always taken, even
            // with a count of 0.
            if (n_has >= n_bestHas)
            {
                n_bestHas = n_has;
                n_bestIndex = n_group;
            }
        }

        return n_bestIndex;
    }

    // The centre of a bundle's combined bounding box, or the origin when it has none.

    private static Rhino.Geometry.Point3d Middle(Rhino.RhinoDoc doc, List<Guid> v_ids)
    {
        var var_all = Rhino.Geometry.BoundingBox.Empty;
        foreach (var id in v_ids)
        {
            // FindId returns null for an id no longer in the table, and such an id adds nothing to
            // the box.
            var obj = doc.Objects.FindId(id);
            if (obj?.Geometry != null)
            {
                var_all.Union(obj.Geometry.GetBoundingBox(true));
            }
        }

        return var_all.IsValid ? var_all.Center : Rhino.Geometry.Point3d.Origin;
    }
}
