/*
 * Answers UTG and piping inspection questions from the local SQLite database. It handles counts
 * and unsynced checks by subcategory, sync status per SyncId, the next local SyncId, and loading
 * measurements for a row or for a copy of a row. List loading and manufacturer and standard
 * lookups go through UtgInspectionLookup. Manufacturer and standard lists are either built fresh
 * per item type or refilled in place. Deletes and server-id updates are thin forwards to
 * UtgInspectionStore, except HardDeletePiping, which wraps them in its own transaction.
 */
using LiftingGear_Windows.DAL;
using System;
using VelteVel.APIResponses;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;

namespace LiftingGear_Windows.ViewModels.NDTSection
{
    /// <summary>Local-database lookups and mutations for UTG/Piping. Keeps SQLite out of the code-behind.</summary>
    public class UtgPipingInspectionListViewModel : BaseViewModel
    {
        /// <summary>
        /// True only when the count of subcategory 71 rows marked 'NOT SYNCED' parses as a long
        /// above zero. A null or DBNull scalar counts as false.
        /// </summary>
        public bool HasUnsyncedUtg()
        {
            object value = DataAccess.ExecuteScalar("SELECT COUNT(*) FROM UTGInspections WHERE SubCategoryId = 71 AND SyncStatus = 'NOT SYNCED'");
            return value != null && value != DBNull.Value && long.TryParse(value.ToString(), out long count) && count > 0;
        }

        /// <summary>
        /// Counts rows for the subcategory id held by UTGInspectionDAL. Passing syncedOnly keeps
        /// only rows marked 'SYNCED', while false counts rows of every status.
        /// </summary>
        public int CountUtg(bool syncedOnly) => CountSubcategory(UTGInspectionDAL.UTGSubcategoryId, syncedOnly);

        /// <summary>
        /// Same check as HasUnsyncedUtg, applied to subcategory 73.
        /// </summary>
        public bool HasUnsyncedPiping()
        {
            object value = DataAccess.ExecuteScalar("SELECT COUNT(*) FROM UTGInspections WHERE SubCategoryId = 73 AND SyncStatus = 'NOT SYNCED'");
            return value != null && value != DBNull.Value && long.TryParse(value.ToString(), out long count) && count > 0;
        }

        public int CountPiping(bool syncedOnly) => CountSubcategory(UTGInspectionDAL.PipingSubcategoryId, syncedOnly);

        /// <summary>
        /// Returns the SyncStatus of the subcategory 73 row with this SyncId, or an empty string
        /// when nothing matches. A null syncId is searched as an empty string.
        /// </summary>
        public string PipingSyncStatus(string syncId)
        {
            object v = DataAccess.ExecuteScalar(
                "SELECT SyncStatus FROM UTGInspections WHERE SyncId = @SyncId AND SubCategoryId = 73",
                new List<SQLiteParameter> { new SQLiteParameter("@SyncId", syncId ?? string.Empty) });
            return v == null || v == DBNull.Value ? string.Empty : v.ToString();
        }

        /// <summary>
        /// The integer id is concatenated into the filter. A missing or unparseable count yields 0,
        /// so an empty subcategory and an unreadable result look the same to callers.
        /// </summary>
        private static int CountSubcategory(int subcategoryId, bool syncedOnly)
        {
            string sql = "SELECT COUNT(*) FROM UTGInspections WHERE SubCategoryId = " + subcategoryId;
            if (syncedOnly) sql += " AND SyncStatus = 'SYNCED'";
            object value = DataAccess.ExecuteScalar(sql);
            return value != null && value != DBNull.Value && int.TryParse(value.ToString(), out int c) ? c : 0;
        }

        /// <summary>
        /// Subcategory 71 counterpart of PipingSyncStatus, with the same empty-string result when
        /// no row matches.
        /// </summary>
        public string SyncStatus(string syncId)
        {
            object v = DataAccess.ExecuteScalar(
                "SELECT SyncStatus FROM UTGInspections WHERE SyncId = @SyncId AND SubCategoryId = 71",
                new List<SQLiteParameter> { new SQLiteParameter("@SyncId", syncId ?? string.Empty) });
            return v == null || v == DBNull.Value ? string.Empty : v.ToString();
        }

        /// <summary>
        /// Casts every SyncId in the table, across all subcategories, to an integer, takes the
        /// maximum and adds one. For example, stored ids 4, 9 and 12 give "13". An empty table
        /// gives NULL, which maps to "1".
        /// </summary>
        public string NextSyncId()
        {
            object v = DataAccess.ExecuteScalar("SELECT MAX(CAST(SyncId AS INTEGER)) FROM UTGInspections");
            return v != null && v != DBNull.Value && long.TryParse(v.ToString(), out long max) ? (max + 1).ToString() : "1";
        }

        /// <summary>
        /// Replaces row.UTGMeasurements with stored measurements, keeping their ids. A row with a
        /// nonzero UTGInspectionId is matched on that column. Otherwise its SyncId is parsed as the
        /// local key, and a non-numeric SyncId falls back to 0, so SyncId "abc" queries
        /// LocalUTGInspectionId = 0.
        /// </summary>
        public void LoadMeasurements(UTG_Item_InspectionsResponse.UTG_Item_Inspections row)
        {
            if (row == null) return;
            string sql = row.UTGInspectionId != 0
                ? "SELECT * FROM UTGMeasurement WHERE UTGInspectionId = " + row.UTGInspectionId
                : "SELECT * FROM UTGMeasurement WHERE LocalUTGInspectionId = " + (long.TryParse(row.SyncId, out long localSyncId) ? localSyncId.ToString() : "0");
            row.UTGMeasurements = ReadMeasurements(sql, false);
        }

        /// <summary>
        /// Reloads measurements for a row being duplicated and passes asCopy, so the loaded
        /// measurements carry zero local and server ids. The existing collection is required
        /// because its contents choose the query; a null row or null collection leaves the row
        /// untouched.
        /// </summary>
        public void LoadCopyMeasurements(UTG_Item_InspectionsResponse.UTG_Item_Inspections row)
        {
            if (row == null || row.UTGMeasurements == null) return;
            // The server id is used only when the row and at least one of its measurements both
            // carry one. Otherwise rows are matched on the measurement's LocalUTGInspectionId column.
            string sql = row.UTGMeasurements.Any(measurement => measurement.UTGInspectionId != 0) && row.UTGInspectionId != 0
                ? "SELECT * FROM UTGMeasurement WHERE UTGInspectionId = " + row.UTGInspectionId
                : "SELECT * FROM UTGMeasurement WHERE LocalUTGInspectionId = " + (long.TryParse(row.SyncId, out long copySyncId) ? copySyncId.ToString() : "0");
            row.UTGMeasurements = ReadMeasurements(sql, true);
        }

        /// <summary>
        /// Maps each DataTable row to a measurement. With asCopy the three id columns are forced to
        /// 0; otherwise a DBNull id also becomes 0. Plain text columns turn DBNull into an empty
        /// string, and the two audit dates turn it into DateTime.MinValue. The direct indexers
        /// throw if a column is absent, whereas the fields read through CellText tolerate missing
        /// columns.
        /// </summary>
        private static ObservableCollection<UTG_Item_InspectionsResponse.UTGMeasurement> ReadMeasurements(string query, bool asCopy)
        {
            var rows = new ObservableCollection<UTG_Item_InspectionsResponse.UTGMeasurement>();
            DataTable dataTable = DataAccess.GetDataTable(query);
            foreach (DataRow r in dataTable.Rows)
            {
                rows.Add(new UTG_Item_InspectionsResponse.UTGMeasurement
                {
                    LocalUTGMeasurementId = (!asCopy && r["LocalUTGMeasurementId"] != DBNull.Value) ? Convert.ToInt32(r["LocalUTGMeasurementId"]) : 0,
                    UTGMeasurementId = (!asCopy && r["UTGMeasurementId"] != DBNull.Value) ? Convert.ToInt32(r["UTGMeasurementId"]) : 0,
                    UTGInspectionId = (!asCopy && r["UTGInspectionId"] != DBNull.Value) ? Convert.ToInt32(r["UTGInspectionId"]) : 0,
                    PointNPosition = r["PointNPosition"] == DBNull.Value ? string.Empty : r["PointNPosition"].ToString(),
                    Drawing = r["Drawing"] == DBNull.Value ? string.Empty : r["Drawing"].ToString(),
                    CorrosionLoop = r["CorrosionLoop"] == DBNull.Value ? string.Empty : r["CorrosionLoop"].ToString(),
                    Piping = r["Piping"] == DBNull.Value ? string.Empty : r["Piping"].ToString(),
                    TNominal = r["TNominal"] == DBNull.Value ? string.Empty : r["TNominal"].ToString(),
                    LastThickness = r["LastThickness"] == DBNull.Value ? string.Empty : r["LastThickness"].ToString(),
                    CurrentThickness = r["CurrentThickness"] == DBNull.Value ? string.Empty : r["CurrentThickness"].ToString(),
                    MinThickness = r["MinThickness"] == DBNull.Value ? string.Empty : r["MinThickness"].ToString(),
                    Difference = r["Difference"] == DBNull.Value ? string.Empty : r["Difference"].ToString(),
                    CorrosionRate = r["CorrosionRate"] == DBNull.Value ? string.Empty : r["CorrosionRate"].ToString(),
                    RemainingLife = r["RemainingLife"] == DBNull.Value ? string.Empty : r["RemainingLife"].ToString(),
                    PreviousMeasureDate = CellText(r, "PreviousMeasureDate"),
                    CurrentMeasureDate = CellText(r, "CurrentMeasureDate"),
                    Laudo = CellText(r, "Laudo"),
                    DesignLife = CellText(r, "DesignLife"),
                    SEC = CellText(r, "SEC"),
                    SyncId = CellText(r, "SyncId"),
                    CreatedBy = r["CreatedBy"] == DBNull.Value ? string.Empty : r["CreatedBy"].ToString(),
                    ModifiedBy = r["ModifiedBy"] == DBNull.Value ? string.Empty : r["ModifiedBy"].ToString(),
                    CreatedOn = r["CreatedOn"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(r["CreatedOn"]),
                    ModifiedOn = r["ModifiedOn"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(r["ModifiedOn"])
                });
                // SerialNumber mirrors PointNPosition. It is set on the item just added, which
                // Last() returns because Add appends.
                rows.Last().SerialNumber = rows.Last().PointNPosition;
            }
            return rows;
        }

        /// <summary>
        /// Returns empty text for a null row, an empty column name, a column the table lacks, or
        /// DBNull, so reading an optional column never throws.
        /// </summary>
        private static string CellText(DataRow row, string column)
        {
            return row == null || string.IsNullOrEmpty(column) || !row.Table.Columns.Contains(column) || row[column] == DBNull.Value ? string.Empty : row[column]?.ToString() ?? string.Empty;
        }


        /// <summary>
        /// Reads the job's UTG rows and maps them together with all active measurements and
        /// pictures, returning only the mapped inspection list.
        /// </summary>
        public ObservableCollection<UTG_Item_InspectionsResponse.UTG_Item_Inspections> LoadUtg(object jobNo)
        {
            DataTable dataTable = UtgInspectionLookup.UtgInspectionRows(jobNo);
            return UTG_Item_InspectionsResponse.MapDataTableToRoot(dataTable, UtgInspectionLookup.ActiveMeasurements(), UtgInspectionLookup.ActivePictures()).UTG_Item_InspectionsList;
        }

        /// <summary>
        /// Passes null where LoadUtg passes active measurements, so only the active pictures are
        /// supplied to the piping mapping.
        /// </summary>
        public ObservableCollection<PipeVisual_Inspection_Response.Pipe_Visual_Inspections> LoadPiping(object jobNo)
        {
            DataTable dataTable = UtgInspectionLookup.PipingInspectionRows(jobNo);
            return PipeVisual_Inspection_Response.MapDataTableToRoot(dataTable, null, UtgInspectionLookup.ActivePictures()).UTG_Item_InspectionsList;
        }

        /// <summary>
        /// Gives every UTG item with a positive ItemtypeId new collections of the manufacturers and
        /// standards of that type. Items with an id of 0 or below keep their existing lists.
        /// </summary>
        public void ApplyLinkedLookups(IEnumerable<UTG_Item_InspectionsResponse.UTG_Item_Inspections> items)
        {
            Apply(items, item => item.ItemtypeId, (item, manufacturers, standards) =>
            {
                item.FilteredManufacturers = manufacturers;
                item.FilteredStandards = standards;
            });
        }

        /// <summary>
        /// Piping overload of the same assignment, so both item kinds share one filtering path
        /// through Apply.
        /// </summary>
        public void ApplyLinkedLookups(IEnumerable<PipeVisual_Inspection_Response.Pipe_Visual_Inspections> items)
        {
            Apply(items, item => item.ItemtypeId, (item, manufacturers, standards) =>
            {
                item.FilteredManufacturers = manufacturers;
                item.FilteredStandards = standards;
            });
        }

        /// <summary>
        /// Refills the item's existing collections in place instead of replacing them, so views
        /// bound to those instances see the change. Both collections must already be non-null.
        /// Unlike Apply, this reads the linked lists per call through the lookup.
        /// </summary>
        public void FillLinkedLookups(PipeVisual_Inspection_Response.Pipe_Visual_Inspections item)
        {
            if (item == null) return;
            item.FilteredManufacturers.Clear();
            foreach (var manufacturer in UtgInspectionLookup.GetLinkedManufacturers(item.ItemtypeId))
            {
                item.FilteredManufacturers.Add(manufacturer);
            }

            item.FilteredStandards.Clear();
            foreach (var standard in UtgInspectionLookup.GetLinkedStandards(item.ItemtypeId))
            {
                item.FilteredStandards.Add(standard);
            }
        }

        /// <summary>
        /// Builds a DAL bound to the piping subcategory and returns its result for the given server
        /// inspection ids.
        /// </summary>
        public bool DeletePipingOnServer(List<int> inspectionIds)
        {
            var dal = new LiftingGear_Windows.DAL.UTGInspectionDAL(LiftingGear_Windows.DAL.UTGInspectionDAL.PipingSubcategoryId);
            return dal.DeleteOnServer(inspectionIds);
        }

        /// <summary>
        /// A null sequence returns before any connection is opened. It opens a new connection from
        /// the shared connection string and begins a transaction. Then, for each item keyed by
        /// SyncId, it removes the pictures first and the piping inspection row second.
        /// </summary>
        public async Task HardDeletePiping(IEnumerable<PipeVisual_Inspection_Response.Pipe_Visual_Inspections> items)
        {
            if (items == null) return;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var item in items)
                    {
                        await DeletePicturesForMaster(connection, transaction, item.SyncId);
                        await DeletePipingInspection(connection, transaction, item.SyncId);
                    }
                    // Commit runs only after every item's deletes complete. If any await throws,
                    // the using blocks dispose the uncommitted transaction, so none of the deletes
                    // persist.
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Loads the full manufacturer and standard lists once, then filters them per item by the
        /// selector's type id, so any number of items costs two lookup reads. Each qualifying item
        /// gets its own collections: two items of type 5 receive separate collections with equal
        /// contents.
        /// </summary>
        private static void Apply<T>(IEnumerable<T> items, Func<T, int> itemTypeId, Action<T, ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures>, ObservableCollection<UTG_Standards_Response.UTG_Standards>> assign)
        {
            if (items == null) return;
            var manufacturers = UtgInspectionLookup.GetAllManufacturers();
            var standards = UtgInspectionLookup.GetAllStandards();
            foreach (var item in items)
            {
                int id = itemTypeId(item);
                if (id <= 0) continue;
                assign(item,
                    new ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures>(manufacturers.Where(m => m.ItemtypeId == id)),
                    new ObservableCollection<UTG_Standards_Response.UTG_Standards>(standards.Where(s => s.ItemtypeID == id)));
            }
        }

        /// <summary>
        /// These members forward unchanged to UtgInspectionStore. The ones taking a connection and
        /// transaction run on the caller's, so their work commits or rolls back with the caller's
        /// other statements.
        /// </summary>
        public Task UpdateSyncedUtgIds(int syncId, int entityId)
            => UtgInspectionStore.UpdateSyncedUtgIdsAsync(syncId, entityId);

        public Task UpdateSyncedPipingIds(int syncId, int entityId)
            => UtgInspectionStore.UpdateSyncedPipingIdsAsync(syncId, entityId);

        public Task UpdatePictureServerId(int syncId, int entityId)
            => UtgInspectionStore.UpdatePictureServerIdAsync(syncId, entityId);

        public Task DeletePicturesForMaster(SQLiteConnection connection, SQLiteTransaction transaction, object syncId)
            => UtgInspectionStore.DeletePicturesForMasterAsync(connection, transaction, syncId);

        public Task DeletePicturesForInspection(int utgInspectionId, int utgItemMasterId)
            => UtgInspectionStore.DeletePicturesForInspectionAsync(utgInspectionId, utgItemMasterId);

        public Task DeleteMeasurementsForMaster(SQLiteConnection connection, SQLiteTransaction transaction, object syncId)
            => UtgInspectionStore.DeleteMeasurementsForMasterAsync(connection, transaction, syncId);

        public Task DeleteUtgInspection(SQLiteConnection connection, SQLiteTransaction transaction, object syncId)
            => UtgInspectionStore.DeleteUtgInspectionBySyncIdAsync(connection, transaction, syncId);

        public Task DeletePipingInspection(SQLiteConnection connection, SQLiteTransaction transaction, object syncId)
            => UtgInspectionStore.DeletePipingInspectionBySyncIdAsync(connection, transaction, syncId);

        /// <summary>
        /// Soft deletes pass the items and modifying user straight to the store, with no connection
        /// or transaction supplied by this class.
        /// </summary>
        public Task SoftDeleteUtg(IEnumerable<UTG_Item_InspectionsResponse.UTG_Item_Inspections> items, object modifiedBy)
            => UtgInspectionStore.SoftDeleteUtgAsync(items, modifiedBy);

        public Task SoftDeletePiping(IEnumerable<PipeVisual_Inspection_Response.Pipe_Visual_Inspections> items, object modifiedBy)
            => UtgInspectionStore.SoftDeletePipingAsync(items, modifiedBy);
    }
}
