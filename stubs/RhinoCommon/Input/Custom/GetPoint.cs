// Stand-in for RhinoCommon's Rhino.Input.Custom.GetPoint and its event arguments: a point is typed as "x,y" or "x,y,z".
using System;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
    public class GetPoint : GetBaseClass
    {
        Plane? m_constrainPlane;
        Line? m_constrainLine;

        public GetPoint() { AcceptPoint(true); }

        public event EventHandler<GetPointDrawEventArgs> DynamicDraw;

        protected virtual void OnDynamicDraw(GetPointDrawEventArgs e) => DynamicDraw?.Invoke(this, e);
        protected virtual void OnMouseMove(GetPointMouseEventArgs e) { }
        protected virtual void OnMouseDown(GetPointMouseEventArgs e) { }

        /// <summary>
        /// Empty in this stub, unlike RhinoCommon, where the base point feeds dynamic drawing and
        /// the status-bar distance; nothing is drawn or measured here.
        /// </summary>
        public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar) { }
        public void DrawLineFromPoint(Point3d startPoint, bool showDistanceInStatusBar) { }
        public void EnableDrawLineFromPoint(bool enable) { }
        public void PermitObjectSnap(bool permit) { }
        public void PermitOrthoSnap(bool permit) { }
        public void PermitConstraintOptions(bool permit) { }

        // Typed points are pulled onto a plane or line constraint; other constraints need the kernel and are taken as given.
        public bool Constrain(Plane plane, bool allowElevator) { ClearConstraints(); m_constrainPlane = plane; return true; }
        public bool Constrain(Line line) { ClearConstraints(); m_constrainLine = line; return true; }
        public bool Constrain(Curve curve, bool allowPickingPointOffObject) { ClearConstraints(); return curve != null; }
        public bool Constrain(Surface surface, bool allowPickingPointOffObject) { ClearConstraints(); return surface != null; }
        public bool ConstrainToConstructionPlane(bool throughBasePoint) { ClearConstraints(); return true; }
        public void ClearConstraints() { m_constrainPlane = null; m_constrainLine = null; }

        public GetResult Get() => ReadInput();
        /// <summary>
        /// The onMouseUp argument is ignored in this stub; in RhinoCommon it makes the point get
        /// picked on mouse-up instead of mouse-down.
        /// </summary>
        public GetResult Get(bool onMouseUp) => ReadInput();

        internal override bool TryValue(string word, out GetResult result)
        {
            if (AcceptsPoint && CommandLineInput.TryParsePoint(word, out var pt))
            {
                if (m_constrainPlane.HasValue) pt = m_constrainPlane.Value.ClosestPoint(pt);
                else if (m_constrainLine.HasValue) pt = m_constrainLine.Value.ClosestPoint(pt, false);
                result = SetPoint(pt);
                return true;
            }
            if (AcceptsNumber && CommandLineInput.TryParseNumber(word, out var d)) { result = SetNumber(d); return true; }
            if (AcceptsString) { result = SetString(word); return true; }
            result = GetResult.NoResult;
            return false;
        }
    }

    public class GetPointDrawEventArgs : DrawEventArgs
    {
        public GetPointDrawEventArgs(RhinoView view, Point3d currentPoint)
            : base(view)
        {
            CurrentPoint = currentPoint;
        }
        public Point3d CurrentPoint { get; }
    }

    public class GetPointMouseEventArgs : EventArgs
    {
        public GetPointMouseEventArgs(RhinoViewport viewport, System.Drawing.Point windowPoint, Point3d point)
        {
            Viewport = viewport;
            WindowPoint = windowPoint;
            Point = point;
        }
        public RhinoViewport Viewport { get; }
        public System.Drawing.Point WindowPoint { get; }
        public Point3d Point { get; }
        public bool LeftButtonDown { get; set; }
    }
}
