/*
 * Mirrors pipe detail records between the server and a local SQLite table named PipeDetail. Fetch
 * downloads records, BulkInsertUpdate fills in missing audit fields and stores them, and
 * InsertUpdate saves a single local edit flagged with IsUpdated = 1. Sync posts request models to
 * the server; for each accepted item it clears the matching stored SyncResult and passes the
 * server's id to UpdateSyncResult, while rejected items are saved as SyncResult records. Errors
 * are logged through CommonMethods.LogError and become 0, null, -1 or an empty response, depending
 * on the method.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class PipeDetail
    {
        const string TABLE_NAME = "PipeDetail";

        /// <summary>
        /// To Insert or Update records in local sqlite db.
        /// </summary>
        public int BulkInsertUpdate(List<PipeDetailModel> list)
        {
            int count = 0;

            try
            {
                // Audit fields are filled only where missing, so values that arrive from the
                // server are kept: a record whose CreatedOn is already set keeps it, while one
                // with null gets the current local time. ModifiedBy and CreatedBy fall back to the
                // logged-in user id.
                foreach (var model in list)
                {
                    model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                    if (model.ModifiedOn == null)
                    {
                        model.ModifiedOn = DateTime.Now;
                    }

                    // Gives every stored row a SyncId; a record with PipeDetailId 42 and no SyncId
                    // gets "42".
                    model.SyncId = model.SyncId != null ? model.SyncId : model.PipeDetailId.ToString();

                    if (model.CreatedOn == null)
                    {
                        model.CreatedOn = DateTime.Now;
                    }
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                }

                // All stamping is done before this single call; if anything throws, the error is
                // logged and 0 is returned.
                count = SQLite.BulkInsert<PipeDetailModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "PipeDetail.BulkInsertUpdate()");
            }
            return count;
        }

        /// <summary>
        /// To Insert or Update record in local sqlite db.
        /// </summary>
        public int InsertUpdate(PipeDetailModel model)
        {
            int count = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                // Unlike the bulk path, ModifiedOn is always overwritten with the current time
                // here.
                model.ModifiedOn = DateTime.Now;

                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;

                model.SyncId = model.SyncId != null ? model.SyncId : model.PipeDetailId.ToString();
                // IsUpdated = 1 marks the row as changed locally.
                model.IsUpdated = 1;

                var Exists = SQLite.Exists(TABLE_NAME, model.PipeDetailId);

                // Id decides between the two paths. A positive Id updates the existing row; 0 or
                // less inserts a new row and stores the returned key on the model. The result is 1
                // on success and 0 otherwise.
                if (model.Id > 0)
                {
                    var Updated = SQLite.Update<PipeDetail>(TABLE_NAME, model);
                    if (Updated != null)
                        count++;
                }
                else
                {
                    // CreatedOn and CreatedBy are stamped only on insert, so updates keep the
                    // original creation data.
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;

                    model.Id = SQLite.Insert<PipeDetail>(TABLE_NAME, model, true);
                    count = model.Id > 0 ? count + 1 : count;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "PipeDetail.InserUpdate()");
            }
            return count;
        }

        /// <summary>
        /// Clears the entire PipeDetail table.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// To Delete record by id.
        /// </summary>
        public int Delete(int id)
        {
            // Only PipeDetailId is set on the model handed to Delete; exceptions are not caught
            // here.
            return SQLite.Delete(new PipeDetailModel { PipeDetailId = id });
        }

        /// <summary>
        /// Fetches all records from server.
        /// </summary>
        public PipeDetailListResponse Fetch(int pageNumber = 1, int maxRecords = 10, int standardId = 0, DateTime? lastSyned = null, string orderBy = "CreatedOn", string sortMethod = "DESC")
        {
            // This default, with an empty list, is returned when the call throws or reports
            // Success as false.
            PipeDetailListResponse response = new PipeDetailListResponse
            {
                PipeDetailsList = new List<PipeDetailModel>()
            };

            try
            {
                var parameters = new Dictionary<string, dynamic>
                {
                    { "maxrecords", maxRecords }
                };

                PipeDetailListResponse _response = ApiHelper.Execute<PipeDetailListResponse>("api/PipeDetails/getPipeDetailsForMobile", Method.GET, "", parameters);
                // If Execute returns null, reading Success throws; the catch below handles it and
                // the empty default is kept.
                if (_response.Success)
                {
                    response = _response;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "PipeDetail.GetUnSync()");
            }
            return response;
        }

        /// <summary>
        /// Gets records from local sqlite db ordered by PipeDetailId.
        /// </summary>
        public List<PipeDetailModel> Get(PipeDetailModel model)
        {
            try
            {
                List<PipeDetailModel> list = new List<PipeDetailModel>();
                list = SQLite.GetAll<PipeDetailModel>(TABLE_NAME, model);

                // The rows are sorted in memory by PipeDetailId, ascending, after they are loaded.
                var _list = list.OrderBy(x => x.PipeDetailId).ToList();
                return _list;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "PipeDetail.Get(model)");
                return null;
            }
        }

        /// <summary>
        /// Sync unsync records with server
        /// </summary>
        public int Sync(List<ApiManager.Requests.PipeDetailRequestModel> list)
        {
            int count = 0;
            try
            {
                var parameters = new Dictionary<string, List<ApiManager.Requests.PipeDetailRequestModel>>();
                parameters.Add("PipeDetailsList", list);
                // The body is a JSON object with one property, PipeDetailsList, that holds the
                // whole list.
                var body = Newtonsoft.Json.JsonConvert.SerializeObject(parameters);
                List<SyncResult> resList = ApiHelper.Execute<List<SyncResult>>("api/PipeDetails/savePipeDetailsForMobile", Method.POST, body);

                // Each result is handled separately. A failed item is saved as a SyncResult and
                // not counted.
                foreach (var item in resList)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }
                    else
                    {
                        count++;
                        // For a success, every stored SyncResult with the same SyncId and
                        // EntityName is removed and the rest are saved back. For example, stored
                        // {A,PipeDetail}, {A,Other} and {B,PipeDetail} with item A/PipeDetail
                        // leave {A,Other} and {B,PipeDetail}.
                        var results = new SyncResult().GetAll();
                        results = results.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(results);
                        // Passes the PipeDetailId column, the server's EntityId and the item's
                        // SyncId to the helper for the local row.
                        SQLite.UpdateSyncResult(TABLE_NAME, "PipeDetailId", item.EntityId, item.SyncId);
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "PipeDetail.Sync()");
                // -1 separates a failed request from zero successes. A null resList also ends up
                // here, because the foreach throws on it.
                count = -1;
            }

            return count;
        }
    }
}
