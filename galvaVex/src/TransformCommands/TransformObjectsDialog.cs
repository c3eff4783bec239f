/*
 * Builds an Eto dialog that moves, rotates and aligns a list of Rhino objects step by step, and
 * can also show mirrored copies and a clipping plane. Each stepper change or point-pick command
 * becomes a Transform. Apply runs that Transform on the document objects, pushes it as a Step onto
 * the undo list and then rebuilds the mirror copies. Undo and Redo replay Steps through the same
 * Move path and shift the stepper values under the _busy flag, so the ValueChanged handlers do not
 * record them again. The _ids list is rewritten as Rhino replaces objects, so later transforms,
 * mirrors and clips use the current ids. Closing deletes the clip plane and mirror copies, and
 * cancelling first undoes every step.
 */
using System;
using System.Collections.Generic;
using galvaVex.Utilities;
using galvaVex.UI;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace galvaVex.TransformCommands
{
  /// <summary>
  /// The bool result comes from the two overrides at the end: Accepted returns true and keeps the
  /// moved objects, and Cancelled returns false after undoing every recorded step.
  /// </summary>
  internal class TransformObjectsDialog : GadgetDialog<bool>
  {
    private const int NOTCHES = 1000;
    /// <summary>
    /// Ids of the objects being edited. Move overwrites entries in place with the ids Rhino returns
    /// after each transform, so this list always names the current objects.
    /// </summary>
    private readonly List<Guid> _ids;
    /// <summary>
    /// Rotation centre from the stepper handlers, computed once in the constructor. Rotations keep
    /// turning about the centre of the objects' starting position even after they have been moved.
    /// </summary>
    private readonly Point3d _centre;
    /// <summary>
    /// Construction plane of the active view, or world XY if there is no active view. Its Z axis is
    /// the normal used for the align and three-point rotation picks.
    /// </summary>
    private readonly Plane _cplane;
    /// <summary>
    /// Ids of the coloured mirror copies now in the document, or null when none exist. Mirror
    /// deletes and rebuilds them on each call.
    /// </summary>
    private List<Guid> _mirrored;
    /// <summary>
    /// Lower bound of the clip slider's travel, measured along the chosen plane's normal in that
    /// plane's own coordinates.
    /// </summary>
    private double _clipLow;
    /// <summary>
    /// Upper bound of the clip slider's travel, in the same plane coordinates as _clipLow.
    /// </summary>
    private double _clipHigh;
    /// <summary>
    /// Plane-local height where the clipping plane currently sits. Slide moves the plane by the
    /// difference from this value and then updates it.
    /// </summary>
    private double _clipNow;
    /// <summary>
    /// When true, stepper and slider change events are ignored, because the code is setting those
    /// values itself rather than the user.
    /// </summary>
    private bool _busy;

    /// <summary>
    /// One undoable action: the Transform applied to the objects plus the per-axis stepper deltas
    /// it caused. Point-pick actions leave all deltas at zero, so undoing them leaves the steppers
    /// unchanged.
    /// </summary>
    private class Step
    {
      public Transform Xform;
      public double RotX, RotY, RotZ;
      public double MovX, MovY, MovZ;
    }

    /// <summary>
    /// Applied steps, oldest first. Undo pops from the end.
    /// </summary>
    private readonly List<Step> _undo = new List<Step>();
    /// <summary>
    /// Undone steps. The next one to redo is at index 0, because Undo inserts at the front. Any new
    /// Apply clears this list.
    /// </summary>
    private readonly List<Step> _redo = new List<Step>();

    private readonly NumericStepper _moveX = Spin();
    private readonly NumericStepper _moveY = Spin();
    private readonly NumericStepper _moveZ = Spin();
    private readonly NumericStepper _turnX = Spin();
    private readonly NumericStepper _turnY = Spin();
    private readonly NumericStepper _turnZ = Spin();
    private readonly DropDown _moveStep = Steps();
    private readonly DropDown _turnStep = Steps();
    private readonly CheckBox _mirrorOn = new CheckBox();
    private readonly ColorPicker _mirrorInk = new ColorPicker { Value = Colors.Red };
    private readonly RadioButtonList _mirrorPlane = Planes(2);
    private readonly CheckBox _clipOn = new CheckBox();
    private readonly RadioButtonList _clipPlane = Planes(0);
    /// <summary>
    /// The slider's 0 to 1000 range maps linearly onto _clipLow.._clipHigh in Slide, and 500 is the
    /// midpoint where a new clip plane is placed.
    /// </summary>
    private readonly Slider _depth = new Slider { MinValue = 0, MaxValue = 1000, Value = 500,
      TickFrequency = 100, Width = 200 };
    private readonly Marks _marks = new Marks();
    private Guid _clip = Guid.Empty;
    /// <summary>
    /// Frame of the current clipping plane after it was centred and flipped.
    /// </summary>
    private Plane _clipAt = Plane.Unset;
    /// <summary>
    /// World direction along which Slide translates the clipping plane. It is the chosen base
    /// plane's normal taken before the flip, so slider travel increases along that normal.
    /// </summary>
    private Vector3d _clipAxis = Vector3d.ZAxis;
    /// <summary>
    /// Last value each stepper was known to hold. The handlers take the difference from this value
    /// as the increment to apply, and a stepper not yet seen counts as 0.
    /// </summary>
    private readonly Dictionary<NumericStepper, double> _was = new Dictionary<NumericStepper, double>();

    /// <summary>
    /// Increment choices shown in both drop-downs, parsed as numbers by Pace.
    /// </summary>
    private static readonly string[] STEPS = new[] { "0.01", "0.1", "1", "10" };
    /// <summary>
    /// Plane labels for the mirror and clip radio lists. Their indices match the cases in Normal
    /// and Base.
    /// </summary>
    private static readonly string[] PLANES = new[] { "XY", "XZ", "YZ" };

    /// <summary>
    /// Removes the component of v along normal, which projects v into the plane. This assumes
    /// normal is unit length. Example: v (3,4,5) with normal Z gives (3,4,0).
    /// </summary>
    private static Vector3d Flat(Vector3d v, Vector3d normal)
    {
      return v - normal * (v * normal);
    }

    public TransformObjectsDialog(RhinoDoc doc, List<Guid> v_ids)
    {
      L.RegSTR("Title",          [("en-US", "Transform"), ("ko-KR", "변형"), ("ja-JP", "変形"),
        ("zh-CN", "变换"), ("zh-TW", "變形"), ("fr-FR", "Transformer"), ("de-DE", "Transformieren"),
        ("it-IT", "Trasforma"), ("es-ES", "Transformar"), ("cs-CZ", "Transformovat"),
        ("pl-PL", "Przekształć"), ("pt-PT", "Transformar"), ("pt-BR", "Transformar"),
        ("ru-RU", "Трансформировать")]);
      L.RegSTR("Move",           [("en-US", "Move"), ("ko-KR", "이동"), ("ja-JP", "移動"),
        ("zh-CN", "移动"), ("zh-TW", "移動"), ("fr-FR", "Déplacer"), ("de-DE", "Verschieben"),
        ("it-IT", "Sposta"), ("es-ES", "Mover"), ("cs-CZ", "Přesunout"), ("pl-PL", "Przesuń"),
        ("pt-PT", "Mover"), ("pt-BR", "Mover"), ("ru-RU", "Переместить")]);
      L.RegSTR("Rotate",         [("en-US", "Rotate"), ("ko-KR", "회전"), ("ja-JP", "回転"),
        ("zh-CN", "旋转"), ("zh-TW", "旋轉"), ("fr-FR", "Rotation"), ("de-DE", "Drehen"),
        ("it-IT", "Ruota"), ("es-ES", "Girar"), ("cs-CZ", "Otočit"), ("pl-PL", "Obróć"),
        ("pt-PT", "Rodar"), ("pt-BR", "Rodar"), ("ru-RU", "Повернуть")]);
      L.RegSTR("Increment",      [("en-US", "Increment:"), ("ko-KR", "증분:"), ("ja-JP", "増分:"),
        ("zh-CN", "增量:"), ("zh-TW", "增量:"), ("fr-FR", "Incrément :"), ("de-DE", "Schrittweite:"),
        ("it-IT", "Incremento:"), ("es-ES", "Incremento:"), ("cs-CZ", "Přírůstek:"),
        ("pl-PL", "Przyrost:"), ("pt-PT", "Incremento:"), ("pt-BR", "Incremento:"),
        ("ru-RU", "Шаг:")]);
      L.RegSTR("From To Pts",    [("en-US", "From To Pts"), ("ko-KR", "이동 기준 점"),
        ("ja-JP", "始点と終点"), ("zh-CN", "起止点"), ("zh-TW", "起訖點"),
        ("fr-FR", "Points départ/arrivée"), ("de-DE", "Von-Nach-Punkte"),
        ("it-IT", "Punti da-a"), ("es-ES", "Puntos origen-destino"), ("cs-CZ", "Body z-do"),
        ("pl-PL", "Punkty z-do"), ("pt-PT", "Pontos de-para"), ("pt-BR", "Pontos de-para"),
        ("ru-RU", "Точки от-до")]);
      L.RegSTR("Align 2Pts",     [("en-US", "Align 2Pts"), ("ko-KR", "2점 정렬"),
        ("ja-JP", "2点位置合わせ"), ("zh-CN", "2点对齐"), ("zh-TW", "2點對齊"),
        ("fr-FR", "Aligner 2 pts"), ("de-DE", "2 Pkt. ausrichten"), ("it-IT", "Allinea 2 pt"),
        ("es-ES", "Alinear 2 ptos"), ("cs-CZ", "Zarovnat 2 body"), ("pl-PL", "Wyrównaj 2 pkt"),
        ("pt-PT", "Alinhar 2 pts"), ("pt-BR", "Alinhar 2 pts"),
        ("ru-RU", "Выровнять 2 точки")]);
      L.RegSTR("3Pts",           [("en-US", "3Pts"), ("ko-KR", "3점"), ("ja-JP", "3点"),
        ("zh-CN", "3点"), ("zh-TW", "3點"), ("fr-FR", "3 pts"), ("de-DE", "3 Pkt."),
        ("it-IT", "3 pt"), ("es-ES", "3 ptos"), ("cs-CZ", "3 body"), ("pl-PL", "3 pkt"),
        ("pt-PT", "3 pts"), ("pt-BR", "3 pts"), ("ru-RU", "3 точки")]);
      L.RegSTR("Mirror",         [("en-US", "Mirror Display"), ("ko-KR", "대칭 표시"),
        ("ja-JP", "ミラー表示"), ("zh-CN", "镜像显示"), ("zh-TW", "鏡像顯示"),
        ("fr-FR", "Affichage miroir"), ("de-DE", "Spiegelanzeige"), ("it-IT", "Visualizza simmetria"),
        ("es-ES", "Mostrar simetría"), ("cs-CZ", "Zrcadlové zobrazení"), ("pl-PL", "Podgląd lustrzany"),
        ("pt-PT", "Exibir espelho"), ("pt-BR", "Exibir espelho"), ("ru-RU", "Зеркальное отображение")]);
      L.RegSTR("Color",          [("en-US", "Color:"), ("ko-KR", "색상:"), ("ja-JP", "色:"),
        ("zh-CN", "颜色:"), ("zh-TW", "顏色:"), ("fr-FR", "Couleur :"), ("de-DE", "Farbe:"),
        ("it-IT", "Colore:"), ("es-ES", "Color:"), ("cs-CZ", "Barva:"), ("pl-PL", "Kolor:"),
        ("pt-PT", "Cor:"), ("pt-BR", "Cor:"), ("ru-RU", "Цвет:")]);
      L.RegSTR("Axis",           [("en-US", "Axis:"), ("ko-KR", "축:"), ("ja-JP", "軸:"),
        ("zh-CN", "轴:"), ("zh-TW", "軸:"), ("fr-FR", "Axe :"), ("de-DE", "Achse:"),
        ("it-IT", "Asse:"), ("es-ES", "Eje:"), ("cs-CZ", "Osa:"), ("pl-PL", "Oś:"),
        ("pt-PT", "Eixo:"), ("pt-BR", "Eixo:"), ("ru-RU", "Ось:")]);
      L.RegSTR("Clipping",       [("en-US", "Clipping"), ("ko-KR", "절단뷰"), ("ja-JP", "クリッピング"),
        ("zh-CN", "剪切"), ("zh-TW", "剪裁"), ("fr-FR", "Coupe"), ("de-DE", "Clipping"),
        ("it-IT", "Sezione"), ("es-ES", "Recorte"), ("cs-CZ", "Ořez"), ("pl-PL", "Przycinanie"),
        ("pt-PT", "Recorte"), ("pt-BR", "Recorte"), ("ru-RU", "Отсечение")]);
      L.RegSTR("Plane",          [("en-US", "Plane:"), ("ko-KR", "평면:"), ("ja-JP", "平面:"),
        ("zh-CN", "平面:"), ("zh-TW", "平面:"), ("fr-FR", "Plan :"), ("de-DE", "Ebene:"),
        ("it-IT", "Piano:"), ("es-ES", "Plano:"), ("cs-CZ", "Rovina:"), ("pl-PL", "Płaszczyzna:"),
        ("pt-PT", "Plano:"), ("pt-BR", "Plano:"), ("ru-RU", "Плоскость:")]);
      L.RegSTR("Reset",          [("en-US", "Reset"), ("ko-KR", "초기화"), ("ja-JP", "リセット"),
        ("zh-CN", "重置"), ("zh-TW", "重設"), ("fr-FR", "Réinitialiser"), ("de-DE", "Zurücksetzen"),
        ("it-IT", "Reimposta"), ("es-ES", "Restablecer"), ("cs-CZ", "Obnovit"), ("pl-PL", "Resetuj"),
        ("pt-PT", "Reiniciar"), ("pt-BR", "Reiniciar"), ("ru-RU", "Сбросить")]);
      L.RegSTR("Undo",           [("en-US", "Undo"), ("ko-KR", "실행취소"), ("ja-JP", "元に戻す"),
        ("zh-CN", "撤销"), ("zh-TW", "復原"), ("fr-FR", "Annuler"), ("de-DE", "Rückgängig"),
        ("it-IT", "Annulla"), ("es-ES", "Deshacer"), ("cs-CZ", "Zpět"), ("pl-PL", "Cofnij"),
        ("pt-PT", "Desfazer"), ("pt-BR", "Desfazer"), ("ru-RU", "Отменить")]);
      L.RegSTR("Redo",           [("en-US", "Redo"), ("ko-KR", "재실행"), ("ja-JP", "やり直し"),
        ("zh-CN", "重做"), ("zh-TW", "重做"), ("fr-FR", "Rétablir"), ("de-DE", "Wiederholen"),
        ("it-IT", "Ripeti"), ("es-ES", "Rehacer"), ("cs-CZ", "Znovu"), ("pl-PL", "Ponów"),
        ("pt-PT", "Refazer"), ("pt-BR", "Refazer"), ("ru-RU", "Повторить")]);
      L.RegSTR("Reference 1",    [("en-US", "Reference 1st point"), ("ko-KR", "기준 첫 점"),
        ("ja-JP", "基準の1点目"), ("zh-CN", "参考第一点"), ("zh-TW", "參考第一點"),
        ("fr-FR", "1er point de référence"), ("de-DE", "Referenzpunkt 1"),
        ("it-IT", "1° punto di riferimento"), ("es-ES", "Primer punto de referencia"),
        ("cs-CZ", "Referenční bod 1"), ("pl-PL", "Punkt odniesienia 1"),
        ("pt-PT", "1.º ponto de referência"), ("pt-BR", "1.º ponto de referência"),
        ("ru-RU", "Опорная точка 1")]);
      L.RegSTR("Reference 2",    [("en-US", "Reference 2nd point"), ("ko-KR", "기준 둘째 점"),
        ("ja-JP", "基準の2点目"), ("zh-CN", "参考第二点"), ("zh-TW", "參考第二點"),
        ("fr-FR", "2e point de référence"), ("de-DE", "Referenzpunkt 2"),
        ("it-IT", "2° punto di riferimento"), ("es-ES", "Segundo punto de referencia"),
        ("cs-CZ", "Referenční bod 2"), ("pl-PL", "Punkt odniesienia 2"),
        ("pt-PT", "2.º ponto de referência"), ("pt-BR", "2.º ponto de referência"),
        ("ru-RU", "Опорная точка 2")]);
      L.RegSTR("Target 1",       [("en-US", "Target 1st point"), ("ko-KR", "목표 첫 점"),
        ("ja-JP", "目標の1点目"), ("zh-CN", "目标第一点"), ("zh-TW", "目標第一點"),
        ("fr-FR", "1er point cible"), ("de-DE", "Zielpunkt 1"), ("it-IT", "1° punto di destinazione"),
        ("es-ES", "Primer punto de destino"), ("cs-CZ", "Cílový bod 1"), ("pl-PL", "Punkt docelowy 1"),
        ("pt-PT", "1.º ponto de destino"), ("pt-BR", "1.º ponto de destino"),
        ("ru-RU", "Целевая точка 1")]);
      L.RegSTR("Target 2",       [("en-US", "Target 2nd point"), ("ko-KR", "목표 둘째 점"),
        ("ja-JP", "目標の2点目"), ("zh-CN", "目标第二点"), ("zh-TW", "目標第二點"),
        ("fr-FR", "2e point cible"), ("de-DE", "Zielpunkt 2"), ("it-IT", "2° punto di destinazione"),
        ("es-ES", "Segundo punto de destino"), ("cs-CZ", "Cílový bod 2"), ("pl-PL", "Punkt docelowy 2"),
        ("pt-PT", "2.º ponto de destino"), ("pt-BR", "2.º ponto de destino"),
        ("ru-RU", "Целевая точка 2")]);
      L.RegSTR("Center point",   [("en-US", "Center point"), ("ko-KR", "중심점"), ("ja-JP", "中心点"),
        ("zh-CN", "中心点"), ("zh-TW", "中心點"), ("fr-FR", "Point central"),
        ("de-DE", "Mittelpunkt"), ("it-IT", "Punto centrale"), ("es-ES", "Punto central"),
        ("cs-CZ", "Středový bod"), ("pl-PL", "Punkt środkowy"), ("pt-PT", "Ponto central"),
        ("pt-BR", "Ponto central"), ("ru-RU", "Центральная точка")]);
      L.RegSTR("From point",     [("en-US", "From point"), ("ko-KR", "이동 시작점"), ("ja-JP", "始点"),
        ("zh-CN", "起点"), ("zh-TW", "起點"), ("fr-FR", "Point de départ"), ("de-DE", "Startpunkt"),
        ("it-IT", "Punto di partenza"), ("es-ES", "Punto de origen"), ("cs-CZ", "Výchozí bod"),
        ("pl-PL", "Punkt początkowy"), ("pt-PT", "Ponto de origem"), ("pt-BR", "Ponto de origem"),
        ("ru-RU", "Начальная точка")]);
      L.RegSTR("To point",       [("en-US", "To point"), ("ko-KR", "이동 끝점"), ("ja-JP", "終点"),
        ("zh-CN", "终点"), ("zh-TW", "終點"), ("fr-FR", "Point d'arrivée"), ("de-DE", "Zielpunkt"),
        ("it-IT", "Punto di arrivo"), ("es-ES", "Punto de destino"), ("cs-CZ", "Cílový bod"),
        ("pl-PL", "Punkt końcowy"), ("pt-PT", "Ponto de destino"), ("pt-BR", "Ponto de destino"),
        ("ru-RU", "Конечная точка")]);
      L.RegSTR("Canceled",       [("en-US", "Canceled"), ("ko-KR", "취소되었습니다"), ("ja-JP", "キャンセルしました"),
        ("zh-CN", "已取消"), ("zh-TW", "已取消"), ("fr-FR", "Annulé"), ("de-DE", "Abgebrochen"),
        ("it-IT", "Annullato"), ("es-ES", "Cancelado"), ("cs-CZ", "Zrušeno"), ("pl-PL", "Anulowano"),
        ("pt-PT", "Cancelado"), ("pt-BR", "Cancelado"), ("ru-RU", "Отменено")]);

      Title = L.STR("Title");
      _ids = v_ids;
      // Falls back to world XY when no view is active, so the pick commands still have a plane
      // normal to work with.
      _cplane = doc.Views.ActiveView == null ? Plane.WorldXY :
        doc.Views.ActiveView.ActiveViewport.ConstructionPlane();
      // Must run after _ids is set, because Middle reads it.
      _centre = Middle(doc);
      // Index 1 selects "0.1". The Pace calls below then copy that increment into the steppers
      // before any handler is attached.
      _moveStep.SelectedIndex = 1;
      _turnStep.SelectedIndex = 1;
      _moveStep.SelectedIndexChanged += delegate { Pace(_moveStep, _moveX, _moveY, _moveZ); };
      _turnStep.SelectedIndexChanged += delegate { Pace(_turnStep, _turnX, _turnY, _turnZ); };
      Pace(_moveStep, _moveX, _moveY, _moveZ);
      Pace(_turnStep, _turnX, _turnY, _turnZ);
      // Each stepper reports the change since its last remembered value, not its absolute value.
      // Typing 2 into a stepper that held 0.5 moves the objects by 1.5.
      _moveX.ValueChanged += delegate { OnMove(_moveX, Vector3d.XAxis); };
      _moveY.ValueChanged += delegate { OnMove(_moveY, Vector3d.YAxis); };
      _moveZ.ValueChanged += delegate { OnMove(_moveZ, Vector3d.ZAxis); };
      _turnX.ValueChanged += delegate { OnTurn(_turnX, Vector3d.XAxis); };
      _turnY.ValueChanged += delegate { OnTurn(_turnY, Vector3d.YAxis); };
      _turnZ.ValueChanged += delegate { OnTurn(_turnZ, Vector3d.ZAxis); };
      // The mirror checkbox, colour and plane all rebuild the copies from scratch.
      _mirrorOn.CheckedChanged += delegate { Mirror(); };
      _mirrorInk.ValueChanged += delegate { Mirror(); };
      _mirrorPlane.SelectedIndexChanged += delegate { Mirror(); };
      // The clip plane is rebuilt when it is toggled or its plane changes. It is not rebuilt when
      // the objects move, so its range reflects where the objects were at that moment.
      _clipOn.CheckedChanged += delegate { Clip(); };
      _clipPlane.SelectedIndexChanged += delegate { Clip(); };
      _depth.ValueChanged += delegate { Slide(); };
      Build(Layout());
      // Turns on the pick-mark overlay. OnClosed turns it off again.
      _marks.Enabled = true;
    }

    private static NumericStepper Spin()
    {
      // The 0.1 increment set here is replaced by Pace as soon as the constructor runs.
      return new NumericStepper { DecimalPlaces = 3, Increment = 0.1, Width = 65 };
    }

    private static DropDown Steps()
    {
      var r_drop = new DropDown { Width = 60 };
      foreach (string s_step in STEPS)
        r_drop.Items.Add(s_step);
      return r_drop;
    }

    private static RadioButtonList Planes(int n_at)
    {
      var r_list = new RadioButtonList { Orientation = Orientation.Horizontal };
      foreach (string s_plane in PLANES)
        r_list.Items.Add(s_plane);
      r_list.SelectedIndex = n_at;
      return r_list;
    }

    private static void Pace(DropDown which, params NumericStepper[] v_steppers)
    {
      // Reads the chosen increment with the invariant culture, so "0.01" parses the same on
      // locales that use a decimal comma. Math.Max maps an unselected index of -1 to the first
      // entry, 0.01.
      double f_step = double.Parse(STEPS[Math.Max(0, which.SelectedIndex)],
        System.Globalization.CultureInfo.InvariantCulture);
      foreach (var o_stepper in v_steppers)
        o_stepper.Increment = f_step;
    }

    private Control Layout()
    {
      var o_fromTo = new Button { Text = L.STR("From To Pts"), Width = 150 };
      o_fromTo.Click += OnFromTo;
      var o_align = new Button { Text = L.STR("Align 2Pts") };
      o_align.Click += OnAlign;
      var o_three = new Button { Text = L.STR("3Pts") };
      o_three.Click += OnThreePoints;
      var o_undo = new Button { Text = L.STR("Undo"), Width = 70 };
      o_undo.Click += delegate { Undo(); };
      var o_redo = new Button { Text = L.STR("Redo"), Width = 70 };
      o_redo.Click += delegate { Redo(); };
      var o_reset = new Button { Text = L.STR("Reset"), Width = 70 };
      o_reset.Click += delegate { Reset(); };

      var o_box = new TableLayout { Spacing = new Size(5, 5) };
      // Each section starts with a header row: a bold title, an optional toggle (null for move and
      // rotate), then a right-hand label and picker.
      o_box.Rows.Add(Head(L.STR("Move"), null, L.STR("Increment"), _moveStep));
      o_box.Rows.Add(new TableRow(Triple(_moveX, _moveY, _moveZ)));
      // Point-pick translation sits under the move steppers, and the two rotation pick commands
      // sit under the rotate steppers.
      o_box.Rows.Add(new TableRow(Centred(o_fromTo)));
      o_box.Rows.Add(Head(L.STR("Rotate"), null, L.STR("Increment"), _turnStep));
      o_box.Rows.Add(new TableRow(Triple(_turnX, _turnY, _turnZ)));
      o_box.Rows.Add(new TableRow(Centred(o_align, o_three)));
      o_box.Rows.Add(Head(L.STR("Mirror"), _mirrorOn, L.STR("Color"), _mirrorInk));
      o_box.Rows.Add(new TableRow(Centred(new Label {Text = L.STR("Axis")}, _mirrorPlane)));
      o_box.Rows.Add(Head(L.STR("Clipping"), _clipOn, L.STR("Plane"), _clipPlane));
      o_box.Rows.Add(new TableRow(Centred(_depth)));
      o_box.Rows.Add(new TableRow(Centred(o_undo, o_redo, o_reset)));
      return o_box;
    }

    private TableRow Head(string s_title, Control toggle, string s_right, Control picker)
    {
      // A nested one-row layout with 12 px top padding. The null cell separates the title and
      // toggle on the left from the label and picker on the right.
      return new TableRow(new TableCell(new TableLayout
      {
        Padding = new Padding(0, 12, 0, 0),
        Spacing = new Size(5, 5),
        Rows = { new TableRow(new TableCell(new Label
          { Text = s_title, Font = new Font(SystemFont.Bold) }),
          toggle, null, new TableCell(new Label { Text = s_right }), picker) }
      }));
    }

    private static Control Triple(Control x, Control y, Control z)
    {
      var o_box = new TableLayout { Spacing = new Size(5, 5) };
      // The leading null cell puts an empty cell before the labelled X, Y and Z controls.
      o_box.Rows.Add(new TableRow(null,
        new TableCell(new Label { Text = "X:" }), x,
        new TableCell(new Label { Text = "Y:" }), y,
        new TableCell(new Label { Text = "Z:" }), z));
      return o_box;
    }

    private static Control Centred(params Control[] v_controls)
    {
      // Empty cells are added before and after the given controls in a single row.
      var o_row = new TableRow();
      o_row.Cells.Add(null);
      foreach (var o_control in v_controls)
        o_row.Cells.Add(o_control);
      o_row.Cells.Add(null);
      return new TableLayout { Spacing = new Size(5, 5), Rows = { o_row } };
    }

    private Point3d Middle(RhinoDoc doc)
    {
      // Unions the world-aligned boxes of every object still found in the document. If none is
      // found the box stays invalid and the world origin is used instead.
      var o_bbox = BoundingBox.Empty;
      foreach (Guid id in _ids)
      {
        var o_object = doc.Objects.FindId(id);
        if (o_object != null && o_object.Geometry != null)
          o_bbox.Union(o_object.Geometry.GetBoundingBox(true));
      }
      return o_bbox.IsValid ? o_bbox.Center : Point3d.Origin;
    }

    private void OnMove(NumericStepper which, Vector3d axis)
    {
      // Ignores value changes made by Shift, Bump or Reset.
      if (_busy) return;
      // Example: the X stepper moves from a remembered 0.2 to 0.3, so f_by is 0.1. That gives a
      // 0.1 translation along world X, recorded as MovX 0.1.
      double f_by = which.Value - Was(which);
      // Changes below Rhino's zero tolerance are dropped without updating the remembered value, so
      // they still count toward the next real change.
      if (Math.Abs(f_by) < RhinoMath.ZeroTolerance) return;
      // Updates the remembered value before Apply, so the next change is measured from here.
      Remember(which, which.Value);
      Apply(Transform.Translation(axis * f_by),
        new Step { MovX = axis.X * f_by, MovY = axis.Y * f_by, MovZ = axis.Z * f_by });
    }

    private void OnTurn(NumericStepper which, Vector3d axis)
    {
      if (_busy) return;
      double f_by = which.Value - Was(which);
      if (Math.Abs(f_by) < RhinoMath.ZeroTolerance) return;
      Remember(which, which.Value);
      // The stepper values are degrees, converted to radians here. The rotation is about a world
      // axis through the fixed _centre.
      Apply(Transform.Rotation(RhinoMath.ToRadians(f_by), axis, _centre),
        new Step { RotX = axis.X * f_by, RotY = axis.Y * f_by, RotZ = axis.Z * f_by });
    }

    private double Was(NumericStepper which)
    {
      double f_was;
      // A stepper with no entry yet is treated as starting from 0, which matches its initial
      // value.
      return (_was.TryGetValue(which, out f_was) ? f_was : 0);
    }

    private void Remember(NumericStepper which, double f_value)
    {
      _was[which] = f_value;
    }

    private void Apply(Transform xform, Step step)
    {
      // The Transform is stored on the Step so Undo can invert it and Redo can replay it.
      step.Xform = xform;
      Move(xform);
      _undo.Add(step);
      // Any new action discards the redo history, so Redo can never replay a step onto a state it
      // was not recorded from.
      _redo.Clear();
      // Rebuilds the mirror copies so they follow the objects' new positions.
      Mirror();
    }

    private void Move(Transform xform)
    {
      var o_doc = RhinoDoc.ActiveDoc;
      // An invalid transform, or no active document, leaves the objects and ids untouched.
      if (o_doc == null || !xform.IsValid) return;
      // Redraw is paused while the objects are transformed one by one, then a single redraw
      // follows.
      o_doc.Views.RedrawEnabled = false;
      for (int n_i = 0; n_i < _ids.Count; n_i++)
      {
        // Passing true replaces each object with its transformed version. The new id is written
        // back into _ids, and an empty id (failure) keeps the old entry.
        Guid id = o_doc.Objects.Transform(_ids[n_i], xform, true);
        if (id != Guid.Empty) _ids[n_i] = id;
      }
      o_doc.Views.RedrawEnabled = true;
      o_doc.Views.Redraw();
    }

    private void Undo()
    {
      if (_undo.Count == 0) return;
      var o_step = _undo[_undo.Count - 1];
      _undo.RemoveAt(_undo.Count - 1);
      Transform inverse;
      // The objects move back only when the transform can be inverted. The stepper shift, the move
      // to the redo list and the mirror rebuild happen either way.
      if (o_step.Xform.TryGetInverse(out inverse)) Move(inverse);
      // Subtracts the step's deltas from the steppers, so their displayed totals match the objects
      // again.
      Shift(o_step, -1);
      // Inserting at the front means redo returns steps in the reverse order they were undone.
      // Example: undoing B and then A leaves the redo list as [A, B], so A is redone first.
      _redo.Insert(0, o_step);
      Mirror();
    }

    private void Redo()
    {
      if (_redo.Count == 0) return;
      var o_step = _redo[0];
      _redo.RemoveAt(0);
      Move(o_step.Xform);
      // Adds the step's deltas back onto the steppers.
      Shift(o_step, +1);
      _undo.Add(o_step);
      Mirror();
    }

    private void Shift(Step step, double f_way)
    {
      // Suppresses OnMove and OnTurn while the stepper values are changed in code, so undo and
      // redo don't record new steps.
      _busy = true;
      Bump(_moveX, step.MovX * f_way);
      Bump(_moveY, step.MovY * f_way);
      Bump(_moveZ, step.MovZ * f_way);
      Bump(_turnX, step.RotX * f_way);
      Bump(_turnY, step.RotY * f_way);
      Bump(_turnZ, step.RotZ * f_way);
      _busy = false;
    }

    private void Bump(NumericStepper which, double f_by)
    {
      // Zero deltas are skipped, which keeps point-pick steps from touching the steppers.
      if (Math.Abs(f_by) < RhinoMath.ZeroTolerance) return;
      which.Value += f_by;
      // Records the new value as the baseline, so the user's next edit is measured from it.
      Remember(which, which.Value);
    }

    private void Reset()
    {
      while (_undo.Count > 0) Undo();
      _redo.Clear();
      // Zeroes all six steppers without firing moves, and resets their baselines to 0 to match.
      _busy = true;
      foreach (var o_stepper in new[] { _moveX, _moveY, _moveZ, _turnX, _turnY, _turnZ })
      {
        o_stepper.Value = 0;
        Remember(o_stepper, 0);
      }
      _busy = false;
    }

    // Moves the objects by the vector between two picked points.
    private void OnFromTo(object sender, EventArgs e)
    {
      Point3d a;
      if (!Ask(L.STR("From point"), "1", Point3d.Unset, out a)) return;
      Point3d b;
      if (!Ask(L.STR("To point"), "2", a, out b)) { Clear(); return; }
      Clear();
      // Uses the full 3D difference between the picks, not a projection onto the construction
      // plane. A zero-length vector records nothing.
      var v = b - a;
      if (v.IsTiny()) return;
      // The empty Step carries no stepper deltas, so undoing it moves only the objects.
      Apply(Transform.Translation(v), new Step());
    }

    private void OnAlign(object sender, EventArgs e)
    {
      Point3d a;
      // Cancelling any of the four picks clears the marks already placed and records nothing.
      if (!Ask(L.STR("Reference 1"), "1", Point3d.Unset, out a)) { Clear(); return; }
      Point3d b;
      if (!Ask(L.STR("Reference 2"), "2", a, out b)) { Clear(); return; }
      Point3d c;
      if (!Ask(L.STR("Target 1"), "1'", Point3d.Unset, out c)) { Clear(); return; }
      Point3d d;
      if (!Ask(L.STR("Target 2"), "2'", c, out d)) { Clear(); return; }
      Clear();

      // Frames come from each reference and target pair, using the construction plane normal. If
      // either frame is invalid nothing is applied.
      var o_from = Frames.FromNormal(a, b - a, _cplane.ZAxis);
      var o_to = Frames.FromNormal(c, d - c, _cplane.ZAxis);
      if (!o_from.IsValid || !o_to.IsValid) return;
      // Maps the reference frame onto the target frame, moving and turning the objects in one
      // step.
      Apply(Transform.PlaneToPlane(o_from, o_to), new Step());
    }

    private void OnThreePoints(object sender, EventArgs e)
    {
      Point3d centre;
      if (!Ask(L.STR("Center point"), "O", Point3d.Unset, out centre)) { Clear(); return; }
      // The first pick after the centre shows a circle in the construction plane through the
      // pointer, to help choose the reference direction.
      var v_from = new ReferenceGetter(centre, _cplane);
      v_from.SetCommandPrompt(L.STR("Reference 1"));
      v_from.SetBasePoint(centre, true);
      if (v_from.Get() != GetResult.Point) { Clear(); RhinoApp.WriteLine(L.STR("Canceled")); return; }

      // The second pick previews the swept angle from the first reference point around the centre.
      var v_to = new RotateGetter(centre, v_from.Point(), _cplane);
      v_to.SetCommandPrompt(L.STR("Reference 2"));
      v_to.SetBasePoint(centre, true);
      var r = v_to.Get();
      // The marks are cleared before the result is checked, so they disappear whether the pick
      // succeeded or not.
      Clear();
      if (r != GetResult.Point) { RhinoApp.WriteLine(L.STR("Canceled")); return; }

      // The angle is measured in the construction plane. Picks that project onto the centre give
      // Identity, and those are not recorded.
      var o_turn = v_to.Turn(v_to.Point());
      if (o_turn.IsIdentity) return;   // no turn
      Apply(o_turn, new Step());
    }

    // Take one point in the active viewport, remember it for the mark overlay, and
    // say whether the pick ended with a point.
    private bool Ask(string s_prompt, string s_label, Point3d from, out Point3d at)
    {
      at = Point3d.Unset;
      var v_pick = new GetPoint();
      v_pick.SetCommandPrompt(s_prompt);
      // An unset start point means a first pick with no rubber band. A valid one anchors the line
      // drawn to the pointer.
      if (from.IsValid)
      {
        v_pick.SetBasePoint(from, true);
        v_pick.DrawLineFromPoint(from, true);
      }
      if (v_pick.Get() != GetResult.Point)
      {
        RhinoApp.WriteLine(L.STR("Canceled"));
        return false;
      }
      at = v_pick.Point();
      // The mark stays visible in the overlay until Clear runs.
      _marks.At.Add(new Tuple<Point3d, string>(at, s_label));
      var o_doc = RhinoDoc.ActiveDoc;
      // Redraws so the new mark appears immediately.
      if (o_doc != null) o_doc.Views.Redraw();
      return true;
    }

    private void Clear()
    {
      // Removes every pick mark and redraws so they vanish.
      _marks.At.Clear();
      var o_doc = RhinoDoc.ActiveDoc;
      if (o_doc != null) o_doc.Views.Redraw();
    }

    // Rubber-band from a base point to the pointer, flat in the construction plane.
    private class ReferenceGetter : GetPoint
    {
      private readonly Point3d _centre;
      private readonly Plane _plane;

      public ReferenceGetter(Point3d centre, Plane cplane)
      {
        _centre = centre;
        _plane = cplane;
        _plane.Origin = centre;
      }

      protected override void OnDynamicDraw(GetPointDrawEventArgs e)
      {
        base.OnDynamicDraw(e);
        var o_ink = Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor;
        // The pointer offset is projected into the plane. Its length is the circle radius, so the
        // circle passes under the pointer.
        var r_total = Flat(e.CurrentPoint - _centre, _plane.ZAxis);
        // No circle is drawn while the pointer sits over the centre, because a zero radius would
        // not make a valid circle.
        if (r_total.Length > RhinoMath.ZeroTolerance)
          e.Display.DrawCircle(new Circle(_plane, r_total.Length), o_ink, 1);
        e.Display.DrawLine(_centre, e.CurrentPoint, o_ink, 1);
        e.Display.DrawPoint(_centre, o_ink);
      }
    }

    // Rubber-band from an angular origin to a pointer, with the swept arc.
    private class RotateGetter : GetPoint
    {
      private readonly Point3d _centre;
      private readonly Point3d _from;
      private readonly Plane _plane;

      public RotateGetter(Point3d centre, Point3d from, Plane cplane)
      {
        _centre = centre;
        _from = from;
        _plane = cplane;
        _plane.Origin = centre;
      }

      public double Angle(Point3d to)
      {
        // Both directions are projected into the construction plane, so height differences between
        // the picks don't affect the angle.
        var a_from = Flat(_from - _centre, _plane.ZAxis);
        var a_to = Flat(to - _centre, _plane.ZAxis);
        // A pick that projects onto the centre has no direction, so the angle is 0.
        if (a_from.IsTiny() || a_to.IsTiny()) return 0;
        // VectorAngle gives an unsigned angle from 0 to pi. The sign is then taken from whether
        // the cross product points with or against the plane normal.
        double a_by = Vector3d.VectorAngle(a_from, a_to);
        // Example with a Z normal: from (1,0,0) to (0,1,0) gives +pi/2, and to (0,-1,0) gives a
        // cross of (0,0,-1), so -pi/2.
        if (Vector3d.CrossProduct(a_from, a_to) * _plane.ZAxis < 0) a_by = -a_by;
        return a_by;
      }

      public Transform Turn(Point3d to)
      {
        double a_by = Angle(to);
        // A positive angle turns counterclockwise seen from the plane normal, matching the sign
        // rule in Angle.
        return Math.Abs(a_by) > RhinoMath.ZeroTolerance ? Transform.Rotation(a_by, _plane.ZAxis, _centre)
          : Transform.Identity;
      }

      protected override void OnDynamicDraw(GetPointDrawEventArgs e)
      {
        base.OnDynamicDraw(e);
        const double RAY = 50;
        var o_ink = Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor;
        var v_from = Flat(_from - _centre, _plane.ZAxis);
        var v_to = Flat(e.CurrentPoint - _centre, _plane.ZAxis);
        double f_ray = v_from.Length;
        // With no reference direction there is nothing to preview.
        if (f_ray <= RhinoMath.ZeroTolerance) return;
        // The rays are made far longer than either radius (50 times) so they read as guide lines
        // across the view.
        double f_round = Math.Max(f_ray, v_to.Length) * RAY;
        var a_dir = v_from;
        a_dir.Unitize();
        e.Display.DrawLine(_centre, _centre + a_dir * f_round, o_ink, 1);
        if (!v_to.IsTiny())
        {
          var b_dir = v_to;
          b_dir.Unitize();
          e.Display.DrawLine(_centre, _centre + b_dir * f_round, o_ink, 1);
        }
        double a_by = Angle(e.CurrentPoint);
        if (Math.Abs(a_by) > RhinoMath.ZeroTolerance)
        {
          // Normal cross from lies in the plane at 90 degrees ahead of the reference. Flipping it
          // for a negative angle makes the arc sweep toward the pointer in either direction.
          var v_side = Vector3d.CrossProduct(_plane.ZAxis, v_from);
          if (a_by < 0) v_side = -v_side;
          var o_arc = new Plane(_centre, v_from, v_side);
          // The arc starts at the reference direction, has the reference radius, and spans the
          // absolute angle.
          e.Display.DrawArc(new Arc(o_arc, f_ray, Math.Abs(a_by)), o_ink, 1);
        }
        e.Display.DrawPoint(_centre, o_ink);
        e.Display.DrawPoint(_centre + v_from, o_ink);
      }
    }

    // Draws a point at each remembered pick while enabled.
    private class Marks : DisplayConduit
    {
      public readonly List<Tuple<Point3d, string>> At =
        new List<Tuple<Point3d, string>>();

      /// <summary>
      /// Each mark is added to the view's bounding box, so points outside the scene's extents are
      /// not clipped away.
      /// </summary>
      protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
      {
        base.CalculateBoundingBox(e);
        foreach (var o_mark in At)
          e.IncludeBoundingBox(new BoundingBox(o_mark.Item1, o_mark.Item1));
      }

      protected override void DrawOverlay(DrawEventArgs e)
      {
        var o_ink = Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor;
        foreach (var o_mark in At) e.Display.DrawPoint(o_mark.Item1, o_ink);
      }
    }

    private void Mirror()
    {
      var o_doc = RhinoDoc.ActiveDoc;
      if (o_doc == null) return;
      // Redraw stays off while the old copies are deleted and new ones are made, then one redraw
      // follows.
      o_doc.Views.RedrawEnabled = false;
      if (_mirrored != null)
      {
        // Old copies are always removed first, so the copies always show the objects' current
        // positions.
        foreach (Guid id in _mirrored) o_doc.Objects.Delete(id, true);
        _mirrored = null;
      }
      if (_mirrorOn.Checked == true)
      {
        // Reflects through a plane at the world origin. Index 0 uses the Z normal (the XY plane),
        // 1 the Y normal (XZ), and any other index the X normal (YZ).
        var o_mirror = Transform.Mirror(Point3d.Origin, Normal(_mirrorPlane.SelectedIndex));
        // Only the red, green and blue bytes are copied from the Eto colour. Alpha is dropped.
        var v_ink = System.Drawing.Color.FromArgb(_mirrorInk.Value.Rb, _mirrorInk.Value.Gb, _mirrorInk.Value.Bb);
        _mirrored = new List<Guid>(_ids.Count);
        foreach (Guid id in _ids)
        {
          // Passing false keeps each original and adds a mirrored copy. Objects that fail to copy
          // are skipped.
          Guid g_copy = o_doc.Objects.Transform(id, o_mirror, false);
          if (g_copy == Guid.Empty) continue;
          var o_copy = o_doc.Objects.FindId(g_copy);
          if (o_copy != null)
          {
            var o_attributes = o_copy.Attributes.Duplicate();
            // Forcing the colour source to the object itself lets the chosen colour override the
            // layer colour.
            o_attributes.ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromObject;
            o_attributes.ObjectColor = v_ink;
            o_doc.Objects.ModifyAttributes(o_copy, o_attributes, true);
          }
          _mirrored.Add(g_copy);
        }
      }
      o_doc.Views.RedrawEnabled = true;
      o_doc.Views.Redraw();
    }

    private static Vector3d Normal(int n_at)
    {
      // Index 0 gives the XY normal, 1 the XZ normal, and anything else the YZ normal, matching
      // the PLANES labels.
      if (n_at == 0) return Vector3d.ZAxis;
      if (n_at == 1) return Vector3d.YAxis;
      return Vector3d.XAxis;
    }

    private static Plane Base(int n_at)
    {
      // Base frames for clipping, in the same index order as PLANES.
      if (n_at == 0) return Plane.WorldXY;
      if (n_at == 1) return Plane.WorldZX;
      return Plane.WorldYZ;
    }

    private void Clip()
    {
      var o_doc = RhinoDoc.ActiveDoc;
      if (o_doc == null) return;
      // Any existing clipping plane is deleted first, so at most one exists at a time.
      if (_clip != Guid.Empty)
      {
        o_doc.Objects.Delete(_clip, true);
        _clip = Guid.Empty;
      }
      if (_clipOn.Checked != true)
      {
        o_doc.Views.Redraw();
        return;
      }
      // The chosen plane's normal becomes the direction of slider travel.
      var o_plane = Base(_clipPlane.SelectedIndex);
      _clipAxis = o_plane.ZAxis;
      var o_bbox = BoundingBox.Empty;
      foreach (Guid id in _ids)
      {
        var o_object = o_doc.Objects.FindId(id);
        if (o_object != null && o_object.Geometry != null)
          o_bbox.Union(o_object.Geometry.GetBoundingBox(o_plane));
      }
      // With no geometry found, no plane is added and _clip stays empty, so Slide does nothing.
      if (!o_bbox.IsValid) return;
      _clipLow = o_bbox.Min.Z;
      _clipHigh = o_bbox.Max.Z;
      // Example: a selection spanning 0 to 10 along the normal gives a range of 0 to 10, starting
      // at 5.
      _clipNow = (_clipLow + _clipHigh) / 2;
      // Centred on the selection and flipped to face the other way.
      o_plane.Origin = o_plane.PointAt(o_bbox.Center.X, o_bbox.Center.Y, _clipNow);
      // Turning pi about the plane's own X axis reverses its normal. Slide still moves it along
      // _clipAxis, the normal before the flip.
      o_plane.Rotate(Math.PI, o_plane.XAxis);
      _clipAt = o_plane;
      // The plane is 1.2 times the larger in-plane extent of the selection. If that extent is zero
      // it falls back to size 1.
      double f_ink = Math.Max(o_bbox.Max.X - o_bbox.Min.X, o_bbox.Max.Y - o_bbox.Min.Y) * 1.2;
      if (f_ink <= 0) f_ink = 1;
      var v_views = new List<Guid>();
      // The clipping plane applies to the active viewport of every open view.
      foreach (var o_view in o_doc.Views) v_views.Add(o_view.ActiveViewportID);
      _clip = o_doc.Objects.AddClippingPlane(_clipAt, f_ink, f_ink, v_views);
      // _busy stops Slide from moving the fresh plane when the slider value is reset.
      _busy = true;          // a new plane starts at its middle
      _depth.Value = 500;
      _busy = false;
      o_doc.Views.Redraw();
    }

    private void Slide()
    {
      if (_busy || _clip == Guid.Empty) return;
      var o_doc = RhinoDoc.ActiveDoc;
      if (o_doc == null) return;
      // Example: with a range of 0 to 10 and the slider at 750, f_now is 7.5. The plane sits at 5,
      // so it moves 2.5 along _clipAxis.
      double f_now = _clipLow + (_clipHigh - _clipLow) * _depth.Value / 1000.0;
      double f_by = f_now - _clipNow;
      if (Math.Abs(f_by) < RhinoMath.ZeroTolerance) return;
      // Replaces the clip object with its translated version and keeps the new id when one is
      // returned.
      Guid id = o_doc.Objects.Transform(_clip, Transform.Translation(_clipAxis * f_by), true);
      if (id != Guid.Empty) _clip = id;
      // Stores the new height so the next slider change moves by a difference again, rather than
      // from the start.
      _clipNow = f_now;
      o_doc.Views.Redraw();
    }

    protected override bool Accepted()
    {
      // Keep the transformed objects — closing the dialog is not a revert.
      return true;
    }

    protected override bool Cancelled()
    {
      // Undoes every step so the objects return to where they started. Closing then removes the
      // helper objects.
      Reset();
      return false;
    }

    protected override void OnClosed(EventArgs e)
    {
      // Stops drawing pick marks once the dialog is gone.
      _marks.Enabled = false;
      var o_doc = RhinoDoc.ActiveDoc;
      if (o_doc != null)
      {
        // The clipping plane and mirror copies are deleted on every close, accepted or cancelled,
        // so neither stays in the document.
        if (_clip != Guid.Empty) o_doc.Objects.Delete(_clip, true);
        if (_mirrored != null)
          foreach (Guid id in _mirrored) o_doc.Objects.Delete(id, true);
        o_doc.Views.Redraw();
      }
      base.OnClosed(e);
    }
  }
}
