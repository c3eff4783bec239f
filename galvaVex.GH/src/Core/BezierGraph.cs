/*
 * BezierGraph holds between 2 and 11 control points in the unit square and treats the Bezier curve
 * they define as a function from x to y for a curve widget. Each edit that can move an end point
 * or add an unchecked point (SetPoint, InsertPoint, SetPoints, Read) passes the points through
 * Fit, so clamping and end pinning hold afterwards. ValueAt first finds the parameter whose x
 * matches the input with ParameterAtX, then evaluates y with the de Casteljau routine in PointAt.
 * The points can be exported as a Rhino NurbsCurve, or saved and restored through Grasshopper's
 * writer and reader under indexed "BezierX"/"BezierY" keys.
 */
using System;
using System.Collections.Generic;
using GH_IO.Serialization;
using Rhino.Geometry;

namespace galvaVex.GH.Core
{
    /// <summary>
    /// Math model for the interactive Bezier Curve widget (degree 1-10).
    ///
    /// Control points are kept in the unit square [0,1]x[0,1]; the first
    /// point always sits at x = 0 and the last one at x = 1.
    /// </summary>
    public class BezierGraph
    {
        public const int MIN_DEGREE = 1;
        public const int MAX_DEGREE = 10;

        private Point2d[] _cps;

        public BezierGraph()
        {
            // The default is a cubic with its end points at (0,0) and (1,1).
            _cps = new[]
            {
                new Point2d(0, 0),
                new Point2d(0.25, 0.1),
                new Point2d(0.75, 0.9),
                new Point2d(1, 1),
            };
        }

        public int Degree => _cps.Length - 1;

        public IList<Point2d> ControlPoints => Array.AsReadOnly(_cps);

        public bool IsEndPoint(int n_index) => n_index == 0 || n_index == _cps.Length - 1;

        public void SetPoint(int n_index, double d_x, double d_y)
        {
            // Out-of-range indices are ignored without error.
            if (n_index < 0 || n_index >= _cps.Length) return;
            _cps[n_index] = Fit(n_index, new Point2d(d_x, d_y));
        }

        /// <summary>Clamp a point into the unit square; end points are pinned to x = 0 / x = 1.</summary>
        private Point2d Fit(int n_index, Point2d pt)
        {
            // End points keep only their y, so SetPoint(0, 0.4, 1.2) stores (0, 1).
            double x = n_index == 0 ? 0.0 : n_index == _cps.Length - 1 ? 1.0 : Clamp01(pt.X);
            return new Point2d(x, Clamp01(pt.Y));
        }

        /// <summary>Insert a point, ordered by x. Returns its index, or -1 at maximum degree.</summary>
        public int InsertPoint(double d_x, double d_y)
        {
            if (Degree >= MAX_DEGREE) return -1;

            var clicked = new Point2d(Clamp01(d_x), Clamp01(d_y));
            // Placing the point just before the last one is the default; since the last point sits
            // at x = 1 and the clicked x is at most 1, the loop below breaks by the last index
            // anyway.
            int insertAt = _cps.Length - 1;
            for (int i = 1; i < _cps.Length; i++)
            {
                // The new point goes before the first point after index 0 whose x is not less than
                // its own; for x values 0, 0.25, 0.75, 1 and a click at x = 0.5, insertAt is 2.
                if (!(_cps[i].X < clicked.X)) { insertAt = i; break; }
            }

            var tmp = new List<Point2d>(_cps);
            tmp.Insert(insertAt, clicked);
            _cps = tmp.ToArray();
            for (int i = 0; i < _cps.Length; i++) _cps[i] = Fit(i, _cps[i]);
            return insertAt;
        }

        public bool RemovePoint(int n_index)
        {
            // Two points are both end points, so there is nothing removable; interior indices are
            // required below.
            if (Degree <= 1) return false;
            if (n_index <= 0 || n_index >= _cps.Length - 1) return false;
            var tmp = new List<Point2d>(_cps);
            tmp.RemoveAt(n_index);
            _cps = tmp.ToArray();
            return true;
        }

        public void SetPoints(IList<Point2d> v_points)
        {
            if (v_points == null || v_points.Count < 2) return;
            // Points past the eleventh are dropped, and Fit then pins the last kept point to x =
            // 1.
            int m = Math.Min(v_points.Count, MAX_DEGREE + 1);
            Point2d[] cp = new Point2d[m];
            for (int i = 0; i < m; i++) cp[i] = v_points[i];
            _cps = cp;
            for (int i = 0; i < _cps.Length; i++) _cps[i] = Fit(i, _cps[i]);
        }

        /// <summary>Evaluate the Bezier curve at parameter t (de Casteljau).</summary>
        public Point2d PointAt(double t)
        {
            t = Clamp01(t);
            int n = _cps.Length;
            var work = new Point2d[n];
            Array.Copy(_cps, work, n);
            // Each level replaces work[i] with the point at fraction t between work[i] and
            // work[i+1]; after n-1 levels work[0] is on the curve, e.g. degree 1 from (0,0) to
            // (1,1) at t = 0.5 gives (0.5, 0.5).
            for (int level = 1; level < n; level++)
            {
                for (int i = 0; i < n - level; i++)
                    work[i] = new Point2d(
                        work[i].X + (work[i + 1].X - work[i].X) * t,
                        work[i].Y + (work[i + 1].Y - work[i].Y) * t);
            }
            return work[0];
        }

        /// <summary>Value (y) at input x (clamped to [0,1]).</summary>
        public double ValueAt(double d_x) => PointAt(ParameterAtX(Clamp01(d_x))).Y;

        /// <summary>Parameter t in [0,1] where the curve's x coordinate equals d_x (Newton, then scan and bisection).</summary>
        private double ParameterAtX(double d_x)
        {
            // Starting at t = x is exact when x(t) = t, as for a line between the pinned end
            // points.
            double t = d_x;
            for (int iter = 0; iter < 12; iter++)
            {
                double f = PointAt(t).X - d_x;
                if (Math.Abs(f) < 1e-9) return t;
                double step = 1e-6;
                double tp = Math.Min(1.0, t + step);
                double tm = Math.Max(0.0, t - step);
                // Central difference for dx/dt; at t = 0 or t = 1 the clamped neighbours make it
                // one-sided.
                double d = (PointAt(tp).X - PointAt(tm).X) / (tp - tm);
                // A flat x derivative would make the Newton step blow up, so the search falls
                // through to the scan.
                if (Math.Abs(d) < 1e-12) break;
                double next = Clamp01(t - f / d);
                if (Math.Abs(next - t) < 1e-9) return next;
                t = next;
            }
            // The scan splits [0,1] into 64 steps and bisects the first one where x - d_x changes
            // sign.
            const int SCAN = 64;
            double prevT = 0.0;
            double prevF = PointAt(0.0).X - d_x;
            for (int k = 1; k <= SCAN; k++)
            {
                double tt = k / (double)SCAN;
                double f = PointAt(tt).X - d_x;
                if (prevF == 0.0) return prevT;
                if (prevF * f < 0.0)
                {
                    double lo = prevT, hi = tt;
                    for (int it = 0; it < 40; it++)
                    {
                        double mid = (lo + hi) / 2.0;
                        // Keeps the half whose ends still bracket the root; 40 halvings shrink a
                        // 1/64 interval below 1e-13.
                        if ((PointAt(lo).X - d_x) * (PointAt(mid).X - d_x) <= 0.0) hi = mid;
                        else lo = mid;
                    }
                    return (lo + hi) / 2.0;
                }
                prevT = tt;
                prevF = f;
            }
            // With no sign change found, the last Newton estimate is returned.
            return t;
        }

        /// <summary>
        /// With Degree + 1 points the NURBS curve is a single Bezier span, lying in the z = 0
        /// plane.
        /// </summary>
        public NurbsCurve ToCurve() => NurbsCurve.Create(false, Degree, ControlPoints3d());

        public List<Point3d> ControlPoints3d()
        {
            var result = new List<Point3d>(_cps.Length);
            foreach (var cp in _cps)
                result.Add(new Point3d(cp.X, cp.Y, 0.0));
            return result;
        }

        public void Write(GH_IWriter writer)
        {
            // The stored degree tells Read how many indexed coordinate pairs to expect.
            writer.SetInt32("BezierDegree", Degree);
            for (int i = 0; i < _cps.Length; i++)
            {
                writer.SetDouble("BezierX", i, _cps[i].X);
                writer.SetDouble("BezierY", i, _cps[i].Y);
            }
        }

        public void Read(GH_IReader reader)
        {
            int degree = 3;
            // Without a stored degree the current points are left unchanged.
            if (!reader.TryGetInt32("BezierDegree", ref degree)) return;
            degree = Clamp(degree, MIN_DEGREE, MAX_DEGREE);

            Point2d[] cp = new Point2d[degree + 1];
            for (int i = 0; i < cp.Length; i++)
            {
                double x = 0, y = 0;
                // A missing coordinate aborts the read; _cps is assigned only after every pair is
                // read, so a partial read leaves the old points intact.
                if (!reader.TryGetDouble("BezierX", i, ref x)) return;
                if (!reader.TryGetDouble("BezierY", i, ref y)) return;
                cp[i] = new Point2d(x, y);
            }
            _cps = cp;
            for (int i = 0; i < _cps.Length; i++) _cps[i] = Fit(i, _cps[i]);
        }

        private static double Clamp01(double v)
        {
            if (v < 0.0) return 0.0;
            if (v > 1.0) return 1.0;
            return v;
        }

        private static int Clamp(int v, int lo, int hi)
        {
            if (v < lo) return lo;
            if (v > hi) return hi;
            return v;
        }
    }
}
