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

        public Rectangle3d(Plane plane, double width, double height) : this(plane, new Interval(0.0, width), new Interval(0.0, height)) { }
        public Rectangle3d(Plane plane, Interval width, Interval height) { m_plane = plane; m_x = width; m_y = height; }

        /// Opposite corners, taken in the plane's coordinates.
        public Rectangle3d(Plane plane, Point3d cornerA, Point3d cornerB)
        {
            m_plane = plane;
            plane.ClosestParameter(cornerA, out double a0, out double a1);
            plane.ClosestParameter(cornerB, out double b0, out double b1);
            m_x = new Interval(a0, b0);
            m_y = new Interval(a1, b1);
        }

        public static Rectangle3d Unset => new Rectangle3d(Plane.Unset, Interval.Unset, Interval.Unset);

        public Plane Plane { get => m_plane; set => m_plane = value; }
        public Interval X { get => m_x; set => m_x = value; }
        public Interval Y { get => m_y; set => m_y = value; }
        public double Width => Math.Abs(m_x.Length);
        public double Height => Math.Abs(m_y.Length);
        public double Area => Width * Height;
        public double Circumference => 2.0 * (Width + Height);
        public Point3d Center => m_plane.PointAt(m_x.Mid, m_y.Mid);
        public bool IsValid => m_plane.IsValid && m_x.IsValid && m_y.IsValid;
        public BoundingBox BoundingBox => new BoundingBox(new[] { Corner(0), Corner(1), Corner(2), Corner(3) });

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

        public Point3d PointAt(double x, double y) => m_plane.PointAt(m_x.ParameterAt(x), m_y.ParameterAt(y));

        public void MakeIncreasing() { m_x.MakeIncreasing(); m_y.MakeIncreasing(); }

        public bool Transform(Transform xform) => m_plane.Transform(xform);

        /// Closed: the four corners and the first again.
        public Polyline ToPolyline() => new Polyline(new[] { Corner(0), Corner(1), Corner(2), Corner(3), Corner(0) });

        public NurbsCurve ToNurbsCurve() => ToPolyline().ToNurbsCurve();
    }
}
