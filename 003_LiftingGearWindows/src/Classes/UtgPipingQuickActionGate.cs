/*
 * Answers a show-or-hide question from three sources in order. It checks the in-memory current
 * organization, then the local SQLite OrganizationSetting table, then, in the background, a server
 * fetch of organization settings. IsVisibleNow checks the first two synchronously.
 * EnsureKnownInBackground starts at most one fetch at a time; on a match it fills the missing
 * fields of the current organization on the UI thread, then calls onReady so the caller can check
 * again. A current organization with other non-blank names decides against showing, without
 * consulting the database or the server.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Decides whether the quick action is shown. It shows only when Organization, OrganizationName
    /// or SkyClient passes IsCalvevikText.
    /// </summary>
    internal static class UtgPipingQuickActionGate
    {
        /// <summary>
        /// 0 when no lookup is running or the last one threw, 1 once a lookup has started. It stays
        /// 1 after a lookup that finishes without throwing, so later calls don't fetch again.
        /// </summary>
        private static int _lookupStarted;

        public static bool IsVisibleNow()
        {
            if (Matches(Globals.CurrentOrganization)) return true;
            // A known organization that doesn't match ends the check without reading the database.
            if (HasOtherOrganization(Globals.CurrentOrganization)) return false;

            return LocalDatabaseMatches();
        }

        public static void EnsureKnownInBackground(Action onReady)
        {
            if (IsVisibleNow()) return;
            if (HasOtherOrganization(Globals.CurrentOrganization)) return;
            // Only the caller that flips the flag from 0 to 1 starts the lookup; concurrent and
            // later callers return here.
            if (Interlocked.CompareExchange(ref _lookupStarted, 1, 0) != 0) return;

            Task.Run(() =>
            {
                try
                {
                    var response = new OrganizationSetting().Fetch();
                    var organization = response?.OrganizationSettings != null && response.OrganizationSettings.Count > 0
                        ? response.OrganizationSettings[0]
                        : null;
                    // A response with no settings, or whose first entry doesn't match, ends
                    // quietly and leaves the flag at 1.
                    if (!Matches(organization)) return;

                    var dispatcher = Application.Current?.Dispatcher;
                    if (dispatcher == null) return;
                    // Invoke runs on the UI thread, so Globals.CurrentOrganization is updated
                    // there before onReady runs.
                    dispatcher.Invoke(() =>
                    {
                        RememberIfUnknown(organization);
                        onReady?.Invoke();
                    });
                }
                catch
                {
                    // Resetting the flag after an exception lets a later call try the fetch again.
                    Interlocked.Exchange(ref _lookupStarted, 0);
                }
            });
        }

        private static bool LocalDatabaseMatches()
        {
            return ColumnMatches("Organization")
                || ColumnMatches("OrganizationName")
                || ColumnMatches("SkyClient");
        }

        /// <summary>
        /// Returns true if any non-null value in the named column passes IsCalvevikText; any
        /// exception from the query counts as no match.
        /// </summary>
        private static bool ColumnMatches(string columnName)
        {
            try
            {
                var table = SQLiteHelper.ExecuteTable($"SELECT [{columnName}] FROM OrganizationSetting", false, null, null);
                if (table == null) return false;

                foreach (DataRow row in table.Rows)
                {
                    if (row[0] == DBNull.Value) continue;
                    if (IsCalvevikText(Convert.ToString(row[0]))) return true;
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Adopts the fetched organization when none is set. Otherwise it fills only the blank
        /// fields of the current one, and only when the current one neither matches nor names
        /// another organization, which means all three of its fields are blank.
        /// </summary>
        private static void RememberIfUnknown(OrganizationSettingModel organization)
        {
            if (organization == null) return;

            var current = Globals.CurrentOrganization;
            if (current == null)
            {
                Globals.CurrentOrganization = organization;
                return;
            }

            if (Matches(current) || HasOtherOrganization(current)) return;

            if (string.IsNullOrWhiteSpace(current.Organization)) current.Organization = organization.Organization;
            if (string.IsNullOrWhiteSpace(current.OrganizationName)) current.OrganizationName = organization.OrganizationName;
            if (string.IsNullOrWhiteSpace(current.SkyClient)) current.SkyClient = organization.SkyClient;
        }

        private static bool Matches(OrganizationSettingModel organization)
        {
            if (organization == null) return false;

            return IsCalvevikText(organization.Organization)
                || IsCalvevikText(organization.OrganizationName)
                || IsCalvevikText(organization.SkyClient);
        }

        /// <summary>
        /// True when at least one of the three fields is non-blank and none of them contains the
        /// text; null gives false.
        /// </summary>
        private static bool HasOtherOrganization(OrganizationSettingModel organization)
        {
            if (organization == null) return false;
            if (Matches(organization)) return false;

            return !string.IsNullOrWhiteSpace(organization.Organization)
                || !string.IsNullOrWhiteSpace(organization.OrganizationName)
                || !string.IsNullOrWhiteSpace(organization.SkyClient);
        }

        /// <summary>
        /// Case-insensitive substring test; null or whitespace never matches.
        /// </summary>
        private static bool IsCalvevikText(string value)
        {
            return !string.IsNullOrWhiteSpace(value)
                && value.IndexOf("calvevik", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
