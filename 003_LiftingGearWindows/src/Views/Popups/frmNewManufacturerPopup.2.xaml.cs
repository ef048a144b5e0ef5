/*
 * Code-behind for a popup window that closes on cancel and turns a chip's delete click into a
 * RemoveItemType call on its ItemTypeManufacturerViewModel data context.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmNewManufacturerPopup.xaml
    /// </summary>
    public partial class frmNewManufacturerPopup : Window
    {
        public frmNewManufacturerPopup()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Chip_DeleteClick(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // The cast throws if the DataContext is set to any other type.
                ItemTypeManufacturerViewModel dc = (ItemTypeManufacturerViewModel)this.DataContext;
                MaterialDesignThemes.Wpf.Chip chip = (MaterialDesignThemes.Wpf.Chip)sender;
                // The chip's Tag is converted to an int for RemoveItemType. A null Tag becomes 0,
                // and a non-numeric string throws.
                dc.RemoveItemType(Convert.ToInt32(chip.Tag));
            }
        }
    }
}
