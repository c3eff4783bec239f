/*
 * Hooks the three selection events of Eto's DropDown to handlers. Each handler compares one part
 * of the selection with a snapshot of index, key and value, refreshes the whole snapshot, and
 * raises the matching User event. The Set methods raise a guard flag around the assignment and
 * then copy the snapshot back from the control, so the snapshot reflects what the control actually
 * selected.
 */
using System;

using Eto.Drawing;
using Eto.Forms;

namespace ZensaVan.EtoCommonLib.Controls
{
    /// <summary>
    /// DropDown raising User events only when index, key or value differs from the stored snapshot;
    /// the Set methods raise none and update the whole snapshot, so programmatic changes stay silent.
    /// </summary>
    public class DropDownPlus : DropDown
    {
        #region Fields

        private int? _oldIndex = null;
        private string _oldKey = null;
        private Object _oldValue = null;
        /// <summary>
        /// True only while a Set method assigns the selection. While it is set, the handlers return
        /// at once.
        /// </summary>
        private bool _isSetting = false;

        #endregion

        #region Eventss

        public event EventHandler UserSelectedIndexChanged;

        public event EventHandler UserSelectedKeyChanged;

        public event EventHandler UserSelectedValueChanged;

        #endregion
        #region Constructors

        public DropDownPlus() : base()
        {
            SelectedIndexChanged += OnDropDown_SelectedIndexChanged;
            SelectedKeyChanged += OnDropDown_SelectedKeyChanged;
            SelectedValueChanged += OnDropDown_SelectedValueChanged;
        }

        #endregion

        #region Methods

        protected bool IsIndexChanged()
        {
            var newObj = SelectedIndex;
            return (newObj != _oldIndex);
        }

        protected bool IsKeyChanged()
        {
            var newObj = SelectedKey;
            return (newObj != _oldKey);
        }

        protected bool IsValueChanged()
        {
            var newObj = SelectedValue;
            // The != operator on object compares references, so an equal but distinct value object
            // counts as changed.
            return (newObj != _oldValue);
        }

        protected void UpdateOldSelected()
        {
            _oldIndex = SelectedIndex;
            _oldKey = SelectedKey;
            _oldValue = SelectedValue;
        }

        public void SetIndex(int n_index)
        {
            _oldIndex = n_index;
            _isSetting = true;
            try { SelectedIndex = _oldIndex.Value; }
            finally { _isSetting = false; }
            // The snapshot takes whatever the control now reports. This replaces the argument
            // stored above and keeps the other two fields in step with it.
            UpdateOldSelected();
        }

        public void SetKey(string s_key)
        {
            _oldKey = s_key;
            _isSetting = true;
            try { SelectedKey = _oldKey; }
            finally { _isSetting = false; }
            UpdateOldSelected();
        }

        public void SetValue(Object p_value)
        {
            _oldValue = p_value;
            _isSetting = true;
            try { SelectedValue = _oldValue; }
            finally { _isSetting = false; }
            UpdateOldSelected();
        }
        #endregion

        #region Event Handlers

        private void OnDropDown_SelectedIndexChanged(object p_sender, EventArgs p_e)
        {
            if (_isSetting || IsIndexChanged() == false)
                return;
            // All three fields are refreshed here, so a key or value handler that runs later for
            // the same change finds its field already matching and stays silent.
            UpdateOldSelected();
            UserSelectedIndexChanged?.Invoke(this, p_e);
        }

        private void OnDropDown_SelectedKeyChanged(object p_sender, EventArgs p_e)
        {
            if (_isSetting || IsKeyChanged() == false)
                return;
            UpdateOldSelected();
            UserSelectedKeyChanged?.Invoke(this, p_e);
        }

        private void OnDropDown_SelectedValueChanged(object p_sender, EventArgs p_e)
        {
            if (_isSetting || IsValueChanged() == false)
                return;
            UpdateOldSelected();
            UserSelectedValueChanged?.Invoke(this, p_e);
        }
        #endregion
    }
}
