/*
 * Cuts Breps, surfaces and SubDs with closed planar curves. The user picks the curves first, then
 * the objects to cut and a Direction mode, which is read from an ini file and saved back there.
 * Each target becomes a Brep. Each curve becomes a capped prism tall enough to pass through the
 * bounding box of all targets. A boolean difference, intersection or both (Split) is run against
 * these prisms. The resulting pieces are added with the first target's attributes, and the
 * originals are deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using galvaVex.Utilities;

namespace galvaVex.SolidCommands;

/// <summary>커브 경계로 솔리드(또는 면)를 세우고 불린으로 잘라낸다.</summary>
public class SolidCutByCrvCommand : Command
{
    /// <summary>
    /// Ini section and key under which the chosen Direction index is kept between runs.
    /// </summary>
    private const string SECTION = "trimsolidbycrv";
    private const string KEY_DIRECTION = "direction";

    /// <summary>
    /// RunCommand tests the stored index by number (0 Difference, 1 Intersection, 2 Split), so
    /// reordering this array changes which booleans run.
    /// </summary>
    private static readonly string[] DIRECTIONS = { "Difference", "Intersection", "Split" };

    /// <summary>
    /// Field initializers run before this body, so L already exists when RegisterLocalization fills
    /// it.
    /// </summary>
    public SolidCutByCrvCommand() { Instance = this; RegisterLocalization(); }
    public static SolidCutByCrvCommand Instance { get; private set; }

    private readonly Localizer L = Localizer.Create();

    public override string EnglishName => "SolidCutByCrv";

    /// <summary>
    /// Settings file sits in the galvaVex directory returned by UTL, shared under the SECTION key
    /// above.
    /// </summary>
    private static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

    /// <summary>
    /// Each RegSTR key is the same string later passed to L.STR in RunCommand, so renaming a key
    /// here must be matched there.
    /// </summary>
    private void RegisterLocalization()
    {
        L.RegSTR("Select cutting curves", new[]
        {
            ("en-US", "Select closed planar cutting curves"),
            ("ko-KR", "커팅할 닫힌 평면 커브들을 선택하세요"),
            ("ja-JP", "切断に使う閉じた平面カーブを選択"),
            ("zh-CN", "选择用于切割的封闭平面曲线"),
            ("zh-TW", "選取用於切割的封閉平面曲線"),
            ("fr-FR", "Sélectionnez les courbes planes fermées de coupe"),
            ("de-DE", "Geschlossene ebene Schnittkurven wählen"),
            ("it-IT", "Selezionare le curve piane chiuse di taglio"),
            ("es-ES", "Seleccione las curvas planas cerradas de corte"),
            ("cs-CZ", "Vyberte uzavřené rovinné řezné křivky"),
            ("pl-PL", "Wybierz zamknięte płaskie krzywe tnące"),
            ("pt-PT", "Selecione as curvas planas fechadas de corte"),
            ("pt-BR", "Selecione as curvas planas fechadas de corte"),
            ("ru-RU", "Выберите замкнутые плоские режущие кривые"),
        });
        L.RegSTR("Select objects to cut", new[]
        {
            ("en-US", "Select objects to cut"),
            ("ko-KR", "자를 개체들을 선택하세요"),
            ("ja-JP", "切断するオブジェクトを選択"),
            ("zh-CN", "选择要切割的物件"),
            ("zh-TW", "選取要切割的物件"),
            ("fr-FR", "Sélectionnez les objets à couper"),
            ("de-DE", "Zu schneidende Objekte wählen"),
            ("it-IT", "Selezionare gli oggetti da tagliare"),
            ("es-ES", "Seleccione los objetos a cortar"),
            ("cs-CZ", "Vyberte objekty k řezání"),
            ("pl-PL", "Wybierz obiekty do cięcia"),
            ("pt-PT", "Selecione os objetos a cortar"),
            ("pt-BR", "Selecione os objetos a cortar"),
            ("ru-RU", "Выберите объекты для разрезания"),
        });
        L.RegSTR("No closed curve", new[]
        {
            ("en-US", "Only closed planar curves can cut."),
            ("ko-KR", "닫힌 평면 커브만 커팅에 쓸 수 있습니다."),
            ("ja-JP", "切断に使えるのは閉じた平面カーブのみです。"),
            ("zh-CN", "只有封闭平面曲线可用于切割。"),
            ("zh-TW", "只有封閉平面曲線可用於切割。"),
            ("fr-FR", "Seules les courbes planes fermées peuvent couper."),
            ("de-DE", "Nur geschlossene ebene Kurven können schneiden."),
            ("it-IT", "Solo le curve piane chiuse possono tagliare."),
            ("es-ES", "Solo las curvas planas cerradas pueden cortar."),
            ("cs-CZ", "Řezat mohou jen uzavřené rovinné křivky."),
            ("pl-PL", "Ciąć mogą tylko zamknięte krzywe płaskie."),
            ("pt-PT", "Só as curvas planas fechadas podem cortar."),
            ("pt-BR", "Só as curvas planas fechadas podem cortar."),
            ("ru-RU", "Резать могут только замкнутые плоские кривые."),
        });
        L.RegSTR("Could not build cutter", new[]
        {
            ("en-US", "Could not build a cutting solid from the curves."),
            ("ko-KR", "커브로 자를 기둥을 만들지 못했습니다."),
            ("ja-JP", "カーブから切断用ソリッドを作成できませんでした。"),
            ("zh-CN", "无法根据曲线创建切割实体。"),
            ("zh-TW", "無法根據曲線建立切割實體。"),
            ("fr-FR", "Impossible de créer un solide de coupe à partir des courbes."),
            ("de-DE", "Aus den Kurven konnte kein Schneidkörper erzeugt werden."),
            ("it-IT", "Impossibile creare un solido di taglio dalle curve."),
            ("es-ES", "No se pudo crear un sólido de corte a partir de las curvas."),
            ("cs-CZ", "Z křivek se nepodařilo vytvořit řezné těleso."),
            ("pl-PL", "Nie udało się utworzyć bryły tnącej z krzywych."),
            ("pt-PT", "Não foi possível criar um sólido de corte a partir das curvas."),
            ("pt-BR", "Não foi possível criar um sólido de corte a partir das curvas."),
            ("ru-RU", "Не удалось построить режущее тело из кривых."),
        });
        L.RegSTR("Boolean produced nothing", new[]
        {
            ("en-US", "The boolean produced nothing. Check that the objects are closed solids and that the curves cross them."),
            ("ko-KR", "불린 결과가 없습니다. 자를 개체가 닫힌 솔리드인지, 커브가 그것을 가로지르는지 확인하세요."),
            ("ja-JP", "ブーリアンの結果がありません。オブジェクトが閉じたソリッドで、カーブがそれらと交差しているか確認してください。"),
            ("zh-CN", "布林运算没有产生结果。请检查物件是否为封闭实体,以及曲线是否与其相交。"),
            ("zh-TW", "布林運算沒有產生結果。請檢查物件是否為封閉實體,以及曲線是否與其相交。"),
            ("fr-FR", "L'opération booléenne n'a rien produit. Vérifiez que les objets sont des solides fermés et que les courbes les traversent."),
            ("de-DE", "Die boolesche Operation hat nichts erzeugt. Prüfen, ob die Objekte geschlossene Volumenkörper sind und die Kurven sie schneiden."),
            ("it-IT", "L'operazione booleana non ha prodotto nulla. Verificare che gli oggetti siano solidi chiusi e che le curve li attraversino."),
            ("es-ES", "La operación booleana no produjo nada. Compruebe que los objetos son sólidos cerrados y que las curvas los cruzan."),
            ("cs-CZ", "Booleovská operace nic nevytvořila. Zkontrolujte, zda jsou objekty uzavřená tělesa a zda je křivky protínají."),
            ("pl-PL", "Operacja boolowska nic nie dała. Sprawdź, czy obiekty są zamkniętymi bryłami i czy krzywe je przecinają."),
            ("pt-PT", "A operação booleana não produziu nada. Verifique se os objetos são sólidos fechados e se as curvas os cruzam."),
            ("pt-BR", "A operação booleana não produziu nada. Verifique se os objetos são sólidos fechados e se as curvas os cruzam."),
            ("ru-RU", "Булева операция ничего не дала. Проверьте, что объекты — замкнутые тела и кривые пересекают их."),
        });
        L.RegSTR("Nothing to cut", new[]
        {
            ("en-US", "None of the selected objects could be used as a solid."),
            ("ko-KR", "고른 개체 가운데 솔리드로 쓸 수 있는 것이 없습니다."),
            ("ja-JP", "選択したオブジェクトにソリッドとして使えるものがありません。"),
            ("zh-CN", "所选物件均无法用作实体。"),
            ("zh-TW", "所選物件均無法用作實體。"),
            ("fr-FR", "Aucun des objets sélectionnés ne peut servir de solide."),
            ("de-DE", "Keines der gewählten Objekte ließ sich als Volumenkörper verwenden."),
            ("it-IT", "Nessuno degli oggetti selezionati può essere usato come solido."),
            ("es-ES", "Ninguno de los objetos seleccionados se pudo usar como sólido."),
            ("cs-CZ", "Žádný z vybraných objektů nelze použít jako těleso."),
            ("pl-PL", "Żaden z wybranych obiektów nie może być użyty jako bryła."),
            ("pt-PT", "Nenhum dos objetos selecionados pôde ser usado como sólido."),
            ("pt-BR", "Nenhum dos objetos selecionados pôde ser usado como sólido."),
            ("ru-RU", "Ни один из выбранных объектов нельзя использовать как тело."),
        });
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        // A failed license check ends the command as Cancel before any prompt appears.
        var lic = LicenseValidator.ValidateOrPromptUser();
        if (!lic) return Result.Cancel;

        // 1) 커팅할 닫힌 평면 커브.
        var crvGetter = new ClosedCurveGetter(doc.ModelAbsoluteTolerance);
        crvGetter.SetCommandPrompt(L.STR("Select cutting curves"));
        crvGetter.GeometryFilter = ObjectType.Curve;
        // Minimum 1 and maximum 0 means at least one curve with no upper limit; ClosedCurveGetter
        // rejects unsuitable curves during picking.
        crvGetter.GetMultiple(1, 0);
        // Any non-success result other than Cancel prints the closed-curve hint and passes that
        // result back unchanged.
        if (crvGetter.CommandResult() != Result.Success) { if (crvGetter.CommandResult() != Result.Cancel) RhinoApp.WriteLine(L.STR("No closed curve")); return crvGetter.CommandResult(); }
        var curves = new List<Curve>();
        // References that yield no Curve are skipped, so curves can end up empty even after a
        // successful pick.
        foreach (var objRef in crvGetter.Objects()) { var c = objRef.Curve(); if (c != null) curves.Add(c); }
        if (curves.Count == 0) return Result.Nothing;
        // Clears the picked curves' selection before the second prompt.
        doc.Objects.UnselectAll(); doc.Views.Redraw();

        var ini = IniPath;
        int dir = UTL.GetSetting(ini, SECTION, KEY_DIRECTION, 0);
        // A missing or corrupt stored value falls back to Difference; for example, a stored 5
        // becomes 0.
        if (dir < 0 || dir >= DIRECTIONS.Length) dir = 0;

        // 2) 자를 개체 + Direction 옵션.
        var objGetter = new GetObject();
        objGetter.SetCommandPrompt(L.STR("Select objects to cut"));
        objGetter.GeometryFilter = ObjectType.Brep | ObjectType.Surface | ObjectType.SubD;
        objGetter.SubObjectSelect = false;
        // Preselection is off, so the objects must be picked in this prompt rather than carried
        // over.
        objGetter.EnablePreSelect(false, true);
        // optDir is the option's index, compared against OptionIndex() to know which option was
        // clicked.
        int optDir = objGetter.AddOptionList("Direction", DIRECTIONS, dir);

        var targets = new List<RhinoObject>();
        // Clicking Direction updates dir and rebuilds the option list so the prompt shows the new
        // value, then asks again; only an object pick leaves the loop.
        while (true)
        {
            var res = objGetter.GetMultiple(1, 0);
            if (objGetter.CommandResult() != Result.Success) return objGetter.CommandResult();
            if (res == GetResult.Option)
            {
                if (objGetter.OptionIndex() == optDir) dir = objGetter.Option().CurrentListOptionIndex;
                objGetter.ClearCommandOptions();
                optDir = objGetter.AddOptionList("Direction", DIRECTIONS, dir);
                continue;
            }
            // Any result other than an option or an object, such as pressing Enter with nothing
            // picked, cancels.
            if (res != GetResult.Object) return Result.Cancel;
            foreach (var objRef in objGetter.Objects())
            {
                var ro = objRef.Object();
                if (ro != null) targets.Add(ro);
            }
            break;
        }
        if (targets.Count == 0) return Result.Nothing;
        // The Direction is saved only once targets exist, so a cancelled run keeps the previous
        // setting.
        UTL.SaveSetting(ini, SECTION, KEY_DIRECTION, dir);

        // 3) 자를 개체(솔리드/면) → Brep.
        double tol = doc.ModelAbsoluteTolerance;
        var v_solids = new List<Brep>();
        foreach (var ro in targets)
        {
            // Targets that AsBrep cannot convert are dropped silently; the command stops only if
            // none remain.
            var b = AsBrep(ro);
            if (b != null) v_solids.Add(b);
        }
        if (v_solids.Count == 0) { RhinoApp.WriteLine(L.STR("Nothing to cut")); return Result.Nothing; }

        // 4) 커브마다 기둥(prism)을 세운다.
        var cplane = doc.Views.ActiveView == null ? Plane.WorldXY : doc.Views.ActiveView.ActiveViewport.ConstructionPlane();
        var cutters = new List<Brep>();
        foreach (var curve in curves)
        {
            // Every prism is sized from the combined bounds of all targets, so one curve can cut
            // any of them.
            var p = Prism(curve, v_solids, cplane, tol);
            if (p != null) cutters.Add(p);
        }
        if (cutters.Count == 0) { RhinoApp.WriteLine(L.STR("Could not build cutter")); return Result.Nothing; }

        // 5) 불린.
        doc.Views.RedrawEnabled = false;
        var pieces = new List<Brep>();
        // Split (2) enters both branches, collecting the inside pieces from the intersection and
        // then the outside pieces from the difference.
        if (dir == 1 || dir == 2) // Intersection / Split의 안쪽
        {
            // All targets are tested against all cutters in one call; a null result just adds
            // nothing.
            var r = Brep.CreateBooleanIntersection(v_solids, cutters, tol);
            if (r != null) pieces.AddRange(r);
        }
        if (dir == 0 || dir == 2) // Difference / Split의 바깥쪽
        {
            var r = Brep.CreateBooleanDifference(v_solids, cutters, tol);
            if (r != null) pieces.AddRange(r);
        }
        // Redraw must be restored before this early return, or the viewports stay frozen.
        if (pieces.Count == 0) { doc.Views.RedrawEnabled = true; RhinoApp.WriteLine(L.STR("Boolean produced nothing")); return Result.Nothing; }

        // All pieces take a copy of the first target's attributes, so the layer or colour of any
        // other target is not carried over.
        var att = targets[0].Attributes.Duplicate();
        foreach (var piece in pieces) doc.Objects.AddBrep(piece, att);
        // The originals are deleted only after every piece has been added, and the true argument
        // deletes them quietly.
        foreach (var ro in targets) doc.Objects.Delete(ro, true);
        doc.Views.RedrawEnabled = true; doc.Views.Redraw();
        return Result.Success;
    }

    /// <summary>커브를 닫힌 솔리드 기둥으로 만든다.</summary>
    private static Brep? Prism(Curve curve, List<Brep> v_solids, Plane cplane, double tol)
    {
        // 커브의 평면. 커브가 평면이 아니면(드문 경우) 작업 평면을 쓴다.
        if (!curve.TryGetPlane(out var plane, tol)) plane = cplane;

        // 자를 개체들의 바운딩 박스를 그 평면 좌표로 본다.
        var bbox = BoundingBox.Empty;
        // GetBoundingBox(plane) measures each target in the plane's own coordinates, so Z runs
        // along the plane normal.
        foreach (var b in v_solids) bbox.Union(b.GetBoundingBox(plane));
        // An empty union, with no usable target bounds, leaves the box invalid and yields no
        // cutter.
        if (!bbox.IsValid) return null;

        // The transform maps plane-local coordinates back to world space.
        var to_world = Transform.PlaneToPlane(Plane.WorldXY, plane);
        var a = to_world * new Point3d(bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
        // a and b2 share X and Y and differ only in Z, so together they span the targets' depth
        // along the normal.
        var b2 = to_world * new Point3d(bbox.Min.X, bbox.Min.Y, bbox.Max.Z);

        // 바운딩 박스의 높이 축으로 평면을 위아래로 넉넉하게 민다.
        var axis = a - b2;
        // Unitize fails when Min.Z equals Max.Z, for example when every target is flat in the
        // curve's plane.
        if (!axis.Unitize()) return null;
        // Both ends are pushed one model unit past the box. A Z range of 0 to 10 gives a at -1 and
        // b2 at 11, an extrusion of length 12.
        a = a + axis * 1.0;
        b2 = b2 - axis * 1.0;

        // 커브를 그 평면 위로 옮기고,
        var cutplane = plane;
        // The same axes are kept, with the origin moved to the lower end point a.
        cutplane.Origin = a;
        var cone = curve.DuplicateCurve();
        // Flattens a copy onto the shifted plane so the extrusion starts below every target; the
        // picked curve itself is left unchanged.
        cone.Transform(Transform.PlanarProjection(cutplane));

        // 위아래로 밀어 기둥을 만들고, 덮개를 덮어 닫힌 솔리드로 만든다.
        var surface = Surface.CreateExtrusion(cone, b2 - a);
        if (surface == null) return null;
        var brep = surface.ToBrep();
        if (brep == null) return null;
        var capped = brep.CapPlanarHoles(tol);   // 덮개 없으면 null
        if (capped == null) return null;
        // A prism whose normals point inward is flipped so the booleans treat its interior as the
        // cutting volume.
        if (capped.SolidOrientation == BrepSolidOrientation.Inward) capped.Flip();
        return capped;
    }

    /// <summary>선택한 개체를 Brep으로. 자를 수 없으면 null.</summary>
    private static Brep? AsBrep(RhinoObject obj)
    {
        var g = obj.Geometry;
        if (g is Brep b) return b;
        // Extrusion is tested before Surface because it derives from Surface and would otherwise
        // take the single-face path below.
        if (g is Extrusion e) return e.ToBrep();
        // SubDs convert with the packed default options.
        if (g is SubD sd) return sd.ToBrep(Rhino.Geometry.SubDToBrepOptions.DefaultPacked);
        // A plain surface becomes a single-face Brep, which is usually open rather than a closed
        // solid.
        if (g is Surface s) return Brep.CreateFromSurface(s);
        return null;
    }

    /// <summary>
    /// The filter is applied while picking, so open or non-planar curves cannot be selected at all;
    /// _tol is the model absolute tolerance passed in by RunCommand.
    /// </summary>
    private class ClosedCurveGetter : GetObject
    {
        private readonly double _tol;
        public ClosedCurveGetter(double tol) { _tol = tol; }
        public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
        {
            return geometry is Curve c && c.IsClosed && c.IsPlanar(_tol);
        }
    }
}
