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
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

        /// At least four points and the last equal to the first.
        public bool IsClosed => Count >= 4 && this[0] == this[Count - 1];

        public double Length
        {
            get
            {
                double d = 0.0;
                for (int i = 1; i < Count; i++) d += this[i - 1].DistanceTo(this[i]);
                return d;
            }
        }

        public Line[] GetSegments()
        {
            if (Count < 2) return null;
            var v = new Line[Count - 1];
            for (int i = 0; i < v.Length; i++) v[i] = new Line(this[i], this[i + 1]);
            return v;
        }

        public PolylineCurve ToPolylineCurve() => new PolylineCurve(this);

        public NurbsCurve ToNurbsCurve() => Count < 2 ? null : new PolylineCurve(this).ToNurbsCurve();
    }
}
