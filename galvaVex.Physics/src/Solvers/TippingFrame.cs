/*
 * Plain snapshot of the body at one moment: time, placement transform, optional pivot line, centre
 * of mass and spin.
 */
using Rhino.Geometry;
namespace galvaVex.Physics.Solvers
{
    public class TippingFrame
    {
        public double Time;
        public Transform Xform = Transform.Identity;
        public bool HasPivot;
        public Line Pivot;
        public Point3d CenterOfMass = Point3d.Unset;
        public double AngularVelocity;
    }
}
