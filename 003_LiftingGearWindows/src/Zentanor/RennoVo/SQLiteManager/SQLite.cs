using DORVERIX.Entities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Zentanor.RennoVo.SQLiteManager
{
    /// <summary>
    /// Maps table rows to models and back. Columns match properties by name, ignoring case. Only
    /// public scalar properties that are columns of the table are written; a property declared
    /// twice (a model's "new" over the base one) counts once, as the most derived declaration. The
    /// primary key is the one the table declares. Errors are thrown to the caller.
    /// </summary>
    public static class SQLite
    {
        /// <summary>
        /// Other spellings of table names used in the code, mapped to the table they mean.
        /// Applied to every table argument, never to SQL text.
        /// </summary>
        private static readonly Dictionary<string, string> TableAliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Rig", "Rigs" },
            { "Client", "Clients" },
            { "InspectionUnit", "InspectionUnits" },
            { "InspectionPrompt", "Item_Inspection_Prompt" },
            { "InspectionResult", "Inspection_Results" },
            { "ItemTypeManufacturer", "Item_Type_Manufacturer" },
            { "PipeInspectionTool", "Pipe_Inspection_Tool" },
            { "DailyMeetingPictures", "Daily_Meeting_Pictures" },
            { "Equipment_Details", "JobEquipements" },
            { "UTMInspectionItems", "UTM_Item_Inspections" },
            { "WorkScope", "DailyWrokScope" },
        };

        private static readonly ConcurrentDictionary<string, (HashSet<string> Names, string Key)> ColumnCache =
            new ConcurrentDictionary<string, (HashSet<string>, string)>(StringComparer.OrdinalIgnoreCase);

        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> PropertyCache = new ConcurrentDictionary<Type, PropertyInfo[]>();

        /// <summary>
        /// The whole table.
        /// </summary>
        public static List<T> GetAll<T>(string table)
        {
            return GetAll<T>(table, (object)null);
        }

        public static List<T> GetAll<T>(string table, T filter)
        {
            return GetAll<T>(table, (object)filter);
        }

        /// <summary>
        /// Rows matching every property of the filter that is set (not null, "" or the type's
        /// default) and is a column of the table; a null or empty filter gives the whole table.
        /// </summary>
        public static List<T> GetAll<T>(string table, object filter)
        {
            table = Table(table);
            var parameters = new List<SQLiteParameter>();
            return Query<T>("SELECT * FROM [" + table + "]" + Where(table, filter, parameters), parameters);
        }

        /// <summary>
        /// Runs the given SQL; the table argument is not used.
        /// </summary>
        public static List<T> GetAll<T>(string table, string sql, params SQLiteParameter[] parameters)
        {
            return Query<T>(sql, parameters.ToList());
        }

        public static List<T> GetAllDM<T>(string table, object filter)
        {
            return GetAll<T>(table, filter);
        }

        /// <summary>
        /// Each property of the parameters object is bound as @name.
        /// </summary>
        public static List<T> GetAllByQuery<T>(string sql, object parameters = null)
        {
            var list = new List<SQLiteParameter>();
            if (parameters != null)
                foreach (var property in Properties(parameters.GetType()))
                    list.Add(new SQLiteParameter("@" + property.Name, ToDb(property.GetValue(parameters))));
            return Query<T>(sql, list);
        }

        /// <summary>
        /// A new T per row; columns with no settable property of that name, and null values, are
        /// skipped.
        /// </summary>
        public static List<T> ToList<T>(DataTable table)
        {
            var properties = Properties(typeof(T)).Where(p => p.GetSetMethod() != null).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);
            var list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                object item = Activator.CreateInstance<T>();
                foreach (DataColumn column in table.Columns)
                {
                    object value = row[column];
                    if (value is DBNull || !properties.TryGetValue(column.ColumnName, out var property))
                        continue;
                    value = FromDb(value, property.PropertyType);
                    if (value != null)
                        property.SetValue(item, value);
                }
                list.Add((T)item);
            }
            return list;
        }

        /// <summary>
        /// Rows waiting for upload (IsUpdated = 1).
        /// </summary>
        public static List<T> GetUnsync<T>(string table)
        {
            return Query<T>("SELECT * FROM [" + Table(table) + "] WHERE IsUpdated = 1", null);
        }

        public static List<T> GetUnsyncLocation<T>(string table)
        {
            return GetUnsync<T>(table);
        }

        /// <summary>
        /// The first column of every row as text, nulls skipped.
        /// </summary>
        public static List<string> GetDistinct(string sql)
        {
            var list = new List<string>();
            foreach (DataRow row in SQLiteHelper.ExecuteTable(sql).Rows)
                if (!(row[0] is DBNull))
                    list.Add(Convert.ToString(row[0], CultureInfo.InvariantCulture));
            return list;
        }

        /// <summary>
        /// Inserts or replaces every item in one transaction and returns the rows written.
        /// </summary>
        public static int BulkInsert<T>(string table, List<T> list)
        {
            table = Table(table);
            return SQLiteHelper.WithConnection(conn =>
            {
                using (var transaction = conn.BeginTransaction())
                {
                    int count = 0;
                    foreach (T item in list)
                        count += InsertRow(table, item, true, false);
                    transaction.Commit();
                    return count;
                }
            });
        }

        /// <summary>
        /// Inserts the model and returns the new rowid, or the rows affected when
        /// returnInsertedId is false. The key column is written when it holds a value and left to
        /// sqlite when it is 0 or null, with insertWithPK too. T is not used.
        /// </summary>
        public static int Insert(string table, object model, bool returnInsertedId = true, bool insertWithPK = false)
        {
            return InsertRow(Table(table), model, false, returnInsertedId);
        }

        public static int Insert<T>(string table, object model, bool returnInsertedId = true, bool insertWithPK = false)
        {
            return Insert(table, model, returnInsertedId, insertWithPK);
        }

        /// <summary>
        /// Writes every column of the model to the row with the model's key; returns the key
        /// value, or null when no row has it.
        /// </summary>
        public static object Update(string table, object model)
        {
            table = Table(table);
            var (names, key) = Columns(table);
            var sets = new List<string>();
            var parameters = new List<SQLiteParameter>();
            object id = null;
            foreach (var property in Writable(model.GetType()))
            {
                if (!names.Contains(property.Name))
                    continue;
                object value = property.GetValue(model);
                if (property.Name.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    id = value;
                    continue;
                }
                parameters.Add(new SQLiteParameter("@p" + parameters.Count, ToDb(value)));
                sets.Add("[" + property.Name + "] = @p" + (parameters.Count - 1));
            }
            parameters.Add(new SQLiteParameter("@key", ToDb(id)));
            int rows = SQLiteHelper.ExecuteQuery("UPDATE [" + table + "] SET " + string.Join(", ", sets) + " WHERE [" + key + "] = @key", parameters);
            return rows > 0 ? id : null;
        }

        public static object Update<T>(string table, object model)
        {
            return Update(table, model);
        }

        /// <summary>
        /// Whether the table has any row.
        /// </summary>
        public static bool Exists(string table)
        {
            return Convert.ToInt64(SQLiteHelper.ExecuteScalar("SELECT EXISTS(SELECT 1 FROM [" + Table(table) + "])")) != 0;
        }

        /// <summary>
        /// Whether a row with this primary key value exists.
        /// </summary>
        public static bool Exists(string table, object key)
        {
            table = Table(table);
            var parameters = new List<SQLiteParameter> { new SQLiteParameter("@key", ToDb(key)) };
            var result = SQLiteHelper.ExecuteTable("SELECT EXISTS(SELECT 1 FROM [" + table + "] WHERE [" + Columns(table).Key + "] = @key)", false, parameters);
            return Convert.ToInt64(result.Rows[0][0]) != 0;
        }

        /// <summary>
        /// Deletes the rows matching the set properties of the model (as in GetAll); nothing when
        /// none is set. With no table name the table is the model's type name without "Model".
        /// </summary>
        public static int Delete(object model, string tableName = null)
        {
            string table = Table(string.IsNullOrEmpty(tableName) ? TypeTable(model.GetType()) : tableName);
            var parameters = new List<SQLiteParameter>();
            string where = Where(table, model, parameters);
            if (where.Length == 0)
                return 0;
            return SQLiteHelper.ExecuteQuery("DELETE FROM [" + table + "]" + where, parameters);
        }

        public static int Delete(string table, string column, string value)
        {
            var parameters = new List<SQLiteParameter> { new SQLiteParameter("@value", value) };
            return SQLiteHelper.ExecuteQuery("DELETE FROM [" + Table(table) + "] WHERE [" + column + "] = @value", parameters);
        }

        /// <summary>
        /// Deletes every row; 0 for a table that does not exist.
        /// </summary>
        public static int ClearTable(string table)
        {
            table = Table(table);
            if (Columns(table).Names.Count == 0)
                return 0;
            return SQLiteHelper.ExecuteQuery("DELETE FROM [" + table + "]");
        }

        /// <summary>
        /// The largest primary key value, 0 for an empty table.
        /// </summary>
        public static int GetMaxID(string table)
        {
            table = Table(table);
            return Convert.ToInt32(SQLiteHelper.ExecuteScalar("SELECT IFNULL(MAX([" + Columns(table).Key + "]), 0) FROM [" + table + "]"));
        }

        /// <summary>
        /// The scalar result of the SQL, or with scalar false the rows affected.
        /// </summary>
        public static object RunQuery(string sql, bool scalar = true)
        {
            return scalar ? SQLiteHelper.ExecuteScalar(sql) : SQLiteHelper.ExecuteQuery(sql);
        }

        /// <summary>
        /// Writes the server id into FIELD_NAME of the row the server's SyncId names and marks the
        /// row synced (IsUpdated = 0, where the table has that column). The DAL Sync methods send a
        /// new row's local key as its SyncId, whatever its stored SyncId holds, so a row with no
        /// SyncId of its own ("0", empty or null) is found by its key; other rows by their SyncId.
        /// retValue is not used.
        /// </summary>
        public static int UpdateSyncResult(string TABLE_NAME, string FIELD_NAME, object newValue, object whereCondition, object retValue = null)
        {
            string table = Table(TABLE_NAME);
            string synced = Columns(table).Names.Contains("IsUpdated") ? ", [IsUpdated] = 0" : "";
            string key = Columns(table).Key;
            string byKey = key == null ? "" : " OR ([" + key + "] = @whereCondition AND IFNULL([SyncId], '0') IN ('0', ''))";
            var parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@newValue", ToDb(newValue)),
                new SQLiteParameter("@whereCondition", ToDb(whereCondition))
            };
            return SQLiteHelper.ExecuteQuery("UPDATE [" + table + "] SET [" + FIELD_NAME.Trim() + "] = @newValue" + synced + " WHERE [SyncId] = @whereCondition" + byKey, parameters);
        }

        /// <summary>
        /// The manufacturer row with this name and address, or null.
        /// </summary>
        public static ManufactureLookupResult GetManufactureByNameAndAddress(string table, string name, string address)
        {
            var parameters = new List<SQLiteParameter> { new SQLiteParameter("@name", name), new SQLiteParameter("@address", address) };
            return Query<ManufactureLookupResult>("SELECT Id, SyncId, ManufactureId FROM [" + Table(table) + "] WHERE ManufactureName = @name AND Address = @address LIMIT 1", parameters).FirstOrDefault();
        }

        /// <summary>
        /// Drops the cached column lists, after a schema change or a new connection.
        /// </summary>
        internal static void ForgetColumns()
        {
            ColumnCache.Clear();
        }

        private static List<T> Query<T>(string sql, List<SQLiteParameter> parameters)
        {
            return ToList<T>(SQLiteHelper.ExecuteTable(sql, false, parameters));
        }

        private static string Table(string table)
        {
            return TableAliases.TryGetValue(table, out string name) ? name : table;
        }

        private static string TypeTable(Type type)
        {
            string name = type.Name;
            return name.EndsWith("Model") ? name.Substring(0, name.Length - "Model".Length) : name;
        }

        /// <summary>
        /// The table's column names and its primary key column ("rowid" when it declares none).
        /// A table that does not exist has no columns and is not cached.
        /// </summary>
        private static (HashSet<string> Names, string Key) Columns(string table)
        {
            if (ColumnCache.TryGetValue(table, out var columns))
                return columns;
            var parameters = new List<SQLiteParameter> { new SQLiteParameter("@table", table) };
            var info = SQLiteHelper.ExecuteTable("SELECT name, pk FROM pragma_table_info(@table)", false, parameters);
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string key = "rowid";
            foreach (DataRow row in info.Rows)
            {
                names.Add((string)row["name"]);
                if (Convert.ToInt64(row["pk"]) == 1)
                    key = (string)row["name"];
            }
            columns = (names, key);
            if (names.Count > 0)
                ColumnCache[table] = columns;
            return columns;
        }

        /// <summary>
        /// " WHERE a = @w0 AND ..." over the set properties of the filter that are columns, or ""
        /// when there are none.
        /// </summary>
        private static string Where(string table, object filter, List<SQLiteParameter> parameters)
        {
            if (filter == null)
                return "";
            var names = Columns(table).Names;
            var conditions = new List<string>();
            foreach (var property in Properties(filter.GetType()))
            {
                if (property.GetGetMethod() == null || !names.Contains(property.Name))
                    continue;
                object value = property.GetValue(filter);
                if (!IsSet(value))
                    continue;
                parameters.Add(new SQLiteParameter("@w" + parameters.Count, ToDb(value)));
                conditions.Add("[" + property.Name + "] = @w" + (parameters.Count - 1));
            }
            return conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions);
        }

        private static int InsertRow(string table, object model, bool replace, bool returnId)
        {
            var (names, key) = Columns(table);
            var columns = new List<string>();
            var parameters = new List<SQLiteParameter>();
            foreach (var property in Writable(model.GetType()))
            {
                if (!names.Contains(property.Name))
                    continue;
                object value = property.GetValue(model);
                if (property.Name.Equals(key, StringComparison.OrdinalIgnoreCase) && !IsSet(value))
                    continue;
                parameters.Add(new SQLiteParameter("@p" + parameters.Count, ToDb(value)));
                columns.Add("[" + property.Name + "]");
            }
            string sql = (replace ? "INSERT OR REPLACE INTO [" : "INSERT INTO [") + table + "]" + (columns.Count == 0
                ? " DEFAULT VALUES"
                : " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", parameters.Select(p => p.ParameterName)) + ")");
            return SQLiteHelper.ExecuteQuery(sql, returnId, false, parameters);
        }

        private static IEnumerable<PropertyInfo> Writable(Type type)
        {
            return Properties(type).Where(p => p.GetGetMethod() != null && p.GetSetMethod() != null);
        }

        /// <summary>
        /// Public instance scalar properties, one per name: where a name is declared more than
        /// once, the declaration in the most derived type.
        /// </summary>
        private static PropertyInfo[] Properties(Type type)
        {
            return PropertyCache.GetOrAdd(type, t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                .Select(g => g.OrderByDescending(p => Depth(p.DeclaringType)).First())
                .Where(p => IsScalar(p.PropertyType))
                .ToArray());
        }

        private static int Depth(Type type)
        {
            int depth = 0;
            for (; type != null; type = type.BaseType)
                depth++;
            return depth;
        }

        private static bool IsScalar(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal) || type == typeof(byte[]);
        }

        private static bool IsSet(object value)
        {
            if (value == null || value is string s && s.Length == 0)
                return false;
            Type type = value.GetType();
            return !type.IsValueType || !value.Equals(Activator.CreateInstance(type));
        }

        /// <summary>
        /// The value as sqlite stores it: null as NULL, bool as 0/1, enum as its number.
        /// </summary>
        private static object ToDb(object value)
        {
            if (value == null)
                return DBNull.Value;
            if (value is bool b)
                return b ? 1 : 0;
            if (value is Enum)
                return Convert.ToInt64(value);
            return value;
        }

        /// <summary>
        /// Converts a column value to the property type; null means leave the property as it is
        /// (empty text for a non-text property).
        /// </summary>
        private static object FromDb(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return value is DateTime date ? date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is string text)
            {
                if (text.Length == 0)
                    return null;
                if (type == typeof(bool))
                    return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
                if (type.IsEnum)
                    return Enum.Parse(type, text, true);
                if (type == typeof(DateTime))
                    return DateTime.Parse(text, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum)
                return Enum.ToObject(type, Convert.ToInt64(value));
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
