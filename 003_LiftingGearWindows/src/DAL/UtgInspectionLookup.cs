/*
 * Reads UTG inspection lookup data from a local SQLite database through DataAccess and returns it
 * as API response objects, as ObservableCollections for binding, or as raw DataTables. Many
 * methods go through the private Query helper, which returns null when a query throws. Their cells
 * are then read with CellInt, CellString or CellDate, which turn missing columns, NULLs and
 * unparsable text into 0, an empty string or DateTime.MinValue. Several lookups use a local id
 * when the server id is zero. GetManufacturers runs two queries that share one HashSet of seen
 * identities, so a manufacturer found by both is kept once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using VelteVel;
using static VelteVel.APIResponses.InternalRigLocationResponse;
using static VelteVel.APIResponses.UTG_ItemTypes_Response;
using static VelteVel.APIResponses.UTG_Manufacturer_Response;
using static VelteVel.APIResponses.UTG_Standards_Response;

namespace LiftingGear_Windows.DAL
{
    public static class UtgInspectionLookup
    {
        /// <summary>
        /// Returns item types linked to the category through ItemTypeCategory, matched either by
        /// server ItemTypeID or by local Id. The stored category name is trimmed before comparing,
        /// but the argument is not, so a name passed with stray spaces matches nothing.
        /// </summary>
        public static ObservableCollection<UTG_ItemTypes> GetItemTypes(string categoryName)
        {
            var items = new ObservableCollection<UTG_ItemTypes>();
            // The second subquery drops link rows whose LocalItemTypeId is NULL or 0, so only real
            // local links can pull in an item type by its local Id.
            var table = Query(@"
SELECT it.*
FROM ItemType it
WHERE it.ItemTypeID IN (
    SELECT itc.ItemTypeId
    FROM ItemTypeCategory itc
    INNER JOIN Category c ON c.CategoryId = itc.CategoryId
    WHERE TRIM(c.CategoryName) = @CategoryName
)
OR it.Id IN (
    SELECT itc.LocalItemTypeId
    FROM ItemTypeCategory itc
    INNER JOIN Category c ON c.CategoryId = itc.CategoryId
    WHERE TRIM(c.CategoryName) = @CategoryName
      AND IFNULL(itc.LocalItemTypeId, 0) != 0
)
ORDER BY it.Name",
                new SQLiteParameter("@CategoryName", categoryName ?? string.Empty));

            // A failed query and a query with no matches both give an empty collection.
            if (table == null) return items;

            foreach (DataRow row in table.Rows)
            {
                // The server id is used when positive, otherwise the local row id. For example,
                // ItemTypeID 0 and Id 12 give ItemTypeID 12.
                var itemTypeId = CellInt(row, "ItemTypeID");
                var localId = CellInt(row, "Id");
                items.Add(new UTG_ItemTypes
                {
                    ItemTypeID = itemTypeId > 0 ? itemTypeId : localId,
                    Name = CellString(row, "Name"),
                    CreatedOn = CellDate(row, "CreatedOn"),
                    ModifiedOn = CellDate(row, "ModifiedOn"),
                    CreatedBy = CellString(row, "CreatedBy"),
                    ModifiedBy = CellString(row, "ModifiedBy"),
                    SyncId = CellString(row, "SyncId"),
                    CategoryTypeId = CellInt(row, "CategoryTypeId")
                });
            }

            return items;
        }

        /// <summary>
        /// Collects non-deleted manufacturers for one item type from the current link table and
        /// from the legacy link table. Each name has a non-blank address appended in parentheses,
        /// so name N with address A becomes "N (A)".
        /// </summary>
        public static List<UTG_Manufactures> GetManufacturers(int itemTypeId, bool includeLegacyManufacturerId)
        {
            var manufacturers = new List<UTG_Manufactures>();
            var seen = new HashSet<int>();

            // The current link table can point at a manufacturer by non-zero server ManufacturerId
            // or by LocalManId against the local row Id. This covers records created offline that
            // have no server id yet.
            var canonicalQuery = $@"
SELECT m.ManufactureId, m.ManufactureName || CASE
      WHEN m.Address IS NOT NULL AND TRIM(m.Address) <> ''
      THEN ' (' || m.Address || ')'
      ELSE ''
  END AS ManufactureName, {itemTypeId} AS ItemtypeId, m.SyncId, m.Id AS LocalId
FROM Manufacturer m
WHERE IFNULL(m.IsDeleted, 0) = 0
  AND (
        (m.ManufactureId != 0 AND m.ManufactureId IN (
            SELECT ManufacturerId FROM Item_Type_Manufacturer WHERE ItemTypeId = {itemTypeId}))
     OR (m.Id IN (
            SELECT LocalManId FROM Item_Type_Manufacturer WHERE ItemTypeId = {itemTypeId} AND IFNULL(LocalManId, 0) != 0))
  )
ORDER BY m.ManufactureName";

            // This pass fills the shared seen set, so the legacy pass below can skip manufacturers
            // already added here.
            AppendManufacturers(canonicalQuery, itemTypeId, manufacturers, seen);

            // The legacy table is always searched by its ManufactureId column. When the flag is
            // set, its ManufacturerId column is unioned in as well.
            var legacyIds = includeLegacyManufacturerId
                ? $@"
        SELECT ManufactureId FROM ItemTypeManufacturer WHERE ItemTypeId = {itemTypeId}
        UNION
        SELECT ManufacturerId FROM ItemTypeManufacturer WHERE ItemTypeId = {itemTypeId}"
                : $@"SELECT ManufactureId FROM ItemTypeManufacturer WHERE ItemTypeId = {itemTypeId}";

            // The legacy query matches only by non-zero server ManufactureId and has no local-id
            // path.
            var legacyQuery = $@"
SELECT m.ManufactureId, m.ManufactureName || CASE
      WHEN m.Address IS NOT NULL AND TRIM(m.Address) <> ''
      THEN ' (' || m.Address || ')'
      ELSE ''
  END AS ManufactureName, {itemTypeId} AS ItemtypeId, m.SyncId, m.Id AS LocalId
FROM Manufacturer m
WHERE IFNULL(m.IsDeleted, 0) = 0
  AND m.ManufactureId != 0
  AND m.ManufactureId IN (
{legacyIds})
ORDER BY m.ManufactureName";

            // Rows whose identity is already in the seen set are dropped, so the canonical entry
            // wins.
            AppendManufacturers(legacyQuery, itemTypeId, manufacturers, seen);

            // Each pass is sorted on its own, so the merged list is sorted again by the displayed
            // name, which includes any address suffix.
            return manufacturers.OrderBy(x => x.ManufactureName).ToList();
        }

        /// <summary>
        /// Returns every standard for the item type. If the query fails, an empty list is returned.
        /// </summary>
        public static List<UTG_Standards> GetStandards(int itemTypeId)
        {
            var standards = new List<UTG_Standards>();
            var table = Query("SELECT * FROM Standard WHERE ItemtypeID = " + itemTypeId);

            if (table == null) return standards;

            foreach (DataRow row in table.Rows)
            {
                standards.Add(new UTG_Standards
                {
                    StandardID = CellInt(row, "StandardID"),
                    Standardtypeid = CellInt(row, "Standardtypeid"),
                    SyncId = CellString(row, "SyncId"),
                    Name = CellString(row, "Name"),
                    ItemtypeID = CellInt(row, "ItemtypeId")
                });
            }

            return standards;
        }

        /// <summary>
        /// Lists every internal rig location. The id falls back to LocalId when Id is 0.
        /// </summary>
        public static ObservableCollection<LocationList> GetLocations()
        {
            var locations = new ObservableCollection<LocationList>();
            var table = Query("Select * from InternalRigLocation");

            if (table == null) return locations;

            foreach (DataRow row in table.Rows)
            {
                var id = CellInt(row, "Id");
                var localId = CellInt(row, "LocalId");
                locations.Add(new LocationList
                {
                    id = id != 0 ? id : localId,
                    name = CellString(row, "Name"),
                    syncId = CellString(row, "SyncId")
                });
            }

            return locations;
        }

        /// <summary>
        /// Starts from every internal location, then appends this rig's named rows from the
        /// location table in location-name order. A null rigId is sent as DBNull, and rigid = NULL
        /// matches no row in SQL, so only the internal locations come back.
        /// </summary>
        public static ObservableCollection<LocationList> GetEditLocations(object rigId)
        {
            var locations = GetLocations();
            var table = Query("SELECT * FROM location WHERE rigid = @RigId AND locationid >= 0 ORDER BY locationname",
                new SQLiteParameter("@RigId", rigId ?? DBNull.Value));

            // On a failed rig query the internal locations alone are returned.
            if (table == null) return locations;

            foreach (DataRow row in table.Rows)
            {
                var name = CellString(row, "LocationName");
                if (string.IsNullOrWhiteSpace(name)) continue;

                // The check runs against the growing list, so a name is skipped if it clashes
                // case-insensitively with an internal location or with a row already appended. The
                // first occurrence wins.
                if (locations.Any(item => string.Equals(item.name, name, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                // The server internal-location id is preferred, with the local one as fallback.
                // The id can still be 0 when both are empty.
                var id = CellInt(row, "InternalRigLocationId");
                if (id == 0) id = CellInt(row, "LocalInternalLocationId");
                locations.Add(new LocationList
                {
                    id = id,
                    name = name,
                    syncId = CellString(row, "SyncId")
                });
            }

            return locations;
        }

        public static DataTable GetInspectors()
        {
            var table = Query("Select * from Inspector");
            // Returns null rather than an empty table when the query fails or finds no rows, so
            // callers must null-check.
            return table != null && table.Rows.Count > 0 ? table : null;
        }

        public static DataTable GetDistinctInspectors()
        {
            // DISTINCT removes only rows that are identical in every column.
            var table = Query("Select DISTINCT * from Inspector");
            return table != null && table.Rows.Count > 0 ? table : null;
        }

        /// <summary>
        /// Like the inspector lookups, returns null for no rows or a failed query.
        /// </summary>
        public static DataTable GetListItemTypes()
        {
            var table = Query("Select * from ItemType");
            return table != null && table.Rows.Count > 0 ? table : null;
        }

        /// <summary>
        /// Joins every inspector name with ", ". No rows give an empty string. DataAccess is called
        /// directly, so errors are not caught here.
        /// </summary>
        public static string GetInspectorNamesText()
        {
            var dt = DataAccess.GetDataTable("SELECT InspectorName FROM Inspector");
            var names = new List<string>();
            foreach (DataRow dr in dt.Rows) names.Add(dr["InspectorName"].ToString());
            return string.Join(", ", names);
        }

        /// <summary>
        /// Returns the first matching name, or null when no inspector has that id.
        /// </summary>
        public static string GetInspectorName(int inspectorId)
        {
            var dt = DataAccess.GetDataTable("SELECT InspectorName FROM Inspector WHERE InspectorId =" + inspectorId);
            if (dt.Rows.Count > 0) return dt.Rows[0]["InspectorName"].ToString();
            return null;
        }

        /// <summary>
        /// A null id is sent as DBNull, which matches no row, so the result is null.
        /// </summary>
        public static string GetRigName(object rigId)
        {
            return FirstLabeledValue("Select RigName as Value from Rigs where RigID=@Id", new SQLiteParameter("@Id", rigId ?? DBNull.Value));
        }

        /// <summary>
        /// Same shape as GetRigName, against the Job table keyed by JobNo.
        /// </summary>
        public static string GetJobNumber(object jobId)
        {
            return FirstLabeledValue("Select JobNumber as Value from Job where JobNo=@Id", new SQLiteParameter("@Id", jobId ?? DBNull.Value));
        }

        /// <summary>
        /// Same shape as GetRigName, against the Clients table keyed by ClientID.
        /// </summary>
        public static string GetClientName(object clientId)
        {
            return FirstLabeledValue("Select ClientName as Value from Clients where ClientID=@Id", new SQLiteParameter("@Id", clientId ?? DBNull.Value));
        }

        /// <summary>
        /// Reads only the first Login row and returns 0 when the table is empty.
        /// </summary>
        public static int GetLoginInspectorId()
        {
            var dt = DataAccess.GetDataTable("SELECT InspectorId FROM Login");
            if (dt.Rows.Count > 0) return Convert.ToInt32(dt.Rows[0]["InspectorId"]);
            return 0;
        }

        /// <summary>
        /// Returns an empty string with no login row, while the name lookups return null.
        /// </summary>
        public static string GetLoginRole()
        {
            var dt = DataAccess.GetDataTable("SELECT Role FROM Login");
            if (dt.Rows.Count > 0) return dt.Rows[0]["Role"].ToString();
            return "";
        }

        /// <summary>
        /// Each caller's query must alias its column as Value. The first row's Value is returned as
        /// text, or null when there is no row.
        /// </summary>
        static string FirstLabeledValue(string sql, params SQLiteParameter[] parameters)
        {
            var dt = DataAccess.GetDataTableParameterized(sql, new List<SQLiteParameter>(parameters));
            if (dt.Rows.Count > 0) return dt.Rows[0]["Value"].ToString();
            return null;
        }

        /// <summary>
        /// Opens its own connection and returns one entry per item-type link, so a manufacturer
        /// appears once for each item type it serves. Only server ManufacturerId links are joined.
        /// Any exception stops the read, and the rows read before it are still returned.
        /// </summary>
        public static List<UTG_Manufactures> GetAllManufacturers()
        {
            var manufacturers = new List<UTG_Manufactures>();
            try
            {
                using (var conn = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    conn.Open();
                    using (var command = new System.Data.SQLite.SQLiteCommand(@"SELECT m.ManufactureId, m.ManufactureName, itm.ItemTypeId
FROM Item_Type_Manufacturer itm
INNER JOIN Manufacturer m ON m.ManufactureId = itm.ManufacturerId", conn))
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                manufacturers.Add(new UTG_Manufactures
                                {
                                    ManufactureId = reader.GetInt32(reader.GetOrdinal("ManufactureId")),
                                    ManufactureName = reader.GetString(reader.GetOrdinal("ManufactureName")),
                                    ItemtypeId = reader.GetInt32(reader.GetOrdinal("ItemTypeId"))
                                });
                            }
                        }
                    }
                }
            }
            catch { }
            return manufacturers;
        }

        /// <summary>
        /// Reads every standard over its own connection. Any exception ends the read, and the
        /// standards collected so far are returned.
        /// </summary>
        public static List<UTG_Standards> GetAllStandards()
        {
            var standards = new List<UTG_Standards>();
            try
            {
                using (var conn = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    conn.Open();
                    using (var command = new System.Data.SQLite.SQLiteCommand("SELECT StandardID, Name, ItemtypeID FROM Standard", conn))
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                standards.Add(new UTG_Standards
                                {
                                    StandardID = reader.GetInt32(reader.GetOrdinal("StandardID")),
                                    Name = reader.GetString(reader.GetOrdinal("Name")),
                                    ItemtypeID = reader.GetInt32(reader.GetOrdinal("ItemtypeID"))
                                });
                            }
                        }
                    }
                }
            }
            catch { }
            return standards;
        }

        /// <summary>
        /// Returns manufacturers linked to one item type by server id only. Unlike
        /// GetManufacturers, it has no deleted filter, no address suffix, no duplicate removal and
        /// no local-id matching.
        /// </summary>
        public static List<UTG_Manufactures> GetLinkedManufacturers(int itemTypeId)
        {
            var manufacturers = new List<UTG_Manufactures>();
            var table = Query(@"SELECT m.ManufactureId, m.ManufactureName, itm.ItemTypeId
FROM Item_Type_Manufacturer itm
INNER JOIN Manufacturer m ON m.ManufactureId = itm.ManufacturerId
WHERE itm.ItemTypeId = " + itemTypeId);

            if (table == null) return manufacturers;

            foreach (DataRow dr in table.Rows)
            {
                manufacturers.Add(new UTG_Manufactures
                {
                    ManufactureId = CellInt(dr, "ManufactureId"),
                    ManufactureName = CellString(dr, "ManufactureName"),
                    ItemtypeId = CellInt(dr, "ItemTypeId")
                });
            }
            return manufacturers;
        }

        /// <summary>
        /// Runs the same query as GetStandards but reads cells with Convert rather than the Cell
        /// helpers, so NULL cells are not mapped to 0 or an empty string.
        /// </summary>
        public static List<UTG_Standards> GetLinkedStandards(int itemTypeId)
        {
            var standards = new List<UTG_Standards>();
            var table = Query("SELECT * FROM Standard WHERE ItemtypeID = " + itemTypeId);

            if (table == null) return standards;

            foreach (DataRow dr in table.Rows)
            {
                standards.Add(new UTG_Standards
                {
                    StandardID = Convert.ToInt32(dr["StandardID"]),
                    Name = dr["Name"].ToString(),
                    ItemtypeID = Convert.ToInt32(dr["ItemtypeID"])
                });
            }
            return standards;
        }
        /// <summary>
        /// Returns active inspections for one job and one sub-category, where IsDeleted 0 or NULL
        /// counts as active. A null jobNo is sent as DBNull and matches no row.
        /// </summary>
        public static DataTable UtgInspectionRows(object jobNo)
        {
            return DataAccess.GetDataTableParameterized("SELECT * FROM UTGInspections where SubCategoryId=71 AND JobNo=@JobNo AND (IsDeleted = 0 OR IsDeleted IS NULL)",
                new List<SQLiteParameter> { new SQLiteParameter("@JobNo", jobNo ?? DBNull.Value) });
        }
        /// <summary>
        /// Identical to UtgInspectionRows apart from the SubCategoryId value.
        /// </summary>
        public static DataTable PipingInspectionRows(object jobNo)
        {
            return DataAccess.GetDataTableParameterized("SELECT * FROM UTGInspections where SubCategoryId=73 AND JobNo=@JobNo AND (IsDeleted = 0 OR IsDeleted IS NULL)",
                new List<SQLiteParameter> { new SQLiteParameter("@JobNo", jobNo ?? DBNull.Value) });
        }
        /// <summary>
        /// Returns active measurements for every inspection, not filtered by job.
        /// </summary>
        public static DataTable ActiveMeasurements()
        {
            return DataAccess.GetDataTable("SELECT * FROM UTGMeasurement where IsDeleted = 0 OR IsDeleted IS NULL");
        }
        /// <summary>
        /// Returns active inspection-item pictures for every inspection, using the same IsDeleted
        /// rule.
        /// </summary>
        public static DataTable ActivePictures()
        {
            return DataAccess.GetDataTable("SELECT * FROM UTG_InspectionItem_Pictures where IsDeleted = 0 OR IsDeleted IS NULL");
        }
        /// <summary>
        /// Matches measurements linked either by server inspection id or by the inspection's sync
        /// id stored in LocalUTGInspectionId. A null syncId is passed as an empty string.
        /// </summary>
        public static DataTable MeasurementsForInspection(int inspectionId, string syncId)
        {
            return DataAccess.GetDataTableParameterized("SELECT * FROM UTGMeasurement WHERE (UTGInspectionId = " + inspectionId + " OR LocalUTGInspectionId = @SyncId) AND (IsDeleted = 0 OR IsDeleted IS NULL)",
                new List<SQLiteParameter> { new SQLiteParameter("@SyncId", syncId ?? string.Empty) });
        }

        /// <summary>
        /// Builds a dedupe identity so that server and local ids cannot collide. Server id 5 gives
        /// 5, and server id 0 with LocalId 7 gives -7. Rows with both ids 0 get identity 0 and are
        /// always added.
        /// </summary>
        private static void AppendManufacturers(string query, int itemTypeId, List<UTG_Manufactures> manufacturers, HashSet<int> seen)
        {
            var table = Query(query);
            if (table == null || table.Rows.Count == 0) return;
            foreach (DataRow row in table.Rows)
            {
                var id = CellInt(row, "ManufactureId");
                var localId = CellInt(row, "LocalId");
                // The stored ManufactureId is the server id, which is 0 for local-only rows, and
                // LocalId is not kept on the result.
                var identity = id != 0 ? id : (localId != 0 ? -localId : 0);
                if (identity != 0 && !seen.Add(identity)) continue;
                manufacturers.Add(new UTG_Manufactures
                {
                    ManufactureId = id,
                    ManufactureName = CellString(row, "ManufactureName"),
                    SyncId = CellString(row, "SyncId"),
                    ItemtypeId = itemTypeId
                });
            }
        }

        /// <summary>
        /// Runs a plain query when no parameters are given, otherwise a parameterized one. Any
        /// exception becomes null.
        /// </summary>
        private static DataTable Query(string sql, params SQLiteParameter[] parameters)
        {
            try
            {
                if (parameters == null || parameters.Length == 0)
                    return DataAccess.GetDataTable(sql);
                return DataAccess.GetDataTableParameterized(sql, new List<SQLiteParameter>(parameters));
            }
            catch { return null; }
        }

        private static int CellInt(DataRow row, string column)
        {
            // Returns 0 for a null row, a missing column or DBNull, and also for text that does
            // not parse as an int. For example, "12" gives 12 and "12.5" gives 0.
            if (row == null || row.Table == null || !row.Table.Columns.Contains(column) || row[column] == DBNull.Value) return 0;
            int parsed;
            return int.TryParse(Convert.ToString(row[column]), out parsed) ? parsed : 0;
        }

        private static string CellString(DataRow row, string column)
        {
            // Gives an empty string instead of null for every missing or NULL case, so callers
            // never see null names.
            if (row == null || row.Table == null || !row.Table.Columns.Contains(column) || row[column] == DBNull.Value) return string.Empty;
            return Convert.ToString(row[column]) ?? string.Empty;
        }

        private static DateTime CellDate(DataRow row, string column)
        {
            // Uses DateTime.MinValue as the "no date" value. Parsing follows the current culture,
            // so unrecognised text also yields MinValue.
            if (row == null || row.Table == null || !row.Table.Columns.Contains(column) || row[column] == DBNull.Value) return DateTime.MinValue;
            DateTime parsed;
            return DateTime.TryParse(Convert.ToString(row[column]), out parsed) ? parsed : DateTime.MinValue;
        }
    }
}
