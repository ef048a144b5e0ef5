/*
 * Manages jobs in the local SQLite Job table, keyed by JobNo, and exchanges them with the server.
 * Fetch downloads a user's active jobs. BulkInsertUpdate stores them after filling audit fields
 * and downloading both signature images into binary fields. InsertUpdate saves a single job and
 * allocates a JobNo locally when it has none. Sync posts only each job's three equipment colour
 * codes; for each success it clears matching stored SyncResult entries and records the server id
 * in the Job table.
 */
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;
using ApiManager.Response;

namespace LiftingGear_Windows.DAL
{
    public class Jobs
    {
        string TABLE_NAME = "Job";

        public int BulkInsertUpdate(List<JobModel> list)
        {
            int status = 0;
            foreach (var model in list)
            {
                // Audit fields are filled only where empty: ModifiedBy and CreatedBy from the
                // logged-in user, ModifiedOn and CreatedOn from the local clock.
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                if (model.ModifiedOn == null)
                    model.ModifiedOn = DateTime.Now;
                // An existing SyncId is kept; otherwise it is JobNo as text, so JobNo 140 gives
                // "140".
                model.SyncId = model.SyncId != null ? model.SyncId : model.JobNo.ToString();

                // A null or whitespace URL becomes an empty string, so the model never carries
                // null there, and only a non-blank URL triggers a download into SingImageBinary.
                if (string.IsNullOrWhiteSpace(model.ClientRepSignatureUrl))
                    model.ClientRepSignatureUrl = "";
                if (!string.IsNullOrWhiteSpace(model.ClientRepSignatureUrl))
                {
                    model.SingImageBinary= CommonMethods.DownloadLogoImage(model.ClientRepSignatureUrl);
                }
                // The manager signature is handled the same way, downloading into
                // SingImageManagerBinary.
                if (string.IsNullOrWhiteSpace(model.ManagerSignatureUrl))
                    model.ManagerSignatureUrl = "";
                if (!string.IsNullOrWhiteSpace(model.ManagerSignatureUrl))
                {
                    model.SingImageManagerBinary = CommonMethods.DownloadLogoImage(model.ManagerSignatureUrl);
                }
                if (model.CreatedOn == null)
                    model.CreatedOn = DateTime.Now;
                model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
            }
            // Every download runs before this single bulk insert, so nothing is written until each
            // job's signatures have been fetched.
            status = SQLite.BulkInsert(TABLE_NAME, list);
            return status;
        }

        public int InsertUpdate(JobModel model)
        {
            // This method has no try/catch, so exceptions from the SQLite calls reach the caller.
            int status = 0;
            if (model.JobNo == 0)
            {
                // A JobNo of 0 becomes one above the largest stored value, so a stored maximum of
                // 140 gives 141.
                model.JobNo = SQLite.GetMaxID(TABLE_NAME) + 1;
            }
            model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
            if (model.ModifiedOn == null)
                model.ModifiedOn = DateTime.Now;

            model.SyncId = model.SyncId != null ? model.SyncId : model.JobNo.ToString();

            // Existence in the table, not the sign of JobNo, chooses between update and insert,
            // because JobNo is always set by this point.
            var exist = SQLite.Exists(TABLE_NAME, model.JobNo);
            if (exist)
            {
                var result = SQLite.Update(TABLE_NAME, model);
                if (result != null)
                    status++;
            }
            else
            {
                if (model.CreatedOn == null)
                    model.CreatedOn = DateTime.Now;
                model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                // Insert's return value is added to status, so the result here is whatever Insert
                // returns rather than a fixed 1.
                status += SQLite.Insert(TABLE_NAME, model, false);
            }
            return status;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            int result = SQLite.Delete(new JobModel { JobNo = id });
            return result;
        }

        public List<JobModel> Get(JobModel model)
        {
            try
            {
                List<JobModel> list = new List<JobModel>();
                list = SQLite.GetAll<JobModel>(TABLE_NAME, model);
                return list;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Standard.Get(model)", false);
                return null;
            }
        }

        public JobsListResponse Fetch(string userId, int pagenumber = 1, int maxrecords = 10000)
        {
            JobsListResponse response = new JobsListResponse() { Jobs = new List<JobModel>() };
            try
            {
                var parameters = new Dictionary<string, object>();
                parameters.Add("userId", userId);
                parameters.Add("pagenumber", pagenumber);
                parameters.Add("maxrecords", maxrecords);
                var result = ApiHelper.Execute<JobsListResponse>("api/Jobs/getActiveJobs", RestSharp.Method.GET, parameters: parameters);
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

        public int Sync(List<JobModel> list)
        {
            int counter = 0;
            try
            {
                // Only JobNo and the certified, quarantined and rejected colours are sent; no
                // other job fields are part of this request.
                var eqps = list.Select(x => new { x.JobNo, x.CertifiedEquipmentColor, x.QuarantinedEquipmentColor, x.RejectedEquipmentColor }).ToList();

                Dictionary<string, object> request = new Dictionary<string, object>();
                // The server receives the list under the JobInfoList key.
                request.Add("JobInfoList", eqps);
                var json = JsonConvert.SerializeObject(request);

                var results = ApiHelper.Execute<List<SyncResult>>("api/jobs/updateJobColorCode", RestSharp.Method.POST, json);

                foreach (var r in results)
                {
                    if (r.ErrorOccured)
                    {
                        // A failed result is logged with its entity name and SyncId, then saved to
                        // the SyncResult store.
                        CommonMethods.LogError($"Sync error for entity {r.EntityName}, SyncId {r.SyncId}", "Jobs.Sync", false);
                        r.Save();
                        continue;
                    }
                    else
                    {
                        counter++;
                        var res = new SyncResult().GetAll();
                        // Keeps every stored SyncResult except those matching this success on both
                        // SyncId and EntityName.
                        res = res.Where(x => x.SyncId != r.SyncId || x.EntityName != r.EntityName).ToList();
                        new SyncResult().SaveAll(res);

                        // The server's EntityId is recorded against the JobNo column.
                        SQLite.UpdateSyncResult(TABLE_NAME, "JobNo", r.EntityId, r.SyncId);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Jobs.Sync", false);
                // Any exception sets the count back to 0, including a null results list, since
                // foreach over null throws.
                counter = 0;
            }
            return counter;
        }
    }
}
