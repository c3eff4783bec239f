/*
 * Result of a tipping run: recorded frames and events, how the run ended, the final placement, and
 * totals such as impacts, rotation, peak spin and energy losses.
 */
using System.Collections.Generic;
using Rhino.Geometry;
namespace galvaVex.Physics.Solvers
{
    public class TippingTrajectory
    {
        public List<TippingFrame> Frames = new List<TippingFrame>();
        public List<TippingEvent> Events = new List<TippingEvent>();
        public TippingOutcome Outcome;
        public Transform FinalTransform = Transform.Identity;
        public double Duration;
        public int Impacts;
        public double TotalRotationDegrees;
        public double MaxAngularVelocity;
        public double ImpactEnergyLoss;
        public double EnergyDriftRatio;
        public double PreDropDistance;
        public bool Rolling;
        public List<string> Warnings = new List<string>();
        /// <summary>
        /// More than one recorded frame is what counts as having moved.
        /// </summary>
        public bool Moved { get { return Frames.Count > 1; } }
    }
}
