/*
 * Code-behind that only loads the UTM inspections data XAML.
 */
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.UTMInspections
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
