// Stand-in for RhinoCommon's Rhino.Display.DisplayPipeline: only the members this project calls.
// Nothing is drawn here: every Draw* call is a no-op (the count of calls is kept).
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public sealed class DisplayPipeline
    {
        public DisplayPipeline(RhinoViewport viewport) { Viewport = viewport; }

        public RhinoViewport Viewport { get; }

        /// <summary>How many Draw* calls this pipeline took.</summary>
        public int DrawCallCount { get; private set; }
        void Drawn() => DrawCallCount++;

        public void DrawPoint(Point3d point, Color color) => Drawn();
        public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) => Drawn();
        public void DrawPoints(IEnumerable<Point3d> points, PointStyle style, int radius, Color color) => Drawn();

        public void DrawLine(Line line, Color color, int thickness) => Drawn();
        public void DrawLine(Point3d from, Point3d to, Color color, int thickness) => Drawn();
        public void DrawDottedLine(Point3d from, Point3d to, Color color) => Drawn();
        public void DrawDottedPolyline(IEnumerable<Point3d> points, Color color, bool close) => Drawn();

        public void DrawArrow(Line line, Color color) => Drawn();
        public void DrawArrow(Line line, Color color, double screenSize, double relativeSize) => Drawn();
        public void DrawArrows(IEnumerable<Line> lines, Color color) => Drawn();

        public void DrawPolyline(IEnumerable<Point3d> polyline, Color color) => Drawn();
        public void DrawPolyline(IEnumerable<Point3d> polyline, Color color, int thickness) => Drawn();
        public void DrawPolygon(IEnumerable<Point3d> points, Color color, bool filled) => Drawn();

        public void DrawCircle(Circle circle, Color color) => Drawn();
        public void DrawCircle(Circle circle, Color color, int thickness) => Drawn();
        public void DrawArc(Arc arc, Color color, int thickness) => Drawn();
        public void DrawSphere(Sphere sphere, Color color, int thickness) => Drawn();

        public void DrawCurve(Curve curve, Color color) => Drawn();
        public void DrawCurve(Curve curve, Color color, int thickness) => Drawn();
        public void DrawCurvatureGraph(Curve curve, Color color, int hairScale, int hairDensity, int sampleDensity) => Drawn();
        public void DrawSurface(Surface surface, Color wireColor, int wireDensity) => Drawn();
        public void DrawBrepWires(Brep brep, Color color, int wireDensity) => Drawn();
        public void DrawBrepShaded(Brep brep, DisplayMaterial material) => Drawn();
        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) => Drawn();

        public void DrawDot(Point3d worldPosition, string text, Color dotColor, Color textColor) => Drawn();
    }

    public enum PointStyle { Simple = 0, ControlPoint = 1, ActivePoint = 2, X = 3, RoundSimple = 4, RoundControlPoint = 5, RoundActivePoint = 6, Square = 7, Triangle = 8, Heart = 9, Chevron = 10, Clover = 11, Tag = 12, Pin = 13, ArrowTail = 14, ArrowTip = 15, Asterisk = 16, Circle = 17, Pentagon = 18, Hexagon = 19, Octagon = 20, Star = 21 }
}
