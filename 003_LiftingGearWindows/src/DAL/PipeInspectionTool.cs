/*
 * Mirrors pipe inspection tool records between the server and the local SQLite table
 * Pipe_Inspection_Tool. Fetch downloads the server list, BulkInsertUpdate fills in missing audit
 * fields and a SyncId and stores the batch, and InsertUpdate saves one local change with IsUpdated
 * = 1. Sync sends request objects to the server and, for each accepted item, clears its stored
 * SyncResult and passes the server id to UpdateSyncResult; items the server rejects are kept as
 * SyncResult records. Failures are logged and turned into 0, null, -1 or an empty response instead
 * of being thrown.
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
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class PipeInspectionTool : BaseModel
    {
        const string TABLE_NAME = "Pipe_Inspection_Tool";

        /// <summary>
        /// To Insert or Update records in local sqlite db.
        /// </summary>
        public int BulkInsertUpdate(List<PipeInspectionToolModel> list)
        {
            int count = 0;

            try
            {
                // Only missing values are filled: a server record that already has ModifiedOn or
                // CreatedOn keeps it, and a null one gets DateTime.Now. User fields fall back to
                // the logged-in user id.
                foreach (var model in list)
                {
                    model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                    if (model.ModifiedOn == null)
                    {
                        model.ModifiedOn = DateTime.Now;
                    }

                    // SyncId falls back to InspectionToolId as text, so tool 15 with no SyncId
                    // gets "15".
                    model.SyncId = model.SyncId != null ? model.SyncId : model.InspectionToolId.ToString();

                    if (model.CreatedOn == null)
                    {
                        model.CreatedOn = DateTime.Now;
                    }
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                }

                // The whole batch is written in one call once every model has been stamped; on an
                // exception 0 is returned after logging.
                count = SQLite.BulkInsert<PipeInspectionToolModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Pipe_Inspection_Tool.Sync()");
            }

            return count;
        }

        /// <summary>
        /// To Insert or Update record in local sqlite db.
        /// </summary>
        public int InsertUpdate(PipeInspectionToolModel model)
        {
            int count = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                // ModifiedOn is refreshed on every save, whatever value the model had.
                model.ModifiedOn = DateTime.Now;

                model.SyncId = model.SyncId != null ? model.SyncId : model.InspectionToolId.ToString();
                // Flags the row as changed locally.
                model.IsUpdated = 1;

                var Exists = SQLite.Exists(TABLE_NAME, model.InspectionToolId);

                // A positive Id means the row already exists and is updated; otherwise a new row
                // is inserted and its key is written back to model.Id. The count ends at 1 only
                // when the update result is non-null or the new key is positive.
                if (model.Id > 0)
                {
                    var Updated = SQLite.Update<PipeInspectionToolModel>(TABLE_NAME, model);
                    if (Updated != null)
                        count++;
                }
                else
                {
                    // Creation fields are set only for new rows.
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.Id = SQLite.Insert<PipeDetail>(TABLE_NAME, model, true);
                    count = model.Id > 0 ? count + 1 : count;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Pipe_Inspection_Tool.Sync()");
            }
            return count;
        }

        /// <summary>
        /// Clears the entire Pipe_Inspection_Tool table.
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
            // The model passed to Delete carries only InspectionToolId; errors are not caught.
            return SQLite.Delete(new PipeInspectionToolModel { InspectionToolId = id });
        }

        public List<PipeInspectionToolModel> Get(PipeInspectionToolModel model)
        {
            try
            {
                List<PipeInspectionToolModel> list = new List<PipeInspectionToolModel>();
                list = SQLite.GetAll<PipeInspectionToolModel>(TABLE_NAME, model);
                // Rows come back in the helper's order, with no sorting here; on failure this
                // returns null.
                return list;
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Pipe_Inspection_Tool.Get()");
                return null;
            }
        }

        /// <summary>
        /// Fetches latest list from server.
        /// </summary>
        public PipeInspectionToolListResponse Fetch(string userId, int pagenumber = 1, int maxrecords = 10000)
        {
            // An empty response object is the fallback for exceptions and for replies with Success
            // set to false.
            PipeInspectionToolListResponse response = new PipeInspectionToolListResponse
            {
                PipeInspectionToolList = new List<PipeInspectionToolModel>()
            };

            try
            {
                // maxrecords is the only value placed in the request parameters.
                var parameters = new Dictionary<string, dynamic>
                {
                    { "maxrecords", maxrecords }
                };

                PipeInspectionToolListResponse _response = ApiHelper.Execute<PipeInspectionToolListResponse>("api/PipeInspectionTools/GetPipeInspectionToolsForMobile", Method.GET, "", parameters);
                // A null reply makes this line throw, and the catch keeps the empty fallback.
                if (_response.Success)
                {
                    response = _response;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Pipe_Inspection_Tool.Fetch()");
            }
            return response;
        }

        /// <summary>
        /// Sync unsync records with server
        /// </summary>
        public int Sync(List<PipeInspectionToolRequest> list)
        {
            int count = 0;
            try
            {
                var parameters = new Dictionary<string, List<PipeInspectionToolRequest>>();
                // Wraps the list under the PipeInspectionToolList key before serialising it to
                // JSON.
                parameters.Add("PipeInspectionToolList", list);

                var body = Newtonsoft.Json.JsonConvert.SerializeObject(parameters);
                List<SyncResult> resList = ApiHelper.Execute<List<SyncResult>>("api/PipeInspectionTools/SavePipeInspectionToolsForMobile", Method.POST, body);

                // Items are processed one at a time, so one rejection does not stop the others. A
                // rejected item is saved and skipped.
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
                        // Removes every stored SyncResult that matches both the SyncId and the
                        // EntityName of the accepted item, then saves the remaining set back.
                        var results = new SyncResult().GetAll();
                        results = results.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(results);
                        // Sends the InspectionToolId column name, the server's EntityId and the
                        // SyncId to the helper.
                        SQLite.UpdateSyncResult(TABLE_NAME, "InspectionToolId", item.EntityId, item.SyncId);
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Pipe_Inspection_Tool.Sync()");
                // -1 marks a failed call, including a null result list, as distinct from a batch
                // with zero successes.
                count = -1;
            }

            return count;
        }
    }
}
