/*
 * Login window that uses a LoginViewModel as its data context and copies the password box text
 * into it on every change. On load it reads the app settings; if there are none or no server URL
 * is set, it hides itself, shows the server settings dialog modally, then re-reads the settings
 * and fills in the login id and password. When the view model raises OnLogin, it opens the main
 * window and closes itself. Icons open the settings dialog or the user guide, or close the window.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmLogin.xaml
    /// </summary>
    public partial class frmLogin : Window
    {
        private LoginViewModel viewModel = new LoginViewModel();
        public frmLogin()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                // PasswordBox.Password is not a dependency property, so it cannot be data-bound
                // and is copied by hand here.
                viewModel.LoginData.Password = ((System.Windows.Controls.PasswordBox)sender).Password;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lblVersion.Content = "6.9.0";
            this.DataContext = viewModel;
            viewModel.OnLogin += ViewModel_OnLogin;
            txtPassword.Password = viewModel.LoginData.Password;

            var config = CommonMethods.GetAppSettings();
            if (config == null || string.IsNullOrEmpty(config.ServerUrl))
            {
                var setting = new frmServerSetting();
                // The login window stays hidden only while the modal dialog is open, then comes
                // back; settings are read again because the dialog may have saved new ones.
                this.Hide();
                setting.ShowDialog();
                this.Show();
                config = CommonMethods.GetAppSettings();
                if (config != null)
                {
                    viewModel.LoginData.LoginId = config.UserName;
                    viewModel.LoginData.Password = config.Password;
                }
            }
        }

        private void ViewModel_OnLogin(object sender, EventArgs e)
        {
            // Invoke runs the window work on the UI thread even if OnLogin is raised from another
            // thread.
            this.Dispatcher.Invoke(() =>
            {
                MainWindow mw = new MainWindow();
                mw.Show();
                this.Close();
            });
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void PackIcon_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void icoSetting_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var setting = new frmServerSetting();
            setting.ShowDialog();
        }

        private void userguideIcon_Click(object sender, MouseButtonEventArgs e)
        {
            OpenUserGuidePdf open = new OpenUserGuidePdf();
            open.OpenPdfForUserGuide();
        }

    }
}
