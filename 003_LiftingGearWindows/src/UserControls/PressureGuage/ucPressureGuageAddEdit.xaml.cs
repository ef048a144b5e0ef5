/*
 * Hosts the pressure gauge add/edit form and, on construction, replaces the current thread's
 * culture with a copy whose short date pattern uses dashes in day-month-year order.
 */
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.PressureGuage
{
    /// <summary>
    /// Interaction logic for ucPressureGuageAddEdit.xaml
    /// </summary>
    public partial class ucPressureGuageAddEdit : UserControl
    {

        public ucPressureGuageAddEdit()
        {
            InitializeComponent();
            var culture = CultureInfo.CreateSpecificCulture(CultureInfo.CurrentCulture.Name);
            // Every later short-date formatting and parsing on this thread uses this pattern.
            culture.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
