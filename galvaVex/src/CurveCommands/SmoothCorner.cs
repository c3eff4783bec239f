/*
 * Fits a planar degree-5 NURBS blend between curves a and b whose signed curvature follows a
 * target profile: a smoothstep ramp from each host curve's curvature to a constant turn/radius in
 * the middle. A seed polyline is built first, either a transition, arc and mirrored transition for
 * a corner, or the host ends plus an arc through a touch point for a full round. The seed is
 * least-squares fitted to a Layout of knots, read back as a variable vector, and refined by a
 * Levenberg–Marquardt loop over curvature residuals. The seed builders must run before SolveFrom
 * because they set m_turn, m_scale and m_corner or m_inside, which Build, Target and TouchGap
 * read. Results are kept only when the curvature ripple passes fixed cuts, and Solve repeats the
 * whole fit, rescaling the radius until the blend passes the arc midpoint.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace galvaVex.CurveCommands
{
    /// <summary>
    /// Holds one blend problem: the two host curves, the radius, the transition fraction and the
    /// control point count. Each static entry point creates a fresh instance per attempt, so the
    /// mutable seed state is not carried from one solve to the next.
    /// </summary>
    internal sealed class SmoothCorner
    {
        /// <summary>
        /// Order is DEGREE + 1 = 6 wherever a NurbsCurve is created, so a clamped knot vector here
        /// starts with five zeros and ends with five ones.
        /// </summary>
        private const int DEGREE = 5;
        /// <summary>
        /// Control point counts: 12 for corners (16 variables), 11 for full rounds (15 variables
        /// including the radius factor), and 10 for the doubled-knot seed layout.
        /// </summary>
        private const int COUNT_CORNER = 12;
        private const int COUNT_ROUND = 11;
        private const int COUNT_SEED = 10;
        /// <summary>
        /// Curvature samples per residual vector; the residual has SAMPLES + 1 entries, plus one in
        /// round mode.
        /// </summary>
        private const int SAMPLES = 300;
        /// <summary>
        /// Weight of curvature errors in the constant-curvature middle relative to those in the
        /// transitions.
        /// </summary>
        private const double W_ARC = 10;
        /// <summary>
        /// Quality at or above RETRY triggers the doubled-knot restart; quality at or above GIVE_UP
        /// rejects the result.
        /// </summary>
        private const double RETRY = 0.003;
        private const double GIVE_UP = 0.02;
        /// <summary>
        /// The transition factor is clamped to this range before m_f is derived from it.
        /// </summary>
        public const double LAMBDA_MIN = 0.05;
        public const double LAMBDA_MAX = 1.0;
        /// <summary>
        /// Solve stops rescaling the radius when corner distances agree within this fraction of the
        /// requested radius, or after MIDDLE_ITERATIONS fits.
        /// </summary>
        private const double MIDDLE_TOLERANCE = 1e-6;
        private const int MIDDLE_ITERATIONS = 6;
        /// <summary>
        /// Weight of the touch-gap residual; TOUCH_GIVE_UP is the largest gap, as a fraction of the
        /// radius, that Quality accepts.
        /// </summary>
        private const double W_TOUCH = 1000;
        private const int TOUCH_SAMPLES = 60;
        private const double TOUCH_GIVE_UP = 0.0001;

        /// <summary>
        /// Host curves: the blend leaves m_a and enters m_b; only X and Y of their geometry are
        /// used.
        /// </summary>
        private readonly Curve m_a;
        private readonly Curve m_b;
        /// <summary>
        /// Requested radius; in round mode the solved radius is m_r times exp of the last variable.
        /// </summary>
        private readonly double m_r;
        private readonly double m_lambda;
        /// <summary>
        /// Fraction of normalized arc length taken by each transition, lambda/(1+lambda): 0.2 for
        /// lambda 0.25, and 0.5 for lambda 1, where the two transitions meet and no constant part
        /// is left.
        /// </summary>
        private readonly double m_f;
        private readonly int m_count;

        // SolveFrom/Build state
        private double m_turn;
        /// <summary>
        /// Polyline length of the seed; ReadVariables divides the derivative variables by its
        /// powers and Build multiplies them back, so those variables stay near unit size.
        /// </summary>
        private double m_scale;
        /// <summary>
        /// Intersection of the two tangent lines; Solve measures both radii from it.
        /// </summary>
        private Point3d m_corner;
        // Full-round mode (SolveFullRound): open curve, middle point required.
        private readonly Curve m_middle;
        /// <summary>
        /// Unit vector from the touch point toward the round's center, used to orient the middle
        /// curve's normal in TouchGap.
        /// </summary>
        private Vector3d m_inside;

        /// <summary>
        /// middle is null in corner mode; a non-null middle switches RadiusOf, Residual, Quality
        /// and ReadVariables to round mode.
        /// </summary>
        private SmoothCorner(Curve a, Curve b, double f_radius, double f_lambda, int n_count, Curve middle = null)
        {
            m_a = a;
            m_b = b;
            m_r = f_radius;
            m_lambda = Math.Max(LAMBDA_MIN, Math.Min(LAMBDA_MAX, f_lambda));
            m_f = m_lambda / (1.0 + m_lambda);
            m_count = n_count;
            m_middle = middle;
        }

        /// <summary>
        /// Full round: a→middle→b through the given middle point, as one open NURBS.
        /// </summary>
        public static NurbsCurve SolveFullRound(Curve a, Curve middle, Curve b, Circle round,
            Point3d touchMiddle, double f_lambda, out double tA, out double tB)
        {
            // COUNT_ROUND control points; the round's radius is only the starting radius, since
            // round mode solves the radius as a variable.
            var smooth = new SmoothCorner(a, b, round.Radius, f_lambda, COUNT_ROUND, middle);
            var seed = smooth.RoundSeed(round, touchMiddle);
            // A null seed (an invalid arc through the three points, or a touch point at the
            // center) yields no curve and zero parameters.
            if (seed == null) { tA = tB = 0; return null; }
            return smooth.SolveFrom(seed, out tA, out tB);
        }

        /// <summary>
        /// Returns the last successful blend, with tA and tB its parameters on a and b, or null if
        /// the first fit fails; a later failing round leaves the previous result in place.
        /// </summary>
        public static NurbsCurve Solve(Curve a, Curve b, Curve arc, double f_radius, double f_lambda, out double tA, out double tB)
        {
            tA = tB = 0;
            // The result must pass through the arc's midpoint: the radius is adjusted until the
            // distance from the corner to the curve matches the distance to the midpoint.
            double f_parameter;
            // Midpoint by arc length, falling back to the parameter midpoint.
            if (!arc.NormalizedLengthParameter(0.5, out f_parameter)) f_parameter = arc.Domain.Mid;
            Point3d m = arc.PointAt(f_parameter);
            NurbsCurve result = null;
            double r = f_radius;
            for (int n = 0; n < MIDDLE_ITERATIONS; n++)
            {
                // A fresh instance per round, since StraightSeed stores m_corner and m_scale for
                // the current radius.
                var smooth = new SmoothCorner(a, b, r, f_lambda, COUNT_CORNER);
                double ta = 0, tb = 0;
                List<Point3d> seed = smooth.StraightSeed(arc);
                NurbsCurve f = seed == null ? null : smooth.SolveFrom(seed, out ta, out tb);
                if (f == null) break;
                result = f;
                tA = ta;
                tB = tb;
                double closest;
                if (!f.ClosestPoint(m, out closest)) break;
                double radiusC = smooth.m_corner.DistanceTo(m);
                double radiusCld = smooth.m_corner.DistanceTo(f.PointAt(closest));
                // Stop when the closest point already lies at the midpoint's distance from the
                // corner, or when that distance is not positive.
                if (!(radiusCld > 0) || Math.Abs(radiusCld - radiusC) < MIDDLE_TOLERANCE * f_radius) break;
                // Scale the radius by the distance ratio: a midpoint 10 from the corner and a
                // blend 9.5 from it give r times about 1.0526 for the next round.
                r *= radiusC / radiusCld;
            }
            return result;
        }

        // Fit the seed, then solve.
        private NurbsCurve SolveFrom(List<Point3d> v_seed, out double tA, out double tB)
        {
            tA = tB = 0;
            // Uniform interior knots, 1/7 to 6/7 for 12 control points.
            var layout = Layout.Uniform(m_count);
            // Initial variables from a least-squares fit; null when the seed has zero length or a
            // closest-point query fails.
            double[] v = FitPoints(layout, v_seed);
            if (v == null) return null;
            double e;
            // Refine with Levenberg–Marquardt against the curvature residuals on the same layout.
            v = Minimize(delegate(double[] v_0) { return Residual(layout, v_0); }, v, out e);
            double q = Quality(layout, v);
            // borderline: retry from a doubled-knot start and keep it if strictly better
            if (!(q < RETRY))
            {
                // Borderline fits (q not below RETRY, which also catches NaN) get a second start
                // from the doubled-knot layout, kept only if its quality is strictly lower.
                double[] v_doubled = ViaDoubleKnots(layout, v_seed);
                if (v_doubled != null)
                {
                    double e_doubled;
                    v_doubled = Minimize(delegate(double[] v_0) { return Residual(layout, v_0); }, v_doubled, out e_doubled);
                    double q_doubled = Quality(layout, v_doubled);
                    if (q_doubled < q) { v = v_doubled; q = q_doubled; }
                }
            }
            // reject results that fail the quality cut
            if (!(q < GIVE_UP)) return null;
            // Quality at or above GIVE_UP returned null just above; the built curve is returned
            // with v[0] and v[4], its attach parameters on a and b.
            NurbsCurve curve = Build(layout, v);
            if (curve == null || !curve.IsValid) return null;
            tA = v[0];
            tB = v[4];
            return curve;
        }

        // Ripple of the built curve; with a middle curve the result must also touch it
        // within tolerance.
        private double Quality(Layout layout, double[] v)
        {
            // The curve is rebuilt from v, so Quality can score variables that came from either
            // start.
            NurbsCurve h = Build(layout, v);
            double r = Ripple(h, RadiusOf(v));
            if (m_middle == null) return r;
            double gap;
            // A failed gap measurement, or a gap beyond TOUCH_GIVE_UP times the solved radius,
            // scores MaxValue, which fails both cuts in SolveFrom.
            if (!TouchGap(h, out gap) || Math.Abs(gap) > TOUCH_GIVE_UP * RadiusOf(v)) return double.MaxValue;
            return r;
        }

        // Round mode: the radius is m_r * exp(last variable).
        private double RadiusOf(double[] v)
        {
            // exp keeps the radius positive for any value the minimizer tries; the seed value 0
            // gives m_r itself.
            return m_middle == null ? m_r : m_r * Math.Exp(v[v.Length - 1]);
        }

        // z component of the planar cross product.
        private static double Cross(Vector3d a, Vector3d b)
        {
            // Positive when b turns counterclockwise from a in the XY plane.
            return a.X * b.Y - a.Y * b.X;
        }

        /// <summary>
        /// TangentAt is a unit vector, so its cross with the curvature vector gives signed
        /// curvature, positive for a left turn.
        /// </summary>
        private static double SignedCurvature(Curve curve, double t)
        {
            return Cross(curve.TangentAt(t), curve.CurvatureAt(t));
        }

        /// <summary>
        /// Point, unit tangent D, left normal N, signed curvature K and its arc-length derivative
        /// Ks at one curve parameter.
        /// </summary>
        private struct Frame
        {
            public Point3d P;
            public Vector3d D, N;
            public double K, Ks;        // dk/ds
        }

        /// <summary>
        /// t is clamped into the domain before anything is evaluated.
        /// </summary>
        private static Frame At(Curve curve, double t)
        {
            Interval domain = curve.Domain;
            t = Math.Max(domain.Min, Math.Min(domain.Max, t));
            var frame = new Frame { P = curve.PointAt(t), D = curve.TangentAt(t) };
            frame.N = new Vector3d(-frame.D.Y, frame.D.X, 0);
            frame.K = SignedCurvature(curve, t);
            // symmetric difference for dk/dt, converted to the arc-length derivative
            double h = 1e-5 * domain.Length;
            // Near an end the step is clipped, giving a one-sided difference over the shorter
            // interval.
            double lo = Math.Max(domain.Min, t - h), hi = Math.Min(domain.Max, t + h);
            double speed = curve.DerivativeAt(t, 1)[1].Length;
            // Dividing by the speed turns dk/dt into dk/ds; a zero speed or zero-width interval
            // gives Ks = 0.
            frame.Ks = hi > lo && speed > 0 ? (SignedCurvature(curve, hi) - SignedCurvature(curve, lo)) / ((hi - lo) * speed) : 0;
            return frame;
        }

        // Position and first three derivatives at a curve end from its frame and the speed terms.
        private static Vector3d[] EndDerivatives(Frame fr, double a, double b, double c)
        {
            // Chain rule for a point moving along a planar curve with ds/du = a, d2s/du2 = b,
            // d3s/du3 = c, using D' = K N and N' = -K D per arc length: the third derivative's D
            // part loses a cubed times K squared, and its N part collects 3abK plus a cubed times
            // Ks.
            return new[]
            {
                new Vector3d(fr.P),
                fr.D * a,
                fr.D * b + fr.N * (a * a * fr.K),
                fr.D * (c - a * a * a * fr.K * fr.K) + fr.N * (3.0 * a * b * fr.K + a * a * a * fr.Ks)
            };
        }

        // Control points from the variables: four at each end from the end derivatives, the rest free.
        private NurbsCurve Build(Layout layout, double[] v)
        {
            // Variables 1–3 and 5–7 are multiplied by powers of m_scale, undoing the division in
            // ReadVariables.
            double scale = m_scale;
            Vector3d[] da = EndDerivatives(At(m_a, v[0]), v[1] * scale, v[2] * scale * scale, v[3] * scale * scale * scale);
            Vector3d[] db = EndDerivatives(At(m_b, v[4]), v[5] * scale, v[6] * scale * scale, v[7] * scale * scale * scale);
            int tail = layout.Count;
            Point3d[] p = new Point3d[tail];
            // Head maps the first four control points to the value and first three derivatives at
            // t = 0, so solving it per coordinate gives the control points that reproduce a's end
            // derivatives; Tail does the same for the last four at t = 1.
            double[] hx = SolveLinear(layout.Head, new[] { da[0].X, da[1].X, da[2].X, da[3].X });
            double[] hy = SolveLinear(layout.Head, new[] { da[0].Y, da[1].Y, da[2].Y, da[3].Y });
            double[] tx = SolveLinear(layout.Tail, new[] { db[0].X, db[1].X, db[2].X, db[3].X });
            double[] ty = SolveLinear(layout.Tail, new[] { db[0].Y, db[1].Y, db[2].Y, db[3].Y });
            for (int i = 0; i < 4; i++)
            {
                p[i] = new Point3d(hx[i], hy[i], 0);
                p[tail - 4 + i] = new Point3d(tx[i], ty[i], 0);
            }
            // The remaining count − 8 control points come straight from variable pairs starting at
            // index 8; for 12 control points these are four points taken from v[8] to v[15].
            for (int i = 0; i < tail - 8; i++) p[4 + i] = new Point3d(v[8 + 2 * i], v[9 + 2 * i], 0);
            // The round-mode radius variable never enters the geometry, only the curvature
            // targets.
            NurbsCurve curve = new NurbsCurve(3, false, DEGREE + 1, tail);
            for (int i = 0; i < tail; i++) curve.Points.SetPoint(i, p[i]);
            layout.SetKnots(curve);
            return curve;
        }

        /// <summary>
        /// Quintic 6u^5 − 15u^4 + 10u^3: 0 at 0 and 1 at 1, with zero first and second derivatives
        /// at both ends.
        /// </summary>
        private static double Smoothstep(double u) { return u * u * u * (10 - 15 * u + 6 * u * u); }

        /// <summary>
        /// Target signed curvature at normalized arc length sig: ramps from kA over the first m_f,
        /// holds m_turn/radius, then ramps to kB over the last m_f; with m_f 0.2, sig 0.1 gives kA
        /// + (want − kA)·0.5.
        /// </summary>
        private double Target(double sig, double kA, double kB, double f_radius)
        {
            double want = m_turn / f_radius;
            if (sig < m_f) return kA + (want - kA) * Smoothstep(sig / m_f);
            if (sig > 1 - m_f) return kB + (want - kB) * Smoothstep((1 - sig) / m_f);
            return want;
        }

        /// <summary>
        /// Assumes the 0–1 knot domain set by Layout: evaluates n + 1 evenly spaced parameters,
        /// takes signed curvature cross(C', C'')/|C'|³ (0 where the speed vanishes), and
        /// accumulates length by the trapezoid rule with step 1/n.
        /// </summary>
        private static void Sample(NurbsCurve curve, int n, out double[] v_k, out double[] v_len)
        {
            v_k = new double[n + 1];
            v_len = new double[n + 1];
            double[] speed = new double[n + 1];
            for (int i = 0; i <= n; i++)
            {
                Vector3d[] der = curve.DerivativeAt((double)i / n, 2);
                double s = der[1].Length;
                speed[i] = s;
                v_k[i] = s > 1e-12 ? Cross(der[1], der[2]) / (s * s * s) : 0;
            }
            for (int i = 1; i <= n; i++) v_len[i] = v_len[i - 1] + 0.5 * (speed[i - 1] + speed[i]) / n;
        }

        // Sample the curve for a variable vector and assemble the residuals.
        // Round mode (m_middle != null) appends one gap residual for the middle curve.
        private double[] Residual(Layout layout, double[] v)
        {
            // Null marks a variable vector as unusable; Minimize treats it as a rejected step or
            // as a zero Jacobian column.
            if (!m_a.Domain.IncludesParameter(v[0]) || !m_b.Domain.IncludesParameter(v[4])) return null;
            // Positive end speeds keep the blend leaving a and entering b along their own
            // directions.
            if (v[1] <= 0 || v[5] <= 0) return null;     // forward only
            NurbsCurve nb = Build(layout, v);
            if (nb == null || !nb.IsValid) return null;
            double r = RadiusOf(v);
            // The targets ramp from the host curvatures at the current attach parameters.
            double ta = At(m_a, v[0]).K, tb = At(m_b, v[4]).K;
            double[] sig, len;
            Sample(nb, SAMPLES, out sig, out len);
            double arc = len[SAMPLES];
            if (!(arc > 0)) return null;
            int width = SAMPLES + 1 + (m_middle != null ? 1 : 0);
            double[] walk = new double[width];
            for (int i = 0; i <= SAMPLES; i++)
            {
                // Samples are placed by parameter but targeted by normalized arc length.
                double s = len[i] / arc;
                // Middle samples weigh W_ARC = 10 times as much as transition samples.
                double weight = s >= m_f && s <= 1 - m_f ? W_ARC : 1.0;
                // Multiplying by the radius makes the error dimensionless: a curvature off by 0.01
                // at radius 5 gives 0.05 before weighting.
                walk[i] = weight * (sig[i] - Target(s, ta, tb, r)) * r;
            }
            if (m_middle != null)
            {
                double gap;
                if (!TouchGap(nb, out gap)) return null;
                // The gap is scaled by the fixed m_r, not the solved radius, so this residual's
                // scale stays constant while the radius variable moves.
                walk[width - 1] = W_TOUCH * gap / m_r;       // relative to m_r
            }
            return walk;
        }

        // Signed gap of the curve above the middle curve, measured along the middle curve's
        // normal oriented toward the inside; the minimum over the samples, refined by a parabola.
        private bool TouchGap(NurbsCurve curve, out double gap)
        {
            // Needs m_inside from RoundSeed. Samples 61 parameters from 0.05 to 0.95, staying off
            // the ends, which lie on a and b; returns false if any closest-point query fails.
            gap = 0;
            double[] height = new double[TOUCH_SAMPLES + 1];
            int at = -1;
            for (int i = 0; i <= TOUCH_SAMPLES; i++)
            {
                Point3d p = curve.PointAt(0.05 + 0.9 * i / TOUCH_SAMPLES);
                double t;
                if (!m_middle.ClosestPoint(p, out t)) return false;
                Point3d m = m_middle.PointAt(t);
                Vector3d tangent = m_middle.TangentAt(t);
                Vector3d normal = new Vector3d(-tangent.Y, tangent.X, 0);
                // Flip the normal toward the inside, so a positive height means the blend lies on
                // the center's side of the middle curve.
                if (normal * m_inside < 0) normal = -normal;
                height[i] = (p - m) * normal;
                if (at < 0 || height[i] < height[at]) at = i;
            }
            gap = height[at];
            if (at > 0 && at < TOUCH_SAMPLES)
            {
                double a = height[at - 1], b = height[at], c = height[at + 1];
                double denominator = a - 2 * b + c;
                // Vertex of the parabola through the three samples around the minimum, used only
                // when that parabola opens upward; at either end sample the raw minimum stands.
                if (denominator > 0) gap = b - (c - a) * (c - a) / (8 * denominator);
            }
            return true;
        }

        // Curvature ripple over the inner part of the curve; MaxValue if the curvature strays
        // too far from the target anywhere.
        private double Ripple(NurbsCurve curve, double f_radius)
        {
            // Uses 1000 samples, and the blend's own end curvatures as the ends of the target
            // ramps.
            if (curve == null || !curve.IsValid) return double.MaxValue;
            double[] kappa, length;
            Sample(curve, 1000, out kappa, out length);
            double arc = length[length.Length - 1];
            double ta = SignedCurvature(curve, 0), tb = SignedCurvature(curve, 1);
            double peak = double.MaxValue, dent = double.MinValue, straight = 0;
            for (int i = 0; i < kappa.Length; i++)
            {
                double s = length[i] / arc;
                // straight is the largest curvature error times the radius over the whole curve;
                // any value above 0.1 rejects the fit.
                straight = Math.Max(straight, Math.Abs(kappa[i] - Target(s, ta, tb, f_radius)) * f_radius);
                // With m_f at 0.5 (lambda 1) this skips every sample.
                if (s < m_f + 0.01 || s > 1 - m_f - 0.01) continue;     // skip the transitions
                // Normalized so that exactly the target curvature gives 1 for either turn
                // direction.
                double turn = kappa[i] * f_radius * m_turn;
                peak = Math.Min(peak, turn);
                dent = Math.Max(dent, turn);
            }
            if (straight > 0.1) return double.MaxValue;
            // Half the spread of the normalized middle curvature, so 0.98 to 1.02 gives 0.02; when
            // no middle sample was seen, peak stays above dent and the overall deviation is
            // returned instead.
            return dent < peak ? straight : (dent - peak) / 2.0;
        }

        // Seed for a corner: Euler transition from a, circular arc, mirrored transition back
        // to b.  Sets m_turn, m_corner and m_scale.
        private List<Point3d> StraightSeed(Curve arc)
        {
            // orient the arc so its first end is the one met from a
            Point3d start = arc.PointAtStart, end = arc.PointAtEnd;
            // Swap so start is the arc end nearer a's end, whichever way the arc runs.
            if (start.DistanceTo(m_a.PointAtEnd) > end.DistanceTo(m_a.PointAtEnd))
            { Point3d swap = start; start = end; end = swap; }
            double ta, tb;
            if (!m_a.ClosestPoint(start, out ta) || !m_b.ClosestPoint(end, out tb)) return null;
            Vector3d da = m_a.TangentAt(ta), db = m_b.TangentAt(tb);
            double cross = Cross(da, db);
            // Nearly parallel tangents leave no corner to round.
            if (Math.Abs(cross) < 1e-9) return null;        // straight join
            m_turn = cross > 0 ? 1 : -1;
            // theta is the turning angle between the unit tangents; the dot product is clamped
            // into acos's domain.
            double theta = Math.Acos(Math.Max(-1.0, Math.Min(1.0, da * db)));
            Point3d corner;
            // The corner is where a's tangent line at start meets b's tangent line at end; ta is
            // reused as the parameter on the first line.
            if (!Intersection.LineLine(new Line(start, start + da), new Line(end, end + db), out ta, out _)) return null;
            corner = new Line(start, start + da).PointAt(ta);
            m_corner = corner;

            double radius = m_r;
            // Transition length lenf = lambda·radius·theta: lambda 0.5, radius 10 and a right
            // angle give about 7.85.
            double lenf = m_lambda * radius * theta, r = radius;
            // Heading angle along the transition; its derivative divided by lenf is (3u² − 2u³)/r,
            // so curvature rises from 0 to 1/r with zero slope at both ends, and the end heading
            // is lenf/(2r).
            Func<double, double> f_phi = delegate(double u) { return (lenf / r) * (u * u * u - u * u * u * u / 2); };
            double xs = 0, ys = 0;
            int fine = 2000;
            double h = 1.0 / fine;
            List<Point2d> rel = new List<Point2d>(fine + 1) { new Point2d(0, 0) };
            // Simpson's rule over 2000 steps integrates the heading into points, x along da and y
            // along the left normal, stored in rel.
            for (int i = 0; i < fine; i++)
            {
                double u0 = i * h, um = (i + 0.5) * h, u1 = (i + 1) * h;
                xs += lenf * h * (Math.Cos(f_phi(u0)) + 4 * Math.Cos(f_phi(um)) + Math.Cos(f_phi(u1))) / 6.0;
                ys += lenf * h * (Math.Sin(f_phi(u0)) + 4 * Math.Sin(f_phi(um)) + Math.Sin(f_phi(u1))) / 6.0;
                rel.Add(new Point2d(xs, ys));
            }
            double beta = f_phi(1);
            Point2d p2 = rel[fine];
            // Center of the circle of the given radius tangent at the transition's end, in the
            // same frame: back along the end heading by its sine and out by its cosine.
            double alpha = p2.X - radius * Math.Sin(beta);      // arc center along the tangent
            double y_t = p2.Y + radius * Math.Cos(beta);      // arc center off the tangent
            // The symmetric seed puts the center on the corner's bisector, so its foot on a's
            // tangent line lies y_t·tan(theta/2) before the corner and the transition starts l_end
            // before the corner.
            double l_end = alpha + y_t * Math.Tan(theta / 2);
            // Normal toward the side the curve turns to.
            Vector3d normal = new Vector3d(-da.Y, da.X, 0) * m_turn;
            Point3d t_start = corner - da * l_end;              // start of the transition
            Point3d t_center = t_start + da * alpha + normal * y_t;
            // mirror axis through the corner
            Vector3d segment = db - da;
            // Reflection across the line through the corner along db − da maps the backward
            // direction −da onto db, carrying the a-side transition onto the b side; equal
            // tangents would fail here but were excluded above.
            if (!segment.Unitize()) return null;
            Func<Point3d, Point3d> mirror = delegate(Point3d p)
            {
                Vector3d s = p - corner;
                return corner + segment * (2 * (s * segment)) - s;
            };
            // seed: transition, arc, mirrored transition
            var seed = new List<Point3d>();
            // Every 25th of the 2001 transition points, 81 in all.
            for (int i = 0; i <= fine; i += 25)
                seed.Add(t_start + da * rel[i].X + normal * rel[i].Y);
            Point3d foot = t_start + da * p2.X + normal * p2.Y;
            Point3d foot_mirror = mirror(foot);
            double a0 = Math.Atan2(foot.Y - t_center.Y, foot.X - t_center.X);
            // Sweep angle around t_center from the transition's end to its mirror image.
            double arcslope = Math.Atan2(foot_mirror.Y - t_center.Y, foot_mirror.X - t_center.X) - a0;
            // walk the shorter way around
            while (arcslope > Math.PI) arcslope -= 2 * Math.PI;
            while (arcslope < -Math.PI) arcslope += 2 * Math.PI;
            // Arc interior: 59 points at steps of 1/60 of the sweep, ending one step before the
            // mirrored foot.
            var arccount = new List<Point3d>(seed);
            for (int i = 1; i < TOUCH_SAMPLES; i++)
            {
                double a = a0 + arcslope * i / 60.0;
                arccount.Add(new Point3d(t_center.X + radius * Math.Cos(a), t_center.Y + radius * Math.Sin(a), 0));
            }
            // Mirrored transition in reverse order, so the polyline runs from a to b.
            for (int i = seed.Count - 1; i >= 0; i--) arccount.Add(mirror(seed[i]));
            // m_scale is the seed polyline length, read by ReadVariables and by every Build.
            m_scale = 0;
            for (int i = 1; i < arccount.Count; i++) m_scale += arccount[i].DistanceTo(arccount[i - 1]);
            return arccount;
        }

        // Seed for a full round: the end of a, the arc through the middle point, the start of b.
        // Sets m_turn, m_inside and m_scale.
        private List<Point3d> RoundSeed(Circle round, Point3d touchMiddle)
        {
            // The blend is seeded from a's end through touchMiddle to b's start.
            Point3d mA = m_a.PointAtEnd, mB = m_b.PointAtStart;
            Arc arcToMiddle = new Arc(mA, touchMiddle, mB);
            if (!arcToMiddle.IsValid) return null;
            Vector3d tA = m_a.TangentAt(m_a.Domain.Max);
            // Turn sign from which side of a's end tangent the round's center lies.
            m_turn = Cross(tA, round.Center - mA) > 0 ? 1 : -1;
            m_inside = round.Center - touchMiddle;
            if (!m_inside.Unitize()) return null;
            // theta is a length here: lambda·radius·sweep angle, capped at 90% of each host
            // curve's length.
            double theta = m_lambda * round.Radius * arcToMiddle.Angle;
            double in_lengthA = Math.Min(theta, 0.9 * m_a.GetLength()), in_lengthB = Math.Min(theta, 0.9 * m_b.GetLength());
            var open = new List<Point3d>();
            double pieceA = m_a.GetLength();
            // 15 points on a, spread over its last in_lengthA and stopping one step short of a's
            // end; points whose length parameter fails are skipped.
            for (int i = 0; i < 15; i++)
            {
                double s;
                if (m_a.LengthParameter(pieceA - in_lengthA * (1.0 - (double)i / 15), out s)) open.Add(m_a.PointAt(s));
            }
            var piece = new ArcCurve(arcToMiddle);
            // 61 arc points from a's end through the touch point to b's start.
            for (int i = 0; i <= TOUCH_SAMPLES; i++) open.Add(piece.PointAt(piece.Domain.ParameterAt((double)i / TOUCH_SAMPLES)));
            // 15 points on b, from in_lengthB/15 to in_lengthB.
            for (int i = 1; i <= 15; i++)
            {
                double s;
                if (m_b.LengthParameter(in_lengthB * i / 15, out s)) open.Add(m_b.PointAt(s));
            }
            m_scale = 0;
            for (int i = 1; i < open.Count; i++) m_scale += open[i].DistanceTo(open[i - 1]);
            return open;
        }

        // Least-squares fit of the layout's curve to the points over normalized chord length,
        // read back as variables.
        private double[] FitPoints(Layout layout, List<Point3d> v_points)
        {
            // Chord-length parameter t = cum/total: three points spaced 3 and 1 apart get 0, 0.75
            // and 1.
            int count = layout.Count;
            double[] cum = new double[v_points.Count];
            for (int i = 1; i < v_points.Count; i++) cum[i] = cum[i - 1] + v_points[i].DistanceTo(v_points[i - 1]);
            double total = cum[cum.Length - 1];
            if (!(total > 0)) return null;
            double[,] normal = new double[count, count];
            double[] rhsX_0 = new double[count], rhsY_0 = new double[count];
            double[] basis = new double[count];
            for (int p = 0; p < v_points.Count; p++)
            {
                double t = cum[p] / total;
                // The X coordinate of each unit basis curve is that B-spline basis function's
                // value at t.
                for (int i = 0; i < count; i++) basis[i] = layout.Basis[i].PointAt(t).X;
                for (int i = 0; i < count; i++)
                {
                    // Zero basis values contribute nothing to the sums, so skipping them only
                    // saves work.
                    if (basis[i] == 0) continue;
                    rhsX_0[i] += basis[i] * v_points[p].X;
                    rhsY_0[i] += basis[i] * v_points[p].Y;
                    // Accumulates the normal equations BᵀB c = Bᵀp for X and Y, sharing one
                    // matrix.
                    for (int j = 0; j < count; j++) normal[i, j] += basis[i] * basis[j];
                }
            }
            double[] px = SolveLinear(normal, rhsX_0);
            double[] py = SolveLinear(normal, rhsY_0);
            NurbsCurve cp = new NurbsCurve(3, false, DEGREE + 1, count);
            for (int i = 0; i < count; i++) cp.Points.SetPoint(i, new Point3d(px[i], py[i], 0));
            layout.SetKnots(cp);
            return ReadVariables(layout, cp);
        }

        // Variables from a fitted curve: per side the curve parameter and the scaled derivatives
        // along the tangent, then the free control points.
        private double[] ReadVariables(Layout layout, NurbsCurve curve)
        {
            // Inverse of Build for the end terms: each fitted end is projected to the nearest host
            // parameter, and the fitted curve's normal components are dropped.
            int count = layout.Count;
            double scale = m_scale;
            var variables = new List<double>(8 + 2 * (count - 8));
            var contacts = new[] { new { Curve = m_a, T = 0.0 }, new { Curve = m_b, T = 1.0 } };
            foreach (var contact in contacts)
            {
                double point;
                if (!contact.Curve.ClosestPoint(curve.PointAt(contact.T), out point)) return null;
                Frame fr = At(contact.Curve, point);
                Vector3d[] der = curve.DerivativeAt(contact.T, 3);
                // Tangential components of the first three derivatives; cd3 adds back cd³K², which
                // EndDerivatives subtracts from the third derivative's D part.
                double cd = der[1] * fr.D;
                double cd2 = der[2] * fr.D;
                double cd3 = der[3] * fr.D + cd * cd * cd * fr.K * fr.K;
                variables.Add(point);
                // Divided by powers of m_scale, matching the multiplication in Build.
                variables.Add(cd / scale);
                variables.Add(cd2 / (scale * scale));
                variables.Add(cd3 / (scale * scale * scale));
            }
            // Free control points 4 to count − 5 are copied as X, Y pairs.
            for (int i = 0; i < count - 8; i++)
            {
                Point3d p = curve.Points[4 + i].Location;
                variables.Add(p.X);
                variables.Add(p.Y);
            }
            if (m_middle != null) variables.Add(0);      // log radius factor, zero at the seed
            return variables.ToArray();
        }

        // Solve on the doubled-knot layout and refit the result to the uniform layout as another
        // start value.
        private double[] ViaDoubleKnots(Layout uniform, List<Point3d> v_seed)
        {
            // Ten control points with double knots at m_f and 1 − m_f, where the target ramps meet
            // the constant part.
            Layout doubled = Layout.Doubled(m_f);
            double[] v = FitPoints(doubled, v_seed);
            if (v == null) return null;
            double e;
            v = Minimize(delegate(double[] v_0) { return Residual(doubled, v_0); }, v, out e);
            NurbsCurve nbb = Build(doubled, v);
            if (nbb == null || !nbb.IsValid) return null;
            var samples = new List<Point3d>(301);
            // Resample the solved curve at 301 equal arc-length parameters (failed lookups
            // skipped) and fit the uniform layout to those points.
            for (int i = 0; i <= SAMPLES; i++)
            {
                double s;
                if (nbb.NormalizedLengthParameter((double)i / SAMPLES, out s)) samples.Add(nbb.PointAt(s));
            }
            double[] v_new = FitPoints(uniform, samples);
            // keep the radius variable
            if (v_new != null && m_middle != null) v_new[v_new.Length - 1] = v[v.Length - 1];
            return v_new;
        }

        // Levenberg-Marquardt with a forward-difference Jacobian.
        private static double[] Minimize(Func<double[], double[]> residual, double[] v, out double f_energy,
            int n_iterations = 120)
        {
            // Minimizes the sum of squared residuals; the residual length must stay fixed for one
            // function. When the start's residual is null, the start is returned unchanged with
            // MaxValue energy.
            int dim = v.Length;
            double[] res = residual(v);
            f_energy = res == null ? double.MaxValue : Sum2(res);
            if (res == null) return v;
            double damping = 1e-3;
            for (int it = 0; it < n_iterations; it++)
            {
                double[][] jac = new double[dim][];
                for (int j = 0; j < dim; j++)
                {
                    // Forward-difference step relative to the variable's size, never below 1e-6.
                    double hj = 1e-6 * Math.Max(1.0, Math.Abs(v[j]));
                    double[] p = (double[])v.Clone();
                    p[j] += hj;
                    double[] rp = residual(p);
                    jac[j] = new double[res.Length];
                    // A null perturbed residual leaves that Jacobian column zero.
                    if (rp != null)
                        for (int i = 0; i < res.Length; i++) jac[j][i] = (rp[i] - res[i]) / hj;
                }
                double[,] jtj = new double[dim, dim];
                double[] rhs = new double[dim];
                for (int i = 0; i < dim; i++)
                {
                    // rhs = Jᵀr and jtj = JᵀJ, filled symmetrically.
                    rhs[i] = Dot(jac[i], res);
                    for (int j = i; j < dim; j++)
                        jtj[i, j] = jtj[j, i] = Dot(jac[i], jac[j]);
                }
                bool accepted = false;
                double prev = f_energy;
                for (int attempt = 0; attempt < 12; attempt++)
                {
                    double[,] m = (double[,])jtj.Clone();
                    double[] rt = new double[dim];
                    for (int i = 0; i < dim; i++)
                    {
                        // Marquardt damping scales the diagonal; the tiny addend keeps a zero
                        // column from leaving a zero pivot.
                        m[i, i] += damping * (jtj[i, i] + 1e-12);
                        rt[i] = -rhs[i];
                    }
                    double[] dx = SolveLinear(m, rt);
                    double[] v_new = new double[dim];
                    for (int i = 0; i < dim; i++) v_new[i] = v[i] + dx[i];
                    double[] r_new = residual(v_new);
                    if (r_new != null)
                    {
                        double f_new = Sum2(r_new);
                        if (f_new < f_energy)
                        {
                            // prev becomes the relative energy drop of the accepted step.
                            prev = (f_energy - f_new) / f_energy;
                            v = v_new; res = r_new; f_energy = f_new;
                            // Success relaxes the damping by a factor of 3; each failed attempt
                            // multiplies it by 4, for up to 12 attempts.
                            damping = Math.Max(damping / 3.0, 1e-12);
                            accepted = true;
                            break;
                        }
                    }
                    damping *= 4.0;
                }
                // Stop when no attempt lowers the energy or the relative drop falls below 1e-11;
                // otherwise run up to n_iterations rounds.
                if (!accepted || prev < 1e-11) break;
            }
            return v;
        }

        private static double Dot(double[] a, double[] b)
        {
            double sum = 0;
            for (int i = 0; i < a.Length; i++) sum += a[i] * b[i];
            return sum;
        }

        private static double Sum2(double[] a)
        {
            return Dot(a, a);
        }

        /// <summary>
        /// Gauss–Jordan elimination with partial pivoting on an augmented copy, so M and rhs are
        /// left untouched. A pivot below 1e-300 is replaced by 1e-300, so a singular system still
        /// returns without throwing.
        /// </summary>
        private static double[] SolveLinear(double[,] M, double[] rhs)
        {
            int n = rhs.Length;
            double[,] a = new double[n, n + 1];
            for (int j = 0; j < n; j++)
            {
                for (int i = 0; i < n; i++) a[j, i] = M[j, i];
                a[j, n] = rhs[j];
            }
            for (int j = 0; j < n; j++)
            {
                int pivot = j;
                for (int i = j + 1; i < n; i++) if (Math.Abs(a[i, j]) > Math.Abs(a[pivot, j])) pivot = i;
                if (pivot != j)
                    for (int i = j; i <= n; i++) { double t = a[j, i]; a[j, i] = a[pivot, i]; a[pivot, i] = t; }
                if (Math.Abs(a[j, j]) < 1e-300) a[j, j] = 1e-300;
                for (int i = 0; i < n; i++)
                {
                    if (i == j || a[i, j] == 0) continue;
                    double s = a[i, j] / a[j, j];
                    for (int k = j; k <= n; k++) a[i, k] -= s * a[j, k];
                }
            }
            double[] x = new double[n];
            for (int i = 0; i < n; i++) x[i] = a[i, n] / a[i, i];
            return x;
        }

        /// <summary>
        /// Knot vector, unit basis curves and end-derivative matrices for one control point count;
        /// FitPoints and Build both take their knots from it through SetKnots.
        /// </summary>
        private sealed class Layout
        {
            public int Count;
            public double[] Knots;
            public NurbsCurve[] Basis;
            public double[,] Head, Tail;

            public static Layout Uniform(int n_count) => Make(n_count, Inner(n_count));

            public static Layout Doubled(double f)
            {
                return Make(COUNT_SEED, new[] { f, f, 1 - f, 1 - f });
            }

            private static double[] Inner(int n_count)
            {
                // Interior knot count is count − 6, spread evenly: 11 control points give 1/6 to
                // 5/6.
                int nm = n_count - DEGREE - 1;
                var inner = new double[nm];
                for (int i = 0; i < nm; i++) inner[i] = (i + 1.0) / (nm + 1);
                return inner;
            }

            private static Layout Make(int n_count, double[] v_inner)
            {
                Layout layout = new Layout { Count = n_count };
                // Rhino's knot count, count + DEGREE − 1, such as 16 for 12 control points: five
                // zeros, six interior knots, five ones.
                layout.Knots = new double[n_count + DEGREE + 1 - 2];
                int j = 0;
                for (int i = 0; i < DEGREE; i++) layout.Knots[j++] = 0;
                foreach (double t in v_inner) layout.Knots[j++] = t;
                for (int i = 0; i < DEGREE; i++) layout.Knots[j++] = 1;
                layout.Basis = new NurbsCurve[n_count];
                for (int i = 0; i < n_count; i++)
                {
                    NurbsCurve c = new NurbsCurve(3, false, DEGREE + 1, n_count);
                    // Basis curve i has X = 1 at control point i and 0 elsewhere, so its X
                    // coordinate is the i-th basis function.
                    for (int k = 0; k < n_count; k++) c.Points.SetPoint(k, new Point3d(k == i ? 1 : 0, 0, 0));
                    layout.SetKnots(c);
                    layout.Basis[i] = c;
                }
                layout.Head = new double[4, 4];
                layout.Tail = new double[4, 4];
                // Head[k, i] is the k-th derivative at 0 of basis i, for k = 0..3; Tail holds the
                // same at 1 for the last four basis functions.
                for (int i = 0; i < 4; ++i)
                {
                    Vector3d[] der_1 = layout.Basis[i].DerivativeAt(0, 3);
                    Vector3d[] der_2 = layout.Basis[n_count - 4 + i].DerivativeAt(1, 3);
                    for (int k = 0; k < 4; ++k)
                    {
                        layout.Head[k, i] = der_1[k].X;
                        layout.Tail[k, i] = der_2[k].X;
                    }
                }
                return layout;
            }

            public void SetKnots(NurbsCurve curve)
            {
                // Copies the layout's knots; the curve must have Count control points and order
                // DEGREE + 1.
                for (int i = 0; i < Knots.Length; i++) curve.Knots[i] = Knots[i];
            }
        }
    }
}
