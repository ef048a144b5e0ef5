using LiftingGear_Windows.Classes;
using LiftingGear_Windows.ViewModels;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    public partial class ucLocations : UserControl
    {
        /// <summary>
        /// Only sets up the XAML; the Back button and list are not wired in this class.
        /// </summary>
        public ucLocations()
        {
            InitializeComponent();
        }
    }
}
