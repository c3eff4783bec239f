/*
 * Builds a floating Eto form that holds a match command's continuity, averaging, isocurve, refine
 * and curvature-comb options while that command keeps running. Control handlers raise Changed when
 * a matching option moves, Redraw when only the comb display changes, and ResetHandles from its
 * button. The owner can then recompute or repaint live and read the state back through Level,
 * Keep, ShowCurvature and Choice. Answer stays null until OK, Cancel, the G or H key, or a user
 * close sets it, each through Reply. Finish closes without touching Answer.
 */
#pragma warning disable SA1600
using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.UI;
using Rhino.UI.Controls;
using ZensaVan.Localization;

namespace galvaVex.CurveCommands
{
  /// <summary>
  /// Non-modal panel for MatchCurve / MatchSurface. It lives while the edge
  /// handles are drawn, so the user can pick handles in the viewport and set
  /// every option without committing. OK answers true; Cancel and closing via
  /// the X answer false.
  /// </summary>
  sealed class MatchDialog : Form
  {
    /// <summary>
    /// Localizer behind every L.STR lookup; the keys it is asked for are the ones Register adds.
    /// </summary>
    readonly Localizer L = Localizer.Create();

    /// <summary>
    /// Column 1 of the continuity grid, one radio per level (Position, Tangency, Curvature, G3);
    /// the checked index is Level.
    /// </summary>
    readonly RadioButton[] _match = new RadioButton[4];
    /// <summary>
    /// Column 2 of the grid: index 0 is Free and indices 1 to 4 sit on the same rows as the four
    /// levels of column 1, which is why Keep subtracts one.
    /// </summary>
    readonly RadioButton[] _other = new RadioButton[5];
    readonly CheckBox _average;
    /// <summary>
    /// Isocurve-direction radios, shown only for surfaces; the checked index becomes
    /// Choice.IsoMode.
    /// </summary>
    readonly RadioButton[] _iso = new RadioButton[4];

    /// <summary>
    /// The three steppers below are enabled only while this box is checked; see EnableRefine.
    /// </summary>
    readonly CheckBox _refine;
    readonly NumericStepper _refineDistance;
    readonly NumericStepper _refineAngle;
    readonly NumericStepper _refineCurvature;

    /// <summary>
    /// Gates the scale, density and color controls and raises Redraw rather than Changed.
    /// </summary>
    readonly CheckBox _curvature;
    readonly NumericStepper _scale;
    readonly ColorPicker _hair;
    readonly NumericStepper _density;

    readonly Button _ok;
    readonly Button _cancel;
    /// <summary>
    /// Set only by Finish, so OnClosing can tell a close started by the caller from one started by
    /// the user.
    /// </summary>
    bool _finishing;

    /// <summary>
    /// Raised when an option that affects the match result changes; subscribers read Choice, Level
    /// or Keep for the new state.
    /// </summary>
    public event EventHandler Changed;
    /// <summary>
    /// Raised when only the curvature comb display changes, so the owner can repaint without
    /// redoing the match.
    /// </summary>
    public event EventHandler Redraw;
    /// <summary>
    /// Raised directly by the Reset handles button; the dialog keeps no handle state of its own.
    /// </summary>
    public event EventHandler ResetHandles;

    /// <summary>OK (true) or Cancel (false) once the dialog has answered.</summary>
    public bool? Answer { get; private set; }

    /// <summary>
    /// Index of the checked radio in column 1, 0 to 3; FindIndex would give -1 only if no button
    /// were checked, and the constructor always checks one.
    /// </summary>
    public int Level
    {
      get { return Array.FindIndex(_match, r => r.Checked); }
    }

    /// <summary>
    /// Free gives -1, Position 0, Tangency 1, Curvature 2, G3 3. Example: with Tangency checked in
    /// column 2, FindIndex returns 2 and Keep is 1.
    /// </summary>
    public int Keep
    {
      get { return Array.FindIndex(_other, r => r.Checked) - 1; }
    }

    public bool ShowCurvature
    {
      get { return _curvature.Checked == true; }
    }

    /// <summary>
    /// Write-only; it changes whether the average box can be clicked and leaves its Checked value
    /// as it was.
    /// </summary>
    public bool CanAverage
    {
      set { _average.Enabled = value; }
    }

    /// <summary>
    /// Built fresh on each read. IsoMode is raised to at least 0, so a group with nothing checked
    /// reads as Automatic; refine values are read even while their steppers are disabled, or hidden
    /// for curves.
    /// </summary>
    public MatchChoice Choice
    {
      get
      {
        return new MatchChoice
        {
          Level = Level,
          Keep = Keep,
          Average = _average.Checked == true,
          IsoMode = Math.Max(0, Array.FindIndex(_iso, r => r.Checked)),
          Refine = _refine.Checked == true,
          RefineDistance = _refineDistance.Value,
          RefineAngle = _refineAngle.Value,
          RefineCurvature = _refineCurvature.Value
        };
      }
    }

    /// <param name="b_surface">true for surfaces, false for curves.</param>
    /// <param name="choice">The values chosen so far.</param>
    /// <param name="b_curvature">Whether the curvature comb starts on.</param>
    public MatchDialog(bool b_surface, MatchChoice choice, bool b_curvature)
    {
      // Copied out before the controls exist; both are clamped below when the radios are checked.
      int level = choice.Level;
      int keep = choice.Keep;

      // Register once, then reach for every display string via the L.STR(...) finder.
      this.Register();

      // The geometry kind picks the title key; the same flag later picks the note and average-box
      // texts.
      Title = L.STR(b_surface ? "Title surface" : "Title curve");
      Resizable = false;
      Maximizable = false;
      Minimizable = false;
      ShowInTaskbar = false;
      // Owned by Rhino's main window so the non-modal form stays with that window instead of
      // standing alone in the taskbar.
      Owner = RhinoEtoApp.MainWindow;

      // Only three level names go through the localizer; G3 is shown as is in every language.
      string[] levelNames = { L.STR("Position"), L.STR("Tangency"), L.STR("Curvature"), "G3" };
      for (int index = 0; index < 4; index++)
      {
        // The first button passes no controller and starts a group; the rest pass _match[0] to
        // join it, so only one level in column 1 can be checked at a time.
        _match[index] = new RadioButton(index == 0 ? null : _match[0]);
      }

      // Column 2 forms its own group, independent of column 1.
      for (int index = 0; index < 5; index++)
      {
        _other[index] = new RadioButton(index == 0 ? null : _other[0]);
      }

      // Out-of-range input is clamped rather than rejected: level 5 checks G3 (index 3), level -2
      // checks Position.
      _match[Math.Max(0, Math.Min(3, level))].Checked = true;
      // keep is shifted by one past Free: keep -1 checks Free, keep 0 checks Position in column 2,
      // and keep 9 is clamped to index 4 (G3).
      _other[Math.Max(0, Math.Min(4, keep + 1))].Checked = true;
      // Switching radios fires CheckedChanged on both the old and the new button; the Checked test
      // lets only the new one through, so each switch raises Changed once.
      foreach (RadioButton radio in _match)
      {
        radio.CheckedChanged += (sender, e) =>
        {
          if (((RadioButton)sender).Checked)
          {
            OnChanged();
          }
        };
      }
      foreach (RadioButton radio in _other)
      {
        radio.CheckedChanged += (sender, e) =>
        {
          if (((RadioButton)sender).Checked)
          {
            OnChanged();
          }
        };
      }

      // A label column, two radio columns headed 1 and 2 (explained by the note below), and a
      // scaling empty cell that soaks up spare width so the radio columns stay packed to the left.
      TableLayout continuity = new TableLayout { Spacing = new Size(6, 4) };
      continuity.Rows.Add(new TableRow(
        new TableCell(new Label { Text = L.STR("Continuity") }),
        Column(new Label { Text = "1" }),
        Column(new Label { Text = "2" }),
        new TableCell(null, true)));
      // The Free row has no radio in column 1, so the matched side always keeps some continuity
      // level; its column 2 radio is _other[0].
      continuity.Rows.Add(new TableRow(
        new TableCell(new Label { Text = L.STR("Free") }),
        Column(null),
        Column(_other[0]),
        new TableCell(null, true)));
      // Pairs _match[index] with _other[index + 1], keeping each level on one row in both columns.
      for (int index = 0; index < 4; index++)
      {
        continuity.Rows.Add(new TableRow(
          new TableCell(new Label { Text = levelNames[index] }),
          Column(_match[index]),
          Column(_other[index + 1]),
          new TableCell(null, true)));
      }

      // Grey note telling which side each numbered column refers to, worded for ends or for edges.
      Label note = new Label
      {
        Text = L.STR(b_surface ? "Edges note" : "Ends note"),
        TextColor = SystemColors.DisabledText
      };

      _average = new CheckBox
      {
        Text = L.STR(b_surface ? "Average surfaces" : "Average curves"),
        Checked = choice.Average
      };
      // Any change to the box is reported, whether or not the owner has enabled it through
      // CanAverage.
      _average.CheckedChanged += (sender, e) => OnChanged();

      string[] isoNames =
      {
        L.STR("Iso automatic"),
        L.STR("Iso preserve"),
        L.STR("Iso match target"),
        L.STR("Iso perpendicular")
      };
      TableLayout isoLayout = new TableLayout { Spacing = new Size(4, 4), Padding = new Padding(10, 0, 0, 0) };
      for (int index = 0; index < 4; index++)
      {
        // Grouped and wired the same way as the continuity radios; each sits on its own row,
        // indented 10 px under the Isocurve direction label.
        _iso[index] = new RadioButton(index == 0 ? null : _iso[0]) { Text = isoNames[index] };
        _iso[index].CheckedChanged += (sender, e) =>
         {
           if (((RadioButton)sender).Checked)
           {
             OnChanged();
           }
         };
        isoLayout.Rows.Add(new TableRow(new TableCell(_iso[index])));
      }
      // Checking a button here runs the handler above, but nothing can subscribe to Changed before
      // the constructor returns. IsoMode 7, for example, is clamped to 3, the perpendicular
      // option.
      _iso[Math.Max(0, Math.Min(3, choice.IsoMode))].Checked = true;

      _refine = new CheckBox { Text = L.STR("Refine match"), Checked = choice.Refine };

      // The three refine steppers are labelled Distance, Tangency (°) and Curvature (%) in the
      // refine grid, with ranges 1e-6 to 1e6, 0.001 to 45 and 0.001 to 100.
      _refineDistance = new NumericStepper
      {
        MinValue = 1e-6,
        MaxValue = 1e6,
        DecimalPlaces = 4,
        Increment = 0.001,
        Width = 80,
        Value = choice.RefineDistance
      };
      _refineAngle = new NumericStepper
      {
        MinValue = 0.001,
        MaxValue = 45.0,
        DecimalPlaces = 3,
        Increment = 0.1,
        Width = 80,
        Value = choice.RefineAngle
      };
      _refineCurvature = new NumericStepper
      {
        MinValue = 0.001,
        MaxValue = 100.0,
        DecimalPlaces = 3,
        Increment = 0.01,
        Width = 80,
        Value = choice.RefineCurvature
      };

      // Updates the steppers' enabled state before reporting, so a subscriber reacting to Changed
      // sees the controls already in step.
      _refine.CheckedChanged += (sender, e) =>
      {
        EnableRefine();
        OnChanged();
      };
      _refineDistance.ValueChanged += (sender, e) => OnChanged();
      _refineAngle.ValueChanged += (sender, e) => OnChanged();
      _refineCurvature.ValueChanged += (sender, e) => OnChanged();
      // Sets the steppers' starting enabled state, because _refine.Checked was assigned before its
      // handler existed.
      this.EnableRefine();

      TableLayout refineLayout = new TableLayout
      {
        Spacing = new Size(6, 4),
        Padding = new Padding(20, 0, 0, 0),
        Rows =
        {
          new TableRow(
            new TableCell(new Label { Text = L.STR("Refine distance"), VerticalAlignment = VerticalAlignment.Center }),
            _refineDistance,
            new TableCell(null, true)),
          new TableRow(
            new TableCell(new Label { Text = L.STR("Refine tangency"), VerticalAlignment = VerticalAlignment.Center }),
            _refineAngle,
            new TableCell(null, true)),
          new TableRow(
            new TableCell(new Label { Text = L.STR("Refine curvature"), VerticalAlignment = VerticalAlignment.Center }),
            _refineCurvature,
            new TableCell(null, true))
        }
      };

      // Surface-only block; for curves it is hidden, but its controls still exist and Choice still
      // returns their starting values.
      TableLayout surfaceLayout = new TableLayout
      {
        Spacing = new Size(5, 6),
        Visible = b_surface,
        Rows =
        {
          new TableRow(
            new TableCell(new Label { Text = L.STR("Isocurve direction") })),
          isoLayout,
          _refine,
          refineLayout
        }
      };

      // The toggle starts from the b_curvature argument, while the comb settings below start from
      // Rhino's curvature graph settings rather than from the choice.
      _curvature = new CheckBox { Text = L.STR("Show curvature"), Checked = b_curvature };

      // Scale and density read the application-wide curvature graph settings, so they open with
      // whatever was last stored there.
      _scale = new NumericStepper
      {
        MinValue = 1,
        MaxValue = 100000,
        DecimalPlaces = 0,
        Increment = 1,
        Width = 70,
        Value = CurvatureGraphSettings.HairScale
      };
      _density = new NumericStepper
      {
        MinValue = 1,
        MaxValue = 100,
        DecimalPlaces = 0,
        Increment = 1,
        Width = 70,
        Value = CurvatureGraphSettings.HairDensity
      };

      // Enables or disables the comb controls, then asks for a repaint; no Changed, since only the
      // display is affected.
      _curvature.CheckedChanged += (sender, e) =>
      {
        Enable();
        OnRedraw();
      };
      // Each edit is written straight to the application-wide settings, so it stays whether the
      // dialog ends with OK or Cancel. The int cast truncates, which leaves the whole numbers this
      // stepper produces unchanged.
      _scale.ValueChanged += (sender, e) =>
      {
        CurvatureGraphSettings.HairScale = (int)_scale.Value;
        OnRedraw();
      };
      _density.ValueChanged += (sender, e) =>
      {
        CurvatureGraphSettings.HairDensity = (int)_density.Value;
        OnRedraw();
      };

      // Copied channel by channel between System.Drawing and Eto colors; Eto's FromArgb takes red,
      // green, blue, then alpha.
      System.Drawing.Color hairColor = CurvatureGraphSettings.CurveHairColor;
      _hair = new ColorPicker
      {
        Value = Color.FromArgb(hairColor.R, hairColor.G, hairColor.B, hairColor.A)
      };
      _hair.ValueChanged += (sender, e) =>
      {
        Color val = _hair.Value;
        // System.Drawing's FromArgb takes alpha first, then red, green, blue; Ab, Rb, Gb and Bb
        // give each channel as a byte from 0 to 255.
        CurvatureGraphSettings.CurveHairColor = System.Drawing.Color.FromArgb(val.Ab, val.Rb, val.Gb, val.Bb);
        OnRedraw();
      };

      // Applies the starting comb state to the scale, density and color controls.
      Enable();

      Button reset = new Button { Text = L.STR("Reset handles") };
      // Forwards the click unchanged; resetting the handles is left to the subscriber.
      reset.Click += (sender, e) => ResetHandles?.Invoke(this, EventArgs.Empty);

      _ok = new Button { Text = L.STR("OK") };
      // Reply runs before Answer is assigned, so the first click posts a Return; a later click
      // posts none but still overwrites Answer.
      _ok.Click += (sender, e) => Answer = Reply(true);

      _cancel = new Button { Text = L.STR("Cancel") };
      _cancel.Click += (sender, e) => Answer = Reply(false);

      TableLayout curvatureLayout = new TableLayout
      {
        Spacing = new Size(6, 4),
        Padding = new Padding(20, 0, 0, 0),
        Rows =
        {
          new TableRow(
            new TableCell(new Label { Text = L.STR("Display scale"), VerticalAlignment = VerticalAlignment.Center }),
            _scale,
            new TableCell(null, true)),
          new TableRow(
            new TableCell(new Label { Text = L.STR("Density"), VerticalAlignment = VerticalAlignment.Center }),
            _density,
            new TableCell(null, true)),
          new TableRow(
            new TableCell(new Label { Text = L.STR("Hair color"), VerticalAlignment = VerticalAlignment.Center }),
            _hair,
            new TableCell(null, true))
        }
      };

      // Stacked top to bottom; the ScaleHeight row takes any extra height so the button rows stay
      // at the bottom, and the expanding empty item pushes OK and Cancel to the right.
      Content = new TableLayout
      {
        Padding = new Padding(15, 12, 15, 10),
        Spacing = new Size(5, 6),
        Rows =
        {
          continuity,
          note,
          _average,
          surfaceLayout,
          _curvature,
          curvatureLayout,
          new TableRow { ScaleHeight = true },
          new StackLayout
          {
            Orientation = Orientation.Horizontal,
            Padding = new Padding(0, 4, 0, 0),
            Items = { reset }
          },
          new StackLayout
          {
            Orientation = Orientation.Horizontal,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Spacing = 5,
            Padding = new Padding(0, 6, 0, 0),
            Items =
            {
              new StackLayoutItem(null, expand: true),
              _ok,
              _cancel
            }
          }
        }
      };
    }

    /// <summary>
    /// Wraps a control, or nothing, in a 34-px centered stack so the radios line up under the 1 and
    /// 2 headings, even on the Free row where column 1 is empty.
    /// </summary>
    static TableCell Column(Control control)
    {
      return new TableCell(new StackLayout
      {
        Width = 34,
        HorizontalContentAlignment = HorizontalAlignment.Center,
        Items = { control }
      });
    }

    void EnableRefine()
    {
      // Checked is nullable, so only an explicit true enables the steppers.
      bool enabled = _refine.Checked == true;
      _refineDistance.Enabled = enabled;
      _refineAngle.Enabled = enabled;
      _refineCurvature.Enabled = enabled;
    }

    void Enable()
    {
      // Mirrors ShowCurvature onto the three comb controls.
      _scale.Enabled = ShowCurvature;
      _density.Enabled = ShowCurvature;
      _hair.Enabled = ShowCurvature;
    }

    void OnChanged()
    {
      // Carries no data; subscribers pull the current values from the dialog's properties.
      Changed?.Invoke(this, EventArgs.Empty);
    }

    void OnRedraw()
    {
      Redraw?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Posts an empty line with the return flag to Rhino's command line only while Answer is still
    /// null, then hands b_ok back for the caller to store. Since every path assigns Answer only
    /// after this returns, the first answer of any kind posts exactly one Return.
    /// </summary>
    bool Reply(bool b_ok)
    {
      if (!Answer.HasValue)
      {
        RhinoApp.SendKeystrokes("", true);
      }

      return b_ok;
    }

    /// <summary>Closes without setting an answer; the caller records the result.</summary>
    public void Finish()
    {
      // Must be set before Close, because Close runs OnClosing, which would otherwise record a
      // Cancel answer and post a Return.
      _finishing = true;
      Close();
    }

    protected override void OnLoadComplete(EventArgs e)
    {
      base.OnLoadComplete(e);
      // Places the form where SavePosition left it on its last close.
      this.RestorePosition();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      // Saved on every close path, including Finish.
      this.SavePosition();

      // Any close not started by Finish counts as Cancel if nothing answered yet; a close after OK
      // or Cancel keeps that earlier answer.
      if (!_finishing && !Answer.HasValue)
      {
        Answer = Reply(false);
      }

      base.OnClosing(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // G acts as OK and H as Cancel while the form has focus; both keys are marked handled even
      // after an answer exists, so they never reach the base handling.
      if (e.Key == Keys.H || e.Key == Keys.G)
      {
        e.Handled = true;
        if (!Answer.HasValue)
        {
          // Unlike the buttons, a key sets Answer only if none exists, so a second key press
          // cannot change it.
          Answer = Reply(e.Key == Keys.G);
        }
      }
      else
      {
        // Every other key gets the default form handling.
        base.OnKeyDown(e);
      }
    }

    /// <summary>
    /// Adds each display string, for each listed culture, under the key the constructor passes to
    /// L.STR; it runs on each construction, before the first lookup.
    /// </summary>
    void Register()
    {
      L.RegSTR("Title curve", ("en-US", "Match Curve G3"), ("ko-KR", "커브 G3 일치"), ("ja-JP", "カーブを G3 で一致"), ("zh-CN", "以 G3 匹配曲线"), ("zh-TW", "以 G3 匹配曲線"), ("fr-FR", "Raccorder une courbe en G3"), ("de-DE", "Kurve mit G3 anpassen"), ("it-IT", "Raccorda curva in G3"), ("es-ES", "Igualar curva en G3"), ("cs-CZ", "Přizpůsobit křivku v G3"), ("pl-PL", "Dopasuj krzywą w G3"), ("pt-PT", "Igualar curva em G3"), ("pt-BR", "Igualar curva em G3"), ("ru-RU", "Согласовать кривую по G3"));
      L.RegSTR("Title surface", ("en-US", "Match Surface G3"), ("ko-KR", "서피스 G3 일치"), ("ja-JP", "サーフェスを G3 で一致"), ("zh-CN", "以 G3 匹配曲面"), ("zh-TW", "以 G3 匹配曲面"), ("fr-FR", "Raccorder une surface en G3"), ("de-DE", "Fläche mit G3 anpassen"), ("it-IT", "Raccorda superficie in G3"), ("es-ES", "Igualar superficie en G3"), ("cs-CZ", "Přizpůsobit plochu v G3"), ("pl-PL", "Dopasuj powierzchnię w G3"), ("pt-PT", "Igualar superfície em G3"), ("pt-BR", "Igualar superfície em G3"), ("ru-RU", "Согласовать поверхность по G3"));
      L.RegSTR("Continuity", ("en-US", "Continuity"), ("ko-KR", "연속성"), ("ja-JP", "連続性"), ("zh-CN", "连续性"), ("zh-TW", "連續性"), ("fr-FR", "Continuité"), ("de-DE", "Stetigkeit"), ("it-IT", "Continuità"), ("es-ES", "Continuidad"), ("cs-CZ", "Spojitost"), ("pl-PL", "Ciągłość"), ("pt-PT", "Continuidade"), ("pt-BR", "Continuidade"), ("ru-RU", "Непрерывность"));
      L.RegSTR("Free", ("en-US", "Free"), ("ko-KR", "자유"), ("ja-JP", "自由"), ("zh-CN", "自由"), ("zh-TW", "自由"), ("fr-FR", "Libre"), ("de-DE", "Frei"), ("it-IT", "Libera"), ("es-ES", "Libre"), ("cs-CZ", "Volná"), ("pl-PL", "Swobodna"), ("pt-PT", "Livre"), ("pt-BR", "Livre"), ("ru-RU", "Свободно"));
      L.RegSTR("Position", ("en-US", "Position"), ("ko-KR", "위치"), ("ja-JP", "位置"), ("zh-CN", "位置"), ("zh-TW", "位置"), ("fr-FR", "Position"), ("de-DE", "Position"), ("it-IT", "Posizione"), ("es-ES", "Posición"), ("cs-CZ", "Poloha"), ("pl-PL", "Położenie"), ("pt-PT", "Posição"), ("pt-BR", "Posição"), ("ru-RU", "Положение"));
      L.RegSTR("Tangency", ("en-US", "Tangency"), ("ko-KR", "접선"), ("ja-JP", "接線"), ("zh-CN", "相切"), ("zh-TW", "相切"), ("fr-FR", "Tangence"), ("de-DE", "Tangente"), ("it-IT", "Tangenza"), ("es-ES", "Tangencia"), ("cs-CZ", "Tečnost"), ("pl-PL", "Styczność"), ("pt-PT", "Tangência"), ("pt-BR", "Tangência"), ("ru-RU", "Касательность"));
      L.RegSTR("Curvature", ("en-US", "Curvature"), ("ko-KR", "곡률"), ("ja-JP", "曲率"), ("zh-CN", "曲率"), ("zh-TW", "曲率"), ("fr-FR", "Courbure"), ("de-DE", "Krümmung"), ("it-IT", "Curvatura"), ("es-ES", "Curvatura"), ("cs-CZ", "Křivost"), ("pl-PL", "Krzywizna"), ("pt-PT", "Curvatura"), ("pt-BR", "Curvatura"), ("ru-RU", "Кривизна"));
      L.RegSTR("Ends note", ("en-US", "1: matched end   2: other end"), ("ko-KR", "1: 맞출 끝   2: 반대쪽 끝"), ("ja-JP", "1: 一致させる端   2: 反対側の端"), ("zh-CN", "1: 匹配端   2: 另一端"), ("zh-TW", "1: 匹配端   2: 另一端"), ("fr-FR", "1 : extrémité raccordée   2 : autre extrémité"), ("de-DE", "1: angepasstes Ende   2: anderes Ende"), ("it-IT", "1: estremità raccordata   2: altra estremità"), ("es-ES", "1: extremo igualado   2: otro extremo"), ("cs-CZ", "1: přizpůsobený konec   2: druhý konec"), ("pl-PL", "1: dopasowany koniec   2: drugi koniec"), ("pt-PT", "1: extremidade igualada   2: outra extremidade"), ("pt-BR", "1: extremidade igualada   2: outra extremidade"), ("ru-RU", "1: согласуемый конец   2: другой конец"));
      L.RegSTR("Edges note", ("en-US", "1: matched edge   2: opposite edge"), ("ko-KR", "1: 맞출 가장자리   2: 반대쪽 가장자리"), ("ja-JP", "1: 一致させるエッジ   2: 反対側のエッジ"), ("zh-CN", "1: 匹配边缘   2: 对边"), ("zh-TW", "1: 匹配邊緣   2: 對邊"), ("fr-FR", "1 : arête raccordée   2 : arête opposée"), ("de-DE", "1: angepasste Kante   2: gegenüberliegende Kante"), ("it-IT", "1: bordo raccordato   2: bordo opposto"), ("es-ES", "1: borde igualado   2: borde opuesto"), ("cs-CZ", "1: přizpůsobená hrana   2: protější hrana"), ("pl-PL", "1: dopasowana krawędź   2: przeciwległa krawędź"), ("pt-PT", "1: aresta igualada   2: aresta oposta"), ("pt-BR", "1: aresta igualada   2: aresta oposta"), ("ru-RU", "1: согласуемая кромка   2: противоположная кромка"));
      L.RegSTR("Average curves", ("en-US", "Average curves"), ("ko-KR", "커브 평균"), ("ja-JP", "カーブを平均"), ("zh-CN", "平均曲线"), ("zh-TW", "平均曲線"), ("fr-FR", "Moyenne des courbes"), ("de-DE", "Kurven mitteln"), ("it-IT", "Media curve"), ("es-ES", "Promediar curvas"), ("cs-CZ", "Průměrovat křivky"), ("pl-PL", "Uśrednij krzywe"), ("pt-PT", "Média das curvas"), ("pt-BR", "Média das curvas"), ("ru-RU", "Усреднить кривые"));
      L.RegSTR("Average surfaces", ("en-US", "Average surfaces"), ("ko-KR", "서피스 평균"), ("ja-JP", "サーフェスを平均"), ("zh-CN", "平均曲面"), ("zh-TW", "平均曲面"), ("fr-FR", "Moyenne des surfaces"), ("de-DE", "Flächen mitteln"), ("it-IT", "Media superfici"), ("es-ES", "Promediar superficies"), ("cs-CZ", "Průměrovat plochy"), ("pl-PL", "Uśrednij powierzchnie"), ("pt-PT", "Média das superfícies"), ("pt-BR", "Média das superfícies"), ("ru-RU", "Усреднить поверхности"));
      L.RegSTR("Isocurve direction", ("en-US", "Isocurve direction"), ("ko-KR", "아이소커브 방향"), ("ja-JP", "アイソカーブの方向"), ("zh-CN", "结构线方向"), ("zh-TW", "結構線方向"), ("fr-FR", "Direction des isocourbes"), ("de-DE", "Isokurvenrichtung"), ("it-IT", "Direzione isocurve"), ("es-ES", "Dirección de isocurvas"), ("cs-CZ", "Směr izokřivek"), ("pl-PL", "Kierunek izokrzywych"), ("pt-PT", "Direção das isocurvas"), ("pt-BR", "Direção das isocurvas"), ("ru-RU", "Направление изокривых"));
      L.RegSTR("Iso automatic", ("en-US", "Automatic"), ("ko-KR", "자동"), ("ja-JP", "自動"), ("zh-CN", "自动"), ("zh-TW", "自動"), ("fr-FR", "Automatique"), ("de-DE", "Automatisch"), ("it-IT", "Automatica"), ("es-ES", "Automática"), ("cs-CZ", "Automaticky"), ("pl-PL", "Automatycznie"), ("pt-PT", "Automática"), ("pt-BR", "Automática"), ("ru-RU", "Автоматически"));
      L.RegSTR("Iso preserve", ("en-US", "Preserve isocurve direction"), ("ko-KR", "아이소커브 방향 유지"), ("ja-JP", "アイソカーブの方向を維持"), ("zh-CN", "保持结构线方向"), ("zh-TW", "保持結構線方向"), ("fr-FR", "Conserver la direction des isocourbes"), ("de-DE", "Isokurvenrichtung beibehalten"), ("it-IT", "Mantieni direzione isocurve"), ("es-ES", "Conservar dirección de isocurvas"), ("cs-CZ", "Zachovat směr izokřivek"), ("pl-PL", "Zachowaj kierunek izokrzywych"), ("pt-PT", "Manter direção das isocurvas"), ("pt-BR", "Manter direção das isocurvas"), ("ru-RU", "Сохранить направление изокривых"));
      L.RegSTR("Iso match target", ("en-US", "Match target isocurve direction"), ("ko-KR", "대상 아이소커브 방향에 맞춤"), ("ja-JP", "対象のアイソカーブ方向に合わせる"), ("zh-CN", "匹配目标结构线方向"), ("zh-TW", "匹配目標結構線方向"), ("fr-FR", "Suivre les isocourbes de la cible"), ("de-DE", "An Ziel-Isokurven anpassen"), ("it-IT", "Allinea alle isocurve di destinazione"), ("es-ES", "Igualar isocurvas del destino"), ("cs-CZ", "Přizpůsobit izokřivkám cíle"), ("pl-PL", "Dopasuj do izokrzywych celu"), ("pt-PT", "Igualar isocurvas do destino"), ("pt-BR", "Igualar isocurvas do destino"), ("ru-RU", "По изокривым цели"));
      L.RegSTR("Iso perpendicular", ("en-US", "Make perpendicular to target edge"), ("ko-KR", "대상 모서리에 수직"), ("ja-JP", "対象エッジに垂直"), ("zh-CN", "垂直于目标边缘"), ("zh-TW", "垂直於目標邊緣"), ("fr-FR", "Perpendiculaire à l'arête cible"), ("de-DE", "Senkrecht zur Zielkante"), ("it-IT", "Perpendicolare al bordo di destinazione"), ("es-ES", "Perpendicular al borde de destino"), ("cs-CZ", "Kolmo k cílové hraně"), ("pl-PL", "Prostopadle do krawędzi celu"), ("pt-PT", "Perpendicular à aresta de destino"), ("pt-BR", "Perpendicular à aresta de destino"), ("ru-RU", "Перпендикулярно целевой кромке"));
      L.RegSTR("Refine match", ("en-US", "Refine match"), ("ko-KR", "매칭 리파인"), ("ja-JP", "一致を細分化"), ("zh-CN", "细化匹配"), ("zh-TW", "細化匹配"), ("fr-FR", "Affiner le raccord"), ("de-DE", "Anpassung verfeinern"), ("it-IT", "Affina raccordo"), ("es-ES", "Refinar igualación"), ("cs-CZ", "Zpřesnit přizpůsobení"), ("pl-PL", "Uściślij dopasowanie"), ("pt-PT", "Refinar igualação"), ("pt-BR", "Refinar igualação"), ("ru-RU", "Уточнить согласование"));
      L.RegSTR("Refine distance", ("en-US", "Distance"), ("ko-KR", "거리"), ("ja-JP", "距離"), ("zh-CN", "距离"), ("zh-TW", "距離"), ("fr-FR", "Distance"), ("de-DE", "Abstand"), ("it-IT", "Distanza"), ("es-ES", "Distancia"), ("cs-CZ", "Vzdálenost"), ("pl-PL", "Odległość"), ("pt-PT", "Distância"), ("pt-BR", "Distância"), ("ru-RU", "Расстояние"));
      L.RegSTR("Refine tangency", ("en-US", "Tangency (°)"), ("ko-KR", "접선 (°)"), ("ja-JP", "接線 (°)"), ("zh-CN", "相切 (°)"), ("zh-TW", "相切 (°)"), ("fr-FR", "Tangence (°)"), ("de-DE", "Tangente (°)"), ("it-IT", "Tangenza (°)"), ("es-ES", "Tangencia (°)"), ("cs-CZ", "Tečnost (°)"), ("pl-PL", "Styczność (°)"), ("pt-PT", "Tangência (°)"), ("pt-BR", "Tangência (°)"), ("ru-RU", "Касательность (°)"));
      L.RegSTR("Refine curvature", ("en-US", "Curvature (%)"), ("ko-KR", "곡률 (%)"), ("ja-JP", "曲率 (%)"), ("zh-CN", "曲率 (%)"), ("zh-TW", "曲率 (%)"), ("fr-FR", "Courbure (%)"), ("de-DE", "Krümmung (%)"), ("it-IT", "Curvatura (%)"), ("es-ES", "Curvatura (%)"), ("cs-CZ", "Křivost (%)"), ("pl-PL", "Krzywizna (%)"), ("pt-PT", "Curvatura (%)"), ("pt-BR", "Curvatura (%)"), ("ru-RU", "Кривизна (%)"));
      L.RegSTR("Show curvature", ("en-US", "Show curvature"), ("ko-KR", "곡률 보기"), ("ja-JP", "曲率を表示"), ("zh-CN", "显示曲率"), ("zh-TW", "顯示曲率"), ("fr-FR", "Afficher la courbure"), ("de-DE", "Krümmung anzeigen"), ("it-IT", "Mostra curvatura"), ("es-ES", "Mostrar curvatura"), ("cs-CZ", "Zobrazit křivost"), ("pl-PL", "Pokaż krzywiznę"), ("pt-PT", "Mostrar curvatura"), ("pt-BR", "Mostrar curvatura"), ("ru-RU", "Показать кривизну"));
      L.RegSTR("Display scale", ("en-US", "Display scale"), ("ko-KR", "표시 배율"), ("ja-JP", "表示スケール"), ("zh-CN", "显示比例"), ("zh-TW", "顯示比例"), ("fr-FR", "Échelle d'affichage"), ("de-DE", "Anzeigeskalierung"), ("it-IT", "Scala di visualizzazione"), ("es-ES", "Escala de visualización"), ("cs-CZ", "Měřítko zobrazení"), ("pl-PL", "Skala wyświetlania"), ("pt-PT", "Escala de visualização"), ("pt-BR", "Escala de visualização"), ("ru-RU", "Масштаб отображения"));
      L.RegSTR("Density", ("en-US", "Density"), ("ko-KR", "밀도"), ("ja-JP", "密度"), ("zh-CN", "密度"), ("zh-TW", "密度"), ("fr-FR", "Densité"), ("de-DE", "Dichte"), ("it-IT", "Densità"), ("es-ES", "Densidad"), ("cs-CZ", "Hustota"), ("pl-PL", "Gęstość"), ("pt-PT", "Densidade"), ("pt-BR", "Densidade"), ("ru-RU", "Плотность"));
      L.RegSTR("Hair color", ("en-US", "Hair color"), ("ko-KR", "헤어 색상"), ("ja-JP", "ヘアの色"), ("zh-CN", "梳状线颜色"), ("zh-TW", "梳狀線顏色"), ("fr-FR", "Couleur des peignes"), ("de-DE", "Kammfarbe"), ("it-IT", "Colore del pettine"), ("es-ES", "Color del peine"), ("cs-CZ", "Barva hřebene"), ("pl-PL", "Kolor grzebienia"), ("pt-PT", "Cor do pente"), ("pt-BR", "Cor do pente"), ("ru-RU", "Цвет гребёнки"));
      L.RegSTR("Reset handles", ("en-US", "Reset handles"), ("ko-KR", "핸들 초기화"), ("ja-JP", "ハンドルをリセット"), ("zh-CN", "重置手柄"), ("zh-TW", "重設控點"), ("fr-FR", "Réinitialiser les poignées"), ("de-DE", "Griffe zurücksetzen"), ("it-IT", "Reimposta maniglie"), ("es-ES", "Restablecer tiradores"), ("cs-CZ", "Obnovit úchyty"), ("pl-PL", "Resetuj uchwyty"), ("pt-PT", "Repor pegas"), ("pt-BR", "Repor pegas"), ("ru-RU", "Сбросить ручки"));
      L.RegSTR("OK", ("en-US", "OK"), ("ko-KR", "확인"), ("ja-JP", "OK"), ("zh-CN", "确定"), ("zh-TW", "確定"), ("fr-FR", "OK"), ("de-DE", "OK"), ("it-IT", "OK"), ("es-ES", "Aceptar"), ("cs-CZ", "OK"), ("pl-PL", "OK"), ("pt-PT", "OK"), ("pt-BR", "OK"), ("ru-RU", "ОК"));
      L.RegSTR("Cancel", ("en-US", "Cancel"), ("ko-KR", "취소"), ("ja-JP", "キャンセル"), ("zh-CN", "取消"), ("zh-TW", "取消"), ("fr-FR", "Annuler"), ("de-DE", "Abbrechen"), ("it-IT", "Annulla"), ("es-ES", "Cancelar"), ("cs-CZ", "Zrušit"), ("pl-PL", "Anuluj"), ("pt-PT", "Cancelar"), ("pt-BR", "Cancelar"), ("ru-RU", "Отмена"));
    }
  }
}
#pragma warning restore SA1600
