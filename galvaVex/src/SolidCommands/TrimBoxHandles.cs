/*
 * Draws the trim box as a display conduit and finds which grip lies under a screen point. It draws
 * the box edges, one arrow per face, one quarter arc per axis for turning, and a dot at the
 * centre. Each grip size is a pixel count turned into world units at the point where it is drawn,
 * so arrows and arcs keep their screen size at any zoom. The box is read from the session on each
 * draw and hit test. Dragging and Active are written by the mouse callback and decide what is
 * drawn and in which colour.
 */
using System;
using System.Drawing;
using Rhino;
using ApplicationSettings = Rhino.ApplicationSettings;
using Rhino.Display;
using Rhino.Geometry;

namespace galvaVex.SolidCommands
{
    // Draws and watches the grips. They stay the same size on screen.
    class TrimBoxHandles : DisplayConduit
    {
        /// <summary>
        /// Indexed by axis 0 to 2, so both arrows of a face pair and the arc turning about that
        /// axis share one colour.
        /// </summary>
        static readonly Color[] AXIS_COLORS = {
            Color.FromArgb(230, 60, 60),
            Color.FromArgb(60, 190, 60),
            Color.FromArgb(70, 110, 240),
        };
        static readonly Color ACTIVE = Color.Gold;

        /// <summary>
        /// Screen sizes in pixels: GRIP_PIXELS is the hit radius, and the others are arrow length,
        /// arrowhead size and arc radius.
        /// </summary>
        const double ARROW_PIXELS = 65.0;
        const double TIP_PIXELS = 14.0;
        const double ARC_PIXELS = 70.0;
        const double GRIP_PIXELS = 9.0;

        readonly TrimBoxSession _session;

        /// <summary>
        /// While true, each grip except the Active one is skipped when drawing, so only the held
        /// grip stays on screen during a drag.
        /// </summary>
        public bool Dragging;
        public Grip Active = Grip.None;

        public TrimBoxHandles(TrimBoxSession session)
        {
            _session = session;
        }

        /// <summary>
        /// Gives world units per pixel at a point, the inverse of the viewport's pixels per unit.
        /// At 20 pixels per unit it returns 0.05, so a 65 pixel arrow becomes 3.25 units long. When
        /// the scale cannot be read or is not positive, it falls back to one world unit per pixel.
        /// </summary>
        static double Unit(RhinoViewport viewport, Point3d at)
        {
            if (!viewport.GetWorldToScreenScale(at, out double pixels) || pixels <= 0.0)
            {
                return 1.0;
            }

            return 1.0 / pixels;
        }

        /// <summary>
        /// Starts at the face centre and points along the outward normal, the same line the mouse
        /// callback drags that face along.
        /// </summary>
        static Line Arrow(TrimFrame box, int face, RhinoViewport viewport)
        {
            var centre = box.FaceCentre(face);
            double keep = ARROW_PIXELS * Unit(viewport, centre);
            return new Line(centre, centre + box.Outward(face) * keep);
        }

        /// <summary>
        /// Builds a quarter arc (π/2) in the plane of the two other axes, so its plane normal is
        /// the axis it turns about: axis 0 uses axes 1 and 2, and axis 2 uses 0 and 1. It is
        /// centred on the box centre with a 70 pixel radius.
        /// </summary>
        static Arc TurnArc(TrimFrame box, int axis, RhinoViewport viewport)
        {
            var centre = box.Centre;
            double radius = ARC_PIXELS * Unit(viewport, centre);
            var frame = new Plane(centre, box.Axis((axis + 1) % 3), box.Axis((axis + 2) % 3));
            return new Arc(frame, radius, 0.5 * Math.PI);
        }

        /// <summary>
        /// Returns the grip within GRIP_PIXELS of the point, or Grip.None. The centre wins
        /// outright, then the nearest arrow. Arcs are tested only when no arrow is close enough, so
        /// an arrow lying over an arc takes the hit.
        /// </summary>
        public Grip Hit(RhinoViewport viewport, System.Drawing.Point screen)
        {
            var box = _session.Box;
            var at = new Point2d(screen.X, screen.Y);

            // Centre first, because an arrow can reach all the way back to it.
            if (viewport.WorldToClient(box.Centre).DistanceTo(at) <= GRIP_PIXELS)
            {
                return new Grip(GripKind.Centre, 0);
            }

            Grip nearest = Grip.None;
            double best = GRIP_PIXELS;

            // A gap must be strictly under the best so far, so of two equally near arrows the
            // lower face number keeps the hit.
            for (int face = 0; face < 6; face++)
            {
                var arrow = Arrow(box, face, viewport);
                double gap = NearSegment(viewport, arrow.From, arrow.To, at);
                if (gap < best)
                {
                    best = gap;
                    nearest = new Grip(GripKind.Face, face);
                }
            }

            if (nearest.Kind != GripKind.None)
            {
                return nearest;
            }

            // Each arc is tested as 16 straight chords of 5.625 degrees, which at the 70 pixel
            // radius stray from the curve by under a tenth of a pixel.
            const int STEPS = 16;
            for (int axis = 0; axis < 3; axis++)
            {
                var arc = TurnArc(box, axis, viewport);
                for (int step = 0; step < STEPS; step++)
                {
                    double gap = NearSegment(viewport,
                        arc.PointAt(arc.AngleDomain.ParameterAt(step / (double)STEPS)),
                        arc.PointAt(arc.AngleDomain.ParameterAt((step + 1) / (double)STEPS)),
                        at);
                    if (gap < best)
                    {
                        best = gap;
                        nearest = new Grip(GripKind.Turn, axis);
                    }
                }
            }

            return nearest;
        }

        /// <summary>
        /// Measures the pixel distance from a screen point to a segment whose ends are projected to
        /// client coordinates. The projection parameter is clamped to 0..1, so points past an end
        /// measure to that end. For a segment from (0,0) to (10,0), the point (15,3) gives t = 1.5,
        /// clamped to 1, so the distance is √34 ≈ 5.83. A segment that projects to one pixel
        /// measures to that point.
        /// </summary>
        static double NearSegment(RhinoViewport viewport, Point3d from, Point3d to, Point2d screen)
        {
            var a = viewport.WorldToClient(from);
            var d = viewport.WorldToClient(to) - a;
            double length = d.X * d.X + d.Y * d.Y;
            double t = length <= 0.0 ? 0.0 : ((screen.X - a.X) * d.X + (screen.Y - a.Y) * d.Y) / length;
            t = Math.Max(0.0, Math.Min(1.0, t));
            return (a + d * t).DistanceTo(screen);
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            base.CalculateBoundingBox(e);

            // Leaves room for the grips around the box.
            var bbox = _session.Box.ToBox().BoundingBox;
            // Inflate adds the amount on each side, so a diagonal of 10 widens every side by 2.
            bbox.Inflate(bbox.Diagonal.Length * 0.2);
            e.IncludeBoundingBox(bbox);
        }

        protected override void PreDrawObjects(DrawEventArgs e)
        {
            base.PreDrawObjects(e);

            // The session is given the active display mode's id before objects draw in each frame;
            // nothing is passed when the viewport reports no mode.
            var mode = e.Viewport.DisplayMode;
            if (mode != null)
            {
                _session.Notice(mode.Id);
            }
        }

        protected override void DrawForeground(DrawEventArgs e)
        {
            var box = _session.Box;
            var colour = ApplicationSettings.AppearanceSettings.FeedbackColor;

            // Turns the box into a brep only to draw its twelve edges one pixel wide in Rhino's
            // feedback colour.
            foreach (var edge in box.ToBox().ToBrep().Edges)
            {
                e.Display.DrawCurve(edge, colour, 1);
            }

            for (int face = 0; face < 6; face++)
            {
                bool active = Active.Is(GripKind.Face, face);
                if (Dragging && !active)
                {
                    continue;
                }

                var arrow = Arrow(box, face, e.Viewport);
                // Face to axis is face / 2, so faces 2 and 3 both take the second colour.
                var hue = active ? ACTIVE : AXIS_COLORS[TrimFrame.AxisOf(face)];
                e.Display.DrawArrow(arrow, hue, TIP_PIXELS, 0.0);

                // A dot at the tail reads as a drag handle at once, where a
                // bare arrowhead can look like a direction only.
                e.Display.DrawPoint(arrow.From, PointStyle.RoundSimple, 4, hue);
            }

            for (int axis = 0; axis < 3; axis++)
            {
                bool active = Active.Is(GripKind.Turn, axis);
                if (Dragging && !active)
                {
                    continue;
                }

                var arc = TurnArc(box, axis, e.Viewport);
                var hue = active ? ACTIVE : AXIS_COLORS[axis];
                // The active arc is drawn thicker, 3 against 2, with a larger midpoint dot, 7
                // against 5.
                e.Display.DrawArc(arc, hue, active ? 3 : 2);
                e.Display.DrawPoint(arc.MidPoint, PointStyle.RoundSimple, active ? 7 : 5, hue);
            }

            // The centre grip always has index 0, matching how Hit builds it.
            bool moveActive = Active.Is(GripKind.Centre, 0);
            if (!Dragging || moveActive)
            {
                e.Display.DrawPoint(box.Centre, PointStyle.RoundControlPoint, moveActive ? 6 : 4,
                    moveActive ? ACTIVE : Color.White);
            }
        }
    }
}
