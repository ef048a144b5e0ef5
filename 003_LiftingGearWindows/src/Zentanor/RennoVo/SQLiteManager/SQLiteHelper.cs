using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Reflection;

namespace Zentanor.RennoVo.SQLiteManager
{
    /// <summary>
    /// Runs SQL on the local database. One shared connection serves every call; a lock keeps the
    /// background fetch and sync tasks from using it at the same time.
    /// </summary>
    public static class SQLiteHelper
    {
        private static readonly object Sync = new object();
        private static SQLiteConnection _connection;

        /// <summary>
        /// Opens the shared connection on the "DBSqlite" connection string, whose {0} becomes the
        /// DORVERIX folder under Documents. The folder is created first; sqlite creates a missing
        /// database file on open.
        /// </summary>
        public static void Connect()
        {
            lock (Sync)
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\DORVERIX";
                Directory.CreateDirectory(folder);
                _connection = new SQLiteConnection(string.Format(ConfigurationManager.ConnectionStrings["DBSqlite"].ConnectionString, folder));
                _connection.Open();
                SQLite.ForgetColumns();
                ApplySchema();
            }
        }

        /// <summary>
        /// Closes the shared connection so the database file can be replaced (restore). The next
        /// call opens it again.
        /// </summary>
        public static void DisConnect()
        {
            lock (Sync)
            {
                _connection?.Dispose();
                _connection = null;
            }
        }

        /// <summary>
        /// Runs the SQL (one or more statements) and returns the rows affected, or the rowid of
        /// the last insert when returnLastInsertId is true.
        /// </summary>
        public static int ExecuteQuery(string query, bool returnLastInsertId = false, bool useTransaction = false, List<SQLiteParameter> parameters = null)
        {
            // Columns read by the ORM are cached per table; a schema change drops that cache.
            string start = query.TrimStart();
            if (start.StartsWith("ALTER", StringComparison.OrdinalIgnoreCase) || start.StartsWith("CREATE", StringComparison.OrdinalIgnoreCase))
                SQLite.ForgetColumns();
            return Run(query, parameters, useTransaction, null, cmd =>
            {
                int rows = cmd.ExecuteNonQuery();
                return returnLastInsertId ? (int)cmd.Connection.LastInsertRowId : rows;
            });
        }

        public static int ExecuteQuery(string query, List<SQLiteParameter> parameters)
        {
            return ExecuteQuery(query, false, false, parameters);
        }

        /// <summary>
        /// The first result set; with no rows the table still has its columns. A connection
        /// passed in is opened if needed and disposed afterwards.
        /// </summary>
        public static DataTable ExecuteTable(string query, bool useTransaction = false, List<SQLiteParameter> parameters = null, SQLiteConnection connection = null)
        {
            return Run(query, parameters, useTransaction, connection, cmd =>
            {
                var table = new DataTable();
                using (var adapter = new SQLiteDataAdapter(cmd))
                    adapter.Fill(table);
                return table;
            });
        }

        /// <summary>
        /// The first column of the first row; null when there is no row. A connection passed in is
        /// opened if needed and disposed afterwards.
        /// </summary>
        public static object ExecuteScalar(string query, bool useTransaction = false, SQLiteConnection connection = null)
        {
            return Run(query, null, useTransaction, connection, cmd => cmd.ExecuteScalar());
        }

        /// <summary>
        /// One table per SELECT statement in the text, in order.
        /// </summary>
        public static DataSet ExecuteDataset(string query, List<SQLiteParameter> parameters = null)
        {
            return Run(query, parameters, false, null, cmd =>
            {
                var set = new DataSet();
                using (var adapter = new SQLiteDataAdapter(cmd))
                    adapter.Fill(set);
                return set;
            });
        }

        /// <summary>
        /// Runs the action on the shared connection under the lock, opening it when needed.
        /// </summary>
        internal static T WithConnection<T>(Func<SQLiteConnection, T> action)
        {
            lock (Sync)
            {
                if (_connection == null)
                    Connect();
                return action(_connection);
            }
        }

        private static T Run<T>(string query, List<SQLiteParameter> parameters, bool useTransaction, SQLiteConnection connection, Func<SQLiteCommand, T> action)
        {
            if (connection == null)
                return WithConnection(conn => Execute(conn, query, parameters, useTransaction, action));
            using (connection)
            {
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                return Execute(connection, query, parameters, useTransaction, action);
            }
        }

        private static T Execute<T>(SQLiteConnection conn, string query, List<SQLiteParameter> parameters, bool useTransaction, Func<SQLiteCommand, T> action)
        {
            using (var transaction = useTransaction ? conn.BeginTransaction() : null)
            using (var cmd = new SQLiteCommand(query, conn))
            {
                if (parameters != null)
                    foreach (var parameter in parameters)
                        cmd.Parameters.Add(parameter);
                T result = action(cmd);
                transaction?.Commit();
                return result;
            }
        }

        /// <summary>
        /// Creates the tables: runs the embedded schema.sql resource when the build has one.
        /// </summary>
        private static void ApplySchema()
        {
            var assembly = Assembly.GetExecutingAssembly();
            string name = Array.Find(assembly.GetManifestResourceNames(), n => n.EndsWith("schema.sql", StringComparison.OrdinalIgnoreCase));
            if (name == null)
                return;
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                ExecuteQuery(reader.ReadToEnd());
        }
    }
}
