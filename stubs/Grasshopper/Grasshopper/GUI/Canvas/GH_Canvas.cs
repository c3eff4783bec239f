// Stand-in for Grasshopper's canvas types GH_Canvas, GH_Viewport, GH_CanvasChannel and GH_ObjectResponse: a canvas is just a viewport and the Graphics being drawn on.
using System.Drawing;

namespace Grasshopper.GUI.Canvas
{
    public class GH_Canvas
    {
        public GH_Viewport Viewport { get; } = new GH_Viewport();

        /// <summary>The Graphics attributes draw on; a host or a test sets it, e.g. from a Bitmap.</summary>
        public Graphics Graphics { get; set; }

    }

    public class GH_Viewport
    {
        public float Zoom { get; set; } = 1f;
    }

    public enum GH_CanvasChannel
    {
        Wires = 20,
        Objects = 30,
    }

    public enum GH_ObjectResponse
    {
        Ignore = 0,
        Capture = 1,
        Release = 2,
        Handled = 3,
    }
}
