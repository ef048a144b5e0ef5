/*
 * Code-behind for a user control that only loads its XAML layout and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.customcontrols
{
    /// <summary>
    /// Interaction logic for PictureBoxControl.xaml
    /// </summary>
    public partial class PictureBoxControl : UserControl
    {

        public PictureBoxControl()
        {
            InitializeComponent(); 
        }  

    }
}
