/*
 * Provides a drop-down material selector: a custom-painted button shows the current item, and
 * clicking it opens a borderless topmost form holding a one-column grid whose cells draw each
 * item's 64x32 preview and name. The grid holds the selection. Each selection setter writes the
 * grid's row and then calls SyncSelection, which caches the chosen item and repaints the button.
 * Opening the popup raises OpenClicked before the item count is read, so handlers can refresh
 * DataStore first. Picking a row, clicking a cell or a loss of focus hides the popup.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace galvaVex.RenderingPanelPlugin
{
    // 텍스처 미리보기가 있는 머티리얼 항목을 그리는 셀 정의
    public class MaterialCell : Eto.Forms.CustomCell
    {
        /// <summary>
        /// Builds one reusable row control in which the swatch panel keeps its natural width and
        /// the label takes the remaining space.
        /// </summary>
        protected override Control OnCreateCell(CellEventArgs args)
        {
            // 전체 행: 가로 스택
            var layout = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = VerticalAlignment.Center
            };

            var img = new ImageView { Size = new Size(64, 32) };
            var lbl = new Label { VerticalAlignment = VerticalAlignment.Center };
            var swatchPanel = new Panel { Content = img, Padding = 0 };

            layout.Items.Add(new StackLayoutItem(swatchPanel, false));
            layout.Items.Add(new StackLayoutItem(lbl, true));
            // The anonymous object in Tag keeps references to the layout, image view and label, so
            // OnConfigureCell can update them without searching the control tree.
            layout.Tag = new { Layout = layout, Img = img, Lbl = lbl };

            return layout;
        }

        /// <summary>
        /// Runs whenever a row is bound. It fills the created controls from the row's MaterialItem
        /// and paints the row background light sky blue when selected, otherwise the system control
        /// color.
        /// </summary>
        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            var item = args.Item as MaterialItem;
            // The Tag is read dynamically because its anonymous type cannot be named here, so its
            // properties resolve at run time against the object set in OnCreateCell.
            dynamic tag = control.Tag;

            // Items of another type, or controls without the tag, are left unchanged.
            if (item != null && tag != null)
            {
                tag.Img.Image = item.Image;
                tag.Lbl.Text = item.Name;
                tag.Layout.BackgroundColor = args.IsSelected ? Eto.Drawing.Colors.LightSkyBlue : SystemColors.Control;
            }
        }
    }

    // 드롭다운 선택기 - 드로잉 가능한 버튼 + 팝업 드로잉 가능한 그리드
    public class MaterialPicker : Panel
    {
        private Drawable _button;
        private Form _popupForm;
        private GridView _gridView;

        /// <summary>
        /// Caches the item drawn on the button and is refreshed only in SyncSelection.
        /// </summary>
        private MaterialItem _selectedItem;

        private RectangleF _openRect;
        private RectangleF _editRect;
        private RectangleF _deleteRect;

        /// <summary>
        /// Raised from the grid's SelectedRowsChanged handler after the button cache is updated and
        /// the popup is hidden.
        /// </summary>
        public event EventHandler SelectedIndexChanged;
        /// <summary>
        /// Raised on each opening, before the popup height is computed from DataStore.
        /// </summary>
        public event EventHandler OpenClicked;
        public event EventHandler EditClicked;
        public event EventHandler DeleteClicked;
        public event EventHandler AddClicked;

        /// <summary>
        /// Returns null when the grid's store is not an IEnumerable&lt;MaterialItem&gt;. Setting
        /// the store resyncs the button, so an item from the old list is not left drawn.
        /// </summary>
        public IEnumerable<MaterialItem> DataStore
        {
            get => _gridView.DataStore as IEnumerable<MaterialItem>;
            set
            {
                _gridView.DataStore = value;
                SyncSelection();
            }
        }

        public MaterialItem SelectedValue
        {
            // Prefers the grid's selected item. When that yields nothing, it falls back to the
            // element at SelectedRow in a copied list, and gives null for a negative row or an
            // absent store. A row past the end also gives null: row 5 with 3 items makes
            // ElementAtOrDefault return null.
            get => _gridView.SelectedItems.FirstOrDefault() as MaterialItem ??
                  (_gridView.SelectedRow >= 0 && DataStore != null
                      ? DataStore.ToList().ElementAtOrDefault(_gridView.SelectedRow)
                      : null);
            set
            {
                if (value == null)
                    _gridView.SelectedRow = -1;
                else
                {
                    var list = DataStore?.ToList();
                    // With no data store the grid row is left as it was, but the button is still
                    // resynced.
                    if (list != null)
                    {
                        // MaterialItem does not override equality, so IndexOf matches by
                        // reference. An item that is not in the list gives -1, which clears the
                        // grid selection.
                        _gridView.SelectedRow = list.IndexOf(value);
                    }
                }
                SyncSelection();
            }
        }

        public int SelectedIndex
        {
            // A value of -1 means no row is selected.
            get => _gridView.SelectedRow;
            set
            {
                // The value goes to the grid unchecked, and SyncSelection then reads back whatever
                // item the grid reports.
                _gridView.SelectedRow = value;
                SyncSelection();
            }
        }

        /// <summary>
        /// Builds the button and the hidden popup up front. The same popup form is shown and hidden
        /// on every opening.
        /// </summary>
        public MaterialPicker()
        {
            // 1) 드로잉 가능한 버튼
            _button = new Drawable { Height = 40, BackgroundColor = Colors.Transparent };
            _button.Paint += OnButtonPaint;
            _button.MouseDown += OnButtonMouseDown;

            // 2) 그리드가 있는 팝업(숨김)
            _gridView = new GridView
            {
                BackgroundColor = SystemColors.Control,
                ShowHeader = false,
                Border = BorderType.None,
                GridLines = GridLines.None,
                Height = 300
            };

            // A single headerless column whose MaterialCell draws both the swatch and the name.
            _gridView.Columns.Add(new GridColumn { DataCell = new MaterialCell() });

            // 선택 / 클릭 → 팝업 닫기
            _gridView.SelectedRowsChanged += (s, e) =>
            {
                // The cache is refreshed and the popup hidden before listeners run, so the button
                // already shows the new item when SelectedIndexChanged fires.
                SyncSelection();
                _popupForm.Visible = false;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            };
            _gridView.CellClick += (s, e) =>
            {
                // Also covers clicking the row that is already selected, which changes no
                // selection and so does not reach the handler above.
                _popupForm.Visible = false;
            };

            // 팝업 폼 래퍼
            var stack = new StackLayout
            {
                Orientation = Orientation.Vertical,
                Spacing = 0,
                BackgroundColor = SystemColors.Control
            };
            stack.Items.Add(new StackLayoutItem(_gridView, true));

            // A borderless, topmost form left out of the taskbar, so it behaves like a drop-down
            // list over the panel.
            _popupForm = new Form
            {
                WindowStyle = WindowStyle.None,
                ShowInTaskbar = false,
                Resizable = false,
                BackgroundColor = SystemColors.Control,
                Content = stack,
                Topmost = true
            };

            // Rhino로 Eto 스타일링 (안전하게)
            try { _popupForm.UseRhinoStyle(); }
            catch { }

            // 포커스 손실 → 팝업 닫기
            _gridView.LostFocus += (s, e) => { _popupForm.Visible = false; };
            // Together with the grid's LostFocus handler, this closes the popup when the user
            // moves elsewhere.
            _popupForm.LostFocus += (s, e) => { _popupForm.Visible = false; };

            Content = _button;
        }

        /// <summary>
        /// Redraws the whole button from _selectedItem in three steps: the background and a 1-pixel
        /// border, then the preview and name or a placeholder, then a drop-down triangle at the
        /// right edge.
        /// </summary>
        private void OnButtonPaint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            RectangleF r = new RectangleF(_button.Size);

            try
            {
                // 버튼 렌더링 스타일링
                g.FillRectangle(SystemColors.Control, r);
                Color borderColor = Color.FromGrayscale(0.8f, 1.0f);
                // The 0.5 offset and the 1-pixel shrink keep the stroke inside the bounds. On a
                // 200x40 button the border runs from (0.5, 0.5) to (199.5, 39.5).
                g.DrawRectangle(borderColor, 0.5f, 0.5f, r.Width - 1.0f, r.Height - 1.0f);

                // 현재 선택된 항목 그리기
                if (_selectedItem != null)
                {
                    // The name is drawn at x = 72 whether or not an image was drawn, so names line
                    // up across items.
                    float x = 0;
                    float y = 0;

                    // 텍스처 미리보기 그리기
                    if (_selectedItem.Image != null)
                    {
                        float previewWidth = 64;
                        float previewHeight = 32;
                        // Centers the 32-pixel-high preview vertically. With the 40-pixel button
                        // height, the preview starts at y = 4.
                        float previewY = y + (r.Height - previewHeight) / 2;
                        g.DrawImage(_selectedItem.Image, x + 1, previewY, previewWidth, previewHeight);
                    }

                    // 텍스트 그리기
                    g.DrawText(
                    SystemFonts.Default(),
                    SystemColors.ControlText,
                    x + 64 + 8, // 텍스처 폭 + 여백
                    (r.Height - SystemFonts.Default().LineHeight) / 2,
                    _selectedItem.Name ?? "");
                }
                else
                {
                    // 머티리얼이 없을 경우 플레이스홀더
                    var placeholderFont = new Font(FontFamilies.Sans, 9, FontStyle.None, FontDecoration.None);
                    g.DrawText(
                        placeholderFont,
                        Colors.Black,
                        10,
                        (r.Height - g.MeasureString(placeholderFont, "A").Height) / 2,
                        "No material");
                }

                // 그리기 손잡이 지시기
                float indicatorX = r.Width - 16; // 오른쪽 여백에서 16픽셀
                // The triangle is 8 pixels wide and 4 pixels tall, centered 16 pixels from the
                // right edge. On a 200x40 button its points are (180,18), (188,18) and (184,22).
                float indicatorY = r.Height / 2;

                // 드롭다운 삼각형 그리기
                g.FillPolygon(SystemColors.ControlText, new PointF[]
                {
                    new PointF(indicatorX - 4, indicatorY - 2),
                    new PointF(indicatorX + 4, indicatorY - 2),
                    new PointF(indicatorX, indicatorY + 2)
                });
            }
            catch { }
        }

        /// <summary>
        /// Only the primary mouse button acts. A second press while the popup is visible closes it
        /// instead of reopening it.
        /// </summary>
        private void OnButtonMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Buttons != MouseButtons.Primary)
                return;

            // 팝업 토글
            if (_popupForm.Visible)
            {
                _popupForm.Visible = false;
                return;
            }

            // 그리기 버튼 바로 아래에 팝업 배치
            var pos = _button.PointToScreen(new PointF(0, _button.Height));
            // Places the popup's top-left corner at the button's bottom-left corner in screen
            // coordinates.
            _popupForm.Location = Point.Round(pos);
            _popupForm.Width = _button.Width;

            // 데이터 소스가 있는 경우 동적 크기 계산
            OpenClicked?.Invoke(this, EventArgs.Empty);
            // The count is read after OpenClicked, so a handler that replaces DataStore affects
            // the size.
            var itemCount = DataStore?.Count() ?? 0;
            // Allows 40 pixels per item, capped at 300. Three items give 120, ten items give 300,
            // and an empty or absent store gives 40.
            var desiredHeight = itemCount > 0 ? Math.Min(300, 40 * itemCount) : 40;
            _popupForm.Height = desiredHeight;

            _popupForm.Visible = true;
            _popupForm.Invalidate(true); // 팝업 다시 그리기 강제
            // Focusing the grid means a later click elsewhere triggers its LostFocus handler,
            // which hides the popup.
            _gridView.Focus();
        }

        /// <summary>
        /// Call this after any change to the selection or the data so that the button matches the
        /// grid.
        /// </summary>
        private void SyncSelection()
        {
            _selectedItem = SelectedValue;
            _button.Invalidate();
        }
    }
}
