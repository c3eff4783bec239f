// Stand-in for RhinoCommon's Rhino.Geometry.Intersect.CurveIntersections and IntersectionEvent: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Intersect
{
    public class CurveIntersections : IEnumerable<IntersectionEvent>, IDisposable
    {
        readonly List<IntersectionEvent> m_events;
        internal CurveIntersections(List<IntersectionEvent> events) { m_events = events; }

        public int Count => m_events.Count;
        public IntersectionEvent this[int index] => m_events[index];
        public IEnumerator<IntersectionEvent> GetEnumerator() => m_events.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>
        /// Dispose does nothing in this stub; RhinoCommon's version frees the native event array.
        /// </summary>
        public void Dispose() { }
    }

    public class IntersectionEvent
    {
        internal bool m_overlap;

        public bool IsPoint => !m_overlap;
        public Point3d PointA { get; internal set; }
        public Point3d PointB { get; internal set; }
        public double ParameterA { get; internal set; }
    }
}
