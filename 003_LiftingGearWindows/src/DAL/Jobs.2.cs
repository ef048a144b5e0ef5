/*
 * Stores jobs in the local Job table, keyed by JobNo rather than Id, and loads a user's active
 * jobs from the server. BulkInsertUpdate prepares each server row before the bulk insert: it fills
 * audit fields and SyncId, turns blank signature URLs into empty strings, and downloads any
 * signature images into binary fields. InsertUpdate can allocate a new JobNo from the table's
 * current maximum, then uses Exists on JobNo to choose between update and insert. Neither write
 * method catches exceptions.
 */
using DORVERIX.Entities;
using System.Collections.Generic;
using System;
using LiftingGear_Windows.Classes;
using RestSharp;
using ApiManager.Response;
using LiftingGear_Windows.Models;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class Jobs
    {
        const string TABLE_NAME = "Job";

        public int BulkInsertUpdate(List<JobModel> list)
        {
            int Result = 0;
            foreach (var item in list)
            {
                item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                item.ModifiedOn = item.ModifiedOn != null ? item.ModifiedOn : DateTime.Now;
                // SyncId falls back to JobNo as text, for example "315" for JobNo 315, because
                // jobs are keyed by JobNo.
                item.SyncId = item.SyncId != null ? item.SyncId : item.JobNo.ToString();
                // Null or whitespace-only URLs become "", so the following check skips the
                // download. A job with both signature URLs set makes two DownloadLogoImage calls
                // during the loop.
                if (string.IsNullOrWhiteSpace(item.ClientRepSignatureUrl))
                    item.ClientRepSignatureUrl = "";
                if (!string.IsNullOrWhiteSpace(item.ClientRepSignatureUrl))
                {
                    item.SingImageBinary=CommonMethods.DownloadLogoImage(item.ClientRepSignatureUrl);
                }
                if(string.IsNullOrWhiteSpace(item.ManagerSignatureUrl))
                    item.ManagerSignatureUrl = "";
                if (!string.IsNullOrWhiteSpace(item.ManagerSignatureUrl))
                {
                    item.SingImageManagerBinary=CommonMethods.DownloadLogoImage(item.ManagerSignatureUrl);
                }
                item.CreatedOn = item.CreatedOn != null ? item.CreatedOn : DateTime.Now;
                item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
            }

            Result = SQLite.BulkInsert(TABLE_NAME, list);
            return Result;
        }

        public int  InsertUpdate(JobModel model)
        {
            int Result = 0;
            if(model.JobNo == 0)
            {
                // JobNo 0 marks a new job, which gets the current maximum plus one; for example, a
                // maximum of 41 gives 42.
                model.JobNo = SQLite.GetMaxID(TABLE_NAME) + 1;
            }
            model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
            model.ModifiedOn = model.ModifiedOn != null ? model.ModifiedOn : DateTime.Now;
            model.SyncId = model.SyncId != null ? model.SyncId : model.JobNo.ToString();
           
            // A JobNo the caller supplies that is not yet stored is inserted rather than updated,
            // because the choice depends on Exists and not on the value's sign.
            var IsUpdate = SQLite.Exists(TABLE_NAME, model.JobNo);
            if (IsUpdate)
            {
                var x = SQLite.Update(TABLE_NAME, model);
                if (x != null)
                    Result++;
            }
            else
            {
                model.CreatedOn = model.CreatedOn != null ? model.CreatedOn : DateTime.Now;
                model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
               // Insert's return value is added to Result directly, so the count is whatever the
               // helper reports rather than a fixed 1.
               Result += SQLite.Insert(TABLE_NAME, model);
            }
           
           
            return Result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // The key is set on JobNo, and no table name is passed to the helper.
            int Result = SQLite.Delete(new JobModel { JobNo = id });
            return Result;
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
                // Logged under the label "Standard.Get(model)". On error this returns null, not an
                // empty list.
                CommonMethods.LogError(ex.Message, "Standard.Get(model)");
                return null;
            }
        }

        /// <summary>
        /// Sends userId, pagenumber and maxrecords. Any exception, including a null result failing
        /// the Success check, is swallowed without logging, and the empty Jobs list is returned.
        /// </summary>
        public JobsListResponse Fetch(string userId, int pagenumber = 1, int maxrecords = 10000)
        {
            JobsListResponse l = new JobsListResponse
            {
                Jobs = new List<JobModel>()
            };
            try
            {
                
                Dictionary<string, object> fields = new Dictionary<string, object>();
                fields.Add("userId", userId);
                fields.Add("pagenumber", pagenumber);
                fields.Add("maxrecords", maxrecords);
                var result = ApiHelper.Execute<JobsListResponse>("api/Jobs/getActiveJobs", Method.GET, "", fields);

                if (result.Success)
                {
                    l = result;
                }


            }
            catch (Exception)
            {
            }

            return l;
        }
    }
}
