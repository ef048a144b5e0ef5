/*
 * Keeps job inspector assignments in the local JobInspector table and fetches them from the server
 * by rig and job number. Before any write, a null SyncId is set to the Id as text. InsertUpdate
 * marks every saved row with IsUpdated = 1, then updates when Id is positive or inserts and takes
 * the returned key as the new Id. The write, read and fetch methods log errors through
 * CommonMethods.LogError and return 0, an empty list or an empty response instead of throwing.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using System;
using System.Collections.Generic;
using Zentanor.RennoVo.SQLiteManager;
using RestSharp;
using ApiManager.Response;

namespace LiftingGear_Windows.DAL
{
    public class JobInspector
    {
        const string TABLE_NAME = "JobInspector";

        public int BulkInsertUpdate(List<JobInspectorModel> list)
        {
            int Result = 0;
            try
            {
                foreach (var item in list)
                {
                    // For example, Id 7 gives SyncId "7"; every new row with Id 0 gets "0". An
                    // existing SyncId is left unchanged.
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                }

                Result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "JobInspector.BulkInsertUpdate()");
            }

            return Result;
        }

        public int InsertUpdate(JobInspectorModel model)
        {
            int Result = 0;

            try
            {
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                // The flag is set before the branch, so new rows are marked as well as updated
                // ones.
                model.IsUpdated = 1;
                var IsUpdating = SQLite.Exists(TABLE_NAME, model.Id);
                // A positive Id means update; anything else is inserted.
                if(model.Id > 0)
                {
                   
                    var x = SQLite.Update(TABLE_NAME, model);
                    if (x != null)
                        Result++;
                }
                else
                {
                    // Insert's return value becomes the model's Id, and Result counts 1 only when
                    // that Id is positive.
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    Result = model.Id > 0 ? Result + 1 : Result;
                }
               




            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "JobInspector.InsertUpdate()");
            }

            return Result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // Only Id is set on the model handed to the helper, and no table name is passed.
            int Result = SQLite.Delete(new JobInspectorModel { Id = id });
            return Result;
        }

        public List<JobInspectorModel> Get(JobInspectorModel model)
        {
            List<JobInspectorModel> list = new List<JobInspectorModel>();
            try
            {


                // On error this returns the empty list rather than null, so callers need no null
                // check.
                list = SQLite.GetAll<JobInspectorModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "JobInspector.Get()");
            }

            return list;
        }

        /// <summary>
        /// rigId and JobNo are required and are sent as RigId and JobNo along with maxrecords. A
        /// failed or null response leaves the empty default, and exceptions are logged.
        /// </summary>
        public JobInspectorListResponse Fetch(int rigId, int JobNo, int pagenumber = 1, int maxrecords = 10000)
        {
            JobInspectorListResponse l = new JobInspectorListResponse
            {
                JobInspectorList = new List<JobInspectorModel>()
            };
            try
            {
                
                Dictionary<string, object> fields = new Dictionary<string, object>();
                fields.Add("maxrecords", maxrecords);
                fields.Add("RigId", rigId);
                fields.Add("JobNo", JobNo);
                var result = ApiHelper.Execute<JobInspectorListResponse>("api/insepector/getJobInspector", Method.GET, "",fields);

                if (result.Success)
                {
                    l = result;
                }


            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "JobInspector.Fetch()");
            }

            return l;
        }
    }
}
