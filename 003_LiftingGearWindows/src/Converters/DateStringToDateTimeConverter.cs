/*
 * Maps stored date strings to DateTime for a DatePicker and writes the picked date back as
 * yyyy-MM-dd text. Convert tries an exact ISO match, then en-US parsing, then invariant parsing,
 * and strips the time part on every successful path. ConvertBack writes the ISO form, which is the
 * format Convert tries first, so a picked date round-trips.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LiftingGear_Windows.Converters
{
    // Converts "yyyy-MM-dd" (or other parseable) strings to DateTime (DatePicker.SelectedDate)
    public class DateStringToDateTimeConverter : IValueConverter
    {
        private static readonly CultureInfo UsCulture = new CultureInfo("en-US");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            var s = value as string;
            // Blank text and the literal text null both map to no selection. A value that is not a
            // string gives null too, because the as-cast yields null.
            if (string.IsNullOrWhiteSpace(s) || s == "null") return null;

            // Preferred: yyyy-MM-dd (ISO). Parse with InvariantCulture so yyyy-MM-dd is unambiguous.
            if (DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt))
                return dt.Date;

            // Try US (MM-dd-yyyy)
            if (DateTime.TryParse(s, UsCulture, DateTimeStyles.None, out dt))
                return dt.Date;

            // Try Invariant (ISO fallback)
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                return dt.Date;

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            if (value is DateTime dt)
            {
                return dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            return null;
        }
    }
}
