/*
 * Wraps Eto's Slider so that UserValueChanged fires only while the shared ReadyUser switch is on,
 * and only when Value differs from a snapshot taken in the constructor and refreshed on each
 * report. SetValue writes the snapshot first, so its own ValueChanged is silent.
 */
using System;

using Eto.Forms;


namespace ZensaVan.EtoCommonLib.Controls
{
    public class SliderPlus : Slider
    {
        #region Fields

        private int? _oldValue = null;

        #endregion

        #region Properties

        /// <summary>
        /// Static, so one switch governs every SliderPlus. While it is false, the handler neither
        /// reports a change nor refreshes the snapshot.
        /// </summary>
        public static bool ReadyUser { get; set; } = false;

        #endregion

        #region Events

        public event EventHandler UserValueChanged;

        #endregion

        #region Constructors

        public SliderPlus() : base()
        {
            _oldValue = Value;
            ValueChanged += OnSlider_ValueChanged;
        }

        #endregion


        #region Methods

        protected bool IsValueChanged()
        {
            var newObj = Value;
            return (newObj != _oldValue);
        }

        protected void UpdateOldValue()
        {
            _oldValue = Value;
        }

        public void SetValue(int n_value)
        {
            _oldValue = n_value;
            Value = _oldValue.Value;
        }

        #endregion

        #region Event Handlers

        private void OnSlider_ValueChanged(object p_sender, EventArgs p_e)
        {
            if (ReadyUser == false)
                return;
            if (IsValueChanged() == false)
                return;
            UpdateOldValue();
            UserValueChanged?.Invoke(this, p_e);
        }
        #endregion
    }
}
