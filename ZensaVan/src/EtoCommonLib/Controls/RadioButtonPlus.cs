/*
 * Wraps Eto's RadioButton so that UserCheckedChanged fires only when Checked differs from a stored
 * snapshot. SetChecked stores the value before assigning it, so its own CheckedChanged finds no
 * difference.
 */
using System;

using Eto.Forms;


namespace ZensaVan.EtoCommonLib.Controls
{
    public class RadioButtonPlus : RadioButton
    {
        #region Fields

        /// <summary>
        /// Null until the first change or SetChecked, so the first CheckedChanged is reported
        /// whichever state it reaches.
        /// </summary>
        private bool? _oldChecked = null;

        #endregion

        #region Events

        public event EventHandler UserCheckedChanged;

        #endregion
        #region Constructors

        public RadioButtonPlus() : base()
        {
            CheckedChanged += OnCheckBox_CheckedChanged;
        }

        /// <summary>
        /// Passing p_other to Eto's RadioButton constructor puts this button in p_other's group.
        /// The handler is hooked here as well because this constructor does not run the
        /// parameterless one.
        /// </summary>
        public RadioButtonPlus(RadioButtonPlus p_other) : base(p_other)
        {
            CheckedChanged += OnCheckBox_CheckedChanged;
        }

        #endregion

        #region Methods

        protected bool IsCheckedChanged()
        {
            var newObj = Checked;
            return (newObj != _oldChecked);
        }

        protected void UpdateOldChecked()
        {
            _oldChecked = Checked;
        }

        public void SetChecked(bool b_value)
        {
            _oldChecked = b_value;
            Checked = _oldChecked.Value;
        }
        #endregion

        #region Event Handlers

        private void OnCheckBox_CheckedChanged(object p_sender, EventArgs p_e)
        {
            if (IsCheckedChanged() == false)
                return;
            UpdateOldChecked();
            UserCheckedChanged?.Invoke(this, p_e);
        }
        #endregion
    }
}
