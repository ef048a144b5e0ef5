/*
 * Stores job equipment rows in the local JobEquipements table through the static SQLite helper and
 * downloads them per job from the server. Only Get and Fetch guard against exceptions: Get logs
 * the error and returns null, while Fetch silently returns an empty response. BulkInsertUpdate,
 * Clear and Delete let exceptions reach the caller.
 */
using DORVERIX.Entities;
using System.Collections.Generic;
using System;
using LiftingGear_Windows.Classes;
using RestSharp;
using ApiManager.Response;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class JobEquipmentDAL
    {
        const string TABLE_NAME = "JobEquipements";

        public int BulkInsertUpdate(List<JobEquipementModel> list)
        {
            int Result = 0;
            foreach (var item in list)
            {
            }

            // Rows go to BulkInsert as received; no SyncId or audit fields are filled here, unlike
            // the other classes in this folder.
            Result = SQLite.BulkInsert(TABLE_NAME, list);
            return Result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // The key is set on JobEquipmentsId, not Id, and the table is named explicitly in the
            // Delete call.
            int Result = SQLite.Delete(new JobEquipementModel { JobEquipmentsId = id }, TABLE_NAME);
            return Result;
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
                // The log entry is labelled "Standard.Get(model)", so search for that text when
                // tracing errors from this method.
                CommonMethods.LogError(ex.Message, "Standard.Get(model)");
                return null;
            }
        }

        /// <summary>
        /// Sends jobNo, pagenumber and maxrecords, with jobNo 0 by default. Any exception,
        /// including a null result failing the Success check, is swallowed without logging, and the
        /// empty response is returned.
        /// </summary>
        public JobEquipmentResponse Fetch(int jobNo = 0,int pagenumber = 1, int maxrecords = 10000)
        {
            JobEquipmentResponse l = new JobEquipmentResponse
            {
                JobEquipmentsList = new List<JobEquipementModel>()
            };
            try
            {
                
                Dictionary<string, object> fields = new Dictionary<string, object>();
                fields.Add("jobNo", jobNo);
                fields.Add("pagenumber", pagenumber);
                fields.Add("maxrecords", maxrecords);
                var result = ApiHelper.Execute<JobEquipmentResponse>("api/jobs/getJobEquipments", Method.GET, "",fields);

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
