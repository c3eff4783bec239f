/*
 * Draws a closed slot-shaped curve, two half circles joined by two straight sides, from three
 * picked points. The first two points fix the overall length, since one cap passes through each of
 * them. The third point is held on the line through them, and its distance from the second point
 * is the width. RunCommand asks for the points in order, builds one cap, copies it to the other
 * end by a half turn, and joins the pieces. WidthGetter only draws a preview of the two end
 * circles while the third point moves and builds no geometry itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;

namespace galvaVex.CurveCommands
{
    public class RoundedRectangleCommand : Command
    {
        public RoundedRectangleCommand()
        {
            // Each construction overwrites Instance with the newest object and registers the
            // prompt strings that RunCommand reads.
            Instance = this;
            RegisterLocalization();
        }

        public static RoundedRectangleCommand Instance { get; private set; }
        public override string EnglishName => "RoundedRectangle";

        private readonly Localizer L = Localizer.Create();

        private void RegisterLocalization()
        {
            // The prompts a user sees.
            L.RegSTR("First point", new[]
            {
                ("en-US", "First point"),
                ("ko-KR", "기준점 1"),
                ("ja-JP", "1点目"),
                ("zh-CN", "第一点"),
                ("zh-TW", "第一點"),
                ("fr-FR", "Premier point"),
                ("de-DE", "Erster Punkt"),
                ("it-IT", "Primo punto"),
                ("es-ES", "Primer punto"),
                ("cs-CZ", "První bod"),
                ("pl-PL", "Pierwszy punkt"),
                ("pt-PT", "Primeiro ponto"),
                ("pt-BR", "Primeiro ponto"),
                ("ru-RU", "Первая точка"),
            });
            L.RegSTR("Second point", new[]
            {
                ("en-US", "Second point"),
                ("ko-KR", "기준점 2"),
                ("ja-JP", "2点目"),
                ("zh-CN", "第二点"),
                ("zh-TW", "第二點"),
                ("fr-FR", "Deuxième point"),
                ("de-DE", "Zweiter Punkt"),
                ("it-IT", "Secondo punto"),
                ("es-ES", "Segundo punto"),
                ("cs-CZ", "Druhý bod"),
                ("pl-PL", "Drugi punkt"),
                ("pt-PT", "Segundo ponto"),
                ("pt-BR", "Segundo ponto"),
                ("ru-RU", "Вторая точка"),
            });
            L.RegSTR("Third point", new[]
            {
                ("en-US", "Third point"),
                ("ko-KR", "기준점 3"),
                ("ja-JP", "3点目"),
                ("zh-CN", "第三点"),
                ("zh-TW", "第三點"),
                ("fr-FR", "Troisième point"),
                ("de-DE", "Dritter Punkt"),
                ("it-IT", "Terzo punto"),
                ("es-ES", "Tercer punto"),
                ("cs-CZ", "Třetí bod"),
                ("pl-PL", "Trzeci punkt"),
                ("pt-PT", "Terceiro ponto"),
                ("pt-BR", "Terceiro ponto"),
                ("ru-RU", "Третья точка"),
            });
        }

        /// <summary>
        /// The key and value written as a user string on the finished curve, marking it as made by
        /// this command.
        /// </summary>
        private const string USER_KEY = "galvaVex_Type";
        private const string USER_VALUE = "RoundedRect";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!galvaVex.Utilities.LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;
            // The first point.
            var gp = new GetPoint();
            gp.SetCommandPrompt(L.STR("First point"));
            if(gp.Get() != GetResult.Point) return Result.Cancel;
            Point3d pt_a = gp.Point();

            // The second point, with a line from the first one following the mouse.
            gp = new GetPoint();
            gp.SetCommandPrompt(L.STR("Second point"));
            gp.SetBasePoint(pt_a, false);
            gp.DrawLineFromPoint(pt_a, true);
            if(gp.Get() != GetResult.Point) return Result.Cancel;
            Point3d pt_b = gp.Point();

            // The third point slides along the line through the first two, and its distance
            // from the second point sets the width.
            RhinoView view = doc.Views.ActiveView;
            // The half circles are turned about this plane's Z axis, so the shape follows the
            // active view's construction plane, or world XY when there is no active view.
            Plane cplane = view == null ? Plane.WorldXY : view.ActiveViewport.ConstructionPlane();

            var wg = new WidthGetter(pt_a, pt_b, cplane);
            wg.SetCommandPrompt(L.STR("Third point"));
            // Line(pt_b, pt_a) holds the third point on the line through the first two, so pt_c,
            // pt_b and pt_a lie on one line.
            wg.Constrain(new Line(pt_b, pt_a));
            if(wg.Get() != GetResult.Point) return Result.Cancel;
            Point3d pt_c = wg.Point();

            // The cap at pt_b has pt_b to pt_c as its diameter. Example: pt_a (0,0), pt_b (10,0)
            // and pt_c (8,0) give pt_mid (9,0) and f_r 1.
            Point3d pt_mid = (pt_b + pt_c) / 2.0;
            double f_r = pt_b.DistanceTo(pt_c) / 2;
            // A third point on top of the second gives no width, so nothing is added to the
            // document.
            if(f_r <= RhinoMath.ZeroTolerance) return Result.Nothing;

            // A half circle round pt_mid through pt_b. The other one is the exact same curve
            // turned 180 degrees about the midpoint of the first two points.
            Vector3d iv = pt_mid - pt_b;

            // iv has length f_r along the line, and a quarter turn each way gives the two cap
            // ends. In the example iv is (-1,0), ov_a is (0,-1) and ov_b is (0,1).
            Vector3d ov_a = iv;
            ov_a.Rotate(Math.PI / 2, cplane.ZAxis);
            Vector3d ov_b = iv;
            ov_b.Rotate(-Math.PI / 2, cplane.ZAxis);

            // In the example this runs from (9,1) through (10,0) to (9,-1), so the cap bulges
            // through pt_b.
            var a1 = new Arc(pt_mid + ov_b, pt_b, pt_mid + ov_a);
            if(!a1.IsValid) return Result.Nothing;

            // Arc is a struct, so a2 is a separate copy and transforming it leaves a1 unchanged.
            // The half turn about the midpoint of pt_a and pt_b maps pt_b onto pt_a, and in the
            // example a2 runs from (1,-1) through (0,0) to (1,1).
            var a2 = a1;
            if(!a2.Transform(Transform.Rotation(Math.PI, cplane.ZAxis, (pt_a + pt_b) / 2)))
                return Result.Nothing;

            // The two straight sides close the half circles into one curve.
            Curve c_arc1 = new ArcCurve(a1);
            Curve c_arc2 = new ArcCurve(a2);
            // Each line joins an end of one cap to the facing end of the other: (9,1) to (1,1) and
            // (9,-1) to (1,-1) in the example, giving a 10 by 2 slot. Only the first joined curve
            // is kept.
            Curve[] v_crossings = Curve.JoinCurves(new List<Curve>()
            {
                c_arc1,
                new LineCurve(c_arc1.PointAtStart, c_arc2.PointAtEnd),
                c_arc2,
                new LineCurve(c_arc1.PointAtEnd, c_arc2.PointAtStart)
            }, doc.ModelAbsoluteTolerance);

            if(v_crossings == null || v_crossings.Length == 0) return Result.Failure;

            Curve curve_out = v_crossings[0];
            curve_out.SetUserString(USER_KEY, USER_VALUE);
            if(doc.Objects.AddCurve(curve_out) == Guid.Empty) return Result.Failure;
            doc.Views.Redraw();

            return Result.Success;
        }

        // The third point slides along the line through the first two, and its distance
        // from the second point sets the width.
        internal class WidthGetter : GetPoint
        {
            /// <summary>
            /// _a and _b are the first two picked points, and _cplane sets the orientation of the
            /// preview circles.
            /// </summary>
            private readonly Point3d _a, _b;
            private readonly Plane _cplane;

            public WidthGetter(Point3d a, Point3d b, Plane cplane)
            {
                _a = a;
                _b = b;
                _cplane = cplane;
            }

            /// <summary>
            /// Runs as the mouse moves and only draws. RunCommand builds the final curve from the
            /// point that is picked.
            /// </summary>
            protected override void OnDynamicDraw(GetPointDrawEventArgs e)
            {
                base.OnDynamicDraw(e);
                Point3d pt_c = e.CurrentPoint;

                double f_r = _b.DistanceTo(pt_c) / 2;
                if(f_r <= RhinoMath.ZeroTolerance) return;

                // The two end circles, then the line between the first two points.
                Plane pl_circle = _cplane;

                pl_circle.Origin = (_b + pt_c) / 2;
                e.Display.DrawCircle(new Circle(pl_circle, f_r), Color.Black);

                // This works out to _a + (_b - pt_c)/2, the cap centre carried to the pt_a end,
                // matching the half turn in RunCommand. In the example it is (1,0).
                pl_circle.Origin = (_a + (_a + (_b - pt_c))) / 2;
                e.Display.DrawCircle(new Circle(pl_circle, f_r), Color.Black);

                e.Display.DrawLine(_a, _b, Color.Black, 1);
            }
        }
    }
}
