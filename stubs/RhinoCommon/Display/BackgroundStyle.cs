// Stand-in for RhinoCommon's Rhino.Display.BackgroundStyle and AntialiasLevel.
namespace Rhino.Display
{
    public enum BackgroundStyle { SolidColor = 0, WallpaperImage = 1, Gradient = 2, Environment = 3 }
    public enum AntialiasLevel { None = 0, Draft = 1, Good = 2, High = 3 }
}
