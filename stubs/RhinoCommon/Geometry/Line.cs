// Stand-in for RhinoCommon's Rhino.Geometry.Line: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Rhino.Geometry
{
    /// A finite segment From -> To; parameter 0 at From, 1 at To.
    [Serializable]
    public struct Line : IEquatable<Line>
    {
        Point3d m_from, m_to;

        public Line(Point3d from, Point3d to) { m_from = from; m_to = to; }
        public Line(Point3d start, Vector3d span) { m_from = start; m_to = start + span; }
        public Line(Point3d start, Vector3d direction, double length)
        {
            var d = direction;
            if (!d.Unitize()) d = Vector3d.Zero;
            m_from = start;
            m_to = start + d * length;
        }
        public Line(double x0, double y0, double z0, double x1, double y1, double z1)
        {
            m_from = new Point3d(x0, y0, z0);
            m_to = new Point3d(x1, y1, z1);
        }

        public Point3d From { get => m_from; set => m_from = value; }
        public Point3d To { get => m_to; set => m_to = value; }

        public static Line Unset => new Line(Point3d.Unset, Point3d.Unset);

        public bool IsValid => m_from.IsValid && m_to.IsValid && m_from != m_to;

        /// Setting Length keeps From and moves To along the direction.
        public double Length
        {
            get => m_from.DistanceTo(m_to);
            set
            {
                var d = Direction;
                if (!d.Unitize()) d = Vector3d.XAxis;
                m_to = m_from + d * value;
            }
        }

        public Vector3d Direction => m_to - m_from;
        public Vector3d UnitTangent
        {
            get
            {
                var d = Direction;
                return d.Unitize() ? d : Vector3d.Zero;
            }
        }

        public BoundingBox BoundingBox => new BoundingBox(new[] { m_from, m_to });

        public Point3d PointAt(double t)
        {
            double s = 1.0 - t;
            return new Point3d(
                m_from.X == m_to.X ? m_from.X : s * m_from.X + t * m_to.X,
                m_from.Y == m_to.Y ? m_from.Y : s * m_from.Y + t * m_to.Y,
                m_from.Z == m_to.Z ? m_from.Z : s * m_from.Z + t * m_to.Z);
        }

        /// Parameter of the closest point on the infinite line (0 when the line is degenerate).
        public double ClosestParameter(Point3d testPoint)
        {
            var d = Direction;
            double dd = d * d;
            if (!(dd > 0.0)) return 0.0;
            // measure from the nearer end for accuracy
            if ((testPoint - m_from).SquareLength <= (testPoint - m_to).SquareLength)
                return ((testPoint - m_from) * d) / dd;
            return 1.0 + ((testPoint - m_to) * d) / dd;
        }

        public Point3d ClosestPoint(Point3d testPoint, bool limitToFiniteSegment)
        {
            double t = ClosestParameter(testPoint);
            if (limitToFiniteSegment) t = Math.Max(0.0, Math.Min(1.0, t));
            return PointAt(t);
        }

        public double DistanceTo(Point3d testPoint, bool limitToFiniteSegment) =>
            ClosestPoint(testPoint, limitToFiniteSegment).DistanceTo(testPoint);

        public bool Equals(Line other) => this == other;
        public override bool Equals(object obj) => obj is Line l && this == l;
        public override int GetHashCode() => m_from.GetHashCode() ^ (m_to.GetHashCode() * 397);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", m_from, m_to);

        public static bool operator ==(Line a, Line b) => a.m_from == b.m_from && a.m_to == b.m_to;
        public static bool operator !=(Line a, Line b) => !(a == b);
    }
}
