using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using galvaVex.Utilities;
using ZensaVan.Localization;
using UTL = ZensaVan.Utilities.UTL;

namespace galvaVex.TransformCommands
{
  /// <summary>
  /// Sequentially moves and rotates objects from a face on the layout plane to a face on another plane.
  /// Numbered text dots left by earlier runs give the next sequence number.
  /// </summary>
  public class OrientByFaceCommand : Command
  {
    const string SECTION = "orientbyface";
    const string TAG     = "OrientByFace sequence";

    private void RegisterLocalization()
    {
      L.RegSTR("Select objects",        // Select objects to orient        ||| 이동할 개체들을 선택하세요   ||| 位置合わせするオブジェクトを選択     ||| 选择要定位的物件   ||| 選取要定位的物件   ||| Sélectionnez les objets à orienter   ||| Objekte zum Ausrichten wählen   ||| Selezionare gli oggetti da orientare   ||| Seleccione los objetos que desea orientar   ||| Vyberte objekty k orientaci   ||| Wybierz obiekty do zorientowania   ||| Selecione os objetos a orientar   ||| Selecione os objetos a orientar   ||| Выберите объекты для ориентации
      ("en-US", "Select objects to orient"),
      ("ko-KR", "이동할 개체들을 선택하세요"),
      ("ja-JP", "位置合わせするオブジェクトを選択"),
      ("zh-CN", "选择要定位的物件"),
      ("zh-TW", "選取要定位的物件"),
      ("fr-FR", "Sélectionnez les objets à orienter"),
      ("de-DE", "Objekte zum Ausrichten wählen"),
      ("it-IT", "Selezionare gli oggetti da orientare"),
      ("es-ES", "Seleccione los objetos que desea orientar"),
      ("cs-CZ", "Vyberte objekty k orientaci"),
      ("pl-PL", "Wybierz obiekty do zorientowania"),
      ("pt-PT", "Selecione os objetos a orientar"),
      ("pt-BR", "Selecione os objetos a orientar"),
      ("ru-RU", "Выберите объекты для ориентации")
    );
      L.RegSTR("Face from",             // Select face orient from         ||| 이동 기준 페이스 선택         ||| 基準のフェースを選択               ||| 选择定位起始面   ||| 選取定位起始面   ||| Sélectionnez la face de départ   ||| Ausgangsfläche wählen   ||| Selezionare la faccia di origine   ||| Seleccione la cara de origen   ||| Vyberte zdrojovou stěnu   ||| Wybierz ścianę źródłową   ||| Selecione a face de origem   ||| Selecione a face de origem   ||| Выберите исходную грань
      ("en-US", "Select face orient from"),
      ("ko-KR", "이동 기준 페이스 선택"),
      ("ja-JP", "基準のフェースを選択"),
      ("zh-CN", "选择定位起始面"),
      ("zh-TW", "選取定位起始面"),
      ("fr-FR", "Sélectionnez la face de départ"),
      ("de-DE", "Ausgangsfläche wählen"),
      ("it-IT", "Selezionare la faccia di origine"),
      ("es-ES", "Seleccione la cara de origen"),
      ("cs-CZ", "Vyberte zdrojovou stěnu"),
      ("pl-PL", "Wybierz ścianę źródłową"),
      ("pt-PT", "Selecione a face de origem"),
      ("pt-BR", "Selecione a face de origem"),
      ("ru-RU", "Выберите исходную грань")
    );
      L.RegSTR("Face to",               // Select face orient to           ||| 이동 기준 새 페이스 선택      ||| 目標のフェースを選択               ||| 选择定位目标面   ||| 選取定位目標面   ||| Sélectionnez la face cible   ||| Zielfläche wählen   ||| Selezionare la faccia di destinazione   ||| Seleccione la cara de destino   ||| Vyberte cílovou stěnu   ||| Wybierz ścianę docelową   ||| Selecione a face de destino   ||| Selecione a face de destino   ||| Выберите целевую грань
      ("en-US", "Select face orient to"),
      ("ko-KR", "이동 기준 새 페이스 선택"),
      ("ja-JP", "目標のフェースを選択"),
      ("zh-CN", "选择定位目标面"),
      ("zh-TW", "選取定位目標面"),
      ("fr-FR", "Sélectionnez la face cible"),
      ("de-DE", "Zielfläche wählen"),
      ("it-IT", "Selezionare la faccia di destinazione"),
      ("es-ES", "Seleccione la cara de destino"),
      ("cs-CZ", "Vyberte cílovou stěnu"),
      ("pl-PL", "Wybierz ścianę docelową"),
      ("pt-PT", "Selecione a face de destino"),
      ("pt-BR", "Selecione a face de destino"),
      ("ru-RU", "Выберите целевую грань")
    );
      L.RegSTR("No SubD",               // Please don't use SubD Face      ||| 서브디 페이스는 사용할 수 없습니다     ||| SubDのフェースは使用できません      ||| 请勿使用 SubD 面  ||| 請勿使用 SubD 面  ||| N'utilisez pas de face SubD  ||| Bitte keine SubD-Fläche verwenden  ||| Non utilizzare facce SubD  ||| No use caras SubD  ||| Nepoužívejte stěnu SubD  ||| Nie używaj ściany SubD  ||| Não utilize faces SubD  ||| Não utilize faces SubD  ||| Не используйте грань SubD
      ("en-US", "Please don't use SubD Face"),
      ("ko-KR", "서브디 페이스는 사용할 수 없습니다"),
      ("ja-JP", "SubDのフェースは使用できません"),
      ("zh-CN", "请勿使用 SubD 面"),
      ("zh-TW", "請勿使用 SubD 面"),
      ("fr-FR", "N'utilisez pas de face SubD"),
      ("de-DE", "Bitte keine SubD-Fläche verwenden"),
      ("it-IT", "Non utilizzare facce SubD"),
      ("es-ES", "No use caras SubD"),
      ("cs-CZ", "Nepoužívejte stěnu SubD"),
      ("pl-PL", "Nie używaj ściany SubD"),
      ("pt-PT", "Não utilize faces SubD"),
      ("pt-BR", "Não utilize faces SubD"),
      ("ru-RU", "Не используйте грань SubD")
    );
      L.RegSTR("First guide",           // Select 1st guide point          ||| 첫번째 기준 점 선택           ||| 1点目の基準点を選択                ||| 选择第一个参考点 ||| 選取第一個參考點 ||| Sélectionnez le 1er point de référence ||| 1. Führungspunkt wählen ||| Selezionare il 1° punto guida ||| Seleccione el primer punto guía  ||| Vyberte 1. vodicí bod ||| Wybierz 1. punkt prowadzący ||| Selecione o 1.º ponto guia    ||| Selecione o 1.º ponto guia    ||| Выберите 1-ю направляющую точку
      ("en-US", "Select 1st guide point"),
      ("ko-KR", "첫번째 기준 점 선택"),
      ("ja-JP", "1点目の基準点を選択"),
      ("zh-CN", "选择第一个参考点"),
      ("zh-TW", "選取第一個參考點"),
      ("fr-FR", "Sélectionnez le 1er point de référence"),
      ("de-DE", "1. Führungspunkt wählen"),
      ("it-IT", "Selezionare il 1° punto guida"),
      ("es-ES", "Seleccione el primer punto guía"),
      ("cs-CZ", "Vyberte 1. vodicí bod"),
      ("pl-PL", "Wybierz 1. punkt prowadzący"),
      ("pt-PT", "Selecione o 1.º ponto guia"),
      ("pt-BR", "Selecione o 1.º ponto guia"),
      ("ru-RU", "Выберите 1-ю направляющую точку")
    );
      L.RegSTR("Second guide",          // Select 2nd guide point          ||| 두번째 기준 점 선택          ||| 2点目の基準点を選択                ||| 选择第二个参考点 ||| 選取第二個參考點 ||| Sélectionnez le 2e point de référence ||| 2. Führungspunkt wählen ||| Selezionare il 2° punto guida ||| Seleccione el segundo punto guía ||| Vyberte 2. vodicí bod ||| Wybierz 2. punkt prowadzący ||| Selecione o 2.º ponto guia    ||| Selecione o 2.º ponto guia    ||| Выберите 2-ю направляющую точку
      ("en-US", "Select 2nd guide point"),
      ("ko-KR", "두번째 기준 점 선택"),
      ("ja-JP", "2点目の基準点を選択"),
      ("zh-CN", "选择第二个参考点"),
      ("zh-TW", "選取第二個參考點"),
      ("fr-FR", "Sélectionnez le 2e point de référence"),
      ("de-DE", "2. Führungspunkt wählen"),
      ("it-IT", "Selezionare il 2° punto guida"),
      ("es-ES", "Seleccione el segundo punto guía"),
      ("cs-CZ", "Vyberte 2. vodicí bod"),
      ("pl-PL", "Wybierz 2. punkt prowadzący"),
      ("pt-PT", "Selecione o 2.º ponto guia"),
      ("pt-BR", "Selecione o 2.º ponto guia"),
      ("ru-RU", "Выберите 2-ю направляющую точку")
    );
    }
    private readonly Localizer L = Localizer.Create();

    public OrientByFaceCommand() { Instance = this; RegisterLocalization(); }
    public static OrientByFaceCommand Instance { get; private set; }

    public override string EnglishName => "OrientByFace";

    // The preference file, galvaVex.ini in the program's directory.
    private static string IniPath => System.IO.Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!LicenseValidator.ValidateOrPromptUser())
        return Result.Cancel;

      // 1. Objects to move.
      var go_objects = new GetObject();
      go_objects.SetCommandPrompt(L.STR("Select objects"));  // objects that will be moved
      go_objects.GetMultiple(1, 0);
      if (go_objects.CommandResult() != Result.Success)
        return go_objects.CommandResult();

      var v_moving = new List<ObjRef>();
      for (int i = 0; i < go_objects.ObjectCount; i++)
        v_moving.Add(go_objects.Object(i));

      // 2. Start face.
      Plane plane_from;
      Point3d point_from;
      if (!AskFace(L.STR("Face from"), out plane_from, out point_from))  // Face from
        return Result.Cancel;

      // 3. Options, remembered from before.
      string s_ini = IniPath;
      // Copy, Flip and Align default to on and Dot to off when the preference file has no value
      // yet.
      var copy  = new OptionToggle(UTL.GetSetting(s_ini, SECTION, "copy",  true),  "No",  "Yes");
      var flip  = new OptionToggle(UTL.GetSetting(s_ini, SECTION, "flip",  true),  "No",  "Yes");
      var align = new OptionToggle(UTL.GetSetting(s_ini, SECTION, "align", true),  "No",  "Yes");
      var dot   = new OptionToggle(UTL.GetSetting(s_ini, SECTION, "dot",   false), "No", "Yes");

      // 4. Origin marker, numbered after the dots of earlier runs.
      int n_number = NextNumber(doc);
      Guid id_origin = Guid.Empty;
      if (dot.CurrentValue)
        id_origin = Mark(doc, n_number.ToString(), plane_from.Origin);

      // id_origin is passed by ref because toggling Dot inside Place can add or delete the origin
      // marker.
      Result result = Place(doc, v_moving, plane_from, point_from, copy, flip, align, dot, n_number, ref id_origin);

      // Options are saved even when Place cancels, so toggles changed during picking are kept for
      // the next run.
      UTL.SaveSetting(s_ini, SECTION, "copy",  copy.CurrentValue);
      UTL.SaveSetting(s_ini, SECTION, "flip",  flip.CurrentValue);
      UTL.SaveSetting(s_ini, SECTION, "align", align.CurrentValue);
      UTL.SaveSetting(s_ini, SECTION, "dot",   dot.CurrentValue);

      doc.Views.Redraw();
      return result;
    }

    /// <summary>Picks destinations until Enter, and moves everything once per pick.</summary>
    private Result Place(RhinoDoc doc, List<ObjRef> v_moving, Plane fromPlane, Point3d fromCentre,
      OptionToggle copy, OptionToggle flip, OptionToggle align, OptionToggle dot,
      int n_number, ref Guid originDot)
    {
      var go_face = new GetObject();
      go_face.SetCommandPrompt(L.STR("Face to"));  // Face to (destination)
      go_face.GeometryFilter  = ObjectType.Surface;
      go_face.SubObjectSelect = true;
      // AcceptNothing lets Enter end the loop as GetResult.Nothing instead of cancelling.
      go_face.AcceptNothing(true);
      // Preselected objects are ignored so the objects chosen to move are not taken as the
      // destination face.
      go_face.EnablePreSelect(false, true);

      go_face.AddOptionToggle("Copy",  ref copy);
      go_face.AddOptionToggle("Flip",  ref flip);
      go_face.AddOptionToggle("Align", ref align);
      go_face.AddOptionToggle("Dot",   ref dot);

      int n_count = 0;
      while (true)
      {
        var gr = go_face.Get();

        // Enter with nothing placed returns Nothing rather than Success; an origin dot added
        // earlier is still left in the document.
        if (gr == GetResult.Nothing)  // Enter ends the loop; an already-placed one is kept
          return n_count > 0 ? Result.Success : Result.Nothing;

        // Any option click lands here; the toggles have already changed their values, so only the
        // origin dot needs to follow.
        if (gr == GetResult.Option)
        {
          // Switching Dot on adds the origin marker at once, and switching it off deletes it, so
          // the marker always matches the toggle while picking.
          if (dot.CurrentValue && originDot == Guid.Empty)
            originDot = Mark(doc, n_number.ToString(), fromPlane.Origin);
          else if (!dot.CurrentValue && originDot != Guid.Empty)
          {
            doc.Objects.Delete(originDot, true);
            originDot = Guid.Empty;
          }
          doc.Views.Redraw();
          continue;
        }

        if (gr != GetResult.Object)
          return go_face.CommandResult();

        var objref = go_face.Object(0);
        if (IsSubD(objref))
        {
          RhinoApp.WriteLine(L.STR("No SubD"));  // no SubD Face
          // The SubD pick is cleared so the next prompt starts with nothing selected.
          doc.Objects.UnselectAll();
          continue;
        }

        if (!FrameOf(objref, out Plane planeTo, out Point3d pointTo))
          continue;

        if (flip.CurrentValue)
          planeTo = Flipped(planeTo);

        Transform seat = Transform.PlaneToPlane(fromPlane, planeTo);

        Transform spin = Transform.Identity;
        // Cancelling either guide prompt ends the whole command, and nothing is placed for this
        // pick.
        if (align.CurrentValue && !Spin(fromPlane, planeTo, fromCentre, pointTo, seat, out spin))
          return Result.Cancel;

        // In copy mode the originals stay where they are and each pick makes a new set from them,
        // so every placement starts from the start face, not from the previous copy.
        List<Guid> v_done = Apply(doc, v_moving, seat, copy.CurrentValue);
        // The turn is applied to the ids placed by the seat step and replaces them, so in copy
        // mode the copies are turned, not the originals.
        if (spin != Transform.Identity)
          v_done = Apply(doc, v_done, spin);

        n_count++;

        if (dot.CurrentValue)
        {
          Point3d at = fromPlane.Origin;
          // The dot goes where the start face origin lands after the same seat and turn as the
          // geometry, so it sits on the placed face.
          at.Transform(seat);
          if (spin != Transform.Identity)
            at.Transform(spin);

          // Copy placements get "n-k", with k counting picks in this run from 1; a move gets the
          // bare number because it happens only once.
          string s_text = copy.CurrentValue ? n_number.ToString() + "-" + n_count.ToString() : n_number.ToString();
          Guid id_new = Mark(doc, s_text, at);
          Group(doc, v_done, id_new);
        }

        // A move changes the originals, so a second pick from the same start face would no longer
        // be valid; the loop stops after one placement.
        if (!copy.CurrentValue)
          return Result.Success;

        doc.Objects.UnselectAll();
        doc.Views.Redraw();
      }
    }

    /// <summary>The final turn about the destination origin, so the guide pair agrees.</summary>
    private bool Spin(Plane fromPlane, Plane toPlane, Point3d fromCentre, Point3d toCentre,
      Transform seat, out Transform spin)
    {
      spin = Transform.Identity;

      if (!AskGuide(L.STR("First guide"), fromCentre, out Point3d from1))  // 1st guide point
        return false;
      if (!AskGuide(L.STR("Second guide"), toCentre, out Point3d to2))  // 2nd guide point
        return false;

      // Both guides are projected onto their planes so the rotation stays about the destination
      // normal and only turns within the face.
      Point3d a = fromPlane.ClosestPoint(from1);
      Point3d b = toPlane.ClosestPoint(to2);
      // The first guide lies on the start face, so it is moved by the placement before its
      // direction is compared with the second guide, which already lies on the destination face.
      a.Transform(seat);  // carry the start point through the placement before comparing

      Vector3d v1 = a - toPlane.Origin;
      Vector3d v2 = b - toPlane.Origin;
      // A guide picked on the face origin gives a zero vector with no direction, so the placement
      // is kept without a turn instead of failing.
      if (!v1.IsValid || !v2.IsValid || v1.IsTiny() || v2.IsTiny())
        return true;  // a coincident guide point leaves nothing to align to

      // Rotation from v1 to v2 about the destination origin; for example, if v1 points along the
      // destination x axis and v2 along its y axis, this is a 90 degree turn about the face
      // normal.
      spin = Transform.Rotation(v1, v2, toPlane.Origin);
      return spin.IsValid;
    }

    /// <summary>A guide point, dragged from the chosen face's centre.</summary>
    private static bool AskGuide(string s_prompt, Point3d from, out Point3d at)
    {
      var gp = new GetPoint();
      gp.SetCommandPrompt(s_prompt);
      gp.SetBasePoint(from, true);
      gp.DrawLineFromPoint(from, true);
      if (gp.Get() != GetResult.Point)
      {
        at = Point3d.Unset;
        return false;
      }
      at = gp.Point();
      return true;
    }

    /// <summary>Picks a single face and reports its plane and the face centre.</summary>
    private bool AskFace(string s_prompt, out Plane plane, out Point3d centre)
    {
      plane  = Plane.Unset;
      centre = Point3d.Unset;
      while (true)
      {
        // A new getter is made on every try so a rejected SubD pick does not carry over into the
        // next prompt.
        var go_face = new GetObject();
        go_face.SetCommandPrompt(s_prompt);
        go_face.GeometryFilter  = ObjectType.Surface;
        go_face.SubObjectSelect = true;
        go_face.EnablePreSelect(false, true);
        go_face.Get();
        if (go_face.CommandResult() != Result.Success)
          return false;

        var objref = go_face.Object(0);
        if (IsSubD(objref))
        {
          RhinoApp.WriteLine(L.STR("No SubD"));  // no SubD Face
          continue;
        }

        if (FrameOf(objref, out plane, out centre))
          return true;
      }
    }

    private static bool IsSubD(ObjRef objRef) => objRef.Object()?.Geometry is SubD;

    /// <summary>Plane through a face centre, with the face normal as its z axis.</summary>
    private static bool FrameOf(ObjRef objRef, out Plane plane, out Point3d centre)
    {
      plane  = Plane.Unset;
      centre = Point3d.Unset;

      var face = FaceOf(objRef);
      if (face == null)
        return false;

      // The face centre is the area centroid, which can fall outside a trimmed or curved face;
      // ClosestPoint then pulls it back onto the surface.
      var amp = AreaMassProperties.Compute(face);
      if (amp == null)
        return false;
      centre = amp.Centroid;

      if (!face.ClosestPoint(centre, out double u, out double v))
        return false;
      if (!face.FrameAt(u, v, out Plane frame))
        return false;

      Vector3d z = face.NormalAt(u, v);
      // NormalAt follows the surface's own direction, so it is reversed for a face whose
      // orientation is reversed in its brep, making z point out of the solid.
      if (face.OrientationIsReversed)
        z.Reverse();
      if (!z.Unitize())
        return false;

      // The frame x axis is kept as a hint so the placed object's turn about the normal follows
      // the face's u direction.
      plane = Frames.FromNormal(frame.Origin, z, frame.XAxis);
      return plane.IsValid;
    }

    /// <summary>A face carried by an ObjRef, whether it was picked as a face, a polysurface, or a surface.</summary>
    private static BrepFace FaceOf(ObjRef objRef)
    {
      var face = objRef.Face();
      if (face != null)
        return face;

      var brep = objRef.Brep();
      if (brep == null)
      {
        var surface = objRef.Surface();
        if (surface == null)
          return null;
        // A bare surface is wrapped in a one-face brep so it is handled the same way as a brep
        // face.
        brep = Brep.CreateFromSurface(surface);
        if (brep == null)
          return null;
      }

      if (brep.Faces.Count == 0)
        return null;

      // A face picked as a subobject of a polysurface carries its index; a whole polysurface with
      // many faces has no single face and gives null.
      int n = objRef.GeometryComponentIndex.Index;
      if (n >= 0 && n < brep.Faces.Count)
        return brep.Faces[n];

      return brep.Faces.Count == 1 ? brep.Faces[0] : null;
    }

    /// <summary>The same plane with y mirrored, so the destination is read from the back.</summary>
    private static Plane Flipped(Plane plane) => new Plane(plane.Origin, plane.XAxis, -plane.YAxis);

    /// <summary>Moves (or copies) the geometry, returning the ids that ended up in the document.</summary>
    private static List<Guid> Apply(RhinoDoc doc, List<ObjRef> v_objects, Transform xform, bool b_copy)
    {
      var v_done = new List<Guid>(v_objects.Count);
      foreach (var objRef in v_objects)
      {
        // With b_copy false the original is replaced and its new id returned; with true a copy is
        // added and the original is left as it was.
        Guid id = doc.Objects.Transform(objRef, xform, !b_copy);
        // Objects that fail to transform are dropped from the result, so the list may be shorter
        // than the input.
        if (id != Guid.Empty)
          v_done.Add(id);
      }
      return v_done;
    }

    private static List<Guid> Apply(RhinoDoc doc, List<Guid> v_ids, Transform xform)
    {
      var v_done = new List<Guid>(v_ids.Count);
      foreach (var id in v_ids)
      {
        // The turn always replaces the given objects, since they are the ones just placed.
        Guid id_new = doc.Objects.Transform(id, xform, true);
        if (id_new != Guid.Empty)
          v_done.Add(id_new);
      }
      return v_done;
    }

    /// <summary>
    /// A text dot, accompanied by a user string so the next run can spot the sequence,
    /// and the number of each dot is counted from those that carry it.
    /// </summary>
    private static Guid Mark(RhinoDoc doc, string s_text, Point3d at)
    {
      Guid id = doc.Objects.AddTextDot(s_text, at);
      if (id == Guid.Empty)
        return id;

      var rhobj = doc.Objects.FindId(id);
      if (rhobj != null)
      {
        // This tag is what NextNumber looks for; without it the dot is not counted by later runs.
        rhobj.Attributes.SetUserString(TAG, "True");
        rhobj.CommitChanges();
      }
      return id;
    }

    /// <summary>Groups the moved geometry with the dot that names the sequence, so they travel together.</summary>
    private static void Group(RhinoDoc doc, List<Guid> v_ids, Guid extra)
    {
      // No group is made when the dot failed or nothing was placed, so an empty or dot-only group
      // is never created.
      if (extra == Guid.Empty || v_ids.Count == 0)
        return;
      int n_group = doc.Groups.Add();
      foreach (var id in v_ids)
        doc.Groups.AddToGroup(n_group, id);
      doc.Groups.AddToGroup(n_group, extra);
    }

    /// <summary>The next sequence number, from the dots left by earlier runs.</summary>
    private static int NextNumber(RhinoDoc doc)
    {
      // Locked and hidden dots still hold numbers, so they are counted too; deleted ones are not.
      var settings = new ObjectEnumeratorSettings
      {
        ObjectTypeFilter = ObjectType.TextDot,
        NormalObjects    = true,
        LockedObjects    = true,
        HiddenObjects    = true,
        DeletedObjects   = false
      };

      // With no tagged dots the first sequence is 1; dots like "3" and "5-2" give 6.
      int n_max = 0;
      foreach (var rhobj in doc.Objects.GetObjectList(settings))
      {
        // Only dots stamped by Mark count; a user's own numbered text dots are ignored so they
        // cannot push the sequence forward.
        if (rhobj.Attributes.GetUserString(TAG) != "True")
          continue;
        var dot = rhobj.Geometry as TextDot;
        if (dot == null || string.IsNullOrEmpty(dot.Text))
          continue;
        // A copy run labels its dots "n-k"; only the part before the first dash is the sequence
        // number, so "7-3" counts as 7 and a plain "7" from a move run counts the same.
        string s_lead = dot.Text.Split('-')[0];  // a copied run stamps its n-th placement
        if (int.TryParse(s_lead, out int n) && n > n_max)
          n_max = n;
      }
      return n_max + 1;
    }
  }
}
