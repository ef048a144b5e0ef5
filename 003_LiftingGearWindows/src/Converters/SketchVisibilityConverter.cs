/*
 * Maps a bound integer flag to WPF visibility, so an element appears only when the flag equals 1
 * and otherwise collapses and takes no layout space.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LiftingGear_Windows.Converters
{
    public class SketchVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // When IsSketch == 1, show the element i.e Visibility.Visible
            // Else hide the element i.e Visibility.Collapsed
            if (value is int isSketch && isSketch == 1)
                return Visibility.Visible;
            // A null, a bool, or any number other than 1 also ends up here.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
