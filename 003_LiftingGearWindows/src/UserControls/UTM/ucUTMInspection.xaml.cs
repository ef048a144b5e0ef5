/*
 * Code-behind for the UTM inspection view; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.UTM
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
