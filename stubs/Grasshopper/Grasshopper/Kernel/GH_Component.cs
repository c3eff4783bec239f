// Stand-in for Grasshopper's Grasshopper.Kernel.GH_Component: parameters, the solution loop and the host's way in (set inputs, ComputeData, read outputs and messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public abstract class GH_Component : GH_ActiveObject
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            Params = new GH_ComponentParamServer();
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; }

        /// <summary>The short text shown under the component.</summary>
        public string Message { get; set; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        protected virtual void BeforeSolveInstance()
        {
        }

        protected virtual void AfterSolveInstance()
        {
        }

        public override void CreateAttributes()
        {
            m_attributes = new GH_ComponentAttributes(this);
        }

        public override void ExpireSolution(bool recompute)
        {
            foreach (IGH_Param output in Params.Output)
            {
                output.ClearData();
            }

            base.ExpireSolution(recompute);
        }

        // ------------------------------------------------------------------
        // the solution loop
        // ------------------------------------------------------------------

        /// <summary>
        /// Solves the component once: clears the messages and outputs, collects every input (data a host
        /// set, else the sources' data, else the persistent data), calls BeforeSolveInstance, then
        /// SolveInstance once per iteration, then AfterSolveInstance. Item inputs are matched by the
        /// longest list (a shorter list repeats its last item); list and tree inputs hand their whole data
        /// to every iteration. With no data at all SolveInstance still runs once and GetData answers false.
        /// An exception thrown by SolveInstance becomes an Error message, as in Grasshopper.
        /// </summary>
        public void ComputeData()
        {
            ClearRuntimeMessages();
            foreach (IGH_Param output in Params.Output)
            {
                output.ClearData();
            }

            foreach (IGH_Param input in Params.Input)
            {
                input.CollectData();
            }

            int iterations = IterationCount();

            try
            {
                BeforeSolveInstance();
                for (int i = 0; i < iterations; i++)
                {
                    SolveInstance(new GH_StructureIterator(this, i, iterations));
                }

                AfterSolveInstance();
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }
        }

        /// <summary>The longest item-access input decides the number of iterations, at least one.</summary>
        private int IterationCount()
        {
            int count = 1;
            foreach (IGH_Param input in Params.Input)
            {
                if (input.Access == GH_ParamAccess.item)
                {
                    count = Math.Max(count, input.VolatileDataCount);
                }
            }

            return count;
        }

        // ------------------------------------------------------------------
        // host helpers
        // ------------------------------------------------------------------

        /// <summary>Sets one item as the whole data of an input, replacing what it collects.</summary>
        public void SetInput(int index, object value)
        {
            IGH_Param param = Params.Input[index];
            param.ClearData();
            param.AddVolatileData(new GH_Path(0), 0, value);
        }

        public void SetInput(string name, object value) => SetInput(InputIndex(name), value);

        /// <summary>Sets a list as the whole data of an input, replacing what it collects.</summary>
        public void SetInputList(int index, IEnumerable values)
        {
            IGH_Param param = Params.Input[index];
            param.ClearData();
            param.AddVolatileDataList(new GH_Path(0), values);
        }

        /// <summary>Forgets all data a host set, so the inputs collect again.</summary>
        public void ClearInputs()
        {
            foreach (IGH_Param input in Params.Input)
            {
                input.ClearData();
            }
        }

        /// <summary>The output's data of the last solution, flattened, nulls kept.</summary>
        public IList<IGH_Goo> GetOutput(int index) => Params.Output[index].VolatileData.AllData(false).ToList();

        /// <summary>The output's plain values (each goo's ScriptVariable), flattened, nulls kept.</summary>
        public IList<object> GetOutputValues(int index) => GetOutput(index).Select(g => g?.ScriptVariable()).ToList();

        public int InputIndex(string name) => IndexOf(Params.Input, name);

        public int OutputIndex(string name) => IndexOf(Params.Output, name);

        /// <summary>By nickname first, then by name; -1 when absent.</summary>
        private static int IndexOf(IList<IGH_Param> list, string name)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (string.Equals(list[i].NickName, name, StringComparison.Ordinal))
                {
                    return i;
                }
            }

            for (int i = 0; i < list.Count; i++)
            {
                if (string.Equals(list[i].Name, name, StringComparison.Ordinal))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
