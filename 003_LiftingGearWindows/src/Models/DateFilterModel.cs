using System;
using System.ComponentModel;

namespace LiftingGear_Windows.Models
{
    /// <summary>
    /// The From / To date range of a list screen; either end may be left open. Dates are stored as
    /// text, so Matches parses them; a row whose date cannot be read is left out while the filter
    /// is active.
    /// </summary>
    public class DateFilterModel : INotifyPropertyChanged
    {
        private DateTime? _dateFrom;
        public DateTime? DateFrom
        {
            get { return _dateFrom; }
            set { _dateFrom = value; OnPropertyChanged(nameof(DateFrom)); OnPropertyChanged(nameof(IsFilterActive)); }
        }

        private DateTime? _dateTo;
        public DateTime? DateTo
        {
            get { return _dateTo; }
            set { _dateTo = value; OnPropertyChanged(nameof(DateTo)); OnPropertyChanged(nameof(IsFilterActive)); }
        }

        public bool IsFilterActive => DateFrom.HasValue || DateTo.HasValue;

        public bool Matches(string date)
        {
            if (!DateTime.TryParse(date, out DateTime value))
                return false;
            if (DateFrom.HasValue && value.Date < DateFrom.Value.Date)
                return false;
            if (DateTo.HasValue && value.Date > DateTo.Value.Date)
                return false;
            return true;
        }

        public void Clear()
        {
            DateFrom = null;
            DateTo = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
