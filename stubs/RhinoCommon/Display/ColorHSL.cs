// Stand-in for RhinoCommon's Rhino.Display.ColorHSL: only the members this project calls.
namespace Rhino.Display
{
    /// <summary>A colour by its lightness, on a 0 to 1 scale.</summary>
    public struct ColorHSL
    {
        public ColorHSL(System.Drawing.Color rgb)
        {
            int max = System.Math.Max(rgb.R, System.Math.Max(rgb.G, rgb.B)), min = System.Math.Min(rgb.R, System.Math.Min(rgb.G, rgb.B));
            L = (max + min) / 510.0;
        }

        public double L { get; set; }
    }
}
