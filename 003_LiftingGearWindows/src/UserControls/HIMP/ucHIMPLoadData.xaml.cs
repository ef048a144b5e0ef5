using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.HIMP
{
    /// <summary>
    /// Interaction logic for ucHIMPLoadData.xaml
    /// </summary>
    public partial class ucHIMPLoadData : UserControl
    {
        /// <summary>
        /// Only loads the XAML-defined component; this class adds no behaviour of its own.
        /// </summary>
        public ucHIMPLoadData()
        {
            InitializeComponent();
        }
    }
}
