/*
 * Formats dates for display as text using DateFormat, and parses edited text back to DateTime.
 * Convert accepts a DateTime or a parseable string, null shows as an empty string, and anything
 * else falls through to its own ToString.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LiftingGear_Windows.Converters
{
    public class DateStringFormatConverter : IValueConverter
    {
        /// <summary>
        /// The default gives a two-digit day, an abbreviated month name and a two-digit year. No
        /// provider is passed to ToString or TryParse, so month names and parsing follow the
        /// current thread culture.
        /// </summary>
        public string DateFormat { get; set; } = "dd-MMM-yy";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value is DateTime dateValue)
            {
                return dateValue.ToString(DateFormat);
            }
            if (value is string strValue)
            {
                // Try to parse string as DateTime
                if (DateTime.TryParse(strValue, out DateTime parsed))
                {
                    return parsed.ToString(DateFormat);
                }
            }

            // Fallback: just return ToString()
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string strDate)
            {
                // Text that does not parse, and any value that is not a string, yields null.
                if (DateTime.TryParse(strDate, out DateTime parsed))
                {
                    return parsed;
                }
            }
            return null;
        }
    }
}
