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
        public Interval(Interval other) { m_t0 = other.m_t0; m_t1 = other.m_t1; }

        public double T0 { get => m_t0; set => m_t0 = value; }
        public double T1 { get => m_t1; set => m_t1 = value; }
        public double this[int index]
        {
            get { if (index == 0) return m_t0; if (index == 1) return m_t1; throw new IndexOutOfRangeException(); }
            set { if (index == 0) m_t0 = value; else if (index == 1) m_t1 = value; else throw new IndexOutOfRangeException(); }
        }

        public static Interval Unset => new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue);

        public double Min => Math.Min(m_t0, m_t1);
        public double Max => Math.Max(m_t0, m_t1);
        public double Mid => 0.5 * (m_t0 + m_t1);
        public double Length => m_t1 - m_t0;
        public bool IsValid => RhinoMath.IsValidDouble(m_t0) && RhinoMath.IsValidDouble(m_t1);
        public bool IsSingleton => IsValid && m_t0 == m_t1;
        public bool IsIncreasing => IsValid && m_t0 < m_t1;
        public bool IsDecreasing => IsValid && m_t0 > m_t1;

        public double ParameterAt(double normalizedParameter) =>
            RhinoMath.IsValidDouble(normalizedParameter) ? (1.0 - normalizedParameter) * m_t0 + normalizedParameter * m_t1 : RhinoMath.UnsetValue;
        public Interval ParameterIntervalAt(Interval normalizedInterval) =>
            new Interval(ParameterAt(normalizedInterval.T0), ParameterAt(normalizedInterval.T1));

        public double NormalizedParameterAt(double intervalParameter)
        {
            if (!RhinoMath.IsValidDouble(intervalParameter)) return RhinoMath.UnsetValue;
            double d = m_t1 - m_t0;
            if (d == 0.0) return intervalParameter == m_t0 ? 0.0 : RhinoMath.UnsetValue;
            return (intervalParameter - m_t0) / d;
        }
        public Interval NormalizedIntervalAt(Interval intervalParameter) =>
            new Interval(NormalizedParameterAt(intervalParameter.T0), NormalizedParameterAt(intervalParameter.T1));

        public bool IncludesParameter(double t) => IncludesParameter(t, false);
        public bool IncludesParameter(double t, bool strict)
        {
            if (!RhinoMath.IsValidDouble(t) || !IsValid) return false;
            return strict ? (Min < t && t < Max) : (Min <= t && t <= Max);
        }
        public bool IncludesInterval(Interval interval) => IncludesInterval(interval, false);
        public bool IncludesInterval(Interval interval, bool strict) =>
            IncludesParameter(interval.m_t0, strict) && IncludesParameter(interval.m_t1, strict);

        public void Swap() { double t = m_t0; m_t0 = m_t1; m_t1 = t; }
        public void Reverse() { double t = m_t0; m_t0 = -m_t1; m_t1 = -t; }
        public void MakeIncreasing() { if (m_t0 > m_t1) Swap(); }
        public void Grow(double value)
        {
            if (!RhinoMath.IsValidDouble(value)) return;
            if (IsDecreasing) { Swap(); }
            if (m_t0 > value) m_t0 = value;
            if (m_t1 < value) m_t1 = value;
        }

        public bool EpsilonEquals(Interval other, double epsilon) =>
            RhinoMath.EpsilonEquals(m_t0, other.m_t0, epsilon) && RhinoMath.EpsilonEquals(m_t1, other.m_t1, epsilon);

        public static Interval FromUnion(Interval a, Interval b)
        {
            if (!a.IsValid) return b;
            if (!b.IsValid) return a;
            return new Interval(Math.Min(a.Min, b.Min), Math.Max(a.Max, b.Max));
        }
        public static Interval FromIntersection(Interval a, Interval b)
        {
            if (!a.IsValid || !b.IsValid) return Unset;
            double lo = Math.Max(a.Min, b.Min), hi = Math.Min(a.Max, b.Max);
            return lo <= hi ? new Interval(lo, hi) : Unset;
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
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", m_t0, m_t1);

        public static bool operator ==(Interval a, Interval b) => a.m_t0 == b.m_t0 && a.m_t1 == b.m_t1;
        public static bool operator !=(Interval a, Interval b) => !(a == b);
        public static bool operator <(Interval a, Interval b) => a.CompareTo(b) < 0;
        public static bool operator >(Interval a, Interval b) => a.CompareTo(b) > 0;
        public static bool operator <=(Interval a, Interval b) => a.CompareTo(b) <= 0;
        public static bool operator >=(Interval a, Interval b) => a.CompareTo(b) >= 0;
        public static Interval operator +(Interval i, double n) => new Interval(i.m_t0 + n, i.m_t1 + n);
        public static Interval operator +(double n, Interval i) => new Interval(i.m_t0 + n, i.m_t1 + n);
        public static Interval operator -(Interval i, double n) => new Interval(i.m_t0 - n, i.m_t1 - n);
        public static Interval operator -(double n, Interval i) => new Interval(n - i.m_t0, n - i.m_t1);
        public static Interval operator *(Interval i, double n) => new Interval(i.m_t0 * n, i.m_t1 * n);
        public static Interval operator *(double n, Interval i) => new Interval(i.m_t0 * n, i.m_t1 * n);
    }
}
