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
    /// <summary>
    /// Local store for the daily meetings' project planning work scope (the DailyWrokScope table,
    /// which SQLite maps from "WorkScope").
    /// </summary>
    public class WorkScopeDAL
    {
        const string TABLE_NAME = "WorkScope";

        /// <summary>
        /// Server rows get their WorkScopeId as SyncId. A failure is logged and returns 0.
        /// </summary>
        public int BulkInsertUpdate(List<WorkScopeModel> list)
        {
            int TotalCount = 0;
            try
            {
                foreach (var item in list)
                {
                    item.SyncId = item.SyncId != null ? item.SyncId : item.WorkScopeId.ToString();
                }

                TotalCount = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "WorkScopeDAL.BulkInsertUpdate()", false);
            }

            return TotalCount;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// The job's work scope rows. An empty list is returned when the call fails or Success is
        /// false.
        /// </summary>
        public WorkScopeListResponse Fetch(int jobNo)
        {
            var list = new WorkScopeListResponse() { DailyWorkScopeList = new List<WorkScopeModel>() };
            try
            {
                var param = new Dictionary<string, object>();
                param.Add("JobNo", jobNo);
                WorkScopeListResponse response = ApiHelper.Execute<WorkScopeListResponse>("api/dailyMeeting/getDailyWorkScope", Method.GET, "", param);
                if (response.Success)
                {
                    list = response;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "WorkScopeDAL.Fetch()", false);
            }
            return list;
        }

        /// <summary>
        /// Update when LocalWorkScopeId is positive, otherwise insert and store the new local id
        /// on the model. Returns 1 on success and 0 otherwise.
        /// </summary>
        public int InsertUpdate(WorkScopeModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.LocalWorkScopeId.ToString();
                model.IsUpdated = 1;
                if (model.LocalWorkScopeId > 0)
                {
                    object update = SQLite.Update(TABLE_NAME, model);
                    result = update != null ? ++result : result;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.LocalWorkScopeId = SQLite.Insert(TABLE_NAME, model, true);
                    result = model.LocalWorkScopeId > 0 ? ++result : result;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "WorkScopeDAL.InsertUpdate()", false);
            }
            return result;
        }

        /// <summary>
        /// Soft delete: the row stays, flagged, until SyncDelete has the server delete it.
        /// Returns the rows affected.
        /// </summary>
        public int Delete(int localId)
        {
            var query = "UPDATE DailyWrokScope SET IsDeleted = 1, IsUpdated = 1 WHERE LocalWorkScopeId = @id";
            return SQLiteHelper.ExecuteQuery(query, new List<SQLiteParameter> { new SQLiteParameter("@id", localId) });
        }

        /// <summary>
        /// Rows matching the set properties of the model, soft-deleted rows left out. An empty
        /// list on error.
        /// </summary>
        public List<WorkScopeModel> Get(WorkScopeModel model = null)
        {
            var list = new List<WorkScopeModel>();
            try
            {
                list = SQLite.GetAll<WorkScopeModel>(TABLE_NAME, model).Where(x => x.IsDeleted == 0).ToList();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "WorkScopeDAL.Get()", false);
            }
            return list;
        }

        /// <summary>
        /// Sends the rows under "DailyWorkScopeList" and writes each accepted server id into
        /// WorkScopeId, which marks the row synced. Returns the rows accepted, 0 on an exception.
        /// </summary>
        public int Sync(List<WorkScopeModel> list)
        {
            int count = 0;
            try
            {
                var request = new Dictionary<string, List<WorkScopeModel>> { { "DailyWorkScopeList", list } };
                string json = JsonConvert.SerializeObject(request);
                var result = ApiHelper.Execute<List<SyncResult>>("api/dailyMeeting/saveDailyWorkScope", Method.POST, json);
                foreach (SyncResult item in result)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }

                    count++;
                    var errors = new SyncResult().GetAll();
                    errors = errors.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                    new SyncResult().SaveAll(errors);
                    SQLite.UpdateSyncResult(TABLE_NAME, "WorkScopeId", item.EntityId, item.SyncId);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "WorkScopeDAL.Sync()", false);
                count = 0;
            }
            return count;
        }

        /// <summary>
        /// Sends the server ids of deleted rows and removes each deleted row the server confirms.
        /// Returns the confirmed deletes, or -1 on an exception.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int count = 0;
            try
            {
                var request = new Dictionary<string, object> { { "Ids", list } };
                string json = JsonConvert.SerializeObject(request);
                var result = ApiHelper.Execute<List<SyncResult>>("api/dailyMeeting/deleteDailyWorkScope", Method.POST, json);
                foreach (SyncResult item in result)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }

                    count++;
                    var errors = new SyncResult().GetAll();
                    errors = errors.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                    new SyncResult().SaveAll(errors);
                    // Only rows marked deleted go: rows not yet on the server all share WorkScopeId 0.
                    string query = "DELETE FROM DailyWrokScope WHERE WorkScopeId = @entityId AND IsDeleted = 1;";
                    SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter> { new SQLiteParameter("@entityId", item.EntityId) });
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "WorkScopeDAL.SyncDelete()", false);
                count = -1;
            }
            return count;
        }
    }
}
