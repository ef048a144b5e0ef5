/*
 * Records per-entity sync outcomes in two places: a JSON file at Globals.SyncLogFilePath holding
 * the whole list, and a SyncResult table in SQLite for errors. Save reads the entire file through
 * GetAll, appends this instance and rewrites the file, so each call processes the whole log.
 * SaveAll replaces the file with a given list, and ClearAll empties it. SaveError opens its own
 * connection, creates the table on first use and inserts one row inside a transaction.
 * SyncResponseWrapper gives the shape of a response whose Message holds the result list.
 */
using LiftingGear_Windows.Classes;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Newtonsoft.Json;

namespace LiftingGear_Windows.Models
{
    public class SyncResponseWrapper
    {
        public List<SyncResult> Message { get; set; }
    }
    public class SyncResult
    {
        public string SyncId { get; set; }
        public Int32 AutoNumber { get; set; }
        public String EntityId { get; set; }
        public String PictureId { get; set; }
        public Boolean ErrorOccured { get; set; }
        public String ErrorMessage { get; set; }
        public String EntityName { get; set; }
        public string ImagePath { get; set; }
        public string ImageThumbnailPath { get; set; }

        /// <summary>
        /// Returns 1 whenever the write finishes. A missing or unreadable file makes GetAll return
        /// an empty list, so the file is then rewritten with this entry alone. Exceptions from the
        /// write itself are not caught here.
        /// </summary>
        public int Save()
        {
            // Read existing sync results
            List<SyncResult> syncResults = GetAll();
            // Add this new one
            syncResults.Add(this);

            // Save
            string jsonString = JsonConvert.SerializeObject(syncResults);
            File.WriteAllText(Globals.SyncLogFilePath, jsonString);
            return 1;
        }
        public int SaveError()
        {
            string sql = @"INSERT INTO SyncResult
                    (SyncDate, SyncId, EntityName, EntityId, ErrorMessage)
                    VALUES
                    (@SyncDate, @SyncId, @EntityName, @EntityId, @ErrorMessage)";

            // Stays 0 unless the insert runs. Errors are logged and swallowed, so callers get 0
            // instead of an exception.
            int result = 0;
            using (SQLiteConnection connection = Connections.GetSqliteConnection())
            {
                try
                {
                    connection.Open();

                    // Check if table exists, if not create it
                    using (SQLiteCommand command = new SQLiteCommand(connection))
                    {
                        // Counts tables named SyncResult in sqlite_master; 0 means the table has
                        // to be created before the insert below.
                        command.CommandText = "SELECT count(*) FROM sqlite_master WHERE type='table' AND name='SyncResult'";
                        int tableCount = Convert.ToInt32(command.ExecuteScalar());

                        if (tableCount <= 0)
                        {
                            using (SQLiteCommand createCommand = new SQLiteCommand(connection))
                            {
                                createCommand.CommandText = @"CREATE TABLE SyncResult (
                            ID INTEGER PRIMARY KEY AUTOINCREMENT,
                            SyncDate DATETIME NOT NULL,
                            SyncId NVARCHAR,
                            EntityName NVARCHAR,
                            EntityId NVARCHAR,
                            ErrorMessage NVARCHAR
                        )";
                                createCommand.ExecuteNonQuery();
                            }
                        }
                    }

                    // Use transaction for consistency
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(sql, connection, transaction))
                        {
                            // DateTime.Now stores local time, not UTC.
                            cmd.Parameters.AddWithValue("@SyncDate", DateTime.Now);
                            cmd.Parameters.AddWithValue("@SyncId", SyncId);
                            cmd.Parameters.AddWithValue("@EntityName", EntityName);
                            cmd.Parameters.AddWithValue("@EntityId", EntityId);
                            cmd.Parameters.AddWithValue("@ErrorMessage", ErrorMessage);

                            result = cmd.ExecuteNonQuery();
                            transaction.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError($"{ex.Message}", "SyncResult.SaveError()");
                }
            }
            return result;
        }
        /// <summary>
        /// Replaces the whole log with the given list, unlike Save, which appends.
        /// </summary>
        public void SaveAll(List<SyncResult> logs)
        {
            string jsonString = JsonConvert.SerializeObject(logs);
            File.WriteAllText(Globals.SyncLogFilePath, jsonString);
        }
        public List<SyncResult> GetAll()
        {
            try
            {
                List<SyncResult> syncResults = new List<SyncResult>();

                string jsonFileContent = File.ReadAllText(Globals.SyncLogFilePath);

                // An empty file, as ClearAll leaves it, yields an empty list without attempting
                // deserialization.
                if (!string.IsNullOrEmpty(jsonFileContent))
                    syncResults = JsonConvert.DeserializeObject<List<SyncResult>>(jsonFileContent);
                
                return syncResults;
            }
            catch(Exception)
            {
                // A missing file and malformed JSON both end here, so callers cannot tell either
                // one from an empty log.
                return new List<SyncResult>();
            }
        }
        /// <summary>
        /// Writes an empty string rather than deleting the file, so GetAll later reads it as an
        /// empty log. It returns true unless the write throws.
        /// </summary>
        public bool ClearAll()
        {
            File.WriteAllText(Globals.SyncLogFilePath, "");
            return true;
        }
    }
}
