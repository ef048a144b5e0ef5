/*
 * Lets the user change the server URL. On load it shows the saved value. On submit it saves the
 * trimmed URL through CommonMethods, updates Globals.BASE_URL and clears the login session before
 * closing. Each outcome is reported with a single-button frmMessageBox.
 */
using LiftingGear_Windows.Classes;
using System;
using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmServerSetting.xaml
    /// </summary>
    public partial class frmServerSetting : Window
    {
        public frmServerSetting()
        {
            InitializeComponent();

        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Only an empty box is rejected here; whitespace passes this check and is trimmed to
            // an empty URL before saving.
            if (String.IsNullOrEmpty(txtServerUrl.Text))
            {
                frmMessageBox mBox = new frmMessageBox
                {
                    Message = "Please Enter Server Url First",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK",
                    CancelText = ""
                };
                mBox.ShowDialog();
                return;
            }

            try
            {
                var isSaved = CommonMethods.SaveAppSettings("", "", txtServerUrl.Text.Trim());
                // When saving returns false, no message is shown and the window stays open.
                if (isSaved)
                {
                    // The in-memory URL changes only after the save succeeds, so it matches the
                    // stored one; the session is cleared once the server changes.
                    Globals.BASE_URL = txtServerUrl.Text.Trim();
                    new DAL.Login().ClearSession();
                    frmMessageBox mBox = new frmMessageBox
                    {
                        Message = "Server Settings Saved Successfully",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "OK",
                        CancelText = ""
                    };
                    mBox.ShowDialog();
                    this.Close();
                }
            }
            catch (Exception)
            {
                frmMessageBox mBox = new frmMessageBox
                {
                    Message = "Failed to save the settings. Try Again Later",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK",
                    CancelText = ""
                };
                mBox.ShowDialog();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var appSettings = CommonMethods.GetAppSettings();
            // With no saved settings, the box keeps whatever text the XAML gave it.
            if (appSettings != null)
                txtServerUrl.Text = appSettings.ServerUrl;
        }
    }
}
