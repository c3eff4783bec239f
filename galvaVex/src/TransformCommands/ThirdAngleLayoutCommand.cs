using static ZensaVan.Utilities.UTL;
using ZensaVan.Localization;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System.Collections.Generic;
using System.IO;
using System;

namespace galvaVex.TransformCommands
{
  public class ThirdAngleLayoutCommand : Command
  {
    #region localization
    const string SECTION = "thirdangle";
    readonly Localizer L = Localizer.Create();
    void RegisterLocalization()
    {
      // {{ auto-generated region -----
      L.RegSTR("Select objects", new (string, string)[]
        {
          ("en-US", "Objects to arrange in 3rd angle projection"),
          ("ko-KR", "3각 투상에 따라 정렬할 개체들을 선택하세요"),
          ("ja-JP", "第三角法で配置するオブジェクトを選択"),
          ("zh-CN", "选择要按第三角投影排列的物件"),
          ("zh-TW", "選取要依第三角投影排列的物件"),
          ("fr-FR", "Sélectionnez les objets à disposer en projection du 3e dièdre"),
          ("de-DE", "Objekte für Anordnung in Projektionsmethode 3 wählen"),
          ("it-IT", "Selezionare gli oggetti da disporre in proiezione del terzo diedro"),
          ("es-ES", "Seleccione los objetos que desea disponer en proyección de tercer diedro"),
          ("cs-CZ", "Vyberte objekty k uspořádání do promítání ve 3. kvadrantu"),
          ("pl-PL", "Wybierz obiekty do rozmieszczenia w rzutowaniu metodą amerykańską"),
          ("pt-PT", "Selecione os objetos a dispor em projeção do 3.º diedro"),
          ("pt-BR", "Selecione os objetos a dispor em projeção do 3.º diedro"),
          ("ru-RU", "Выберите объекты для размещения в проекции третьего угла"),
        });
      L.RegSTR("Font", new (string, string)[]
        {
          ("en-US", "Font name"),
          ("ko-KR", "글꼴 이름"),
          ("ja-JP", "フォント名"),
          ("zh-CN", "字体名称"),
          ("zh-TW", "字型名稱"),
          ("fr-FR", "Nom de la police"),
          ("de-DE", "Schriftname"),
          ("it-IT", "Nome del carattere"),
          ("es-ES", "Nombre de la fuente"),
          ("cs-CZ", "Název písma"),
          ("pl-PL", "Nazwa czcionki"),
          ("pt-PT", "Nome da fonte"),
          ("pt-BR", "Nome da fonte"),
          ("ru-RU", "Название шрифта"),
        });
      L.RegSTR("Adjust", new (string, string)[]
        {
          ("en-US", "Adjust the layout. Press Enter to accept, Esc to cancel"),
          ("ko-KR", "배치를 조정하세요. 엔터: 확정, Esc: 취소"),
          ("ja-JP", "レイアウトを調整してください。Enterで確定、Escでキャンセル"),
          ("zh-CN", "调整布局。按 Enter 确认,按 Esc 取消"),
          ("zh-TW", "調整配置。按 Enter 確認,按 Esc 取消"),
          ("fr-FR", "Ajustez la disposition. Entrée pour valider, Échap pour annuler"),
          ("de-DE", "Layout anpassen. Eingabetaste zum Bestätigen, Esc zum Abbrechen"),
          ("it-IT", "Regolare il layout. Invio per confermare, Esc per annullare"),
          ("es-ES", "Ajuste la disposición. Intro para aceptar, Esc para cancelar"),
          ("cs-CZ", "Upravte rozvržení. Enter potvrdí, Esc zruší"),
          ("pl-PL", "Dostosuj układ. Enter – zatwierdź, Esc – anuluj"),
          ("pt-PT", "Ajuste o layout. Enter para aceitar, Esc para cancelar"),
          ("pt-BR", "Ajuste o layout. Enter para aceitar, Esc para cancelar"),
          ("ru-RU", "Настройте макет. Enter – принять, Esc – отмена"),
        });
      // }} auto-generated region -----
    }
    #endregion

    public ThirdAngleLayoutCommand()
    {
      // Rhino only creates one instance of each command class defined in a
      // plug-in, so it is safe to store a refence in a static property.
      Instance = this;
      RegisterLocalization();
    }

    public static ThirdAngleLayoutCommand Instance { get; private set; }

    public override string EnglishName => "ThirdAngleLayout";

    static string IniPath => Path.Combine(GalvaVexDirectory(), "galvaVex.ini");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // 사용자가 라이센스 정책을 준수했는지 확인. 해당 안 되면 명령어 실행하지 않음
      if (!Utilities.LicenseValidator.ValidateOrPromptUser())
        return Result.Cancel;
      // settings saved with previous command line options
      string s_ini = IniPath;
      var b_dim = new OptionToggle(GetSetting(s_ini, SECTION, "dim", true), "No", "Yes");
      var b_title = new OptionToggle(GetSetting(s_ini, SECTION, "title", true), "No", "Yes");
      var f_gap = new OptionDouble(GetSetting(s_ini, SECTION, "gap", 5.0));
      var f_height = new OptionDouble(GetSetting(s_ini, SECTION, "fontheight", 3.0));
      var s_font = GetSetting(s_ini, SECTION, "font", "Arial");
      var f_scale = new OptionDouble(doc.DimStyles.Current.DimensionScale, true, 0.000001);
      // prepare selection
      var v_picked = new List<RhinoObject>();
      if (!Ask(v_picked, b_dim, f_scale, b_title, f_gap, f_height, ref s_font))
        return Result.Cancel; // someone hits escape
      if (v_picked.Count == 0)
        return Result.Nothing; // someone hits enter immediately without selection
      var plane = doc.Views.ActiveView == null ? Plane.WorldXY // No active view. Defaults to world XY
        : doc.Views.ActiveView.ActiveViewport.ConstructionPlane();
      // computes overall boundary
      var bbox = BoundingBox.Empty;
      // Boxes are taken in construction-plane coordinates, so w, h and d below follow the plane
      // axes rather than world axes. An empty selection leaves the box invalid.
      foreach (var obj in v_picked) bbox.Union(obj.Geometry.GetBoundingBox(plane));
      if (bbox.IsValid == false) return Result.Failure; // invalid bbox to process
      doc.Objects.UnselectAll();
      var v_added = new List<Guid>();
      Lay(doc, plane, bbox, v_picked, b_dim.CurrentValue, f_scale.CurrentValue, b_title.CurrentValue, f_gap.CurrentValue, f_height.CurrentValue, s_font, v_added);
      // Adjust relays out on each change, and v_added always holds exactly the ids of the current
      // layout so that a cancel can remove them all.
      var adjusted = Adjust(doc, plane, bbox, v_picked, b_dim, f_scale, b_title, f_gap, f_height, ref s_font, v_added);
      // saves settings for next command
      SaveSetting(s_ini, SECTION, "gap", f_gap.CurrentValue);
      SaveSetting(s_ini, SECTION, "dim", b_dim.CurrentValue);
      SaveSetting(s_ini, SECTION, "title", b_title.CurrentValue);
      SaveSetting(s_ini, SECTION, "fontheight", f_height.CurrentValue);
      SaveSetting(s_ini, SECTION, "font", s_font);
      // Settings are saved before this check, so the last options are remembered even when the
      // layout is cancelled and every added object is deleted.
      if (!adjusted) { Clear(doc, v_added); doc.Views.Redraw(); return Result.Cancel; }
      return Result.Success;
    }

    static void Lay(RhinoDoc doc, Plane plane, BoundingBox box, List<RhinoObject> v_picked, bool b_dim, double f_scale, bool b_title, double f_gap, double f_height, string s_font, List<Guid> v_added)
    {
      // Redraw stays off while the views, dimensions and titles are added, so the user sees one
      // finished layout instead of each step.
      doc.Views.RedrawEnabled = false;
      Spread(doc, plane, box, v_picked, f_gap, v_added);
      if (b_dim) Measure(doc, plane, box, f_gap, f_scale, v_added);
      if (b_title) Name(doc, plane, box, f_gap, f_height, s_font, v_added);
      doc.Views.RedrawEnabled = true;
      doc.Views.Redraw();
    }

    static void Clear(RhinoDoc doc, List<Guid> v_added)
    {
      // Deleting with quiet set means an id that is already gone raises no message. The list is
      // emptied so a later Clear cannot delete the same ids again.
      foreach (var id in v_added) doc.Objects.Delete(id, true);
      v_added.Clear();
    }

    bool Adjust(RhinoDoc doc, Plane plane, BoundingBox box, List<RhinoObject> v_picked, OptionToggle dim, OptionDouble scale, OptionToggle title, OptionDouble gap, OptionDouble height, ref string s_font, List<Guid> v_added)
    {
      var go = new GetOption();
      go.SetCommandPrompt(L.STR("Adjust"));
      go.AcceptNothing(true);
      // A bare number typed at this prompt is read as the distance between views, the same as at
      // the selection prompt.
      go.AcceptNumber(true, false);
      while (true)
      {
        go.ClearCommandOptions();
        go.AddOptionToggle("AddDim", ref dim);
        if (dim.CurrentValue)
          go.AddOptionDouble("ModelSpaceScale", ref scale);
        go.AddOptionDouble("DistanceBetweenViews", ref gap);
        go.AddOptionToggle("AddViewTitle", ref title);
        // the font option shows the current font name
        var i_font = -1;
        if (title.CurrentValue)
        {
          i_font = go.AddOption("TitleFont_" + s_font.Replace(" ", "_"));
          go.AddOptionDouble("TitleSize", ref height);
        }
        var got = go.Get();
        // Enter with no option accepts the current layout. Any other result besides an option or a
        // number, such as Esc, rejects it.
        if (got == GetResult.Nothing) return true;
        if (got != GetResult.Option && got != GetResult.Number) return false;
        if (got == GetResult.Number) gap.CurrentValue = go.Number();
        else if (i_font > 0 && go.OptionIndex() == i_font
          && Rhino.UI.Dialogs.ShowEditBox(EnglishName, L.STR("Font"), s_font, false, out var s_new)
          && !string.IsNullOrWhiteSpace(s_new))
          s_font = s_new.Trim();
        // width of title could be changed
        Clear(doc, v_added);
        Lay(doc, plane, box, v_picked, dim.CurrentValue, scale.CurrentValue, title.CurrentValue, gap.CurrentValue, height.CurrentValue, s_font, v_added);
      }
    }

    bool Ask(List<RhinoObject> v_picked, OptionToggle dim, OptionDouble scale, OptionToggle title, OptionDouble gap, OptionDouble height, ref string s_font)
    {
      var go = new GetObject();
      go.SetCommandPrompt(L.STR("Select objects"));
      go.SubObjectSelect = false; // cannot pick points etc.
      go.GroupSelect = true; // picking one picks all
      go.AcceptNumber(true, false); // enables to enter number while selection
      while (true)
      {
        go.ClearCommandOptions();
        go.AddOptionToggle("AddDim", ref dim);
        if (dim.CurrentValue)
          go.AddOptionDouble("ModelSpaceScale", ref scale);
        go.AddOptionDouble("DistanceBetweenViews", ref gap);
        go.AddOptionToggle("AddViewTitle", ref title);
        var i_font = -1;
        if (title.CurrentValue)
        {
          i_font = go.AddOption("TitleFont_" + s_font.Replace(" ", "_"));
          go.AddOptionDouble("TitleSize", ref height);
        }
        // At least one object is required and there is no upper limit. Options and numbers return
        // here before the selection is complete, so the loop asks again.
        var got = go.GetMultiple(1, 0);
        if (got == GetResult.Object)
        {
          for (var i = 0; i < go.ObjectCount; i++)
          {
            var obj = go.Object(i).Object();
            if (obj != null) v_picked.Add(obj);
          }
          return true;
        }
        if (got == GetResult.Number)
        {
          gap.CurrentValue = go.Number();
          continue;
        }
        // Esc and any other unexpected result leave the loop and end the command.
        if (got != GetResult.Option) break;
        if (i_font > 0 && go.OptionIndex() == i_font
          && Rhino.UI.Dialogs.ShowEditBox(EnglishName, L.STR("Font"), s_font, false, out var s_new)
          && !string.IsNullOrWhiteSpace(s_new))
          s_font = s_new.Trim();
      }
      return false;
    }

    /// <summary>スパンを広げても属していたグループは保たれます</summary>
    static void Spread(RhinoDoc doc, Plane plane, BoundingBox box, List<RhinoObject> v_picked, double f_gap, List<Guid> v_added)
    {
      // size of each dimension、Bounding box feeds points in terms of working plane coordinates
      var w = box.Max.X - box.Min.X;
      var h = box.Max.Y - box.Min.Y;
      var d = box.Max.Z - box.Min.Z;
      var min = new Point3d(box.Min.X, box.Min.Y, box.Min.Z);
      var right = new Point3d(box.Max.X, box.Min.Y, box.Min.Z);
      var top = new Point3d(box.Max.X, box.Max.Y, box.Min.Z);
      // next to the top view cross diagonally
      var along_w = w + d + f_gap;
      // above or below the top view
      var along_h = h + d + f_gap;
      // move origin points to where each dimensional object will be located
      var views = new View[] {
        // turned about -Y at the minimum corner, moved right
        new()
        {
          // Each turn is a quarter turn about a box edge, so the depth d ends up lying in the
          // plane next to the front view.
          Turn = Math.PI / 2,
          Axis = new(0, -1, 0),
          Pivot = min,
          Move = new(along_w, 0, 0),
        },
        // turned about Y at the right corner, moved left
        new()
        {
          Turn = Math.PI / 2,
          Axis = new(0, 1, 0),
          Pivot = right,
          Move = new(-along_w, 0, 0),
        },
        // turned about X at the minimum corner, moved up
        new()
        {
          Turn = Math.PI / 2,
          Axis = new(1, 0, 0),
          Pivot = min,
          Move = new(0, along_h, 0),
        },
        // turned about -X at the top corner, moved down
        new()
        {
          Turn = Math.PI / 2,
          Axis = new(-1, 0, 0),
          Pivot = top,
          Move = new(0, -along_h, 0),
        },
        // Back is upside-down, so two right angle turns about -Y
        new()
        {
          Turn = Math.PI,
          Axis = new(0, -1, 0),
          Pivot = min,
          Move = new(2 * w + 2 * f_gap + d, 0, d),
        }
      };
      // Group picked objects in bundles, according to the largest group they belong
      var bundles = Bundles(doc, v_picked);
      foreach (var view in views)
      {
        // First turn, then move, along model space axis. Thus the axis should be transformed back to model space from construction
        var turned = Transform.Rotation(view.Turn, Along(plane, view.Axis), At(plane, view.Pivot));
        // Then how far the view should be moved. This is also in model space, so it has to be transformed back
        var xform = Transform.Translation(Along(plane, view.Move)) * turned;
        // Duplicate each bundle after the same transformation, adjusting group membership
        foreach (var bundle in bundles) Duplicate(doc, bundle, xform, v_added);
      }
    }

    /// <summary>Picked objects whose largest group is the same form a bundle, which should be moved together</summary>
    static List<Bundle> Bundles(RhinoDoc doc, List<RhinoObject> v_picked)
    {
      var list = new List<Bundle>();
      var map = new Dictionary<int, Bundle>();
      var loose = new Bundle();
      foreach (var obj in v_picked)
      {
        var top = TopGroup(doc, obj);
        // Ungrouped objects share one bundle and get no new group.
        if (top < 0) { loose.Objects.Add(obj); continue; }
        if (!map.TryGetValue(top,out var bundle))
        {
          bundle = new Bundle { Group = top };
          map.Add(top, bundle);
          list.Add(bundle);
        }
        bundle.Objects.Add(obj);
      }
      if (loose.Objects.Count > 0) list.Add(loose);
      return list;
    }

    /// <summary>Group ID of the largest group object belongs, or -1 if none</summary>
    static int TopGroup(RhinoDoc doc, RhinoObject obj)
    {
      var ids = obj.Attributes.GetGroupList();
      if (ids == null || ids.Length == 0) return -1;
      var best = -1;
      var size = -1;
      foreach (var id in ids)
      {
        var count = doc.Groups.GroupObjectCount(id);
        // Ties go to the later id, because only strictly smaller counts are skipped.
        if (count < size) continue;
        size = count;
        best = id;
      }
      return best;
    }

    /// <summary>A copy of the bundle is given a single new group, which replaces original group in each member. Added objects are appended to v_added</summary>
    static void Duplicate(RhinoDoc doc, Bundle bundle, Transform xform, List<Guid> v_added)
    {
      var dup = new List<Guid>(bundle.Objects.Count);
      foreach (var obj in bundle.Objects)
      {
        // The false flag keeps the original and adds a transformed copy. Empty ids mark copies
        // that failed and are skipped.
        var id = doc.Objects.Transform(obj, xform, false);
        if (id != Guid.Empty) dup.Add(id);
      }
      v_added.AddRange(dup);
      // A new group is made per bundle and per view, so the copies in each view can be picked on
      // their own.
      if (bundle.Group < 0 || dup.Count == 0) return; // loose or all failed
      var group = doc.Groups.Add();
      foreach (var id in dup)
      {
        var obj = doc.Objects.FindId(id);
        if (obj == null) continue;
        // AddToGroup could add object to multiple groups
        var att = obj.Attributes.Duplicate();
        // Only the group the bundle was formed from is swapped. Any other groups the copy belongs
        // to stay on it.
        att.RemoveFromGroup(bundle.Group);
        att.AddToGroup(group);
        doc.Objects.ModifyAttributes(obj, att, true);
      }
    }

    static void Measure(RhinoDoc doc, Plane plane, BoundingBox box, double f_gap, double f_scale, List<Guid> v_added)
    {
      // size of each dimension、Bounding box feeds points in terms of working plane coordinates
      var d = box.Max.Z - box.Min.Z;
      // dimension lines are offset by 1/3 of gap from the main views
      var gap = f_gap / 3;
      // dimensions only show length parallel to working plane, since vertical dimensions cannot be expressed parallel to world XY plane
      var right = new Point3d(box.Max.X, box.Min.Y, box.Min.Z);
      var top =  new Point3d(box.Max.X, box.Max.Y, box.Min.Z);
      var left =  new Point3d(box.Min.X, box.Max.Y, box.Min.Z);
      var style = doc.DimStyles.Current;
      // Care the direction of dimension, since intuitional order of points is not the only factor. Start-to-end the line, which equals 90 degree rotation of z of plane, should be orthogonal to the target to see length. Otherwise only X of the dimension is considered, no matter how it is picked
      Span(doc, plane, style, left, top, new(0, gap, 0), f_scale, v_added); // width along X
      Span(doc, plane, style, top, right, new(gap, 0, 0), f_scale, v_added); // length along Y
      var next = top + new Vector3d(f_gap, 0, 0);
      // The depth is measured on the right view, which starts one gap past the top-right corner.
      Span(doc, plane, style, next, next + new Vector3d(d, 0, 0), new(0, gap, 0), f_scale, v_added); // depth beside the main view
    }

    /// <summary>Adds an aligned dimension between two points given in working plane coordinates, with its text shifted by off. Appends id on success</summary>
    static void Span(RhinoDoc doc, Plane plane, DimensionStyle style, Point3d from, Point3d to, Vector3d off, double f_scale, List<Guid> v_added)
    {
      var a = At(plane, from);
      var b = At(plane, to);
      // middle point where text will be shown
      var t = (a + b) / 2 + Along(plane, off);
      // the point will be projected to dimension itself, but direction is what matter
      var d = b - a;
      // Coincident points give a zero direction and no usable frame, so no dimension is made.
      if (d.IsValid == false || d.IsTiny()) return;
      // any point on the same vertical plane as the line, but used only to determine plane
      var e = d;
      e.Rotate(Math.PI / 2, plane.ZAxis);
      // The third point is rotated a quarter turn within the working plane, so the dimension frame
      // lies in that plane and its X axis runs from a to b.
      var frame = new Plane(a, b, a + e);
      if (frame.IsValid == false) return;
      // second point of dimension is always parallel to frame x
      var dim = LinearDimension.Create(AnnotationType.Aligned, style, frame, frame.XAxis, a, b, t, 0);
      if (dim == null) return; // failed to create, maybe too small?
      // only changes scale when asked
      if (f_scale > 0 && Math.Abs(f_scale - style.DimensionScale) > RhinoMath.ZeroTolerance) dim.DimensionScale = f_scale;
      var id = doc.Objects.AddLinearDimension(dim);
      if (id != Guid.Empty) v_added.Add(id);
    }

    static void Name(RhinoDoc doc, Plane plane, BoundingBox box, double f_gap, double f_height, string s_font, List<Guid> v_added)
    {
      // size of each dimension、Bounding box feeds points in terms of working plane coordinates
      var w = box.Max.X - box.Min.X;
      var h = box.Max.Y - box.Min.Y;
      var d = box.Max.Z - box.Min.Z;
      // estimated height of title
      var height = f_height * doc.DimStyles.Current.DimensionScale * 1.5;
      // placed below, in middle along x axis of model space
      var center = new Point3d((box.Min.X + box.Max.X) / 2, box.Min.Y - height, box.Min.Z);
      // Side titles are centred on the side views, half of w and half of d apart plus the gap.
      var along = f_gap + d / 2 + w / 2; // offset of the side views from the front
      var style = doc.DimStyles.Current;
      // Font lookup works by family name only, without bold or italic. If it returns null, the
      // style font is kept.
      var f = Font.FromQuartetProperties(s_font, false, false);
      Write(doc, plane, style, f, f_height, "Front view", center, v_added);
      Write(doc, plane, style, f, f_height, "Right view", center + new Vector3d(along, 0, 0), v_added);
      Write(doc, plane, style, f, f_height, "Left view", center - new Vector3d(along, 0, 0), v_added);
      Write(doc, plane, style, f, f_height, "Back view", center + new Vector3d(f_gap * 2 + d + w, 0, 0), v_added);
      Write(doc, plane, style, f, f_height, "Top view", center + new Vector3d(0, h + f_gap, 0), v_added);
      Write(doc, plane, style, f, f_height, "Bottom view", center - new Vector3d(0, d + f_gap, 0), v_added);
    }

    /// <summary>Adds a single centred text object at a point given in working plane coordinates. Appends id on success</summary>
    static void Write(RhinoDoc doc, Plane plane, DimensionStyle style, Font font, double f_height, string s_text, Point3d at, List<Guid> v_added)
    {
      // same orientation as working plane so that it faces camera
      var frame = plane;
      // The frame is a copy of the plane with only its origin moved, so the titles share the
      // plane's orientation.
      frame.Origin = At(plane, at);
      var t = TextEntity.Create(s_text, frame, style, false, 0, 0);
      if (t == null) return;
      t.TextHeight = f_height;
      t.TextHorizontalAlignment = TextHorizontalAlignment.Center;
      t.TextVerticalAlignment = TextVerticalAlignment.Middle;
      if (font != null) t.Font = font;
      var id = doc.Objects.AddText(t);
      if (id != Guid.Empty) v_added.Add(id);
    }

    /// <summary>
    /// Converts plane coordinates to a world point.
    /// </summary>
    static Point3d At(Plane plane, Point3d at) => plane.PointAt(at.X, at.Y, at.Z);

    /// <summary>
    /// Converts a vector in plane coordinates to world by combining the plane axes.
    /// </summary>
    static Vector3d Along(Plane plane, Vector3d along) => plane.XAxis * along.X + plane.YAxis * along.Y + plane.ZAxis * along.Z;

    /// <summary>Picked objects which belong to a bundle share the same group id, loose ones don't</summary>
    class Bundle
    {
      public int Group = -1;
      public readonly List<RhinoObject> Objects = new();
    }

    /// <summary>Geometry of a view can be described in terms of orientation with respect to target plane(XY of structure plane) and position</summary>
    struct View
    {
      public double Turn;
      public Vector3d Axis;
      public Point3d Pivot;
      public Vector3d Move;
    }
  }
}
