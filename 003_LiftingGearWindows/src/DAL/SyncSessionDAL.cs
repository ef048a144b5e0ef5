/*
 * Records the progress of a sync run as a row in the local SQLite table SyncSession. StartSession
 * inserts an InProgress row and returns its id. Later calls pass that id to UpdateStage,
 * CompleteStep, CompleteSession or FailSession, and each of these updates only that row. Every
 * public method calls EnsureTable first. It creates the table, adds any listed column that an
 * older table lacks, and replaces NULL counters with 0. The update methods return 0 without
 * touching the database when the id is zero or negative; otherwise they return whatever
 * SQLiteHelper.ExecuteQuery returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using LiftingGear_Windows.Classes;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Holds no state of its own. The session id returned by StartSession is the only thing linking
    /// one call to the next.
    /// </summary>
    internal class SyncSessionDAL
    {
        public void EnsureTable()
        {
            string query = @"
                CREATE TABLE IF NOT EXISTS SyncSession
                (
                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                    Status TEXT NOT NULL,
                    CurrentStage TEXT NULL,
                    CurrentStepIndex INTEGER NOT NULL DEFAULT 0,
                    LastCompletedStepIndex INTEGER NOT NULL DEFAULT 0,
                    TotalRecords INTEGER NOT NULL DEFAULT 0,
                    ProcessedRecords INTEGER NOT NULL DEFAULT 0,
                    StartedOn TEXT NOT NULL,
                    UpdatedOn TEXT NOT NULL,
                    CompletedOn TEXT NULL,
                    ErrorMessage TEXT NULL
                );";
            SQLiteHelper.ExecuteQuery(query);

            // CREATE TABLE IF NOT EXISTS leaves an existing table's columns as they are, so each
            // column an older table may lack is checked and added separately here.
            EnsureColumnExists("CurrentStage", "TEXT NULL");
            EnsureColumnExists("CurrentStepIndex", "INTEGER NOT NULL DEFAULT 0");
            EnsureColumnExists("LastCompletedStepIndex", "INTEGER NOT NULL DEFAULT 0");
            EnsureColumnExists("TotalRecords", "INTEGER NOT NULL DEFAULT 0");
            EnsureColumnExists("ProcessedRecords", "INTEGER NOT NULL DEFAULT 0");
            EnsureColumnExists("CompletedOn", "TEXT NULL");
            EnsureColumnExists("ErrorMessage", "TEXT NULL");

            // Turns any NULL counter into 0 so that readers of these four columns always get a
            // number. The WHERE clause limits the write to rows that actually hold a NULL.
            SQLiteHelper.ExecuteQuery(@"
                UPDATE SyncSession
                SET
                    CurrentStepIndex = IFNULL(CurrentStepIndex, 0),
                    LastCompletedStepIndex = IFNULL(LastCompletedStepIndex, 0),
                    TotalRecords = IFNULL(TotalRecords, 0),
                    ProcessedRecords = IFNULL(ProcessedRecords, 0)
                WHERE CurrentStepIndex IS NULL
                    OR LastCompletedStepIndex IS NULL
                    OR TotalRecords IS NULL
                    OR ProcessedRecords IS NULL;");
        }

        /// <summary>
        /// A blank or null stage is stored as "Starting sync". All four counters start at 0, and
        /// StartedOn and UpdatedOn share one timestamp. The result is what ExecuteQuery returns
        /// with returnLastInsertId, which is used as the session id for every later call.
        /// </summary>
        public int StartSession(string currentStage)
        {
            EnsureTable();

            // Local time as text in a fixed-width year-first format, so string order matches time
            // order; no time zone is stored.
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Status", "InProgress"),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? "Starting sync" : currentStage),
                new SQLiteParameter("@StartedOn", now),
                new SQLiteParameter("@UpdatedOn", now)
            };

            string query = @"
                INSERT INTO SyncSession
                (
                    Status,
                    CurrentStage,
                    CurrentStepIndex,
                    LastCompletedStepIndex,
                    TotalRecords,
                    ProcessedRecords,
                    StartedOn,
                    UpdatedOn
                )
                VALUES
                (
                    @Status,
                    @CurrentStage,
                    0,
                    0,
                    0,
                    0,
                    @StartedOn,
                    @UpdatedOn
                );";

            return SQLiteHelper.ExecuteQuery(query, returnLastInsertId: true, parameters: parameters);
        }

        /// <summary>
        /// Sets Status back to InProgress on every call and writes CurrentStepIndex, leaving
        /// LastCompletedStepIndex alone. The counters default to 0, so a call that omits them
        /// resets the stored totals to 0. A null errorMessage writes NULL and clears any earlier
        /// error. A blank stage is stored as an empty string.
        /// </summary>
        public int UpdateStage(int sessionId, string currentStage, int currentStepIndex, int totalRecords = 0, int processedRecords = 0, string errorMessage = null)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@Status", "InProgress"),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? string.Empty : currentStage),
                new SQLiteParameter("@CurrentStepIndex", currentStepIndex),
                new SQLiteParameter("@TotalRecords", totalRecords),
                new SQLiteParameter("@ProcessedRecords", processedRecords),
                new SQLiteParameter("@UpdatedOn", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                new SQLiteParameter("@ErrorMessage", (object)errorMessage ?? DBNull.Value)
            };

            string query = @"
                UPDATE SyncSession
                SET
                    Status = @Status,
                    CurrentStage = @CurrentStage,
                    CurrentStepIndex = IFNULL(@CurrentStepIndex, 0),
                    TotalRecords = IFNULL(@TotalRecords, 0),
                    ProcessedRecords = IFNULL(@ProcessedRecords, 0),
                    UpdatedOn = @UpdatedOn,
                    ErrorMessage = @ErrorMessage
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(query, parameters: parameters);
        }

        /// <summary>
        /// Moves LastCompletedStepIndex to completedStepIndex and clears ErrorMessage. Status and
        /// CurrentStepIndex are left as they were. As in UpdateStage, omitted counters overwrite
        /// the stored ones with 0.
        /// </summary>
        public int CompleteStep(int sessionId, string currentStage, int completedStepIndex, int totalRecords = 0, int processedRecords = 0)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? string.Empty : currentStage),
                new SQLiteParameter("@CompletedStepIndex", completedStepIndex),
                new SQLiteParameter("@TotalRecords", totalRecords),
                new SQLiteParameter("@ProcessedRecords", processedRecords),
                new SQLiteParameter("@UpdatedOn", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
            };

            string query = @"
                UPDATE SyncSession
                SET
                    CurrentStage = @CurrentStage,
                    LastCompletedStepIndex = @CompletedStepIndex,
                    TotalRecords = IFNULL(@TotalRecords, 0),
                    ProcessedRecords = IFNULL(@ProcessedRecords, 0),
                    UpdatedOn = @UpdatedOn,
                    ErrorMessage = NULL
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(query, parameters: parameters);
        }

        /// <summary>
        /// Marks the row Completed, sets both step indexes to 999, and stamps UpdatedOn and
        /// CompletedOn with the same time. It also clears the error. TotalRecords and
        /// ProcessedRecords keep their last written values, and a blank message is stored as "Sync
        /// completed".
        /// </summary>
        public int CompleteSession(int sessionId, string message)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@Status", "Completed"),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(message) ? "Sync completed" : message),
                new SQLiteParameter("@CurrentStepIndex", 999),
                new SQLiteParameter("@LastCompletedStepIndex", 999),
                new SQLiteParameter("@UpdatedOn", now),
                new SQLiteParameter("@CompletedOn", now)
            };

            string query = @"
                UPDATE SyncSession
                SET
                    Status = @Status,
                    CurrentStage = @CurrentStage,
                    CurrentStepIndex = @CurrentStepIndex,
                    LastCompletedStepIndex = @LastCompletedStepIndex,
                    UpdatedOn = @UpdatedOn,
                    CompletedOn = @CompletedOn,
                    ErrorMessage = NULL
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(query, parameters: parameters);
        }

        /// <summary>
        /// Marks the row Failed and also fills CompletedOn, so a failed session has an end time
        /// too. The step indexes and counters are kept, which shows where the run stopped. A blank
        /// stage becomes "Sync failed" and a blank error becomes "Sync failed.".
        /// </summary>
        public int FailSession(int sessionId, string currentStage, string errorMessage)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@Status", "Failed"),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? "Sync failed" : currentStage),
                new SQLiteParameter("@UpdatedOn", now),
                new SQLiteParameter("@CompletedOn", now),
                new SQLiteParameter("@ErrorMessage", string.IsNullOrWhiteSpace(errorMessage) ? "Sync failed." : errorMessage)
            };

            string query = @"
                UPDATE SyncSession
                SET
                    Status = @Status,
                    CurrentStage = @CurrentStage,
                    UpdatedOn = @UpdatedOn,
                    CompletedOn = @CompletedOn,
                    ErrorMessage = @ErrorMessage
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(query, parameters: parameters);
        }

        private void EnsureColumnExists(string columnName, string columnDefinition)
        {
            try
            {
                DataTable schema = SQLiteHelper.ExecuteTable("PRAGMA table_info(SyncSession);");
                bool exists = false;
                foreach (DataRow row in schema.Rows)
                {
                    if (string.Equals(Convert.ToString(row["name"]), columnName, StringComparison.OrdinalIgnoreCase))
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    SQLiteHelper.ExecuteQuery($"ALTER TABLE SyncSession ADD COLUMN {columnName} {columnDefinition};");
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "SyncSessionDAL.EnsureColumnExists", false);
            }
        }
    }
}
