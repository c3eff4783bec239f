// Stand-in for RhinoCommon's Rhino.Display.Color4f: a colour of four floats in 0..1.
using System.Drawing;

namespace Rhino.Display
{
    public struct Color4f
    {
        public Color4f(float red, float green, float blue, float alpha) { R = red; G = green; B = blue; A = alpha; }
        public Color4f(Color color) : this(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f) { }

        public float R { get; set; }
        public float G { get; set; }
        public float B { get; set; }
        public float A { get; set; }

        public static Color4f Black => new Color4f(0, 0, 0, 1);
        public static Color4f White => new Color4f(1, 1, 1, 1);
        public static Color4f Empty => new Color4f(0, 0, 0, 0);

        static int Byte(float f) => f <= 0 ? 0 : f >= 1 ? 255 : (int)System.Math.Round(f * 255f);
        public Color AsSystemColor() => Color.FromArgb(Byte(A), Byte(R), Byte(G), Byte(B));
        public static Color4f FromArgb(float a, float r, float g, float b) => new Color4f(r, g, b, a);
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2},{3}", R, G, B, A);
    }
}
