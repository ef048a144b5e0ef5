/*
 * Copies the SQLite database file LGIdb.db under Globals.BASE_DIR to a chosen folder as a
 * timestamped .dat backup, and restores by copying a chosen .dat file over it. The two Browse
 * buttons fill the path text boxes that the Backup and Restore handlers read, and each handler
 * refuses to run while its box is empty. A restore first asks for confirmation, then keeps a
 * timestamped copy of the current database, and only when that copy succeeds closes the
 * SQLiteHelper connection and overwrites the file, after which the user is told to restart.
 */
using LiftingGear_Windows.Classes;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmBackupRestore.xaml
    /// </summary>
    public partial class frmBackupRestore : Window
    {

        public frmBackupRestore()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnBackup_Click(object sender, RoutedEventArgs e)
        {
            if(string.IsNullOrEmpty(txtBackupPath.Text))
            {                
                MessageBox.Show("Please Enter Path to Save Backup");
                return;
            }
            else
            {
                try
                {
                    // The name holds day, month, year, 24-hour hour and minute, so two backups to
                    // one folder within the same minute get the same name.
                    var BACKUP_FILE = txtBackupPath.Text + "\\backup_" + DateTime.Now.ToString("ddMMyyyy_HHmm") + ".dat";
                    var ORIGINAL_FILE = Globals.BASE_DIR + "LGIdb.db";
                    // Without the overwrite flag File.Copy throws if the target exists, which the
                    // catch below shows as a message.
                    File.Copy(ORIGINAL_FILE, BACKUP_FILE);
                    MessageBox.Show("Backup Done Successfully ...");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }               
            }
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtRestorePath.Text))
            {
                frmMessageBox msg = new frmMessageBox() { BoxTitle = "Inspection Management System", Message = "Please Select Backup to Restore", SubmitText = "Ok, Got It" };
                msg.ShowDialog();
                return;
            }
            else
            {
                frmMessageBox msg = new frmMessageBox() { BoxTitle = "Inspection Management System", Message = "All data will be overwritten.\nDo you really want to restore this backup?", SubmitText = "Yes, Go Ahead" , CancelText = "No, Keep Original" };
                msg.ShowDialog();
                // OkClicked is read after ShowDialog returns, so nothing is touched unless the
                // user chose the submit button.
                if (msg.OkClicked)
                {
                    var RESTORE_FILE = txtRestorePath.Text;
                    var ORIGINAL_FILE = Globals.BASE_DIR + "LGIdb.db";
                    bool DataSaved;
                    try
                    {
                        // The safety copy sits next to the database and adds seconds to its stamp,
                        // so LGIdb.db becomes LGIdb_ddMMyyyy_HHmmss.db.
                        File.Copy(ORIGINAL_FILE, ORIGINAL_FILE.Replace(".db", DateTime.Now.ToString("_ddMMyyyy_HHmmss") + ".db"));
                        DataSaved = true;
                    }
                    catch (Exception ex)
                    {
                        DataSaved = false;
                        CommonMethods.LogError(ex.Message, "Restore()", true);
                    }

                    // The database is overwritten only when the safety copy above succeeded, so a
                    // failed copy leaves the current data untouched and only logs the error.
                    if (DataSaved)
                    {
                        try
                        {
                            // The helper's connection is closed before the database file is
                            // replaced.
                            SQLiteHelper.DisConnect();
                            // Overwrite is true because the target is the live database file,
                            // which always exists at this point.
                            File.Copy(RESTORE_FILE, ORIGINAL_FILE, true);
                            // The application is not reconnected here, so the user must restart it
                            // to use the restored data.
                            frmMessageBox msg2 = new frmMessageBox() { BoxTitle = "Inspection Management System", Message = "Backup Restored Successfully.\nPlease Restart Application", SubmitText = "Ok, Got It" };
                            msg2.ShowDialog();
                        }
                        catch (Exception ex)
                        {
                            CommonMethods.LogError(ex.Message, "Restore()", true);
                        }
                    }                    
                }
            }
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new VistaFolderBrowserDialog();
            // ShowDialog returns a nullable bool; GetValueOrDefault maps null to false, so the
            // text box changes only on a confirmed selection.
            if (dlg.ShowDialog(this).GetValueOrDefault())
            {
                txtBackupPath.Text = dlg.SelectedPath;
            }
        }

        private void btnBrowseBackups_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.Filter = "Backup Files (*.dat) | *.dat";
            openFileDialog1.ShowDialog();
            // If the dialog is cancelled FileName is empty, which clears the box and makes Restore
            // ask for a backup again.
            txtRestorePath.Text = openFileDialog1.FileName;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
