/*
 * Turns a bound value into a WPF font weight: true gives Bold, while false, null or any non-bool
 * gives Normal.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LiftingGear_Windows.Converters
{
    public class BoolToFontWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isSelected = value is bool ? (bool)value : false;
            return isSelected ? FontWeights.Bold : FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings using it must be one-way, since writing back throws.
            throw new NotSupportedException();
        }
    }
}
