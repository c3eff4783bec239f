// Stand-in for RhinoCommon's Rhino.Geometry.Polyline: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    /// An ordered list of points joined by straight segments; parameter i..i+1 runs along segment i.
    [Serializable]
    public class Polyline : Rhino.Collections.Point3dList
    {
        public Polyline() { }
        public Polyline(int initialCapacity) : base(initialCapacity) { }
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

        public int SegmentCount => Math.Max(0, Count - 1);

        /// At least four points and the last equal to the first.
        public bool IsClosed => Count >= 4 && this[0] == this[Count - 1];

        public bool IsClosedWithinTolerance(double tolerance) => Count >= 4 && this[0].DistanceTo(this[Count - 1]) <= tolerance;

        /// At least one segment, no invalid points, no zero-length segment; closed ones need three segments.
        public bool IsValid
        {
            get
            {
                if (Count < 2) return false;
                for (int i = 0; i < Count; i++) if (!this[i].IsValid) return false;
                for (int i = 1; i < Count; i++) if (this[i] == this[i - 1]) return false;
                if (Count < 4 && this[0] == this[Count - 1]) return false;
                return true;
            }
        }

        public double Length
        {
            get
            {
                double d = 0.0;
                for (int i = 1; i < Count; i++) d += this[i - 1].DistanceTo(this[i]);
                return d;
            }
        }

        public Line SegmentAt(int index)
        {
            if (index < 0 || index >= SegmentCount) return Line.Unset;
            return new Line(this[index], this[index + 1]);
        }

        public Line[] GetSegments()
        {
            if (Count < 2) return null;
            var v = new Line[Count - 1];
            for (int i = 0; i < v.Length; i++) v[i] = new Line(this[i], this[i + 1]);
            return v;
        }

        public Point3d PointAt(double t)
        {
            if (Count == 0) return Point3d.Unset;
            if (Count == 1) return this[0];
            int n = SegmentCount;
            int i = (int)Math.Floor(t);
            if (i < 0) i = 0; else if (i >= n) i = n - 1;
            return new Line(this[i], this[i + 1]).PointAt(t - i);
        }

        public Vector3d TangentAt(double t)
        {
            int n = SegmentCount;
            if (n < 1) return Vector3d.Unset;
            int i = (int)Math.Floor(t);
            if (i < 0) i = 0; else if (i >= n) i = n - 1;
            var d = this[i + 1] - this[i];
            d.Unitize();
            return d;
        }

        public double ClosestParameter(Point3d testPoint)
        {
            if (Count < 2) return 0.0;
            double best = double.MaxValue, tBest = 0.0;
            for (int i = 0; i < Count - 1; i++)
            {
                var seg = new Line(this[i], this[i + 1]);
                double t = seg.Direction.IsZero ? 0.0 : Math.Max(0.0, Math.Min(1.0, seg.ClosestParameter(testPoint)));
                double d = seg.PointAt(t).DistanceToSquared(testPoint);
                if (d < best) { best = d; tBest = i + t; }
            }
            return tBest;
        }

        public Point3d ClosestPoint(Point3d testPoint) => Count == 1 ? this[0] : PointAt(ClosestParameter(testPoint));

        /// Length-weighted centre of the segments (the vertex itself for a single point).
        public Point3d CenterPoint()
        {
            if (Count == 0) return Point3d.Unset;
            if (Count == 1) return this[0];
            double w = 0.0, x = 0.0, y = 0.0, z = 0.0;
            for (int i = 1; i < Count; i++)
            {
                double l = this[i - 1].DistanceTo(this[i]);
                var m = 0.5 * (this[i - 1] + this[i]);
                x += l * m.X; y += l * m.Y; z += l * m.Z; w += l;
            }
            if (w <= 0.0) return this[0];
            return new Point3d(x / w, y / w, z / w);
        }

        public new Polyline Duplicate() => new Polyline(this);

        /// Removes vertices that make segments no longer than the tolerance; returns how many went.
        public int DeleteShortSegments(double tolerance)
        {
            int before = Count;
            if (Count < 3) return 0;
            var keep = new List<Point3d> { this[0] };
            for (int i = 1; i < Count - 1; i++)
                if (keep[keep.Count - 1].DistanceTo(this[i]) > tolerance) keep.Add(this[i]);
            var last = this[Count - 1];
            if (keep.Count > 1 && keep[keep.Count - 1].DistanceTo(last) <= tolerance) keep[keep.Count - 1] = last;
            else keep.Add(last);
            Clear();
            AddRange(keep);
            return before - Count;
        }

        public PolylineCurve ToPolylineCurve() => new PolylineCurve(this);

        public NurbsCurve ToNurbsCurve() => Count < 2 ? null : new PolylineCurve(this).ToNurbsCurve() as NurbsCurve;
    }
}
