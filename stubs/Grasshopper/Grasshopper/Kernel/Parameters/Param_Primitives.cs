// Stand-in for Grasshopper's plain parameters Param_Number, Param_Integer, Param_Boolean, Param_String, Param_Colour and Param_GenericObject.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Number : GH_PersistentParam<GH_Number>
    {
        public override Guid ComponentGuid => new Guid("45cc025f-35a6-48ab-a30e-3475ec33fb0d");
    }

    public class Param_Integer : GH_PersistentParam<GH_Integer>
    {
        public override Guid ComponentGuid => new Guid("ac6842ee-1cc5-4bb2-af68-a67d00b63179");
    }

    public class Param_Boolean : GH_PersistentParam<GH_Boolean>
    {
        public override Guid ComponentGuid => new Guid("736a4351-08eb-41cf-a9a4-a3ea89bf3b32");
    }

    public class Param_String : GH_PersistentParam<GH_String>
    {
        public override Guid ComponentGuid => new Guid("27bf5c4a-5ee6-41b8-a873-07cad282dd8b");
    }

    public class Param_Colour : GH_PersistentParam<GH_Colour>
    {
        public override Guid ComponentGuid => new Guid("889a3beb-0956-4063-84e4-4385361f016d");
    }

    public class Param_GenericObject : GH_PersistentParam<IGH_Goo>
    {
        public override Guid ComponentGuid => new Guid("956a2064-792e-421f-877e-1e5334762fee");
    }
}
