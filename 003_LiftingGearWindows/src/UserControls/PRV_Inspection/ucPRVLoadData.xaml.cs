namespace LiftingGear_Windows.UserControls.PRV_Inspection
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ucPRVLoadData.xaml
    /// </summary>
    public partial class ucPRVLoadData : UserControl
    {
        /// <summary>
        /// gridLoading shares the outer Grid cell and is declared later, so it draws over the data
        /// grid.
        /// </summary>
        public ucPRVLoadData()
        {
            this.InitializeComponent();
        }
    }
}
