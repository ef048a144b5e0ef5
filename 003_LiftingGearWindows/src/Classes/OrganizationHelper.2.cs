/*
 * Reads single values from the local SQLite OrganizationSetting table: the logo as bytes, the logo
 * path or URL, and the report footer. Each method opens its own connection from
 * Connections.GetSqliteConnection and runs a scalar query. LIMIT 1 with no ORDER BY takes
 * whichever row SQLite returns first. Each returns null when the table has no rows or the column
 * is NULL.
 */
using System;
using System.Data.SQLite;

namespace LiftingGear_Windows.Classes
{
    public static class OrganizationHelper
    {
        public static byte[] GetOrganizationLogoBytes()
        {
            byte[] logoBytes = null;
            string query = "SELECT OrgLogoImageBinary FROM OrganizationSetting LIMIT 1";
            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            using (var cmd = new SQLiteCommand(query, conn))
            {
                conn.Open();
                var result = cmd.ExecuteScalar();
                if (result != null && result != DBNull.Value)
                {
                    // A value that is not stored as a blob fails the cast and gives null rather
                    // than an exception.
                    try { logoBytes = (byte[])result; }
                    catch { logoBytes = null; }
                }
            }
            return logoBytes;
        }

        public static string GetOrganizationLogoUrl()
        {
            string logoUrl = null;
            string query = "SELECT OrganiztionLogo1URL FROM OrganizationSetting LIMIT 1";
            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            using (var cmd = new SQLiteCommand(query, conn))
            {
                conn.Open();
                var result = cmd.ExecuteScalar();
                if (result != null && result != DBNull.Value)
                {
                    // Backslashes become forward slashes, so a\b is returned as a/b.
                    logoUrl = result.ToString().Replace(@"\", "/");
                }
            }
            return logoUrl;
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
                    footer = result.ToString();
                }
            }
            return footer;
        }
    }
}
