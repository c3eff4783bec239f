// Stand-in for RhinoCommon's Rhino.Display.ColorHSL: only the members this project calls.
namespace Rhino.Display
{
    /// <summary>A colour as hue, saturation and lightness, each on a 0 to 1 scale.</summary>
    public struct ColorHSL
    {
        public ColorHSL(System.Drawing.Color rgb)
        {
            double r = rgb.R / 255.0, g = rgb.G / 255.0, b = rgb.B / 255.0;
            double max = System.Math.Max(r, System.Math.Max(g, b)), min = System.Math.Min(r, System.Math.Min(g, b));
            double d = max - min;
            L = (max + min) / 2.0;
            A = rgb.A / 255.0;
            S = d == 0 ? 0 : d / (1 - System.Math.Abs(2 * L - 1));
            double h = d == 0 ? 0 : max == r ? ((g - b) / d) % 6 : max == g ? (b - r) / d + 2 : (r - g) / d + 4;
            H = (h < 0 ? h + 6 : h) / 6.0;
        }

        public double H { get; set; }
        public double S { get; set; }
        public double L { get; set; }
        public double A { get; set; }
    }
}
