/*
 * Loads the control's markup through InitializeComponent and adds no handlers, fields or logic in
 * this code-behind.
 */
using NLog;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucAssetEquipments.xaml
    /// </summary>
    public partial class ucAssetEquipments : UserControl
    {
        #region Constructor
        public ucAssetEquipments()
        {
            InitializeComponent();
        }
        #endregion
    }
}
