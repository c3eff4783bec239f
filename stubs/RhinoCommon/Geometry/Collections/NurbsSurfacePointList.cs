// Stand-in for RhinoCommon's Rhino.Geometry.Collections.NurbsSurfacePointList and NurbsSurfaceKnotList: only the members this project calls.
namespace Rhino.Geometry.Collections
{
    public class NurbsSurfacePointList
    {
        readonly NurbsSurface m_s;
        internal NurbsSurfacePointList(NurbsSurface s) { m_s = s; }

        public int CountU => m_s.CountU;
        public int CountV => m_s.CountV;
        public ControlPoint GetControlPoint(int u, int v) => new ControlPoint(m_s.Cv(u, v), m_s.m_cv[u, v][3]);
        public bool SetControlPoint(int u, int v, ControlPoint cp) { m_s.SetCv(u, v, cp.Location, cp.Weight); return true; }
        public bool GetPoint(int u, int v, out Point3d point) { point = m_s.Cv(u, v); return true; }
        public bool SetPoint(int u, int v, Point3d point) { m_s.SetCv(u, v, point, m_s.m_cv[u, v][3]); return true; }
        public bool SetPoint(int u, int v, Point3d point, double weight) { m_s.SetCv(u, v, point, weight); return true; }
        public double GetWeight(int u, int v) => m_s.m_cv[u, v][3];
    }

    public class NurbsSurfaceKnotList
    {
        readonly NurbsSurface m_s;
        readonly int m_dir;
        internal NurbsSurfaceKnotList(NurbsSurface s, int direction) { m_s = s; m_dir = direction; }

        double[] Knots => m_dir == 0 ? m_s.m_ku : m_s.m_kv;
        int Order => m_dir == 0 ? m_s.m_orderU : m_s.m_orderV;
        int CvCount => m_dir == 0 ? m_s.CountU : m_s.CountV;

        public int Count => Knots.Length;
        public double this[int index] { get => Knots[index]; set => Knots[index] = value; }
        public bool CreateUniformKnots(double knotSpacing)
        {
            if (knotSpacing <= 0) return false;
            var k = NurbsKit.ClampedUniform(Order, CvCount, knotSpacing);
            if (m_dir == 0) m_s.m_ku = k; else m_s.m_kv = k;
            return true;
        }
        public bool InsertKnot(double value) => InsertKnot(value, 1);
        public bool InsertKnot(double value, int multiplicity)
        {
            var d = m_s.Domain(m_dir);
            if (value <= d.T0 || value >= d.T1 || multiplicity < 1) return false;
            var rows = m_s.Rows(m_dir);
            foreach (var r in rows) if (!r.Knots.Insert(value, multiplicity)) return false;
            m_s.FromRows(m_dir, rows);
            return true;
        }
    }
}
