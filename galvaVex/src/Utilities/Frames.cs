/*
 * Builds a plane on an origin and normal whose X axis is the toward vector projected into that
 * plane.
 */
using Rhino.Geometry;

namespace galvaVex.Utilities
{
    internal static class Frames
    {

        public static Plane FromNormal(Point3d origin, Vector3d normal, Vector3d toward)
        {
            Plane pl = new Plane(origin, normal);
            if (!pl.IsValid)
                return Plane.Unset;

            // If toward is parallel to the normal the cross product can't unitize and the
            // default-oriented plane is kept. Normal Z with toward (1,1,0) gives up (-1,1,0)/√2
            // and right (1,1,0)/√2.
            Vector3d up = Vector3d.CrossProduct(pl.Normal, toward);
            if (!up.Unitize())
                return pl;

            Vector3d right = Vector3d.CrossProduct(up, pl.Normal);
            if (!right.Unitize())
                return pl;

            return new Plane(origin, right, up);
        }
    }
}
