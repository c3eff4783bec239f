// Stand-in for RhinoCommon's Rhino.UI.ImageResources: SVG and resource images are not rendered, so each answer is a
// blank image of the asked size (null when no Eto platform is initialised).
using System;
using System.Reflection;

namespace Rhino.UI
{
    public static class ImageResources
    {
        public static Eto.Drawing.Bitmap CreateEtoBitmap(string resourceName, Assembly assembly, int width, int height, bool darkMode)
            => Blank(width, height);

        public static Eto.Drawing.Icon CreateEtoIcon(string svg, int width, int height, bool adjustForDarkMode)
        {
            var bitmap = Blank(width, height);
            if (bitmap == null) return null;
            try { return new Eto.Drawing.Icon(1f, bitmap); }
            catch (Exception) { return null; }
        }

        static Eto.Drawing.Bitmap Blank(int width, int height)
        {
            try { return new Eto.Drawing.Bitmap(Math.Max(1, width), Math.Max(1, height), Eto.Drawing.PixelFormat.Format32bppRgba); }
            catch (Exception) { return null; }
        }
    }
}
