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
    /// Local store and server sync for inspectors' rope-access hours. LocalIRATAExpId is the local
    /// key and IRATAExpId is the server's.
    /// </summary>
    public class IRATAHoursDAL
    {
        #region Private Property
        private const string TABLE_NAME = "IRATAHours";
        #endregion

        #region Public Methods
        /// <summary>
        /// This method add or update IRATAHours in local DB
        /// </summary>
        /// <param name="list"></param>
        /// <returns>  1 if saved successfully, 0 otherwise</returns>
        public int BulkInsertUpdate(List<IRATAHoursModel> list)
        {
            int result = 0;
            try
            {              
                foreach (var model in list)
                {
                    // Only SyncId is defaulted here, to the server IRATAExpId, as the local id is
                    // not sent and is still 0. Unlike the other bulk saves, audit fields are
                    // stored exactly as they are given.
                    model.SyncId = model.SyncId != null ? model.SyncId : model.IRATAExpId.ToString();
                }
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, "IRATAHours.BulkInsertUpdate()", false);
            }
            return result;
        }

        
        /// <summary>
        /// This method add or update IRATAHours in local DB
        /// </summary>
        /// <param name="model"></param>
        /// <returns>  1 if saved successfully, 0 otherwise</returns>
        public int InsertUpdate(IRATAHoursModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.LocalIRATAExpId.ToString();
                model.IsUpdated = 1;
                // The branch depends only on LocalIRATAExpId. The result of Exists does not affect
                // the choice.
                var exists = SQLite.Exists(TABLE_NAME, model.LocalIRATAExpId);
                if (model.LocalIRATAExpId > 0)
                {
                    //update if IRATAHoursModel exists
                    object update = SQLite.Update(TABLE_NAME, model);
                    // Returns 1 for a non-null update result and 0 otherwise.
                    result = update != null ? ++result : result;
                }
                else
                {
                    //insert if not exists
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;

                    // The new local key is stored on the model so that later saves of the same
                    // object update the row.
                    model.LocalIRATAExpId = SQLite.Insert(TABLE_NAME, model, true);
                    result = model.LocalIRATAExpId > 0 ? ++result : result;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, "IRATAHours.InsertUpdate()", false);
            }
            return result;
        }


        /// <summary>
        /// Deleta All record from IRATAHours
        /// </summary>
        /// <returns>returns total number of records deleted</returns>
        public int Clear()
        {
            // Removes every row, including pending edits that have not yet been synced.
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// This method delete record from IRATAHours based on localId
        /// </summary>
        /// <param name="localId">localId to be deleted</param>
        /// <returns>  1 if successfully delete</returns>
        public int Delete(int localId)
        {
            // This is a soft delete. The row stays in place so SyncDelete can send it to the
            // server, and is only removed after the server accepts the delete.
            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();

                // Clearing SyncId while setting IsUpdated marks the row as a pending deletion
                // rather than a pending edit.
                var query = @"
            UPDATE IRATAHours 
            SET IsDeleted = 1, 
                SyncId = NULL,
                IsUpdated = 1
            WHERE LocalIRATAExpId = @id";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@id", localId);
                    // Returns the number of rows affected, which is 0 when no row has that local
                    // key.
                    return command.ExecuteNonQuery();
                }
            }
        }


        /// <summary>
        /// This method get all IRATAHours from local DB
        /// </summary>
        /// <param name="model">List results filter with model parameter</param>
        /// <returns> List of <see cref="IRATAHoursModel"/></returns>
        public List<IRATAHoursModel> Get(IRATAHoursModel model = null)
        {
            var list = new List<IRATAHoursModel>();
            try
            {
                // Passing a null model returns every row, including soft-deleted ones. On an
                // exception the list is empty.
                list = SQLite.GetAll<IRATAHoursModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, "IRATAHours.Get()", false);
            }
            return list;
        }

        /// <summary>
        /// this method fetch all IRATAHours from Api
        /// </summary>
        /// <returns>false if faiels</returns>
        public IRATAHoursListResponse Fetch(int inspectorId)
        {
            // Starts as an empty list, so a failed fetch still returns a usable object.
            IRATAHoursListResponse response = new IRATAHoursListResponse { InspIRATAExpList = new List<IRATAHoursModel>() };
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                    {
                        { "inspectorId", inspectorId }
                    };
                var result = ApiHelper.Execute<IRATAHoursListResponse>("api/IRATAExp/getIRATAExp", Method.GET, parameters: parameters);
                if (result.Success)
                {
                    response = result;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, "IRATAHours.Fetch()", false);
            }
            return response;
        }
        /// <summary>
        /// Bulk Syncs provided list of IRATAHours to server and submit success and error status of each submit rows.
        /// </summary>
        /// <param name="list"></param>
        /// <returns> count of sent rows if success, 0 if failed or no pending items to sync</returns>
        public int Sync(List<IRATAHoursModel> list)
        {
            // Unlike the other syncs, this returns 0 on an exception, so an error looks the same
            // as nothing being sent.
            int count = 0;
            try
            {
                foreach (var item in list)
                {
                    if (item.IRATAExpId == 0)
                        item.IRATAExpId = 0;
                }

                //prepare payload so server can recognize
                Dictionary<string, List<IRATAHoursModel>> request = new Dictionary<string, List<IRATAHoursModel>>();
                // The list is wrapped under the key "InspIRATAExpList". That key is the property
                // name the server reads.
                request.Add("InspIRATAExpList", list);

                string json = JsonConvert.SerializeObject(request);
                var result = ApiHelper.Execute<List<SyncResult>>("api/IRATAExp/saveIRATAExp", Method.POST, json);
                // Each result links the SyncId that was sent to the server's IRATAExpId.
                foreach (SyncResult item in result)
                {
                    if (item.ErrorOccured)
                    {
                        // Failures are logged and stored, and the local row keeps IsUpdated, so it
                        // is retried later.
                        CommonMethods.LogError($"Sync error for entity {item.EntityName}, SyncId {item.SyncId}", "IRATAHoursDAL.Sync", false);
                        item.Save();
                        continue;
                    }

                    count++;

                    var errors = new SyncResult().GetAll();
                    // This removes only the stored error with the same entity name and SyncId.
                    errors = errors.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList(); //deleting from local storage if success
                    new SyncResult().SaveAll(errors); // Safest approach is to remove it from our storage even if it is success or failed now
                    // Writes the server id into IRATAExpId for the row with this SyncId, which
                    // marks it as synced.
                    SQLite.UpdateSyncResult(TABLE_NAME, "IRATAExpId", item.EntityId, item.SyncId);
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, "IRATAHours.Sync()", false);
                count = 0;
            }
            return count;
        }


        /// <summary>
        /// Sends soft-deleted rows to the server. Returns the number of confirmed deletes, or -1
        /// when an exception occurs.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int count = 0;
            try
            {
                // The list is wrapped under the key "Ids", which is the name the server reads.
                var request = new Dictionary<string, object> { { "Ids", list } };
                string json = JsonConvert.SerializeObject(request);
                var result = ApiHelper.Execute<List<SyncResult>>("api/IRATAExp/deleteIRATAExp", Method.POST, json);
                foreach (SyncResult item in result)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }

                    count++;
                    var errors = new SyncResult().GetAll();
                    errors = errors.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList(); //deleting from local storage if success
                    new SyncResult().SaveAll(errors); // Safest approach is to remove it from our storage even if it is success or failed now
                    // The local row is removed only once the server confirms the delete. The match
                    // is on the server number.
                    string query = "DELETE FROM  IRATAHours where IRATAExpId = @entityId;";
                    int effectedRows = SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter> { new SQLiteParameter("@entityId", item.EntityId) });
                }

            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, "IRATAHours.Sync()", false);
                count = -1;
            }
            return count;
        }

        #endregion
    }
}
