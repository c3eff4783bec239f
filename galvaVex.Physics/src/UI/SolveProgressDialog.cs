/*
 * A non-modal progress window for a solve. The caller shows it with ShowOver, feeds it Report
 * calls, polls Cancelled, and ends it with Finish. The Stop button, Escape and the window's close
 * button only set Cancelled, and any close before Finish is vetoed. The window therefore stays
 * until the caller ends the solve.
 */
using Eto.Drawing;
using Eto.Forms;

namespace galvaVex.Physics.UI;

/// <summary>
/// The progress window for a solve, with a stop button.
/// </summary>
public class SolveProgressDialog : Form {
  private const int WIDTH = 340;
  private const int HINT_HEIGHT = 54;
  private const int BAR_HEIGHT = 22;
  private const int LINE_HEIGHT = 20;
  private const int BUTTON_HEIGHT = 28;
  private const int SPACING = 8;
  private const int PAD = 16;

  private readonly ProgressBar _bar;
  private readonly Label _line;
  private readonly Button _stop;
  /// <summary>
  /// Set by Finish so that the Closing handler lets the window close.
  /// </summary>
  private bool _finishing;

  public bool Cancelled { get; private set; }

  public SolveProgressDialog(Window p_owner) {
    Title = GL.STR("Solving title");
    Resizable = false;
    Maximizable = false;
    Minimizable = false;
    ShowInTaskbar = false;
    Padding = new Padding(PAD);
    Owner = p_owner;

    _line = new Label { Text = GL.STR("Solving bodies", 0, 0), Height = LINE_HEIGHT };
    _bar = new ProgressBar { MinValue = 0, MaxValue = 100, Width = WIDTH, Height = BAR_HEIGHT };

    var v_hint = new Label {
      Text = GL.STR("Solving hint"), Wrap = WrapMode.Word, Width = WIDTH, Height = HINT_HEIGHT,
    };

    _stop = new Button { Text = GL.STR("Button stop"), Height = BUTTON_HEIGHT };
    _stop.Click += (s, e) => Cancel();

    Content = new StackLayout {
      Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch, Spacing = SPACING,
      Items = {
        _line,
        _bar,
        v_hint,
        new StackLayoutItem(new StackLayout {
          Orientation = Orientation.Horizontal,
          Items = { null, _stop },
        }, false),
      },
    };
    // Fixed size of 340 + 2 × 16 = 372 wide and 180 high.
    ClientSize = new Size(WIDTH + PAD * 2, 180);

    KeyDown += (s, e) => {
      if (e.Key != Keys.Escape) return;
      Cancel();
      e.Handled = true;
    };

    // Any close not started by Finish becomes a stop request instead.
    Closing += (s, e) => {
      if (_finishing) return;
      Cancel();
      e.Cancel = true;
    };
  }

  /// <summary>
  /// The percent is clamped to 0–100, so 130 shows 100 and −5 shows 0.
  /// </summary>
  public void Report(int n_bodies, int n_percent) {
    if (n_percent < 0) n_percent = 0;
    if (n_percent > 100) n_percent = 100;
    _bar.Value = n_percent;
    _line.Text = GL.STR("Solving bodies", n_bodies, n_percent);
  }

  /// <summary>
  /// Shows the dialog centred over the given window.
  /// </summary>
  public void ShowOver(Window p_owner) {
    Show();
    if (p_owner == null) return;
    var v_loc = p_owner.Location;
    // Centres on the owner. For example, an owner at x 100 and 1000 wide with a dialog 400 wide
    // gives 100 + 300 = 400.
    Location = new Point(
      v_loc.X + (p_owner.Width - Width) / 2,
      v_loc.Y + (p_owner.Height - Height) / 2);
  }

  public void Finish() {
    _finishing = true;
    Close();
  }

  /// <summary>
  /// Only a request, which the solve must notice through Cancelled. Disabling Stop keeps it from
  /// being pressed again.
  /// </summary>
  private void Cancel() {
    Cancelled = true;
    _stop.Enabled = false;
    _line.Text = GL.STR("Solving stopping");
  }
}
