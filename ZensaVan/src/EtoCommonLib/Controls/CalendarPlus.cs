/*
 * Wraps Eto's Calendar so that changes of the selected date or range reach callers through
 * separate User events, and only when the new value differs from a remembered snapshot. The
 * constructor hooks the base change events. Each handler compares the current value with its
 * snapshot, refreshes the snapshot, and then raises its User event. SetDate and SetRange write the
 * snapshot before they assign the control, so the change event they trigger finds no difference
 * and raises nothing.
 */
using System;

using Eto.Forms;


namespace ZensaVan.EtoCommonLib.Controls
{
    public class CalendarPlus : Calendar
    {
        #region Fields

        /// <summary>
        /// Snapshot of the last reported or programmatically set date. It stays null until the
        /// first change or SetDate, and a null snapshot makes the first change count as new.
        /// </summary>
        private DateTime? _oldSelectedDate = null;
        private Range<DateTime>? _oldSelectedRange = null;

        #endregion

        #region Events

        public event EventHandler UserSelectedDateChanged;

        public event EventHandler UserSelectedRangeChanged;

        #endregion
        #region Constructors

        public CalendarPlus() : base()
        {
            SelectedDateChanged += OnCalendar_SelectedDateChanged;
            SelectedRangeChanged += OnCalendar_SelectedRangeChanged;
        }

        #endregion

        #region Methods

        protected bool IsDateChanged()
        {
            var newObj = SelectedDate;
            if (_oldSelectedDate == null)
                return true;
            return (newObj != _oldSelectedDate);
        }

        protected bool IsRangeChanged()
        {
            var newObj = SelectedRange;
            if (_oldSelectedRange == null)
                return true;
            return (newObj != _oldSelectedRange);
        }

        protected void UpdateOldDate()
        {
            _oldSelectedDate = SelectedDate;
        }

        protected void UpdateOldRange()
        {
            _oldSelectedRange = SelectedRange;
        }

        public void SetDate(DateTime p_value)
        {
            // The snapshot is written before the assignment, so the SelectedDateChanged this
            // raises matches it and stays silent.
            _oldSelectedDate = p_value;
            SelectedDate = _oldSelectedDate.Value;
        }

        public void SetRange(Range<DateTime> p_value)
        {
            _oldSelectedRange = p_value;
            SelectedRange = _oldSelectedRange.Value;
        }

        #endregion

        #region Event Handlers

        private void OnCalendar_SelectedDateChanged(object p_sender, EventArgs p_e)
        {
            if (IsDateChanged() == false)
                return;
            UpdateOldDate();
            UserSelectedDateChanged?.Invoke(this, p_e);
        }

        private void OnCalendar_SelectedRangeChanged(object p_sender, EventArgs p_e)
        {
            if (IsRangeChanged() == false)
                return;
            UpdateOldRange();
            UserSelectedRangeChanged?.Invoke(this, p_e);
        }
        #endregion
    }
}
