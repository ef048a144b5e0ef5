/*
 * Converts a bound value to Visibility the inverse way round: null shows the element and any other
 * value hides it. ConvertBack is not supported.
 */
using System;
using System.Windows.Data;

namespace LiftingGear_Windows.UserControls.customcontrols
{
    public class InverseNullVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Hidden rather than Collapsed keeps the element's layout space, so the layout around
            // it does not shift.
            return value == null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
