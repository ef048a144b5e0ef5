/*
 * Keeps daily meeting records in a local SQLite table keyed by LocalDailyMeetingId, with
 * DailyMeetingId holding the id the server returns. Local saves set IsUpdated so Count(true) finds
 * them. Sync posts them and, for each accepted result, passes the server id to UpdateSyncResult.
 * It then rewrites the meeting id on rows in Daily_Meeting_Pictures and DailyWrokScope that point
 * at the local id. SyncDelete removes local rows only after the server accepts their deletion.
 * Fetch pulls meetings for one job from the API.
 */
using ApiManager.Response;
using LiftingGear_Windows.Classes;
using DORVERIX.Entities;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class DailyMeetingDAL
    {
        private const string TABLE_NAME = "DailyMeeting";

        /// <summary>
        /// Fills unset audit fields in place before one BulkInsert call. Existing ModifiedOn and
        /// CreatedOn values are kept, and IsUpdated is left as given. Errors are logged and return
        /// 0.
        /// </summary>
        public int BulkInsertUpdate(List<DailyMeetingModel> list)
        {
            int result = 0;
            try
            {
                foreach (var item in list)
                {
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    if (item.ModifiedOn == null)
                    {
                        item.ModifiedOn = DateTime.Now;
                    }
                    // SyncId falls back to DailyMeetingId as text.
                    item.SyncId = item.SyncId != null ? item.SyncId : item.DailyMeetingId.ToString();
                    if (item.CreatedOn == null)
                    {
                        item.CreatedOn = DateTime.Now;
                    }
                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                    
                }
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "DailyMeeting.BulkInsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// Keyed on LocalDailyMeetingId: above zero it updates; otherwise it inserts and stores the
        /// returned value as the local id. Returns 1 on success and 0 on failure or exception.
        /// Unlike the media table, SyncId is not rewritten after insert, so a new meeting keeps the
        /// SyncId taken from DailyMeetingId.
        /// </summary>
        public int InsertUpdate(DailyMeetingModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.DailyMeetingId.ToString();
                model.IsUpdated = 1;
                bool found = SQLite.Exists(TABLE_NAME, model.LocalDailyMeetingId);
                if (model.LocalDailyMeetingId > 0)
                {
                    var outParam = SQLite.Update(TABLE_NAME, model);

                    if (outParam != null)
                        result++;
                }
                else
                {
                    // CreatedOn and CreatedBy are set only when a new row is inserted.
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.LocalDailyMeetingId = SQLite.Insert(TABLE_NAME, model, true);
                    result = model.LocalDailyMeetingId > 0 ? result + 1 : result;
                }
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "DailyMeeting.InserUpdate()");
            }
            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Hard delete by local id, with no IsDeleted flag set. Server-side removal goes through
        /// SyncDelete. Exceptions are not caught here.
        /// </summary>
        public int Delete(int id)
        {
            var result = SQLite.Delete(TABLE_NAME, "LocalDailyMeetingId", id.ToString());
            return result;
        }

        /// <summary>
        /// Posts the deleted ids under the key Ids. For each accepted result it clears the matching
        /// stored SyncResults and deletes the local row. Returns the accepted count, or -1 on any
        /// exception, so a failure can be told apart from zero accepted.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int result = 0;
            try
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("Ids", list);
                var requestString = JsonConvert.SerializeObject(dict);
                var responseList = ApiHelper.Execute<List<SyncResult>>("api/dailyMeeting/deleteDailyMeetings", RestSharp.Method.POST, requestString);
                foreach (var item in responseList)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        result = result + 1;
                        var syncResultList = new SyncResult().GetAll();
                        syncResultList = syncResultList.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        new SyncResult().SaveAll(syncResultList);
                        // Matches on the server id DailyMeetingId, not on LocalDailyMeetingId, and
                        // passes EntityId as a parameter.
                        var deleteQuery = "DELETE FROM  DailyMeeting where DailyMeetingId = @EntityId;";
                        var deleteParameters = new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId) };
                        int resultCount = SQLiteHelper.ExecuteQuery(deleteQuery, false, true, deleteParameters);
                    }
                }
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "DailyMeeting.Sync()");
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Sends maxrecords and JobId through Execute2. Returns the response only when Success is
        /// true; otherwise it returns a response with an empty DailyMeetingList.
        /// </summary>
        public DailyMeetingResponse Fetch(int jobNo = 0, int pageNumber = 1, int maxRecords = 10000, DateTime? lastSyned = null, string orderBy = "CreatedOn", string sortMethod = "DESC")
        {
            var result = new DailyMeetingResponse() { DailyMeetingList = new List<DailyMeetingModel>() };
            try
            {
                var dict = new Dictionary<string, object>();
                dict.Add("maxrecords", maxRecords);
                dict.Add("JobId", jobNo);
                var uri = "api/dailyMeeting/getDailyMeetings";
                var response = ApiHelper.Execute2<DailyMeetingResponse>(uri, RestSharp.Method.GET, "", dict);
                if (response.Success == true)
                {
                    result = response;
                }
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "DailyMeeting.GetUnSync()");
            }
            return result;
        }

        /// <summary>
        /// Reads through GetAllDM and sorts by DailyMeetingId ascending. Unlike the other Get
        /// methods, an exception returns null rather than an empty list, so callers must check for
        /// null.
        /// </summary>
        public List<DailyMeetingModel> Get(DailyMeetingModel model)
        {
            List<DailyMeetingModel> _data = new List<DailyMeetingModel>();
            List<DailyMeetingModel> data;
            try
            {
                _data = new List<DailyMeetingModel>();
                _data = SQLite.GetAllDM<DailyMeetingModel>(TABLE_NAME, model);
                data = _data.OrderBy(x => x.DailyMeetingId).ToList();
                               
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DailyMeeting.Get(model)");
                data = null;
            }

            return data;
        }

        /// <summary>
        /// With unSync set, counts rows that have no SyncId or are flagged updated or deleted;
        /// otherwise counts all rows. Returns 0 on error.
        /// </summary>
        public int Count(bool unSync)
        {
            int result = 0;
            try
            {
                string sql = "SELECT COUNT(*) FROM DailyMeeting";
                if (unSync)
                    sql = "SELECT COUNT(*) FROM DailyMeeting WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var count = SQLite.RunQuery(sql, true);
                if (count != null)
                    result = Convert.ToInt32(count);
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "DailyMeeting.Get()");
            }
            return result;
        }

        /// <summary>
        /// Posts the list under DailyMeetingList in one request. Returns the number of accepted
        /// results, or -1 if anything throws, even after some rows were already rewritten.
        /// </summary>
        public int Sync(List<DailyMeetingModel> list)
        {
            int result = 0;
            try
            {
                Dictionary<string, List<DailyMeetingModel>> dict = new Dictionary<string, List<DailyMeetingModel>>();
                dict.Add("DailyMeetingList", list);
                var requestString = JsonConvert.SerializeObject(dict);
                var responseList = ApiHelper.Execute<List<SyncResult>>("api/dailyMeeting/saveDailyMeetings", RestSharp.Method.POST, requestString);
                foreach (var item in responseList)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        result = result + 1;
                        var syncResultList = new SyncResult().GetAll();
                        syncResultList = syncResultList.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        new SyncResult().SaveAll(syncResultList);
                        // DailyMeetingId is passed as the column that receives the server's
                        // EntityId for the row tied to this SyncId.
                        var rep = SQLite.UpdateSyncResult(TABLE_NAME, "DailyMeetingId", item.EntityId, item.SyncId);
                        //updating related tables with new id
                        var query = "Update Daily_Meeting_Pictures Set DailyMeetingId = @EntityId where LocalDailyMeetingId = @SyncId";
                        // Child rows are matched by comparing their LocalDailyMeetingId with the
                        // returned SyncId. This works only where the SyncId equals the local id
                        // stored in those child rows.
                        SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId), new SQLiteParameter("@SyncId", item.SyncId) });
                        var dailyworkScopequery = "Update DailyWrokScope Set DailyMeetingId = @EntityId where LocalDailyMeetingId = @SyncId";
                        SQLiteHelper.ExecuteQuery(dailyworkScopequery, false, true, new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId), new SQLiteParameter("@SyncId", item.SyncId) });
                    }
                }
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "DailyMeeting.Sync()");
                result = -1;
            }
            return result;
        }
    }
}
