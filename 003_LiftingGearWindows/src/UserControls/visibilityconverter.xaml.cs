/*
 * Code-behind that only loads the visibilityconverter XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for visibilityconverter.xaml
    /// </summary>
    public partial class visibilityconverter : UserControl
    {
        public visibilityconverter()
        {
            InitializeComponent();
        }
    }
}
