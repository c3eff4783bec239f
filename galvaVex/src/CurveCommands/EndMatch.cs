/*
 * Reshapes the start of a grid of B-spline control rows so that the curve there takes a given
 * position and up to three derivatives, then spreads the change into the middle rows while the
 * last n_keep+1 rows stay put. The constructor computes the basis derivatives at the start and a
 * Gram matrix of high-order derivatives, and from these it builds one fixed linear map that sends
 * head and tail moves to the free rows. Solve then picks α, β and γ and fills Result. The cost
 * that sets these scalars is the squared change of the head rows above row 0, so the automatic
 * values keep the head close to the original. Drag, Hold, Save and Restore change the scalars or
 * their auto flags, and Drag and Restore then call Solve again.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace galvaVex.CurveCommands
{
  /// <summary>
  /// 끝의 제어점들을 옮겨 경계의 위치·접선·곡률(최고 3차)에 맞춘다.
  /// 머리의 모드는 m0 = P, m1 = α·T1, m2 = α²·T2 + β·T1, m3 = α³·T3 + 3αβ·T2 + γ·T1이고,
  /// 자유 행은 Gram 행렬로 최소 괴롭힘이 되도록 정한다. α는 로그 구간 스캔과 황금분할 탐색으로,
  /// β와 γ는 최소제곱으로 자동으로 정할 수 있다.
  /// </summary>
  internal sealed class EndMatch
  {
    /// <summary>
    /// Half-width of the α search in log space: α is scanned from α₀·e⁻³ to α₀·e³.
    /// </summary>
    private const double ALPHA_RANGE = 3.0;
    /// <summary>
    /// Number of scan intervals, which gives 61 samples with a log step of 0.1.
    /// </summary>
    private const int ALPHA_SCAN = 60;
    /// <summary>
    /// Golden-section iterations; each one shrinks the bracket by about 0.618, so 40 of them reduce
    /// the 0.2-wide bracket by a factor of about 4e-9.
    /// </summary>
    private const int ALPHA_GOLDEN = 40;
    /// <summary>
    /// Size of the diagonal term added to the free-row system, as a fraction of the largest Gram
    /// diagonal entry.
    /// </summary>
    private const double PULL = 1e-2;

    private readonly int m_columns;
    private readonly int m_rows;
    private readonly int m_level;
    private readonly int m_free;
    /// <summary>
    /// The original points stored as vectors, [column][row], so moves can be added to them
    /// directly.
    /// </summary>
    private readonly Vector3d[][] m_original;
    /// <summary>
    /// Target vectors per mode: [0] is position and [1..3] are T1..T3. Head reads all four modes
    /// whatever the level.
    /// </summary>
    private readonly Vector3d[][] m_target;

    // 시작점에서 기저 함수들의 미분값: m_head[k, i] = 기저 i의 k차 미분
    private readonly double[,] m_head;
    /// <summary>
    /// Gram matrix of the basis functions' derivative of order min(3, degree), used as the bending
    /// energy of a move.
    /// </summary>
    private readonly double[,] m_gram;
    /// <summary>
    /// Indices of rows whose moves are set directly: the level+1 head rows and the trailing
    /// n_keep+1 rows, which keep a zero move.
    /// </summary>
    private readonly int[] m_known;
    /// <summary>
    /// Maps known-row moves to free-row moves. It is built once, because it depends only on the
    /// knots, the degree and the row split.
    /// </summary>
    private readonly double[,] m_toFree;
    private readonly double m_reg;
    /// <summary>
    /// Starting α from OriginalSpeed. It centres the α scan and sets the lower bound for α in Drag.
    /// </summary>
    private readonly double m_alpha0;

    /// <summary>
    /// Current scalars. Solve overwrites any whose Auto flag is set, and Settle uses the stored
    /// Beta or Gamma when the level is too low for them.
    /// </summary>
    public double Alpha;
    public double Beta;
    public double Gamma;

    public bool AutoAlpha = true;
    public bool AutoBeta = true;
    public bool AutoGamma = true;

    public Point3d[][] Result { get; private set; }
    public int Level => m_level;
    public int Columns => m_columns;

    public EndMatch(
      Point3d[][] v_original, // 원래 점들, [i][k]
      double[] v_knots, // 통마디
      int n_degree,
      Vector3d[][] v_target, // 경계에서 이끌어낸 머리, [mode][i]
      int n_level, // 맞추는 머리의 최고 미분 차수
      int n_keep) // 끝에 묶어 둘 내부 점의 개수
    {
      m_columns = v_original.Length;
      m_rows = v_original[0].Length;
      m_level = n_level;
      m_target = v_target;
      // Rows left free between the head (level+1 rows) and the kept tail (n_keep+1 rows); for
      // example, 8 rows with level 2 and keep 1 give 8−3−2 = 3 free rows.
      m_free = m_rows - (n_level + 1) - (n_keep + 1);

      // The degree must reach the level, because a derivative above the degree is identically zero
      // on every span.
      if (m_free < 0 || n_degree < n_level)
        throw new ArgumentException("not enough rows or degree");

      m_original = new Vector3d[m_columns][];
      for (int i = 0; i < m_columns; i++)
      {
        m_original[i] = new Vector3d[m_rows];
        for (int k = 0; k < m_rows; k++)
          m_original[i][k] = new Vector3d(v_original[i][k]);
      }

      // The X coordinate of each basis curve is one B-spline basis function.
      var F_basis = Basis(v_knots, n_degree, m_rows);

      var S_head = new double[4, 4];
      // m_head[i, j] is derivative i of basis j at the domain start, evaluated from above. Head
      // reads only its lower triangle and diagonal.
      for (int j = 0; j < Math.Min(4, m_rows); j++)
      {
        var F = (Curve)F_basis[j];
        var v_d = F.DerivativeAt(F.Domain.Min, 3, CurveEvaluationSide.Above);
        for (int i = 0; i < 4; i++)
          S_head[i, j] = v_d[i].X;
      }
      m_head = S_head;

      // The energy order is min(3, degree), so a quadratic uses second derivatives. Gram raises
      // the order to at least 1.
      m_gram = Gram(F_basis, v_knots, n_degree, Math.Min(3, n_degree));

      // m_reg is 1% of the largest diagonal entry, so the damping keeps the same relative size
      // whatever the scale of the Gram entries.
      for (int i = 0; i < m_rows; i++)
        m_reg = Math.Max(m_reg, m_gram[i, i]);
      m_reg *= PULL;

      // Known rows are head rows 0..level and the tail rows from level+1+m_free onward; the free
      // rows lie between them.
      var v_known = new List<int>();
      for (int i = 0; i < m_rows; i++)
        if (i < n_level + 1 || i >= n_level + 1 + m_free)
          v_known.Add(i);
      m_known = v_known.ToArray();
      int n_nKnown = m_known.Length;

      // Free moves d_f minimise dᵀGd + reg·|d_f|² with the known moves fixed, which gives (G_ff +
      // reg·I)·d_f = −G_fk·d_k. S_Red is the damped G_ff and S_Red_Expr is G_fk.
      var S_Red = new double[m_free, m_free];
      var S_Red_Expr = new double[m_free, n_nKnown];
      for (int i = 0; i < m_free; i++)
      {
        for (int j = 0; j < m_free; j++)
          S_Red[i, j] = m_gram[n_level + 1 + i, n_level + 1 + j];
        S_Red[i, i] += m_reg;

        for (int k = 0; k < n_nKnown; k++)
          S_Red_Expr[i, k] = m_gram[n_level + 1 + i, m_known[k]];
      }

      // With no free rows the solve is skipped and the map has zero rows.
      var toKnown = m_free > 0
        ? SolveLinear(S_Red, S_Red_Expr)
        : new double[0, n_nKnown];

      // 자유 행의 옮김 = toFree · 알려진 행의 옮김
      m_toFree = new double[m_free, n_nKnown];
      // The minus sign from the normal equations is applied here, so Moves can multiply by
      // m_toFree directly.
      for (int k = 0; k < m_free; k++)
        for (int l = 0; l < n_nKnown; l++)
          m_toFree[k, l] = -toKnown[k, l];

      // α starts at the original speed, so Solve has a usable value even when AutoAlpha is off.
      m_alpha0 = OriginalSpeed();
      Alpha = m_alpha0;
      Solve();
    }

    /// <summary>현재의 α, β, γ로 끝을 다시 세워 Result를 채운다.</summary>
    public void Solve()
    {
      double α = Alpha;
      // At level 0 there is no tangent to scale, so α keeps its set value.
      if (m_level >= 1 && AutoAlpha)
        α = BestAlpha();

      // β and γ depend on α, so they are settled after it; BestAlpha already runs Settle for every
      // trial α.
      Settle(α, out double β, out double γ);

      Alpha = α;
      Beta = β;
      Gamma = γ;
      Result = Build(α, β, γ);
    }

    /// <summary>모든 값을 자동으로 되돌리고 다시 푼다.</summary>
    public void Reset()
    {
      // Clearing every hold makes Solve recompute all three scalars.
      AutoAlpha = AutoBeta = AutoGamma = true;
      Solve();
    }

    /// <summary>
    /// 자동인 β와 γ를 주어진 α에 대해 최소제곱으로 정하고 그 비용을 돌려준다.
    /// </summary>
    private double Settle(double α, out double β, out double γ)
    {
      // β is an unknown only from level 2 upward and γ only from level 3 upward; otherwise the
      // stored Beta and Gamma are used unchanged.
      bool auto_beta = AutoBeta && m_level >= 2;
      bool auto_gamma = AutoGamma && m_level >= 3;
      β = auto_beta ? 0.0 : Beta;
      γ = auto_gamma ? 0.0 : Gamma;
      // For a fixed α, head moves are affine in β and γ. The differences at β+1 and γ+1 are
      // therefore exact partial derivatives, and one normal-equation solve reaches the minimum.
      if (auto_beta || auto_gamma)
      {
        var move1 = HeadMoves(α, β, γ);
        var move2 = auto_beta ? Minus(HeadMoves(α, β + 1.0, γ), move1) : null;
        var move3 = auto_gamma ? Minus(HeadMoves(α, β, γ + 1.0), move1) : null;

        if (auto_beta && auto_gamma)
        {
          double a_bb = Dot(move2, move2);
          double a_bg = Dot(move2, move3);
          double a_gg = Dot(move3, move3);
          double d_b = -Dot(move1, move2);
          double d_g = -Dot(move1, move3);
          // The 2×2 normal equations are solved by Cramer's rule. A determinant below
          // 1e-14·a_bb·a_gg means the two directions are nearly parallel, and β and γ then stay 0.
          double det = a_bb * a_gg - a_bg * a_bg;
          if (det > 1e-14 * a_bb * a_gg)
          {
            β += (d_b * a_gg - d_g * a_bg) / det;
            γ += (a_bb * d_g - a_bg * d_b) / det;
          }
        }
        else if (auto_beta)
        {
          double den = Dot(move2, move2);
          // A zero direction, where no head row depends on β, leaves β at 0.
          if (den > 0.0)
            β += -Dot(move1, move2) / den;
        }
        else
        {
          double den = Dot(move3, move3);
          if (den > 0.0)
            γ += -Dot(move1, move3) / den;
        }
      }

      // The cost is the squared head-row change summed over all columns, excluding row 0.
      var moves = HeadMoves(α, β, γ);
      return Dot(moves, moves);
    }

    /// <summary>
    /// log α를 α₀ 둘레에서 고르게 훑은 뒤 가장 좋은 칸 둘레를 황금분할 탐색으로 좁혀 α를 정한다.
    /// </summary>
    private double BestAlpha()
    {
      const double phi = 0.6180339887498949;

      // The scan samples log α from log α₀−3 to log α₀+3 in steps of 0.1; for example, α₀ = 1
      // covers about 0.0498 to 20.09.
      double low = Math.Log(m_alpha0) - ALPHA_RANGE;
      double step = ALPHA_RANGE * 2.0 / ALPHA_SCAN;
      int index = 0;
      double best = double.MaxValue;
      for (int n = 0; n <= ALPHA_SCAN; n++)
      {
        double cost = Settle(Math.Exp(low + n * step), out _, out _);
        // The strict < keeps the first sample when costs tie.
        if (cost < best)
        {
          best = cost;
          index = n;
        }
      }

      // The bracket spans one sample on each side of the best one; at index 0 or 60 it reaches one
      // step past the scan range.
      double a = low + (index - 1) * step;
      double b = low + (index + 1) * step;

      // lo and hi are the two interior golden points. Each iteration keeps the side with the lower
      // cost and reuses one point, so it makes only one new Settle call.
      double lo = b - phi * (b - a);
      double hi = a + phi * (b - a);
      double cost_lo = Settle(Math.Exp(lo), out _, out _);
      double cost_hi = Settle(Math.Exp(hi), out _, out _);
      for (int n = 0; n < ALPHA_GOLDEN; n++)
      {
        if (cost_lo < cost_hi)
        {
          b = hi;
          hi = lo;
          cost_hi = cost_lo;
          lo = b - phi * (b - a);
          cost_lo = Settle(Math.Exp(lo), out _, out _);
        }
        else
        {
          a = lo;
          lo = hi;
          cost_lo = cost_hi;
          hi = a + phi * (b - a);
          cost_hi = Settle(Math.Exp(hi), out _, out _);
        }
      }

      // Returns the midpoint of the final bracket, mapped back from log space.
      return Math.Exp(0.5 * (a + b));
    }

    /// <summary>
    /// 원래 끝의 접선 속도를 경계 접선에 비추어 α₀를 정한다.
    /// </summary>
    private double OriginalSpeed()
    {
      // Without a second row, or with m_head[1,1] equal to zero, there is nothing to match, so 1
      // is used.
      if (m_rows < 2 || m_head[1, 1] == 0.0)
        return 1.0;

      double numerator = 0.0;
      double norm_t = 0.0;
      double norm_m = 0.0;
      for (int i = 0; i < m_columns; i++)
      {
        // The start tangent of column i, built from rows 0 and 1 with the first-derivative row of
        // m_head.
        var tangent = m_head[1, 0] * m_original[i][0] + m_head[1, 1] * m_original[i][1];
        var wanted = m_target[1][i];
        numerator += tangent * wanted;
        norm_t += wanted.SquareLength;
        norm_m += tangent.SquareLength;
      }

      if (!(norm_t > 0.0))
        return 1.0;

      // Least-squares scale that fits α·T1 to the tangents over all columns; for example, tangents
      // twice the targets give α = 2.
      double alpha = numerator / norm_t;
      // A non-positive or NaN fit, such as tangents opposite the targets, falls back to the ratio
      // of total lengths.
      if (!(alpha > 0.0))
        alpha = Math.Sqrt(norm_m / norm_t);

      return alpha > 0.0 ? alpha : 1.0;
    }

    /// <summary>i번째 열의 머리 제어점(α, β, γ로 경계에 붙임).</summary>
    private Vector3d[] Head(int i, double α, double β, double γ)
    {
      var T1 = m_target[1][i];
      var T2 = m_target[2][i];
      var T3 = m_target[3][i];

      // The desired start derivatives m0..m_level of the reshaped curve.
      var wanted = new Vector3d[m_level + 1];
      wanted[0] = m_target[0][i];
      if (m_level >= 1) wanted[1] = α * T1;
      if (m_level >= 2) wanted[2] = α * α * T2 + β * T1;
      if (m_level >= 3) wanted[3] = α * α * α * T3 + 3.0 * α * β * T2 + γ * T1;

      var move = new Vector3d[m_level + 1];
      // Forward substitution: derivative j at the start combines rows 0..j, so row j is wanted[j]
      // minus the rows already solved, divided by m_head[j,j]. For example, m_head[1,0] = −3,
      // m_head[1,1] = 3, P = 0 and α·T1 = (6,0,0) give row 1 = (2,0,0). The result holds row
      // positions, not moves.
      for (int j = 0; j <= m_level; j++)
      {
        var v = wanted[j];
        for (int i2 = 0; i2 < j; i2++)
          v -= m_head[j, i2] * move[i2];
        move[j] = v / m_head[j, j];
      }
      return move;
    }

    /// <summary>각 열의 모든 행의 옮김.</summary>
    private Vector3d[][] Moves(double α, double β, double γ)
    {
      int n_rk = m_level + 1;
      var moves = new Vector3d[m_columns][];
      for (int i = 0; i < m_columns; i++)
      {
        var move = new Vector3d[m_rows];
        var head = Head(i, α, β, γ);
        // Head rows get their change from the original points; tail rows keep the default zero
        // move.
        for (int j = 0; j < n_rk; j++)
          move[j] = head[j] - m_original[i][j];

        // Each free row is a toFree-weighted sum of the known moves of the same column, so columns
        // are solved independently of one another.
        for (int k = 0; k < m_free; k++)
        {
          var v = Vector3d.Zero;
          for (int l = 0; l < m_known.Length; l++)
            v += m_toFree[k, l] * move[m_known[l]];
          move[n_rk + k] = v;
        }
        moves[i] = move;
      }
      return moves;
    }

    /// <summary>[i][k] 벡터 배열의 차이.</summary>
    private static Vector3d[][] Minus(Vector3d[][] x, Vector3d[][] y)
    {
      // The shape follows x, and y is indexed with the same lengths.
      var r = new Vector3d[x.Length][];
      for (int i = 0; i < x.Length; i++)
      {
        r[i] = new Vector3d[x[i].Length];
        for (int k = 0; k < x[i].Length; k++)
          r[i][k] = x[i][k] - y[i][k];
      }
      return r;
    }

    /// <summary>머리 행(1차부터)의 옮김.</summary>
    private Vector3d[][] HeadMoves(double α, double β, double γ)
    {
      var result = new Vector3d[m_columns][];
      for (int i = 0; i < m_columns; i++)
      {
        var head = Head(i, α, β, γ);
        var move = new Vector3d[m_level + 1];
        // Row 0 is skipped and stays zero. Its position comes from the target alone, not from α, β
        // or γ, so it adds nothing to the cost.
        for (int j = 1; j <= m_level; j++)
          move[j] = head[j] - m_original[i][j];
        result[i] = move;
      }
      return result;
    }

    /// <summary>[i][k] 벡터 배열의 내적.</summary>
    private static double Dot(Vector3d[][] x, Vector3d[][] y)
    {
      double sum = 0.0;
      // Sums the 3D dot products over all entries of the two parallel arrays.
      for (int i = 0; i < x.Length; i++)
      {
        for (int k = 0; k < x[i].Length; k++)
          sum += x[i][k] * y[i][k];
      }
      return sum;
    }

    /// <summary>α, β, γ에 따른 새 점들.</summary>
    private Point3d[][] Build(double α, double β, double γ)
    {
      var moves = Moves(α, β, γ);
      var result = new Point3d[m_columns][];
      for (int i = 0; i < m_columns; i++)
      {
        var row = new Point3d[m_rows];
        for (int k = 0; k < m_rows; k++)
          row[k] = new Point3d(m_original[i][k] + moves[i][k]);
        result[i] = row;
      }
      return result;
    }

    /// <summary>열의 k번째 점.</summary>
    public Point3d Handle(int n_column, int k) => Result[n_column][k];

    /// <summary>열의 경계 접선 방향(단위 벡터).</summary>
    public Vector3d Slide(int n_column)
    {
      var t = m_target[1][n_column];
      // Row 1 moves along T1 as α changes, so this unit vector is the line a dragged tangent
      // handle follows.
      t.Unitize();
      return t;
    }

    /// <summary>k차까지의 값을 자동에서 고정으로 바꾼다.</summary>
    public void Hold(int k)
    {
      if (k >= 1) AutoAlpha = false;
      if (k >= 2) AutoBeta = false;
      if (k >= 3) AutoGamma = false;
    }

    /// <summary>
    /// k번째 점을 끌어 그 차수의 값(α, β 또는 γ)을 정하고 고정한 뒤 다시 푼다.
    /// </summary>
    public void Drag(int n_column, int k, Point3d at)
    {
      double α = Alpha, β = Beta, γ = Gamma;
      // base_point is the current position of row k, and dir is how far that row moves when its
      // scalar grows by 1. This step is exact because each row is affine in its scalar.
      var base_point = Head(n_column, α, β, γ)[k];
      Vector3d dir;
      // Any k other than 1 or 2 is handled as row 3 with γ.
      if (k == 1) dir = Head(n_column, α + 1.0, β, γ)[1];
      else if (k == 2) dir = Head(n_column, α, β + 1.0, γ)[2];
      else dir = Head(n_column, α, β, γ + 1.0)[3];
      dir = dir - base_point;

      double norm2 = dir.SquareLength;
      // A zero direction means the scalar does not move this row, so nothing changes.
      if (!(norm2 > 0.0))
        return;

      // Projecting the drag offset onto dir gives the parameter change whose point lies nearest to
      // at. For example, dir = (0.5,0,0) and an offset of (1,2,0) give shift = 0.5/0.25 = 2.
      double shift = (new Vector3d(at) - base_point) * dir / norm2;

      if (k == 1)
      {
        // α is kept at or above a thousandth of α₀, which is positive, so the tangent cannot
        // vanish or reverse.
        Alpha = Math.Max(α + shift, 1e-3 * m_alpha0);
        AutoAlpha = false;
      }
      else if (k == 2)
      {
        Beta = β + shift;
        AutoBeta = false;
      }
      else
      {
        Gamma = γ + shift;
        AutoGamma = false;
      }
      Solve();
    }

    /// <summary>현재 값들을 저장한다.</summary>
    public State Save() => new State
    {
      Alpha = Alpha,
      Beta = Beta,
      Gamma = Gamma,
      AutoAlpha = AutoAlpha,
      AutoBeta = AutoBeta,
      AutoGamma = AutoGamma
    };

    /// <summary>저장한 값들을 되살리고 다시 푼다.</summary>
    public void Restore(State state)
    {
      Alpha = state.Alpha;
      Beta = state.Beta;
      Gamma = state.Gamma;
      AutoAlpha = state.AutoAlpha;
      AutoBeta = state.AutoBeta;
      AutoGamma = state.AutoGamma;
      // Solve recomputes every scalar whose restored Auto flag is set, so only the held values
      // come back exactly as saved.
      Solve();
    }

    public struct State
    {
      public double Alpha;
      public double Beta;
      public double Gamma;
      public bool AutoAlpha;
      public bool AutoBeta;
      public bool AutoGamma;
    }

    /// <summary>맞추는 데 필요한 최소 행 수.</summary>
    public static int RowsNeeded(int n_level, int n_keep) => n_level + 1 + (n_keep + 1);

    /// <summary>
    /// 행이 n_needed 개가 될 때까지 가장 긴 마디 구간을 반으로 나누는 새 마디들을 돌려준다.
    /// </summary>
    public static List<double> Splits(double[] v_knots, int n_degree, int n_count, int n_needed)
    {
      var result = new List<double>();
      var distinct = Distinct(v_knots, n_degree, n_count);

      // Each inserted knot counts as one more row, so the loop stops once n_count plus the inserts
      // reaches n_needed.
      while (n_count + result.Count < n_needed && distinct.Count >= 2)
      {
        int best = 0;
        // The longest span wins, and the first one wins ties. For example, distinct knots {0, 1,
        // 3} first get 2 and then 0.5.
        for (int i = 1; i < distinct.Count - 1; i++)
        {
          if (distinct[i + 1] - distinct[i] > distinct[best + 1] - distinct[best])
            best = i;
        }

        double mid = 0.5 * (distinct[best] + distinct[best + 1]);
        // The midpoint is inserted into the list, so later passes see the split span.
        distinct.Insert(best + 1, mid);
        result.Add(mid);
      }

      return result;
    }

    /// <summary>
    /// 정의역 안의 서로 다른 마디값들(양끝 포함).
    /// </summary>
    private static List<double> Distinct(double[] v_knots, int n_degree, int n_count)
    {
      // The domain runs from v_knots[degree−1] to v_knots[count−1]. Repeated knots and interior
      // values at or past the end are dropped, which leaves a strictly increasing list.
      double start = v_knots[n_degree - 1];
      double end = v_knots[n_count - 1];
      var result = new List<double> { start };
      for (int i = n_degree; i < n_count - 1; i++)
      {
        if (v_knots[i] > result[result.Count - 1] && v_knots[i] < end)
          result.Add(v_knots[i]);
      }
      result.Add(end);
      return result;
    }

    /// <summary>
    /// 1~3차 미분을 호장 매개변수에 대한 미분으로 바꾼다.
    /// </summary>
    public static Vector3d[] ArcJet(Vector3d c1, Vector3d c2, Vector3d c3)
    {
      // Zero speed has no arc-length form, so the derivatives come back unchanged.
      double length = c1.Length;
      if (!(length > 0.0))
        return new[] { c1, c2, c3 };

      // g11 and g22 are the first and second t-derivatives of the speed |c1|. The chain rule for
      // d/ds = (1/|c1|)·d/dt uses them.
      double g11 = c1 * c2 / length;
      double g22 = (c2 * c2 + c1 * c3) / length - g11 * g11 / length;

      double l2 = length * length;
      double l3 = l2 * length;
      double l4 = l3 * length;
      double l5 = l4 * length;

      return new[]
      {
        c1 / length,
        c2 / l2 - c1 * (g11 / l3),
        c3 / l3 - 3.0 * g11 / l4 * c2 - c1 * (g22 / l4) + c1 * (3.0 * g11 * g11 / l5)
      };
    }

    /// <summary>두 호장 미분 묶음의 평균.</summary>
    public static Vector3d[] AverageJet(Vector3d[] a, Vector3d[] b)
    {
      var u = a[0] + b[0];
      // The two unit tangents are summed and normalised; if they cancel, the first tangent is
      // kept.
      if (!u.Unitize())
        u = a[0];

      var two_b = 0.5 * (a[1] + b[1]);
      // The second arc-length derivative is kept perpendicular to the unit tangent.
      two_b -= (two_b * u) * u;

      var c = 0.5 * (a[2] + b[2]);
      // The third derivative's tangent component is set to −|second|², as holds for any unit-speed
      // curve. With u a unit vector, c·u becomes exactly −two_b·two_b.
      c += -((two_b * two_b) + (c * u)) * u;

      return new[] { u, two_b, c };
    }

    /// <summary>각 제어점에 대한 B-스플라인 기저 함수(X 성분) 커브들.</summary>
    public static NurbsCurve[] Basis(double[] v_knots, int n_degree, int n_count)
    {
      var result = new NurbsCurve[n_count];
      for (int i = 0; i < n_count; i++)
      {
        // The curve has dimension 3, is non-rational and has order degree+1. Only control point i
        // has X = 1, so X(t) is basis function i and Y and Z are zero.
        var c = new NurbsCurve(3, false, n_degree + 1, n_count);
        for (int k = 0; k < n_count; k++)
          c.Points.SetPoint(k, new Point3d(k == i ? 1.0 : 0.0, 0.0, 0.0));
        // v_knots must hold all count+degree−1 knots of the curve.
        for (int knot = 0; knot < v_knots.Length; knot++)
          c.Knots[knot] = v_knots[knot];
        result[i] = c;
      }
      return result;
    }

    /// <summary>기저 함수들의 n_order차 미분의 Gram 행렬(마디 구간별 Gauss-Legendre 적분).</summary>
    private static double[,] Gram(NurbsCurve[] v_basis, double[] v_knots, int n_degree, int n_order)
    {
      int n_count = v_basis.Length;
      var result = new double[n_count, n_count];

      if (n_order < 1)
        n_order = 1;

      // degree+1 Gauss points integrate polynomials up to degree 2·degree+1 exactly, more than the
      // degree 2·(degree−order) of each product within one span.
      GaussLegendre(n_degree + 1, out var v_x, out var v_w);
      var distinct = Distinct(v_knots, n_degree, n_count);
      var v_v = new double[n_count];

      for (int panel = 0; panel + 1 < distinct.Count; panel++)
      {
        double c = distinct[panel];
        double d = distinct[panel + 1];
        double half = 0.5 * (d - c);

        for (int q = 0; q < v_x.Length; q++)
        {
          // Maps a node x in [−1,1] onto the span [c,d], and the weight is scaled by half the span
          // length.
          double dd = c + half * (v_x[q] + 1.0);

          for (int i = 0; i < n_count; i++)
            v_v[i] = ((Curve)v_basis[i]).DerivativeAt(dd, n_order)[n_order].X;

          double w_q = v_w[q] * half;
          for (int i = 0; i < n_count; i++)
          {
            // Basis functions that are zero at this node add nothing, so the inner loop is skipped
            // for them.
            if (v_v[i] == 0.0) continue;
            for (int j = 0; j < n_count; j++)
              result[i, j] += w_q * v_v[i] * v_v[j];
          }
        }
      }

      return result;
    }

    /// <summary>n점 Gauss-Legendre 적분의 점과 가중치.</summary>
    private static void GaussLegendre(int n, out double[] v_x, out double[] v_w)
    {
      v_x = new double[n];
      v_w = new double[n];

      for (int i = 0; i < n; i++)
      {
        // Newton's method on P_n starts from a cosine estimate of the i-th root, so the nodes come
        // out in descending order.
        double x_i = Math.Cos(Math.PI * (i + 0.75) / (n + 0.5));
        double pp = 1.0;
        for (int iter = 0; iter < 100; iter++)
        {
          double p0 = 1.0;
          double p1 = 0.0;
          // The three-term recurrence leaves P_n in p0 and P_(n−1) in p1.
          for (int j = 1; j <= n; j++)
          {
            double temp = p1;
            p1 = p0;
            p0 = ((2.0 * j - 1.0) * x_i * p1 - (j - 1.0) * temp) / j;
          }

          // pp is P_n′(x), from the derivative identity n·(x·P_n − P_(n−1))/(x²−1).
          pp = n * (x_i * p0 - p1) / (x_i * x_i - 1.0);
          double prev = x_i;
          x_i = prev - p0 / pp;
          if (Math.Abs(x_i - prev) < 1e-15)
            break;
        }

        v_x[i] = x_i;
        // The weight is 2/((1−x²)·P_n′(x)²); for example, n = 2 gives nodes ±0.57735 with weights
        // of 1.
        v_w[i] = 2.0 / ((1.0 - x_i * x_i) * pp * pp);
      }
    }

    /// <summary>A·X = B를 부분 피벗 Gauss-Jordan 소거로 푼다.</summary>
    public static double[,] SolveLinear(double[,] A, double[,] B)
    {
      int n = A.GetLength(0);
      int k = B.GetLength(1);
      var aug = new double[n, n + k];
      for (int i = 0; i < n; i++)
      {
        for (int j = 0; j < n; j++)
          aug[i, j] = A[i, j];
        for (int j = 0; j < k; j++)
          aug[i, n + j] = B[i, j];
      }

      // Gauss–Jordan elimination: each column is cleared from every other row, so the left block
      // ends up diagonal, and X is each right-hand row divided by its pivot.
      for (int col = 0; col < n; col++)
      {
        int pivot = col;
        for (int r = col + 1; r < n; r++)
        {
          if (Math.Abs(aug[r, col]) > Math.Abs(aug[pivot, col]))
            pivot = r;
        }

        if (pivot != col)
        {
          // The swap starts at col because the earlier columns are already zero in both rows.
          for (int j = col; j < n + k; j++)
          {
            double temp = aug[col, j];
            aug[col, j] = aug[pivot, j];
            aug[pivot, j] = temp;
          }
        }

        // A pivot whose size is below 1e-300 is replaced by 1e-300 before any division.
        if (Math.Abs(aug[col, col]) < 1e-300)
          aug[col, col] = 1e-300;

        for (int r = 0; r < n; r++)
        {
          if (r == col || aug[r, col] == 0.0)
            continue;
          double f = aug[r, col] / aug[col, col];
          for (int j = col; j < n + k; j++)
            aug[r, j] -= f * aug[col, j];
        }
      }

      var X = new double[n, k];
      for (int i = 0; i < n; i++)
      {
        for (int j = 0; j < k; j++)
          X[i, j] = aug[i, n + j] / aug[i, i];
      }
      return X;
    }
  }
}
