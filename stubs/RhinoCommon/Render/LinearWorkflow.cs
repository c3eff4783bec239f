// Stand-in for RhinoCommon's Rhino.Render.LinearWorkflow: only the members this project calls.
namespace Rhino.Render
{
    public class LinearWorkflow
    {
        public bool PreProcessTextures { get; set; } = true;
        public bool PreProcessColors { get; set; } = true;
        public float PreProcessGamma { get; set; } = 2.2f;
        public bool PostProcessGammaOn { get; set; } = true;
        public float PostProcessGamma { get; set; } = 2.2f;
        public float PostProcessGammaReciprocal => PostProcessGamma != 0 ? 1f / PostProcessGamma : 0f;

        internal void CopyFrom(LinearWorkflow other)
        {
            if (other == null || ReferenceEquals(other, this)) return;
            PreProcessTextures = other.PreProcessTextures; PreProcessColors = other.PreProcessColors; PreProcessGamma = other.PreProcessGamma;
            PostProcessGammaOn = other.PostProcessGammaOn; PostProcessGamma = other.PostProcessGamma;
        }
    }
}
