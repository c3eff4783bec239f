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
        public Sphere(Plane equatorialPlane, double radius) { m_plane = equatorialPlane; m_radius = radius; }

        public static Sphere Unset => new Sphere(Plane.Unset, RhinoMath.UnsetValue);

        public Plane EquatorialPlane { get => m_plane; set => m_plane = value; }
        public Point3d Center { get => m_plane.Origin; set => m_plane.Origin = value; }
        public double Radius { get => m_radius; set => m_radius = value; }
        public double Diameter { get => 2.0 * m_radius; set => m_radius = 0.5 * value; }
        public bool IsValid => m_plane.IsValid && RhinoMath.IsValidDouble(m_radius) && m_radius > 0.0;
        public BoundingBox BoundingBox
        {
            get
            {
                var c = Center; double r = Math.Abs(m_radius);
                return new BoundingBox(c.X - r, c.Y - r, c.Z - r, c.X + r, c.Y + r, c.Z + r);
            }
        }

        public Point3d ClosestPoint(Point3d testPoint)
        {
            var v = testPoint - Center;
            if (!v.Unitize()) v = m_plane.XAxis;
            return Center + v * m_radius;
        }

        public bool Transform(Transform xform)
        {
            var c = new Circle(m_plane, m_radius);
            if (!c.Transform(xform)) return false;
            m_plane = c.Plane; m_radius = c.Radius;
            return true;
        }
    }
}
