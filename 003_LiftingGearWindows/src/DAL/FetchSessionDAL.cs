/*
 * Keeps one row per data-fetch run in a SQLite table named FetchSession and moves it through its
 * states. A run is inserted as InProgress. While it runs, its stage text, page counters, step
 * indexes and resume flag are rewritten, and it ends as Completed, Failed or Cancelled. Every
 * public method first calls EnsureTable, which creates the table, adds any of nine columns it
 * lacks and replaces NULL counters with 0, so callers need no separate setup call. All SQL goes
 * through static SQLiteHelper methods, and reads come back as FetchSession objects built by
 * MapFirst from the first returned row.
 */
using LiftingGear_Windows.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Holds no fields, so each call stands alone and instances carry nothing between calls; all
    /// state lives in the FetchSession table.
    /// </summary>
    internal class FetchSessionDAL
    {
        /// <summary>
        /// Runs at the start of almost every public call, so it must stay repeatable. CREATE TABLE
        /// IF NOT EXISTS does nothing when the table is there, each EnsureColumnExists checks
        /// before altering, and the backfill UPDATE only touches rows that hold a NULL.
        /// </summary>
        public void EnsureTable()
        {
            string query = @"
                CREATE TABLE IF NOT EXISTS FetchSession
                (
                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                    ClientId INTEGER NOT NULL,
                    RigId INTEGER NOT NULL,
                    JobNo INTEGER NOT NULL,
                    Status TEXT NOT NULL,
                    CurrentStage TEXT NULL,
                    CurrentPage INTEGER NOT NULL DEFAULT 0,
                    TotalPages INTEGER NOT NULL DEFAULT 0,
                    LastSuccessfulPage INTEGER NOT NULL DEFAULT 0,
                    StartedOn TEXT NOT NULL,
                    UpdatedOn TEXT NOT NULL,
                    CompletedOn TEXT NULL,
                    ErrorMessage TEXT NULL,
                    IsResumeSupported INTEGER NOT NULL DEFAULT 0,
                    CurrentStepIndex INTEGER NOT NULL DEFAULT 0,
                    LastCompletedStepIndex INTEGER NOT NULL DEFAULT 0
                );";

            SQLiteHelper.ExecuteQuery(query);

            // Columns are checked one by one because CREATE TABLE IF NOT EXISTS leaves an existing
            // table's layout alone, so a table created with fewer columns gains each missing one
            // here. SQLite refuses to add a NOT NULL column without a non-null default, which is
            // why every NOT NULL definition in this list carries DEFAULT 0.
            EnsureColumnExists("CurrentStage", "TEXT NULL");
            EnsureColumnExists("CurrentPage", "INTEGER NOT NULL DEFAULT 0");
            EnsureColumnExists("TotalPages", "INTEGER NOT NULL DEFAULT 0");
            EnsureColumnExists("LastSuccessfulPage", "INTEGER NOT NULL DEFAULT 0");
            EnsureColumnExists("CompletedOn", "TEXT NULL");
            EnsureColumnExists("ErrorMessage", "TEXT NULL");
            EnsureColumnExists("IsResumeSupported", "INTEGER NOT NULL DEFAULT 0");
            EnsureColumnExists("CurrentStepIndex", "INTEGER NOT NULL DEFAULT 0");
            EnsureColumnExists("LastCompletedStepIndex", "INTEGER NOT NULL DEFAULT 0");

            // Turns any NULL in the six counter and flag columns into 0. IFNULL returns a non-null
            // value unchanged, so a row with only TotalPages NULL gets TotalPages 0 and keeps its
            // other values.
            SQLiteHelper.ExecuteQuery(@"
                UPDATE FetchSession
                SET
                    CurrentPage = IFNULL(CurrentPage, 0),
                    TotalPages = IFNULL(TotalPages, 0),
                    LastSuccessfulPage = IFNULL(LastSuccessfulPage, 0),
                    IsResumeSupported = IFNULL(IsResumeSupported, 0),
                    CurrentStepIndex = IFNULL(CurrentStepIndex, 0),
                    LastCompletedStepIndex = IFNULL(LastCompletedStepIndex, 0)
                WHERE CurrentPage IS NULL
                    OR TotalPages IS NULL
                    OR LastSuccessfulPage IS NULL
                    OR IsResumeSupported IS NULL
                    OR CurrentStepIndex IS NULL
                    OR LastCompletedStepIndex IS NULL;");
        }

        /// <summary>
        /// Inserts a new InProgress row with all page counters, both step indexes and the resume
        /// flag at 0; a blank or null stage is stored as the text Starting fetch. It returns the
        /// int that SQLiteHelper.ExecuteQuery yields with its second argument true, whereas every
        /// update in this class passes false.
        /// </summary>
        public int StartSession(int clientId, int rigId, int jobNo, string currentStage)
        {
            EnsureTable();

            // Timestamps are local time in a fixed-width, year-first, 24-hour format, so comparing
            // them as text orders them by time.
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@ClientId", clientId),
                new SQLiteParameter("@RigId", rigId),
                new SQLiteParameter("@JobNo", jobNo),
                new SQLiteParameter("@Status", "InProgress"),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? "Starting fetch" : currentStage),
                new SQLiteParameter("@StartedOn", now),
                new SQLiteParameter("@UpdatedOn", now)
            };

            string query = @"
                INSERT INTO FetchSession
                (
                    ClientId,
                    RigId,
                    JobNo,
                    Status,
                    CurrentStage,
                    CurrentPage,
                    TotalPages,
                    LastSuccessfulPage,
                    StartedOn,
                    UpdatedOn,
                    IsResumeSupported,
                    CurrentStepIndex,
                    LastCompletedStepIndex
                )
                VALUES
                (
                    @ClientId,
                    @RigId,
                    @JobNo,
                    @Status,
                    @CurrentStage,
                    0,
                    0,
                    0,
                    @StartedOn,
                    @UpdatedOn,
                    0,
                    0,
                    0
                );";

            return SQLiteHelper.ExecuteQuery(query, true, false, parameters);
        }

        /// <summary>
        /// Reopens an existing row for a resumed run. Status goes back to InProgress, CompletedOn
        /// and ErrorMessage are cleared, the three page counters are overwritten with the given
        /// values and IsResumeSupported is set to 1. Step indexes keep their stored values. A
        /// sessionId of 0 or below returns 0 without touching the database.
        /// </summary>
        public int ResumeSession(int sessionId, string currentStage, int currentPage, int totalPages, int lastSuccessfulPage)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@Status", "InProgress"),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? "Resuming fetch" : currentStage),
                new SQLiteParameter("@CurrentPage", currentPage),
                new SQLiteParameter("@TotalPages", totalPages),
                new SQLiteParameter("@LastSuccessfulPage", lastSuccessfulPage),
                new SQLiteParameter("@UpdatedOn", now)
            };

            string query = @"
                UPDATE FetchSession
                SET
                    Status = @Status,
                    CurrentStage = @CurrentStage,
                    CurrentPage = IFNULL(@CurrentPage, 0),
                    TotalPages = IFNULL(@TotalPages, 0),
                    LastSuccessfulPage = IFNULL(@LastSuccessfulPage, 0),
                    UpdatedOn = @UpdatedOn,
                    CompletedOn = NULL,
                    ErrorMessage = NULL,
                    IsResumeSupported = 1
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(query, false, false, parameters);
        }

        /// <summary>
        /// Reopens a row the way ResumeSession does, but keeps its stored page counters and step
        /// indexes, only replacing NULLs with 0. It sets IsResumeSupported to 0 instead of 1, and a
        /// blank stage becomes the text Continuing fetch without clearing local data.
        /// </summary>
        public int ContinueSessionWithoutClearing(int sessionId, string currentStage)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@Status", "InProgress"),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? "Continuing fetch without clearing local data" : currentStage),
                new SQLiteParameter("@UpdatedOn", now)
            };

            string query = @"
                UPDATE FetchSession
                SET
                    Status = @Status,
                    CurrentStage = @CurrentStage,
                    CurrentPage = IFNULL(CurrentPage, 0),
                    TotalPages = IFNULL(TotalPages, 0),
                    LastSuccessfulPage = IFNULL(LastSuccessfulPage, 0),
                    UpdatedOn = @UpdatedOn,
                    CompletedOn = NULL,
                    ErrorMessage = NULL,
                    IsResumeSupported = 0,
                    CurrentStepIndex = IFNULL(CurrentStepIndex, 0),
                    LastCompletedStepIndex = IFNULL(LastCompletedStepIndex, 0)
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(query, false, false, parameters);
        }

        /// <summary>
        /// Progress write used during a run and by FailSession and CancelSession. It forces Status
        /// to InProgress, replaces the three page counters and stores errorMessage, or NULL when
        /// that is null. A blank stage is stored as an empty string rather than a default label.
        /// CompletedOn, the resume flag and the step indexes are left untouched.
        /// </summary>
        public int UpdateStage(int sessionId, string currentStage, int currentPage = 0, int totalPages = 0, int lastSuccessfulPage = 0, string errorMessage = null)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@Status", "InProgress"),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? string.Empty : currentStage),
                new SQLiteParameter("@CurrentPage", currentPage),
                new SQLiteParameter("@TotalPages", totalPages),
                new SQLiteParameter("@LastSuccessfulPage", lastSuccessfulPage),
                new SQLiteParameter("@UpdatedOn", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                new SQLiteParameter("@ErrorMessage", errorMessage ?? (object)DBNull.Value)
            };

            string query = @"
                UPDATE FetchSession
                SET
                    Status = @Status,
                    CurrentStage = @CurrentStage,
                    CurrentPage = IFNULL(@CurrentPage, 0),
                    TotalPages = IFNULL(@TotalPages, 0),
                    LastSuccessfulPage = IFNULL(@LastSuccessfulPage, 0),
                    UpdatedOn = @UpdatedOn,
                    ErrorMessage = @ErrorMessage
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(query, false, false, parameters);
        }

        /// <summary>
        /// Changes only IsResumeSupported, stored as 1 or 0, together with UpdatedOn; Status and
        /// all counters stay as they are.
        /// </summary>
        public int UpdateResumeSupport(int sessionId, bool isResumeSupported)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@IsResumeSupported", isResumeSupported ? 1 : 0),
                new SQLiteParameter("@UpdatedOn", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
            };

            string query = @"
                UPDATE FetchSession
                SET
                    IsResumeSupported = @IsResumeSupported,
                    UpdatedOn = @UpdatedOn
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(query, false, false, parameters);
        }

        /// <summary>
        /// Reopens a row at a given step. CurrentStepIndex takes the step's integer value, Status
        /// becomes InProgress, and CompletedOn and ErrorMessage are cleared. Page counters, the
        /// resume flag and LastCompletedStepIndex keep their stored values. A blank stage falls
        /// back to the step's display name from FetchStepHelper.
        /// </summary>
        public int ResumeFromStep(int sessionId, FetchStep step, string currentStage)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@Status", "InProgress"),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? FetchStepHelper.GetDisplayName(step) : currentStage),
                new SQLiteParameter("@CurrentStepIndex", (int)step),
                new SQLiteParameter("@UpdatedOn", now)
            };

            string query = @"
                UPDATE FetchSession
                SET
                    Status = @Status,
                    CurrentStage = @CurrentStage,
                    CurrentStepIndex = @CurrentStepIndex,
                    CurrentPage = IFNULL(CurrentPage, 0),
                    TotalPages = IFNULL(TotalPages, 0),
                    LastSuccessfulPage = IFNULL(LastSuccessfulPage, 0),
                    UpdatedOn = @UpdatedOn,
                    CompletedOn = NULL,
                    ErrorMessage = NULL,
                    IsResumeSupported = IFNULL(IsResumeSupported, 0)
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(query, false, false, parameters);
        }

        /// <summary>
        /// Works like UpdateStage but also records the running step in CurrentStepIndex. It always
        /// clears ErrorMessage instead of taking one, and a blank stage falls back to the step's
        /// display name.
        /// </summary>
        public int UpdateStep(int sessionId, FetchStep step, string currentStage, int currentPage = 0, int totalPages = 0, int lastSuccessfulPage = 0)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@Status", "InProgress"),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? FetchStepHelper.GetDisplayName(step) : currentStage),
                new SQLiteParameter("@CurrentStepIndex", (int)step),
                new SQLiteParameter("@CurrentPage", currentPage),
                new SQLiteParameter("@TotalPages", totalPages),
                new SQLiteParameter("@LastSuccessfulPage", lastSuccessfulPage),
                new SQLiteParameter("@UpdatedOn", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
            };

            string query = @"
                UPDATE FetchSession
                SET
                    Status = @Status,
                    CurrentStage = @CurrentStage,
                    CurrentStepIndex = @CurrentStepIndex,
                    CurrentPage = IFNULL(@CurrentPage, 0),
                    TotalPages = IFNULL(@TotalPages, 0),
                    LastSuccessfulPage = IFNULL(@LastSuccessfulPage, 0),
                    UpdatedOn = @UpdatedOn,
                    ErrorMessage = NULL
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(query, false, false, parameters);
        }

        /// <summary>
        /// Records a finished step without changing Status. LastCompletedStepIndex takes the step's
        /// integer value, and the page counters and resume flag are reset to 0, so no page position
        /// from the finished step remains for a later resume. CurrentStepIndex is left as stored.
        /// With a blank stage, the stored text is the display name followed by a space and the word
        /// completed.
        /// </summary>
        public int MarkStepCompleted(int sessionId, FetchStep step, string currentStage)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@CurrentStage", string.IsNullOrWhiteSpace(currentStage) ? FetchStepHelper.GetDisplayName(step) + " completed" : currentStage),
                new SQLiteParameter("@LastCompletedStepIndex", (int)step),
                new SQLiteParameter("@UpdatedOn", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
            };

            string query = @"
                UPDATE FetchSession
                SET
                    CurrentStage = @CurrentStage,
                    LastCompletedStepIndex = @LastCompletedStepIndex,
                    UpdatedOn = @UpdatedOn,
                    CurrentPage = 0,
                    TotalPages = 0,
                    LastSuccessfulPage = 0,
                    IsResumeSupported = 0
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(query, false, false, parameters);
        }

        /// <summary>
        /// Clears the resume flag, then writes Completed through UpdateFinalStatus with no message.
        /// That sets ErrorMessage to NULL, stamps CompletedOn and writes 999 to both step indexes.
        /// Only the final-status update's result is returned.
        /// </summary>
        public int CompleteSession(int sessionId)
        {
            UpdateResumeSupport(sessionId, false);
            return UpdateFinalStatus(sessionId, "Completed");
        }

        /// <summary>
        /// Writes a failure in two steps. First UpdateStage stores the stage and error while
        /// rewriting the row's own page counters, read back through GetById. A row at page 4 of 10,
        /// with page 3 last successful, therefore keeps 4, 10 and 3 instead of being reset by
        /// UpdateStage's zero defaults. Then UpdateFinalStatus replaces the InProgress status that
        /// UpdateStage just set with Failed; reversing the order would leave the row InProgress.
        /// </summary>
        public int FailSession(int sessionId, string currentStage, string errorMessage)
        {
            if (sessionId > 0)
            {
                FetchSession existing = GetById(sessionId);

                // A missing row gives zeros here; UpdateStage then matches no row, so nothing is
                // written before the final update, which also matches nothing.
                int currentPage = existing == null ? 0 : existing.CurrentPage;
                int totalPages = existing == null ? 0 : existing.TotalPages;
                int lastSuccessfulPage = existing == null ? 0 : existing.LastSuccessfulPage;

                UpdateStage(sessionId, currentStage, currentPage, totalPages, lastSuccessfulPage, errorMessage);
            }

            return UpdateFinalStatus(sessionId, "Failed", errorMessage);
        }

        /// <summary>
        /// Follows the same two-step sequence as FailSession with the final status Cancelled.
        /// Stored counters, the resume flag and the step indexes keep their values, and CompletedOn
        /// becomes NULL because only Completed receives a completion time.
        /// </summary>
        public int CancelSession(int sessionId, string currentStage, string errorMessage)
        {
            if (sessionId > 0)
            {
                FetchSession existing = GetById(sessionId);

                int currentPage = existing == null ? 0 : existing.CurrentPage;
                int totalPages = existing == null ? 0 : existing.TotalPages;
                int lastSuccessfulPage = existing == null ? 0 : existing.LastSuccessfulPage;

                UpdateStage(sessionId, currentStage, currentPage, totalPages, lastSuccessfulPage, errorMessage);
            }

            return UpdateFinalStatus(sessionId, "Cancelled", errorMessage);
        }

        /// <summary>
        /// Returns the newest row for the client, rig and job combination unless its Status is
        /// exactly Completed, so InProgress, Failed and Cancelled rows all come back. Only the
        /// single newest row by Id is examined. If that row is Completed, the result is null even
        /// when an older row for the same combination is unfinished.
        /// </summary>
        public FetchSession GetLatestIncomplete(int clientId, int rigId, int jobNo)
        {
            EnsureTable();

            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@ClientId", clientId),
                new SQLiteParameter("@RigId", rigId),
                new SQLiteParameter("@JobNo", jobNo)
            };

            string query = @"
                SELECT *
                FROM FetchSession
                WHERE ClientId = @ClientId
                    AND RigId = @RigId
                    AND JobNo = @JobNo
                ORDER BY Id DESC
                LIMIT 1;";

            DataTable table = SQLiteHelper.ExecuteTable(query, true, parameters);
            FetchSession session = MapFirst(table);

            if (session == null || session.Status == "Completed")
                return null;

            return session;
        }

        /// <summary>
        /// Returns the newest row of any status for any client, rig and job, or null when the table
        /// is empty.
        /// </summary>
        public FetchSession GetLatest()
        {
            EnsureTable();

            string query = @"
                SELECT *
                FROM FetchSession
                ORDER BY Id DESC
                LIMIT 1;";

            DataTable table = SQLiteHelper.ExecuteTable(query, true, null, null);
            return MapFirst(table);
        }

        /// <summary>
        /// Returns null for ids of 0 or below without running a query, and also when no row has the
        /// given id.
        /// </summary>
        public FetchSession GetById(int sessionId)
        {
            if (sessionId <= 0)
                return null;

            EnsureTable();

            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId)
            };

            string query = @"
                SELECT *
                FROM FetchSession
                WHERE Id = @Id
                LIMIT 1;";

            DataTable table = SQLiteHelper.ExecuteTable(query, true, parameters);
            return MapFirst(table);
        }

        /// <summary>
        /// Ends a session with the given status text. For Completed, it sets CompletedOn to the
        /// same timestamp as UpdatedOn, writes 999 to both step indexes and clears the resume flag.
        /// For any other status, CompletedOn becomes NULL and those three columns keep their
        /// values. ErrorMessage is always replaced, so passing a null message clears a stored one.
        /// </summary>
        private int UpdateFinalStatus(int sessionId, string status, string errorMessage = null)
        {
            if (sessionId <= 0)
                return 0;

            EnsureTable();

            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@Id", sessionId),
                new SQLiteParameter("@Status", status),
                new SQLiteParameter("@UpdatedOn", now),
                new SQLiteParameter("@CompletedOn", status == "Completed" ? now : DBNull.Value),
                new SQLiteParameter("@ErrorMessage", errorMessage ?? (object)DBNull.Value)
            };

            // The CASE branches test the bound @Status, while CompletedOn was chosen by the C#
            // comparison above. Both use the exact text Completed, so the two must change
            // together.
            string query = @"
                UPDATE FetchSession
                SET
                    Status = @Status,
                    UpdatedOn = @UpdatedOn,
                    CompletedOn = @CompletedOn,
                    ErrorMessage = @ErrorMessage,
                    CurrentStepIndex = CASE WHEN @Status = 'Completed' THEN 999 ELSE CurrentStepIndex END,
                    LastCompletedStepIndex = CASE WHEN @Status = 'Completed' THEN 999 ELSE LastCompletedStepIndex END,
                    IsResumeSupported = CASE WHEN @Status = 'Completed' THEN 0 ELSE IsResumeSupported END
                WHERE Id = @Id;";

            return SQLiteHelper.ExecuteQuery(query, false, false, parameters);
        }

        /// <summary>
        /// Adds a column only when ColumnExists does not find it. The name and definition are
        /// joined into the statement text because SQLite cannot bind identifiers or type
        /// definitions as parameters; the only callers pass fixed strings from EnsureTable.
        /// </summary>
        private void EnsureColumnExists(string columnName, string columnDefinition)
        {
            if (ColumnExists(columnName))
                return;

            string query = "ALTER TABLE FetchSession ADD COLUMN " + columnName + " " + columnDefinition + ";";
            SQLiteHelper.ExecuteQuery(query);
        }

        private bool ColumnExists(string columnName)
        {
            DataTable table = SQLiteHelper.ExecuteTable("PRAGMA table_info(FetchSession);", true, null, null);

            if (table == null || table.Rows.Count == 0)
                return false;

            foreach (DataRow row in table.Rows)
            {
                // Checks that the result has a name field before reading it; without this check,
                // indexing a missing column would throw instead of returning false.
                if (row.Table.Columns.Contains("name") &&
                    string.Equals(row["name"].ToString(), columnName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a FetchSession from the first row only and returns null when there is no row. A
        /// missing column or NULL cell maps to 0 or an empty string, so an unfinished session reads
        /// back with CompletedOn as an empty string rather than null.
        /// </summary>
        private FetchSession MapFirst(DataTable table)
        {
            if (table == null || table.Rows.Count == 0)
                return null;

            DataRow row = table.Rows[0];

            return new FetchSession
            {
                Id = ToInt(row, "Id"),
                ClientId = ToInt(row, "ClientId"),
                RigId = ToInt(row, "RigId"),
                JobNo = ToInt(row, "JobNo"),
                Status = ToStringValue(row, "Status"),
                CurrentStage = ToStringValue(row, "CurrentStage"),
                CurrentPage = ToInt(row, "CurrentPage"),
                TotalPages = ToInt(row, "TotalPages"),
                LastSuccessfulPage = ToInt(row, "LastSuccessfulPage"),
                StartedOn = ToStringValue(row, "StartedOn"),
                UpdatedOn = ToStringValue(row, "UpdatedOn"),
                CompletedOn = ToStringValue(row, "CompletedOn"),
                ErrorMessage = ToStringValue(row, "ErrorMessage"),
                IsResumeSupported = ToInt(row, "IsResumeSupported"),
                CurrentStepIndex = ToInt(row, "CurrentStepIndex"),
                LastCompletedStepIndex = ToInt(row, "LastCompletedStepIndex")
            };
        }

        /// <summary>
        /// Goes through the cell's text form, so any stored numeric type is accepted. A stored 12
        /// gives 12, while text that is not a whole number, or a number outside int range, gives 0,
        /// as does a missing column or NULL.
        /// </summary>
        private int ToInt(DataRow row, string columnName)
        {
            if (!row.Table.Columns.Contains(columnName) || row[columnName] == DBNull.Value)
                return 0;

            int value;
            return int.TryParse(row[columnName].ToString(), out value) ? value : 0;
        }

        /// <summary>
        /// Missing columns and NULL cells both become an empty string, so callers cannot tell the
        /// two apart from the result.
        /// </summary>
        private string ToStringValue(DataRow row, string columnName)
        {
            if (!row.Table.Columns.Contains(columnName) || row[columnName] == DBNull.Value)
                return string.Empty;

            return row[columnName].ToString();
        }
    }
}
