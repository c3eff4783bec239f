// Stand-in for RhinoCommon's Rhino.Geometry.Point: only the members this project calls.
using System.Collections.Generic;

namespace Rhino.Geometry
{
    /// <summary>A point object: geometry holding one location.</summary>
    public class Point : GeometryBase
    {
        public Point(Point3d location) { Location = location; }

        public Point3d Location { get; set; }

        public override Rhino.DocObjects.ObjectType ObjectType => Rhino.DocObjects.ObjectType.Point;
        public override bool IsValid => Location.IsValid;

        public override GeometryBase Duplicate() => CopyBaseTo(new Point(Location));

        public override bool Transform(Transform xform)
        {
            Point3d p = Location;
            p.Transform(xform);
            Location = p;
            return true;
        }

        internal override IEnumerable<Point3d> HullPoints() { yield return Location; }
    }
}
