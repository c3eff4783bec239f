// Stand-in for Grasshopper's GH_InputParamManager and GH_OutputParamManager: the Add*Parameter calls a component makes when it registers its parameters.
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public abstract class GH_ParamManager
    {
        private readonly bool _input;

        internal GH_ParamManager(GH_Component owner, bool input)
        {
            Owner = owner;
            _input = input;
        }

        protected GH_Component Owner { get; }

        private System.Collections.Generic.List<IGH_Param> List => _input ? Owner.Params.Input : Owner.Params.Output;

        public int ParamCount => List.Count;

        public IGH_Param this[int index] => List[index];

        public int AddParameter(IGH_Param param, string name, string nickname, string description, GH_ParamAccess access)
        {
            param.Name = name;
            param.NickName = nickname;
            param.Description = description;
            param.Access = access;
            List.Add(param);
            return List.Count - 1;
        }

        protected int Add<T>(GH_PersistentParam<T> param, string name, string nickname, string description, GH_ParamAccess access, object defaultValue)
            where T : class, Grasshopper.Kernel.Types.IGH_Goo
        {
            int index = AddParameter(param, name, nickname, description, access);
            param.SetPersistentData(defaultValue);
            return index;
        }

        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_Number(), name, nickname, description, access);

        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_Integer(), name, nickname, description, access);

        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_Boolean(), name, nickname, description, access);

        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_String(), name, nickname, description, access);

        public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_Colour(), name, nickname, description, access);

        public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_GenericObject(), name, nickname, description, access);

        public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_Point(), name, nickname, description, access);

        public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_Vector(), name, nickname, description, access);

        public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_Plane(), name, nickname, description, access);

        public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_Line(), name, nickname, description, access);

        public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_Curve(), name, nickname, description, access);

        public int AddSurfaceParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_Surface(), name, nickname, description, access);

        public int AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_Brep(), name, nickname, description, access);

        public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_Mesh(), name, nickname, description, access);

        public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new Param_Geometry(), name, nickname, description, access);
    }

    /// <summary>
    /// Grasshopper's input manager also has default-value overloads for more types, such as points,
    /// vectors and colours; this stub has only the five below.
    /// </summary>
    public class GH_InputParamManager : GH_ParamManager
    {
        public GH_InputParamManager(GH_Component owner) : base(owner, true)
        {
        }

        // Overloads with a default value store it as the parameter's persistent data.
        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default)
            => Add(new Param_Number(), name, nickname, description, access, @default);

        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default)
            => Add(new Param_Integer(), name, nickname, description, access, @default);

        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default)
            => Add(new Param_Boolean(), name, nickname, description, access, @default);

        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default)
            => Add(new Param_String(), name, nickname, description, access, @default);

        public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane @default)
            => Add(new Param_Plane(), name, nickname, description, access, @default);
    }

    public class GH_OutputParamManager : GH_ParamManager
    {
        public GH_OutputParamManager(GH_Component owner) : base(owner, false)
        {
        }
    }
}
