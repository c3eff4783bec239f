// Stand-in for RhinoCommon's Rhino.Geometry.Interval: only the members this project calls.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
    /// A pair of numbers T0, T1; need not be increasing (Length is signed).
    [Serializable]
    public struct Interval : IEquatable<Interval>, IComparable<Interval>, IComparable
    {
        double m_t0, m_t1;

        public Interval(double t0, double t1) { m_t0 = t0; m_t1 = t1; }

        public double T0 { get => m_t0; set => m_t0 = value; }
        public double T1 { get => m_t1; set => m_t1 = value; }

        public static Interval Unset => new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue);

        public double Min => Math.Min(m_t0, m_t1);
        public double Max => Math.Max(m_t0, m_t1);
        public double Mid => 0.5 * (m_t0 + m_t1);
        public double Length => m_t1 - m_t0;
        public bool IsValid => RhinoMath.IsValidDouble(m_t0) && RhinoMath.IsValidDouble(m_t1);

        public double ParameterAt(double normalizedParameter) =>
            RhinoMath.IsValidDouble(normalizedParameter) ? (1.0 - normalizedParameter) * m_t0 + normalizedParameter * m_t1 : RhinoMath.UnsetValue;

        public double NormalizedParameterAt(double intervalParameter)
        {
            if (!RhinoMath.IsValidDouble(intervalParameter)) return RhinoMath.UnsetValue;
            double d = m_t1 - m_t0;
            if (d == 0.0) return intervalParameter == m_t0 ? 0.0 : RhinoMath.UnsetValue;
            return (intervalParameter - m_t0) / d;
        }

        public bool IncludesParameter(double t) => IncludesParameter(t, false);
        public bool IncludesParameter(double t, bool strict)
        {
            if (!RhinoMath.IsValidDouble(t) || !IsValid) return false;
            return strict ? (Min < t && t < Max) : (Min <= t && t <= Max);
        }

        public bool Equals(Interval other) => this == other;
        public override bool Equals(object obj) => obj is Interval i && this == i;
        public override int GetHashCode() => m_t0.GetHashCode() ^ (m_t1.GetHashCode() * 397);
        public int CompareTo(Interval other)
        {
            if (m_t0 < other.m_t0) return -1; if (m_t0 > other.m_t0) return 1;
            if (m_t1 < other.m_t1) return -1; if (m_t1 > other.m_t1) return 1;
            return 0;
        }
        public int CompareTo(object obj) => obj is Interval i ? CompareTo(i) : throw new ArgumentException("Input must be of type Interval", nameof(obj));

        public static bool operator ==(Interval a, Interval b) => a.m_t0 == b.m_t0 && a.m_t1 == b.m_t1;
        public static bool operator !=(Interval a, Interval b) => !(a == b);
    }
}
