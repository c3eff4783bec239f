// Stand-in for RhinoCommon's Rhino.Geometry.Rectangle3d: only the members this project calls.
using System;

namespace Rhino.Geometry
{
    /// A rectangle in Plane spanning the X and Y intervals (plane coordinates).
    [Serializable]
    public struct Rectangle3d
    {
        Plane m_plane;
        Interval m_x, m_y;

        /// Opposite corners, taken in the plane's coordinates.
        public Rectangle3d(Plane plane, Point3d cornerA, Point3d cornerB)
        {
            m_plane = plane;
            plane.ClosestParameter(cornerA, out double a0, out double a1);
            plane.ClosestParameter(cornerB, out double b0, out double b1);
            m_x = new Interval(a0, b0);
            m_y = new Interval(a1, b1);
        }

        /// 0: (X.T0, Y.T0), 1: (X.T1, Y.T0), 2: (X.T1, Y.T1), 3: (X.T0, Y.T1).
        public Point3d Corner(int index)
        {
            switch (index)
            {
                case 0: return m_plane.PointAt(m_x.T0, m_y.T0);
                case 1: return m_plane.PointAt(m_x.T1, m_y.T0);
                case 2: return m_plane.PointAt(m_x.T1, m_y.T1);
                case 3: return m_plane.PointAt(m_x.T0, m_y.T1);
                default: return Point3d.Unset;
            }
        }

        /// Closed: the four corners and the first again.
        public Polyline ToPolyline() => new Polyline(new[] { Corner(0), Corner(1), Corner(2), Corner(3), Corner(0) });

        public NurbsCurve ToNurbsCurve() => ToPolyline().ToNurbsCurve();
    }
}
