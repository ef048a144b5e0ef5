/*
 * Code-behind for the PRV add and edit control, which only loads the layout defined in its XAML.
 */
namespace LiftingGear_Windows.UserControls.PRV_Inspection
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ucPRVADDEdit.xaml
    /// </summary>
    public partial class ucPRVADDEdit : UserControl
    {
        public ucPRVADDEdit()
        {
            this.InitializeComponent();
        }
    }
}
