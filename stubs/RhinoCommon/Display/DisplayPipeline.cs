// Stand-in for RhinoCommon's Rhino.Display.DisplayPipeline: only the members this project calls.
// Nothing is drawn here: every Draw* call is a no-op.
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public sealed class DisplayPipeline
    {
        public void DrawPoint(Point3d point, Color color) { }
        public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) { }
        public void DrawPoints(IEnumerable<Point3d> points, PointStyle style, int radius, Color color) { }

        public void DrawLine(Line line, Color color, int thickness) { }
        public void DrawLine(Point3d from, Point3d to, Color color, int thickness) { }
        public void DrawDottedLine(Point3d from, Point3d to, Color color) { }
        public void DrawDottedPolyline(IEnumerable<Point3d> points, Color color, bool close) { }

        public void DrawArrow(Line line, Color color) { }
        public void DrawArrow(Line line, Color color, double screenSize, double relativeSize) { }
        public void DrawArrows(IEnumerable<Line> lines, Color color) { }

        public void DrawPolyline(IEnumerable<Point3d> polyline, Color color) { }
        public void DrawPolyline(IEnumerable<Point3d> polyline, Color color, int thickness) { }
        public void DrawPolygon(IEnumerable<Point3d> points, Color color, bool filled) { }

        public void DrawCircle(Circle circle, Color color) { }
        public void DrawCircle(Circle circle, Color color, int thickness) { }
        public void DrawArc(Arc arc, Color color, int thickness) { }
        public void DrawSphere(Sphere sphere, Color color, int thickness) { }

        public void DrawCurve(Curve curve, Color color) { }
        public void DrawCurve(Curve curve, Color color, int thickness) { }
        public void DrawCurvatureGraph(Curve curve, Color color, int hairScale, int hairDensity, int sampleDensity) { }
        public void DrawSurface(Surface surface, Color wireColor, int wireDensity) { }
        public void DrawBrepWires(Brep brep, Color color, int wireDensity) { }
        public void DrawBrepShaded(Brep brep, DisplayMaterial material) { }
        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) { }

        public void DrawDot(Point3d worldPosition, string text, Color dotColor, Color textColor) { }
    }

    public enum PointStyle { Simple = 0, ControlPoint = 1, ActivePoint = 2, X = 3, RoundSimple = 4, RoundControlPoint = 5, RoundActivePoint = 6, Square = 7, Triangle = 8, Heart = 9, Chevron = 10, Clover = 11, Tag = 12, Pin = 13, ArrowTail = 14, ArrowTip = 15, Asterisk = 16, Circle = 17, Pentagon = 18, Hexagon = 19, Octagon = 20, Star = 21 }
}
