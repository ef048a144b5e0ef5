using System;
using System.Globalization;
using System.Windows.Data;

namespace LiftingGear_Windows.Converters
{
    /// <summary>
    /// Two-way converter between the ViewModel's time string and WPF's DateTime value.
    ///   string -> DateTime : parses with the invariant culture (falls back to the current culture). Null/empty -> null.
    ///   DateTime -> string : formats as "HH:mm" (24h). Non-DateTime -> empty.
    /// </summary>
    public class TimeStringToDateTimeConverter : IValueConverter
    {
        private const string TimeFormat = "HH:mm";

        // ViewModel string -> Time picker DateTime
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrWhiteSpace(text))
                return null;

            // NoCurrentDateDefault makes a time-only string like "14:30" parse onto 0001-01-01
            // instead of today. The second attempt uses the current culture with default styles.
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture,
                    DateTimeStyles.NoCurrentDateDefault, out var dt)
                || DateTime.TryParse(text, out dt))
            {
                return dt;
            }

            return null;
        }

        // Time picker DateTime -> ViewModel string
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only hours and minutes survive; seconds and the date part are dropped.
            if (value is DateTime dt)
                return dt.ToString(TimeFormat, CultureInfo.InvariantCulture);
            return string.Empty;
        }
    }
}
