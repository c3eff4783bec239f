// Stand-in for RhinoCommon's Rhino.Geometry.BoundingBox: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    /// A world-axis-aligned box from Min to Max. Empty (Min > Max) is invalid.
    [Serializable]
    public struct BoundingBox : IEquatable<BoundingBox>
    {
        Point3d m_min, m_max;

        public BoundingBox(Point3d min, Point3d max) { m_min = min; m_max = max; }
        public BoundingBox(double minX, double minY, double minZ, double maxX, double maxY, double maxZ)
        {
            m_min = new Point3d(minX, minY, minZ);
            m_max = new Point3d(maxX, maxY, maxZ);
        }
        public BoundingBox(IEnumerable<Point3d> points)
        {
            m_min = Empty.m_min; m_max = Empty.m_max;
            if (points == null) return;
            foreach (var p in points) Union(p);
        }

        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));

        public Point3d Min { get => m_min; set => m_min = value; }
        public Point3d Max { get => m_max; set => m_max = value; }

        public bool IsValid => m_min.IsValid && m_max.IsValid && m_min.X <= m_max.X && m_min.Y <= m_max.Y && m_min.Z <= m_max.Z;
        public Point3d Center => new Point3d(0.5 * (m_min.X + m_max.X), 0.5 * (m_min.Y + m_max.Y), 0.5 * (m_min.Z + m_max.Z));
        public Vector3d Diagonal => m_max - m_min;

        /// Eight corners: the bottom (min Z) four counter-clockwise from Min, then the top four.
        public Point3d[] GetCorners()
        {
            if (!IsValid) return null;
            return new[]
            {
                new Point3d(m_min.X, m_min.Y, m_min.Z), new Point3d(m_max.X, m_min.Y, m_min.Z),
                new Point3d(m_max.X, m_max.Y, m_min.Z), new Point3d(m_min.X, m_max.Y, m_min.Z),
                new Point3d(m_min.X, m_min.Y, m_max.Z), new Point3d(m_max.X, m_min.Y, m_max.Z),
                new Point3d(m_max.X, m_max.Y, m_max.Z), new Point3d(m_min.X, m_max.Y, m_max.Z),
            };
        }

        /// Twelve edges: bottom four, top four, then the four verticals.
        public Line[] GetEdges()
        {
            var c = GetCorners();
            if (c == null) return null;
            return new[]
            {
                new Line(c[0], c[1]), new Line(c[1], c[2]), new Line(c[2], c[3]), new Line(c[3], c[0]),
                new Line(c[4], c[5]), new Line(c[5], c[6]), new Line(c[6], c[7]), new Line(c[7], c[4]),
                new Line(c[0], c[4]), new Line(c[1], c[5]), new Line(c[2], c[6]), new Line(c[3], c[7]),
            };
        }

        public Point3d ClosestPoint(Point3d point)
        {
            if (!IsValid) return Point3d.Unset;
            return new Point3d(Clamp(point.X, m_min.X, m_max.X), Clamp(point.Y, m_min.Y, m_max.Y), Clamp(point.Z, m_min.Z, m_max.Z));
        }

        static double Clamp(double v, double lo, double hi) => v < lo ? lo : (v > hi ? hi : v);

        public bool Contains(BoundingBox box) => IsValid && box.IsValid
            && m_min.X <= box.m_min.X && box.m_max.X <= m_max.X && m_min.Y <= box.m_min.Y && box.m_max.Y <= m_max.Y && m_min.Z <= box.m_min.Z && box.m_max.Z <= m_max.Z;

        public void Inflate(double amount)
        {
            if (!IsValid) return;
            m_min = new Point3d(m_min.X - amount, m_min.Y - amount, m_min.Z - amount);
            m_max = new Point3d(m_max.X + amount, m_max.Y + amount, m_max.Z + amount);
        }

        public void Union(BoundingBox other)
        {
            if (!other.IsValid) return;
            if (!IsValid) { this = other; return; }
            m_min = new Point3d(Math.Min(m_min.X, other.m_min.X), Math.Min(m_min.Y, other.m_min.Y), Math.Min(m_min.Z, other.m_min.Z));
            m_max = new Point3d(Math.Max(m_max.X, other.m_max.X), Math.Max(m_max.Y, other.m_max.Y), Math.Max(m_max.Z, other.m_max.Z));
        }

        public void Union(Point3d point)
        {
            if (!point.IsValid) return;
            Union(new BoundingBox(point, point));
        }

        public static BoundingBox Union(BoundingBox a, BoundingBox b) { a.Union(b); return a; }

        public static BoundingBox Intersection(BoundingBox a, BoundingBox b)
        {
            if (!a.IsValid || !b.IsValid) return Empty;
            var r = new BoundingBox(
                new Point3d(Math.Max(a.m_min.X, b.m_min.X), Math.Max(a.m_min.Y, b.m_min.Y), Math.Max(a.m_min.Z, b.m_min.Z)),
                new Point3d(Math.Min(a.m_max.X, b.m_max.X), Math.Min(a.m_max.Y, b.m_max.Y), Math.Min(a.m_max.Z, b.m_max.Z)));
            return r.IsValid ? r : Empty;
        }

        public bool Equals(BoundingBox other) => m_min == other.m_min && m_max == other.m_max;
    }
}
