using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using ZensaVan.Localization;
using ZensaVan.Utilities;

namespace galvaVex.CurveCommands
{
  /// <summary>
  /// Converts a curve into a NURBS curve that keeps its task points while
  /// discarding points that sit closer together than the entered distance.
  /// A polyline keeps its own vertices as task points; any other curve is
  /// divided into points the entered distance apart instead.
  /// The command asks for a single curve, then a dialog: preview, distance,
  /// and point display.
  /// </summary>
  public class PolylineToCrvCommand : Command
  {
    #region members

    readonly Localizer L = Localizer.Create();

    const string SECTION = "polylinetocrv";
    const string KEY_DIST = "dist";
    const string KEY_SHOW_POINTS = "showpoints";

    private void RegisterLocalization()
    {
      L.RegSTR("Select polyline", new (string, string)[] {
        ("en-US", "Select polyline"),
        ("ko-KR", "폴리라인을 선택하세요."),
        ("ja-JP", "ポリラインを選択"),
        ("zh-CN", "选择多段线"),
        ("zh-TW", "選取多重線"),
        ("fr-FR", "Sélectionnez la polyligne"),
        ("de-DE", "Polylinie wählen"),
        ("it-IT", "Selezionare la polilinea"),
        ("es-ES", "Seleccione la polilínea"),
        ("cs-CZ", "Vyberte polyčáru"),
        ("pl-PL", "Wybierz polilinię"),
        ("pt-PT", "Selecione a polilinha"),
        ("pt-BR", "Selecione a polilinha"),
        ("ru-RU", "Выберите полилинию") });

      L.RegSTR("Skip vertex distance", new (string, string)[] {
        ("en-US", "Skip vertex distance"),
        ("ko-KR", "무시할 버텍스 간격"),
        ("ja-JP", "スキップする頂点間隔"),
        ("zh-CN", "忽略的顶点间距"),
        ("zh-TW", "忽略的頂點間距"),
        ("fr-FR", "Distance de sommets à ignorer"),
        ("de-DE", "Zu überspringender Scheitelabstand"),
        ("it-IT", "Distanza vertici da saltare"),
        ("es-ES", "Distancia de vértices a omitir"),
        ("cs-CZ", "Vzdálenost vynechaných vrcholů"),
        ("pl-PL", "Odległość pomijanych wierzchołków"),
        ("pt-PT", "Distância de vértices a ignorar"),
        ("pt-BR", "Distância de vértices a ignorar"),
        ("ru-RU", "Пропускаемое расстояние между вершинами") });
    }

    #endregion


    public PolylineToCrvCommand()
    {
      // Rhino only ever creates one instance of each command class.
      Instance = this;
      RegisterLocalization();
    }

    ///<summary>The only instance of this command.</summary>
    public static PolylineToCrvCommand Instance
    {
      get; private set;
    }

    ///<returns>The command name as it appears on the Rhino command line.</returns>
    public override string EnglishName => "PolylineToCrv";

    private static string IniPath =>
      Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!LicenseValidator.ValidateOrPromptUser())
        return Result.Cancel;

      ObjRef obj_ref;
      Result rc = RhinoGet.GetOneObject(L.STR("Select polyline"),
        false, ObjectType.Curve, out obj_ref);
      if (rc != Result.Success || obj_ref == null)
        return rc;

      Curve curve = obj_ref.Curve();
      if (curve == null)
        return Result.Failure;

      // Clear the selection while the dialog is open.
      doc.Objects.UnselectAll();

      string s_ini = IniPath;
      // Each setting falls back to its default when nothing is stored under the key yet.
      double f_distance = UTL.GetSetting(s_ini, SECTION, KEY_DIST, 5d);
      int n_digits = ToleranceDigits.Of(doc);
      bool b_showPoints = UTL.GetSetting(s_ini, SECTION, KEY_SHOW_POINTS, true);

      PolylineToCrvDialog dialog =
        new PolylineToCrvDialog(curve, f_distance, n_digits, b_showPoints);
      bool b_ok = dialog.Ask(doc);

      // The checkbox is remembered even on cancel; the distance only on OK.
      UTL.SaveSetting(s_ini, SECTION, KEY_SHOW_POINTS, dialog.ShowPoints);
      if (!b_ok) return Result.Cancel;

      f_distance = dialog.Distance;
      // Written in invariant culture so the stored text reads back the same under any decimal
      // separator.
      UTL.SaveSetting(s_ini, SECTION, KEY_DIST,
        f_distance.ToString(CultureInfo.InvariantCulture));

      List<Point3d> kept = Kept(curve, f_distance);
      // One point cannot define a curve, so the command ends without adding anything.
      if (kept == null || kept.Count < 2)
        return Result.Nothing;

      // The same Kept and Smooth calls feed the dialog preview, so the added curve matches what
      // was shown.
      Curve new_crv = Smooth(kept);
      if (new_crv == null)
        return Result.Failure;

      Guid new_id = doc.Objects.AddCurve(new_crv);
      if (new_id == Guid.Empty)
        return Result.Failure;

      // The original curve is left as it is.
      doc.Objects.Select(new_id, true);
      doc.Views.Redraw();
      return Result.Success;
    }

    ///<summary>The points a curve keeps when
    /// <paramref name="f_distance"/> is used as the skip distance:
    /// its own vertices when it is a polyline, otherwise points divided
    /// the entered distance apart.</summary>
    internal static List<Point3d> Kept(Curve curve, double f_distance)
    {
      // A polyline with a single vertex falls through to division.
      if (curve.TryGetPolyline(out Polyline polyline) && polyline.Count > 1)
        return Thinned(polyline, f_distance);

      return Divided(curve, f_distance);
    }

    ///<summary>The smooth result: a NURBS curve through the points.</summary>
    internal static Curve Smooth(List<Point3d> v_points)
    {
      if (v_points == null || v_points.Count < 2) return null;
      // Chord knots space parameters by the distance between points, so unevenly spaced kept
      // points still give an even curve.
      return Curve.CreateInterpolatedCurve(v_points, 3, CurveKnotStyle.Chord);
    }

    ///<summary>The vertices of <paramref name="polyline"/>, always keeping
    /// the first and the last, and otherwise dropping any vertex that is
    /// closer to the previously kept point than <paramref name="f_distance"/>.</summary>
    private static List<Point3d> Thinned(Polyline polyline, double f_distance)
    {
      List<Point3d> kept = new List<Point3d>();
      Point3d last = polyline[0];
      kept.Add(last);

      for (int n_i = 1; n_i < polyline.Count; n_i++)
      {
        // Distances are measured from the last kept point, not the previous vertex, so a run of
        // short steps is dropped until their total reaches the distance.
        if (last.DistanceTo(polyline[n_i]) < f_distance)
          continue;

        last = polyline[n_i];
        kept.Add(last);
      }

      // Rhino closes a polyline by repeating its start vertex as its end,
      // so a closed outline ends exactly where it begins.
      Point3d end = polyline[polyline.Count - 1];
      // Adds the end when the loop dropped it; when the end was already kept, the check stops it
      // being added twice.
      if (!(end - last).IsTiny())
        kept.Add(end);

      return kept;
    }

    private static List<Point3d> Divided(Curve curve, double f_distance)
    {
      // At least three points, so the result is always a smooth curve.
      int n_count = Math.Max(2, (int)(curve.GetLength() / f_distance));
      // With the ends included, DivideByCount returns n_count + 1 parameters on an open curve.
      double[] ts = curve.DivideByCount(n_count, true);
      if (ts == null)
        return null;

      List<Point3d> kept = new List<Point3d>(ts.Length + 1);
      foreach (double t in ts)
        kept.Add(curve.PointAt(t));

      // DivideByCount does not repeat the start at the end of a closed curve.
      if (curve.IsClosed && kept.Count > 0)
        kept.Add(kept[0]);

      return kept;
    }
  }
}
