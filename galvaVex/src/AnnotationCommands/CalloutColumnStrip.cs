/*
 * Draws a custom strip of chips, one per column, that the user clicks to toggle a mark or drags to
 * reorder. Three parallel lists (columns, marks and titles) are always moved together, and _boxes
 * holds the chip rectangles, which Measure rebuilds after every reorder. A mouse press picks a
 * chip and captures the mouse. Moving more than DRAG_PIXELS turns the press into a drag and tracks
 * the drop slot. Release either reorders or toggles, then raises Changed. Order and Used hand out
 * copies, so callers cannot alter the strip's own lists.
 */
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime;

#pragma warning disable IDE0130
namespace galvaVex.AnnotationCommands;
#pragma warning restore IDE0130

// ── the Columns strip of the settings dialog ────────────────────────────────
internal class CalloutColumnStrip : Drawable
{
    /// <summary>
    /// Chips are HEIGHT - 3 tall, start at y 1, and are spaced GAP pixels apart.
    /// </summary>
    private const int GAP = 6, PAD_X = 7, HEIGHT = 22;
    /// <summary>
    /// The threshold is measured as |dx| + |dy|, so a 3-pixel wobble during a click stays a click.
    /// </summary>
    private const int DRAG_PIXELS = 4;

    private readonly List<PartsColumn> _columns; //current left-to-right order is the truth
    private readonly List<bool> _used;           //parallel to _columns

    private readonly List<string> _titles = new();
    private readonly List<RectangleF> _boxes = new();
    private readonly Font _font = SystemFonts.Default();

    /// <summary>
    /// A value of -1 means no chip is pressed, hovered, or chosen as the drop slot.
    /// </summary>
    private int _pressed = -1, _hover = -1, _drop = -1;
    private bool _dragging;
    private PointF _start, _at;
    private float _grab; //where in the chip the cursor sits, so it does not jump

    public List<PartsColumn> Order => new(_columns);
    public List<bool> Used => new(_used);

    public event System.EventHandler Changed;

    public CalloutColumnStrip(List<PartsColumn> v_order, List<bool> v_used, System.Func<PartsColumn, string> title)
    {
        _columns = new(v_order);
        _used = new(_columns.Count);
        for (int i = 0; i < _columns.Count; ++i)
        {
            // Missing entries in v_used default to unmarked, and any extra entries are ignored.
            _used.Add(i < v_used.Count && v_used[i]);
            _titles.Add(title(_columns[i]));
        }
        // Measure runs before the first paint so that _boxes and Size already exist when hit tests
        // and drawing need them.
        Measure();

        Paint += OnPaint;
        MouseDown += OnDown;
        MouseMove += OnMove;
        MouseUp += OnUp;
        // During a drag the mouse is captured, so hover is left alone until the release resets it.
        MouseLeave += (sender, e) => { if (!_dragging) { _hover = -1; Invalidate(); } };
    }

    //A chip's width rides its title, measured.
    private void Measure()
    {
        _boxes.Clear();
        // Starts one pixel in. For example, a title measuring 30.2 wide gets a 31 + 14 = 45 pixel
        // chip, and the next chip starts at 1 + 45 + 6 = 52.
        float f_x = 1;
        foreach (string s_title in _titles)
        {
            float f_w = (float)System.Math.Ceiling(_font.MeasureString(s_title).Width) + 14;
            _boxes.Add(new RectangleF(f_x, 1, f_w, HEIGHT - 3));
            f_x += f_w + GAP;
        }
        // The width includes the trailing GAP after the last chip.
        Size = new Size((int)System.Math.Ceiling(f_x), HEIGHT);
    }

    /// <summary>
    /// Returns -1 in the gaps between chips and outside them.
    /// </summary>
    private int Hit(PointF at) { for (int i = 0; i < _boxes.Count; ++i) if (_boxes[i].Contains(at)) return i; return -1; }

    //Slot the strip would land in at x: which chips lie to its left, the strip held NOT dragged out.
    //Halves, not edges: the drop reads where the eye is, and slack gaps mean which side is ambiguous.
    private int DropAt(float x)
    {
        // Skipping the pressed chip makes the count an index into the list after the chip is
        // removed, which is what Move expects. Dragging chip 0 of three past chip 2's center gives
        // 2, so chip 0 lands at the end.
        int n = 0;
        for (int i = 0; i < _boxes.Count; ++i) if (i != _pressed && _boxes[i].Center.X < x) ++n;
        return n;
    }

    private float DropLine(int n_drop)
    {
        var seen = new List<RectangleF>();
        for (int i = 0; i < _boxes.Count; ++i) if (i != _pressed) seen.Add(_boxes[i]);
        // With no other chips the marker sits at x 1. A drop count of 0 puts it half a gap before
        // the first remaining chip, and larger counts put it half a gap after the chip at that
        // count, capped at the last chip.
        if (seen.Count == 0) return 1;
        if (n_drop <= 0) return System.Math.Max(1, seen[0].Left - (float)GAP / 2);
        return seen[System.Math.Min(n_drop, seen.Count) - 1].Right + (float)GAP / 2;
    }

    private void OnDown(object sender, MouseEventArgs e)
    {
        // Only a press of the primary button alone starts a press.
        if (e.Buttons != MouseButtons.Primary) return;
        _pressed = Hit(e.Location);
        if (_pressed < 0) return;

        _start = _at = e.Location;
        // Storing the offset lets the held chip keep its position under the cursor instead of
        // snapping to the pointer.
        _grab = e.Location.X - _boxes[_pressed].X;
        // Capture keeps move and release events coming even when the cursor leaves the strip.
        CaptureMouse();
        e.Handled = true;
    }

    private void OnMove(object sender, MouseEventArgs e)
    {
        _at = e.Location;

        if (_pressed >= 0)
        {
            // Once set, dragging stays on until release, even if the cursor comes back near the
            // start point.
            if (!_dragging && System.Math.Abs(_at.X - _start.X) + System.Math.Abs(_at.Y - _start.Y) > DRAG_PIXELS)
                _dragging = true;
            if (_dragging) { _drop = DropAt(_at.X); Invalidate(); }
            return;
        }

        int n_hit = Hit(_at);
        // Repaints only when the hovered chip actually changes.
        if (n_hit == _hover) return;
        _hover = n_hit;
        Cursor = _hover >= 0 ? Cursors.Pointer : Cursors.Default;
        Invalidate();
    }

    private void OnUp(object sender, MouseEventArgs e)
    {
        if (_pressed < 0) return;
        ReleaseMouseCapture();

        bool b_changed = false;
        if (_dragging)
        {
            // The slot is recomputed from the release point rather than read from the last move.
            int n_drop = DropAt(e.Location.X);
            // Dropping back into the same slot changes nothing and raises no event.
            if (n_drop != _pressed)
            {
                // All three lists move together to stay parallel. Measure then lays the boxes out
                // again, because chip widths follow the titles.
                Move(_columns, _pressed, n_drop);
                Move(_used, _pressed, n_drop);
                Move(_titles, _pressed, n_drop);
                Measure();
                b_changed = true;
            }
        }
        else if (Hit(e.Location) == _pressed)
        {
            // The mark toggles only when the release lands on the pressed chip, so pressing and
            // sliding off cancels the click.
            _used[_pressed] = !_used[_pressed]; //a click toggles the mark
            b_changed = true;
        }

        _pressed = _drop = -1;
        _dragging = false;
        // Hover is taken from the release point, because hover tracking was paused during the
        // drag.
        _hover = Hit(e.Location);
        e.Handled = true;
        Invalidate();

        // Changed fires only after a real reorder or toggle.
        if (b_changed) Changed?.Invoke(this, System.EventArgs.Empty);
    }

    /// <summary>
    /// Removes the item first, so n_to indexes the shortened list; the range DropAt returns keeps
    /// Insert in bounds.
    /// </summary>
    private static void Move<T>(List<T> v_items, int n_from, int n_to)
    {
        var o_hold = v_items[n_from];
        v_items.RemoveAt(n_from);
        v_items.Insert(n_to, o_hold);
    }

    private void OnPaint(object sender, PaintEventArgs e)
    {
        bool b_dark = HostUtils.RunningInDarkMode;
        var c_on = b_dark ? Colors.White : Colors.Black;
        var c_off = b_dark ? Colors.DimGray : Colors.Silver;
        // Chip colors follow Rhino's dark mode, and the accent follows the system highlight color.
        var c_accent = SystemColors.Highlight;

        var g = e.Graphics;
        g.AntiAlias = true;

        for (int i = 0; i < _boxes.Count; ++i)
        {
            var box = _boxes[i];
            if (_dragging && i == _pressed)
            {
                //the seat it left: a hollow dashed slot holding the chip's place
                g.DrawRectangle(new Pen(c_off, 1) { DashStyle = DashStyles.Dash }, box);
                continue;
            }
            Chip(g, box, _titles[i], _used[i], i == _hover && !_dragging, c_on, c_off, c_accent);
        }

        if (!_dragging) return;

        //the landing marker, betwixt the chips, where the strip sits on release
        float f_line = DropLine(_drop);
        // A 2-pixel bar centered on the drop line spans the full strip height.
        g.FillRectangle(c_accent, f_line - 1, 0, 2, HEIGHT);

        //the held chip, following the cursor, kept inside the strip
        var held = _boxes[_pressed];
        // The held chip follows the cursor minus the grab offset, clamped between 0 and Width -
        // chip width - 1 so it stays inside the strip.
        held.X = System.Math.Max(0, System.Math.Min(Width - held.Width - 1, _at.X - _grab));
        // Drawn last so it sits on top, always in the hover style.
        Chip(g, held, _titles[_pressed], _used[_pressed], true, c_on, c_off, c_accent);
    }

    private void Chip(Graphics g, RectangleF box, string s_title, bool b_used, bool b_hover,
        Color on, Color off, Color accent)
    {
        // Marked chips are filled with the accent color at 0.15 alpha, or 0.3 when hovered.
        // Unmarked chips are filled only while hovered.
        if (b_used)
            g.FillRectangle(new Color(accent, b_hover ? 0.3f : 0.15f), box);
        else if (b_hover)
            g.FillRectangle(new Color(off, 0.25f), box);
        g.DrawRectangle(b_used ? new Color(accent, 0.8f) : off, box);

        // The title is centered both ways inside the chip's box.
        var size = _font.MeasureString(s_title);
        g.DrawText(_font, b_used ? on : off,
            box.X + (box.Width - size.Width) / 2, box.Y + (box.Height - size.Height) / 2, s_title);
    }
}
