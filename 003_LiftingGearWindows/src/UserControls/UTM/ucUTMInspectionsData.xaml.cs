/*
 * Code-behind for the UTM inspections data view; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.UTM
{
    /// <summary>
    /// Interaction logic for ucUTMInspectionsData.xaml
    /// </summary>
    public partial class ucUTMInspectionsData : UserControl
    {
        public ucUTMInspectionsData()
        {
            InitializeComponent();
        }
    }
}
