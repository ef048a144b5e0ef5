namespace LiftingGear_Windows.UserControls.PressureGuage
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ucPressureGuageLoadData.xaml
    /// </summary>
    public partial class ucPressureGuageLoadData : UserControl
    {
        /// <summary>
        /// gridLoading is declared after the DockPanel, so it sits over the data grid.
        /// </summary>
        public ucPressureGuageLoadData()
        {
            this.InitializeComponent();
        }
    }
}
