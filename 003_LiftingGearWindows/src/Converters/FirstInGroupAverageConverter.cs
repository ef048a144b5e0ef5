/*
 * Lets a grid show one per-group value only once, on the first row of each panel group, leaving
 * that group's other rows blank. A MultiBinding supplies three values: the row item, the full item
 * collection and the value to display. Rows with no panel group, or group id 0, always show their
 * value. An optional string converter parameter serves as a format string for IFormattable values,
 * applied with the binding culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using LiftingGear_Windows.DataModel;

namespace LiftingGear_Windows.Converters
{
    public class FirstInGroupAverageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must supply exactly three values; any other count renders as an empty
            // cell rather than throwing.
            if (values.Length != 3)
                return string.Empty;

            var currentItem = values[0] as UTMReportDataModel;
            var items = values[1] as System.Collections.Generic.IEnumerable<UTMReportDataModel>;
            var groupValue = values[2];

            if (currentItem == null || items == null)
                return string.Empty;

            // Items without a panel group always show their value
            var panelGroupId = currentItem.SelectedPanelGroup?.PanelGroupId;
            // Both null and 0 count as "no group", so every such row is formatted independently.
            if (panelGroupId == null || panelGroupId == 0)
                return FormatValue(groupValue, parameter, culture);

            // Check if this is the FIRST item in the group
            var firstInGroup = items.FirstOrDefault(x =>
                x.SelectedPanelGroup?.PanelGroupId == panelGroupId);

            if (firstInGroup != currentItem)
                return string.Empty;

            // Format only the first item in group
            return FormatValue(groupValue, parameter, culture);
        }

        /// <summary>
        /// Returns empty for a null value. With a format parameter and an IFormattable value, the
        /// culture-aware overload is used, so 12.5 with "N2" gives "12.50". Otherwise the value's
        /// plain ToString is used.
        /// </summary>
        private object FormatValue(object groupValue, object parameter, CultureInfo culture)
        {
            if (groupValue == null)
                return string.Empty;

            var format = parameter as string;

            if (format != null && groupValue is IFormattable formattable)
                return formattable.ToString(format, culture);

            return groupValue.ToString();
        }

        /// <summary>
        /// One-way only; writing back from the cell throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
