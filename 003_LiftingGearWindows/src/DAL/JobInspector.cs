/*
 * Stores job inspector records in the local SQLite JobInspector table and downloads them from the
 * server. Fetch returns the server list for one rig and job, which can then go to
 * BulkInsertUpdate. Both write paths give each row a SyncId taken from its Id when none is set.
 * Exceptions in the write, read and fetch methods are logged and turned into a 0 status or an
 * empty list.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using System;
using System.Collections.Generic;
using Zentanor.RennoVo.SQLiteManager;
using ApiManager.Response;

namespace LiftingGear_Windows.DAL
{
    public class JobInspector
    {
        string TABLE_NAME = "JobInspector";

        public int BulkInsertUpdate(List<JobInspectorModel> list)
        {
            int status = 0;
            try
            {
                foreach (var model in list)
                {
                    // An existing SyncId is kept; otherwise the Id as text is used, so Id 12 gives
                    // "12".
                    model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                }
                // The bulk insert runs once, after every SyncId is filled; its return value is the
                // result, or 0 if anything threw.
                status = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var e = ex.Message;
                CommonMethods.LogError(e, "JobInspector.BulkInsertUpdate()", false);
            }
            return status;
        }

        public int InsertUpdate(JobInspectorModel model)
        {
            int status = 0;
            try
            {
                // For a new row this takes the pre-insert Id, such as "0", unless the caller set a
                // SyncId, and it is not refreshed after the insert.
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;
                
                var exist = SQLite.Exists(TABLE_NAME, model.Id);
                // Id alone picks the path: positive updates the row, while zero or less inserts
                // it.
                if (model.Id > 0)
                {
                    var result = SQLite.Update(TABLE_NAME, model);
                    if (result != null)
                        status++;
                }
                else
                {
                    // Status becomes 1 only when Insert returns a positive id, which is also
                    // written back to the model.
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    status = model.Id > 0 ? status + 1 : status;
                }
            }
            catch (Exception ex)
            {
                var e = ex.Message;
                CommonMethods.LogError(e, "JobInspector.InsertUpdate()", false);
            }
            return status;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // Deletes by building a model that carries only the Id.
            int result = SQLite.Delete(new JobInspectorModel { Id = id });
            return result;
        }

        public List<JobInspectorModel> Get(JobInspectorModel model)
        {
            // Starting with an empty list means a logged exception still returns an empty list,
            // not null.
            List<JobInspectorModel> list = new List<JobInspectorModel>();
            try
            {
                list = SQLite.GetAll<JobInspectorModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var e = ex.Message;
                CommonMethods.LogError(e, "JobInspector.Get()", false);
            }
            return list;
        }

        public JobInspectorListResponse Fetch(int rigId, int JobNo, int pagenumber = 1, int maxrecords = 10000)
        {
            // Starts with an empty JobInspectorList, so a failed call, a thrown exception or
            // Success false all return an empty list; exceptions are also logged.
            JobInspectorListResponse response = new JobInspectorListResponse() { JobInspectorList = new List<JobInspectorModel>() };
            try
            {
                var parameters = new Dictionary<string, object>();
                parameters.Add("maxrecords", maxrecords);
                // The server receives RigId, JobNo and maxrecords as query parameters.
                parameters.Add("RigId", rigId);
                parameters.Add("JobNo", JobNo);
                var result = ApiHelper.Execute<JobInspectorListResponse>("api/insepector/getJobInspector", RestSharp.Method.GET, parameters: parameters);
                if (result.Success)
                {
                    response = result;
                }
            }
            catch (Exception ex)
            {
                var e = ex.Message;
                CommonMethods.LogError(e, "JobInspector.Fetch()", false);
            }
            return response;
        }
    }
}
