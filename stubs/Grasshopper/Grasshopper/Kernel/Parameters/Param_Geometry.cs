// Stand-in for Grasshopper's geometry parameters Param_Point, Param_Vector, Param_Plane, Param_Line, Param_Curve, Param_Surface, Param_Brep, Param_Mesh, Param_Geometry and Param_TextEntity.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Point : GH_PersistentParam<GH_Point>
    {
        public override Guid ComponentGuid => new Guid("f6387493-9afa-480f-8478-44fb0fb43a23");
    }

    public class Param_Curve : GH_PersistentParam<GH_Curve>
    {
        public override Guid ComponentGuid => new Guid("b7ede895-f670-4bdd-8462-77f10685ed24");
    }

    public class Param_Vector : GH_PersistentParam<GH_Vector>
    {
        public override Guid ComponentGuid => new Guid("6ec161a6-681a-41a2-8ffd-bfb3c5baa68e");
    }

    public class Param_Plane : GH_PersistentParam<GH_Plane>
    {
        public override Guid ComponentGuid => new Guid("4c7ae87d-22a4-4757-bb25-8a9493c057f6");
    }

    public class Param_Line : GH_PersistentParam<GH_Line>
    {
        public override Guid ComponentGuid => new Guid("4c96c4a4-0c9b-4408-82d9-a9219e67f4ff");
    }

    public class Param_Surface : GH_PersistentParam<GH_Surface>
    {
        public override Guid ComponentGuid => new Guid("ac4af521-854f-4004-a505-9250bf51a8b0");
    }

    public class Param_Brep : GH_PersistentParam<GH_Brep>
    {
        public override Guid ComponentGuid => new Guid("6ae0e436-83f5-44de-aa2d-467a8b8255f3");
    }

    public class Param_Mesh : GH_PersistentParam<GH_Mesh>
    {
        public override Guid ComponentGuid => new Guid("09697cd7-c327-4ee1-ae5d-cc950bb59b31");
    }

    public class Param_Geometry : GH_PersistentParam<IGH_GeometricGoo>
    {
        public override Guid ComponentGuid => new Guid("d7597b99-470e-4268-bc61-a72f08649b63");
    }

    public class Param_TextEntity : GH_PersistentParam<GH_TextEntity>
    {
        public override Guid ComponentGuid => new Guid("2b297da5-94b7-47fd-82d5-e43a2439cb4d");
    }
}
