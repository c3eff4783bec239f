/*
 * Identifies grips and applies pure edits to a trim frame. Each edit takes the frame by value,
 * since it is a struct, and returns the edited copy, leaving the caller's frame untouched. The
 * mouse callback relies on this to rebuild each drag step from the frame saved at mouse-down.
 * Pushed and Sized keep each range they edit at least Smallest wide.
 */
using System;
using Rhino;
using Rhino.Geometry;

namespace galvaVex.SolidCommands
{
    /// <summary>
    /// A grip is a kind plus an index: a face 0 to 5, a turning axis 0 to 2, or 0 for the centre.
    /// None has kind None and index -1.
    /// </summary>
    struct Grip
    {
        public readonly GripKind Kind;
        public readonly int Index;

        public Grip(GripKind kind, int index)
        {
            Kind = kind;
            Index = index;
        }

        public readonly static Grip None = new(GripKind.None, -1);

        public bool Is(GripKind kind, int index)
        {
            return Kind == kind && Index == index;
        }

        public bool Same(Grip other)
        {
            return Kind == other.Kind && Index == other.Index;
        }
    }

    // Edits the frame only, never geometry.
    static class TrimBoxMath
    {
        public static double Smallest(TrimFrame box)
        {
            // Sets a minimum thickness of one ten-thousandth of the box diagonal, so a diagonal of
            // 100 gives 0.01, but never below RhinoMath.SqrtEpsilon for tiny boxes.
            return Math.Max(RhinoMath.SqrtEpsilon, box.ToBox().BoundingBox.Diagonal.Length * 1.0e-4);
        }

        public static TrimFrame Pushed(TrimFrame box, int face, Point3d to)
        {
            int axis = TrimFrame.AxisOf(face);
            // Projects the target onto the face's axis in frame coordinates and moves only that
            // face's end of the range, keeping the opposite end fixed. With X = [-5, 5] and face 0
            // dragged to -7, X becomes [-5, -5 + gap] rather than turning inside out.
            double coord = (to - box.Frame.Origin) * box.Axis(axis);
            var range = box.Along(axis);
            double gap = Smallest(box);
            range = TrimFrame.Positive(face)
                ? new Interval(range.Min, Math.Max(coord, range.Min + gap))
                : new Interval(Math.Min(coord, range.Max - gap), range.Max);

            box.Set(axis, range);
            return box;
        }

        public static TrimFrame Offset(TrimFrame box, int face, double distance)
        {
            // Positive distances move the face outward and negative ones inward, so a face at 5
            // moved by 2 goes to 7.
            return Pushed(box, face, box.FaceCentre(face) + box.Outward(face) * distance);
        }

        public static TrimFrame Sized(TrimFrame box, int axis, double width)
        {
            double mid = box.Along(axis).Mid;
            width = Math.Max(width, Smallest(box));
            box.Set(axis, new Interval(mid - width / 2.0, mid + width / 2.0));
            return box;
        }

        public static TrimFrame Turned(TrimFrame box, int axis, double angle)
        {
            if (Math.Abs(angle) <= RhinoMath.ZeroTolerance)
            {
                return box;
            }

            // Rotates the frame about the box axis through the box centre. The ranges are
            // unchanged and the centre sits at fixed frame coordinates, so the centre stays put
            // while the box turns around it.
            var frame = box.Frame;
            frame.Transform(Transform.Rotation(angle, box.Axis(axis), box.Centre));
            box.Frame = frame;
            return box;
        }

        public static TrimFrame Moved(TrimFrame box, Vector3d delta)
        {
            // Shifts only the origin; the ranges travel with it, so the whole box translates by
            // delta.
            var frame = box.Frame;
            frame.Origin += delta;
            box.Frame = frame;
            return box;
        }
    }
}
