// Stand-in for RhinoCommon's Rhino.Geometry.Cylinder: only the members this project calls.
using System;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Cylinder
    {
        public Cylinder(Circle baseCircle) : this(baseCircle, 0.0) { }
        public Cylinder(Circle baseCircle, double height)
        {
            BasePlane = baseCircle.Plane;
            Radius = baseCircle.Radius;
            Height1 = 0.0;
            Height2 = height;
        }

        public Plane BasePlane { get; set; }
        public double Radius { get; set; }
        public double Height1 { get; set; }
        public double Height2 { get; set; }
        public Point3d Center => BasePlane.Origin;
        public Vector3d Axis => BasePlane.ZAxis;
        public double TotalHeight => Height2 - Height1;
        public bool IsFinite => Height1 != Height2;
        public bool IsValid => BasePlane.IsValid && Radius > 0.0;
    }
}
