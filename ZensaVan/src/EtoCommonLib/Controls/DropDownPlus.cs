using System;

using Eto.Drawing;
using Eto.Forms;

namespace ZensaVan.EtoCommonLib.Controls
{
    /// <summary>
    /// DropDown raising User events only when index, key or value differs from the stored snapshot;
    /// the Set methods update the snapshot first, so programmatic changes stay silent.
    /// </summary>
    public class DropDownPlus : DropDown
    {
        #region Fields

        private int? _oldIndex = null;
        private string _oldKey = null;
        private Object _oldValue = null;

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
            // A null snapshot differs from any index, so the first selection is always reported.
            return (newObj != _oldIndex);
        }

        protected bool IsKeyChanged()
        {
            var newObj = SelectedKey;
            // String comparison is by content, so an equal key in a new string instance is not a
            // change.
            return (newObj != _oldKey);
        }

        protected bool IsValueChanged()
        {
            var newObj = SelectedValue;
            // Comparison on object is by reference, so an equal but distinct value object counts
            // as a change.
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
            // Only the index snapshot is set; the key and value snapshots keep their earlier
            // values.
            _oldIndex = n_index;
            SelectedIndex = _oldIndex.Value;
        }

        public void SetKey(string s_key)
        {
            _oldKey = s_key;
            SelectedKey = _oldKey;
        }

        public void SetValue(Object p_value)
        {
            _oldValue = p_value;
            SelectedValue = _oldValue;
        }
        #endregion

        #region Event Handlers

        private void OnDropDown_SelectedIndexChanged(object p_sender, EventArgs p_e)
        {
            if (IsIndexChanged() == false)
                return;
            UpdateOldSelected();
            UserSelectedIndexChanged?.Invoke(this, p_e);
        }

        private void OnDropDown_SelectedKeyChanged(object p_sender, EventArgs p_e)
        {
            if (IsKeyChanged() == false)
                return;
            UpdateOldSelected();
            UserSelectedKeyChanged?.Invoke(this, p_e);
        }

        private void OnDropDown_SelectedValueChanged(object p_sender, EventArgs p_e)
        {
            if (IsValueChanged() == false)
                return;
            UpdateOldSelected();
            UserSelectedValueChanged?.Invoke(this, p_e);
        }
        #endregion
    }
}
