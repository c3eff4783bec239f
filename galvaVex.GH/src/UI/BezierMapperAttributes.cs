/*
 * Draws an editable Bezier mapping graph inside the component body and turns mouse input into
 * edits of the component's BezierGraph. Layout sizes the body from the component's GraphSize and
 * fixes the _graph and _grip rectangles; rendering and hit testing both depend on them. Left-drag
 * either resizes the graph through the grip or moves the control point found by PickPoint,
 * updating the graph live and expiring the solution only on mouse-up. A right-click records its
 * position first, and AppendGraphMenu later uses it to offer edit, delete or add. Coordinates pass
 * through ToCanvas and ToGraph, with graph y = 0 at the bottom edge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using galvaVex.GH.Components.Utils;
using galvaVex.GH.Core;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Rhino.Geometry;
using Color = System.Drawing.Color;

namespace galvaVex.GH.UI;

/// <summary>
/// 베지어 매퍼 컴포넌트의 캔버스 UI.
/// </summary>
public class BezierMapperAttributes : GH_ComponentAttributes
{
    private const int PAD = 4;                      // 그래프 테두리 여백
    /// <summary>
    /// Pick radius in canvas pixels; it is also how far outside the graph a click still counts as
    /// inside.
    /// </summary>
    private const float GRAB = 6f;                  // 점 집기 반경 (px)
    private const float HANDLE = 3.2f;              // 점 표시 반지름 (px)
    private const float GRIP = 10f;                 // 하단 리사이즈 핸들 영역 (px)
    /// <summary>
    /// Below this canvas zoom, handles and the resize grip are skipped; the field, samples and
    /// curve are still drawn.
    /// </summary>
    private const float DETAIL_ZOOM = 0.6f;         // 이보다 멀리서는 핸들 생략
    private const int MAX_SAMPLE_LINES = 250;       // 입력 선이 과밀해지지 않게 그리는 최대 선 수
    private const int GRID_STEPS = 10;              // 격자 분할 수

    private static readonly Color FIELD_TOP = Color.FromArgb(255, 253, 253, 255);
    private static readonly Color FIELD_BOTTOM = Color.FromArgb(255, 226, 226, 236);
    private static readonly Color GRID_LINE = Color.FromArgb(70, 90, 90, 110);
    private static readonly Color SAMPLE_LINE = Color.FromArgb(150, 160, 20, 20);
    private static readonly Color HANDLE_LINE = Color.FromArgb(220, 150, 20, 20);
    private static readonly Color CURVE_LINE = Color.FromArgb(255, 20, 20, 20);
    private static readonly Color BORDER_LINE = Color.FromArgb(160, 40, 40, 50);

    private RectangleF _graph;
    private RectangleF _grip;
    /// <summary>
    /// Index of the control point being dragged, or -1 when no drag is in progress; it also selects
    /// the gold highlight.
    /// </summary>
    private int _drag = -1;
    /// <summary>
    /// Tells a real drag apart from a click in place, so that mouse-up only expires the solution
    /// after an actual move.
    /// </summary>
    private bool _moved;
    private bool _resizing;
    /// <summary>
    /// Pointer position and GraphSize captured at the start of a resize; every move is measured
    /// from these, not from the previous move.
    /// </summary>
    private PointF _resizeFrom;
    private Size _resizeSize;
    /// <summary>
    /// Right-click position in canvas coordinates and whether it fell in the padded graph, stored
    /// on mouse-down for AppendGraphMenu.
    /// </summary>
    private PointF _menuAt;
    private bool _menuInGraph;

    public BezierMapperAttributes(BezierMapperComponent owner) : base(owner)
    {
    }

    private BezierMapperComponent Component => (BezierMapperComponent)Owner;
    private BezierGraph Graph => Component.Graph;

    // === 레이아웃 =========================================================

    protected override void Layout()
    {
        RectangleF layout = LayoutComponentBox(Owner);
        Size size = Component.GraphSize;
        // The body grows only when the graph plus padding is larger. Example: layout 30 wide with
        // GraphSize width 120 gives w = max(30, 128) = 128.
        float w = Math.Max(layout.Width, size.Width + PAD * 2f);
        float h = Math.Max(layout.Height, size.Height + PAD * 2f);

        // 가로·세로 모두 바깥으로 대칭 확장 -> 두 파라미터 칸을 감싼다.
        // 확장 후 한 번만 입출력 칸을 재배치.
        Rectangle box = Rectangle.Round(new RectangleF(
            layout.X - (w - layout.Width) / 2f,
            layout.Y - (h - layout.Height) / 2f,
            w,
            h));
        // Continuing that example, X moves left by (128 - 30) / 2 = 49. Parameters are laid out
        // again against the widened box so that their grips sit on its new edges.
        m_innerBounds = box;
        LayoutInputParams(Owner, box);
        LayoutOutputParams(Owner, box);
        Bounds = LayoutBounds(Owner, box);

        // The 4 px inset leaves exactly GraphSize for the graph, 120 px in the example above.
        _graph = RectangleF.Inflate(box, -PAD, -PAD);

        // 우하단 리사이즈 핸들
        _grip = new RectangleF(_graph.Right - GRIP, _graph.Bottom - GRIP, GRIP, GRIP);
    }

    // === 렌더 =============================================================

    protected override void Render(GH_Canvas canvas, Graphics g, GH_CanvasChannel channel)
    {
        // Only the Objects channel is custom drawn; wires and other channels keep the default
        // rendering.
        if (channel != GH_CanvasChannel.Objects)
        {
            base.Render(canvas, g, channel);
            return;
        }

        base.RenderComponentCapsule(canvas, g, true, false, false, true, true, false);

        // A collapsed graph would give zero or negative sizes to the brushes and divisions below,
        // so drawing stops after the capsule.
        if (_graph.Width <= 0f || _graph.Height <= 0f)
        {
            return;
        }

        // The previous smoothing mode is restored at the end so that other canvas objects do not
        // inherit anti-aliasing.
        SmoothingMode smoothing = g.SmoothingMode;
        g.SmoothingMode = SmoothingMode.AntiAlias;

        DrawField(g);
        DrawSamples(g);
        DrawCurve(g);
        if (canvas.Viewport.Zoom >= DETAIL_ZOOM)
        {
            DrawHandles(g);
            DrawResizeGrip(g);
        }

        g.SmoothingMode = smoothing;
    }

    private void DrawField(Graphics g)
    {
        // 캔버스 톤에 맞춘 옅은 그라데이션 + 격자 + 테두리
        using (var fillBrush = new LinearGradientBrush(
                   new RectangleF(_graph.X, _graph.Y - 1f, _graph.Width, _graph.Height + 2f),
                   FIELD_TOP,
                   FIELD_BOTTOM,
                   LinearGradientMode.Vertical))
        {
            g.FillRectangle(fillBrush, _graph);
        }

        using (var gridPen = new Pen(GRID_LINE))
        {
            // Starting at 1 and stopping before GRID_STEPS draws only the 9 interior lines each
            // way; the border draws the outer edges.
            for (int i = 1; i < GRID_STEPS; i++)
            {
                float x = _graph.Left + _graph.Width * i / GRID_STEPS;
                g.DrawLine(gridPen, x, _graph.Top, x, _graph.Bottom);
                float y = _graph.Top + _graph.Height * i / GRID_STEPS;
                g.DrawLine(gridPen, _graph.Left, y, _graph.Right, y);
            }
        }

        using (var borderPen = new Pen(BORDER_LINE))
        {
            g.DrawRectangle(borderPen, _graph.Left, _graph.Top, _graph.Width, _graph.Height);
        }
    }

    private void DrawSamples(Graphics g)
    {
        IList<double>? samples = Component.LastInputs;
        if (samples is null || samples.Count == 0)
        {
            return;
        }

        // Thins the lines by integer division. 1000 samples give step 4 and 250 lines; 600 give
        // step 2 and 300 lines; fewer than 500 draw every sample.
        int step = Math.Max(1, samples.Count / MAX_SAMPLE_LINES);
        using (var pen = new Pen(SAMPLE_LINE))
        {
            for (int i = 0; i < samples.Count; i += step)
            {
                double s = samples[i];
                // Samples outside [0, 1] would land outside the graph, so they are skipped rather
                // than clamped.
                if (s < 0.0 || s > 1.0)
                {
                    continue;
                }

                float x = _graph.Left + (float)s * _graph.Width;
                g.DrawLine(pen, x, _graph.Top + 1f, x, _graph.Bottom - 1f);
            }
        }
    }

    private void DrawCurve(Graphics g)
    {
        // About one segment per horizontal pixel, with a floor of 24 so that narrow graphs still
        // look smooth; segments + 1 points cover t = 0 to 1.
        int segments = Math.Max(24, (int)_graph.Width);
        var pts = new PointF[segments + 1];
        for (int i = 0; i <= segments; i++)
        {
            pts[i] = ToCanvas(Graph.PointAt(i / (double)segments));
        }

        using (var pen = new Pen(CURVE_LINE, 2f))
        {
            g.DrawLines(pen, pts);
        }
    }

    private void DrawHandles(Graphics g)
    {
        IList<Point2d> pts = Graph.ControlPoints;

        // 제어 다각형 -- 의도(배치, 형상)와 내부 커브를 함께 보인다
        using (var pen = new Pen(HANDLE_LINE))
        {
            // Polygon edges join consecutive control points only; no edge closes back to the first
            // point.
            for (int i = 0; i < pts.Count - 1; i++)
            {
                g.DrawLine(pen, ToCanvas(pts[i]), ToCanvas(pts[i + 1]));
            }
        }

        using (var fill = new SolidBrush(Color.White))
        using (var stroke = new Pen(Color.FromArgb(255, 30, 30, 30), 1.2f))
        {
            for (int i = 0; i < pts.Count; i++)
            {
                PointF c = ToCanvas(pts[i]);
                var rect = new RectangleF(c.X - HANDLE, c.Y - HANDLE, HANDLE * 2f, HANDLE * 2f);
                // 잡으면 강조 — 끌리는 점을 시선으로도 따라가게 한다
                g.FillEllipse(i == _drag ? Brushes.Gold : fill, rect);
                g.DrawEllipse(stroke, rect);
            }
        }
    }

    private void DrawResizeGrip(Graphics g)
    {
        // 우하단 대각선 세 줄
        using (var pen = new Pen(Color.FromArgb(150, 40, 40, 50)))
        {
            for (int i = 1; i <= 3; i++)
            {
                // Lines are offset by 3, 6 and 9 px from the grip's corner, giving three parallel
                // diagonals.
                float d = i * 3f;
                g.DrawLine(
                    pen,
                    _grip.Right - d,
                    _grip.Bottom - 1f,
                    _grip.Right - 1f,
                    _grip.Bottom - d);
            }
        }
    }

    // === 좌표 변환 ========================================================

    private PointF ToCanvas(Point2d pt)
        => new PointF(_graph.Left + (float)pt.X * _graph.Width,
                      _graph.Bottom - (float)pt.Y * _graph.Height);

    /// <summary>
    /// Inverse of ToCanvas with no clamping: a point outside _graph gives values below 0 or above
    /// 1, and the division requires a non-zero size.
    /// </summary>
    private Point2d ToGraph(PointF pt)
        => new Point2d((pt.X - _graph.Left) / _graph.Width,
                       (_graph.Bottom - pt.Y) / _graph.Height);

    // === 마우스 ===========================================================

    /// <summary>집기 대상 점 번호. 격자 밖이거나 가장 가까운 점이 반경 밖이면 -1.</summary>
    private int PickPoint(PointF pt)
    {
        // A zero-sized graph has no pickable area, which also keeps the later ToGraph calls away
        // from division by zero.
        if (_graph.Width <= 0f || _graph.Height <= 0f)
        {
            return -1;
        }

        var graph = _graph;
        graph.Inflate(GRAB, GRAB);
        if (!graph.Contains(pt))
        {
            return -1;
        }

        IList<Point2d> pts = Graph.ControlPoints;
        int best = -1;
        // Starting at GRAB means nothing farther than 6 px is ever picked. Because the test is <=,
        // a tie goes to the later index; points at 3 px and 5 px pick the 3 px one.
        float bestDist = GRAB;
        for (int i = 0; i < pts.Count; i++)
        {
            PointF c = ToCanvas(pts[i]);
            float dx = c.X - pt.X;
            float dy = c.Y - pt.Y;
            float dist = (float)Math.Sqrt(dx * dx + dy * dy);
            if (dist <= bestDist)
            {
                bestDist = dist;
                best = i;
            }
        }

        return best;
    }

    /// <summary>매핑 그래프 우클릭 메뉴.</summary>
    public void AppendGraphMenu(ToolStripDropDown menu)
    {
        // Uses the state stored by the right-click in RespondToMouseDown, so it only adds items
        // when that click fell on the padded graph.
        if (!_menuInGraph)
        {
            return;
        }

        GH_DocumentObject.Menu_AppendSeparator(menu);

        // The hit is resolved at the moment the menu is built; the lambdas capture that index, and
        // the position for adding.
        int hit = PickPoint(_menuAt);
        if (hit >= 0)
        {
            // Endpoints cannot be deleted, and neither can any point once Degree is 1 or less; the
            // item is still shown, but disabled.
            bool removable = !Graph.IsEndPoint(hit) && Graph.Degree > 1;
            GH_DocumentObject.Menu_AppendItem(
                menu,
                "Edit point P" + hit + "...",
                (s, e) => EditPoint(hit));
            GH_DocumentObject.Menu_AppendItem(
                menu,
                "Delete point P" + hit,
                (s, e) => DeletePoint(hit),
                removable);
        }
        else
        {
            Point2d at = ToGraph(_menuAt);
            // GRID_STEPS also caps how far points can be added: the item is enabled only while
            // Degree is below 10.
            bool addable = Graph.Degree < GRID_STEPS;
            GH_DocumentObject.Menu_AppendItem(
                menu,
                $"Add point here  ({at.X:0.###}, {at.Y:0.###})",
                (s, e) => AddPoint(at),
                addable);
        }
    }

    private void AddPoint(Point2d at)
    {
        Owner.RecordUndoEvent("Add bezier point");
        // A negative index from InsertPoint means nothing was inserted, so the component is not
        // told that the point count changed.
        if (Graph.InsertPoint(at.X, at.Y) < 0)
        {
            return;
        }
        Component.OnPointCountChanged();
    }

    private void DeletePoint(int index)
    {
        Owner.RecordUndoEvent("Delete bezier point");
        if (!Graph.RemovePoint(index))
        {
            return;
        }
        Component.OnPointCountChanged();
    }

    public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        // 우클릭 위치는 캔버스 좌표 — 점 추가를 거기에 일으킨다
        if (e.Button == MouseButtons.Right)
        {
            // Right-click only records state and then defers to the base, so the normal context
            // menu still opens.
            _menuAt = e.CanvasLocation;
            var graph = _graph;
            graph.Inflate(GRAB, GRAB);
            _menuInGraph = _graph.Width > 0f && _graph.Height > 0f && graph.Contains(_menuAt);
            return base.RespondToMouseDown(sender, e);
        }

        if (e.Button == MouseButtons.Left)
        {
            PointF pt = e.CanvasLocation;

            // 리사이즈 핸들이 우선 -- 점 끌기보다 위에서 잡힌다
            if (_grip.Contains(pt))
            {
                // Capture routes the following moves and the release to this object until Release
                // is returned.
                _resizing = true;
                _resizeFrom = pt;
                _resizeSize = Component.GraphSize;
                Owner.RecordUndoEvent("Bezier graph size");
                return GH_ObjectResponse.Capture;
            }

            int hit = PickPoint(pt);
            if (hit >= 0)
            {
                _drag = hit;
                _moved = false;
                // 끄는 동작 전체가 한 번의 실행 취소로 — 직후 ExpireSolution 이
                // 그 단계에 흡수된다
                Owner.RecordUndoEvent("Bezier control point");
                return GH_ObjectResponse.Capture;
            }
        }

        return base.RespondToMouseDown(sender, e);
    }

    public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        if (_resizing)
        {
            // New size is the start size plus the pointer's travel, clamped per axis. Example: 120
            // + 50 gives 170, and 120 - 100 gives 20, which is raised to 40.
            Component.GraphSize = new Size(
                ClampSize(_resizeSize.Width + (int)(e.CanvasLocation.X - _resizeFrom.X)),
                ClampSize(_resizeSize.Height + (int)(e.CanvasLocation.Y - _resizeFrom.Y)));
            // Layout has to run again to recompute the body, _graph and _grip from the new
            // GraphSize.
            ExpireLayout();
            Instances.RedrawCanvas();
            return GH_ObjectResponse.Handled;
        }

        if (_drag < 0)
        {
            return base.RespondToMouseMove(sender, e);
        }

        Point2d gp = ToGraph(e.CanvasLocation);
        // The graph is edited live but the solution is not expired, so downstream recomputation
        // happens once, on mouse-up.
        Graph.SetPoint(_drag, gp.X, gp.Y);
        _moved = true;

        // The component message shows the dragged point's coordinates while the drag lasts;
        // mouse-up clears it.
        Owner.Message = Label(_drag);
        Instances.RedrawCanvas();
        return GH_ObjectResponse.Handled;
    }

    private static int ClampSize(int v)
        => v < 40 ? 40
         : v > 500 ? 500
         : v;

    public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        if (_resizing)
        {
            _resizing = false;
            ExpireLayout();
            Instances.RedrawCanvas();
            return GH_ObjectResponse.Release;
        }

        if (_drag < 0)
        {
            return base.RespondToMouseUp(sender, e);
        }

        // _drag is reset before expiring or redrawing, so the next paint no longer highlights the
        // point.
        _drag = -1;
        Owner.Message = null;

        if (_moved)
        {
            // Passing true recomputes and redraws; the undo record taken on mouse-down already
            // holds the state before the drag.
            Owner.ExpireSolution(true);
        }
        else
        {
            // 제자리 클릭 = 변화 없음. 핸들 강조 해제용 재도색만.
            Instances.RedrawCanvas();
        }

        return GH_ObjectResponse.Release;
    }

    public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        if (e.Button != MouseButtons.Left)
        {
            return base.RespondToMouseDoubleClick(sender, e);
        }

        // A double-click only edits an existing point; on empty graph area it falls through to the
        // base handling.
        int hit = PickPoint(e.CanvasLocation);
        if (hit < 0)
        {
            return base.RespondToMouseDoubleClick(sender, e);
        }

        EditPoint(hit);
        return GH_ObjectResponse.Handled;
    }

    /// <summary>
    /// 점을 숫자로 지정 (우클릭 Edit point... / 더블클릭).
    /// 끝점 x 는 계약상 건드리지 않는다.
    /// </summary>
    private void EditPoint(int index)
    {
        Point2d pt = Graph.ControlPoints[index];
        // Cancel returns false before any undo record or change. For endpoints, x is locked, so
        // only y can change.
        if (!BezierPointDialog.Show("P" + index, ref pt, Graph.IsEndPoint(index)))
        {
            return;
        }

        // Undo is recorded only after the dialog is confirmed, and before the point changes, so
        // the undo step restores the old value.
        Owner.RecordUndoEvent("Bezier control point");
        Graph.SetPoint(index, pt.X, pt.Y);
        Owner.ExpireSolution(true);
    }

    private string Label(int index)
    {
        Point2d pt = Graph.ControlPoints[index];
        // Example: index 2 at (0.5, 0.25) gives "P2  0.5, 0.25"; at most three decimals are shown.
        return string.Format("P{0}  {1:0.###}, {2:0.###}", index, pt.X, pt.Y);
    }
}
