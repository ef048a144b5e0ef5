/*
 * Negates a bool in both binding directions, and maps null or any non-bool value to true in both.
 * Because the mapping is its own inverse, a two-way binding round-trips: true becomes false and
 * then true again.
 */
using System;
using System.Windows.Data;

namespace LiftingGear_Windows.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool b) return !b;
            return true; // default to enabled
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Same operation either way (inverse)
            if (value is bool b) return !b;
            return true;
        }
    }
}
