/*
 * Wraps a local SQLite database behind static helpers. A shared, lazily opened connection and a
 * connection factory both read the "DBSqlite" configuration string, and the factory also creates
 * the UTG tables and any later columns once per process. Some helpers run on the shared connection
 * and close it when done, relying on the getter to reopen it on the next access. Others open their
 * own connection from the shared one's connection string and dispose it. Excel sheets and CSV
 * files are read through OLE DB into DataTables, and read errors there leave the table empty.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.IO;

namespace LiftingGear_Windows.DAL
{
    class DataAccess
    {
        /// <summary>
        /// Process-wide connection used by GetDataSet, ExecuteSQL and the ExecuteSQLParameterized
        /// variants; those helpers close it after use instead of disposing it, so the same object
        /// is reopened many times.
        /// </summary>
        private static SQLiteConnection _Connection;
        /// <summary>
        /// Set only after EnsureUtgTables completes without throwing; a failed bootstrap leaves it
        /// false, so the next GetSqliteConnection call tries the schema setup again.
        /// </summary>
        private static bool _utgSchemaReady;

        /// <summary>
        /// Reading this property always yields an open connection: it creates one on first use, and
        /// reopens it when an earlier helper has closed it. The setter swaps the instance without
        /// closing or disposing the old one.
        /// </summary>
        public static SQLiteConnection Connection
        {
            get
            {
                if (_Connection == null)
                {
                    _Connection = GetSqliteConnection();
                    _Connection.Open();
                    return _Connection;
                }
                else if (_Connection.State != ConnectionState.Open)
                {
                    _Connection.Open();
                    return _Connection;
                }

                return _Connection;
            }
            set { _Connection = value; }
        }

        /// <summary>
        /// Returns a new, unopened connection; callers must call Open themselves. If the "DBSqlite"
        /// entry is missing or formatting fails, the error is rethrown as a plain Exception
        /// carrying only the original message.
        /// </summary>
        public static SQLiteConnection GetSqliteConnection()
        {
            SQLiteConnection conn = null;
            try
            {
                string dbConnectionString = ConfigurationManager.ConnectionStrings["DBSqlite"].ConnectionString;
                // {0} in the configured "DBSqlite" string becomes the user's Documents folder plus
                // "\DORVERIX", e.g. D:\Docs gives D:\Docs\DORVERIX.
                dbConnectionString = String.Format(dbConnectionString,
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\DORVERIX");
                // Building the connection object does not touch the file; the schema check below
                // opens its own separate connection.
                conn = new SQLiteConnection(dbConnectionString);
                if (!_utgSchemaReady)
                {
                    try
                    {
                        // The whole formatted connection string is passed, not a bare path,
                        // despite the parameter name.
                        EnsureUtgTables(dbConnectionString);
                        _utgSchemaReady = true;
                    }
                    catch
                    {
                        // Ignore schema bootstrap failure to avoid blocking app startup.
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            return conn;
        }

        /// <summary>
        /// Ensures the UTG tables and any later-added columns exist in the sqlite file.
        /// </summary>
        private static void EnsureUtgTables(string dbPath)
        {
            // A private short-lived connection keeps the schema work apart from the shared
            // Connection, which GetSqliteConnection is often called to create.
            using (var conn = new SQLiteConnection(dbPath))
            {
                // DefaultTimeout is in seconds and busy_timeout in milliseconds, so both come to
                // 15 seconds of waiting on a locked database file before a command fails.
                conn.DefaultTimeout = 15;
                conn.Open();

                using (var pragma = conn.CreateCommand())
                {
                    pragma.CommandText = "PRAGMA busy_timeout = 15000";
                    pragma.ExecuteNonQuery();
                }

                using (var cmd = conn.CreateCommand())
                {
                    // Every statement uses IF NOT EXISTS, so running this on each process start
                    // leaves existing tables and data untouched. It must run before the ALTERs
                    // below, which need the tables to exist.
                    cmd.CommandText = @"
CREATE TABLE IF NOT EXISTS UTGInspections (
    LocalUTGInspectionId INTEGER PRIMARY KEY AUTOINCREMENT,
    UTGInspectionId INTEGER,
    SerialNumber TEXT,
    JobNo INTEGER,
    InspectorId INTEGER,
    ItemtypeId INTEGER,
    StandardId INTEGER,
    LocationId INTEGER,
    CertId INTEGER,
    SubcategoryId INTEGER,
    ManufacturerId INTEGER,
    TypeAndTag TEXT,
    Transducer TEXT,
    CalibrationDate TEXT,
    CalibrationBlock TEXT,
    CalibrationValidity TEXT,
    RevisionDate TEXT,
    Inspect_Date TEXT,
    Next_Insp_Date TEXT,
    Inspect_Start_Date TEXT,
    Inspect_End_Date TEXT,
    RevisionReason TEXT,
    RevisionReviewNo TEXT,
    Comments TEXT,
    OperationalDataId INTEGER,
    OperationalDataSyncId TEXT,
    Revision TEXT,
    ExecutedService TEXT,
    InspectLineSys TEXT,
    Wo TEXT,
    Scope TEXT,
    TestExamExecuted TEXT,
    Results TEXT,
    CreatedBy TEXT,
    ModifiedBy TEXT,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    SyncId TEXT,
    SyncStatus TEXT,
    IsDeleted INTEGER
);
CREATE TABLE IF NOT EXISTS UTGMeasurement (
    LocalUTGMeasurementId INTEGER PRIMARY KEY AUTOINCREMENT,
    UTGMeasurementId INTEGER,
    UTGInspectionId INTEGER,
    LocalUTGInspectionId INTEGER,
    IsDeleted INTEGER,
    PointNPosition TEXT,
    Drawing TEXT,
    CorrosionLoop TEXT,
    Piping TEXT,
    TNominal TEXT,
    LastThickness TEXT,
    CurrentThickness TEXT,
    MinThickness TEXT,
    Difference TEXT,
    CorrosionRate TEXT,
    RemainingLife TEXT,
    SyncId TEXT,
    CreatedBy TEXT,
    ModifiedBy TEXT,
    SyncStatus TEXT,
    CreatedOn TEXT,
    ModifiedOn TEXT
);
CREATE TABLE IF NOT EXISTS UTG_InspectionItem_Pictures (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    PictureId INTEGER,
    UTGInspectionId INTEGER,
    UTGItemMasterId INTEGER,
    SyncId TEXT,
    PicturePath TEXT,
    Picture TEXT,
    Comments TEXT,
    IsSketch INTEGER,
    ImageBase64 TEXT,
    ItemImageBinary BLOB,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    ThumbnailPath TEXT,
    CreatedById TEXT,
    ModifiedById TEXT,
    SyncStatus TEXT,
    IsDeleted INTEGER
);
CREATE TABLE IF NOT EXISTS OperationalData (
    LocalOperationalDataId INTEGER PRIMARY KEY AUTOINCREMENT,
    OperationalDataId INTEGER,
    Material TEXT,
    JointEfficiency TEXT,
    Temperature TEXT,
    TotalOperLife TEXT,
    TAdmissive TEXT,
    OperateTime TEXT,
    PMTA TEXT,
    CreatedBy TEXT,
    ModifiedBy TEXT,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    SyncId TEXT,
    SyncStatus TEXT,
    IsDeleted INTEGER
);
CREATE TABLE IF NOT EXISTS OperationalDataMeasurement (
    LocalODMId INTEGER PRIMARY KEY AUTOINCREMENT,
    ODMId INTEGER,
    ExtDiameter TEXT,
    TNominal TEXT,
    TMinimum TEXT,
    OperationalDataId INTEGER,
    LocalOperationalDataId INTEGER,
    CreatedBy TEXT,
    ModifiedBy TEXT,
    CreatedOn TEXT,
    ModifiedOn TEXT,
    SyncId TEXT,
    SyncStatus TEXT,
    IsDeleted INTEGER
);
CREATE TABLE IF NOT EXISTS Pipe_Item_Inspections (
    PipeItemInspectionId INTEGER,
    IsDeleted INTEGER,
    SyncStatus TEXT,
    SyncId TEXT
);";
                    // System.Data.SQLite runs each statement of this multi-statement text in turn
                    // within one ExecuteNonQuery call.
                    cmd.ExecuteNonQuery();

                    // These columns were introduced after the original databases were provisioned.
                    AddColumnIfMissing(cmd, "UTGInspections", "ManufactureYear", "TEXT");
                    // The same command object is reused for every check and ALTER; each call
                    // overwrites CommandText, so order between calls doesn't matter.
                    AddColumnIfMissing(cmd, "UTGInspections", "MaterialSpecification", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "DesignTemperature", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "DesignPressure", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "ThicknessRange", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "HighestCorrosionRate", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "LowestRemainingLife", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "Technique", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "InstrumentManufacturer", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "InstrumentModel", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "InstrumentSerialNumber", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "TransducerSerialNumber", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "TransducerModelFrequency", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "TransducerManufacturer", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "CalibrationBlockIdentification", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "CalibrationCertificate", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "MeasuredPartTemperature", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "MeasuredSurfaceCondition", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "Couplant", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "DesignLife", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "Feature", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "Piping", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "RemainingLife", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "CorrosionRate", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "External", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "Internal", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "Equipment", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "DeadlineForUTM", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "MAWP", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "HydrotestPressure", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "Fluid", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "PreviousReferenceReport", "TEXT");
                    AddColumnIfMissing(cmd, "UTGMeasurement", "PreviousMeasureDate", "TEXT");
                    AddColumnIfMissing(cmd, "UTGMeasurement", "CurrentMeasureDate", "TEXT");
                    AddColumnIfMissing(cmd, "UTGMeasurement", "Laudo", "TEXT");
                    AddColumnIfMissing(cmd, "UTGMeasurement", "DesignLife", "TEXT");
                    AddColumnIfMissing(cmd, "UTGMeasurement", "SEC", "TEXT");
                    AddColumnIfMissing(cmd, "UTGMeasurement", "InspectionSyncId", "TEXT");
                    AddColumnIfMissing(cmd, "UTGMeasurement", "IsUpdated", "INTEGER");
                    // The new date columns must exist before the UPDATE statements below copy the
                    // old underscore-named date columns into them.
                    AddColumnIfMissing(cmd, "UTGInspections", "InspectDate", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "NextInspectDate", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "InspectStartDate", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "InspectEndDate", "TEXT");
                    AddColumnIfMissing(cmd, "UTGInspections", "IsUpdated", "INTEGER");
                    AddColumnIfMissing(cmd, "UTG_InspectionItem_Pictures", "InspectionSyncId", "TEXT");
                    AddColumnIfMissing(cmd, "UTG_InspectionItem_Pictures", "IsUpdated", "INTEGER");
                    AddColumnIfMissing(cmd, "UTG_InspectionItem_Pictures", "IsSketch", "INTEGER");
                    AddColumnIfMissing(cmd, "UTG_InspectionItem_Pictures", "OldItemId", "INTEGER");
                    AddColumnIfMissing(cmd, "UTG_InspectionItem_Pictures", "OldPictureId", "INTEGER");

                    // Each UPDATE fills a target column only where it is NULL or empty and the
                    // source has a value, so re-running never overwrites data. Example:
                    // InspectDate '' with Inspect_Date set copies the value; a row with
                    // InspectDate already filled is skipped. For measurements, a
                    // LocalUTGInspectionId of 42 becomes InspectionSyncId '42', while NULL or 0 is
                    // skipped through IFNULL(..., 0) <> 0.
                    var updates = new[]
                    {
                        "UPDATE UTGInspections SET InspectDate = Inspect_Date WHERE (InspectDate IS NULL OR InspectDate = '') AND Inspect_Date IS NOT NULL AND Inspect_Date <> ''",
                        "UPDATE UTGInspections SET NextInspectDate = Next_Insp_Date WHERE (NextInspectDate IS NULL OR NextInspectDate = '') AND Next_Insp_Date IS NOT NULL AND Next_Insp_Date <> ''",
                        "UPDATE UTGInspections SET InspectStartDate = Inspect_Start_Date WHERE (InspectStartDate IS NULL OR InspectStartDate = '') AND Inspect_Start_Date IS NOT NULL AND Inspect_Start_Date <> ''",
                        "UPDATE UTGInspections SET InspectEndDate = Inspect_End_Date WHERE (InspectEndDate IS NULL OR InspectEndDate = '') AND Inspect_End_Date IS NOT NULL AND Inspect_End_Date <> ''",
                        "UPDATE UTGMeasurement SET InspectionSyncId = CAST(LocalUTGInspectionId AS TEXT) WHERE (InspectionSyncId IS NULL OR InspectionSyncId = '') AND IFNULL(LocalUTGInspectionId, 0) <> 0",
                        "UPDATE UTG_InspectionItem_Pictures SET InspectionSyncId = CAST(UTGItemMasterId AS TEXT) WHERE (InspectionSyncId IS NULL OR InspectionSyncId = '') AND IFNULL(UTGItemMasterId, 0) <> 0"
                    };
                    // Any failing statement throws out of EnsureUtgTables, so later updates are
                    // not run and _utgSchemaReady stays false.
                    foreach (var updateSql in updates)
                    {
                        cmd.CommandText = updateSql;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        private static void AddColumnIfMissing(SQLiteCommand command, string table, string column, string sqlType)
        {
            command.CommandText = $"SELECT COUNT(*) FROM pragma_table_info('{table}') WHERE name = '{column}'";
            // COUNT(*) comes back as a boxed long, hence Convert.ToInt64 rather than a cast to
            // int.
            var exists = Convert.ToInt64(command.ExecuteScalar());
            if (exists == 0)
            {
                command.CommandText = $"ALTER TABLE {table} ADD COLUMN {column} {sqlType}";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs on the shared connection and closes it once Fill returns; if Fill throws, the
        /// connection stays open and the getter reuses it as is.
        /// </summary>
        public static DataSet GetDataSet(string sql)
        {
            var command = new SQLiteCommand(sql, Connection);
            var dataAdapter = new SQLiteDataAdapter(command);
            var da = new DataSet();
            dataAdapter.Fill(da);
            Connection.Close();
            return da;
        }
        /// <summary>
        /// Returns the first column of the first row as an int. Both errors and a null result
        /// produce 0, so 0 alone does not mean the query failed.
        /// </summary>
        public static int ExecuteScalarSQLParameterized(string query, List<SQLiteParameter> parameters)
        {
            try
            {
                // Reading Connection here opens the shared connection as a side effect just to
                // obtain its connection string; the query itself runs on this separate connection,
                // which is disposed afterwards.
                using (SQLiteConnection conn = new SQLiteConnection(Connection.ConnectionString))
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand(query, conn))
                    {
                        if (parameters != null)
                        {
                            foreach (SQLiteParameter param in parameters)
                            {
                                command.Parameters.Add(param);
                            }
                        }
                        // Convert.ToInt32 turns a null scalar into 0, while DBNull or non-numeric
                        // text throws and ends up in the catch below.
                        return Convert.ToInt32(command.ExecuteScalar());
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error executing scalar query: {ex.Message}");
                return 0;
            }
        }
        /// <summary>
        /// Writes the SQL text to the console, then returns the first result table, or null when
        /// the DataSet holds no tables.
        /// </summary>
        public static DataTable GetDataTable(string sql)
        {
            Console.WriteLine(sql);
            DataSet ds = GetDataSet(sql);
            if (ds.Tables.Count > 0) return ds.Tables[0];
            else return null;
        }

        /// <summary>
        /// Gives an empty table when nothing matches; exceptions from opening or filling are not
        /// caught and reach the caller.
        /// </summary>
        public static DataTable GetDataTableParameterized(string query, List<SQLiteParameter> parameters)
        {
            DataTable dt = new DataTable();
            using (SQLiteConnection conn = new SQLiteConnection(Connection.ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, conn))
                {
                    if (parameters != null)
                    {
                        foreach (var param in parameters)
                        {
                            command.Parameters.Add(param);
                        }
                    }
                    using (var dataAdapter = new SQLiteDataAdapter(command))
                    {
                        dataAdapter.Fill(dt);
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// The connection is cloned from the shared one, and the getter has just opened it; no
        /// explicit Open is made here. Errors are logged to the console and then rethrown
        /// unchanged.
        /// </summary>
        public static DataTable GetDataTable2(string sql, List<SQLiteParameter> parameters)
        {
            DataTable dt = new DataTable();
            using (SQLiteConnection conn = new SQLiteConnection(Connection))
            {
                using (SQLiteCommand command = new SQLiteCommand(sql, conn))
                {
                    if (parameters != null)
                    {
                        foreach (var param in parameters)
                        {
                            command.Parameters.Add(param);
                        }
                    }

                    try
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            // DataTable.Load builds the columns from the reader's schema, so the
                            // table shape follows the query's select list.
                            dt.Load(reader);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Error executing query: {ex.Message}");
                        throw;
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// Returns ExecuteNonQuery's count of rows changed by the statement.
        /// </summary>
        public static int ExecuteSQL(string sql)
        {
            var command = new SQLiteCommand(sql, Connection);
            var iRet = command.ExecuteNonQuery();
            Connection.Close();
            return iRet;
        }

        /// <summary>
        /// Returns -1 on any error, including a null paramlist, in place of throwing. The finally
        /// block closes the shared connection on success and failure alike.
        /// </summary>
        public static int ExecuteSQLParameterizedCatchingErrors(string sql, List<SQLiteParameter> paramlist)
        {
            try
            {
                using (var command = new SQLiteCommand(sql, Connection))
                {
                    command.Parameters.AddRange(paramlist.ToArray());
                    int result = command.ExecuteNonQuery();
                    return result;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error executing SQL: {ex.Message}");
                Console.WriteLine(ex.StackTrace);
                return -1; // Indicate failure
            }
            finally
            {
                Connection.Close();
            }
        }

        /// <summary>
        /// Returns 1 when the query yields at least one row and 0 otherwise; it goes through
        /// GetDataTable, so the SQL is also echoed to the console.
        /// </summary>
        public static int DataChecker(string query)
        {
            DataTable dt = DataAccess.GetDataTable(query);

            if (dt.Rows.Count > 0)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Unlike ExecuteSQLParameterizedCatchingErrors, errors propagate and leave the shared
        /// connection open; paramlist must not be null.
        /// </summary>
        public static int ExecuteSQLParameterized(string sql, List<SQLiteParameter> paramlist)
        {
            var command = new SQLiteCommand(sql, Connection);
            command.Parameters.AddRange(paramlist.ToArray());
            var iRet = command.ExecuteNonQuery();
            Connection.Close();
            return iRet;
        }
        /// <summary>
        /// Uses the ACE OLE DB provider. HDR is inserted as given, typically "Yes" or "No", and
        /// tells it whether the first row holds column names. "$" is appended to the sheet name, so
        /// "Sheet1" is queried as [Sheet1$].
        /// </summary>
        public static DataTable ReadExcelThroughInterop(string FileName, string ExcelTab, string HDR)
        {
            string connectionString = string.Empty;
            DataTable dt = new DataTable();
            connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + FileName + ";Extended Properties='Excel 12.0;HDR="+HDR+"';";
            using (OleDbConnection oledbConnection = new OleDbConnection(connectionString))
            {
                try
                {
                    OleDbDataAdapter oleda = new OleDbDataAdapter("select * from [" + ExcelTab + "$]", oledbConnection);
                    // Fill opens and closes the OLE DB connection itself.
                    oleda.Fill(dt);
                }
                catch (Exception)
                {
                }
            }
            return dt;
        }
        /// <summary>
        /// The text driver treats the folder as the database and each file as a table:
        /// C:\in\data.csv becomes Data Source C:\in and the query select * from [data.csv]. As with
        /// the Excel reader, errors yield an empty table.
        /// </summary>
        public static DataTable ReadCSVThroughInterop(string fileName)
        {
            string connectionString = string.Empty;
            DataTable dt = new DataTable();
            // Build the OLE DB connection string for the CSV file.
            // FMT=Delimited(,) specifies the delimiter (change if needed, e.g. semicolon ';')
            // HDR=Yes indicates the first row contains headers.
            connectionString = "Provider=Microsoft.JET.OLEDB.4.0;" +
                               "Data Source=" + Path.GetDirectoryName(fileName) + ";" +
                               "Extended Properties='text;HDR=Yes;FMT=Delimited(,)';";
            using (OleDbConnection oleConnection = new OleDbConnection(connectionString))
            {
                try
                {
                    // When using a text driver, the file is treated as a table.
                    // So we extract just the file name and query from it.
                    string tableName = Path.GetFileName(fileName);
                    OleDbDataAdapter oleda = new OleDbDataAdapter("select * from [" + tableName + "]", oleConnection);
                    oleda.Fill(dt);
                }
                catch (Exception)
                {
                }
            }
            return dt;
        }

        /// <summary>
        /// Gets a fresh connection from GetSqliteConnection, so the schema check may run first. The
        /// raw scalar is returned, which may be null or DBNull, and the connection is disposed on
        /// return.
        /// </summary>
        public static object ExecuteScalar(string sql)
        {
            using (var conn = GetSqliteConnection())
            using (var cmd = new SQLiteCommand(sql, conn))
            {
                // GetSqliteConnection hands back an unopened connection, so it has to be opened
                // here before executing.
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Same as the single-argument overload, but parameters must not be null, since ToArray is
        /// called on it directly.
        /// </summary>
        public static object ExecuteScalar(string sql, List<SQLiteParameter> parameters)
        {
            using (var conn = GetSqliteConnection())
            using (var cmd = new SQLiteCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters.ToArray());
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Works like GetDataTableParameterized but adds the parameters with AddRange; a null list
        /// is allowed and skipped. Errors reach the caller.
        /// </summary>
        public static DataTable ExecuteSelectQuery(string query, List<SQLiteParameter> parameters)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Connection.ConnectionString))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    if (parameters != null) cmd.Parameters.AddRange(parameters.ToArray());
                    using (var adapter = new SQLiteDataAdapter(cmd))
                    {
                        DataTable dt = new DataTable();
                        adapter.Fill(dt);
                        return dt;
                    }
                }
            }
        }
    }
}
