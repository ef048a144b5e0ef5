using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.UserControls.TimeSheet;

using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
	/// Interaction logic for ucTimeSheet.xaml
	/// </summary>
	public partial class ucTimeSheet : UserControl
    {
        /// <summary>
        /// Code-behind only builds the XAML; the screen's behaviour is declared there.
        /// </summary>
        public ucTimeSheet()
        {
            this.InitializeComponent();
        }

    }
}
