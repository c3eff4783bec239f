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
        /// <summary>
        /// Unlike RhinoCommon's RhinoList, this stub is a plain List&lt;T&gt; subclass and defines
        /// no First, Last or Duplicate members.
        /// </summary>
        public RhinoList() { }
        public RhinoList(IEnumerable<T> collection) : base(collection) { }
    }

    [Serializable]
    public class Point3dList : RhinoList<Point3d>
    {
        public Point3dList() { }
        public Point3dList(IEnumerable<Point3d> collection) : base(collection) { }

        public void Add(double x, double y, double z) => Add(new Point3d(x, y, z));

        public void Transform(Transform xform)
        {
            for (int i = 0; i < Count; i++) this[i] = xform * this[i];
        }

        public int ClosestIndex(Point3d testPoint) => ClosestIndexInList(this, testPoint);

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
    }
}
