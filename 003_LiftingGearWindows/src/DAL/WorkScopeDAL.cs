using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using RestSharp;
using System;
using System.Collections.Generic;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Local store for the daily meetings' project planning work scope (the DailyWrokScope table,
    /// which SQLite maps from "WorkScope").
    /// </summary>
    public class WorkScopeDAL
    {
        const string TABLE_NAME = "WorkScope";

        /// <summary>
        /// Server rows get their WorkScopeId as SyncId. A failure is logged and returns 0.
        /// </summary>
        public int BulkInsertUpdate(List<WorkScopeModel> list)
        {
            int TotalCount = 0;
            try
            {
                foreach (var item in list)
                {
                    item.SyncId = item.SyncId != null ? item.SyncId : item.WorkScopeId.ToString();
                }

                TotalCount = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "WorkScopeDAL.BulkInsertUpdate()", false);
            }

            return TotalCount;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// The job's work scope rows. An empty list is returned when the call fails or Success is
        /// false.
        /// </summary>
        public WorkScopeListResponse Fetch(int jobNo)
        {
            var list = new WorkScopeListResponse() { DailyWorkScopeList = new List<WorkScopeModel>() };
            try
            {
                var param = new Dictionary<string, object>();
                param.Add("JobNo", jobNo);
                WorkScopeListResponse response = ApiHelper.Execute<WorkScopeListResponse>("api/dailyMeeting/getDailyWorkScope", Method.GET, "", param);
                if (response.Success)
                {
                    list = response;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "WorkScopeDAL.Fetch()", false);
            }
            return list;
        }
    }
}
