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

        /// Centre, end of the first axis, and a point towards the second axis' end.
        public Ellipse(Point3d center, Point3d second, Point3d third)
        {
            m_plane = new Plane(center, second - center, third - center);
            m_radius1 = center.DistanceTo(second);
            m_radius2 = Math.Abs((third - center) * m_plane.YAxis);
        }

        public Plane Plane { get => m_plane; set => m_plane = value; }
        public double Radius1 { get => m_radius1; set => m_radius1 = value; }
        public double Radius2 { get => m_radius2; set => m_radius2 = value; }
        public bool IsValid => m_plane.IsValid && m_radius1 > 0.0 && m_radius2 > 0.0;

        public Point3d PointAt(double t) => m_plane.PointAt(m_radius1 * Math.Cos(t), m_radius2 * Math.Sin(t));
    }
}
