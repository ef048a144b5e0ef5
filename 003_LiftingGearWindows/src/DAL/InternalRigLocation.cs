/*
 * Keeps the local SQLite table of internal rig locations in step with the server API. Local edits
 * go through InsertUpdate or BulkInsertUpdate, which fill in audit and sync fields before writing.
 * Fetch pulls one rig's locations from the API, and Sync pushes a caller-built request. For each
 * successful result, Sync writes the server id back into this table and into Location and
 * ItemMaster rows that still carry the local id. Most methods log failures through LogError and
 * report them through their return value; Clear and Delete have no try/catch, so their exceptions
 * reach the caller.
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
using static LiftingGear_Windows.Classes.CommonMethods;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Data-access class for the InternalRigLocation table; it holds no state beyond the table
    /// name.
    /// </summary>
    public class InternalRigLocation
    {
        #region Private Property
        private const string TABLE_NAME = "InternalRigLocation";
        #endregion

        /// <summary>
        /// This method add or update InternalRigLocation in local DB
        /// </summary>
        /// <param name="list"></param>
        /// <returns>  1 if saved successfully, 0 otherwise</returns>
        public int BulkInsertUpdate(List<InternalRigLocationModel> list)
        {
            int result = 0;
            try
            {
                // Each model gets defaults only where a field is missing, so values already sent
                // by the server are kept. SyncId falls back to the server Id, and CreatedBy is
                // left as given.
                foreach (var model in list)
                {
                    model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                    if (model.ModifiedOn == null)
                        model.ModifiedOn = DateTime.Now;
                    model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                    if (model.CreatedOn == null)
                        model.CreatedOn = DateTime.Now;
                }
                // The whole list is written in one BulkInsert call, and its return value becomes
                // the method's result.
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, $"InternalRigLocation.BulkInsertUpdate()", false);
            }
            return result;
        }

        /// <summary>
        /// This method add or update InternalRigLocation in local DB
        /// </summary>
        /// <param name="model"></param>
        /// <returns>  1 if saved successfully, 0 otherwise</returns>
        public int InsertUpdate(InternalRigLocationModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                // ModifiedOn is always overwritten here, unlike BulkInsertUpdate, which keeps an
                // existing value.
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                // IsUpdated = 1 marks the row as a local change; Sync resets it to 0 once the
                // server accepts the row.
                model.IsUpdated = 1;
                var exists = SQLite.Exists(TABLE_NAME, model.LocalId);
                // A positive LocalId means the row is already stored and is updated in place. Zero
                // or less means a new row is inserted.
                if (model.LocalId > 0)
                {
                    object update = SQLite.Update(TABLE_NAME, model);
                    result = update != null ? ++result : result;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    int lastId = SQLite.Insert(TABLE_NAME, model, true);
                    // The new row id is stored back on the model so the caller can use it right
                    // away, for example as the SyncId that Sync later matches against LocalId.
                    model.LocalId = lastId;
                    result = lastId > 0 ? ++result : result;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, $"InternalRigLocation.InsertUpdate()", false);
            }
            return result;
        }


        /// <summary>
        /// Deleta All record from InternalRigLocation
        /// </summary>
        /// <returns>returns total number of records deleted</returns>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// This method deletes record from InternalRigLocation based on id
        /// </summary>
        /// <param name="id">id to be deleted</param>
        /// <returns>  1 if successfully delete</returns>
        public int Delete(int id)
        {
            // Builds a model that carries only the Id and passes it to SQLite.Delete; any
            // exception reaches the caller.
            int result = SQLite.Delete(new InternalRigLocationModel { Id = id });
            return result;
        }


        /// <summary>
        /// This method get all InternalRigLocation from local DB
        /// </summary>
        /// <param name="model">List results filter with model parameter</param>
        /// <returns> List of <see cref="InternalRigLocationModel"/></returns>
        public List<InternalRigLocationModel> Get(InternalRigLocationModel model = null)
        {
            var list = new List<InternalRigLocationModel>();
            try
            {
                // Passing a null model is the default and means no filter. On failure the empty
                // list created above is returned, not null.
                list = SQLite.GetAll<InternalRigLocationModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, $"InternalRigLocation.Get()", false);
            }
            return list;
        }

        /// <summary>
        /// this method fetch all InternalRigLocation from Api
        /// </summary>
        /// <returns>false if faiels</returns>
        public InternalRigLocationListResponse Fetch(int rigId)
        {
            // The response starts with an empty list, so callers get a usable object when the call
            // fails, returns Success = false, or throws.
            InternalRigLocationListResponse response = new InternalRigLocationListResponse { InternalRigLocationList = new List<InternalRigLocationModel>() };
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("rigId", rigId);
                var result = ApiHelper.Execute<InternalRigLocationListResponse>("api/locations/getAllInternalRigLocations", Method.GET, parameters: parameters);
                if (result.Success)
                {
                    response = result;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, $"InternalRigLocation.Fetch()", false);
            }
            return response;
        }

        /// <summary>
        /// Bulk Syncs provided list of InternalRigLocation to server and submit success and error status of each submit rows.
        /// </summary>
        /// <param name="request"></param>
        /// <returns> count of sent rows if success, -1 if failed, 0 if no pending items to sync</returns>
        public int Sync(LocationRequestModel request)
        {
            int count = 0;
            try
            {
                string json = JsonConvert.SerializeObject(request);
                var result = ApiHelper.Execute<List<SyncResult>>("api/locations/saveLocations", Method.POST, json);
                // Each result reports one row. Failed results are stored through Save for later
                // review and are not counted.
                foreach (SyncResult item in result)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }
                    count++;
                    var errors = new SyncResult().GetAll();
                    // Stored errors are removed when they match on either SyncId or EntityId for
                    // the same entity name, and the list is rewritten only if something matched.
                    if (errors.Count(x => (x.SyncId == item.SyncId || x.EntityId == item.EntityId) && x.EntityName == item.EntityName) > 0)
                    {
                        errors.RemoveAll(x => (x.SyncId == item.SyncId || x.EntityId == item.EntityId) && x.EntityName == item.EntityName);
                        new SyncResult().SaveAll(errors);
                    }
                    // The server returns the local LocalId as SyncId. For example, LocalId 5
                    // accepted as EntityId 812 gets Id 812, SyncId 812 and IsUpdated 0.
                    string query = "update InternalRigLocation set Id = @entityId, SyncId = @entityId, IsUpdated = 0 where LocalId = @syncId";
                    SQLiteHelper.ExecuteQuery(query, false, false, new List<SQLiteParameter> { new SQLiteParameter("@entityId", item.EntityId), new SQLiteParameter("@syncId", item.SyncId) });
                    // Location rows that point at the local id (5 in the example) are repointed to
                    // the server id (812), so references survive the sync.
                    string locationQuery = "update location set internalriglocationid = @entityId where localinternallocationid = @syncId";
                    SQLiteHelper.ExecuteQuery(locationQuery, false, false, new List<SQLiteParameter> { new SQLiteParameter("@entityId", item.EntityId), new SQLiteParameter("@syncId", item.SyncId) });
                    // ItemMaster rows whose LocationId still holds the local id get the server id
                    // too.
                    string query2 = "UPDATE ItemMaster SET LocationId = @entityId WHERE LocationId = @syncId";
                    SQLiteHelper.ExecuteQuery(query2, false, false, new List<SQLiteParameter> { new SQLiteParameter("@entityId", item.EntityId), new SQLiteParameter("@syncId", item.SyncId) });
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, $"InternalRigLocation.Sync()", false);
                // Any exception makes the method return -1, even if some rows were already counted
                // and updated.
                count = -1;
            }
            return count;
        }


    }
}
