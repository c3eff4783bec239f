// Tunables for the coupled dynamics solve.

using Rhino;

namespace galvaVex.Physics.Solvers
{
    public class MultiBodyOptions
    {
        // Seed the Gravity default from the document unit.
        public static MultiBodyOptions FromDocument(RhinoDoc p_doc)
        {
            MultiBodyOptions o = new MultiBodyOptions();
            // Without a document, the millimetre default below is kept.
            if (p_doc != null) { o.Gravity = GL.GravityInModelUnits(p_doc); }
            return o;
        }

        /// <summary>
        /// With FrameStep at 1/60, this gives eight time steps per recorded frame at the defaults.
        /// </summary>
        public double TimeStep = 1.0 / 480.0;       // seconds of physics time per substep

        // How often a frame is recorded, in physics time.
        public double FrameStep = 1.0 / 60.0;

        // Hard cap so a stack that never quite comes to rest still terminates.
        public double MaxSeconds = 20.0;

        public int Substeps = 2;                    // physics steps per UI frame

        public int SolverIterations = 8;

        // When does a stack count as settled?
        public double RestSpeed = 0.5;

        /// <summary>
        /// This is standard gravity expressed in millimetres; FromDocument replaces it when a
        /// document is given.
        /// </summary>
        public double Gravity = GL.GRAVITY_MM_S2;            // mm/s^2

        public bool MultiThread    = true;

        public bool Deterministic  = true;

        public bool SustainedLoad = false;
    }
}
