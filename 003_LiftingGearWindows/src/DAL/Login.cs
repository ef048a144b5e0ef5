/*
 * Stores the signed-in user as a row of the local Login table and checks credentials against the
 * authentication API. ValidateUser returns the server's user and AddLoginSession writes one row.
 * GetLoginSession reads back only the first row, while IsAvailableLoginSession and ClearSession
 * test for and remove rows. Because reads take only the first row, clearing before adding makes
 * the session read back the one just written.
 */
using DORVERIX.Entities;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class Login
    {
        /// <summary>
        /// Login Session Management
        /// </summary>  
        public int AddLoginSession(SystemUser systemUser)
        {
            try
            {
                var lstParameters = new List<SQLiteParameter>();
                lstParameters.Add(new SQLiteParameter("@UserName", systemUser.UserName));
                lstParameters.Add(new SQLiteParameter("@Password", systemUser.Password));
                lstParameters.Add(new SQLiteParameter("@Id", systemUser.Id));
                lstParameters.Add(new SQLiteParameter("@Email", systemUser.Email));

                // Only the first role is stored; with no roles the column is written as NULL.
                if (systemUser != null && systemUser.UserRoles != null && systemUser.UserRoles.Count > 0)
                {
                    lstParameters.Add(new SQLiteParameter("@UserRole", systemUser.UserRoles[0].Role));
                }
                else
                {
                    lstParameters.Add(new SQLiteParameter("@UserRole", DBNull.Value));
                }
                
                lstParameters.Add(new SQLiteParameter("@InspectorId", systemUser.InspectorId));
                // Returns whatever ExecuteQuery reports, or -1 when building the parameters or
                // running the insert throws.
                return Zentanor.RennoVo.SQLiteManager.SQLiteHelper.ExecuteQuery(@"INSERT INTO " + "Login" + @"
                                                                ([UserName],[Password],[Id],[Email],[InspectorId],[UserRole])
                                                    VALUES(@UserName, @Password, @Id, @Email,@InspectorId,@UserRole)"
                                                    , true, true, lstParameters);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public DORVERIX.Entities.SystemUser GetLoginSession()
        {
            try
            {
                DORVERIX.Entities.SystemUser session = null;
                // Returns null both when the table is empty and when the read throws, so callers
                // cannot tell the two apart.
                List<DORVERIX.Entities.SystemUser> logins = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<DORVERIX.Entities.SystemUser>("Login");
                if (logins.Count > 0)
                {
                    session = logins[0];
                }

                return session;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool IsAvailableLoginSession()
        {
            try
            {
                // True when the Login table holds any row; an error reads as no session.
                return Zentanor.RennoVo.SQLiteManager.SQLite.Exists("Login");
            }
            catch (Exception)
            {
                return false;
            }
        }

        public int ClearSession()
        {
            return Zentanor.RennoVo.SQLiteManager.SQLite.ClearTable("Login");
        }



        #region Login - API 

        /// <summary>
        /// Posts loginData as JSON and returns the server's user. On a null response or an
        /// exception it returns a fresh, empty SystemUser, never null, so callers must inspect its
        /// fields to detect a failed login.
        /// </summary>
        public DORVERIX.Entities.SystemUser ValidateUser(DORVERIX.Entities.LoginModel loginData)
        {
            DORVERIX.Entities.SystemUser user = new DORVERIX.Entities.SystemUser();
            try
            {

                var param = new Dictionary<string, object>();
                param.Add("LoginId", loginData.LoginId);
                param.Add("Password", loginData.Password);
                var d = Classes.ApiHelper.Execute<DORVERIX.Entities.SystemUser>("api/authentication/validateUser", RestSharp.Method.POST, Newtonsoft.Json.JsonConvert.SerializeObject(loginData), null);
                if (d != null)
                {
                    user = d;
                }
            }
            catch (Exception)
            {
                return user;
            }
            return user;
        }

        #endregion
        
    }
}
