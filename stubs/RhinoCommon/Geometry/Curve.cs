// Stand-in for RhinoCommon's Rhino.Geometry.Curve: only the members this project calls.
// Evaluation, length, division, closest point, planarity and containment run on sampled/exact maths;
// offsets, booleans, fillets and projections (kernel work) answer null or empty.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using K = Rhino.Geometry.GeometryKit;

namespace Rhino.Geometry
{
    public class Curve : GeometryBase
    {
        protected Curve() { }

        public override ObjectType ObjectType => ObjectType.Curve;
        /// <summary>
        /// This stub checks only that the domain is not empty. RhinoCommon's IsValid runs the full
        /// validity test on the curve's geometry.
        /// </summary>
        public override bool IsValid => Domain.T1 > Domain.T0 || Domain.T1 < Domain.T0;

        // ---- primitives overridden by the concrete curves -------------------------------------------------------
        public virtual Interval Domain { get => new Interval(0, 1); set { } }
        public virtual int Degree => 3;
        internal virtual int SpanCount => 1;
        internal virtual Point3d Eval(double t) => ToNurbsCurve()?.PointAt(t) ?? Point3d.Unset;
        internal virtual Vector3d[] Derivs(double t, int count, CurveEvaluationSide side)
        {
            var n = ToNurbsCurve();
            if (n != null) return n.Derivs(t, count, side);
            var r = new Vector3d[count + 1];
            r[0] = new Vector3d(Eval(t));
            return r;
        }
        public virtual NurbsCurve ToNurbsCurve() => null;
        public virtual bool Reverse() => false;
        internal virtual IEnumerable<double> SampleParams()
        {
            var d = Domain;
            int n = Math.Max(16, SpanCount * 16);
            for (int i = 0; i <= n; i++) yield return d.T0 + (d.T1 - d.T0) * i / n;
        }
        internal override IEnumerable<Point3d> HullPoints() => SampleParams().Select(Eval);
        public Curve DuplicateCurve() => (Curve)Duplicate();

        // ---- evaluation -----------------------------------------------------------------------------------------
        public Point3d PointAt(double t) => Eval(t);
        public Point3d PointAtStart => Eval(Domain.T0);
        public Point3d PointAtEnd => Eval(Domain.T1);
        public Point3d PointAtMid => Eval(0.5 * (Domain.T0 + Domain.T1));
        public Vector3d[] DerivativeAt(double t, int derivativeCount) => Derivs(t, derivativeCount, CurveEvaluationSide.Default);
        public Vector3d[] DerivativeAt(double t, int derivativeCount, CurveEvaluationSide side) => Derivs(t, derivativeCount, side);

        public Vector3d TangentAt(double t)
        {
            var d = Derivs(t, 2, CurveEvaluationSide.Default);
            var v = d[1];
            if (K.Len(v) < 1e-300) v = d[2];
            if (K.Len(v) < 1e-300)
            {
                var dom = Domain; double h = (dom.T1 - dom.T0) * 1e-6;
                double ta = Math.Max(dom.T0, t - h), tb = Math.Min(dom.T1, t + h);
                v = K.Sub(Eval(tb), Eval(ta));
            }
            return K.Unit(v);
        }
        public Vector3d TangentAtStart => TangentAt(Domain.T0);
        public Vector3d TangentAtEnd => TangentAt(Domain.T1);

        public Vector3d CurvatureAt(double t)
        {
            var d = Derivs(t, 2, CurveEvaluationSide.Default);
            return CurvatureOf(d[1], d[2]);
        }

        internal static Vector3d CurvatureOf(Vector3d d1, Vector3d d2)
        {
            double l2 = K.Dot(d1, d1);
            if (l2 <= 1e-300) return new Vector3d(0, 0, 0);
            var k = K.SubV(d2, K.Scale(d1, K.Dot(d1, d2) / l2));
            return K.Scale(k, 1.0 / l2);
        }

        public bool PerpendicularFrameAt(double t, out Plane plane)
        {
            var tan = TangentAt(t);
            plane = K.MakePlane(Eval(t), K.Cross(new Vector3d(0, 0, 1), tan).IsZero ? K.AnyPerp(tan) : K.Cross(new Vector3d(0, 0, 1), tan), tan);
            return K.Len(tan) > 0;
        }

        public Plane[] GetPerpendicularFrames(IEnumerable<double> parameters)
        {
            var ts = parameters?.ToArray();
            if (ts == null || ts.Length == 0) return null;
            var res = new Plane[ts.Length];
            PerpendicularFrameAt(ts[0], out res[0]);
            for (int i = 1; i < ts.Length; i++)
            {
                var tan = TangentAt(ts[i]);
                var x = res[i - 1].XAxis;
                x = K.SubV(x, K.Scale(tan, K.Dot(x, tan)));
                if (K.Len(x) < 1e-9) x = K.AnyPerp(tan);
                res[i] = K.MakePlane(Eval(ts[i]), x, tan);
            }
            return res;
        }

        // ---- length ---------------------------------------------------------------------------------------------
        internal virtual double LengthOf(double t0, double t1)
        {
            if (t1 == t0) return 0;
            double sign = 1;
            if (t1 < t0) { var tmp = t0; t0 = t1; t1 = tmp; sign = -1; }
            var cuts = new List<double> { t0 };
            foreach (var s in SpanBreaks()) if (s > t0 && s < t1) cuts.Add(s);
            cuts.Add(t1);
            double len = 0;
            for (int c = 0; c + 1 < cuts.Count; c++)
            {
                double a = cuts[c], b = cuts[c + 1];
                const int pieces = 8;
                for (int j = 0; j < pieces; j++)
                {
                    double pa = a + (b - a) * j / pieces, pb = a + (b - a) * (j + 1) / pieces;
                    for (int g = 0; g < 5; g++)
                    {
                        double t = pa + (pb - pa) * K.GaussX[g];
                        len += K.GaussW[g] * (pb - pa) * K.Len(Derivs(t, 1, CurveEvaluationSide.Default)[1]);
                    }
                }
            }
            return sign * len;
        }
        internal virtual IEnumerable<double> SpanBreaks() { yield break; }

        public double GetLength() => Math.Abs(LengthOf(Domain.T0, Domain.T1));
        public double GetLength(Interval subdomain) => Math.Abs(LengthOf(subdomain.T0, subdomain.T1));

        public bool LengthParameter(double segmentLength, out double t) => new ArcLength(this).Parameter(segmentLength, out t);
        public bool NormalizedLengthParameter(double s, out double t) { var a = new ArcLength(this); return a.Parameter(s * a.Total, out t); }

        /// <summary>Cumulative length over the curve's spans, for finding the parameter at a length.</summary>
        internal sealed class ArcLength
        {
            readonly Curve m_c;
            readonly List<double> m_t = new List<double>(), m_s = new List<double>();
            public double Total => m_s[m_s.Count - 1];
            public ArcLength(Curve c)
            {
                m_c = c;
                var d = c.Domain;
                var b = new List<double> { d.T0 };
                b.AddRange(c.SpanBreaks().Where(x => x > d.T0 && x < d.T1).OrderBy(x => x));
                b.Add(d.T1);
                m_t.Add(d.T0); m_s.Add(0);
                for (int i = 0; i + 1 < b.Count; i++)
                    for (int j = 1; j <= 4; j++)
                    {
                        double t = b[i] + (b[i + 1] - b[i]) * j / 4;
                        m_s.Add(m_s[m_s.Count - 1] + Math.Abs(c.LengthOf(m_t[m_t.Count - 1], t)));
                        m_t.Add(t);
                    }
            }
            public bool Parameter(double s, out double t)
            {
                t = m_t[0];
                double total = Total;
                if (s < -1e-12 || s > total * (1 + 1e-9) + 1e-12) return false;
                if (s <= 0) return true;
                if (s >= total) { t = m_t[m_t.Count - 1]; return true; }
                int k = m_s.BinarySearch(s);
                if (k >= 0) { t = m_t[k]; return true; }
                k = ~k - 1;
                double lo = m_t[k], hi = m_t[k + 1], need = s - m_s[k];
                double x = lo + (hi - lo) * need / Math.Max(1e-300, m_s[k + 1] - m_s[k]);
                for (int it = 0; it < 60; it++)
                {
                    double f = Math.Abs(m_c.LengthOf(m_t[k], x)) - need;
                    if (Math.Abs(f) <= 1e-13 * Math.Max(1, total)) break;
                    if (f > 0) hi = x; else lo = x;
                    double sp = K.Len(m_c.Derivs(x, 1, CurveEvaluationSide.Default)[1]);
                    double nx = sp > 0 ? x - f / sp : 0.5 * (lo + hi);
                    x = (nx > lo && nx < hi) ? nx : 0.5 * (lo + hi);
                    if (hi - lo <= 1e-15 * Math.Max(1, Math.Abs(x))) break;
                }
                t = x;
                return true;
            }
        }
        public Point3d PointAtNormalizedLength(double length) => NormalizedLengthParameter(length, out double t) ? Eval(t) : Point3d.Unset;

        // ---- division -------------------------------------------------------------------------------------------
        public double[] DivideByCount(int segmentCount, bool includeEnds)
        {
            if (segmentCount < 1) return null;
            var arc = new ArcLength(this);
            double total = arc.Total;
            if (total <= 0) return null;
            var res = new List<double>();
            int first = includeEnds ? 0 : 1;
            int last = segmentCount;
            if (IsClosed) last = segmentCount - 1;
            else if (!includeEnds) last = segmentCount - 1;
            for (int i = first; i <= last; i++)
            {
                if (i == 0) { res.Add(Domain.T0); continue; }
                if (i == segmentCount) { res.Add(Domain.T1); continue; }
                arc.Parameter(total * i / segmentCount, out double t);
                res.Add(t);
            }
            return res.ToArray();
        }
        public double[] DivideByCount(int segmentCount, bool includeEnds, out Point3d[] points)
        {
            var r = DivideByCount(segmentCount, includeEnds);
            points = r?.Select(Eval).ToArray();
            return r;
        }
        public double[] DivideByLength(double segmentLength, bool includeEnds) => DivideByLength(segmentLength, includeEnds, false);
        public double[] DivideByLength(double segmentLength, bool includeEnds, bool reverse)
        {
            if (segmentLength <= 0) return null;
            var arc = new ArcLength(this);
            double total = arc.Total;
            if (total < segmentLength) return null;
            var res = new List<double>();
            if (includeEnds) res.Add(reverse ? Domain.T1 : Domain.T0);
            for (double s = segmentLength; s < total - 1e-9 * Math.Max(1, total); s += segmentLength)
            {
                arc.Parameter(reverse ? total - s : s, out double t);
                res.Add(t);
            }
            if (includeEnds && !IsClosed && Math.Abs(total % segmentLength) < 1e-9 * Math.Max(1, total)) res.Add(reverse ? Domain.T0 : Domain.T1);
            if (reverse) res.Reverse();
            return res.ToArray();
        }

        public Point3d[] DivideEquidistant(double distance)
        {
            if (distance <= 0) return null;
            var d = Domain;
            var ts = DenseParams(400).ToArray();
            var res = new List<Point3d> { Eval(d.T0) };
            var cur = res[0];
            int i = 1;
            while (i < ts.Length)
            {
                // first sample beyond the distance from the current point
                while (i < ts.Length && K.Dist(Eval(ts[i]), cur) < distance) i++;
                if (i >= ts.Length) break;
                double lo = ts[i - 1], hi = ts[i];
                for (int it = 0; it < 60; it++)
                {
                    double m = 0.5 * (lo + hi);
                    if (K.Dist(Eval(m), cur) < distance) lo = m; else hi = m;
                }
                cur = Eval(hi);
                res.Add(cur);
                ts[i - 1] = hi;
            }
            return res.ToArray();
        }

        internal IEnumerable<double> DenseParams(int perCurve)
        {
            var d = Domain;
            var breaks = new List<double> { d.T0 };
            breaks.AddRange(SpanBreaks().Where(s => s > d.T0 && s < d.T1));
            breaks.Add(d.T1);
            int per = Math.Max(4, perCurve / Math.Max(1, breaks.Count - 1));
            yield return d.T0;
            for (int b = 0; b + 1 < breaks.Count; b++)
                for (int j = 1; j <= per; j++) yield return breaks[b] + (breaks[b + 1] - breaks[b]) * j / per;
        }

        // ---- closest point --------------------------------------------------------------------------------------
        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            t = ClosestParam(testPoint);
            return true;
        }

        internal virtual double ClosestParam(Point3d p)
        {
            var ts = DenseParams(200).ToArray();
            int best = 0; double bd = double.MaxValue;
            for (int i = 0; i < ts.Length; i++) { double dd = K.Dist(Eval(ts[i]), p); if (dd < bd) { bd = dd; best = i; } }
            double lo = ts[Math.Max(0, best - 1)], hi = ts[Math.Min(ts.Length - 1, best + 1)];
            // golden-section search on the bracket
            double gr = (Math.Sqrt(5) - 1) / 2;
            double c = hi - gr * (hi - lo), e = lo + gr * (hi - lo);
            double fc = K.Dist(Eval(c), p), fe = K.Dist(Eval(e), p);
            for (int i = 0; i < 100 && hi - lo > 1e-15 * Math.Max(1, Math.Abs(hi)); i++)
            {
                if (fc < fe) { hi = e; e = c; fe = fc; c = hi - gr * (hi - lo); fc = K.Dist(Eval(c), p); }
                else { lo = c; c = e; fc = fe; e = lo + gr * (hi - lo); fe = K.Dist(Eval(e), p); }
            }
            double tm = 0.5 * (lo + hi);
            double fm = K.Dist(Eval(tm), p);
            if (bd < fm) tm = ts[best];
            return tm;
        }

        public bool ClosestPoints(Curve otherCurve, out Point3d pointOnThisCurve, out Point3d pointOnOtherCurve)
        {
            pointOnThisCurve = Point3d.Unset; pointOnOtherCurve = Point3d.Unset;
            if (otherCurve == null) return false;
            var ta = DenseParams(100).ToArray(); var tb = otherCurve.DenseParams(100).ToArray();
            var pa = ta.Select(Eval).ToArray(); var pb = tb.Select(otherCurve.Eval).ToArray();
            double bd = double.MaxValue; int ia = 0, ib = 0;
            for (int i = 0; i < pa.Length; i++) for (int j = 0; j < pb.Length; j++) { double d = K.Dist(pa[i], pb[j]); if (d < bd) { bd = d; ia = i; ib = j; } }
            Point3d a = pa[ia], b = pb[ib];
            for (int it = 0; it < 50; it++)
            {
                double t1 = otherCurve.ClosestParam(a); b = otherCurve.Eval(t1);
                double t0 = ClosestParam(b); var na = Eval(t0);
                if (K.Dist(na, a) < 1e-12) { a = na; break; }
                a = na;
            }
            pointOnThisCurve = a; pointOnOtherCurve = b;
            return true;
        }

        // ---- shape queries --------------------------------------------------------------------------------------
        public virtual bool IsClosed
        {
            get
            {
                var a = PointAtStart; var b = PointAtEnd;
                double size = Math.Max(1.0, K.Dist(a, Eval(0.5 * (Domain.T0 + Domain.T1))));
                return K.Dist(a, b) <= 1e-10 * size && GetLength() > 0;
            }
        }
        public virtual bool IsPeriodic => false;

        internal List<Point3d> Samples(int n = 200) => DenseParams(n).Select(Eval).ToList();

        public bool IsPlanar(double tolerance) => TryGetPlane(out _, tolerance);
        public bool TryGetPlane(out Plane plane) => TryGetPlane(out plane, RhinoMath.ZeroTolerance);
        public virtual bool TryGetPlane(out Plane plane, double tolerance)
        {
            var pts = HullPoints().ToList();
            bool ok = K.FitPlane(pts, Math.Max(tolerance, 1e-12), out plane, out double dev);
            if (!ok) return plane.IsValid && pts.Count > 1; // a line lies in a plane
            if (dev > Math.Max(tolerance, 1e-10)) { plane = Plane.Unset; return false; }
            // a plane normal that leans to +Z (else +Y, else +X), whatever the curve's direction
            var z = plane.ZAxis;
            double lean = Math.Abs(z.Z) > 1e-9 ? z.Z : Math.Abs(z.Y) > 1e-9 ? z.Y : z.X;
            if (lean < 0) plane = new Plane(plane.Origin, plane.XAxis, -plane.YAxis);
            return true;
        }
        public bool IsInPlane(Plane testPlane, double tolerance)
        {
            double tol = Math.Max(tolerance, 1e-12);
            return Samples(100).All(p => Math.Abs(K.Dot(K.Sub(p, testPlane.Origin), K.Unit(testPlane.ZAxis))) <= tol);
        }

        public bool IsLinear() => IsLinear(RhinoMath.ZeroTolerance);
        public virtual bool IsLinear(double tolerance)
        {
            var a = PointAtStart; var b = PointAtEnd;
            double len = K.Dist(a, b);
            if (len <= 0) return false;
            var u = K.Unit(K.Sub(b, a));
            double tol = Math.Max(tolerance, 1e-10);
            foreach (var p in Samples(100))
            {
                var ap = K.Sub(p, a);
                if (K.Len(K.Cross(u, ap)) > tol) return false;
                double s = K.Dot(u, ap);
                if (s < -tol || s > len + tol) return false;
            }
            return true;
        }

        public virtual bool IsPolyline() => false;
        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = null;
            var pts = PolylinePoints();
            if (pts == null) return false;
            polyline = new Polyline(pts);
            return true;
        }
        internal virtual List<Point3d> PolylinePoints() => null;

        public bool IsArc() => TryGetArc(out _, RhinoMath.ZeroTolerance);
        public virtual bool TryGetArc(out Arc arc, double tolerance)
        {
            arc = Arc.Unset;
            var d = Domain;
            var a = PointAtStart; var m = Eval(0.5 * (d.T0 + d.T1)); var b = PointAtEnd;
            if (IsClosed)
            {
                if (!FitCircle(Eval(d.T0), Eval(d.T0 + (d.T1 - d.T0) / 3), Eval(d.T0 + 2 * (d.T1 - d.T0) / 3), out var circ)) return false;
                if (!OnCircle(circ, tolerance)) return false;
                arc = new Arc(circ, 2 * Math.PI);
                return true;
            }
            if (IsLinear(tolerance)) return false;
            var tryArc = new Arc(a, m, b);
            if (!tryArc.IsValid) return false;
            if (!OnCircle(new Circle(tryArc.Plane, tryArc.Radius), tolerance)) return false;
            arc = tryArc;
            return true;
        }
        bool OnCircle(Circle c, double tolerance)
        {
            double tol = Math.Max(tolerance, 1e-9 * Math.Max(1, c.Radius));
            foreach (var p in Samples(64))
            {
                var q = K.ToPlane(c.Plane, p);
                if (Math.Abs(q.Z) > tol) return false;
                if (Math.Abs(Math.Sqrt(q.X * q.X + q.Y * q.Y) - c.Radius) > tol) return false;
            }
            return true;
        }
        static bool FitCircle(Point3d a, Point3d b, Point3d c, out Circle circle)
        {
            var arc = new Arc(a, b, c);
            circle = arc.IsValid ? new Circle(arc.Plane, arc.Radius) : Circle.Unset;
            return arc.IsValid;
        }
        public bool IsCircle() => TryGetCircle(out _, RhinoMath.ZeroTolerance);
        public bool TryGetCircle(out Circle circle) => TryGetCircle(out circle, RhinoMath.ZeroTolerance);
        public bool TryGetCircle(out Circle circle, double tolerance)
        {
            circle = Circle.Unset;
            if (!IsClosed || !TryGetArc(out Arc a, tolerance)) return false;
            circle = new Circle(a.Plane, a.Radius);
            return true;
        }
        /// <summary>
        /// This stub recognises only circles as ellipses, with equal radii, so a true non-circular
        /// ellipse gives false. RhinoCommon also detects non-circular ellipses.
        /// </summary>
        public bool IsEllipse() => TryGetEllipse(out _);
        public bool TryGetEllipse(out Ellipse ellipse)
        {
            ellipse = new Ellipse();
            if (!TryGetCircle(out Circle c, RhinoMath.ZeroTolerance)) return false;
            ellipse = new Ellipse(c.Plane, c.Radius, c.Radius);
            return true;
        }

        /// <summary>Whether a point lies strictly inside this closed curve, seen in the plane.</summary>
        internal bool Encloses(Point3d testPoint, Plane plane, double tolerance)
        {
            if (!IsClosed) return false;
            var poly = Samples(400).Select(p => K.ToPlane(plane, p)).ToList();
            var q = K.ToPlane(plane, testPoint);
            double tol = Math.Max(tolerance, 1e-12);
            // boundary test with the true curve
            double tc = ClosestParam(testPoint);
            var onc = K.ToPlane(plane, Eval(tc));
            if (Math.Sqrt((onc.X - q.X) * (onc.X - q.X) + (onc.Y - q.Y) * (onc.Y - q.Y)) <= tol) return false;
            return InPolygon(poly, q.X, q.Y);
        }

        /// <summary>Where a point lies against this closed curve, seen in the plane.</summary>
        public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
        {
            if (!IsClosed || !testPoint.IsValid) return PointContainment.Unset;
            if (Encloses(testPoint, plane, tolerance)) return PointContainment.Inside;
            // Encloses is false on the curve too, so the curve is told apart by its distance in the plane
            var q = K.ToPlane(plane, testPoint);
            var onc = K.ToPlane(plane, Eval(ClosestParam(testPoint)));
            double d = Math.Sqrt((onc.X - q.X) * (onc.X - q.X) + (onc.Y - q.Y) * (onc.Y - q.Y));
            return d <= Math.Max(tolerance, 1e-12) ? PointContainment.Coincident : PointContainment.Outside;
        }

        internal static bool InPolygon(IList<Point3d> poly, double x, double y)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                var a = poly[i]; var b = poly[j];
                if ((a.Y > y) != (b.Y > y) && x < (b.X - a.X) * (y - a.Y) / (b.Y - a.Y) + a.X) inside = !inside;
            }
            return inside;
        }

        /// <summary>
        /// The continuity type is ignored in this stub. Only the parameters from Kinks count, and
        /// the base class has none, so a plain curve gives false. RhinoCommon looks for
        /// discontinuities of the requested type.
        /// </summary>
        public bool GetNextDiscontinuity(Continuity continuityType, double t0, double t1, out double t)
        {
            t = RhinoMath.UnsetValue;
            double lo = Math.Min(t0, t1), hi = Math.Max(t0, t1);
            foreach (var k in Kinks().OrderBy(x => t1 >= t0 ? x : -x))
            {
                if (k > lo && k < hi) { t = k; return true; }
            }
            return false;
        }
        internal virtual IEnumerable<double> Kinks() { yield break; }

        // ---- editing --------------------------------------------------------------------------------------------
        internal virtual bool SetStartPoint(Point3d point) => false;
        internal virtual bool SetEndPoint(Point3d point) => false;
        /// <summary>
        /// The base stub gives false unless a concrete curve overrides it. RhinoCommon moves the
        /// seam of a closed curve to t.
        /// </summary>
        public virtual bool ChangeClosedCurveSeam(double t) => false;
        public virtual Curve[] DuplicateSegments() => new[] { DuplicateCurve() };

        public virtual Curve Trim(double t0, double t1)
        {
            var n = ToNurbsCurve();
            return n?.Trim(t0, t1);
        }

        public Curve[] Split(IEnumerable<double> t)
        {
            var d = Domain;
            var ts = t.Where(x => x > d.T0 && x < d.T1).Distinct().OrderBy(x => x).ToList();
            if (ts.Count == 0) return new Curve[0];
            var res = new List<Curve>();
            double prev = d.T0;
            foreach (var x in ts) { var c = Trim(prev, x); if (c != null) res.Add(c); prev = x; }
            var last = Trim(prev, d.T1); if (last != null) res.Add(last);
            if (IsClosed && res.Count > 1)
            {
                var joined = JoinCurves(new[] { res[res.Count - 1], res[0] }, 0.0, true);
                if (joined != null && joined.Length == 1) { res[0] = joined[0]; res.RemoveAt(res.Count - 1); }
            }
            return res.ToArray();
        }

        /// <summary>
        /// This stub always gives null. RhinoCommon extends the curve end to meet the given
        /// geometry.
        /// </summary>
        public Curve Extend(CurveEnd side, CurveExtensionStyle style, IEnumerable<GeometryBase> geometry) => null;

        /// <summary>
        /// This stub ignores tolerance and cornerStyle and returns only what OffsetExact makes,
        /// which is null for the base class. RhinoCommon offsets any planar curve and honours the
        /// corner style.
        /// </summary>
        public Curve[] Offset(Plane plane, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
        {
            var r = OffsetExact(plane, distance);
            return r == null ? null : new[] { r };
        }
        public Curve[] Offset(Point3d directionPoint, Vector3d normal, double distance, double tolerance, CurveOffsetCornerStyle cornerStyle)
        {
            var plane = K.MakePlane(PointAtStart, K.AnyPerp(normal), normal);
            double t = ClosestParam(directionPoint);
            var side = K.Cross(TangentAt(t), K.Unit(normal));
            double sign = K.Dot(side, K.Sub(directionPoint, Eval(t))) >= 0 ? 1 : -1;
            return Offset(plane, sign * Math.Abs(distance), tolerance, cornerStyle);
        }
        internal virtual Curve OffsetExact(Plane plane, double distance) => null;

        /// <summary>
        /// All four arguments are ignored in this stub. It gives the exact polyline points when the
        /// curve has them, and otherwise a fixed number of samples: 32 per span, at least 32 in
        /// all. RhinoCommon sizes the segments from the tolerances and length limits.
        /// </summary>
        public PolylineCurve ToPolyline(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
        {
            var pl = PolylinePoints();
            if (pl != null) return new PolylineCurve(pl);
            int n = Math.Max(32, SpanCount * 32);
            return new PolylineCurve(DenseParams(n).Select(Eval));
        }

        public NurbsCurve Rebuild(int pointCount, int degree, bool preserveTangents)
        {
            if (pointCount < degree + 1 || degree < 1) return null;
            int m = Math.Max(pointCount * 8, 64);
            var ts = new List<double>();
            var d = Domain;
            var arc = new ArcLength(this);
            for (int i = 0; i <= m; i++) { arc.Parameter(arc.Total * i / m, out double t); ts.Add(t); }
            var pts = ts.Select(Eval).ToList();
            return NurbsCurve.LeastSquares(pts, pointCount, degree, IsClosed, preserveTangents ? TangentAtStart : Vector3d.Unset, preserveTangents ? TangentAtEnd : Vector3d.Unset);
        }
        /// <summary>
        /// This stub always gives null. RhinoCommon returns a simplified curve when one can be made
        /// within the tolerances.
        /// </summary>
        public Curve Simplify(CurveSimplifyOptions options, double distanceTolerance, double angleToleranceRadians) => null;
        /// <summary>
        /// This stub always gives null. RhinoCommon fits a curve of the given degree within
        /// fitTolerance.
        /// </summary>
        public Curve Fit(int degree, double fitTolerance, double angleTolerance) => null;

        // ---- statics --------------------------------------------------------------------------------------------
        public static Curve CreateControlPointCurve(IEnumerable<Point3d> points, int degree)
        {
            var pts = points?.ToList();
            if (pts == null || pts.Count < 2) return null;
            if (degree < 1) degree = 1;
            if (degree > pts.Count - 1) degree = pts.Count - 1;
            return NurbsCurve.Create(false, degree, pts);
        }

        public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree) => CreateInterpolatedCurve(points, degree, CurveKnotStyle.Uniform);
        public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree, CurveKnotStyle knots) => CreateInterpolatedCurve(points, degree, knots, Vector3d.Unset, Vector3d.Unset);
        public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree, CurveKnotStyle knots, Vector3d startTangent, Vector3d endTangent)
            => NurbsCurve.Interpolate(points?.ToList(), degree, knots, startTangent, endTangent);

        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves) => JoinCurves(inputCurves, 0.0, false);
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance) => JoinCurves(inputCurves, joinTolerance, false);
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance, bool preserveDirection)
        {
            if (inputCurves == null) return new Curve[0];
            double tol = joinTolerance > 0 ? joinTolerance : 2.0 * RhinoMath.SqrtEpsilon;
            var pool = inputCurves.Where(c => c != null).Select(c => c.DuplicateCurve()).ToList();
            var result = new List<Curve>();
            while (pool.Count > 0)
            {
                var chain = new List<Curve> { pool[0] };
                pool.RemoveAt(0);
                bool grew = true;
                while (grew && !(chain.Count > 0 && ChainClosed(chain, tol)))
                {
                    grew = false;
                    var head = chain[0].PointAtStart; var tail = chain[chain.Count - 1].PointAtEnd;
                    for (int i = 0; i < pool.Count; i++)
                    {
                        var c = pool[i];
                        if (K.Dist(c.PointAtStart, tail) <= tol) { chain.Add(c); }
                        else if (!preserveDirection && K.Dist(c.PointAtEnd, tail) <= tol) { c.Reverse(); chain.Add(c); }
                        else if (K.Dist(c.PointAtEnd, head) <= tol) { chain.Insert(0, c); }
                        else if (!preserveDirection && K.Dist(c.PointAtStart, head) <= tol) { c.Reverse(); chain.Insert(0, c); }
                        else continue;
                        pool.RemoveAt(i); grew = true; break;
                    }
                }
                if (chain.Count == 1) { result.Add(chain[0]); continue; }
                var pc = new PolyCurve();
                foreach (var c in chain) pc.AppendSegments(c);
                pc.CloseGaps(tol);
                result.Add(pc);
            }
            return result.ToArray();
        }
        static bool ChainClosed(List<Curve> chain, double tol) => (chain.Count > 1 || chain[0].IsClosed) && K.Dist(chain[0].PointAtStart, chain[chain.Count - 1].PointAtEnd) <= tol;

        /// <summary>Two tangent arcs (a biarc) from startPt along startDir to endPt along endDir.</summary>
        public static Curve CreateArcBlend(Point3d startPt, Vector3d startDir, Point3d endPt, Vector3d endDir, double controlPointLengthRatio)
        {
            // Both arcs get the same control-leg length d, which matches RhinoCommon for a
            // controlPointLengthRatio of 1.0. This stub ignores any other ratio, while RhinoCommon
            // uses it to set the ratio between the two legs.
            if (startDir.IsZero || endDir.IsZero || startPt.DistanceTo(endPt) <= 0) return null;
            var t0 = K.Unit(startDir); var t1 = K.Unit(endDir);
            var v = K.Sub(endPt, startPt);
            var t = K.AddV(t0, t1);
            double vt = K.Dot(v, t), vv = K.Dot(v, v), c = 1 - K.Dot(t0, t1);
            double d = c < 1e-12 ? (Math.Abs(K.Dot(v, t1)) < 1e-12 ? double.NaN : vv / (4 * K.Dot(v, t1))) : (-vt + Math.Sqrt(vt * vt + 2 * c * vv)) / (2 * c);
            if (double.IsNaN(d) || d <= 0) return null;
            var q0 = K.Add(startPt, K.Scale(t0, d)); var q1 = K.Add(endPt, K.Scale(t1, -d));
            var pm = K.Lerp(q0, q1, 0.5);
            var tm = K.Unit(K.Sub(q1, q0));
            Curve Piece(Point3d a, Vector3d ta, Point3d b)
            {
                var ab = K.Sub(b, a);
                if (K.Len(ab) <= 1e-14) return null;
                if (K.Len(K.Cross(K.Unit(ab), ta)) < 1e-12) return new LineCurve(a, b);
                var arc = new Arc(a, ta, b);
                return arc.IsValid ? new ArcCurve(arc) : new LineCurve(a, b);
            }
            var pc = new PolyCurve();
            var c0 = Piece(startPt, t0, pm); var c1 = Piece(pm, tm, endPt);
            if (c0 != null) pc.Append(c0);
            if (c1 != null) pc.Append(c1);
            return pc.SegmentCount == 0 ? null : pc;
        }
        /// <summary>
        /// This stub always gives an empty array. RhinoCommon builds the fillet arc and, as asked,
        /// trims and joins the curves.
        /// </summary>
        public static Curve[] CreateFilletCurves(Curve curve0, Point3d point0, Curve curve1, Point3d point1, double radius, bool join, bool trim, bool arcExtension, double tolerance, double angleTolerance) => new Curve[0];
        /// <summary>
        /// This stub always gives an empty array. RhinoCommon returns the outline of the union of
        /// the closed planar curves.
        /// </summary>
        public static Curve[] CreateBooleanUnion(IEnumerable<Curve> curves, double tolerance) => new Curve[0];
        /// <summary>
        /// This stub always gives null. RhinoCommon splits the plane into regions bounded by the
        /// curves.
        /// </summary>
        public static CurveBooleanRegions CreateBooleanRegions(IEnumerable<Curve> curves, Plane plane, bool combineRegions, double tolerance) => null;
        /// <summary>
        /// This stub always gives an empty array. RhinoCommon returns the outline curves of the
        /// text in the given font.
        /// </summary>
        public static Curve[] CreateTextOutlines(string text, string font, double textHeight, int textStyle, bool closeLoops, Plane plane, double smallCapsScale, double tolerance) => new Curve[0];

        /// <summary>
        /// This stub always gives an empty array. RhinoCommon projects the curves onto the Breps
        /// along the direction.
        /// </summary>
        public static Curve[] ProjectToBrep(IEnumerable<Curve> curves, IEnumerable<Brep> breps, Vector3d direction, double tolerance) => new Curve[0];

        public static bool DoDirectionsMatch(Curve curveA, Curve curveB)
        {
            if (curveA == null || curveB == null) return false;
            var d = curveA.Domain;
            double ta = 0.5 * (d.T0 + d.T1);
            double tb = curveB.ClosestParam(curveA.Eval(ta));
            return K.Dot(curveA.TangentAt(ta), curveB.TangentAt(tb)) >= 0;
        }

        /// <summary>
        /// The tolerance is ignored in this stub. It samples 200 parameters of curveA and measures
        /// to the closest point on curveB, so its extremes are at sampled points of A only.
        /// </summary>
        public static bool GetDistancesBetweenCurves(Curve curveA, Curve curveB, double tolerance,
            out double maxDistance, out double maxDistanceParameterA, out double maxDistanceParameterB,
            out double minDistance, out double minDistanceParameterA, out double minDistanceParameterB)
        {
            maxDistance = 0; maxDistanceParameterA = maxDistanceParameterB = 0;
            minDistance = double.MaxValue; minDistanceParameterA = minDistanceParameterB = 0;
            if (curveA == null || curveB == null) return false;
            foreach (var ta in curveA.DenseParams(200))
            {
                var p = curveA.Eval(ta);
                double tb = curveB.ClosestParam(p);
                double dd = K.Dist(p, curveB.Eval(tb));
                if (dd > maxDistance) { maxDistance = dd; maxDistanceParameterA = ta; maxDistanceParameterB = tb; }
                if (dd < minDistance) { minDistance = dd; minDistanceParameterA = ta; minDistanceParameterB = tb; }
            }
            return true;
        }
    }

    public enum Continuity { None = 0, C0_continuous = 1, C1_continuous = 2, C2_continuous = 3, G1_continuous = 4, G2_continuous = 5, C0_locus_continuous = 6, C1_locus_continuous = 7, C2_locus_continuous = 8, G1_locus_continuous = 9, G2_locus_continuous = 10, Cinfinity_continuous = 11, Gsmooth_continuous = 12 }

    public class CurveBooleanRegions : IDisposable
    {
        public int RegionCount => 0;
        public Curve[] RegionCurves(int regionIndex) => new Curve[0];
        public void Dispose() { }
    }
}
