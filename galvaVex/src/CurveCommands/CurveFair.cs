using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace galvaVex.CurveCommands
{
    /// <summary>Fairing of a planar or spatial NURBS curve.</summary>
    public static class CurveFair
    {
        const int GAUSS = 10;    // points per segment for the fairness fit
        const int BISECT = 30;   // steps of the tolerance search
        const int REWEIGHT = 4;  // rounds of moving weight between the constraints

        /// <summary>Fair <paramref name="source"/> in <paramref name="n_passes"/> passes, each staying within
        /// <paramref name="f_tolerance"/> of its input.  Returns null when the curve cannot be prepared or a
        /// pass fails.</summary>
        public static NurbsCurve Fair(Curve source, double f_tolerance, int n_passes, int n_keepStart, int n_keepEnd)
        {
            NurbsCurve c0 = Prepare(source);
            if (c0 == null || !(f_tolerance > 0))
                return null;

            // At least one pass always runs, so zero or a negative count still fairs once.
            for (int n_pass = 0; n_pass < Math.Max(1, n_passes); n_pass++)
            {
                // The first and last control points are always fixed on an open curve, so the keep
                // counts are raised by one.
                NurbsCurve c1 = Within(c0, f_tolerance, n_keepStart + 1, n_keepEnd + 1);
                if (c1 == null)
                    return null;
                c0 = c1;
            }
            return c0;
        }

        /// <summary>The working copy: a true NURBS, non-rational, of degree two or more.</summary>
        public static NurbsCurve Prepare(Curve source)
        {
            NurbsCurve c0 = source?.ToNurbsCurve();
            if (c0 == null || c0.Degree < 2)
                return null;

            if (c0.IsRational)
            {
                // A rational curve is only converted when its weights are (near) constant.
                double d_weight = c0.Points[0].Weight;
                // Weights must agree to a relative 1e-12; a weight of 2.0 allows each other weight
                // to differ by at most 2e-12.
                for (int i = 1; i < c0.Points.Count; i++)
                    if (Math.Abs(c0.Points[i].Weight - d_weight) > 1e-12 * Math.Abs(d_weight))
                        return null;
                if (!c0.Points.MakeNonRational())
                    return null;
            }
            return c0;
        }

		/// <summary>One fairing pass.  The fit is checked against the source curve and, when it strays
		/// beyond the tolerance, the working tolerance is tightened and the fit repeated, up to three times.</summary>
		static NurbsCurve Within(NurbsCurve c0, double f_tolerance, int n_fixStart, int n_fixEnd)
        {
            double d_tolerance = f_tolerance;
            NurbsCurve c1 = null;
            for (int n_try = 0; n_try < 3; n_try++)
            {
                c1 = Once(c0, d_tolerance, n_fixStart, n_fixEnd);
                if (c1 == null)
                    return null;

                double d_gap = Deviation(c0, c1);
                // A 0.1% allowance absorbs the difference between the sampled gap used inside Once
                // and the exact curve-to-curve deviation.
                if (d_gap <= f_tolerance * 1.001)
                    return c1;
                // Scale the working tolerance by how far the fit overshot, with a 2% margin; e.g.
                // a tolerance of 1.0 and a gap of 1.25 turn a working 1.0 into 0.784. After three
                // tries the last fit is returned even if it still strays.
                d_tolerance *= 0.98 * f_tolerance / d_gap;
            }
            return c1;
        }

        /// <summary>Greatest separation between two curves.</summary>
        public static double Deviation(Curve a, Curve b)
        {
            Point3d d_at, d_on;
            return Deviation(a, b, out d_at, out d_on);
        }

        /// <summary>Greatest separation between the two curves, and where it happens on each.</summary>
        public static double Deviation(Curve a, Curve b, out Point3d at, out Point3d on)
        {
            at = on = Point3d.Unset;
            double d_distance, d_t, d_u;
            double d_minA, d_minB;
            double d_gross = a.GetLength();
            // The tolerance follows the curve's length, never below 1e-6, so long curves are not
            // measured finer than needed.
            if (!Curve.GetDistancesBetweenCurves(a, b, 0.000001 * Math.Max(1.0, d_gross), out d_distance,
                out d_t, out d_u, out _, out d_minA, out d_minB))
                return 0;

            at = a.PointAt(d_t);
            on = b.PointAt(d_u);
            return d_distance;
        }

        static NurbsCurve Once(NurbsCurve c0, double f_tolerance, int n_fixStart, int n_fixEnd)
        {
            int n_points = c0.Points.Count;
            int p = c0.Degree;
            bool b_periodic = c0.IsPeriodic;
            // Fairness uses the third derivative, or the p-th when the degree is lower, since a
            // degree-2 curve has no useful third derivative.
            int nd = Math.Min(3, p);

            int n_knots = c0.Knots.Count;
            var v_knots = new double[n_knots + 2];
            for (int i = 0; i < n_knots; i++)
                v_knots[i + 1] = c0.Knots[i];
			// The knot vector is padded by repeating its end values so DersBasis can read one
			// index past either end of the stored knots.
			v_knots[0] = v_knots[1];
            v_knots[n_knots + 1] = v_knots[n_knots];

            // A periodic curve wraps: control point `n_points - p + i` coincides with point `i`, so the
            // optimisation is over the unique ones and both are mapped back afterwards through `Unique`.
            // On an open curve the first and last control points are fixed.
            int n_unique = b_periodic ? n_points - p : n_points;
			Func<int, int> Unique = delegate(int i) { return (b_periodic && i >= n_unique) ? i - n_unique : i; };

            var v_fixed = new bool[n_unique];
            if (!b_periodic)
            {
                // Returns null when at least one control point would not stay free; e.g. 5 points
                // with 2 fixed at each end leave one free, but 3 and 2 leave none.
                if (n_fixStart + n_fixEnd >= n_points)
                    return null;
                for (int i = 0; i < n_fixStart; i++)
                    v_fixed[i] = true;
                // Only reached on an open curve, where n_unique equals n_points, so these indices
                // stay inside v_fixed.
                for (int i = n_points - n_fixEnd; i < n_points; i++)
                    v_fixed[i] = true;
            }

            var l_moving = new List<int>();
            var v_slot = new int[n_unique];
            for (int i = 0; i < n_unique; i++)
            {
                // v_slot maps a control point to its unknown's index, or -1 for a fixed point;
                // fixed points contribute only to right-hand sides.
                v_slot[i] = v_fixed[i] ? -1 : l_moving.Count;
                if (!v_fixed[i])
                    l_moving.Add(i);
            }
            int m = l_moving.Count;
            if (m == 0)
                return null;

            // Gauss-Legendre points on every non-empty knot span.
            Gauss(GAUSS, out var v_x, out var v_w);

            var l_samples = new List<Sample>();
            // Span i covers knots i to i+1 in the padded vector, and spans of zero length are
            // skipped.
            for (int i = p; i < n_points; i++)
            {
                double e_a = v_knots[i], e_b = v_knots[i + 1];
                if (e_b <= e_a)
                    continue;
                for (int j = 0; j < GAUSS; j++)
                {
                    double e_u = e_a + (e_b - e_a) * v_x[j];
                    double[,] m_fraction = DersBasis(i, e_u, p, nd, v_knots);
                    Vector3d v_point = Vector3d.Zero, v_tangent = Vector3d.Zero;
                    for (int k = 0; k <= p; k++)
                    {
                        var q_point = c0.Points[i - p + k];
                        var v_position = new Vector3d(q_point.Location);
                        v_point += m_fraction[0, k] * v_position;
                        v_tangent += m_fraction[1, k] * v_position;
                    }
                    double e_speed = v_tangent.Length;
                    // Where the parameter speed is zero the tangent is undefined, so the sample is
                    // dropped.
                    if (e_speed <= 1e-300)
                        continue;

					var s_sample = new Sample {
						First = i - p,
						N = new double[p + 1], D = new double[p + 1],
						Origin = v_point, Tangent = v_tangent / e_speed,
						// Fairness is measured in length, not in the curve's own parameter, so the
						// sample weight is scaled by the parameter speed.
						WeightFair = (e_b - e_a) * v_w[j] / Math.Pow(e_speed, 2 * nd - 1),
						WeightPull = (e_b - e_a) * v_w[j] * e_speed,
						Pull = 1
					};
                    for (int k = 0; k <= p; k++)
                    {
                        s_sample.N[k] = m_fraction[0, k];
                        s_sample.D[k] = m_fraction[nd, k];
                    }
                    l_samples.Add(s_sample);
                }
            }
            if (l_samples.Count == 0)
                return null;

            var P0 = new Vector3d[n_unique];
            for (int i = 0; i < n_unique; i++)
                P0[i] = new Vector3d(c0.Points[i].Location);

            // A periodic system wraps around its ends, so the matrix is stored dense instead of
            // banded.
            int band = b_periodic ? m : p;
			var G = new Matrix(m, band, b_periodic);
			var g_fixed = new Vector3d[m];
			double gScale = 0;
			foreach (var s_sample in l_samples)
			{
				for (int i = 0; i <= p; i++)
				{
					int a = Unique(s_sample.First + i);
					for (int j = 0; j <= p; j++)
					{
						int b = Unique(s_sample.First + j);
						double e = s_sample.WeightFair * s_sample.D[i] * s_sample.D[j];
						if (e == 0 || v_slot[a] < 0)
							continue;
						if (v_slot[b] >= 0)
							G.Add(v_slot[a], v_slot[b], e);
						else
							g_fixed[v_slot[a]] -= e * P0[b];
					}
				}
			}
			for (int i = 0; i < m; i++)
				gScale = Math.Max(gScale, G.Get(i, i));
			if (!(gScale > 0))
				return c0;

			// Each round searches for the softest pull that keeps the fit within the tolerance, then
			// shifts pull towards the samples that came closest to it.
			NurbsCurve s_curve = null;
			for (int n_round = 0; n_round < REWEIGHT; n_round++)
			{
				// The shape fit is rebuilt from this round's pulls.
				var A = new Matrix(m, band, b_periodic);
				var A_right = new Vector3d[m];
				double aScale = 0;
				foreach (var s_sample in l_samples)
				{
					for (int i = 0; i <= p; i++)
					{
						int a = Unique(s_sample.First + i);
						if (v_slot[a] < 0)
							continue;

						var v_target = s_sample.Origin;
						for (int j = 0; j <= p; j++)
						{
							int b = Unique(s_sample.First + j);
							// The target point already has the fixed points' share removed, so
							// only free points are fitted to it.
							if (v_slot[b] < 0)
								v_target -= s_sample.N[j] * P0[b];
						}

						double e = s_sample.WeightPull * s_sample.Pull * s_sample.N[i];
						if (e == 0)
							continue;
						A_right[v_slot[a]] += e * v_target;
						for (int j = 0; j <= p; j++)
						{
							int b = Unique(s_sample.First + j);
							if (v_slot[b] >= 0)
								A.Add(v_slot[a], v_slot[b], e * s_sample.N[j]);
						}
					}
				}
				for (int i = 0; i < m; i++)
					aScale = Math.Max(aScale, A.Get(i, i));
				if (!(aScale > 0))
					return c0;

				// Solves (G/gScale + mu·A/aScale) x = rhs. Dividing both by their largest diagonal
				// puts mu on a comparable scale for any curve size.
				Func<double, Vector3d[]> Solve = delegate(double f_mu)
				{
					var M = new Matrix(m, band, b_periodic);
					var G_right = new Vector3d[m];
					for (int i = 0; i < m; i++)
					{
						G_right[i] = g_fixed[i] / gScale + f_mu * A_right[i] / aScale;
						int a = b_periodic ? 0 : Math.Max(0, i - band);
						int b_top = b_periodic ? m - 1 : Math.Min(m - 1, i + band);
						for (int j = a; j <= b_top; j++)
							M.Set(i, j, G.Get(i, j) / gScale + f_mu * A.Get(i, j) / aScale);
					}
					return M.Solve(G_right);
				};

				// Bisection on the logarithm of the pull weight, between e^-30 and e^30, for the smallest
				// weight whose fit stays within the tolerance.
				double d_lo = -BISECT, d_hi = BISECT;
				Vector3d[] v_best = null;
				double[] v_best_gap = null;
				for (int i_it = 0; i_it < BISECT; i_it++)
				{
					double d_mu = 0.5 * (d_lo + d_hi);
					var X = Solve(Math.Exp(d_mu));
					double[] v_gap;
					// A failed Cholesky counts as too soft and raises the lower bound.
					if (X != null && Gap(l_samples, X, P0, v_slot, Unique, p, out v_gap) <= f_tolerance)
					{
						d_hi = d_mu;
						v_best = X;
						v_best_gap = v_gap;
					}
					else
						d_lo = d_mu;
				}
				if (v_best == null)
					break;
				s_curve = Build(c0, v_best, P0, v_slot, b_periodic, n_unique);

				double d_textured = 0;
				for (int i = 0; i < l_samples.Count; i++)
				{
					double d = v_best_gap[i] / f_tolerance;
					// Samples near the tolerance gain pull and loose ones lose it, clamped to a
					// factor of 0.3 to 3; a gap at half the tolerance leaves Pull unchanged
					// (4·0.5² = 1).
					l_samples[i].Pull *= Math.Max(0.3, Math.Min(3, 4 * d * d));
					d_textured += l_samples[i].Pull;
				}
				// Pulls are normalised to a mean of 1 so the bisection range stays meaningful in
				// the next round.
				double d_relax = d_textured / l_samples.Count;
				foreach (var s_sample in l_samples)
					s_sample.Pull /= d_relax;
			}
			return s_curve ?? c0;
        }

        sealed class Sample
        {
            public int First;
            public double[] N, D;
            public Vector3d Origin, Tangent;
            public double WeightFair, WeightPull, Pull;
        }

        // How far the fit strays from the curve it was fitted to, measured across that curve's own
        // direction at each sample; the part along the tangent is ignored.
        static double Gap(List<Sample> samples, Vector3d[] X, Vector3d[] P0, int[] v_slot, Func<int, int> Unique, int p, out double[] v_gap)
        {
            v_gap = new double[samples.Count];
            double d_gap = 0;
            for (int s = 0; s < samples.Count; s++)
            {
                var s_sample = samples[s];
                var v_fit = Vector3d.Zero;
                for (int k = 0; k <= p; k++)
                {
                    int n = Unique(s_sample.First + k);
                    v_fit += s_sample.N[k] * (v_slot[n] >= 0 ? X[v_slot[n]] : P0[n]);
                }
                var v_normal = v_fit - s_sample.Origin;
                // Removes the component along the unit tangent, leaving only the sideways
                // distance.
                v_normal -= v_normal * s_sample.Tangent * s_sample.Tangent;
                v_gap[s] = v_normal.Length;
                d_gap = Math.Max(d_gap, v_gap[s]);
            }
            return d_gap;
        }

		static NurbsCurve Build(NurbsCurve c0, Vector3d[] X, Vector3d[] P0, int[] v_slot, bool b_periodic, int n_unique)
		{
			var c = (NurbsCurve)c0.Duplicate();
			for (int n = 0; n < c.Points.Count; n++)
			{
				// The wrapped control points of a periodic curve are taken from their unique twins
				// so the ends still join.
				int u = (b_periodic && n >= n_unique) ? n - n_unique : n;
				var v = (v_slot[u] >= 0) ? X[v_slot[u]] : P0[u];
				c.Points.SetPoint(n, new Point3d(v));
			}
			return c;
		}

		/// <summary>Basis values and the first <paramref name="nd"/> derivatives, one per control point of the
		/// span.</summary>
		static double[,] DersBasis(int span, double u, int p, int nd, double[] U)
		{
			var ndu = new double[p + 1, p + 1];
			var left = new double[p + 1];
			var right = new double[p + 1];
			ndu[0, 0] = 1;
			for (int j = 1; j <= p; j++)
			{
				left[j] = u - U[span + 1 - j];
				right[j] = U[span + j] - u;
				double saved = 0;
				for (int r = 0; r < j; r++)
				{
					ndu[j, r] = right[r + 1] + left[j - r];
					// ndu's lower triangle stores knot differences and its upper triangle stores
					// basis values.
					double term = ndu[r, j - 1] / ndu[j, r];
					ndu[r, j] = saved + right[r + 1] * term;
					saved = left[j - r] * term;
				}
				ndu[j, j] = saved;
			}

			// Nurbs Book A2.3: the derivative values are scaled by p!/(p-k)! at the end.
			var ders = new double[nd + 1, p + 1];
			for (int j = 0; j <= p; j++)
				ders[0, j] = ndu[j, p];

			var a = new double[2, p + 1];
			for (int r = 0; r <= p; r++)
			{
				int s1 = 0, s2 = 1;
				a[0, 0] = 1;
				for (int k = 1; k <= nd; k++)
				{
					double d = 0;
					int rk = r - k, pk = p - k;
					if (r >= k)
					{
						a[s2, 0] = a[s1, 0] / ndu[pk + 1, rk];
						d = a[s2, 0] * ndu[rk, pk];
					}
					int j1 = (rk >= -1) ? 1 : -rk;
					int j2 = (r - 1 <= pk) ? k - 1 : p - r;
					for (int j = j1; j <= j2; j++)
					{
						a[s2, j] = (a[s1, j] - a[s1, j - 1]) / ndu[pk + 1, rk + j];
						d += a[s2, j] * ndu[rk + j, pk];
					}
					if (r <= pk)
					{
						a[s2, k] = -a[s1, k - 1] / ndu[pk + 1, r];
						d += a[s2, k] * ndu[r, pk];
					}
					ders[k, r] = d;
					(s1, s2) = (s2, s1);
				}
			}

			// Factor p!/(p-k)!: for p = 3 the derivatives are scaled by 3, 6 and 6.
			double c = p;
			for (int k = 1; k <= nd; k++)
			{
				for (int j = 0; j <= p; j++)
					ders[k, j] *= c;
				c *= p - k;
			}
			return ders;
		}

        /// <summary>n nodes and weights on (0, 1), found from the roots of the Legendre polynomial.</summary>
		static void Gauss(int n, out double[] x, out double[] w)
		{
			x = new double[n];
			w = new double[n];
			for (int i = 0; i < n; i++)
			{
				// The starting guess for the i-th root of the Legendre polynomial; Newton steps
				// then refine it.
				double t = Math.Cos(Math.PI * (i + 0.75) / (n + 0.5));
				double d = 0, p = 0;
				for (int it = 0; it < 100; it++)
				{
					double p0 = 1, p1 = 0;
					for (int j = 1; j <= n; j++)
					{
						double p2 = p1;
						p1 = p0;
						// Three-term recurrence: p0 becomes P_n(t) and p1 becomes P_{n-1}(t).
						p0 = ((2 * j - 1) * t * p1 - (j - 1) * p2) / (double)j;
					}
					d = n * (t * p0 - p1) / (t * t - 1);
					p = t;
					t = p - p0 / d;
					if (Math.Abs(t - p) < 1e-15)
						break;
				}
				// The node is mapped from [-1, 1] to [0, 1]; the weight 2/((1-t²)P'²) is halved to
				// match.
				x[i] = 0.5 * (1 - t);
				w[i] = 1.0 / ((1 - t * t) * d * d);
			}
		}

		// A band matrix: each control point meets only its neighbours.  The band is `n` wide when the
		// ends join, i.e. dense, because a periodic curve's rows wrap around.
		sealed class Matrix
		{
			readonly int _n, _band;
			readonly bool _dense;
			readonly double[,] _a;

			public Matrix(int n, int band, bool b_dense)
			{
				_n = n;
				_dense = b_dense;
				_band = b_dense ? n : band;
				_a = b_dense ? new double[n, n] : new double[n, 2 * band + 1];
			}

			// Position in row `i` of `_a` holding column `j`.
			int Col(int i, int j) { return _dense ? j : j - i + _band; }
			/// <summary>
			/// Outside the band every entry reads as zero and writes to it are dropped.
			/// </summary>
			bool Inside(int i, int j) { return _dense || Math.Abs(i - j) <= _band; }

			public void Add(int i, int j, double f) { if (Inside(i, j)) _a[i, Col(i, j)] += f; }
			public void Set(int i, int j, double f) { if (Inside(i, j)) _a[i, Col(i, j)] = f; }
			public double Get(int i, int j) { return Inside(i, j) ? _a[i, Col(i, j)] : 0; }

			/// <summary>Cholesky.  Returns null when the system is not positive definite.</summary>
			public Vector3d[] Solve(Vector3d[] b)
			{
				int n = _n, w = _band;
				// The Cholesky factor L is stored in the same banded layout, using only the band's
				// lower half.
				var d_position = new double[n, _dense ? n : w + 1];
				Func<int, int, int> I = delegate(int i, int j) { return _dense ? j : j - i + w; };

				for (int i = 0; i < n; i++)
				{
					for (int k = _dense ? 0 : Math.Max(0, i - w); k <= i; k++)
					{
						double s = Get(i, k);
						for (int j = _dense ? 0 : Math.Max(0, Math.Max(i - w, k - w)); j < k; j++)
							s -= d_position[i, I(i, j)] * d_position[k, I(k, j)];
						if (i == k)
						{
							// A pivot that is zero, negative or NaN means the matrix is not
							// positive definite.
							if (!(s > 0))
								return null;
							d_position[i, I(i, i)] = Math.Sqrt(s);
						}
						else
							d_position[i, I(i, k)] = s / d_position[k, I(k, k)];
					}
				}

				var v_forward = new Vector3d[n];
				for (int i = 0; i < n; i++)
				{
					var val = b[i];
					for (int j = _dense ? 0 : Math.Max(0, i - w); j < i; j++)
						val -= d_position[i, I(i, j)] * v_forward[j];
					v_forward[i] = val / d_position[i, I(i, i)];
				}

				var v_back = new Vector3d[n];
				for (int i = n - 1; i >= 0; i--)
				{
					var val = v_forward[i];
					for (int j = i + 1; j <= (_dense ? n - 1 : Math.Min(n - 1, i + w)); j++)
						val -= d_position[j, I(j, i)] * v_back[j];
					v_back[i] = val / d_position[i, I(i, i)];
				}
				return v_back;
			}
		}
	}
}
