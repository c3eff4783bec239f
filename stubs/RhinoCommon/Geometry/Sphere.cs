// Stand-in for RhinoCommon's Rhino.Geometry.Sphere: only the members this project calls.
using System;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Sphere
    {
        Plane m_plane;
        double m_radius;

        public Sphere(Point3d center, double radius) { m_plane = Plane.WorldXY; m_plane.Origin = center; m_radius = radius; }
    }
}
