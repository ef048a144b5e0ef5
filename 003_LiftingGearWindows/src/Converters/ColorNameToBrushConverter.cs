/*
 * Turns a color string into a brush for one-way WPF bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace LiftingGear_Windows.Converters
{
    /// <summary>Converts a color name/hex string (e.g. "White", "Green", "#7D2AE7") to a SolidColorBrush.</summary>
    public class ColorNameToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var colorName = value as string;
            // Non-string or blank values give Transparent. A name that ColorConverter cannot parse
            // throws, and the catch below turns that into Gray.
            if (string.IsNullOrWhiteSpace(colorName))
                return Brushes.Transparent;

            try
            {
                // Trimming lets padded values such as " Green " parse.
                var color = (Color)ColorConverter.ConvertFromString(colorName.Trim());
                return new SolidColorBrush(color);
            }
            catch
            {
                return Brushes.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
