/*
 * Popup window that closes on Cancel and removes entries through its ItemTypeManufacturerViewModel
 * when a chip's delete button is clicked.
 */
using LiftingGear_Windows.Classes;
using MaterialDesignThemes.Wpf;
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
                // The DataContext is expected to be an ItemTypeManufacturerViewModel, and the
                // sender a Chip whose Tag holds the entry's numeric id. Convert.ToInt32 turns that
                // Tag into the argument for RemoveItemType, and with no DataContext the click is
                // ignored.
                ViewModels.ItemTypeManufacturerViewModel viewModel = (ViewModels.ItemTypeManufacturerViewModel)this.DataContext;
                Chip chip = (Chip)sender;
                viewModel.RemoveItemType(Convert.ToInt32(chip.Tag));
            }
        }

    }
}
