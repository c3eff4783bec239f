// Stand-in for RhinoCommon's Rhino.Render.LinearWorkflow: only the members this project calls.
namespace Rhino.Render
{
    public class LinearWorkflow
    {
        public bool PreProcessTextures { get; set; } = true;
        public bool PostProcessGammaOn { get; set; } = true;
        public float PostProcessGamma { get; set; } = 2.2f;
    }
}
