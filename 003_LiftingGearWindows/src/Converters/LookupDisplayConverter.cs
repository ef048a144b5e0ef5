/*
 * Finds the display text for a selected id in a bound collection, using reflection with two
 * property names taken from the converter parameter. The first item whose id property equals the
 * selected value supplies its text property. Any miss, bad input or wrongly shaped parameter
 * yields an empty string. ConvertBack throws, so bindings must be one-way.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Data;

namespace LiftingGear_Windows.Converters
{
    public class LookupDisplayConverter : IMultiValueConverter
    {
        // values[0] = IEnumerable source (List<T>)
        // values[1] = selected id (int)
        // parameter example: "User_Id|FullName"
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 2)
                return string.Empty;

            var source = values[0] as System.Collections.IEnumerable;
            var id = values[1];

            if (source == null || id == null || parameter == null)
                return string.Empty;
            var parts = parameter.ToString().Split('|');
            // A single name, or three pipe-separated names, returns an empty string.
            if (parts.Length != 2)
                return string.Empty;

            var idProp = parts[0];
            var textProp = parts[1];

            foreach (var item in source)
            {
                if (item == null)
                    continue;
                // Properties are looked up again for each item, so a mixed collection works; an
                // item missing either property is skipped.
                var idPropInfo = item.GetType().GetProperty(idProp, BindingFlags.Public | BindingFlags.Instance);
                var textPropInfo = item.GetType().GetProperty(textProp, BindingFlags.Public | BindingFlags.Instance);

                if (idPropInfo == null || textPropInfo == null)
                    continue;
                var currentId = idPropInfo.GetValue(item);
                // Equals on boxed values also compares types, so a long id on the item never
                // matches an int selection even when the numbers agree.
                if (currentId != null && currentId.Equals(id))
                {
                    return textPropInfo.GetValue(item)?.ToString() ?? string.Empty;
                }
            }
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            => throw new NotSupportedException();
    }
}
