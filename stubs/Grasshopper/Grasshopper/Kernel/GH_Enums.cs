// Stand-in for Grasshopper's kernel enums (GH_ParamAccess, GH_RuntimeMessageLevel, GH_Exposure): only the values this project and the host use.
using System;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess
    {
        item = 0,
        list = 1,
        tree = 2,
    }

    // Ordered by weight, so the highest level of a component is the largest value.
    public enum GH_RuntimeMessageLevel
    {
        Blank = 0,
        Remark = 1,
        Warning = 10,
        Error = 20,
    }

    [Flags]
    public enum GH_Exposure
    {
        primary = 2,
        secondary = 4,
    }
}
