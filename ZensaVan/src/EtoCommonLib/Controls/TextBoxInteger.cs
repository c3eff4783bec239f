/*
 * Limits a TextBoxPlus to integers from MinValue to MaxValue inclusive. It cancels any
 * TextChanging whose new text fails int.Parse or falls outside the range, and it ignores
 * out-of-range calls to SetText and SetInteger.
 */
using Eto.Forms;

namespace ZensaVan.EtoCommonLib.Controls
{
    public class TextBoxInteger : TextBoxPlus
    {
        #region Properties

        public int MinValue { get; set; } = 0;

        public int MaxValue { get; set; } = 100;

        #endregion

        #region Constructors

        public TextBoxInteger() : base()
        {
            TextChanging += this.OnTextBox_TextChanging;
        }

        #endregion

        #region Methods



        public override void SetText(string s_value)
        {
            try
            {
                // The text is parsed as a double, so text such as "42.5" passes this range check.
                // Text such as "abc", or a null string, lands in the catch and is ignored.
                var dValue = double.Parse(s_value);
                if (dValue < MinValue || MaxValue < dValue)
                    return;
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
                return;
            base.SetText(n_value.ToString());
        }

        #endregion

        #region Event Handlers
        private void OnTextBox_TextChanging(object p_sender, TextChangingEventArgs p_e)
        {
            try
            {
                // With the defaults 0 and 100, new text "150" or "-1" is cancelled. An empty
                // string is cancelled too, since int.Parse throws on it.
                var nValue = int.Parse(p_e.NewText);
                if (nValue < MinValue || MaxValue < nValue)
                    p_e.Cancel = true;
            }
            catch
            {

                p_e.Cancel = true;
                return;
            }
        }

        #endregion
    }
}
