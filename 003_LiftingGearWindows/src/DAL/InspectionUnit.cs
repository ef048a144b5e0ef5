/*
 * Stores inspection units in a local SQLite table and exchanges them with the server. Units reach
 * the table in batches or singly, Fetch downloads a list from the server, and Sync uploads a list,
 * then replaces each accepted unit's local reference with the server's EntityId in this table and
 * in ItemMaster. CheckIfInspectionUnitExists looks up a serial number case-insensitively with its
 * own connection. Most methods log exceptions and return a default: 0, null from Get and
 * GetUnsync, or an empty response from Fetch; Clear, Delete and CheckIfInspectionUnitExists let
 * exceptions through.
 */
using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class InspectionUnit
    {
        /// <summary>
        /// Table name used by every SQLite helper call here; the raw SQL in Sync and
        /// CheckIfInspectionUnitExists names its tables directly.
        /// </summary>
        const string TABLE_NAME = "InspectionUnits";

        /// <summary>
        /// Sets a null SyncId to InspectionUnitId as text (InspectionUnitId 15 gives "15"),
        /// changing the caller's items, then inserts the list in one BulkInsert call. No audit
        /// fields are filled here. Returns the inserted count, or 0 after a logged exception.
        /// </summary>
        public int BulkInsertUpdate(List<InspectionUnitModel> list)
        {
            int recordsInserted = 0;
            try
            {
                foreach (var item in list)
                {
                    item.SyncId = item.SyncId != null ? item.SyncId : item.InspectionUnitId.ToString();
                }
                recordsInserted = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "InspectionUnits.BulkInsertUpdate()");
            }
            return recordsInserted;
        }

        /// <summary>
        /// Sets IsUpdated to 1 on both paths, then updates when the local Id is positive or inserts
        /// and stores the new row id otherwise. SyncId defaults to InspectionUnitId as text.
        /// Returns 1 when the write reports success, else 0.
        /// </summary>
        public int InsertUpdate(InspectionUnitModel model)
        {
            int recordsInserted = 0;
            try
            {
                model.SyncId = model.SyncId != null ? model.SyncId : model.InspectionUnitId.ToString();
                model.IsUpdated = 1;
                var exists = SQLite.Exists(TABLE_NAME, model.InspectionUnitId);
                if (model.Id > 0)
                {
                    var isSaved = SQLite.Update(TABLE_NAME, model);
                    if (isSaved != null) recordsInserted++;
                }
                else
                {
                    model.Id = SQLite.Insert(TABLE_NAME, model);
                    recordsInserted = model.Id > 0 ? recordsInserted + 1 : recordsInserted;
                }
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "InspectionUnits.InsertUpdate()");
            }
            return recordsInserted;

        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Deletes by InspectionUnitId, not the local Id, using a model carrying only that field;
        /// exceptions are not caught.
        /// </summary>
        public int Delete(int id)
        {
            int recordsDeleted = SQLite.Delete(new InspectionUnitModel()
            {
                InspectionUnitId = id
            });
            return recordsDeleted;
        }

        /// <summary>
        /// Returns null, not an empty list, when the read fails, so callers must check for null.
        /// </summary>
        public List<InspectionUnitModel> Get(InspectionUnitModel model = null)
        {
            try
            {
                List<InspectionUnitModel> list = new List<InspectionUnitModel>();
                list = SQLite.GetAll<InspectionUnitModel>(TABLE_NAME, model);
                return list;
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "InspectionUnits.Get()");
                return null;
            }
        }

        /// <summary>
        /// Which rows count as unsynced is decided inside SQLite.GetUnsync; returns null on
        /// failure.
        /// </summary>
        public List<InspectionUnitModel> GetUnsync()
        {
            try
            {
                List<InspectionUnitModel> list = new List<InspectionUnitModel>();
                list = SQLite.GetUnsync<InspectionUnitModel>(TABLE_NAME);
                return list;
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "InspectionUnits.GetUnsync()");
                return null;
            }
        }

        /// <summary>
        /// Starts from a response with an empty list and replaces it with the server's response
        /// only when Success is true, so a failed call or an exception yields the empty default.
        /// The request carries only maxrecords as a parameter.
        /// </summary>
        public InspectionUnitListResponse Fetch(int pageNumber = 1, int maxRecords = 10, int unitId = 0, DateTime? lastSynced = null, string searchWord = "")
        {
            InspectionUnitListResponse Inspectionunit = new InspectionUnitListResponse() { InspectionUnitList = new List<InspectionUnitModel>() };

            if (lastSynced != null)
            {
                lastSynced = lastSynced.Value.AddDays(-1);
            }
            try
            {
                Dictionary<string, Object> parametersDic = new Dictionary<string, Object>();

                //maxrecords
                parametersDic.Add("maxrecords", maxRecords);

                InspectionUnitListResponse inspectionunitlist = ApiHelper.Execute<InspectionUnitListResponse>("api/inspectionUnits/getAllInspectionUnits", Method.GET, "", parametersDic);

                if (inspectionunitlist.Success)
                {
                    Inspectionunit = inspectionunitlist;
                }
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "InspectionUnits.Fetch()");
            }
            return Inspectionunit;
        }

        /// <summary>
        /// SyncId is overwritten, not defaulted: a unit with a positive InspectionUnitId sends
        /// that, otherwise the local Id, e.g. Id 3 with InspectionUnitId 0 sends "3". The list is
        /// copied into InspectionUnitRequestModel and posted under InspectionUnitList. Each
        /// accepted result is counted, dropped from the stored SyncResult set and its EntityId
        /// applied locally; failed results are stored through Save. An exception returns 0, the
        /// same value as nothing synced.
        /// </summary>
        public int Sync(List<InspectionUnitModel> list)
        {
            int recordsInserted = 0;
            try
            {
                foreach (var item in list)
                {
                    if (item.InspectionUnitId <= 0) item.SyncId = item.Id.ToString();
                    else item.SyncId = item.InspectionUnitId.ToString();
                }
                List<InspectionUnitRequestModel> requestModel = CommonMethods.CopyToList<InspectionUnitRequestModel>(list);
                Dictionary<string, List<InspectionUnitRequestModel>> model = new Dictionary<string, List<InspectionUnitRequestModel>>();
                model.Add("InspectionUnitList", requestModel);
                var data = JsonConvert.SerializeObject(model);
                var result = ApiHelper.Execute<List<SyncResult>>("api/inspectionUnits/saveInspectionUnit", Method.POST, data);
                foreach (var item in result)
                {
                    if (item.ErrorOccured) item.Save();
                    else
                    {
                        recordsInserted++;
                        // Rewrites the stored SyncResult set without this entity's entry, clearing
                        // any record kept from an earlier failed attempt.
                        var partialSyncData = new SyncResult().GetAll();
                        partialSyncData = partialSyncData.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        new SyncResult().SaveAll(partialSyncData);
                        SQLite.UpdateSyncResult(TABLE_NAME, "InspectionUnitId", item.EntityId, item.SyncId);
                        // ItemMaster rows saved against a unit before upload hold its SyncId in
                        // InspectionUnitId; this repoints them to the server id.
                        var query = "UPDATE ItemMaster SET InspectionUnitId = @EntityId WHERE InspectionUnitId = @SyncId";
                        var parameters = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@EntityId", item.EntityId),
                            new SQLiteParameter("@SyncId", item.SyncId)
                        };
                        SQLiteHelper.ExecuteQuery(query, false, true, parameters);
                    }
                }
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "InspectionUnits.Sync()");
                recordsInserted = 0;
            }
            return recordsInserted;
        }

        /// <summary>
        /// Compares lower-cased serial numbers on both sides, so "AB12" and "ab12" match, across
        /// every row in the table. A null unitSerialNumber throws on ToLower, and database errors
        /// are not caught.
        /// </summary>
        public bool CheckIfInspectionUnitExists(string unitSerialNumber)
        {
            string query = @"
        SELECT COUNT(1)
        FROM InspectionUnits
        WHERE LOWER(UnitSerialNumber) = @UnitSerialNumber
    ";

            // Opens its own connection rather than going through the SQLite helper; the using
            // blocks close it when the result is returned.
            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@UnitSerialNumber", unitSerialNumber.ToLower());
                    var isDuplicate = Convert.ToInt32(command.ExecuteScalar()) > 0;
                    return isDuplicate;
                }
            }
        }
    }
}
