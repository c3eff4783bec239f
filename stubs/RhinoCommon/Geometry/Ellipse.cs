// Stand-in for RhinoCommon's Rhino.Geometry.Ellipse: only the members this project calls.
using System;

namespace Rhino.Geometry
{
    /// An ellipse centred on Plane's origin with semi-axes Radius1 (along X) and Radius2 (along Y).
    [Serializable]
    public struct Ellipse
    {
        Plane m_plane;
        double m_radius1, m_radius2;

        public Ellipse(Plane plane, double radius1, double radius2) { m_plane = plane; m_radius1 = radius1; m_radius2 = radius2; }

        public Plane Plane { get => m_plane; set => m_plane = value; }
    }
}
