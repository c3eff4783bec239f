// Stand-in for RhinoCommon's Rhino.Geometry.Morphs.FlowSpaceMorph: only the members this project calls.
// A point keeps its distance along the first curve and its offset in that curve's frame, and is placed at the
// same distance (or same fraction, when stretching is allowed) along the second curve in its frame.
using System;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry.Morphs
{
    public class FlowSpaceMorph : SpaceMorph
    {
        readonly Curve m_from, m_to;
        readonly bool m_preventStretching;
        readonly Vector3d m_upFrom, m_upTo;

        public FlowSpaceMorph(Curve curve0, Curve curve1, bool reverseCurve0, bool reverseCurve1, bool preventStretching)
        {
            m_from = curve0.DuplicateCurve(); m_to = curve1.DuplicateCurve();
            if (reverseCurve0) m_from.Reverse();
            if (reverseCurve1) m_to.Reverse();
            m_preventStretching = preventStretching;
            m_upTo = Up(m_to, Vector3d.Unset);
            m_upFrom = Up(m_from, m_upTo);
        }

        static Vector3d Up(Curve c, Vector3d hint)
        {
            if (!c.IsLinear() && c.TryGetPlane(out Plane p, 1e-6)) return p.ZAxis;
            var t = c.TangentAtStart;
            foreach (var cand in new[] { hint, new Vector3d(0, 0, 1), new Vector3d(1, 0, 0), new Vector3d(0, 1, 0) })
                if (cand.IsValid && !cand.IsZero && Math.Abs(K.Dot(K.Unit(cand), t)) < 0.99) return K.Unit(cand);
            return K.AnyPerp(t);
        }

        void Frame(Curve c, Vector3d up, double t, out Point3d o, out Vector3d x, out Vector3d y, out Vector3d z)
        {
            o = c.PointAt(t);
            z = c.TangentAt(t);
            y = K.SubV(up, K.Scale(z, K.Dot(up, z)));
            if (K.Len(y) < 1e-12) y = K.AnyPerp(z);
            y = K.Unit(y);
            x = K.Cross(y, z);
        }

        public override Point3d MorphPoint(Point3d point)
        {
            double t0 = m_from.ClosestParam(point);
            Frame(m_from, m_upFrom, t0, out var o0, out var x0, out var y0, out var z0);
            var d = K.Sub(point, o0);
            double a = K.Dot(d, x0), b = K.Dot(d, y0), c = K.Dot(d, z0);
            double len0 = m_from.GetLength(), len1 = m_to.GetLength();
            double s = Math.Abs(m_from.LengthOf(m_from.Domain.T0, t0));
            double s1 = m_preventStretching ? s : (len0 > 0 ? s / len0 * len1 : 0);
            double scale = m_preventStretching || len0 <= 0 ? 1.0 : len1 / len0;
            double extra = 0;
            if (s1 > len1) { extra = s1 - len1; s1 = len1; }
            if (!m_to.LengthParameter(Math.Max(0, s1), out double t1)) t1 = s1 <= 0 ? m_to.Domain.T0 : m_to.Domain.T1;
            Frame(m_to, m_upTo, t1, out var o1, out var x1, out var y1, out var z1);
            return K.Add(o1, K.AddV(K.AddV(K.Scale(x1, a), K.Scale(y1, b)), K.Scale(z1, c * scale + extra)));
        }
    }
}
