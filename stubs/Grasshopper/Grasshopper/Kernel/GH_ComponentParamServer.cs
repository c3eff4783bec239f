// Stand-in for Grasshopper's Grasshopper.Kernel.GH_ComponentParamServer: a component's input and output parameter lists.
using System.Collections.Generic;

namespace Grasshopper.Kernel
{
    public class GH_ComponentParamServer
    {
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();

        public bool RegisterInputParam(IGH_Param new_param)
        {
            if (new_param == null || Input.Contains(new_param))
            {
                return false;
            }

            Input.Add(new_param);
            return true;
        }

        public bool RegisterOutputParam(IGH_Param new_param)
        {
            if (new_param == null || Output.Contains(new_param))
            {
                return false;
            }

            Output.Add(new_param);
            return true;
        }

        /// <summary>Removes the input; with isolate its wires go too.</summary>
        public bool UnregisterInputParameter(IGH_Param param, bool isolate)
        {
            if (!Input.Remove(param))
            {
                return false;
            }

            if (isolate)
            {
                param.IsolateObject();
            }

            return true;
        }

        public bool UnregisterOutputParameter(IGH_Param param, bool isolate)
        {
            if (!Output.Remove(param))
            {
                return false;
            }

            if (isolate)
            {
                param.IsolateObject();
            }

            return true;
        }

        /// <summary>Grasshopper redraws the canvas here; the headless host has none.</summary>
        public void OnParametersChanged()
        {
        }
    }
}
