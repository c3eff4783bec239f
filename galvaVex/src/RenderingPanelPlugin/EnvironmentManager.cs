/*
 * Implements a dropdown-style picker for EnvItem entries. A drawn button shows the selected item's
 * image and name, three action icons and a chevron. A separate borderless popup form stacks an add
 * row above a grid of items. Selection is held by the grid; SyncSelection copies it into
 * _selectedItem and repaints the button, and the DataStore, SelectedValue and SelectedIndex
 * setters all call it. The paint handler records the icon hit rectangles that the mouse handlers
 * later test, and the action icons and add row only raise events for the owner to handle.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Render;
using System;
using System.Collections.Generic;
using System.Linq;

namespace galvaVex.RenderingPanelPlugin
{
    /// <summary>
    /// Grid cell that shows an item as a 64x32 image followed by its name. OnCreateCell builds the
    /// controls and OnConfigureCell fills them in for the item being shown.
    /// </summary>
    public class EnvironmentCell : CustomCell
    {
        protected override Control OnCreateCell(CellEventArgs args)
        {
            var g = new StackLayout { Orientation = Orientation.Horizontal, VerticalContentAlignment = VerticalAlignment.Center };

            var img = new ImageView { Size = new Size(64, 32) };
            var lbl = new Label { VerticalAlignment = VerticalAlignment.Center };
            var panel = new Panel { Content = img, Padding = new Padding(0) };

            // The image panel keeps its own width (false), while the label takes the remaining row
            // width (true).
            g.Items.Add(new StackLayoutItem(panel, false));
            g.Items.Add(new StackLayoutItem(lbl, true));

            // The anonymous object keeps references to the child controls, so OnConfigureCell can
            // reach them through the control's Tag without searching its children.
            g.Tag = new { Layout = g, Img = img, Lbl = lbl };

            return g;
        }

        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            var item = args.Item as EnvItem;
            // The anonymous type cannot be named, so its members are bound at run time through
            // dynamic. If the item is not an EnvItem or the Tag is missing, the control is left
            // unchanged.
            dynamic tag = control.Tag;
            if (item != null && tag != null)
            {
                tag.Img.Image = item.Image;
                tag.Lbl.Text = item.Name;
                // The background is set in both cases, so a row that stops being selected returns
                // to the control colour.
                tag.Layout.BackgroundColor = args.IsSelected ? Colors.LightSkyBlue : SystemColors.Control;
            }
        }
    }

    public class EnvironmentPicker : Panel
    {
        private Drawable _button;
        private Form _popupForm;
        private GridView _gridView;
        private EnvItem _selectedItem;
        /// <summary>
        /// The hit rectangles of the open, edit and delete icons are written by OnButtonPaint and
        /// read by both mouse handlers, so they always describe the most recent paint.
        /// </summary>
        private RectangleF _openRect;
        private RectangleF _editRect;
        private RectangleF _deleteRect;
        private Drawable _addBtnRow;
        /// <summary>
        /// Set while OnButtonMouseDown resets the grid's data store. During that time the selection
        /// handler ignores the row changes the reset causes, so it neither closes the popup nor
        /// raises SelectedIndexChanged.
        /// </summary>
        private bool _isRebinding;
        /// <summary>
        /// Set by the DataStore setter. The grid is re-bound only the next time the popup opens.
        /// </summary>
        private bool _dataStoreDirty;
        /// <summary>
        /// Last tooltip applied, so ToolTip and Cursor are touched only when the pointer moves into
        /// a different zone.
        /// </summary>
        private string _currentTip;

        public event EventHandler SelectedIndexChanged;
        /// <summary>
        /// These three events are raised by icon clicks whether or not an item is selected.
        /// </summary>
        public event EventHandler OpenClicked;
        public event EventHandler EditClicked;
        public event EventHandler DeleteClicked;
        public event EventHandler AddClicked;

        public IEnumerable<EnvItem> DataStore
        {
            // Returns null when the grid's store is not an IEnumerable<EnvItem>.
            get => _gridView.DataStore as IEnumerable<EnvItem>;
            set
            {
                _gridView.DataStore = value;
                _dataStoreDirty = true;
                SyncSelection();
            }
        }

        public EnvItem SelectedValue
        {
            get => _gridView.SelectedItems.FirstOrDefault() as EnvItem;
            set
            {
                if (value == null)
                {
                    _gridView.SelectedRow = -1;
                }
                else
                {
                    // If the value is not in the list, IndexOf gives -1 and the selection is
                    // cleared. If there is no store, the row is left as it was.
                    var list = DataStore?.ToList();
                    if (list != null)
                    {
                        _gridView.SelectedRow = list.IndexOf(value);
                    }
                }
                SyncSelection();
            }
        }

        public int SelectedIndex
        {
            get => _gridView.SelectedRow;
            set
            {
                _gridView.SelectedRow = value;
                SyncSelection();
            }
        }

        public EnvironmentPicker()
        {
            _button = new Drawable() { Height = 40, BackgroundColor = Colors.Transparent };
            _button.Paint += OnButtonPaint;
            _button.MouseDown += OnButtonMouseDown;
            _button.MouseMove += OnButtonMouseMove;

            _gridView = new GridView() { BackgroundColor = SystemColors.Control };
            _gridView.ShowHeader = false;
            _gridView.Border = BorderType.Bezel;
            _gridView.GridLines = GridLines.None;
            _gridView.Height = 300;

            // Use the local class for custom drawing
            _gridView.Columns.Add(new GridColumn
            {
                DataCell = new EnvironmentCell()
            });

            // A user pick closes the popup and notifies listeners.
            _gridView.SelectedRowsChanged += (s, e) =>
            {
                if (_isRebinding) return;

                SyncSelection();
                _popupForm.Visible = false;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            };

            // Also closes the popup when the already-selected row is clicked, because that click
            // does not change the selection.
            _gridView.CellClick += (s, e) =>
            {
                _popupForm.Visible = false;
            };

            _addBtnRow = new Drawable() { Height = 48, BackgroundColor = SystemColors.Control };
            _addBtnRow.Paint += (s, e) =>
            {
                var g = e.Graphics;
                var rect = new RectangleF(0, 0, _addBtnRow.Width, _addBtnRow.Height);
                g.FillRectangle(Color.FromGrayscale(0.96f), rect);
                g.DrawRectangle(Colors.Gray, rect);

                float sz = 24;
                float rpad = 10;

                // Centres the 24-pixel icon vertically: in a 48-pixel row, (48 - 24) / 2 = 12.
                float rv = (rect.Height - sz) / 2;
                var addIcon = GL.LoadIcon("add.svg", new Eto.Drawing.Size((int)sz, (int)sz));
                // When LoadIcon returns null, a boxed plus is drawn instead, with its strokes
                // inset 4 pixels from the box edges.
                if (addIcon != null) g.DrawImage(addIcon, rpad, rv, sz, sz);
                else
                {
                    g.DrawRectangle(Colors.Black, new RectangleF(rpad, rv, sz, sz));
                    g.DrawLine(Colors.Black, new PointF(rpad + sz / 2, rv + 4), new PointF(rpad + sz / 2, rv + sz - 4));
                    g.DrawLine(Colors.Black, new PointF(rpad + 4, rv + sz / 2), new PointF(rpad + sz - 4, rv + sz / 2));
                }
            };
            _addBtnRow.MouseDown += (s, e) =>
            {
                _popupForm.Visible = false;
                AddClicked?.Invoke(this, EventArgs.Empty);
            };

            var stack = new StackLayout
            {
                Orientation = Orientation.Vertical,
                Spacing = 0,
                BackgroundColor = SystemColors.Control
            };
            stack.Items.Add(new StackLayoutItem(_addBtnRow, false));
            stack.Items.Add(new StackLayoutItem(_gridView, true));

            _popupForm = new Form
            {
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                Resizable = false,
                BackgroundColor = SystemColors.Control,
                Content = stack,
                Topmost = true
            };
            // If styling fails, the popup keeps the default Eto look.
            try
            {
                Rhino.UI.EtoExtensions.UseRhinoStyle(_popupForm);
            }
            catch { }

            _gridView.LostFocus += (s, e) =>
            {
                // The check is deferred so that focus moving between the popup and the grid has
                // settled. The popup hides only when neither of them holds focus.
                Application.Instance.AsyncInvoke(() =>
                {
                    if (!_popupForm.HasFocus && !_gridView.HasFocus)
                    {
                        _popupForm.Visible = false;
                    }
                });
            };

            _popupForm.LostFocus += (s, e) =>
            {
                Application.Instance.AsyncInvoke(() =>
                {
                    if (!_popupForm.HasFocus && !_gridView.HasFocus)
                    {
                        _popupForm.Visible = false;
                    }
                });
            };

            // Only the button sits in this panel. The popup is its own top-level window.
            Content = _button;
        }

        /// <summary>
        /// Lays out from the right edge: chevron, then delete, edit and open. A selected item's
        /// image and name are drawn on the left, otherwise a placeholder is shown.
        /// </summary>
        private void OnButtonPaint(object sender, Eto.Forms.PaintEventArgs e)
        {
            var g = e.Graphics;
            var rect = new RectangleF(_button.Size);

            try
            {
                g.FillRectangle(SystemColors.Control, rect);

                var borderColor = Color.FromGrayscale(0.8f);
                g.DrawRectangle(borderColor, 0.5f, 0.5f, rect.Width - 1f, rect.Height - 1f);

                if (_selectedItem != null)
                {
                    float x = 0;
                    float y = 0;

                    if (_selectedItem.Image != null)
                    {
                        // The image is 64 wide and fills the height inside the 1-pixel border. The
                        // name then starts at 64 + 8 = 72.
                        g.DrawImage(_selectedItem.Image, x + 1, y + 1, 64, rect.Height - 2);
                    }

                    g.DrawText(SystemFonts.Default(), SystemColors.ControlText, x + 64 + 8, (rect.Height - SystemFonts.Default().LineHeight) / 2, _selectedItem.Name ?? "");
                }
                else
                {
                    var font = new Eto.Drawing.Font(FontFamilies.Sans, 9);
                    g.DrawText(font, Colors.Black, 10, (rect.Height - g.MeasureString(font, "A").Height) / 2, "No environment");
                }

                // Chevron
                float chevronX = rect.Width - 16;
                // Draws a downward triangle 8 wide and 4 high, centred 16 pixels from the right
                // edge.
                float chevronY = rect.Height / 2;
                g.FillPolygon(SystemColors.ControlText, new[] {
                    new PointF(chevronX - 4, chevronY - 2),
                    new PointF(chevronX + 4, chevronY - 2),
                    new PointF(chevronX, chevronY + 2)
                });

                // Add Buttons
                float btnSize = 16;
                float padding = 6;
                // For a 300-wide button: chevronX = 284, deletePos = 284 - 6 - 16 - 6 = 256,
                // editPos = 234, openPos = 212.
                float deletePos = chevronX - padding - btnSize - 6; // Extra gap
                float editPos = deletePos - padding - btnSize;
                float openPos = editPos - padding - btnSize;

                // For the 40-pixel button, (40 - 16) / 2 = 12.
                float by = (rect.Height - btnSize) / 2;

                //  snap to pixel boundaries for better rendering
                float pixelRatio = 1.0f;
                // If the screen scale cannot be read, positions are snapped to whole logical
                // pixels.
                try { pixelRatio = Eto.Forms.Screen.PrimaryScreen.Scale; } catch { }

                // Rounds in device pixels and converts back. At scale 1.5, 12.5 becomes 18.75,
                // rounds to 19, and gives 12.667, which is a whole device pixel.
                float snappedBy = (float)Math.Round(by * pixelRatio) / pixelRatio;
                float snappedDeletePos = (float)Math.Round(deletePos * pixelRatio) / pixelRatio;
                float snappedEditPos = (float)Math.Round(editPos * pixelRatio) / pixelRatio;
                float snappedOpenPos = (float)Math.Round(openPos * pixelRatio) / pixelRatio;

                // Store hit rects
                _deleteRect = new RectangleF(snappedDeletePos, snappedBy, btnSize, btnSize);
                _editRect = new RectangleF(snappedEditPos, snappedBy, btnSize, btnSize);
                _openRect = new RectangleF(snappedOpenPos, snappedBy, btnSize, btnSize);

                // Draw Icons
                var openIcon = GL.LoadIcon("folder.svg", new Eto.Drawing.Size((int)btnSize, (int)btnSize));
                var editIcon = GL.LoadIcon("pencil.svg", new Eto.Drawing.Size((int)btnSize, (int)btnSize));
                var deleteIcon = GL.LoadIcon("bin.svg", new Eto.Drawing.Size((int)btnSize, (int)btnSize));

                // When LoadIcon returns null, an emoji glyph is drawn at the same spot.
                if (openIcon != null) g.DrawImage(openIcon, snappedOpenPos, snappedBy, btnSize, btnSize);
                else g.DrawText(SystemFonts.Default(14), Colors.Black, snappedOpenPos, snappedBy, "📂");

                if (editIcon != null) g.DrawImage(editIcon, snappedEditPos, snappedBy, btnSize, btnSize);
                else g.DrawText(SystemFonts.Default(14), Colors.Black, snappedEditPos, snappedBy, "✏️");

                if (deleteIcon != null) g.DrawImage(deleteIcon, snappedDeletePos, snappedBy, btnSize, btnSize);
                else g.DrawText(SystemFonts.Default(14), Colors.Black, snappedDeletePos, snappedBy, "🗑️");
            }
            catch { }
        }

        /// <summary>
        /// Hover zones are the icon rects grown by 4 pixels plus the rightmost 30 pixels for the
        /// chevron. They are tested in order, so where an icon zone overlaps the chevron zone, the
        /// icon's tooltip wins.
        /// </summary>
        private void OnButtonMouseMove(object sender, Eto.Forms.MouseEventArgs e)
        {
            var openR = _openRect; openR.Inflate(4, 4);
            var editR = _editRect; editR.Inflate(4, 4);
            var deleteR = _deleteRect; deleteR.Inflate(4, 4);

            var rect = new RectangleF(_button.Size);
            var chevronRect = new RectangleF(rect.Width - 30, 0, 30, rect.Height);

            string tip = null;
            if (openR.Contains(e.Location)) tip = GL.L.STR("Open");
            else if (editR.Contains(e.Location)) tip = GL.L.STR("Edit");
            else if (deleteR.Contains(e.Location)) tip = GL.L.STR("Delete");
            else if (chevronRect.Contains(e.Location)) tip = GL.L.STR("Select");

            // A null tip clears the tooltip and resets the cursor to the default.
            if (_currentTip != tip)
            {
                _currentTip = tip;
                _button.ToolTip = tip;
                // Only show Hand cursor if it's a clickable tooltip
                _button.Cursor = tip != null ? Cursors.Pointer : null;
            }
        }

        private void OnButtonMouseDown(object sender, Eto.Forms.MouseEventArgs e)
        {
            if (e.Buttons != MouseButtons.Primary) return;

            // Check buttons first
            // Increase hit test area slightly (5px padding)
            var openR = _openRect; openR.Inflate(5, 5);
            var editR = _editRect; editR.Inflate(5, 5);
            var deleteR = _deleteRect; deleteR.Inflate(5, 5);

            // Icons are tested before the popup toggle, so an icon click neither opens nor closes
            // the popup.
            if (openR.Contains(e.Location))
            {
                OpenClicked?.Invoke(this, EventArgs.Empty);
                return;
            }
            if (editR.Contains(e.Location))
            {
                EditClicked?.Invoke(this, EventArgs.Empty);
                return;
            }
            if (deleteR.Contains(e.Location))
            {
                DeleteClicked?.Invoke(this, EventArgs.Empty);
                return;
            }

            // A click while the popup is open just closes it, so the button acts as a toggle.
            if (_popupForm.Visible)
            {
                _popupForm.Visible = false;
                return;
            }

            // Anchors the popup at the button's bottom-left corner in screen coordinates, at the
            // button's width.
            var location = _button.PointToScreen(new PointF(0, _button.Height));
            _popupForm.Location = Point.Round(location);
            _popupForm.Width = _button.Width;
            _addBtnRow.Width = _button.Width;

            if (_dataStoreDirty)
            {
                // Setting the store to null and back forces the grid to reload its rows. The
                // previous row index is then restored, with the selection handler muted by
                // _isRebinding.
                _isRebinding = true;
                var selectedRow = _gridView.SelectedRow;
                var ds = _gridView.DataStore;
                _gridView.DataStore = null;
                _gridView.DataStore = ds;

                if (selectedRow >= 0)
                {
                    _gridView.SelectedRow = selectedRow;
                }
                _isRebinding = false;
                _dataStoreDirty = false;
            }

            int itemCount = DataStore?.Count() ?? 0;
            // Allows 40 pixels per item, capped at 300, with one 40-pixel row for an empty list.
            // For example, 3 items give 120 and a popup of 160; 10 items give 300.
            int listHeight = itemCount > 0 ? Math.Min(300, 40 * itemCount) : 40;
            _popupForm.Height = 40 + listHeight;

            _popupForm.Visible = true;
            _popupForm.Invalidate(true);
            // Focusing the grid lets its LostFocus handler close the popup when the user clicks
            // elsewhere.
            _gridView.Focus();
        }

        /// <summary>
        /// Caches the grid's selection for OnButtonPaint and schedules a repaint of the button.
        /// </summary>
        private void SyncSelection()
        {
            _selectedItem = SelectedValue;
            _button.Invalidate();
        }
    }
}
