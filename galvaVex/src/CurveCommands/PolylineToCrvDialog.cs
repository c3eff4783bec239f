/*
 * A modeless-style window for the PolylineToCrv command that previews its result while the user
 * adjusts a distance. Each change of the distance stepper runs Refresh, which asks
 * PolylineToCrvCommand.Kept for the points the distance keeps and PolylineToCrvCommand.Smooth for
 * the curve through them. Refresh then stores both in the Preview conduit, updates the count label
 * and redraws the active document's views. The conduit is enabled at the end of the constructor
 * and disabled in OnClosed. The command reads Distance and ShowPoints once the dialog has closed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using ZensaVan.Localization;

namespace galvaVex.CurveCommands
{
  /// <summary>
  /// One window for <c>PolylineToCrv</c>: a distance (a length) with a
  /// selectable pace, and a running count of how many task points the
  /// distance would keep. Moving a control redraws the result, so the
  /// distance is judged by what it keeps, not by guesswork.
  /// </summary>
  internal class PolylineToCrvDialog : galvaVex.UI.GadgetDialog<bool>
  {
    // Offered to the user, in order, for the pace. The parse must go through
    // InvariantCulture: under a "," decimal separator locale the plain
    // double.Parse reads "0.01" as 1, and the stepper collapses to the same
    // increment as "1".
    static readonly string[] STEPS = new string[] { "0.01", "0.1", "1", "10" };

    /// <summary>
    /// The curve handed in by the command; every Refresh reads it again and it is never changed
    /// here.
    /// </summary>
    readonly Curve _source;
    /// <summary>
    /// Shared between Refresh, which replaces its points and curve, and the viewport, which draws
    /// them.
    /// </summary>
    readonly Preview _preview = new Preview();

    /// <summary>
    /// The 0.01 minimum keeps the distance above zero, so the length / distance division in
    /// PolylineToCrvCommand.Divided always has a positive divisor.
    /// </summary>
    readonly NumericStepper _distance = new NumericStepper() { MinValue = 0.01, Width = 80 };
    readonly DropDown _step = new DropDown() { Width = 70 };
    readonly Label _count = new Label();
    readonly CheckBox _showPoints = new CheckBox();

    /// <summary>
    /// One colour for both the preview curve and its point markers.
    /// </summary>
    static readonly System.Drawing.Color INK = System.Drawing.Color.Cyan;

    ///<summary>The distance: the skip distance, equally the divide distance
    /// for a curve that is not a polyline.</summary>
    public double Distance => _distance.Value;
    /// <summary>
    /// Checked is a nullable bool, so an indeterminate checkbox counts as false here.
    /// </summary>
    public bool ShowPoints => _showPoints.Checked == true;

    public PolylineToCrvDialog(Curve source, double f_distance, int n_digits,
      bool b_showPoints)
    {
      L.RegSTR("Show points", new (string, string)[] {
        ("en-US", "Show points"),
        ("ko-KR", "점 표시"),
        ("ja-JP", "点を表示"),
        ("zh-CN", "显示点"),
        ("zh-TW", "顯示點"),
        ("fr-FR", "Afficher les points"),
        ("de-DE", "Punkte anzeigen"),
        ("it-IT", "Mostra punti"),
        ("es-ES", "Mostrar puntos"),
        ("cs-CZ", "Zobrazit body"),
        ("pl-PL", "Pokaż punkty"),
        ("pt-PT", "Mostrar pontos"),
        ("pt-BR", "Mostrar pontos"),
        ("ru-RU", "Показать точки") });

      L.RegSTR("Title", new (string, string)[] {
        ("en-US", "Polyline to curve"),
        ("ko-KR", "폴리라인 커브 변환"),
        ("ja-JP", "ポリラインをカーブに変換"),
        ("zh-CN", "多段线转曲线"),
        ("zh-TW", "多重線轉曲線"),
        ("fr-FR", "Polyligne en courbe"),
        ("de-DE", "Polylinie in Kurve"),
        ("it-IT", "Da polilinea a curva"),
        ("es-ES", "Polilínea a curva"),
        ("cs-CZ", "Polyčára na křivku"),
        ("pl-PL", "Polilinia na krzywą"),
        ("pt-PT", "Polilinha para curva"),
        ("pt-BR", "Polilinha para curva"),
        ("ru-RU", "Полилиния в кривую") });

      L.RegSTR("Skip vertex distance", new (string, string)[] {
        ("en-US", "Skip vertex distance:"),
        ("ko-KR", "무시할 버텍스 간격:"),
        ("ja-JP", "スキップする頂点間隔:"),
        ("zh-CN", "忽略的顶点间距:"),
        ("zh-TW", "忽略的頂點間距:"),
        ("fr-FR", "Distance de sommets à ignorer :"),
        ("de-DE", "Zu überspringender Scheitelabstand:"),
        ("it-IT", "Distanza vertici da saltare:"),
        ("es-ES", "Distancia de vértices a omitir:"),
        ("cs-CZ", "Vzdálenost vynechaných vrcholů:"),
        ("pl-PL", "Odległość pomijanych wierzchołków:"),
        ("pt-PT", "Distância de vértices a ignorar:"),
        ("pt-BR", "Distância de vértices a ignorar:"),
        ("ru-RU", "Пропускаемое расстояние между вершинами:") });

      L.RegSTR("Increment", new (string, string)[] {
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
        ("ru-RU", "Шаг") });

      L.RegSTR("{0} points", new (string, string)[] {
        ("en-US", "{0} points kept"),
        ("ko-KR", "남는 점 {0}개"),
        ("ja-JP", "残る点: {0}"),
        ("zh-CN", "保留 {0} 个点"),
        ("zh-TW", "保留 {0} 個點"),
        ("fr-FR", "{0} points conservés"),
        ("de-DE", "{0} Punkte bleiben"),
        ("it-IT", "{0} punti mantenuti"),
        ("es-ES", "{0} puntos conservados"),
        ("cs-CZ", "Zachováno bodů: {0}"),
        ("pl-PL", "Zachowane punkty: {0}"),
        ("pt-PT", "{0} pontos mantidos"),
        ("pt-BR", "{0} pontos mantidos"),
        ("ru-RU", "Остаётся точек: {0}") });

      Title = L.STR("Title");

      _source = source;

      // At least two decimals, so the 0.01 minimum and the 0.01 step stay visible; with 3
      // tolerance digits the stepper shows 3 decimals, with 0 digits it still shows 2.
      _distance.DecimalPlaces = Math.Max(2, n_digits);
      // A stored setting below the minimum is raised to it, e.g. a saved 0 opens as 0.01.
      _distance.Value = Math.Max(_distance.MinValue, f_distance);

      foreach (string s_step in STEPS)
        _step.Items.Add(s_step);
      // Index 2 of STEPS is "1".
      _step.SelectedIndex = 2;   // 1 to start with
      _step.SelectedIndexChanged += (_, __) => { Pace(); };
      // Called once directly so the stepper has an increment before the user touches the dropdown.
      Pace();

      // Subscribed only after the initial value is assigned, so that assignment does not run
      // Refresh; the explicit Refresh at the end of the constructor does the first pass.
      _distance.ValueChanged += (_, __) => Refresh();

      _showPoints.Checked = b_showPoints;
      _showPoints.Text = L.STR("Show points");
      // Toggling the checkbox only changes what the conduit draws; the kept points are not
      // recomputed.
      _showPoints.CheckedChanged += (_, __) =>
      {
        _preview.ShowPoints = ShowPoints;
        RhinoDoc.ActiveDoc?.Views.Redraw();
      };
      // Set directly because assigning Checked above happened before the handler was attached.
      _preview.ShowPoints = b_showPoints;

      Build(new TableLayout
      {
        Spacing = new Size(5, 8),
        Rows =
        {
          new TableRow(new TableLayout
          {
            Spacing = new Size(5, 5),
            Rows =
            {
              new TableRow(
                new Label() { Text = L.STR("Skip vertex distance"), VerticalAlignment = VerticalAlignment.Center },
                _distance,
                new Label() { Text = L.STR("Increment"), VerticalAlignment = VerticalAlignment.Center },
                _step),
            }
          }),
          new TableRow(new TableLayout
          {
            Spacing = new Size(15, 5),
            Rows =
            {
              new TableRow(_showPoints, _count, null),
            }
          }),
        }
      });

      // Enabled before the first Refresh, so its redraw already shows the preview.
      _preview.Enabled = true;
      Refresh();
    }

    void Pace()
    {
      // Math.Max guards a SelectedIndex of -1 (nothing selected) by falling back to the first
      // entry, "0.01".
      _distance.Increment = double.Parse(
        STEPS[Math.Max(0, _step.SelectedIndex)],
        CultureInfo.InvariantCulture);
    }

    void Refresh()
    {
      // Kept can return null, for example when dividing a non-polyline curve fails.
      List<Point3d> kept = PolylineToCrvCommand.Kept(_source, _distance.Value);

      // Cleared first so a null result leaves no stale curve or points and the count drops to 0.
      _preview.At.Clear();
      _preview.Result = null;

      if (kept != null)
      {
        _preview.At.AddRange(kept);
        // Smooth returns null for fewer than two points; both conduit overrides skip a null
        // Result.
        _preview.Result = PolylineToCrvCommand.Smooth(kept);
      }

      // The count is taken from the preview list, so it always matches the points drawn.
      _count.Text = L.STR("{0} points", _preview.At.Count);

      RhinoDoc doc = RhinoDoc.ActiveDoc;
      if (doc != null) doc.Views.Redraw();
    }

    /// <summary>
    /// Returns true whatever the controls hold; the distance needs no further check because the
    /// stepper already clamps it.
    /// </summary>
    protected override bool Accepted() => true;

    protected override void OnClosed(EventArgs e)
    {
      // Disabled before the redraw, so that redraw removes the preview from the viewports.
      _preview.Enabled = false;

      RhinoDoc doc = RhinoDoc.ActiveDoc;
      if (doc != null) doc.Views.Redraw();

      base.OnClosed(e);
    }

    ///<summary>Draws the result and the kept points over the viewport, so
    /// what the distance keeps is visible while dialog is still open.</summary>
    private class Preview : DisplayConduit
    {
      /// <summary>
      /// Kept points from the last Refresh, drawn as X markers when ShowPoints is set.
      /// </summary>
      public readonly List<Point3d> At = new List<Point3d>();
      public Curve Result;
      public bool ShowPoints = true;

      protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
      {
        base.CalculateBoundingBox(e);
        // Widening the box to the preview curve keeps the curve inside the view's clipping bounds.
        if (Result != null) e.IncludeBoundingBox(Result.GetBoundingBox(false));
      }

      protected override void DrawOverlay(DrawEventArgs e)
      {
        if (Result != null)
          e.Display.DrawCurve(Result, INK, 2);

        if (ShowPoints && At.Count > 0)
          e.Display.DrawPoints(At, PointStyle.X, 5, INK);
      }
    }
  }
}
