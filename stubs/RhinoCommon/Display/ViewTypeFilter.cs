// Stand-in for RhinoCommon's Rhino.Display.ViewTypeFilter.
namespace Rhino.Display
{
    [System.Flags]
    public enum ViewTypeFilter { None = 0, Model = 1, Page = 2, ModelStyleViews = 4, All = Model | Page | ModelStyleViews }
}
