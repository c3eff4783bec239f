/*
 * Gives Eto's RadioButtonList User events for index, key and value that fire only when that part
 * of the selection differs from a snapshot, so changes made through SetIndex, SetKey or SetValue
 * stay silent. Each handler skips while the guard flag is set; otherwise it refreshes the whole
 * snapshot with UpdateOld and raises its event. The Set methods raise the flag around the
 * assignment and take a new snapshot from the control afterwards.
 */
using System;

using Eto.Forms;


namespace ZensaVan.EtoCommonLib.Controls
{
    public class RadioButtonListPlus : RadioButtonList
    {
        #region Fields

        private int? _oldIndex = null;
        private string _oldKey = null;
        private Object _oldValue = null;
        /// <summary>
        /// Set only inside the try blocks of the Set methods. The finally clears it even if the
        /// assignment throws, so later user changes are not blocked.
        /// </summary>
        private bool _isSetting = false;

        #endregion

        #region Events

        public event EventHandler UserIndexChanged;

        public event EventHandler UserKeyChanged;

        public event EventHandler UserValueChanged;

        #endregion
        #region Constructors

        public RadioButtonListPlus() : base()
        {
            SelectedIndexChanged += OnRadioButtonList_IndexChanged;
            SelectedKeyChanged += OnRadioButtonList_KeyChanged;
            SelectedValueChanged += OnRadioButtonList_ValueChanged;
        }

        #endregion

        #region Methods

        protected void UpdateOld()
        {
            _oldIndex = SelectedIndex;
            _oldKey = SelectedKey;
            _oldValue = SelectedValue;
        }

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
			// This is a reference comparison on object, so a distinct but equal value counts as a
			// change.
			return (newObj != _oldValue);
		}

        public void SetIndex(int n_value)
        {
            _oldIndex = n_value;
            _isSetting = true;
            try { SelectedIndex = _oldIndex.Value; }
            finally { _isSetting = false; }
            UpdateOld();
        }

        public void SetKey(string s_value)
        {
            _oldKey = s_value;
            _isSetting = true;
            try { SelectedKey = _oldKey; }
            finally { _isSetting = false; }
            UpdateOld();
        }

        public void SetValue(Object p_value)
        {
            _oldValue = p_value;
            _isSetting = true;
            try { SelectedValue = _oldValue; }
            finally { _isSetting = false; }
            UpdateOld();
        }
		#endregion

		#region Event Handlers

		private void OnRadioButtonList_IndexChanged(object p_sender, EventArgs p_e)
        {
            if (_isSetting || IsIndexChanged() == false)
                return;
            // All three fields are refreshed, so a later handler for the same change sees its
            // field already matching and returns.
            UpdateOld();
            UserIndexChanged?.Invoke(this, p_e);
        }

        private void OnRadioButtonList_KeyChanged(object p_sender, EventArgs p_e)
		{
			if (_isSetting || IsKeyChanged() == false)
				return;
			UpdateOld();
			UserKeyChanged?.Invoke(this, p_e);
		}

		private void OnRadioButtonList_ValueChanged(object p_sender, EventArgs p_e)
		{
			if (_isSetting || IsValueChanged() == false)
				return;
			UpdateOld();
			UserValueChanged?.Invoke(this, p_e);
		}
		#endregion
	}
}
