/*
 * Code-behind for the PRV inspection host screen, which loads its XAML and has a Back button that
 * returns to the previous main-window screen.
 */
namespace LiftingGear_Windows.UserControls.PRV_Inspection
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ucPRV.xaml
    /// </summary>
    public partial class ucPRV : UserControl
    {
        public ucPRV()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Back casts the application's main window to MainWindow and asks it to navigate back.
        /// </summary>
        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).NavigateBack();
        }
    }
}
