/*
 * Keeps the local SQLite JobEquipements table in step with the server. Fetch pulls a job's
 * equipment through a paged GET. BulkInsertUpdate and InsertUpdate write rows locally, and Sync
 * posts them back. InsertUpdate and Sync give each row a SyncId, the row's own id as text when
 * none is set, so the SyncResult list the server returns can be matched to local rows.
 * InsertUpdate, Sync and Get log exceptions and report them as 0 or null, while Fetch falls back
 * to an empty list.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;
using ApiManager.Response;

namespace LiftingGear_Windows.DAL
{
    public class JobEquipmentDAL
    {
        /// <summary>
        /// Table name passed to every SQLite helper call in this class.
        /// </summary>
        string TABLE_NAME = "JobEquipements";

        public int BulkInsertUpdate(List<JobEquipementModel> list)
        {
            int status = 0;
            foreach (var model in list)
            {
            }
            // Writes the whole list in one SQLite.BulkInsert call and returns its result. Unlike
            // InsertUpdate, it sets no SyncId, IsUpdated or ModifiedBy on the models.
            status = SQLite.BulkInsert(TABLE_NAME, list);
            return status;
        }

        public int InsertUpdate(JobEquipementModel model)
        {
            // Ends as 1 when the row was updated or inserted, and 0 when nothing was written or an
            // exception was logged.
            int status = 0;
            try
            {
                // A caller-supplied ModifiedBy is kept; the logged-in user's id is only the
                // fallback.
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId.ToString();
                // Set to 1 on both the update and insert paths before the row is written.
                model.IsUpdated = 1;
                // A positive JobEquipmentsId means the row already exists and is updated in place;
                // zero or less takes the insert path.
                if (model.JobEquipmentsId > 0)
                {
                    if (string.IsNullOrEmpty(model.SyncId))
                        model.SyncId = model.JobEquipmentsId.ToString();

                    var result = SQLite.Update(TABLE_NAME, model);
                    if (result != null)
                        status++;
                }
                else
                {
                    // SyncId is cleared before the insert because the id it is built from is only
                    // known once SQLite.Insert returns.
                    model.SyncId = null;
                    // The id Insert returns is stored on the model; a value of 0 or less leaves
                    // status at 0.
                    model.JobEquipmentsId = SQLite.Insert(TABLE_NAME, model, true);
                    if (model.JobEquipmentsId > 0)
                    {
                        // This is the second write: now that the id exists, SyncId becomes its
                        // text form (id 57 gives "57"), and the row is updated so the stored copy
                        // carries it.
                        model.SyncId = model.JobEquipmentsId.ToString();
                        SQLite.Update(TABLE_NAME, model);
                        status = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "JobEquipements.InsertUpdate()", false);
            }
            return status;
        }

        public int Sync(List<JobEquipementModel> list)
        {
            // Counts successful results, but ends as 0 if any exception is thrown, even after some
            // rows were already marked synced.
            int counter = 0;
            try
            {
                foreach (var model in list)
                {
                    if (string.IsNullOrEmpty(model.SyncId))
                        model.SyncId = model.JobEquipmentsId.ToString();
                }
                // Only JobNo, AssetInventoryId and SyncId go to the server, and ModifiedBy is
                // always the logged-in user, not the model's value.
                var eqps = list.Select(x => new { x.JobNo, x.AssetInventoryId, ModifiedBy = GetLoginParameter.UserId.ToString(), x.SyncId }).ToList();
                // Wraps the list under the jobEquipmentsInfoList key.
                var request = new { jobEquipmentsInfoList = eqps };
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(request);

                var results = ApiHelper.Execute<List<SyncResult>>("api/AssetInventory/SaveJobEquipments", RestSharp.Method.POST, json);

                foreach (var r in results)
                {
                    if (r.ErrorOccured)
                    {
                        // A failed result is saved to the SyncResult store and the local row is
                        // left as it was.
                        r.Save();
                        continue;
                    }
                    else
                    {
                        counter++;
                        // Reads all stored SyncResults, drops those matching this success on both
                        // SyncId and EntityName, and saves the rest, which clears any earlier
                        // failure record for the row.
                        var res = new SyncResult().GetAll();
                        res = res.Where(x => !(x.SyncId == r.SyncId && x.EntityName == r.EntityName)).ToList();
                        new SyncResult().SaveAll(res);

                        // The server's EntityId and the SyncId go to UpdateSyncResult with
                        // EquipmentId as the column name.
                        SQLite.UpdateSyncResult(TABLE_NAME, "EquipmentId", r.EntityId, r.SyncId);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "JobEquipements.Sync()", false);
                counter = 0;
            }
            return counter;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            int result = SQLite.Delete(new JobEquipementModel { JobEquipmentsId = id }, TABLE_NAME);
            return result;
        }

        public List<JobEquipementModel> Get(JobEquipementModel model)
        {
            try
            {
                List<JobEquipementModel> list = new List<JobEquipementModel>();
                list = SQLite.GetAll<JobEquipementModel>(TABLE_NAME, model);
                return list;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Standard.Get(model)", false);
                return null;
            }
        }

        public JobEquipmentResponse Fetch(int jobNo = 0, int pagenumber = 1, int maxrecords = 10000)
        {
            // The list starts non-null, so callers get an empty JobEquipmentsList when the call
            // fails, throws, or returns Success false.
            JobEquipmentResponse response = new JobEquipmentResponse() { JobEquipmentsList = new List<JobEquipementModel>() };
            try
            {
                var parameters = new Dictionary<string, object>();
                parameters.Add("jobNo", jobNo);
                parameters.Add("pagenumber", pagenumber);
                parameters.Add("maxrecords", maxrecords);
                var result = ApiHelper.Execute<JobEquipmentResponse>("api/jobs/getJobEquipments", RestSharp.Method.GET, parameters: parameters);
                if (result.Success)
                {
                    response = result;
                }
            }
            catch (Exception)
            {
            }
            return response;
        }
    }
}
