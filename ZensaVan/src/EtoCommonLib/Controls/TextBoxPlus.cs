/*
 * Wraps Eto's TextBox so that UserTextChanged fires only when Text differs from a snapshot that
 * the handler refreshes. SetText writes the snapshot before assigning Text, so its own TextChanged
 * raises nothing.
 */
using System;

using Eto.Forms;

namespace ZensaVan.EtoCommonLib.Controls
{
    public class TextBoxPlus : TextBox
    {
        #region Fields

        private string _oldText = null;

        #endregion

        #region Events

        public event EventHandler UserTextChanged;

        #endregion

        #region Constructors

        public TextBoxPlus() : base()
        {
            TextChanged += this.OnTextBox_TextChanged;
        }

        #endregion
        #region Methods

        protected bool IsTextChanged()
        {
            var newObj = Text;
            return (newObj != _oldText);
        }

        protected void UpdateOldText()
        {
            _oldText = Text;
        }

        /// <summary>
        /// Virtual so that TextBoxInteger can validate before this runs. An override must still
        /// call it, or the snapshot falls out of step.
        /// </summary>
        public virtual void SetText(string s_value)
        {
            _oldText = s_value;
            Text = _oldText;
        }

        #endregion

        #region Event Handlers

        private void OnTextBox_TextChanged(object p_sender, EventArgs p_e)
        {
            if (IsTextChanged() == false)
                return;
            UpdateOldText();
            UserTextChanged?.Invoke(this, p_e);
        }
        #endregion
    }
}
