// Stand-in for RhinoCommon's Rhino.Input.Custom.GetLine: the two end points are typed as points.
using System;
using Rhino.Commands;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
    public enum GetLineMode
    {
        TwoPoint = 0,
        SurfaceNormal = 1,
        Angled = 2,
        Vertical = 3,
        FourPoint = 4,
        Bisector = 5,
        Perpendicular = 6,
        Tangent = 7,
        CurveEnd = 8,
        CPlaneNormalVector = 9,
    }

    public class GetLine : IDisposable
    {
        Point3d? m_first;

        /// <summary>
        /// This stub never reads GetLineMode, MidPointPrompt or EnableAllVariations: Get always
        /// asks for two typed points, unlike RhinoCommon, which offers the other line variations.
        /// </summary>
        public GetLineMode GetLineMode { get; set; } = GetLineMode.TwoPoint;
        public string FirstPointPrompt { get; set; } = "Start of line";
        public string MidPointPrompt { get; set; } = "Middle of line";
        public string SecondPointPrompt { get; set; } = "End of line";
        public bool AcceptZeroLengthLine { get; set; }

        public void EnableAllVariations(bool on) { }
        public void SetFirstPoint(Point3d point) => m_first = point;
        public void Dispose() { }

        public Result Get(out Line line)
        {
            line = Line.Unset;
            Point3d a;
            if (m_first.HasValue) a = m_first.Value;
            else
            {
                var g1 = new GetPoint();
                g1.SetCommandPrompt(FirstPointPrompt);
                if (g1.Get() != GetResult.Point) return g1.CommandResult();
                a = g1.Point();
            }
            while (true)
            {
                var g2 = new GetPoint();
                g2.SetCommandPrompt(SecondPointPrompt);
                g2.SetBasePoint(a, true);
                if (g2.Get() != GetResult.Point) return g2.CommandResult();
                var b = g2.Point();
                if (!AcceptZeroLengthLine && a.DistanceTo(b) <= RhinoMath.ZeroTolerance)
                {
                    RhinoApp.WriteLine("The line has no length.");
                    continue;
                }
                line = new Line(a, b);
                return Result.Success;
            }
        }
    }
}
