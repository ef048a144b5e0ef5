/*
 * Reads single values from the OrganizationSetting table in the local SQLite database, opening and
 * disposing a new connection on each call. Each query takes one row with LIMIT 1 and no ORDER BY.
 * When several rows exist, the row returned is whichever SQLite yields first. A missing row or a
 * NULL column gives null.
 */
using LiftingGear_Windows.DataModel;
using System;
using System.Data.SQLite;

namespace LiftingGear_Windows.Classes
{
    public static class OrganizationHelper
    {
        public static byte[] GetOrganizationLogoBytes()
        {
            byte[] orgLogoBytes = null;

            string query = "SELECT OrgLogoImageBinary FROM OrganizationSetting LIMIT 1";

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            using (var cmd = new SQLiteCommand(query, conn))
            {
                conn.Open();
                var result = cmd.ExecuteScalar();

                if (result != null && result != DBNull.Value)
                {
                    try
                    {
                        // If the column holds something other than a blob, such as text, the cast
                        // throws and the method returns null instead.
                        orgLogoBytes = (byte[])result;
                    }
                    catch
                    {
                        orgLogoBytes = null;
                    }
                }
            }

            return orgLogoBytes;
        }
        public static string GetOrganizationLogoUrl()
        {
            string orgLogoUrl = null;

            string query = "SELECT OrganiztionLogo1URL FROM OrganizationSetting LIMIT 1";

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            using (var cmd = new SQLiteCommand(query, conn))
            {
                conn.Open();
                var result = cmd.ExecuteScalar();

                if (result != null && result != DBNull.Value)
                {
                    // Backslashes become forward slashes, so "logos\org.png" is returned as
                    // "logos/org.png".
                    orgLogoUrl = result.ToString().Replace("\\", "/");
                }
            }

            return orgLogoUrl;
        }

        public static string GetOrganizationFooter()
        {
            string footer = null;

            string query = "SELECT ReportFooter FROM OrganizationSetting LIMIT 1";

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            using (var cmd = new SQLiteCommand(query, conn))
            {
                conn.Open();
                var result = cmd.ExecuteScalar();

                if (result != null && result != DBNull.Value)
                {
                    // The footer text is returned as stored, with no trimming or conversion.
                    footer = result.ToString();
                }
            }

            return footer;
        }
    }
}
