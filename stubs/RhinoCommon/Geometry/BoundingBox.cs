// Stand-in for RhinoCommon's Rhino.Geometry.BoundingBox: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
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

        public Point3d ClosestPoint(Point3d point) => ClosestPoint(point, true);
        public Point3d ClosestPoint(Point3d point, bool includeInterior)
        {
            if (!IsValid) return Point3d.Unset;
            var p = new Point3d(Clamp(point.X, m_min.X, m_max.X), Clamp(point.Y, m_min.Y, m_max.Y), Clamp(point.Z, m_min.Z, m_max.Z));
            if (includeInterior || p != point) return p;
            // inside: push to the nearest face
            double[] dist = { point.X - m_min.X, m_max.X - point.X, point.Y - m_min.Y, m_max.Y - point.Y, point.Z - m_min.Z, m_max.Z - point.Z };
            int k = 0;
            for (int i = 1; i < 6; i++) if (dist[i] < dist[k]) k = i;
            switch (k)
            {
                case 0: p.X = m_min.X; break; case 1: p.X = m_max.X; break;
                case 2: p.Y = m_min.Y; break; case 3: p.Y = m_max.Y; break;
                case 4: p.Z = m_min.Z; break; default: p.Z = m_max.Z; break;
            }
            return p;
        }

        static double Clamp(double v, double lo, double hi) => v < lo ? lo : (v > hi ? hi : v);

        public bool Contains(Point3d point, bool strict)
        {
            if (!IsValid || !point.IsValid) return false;
            if (strict)
                return m_min.X < point.X && point.X < m_max.X && m_min.Y < point.Y && point.Y < m_max.Y && m_min.Z < point.Z && point.Z < m_max.Z;
            return m_min.X <= point.X && point.X <= m_max.X && m_min.Y <= point.Y && point.Y <= m_max.Y && m_min.Z <= point.Z && point.Z <= m_max.Z;
        }
        public bool Contains(BoundingBox box) => Contains(box, false);
        public bool Contains(BoundingBox box, bool strict) => box.IsValid && Contains(box.m_min, strict) && Contains(box.m_max, strict);

        public void Inflate(double amount) => Inflate(amount, amount, amount);
        public void Inflate(double xAmount, double yAmount, double zAmount)
        {
            if (!IsValid) return;
            m_min = new Point3d(m_min.X - xAmount, m_min.Y - yAmount, m_min.Z - zAmount);
            m_max = new Point3d(m_max.X + xAmount, m_max.Y + yAmount, m_max.Z + zAmount);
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
