// Stand-in for Grasshopper's Grasshopper.GUI.GH_CanvasMouseEvent: a mouse event in canvas coordinates.
using System.Drawing;
using System.Windows.Forms;

namespace Grasshopper.GUI
{
    public class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(MouseButtons button, PointF canvasLocation)
        {
            Button = button;
            CanvasLocation = canvasLocation;
        }

        public MouseButtons Button { get; }
        public PointF CanvasLocation { get; }
    }
}
