/*
 * Shows a borderless modal box with one text field, placed 12 pixels right of and below the mouse,
 * and returns the number typed there. Enter closes it with the parsed value. Escape or focus
 * leaving the box closes it with null. Text that parses in neither culture also gives null, which
 * the caller handles the same way as a cancel.
 */
using System;
using System.Globalization;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

namespace galvaVex.SolidCommands
{
    class TrimBoxInput : Dialog<double?>
    {
        readonly TextBox _text;

        public TrimBoxInput(PointF at)
        {
            _text = new TextBox { Width = 90 };

            WindowStyle = WindowStyle.None;
            Resizable = false;
            ShowInTaskbar = false;

            Content = new Panel
            {
                BackgroundColor = SystemColors.ControlBackground,
                Padding = new Padding(6, 4),
                Content = _text,
            };

            // The 12 pixel offset keeps the field from opening under the cursor.
            Location = new Point((int)at.X + 12, (int)at.Y + 12);

            _text.KeyDown += OnKeyDown;
            LostFocus += OnLostFocus;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Focus moves to the field once the window shows, so typing lands there without a
            // click.
            _text.Focus();
        }

        static double? Parse(string text)
        {
            // NumberStyles.Float allows a sign, an exponent and a decimal point but no group
            // separators. So "1,5" fails under an English culture, fails again as invariant, and
            // gives null. Under a German culture, "1.5" fails first and then parses as 1.5 as
            // invariant.
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            // Current first so a comma works where that is the decimal point,
            // invariant kept for scripted input that always uses a full stop.
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double value))
            {
                return value;
            }

            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }

            return null;
        }

        public static double? Ask()
        {
            // The box is built at the current mouse position and shown modally over Rhino's main
            // window; the call blocks until one of the close paths runs.
            return new TrimBoxInput(Mouse.Position).ShowModal(RhinoEtoApp.MainWindow);
        }

        void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Keys.Enter)
            {
                // Handled keeps the key from reaching the field or the window as well.
                e.Handled = true;
                Close(Parse(_text.Text));
            }
            else if (e.Key == Keys.Escape)
            {
                e.Handled = true;
                Close(null);
            }
        }

        void OnLostFocus(object sender, EventArgs e)
        {
            // Clicking away cancels, but only once the field is showing.
            if (Visible)
            {
                Close(null);
            }
        }
    }
}
