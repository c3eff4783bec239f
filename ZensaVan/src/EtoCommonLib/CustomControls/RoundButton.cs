/*
 * Owner-drawn button on an Eto Drawable that fills a rounded rectangle with BackgroundColor and
 * draws Text near the vertical centre. While the pointer hovers, the fill becomes HoverColor and
 * the text takes TextBackgroundColor. A primary-button release inside the bounds raises Click.
 */
using System;

using Eto.Drawing;
using Eto.Forms;


namespace ZensaVan.EtoCommonLib.CustomControls
{
    public class RoundButton : Drawable
    {
        #region Fields

        protected bool _hover = false;

        #endregion

        #region Properties
        public string Text { get; set; }

        public Font Font { get; set; } = new Font("Arial", 10.0f, FontStyle.None, FontDecoration.None);

        public FormattedTextAlignment TextAlign { get; set; } = FormattedTextAlignment.Center;

        public FormattedTextWrapMode TextWrapMode { get; set; } = FormattedTextWrapMode.Word;

        public int Radius { get; set; } = 6;

        public Color HoverColor { get; set; } = Colors.Yellow;

        public Color TextColor { get; set; } = Colors.White;

        public Color TextBackgroundColor { get; set; } = Colors.Black;

        #endregion
        #region Constructors

        public RoundButton() : base()
        {
            // Default fill, set through the base BackgroundColor, which OnPaint reads.
            BackgroundColor = Colors.BlueViolet;

        }

        #endregion
        #region Events
        public event EventHandler<EventArgs> Click;

        #endregion

        #region Overrides

        protected override void OnSizeChanged(EventArgs p_e)
        {
            base.OnSizeChanged(p_e);

            if (Loaded == true)
                Invalidate();
        }


        protected override void OnMouseEnter(MouseEventArgs p_e)
        {
            base.OnMouseEnter(p_e);

            _hover = true;
            Invalidate();
        }

        protected override void OnMouseLeave(MouseEventArgs p_e)
        {
            base.OnMouseLeave(p_e);

            _hover = false;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs p_e)
        {
            base.OnMouseUp(p_e);

            // No press is tracked, so a primary-button release inside the bounds raises Click even
            // if the press began elsewhere.
            if (p_e.Buttons == MouseButtons.Primary && new RectangleF(0, 0, Width, Height).Contains(p_e.Location))
                OnClick(EventArgs.Empty);
        }

        protected virtual void OnClick(EventArgs p_e)
        {
            // Click - invoke the event
            Click?.Invoke(this, p_e);
        }

        protected override void OnPaint(PaintEventArgs p_e)
        {
            var bgc = BackgroundColor;
            var tc = TextColor;
            if (_hover)
            {
                bgc = HoverColor;
                tc = TextBackgroundColor;
            }

            var brush = new SolidBrush(bgc);
            var solidTextColor = new SolidBrush(tc);

            var rect = new Rectangle(0, 0, Width, Height);
            var path = GraphicsPath.GetRoundRect(rect, Radius);

            p_e.Graphics.FillPath(brush, path);

            var lineHeight = Font.LineHeight;
            // Places the text block about half the spare height down, less 2 pixels. For example,
            // Height 30 and LineHeight 16 give textY 5, and the text rectangle then runs from y 5
            // to the bottom.
            var textY = (int)(Math.Round((Height - lineHeight) / 2) - 2);

            rect = new Rectangle(0, textY, Width, Height - textY);

            // Text that does not fit is cut at a word boundary and ends with an ellipsis.
            p_e.Graphics.DrawText(Font, solidTextColor, rect, Text, TextWrapMode, TextAlign, FormattedTextTrimming.WordEllipsis);

            base.OnPaint(p_e);
        }

        #endregion
    }
}
