/*
 * Shows a bound property only on the first row of each panel group, returning empty strings for
 * the group's later rows. The bound values arrive in a different order from
 * FirstInGroupAverageConverter: property value, current item, then the item collection. Decimals
 * are formatted with one decimal place in the binding culture. Any other non-null value uses its
 * plain ToString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using LiftingGear_Windows.DataModel;

namespace LiftingGear_Windows.Converters
{
    public class FirstInGroupValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any binding that does not supply exactly three values renders as empty.
            if (values.Length != 3)
                return string.Empty;

            // values[0] = bound property value
            // values[1] = current item
            // values[2] = all items (collection view)
            var propertyValue = values[0];
            // A current item or collection of the wrong type also renders as empty, with no
            // exception.
            var currentItem = values[1] as UTMReportDataModel;
            var itemsView = values[2] as IEnumerable<UTMReportDataModel>;

            if (currentItem == null || itemsView == null)
                return string.Empty;

            // There is no special case for ungrouped rows: all rows whose group id is null match
            // one another, so only the first of them shows a value.
            var firstInSameZone = itemsView.FirstOrDefault(x =>
                x.SelectedPanelGroup?.PanelGroupId == currentItem.SelectedPanelGroup?.PanelGroupId);

            // Check if current item is the first in same zone
           

            if (firstInSameZone == currentItem)
            {
                // Format based on type
                if (propertyValue is decimal decValue)
                    return decValue.ToString("N1", culture);
                // For decimals, "N1" rounds to one place, e.g. 3.46 becomes "3.5"; non-decimal
                // values skip the culture.
                if (propertyValue != null)
                    return propertyValue.ToString();
            }

            // Reached for every row that is not first in its group, and for a null property value
            // on the first row.
            return string.Empty;
        }

        /// <summary>
        /// One-way only; ConvertBack throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
