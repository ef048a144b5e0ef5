/*
 * Stores job locations in the local table JobLocation and syncs them with the server. Fetch gets a
 * job's locations from the server, and BulkInsertUpdate stores them marked as up to date.
 * InsertUpdate saves local edits with IsUpdated = 1, and GetUnsynced reads those back for Sync.
 * Sync posts them and writes the server ids into each row matched by its local id.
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
    public class JobLocationDAL
    {
        const string TABLE_NAME = "JobLocation";

        /// <summary>
        /// Rows from the server are stored with IsUpdated = 0, so GetUnsynced does not pick them
        /// up. SyncId is the server id when there is one and a new GUID otherwise.
        /// LocalJobLocationId is reset to 0 before the bulk insert.
        /// </summary>
        public int BulkInsertUpdate(List<JobLocationModel> list)
        {
            int count = 0;
            try
            {
                foreach (JobLocationModel item in list)
                {
                    item.ModifiedBy = item.ModifiedBy ?? Models.GetLoginParameter.UserId;
                    item.ModifiedOn = item.ModifiedOn ?? DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                    item.CreatedBy = item.CreatedBy ?? Models.GetLoginParameter.UserId;
                    item.CreatedOn = item.CreatedOn ?? DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

                    item.IsUpdated = 0;
                    item.SyncId = item.JobLocationId > 0 ? item.JobLocationId.ToString() : Guid.NewGuid().ToString();
                    item.LocalJobLocationId = 0;
                }
                count = SQLite.BulkInsert<JobLocationModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "JobLocation.BulkInsertUpdate()");
            }
            return count;
        }

        /// <summary>
        /// Saves a local edit and marks it for upload. New rows get JobLocationId 0 and the current
        /// user. Returns 1 on success and 0 otherwise.
        /// </summary>
        public int InsertUpdate(JobLocationModel model)
        {
            int count = 0;
            try
            {
                model.ModifiedBy = Models.GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                // For a new model this is "0" at this point; the insert branch below replaces it
                // with the generated id.
                model.SyncId = model.LocalJobLocationId.ToString();
                model.IsUpdated = 1;
                if (model.LocalJobLocationId > 0)
                {
                    var result = SQLite.Update<JobLocationModel>(TABLE_NAME, model);
                    if (result != null)
                        count++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                    model.CreatedBy = Models.GetLoginParameter.UserId;
                    model.JobLocationId = 0; 
                    model.UserId = Models.GetLoginParameter.UserId;
                    // The row is written twice because its local id is known only after the
                    // insert. For example, an insert returning 42 sets LocalJobLocationId 42 and
                    // SyncId "42", and the update stores those values.
                    int newlocalJoblocationId = SQLite.Insert<JobLocationModel>(TABLE_NAME, model, true);
                    if (newlocalJoblocationId > 0)
                    {
                        model.LocalJobLocationId = newlocalJoblocationId;
                        model.SyncId = newlocalJoblocationId.ToString();
                        SQLite.Update<JobLocationModel>(TABLE_NAME, model);
                        count = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "JobLocation.InsertUpdate()");
            }
            return count;
        }

        public List<JobLocationModel> Get(JobLocationModel model = null)
        {
            try
            {
                return SQLite.GetAll<JobLocationModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "JobLocation.Get()");
                return new List<JobLocationModel>();
            }
        }

        /// <summary>
        /// Both ids are integers written straight into the SQL text. Any error counts as false.
        /// </summary>
        public bool ExistsForJob(int internalRigLocationId, int jobNo)
        {
            int count = 0;
            try
            {
                string query = $"SELECT COUNT(*) FROM {TABLE_NAME} WHERE InternalRigLocationId = {internalRigLocationId} AND JobNo = {jobNo}";
                var result = SQLite.RunQuery(query, true);
                if (result != null)
                    count = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "JobLocation.ExistsForJob()");
            }
            return count > 0;
        }

        public List<JobLocationModel> GetUnsynced()
        {
            return Get(new JobLocationModel { IsUpdated = 1 });
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public JobLocationsResponse Fetch(int jobNo)
        {
            JobLocationsResponse result = new JobLocationsResponse() { JobLocationList = new List<JobLocationModel>() };
            try
            {
                Dictionary<string, object> requestparams = new Dictionary<string, object>
                {
                    { "jobId", jobNo }
                };

                JobLocationsResponse response = ApiHelper.Execute<JobLocationsResponse>("api/locations/getJobLocations", Method.GET, "", requestparams);
                if (response.Success)
                    result = response;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "JobLocation.Fetch()");
            }
            return result;
        }

        /// <summary>
        /// Each location's SyncId is set to its local id so that results can be matched to rows.
        /// Server ids, user and audit fields are reset before posting. Returns the number of
        /// successful results, or -1 if anything throws.
        /// </summary>
        public int Sync(JobLocationRequestModel request)
        {
            int count = 0;
            try
            {

                foreach (JobLocationModel item in request.JobLocationList)
                {
                    item.SyncId = item.LocalJobLocationId.ToString();
                    item.JobLocationId = 0; 
                    item.UserId = Models.GetLoginParameter.UserId;
                    item.ModifiedBy = Models.GetLoginParameter.UserId;
                    item.CreatedBy = Models.GetLoginParameter.UserId;
                }

                var jsonString = JsonConvert.SerializeObject(request);
                List<SyncResult> list = ApiHelper.Execute<List<SyncResult>>("api/locations/saveJobLocations", Method.POST, jsonString);
                foreach (SyncResult item in list)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                    }
                    else
                    {
                        count++;
                        List<SyncResult> syncList = new SyncResult().GetAll();
                        syncList = syncList.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(syncList);

                        // Uses the result's SyncId to find the row by LocalJobLocationId, stores
                        // the server id in both JobLocationId and SyncId, and clears IsUpdated.
                        string commandString = @"
                            UPDATE JobLocation
                            SET JobLocationId = @EntityId,
                                SyncId = @EntitySyncId,
                                 IsUpdated = 0 
                            WHERE LocalJobLocationId = @SyncId";
                        using (var connection = new System.Data.SQLite.SQLiteConnection(Connections.GetSqliteConnection()))
                        {
                            connection.Open();
                            using (var command = new System.Data.SQLite.SQLiteCommand(commandString, connection))
                            {
                                command.Parameters.AddWithValue("@EntityId", item.EntityId);
                                command.Parameters.AddWithValue("@EntitySyncId", Convert.ToString(item.EntityId));
                                command.Parameters.AddWithValue("@SyncId", item.SyncId);
                                command.ExecuteNonQuery();
                            }
                        }

                    }

                }
                
            
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "JobLocation.Sync()");
                count = -1;
            }
            return count;
        }
    }
}
