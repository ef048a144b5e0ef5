/*
 * Loads the control's markup through InitializeComponent and has no code-behind handlers, fields
 * or logic of its own.
 */
using NLog;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucVisual.xaml
    /// </summary>
    public partial class ucVisual : UserControl
    {
        #region Constructor
        public ucVisual()
        {
            InitializeComponent();
        }
        #endregion                
    }
}
