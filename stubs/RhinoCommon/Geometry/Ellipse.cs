// Stand-in for RhinoCommon's Rhino.Geometry.Ellipse: only the members this project calls.
using System;

namespace Rhino.Geometry
{
    /// An ellipse centred on Plane's origin; only its plane is kept.
    [Serializable]
    public struct Ellipse
    {
        Plane m_plane;

        public Ellipse(Plane plane, double radius1, double radius2) { m_plane = plane; }

        public Plane Plane { get => m_plane; set => m_plane = value; }
    }
}
