/*
 * Code-behind for a WPF dialog window bound to an ItemTypeManufacturerViewModel; Cancel and the
 * title bar's close event close it, and deleting a chip passes that chip's Tag to the view model's
 * RemoveItemType.
 */
using LiftingGear_Windows.ViewModels;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddEditManufacturer.xaml
    /// </summary>
    public partial class frmAddEditManufacturer : Window
    {
        public frmAddEditManufacturer()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Chip_DeleteClick(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                var vm = (ItemTypeManufacturerViewModel)this.DataContext;
                // The chip that raised the delete event carries an id in its Tag.
                Chip ch = (Chip)sender;
                // Convert.ToInt32 turns a null Tag into 0 and throws FormatException for a
                // non-numeric string.
                vm.RemoveItemType(Convert.ToInt32(ch.Tag));
            }

        }
    }
}
