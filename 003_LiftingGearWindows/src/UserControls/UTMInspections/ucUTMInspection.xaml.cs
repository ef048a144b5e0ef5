/*
 * Code-behind that only loads the UTM inspection XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.UTMInspections
{
    /// <summary>
    /// Interaction logic for ucUTMInspection.xaml
    /// </summary>
    public partial class ucUTMInspection : UserControl
    {
        public ucUTMInspection()
        {
            InitializeComponent();
        }
    }
}
