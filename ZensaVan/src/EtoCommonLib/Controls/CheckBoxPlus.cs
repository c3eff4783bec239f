/*
 * Wraps Eto's CheckBox so that UserCheckedChanged fires only when Checked differs from a stored
 * snapshot, which the handler refreshes on each reported change. SetChecked writes the snapshot
 * first, so its own assignment raises no User event.
 */
using System;

using Eto.Drawing;
using Eto.Forms;

namespace ZensaVan.EtoCommonLib.Controls
{
    public class CheckBoxPlus : CheckBox
    {
        #region Fields

        private bool? _oldChecked = null;

        #endregion

        #region Events

        public event EventHandler UserCheckedChanged;

        #endregion
        #region Constructors

        public CheckBoxPlus() : base()
        {
            CheckedChanged += OnCheckBox_CheckChanged;
        }

        #endregion

        #region Methods

        protected bool IsCheckedChanged()
        {
            var newObj = Checked;
            // Both sides are nullable, so an indeterminate (null) state that matches the null
            // starting snapshot counts as unchanged.
            return (newObj != _oldChecked);
        }

        protected void UpdateOldChecked()
        {
            _oldChecked = Checked;
        }

        public void SetChecked(bool b_value)
        {
            _oldChecked = b_value;
            Checked = _oldChecked;
        }
        #endregion

        #region Event Handlers

        private void OnCheckBox_CheckChanged(object p_sender, EventArgs p_e)
        {
            if (IsCheckedChanged() == false)
                return;
            UpdateOldChecked();
			UserCheckedChanged?.Invoke(this, p_e);
        }
        #endregion
    }
}
