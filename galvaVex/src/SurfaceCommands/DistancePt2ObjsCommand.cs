/*
 * Measures from one picked base point to the closest point of each picked surface or face, then
 * shows each distance as a grouped line and text dot, an aligned dimension, or a line on the
 * command line. RunCommand loads the output type, decimal places and Object/Plane choice from
 * galvaVex.ini. It gathers faces through a GetObject loop whose options are rebuilt on every pass,
 * then saves those choices back. Report then walks the picks: AsBrep and Nearest find each closest
 * point, and Dot, Dimension or RhinoApp.WriteLine records it. A display conduit marks the base
 * point only while faces are being picked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using UTL = ZensaVan.Utilities.UTL;

namespace galvaVex.SurfaceCommands
{
  /// <summary>
  /// A point and face (or other Brep) objects are picked and the distance between them measured; the result is drawn or printed according to the type (Dot, AlignedDim, PromptDistance).
  /// The distance is measured at the closest point of the face.
  /// </summary>
  public class DistancePt2ObjsCommand : Command
  {
    /// <summary>
    /// Ini section under which the type, ndigit and toplane settings are read and written.
    /// </summary>
    const string SECTION = "distancd_pt2obj"; // 거리측정 키

    /// <summary>
    /// Order matters: Report switches on the index, so 0 is Dot, 1 is AlignedDim and anything else
    /// is printed. The setting is stored by name and mapped back through IndexOf.
    /// </summary>
    private static readonly string[] TYPES = new string[] { "Dot", "AlignedDim", "PromptDistance" };

    /// <summary>
    /// Registers per-culture text under the key that later L.STR calls use. "Distance {0} {1}"
    /// takes the running report number and then the distance.
    /// </summary>
    void RegisterLocalization()
    {
      L.RegSTR("Pick a point", new (string, string)[] {
        ("en-US", "Pick a point distance from"),
        ("ko-KR", "거리를 확인할 점 입력하세요"),
        ("ja-JP", "距離を測る点を指定"),
        ("zh-CN", "指定测量距离的点"),
        ("zh-TW", "指定測量距離的點"),
        ("fr-FR", "Indiquez le point dont mesurer la distance"),
        ("de-DE", "Punkt für den Abstand wählen"),
        ("it-IT", "Indicare il punto da cui misurare la distanza"),
        ("es-ES", "Indique el punto desde el que medir la distancia"),
        ("cs-CZ", "Zadejte bod, od kterého se měří vzdálenost"),
        ("pl-PL", "Wskaż punkt, od którego mierzyć odległość"),
        ("pt-PT", "Indique o ponto a partir do qual medir a distância"),
        ("pt-BR", "Indique o ponto a partir do qual medir a distância"),
        ("ru-RU", "Укажите точку, от которой измерять расстояние"),
      });

      L.RegSTR("Select faces", new (string, string)[] {
        ("en-US", "Select faces to check distance"),
        ("ko-KR", "거리를 확인할 페이스들을 선택하세요"),
        ("ja-JP", "距離を確認する面を選択"),
        ("zh-CN", "选取要检查距离的面"),
        ("zh-TW", "選取要檢查距離的面"),
        ("fr-FR", "Sélectionnez les faces dont vérifier la distance"),
        ("de-DE", "Flächen zur Abstandsprüfung wählen"),
        ("it-IT", "Selezionare le facce di cui verificare la distanza"),
        ("es-ES", "Seleccione las caras para comprobar la distancia"),
        ("cs-CZ", "Vyberte stěny pro kontrolu vzdálenosti"),
        ("pl-PL", "Wybierz ściany do sprawdzenia odległości"),
        ("pt-PT", "Selecione as faces para verificar a distância"),
        ("pt-BR", "Selecione as faces para verificar a distância"),
        ("ru-RU", "Выберите грани для проверки расстояния"),
      });

      L.RegSTR("Distance {0}", new (string, string)[] {
        ("en-US", "Distance = {0}"),
        ("ko-KR", "거리 = {0}"),
        ("ja-JP", "距離 = {0}"),
        ("zh-CN", "距离 = {0}"),
        ("zh-TW", "距離 = {0}"),
        ("fr-FR", "Distance = {0}"),
        ("de-DE", "Abstand = {0}"),
        ("it-IT", "Distanza = {0}"),
        ("es-ES", "Distancia = {0}"),
        ("cs-CZ", "Vzdálenost = {0}"),
        ("pl-PL", "Odległość = {0}"),
        ("pt-PT", "Distância = {0}"),
        ("pt-BR", "Distância = {0}"),
        ("ru-RU", "Расстояние = {0}"),
      });

      L.RegSTR("Distance {0} {1}", new (string, string)[] {
        ("en-US", "Distance{0} = {1}"),
        ("ko-KR", "거리{0} = {1}"),
        ("ja-JP", "距離{0} = {1}"),
        ("zh-CN", "距离{0} = {1}"),
        ("zh-TW", "距離{0} = {1}"),
        ("fr-FR", "Distance{0} = {1}"),
        ("de-DE", "Abstand{0} = {1}"),
        ("it-IT", "Distanza{0} = {1}"),
        ("es-ES", "Distancia{0} = {1}"),
        ("cs-CZ", "Vzdálenost{0} = {1}"),
        ("pl-PL", "Odległość{0} = {1}"),
        ("pt-PT", "Distância{0} = {1}"),
        ("pt-BR", "Distância{0} = {1}"),
        ("ru-RU", "Расстояние{0} = {1}"),
      });
    }
    /// <summary>
    /// Field initializers run before the constructor body, so L already exists when the constructor
    /// calls RegisterLocalization.
    /// </summary>
    private readonly Localizer L = Localizer.Create();

    public DistancePt2ObjsCommand()
    {
      // Report is static and reaches the localizer through Instance.L, so the command must be
      // constructed before Report runs.
      Instance = this;
      RegisterLocalization();
    }

    public static DistancePt2ObjsCommand Instance { get; private set; }

    public override string EnglishName => "DistancePt2Objs";
    static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (!LicenseValidator.ValidateOrPromptUser())
        return Result.Cancel;

      // Pick a point
      var rc = RhinoGet.GetPoint(L.STR("Pick a point"), false, out Point3d basePt);
      if (rc != Result.Success)
        return rc;

      var iniPath = IniPath;
      // A saved name that is not in TYPES falls back to index 0, the Dot type.
      int n_Type = IndexOf(TYPES, UTL.GetSetting(iniPath, SECTION, "type", TYPES[0]));
      // A negative saved digit count is clamped to 0, matching the lower limit given to the
      // nDigits option below.
      int n_nDigits = Math.Max(0, UTL.GetSetting(iniPath, SECTION, "ndigit", 2));
      // True corresponds to the "Plane" side of the DistanceTo toggle, which makes Nearest measure
      // to the plane of a single planar face.
      bool b_TopLane = UTL.GetSetting(iniPath, SECTION, "toplane", true);

      var styles = Styles(doc);
      var names = new string[styles.Count];
      for (int i = 0; i < styles.Count; i++)
        names[i] = Tidy(styles[i].Name);

      // The current style is matched by its tidied name. When there is no match, -1 is clamped to
      // 0 and the first listed style becomes the default.
      int n_current = Math.Max(0, Array.IndexOf(names, Tidy(doc.DimStyles.Current.Name))); // 현재 스타일을 기본으로

      var getOpt_nDigits = new OptionInteger(n_nDigits, true, 0);
      var getOpt_toPlane = new OptionToggle(b_TopLane, "Object", "Plane");

      // Choose the input geometry
      var picked = new List<ObjRef>();
      // Enabled only for the face-picking loop; the finally block turns it off even when the loop
      // returns early.
      var anchor = new AnchorConduit(basePt) { Enabled = true };  // the point being measured from
      try
      {
        // Select faces
        var getObj = new GetObject();
        getObj.SetCommandPrompt(L.STR("Select faces"));
        getObj.GeometryFilter = ObjectType.Surface; // Any surface
        getObj.SubObjectSelect = true;
        getObj.ProxyBrepFromSubD = true;

        // Each option click ends GetMultiple, so the loop rebuilds the options and asks again
        // until objects are picked or the get fails.
        while (true)
        {
          // Options are cleared and re-added so a change of Type shows nDigits only for Dot and
          // Style only for AlignedDim.
          getObj.ClearCommandOptions();

          int n_Type_idx = getObj.AddOptionList("Type", TYPES, n_Type);
          // Stays -1 when no Style option was added this pass, so the style branch below is
          // skipped.
          int n_styles_idx = -1;

          getObj.AddOptionToggle("DistanceTo", ref getOpt_toPlane);

          if(n_Type == 0)  // Dot
          {
            getObj.AddOptionInteger("nDigits", ref getOpt_nDigits);
          }
          else if(n_Type == 1)  // AlignedDim
          {
            n_styles_idx = getObj.AddOptionList("Style", names, n_current);
          }

          // At least one object is required; a maximum of 0 leaves the count unbounded.
          var res = getObj.GetMultiple(1, 0);

          if (res == GetResult.Object)
          {
            for (int i = 0; i < getObj.ObjectCount; i++)
              picked.Add(getObj.Object(i));
            break;
          }

          // Cancel and any other result leave the command without saving settings.
          if (res != GetResult.Option)
            return getObj.CommandResult();

          if (getObj.OptionIndex() == n_Type_idx)
          {
            n_Type = getObj.Option().CurrentListOptionIndex;
          }
          else if(0 < n_styles_idx)
          {
            if (getObj.OptionIndex() == n_styles_idx)
              n_current = getObj.Option().CurrentListOptionIndex;
          }
        }
      }
      finally
      {
        anchor.Enabled = false;
        doc.Views.Redraw();
      }

      // The option objects were updated by reference during the gets, so their final values are
      // read back here.
      n_nDigits = getOpt_nDigits.CurrentValue;
      b_TopLane = getOpt_toPlane.CurrentValue;

      UTL.SaveSetting(iniPath, SECTION, "type", TYPES[n_Type]);
      UTL.SaveSetting(iniPath, SECTION, "ndigit", n_nDigits);
      UTL.SaveSetting(iniPath, SECTION, "toplane", b_TopLane);

      if (picked.Count == 0)
        return Result.Nothing;

      // Guards the index before use and falls back to the document's current style.
      var style = n_current >= 0 && n_current < styles.Count ? styles[n_current] : doc.DimStyles.Current;

      doc.Objects.UnselectAll();
      // Redraw stays off while Report adds its objects, then one redraw shows them all.
      doc.Views.RedrawEnabled = false;
      Report(doc, picked, basePt, n_Type, n_nDigits, b_TopLane, style);
      doc.Views.RedrawEnabled = true;
      doc.Views.Redraw();
      return Result.Success;
    }

    private static void Report(RhinoDoc doc, List<ObjRef> v_picked,
                              Point3d from, int n_type, int n_digits, bool b_toPlane,
                              DimensionStyle style)
    {
      var L = Instance.L;
      double TOL = doc.ModelAbsoluteTolerance;  // Distances below this are treated as zero

      // The working plane anchors the dimension's text plane and frame.
      var cplane = doc.Views.ActiveView is { } view ? view.ActiveViewport.ConstructionPlane() : Plane.WorldXY;

      int i_report = 1;  // 1-based index shown in the report (skips anything unmeasurable)
      foreach (var objRef in v_picked)
      {
        if (!Nearest(objRef, from, b_toPlane, TOL, out var at))
          continue;  // SubD, Mesh, etc. can't be measured here

        var distance = from.DistanceTo(at);
        if (distance <= TOL)
          continue;  // Nothing between with zero distance

        switch (n_type)
        {
          case 0:
            Dot(doc, from, at, distance, n_digits);
            break;

          case 1:
            Dimension(doc, cplane, from, at, style);
            break;

          default:
            // The choice depends on how many objects were picked, not on how many could be
            // measured. A single pick prints "Distance = 3.5"; several print "Distance1 = 3.5",
            // "Distance2 = …".
            RhinoApp.WriteLine(v_picked.Count == 1
              ? L.STR("Distance {0}", distance)
              : L.STR("Distance {0} {1}", i_report, distance));
            i_report++;
            break;
        }
      }
    }

    // Closest point on the object, or on its plane
    // (when it is a single planar face and toPlane is set)
    private static bool Nearest(ObjRef objRef, Point3d from,
                                bool b_toPlane, double tol, out Point3d at)
    {
      at = Point3d.Unset;

      var brep = AsBrep(objRef);
      if (brep is null)
        return false;

      // The closest point on an infinite plane can lie outside the face. For example, with a unit
      // face on XY and the base point at (10,0,5), the plane gives (10,0,0) and a distance of 5,
      // while the Brep would give its nearest edge point.
      if (b_toPlane &&
          brep.Faces.Count == 1 &&
          brep.Faces[0].TryGetPlane(out var plane, tol))
      {
        at = plane.ClosestPoint(from);
        return at.IsValid;
      }

      at = brep.ClosestPoint(from);
      return at.IsValid;
    }

    // Brep for measuring against.  A picked face becomes a proxy Brep.
    private static Brep AsBrep(ObjRef objRef)
    {
      // A picked sub-face becomes its own one-face Brep, so the single-face plane test in Nearest
      // applies to it.
      if (objRef.Face() is { } face)
        return face.DuplicateFace(true);

      // A whole multi-face Brep skips the plane test and is measured with Brep.ClosestPoint.
      if (objRef.Brep() is { } brep)
        return brep;

      return objRef.Surface() is { } surface
        ? Brep.CreateFromSurface(surface)
        : null;
    }

    // Dot + line with the distance floating between them
    private static void Dot(RhinoDoc doc, Point3d from, Point3d to,
                            double f_distance, int n_digits)
    {
      // The digits are capped at 15, the largest count Math.Round accepts. For example, 3.14159
      // with 2 digits gives "3.14", formatted in the current culture.
      var text = Math.Round(f_distance, Math.Min(n_digits, 15)).ToString();

      // The line and the dot share a new group so they move together; an add that failed returns
      // Guid.Empty and is left out.
      int i = doc.Groups.Add();
      var guids = new[]
      {
        doc.Objects.AddLine(from, to),
        doc.Objects.AddTextDot(text, (from + to) / 2.0),
      };

      foreach (var guid in guids)
      {
        if (guid == Guid.Empty) continue;
        doc.Groups.AddToGroup(i, guid);
        doc.Objects.Select(guid);
      }
    }

    // A linear dimension between the origin and the measured point.
    // The text plane is laid along the segment so its label runs down the length.
    private static void Dimension(RhinoDoc doc, Plane cplane,
                                  Point3d from, Point3d to,
                                  DimensionStyle style)
    {
      var along = to - from;
      if (!along.IsValid || along.IsTiny())
        return;

      var up = along;
      // The vector is rotated a quarter turn about the construction-plane normal. If the segment
      // runs along that normal, up stays parallel to it, the plane below comes out invalid, and
      // nothing is drawn.
      up.Rotate(Math.PI / 2.0, cplane.ZAxis);    // normal to the segment, still in plane

      // The plane's origin is the base point, its x axis points toward the measured point, and its
      // y axis follows up.
      var plane = new Plane(from, to, from + up); // x = segment
      if (!plane.IsValid)
        return;

      var dim = LinearDimension.Create(
                AnnotationType.Aligned,
                style,
                plane,
                plane.XAxis,                   // extension direction
                from,
                to,
                (from + to) / 2.0,             // dimension line position
                0.0);                          // dimlineextension

      if (dim is null)
        return;

      var guid = doc.Objects.AddLinearDimension(dim);
      if (guid != Guid.Empty)
        doc.Objects.Select(guid);
    }

    // Every non-deleted style, always returning at least the current one
    private static List<DimensionStyle> Styles(RhinoDoc doc)
    {
      var v_list = new List<DimensionStyle>();
      foreach (var style in doc.DimStyles)
        if (!(style is null || style.IsDeleted))
          v_list.Add(style);

      // Keeps the list non-empty, so the Style option and the n_current index always have at least
      // one entry.
      if (v_list.Count == 0)
        v_list.Add(doc.DimStyles.Current);

      return v_list;
    }

    // OptionList strings are lists -> no spaces
    private static string Tidy(string s_name) =>
        !string.IsNullOrEmpty(s_name) ? s_name.Replace(" ", "_") : "Default";

    // First match, otherwise the first entry
    private static int IndexOf(string[] v_names, string s_name)
    {
       var i_index = Array.IndexOf(v_names, s_name);
       return i_index >= 0 ? i_index : 0;
    }

    // Flags the measured point while the command prompt is open
    private sealed class AnchorConduit : Rhino.Display.DisplayConduit
    {
      private readonly Point3d _at;
      public AnchorConduit(Point3d at) => _at = at;

      /// <summary>
      /// Drawn in the overlay so the marker shows over shaded geometry, at size 5 in the feedback
      /// color.
      /// </summary>
      protected override void DrawOverlay(Rhino.Display.DrawEventArgs e) =>
          e.Display.DrawPoint(_at, Rhino.Display.PointStyle.ControlPoint, 5, Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor);
    }
  }
}
