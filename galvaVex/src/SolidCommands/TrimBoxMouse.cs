/*
 * On a left press over a grip, saves the box and a grab point, sets the handles to draw only that
 * grip, and cancels the event so Rhino does not also act on it. A move beyond a 3 pixel radius
 * starts a drag, which rebuilds the box from that saved state on each move. On release, a drag
 * raises Dropped. A click on a face or turn grip instead defers to a typed value. With no grip
 * held, moves only update which grip is highlighted, and presses and hover are ignored while a
 * Rhino command runs.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;

namespace galvaVex.SolidCommands
{
    // Watches the left button: which grip the cursor lands on and how far it
    // travels before release. The session only hears about finished edits.
    class TrimBoxMouse : MouseCallback
    {
        readonly TrimBoxSession _session;
        readonly TrimBoxHandles _handles;

        /// <summary>
        /// The grip held since mouse-down; None means no press is tracked, and the move and up
        /// handlers test this first.
        /// </summary>
        Grip _grip = Grip.None;
        /// <summary>
        /// Saved at mouse-down: the box before the edit, the grab point on the drag line or plane,
        /// the plane that turn and centre drags use, and the press position in pixels.
        /// </summary>
        TrimFrame _before;
        Point3d _grab;
        Plane _track;
        System.Drawing.Point _down;
        bool _moved;

        const int CLICK_PIXELS = 3;

        public event EventHandler Dropped;

        public TrimBoxMouse(TrimBoxSession session, TrimBoxHandles handles)
        {
            _session = session;
            _handles = handles;
        }

        static bool Busy => Command.InCommand();

        protected override void OnMouseDown(MouseCallbackEventArgs e)
        {
            if (e.MouseButton != MouseButton.Left || e.View == null || Busy)
            {
                return;
            }

            var viewport = e.View.ActiveViewport;
            var grip = _handles.Hit(viewport, e.ViewportPoint);
            if (grip.Kind == GripKind.None)
            {
                return;
            }

            // A ray through the pressed pixel; where it meets the grip's line or plane gives the
            // grab point.
            if (!viewport.GetFrustumLine(e.ViewportPoint.X, e.ViewportPoint.Y, out var ray))
            {
                return;
            }

            _before = _session.Box;
            var centre = _before.Centre;

            if (grip.Kind == GripKind.Face)
            {
                if (!OnAxis(ray, _before, grip.Index, out _grab))
                {
                    return;
                }
            }
            else
            {
                // A turn grip tracks a plane across its axis through the centre, so the cursor
                // sweeps angles in it. The centre grip tracks a plane facing the camera, so the
                // box follows the screen.
                var normal = grip.Kind == GripKind.Turn ? _before.Axis(grip.Index) : viewport.CameraZ;
                _track = new Plane(centre, normal);

                if (!OnPlane(ray, _track, out _grab))
                {
                    return;
                }
                // A grab at the centre gives no radius vector to measure an angle from, so the
                // press is let through.
                if (grip.Kind == GripKind.Turn && _grab.DistanceTo(centre) <= RhinoMath.ZeroTolerance)
                {
                    return;
                }
            }

            // Each early return above leaves _grip as None and the event uncancelled, so Rhino
            // handles that press itself.
            _grip = grip;
            _down = e.ViewportPoint;
            _moved = false;
            _handles.Active = grip;
            _handles.Dragging = true;
            e.Cancel = true;
            e.View.Redraw();
        }

        protected override void OnMouseMove(MouseCallbackEventArgs e)
        {
            if (e.View == null)
            {
                return;
            }

            var viewport = e.View.ActiveViewport;

            if (_grip.Kind != GripKind.None)
            {
                e.Cancel = true;

                // Moves inside a 3 pixel radius keep it a click: an offset of (2, 2) gives 8, not
                // over 9, while (3, 1) gives 10 and starts the drag. Once the drag starts, the
                // threshold is not checked again.
                if (!_moved)
                {
                    int across = e.ViewportPoint.X - _down.X;
                    int down = e.ViewportPoint.Y - _down.Y;
                    if (across * across + down * down <= CLICK_PIXELS * CLICK_PIXELS)
                    {
                        return;
                    }
                    _moved = true;
                }

                if (!viewport.GetFrustumLine(e.ViewportPoint.X, e.ViewportPoint.Y, out var ray))
                {
                    return;
                }

                Drag(ray);
                // Redraws each view of the document, not only this one, after every drag step.
                e.View.Document?.Views.Redraw();
                return;
            }

            // Not dragging only tells the conduit which grip to light up. Skip
            // the redraw while a command line is running, or pointer moves in
            // command prompts and aids lose their updates.
            if (Busy)
            {
                return;
            }

            // Redraws only when the grip under the cursor changes.
            var under = _handles.Hit(viewport, e.ViewportPoint);
            if (under.Same(_handles.Active))
            {
                return;
            }

            _handles.Active = under;
            e.View.Redraw();
        }

        protected override void OnMouseUp(MouseCallbackEventArgs e)
        {
            if (_grip.Kind == GripKind.None)
            {
                return;
            }

            e.Cancel = true;

            var grip = _grip;
            bool quick = !_moved;
            // _grip is cleared before the branch, so later moves take the hover path even while
            // the typed field is open.
            _grip = Grip.None;

            // A click on a value grip opens its number, so it can be typed.
            // Deferred so the mouse event returns before the field shows.
            if (quick && grip.Kind != GripKind.Centre)
            {
                // Dragging and Active stay set until TypeIn finishes, so only the clicked grip is
                // drawn while its number is typed. A centre click skips this branch and still
                // raises Dropped.
                Eto.Forms.Application.Instance.AsyncInvoke(() => TypeIn(grip));
                return;
            }

            _handles.Dragging = false;
            _handles.Active = Grip.None;
            e.View?.Document?.Views.Redraw();

            Dropped?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A face value is an offset along the outward normal; a turn value is in degrees and is
        /// converted to radians. Ended is tested again after the modal returns, so a session that
        /// ended meanwhile is not edited. An empty or cancelled entry changes nothing but still
        /// clears the handles and raises Dropped.
        /// </summary>
        void TypeIn(Grip grip)
        {
            double? value = null;
            try
            {
                if (!_session.Ended)
                {
                    value = TrimBoxInput.Ask();
                }

                if (value.HasValue && !_session.Ended)
                {
                    var box = _session.Box;
                    var to = grip.Kind == GripKind.Face
                        ? TrimBoxMath.Offset(box, grip.Index, value.Value)
                        : TrimBoxMath.Turned(box, grip.Index, RhinoMath.ToRadians(value.Value));
                    _session.MoveTo(to);
                }
            }
            finally
            {
                _handles.Dragging = false;
                _handles.Active = Grip.None;

                if (!_session.Ended)
                {
                    _session.Document.Views.Redraw();
                    Dropped?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        // One step from wherever the grip was taken, rebuilt from the grab
        // every move so it never accumulates the drift of small ones.
        void Drag(Line ray)
        {
            var centre = _before.Centre;

            // For a face, the cursor's travel along the face line since the grab is added to the
            // saved face centre, and Pushed projects the result back onto that axis.
            if (_grip.Kind == GripKind.Face)
            {
                if (!OnAxis(ray, _before, _grip.Index, out var on))
                {
                    return;
                }

                // Carry the move by how far the cursor has travelled, not by
                // jumping the face to wherever the pointer now is.
                var at = _before.FaceCentre(_grip.Index);
                _session.MoveTo(TrimBoxMath.Pushed(_before, _grip.Index, at + (on - _grab)));
                return;
            }

            if (!OnPlane(ray, _track, out var now))
            {
                return;
            }

            // For the centre, the saved box moves by the plane offset from grab to now.
            if (_grip.Kind == GripKind.Centre)
            {
                _session.MoveTo(TrimBoxMath.Moved(_before, now - _grab));
                return;
            }

            var axis = _before.Axis(_grip.Index);
            var start = _grab - centre;
            var end = now - centre;
            if (start.IsTiny() || end.IsTiny())
            {
                return;
            }

            // VectorAngle gives 0 to π with no sign; the sign comes from the cross product against
            // the turn axis. With start along the frame's X, end along its Y and the axis Z, the
            // cross product points along +Z, giving +90 degrees.
            double angle = Vector3d.VectorAngle(start, end);
            if (Vector3d.CrossProduct(start, end) * axis < 0.0)
            {
                angle = -angle;
            }

            _session.MoveTo(TrimBoxMath.Turned(_before, _grip.Index, angle));
        }

        /// <summary>
        /// Finds the closest point on the line through the face centre along the outward normal;
        /// false makes both lines unbounded. Because the plane's axes are unit length, along is the
        /// distance from the face centre in world units. A failed intersection leaves the point
        /// Unset and returns false.
        /// </summary>
        static bool OnAxis(Line ray, TrimFrame box, int face, out Point3d at)
        {
            var centre = box.FaceCentre(face);
            var axis = new Line(centre, centre + box.Outward(face));

            at = Point3d.Unset;
            if (!Rhino.Geometry.Intersect.Intersection.LineLine(ray, axis, out _, out double along, 0.0, false))
            {
                return false;
            }

            at = axis.PointAt(along);
            return at.IsValid;
        }

        /// <summary>
        /// Intersects the ray with the tracking plane; a failed intersection leaves the point Unset
        /// and returns false.
        /// </summary>
        static bool OnPlane(Line ray, Plane plane, out Point3d at)
        {
            at = Point3d.Unset;
            if (!Rhino.Geometry.Intersect.Intersection.LinePlane(ray, plane, out double t))
            {
                return false;
            }

            at = ray.PointAt(t);
            return true;
        }
    }
}
