/*
 * Loads the control's markup through InitializeComponent and defines no handlers, fields or logic
 * in its code-behind.
 */
using NLog;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucListings.xaml
    /// </summary>
    public partial class ucListings : UserControl
    {
        #region Constructor
        public ucListings()
        {
            InitializeComponent();
        }
        #endregion
    }
}
