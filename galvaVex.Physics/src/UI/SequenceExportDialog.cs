/*
 * A modal Eto dialog that edits a SequenceOptions object and returns true on save. The constructor
 * loads the options into the controls. Accept writes them back only after the folder check, so
 * Cancel leaves Options as it was. The frame count preview uses the same rule as SequenceExporter:
 * the duration times the fps, rounded up, plus one, capped at MAX_FRAMES.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

namespace galvaVex.Physics.UI;

/// <summary>
/// The tipping image sequence dialog: where to save, the naming, the frame
/// format (PNG with optional transparency, or JPEG) and the frame rate the
/// sequence is built at, with the resulting frame count.
/// </summary>
public class SequenceExportDialog : Dialog<bool> {
  /// <summary>
  /// A fixed label column width so that the fields in every row line up.
  /// </summary>
  private const int LABEL_WIDTH = 130;

  private readonly TextBox _folder;
  private readonly TextBox _prefix;
  private readonly DropDown _format;
  private readonly CheckBox _transparent;
  private readonly NumericStepper _fps;
  private readonly Label _count;

  /// <summary>
  /// Seconds. Zero stands for an unknown duration, and _estimated picks the wording of the count.
  /// </summary>
  private readonly double _duration;
  private readonly bool _estimated;

  /// <summary>
  /// A null p_options gets defaults. Otherwise the caller's object is edited in place and exposed
  /// through Options. A negative or zero duration is stored as 0.
  /// </summary>
  public SequenceExportDialog(SequenceOptions p_options, double f_duration, bool b_estimated = false) {
    Options = p_options ?? new SequenceOptions();
    _duration = f_duration > 0 ? f_duration : 0;
    _estimated = b_estimated;

    Title = GL.STR("Sequence title");
    Resizable = true;
    Padding = new Padding(12);
    MinimumSize = new Size(520, 0);

    _folder = new TextBox { Text = Options.Folder };
    var v_browse = new Button { Text = GL.STR("Button browse") };
    v_browse.Click += (s, e) => Browse();

    _prefix = new TextBox { Text = Options.Prefix, Width = 140 };

    _format = new DropDown { Width = 140 };
    _format.Items.Add("PNG");
    _format.Items.Add("JPEG");
    // Index 0 is PNG and 1 is JPEG, an order that UpdateEnabled and Accept rely on.
    _format.SelectedIndex = Options.Png ? 0 : 1;
    _format.SelectedIndexChanged += (s, e) => UpdateEnabled();

    _transparent = new CheckBox {
      Text = GL.STR("Sequence transparent"), Checked = Options.Transparent,
      ToolTip = GL.STR("Tip sequence transparent"),
    };

    _fps = new NumericStepper { MinValue = 1, MaxValue = 120, DecimalPlaces = 0, Width = 80 };
    _fps.Value = Options.Fps;
    _count = new Label();
    _fps.ValueChanged += (s, e) => UpdateCount();

    // Run once here so the controls match the loaded options before any change event fires.
    UpdateEnabled();
    UpdateCount();

    var v_export = new Button { Text = GL.STR("Button save") };
    v_export.Click += (s, e) => Accept();
    var v_cancel = new Button { Text = GL.STR("Button cancel") };
    v_cancel.Click += (s, e) => Close(false);
    // Enter saves and Escape cancels.
    DefaultButton = v_export;
    AbortButton = v_cancel;

    Content = new StackLayout {
      Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch, Spacing = 8,
      Items = {
        FieldRow(GL.STR("Sequence folder"), new StackLayoutItem(_folder, true), v_browse),
        FieldRow(GL.STR("Sequence prefix"), _prefix),
        FieldRow(GL.STR("Sequence format"), _format, _transparent),
        FieldRow(GL.STR("Sequence fps"), _fps, _count),
        new StackLayoutItem(new StackLayout {
          Orientation = Orientation.Horizontal, Spacing = 6,
          Items = { new StackLayoutItem(null, true), v_export, v_cancel },
        }),
      },
    };
  }

  public SequenceOptions Options { get; }

  /// <summary>
  /// Puts the fixed-width label first, then the given items left to right.
  /// </summary>
  private static StackLayout FieldRow(string s_label, params StackLayoutItem[] v_items) {
    var v_row = new StackLayout {
      Orientation = Orientation.Horizontal, Spacing = 8,
      VerticalContentAlignment = VerticalAlignment.Center,
      Items = { new Label { Text = s_label, Width = LABEL_WIDTH, VerticalAlignment = VerticalAlignment.Center } },
    };
    foreach (var v_item in v_items) v_row.Items.Add(v_item);
    return v_row;
  }

  /// <summary>
  /// Transparency only exists for PNG. The checkbox keeps its state when disabled, and Accept
  /// ignores it for JPEG.
  /// </summary>
  private void UpdateEnabled() {
    bool v_png = _format.SelectedIndex == 0;
    _transparent.Enabled = v_png;
  }

  /// <summary>
  /// For example, 2.5 s at 30 fps gives Ceiling(75) + 1 = 76 frames, counting the frame at time
  /// zero. 120 s at 120 fps gives 14401, which shows the capped message with 3000.
  /// </summary>
  private void UpdateCount() {
    int i_fps = (int)_fps.Value;
    if (i_fps < 1) i_fps = 1;
    if (_duration <= 0) { _count.Text = GL.STR("Sequence count unknown", SequenceExporter.MAX_FRAMES); return; }
    int i_count = (int)Math.Ceiling(_duration * i_fps) + 1;
    if (i_count > SequenceExporter.MAX_FRAMES)
      _count.Text = GL.STR("Sequence count capped", i_count, SequenceExporter.MAX_FRAMES);
    else
      _count.Text = _estimated
        ? GL.STR("Sequence count estimate", i_count, _duration.ToString("F1"))
        : GL.STR("Sequence count", i_count, _duration.ToString("F1"));
  }

  private void Browse() {
    using var v_dlg = new SelectFolderDialog();
    // Opens at the typed folder, if there is one.
    if (!string.IsNullOrWhiteSpace(_folder.Text)) v_dlg.Directory = _folder.Text;
    if (v_dlg.ShowDialog(this) == DialogResult.Ok) _folder.Text = v_dlg.Directory;
  }

  private void Accept() {
    // A blank folder shows a warning and keeps the dialog open.
    if (string.IsNullOrWhiteSpace(_folder.Text)) {
      MessageBox.Show(this, GL.STR("Sequence needs folder"), MessageBoxType.Warning);
      return;
    }

    Options.Folder = _folder.Text.Trim();
    // A blank prefix falls back to "frame".
    Options.Prefix = string.IsNullOrWhiteSpace(_prefix.Text) ? "frame" : _prefix.Text.Trim();
    Options.Png = _format.SelectedIndex == 0;
    // Checked is a nullable bool, so only a true value counts.
    Options.Transparent = Options.Png && _transparent.Checked == true;
    Options.Fps = (int)_fps.Value;
    Close(true);
  }
}

/// <summary>
/// What the sequence export needs: where to save, how to name, and how the
/// frame images are built.
/// </summary>
public class SequenceOptions {
  public string Folder = "";
  public string Prefix = "frame";
  public bool Png = true;
  public bool Transparent;
  /// <summary>
  /// Zero lets the exporter use the viewport's own size.
  /// </summary>
  public int Width;
  public int Height;
  public int Fps = 30;

  public string Extension => Png ? ".png" : ".jpg";
}
