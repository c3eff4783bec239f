using System;
using System.Drawing.Imaging;
using System.IO;
using Rhino;
using Rhino.Display;

namespace galvaVex.Physics.UI;

/// <summary>
/// What a sequence export got done.
/// </summary>
public class SequenceResult {
  public int Saved;
  /// <summary>Captures are unavailable on this platform.</summary>
  public bool NotSupportedHere;
}

/// <summary>
/// Exports the simulation as a numbered image sequence: the animator is moved
/// to each frame's instant and the view is captured there.
/// </summary>
public static class SequenceExporter {
  /// <summary>
  /// The most frames a sequence holds. The count is capped rather than
  /// refused, so a high frame rate still gets a sequence.
  /// </summary>
  public const int MAX_FRAMES = 3000;

  public static SequenceResult Save(RhinoDoc p_doc, RhinoView p_view,
      TippingAnimator p_animator, SequenceOptions p_options,
      Action<int, int> p_onProgress = null, Func<bool> p_shouldStop = null) {
    var v_result = new SequenceResult();
    // Missing input, no folder or no tracks yields a result with nothing saved rather than an
    // exception.
    if (p_doc == null || p_view == null || p_animator == null || p_options == null) return v_result;
    if (string.IsNullOrWhiteSpace(p_options.Folder)) return v_result;
    if (p_animator.TrackCount == 0) return v_result;

    Directory.CreateDirectory(p_options.Folder);

    // A frame rate of zero or less falls back to 30.
    double d_fps = p_options.Fps > 0 ? p_options.Fps : 30;
    double d_step = 1.0 / d_fps;
    int i_count = (int)Math.Ceiling(p_animator.Duration * d_fps) + 1;
    // A high rate is capped at MAX_FRAMES, so the sequence then ends before the animation does.
    if (i_count > MAX_FRAMES) i_count = MAX_FRAMES;

    var v_capture = new ViewCapture {
      Width = p_options.Width > 0 ? p_options.Width : p_view.ActiveViewport.Size.Width,
      Height = p_options.Height > 0 ? p_options.Height : p_view.ActiveViewport.Size.Height,
      ScaleScreenItems = false,
      TransparentBackground = p_options.Png && p_options.Transparent,
    };
    // The transparent background leaves the grid and the world axes out.
    if (v_capture.TransparentBackground) {
      v_capture.DrawGrid = false;
      v_capture.DrawAxes = false;
      v_capture.DrawGridAxes = false;
    }

    ImageFormat v_format;
    // Image format access can throw on platforms without System.Drawing support; this is reported
    // instead of failing.
    try { v_format = p_options.Png ? ImageFormat.Png : ImageFormat.Jpeg; }
    catch (PlatformNotSupportedException) { v_result.NotSupportedHere = true; return v_result; }
    catch (TypeInitializationException) { v_result.NotSupportedHere = true; return v_result; }

    for (int i = 0; i < i_count; i++) {
      // Progress is reported before the stop check, so the caller sees the frame index about to be
      // made.
      if (p_onProgress != null) p_onProgress(i, i_count);
      if (p_shouldStop != null && p_shouldStop()) break;

      bool b_moved = p_animator.SeekTo(i * d_step);
      // The redraw is needed so the capture shows the animator's new pose.
      p_doc.Views.Redraw();

      try {
        using (var v_image = v_capture.CaptureToBitmap(p_view)) {
          // A null capture ends the sequence; frames already written stay.
          if (v_image == null) break;
          string s_file = Path.Combine(p_options.Folder,
            p_options.Prefix + i.ToString("D4") + p_options.Extension);
          v_image.Save(s_file, v_format);
          v_result.Saved++;
        }
      }
      catch (PlatformNotSupportedException) { v_result.NotSupportedHere = true; break; }

      // The animator could not reach this instant: the sequence ends here.
      if (!b_moved) break;
    }

    return v_result;
  }
}
