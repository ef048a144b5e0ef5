/*
 * Code-behind for a filtered inspection grid. Picking an entry in DisplayModeList passes that
 * entry's Tag, as an integer, to the view model's FilterItems. Ending a row edit, or moving the
 * current cell, flags the row's item as modified. Back, Add and Edit go through ItemCategoryList
 * with this control's DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using iTextSharp.text.pdf;
using iTextSharp.text;
using static LiftingGear_Windows.UserControls.ucTestAndVisual;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels;
using NLog;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucTestAndVisual
    /// </summary>
    public partial class ucTestAndVisual : UserControl
    {
        public ucTestAndVisual()
        {
            InitializeComponent();
        }

        public class CustomWatermarkEventHandler : PdfPageEventHelper
        {
            public CustomWatermarkEventHandler() { }
        }

        private void DisplayModeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null DataContext skips filtering. Otherwise the context must be an
            // ItemInspectionViewModel and the selection a ListBoxItem whose Tag converts to an
            // int; for example, Tag "2" calls FilterItems(2).
            if (this.DataContext != null)
            {
                var inspectionViewModel = (ViewModels.ItemInspectionViewModel)this.DataContext;
                var lstItem = (ListBoxItem)DisplayModeList.SelectedItem;
                inspectionViewModel.FilterItems(Convert.ToInt32(lstItem.Tag));
            }
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void dataGridItems_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // RowEditEnding fires on both commit and cancel, so the item is flagged either way.
            // Rows that aren't ItemInspectionDataModel, such as the new-item placeholder, are
            // skipped.
            var rows = e.Row.Item as ItemInspectionDataModel;

            if(rows != null)
            {
                rows.IsModified = true;
            }
        }

        private void dataGridItems_CurrentCellChanged(object sender, EventArgs e)
        {
            // The item is flagged as soon as the current cell lands on it, even without an edit. A
            // null CurrentItem skips this.
            var rows = dataGridItems.CurrentItem as ItemInspectionDataModel;

            if (rows != null)
            {
                rows.IsModified = true;
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ItemCategoryList.Back();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Add passes a null row, and Edit passes what RowOf gets from the clicked element.
            // Both hand over the same DataContext that filtering uses.
            ItemCategoryList.OpenHost(DataContext, null);
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            ItemCategoryList.OpenHost(DataContext, ItemCategoryList.RowOf(sender));
        }
    }
}
