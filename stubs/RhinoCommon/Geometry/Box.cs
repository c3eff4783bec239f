// Stand-in for RhinoCommon's Rhino.Geometry.Box: only the members this project calls.
using System;
using System.Globalization;
using System.Linq;

namespace Rhino.Geometry
{
    /// A box aligned to Plane, spanning the X, Y, Z intervals in the plane's coordinates.
    [Serializable]
    public struct Box : IEquatable<Box>
    {
        Plane m_plane;
        Interval m_dx, m_dy, m_dz;

        public Box(Plane basePlane, Interval xSize, Interval ySize, Interval zSize)
        {
            m_plane = basePlane;
            m_dx = xSize; m_dy = ySize; m_dz = zSize;
        }

        public Box(BoundingBox bbox)
        {
            m_plane = Plane.WorldXY;
            m_dx = new Interval(bbox.Min.X, bbox.Max.X);
            m_dy = new Interval(bbox.Min.Y, bbox.Max.Y);
            m_dz = new Interval(bbox.Min.Z, bbox.Max.Z);
        }

        /// Plane-aligned box whose plane-space extents are the bounding box's.
        public Box(Plane basePlane, BoundingBox boundingbox)
        {
            m_plane = basePlane;
            m_dx = new Interval(boundingbox.Min.X, boundingbox.Max.X);
            m_dy = new Interval(boundingbox.Min.Y, boundingbox.Max.Y);
            m_dz = new Interval(boundingbox.Min.Z, boundingbox.Max.Z);
        }

        public static Box Unset => new Box(Plane.Unset, Interval.Unset, Interval.Unset, Interval.Unset);

        public Plane Plane { get => m_plane; set => m_plane = value; }
        public Interval X { get => m_dx; set => m_dx = value; }
        public Interval Y { get => m_dy; set => m_dy = value; }
        public Interval Z { get => m_dz; set => m_dz = value; }

        public bool IsValid => m_plane.IsValid && m_dx.IsValid && m_dy.IsValid && m_dz.IsValid &&
                               m_dx.T0 <= m_dx.T1 && m_dy.T0 <= m_dy.T1 && m_dz.T0 <= m_dz.T1;
        public Point3d Center => m_plane.PointAt(m_dx.Mid, m_dy.Mid, m_dz.Mid);

        /// World-axis-aligned box around the eight corners.
        public BoundingBox BoundingBox => IsValid ? new BoundingBox(GetCorners()) : BoundingBox.Empty;

        /// Eight corners: the bottom four (Z.T0) counter-clockwise from (X.T0, Y.T0), then the top four.
        public Point3d[] GetCorners()
        {
            var p = m_plane;
            return new[]
            {
                p.PointAt(m_dx.T0, m_dy.T0, m_dz.T0), p.PointAt(m_dx.T1, m_dy.T0, m_dz.T0),
                p.PointAt(m_dx.T1, m_dy.T1, m_dz.T0), p.PointAt(m_dx.T0, m_dy.T1, m_dz.T0),
                p.PointAt(m_dx.T0, m_dy.T0, m_dz.T1), p.PointAt(m_dx.T1, m_dy.T0, m_dz.T1),
                p.PointAt(m_dx.T1, m_dy.T1, m_dz.T1), p.PointAt(m_dx.T0, m_dy.T1, m_dz.T1),
            };
        }

        public bool Contains(BoundingBox box, bool strict)
        {
            var c = box.GetCorners();
            if (c == null || !IsValid) return false;
            foreach (var p in c)
            {
                m_plane.RemapToPlaneSpace(p, out Point3d q);
                if (!(m_dx.IncludesParameter(q.X, strict) && m_dy.IncludesParameter(q.Y, strict) && m_dz.IncludesParameter(q.Z, strict))) return false;
            }
            return true;
        }

        /// Only similarity transforms keep a box a box: the plane and the spans are carried over.
        public bool Transform(Transform xform)
        {
            var c = GetCorners();
            for (int i = 0; i < c.Length; i++) c[i] = xform * c[i];
            var p = new Plane(c[0], c[1] - c[0], c[3] - c[0]);
            if (!p.IsValid) return false;
            double lx = c[0].DistanceTo(c[1]), ly = c[0].DistanceTo(c[3]), lz = c[0].DistanceTo(c[4]);
            if (p.DistanceTo(c[4]) < 0.0) lz = -lz;
            m_plane = p;
            m_dx = new Interval(0.0, lx);
            m_dy = new Interval(0.0, ly);
            m_dz = lz >= 0.0 ? new Interval(0.0, lz) : new Interval(lz, 0.0);
            return true;
        }

        /// Six planar faces with outward normals, joined into one brep.
        public Brep ToBrep()
        {
            if (!IsValid) return null;
            var c = GetCorners();
            double tol = RhinoMath.ZeroTolerance;
            var faces = new[]
            {
                Brep.CreateFromCornerPoints(c[0], c[3], c[2], c[1], tol), // bottom
                Brep.CreateFromCornerPoints(c[0], c[1], c[5], c[4], tol), // front
                Brep.CreateFromCornerPoints(c[1], c[2], c[6], c[5], tol), // right
                Brep.CreateFromCornerPoints(c[2], c[3], c[7], c[6], tol), // back
                Brep.CreateFromCornerPoints(c[3], c[0], c[4], c[7], tol), // left
                Brep.CreateFromCornerPoints(c[4], c[5], c[6], c[7], tol), // top
            };
            var joined = Brep.JoinBreps(faces, tol);
            return joined != null && joined.Length > 0 ? joined[0] : null;
        }

        public bool Equals(Box other) => m_plane == other.m_plane && m_dx == other.m_dx && m_dy == other.m_dy && m_dz == other.m_dz;
    }
}
