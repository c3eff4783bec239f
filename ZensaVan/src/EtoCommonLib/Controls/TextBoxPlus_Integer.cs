/*
 * A text box that keeps its content to a whole number between MinValue and MaxValue, which default
 * to 0 and 100. Edits made in the box are cancelled in TextChanging when the new text fails Int32
 * parsing or falls outside the range. SetText and SetInteger silently ignore any out-of-range
 * value.
 */
using System;
using Eto;
using Eto.Forms;

namespace ZensaVan.EtoCommonLib.Controls
{
    public class TextBoxPlus_Integer : TextBoxPlus
    {
        public int MinValue { get; set; } = 0;
        public int MaxValue { get; set; } = 100;

        public TextBoxPlus_Integer():base()
        {
            this.TextChanging += OnTextBox_TextChanging;
        }

        public override void SetText(string s_value)
        {
            try
            {
                // SetText parses as double, so an in-range fraction such as "2.5" still reaches
                // base.SetText. A parse failure or out-of-range value leaves the text unchanged.
                double n = Double.Parse(s_value);
                if (n < MinValue || MaxValue < n)
                {
                    return;
                }
            }
            catch
            {
                return;
            }
            base.SetText(s_value);
        }

        public void SetInteger(int n_value)
        {
            if (n_value < MinValue || MaxValue < n_value)
            {
                return;
            }
            base.SetText(n_value.ToString());
        }

        private void OnTextBox_TextChanging(object p_sender, TextChangingEventArgs p_e)
        {
            try
            {
                // An empty string or a lone "-" throws here and the edit is cancelled, so the last
                // digit can't be deleted.
                int n = Int32.Parse(p_e.NewText);

                if (n < MinValue || MaxValue < n)
                {
                    p_e.Cancel = true;
                    return;
                }
            }
            catch
            {
                p_e.Cancel = true;
            }
        }
    }
}
