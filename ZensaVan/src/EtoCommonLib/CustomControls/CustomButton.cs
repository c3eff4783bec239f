/*
 * Base for owner-drawn buttons on an Eto Drawable. Its mouse handlers track hover and press state
 * in protected fields. OnMouseUp turns a press released inside the bounds into Click and updates
 * the pressed state according to Toggle and Persistent. OnPaint fills the hover highlight before
 * the base paint, and ImageButton draws its image after calling it. State changes call Invalidate
 * to repaint, but Enabled, Pressed and size changes skip the repaint before Loaded.
 */
using System;
using System.Linq;

using Eto.Drawing;
using Eto.Forms;


namespace ZensaVan.EtoCommonLib.CustomControls
{
    public class CustomButton : Drawable
    {
        #region Fields

        protected static Color DISABLED_COLOR = Color.FromGrayscale(0.4f, 0.3f);
        protected static Color ENABLED_COLOR = Colors.Black;

        protected bool _pressed = false;
        protected bool _hover = false;
        /// <summary>
        /// Set by a mouse press on an enabled button, and cleared on release or when Pressed is
        /// assigned. A Click needs it to be set at release time.
        /// </summary>
        protected bool _mouseDown = false;

        #endregion

        #region Properties

        public override bool Enabled
        {
            get => base.Enabled;

            set
            {
                if (base.Enabled == value)
                    return;
                base.Enabled = value;
                if (Loaded)
                    Invalidate();
            }
        }

        public bool Pressed
        {
            get { return _pressed; }
            set
            {
                if (_pressed == value)
                    return;
                _pressed = value;
                // Clearing _mouseDown cancels a press in progress, so a release right after this
                // assignment raises no Click.
                _mouseDown = false;
                if (Loaded)
                    Invalidate();
            }
        }

        public Color DrawColor
        {
            get
            {
                if (Enabled == false)
                    return DISABLED_COLOR;

                return ENABLED_COLOR;
            }
        }

        public bool Toggle { get; set; }

        public bool Persistent { get; set; }

        #endregion

        #region Events
        public event EventHandler<EventArgs> Click;

        #endregion
        #region Constructors

        public CustomButton() : base()
        {
            Enabled = true;
        }

        #endregion

        #region Overrides
        protected override void OnSizeChanged(EventArgs p_e)
        {
            base.OnSizeChanged(p_e);
            if (Loaded)
            {
                Invalidate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs p_e)
        {
            base.OnMouseDown(p_e);
            if (Enabled)
            {
                _mouseDown = true;
                Invalidate();
            }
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
            Rectangle r = new Rectangle(Size);
            // Click happens only when the press began on this control and the pointer is released
            // inside it; dragging out before release cancels it. Toggle takes priority over
            // Persistent: Toggle flips the pressed state, Persistent sets it to true, and
            // otherwise it ends false.
            if (_mouseDown && r.Contains((Point)p_e.Location))
            {
                if (Toggle)
                {
                    _pressed = !_pressed;

                }
                else if (Persistent)
                {
                    _pressed = true;
                }
                else
                {
                    _pressed = false;
                }
                _mouseDown = false;
                Invalidate();

                // Enabled is checked again here because it can change between the press and the
                // release.
                if (Enabled)
                {
                    OnClick(EventArgs.Empty);
                }
            }
            else
            {
                _mouseDown = false;
                Invalidate();
            }

        }

        protected override void OnPaint(PaintEventArgs p_pe)
        {
            Rectangle r = new Rectangle(Size);
            Color colorH = Color.FromGrayscale((_hover && Enabled) ? 0.55f : 0.8f, 1);
            // The fill runs only when hovering and enabled, so colorH is always the 0.55 gray
            // here. The fill is skipped while the button is held, so the highlight disappears
            // during a press.
            if (Enabled && _hover && _mouseDown == false)
                p_pe.Graphics.FillRectangle(colorH, r);
            base.OnPaint(p_pe);
        }
        #endregion

        #region Methods

        protected virtual void OnClick(EventArgs p_e)
        {
            // Click - invoke the event
            Click?.Invoke(this, p_e);
        }
        #endregion
    }
}
