/*
 * Sets the app's culture to en-US, opens the SQLite connection, and loads the app settings and the
 * first organization setting into Globals. It then picks the first window. If a server URL is
 * configured and a stored login session exists, it fills GetLoginParameter, fetches session data
 * and shows MainWindow. Otherwise it shows frmLogin. On exit it disconnects SQLite and shuts down.
 */
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.Views;
using DORVERIX.Entities;
using System.Collections.Generic;
using LiftingGear_Windows.Classes;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using Zentanor.RennoVo.SQLiteManager;
using System.Linq;

namespace LiftingGear_Windows
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    /// 
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            var culture = new System.Globalization.CultureInfo("en-US");
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            // XAML bindings format with the element Language, not the thread culture, so this
            // makes bound dates and numbers use en-US too.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(culture.IetfLanguageTag)));
            base.OnStartup(e);
            // Connects before the settings, organization and session reads that follow.
            SQLiteHelper.Connect();

            var settings = CommonMethods.GetAppSettings();

            List<OrganizationSettingModel> organizationSettings = new OrganizationSetting().Get(null);
            if (organizationSettings != null)
                Globals.CurrentOrganization = organizationSettings.FirstOrDefault();

            if (settings != null && !string.IsNullOrEmpty(settings.ServerUrl))
            {
                Globals.BASE_URL = settings.ServerUrl;
                var sessionUser = new Login().GetLoginSession();
                if (sessionUser != null)
                {
                    GetLoginParameter.UserId = sessionUser.Id;
                    GetLoginParameter.SystemUser = sessionUser;
                    GetLoginParameter.UserRole = sessionUser.UserRole;
                    // Runs before MainWindow is created, so its data is already loaded when the
                    // window opens.
                    new FetchDataDetailsSession().Get();
                    var window = new MainWindow();
                    window.Show();
                }
                else
                {
                    var window = new Views.frmLogin();
                    // ShowDialog blocks OnStartup until the login window closes.
                    window.ShowDialog();
                }
            }
            else
            {
                var window = new Views.frmLogin();
                window.ShowDialog();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            SQLiteHelper.DisConnect();
            base.OnExit(e);
            var currentApp = Current;
            currentApp.Shutdown();
        }
    }
}
