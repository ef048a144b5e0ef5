/*
 * Shows two log lists in one window: error logs from CommonMethods and sync results from the
 * SyncResult store, switched by a pair of radio buttons that toggle two panels. On load both lists
 * are filled, and each sync result is copied into a SyncLogDataModel whose RefNo is looked up in
 * SQLite as an item serial number. The clear button empties whichever list the checked radio
 * button selects, after a yes/no prompt.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmErrorLogs.xaml
    /// </summary>
    public partial class frmErrorLogs : Window
    {
        List<ErrorLog> LogsCollection = new List<ErrorLog>();
        List<SyncResult> SyncLogs = new List<SyncResult>();

        public frmErrorLogs()
        {
            InitializeComponent();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LogsCollection = CommonMethods.GetErrorLogs();
            listItems.ItemsSource = LogsCollection;

            SyncLogs = new SyncResult().GetAll();
            List<SyncLogDataModel> dataModels = new List<SyncLogDataModel>();
            foreach(var log in SyncLogs)
            {
                SyncLogDataModel dm = new SyncLogDataModel();
                dm.AutoNumber = log.AutoNumber;
                dm.EntityId = log.EntityId;
                dm.EntityName = log.EntityName;
                dm.ErrorMessage = log.ErrorMessage;
                dm.ErrorOccured= log.ErrorOccured;
                dm.SyncId = log.SyncId; 

                // Doubling each single quote keeps the id inside the quoted SQL literals below, so
                // a'b becomes a''b; a null SyncId becomes an empty string.
                string syncId = (log.SyncId ?? "").Replace("'", "''");

                // RefNo is the ItemMaster serial number. Inspection items match ItemMaster
                // directly, while corrective actions and pictures reach it through their own row's
                // itemid. Any other entity name, or a query that finds no row, leaves RefNo null.
                if (log.EntityName == "INSPECTION_ITEMS")
                    dm.RefNo = SQLiteHelper.ExecuteScalar("Select SerialNo From ItemMaster where Id = '" + syncId + "' or syncid = '" + syncId + "' and (isupdated = 1 or isdeleted = 1)")?.ToString();
                else if (log.EntityName == "CORRECTIVE_ACTIONS")
                    dm.RefNo = SQLiteHelper.ExecuteScalar("Select SerialNo From ItemMaster where ItemId = (select itemid from corrective_actions where id = '" + syncId + "' or syncid = '" + syncId + "' and (isupdated = 1 or isdeleted = 1))")?.ToString();
                else if (log.EntityName == "INSPECTION_ITEM_PICTURES")
                    dm.RefNo = SQLiteHelper.ExecuteScalar("Select SerialNo From ItemMaster where ItemId = (select itemid from Inspection_Item_Pictures where id = '" + syncId + "' or syncid = '" + syncId + "' and (isupdated = 1 or isdeleted = 1))")?.ToString();
                else if (log.EntityName == "CORRECTIVE_ACTION_PICTURES")
                    dm.RefNo = SQLiteHelper.ExecuteScalar("Select SerialNo From ItemMaster where ItemId = (select itemid from Corrective_Actions_Pictures where id = '" + syncId + "' or syncid = '" + syncId + "' and (isupdated = 1 or isdeleted = 1))")?.ToString();

                dataModels.Add(dm);
            }

            listLogs.ItemsSource = dataModels;

            // The panels are also set explicitly, because Checked does not fire again if the radio
            // button was already checked.
            rbErrorLogs.IsChecked = true;
            pnlData.Visibility = Visibility.Visible;
            pnlSyncLogs.Visibility = Visibility.Collapsed;
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Answering No stops here; only Yes goes on to clear.
            if (MessageBox.Show("Sure to Clear All Logs", "", MessageBoxButton.YesNo) == MessageBoxResult.No) return;

            // IsChecked is a nullable bool; null counts as unchecked, so in that case the sync
            // results are cleared.
            if(rbErrorLogs.IsChecked.GetValueOrDefault())
            {
                bool isSuccess = CommonMethods.ClearLogs();
                if (isSuccess)
                    new frmMessageBox() { BoxTitle = "Inspection Management System", Message = "All Logs Cleared Successfully ...", SubmitText = "Okay" }.ShowDialog();
            }
            else
            {
                bool isCleared = new SyncResult().ClearAll();
                if (isCleared)
                    new frmMessageBox() { BoxTitle = "Inspection Management System", Message = "All Logs Cleared Successfully ...", SubmitText = "Okay" }.ShowDialog();
            }
        }

        private void rbErrorLogs_Checked(object sender, RoutedEventArgs e)
        {
            // The guard skips calls made before both panel fields are assigned, such as while the
            // XAML is still loading.
            if(pnlData != null && pnlSyncLogs!=null)
            {
                pnlData.Visibility = Visibility.Visible;
                pnlSyncLogs.Visibility = Visibility.Collapsed;
            }
        }

        private void rbSyncLogs_Checked(object sender, RoutedEventArgs e)
        {
            if (pnlData != null && pnlSyncLogs != null)
            {
                pnlData.Visibility = Visibility.Collapsed;
                pnlSyncLogs.Visibility = Visibility.Visible;
            }
        }

    }

    /// <summary>
    /// Flat row shown in the sync log list: the SyncResult fields plus RefNo, the serial number
    /// found for the synced entity.
    /// </summary>
    public class SyncLogDataModel
    {
        public string SyncId { get; set; }
        public string RefNo { get; set; }
        public Int32 AutoNumber { get; set; }
        public string EntityId { get; set; }
        public bool ErrorOccured { get; set; }
        public string ErrorMessage { get; set; }
        public string EntityName { get; set; }    
    }

}
