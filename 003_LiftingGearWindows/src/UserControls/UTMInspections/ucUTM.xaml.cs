using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.UTMInspections
{
    /// <summary>
    /// Interaction logic for ucUTM.xaml
    /// </summary>
    public partial class ucUTM : UserControl
    {
        /// <summary>
        /// Content and behaviour are defined entirely in the XAML.
        /// </summary>
        public ucUTM()
        {
            InitializeComponent();
        }
    }
}
