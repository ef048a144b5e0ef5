/*
 * Code-behind for the pressure gauge host screen, which loads its XAML and whose Back button
 * returns the main window to its previous screen.
 */
namespace LiftingGear_Windows.UserControls.PressureGuage
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ucPressureGuage.xaml
    /// </summary>
    public partial class ucPressureGuage : UserControl
    {
        public ucPressureGuage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The main window must be a MainWindow for this cast.
        /// </summary>
        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).NavigateBack();
        }
    }
}
