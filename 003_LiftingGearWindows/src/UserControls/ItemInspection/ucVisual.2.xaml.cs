/*
 * Code-behind that only loads the control's XAML content and adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucVisual.xaml
    /// </summary>
    public partial class ucVisual : UserControl
    {
        public ucVisual()
        {
            InitializeComponent();
        }
    }
}
