// Stand-in for RhinoCommon's Rhino.Display.ViewCapture and ViewCaptureSettings: capture answers null (no rendering here).
using System.Drawing;

namespace Rhino.Display
{
    public class ViewCapture
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public bool ScaleScreenItems { get; set; }
        public bool DrawAxes { get; set; } = true;
        public bool DrawGrid { get; set; } = true;
        public bool DrawGridAxes { get; set; } = true;
        public bool TransparentBackground { get; set; }

        public Bitmap CaptureToBitmap(RhinoView sourceView) => null;
        public static Bitmap CaptureToBitmap(ViewCaptureSettings settings) => null;
    }

    public class ViewCaptureSettings
    {
        /// <summary>
        /// The view, media size and dpi are dropped here, whereas RhinoCommon's settings keep them
        /// to choose what is captured and at what size.
        /// </summary>
        public ViewCaptureSettings(RhinoView sourceView, Size mediaSize, double dpi)
        {
        }

        public bool RasterMode { get; set; }
        public bool DrawBackground { get; set; } = true;
        public bool DrawBackgroundBitmap { get; set; } = true;
        public bool DrawGrid { get; set; }
        public bool DrawAxis { get; set; }
    }
}
