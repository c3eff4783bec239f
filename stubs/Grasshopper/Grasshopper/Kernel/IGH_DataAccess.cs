// Stand-in for Grasshopper's IGH_DataAccess and its implementation GH_StructureIterator: what SolveInstance reads and writes in one iteration.
using System;
using System.Collections;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public interface IGH_DataAccess
    {
        int Iteration { get; }

        bool GetData<T>(int index, ref T destination);
        bool GetData<T>(string name, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataList<T>(string name, List<T> list);

        bool SetData(int paramIndex, object data);
        bool SetData(string paramName, object data);
        bool SetDataList(int paramIndex, IEnumerable data);
        bool SetDataList(string paramName, IEnumerable data);
        bool SetDataTree(int paramIndex, IGH_DataTree tree);
    }

    /// <summary>
    /// One iteration of a component's solution. Reads the component's input parameters as they are and
    /// appends to its output parameters. A test may make one itself to call a component's body directly:
    /// set the inputs (GH_Component.SetInput), then <c>new GH_StructureIterator(component)</c>, which first
    /// collects every input's data.
    /// </summary>
    public class GH_StructureIterator : IGH_DataAccess
    {
        private readonly GH_Component _owner;
        private readonly int _iterations;

        public GH_StructureIterator(GH_Component owner)
            : this(owner, 0, 1)
        {
            foreach (IGH_Param input in owner.Params.Input)
            {
                input.CollectData();
            }
        }

        internal GH_StructureIterator(GH_Component owner, int iteration, int iterations)
        {
            _owner = owner;
            Iteration = iteration;
            _iterations = iterations;
        }

        public int Iteration { get; }

        private IGH_Param Input(int index) => index >= 0 && index < _owner.Params.Input.Count ? _owner.Params.Input[index] : null;

        private IGH_Param Output(int index) => index >= 0 && index < _owner.Params.Output.Count ? _owner.Params.Output[index] : null;

        public bool GetData<T>(int index, ref T destination)
        {
            IGH_Param param = Input(index);
            if (param == null)
            {
                return false;
            }

            var data = new List<IGH_Goo>(param.VolatileData.AllData(false));
            if (data.Count == 0)
            {
                return false;
            }

            // Longest list: a shorter input repeats its last item.
            IGH_Goo goo = data[Math.Min(Iteration, data.Count - 1)];
            if (goo == null)
            {
                return false;
            }

            if (!GH_Convert.TryCast(goo, out T value))
            {
                _owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                    string.Format("Data conversion failed from {0} to {1}", goo.TypeName, typeof(T).Name));
                return false;
            }

            destination = value;
            return true;
        }

        public bool GetData<T>(string name, ref T destination) => GetData(_owner.InputIndex(name), ref destination);

        /// <summary>Adds every item of the input (nulls skipped) to the list; false when the input has none.</summary>
        public bool GetDataList<T>(int index, List<T> list)
        {
            IGH_Param param = Input(index);
            if (param == null || list == null)
            {
                return false;
            }

            bool any = false;
            foreach (IGH_Goo goo in param.VolatileData.AllData(true))
            {
                if (GH_Convert.TryCast(goo, out T value))
                {
                    list.Add(value);
                    any = true;
                }
                else
                {
                    _owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        string.Format("Data conversion failed from {0} to {1}", goo.TypeName, typeof(T).Name));
                }
            }

            return any;
        }

        public bool GetDataList<T>(string name, List<T> list) => GetDataList(_owner.InputIndex(name), list);

        // Item outputs gather in {0}; list and tree outputs get a branch of their own per iteration when there are several.
        private GH_Path OutputPath(IGH_Param param)
            => param.Access == GH_ParamAccess.item || _iterations == 1 ? new GH_Path(0) : new GH_Path(Iteration);

        public bool SetData(int paramIndex, object data)
        {
            IGH_Param param = Output(paramIndex);
            if (param == null)
            {
                return false;
            }

            param.AddVolatileData(OutputPath(param), -1, data);
            return true;
        }

        public bool SetData(string paramName, object data) => SetData(_owner.OutputIndex(paramName), data);

        public bool SetDataList(int paramIndex, IEnumerable data)
        {
            IGH_Param param = Output(paramIndex);
            if (param == null)
            {
                return false;
            }

            param.AddVolatileDataList(OutputPath(param), data);
            return true;
        }

        public bool SetDataList(string paramName, IEnumerable data) => SetDataList(_owner.OutputIndex(paramName), data);

        /// <summary>Keeps the tree's paths, behind the iteration index when there are several iterations.</summary>
        public bool SetDataTree(int paramIndex, IGH_DataTree tree)
        {
            IGH_Param param = Output(paramIndex);
            if (param == null || tree == null)
            {
                return false;
            }

            foreach (GH_Path path in tree.Paths)
            {
                GH_Path target = _iterations == 1 ? path : path.PrependElement(Iteration);
                param.AddVolatileDataList(target, tree.Branch(path));
            }

            return true;
        }
    }
}
