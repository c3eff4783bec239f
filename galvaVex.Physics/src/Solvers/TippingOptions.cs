/*
 * Settings for a time-stepped tipping run, with fixed defaults unless a document supplies its own
 * gravity and newton-to-model-force scale.
 */
using Rhino;
namespace galvaVex.Physics.Solvers
{
    public class TippingOptions
    {
        public static TippingOptions FromDocument(RhinoDoc p_doc)
        {
            TippingOptions result = new TippingOptions();
            if (p_doc == null)
            {
                // A null document keeps every field default.
                return result;
            }
            result.Gravity = GL.GravityInModelUnits(p_doc);
            result.NewtonScale = GL.NewtonToModelForce(p_doc);
            return result;
        }
        public double TimeStep = 0.00025;
        /// <summary>
        /// 120 frames per second, about 33 default time steps per frame.
        /// </summary>
        public double FrameStep = 1.0 / 120.0;
        public double MaxSeconds = 20.0;
        public int MaxImpacts = 300;
        public double ImpactRetention = 1.0;
        public double Gravity = GL.GRAVITY_MM_S2;
        public double NewtonScale = 1000000.0;
        public bool SustainedLoad;
    }
}
