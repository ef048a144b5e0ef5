/*
 * Creates database connections from the application config. GetConnection returns an opened SQL
 * Server connection built from the "DOS" string. GetSqliteConnection returns an unopened SQLite
 * connection built from the "DBSqlite" string.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.SQLite;

namespace LiftingGear_Windows.Classes
{
    public class Connections
    {
        public static SqlConnection GetConnection()
        {
            try
            {
                // The connection is opened before it is returned, so the caller owns an open
                // connection and must close it.
                var cnn = new SqlConnection(ConfigurationManager.ConnectionStrings["DOS"].ConnectionString);
                cnn.Open();
                return cnn;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception carrying only the message, without
                // the original type or inner exception.
                throw new Exception(ex.Message);
            }
        }

        public static SQLiteConnection GetSqliteConnection()
        {
                try {
                    var getConstr = ConfigurationManager.ConnectionStrings["DBSqlite"].ConnectionString;
                    // The configured string must hold a {0} placeholder, filled with the DORVERIX
                    // folder under the user's Documents. The connection is returned unopened.
                    getConstr = string.Format(getConstr, System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\DORVERIX");
                    SQLiteConnection sqlite_conn = new SQLiteConnection(getConstr);
                    return sqlite_conn;
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }

        }
    }
}
