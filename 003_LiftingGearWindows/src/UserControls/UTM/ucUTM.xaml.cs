using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels;
using DORVERIX.Entities;
using NLog;
        
namespace LiftingGear_Windows.UserControls.UTM
{
    /// <summary>
    /// Interaction logic for ucUTM.xaml
    /// </summary>
    public partial class ucUTM : UserControl
    {
        /// <summary>
        /// Only loads the XAML-defined component; no view model wiring or event handling happens in
        /// this class.
        /// </summary>
        public ucUTM()
        {
            InitializeComponent();
        }                                         
    }
}
