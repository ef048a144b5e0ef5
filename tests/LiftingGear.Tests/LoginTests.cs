/*
 * Checks the start-up path against a running ServerStandIn. The constructor saves the server URL
 * into the app settings, reads it back into Globals.BASE_URL and clears any stored session, so
 * every test starts logged out against that server. The tests then authenticate through
 * LoginViewModel, store and restore a session through Login, and check that a refused password
 * leaves both GetLoginParameter.UserId and the stored session empty.
 */
using System.Collections.Generic;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using Xunit;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// The start path against the server stand-in: the server address as frmServerSetting saves
    /// it and App reads it back, then the login.
    /// </summary>
    [Collection("server")]
    public class LoginTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test.
        /// Clearing the session here is what lets the later tests assert that no session is stored
        /// yet.
        /// </summary>
        public LoginTests(ServerStandIn server)
        {
            SQLiteHelper.Connect();
            Assert.True(CommonMethods.SaveAppSettings("", "", server.Url));
            Globals.BASE_URL = CommonMethods.GetAppSettings().ServerUrl;
            new Login().ClearSession();
        }

        [Fact]
        public void SavedServerAddressIsReadBackAtStart()
        {
            Assert.StartsWith("http://127.0.0.1:", CommonMethods.GetAppSettings().ServerUrl);
        }

        [Fact]
        public void AcceptedLoginStoresASessionThatTheNextStartRestores()
        {
            var user = LoginViewModel.Authenticate(new LoginModel { LoginId = "inspector", Password = "Inspect#2024" });

            Assert.NotNull(user);
            Assert.Equal(user.Id, GetLoginParameter.UserId);
            // MainViewModel stores the session of a fresh login; App restores it at the next start.
            var login = new Login();
            // The constructor cleared the session, so a successful Authenticate on its own is
            // expected to store none; the test stores it in the next step.
            Assert.False(login.IsAvailableLoginSession());
            login.AddLoginSession(GetLoginParameter.SystemUser);

            var restored = login.GetLoginSession();
            Assert.Equal(user.Id, restored.Id);
            Assert.Equal("inspector", restored.UserName);
            Assert.Equal("Inspector", restored.UserRole);
        }

        [Fact]
        public void AUserWithoutRolesGetsASessionStoredToo()
        {
            var login = new Login();
            login.AddLoginSession(new SystemUser { Id = "u-2", UserName = "viewer", Password = "View#2024", InspectorId = 2, UserRoles = new List<SystemUser.SystemUserRole>() });

            Assert.Equal("viewer", login.GetLoginSession().UserName);
        }

        [Fact]
        public void WrongPasswordIsRefusedAndStoresNoSession()
        {
            // UserId is static and an earlier test's login may have set it. Resetting it first
            // lets the null check below show that the refused login left it unset.
            GetLoginParameter.UserId = null;

            var user = LoginViewModel.Authenticate(new LoginModel { LoginId = "inspector", Password = "wrong" });

            Assert.Null(user);
            Assert.Null(GetLoginParameter.UserId);
            Assert.Null(new Login().GetLoginSession());
        }
    }
}
