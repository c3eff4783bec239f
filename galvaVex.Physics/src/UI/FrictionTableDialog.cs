using System;
using System.Collections.Generic;
using System.Globalization;
using Eto.Drawing;
using Eto.Forms;
using galvaVex.Physics.Analysis;

namespace galvaVex.Physics.UI
{
    /// <summary>
    /// The material friction table: a grid of material name + friction that can be edited, with rows added or
    /// removed. It is prefilled with every material the tool knows: the friction table itself plus the density
    /// table, so a material that has a density but no friction yet shows up too. Save writes the table and closes;
    /// Cancel closes without saving.
    /// 
    /// DEFAULTS resets the friction table to the default values without dropping names the designer added: every
    /// row in the grid is kept, names in the default set get the default value, and defaults the designer did not
    /// have are appended.
    /// </summary>
    public class FrictionTableDialog : Dialog<bool>
    {
        const int NOTE_WIDTH = 400;   // caption width, so it wraps instead of widening the dialog

        readonly GridView _grid;
        // The dialog's own list of rows, kept as a field rather than read back off _grid.DataStore.
        List<Row> _rows = new List<Row>();

        public FrictionTableDialog()
        {
            Title = GL.STR("Friction table title");
            Resizable = true;
            Padding = new Padding(12);
            // 424 = NOTE_WIDTH plus the 12-pixel padding on each side.
            MinimumSize = new Size(NOTE_WIDTH + 24, 460);   // the caption keeps its width; never narrow below it

            _grid = new GridView { ShowHeader = true, AllowMultipleSelection = true };
            _grid.Columns.Add(new GridColumn
            {
                HeaderText = GL.STR("Column material"),
                DataCell = new TextBoxCell { Binding = Binding.Property<Row, string>(r => r.Name) },
                Width = 240, Editable = true
            });
            _grid.Columns.Add(new GridColumn
            {
                HeaderText = GL.STR("Column friction"),
                DataCell = new TextBoxCell { Binding = Binding.Property<Row, string>(r => r.Value) },
                Width = 90, Editable = true
            });
            // PREFILLED: every material the tool knows — the friction table plus density-only names.
            Fill(Merged());

            var bAdd = new Button { Text = GL.STR("Button add") };
            var bRemove = new Button { Text = GL.STR("Button remove") };
            var bDefaults = new Button { Text = GL.STR("Button defaults") };
            var bSave = new Button { Text = GL.STR("Button save") };
            var bCancel = new Button { Text = GL.STR("Button cancel") };
            bAdd.Click += (s, e) => AddRow();
            bRemove.Click += (s, e) => RemoveRows();
            bDefaults.Click += (s, e) => Defaults();
            bSave.Click += (s, e) => Accept();   // close AND save — the table file IS the persistence
            bCancel.Click += (s, e) => Close(false);

            DefaultButton = bSave;
            AbortButton = bCancel;

            var note = new Label { Text = GL.STR("Friction table note"), Font = Small(), Wrap = WrapMode.Word };
            note.Width = NOTE_WIDTH;   // a caption wider than the grid widens the dialog; this keeps them level

            var rows = new StackLayout { Orientation = Orientation.Horizontal, Spacing = 6, Items = { bAdd, bRemove, bDefaults } };
            var bottom = new StackLayout
            {
                Orientation = Orientation.Horizontal, Spacing = 6,
                Items = { new StackLayoutItem(null, expand: true), bSave, bCancel }
            };
            Content = new StackLayout
            {
                Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch, Spacing = 8,
                Items =
                {
                    new StackLayoutItem(note, expand: false),
                    new StackLayoutItem(_grid, expand: true),
                    new StackLayoutItem(rows, expand: false),
                    new StackLayoutItem(bottom, expand: false)
                }
            };
        }

        static Font Small()
        {
            Font f = SystemFonts.Default();
            // One point smaller than the system font, never below 7: a 9-point default gives 8,
            // and 7.5 gives 7.
            var cap = new Font(f.Family, Math.Max(f.Size - 1f, 7f), FontStyle.None, FontDecoration.None);
            return cap;
        }

        // The merged list: every friction-table entry, plus every density-table name not already in it (no friction
        // yet), sorted. Density-only rows come through with an empty Value, which Accept() skips.
        static List<Row> Merged()
        {
            var rows = new List<Row>();
            // Names are compared without regard to case, so "Oak" and "oak" make a single row.
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Friction entries go in first, so when a name is in both tables the friction row wins
            // and the density name is skipped as a duplicate.
            foreach (var kv in MaterialFrictionTable.All())
                if (seen.Add(kv.Key)) rows.Add(new Row(kv.Key, kv.Value));
            foreach (string d in MaterialDensityTable.Names())
                if (!string.IsNullOrWhiteSpace(d) && seen.Add(d.Trim())) rows.Add(new Row(d.Trim(), null));
            rows.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));
            return rows;
        }

        void Fill(List<Row> rows)
        {
            _rows = rows;                 // keep our own reference — see the rationale on the _rows field
            _grid.DataStore = _rows;
        }

        void AddRow()
        {
            _rows.Add(new Row("", null));
            // Assigned again after the change so the grid shows the new row.
            _grid.DataStore = _rows;
            // Selects and scrolls to the new last row so it can be typed into straight away.
            _grid.SelectRow(_rows.Count - 1);
            _grid.ScrollToRow(_rows.Count - 1);
        }

        void RemoveRows()
        {
            var dead = new List<int>();
            foreach (int i in _grid.SelectedRows) dead.Add(i);
            dead.Sort();
            // Removes from the highest index down, so each removal leaves the lower indices still
            // to be removed pointing at the same rows.
            for (int i = dead.Count - 1; i >= 0; i--)
                if (dead[i] >= 0 && dead[i] < _rows.Count) _rows.RemoveAt(dead[i]);
            // Assigned again after the change so the grid drops the removed rows.
            _grid.DataStore = _rows;
        }

        // "Defaults" = RESET THE FRICTIONS — keep the materials, restore the default values, add missing defaults.
        void Defaults()
        {
            // Nothing changes unless the user confirms with OK; Cancel or closing the box leaves
            // the grid as it is.
            if (MessageBox.Show(this, GL.STR("Friction table reset ask"),
                                MessageBoxButtons.OKCancel, MessageBoxType.Question, MessageBoxDefaultButton.Default) != DialogResult.Ok)
                return;

            var defaults = MaterialFrictionTable.Defaults();          // canonical name -> friction
            var list = new List<Row>();
            foreach (var r in _rows)                                   // 1) keep every named row; swap in the default friction for default names
            {
                // Rows with a blank or null name are dropped here, so a reset also clears the
                // empty rows left by Add.
                string n = (r.Name ?? "").Trim();
                if (n.Length == 0) continue;
                // A name found in the defaults gets a fresh row with the default value, replacing
                // whatever the designer typed for it.
                if (defaults.TryGetValue(n, out double canon)) list.Add(new Row(n, canon));
                else list.Add(r);                                      // a custom material — untouched
            }
            // Case-insensitive, so a default whose name differs from a kept row only by letter
            // case is not appended a second time.
            var have = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var r in list) have.Add((r.Name ?? "").Trim());   // names now in the grid (kept + reset)
            foreach (var kv in defaults)                               // 2) any default the designer didn't have -> append it
                if (have.Add(kv.Key)) list.Add(new Row(kv.Key, kv.Value));
            // Same ordering as Merged(), so the grid looks the same after a reset as when the
            // dialog opens.
            list.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase));   // the grid stays alphabetical
            Fill(list);
        }

        void Accept()
        {
            var kept = new List<KeyValuePair<string, double>>();
            foreach (var r in _rows)
            {
                string name = (r.Name ?? "").Trim();
                // A row with no name or no value is skipped without a warning; it is neither saved
                // nor reported.
                if (name.Length == 0 || r.IsEmpty) continue;              // a partly-blank row is just dropped
                // The first value that does not parse stops the save. Nothing is written and the
                // dialog stays open so the value can be corrected.
                if (!r.TryValue(out double v))
                {
                    MessageBox.Show(this, GL.STR("Friction table bad value", name, r.Value ?? ""),
                                    MessageBoxType.Warning);
                    return;
                }
                kept.Add(new KeyValuePair<string, double>(name, v));
            }
            // Save first, close only on success, so a failed write is reported instead of looking like a save.
            if (!MaterialFrictionTable.Save(kept))
            {
                MessageBox.Show(this, GL.STR("Friction table save failed", MaterialFrictionTable.IniPath ?? ""),
                                MessageBoxType.Warning);
                return;
            }
            Close(true);
        }

        class Row
        {
            public string Name { get; set; }
            public string Value { get; set; }
            public bool IsEmpty => string.IsNullOrWhiteSpace(Value);
            /// <summary>
            /// Parsing goes through FrictionResolver, so the grid accepts exactly what the analysis
            /// accepts.
            /// </summary>
            public bool TryValue(out double value) => FrictionResolver.TryParseFriction(Value, out value);

            public Row(string name, double? friction)
            {
                Name = name;
                // Written with the invariant culture and up to three decimals, for example 0.45
                // gives "0.45", 0.12345 gives "0.123" and 1.0 gives "1". No friction gives "",
                // which IsEmpty treats as a row to skip.
                Value = friction.HasValue ? friction.Value.ToString("0.###", CultureInfo.InvariantCulture) : "";
            }
        }
    }   // FrictionTableDialog

    /// <summary>
    /// A small bordered text button drawn on a <c>Drawable</c>, so its size is exactly the text plus padding,
    /// with its own hover and pressed tints.
    /// </summary>
    public class MiniButton : Drawable
    {
        const float RADIUS = 4f;
        const int PAD_X = 9, PAD_Y = 3;

        readonly string _text;
        readonly Font _font;
        bool _hot, _down;

        public event EventHandler<EventArgs> Click;

        public MiniButton(string s_text, string s_tooltip = null)
        {
            _text = s_text ?? "";
            _font = Small();
            ToolTip = s_tooltip;
            Cursor = Cursors.Pointer;
            // Size = exactly the text plus padding.
            SizeF px = Measure(_font, _text);
            // Width and height are rounded up, then padded on both sides. Text measuring 40.2 by
            // 13.1 gives 41 + 18 = 59 by 14 + 6 = 20.
            Size = new Size((int)Math.Ceiling(px.Width) + PAD_X * 2, (int)Math.Ceiling(px.Height) + PAD_Y * 2);

            Paint += (s, e) => OnPaintButton(e);
            MouseEnter += (s, e) => { _hot = true; Invalidate(); };
            // Leaving also clears the pressed state, so pressing, dragging off and releasing never
            // fires Click.
            MouseLeave += (s, e) => { _hot = false; _down = false; Invalidate(); };
            // Only the primary button presses it; the event is marked handled so the press is not
            // also passed on.
            MouseDown += (s, e) => { if (e.Buttons == MouseButtons.Primary) { _down = true; Invalidate(); e.Handled = true; } };
            // Click fires only when the press began on this button and the pointer is still over
            // it on release.
            MouseUp += (s, e) => { if (!_down) return; _down = false; Invalidate(); if (_hot) Click?.Invoke(this, EventArgs.Empty); };
        }

        static Font Small()
        {
            Font f = SystemFonts.Default();
            Font cap = new Font(f.Family, Math.Max(f.Size - 1f, 7f), FontStyle.None, FontDecoration.None);
            return cap;
        }

        // Measured on a throwaway 1x1 bitmap.
        static SizeF Measure(Font p_font, string s_text)
        {
            // Empty text still reports one line height, so a blank button keeps its normal height.
            if (string.IsNullOrEmpty(s_text)) return new SizeF(0, p_font.LineHeight);
            using (var bmp = new Bitmap(1, 1, PixelFormat.Format32bppRgba))
            using (var g = new Graphics(bmp))
                return g.MeasureString(p_font, s_text);
        }
        void OnPaintButton(PaintEventArgs p_args)
        {
            Graphics g = p_args.Graphics;
            g.AntiAlias = true;

            // Translucent tints of the text colour read as a quiet button on any panel background.
            Color ink = SystemColors.ControlText;
            // The fill and outline get stronger from idle to hover to pressed, and the pressed
            // state wins over hover.
            float r_fill = _down ? 0.16f : (_hot ? 0.08f : 0.03f);
            float r_line = _down ? 0.45f : (_hot ? 0.38f : 0.22f);
            // Inset by half a pixel so the 1-pixel outline falls on pixel centres and is not
            // clipped at the right and bottom edges.
            using (GraphicsPath path = Rounded(new RectangleF(0.5f, 0.5f, Size.Width - 1, Size.Height - 1), RADIUS))
            {
                g.FillPath(new Color(ink, r_fill), path);
                g.DrawPath(new Color(ink, r_line), path);
            }
            // Measured again with the paint Graphics so the text is centred using the same
            // measurement that draws it.
            SizeF tw = g.MeasureString(_font, _text);
            g.DrawText(_font, new Color(ink, _hot || _down ? 0.95f : 0.75f),
                       (Size.Width - tw.Width) / 2f, (Size.Height - tw.Height) / 2f, _text);
        }

        /// <summary>
        /// Four corner arcs, clockwise from the top-left, joined by the straight edges CloseFigure
        /// and AddArc add. The radius should be no more than half the smaller side, or the arcs
        /// overlap.
        /// </summary>
        static GraphicsPath Rounded(RectangleF p_box, float f_radius)
        {
            float d = f_radius * 2f;
            GraphicsPath path = new GraphicsPath();
            path.AddArc(p_box.X, p_box.Y, d, d, 180f, 90f);
            path.AddArc(p_box.Right - d, p_box.Y, d, d, 270f, 90f);
            path.AddArc(p_box.Right - d, p_box.Bottom - d, d, d, 0f, 90f);
            path.AddArc(p_box.X, p_box.Bottom - d, d, d, 90f, 90f);
            path.CloseFigure();
            return path;
        }
    }   // MiniButton

    /// <summary>
    /// Draws a small 16-px icon for the kind of a picked object (<see cref="ObjectKind"/>).
    /// 
    /// SOLID is a three-tone isometric cube, SURFACE a filled parallelogram, MESH a diamond with its diagonals,
    /// SUBD an ellipse with a cross and corner handles, BLOCK two overlapping squares, MISSING a crossed box and
    /// anything else a plain box. Icons are cached per kind and redrawn when the background colour changes, with
    /// lighter hues on a dark background.
    /// </summary>
    public static class ObjectTypeIcon
    {
        const int SIZE = 16;

        static readonly Color BLUE_LIGHT = Color.FromArgb(28, 126, 214, 255);
        static readonly Color GRAPE_LIGHT = Color.FromArgb(174, 62, 201, 255);
        static readonly Color CYAN_LIGHT = Color.FromArgb(16, 152, 173, 255);
        static readonly Color GRAY_LIGHT = Color.FromArgb(134, 142, 150, 255);
        static readonly Color RED_LIGHT = Color.FromArgb(224, 49, 49, 255);
        static readonly Color BLUE_DARK = Color.FromArgb(77, 171, 247, 255);
        static readonly Color GRAPE_DARK = Color.FromArgb(218, 119, 242, 255);
        static readonly Color CYAN_DARK = Color.FromArgb(59, 201, 219, 255);
        static readonly Color GRAY_DARK = Color.FromArgb(173, 181, 189, 255);
        static readonly Color RED_DARK = Color.FromArgb(255, 135, 135, 255);

        static readonly Dictionary<ObjectKind, Bitmap> _cache = new Dictionary<ObjectKind, Bitmap>();
        static readonly object _lock = new object();
        static Color _cachedBackground;

        // cube corners
        static readonly PointF TOP = new PointF(8f, 1.5f);
        static readonly PointF RIGHT = new PointF(14.5f, 5.25f);
        static readonly PointF RIGHT_LOW = new PointF(14.5f, 10.75f);
        static readonly PointF BOTTOM = new PointF(8f, 14.5f);
        static readonly PointF LEFT_LOW = new PointF(1.5f, 10.75f);
        static readonly PointF LEFT = new PointF(1.5f, 5.25f);
        static readonly PointF CENTER = new PointF(8f, 9f);

        public static ObjectKind KindOf(Rhino.DocObjects.RhinoObject p_object)
        {
            // A null object, or one without geometry, is reported as Missing rather than throwing.
            Rhino.Geometry.GeometryBase geo = p_object != null ? p_object.Geometry : null;
            if (geo == null) return ObjectKind.Missing;
            // Checked in a fixed order: block instances first, then mesh and SubD. Extrusions and
            // breps count as Solid only when they are closed, otherwise as Surface.
            if (geo is Rhino.Geometry.InstanceReferenceGeometry) return ObjectKind.Block;
            if (geo is Rhino.Geometry.Mesh) return ObjectKind.Mesh;
            if (geo is Rhino.Geometry.SubD) return ObjectKind.SubD;
            if (geo is Rhino.Geometry.Extrusion ext) return ext.IsSolid ? ObjectKind.Solid : ObjectKind.Surface;
            if (geo is Rhino.Geometry.Brep brep) return brep.IsSolid ? ObjectKind.Solid : ObjectKind.Surface;
            // Curves, points and any other geometry end up here.
            return ObjectKind.Other;
        }

        public static Bitmap Image(ObjectKind p_kind)
        {
            Color back = SystemColors.ControlBackground;
            // Lookup, clearing and insertion happen under one lock, so two threads cannot draw and
            // store the same kind at once.
            lock (_lock)
            {
                // The whole cache is thrown away when the background colour changes, so every kind
                // is redrawn in the light or dark palette that now applies.
                if (_cache.Count > 0 && _cachedBackground != back) _cache.Clear();   // theme changed
                _cachedBackground = back;
                // Cached bitmaps are shared by every caller; a caller that disposes one breaks it
                // for all of them.
                if (_cache.TryGetValue(p_kind, out Bitmap hit)) return hit;
                Bitmap bmp = Draw(p_kind, IsDark(back));
                _cache[p_kind] = bmp;
                return bmp;
            }
        }

        static bool IsDark(Color p_background)
        {
            // Eto colour channels run from 0 to 1, so this weighted brightness is also in 0 to 1;
            // below the midpoint the background counts as dark. White gives 1.0 and black gives 0.
            return 0.299f * p_background.R + 0.587f * p_background.G + 0.114f * p_background.B < 0.5f;
        }

        static Color Hue(ObjectKind p_kind, bool b_dark)
        {
            switch (p_kind)
            {
                case ObjectKind.Solid:
                case ObjectKind.Surface:
                    // Solids and open surfaces share a hue and are told apart only by shape.
                    return b_dark ? BLUE_DARK : BLUE_LIGHT;
                case ObjectKind.Mesh:
                    return b_dark ? GRAPE_DARK : GRAPE_LIGHT;
                case ObjectKind.SubD:
                    return b_dark ? CYAN_DARK : CYAN_LIGHT;
                case ObjectKind.Missing:
                    return b_dark ? RED_DARK : RED_LIGHT;
                // Blocks and any other kind use gray.
                default:
                    return b_dark ? GRAY_DARK : GRAY_LIGHT;
            }
        }

        static Bitmap Draw(ObjectKind p_kind, bool b_dark)
        {
            Bitmap bmp = new Bitmap(SIZE, SIZE, PixelFormat.Format32bppRgba);
            using (Graphics g = new Graphics(bmp))
            {
                g.AntiAlias = true;
                Color hue = Hue(p_kind, b_dark);
                switch (p_kind)
                {
                    case ObjectKind.Solid: DrawCube(g, hue); break;
                    case ObjectKind.Surface: DrawSurface(g, hue); break;
                    case ObjectKind.Mesh: DrawMesh(g, hue); break;
                    case ObjectKind.SubD: DrawSubD(g, hue); break;
                    case ObjectKind.Block: DrawBlock(g, hue); break;
                    case ObjectKind.Missing: DrawMissing(g, hue); break;
                    default: DrawOther(g, hue); break;
                }
            }
            return bmp;
        }

        static void DrawCube(Graphics p_g, Color p_hue)
        {
            // The three faces meet at CENTER; they go from most to least opaque to read as lit
            // top, mid side and dark side.
            p_g.FillPolygon(new Color(p_hue, 0.85f), new[] { TOP, RIGHT, CENTER, LEFT });            // lit top
            p_g.FillPolygon(new Color(p_hue, 0.55f), new[] { LEFT, CENTER, BOTTOM, LEFT_LOW });      // mid side
            p_g.FillPolygon(new Color(p_hue, 0.35f), new[] { CENTER, RIGHT, RIGHT_LOW, BOTTOM });    // dark side
            // The outline is drawn after the fills so the faces do not cover it.
            p_g.DrawPolygon(p_hue, new[] { TOP, RIGHT, RIGHT_LOW, BOTTOM, LEFT_LOW, LEFT });
            p_g.DrawLine(new Color(p_hue, 0.7f), LEFT, CENTER);
            p_g.DrawLine(new Color(p_hue, 0.7f), RIGHT, CENTER);
            p_g.DrawLine(new Color(p_hue, 0.7f), CENTER, BOTTOM);
        }

        static void DrawSurface(Graphics p_g, Color p_hue)
        {
            PointF[] quad = { new PointF(1.5f, 6.5f), new PointF(9f, 2.5f), new PointF(14.5f, 9.5f), new PointF(7f, 13.5f) };
            p_g.FillPolygon(new Color(p_hue, 0.45f), quad);
            p_g.DrawPolygon(p_hue, quad);
        }

        static void DrawMesh(Graphics p_g, Color p_hue)
        {
            PointF w = new PointF(1.5f, 8f);
            PointF n = new PointF(8f, 3f);
            PointF e = new PointF(14.5f, 8f);
            PointF s = new PointF(8f, 13f);
            p_g.FillPolygon(new Color(p_hue, 0.45f), new[] { w, n, e, s });
            p_g.DrawPolygon(p_hue, new[] { w, n, e, s });
            p_g.DrawLine(new Color(p_hue, 0.85f), w, e);
            p_g.DrawLine(new Color(p_hue, 0.85f), n, s);
        }

        static void DrawSubD(Graphics p_g, Color p_hue)
        {
            RectangleF body = new RectangleF(2f, 3.5f, 12f, 9f);
            p_g.FillEllipse(new Color(p_hue, 0.45f), body);
            p_g.DrawEllipse(p_hue, body);
            p_g.DrawLine(new Color(p_hue, 0.7f), 2.5f, 8f, 13.5f, 8f);
            p_g.DrawLine(new Color(p_hue, 0.7f), 8f, 4f, 8f, 12f);
            // The 2-pixel handles sit on a box slightly larger than the ellipse, so they touch the
            // icon edges.
            foreach (PointF c in new[] { new PointF(0.5f, 2f), new PointF(13.5f, 2f), new PointF(0.5f, 12f), new PointF(13.5f, 12f) })
                p_g.FillRectangle(p_hue, new RectangleF(c.X, c.Y, 2f, 2f));
        }

        static void DrawBlock(Graphics p_g, Color p_hue)
        {
            RectangleF back = new RectangleF(1.5f, 1.5f, 9f, 9f);
            RectangleF front = new RectangleF(5f, 5f, 9.5f, 9.5f);
            p_g.DrawRectangle(new Color(p_hue, 0.55f), back);
            p_g.FillRectangle(new Color(p_hue, 0.35f), front);
            p_g.DrawRectangle(p_hue, front);
        }

        static void DrawMissing(Graphics p_g, Color p_hue)
        {
            RectangleF box = new RectangleF(2.5f, 2.5f, 11f, 11f);
            p_g.DrawRectangle(new Color(p_hue, 0.75f), box);
            p_g.DrawLine(p_hue, 3.5f, 3.5f, 12.5f, 12.5f);
            p_g.DrawLine(p_hue, 12.5f, 3.5f, 3.5f, 12.5f);
        }

        static void DrawOther(Graphics p_g, Color p_hue)
        {
            RectangleF box = new RectangleF(2.5f, 2.5f, 11f, 11f);
            p_g.FillRectangle(new Color(p_hue, 0.3f), box);
            p_g.DrawRectangle(p_hue, box);
        }
    }   // ObjectTypeIcon

    public class BodyDisplay
    {
        /// <summary>
        /// Unset until the analysis finds a centre of mass.
        /// </summary>
        public Rhino.Geometry.Point3d CenterOfMass = Rhino.Geometry.Point3d.Unset;
        public HullKind HullKind;
        public List<Rhino.Geometry.Point3d> Support = new List<Rhino.Geometry.Point3d>();
        public Rhino.Geometry.Line CriticalAxis;
        /// <summary>
        /// CriticalAxis is only meaningful when this is true.
        /// </summary>
        public bool HasAxis;
        public StabilityVerdict Verdict;
        public Rhino.Geometry.Point3d Projected = Rhino.Geometry.Point3d.Unset;
        public string Label = "";
        public Rhino.Geometry.Point3d LabelPoint = Rhino.Geometry.Point3d.Unset;
    }

    /// <summary>
    /// One physical body: the pivot edge it tips about and its centre of mass.
    /// </summary>
    public class AnimatedBody
    {
        // The PIVOT: the hull edge the body tips about.
        public Rhino.Geometry.Line Pivot;
        /// <summary>
        /// Pivot is only meaningful when this is true.
        /// </summary>
        public bool HasPivot;
        public Rhino.Geometry.Point3d CenterOfMass = Rhino.Geometry.Point3d.Unset;
    }
}
