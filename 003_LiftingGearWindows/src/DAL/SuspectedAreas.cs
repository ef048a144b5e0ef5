/*
 * Keeps the local SuspectArea table in step with the server. Server records are bulk-stored with a
 * SyncId, and local edits are stamped and then inserted or updated. Sync posts suspect-area
 * requests and then swaps local ids for the ids the server assigns in both SuspectArea and
 * ItemMaster. CheckIfSuspectAreasExists gives a case-insensitive name check. Most methods log
 * exceptions through CommonMethods.LogError and return 0 or an empty list, while Delete and
 * CheckIfSuspectAreasExists let errors reach the caller.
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
    public class SuspectedAreas
    {
        const string TABLE_NAME = "SuspectArea";

        public int BulkInsertUpdate(List<SuspectAreaModel> list)
        {
            int TotalCount = 0;
            try
            {
                foreach (var item in list)
                {
                    // A null SyncId becomes the Id as text, so Id 3 gives SyncId "3"; Sync later
                    // uses that value to find rows.
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                }

                TotalCount = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "SuspectArea.BulkInsertUpdate()", false);
            }

            return TotalCount;
        }
        /// <summary>
        /// Stamps ModifiedBy, ModifiedOn, SyncId and IsUpdated = 1 before saving. An Id above 0
        /// updates the row; otherwise CreatedOn and CreatedBy are also filled and the row is
        /// inserted. Returns 1 on success and 0 on failure or exception.
        /// </summary>
        public int InsertUpdate(SuspectAreaModel model)
        {
            int TotalCount = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;

                var RowsIfExists = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    var rows = SQLite.Update(TABLE_NAME, model);
                    if (rows != null) TotalCount++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    // The returned value becomes the model's Id, and only a positive one counts as
                    // a successful insert.
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    TotalCount =  model.Id > 0 ? TotalCount + 1 : TotalCount;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "SuspectArea.InsertUpdate()", false);
            }
            return TotalCount;
        }
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }
        public int Delete(int id)
        {
            int deletedIdsCount = SQLite.Delete(new SuspectAreaModel { Id = id }, "");
            return deletedIdsCount;
        }
        public List<SuspectAreaModel> Get(SuspectAreaModel model = null)
        {
            List<SuspectAreaModel> list = new List<SuspectAreaModel>();
            try
            {
                list = SQLite.GetAll<SuspectAreaModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "SuspectArea.Get()", false);
            }
            return list;
        }

        /// <summary>
        /// Sends only maxrecords, 10000 by default. An unsuccessful or null reply, or an exception,
        /// leaves an empty suspectAreaList rather than null.
        /// </summary>
        public SuspectAreaListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            var list = new SuspectAreaListResponse() { suspectAreaList = new List<SuspectAreaModel>() };
            try
            {
                var param = new System.Collections.Generic.Dictionary<string, object>();
                param.Add("maxrecords",maxrecords);
                SuspectAreaListResponse response = ApiHelper.Execute<SuspectAreaListResponse>("api/SuspectArea/getSuspectAreas", Method.GET, "", param);
                if (response.Success)
                {
                    list = response;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "SuspectArea.Fetch()", false);
            }
            return list;
        }

        /// <summary>
        /// Unlike the SOP sync, the request items are posted unchanged under the key
        /// suspectAreaList. The count is the number of successful results, reset to 0 by any
        /// exception, including a null result list.
        /// </summary>
        public int Sync(List<SuspectAreaRequestModel> list)
        {
            int TotalCount = 0;
            try
            {
                Dictionary<string, List<SuspectAreaRequestModel>> jsondata = new Dictionary<string, List<SuspectAreaRequestModel>>();
                jsondata.Add("suspectAreaList", list);
                string paramJSON_Details = Newtonsoft.Json.JsonConvert.SerializeObject(jsondata);

                List<SyncResult> result = ApiHelper.Execute<List<SyncResult>>("api/SuspectArea/saveSuspectArea", Method.POST, paramJSON_Details);

                foreach (var item in result)
                {
                    // Failed results are only passed to Save, so their local rows keep their
                    // current ids.
                    if (item.ErrorOccured) item.Save();
                    else
                    {
                        TotalCount++;

                        // Keeps every stored result except the one with this SyncId and
                        // EntityName and saves that set back.
                        var oldData = new SyncResult().GetAll();
                        oldData = oldData.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        new SyncResult().SaveAll(oldData);

                        SQLite.UpdateSyncResult(TABLE_NAME, "SusAreaId", item.EntityId, item.SyncId);

                        // Matches ItemMaster rows whose SusAreaId equals the SyncId value itself,
                        // so it relies on SyncId holding the old local id, as the fallbacks above
                        // produce. A row with a different SyncId leaves its ItemMaster links
                        // unchanged.
                        string query = "UPDATE ItemMaster SET SusAreaId = @EntityId WHERE SusAreaId = @SyncId";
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
                var message = ex.Message;
                CommonMethods.LogError(message, "SuspectArea.Sync()", false);
                TotalCount = 0;
            }
            return TotalCount;
        }

        /// <summary>
        /// Compares the lowercased stored names with the lowercased argument, so "Weld" and "WELD"
        /// match. A null name throws on ToLower, and connection or query errors are not caught.
        /// </summary>
        public bool CheckIfSuspectAreasExists(string suspectAreaName)
        {
            string query = @"
        SELECT COUNT(1)
        FROM SuspectArea
        WHERE LOWER(SusAreaName) = @SusAreaName
    ";

            using (var connection = new SQLiteConnection(Classes.Connections.GetSqliteConnection()))
            {
                connection.Open();

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@SusAreaName", suspectAreaName.ToLower());

                    // COUNT(1) always yields one row, so ExecuteScalar returns a number and any
                    // value above 0 means at least one match.
                    bool exists = Convert.ToInt32(command.ExecuteScalar()) > 0;
                    return exists;
                }
            }
        }

    }
}
