// Stand-in for RhinoCommon's Rhino.Display.VisualAnalysisMode: only the members this project calls.
using System;

namespace Rhino.Display
{
    public abstract class VisualAnalysisMode
    {
        public static readonly Guid RhinoCurvatureColorAnalyisModeId = new Guid("5a1d0c3e-7b21-4e0f-8a55-0c0ffee00001");

        /// <summary>No analysis meshes are kept here: nothing to adjust.</summary>
        public static void AdjustAnalysisMeshes(RhinoDoc doc, Guid analysisModeId) { }
    }
}
