using System;
using System.IO;
using System.Drawing;
using System.Globalization;
using ZensaVan.Localization;
using UTL = ZensaVan.Utilities.UTL;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using galvaVex.Utilities;

namespace galvaVex.SurfaceCommands
{
  /// <summary>
  /// Extends a surface on all four sides by a distance, or trims it back for a negative one.
  /// The distance can be typed or picked along the line across the picked edge.
  /// The extension has the option to be smooth.
  /// </summary>
  public class ExtendSrf4SidesCommand : Command
  {
    /// <summary>
    /// Shared ini file section; changing it loses the saved distance and smooth setting.
    /// </summary>
    const string SECTION = "extendsrf4sides"; // Srf연장 키
    const string KEY_DISTANCE = "distance";
    const string KEY_SMOOTH = "smooth";

    // Parameter distance within which a point counts as lying on an edge
    const double ON_EDGE = 1e-07;

    void RegisterLocalization()
    {
      L.RegSTR("Select a surface", new (string, string)[] {
        ("en-US", "Select a surface to extend."),
        ("ko-KR", "연장할 서피스를 선택하세요."),
        ("ja-JP", "延長するサーフェスを選択。"),
        ("zh-CN", "选取要延伸的曲面。"),
        ("zh-TW", "選取要延伸的曲面。"),
        ("fr-FR", "Sélectionnez la surface à étendre."),
        ("de-DE", "Zu verlängernde Fläche wählen."),
        ("it-IT", "Selezionare la superficie da estendere."),
        ("es-ES", "Seleccione la superficie que extender."),
        ("cs-CZ", "Vyberte plochu k prodloužení."),
        ("pl-PL", "Wybierz powierzchnię do wydłużenia."),
        ("pt-PT", "Selecione a superfície a estender."),
        ("pt-BR", "Selecione a superfície a estender."),
        ("ru-RU", "Выберите поверхность для продления."),
      });

      L.RegSTR("Extension point", new (string, string)[] {
        ("en-US", "Extension point"),
        ("ko-KR", "서피스 연장점"),
        ("ja-JP", "延長点"),
        ("zh-CN", "延伸点"),
        ("zh-TW", "延伸點"),
        ("fr-FR", "Point d'extension"),
        ("de-DE", "Verlängerungspunkt"),
        ("it-IT", "Punto di estensione"),
        ("es-ES", "Punto de extensión"),
        ("cs-CZ", "Bod prodloužení"),
        ("pl-PL", "Punkt wydłużenia"),
        ("pt-PT", "Ponto de extensão"),
        ("pt-BR", "Ponto de extensão"),
        ("ru-RU", "Точка продления"),
      });

      L.RegSTR("Length error", new (string, string)[] {
        ("en-US", "Cannot shrink that far."),
        ("ko-KR", "그만큼 줄일 수 없습니다."),
        ("ja-JP", "それ以上縮められません。"),
        ("zh-CN", "无法缩减到那么小。"),
        ("zh-TW", "無法縮減到那麼小。"),
        ("fr-FR", "Impossible de réduire autant."),
        ("de-DE", "So weit kann nicht verkleinert werden."),
        ("it-IT", "Impossibile ridurre fino a quel punto."),
        ("es-ES", "No se puede reducir tanto."),
        ("cs-CZ", "Tolik zkrátit nelze."),
        ("pl-PL", "Nie można skrócić aż tak bardzo."),
        ("pt-PT", "Não é possível reduzir tanto."),
        ("pt-BR", "Não é possível reduzir tanto."),
        ("ru-RU", "Нельзя сократить настолько."),
      });
    }
    private readonly Localizer L = Localizer.Create();

    public static ExtendSrf4SidesCommand Instance { get; private set; }

    public ExtendSrf4SidesCommand()
    {
      Instance = this;

      RegisterLocalization();
    }

    public override string EnglishName => "ExtendSrf4Sides";
    static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!LicenseValidator.ValidateOrPromptUser())
        return Result.Cancel;

      // What to grow
      var getObj = new GetObject();
      getObj.SetCommandPrompt(L.STR("Select a surface"));
      getObj.GeometryFilter = ObjectType.Surface;
      // Preselected objects are ignored, so the selection point that fixes the edge always comes
      // from a real click.
      getObj.EnablePreSelect(false, true);        // no pre-selected
      getObj.Get();
      if (getObj.CommandResult() != Result.Success)
        return getObj.CommandResult();

      var objRef = getObj.Object(0);
      var surface = objRef.Surface();
      var rhinoObj = objRef.Object();
      if (surface is null || rhinoObj is null)
        return Result.Failure;

      // The click decides which edge the reach is measured across.
      var picked = objRef.SelectionPoint();
      if (!NearestEdgePoint(surface, picked, doc.ModelAbsoluteTolerance, out var edgePt))
        return Result.Failure;  // couldn't read the edge of the surface

      if (!OutwardAt(surface, edgePt, out var along))
        return Result.Failure;  // couldn't follow the surface there

      var iniPath = IniPath;
      double f_reach = UTL.GetSetting(iniPath, SECTION, KEY_DISTANCE, 1.0);
      bool b_smooth = UTL.GetSetting(iniPath, SECTION, KEY_SMOOTH, true);

      var getPt = new ReachGetter(edgePt, along, surface, rhinoObj.Attributes.DrawColor(doc));
      getPt.SetCommandPrompt(L.STR("Extension point"));
      getPt.SetBasePoint(edgePt, false);
      getPt.AcceptNumber(true, true);
      // The last saved reach becomes the value offered on Enter.
      getPt.SetDefaultNumber(f_reach);

      var getOpt = new OptionToggle(b_smooth, "No", "Yes");
      getPt.AddOptionToggle("Smooth", ref getOpt);

      while (true)
      {
        var res = getPt.Get();

        if (res == GetResult.Number)
        {
          f_reach = getPt.Number();
          break;
        }

        if (res == GetResult.Point)
        {
          // Distance signed from the click, so that placing the point
          // inside the surface shortens it, the same as typing a negative
          var reach = getPt.Snap(getPt.Point());
          // Example: clicking 3 units from the edge on a point that projects inside the surface
          // gives -3, a trim by 3 on every side.
          f_reach = reach.DistanceTo(edgePt) * (Outside(surface, reach) ? 1 : -1);
          break;
        }

        if (res != GetResult.Option)
          return Result.Cancel;
      }

      // A reach of almost nothing changes nothing, so nothing is saved and the surface is left
      // untouched.
      if (Math.Abs(f_reach) <= RhinoMath.ZeroTolerance)
        return Result.Nothing;

      b_smooth = getOpt.CurrentValue;

      // Remember both for next time
      UTL.SaveSetting(iniPath, SECTION, KEY_DISTANCE, f_reach.ToString(CultureInfo.InvariantCulture));
      UTL.SaveSetting(iniPath, SECTION, KEY_SMOOTH, b_smooth);

      var resized = Resize(surface, f_reach, b_smooth);
      if (resized is null)
      {
        RhinoApp.WriteLine(L.STR("Length error"));
        return Result.Failure;
      }

      // Replaces the geometry in place, keeping the object's attributes and id.
      doc.Objects.Replace(objRef, resized);
      doc.Views.Redraw();
      return Result.Success;
    }

    // Extend all four sides, or trim each of them back by the reach.
    private static Surface Resize(Surface surface, double f_reach, bool b_smooth)
    {
      if (f_reach > 0)
      {
        // North -> East -> South -> West
        var surf = surface;
        // Each extension works on the result of the previous one, so the later sides also reach
        // across the growth added before them.
        foreach (var iso in new[] { IsoStatus.North, IsoStatus.East, IsoStatus.South, IsoStatus.West })
        {
          surf = surf.Extend(iso, f_reach, b_smooth);
          if (surf is null) return null;
        }
        return surf;
      }

      double setback = Math.Abs(f_reach);

      // desired length = actual length - 2 * reach
      // Narrow the domain by that setback at each end, then clip the surface back
      var e0 = surface.IsoCurve(0, surface.Domain(1).Mid);   // its length defines u
      var e1 = surface.IsoCurve(1, surface.Domain(0).Mid);   // its length defines v
      if (e0 is null || e1 is null) return null;

      // Example: on a mid curve of length 10 with a setback of 3, the kept span runs from length 3
      // to length 7; a setback of 5 or more fails.
      if (!Inset(e0, setback, out var u0, out var u1)) return null;
      if (!Inset(e1, setback, out var v0, out var v1)) return null;

      return surface.Trim(new Interval(u0, u1), new Interval(v0, v1));
    }

    // The domain that drops setback along curve's own length at each end.
    // Works in curve length, so it lands a true distance where the domain width alone would not.
    private static bool Inset(Curve curve, double setback, out double from, out double to)
    {
      from = to = 0;

      // Dividing from either end gives the first division point measured from that end, in the
      // curve's own parameter.
      var t_start = curve.DivideByLength(setback, false, false);
      var t_end = curve.DivideByLength(setback, false, true);
      if (t_start is null || t_start.Length == 0) return false;
      if (t_end is null || t_end.Length == 0) return false;

      from = t_start[0];                 // nearest the start of the curve
      to = t_end[t_end.Length - 1];      // nearest the end of the curve
      // Fails when the two insets meet or cross, meaning the setback is at least half the length.
      return from < to;
    }

    // The point on the surface's naked edges nearest to a clicked point.
    private static bool NearestEdgePoint(Surface surface, Point3d clicked, double tol, out Point3d at)
    {
      at = Point3d.Unset;

      var brep = surface.ToBrep();
      if (brep is null) return false;

      // The naked edges of a single surface form its outer boundary.
      var edges = brep.DuplicateNakedEdgeCurves(true, false);   // the outer loop only
      if (edges is null || edges.Length == 0) return false;

      // Join the edge pieces, falling back to the pieces themselves if that fails.
      var joined = Curve.JoinCurves(edges, tol * 2.1);
      if (joined is null || joined.Length == 0) joined = edges;

      var best = double.MaxValue;
      foreach (var c in joined)
      {
        if (!c.ClosestPoint(clicked, out var t)) continue;
        var p = c.PointAt(t);
        var d = p.DistanceTo(clicked);
        if (d >= best) continue;

        best = d;
        at = p;
      }

      return at.IsValid;
    }

    // The direction across the edge at a point known to lie on surface's boundary.
    private static bool OutwardAt(Surface surface, Point3d at, out Vector3d along)
    {
      along = Vector3d.Unset;

      if (!surface.ClosestPoint(at, out var u, out var v))
        return false;

      if (!surface.FrameAt(u, v, out var frame))
        return false;

      // The parameter decides which edge is being held:
      // on a u edge the direction follows u, on a v edge it follows v.
      var uu = surface.Domain(0);
      var vv = surface.Domain(1);

      // At a corner both tests pass, and v wins because it is tested second.
      if (Math.Abs(u - uu.Min) < ON_EDGE || Math.Abs(u - uu.Max) < ON_EDGE) along = frame.XAxis;
      if (Math.Abs(v - vv.Min) < ON_EDGE || Math.Abs(v - vv.Max) < ON_EDGE) along = frame.YAxis;

      // Fails when the point is on neither edge, since along is still Unset then.
      return along.IsValid && along.Unitize();
    }

    // Whether a point is on or just outside the surface rather than just inside it
    private static bool Outside(Surface surface, Point3d at)
    {
      if (!surface.ClosestPoint(at, out var u, out var v))
        return true;

      var uu = surface.Domain(0);
      var vv = surface.Domain(1);

      return Math.Abs(u - uu.Min) < ON_EDGE || Math.Abs(u - uu.Max) < ON_EDGE ||
             Math.Abs(v - vv.Min) < ON_EDGE || Math.Abs(v - vv.Max) < ON_EDGE;
    }

    // Picks a point on the line across the edge, drawing the line and the surface while dragging.
    private sealed class ReachGetter : GetPoint
    {
      private readonly Point3d _from;
      private readonly Vector3d _along;
      private readonly Surface _surface;
      private readonly Color _color;

      public ReachGetter(Point3d from, Vector3d along, Surface surface, Color color)
      {
        _from = from;
        _along = along;
        _surface = surface;
        _color = color;
      }

      // The nearest point on the line, so the cursor cannot stray off it
      public Point3d Snap(Point3d at) => new Line(_from, _from + _along).ClosestPoint(at, false);

      protected override void OnDynamicDraw(GetPointDrawEventArgs e)
      {
        base.OnDynamicDraw(e);

        var at = Snap(e.CurrentPoint);
        var feedback = Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor;

        e.Display.DrawLine(_from, at, feedback, 1);
        e.Display.DrawPoint(_from, feedback);
        e.Display.DrawPoint(at, feedback);
        e.Display.DrawSurface(_surface, _color, 1);
      }
    }
  }
}
