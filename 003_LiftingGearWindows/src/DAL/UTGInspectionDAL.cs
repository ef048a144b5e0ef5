/*
 * Stores inspection records for one subcategory in a local SQLite table and keeps them in step
 * with a REST API. Local writes go through InsertUpdate: Prepare fills audit fields and a SyncId
 * GUID, FindExisting matches a stored row by local id, server id or SyncId, and then SaveChildren
 * rewrites the measurement and picture rows. SyncPending drives uploads in a fixed order. It sends
 * pending measurement, picture and inspection deletes, then posts unsynced inspections with their
 * measurements, stamps the returned server ids onto local pictures, removes soft-deleted rows
 * locally, and finally uploads pictures whose parent has a server id. Reads, counts and deletes
 * filter by the subcategory id chosen at construction, so instances for the two subcategory
 * constants share the table without touching each other's rows.
 */
using ApiManager.Requests;
using ApiManager.Response;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using DORVERIX.Entities;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class UTGInspectionDAL
    {
        /// <summary>
        /// The two subcategory ids used with this class; SyncPending checks PipingSubcategoryId
        /// only to choose the label in its error messages, and any other value is reported as UTG.
        /// </summary>
        public const int UTGSubcategoryId = 71;
        public const int PipingSubcategoryId = 73;

        /// <summary>
        /// Subcategory that instance queries filter by and that Prepare forces onto every saved
        /// model; it is set once in the constructor.
        /// </summary>
        private readonly int _subcategoryId;
        private const string TABLE_NAME = "UTGInspections";

        public UTGInspectionDAL(int subcategoryId = UTGInspectionDAL.UTGSubcategoryId)
        {
            // Passing 0 falls back to UTGSubcategoryId, so new UTGInspectionDAL(0) behaves like
            // new UTGInspectionDAL().
            _subcategoryId = subcategoryId == 0 ? UTGSubcategoryId : subcategoryId;
        }


        /// <summary>
        /// Upserts one inspection and returns 1 when the row was written, otherwise 0, including
        /// when an exception is logged. markUnsynced true flags the row for upload;
        /// BulkInsertUpdate passes false for rows from the server, and the children are then saved
        /// with fromServer true.
        /// </summary>
        public int InsertUpdate(UTGInspectionModel model, bool markUnsynced = true)
        {
            int effected = 0;
            try
            {
                // Prepare runs before the lookup, so a model without a SyncId gets a fresh GUID
                // first and can then only match a stored row by local or server id.
                Prepare(model, markUnsynced, _subcategoryId);
                var existing = FindExisting(model, _subcategoryId);
                if (existing != null)
                {
                    // Copying the local key makes Update target the matched row. A server id
                    // already on the model is kept, and a zero one is taken from the stored row,
                    // so an edit keeps the id assigned at an earlier sync.
                    model.LocalUTGInspectionId = existing.LocalUTGInspectionId;
                    if (model.UTGInspectionId == 0)
                        model.UTGInspectionId = existing.UTGInspectionId;
                    // Update signals success by returning non-null, while Insert returns the new
                    // local key, which counts as success when positive.
                    if (SQLite.Update(TABLE_NAME, model) != null)
                        effected++;
                }
                else
                {
                    model.LocalUTGInspectionId = SQLite.Insert(TABLE_NAME, model, true);
                    effected = model.LocalUTGInspectionId > 0 ? 1 : 0;
                }

                // Children are rewritten only when the parent row was saved, so a failed write
                // leaves the old measurements and pictures in place.
                if (effected > 0)
                    SaveChildren(model, fromServer: !markUnsynced);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTGInspectionsUTGInspectionDAL.InsertUpdate()", false);
            }
            return effected;
        }

        /// <summary>
        /// Stores server rows as already synced and returns the sum of the InsertUpdate results,
        /// i.e. the number of rows written; a null list gives 0.
        /// </summary>
        public int BulkInsertUpdate(List<UTGInspectionModel> list)
        {
            int effected = 0;
            if (list == null)
                return effected;

            foreach (var item in list)
            {
                // These flags are set here because InsertUpdate with markUnsynced false leaves
                // IsUpdated and SyncStatus as it finds them.
                item.IsUpdated = 0;
                item.SyncStatus = "SYNCED";
                if (item.SubcategoryId == 0)
                    item.SubcategoryId = _subcategoryId;
                effected += InsertUpdate(item, markUnsynced: false);
            }
            return effected;
        }

        /// <summary>
        /// Removes every inspection of this subcategory together with its measurements and
        /// pictures. Children are deleted first, while the inspection rows they are found through
        /// still exist. Returns the ExecuteQuery result, or 0 after a logged exception.
        /// </summary>
        public int Clear()
        {
            try
            {
                var inspections = Get();
                var measurementDal = new UTGMeasurementDAL();
                var pictureDal = new UTGItemPictureDAL();
                foreach (var inspection in inspections)
                {
                    measurementDal.DeleteForInspection(inspection);
                    pictureDal.DeleteForInspection(inspection);
                }
                return SQLiteHelper.ExecuteQuery($"DELETE FROM {TABLE_NAME} WHERE SubcategoryId = {_subcategoryId}");
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTGInspectionsUTGInspectionDAL.Clear()", false);
                return 0;
            }
        }

        /// <summary>
        /// Soft delete: the row is flagged deleted and not synced and saved through InsertUpdate.
        /// It stays in the table until SyncPending sends the delete and DeleteLocal removes it.
        /// </summary>
        public int Delete(UTGInspectionModel model)
        {
            model.IsDeleted = 1;
            model.IsUpdated = 1;
            model.SyncStatus = "NOT SYNCED";
            return InsertUpdate(model);
        }

        /// <summary>
        /// A jobNo of 0 or less returns every row of the subcategory. A null result from GetAll or
        /// an exception becomes an empty list, so callers never get null.
        /// </summary>
        public List<UTGInspectionModel> Get(int jobNo = 0)
        {
            try
            {
                var where = $"SELECT * FROM {TABLE_NAME} WHERE SubcategoryId = {_subcategoryId}";
                if (jobNo > 0)
                    where += $" AND JobNo = {jobNo}";
                var list = SQLite.GetAll<UTGInspectionModel>("", where);
                return list ?? new List<UTGInspectionModel>();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTGInspectionsUTGInspectionDAL.Get()", false);
                return new List<UTGInspectionModel>();
            }
        }

        /// <summary>
        /// With unSync true, counts rows that have no SyncId, are edited, or are soft-deleted.
        /// Returns 0 on a null result or a logged exception.
        /// </summary>
        public int Count(bool unSync)
        {
            int count = 0;
            try
            {
                string query = $"SELECT COUNT(*) FROM {TABLE_NAME} WHERE SubcategoryId = {_subcategoryId}";
                if (unSync)
                    query += " AND (SyncId IS NULL OR IFNULL(IsUpdated,0) = 1 OR IFNULL(IsDeleted,0) = 1)";
                object result = SQLite.RunQuery(query, true);
                if (result != null)
                    count = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTGInspectionsUTGInspectionDAL.Count()", false);
            }
            return count;
        }

        /// <summary>
        /// Requests the inspections for a rig and job. It never returns null: a failed call, or a
        /// response whose list is null, yields a response holding an empty list.
        /// </summary>
        public BulkUTGItemsListResponse Fetch(int rigId, int jobNo)
        {
            var result = new BulkUTGItemsListResponse { UTG_Item_InspectionsList = new List<UTGInspectionModel>() };
            try
            {
                var parameters = new Dictionary<string, object>();
                parameters.Add("rigId", rigId);
                parameters.Add("jobNo", jobNo);
                var response = ApiHelper.Execute<BulkUTGItemsListResponse>("api/UTGItemInspections/getUTGItemInspections", Method.GET, "", parameters);
                if (response != null && response.UTG_Item_InspectionsList != null)
                    result = response;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTGInspectionsUTGInspectionDAL.Fetch()", false);
            }
            return result;
        }

        /// <summary>
        /// Returns how many results came back without an error, or -1 when SyncItems returned null.
        /// For example, 3 posted rows with one error give 2. A duplicate-serial result adopted by
        /// SyncItems still has ErrorOccured set, so it is not counted.
        /// </summary>
        public int Sync(List<UTGInspectionModel> list, bool showLog = false)
        {
            var results = SyncItems(list, showLog);
            if (results == null)
                return -1;
            return results.Count(item => item != null && !item.ErrorOccured);
        }

        /// <summary>
        /// Builds one request per inspection, posts them all in one call, then applies each result
        /// to the local table. Returns the server's result list, or null when there was no response
        /// or an exception was logged, which includes a null input list.
        /// </summary>
        public List<SyncResult> SyncItems(List<UTGInspectionModel> list, bool showLog = false)
        {
            try
            {
                var requests = new List<UTGInspectionRequestModel>();
                var measurementDal = new UTGMeasurementDAL();
                foreach (var item in list)
                {
                    // Prepare with markUnsynced true stamps ModifiedOn and makes sure each row has
                    // the SyncId that the result handling below matches on.
                    Prepare(item, markUnsynced: true, subcategoryId: _subcategoryId);
                    // Replaces a locally created location id with its server id before the row is
                    // copied into the request.
                    ApplyServerLocationId(item);
                    var request = CommonMethods.CopyToList<UTGInspectionRequestModel>(new List<UTGInspectionModel> { item }).First();
                    request.SubcategoryId = _subcategoryId;
                    // A zero JobNo falls back to the globally selected job in FetchDataParam.
                    request.JobNo = request.JobNo == 0 ? FetchDataParam.jobNo : request.JobNo;
                    // Measurements preloaded by SyncPending are sent as they are; otherwise they
                    // are loaded by the inspection's server id and SyncId.
                    var measurements = item.Measurements != null
                        ? item.Measurements
                        : measurementDal.GetForInspection(item.UTGInspectionId, item.SyncId);
                    PrepareMeasurementsForSync(measurements, item);
                    // A null measurement list becomes an empty one, so every request carries a
                    // list.
                    request.UTGMeasurements = CommonMethods.CopyToList<UTGMeasurementRequestModel>(measurements ?? new List<UTGMeasurementModel>());
                    requests.Add(request);
                }
                var parameters = new Dictionary<string, object>();
                parameters.Add("UTGItemInspectionsList", requests);
                var body = JsonConvert.SerializeObject(parameters);
                var response = ApiHelper.Execute<List<SyncResult>>("api/UTGItemInspections/saveUTGItemInspections", Method.POST, body);
                if (response == null)
                    return null;

                foreach (var item in response)
                {
                    // A "serial number already exist" error with a positive EntityId is handled
                    // like a success, so the local row takes the server's existing id. Any other
                    // error is saved through item.Save() and shown only when showLog is set.
                    if (item.ErrorOccured && !AdoptExistingSerial(item))
                    {
                        if (showLog)
                            MessageBox.Show(item.ErrorMessage);
                        item.Save();
                    }
                    else
                    {
                        // An EntityId that does not parse leaves id at 0, and the row is still
                        // marked synced with that value.
                        int.TryParse(item.EntityId, out int id);
                        // The row is matched on the returned SyncId within this subcategory,
                        // because a result carries only SyncId and EntityId and no local key.
                        SQLiteHelper.ExecuteQuery(
                            $"UPDATE {TABLE_NAME} SET UTGInspectionId = @UTGInspectionId, IsUpdated = 0, SyncStatus = 'SYNCED' WHERE SyncId = @SyncId AND SubcategoryId = {_subcategoryId}",
                            new List<System.Data.SQLite.SQLiteParameter>
                            {
                                new System.Data.SQLite.SQLiteParameter("@UTGInspectionId", id),
                                new System.Data.SQLite.SQLiteParameter("@SyncId", item.SyncId ?? string.Empty)
                            });
                        measurementDal.MarkParentSynced(id, item.SyncId);
                    }
                }
                return response;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTGInspectionsUTGInspectionDAL.Sync()", false);
                return null;
            }
        }

        /// <summary>
        /// Ids of 0 or less are dropped because such rows were never on the server. An empty list
        /// returns true without a call, so SyncPending moves on. Returns true only for a non-null
        /// response with no errored result. There is no try block here; when called from
        /// SyncPending, an exception ends in that method's catch.
        /// </summary>
        public bool DeleteOnServer(List<int> inspectionIds)
        {
            var deleted = (inspectionIds ?? new List<int>())
                .Where(id => id > 0)
                .Select(id => new DeletedItem { Id = id })
                .ToList();
            if (deleted.Count == 0)
                return true;

            var parameters = new Dictionary<string, object> { { "Ids", deleted } };
            var body = JsonConvert.SerializeObject(parameters);
            var response = ApiHelper.Execute<List<SyncResult>>("api/UTGItemInspections/deleteUTGItemInspections", Method.POST, body);
            return response != null && response.All(item => item == null || !item.ErrorOccured);
        }

        /// <summary>
        /// Posts the given ids. For each successful result it removes the local row and its
        /// children; failed results are saved. Returns the number of successes, or -1 when there is
        /// no response or an exception is logged.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int effected = 0;
            try
            {
                var parameters = new Dictionary<string, object> { { "Ids", list } };
                var body = JsonConvert.SerializeObject(parameters);
                var response = ApiHelper.Execute<List<SyncResult>>("api/UTGItemInspections/deleteUTGItemInspections", Method.POST, body);
                if (response == null)
                    return -1;

                foreach (var item in response)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                    }
                    else
                    {
                        effected++;
                        int.TryParse(item.EntityId, out int id);
                        // The temporary model has LocalUTGInspectionId 0, so FindExisting matches
                        // by server id, then by SyncId, and the children are deleted through the
                        // stored row.
                        var existing = FindExisting(new UTGInspectionModel { UTGInspectionId = id, SyncId = item.SyncId }, _subcategoryId);
                        if (existing != null)
                        {
                            new UTGMeasurementDAL().DeleteForInspection(existing);
                            new UTGItemPictureDAL().DeleteForInspection(existing);
                        }
                        // Deleting by either key removes the row even when only one of them
                        // matches; a null SyncId is bound as an empty string.
                        SQLiteHelper.ExecuteQuery(
                            $"DELETE FROM {TABLE_NAME} WHERE SubcategoryId = {_subcategoryId} AND (UTGInspectionId = @UTGInspectionId OR SyncId = @SyncId)",
                            new List<System.Data.SQLite.SQLiteParameter>
                            {
                                new System.Data.SQLite.SQLiteParameter("@UTGInspectionId", id),
                                new System.Data.SQLite.SQLiteParameter("@SyncId", item.SyncId ?? string.Empty)
                            });
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTGInspectionsUTGInspectionDAL.SyncDelete()", false);
                effected = -1;
            }
            return effected;
        }

        /// <summary>
        /// For pending rows that lack a server id but have a serial number, finds a server row in
        /// this subcategory with the same serial and copies its id, so the row is posted with that
        /// id. It returns without a network call when no row qualifies.
        /// </summary>
        private void AttachExistingServerIds(List<UTGInspectionModel> pending)
        {
            if (pending == null || !pending.Any(row => row != null && row.UTGInspectionId <= 0 && !string.IsNullOrWhiteSpace(row.SerialNumber)))
                return;

            // Uses the selected job, else the first pending row with a positive JobNo; when
            // neither exists, 0 is passed to Fetch.
            int jobNo = FetchDataParam.jobNo;
            if (jobNo <= 0)
                jobNo = pending.Where(row => row != null && row.JobNo > 0).Select(row => row.JobNo).FirstOrDefault();

            var remote = Fetch(FetchDataParam.rigId, jobNo).UTG_Item_InspectionsList;
            if (remote == null)
                return;

            foreach (var row in pending)
            {
                if (row == null || row.UTGInspectionId > 0 || string.IsNullOrWhiteSpace(row.SerialNumber))
                    continue;
                // Serials are compared trimmed and case-insensitively, so a local " ab12 " matches
                // a server "AB12". The first match in the server list wins.
                var server = remote.FirstOrDefault(serverRow => serverRow != null
                    && serverRow.UTGInspectionId > 0
                    && serverRow.SubcategoryId == _subcategoryId
                    && string.Equals((serverRow.SerialNumber ?? string.Empty).Trim(), row.SerialNumber.Trim(), StringComparison.OrdinalIgnoreCase));
                if (server == null)
                    continue;
                row.UTGInspectionId = server.UTGInspectionId;
            }
        }

        /// <summary>
        /// True only when the message contains the duplicate-serial phrase, in any case, and
        /// EntityId parses to a positive integer; EntityId "0" or "abc" gives false.
        /// </summary>
        private static bool AdoptExistingSerial(SyncResult item)
        {
            if (item == null || string.IsNullOrWhiteSpace(item.ErrorMessage))
                return false;
            if (item.ErrorMessage.IndexOf("serial number already exist", StringComparison.OrdinalIgnoreCase) < 0)
                return false;
            return int.TryParse(item.EntityId, out int entityId) && entityId > 0;
        }

        /// <summary>
        /// Fills blank fields on measurements before upload and changes the objects in place. The
        /// fallback user is the login user id, then LoginModel.ID, then the parent's CreatedBy,
        /// then its ModifiedBy.
        /// </summary>
        private static void PrepareMeasurementsForSync(List<UTGMeasurementModel> rows, UTGInspectionModel parent)
        {
            if (rows == null)
                return;

            string fallbackUser = GetLoginParameter.UserId;
            if (string.IsNullOrWhiteSpace(fallbackUser))
                fallbackUser = VelteVel.Classes.LoginModel.ID;
            if (string.IsNullOrWhiteSpace(fallbackUser) && parent != null)
                fallbackUser = parent.CreatedBy;
            if (string.IsNullOrWhiteSpace(fallbackUser) && parent != null)
                fallbackUser = parent.ModifiedBy;

            foreach (var measurement in rows)
            {
                if (measurement == null)
                    continue;
                // CreatedBy falls back to the fallback user, else to the row's own ModifiedBy.
                // ModifiedBy then copies CreatedBy, so a row with only one of the two set ends
                // with both equal.
                if (string.IsNullOrWhiteSpace(measurement.CreatedBy))
                    measurement.CreatedBy = !string.IsNullOrWhiteSpace(fallbackUser) ? fallbackUser : measurement.ModifiedBy;
                if (string.IsNullOrWhiteSpace(measurement.ModifiedBy))
                    measurement.ModifiedBy = !string.IsNullOrWhiteSpace(measurement.CreatedBy) ? measurement.CreatedBy : fallbackUser;
                // A year of 1 or less catches default(DateTime), i.e. a date that was never set.
                if (measurement.CreatedOn.Year <= 1)
                    measurement.CreatedOn = DateTime.Now;
                if (measurement.ModifiedOn.Year <= 1)
                    measurement.ModifiedOn = DateTime.Now;
                // SerialNumber and PointNPosition mirror each other: a blank one is copied from
                // the other, and when both are blank both stay blank.
                if (string.IsNullOrWhiteSpace(measurement.SerialNumber) && !string.IsNullOrWhiteSpace(measurement.PointNPosition))
                    measurement.SerialNumber = measurement.PointNPosition;
                else if (string.IsNullOrWhiteSpace(measurement.PointNPosition) && !string.IsNullOrWhiteSpace(measurement.SerialNumber))
                    measurement.PointNPosition = measurement.SerialNumber;
                // A measurement takes the parent's server id only when it has none of its own and
                // the parent already has one.
                if (parent != null && measurement.UTGInspectionId <= 0 && parent.UTGInspectionId > 0)
                    measurement.UTGInspectionId = parent.UTGInspectionId;
                // Blank text values are sent as "0", not as empty strings.
                if (string.IsNullOrWhiteSpace(measurement.Drawing))
                    measurement.Drawing = "0";
                if (string.IsNullOrWhiteSpace(measurement.CorrosionLoop))
                    measurement.CorrosionLoop = "0";
                if (string.IsNullOrWhiteSpace(measurement.Piping))
                    measurement.Piping = "0";
                if (string.IsNullOrWhiteSpace(measurement.TNominal))
                    measurement.TNominal = "0";
                if (string.IsNullOrWhiteSpace(measurement.LastThickness))
                    measurement.LastThickness = "0";
                if (string.IsNullOrWhiteSpace(measurement.CurrentThickness))
                    measurement.CurrentThickness = "0";
                if (string.IsNullOrWhiteSpace(measurement.MinThickness))
                    measurement.MinThickness = "0";
                if (string.IsNullOrWhiteSpace(measurement.Difference))
                    measurement.Difference = "0";
                if (string.IsNullOrWhiteSpace(measurement.CorrosionRate))
                    measurement.CorrosionRate = "0";
                if (string.IsNullOrWhiteSpace(measurement.RemainingLife))
                    measurement.RemainingLife = "0";
            }
        }

        /// <summary>
        /// Fills audit fields, forces the subcategory, fills the text date columns from their
        /// DateTime counterparts, and makes sure a SyncId exists. With markUnsynced false, an
        /// existing ModifiedOn and the sync flags are kept, which preserves the values on rows
        /// stored from the server.
        /// </summary>
        private static void Prepare(UTGInspectionModel model, bool markUnsynced, int subcategoryId)
        {
            model.ModifiedBy = string.IsNullOrWhiteSpace(model.ModifiedBy) ? GetLoginParameter.UserId : model.ModifiedBy;
            if (markUnsynced || model.ModifiedOn.Year <= 1)
                model.ModifiedOn = DateTime.Now;
            model.CreatedOn = model.CreatedOn.Year > 1 ? model.CreatedOn : DateTime.Now;
            model.CreatedBy = string.IsNullOrWhiteSpace(model.CreatedBy) ? GetLoginParameter.UserId : model.CreatedBy;
            model.SubcategoryId = subcategoryId;
            model.Inspect_Date = KeepDateText(model.Inspect_Date, model.InspectDate);
            model.Next_Insp_Date = KeepDateText(model.Next_Insp_Date, model.NextInspectDate);
            model.Inspect_Start_Date = KeepDateText(model.Inspect_Start_Date, model.InspectStartDate);
            model.Inspect_End_Date = KeepDateText(model.Inspect_End_Date, model.InspectEndDate);
            if (markUnsynced)
            {
                model.IsUpdated = 1;
                model.SyncStatus = "NOT SYNCED";
            }
            // A SyncId of "0" is treated like a missing one. The new GUID is the key that
            // FindExisting and the SyncItems update match on.
            if (string.IsNullOrWhiteSpace(model.SyncId) || model.SyncId == "0")
                model.SyncId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Looks up the InternalRigLocation row whose LocalId equals the model's LocationId. When
        /// that row has a positive Id that differs, both the model and the stored inspection switch
        /// to it. For example, LocationId 5 with a row of LocalId 5 and Id 120 becomes 120.
        /// </summary>
        private static void ApplyServerLocationId(UTGInspectionModel model)
        {
            int localId = model != null && model.LocationId.HasValue ? model.LocationId.Value : 0;
            if (localId <= 0)
                return;
            var locations = SQLite.GetAll<InternalRigLocationModel>("", $"SELECT * FROM InternalRigLocation WHERE LocalId = {localId}");
            if (locations == null || locations.Count == 0 || locations[0].Id <= 0 || locations[0].Id == localId)
                return;
            model.LocationId = locations[0].Id;
            SQLiteHelper.ExecuteQuery(
                $"UPDATE {TABLE_NAME} SET LocationId = @LocationId WHERE LocalUTGInspectionId = @LocalUTGInspectionId",
                new List<System.Data.SQLite.SQLiteParameter>
                {
                    new System.Data.SQLite.SQLiteParameter("@LocationId", locations[0].Id),
                    new System.Data.SQLite.SQLiteParameter("@LocalUTGInspectionId", model.LocalUTGInspectionId)
                });
        }

        /// <summary>
        /// Existing text wins. Otherwise a set value is formatted as "yyyy-MM-dd HH:mm:ss". A null
        /// or default value returns current unchanged, which may be null or blank.
        /// </summary>
        private static string KeepDateText(string current, DateTime? value)
        {
            if (!string.IsNullOrWhiteSpace(current))
                return current;
            if (!value.HasValue || value.Value.Year <= 1)
                return current;
            return value.Value.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Tries the local key, then the server id, then the SyncId, each within the subcategory,
        /// and returns the first row of the first lookup that finds one. Ids of 0 or less and a
        /// blank SyncId skip their lookup, and null comes back when nothing matches.
        /// </summary>
        private static UTGInspectionModel FindExisting(UTGInspectionModel model, int subcategoryId)
        {
            if (model == null)
                return null;

            if (model.LocalUTGInspectionId > 0)
            {
                var byLocalId = SQLite.GetAll<UTGInspectionModel>("",
                    $"SELECT * FROM {TABLE_NAME} WHERE LocalUTGInspectionId = {model.LocalUTGInspectionId} AND SubcategoryId = {subcategoryId}");
                if (byLocalId != null && byLocalId.Count > 0)
                    return byLocalId[0];
            }

            if (model.UTGInspectionId > 0)
            {
                var byServerId = SQLite.GetAll<UTGInspectionModel>("",
                    $"SELECT * FROM {TABLE_NAME} WHERE UTGInspectionId = {model.UTGInspectionId} AND SubcategoryId = {subcategoryId}");
                if (byServerId != null && byServerId.Count > 0)
                    return byServerId[0];
            }

            if (!string.IsNullOrWhiteSpace(model.SyncId))
            {
                // Single quotes are doubled because the SyncId is placed inside a SQL string
                // literal.
                var syncId = model.SyncId.Replace("'", "''");
                var bySync = SQLite.GetAll<UTGInspectionModel>("",
                    $"SELECT * FROM {TABLE_NAME} WHERE SyncId = '{syncId}' AND SubcategoryId = {subcategoryId}");
                if (bySync != null && bySync.Count > 0)
                    return bySync[0];
            }
            return null;
        }

        /// <summary>
        /// Returns null when every stage succeeds, otherwise a message: the first non-blank server
        /// error, or a generic one with the subcategory label. It stops at the first failing stage,
        /// so the later stages wait for the next call; exceptions return their message.
        /// </summary>
        public string SyncPending()
        {
            try
            {
                var measurementDal = new UTGMeasurementDAL();
                var pictureDal = new UTGItemPictureDAL();
                string error = _subcategoryId == PipingSubcategoryId ? "Piping Visual" : "UTG";

                // Measurement deletes go to the server first. Rows without a server id are
                // filtered out, and DeleteOnServer returns true for an empty list.
                var pendingMeasurementDeletes = measurementDal.GetPendingDeletes(_subcategoryId);
                if (!measurementDal.DeleteOnServer(pendingMeasurementDeletes
                    .Where(row => row.UTGMeasurementId > 0)
                    .Select(row => row.UTGMeasurementId)
                    .ToList()))
                    return error + " measurement was not deleted on the server.";

                var pendingPictureDeletes = pictureDal.GetPendingDeletes(_subcategoryId);
                // Only pictures with a server id are posted, but every pending picture delete is
                // removed locally once that post has succeeded or was not needed.
                var pictureDeletes = pendingPictureDeletes.Where(row => row.PictureId > 0).ToList();
                if (pictureDeletes.Count > 0)
                {
                    var pictureResults = pictureDal.PostDelete(pictureDeletes);
                    if (pictureResults == null || pictureResults.Any(item => item != null && item.ErrorOccured))
                        return error + " picture was not deleted on the server.";
                }
                foreach (var pending in pendingPictureDeletes)
                    pictureDal.DeleteSoftDeleted(pending, _subcategoryId);

                // Inspection deletes are collected before the upload stage; they are removed
                // locally only near the end, after the uploads succeed.
                var pendingInspectionDeletes = Get().Where(row => row.IsDeleted == 1 && row.SyncStatus == "NOT SYNCED").ToList();
                if (!DeleteOnServer(pendingInspectionDeletes
                    .Where(row => row.UTGInspectionId > 0)
                    .Select(row => row.UTGInspectionId)
                    .ToList()))
                    return error + " inspection was not deleted on the server.";

                // Pending uploads are rows not deleted that either have no server id yet or are
                // flagged not synced.
                var pendingInspections = Get().Where(row => row.IsDeleted != 1
                    && (row.UTGInspectionId == 0 || row.SyncStatus == "NOT SYNCED")).ToList();
                // Server ids are attached before measurements are loaded, so each lookup below
                // uses the attached id.
                AttachExistingServerIds(pendingInspections);
                // Preloaded measurements are what SyncItems sends, instead of it loading them
                // again.
                foreach (var item in pendingInspections)
                    item.Measurements = measurementDal.GetForInspection(item.UTGInspectionId, item.SyncId);
                if (pendingInspections.Count > 0)
                {
                    var inspectionResults = SyncItems(pendingInspections);
                    if (inspectionResults == null || inspectionResults.Any(item => item != null && item.ErrorOccured))
                    {
                        // The first errored result with a non-blank message supplies the text
                        // returned to the caller.
                        string inspectionError = inspectionResults != null
                            ? inspectionResults.Where(item => item != null && item.ErrorOccured).Select(item => item.ErrorMessage).FirstOrDefault(text => !string.IsNullOrWhiteSpace(text))
                            : null;
                        return string.IsNullOrWhiteSpace(inspectionError)
                            ? error + " inspection was not saved on the server."
                            : inspectionError;
                    }
                    foreach (var result in inspectionResults)
                    {
                        if (result == null || result.ErrorOccured)
                            continue;
                        int.TryParse(result.EntityId, out int savedId);
                        if (savedId <= 0 || string.IsNullOrWhiteSpace(result.SyncId))
                            continue;
                        // Pictures saved offline point at the inspection through its SyncId; this
                        // gives them the new server id.
                        StampPictureParentId(savedId, result.SyncId);
                    }
                }
                // A second pass by join covers unsynced pictures whose inspection already had a
                // server id, including those from earlier runs or with no new result here.
                StampPictureParentIdsFromInspections(_subcategoryId);

                // Soft-deleted measurement and inspection rows are removed locally only after the
                // server work succeeded; an earlier return leaves them for the next run.
                foreach (var item in pendingMeasurementDeletes)
                    measurementDal.DeleteSoftDeleted(item);

                foreach (var item in pendingInspectionDeletes)
                    DeleteLocal(item, measurementDal, pictureDal, _subcategoryId);

                // Only pictures whose parent has a server id are uploaded; the rest stay pending.
                var pendingPictures = pictureDal.GetPendingUploads(_subcategoryId)
                    .Where(pic => pic != null && pic.UTGInspectionId > 0)
                    .ToList();
                if (pendingPictures.Count > 0)
                {
                    var results = pictureDal.SyncItems(pendingPictures);
                    if (results == null || results.Any(item => item != null && item.ErrorOccured))
                    {
                        string pictureError = results != null
                            ? results.Where(item => item != null && item.ErrorOccured).Select(item => item.ErrorMessage).FirstOrDefault(text => !string.IsNullOrWhiteSpace(text))
                            : null;
                        return string.IsNullOrWhiteSpace(pictureError)
                            ? "Error uploading " + error + " images."
                            : pictureError;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTGInspectionsUTGInspectionDAL.SyncPending()", false);
                return ex.Message;
            }
        }

        /// <summary>
        /// Deletes the children first, then the inspection row by server id or SyncId within the
        /// subcategory.
        /// </summary>
        private static void DeleteLocal(UTGInspectionModel item, UTGMeasurementDAL measurements, UTGItemPictureDAL pictures, int subcategoryId)
        {
            measurements.DeleteForInspection(item);
            pictures.DeleteForInspection(item);
            SQLiteHelper.ExecuteQuery(
                $"DELETE FROM {TABLE_NAME} WHERE SubcategoryId = {subcategoryId} AND (UTGInspectionId = @UTGInspectionId OR SyncId = @SyncId)",
                new List<System.Data.SQLite.SQLiteParameter>
                {
                    new System.Data.SQLite.SQLiteParameter("@UTGInspectionId", item.UTGInspectionId),
                    new System.Data.SQLite.SQLiteParameter("@SyncId", item.SyncId ?? string.Empty)
                });
        }

        /// <summary>
        /// Replaces children rather than merging them. A null list leaves the stored rows
        /// untouched, while an empty list deletes them all.
        /// </summary>
        private static void SaveChildren(UTGInspectionModel model, bool fromServer)
        {
            if (model.Measurements != null)
            {
                var dal = new UTGMeasurementDAL();
                dal.DeleteForInspection(model);
                foreach (var row in model.Measurements)
                    dal.Insert(row, model, fromServer);
            }
            if (model.Pictures != null)
            {
                var dal = new UTGItemPictureDAL();
                dal.DeleteForInspection(model);
                foreach (var row in model.Pictures)
                    dal.Insert(row, model, fromServer);
            }
        }

        /// <summary>
        /// Sets the server parent id on every picture whose UTGItemMasterId, read as text, or whose
        /// InspectionSyncId equals the inspection SyncId, and fills a blank InspectionSyncId. A
        /// non-positive id or a blank SyncId does nothing.
        /// </summary>
        public static void StampPictureParentId(int entityId, string inspectionSyncId)
        {
            if (entityId <= 0 || string.IsNullOrWhiteSpace(inspectionSyncId))
                return;
            SQLiteHelper.ExecuteQuery(@"UPDATE UTG_InspectionItem_Pictures
                  SET UTGInspectionId = @UTGInspectionId,
                      InspectionSyncId = CASE
                          WHEN InspectionSyncId IS NULL OR InspectionSyncId = '' THEN @SyncId
                          ELSE InspectionSyncId END
                  WHERE CAST(UTGItemMasterId AS TEXT) = @SyncId
                     OR InspectionSyncId = @SyncId",
                new List<System.Data.SQLite.SQLiteParameter>
                {
                    new System.Data.SQLite.SQLiteParameter("@UTGInspectionId", entityId),
                    new System.Data.SQLite.SQLiteParameter("@SyncId", inspectionSyncId)
                });
        }

        /// <summary>
        /// Updates only unsynced pictures with no server parent id. The EXISTS guard skips pictures
        /// without a matching inspection; otherwise the subquery would yield NULL and overwrite the
        /// column. When several inspections match, LIMIT 1 takes one.
        /// </summary>
        private static void StampPictureParentIdsFromInspections(int subcategoryId)
        {
            SQLiteHelper.ExecuteQuery(@"UPDATE UTG_InspectionItem_Pictures
                  SET UTGInspectionId = (
                      SELECT i.UTGInspectionId
                      FROM UTGInspections i
                      WHERE i.SubcategoryId = @SubcategoryId
                        AND IFNULL(i.UTGInspectionId, 0) > 0
                        AND (
                            CAST(i.SyncId AS TEXT) = CAST(UTG_InspectionItem_Pictures.UTGItemMasterId AS TEXT)
                            OR i.SyncId = UTG_InspectionItem_Pictures.InspectionSyncId
                        )
                      LIMIT 1
                  )
                  WHERE IFNULL(UTGInspectionId, 0) <= 0
                    AND SyncStatus = 'NOT SYNCED'
                    AND EXISTS (
                      SELECT 1 FROM UTGInspections i
                      WHERE i.SubcategoryId = @SubcategoryId
                        AND IFNULL(i.UTGInspectionId, 0) > 0
                        AND (
                            CAST(i.SyncId AS TEXT) = CAST(UTG_InspectionItem_Pictures.UTGItemMasterId AS TEXT)
                            OR i.SyncId = UTG_InspectionItem_Pictures.InspectionSyncId
                        )
                    )",
                new List<System.Data.SQLite.SQLiteParameter>
                {
                    new System.Data.SQLite.SQLiteParameter("@SubcategoryId", subcategoryId)
                });
        }
    }
}
