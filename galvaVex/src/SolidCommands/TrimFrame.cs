/*
 * Stores a possibly rotated box as a plane plus one range per plane axis, in that plane's
 * coordinates, so edits change a range or move the plane without touching geometry. Axes are
 * numbered 0 to 2 for X, Y and Z, and any other number falls through to Z in Along, Set and Axis.
 * Faces 0 to 5 map to an axis and a side through AxisOf and Positive.
 */
using Rhino.Geometry;

namespace galvaVex.SolidCommands
{
    // A box as a plane and three ranges along its axes.
    struct TrimFrame
    {
        public Plane Frame;
        public Interval X;
        public Interval Y;
        public Interval Z;

        public static TrimFrame From(Box box)
        {
            // Moves the plane origin to the box centre so each range is symmetric about zero; a
            // box 4 long in X gets X = [-2, 2].
            var origin = box.Plane;
            origin.Origin = box.Center;

            return new TrimFrame
            {
                Frame = origin,
                X = new Interval(-box.X.Length / 2, box.X.Length / 2),
                Y = new Interval(-box.Y.Length / 2, box.Y.Length / 2),
                Z = new Interval(-box.Z.Length / 2, box.Z.Length / 2),
            };
        }

        public Box ToBox()
        {
            return new Box(Frame, X, Y, Z);
        }

        /// <summary>
        /// The point at the three range midpoints, which differs from the plane origin once a
        /// single face has been pushed.
        /// </summary>
        public Point3d Centre => Frame.PointAt(X.Mid, Y.Mid, Z.Mid);

        public Interval Along(int axis)
        {
            return axis == 1 ? Y : axis == 0 ? X : Z;
        }

        public void Set(int axis, Interval range)
        {
            if (axis == 0) X = range;
            else if (axis == 1) Y = range;
            else Z = range;
        }

        public Vector3d Axis(int axis)
        {
            return axis == 1 ? Frame.YAxis : axis == 0 ? Frame.XAxis : Frame.ZAxis;
        }

        // Faces come in pairs per axis, the positive one first.
        public static int AxisOf(int face)
        {
            // Face 3 gives axis 1 and, being odd, the negative side.
            return face / 2;
        }

        public static bool Positive(int face)
        {
            return face % 2 == 0;
        }

        public Vector3d Outward(int face)
        {
            var along = Axis(AxisOf(face));
            return Positive(face) ? along : -along;
        }

        public Point3d FaceCentre(int face)
        {
            // Takes the midpoints on the two other axes and the face's own end of its axis, so
            // face 3 uses Y.Min with the X and Z midpoints.
            int axis = AxisOf(face);
            double x = X.Mid;
            double y = Y.Mid;
            double z = Z.Mid;
            var range = Along(axis);
            double coord = Positive(face) ? range.Max : range.Min;

            if (axis == 0) x = coord;
            else if (axis == 1) y = coord;
            else z = coord;

            return Frame.PointAt(x, y, z);
        }

        // Normal points into the box.
        public Plane ClipPlane(int face)
        {
            // The plane's x axis is the next axis round, and its y axis is the normal crossed with
            // it. Since the two are unit length and perpendicular, x × y works out to the normal
            // itself, so the plane's z axis matches the inward normal.
            int axis = AxisOf(face);
            var normal = -Outward(face);
            var facing = Axis((axis + 1) % 3);
            var up = Vector3d.CrossProduct(normal, facing);

            return new Plane(FaceCentre(face), facing, up);
        }
    }
}
