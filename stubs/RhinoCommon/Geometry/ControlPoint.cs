// Stand-in for RhinoCommon's Rhino.Geometry.ControlPoint: only the members this project calls.
namespace Rhino.Geometry
{
    public struct ControlPoint
    {
        public ControlPoint(Point3d pt) { Location = pt; Weight = 1.0; }
        public ControlPoint(Point3d pt, double weight) { Location = pt; Weight = weight; }

        public Point3d Location { get; set; }
        public double Weight { get; set; }
    }
}
