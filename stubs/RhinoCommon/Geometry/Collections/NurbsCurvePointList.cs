// Stand-in for RhinoCommon's Rhino.Geometry.Collections.NurbsCurvePointList and NurbsCurveKnotList: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
    public class NurbsCurvePointList : IEnumerable<ControlPoint>
    {
        readonly NurbsCurve m_curve;
        internal NurbsCurvePointList(NurbsCurve curve) { m_curve = curve; }

        public int Count => m_curve.m_cv.Length;
        public ControlPoint this[int index]
        {
            get { var c = m_curve.m_cv[index]; return new ControlPoint(m_curve.Cv(index), c[3]); }
            set => m_curve.SetCv(index, value.Location, value.Weight);
        }
        public bool SetPoint(int index, Point3d point) { m_curve.SetCv(index, point, m_curve.m_cv[index][3]); return true; }
        public bool SetPoint(int index, Point3d point, double weight) { m_curve.SetCv(index, point, weight); return true; }
        public bool MakeNonRational()
        {
            for (int i = 0; i < Count; i++) { var p = m_curve.Cv(i); m_curve.m_cv[i] = new[] { p.X, p.Y, p.Z, 1.0 }; }
            m_curve.m_rational = false;
            return true;
        }
        public IEnumerator<ControlPoint> GetEnumerator() { for (int i = 0; i < Count; i++) yield return this[i]; }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NurbsCurveKnotList
    {
        readonly NurbsCurve m_curve;
        internal NurbsCurveKnotList(NurbsCurve curve) { m_curve = curve; }

        public int Count => m_curve.m_knots.Length;
        public double this[int index] { get => m_curve.m_knots[index]; set => m_curve.m_knots[index] = value; }
        public bool InsertKnot(double value) => Insert(value, 1);
        internal bool Insert(double value, int multiplicity)
        {
            var d = m_curve.Domain;
            if (value <= d.T0 || value >= d.T1 || multiplicity < 1) return false;
            int have = NurbsKit.Multiplicity(m_curve.m_knots, value);
            int add = Math.Min(multiplicity, m_curve.Degree - have);
            if (add <= 0) return true;
            NurbsKit.Insert(ref m_curve.m_knots, ref m_curve.m_cv, m_curve.m_order, value, add);
            return true;
        }
    }
}
