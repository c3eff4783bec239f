// Stand-in for RhinoCommon's Rhino.Geometry.Sphere: only the members this project calls.
using System;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Sphere
    {
        public Sphere(Point3d center, double radius) { }
    }
}
