// Stand-in for RhinoCommon's Rhino.Collections.RhinoList<T> and Point3dList: only the members this project calls.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Collections
{
    /// A List<T> with Rhino's First/Last properties and Duplicate.
    [Serializable]
    public class RhinoList<T> : List<T>
    {
        public RhinoList() { }
        public RhinoList(int initialCapacity) : base(initialCapacity) { }
        public RhinoList(IEnumerable<T> collection) : base(collection) { }

        public T First
        {
            get => Count > 0 ? this[0] : default(T);
            set { if (Count > 0) this[0] = value; }
        }

        public T Last
        {
            get => Count > 0 ? this[Count - 1] : default(T);
            set { if (Count > 0) this[Count - 1] = value; }
        }

        public RhinoList<T> Duplicate() => new RhinoList<T>(this);
    }

    [Serializable]
    public class Point3dList : RhinoList<Point3d>
    {
        public Point3dList() { }
        public Point3dList(int initialCapacity) : base(initialCapacity) { }
        public Point3dList(IEnumerable<Point3d> collection) : base(collection) { }
        public Point3dList(params Point3d[] initialPoints) : base(initialPoints ?? new Point3d[0]) { }

        public void Add(double x, double y, double z) => Add(new Point3d(x, y, z));

        public BoundingBox BoundingBox => new BoundingBox(this);

        public void Transform(Transform xform)
        {
            for (int i = 0; i < Count; i++) this[i] = xform * this[i];
        }

        public void SetAllX(double xValue) { for (int i = 0; i < Count; i++) { var p = this[i]; p.X = xValue; this[i] = p; } }
        public void SetAllY(double yValue) { for (int i = 0; i < Count; i++) { var p = this[i]; p.Y = yValue; this[i] = p; } }
        public void SetAllZ(double zValue) { for (int i = 0; i < Count; i++) { var p = this[i]; p.Z = zValue; this[i] = p; } }

        public int ClosestIndex(Point3d testPoint) => ClosestIndexInList(this, testPoint);

        public new Point3dList Duplicate() => new Point3dList(this);

        public static int ClosestIndexInList(IList<Point3d> list, Point3d testPoint)
        {
            if (list == null || list.Count == 0) return -1;
            int best = -1;
            double d = double.MaxValue;
            for (int i = 0; i < list.Count; i++)
            {
                double e = list[i].DistanceToSquared(testPoint);
                if (e < d) { d = e; best = i; }
            }
            return best;
        }

        public static Point3d ClosestPointInList(IList<Point3d> list, Point3d testPoint)
        {
            int i = ClosestIndexInList(list, testPoint);
            if (i < 0) throw new ArgumentException("list must contain at least one point");
            return list[i];
        }
    }
}
