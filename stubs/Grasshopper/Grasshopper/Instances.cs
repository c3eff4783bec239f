// Stand-in for Grasshopper's Grasshopper.Instances: only RedrawCanvas, which has no canvas to redraw here.
namespace Grasshopper
{
    public static class Instances
    {
        /// <summary>No canvas is shown by this stand-in, so there is nothing to redraw.</summary>
        public static void RedrawCanvas()
        {
        }
    }
}
