// Stand-in for RhinoCommon's Rhino.PlugIns.LoadReturnCode and PlugInLoadTime enums.
namespace Rhino.PlugIns
{
    public enum LoadReturnCode
    {
        Success = 1,
        ErrorShowDialog = 0,
        ErrorNoDialog = -1,
    }

    public enum PlugInLoadTime
    {
        Disabled = 0,
        AtStartup = 1,
        WhenNeeded = 2,
        WhenNeededIgnoreDockingBars = 6,
        WhenNeededOrOptionsDialog = 10,
        WhenNeededOrTabbedDockBar = 18,
    }
}
