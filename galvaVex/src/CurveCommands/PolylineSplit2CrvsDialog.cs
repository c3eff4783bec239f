/*
 * Shows a modal dialog that previews, in the active Rhino viewports, how a set of polylines will
 * be split at corners and turned into smooth curves, and reports the chosen options back through
 * read-only properties. The constructor loads the last-used values from an ini file, wires every
 * control to Refresh, builds the Eto layout and only then enables the preview conduit and draws
 * the first preview. Refresh rebuilds the conduit's corner points and curves from scratch on each
 * change, using the PolylineSplitter helpers. Closing by either button saves the settings, and
 * OnClosed turns the preview off and redraws.
 */
using galvaVex.UI;
using Eto.Drawing;
using Eto.Forms;
using ZensaVan.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace galvaVex.CurveCommands
{
  internal class PolylineSplit2CrvsDialog : GadgetDialog<bool>
  {
    #region Preview


    /// <summary>
    /// Stays false until the constructor has built the layout, so Refresh ignores change events
    /// raised while controls are still being set up.
    /// </summary>
    bool _b_ready;
    /// <summary>
    /// Section name under which every setting of this dialog is read and written in the ini file.
    /// </summary>
    const string SECTION = "polylinesplit2crvs";

    /// <summary>
    /// Choices for the angle stepper's increment, parsed as invariant-culture numbers when the
    /// drop-down selection changes.
    /// </summary>
    static readonly string[] STEPS = { "0.1", "1", "10" };
    /// <summary>
    /// Preview overlay, filled by Refresh and enabled from the end of the constructor until
    /// OnClosed.
    /// </summary>
    readonly Marks _marks = new Marks();

    readonly List<Polyline> _sources;
    /// <summary>
    /// Angle limit in degrees, clamped to 0–180 with one decimal, passed to both
    /// PolylineSplitter.Corners and PolylineSplitter.Split.
    /// </summary>
    readonly NumericStepper _angle = new NumericStepper { DecimalPlaces = 1, MinValue = 0, MaxValue = 180, Width = 70 };
    readonly DropDown _step = new DropDown { Width = 60 };

    /// <summary>
    /// Built afresh on each read, so loading and saving always use the same file under the
    /// directory returned by GalvaVexDirectory.
    /// </summary>
    static string IniPath
    {
      get
      {
        return System.IO.Path.Combine(ZensaVan.Utilities.UTL.GalvaVexDirectory(), "galvaVex.ini");
      }
    }

    /// <summary>
    /// Display conduit that draws the preview on top of the scene: the split points as X markers
    /// and the smoothed curves in a fixed colour.
    /// </summary>
    private class Marks : Rhino.Display.DisplayConduit
    {
      static readonly System.Drawing.Color INK = System.Drawing.Color.Cyan;

      /// <summary>
      /// Grows the view's bounding box by every preview point and curve so that zooming and
      /// clipping take the preview into account.
      /// </summary>
      protected override void CalculateBoundingBox(Rhino.Display.CalculateBoundingBoxEventArgs e)
      {
        base.CalculateBoundingBox(e);
        foreach (Point3d point in At)
          e.IncludeBoundingBox(new BoundingBox(point, point));
        foreach (Curve curve in Curves)
          e.IncludeBoundingBox(curve.GetBoundingBox(false));
      }
      /// <summary>
      /// Draws in the overlay pass, so curves of width 2 and 6-pixel X markers stay visible over
      /// the shaded geometry.
      /// </summary>
      protected override void DrawOverlay(Rhino.Display.DrawEventArgs e)
      {
        foreach (Curve curve in Curves)
          e.Display.DrawCurve(curve, INK, 2);
        foreach (Point3d point in At)
          e.Display.DrawPoint(point, Rhino.Display.PointStyle.X, 6, INK);
      }

      /// <summary>
      /// Both lists are cleared and refilled by Refresh; the conduit only reads them.
      /// </summary>
      public readonly List<Point3d> At = new List<Point3d>();
      public readonly List<Curve> Curves = new List<Curve>();
    }
    #endregion

    public double Limit { get { return _angle.Value; } }
    /// <summary>
    /// An indeterminate check box state counts as false.
    /// </summary>
    public bool DeleteInput { get { return _deleteInput.Checked.GetValueOrDefault(); } }

    /// <summary>
    /// Encodes the chosen output as 0 for interpolate, 1 for rebuild and 2 for refit; when neither
    /// of the first two is checked the result is 2.
    /// </summary>
    public int Kind
    {
      get
      {
        if (_interpolate.Checked) return 0;
        if (_rebuild.Checked) return 1;
        return 2;
      }
    }

    /// <summary>
    /// Returns the value of whichever degree stepper belongs to the current Kind, so callers get a
    /// single degree whatever mode is active.
    /// </summary>
    public int Degree
    {
      get
      {
        switch (Kind)
        {
          case 0: return (int)_interpolateDegree.Value;
          case 1: return (int)_rebuildDegree.Value;
          default: return (int)_refitDegree.Value;
        }
      }
    }
    /// <summary>
    /// Only meaningful in rebuild mode, since that is the only mode in which Sync enables the
    /// stepper.
    /// </summary>
    public int Points { get { return (int)_points.Value; } }
    /// <summary>
    /// Refit tolerance; its minimum is the model tolerance passed to the constructor.
    /// </summary>
    public double Tolerance { get { return _refitTolerance.Value; } }


    /// <summary>
    /// Assigned in the constructor with _interpolate as group controller, so the three radio
    /// buttons act as one exclusive group.
    /// </summary>
    readonly RadioButton _rebuild;
    readonly RadioButton _refit;

    readonly RadioButton _interpolate = new RadioButton();
    readonly NumericStepper _interpolateDegree = new NumericStepper { DecimalPlaces = 0, MinValue = 1, MaxValue = 11, Width = 60 };

    readonly NumericStepper _points = new NumericStepper { DecimalPlaces = 0, MinValue = 2, Width = 60 };
    readonly NumericStepper _rebuildDegree = new NumericStepper { DecimalPlaces = 0, MinValue = 1, MaxValue = 11, Width = 60 };
    readonly NumericStepper _refitDegree = new NumericStepper { DecimalPlaces = 0, MinValue = 1, MaxValue = 11, Width = 60 };
    readonly NumericStepper _refitTolerance = new NumericStepper { Width = 70 };
    readonly CheckBox _deleteInput = new CheckBox();

    /// <summary>
    /// Passed unchanged to every PolylineSplitter.Smoothed call during preview.
    /// </summary>
    readonly double _angleTolerance;

    #region Dialog

    /// <summary>
    /// Takes the polylines to preview, the model tolerance used as the refit floor, an angle
    /// tolerance for smoothing, and the number of decimals shown for the refit tolerance.
    /// </summary>
    public PolylineSplit2CrvsDialog(List<Polyline> v_sources, double tol, double f_angleTolerance, int n_digits)
    {
      // Registers the localized text for every label before any L.STR lookup below uses it.
      L.RegSTR("Title",
          ("en-US", "Polylines to curves"),
          ("ko-KR", "폴리라인 커브 변환"),
          ("ja-JP", "ポリラインをカーブに"),
          ("zh-CN", "多段线转曲线"),
          ("zh-TW", "多重線轉曲線"),
          ("fr-FR", "Polylignes en courbes"),
          ("de-DE", "Polylinien zu Kurven"),
          ("it-IT", "Polilinee in curve"),
          ("es-ES", "Polilíneas a curvas"),
          ("cs-CZ", "Polyčáry na křivky"),
          ("pl-PL", "Polilinie na krzywe"),
          ("pt-PT", "Polilinhas para curvas"),
          ("pt-BR", "Polilinhas para curvas"),
          ("ru-RU", "Полилинии в кривые"));
      L.RegSTR("Angle limit",
          ("en-US", "Angle limit:"),
          ("ko-KR", "각도 제한:"),
          ("ja-JP", "角度の上限:"),
          ("zh-CN", "角度限制:"),
          ("zh-TW", "角度限制:"),
          ("fr-FR", "Limite d'angle :"),
          ("de-DE", "Winkelgrenze:"),
          ("it-IT", "Limite angolo:"),
          ("es-ES", "Límite de ángulo:"),
          ("cs-CZ", "Limit úhlu:"),
          ("pl-PL", "Limit kąta:"),
          ("pt-PT", "Limite de ângulo:"),
          ("pt-BR", "Limite de ângulo:"),
          ("ru-RU", "Предел угла:"));
      L.RegSTR("Increment",
          ("en-US", "Increment"),
          ("ko-KR", "증분"),
          ("ja-JP", "増分"),
          ("zh-CN", "增量"),
          ("zh-TW", "增量"),
          ("fr-FR", "Incrément"),
          ("de-DE", "Inkrement"),
          ("it-IT", "Incremento"),
          ("es-ES", "Incremento"),
          ("cs-CZ", "Přírůstek"),
          ("pl-PL", "Przyrost"),
          ("pt-PT", "Incremento"),
          ("pt-BR", "Incremento"),
          ("ru-RU", "Шаг"));
      L.RegSTR("Output",
          ("en-US", "Output:"),
          ("ko-KR", "출력:"),
          ("ja-JP", "出力:"),
          ("zh-CN", "输出:"),
          ("zh-TW", "輸出:"),
          ("fr-FR", "Sortie :"),
          ("de-DE", "Ausgabe:"),
          ("it-IT", "Output:"),
          ("es-ES", "Salida:"),
          ("cs-CZ", "Výstup:"),
          ("pl-PL", "Wyjście:"),
          ("pt-PT", "Saída:"),
          ("pt-BR", "Saída:"),
          ("ru-RU", "Вывод:"));
      L.RegSTR("Delete input",
          ("en-US", "Delete input"),
          ("ko-KR", "입력 개체 삭제"),
          ("ja-JP", "入力を削除"),
          ("zh-CN", "删除输入"),
          ("zh-TW", "刪除輸入"),
          ("fr-FR", "Supprimer l'entrée"),
          ("de-DE", "Eingabe löschen"),
          ("it-IT", "Elimina input"),
          ("es-ES", "Eliminar entrada"),
          ("cs-CZ", "Smazat vstup"),
          ("pl-PL", "Usuń dane wejściowe"),
          ("pt-PT", "Eliminar entrada"),
          ("pt-BR", "Eliminar entrada"),
          ("ru-RU", "Удалить исходные"));
      L.RegSTR("Interpolate",
          ("en-US", "Interpolate"),
          ("ko-KR", "보간"),
          ("ja-JP", "補間"),
          ("zh-CN", "内插"),
          ("zh-TW", "內插"),
          ("fr-FR", "Interpoler"),
          ("de-DE", "Interpolieren"),
          ("it-IT", "Interpola"),
          ("es-ES", "Interpolar"),
          ("cs-CZ", "Interpolovat"),
          ("pl-PL", "Interpoluj"),
          ("pt-PT", "Interpolar"),
          ("pt-BR", "Interpolar"),
          ("ru-RU", "Интерполировать"));
      L.RegSTR("Degree",
          ("en-US", "Degree"),
          ("ko-KR", "차수"),
          ("ja-JP", "次数"),
          ("zh-CN", "阶数"),
          ("zh-TW", "階數"),
          ("fr-FR", "Degré"),
          ("de-DE", "Grad"),
          ("it-IT", "Grado"),
          ("es-ES", "Grado"),
          ("cs-CZ", "Stupeň"),
          ("pl-PL", "Stopień"),
          ("pt-PT", "Grau"),
          ("pt-BR", "Grau"),
          ("ru-RU", "Степень"));
      L.RegSTR("Rebuild",
          ("en-US", "Rebuild"),
          ("ko-KR", "재생성"),
          ("ja-JP", "再構築"),
          ("zh-CN", "重建"),
          ("zh-TW", "重建"),
          ("fr-FR", "Reconstruire"),
          ("de-DE", "Neu aufbauen"),
          ("it-IT", "Ricostruisci"),
          ("es-ES", "Reconstruir"),
          ("cs-CZ", "Přestavět"),
          ("pl-PL", "Przebuduj"),
          ("pt-PT", "Reconstruir"),
          ("pt-BR", "Reconstruir"),
          ("ru-RU", "Перестроить"));
      L.RegSTR("Point counts",
          ("en-US", "Point counts"),
          ("ko-KR", "점 개수"),
          ("ja-JP", "点数"),
          ("zh-CN", "点数"),
          ("zh-TW", "點數"),
          ("fr-FR", "Nb de points"),
          ("de-DE", "Punktanzahl"),
          ("it-IT", "N. punti"),
          ("es-ES", "N.º de puntos"),
          ("cs-CZ", "Počet bodů"),
          ("pl-PL", "Liczba punktów"),
          ("pt-PT", "N.º de pontos"),
          ("pt-BR", "N.º de pontos"),
          ("ru-RU", "Число точек"));
      L.RegSTR("Refit",
          ("en-US", "Refit"),
          ("ko-KR", "다시 맞춤"),
          ("ja-JP", "再フィット"),
          ("zh-CN", "重新拟合"),
          ("zh-TW", "重新擬合"),
          ("fr-FR", "Réajuster"),
          ("de-DE", "Neu anpassen"),
          ("it-IT", "Adatta di nuovo"),
          ("es-ES", "Reajustar"),
          ("cs-CZ", "Přizpůsobit znovu"),
          ("pl-PL", "Dopasuj ponownie"),
          ("pt-PT", "Reajustar"),
          ("pt-BR", "Reajustar"),
          ("ru-RU", "Подогнать заново"));
      L.RegSTR("Tolerance",
          ("en-US", "Tolerance"),
          ("ko-KR", "허용 오차"),
          ("ja-JP", "許容差"),
          ("zh-CN", "公差"),
          ("zh-TW", "公差"),
          ("fr-FR", "Tolérance"),
          ("de-DE", "Toleranz"),
          ("it-IT", "Tolleranza"),
          ("es-ES", "Tolerancia"),
          ("cs-CZ", "Tolerance"),
          ("pl-PL", "Tolerancja"),
          ("pt-PT", "Tolerância"),
          ("pt-BR", "Tolerância"),
          ("ru-RU", "Допуск"));

      Title = L.STR("Title");

      _sources = v_sources;
      _angleTolerance = f_angleTolerance;


      // Creating these with _interpolate as controller puts all three in one radio group.
      _rebuild = new RadioButton(_interpolate);
      _refit = new RadioButton(_interpolate);

      string ini = IniPath;
      _angle.Value = ZensaVan.Utilities.UTL.GetSetting(ini, SECTION, "angle", 125d);
      _points.Value = ZensaVan.Utilities.UTL.GetSetting(ini, SECTION, "pointcounts", 10);
      _interpolateDegree.Value = ZensaVan.Utilities.UTL.GetSetting(ini, SECTION, "intdegree", 3);
      _rebuildDegree.Value = ZensaVan.Utilities.UTL.GetSetting(ini, SECTION, "rebuilddegree", 3);
      _refitDegree.Value = ZensaVan.Utilities.UTL.GetSetting(ini, SECTION, "fitdegree", 3);
      _refitTolerance.DecimalPlaces = n_digits;
      _refitTolerance.MinValue = tol;
      // Tolerance defaults to ten times the model tolerance and is never below it: with tol 0.001
      // the default is 0.01, and a stored 0.0005 is raised to 0.001.
      _refitTolerance.Value = System.Math.Max(tol, ZensaVan.Utilities.UTL.GetSetting(ini, SECTION, "fittol", tol * 10));
      _deleteInput.Checked = ZensaVan.Utilities.UTL.GetSetting(ini, SECTION, "deleteinput", true);

      // Rebuild takes precedence over refit, and interpolate is chosen only when neither is
      // stored: stored rebuild=true and refit=true gives rebuild checked, refit and interpolate
      // cleared.
      bool v_rebuild = ZensaVan.Utilities.UTL.GetSetting(ini, SECTION, "rebuild", false);
      bool v_refit = ZensaVan.Utilities.UTL.GetSetting(ini, SECTION, "refit", false);
      _rebuild.Checked = v_rebuild;
      _refit.Checked = v_refit && !v_rebuild;
      _interpolate.Checked = !(v_rebuild || v_refit);

      foreach (string v_step in STEPS)
        _step.Items.Add(v_step);
      // Index 1 selects the "1" entry, matching the increment of 1 set just below, because the
      // change handler is attached only after this assignment.
      _step.SelectedIndex = 1;
      // Math.Max guards against index -1 when nothing is selected, and the invariant culture keeps
      // "0.1" parsing correctly where the decimal separator is a comma.
      _step.SelectedIndexChanged += (sender, e) => _angle.Increment = double.Parse(STEPS[Math.Max(0, _step.SelectedIndex)], System.Globalization.CultureInfo.InvariantCulture);
      _angle.Increment = 1;
      _angle.ValueChanged += (sender, e) => Refresh();
      // A mode change first enables the matching parameter controls, then recomputes the preview
      // with the new Kind.
      _interpolate.CheckedChanged += (sender, e) => { Sync(); Refresh(); };
      _rebuild.CheckedChanged += (sender, e) => { Sync(); Refresh(); };
      _refit.CheckedChanged += (sender, e) => { Sync(); Refresh(); };
      _interpolateDegree.ValueChanged += (sender, e) => Refresh();
      _points.ValueChanged += (sender, e) => Refresh();
      _rebuildDegree.ValueChanged += (sender, e) => Refresh();
      _refitDegree.ValueChanged += (sender, e) => Refresh();
      _refitTolerance.ValueChanged += (sender, e) => Refresh();
      // Sets the initial enabled state, since the Checked values above were assigned before the
      // handlers were attached.
      Sync();

      Build(new TableLayout
      {
        Spacing = new Size(5, 5),
        Rows =
                    {
                        new TableRow(new TableCell(new TableLayout
                        {
                            Spacing = new Size(5, 5),
                            Rows = { new TableRow(new Label{Text=L.STR("Angle limit")}, _angle, new Label{Text=L.STR("Increment")}, _step) }
                        })),
                        new TableRow(new Label { Text = L.STR("Output") }),
                        new TableRow(new TableLayout
                        {
                            Padding = new Padding(10, 0, 0, 0),
                            Spacing = new Size(5, 4),
                            Rows =
                            {
                                new TableRow(_interpolate, new Label { Text = L.STR("Interpolate") }, new Label { Text = L.STR("Degree") }, _interpolateDegree, null),
                                new TableRow(_rebuild, new Label { Text = L.STR("Rebuild") }, new Label { Text = L.STR("Point counts") }, _points, _rebuildDegree),
                                new TableRow(_refit, new Label { Text = L.STR("Refit") }, new Label { Text = L.STR("Tolerance") }, _refitTolerance, _refitDegree)
                            }
                        }),
                        new TableRow(new TableLayout
                        {
                            Padding = new Padding(0, 8, 0, 0),
                            Spacing = new Size(5, 5),
                            Rows =
                            {
                                new TableRow(_deleteInput, new Label { Text = L.STR("Delete input") }, null)
                            }
                        })
                    }
      });


      // Only after the layout exists is the flag set, the conduit enabled and the first preview
      // computed.
      _b_ready = true;
      _marks.Enabled = true;
      Refresh();
    }

    /// <summary>
    /// Enables only the parameter steppers of the checked mode; the others stay visible but cannot
    /// be edited.
    /// </summary>
    void Sync()
    {
      _interpolateDegree.Enabled = _interpolate.Checked;
      _points.Enabled = _rebuild.Checked;
      _rebuildDegree.Enabled = _rebuild.Checked;
      _refitTolerance.Enabled = _refit.Checked;
      _refitDegree.Enabled = _refit.Checked;
    }

    /// <summary>
    /// Rebuilds the whole preview: for each source polyline it adds its corners at the angle limit,
    /// splits it into parts, smooths each part with the current Kind, Degree, Points and Tolerance,
    /// and keeps only non-null results, then redraws the active document's views.
    /// </summary>
    void Refresh()
    {
      if (!_b_ready) return;
      _marks.At.Clear();
      _marks.Curves.Clear();
      foreach (Polyline v_line in _sources)
      {
        _marks.At.AddRange(PolylineSplitter.Corners(v_line, _angle.Value));
        foreach (Polyline v_part in PolylineSplitter.Split(v_line, _angle.Value))
        {
          Curve v_curve = PolylineSplitter.Smoothed(v_part, Kind, Degree, Points, Tolerance, _angleTolerance);
          if (v_curve != null) _marks.Curves.Add(v_curve);
        }
      }
      RhinoDoc v_doc = RhinoDoc.ActiveDoc;
      if (v_doc != null) v_doc.Views.Redraw();
    }

    /// <summary>
    /// Saves the settings before returning true, so accepted values are the defaults next time.
    /// </summary>
    protected override bool Accepted()
    {
      Remember();
      return true;
    }

    /// <summary>
    /// Saves the settings here too, so values tried in a cancelled session also come back next
    /// time.
    /// </summary>
    protected override bool Cancelled()
    {
      Remember();
      return false;
    }

    /// <summary>
    /// Writes each stored value under SECTION in the ini file; the mode is stored as three flags,
    /// of which the constructor reads back only rebuild and refit.
    /// </summary>
    void Remember()
    {
      string v_ini = IniPath;
      ZensaVan.Utilities.UTL.SaveSetting(v_ini, SECTION, "angle", _angle.Value);
      ZensaVan.Utilities.UTL.SaveSetting(v_ini, SECTION, "pointcounts", (int)_points.Value);
      ZensaVan.Utilities.UTL.SaveSetting(v_ini, SECTION, "intdegree", (int)_interpolateDegree.Value);
      ZensaVan.Utilities.UTL.SaveSetting(v_ini, SECTION, "rebuilddegree", (int)_rebuildDegree.Value);
      ZensaVan.Utilities.UTL.SaveSetting(v_ini, SECTION, "fitdegree", (int)_refitDegree.Value);
      ZensaVan.Utilities.UTL.SaveSetting(v_ini, SECTION, "fittol", _refitTolerance.Value);
      ZensaVan.Utilities.UTL.SaveSetting(v_ini, SECTION, "interpolate", _interpolate.Checked);
      ZensaVan.Utilities.UTL.SaveSetting(v_ini, SECTION, "rebuild", _rebuild.Checked);
      ZensaVan.Utilities.UTL.SaveSetting(v_ini, SECTION, "refit", _refit.Checked);
      ZensaVan.Utilities.UTL.SaveSetting(v_ini, SECTION, "deleteinput", _deleteInput.Checked.GetValueOrDefault());
    }

    /// <summary>
    /// Disables the conduit and redraws before closing so the preview does not stay on screen after
    /// the dialog is gone.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
      _marks.Enabled = false;
      RhinoDoc v_doc = RhinoDoc.ActiveDoc;
      if (v_doc != null) v_doc.Views.Redraw();
      base.OnClosed(e);
    }
    #endregion
  }
}
