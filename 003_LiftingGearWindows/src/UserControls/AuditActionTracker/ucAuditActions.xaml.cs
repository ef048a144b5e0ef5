using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.AuditActionTracker
{
    /// <summary>
    /// Interaction logic for ucAuditActions.xaml
    /// </summary>
    public partial class ucAuditActions : UserControl
    {
        /// <summary>
        /// Code-behind only builds the XAML tree; all behaviour comes from bindings.
        /// </summary>
        public ucAuditActions()
        {
            InitializeComponent();
        }
    }
}
