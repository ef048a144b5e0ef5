using System;
using System.Windows.Input;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// DataContext of frmLogin: checks the login id and password with the server and, when they
    /// are accepted, fills the login parameters and raises OnLogin. MainViewModel stores the
    /// session.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        public event EventHandler OnLogin;

        private LoginModel _loginData = new LoginModel();
        public LoginModel LoginData
        {
            get { return _loginData; }
            set { SetProperty(ref _loginData, value); }
        }

        public ICommand LoginCommand { get; }

        public LoginViewModel()
        {
            LoginCommand = new RelayCommand(ExecuteLoginCommand);
        }

        private void ExecuteLoginCommand(object obj)
        {
            if (string.IsNullOrWhiteSpace(LoginData.LoginId) || string.IsNullOrEmpty(LoginData.Password))
            {
                ShowMessage("Please enter the login id and the password.");
                return;
            }

            var user = Authenticate(LoginData);
            if (user == null)
            {
                ShowMessage("Invalid login id or password.");
                return;
            }
            OnLogin?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Validates the login with the server. An accepted user fills GetLoginParameter as App
        /// does for a restored session; a refused one (no user id) gives null.
        /// </summary>
        public static SystemUser Authenticate(LoginModel loginData)
        {
            var user = new Login().ValidateUser(loginData);
            if (user == null || string.IsNullOrEmpty(user.Id))
                return null;

            if (string.IsNullOrEmpty(user.UserRole) && user.UserRoles != null && user.UserRoles.Count > 0)
                user.UserRole = user.UserRoles[0].Role;
            GetLoginParameter.UserId = user.Id;
            GetLoginParameter.SystemUser = user;
            GetLoginParameter.UserRole = user.UserRole;
            return user;
        }

        private void ShowMessage(string message)
        {
            new frmMessageBox
            {
                Message = message,
                BoxTitle = "Inspection Management System",
                SubmitText = "OK",
                CancelText = ""
            }.ShowDialog();
        }
    }
}
