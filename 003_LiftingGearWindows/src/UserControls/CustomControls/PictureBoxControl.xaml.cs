/*
 * Code-behind for a picture box control that only loads its XAML layout and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.CustomControls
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
