/*
 * Plain record of one tipping event, pairing its time and angle with spin before and after and the
 * fraction of energy lost.
 */
using galvaVex.Physics.Model;
namespace galvaVex.Physics.Solvers
{
    public class TippingEvent
    {
        public TippingEventKind Kind;
        public double Time;
        public double AngularVelocity;
        public double AngularVelocityAfter;
        public double EnergyLossRatio;
        public double AngleDegrees;
    }
}
