/*
 * Keeps a local SQLite table of corrective action statuses and loads it from the server. Fetch
 * asks the server's status endpoint for up to maxrecords rows. BulkInsertUpdate then stores that
 * list, filling in any missing CreatedBy or ModifiedBy with the logged-in user's id. InsertUpdate
 * saves single rows. Get, Fetch and both save methods catch exceptions, log them and return 0, an
 * empty list or an empty response. Clear and Delete let exceptions propagate.
 */
#region Imports
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using Zentanor.RennoVo.SQLiteManager;
#endregion

namespace LiftingGear_Windows.DAL
{
    public class CorrectiveActionStatus
    {
        /// <summary>
        /// Table name passed to every SQLite call in this class.
        /// </summary>
        const string TABLE_NAME = "CorrectiveActionStatus";

        /// <summary>
        /// Id of the "Open" status, the first of the server's list; the dashboard lists the open
        /// actions.
        /// </summary>
        public const int Open = 1;


        /// <summary>
        /// Returns the count reported by SQLite.BulkInsert, or 0 when an exception is caught and
        /// logged.
        /// </summary>
        public int BulkInsertUpdate(List<CorrectiveActionStatusModel> list)
        {
            var records = 0;
            try
            {
                foreach (var record in list)
                {
                    // Values that arrive with the record are kept; only null audit fields fall
                    // back to the current user.
                    record.ModifiedBy = record.ModifiedBy != null ? record.ModifiedBy : GetLoginParameter.UserId;
                    record.CreatedBy = record.CreatedBy != null ? record.CreatedBy : GetLoginParameter.UserId;
                }

                records = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "CorrectiveActionStatus.BulkInsertUpdate()", false);
            }
            return records;
        }

        /// <summary>
        /// Stamps ModifiedOn every time, then updates or inserts and returns 1 on success and 0
        /// otherwise.
        /// </summary>
        public int InsertUpdate(CorrectiveActionStatusModel model)
        {
            var records = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                var exists = SQLite.Exists(TABLE_NAME, model.Id);
                // Both conditions are needed for an update. A model with Id 5 that is not yet
                // stored takes the insert branch, as does any Id of 0 or less.
                if (model.Id > 0 && exists)
                {
                    // Only rows that take the update path are flagged as changed; inserted rows
                    // keep the IsUpdated value they arrived with.
                    model.IsUpdated = 1;
                    var instance = SQLite.Update(TABLE_NAME, model);
                    if (instance != null) records++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;

                    // Insert's return value is added directly to the count.
                    records += SQLite.Insert(TABLE_NAME, model, false);
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "CorrectiveActionStatus.InsertUpdate()", false);
            }
            return records;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            var records = SQLite.Delete(new CorrectiveActionStatusModel() { Id = id }, "");
            return records;
        }

        /// <summary>
        /// A null model is passed straight through as the filter; on error the empty list created
        /// first is returned.
        /// </summary>
        public List<CorrectiveActionStatusModel> Get(CorrectiveActionStatusModel model = null)
        {
            List<CorrectiveActionStatusModel> records = new List<CorrectiveActionStatusModel>();
            try
            {
                records = SQLite.GetAll<CorrectiveActionStatusModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "CorrectiveActionStatus.Get()", false);
            }
            return records;
        }

        /// <summary>
        /// Sends maxrecords as the only request parameter and returns the server's response when it
        /// reports success.
        /// </summary>
        public CorrectiveActionStatusListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            // Preset with an empty list, so callers get a non-null list even when the call fails
            // or throws.
            CorrectiveActionStatusListResponse responce = new CorrectiveActionStatusListResponse() { CorrectiveActionStatuses = new List<CorrectiveActionStatusModel>() };
            try
            {
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("maxrecords", maxrecords);
                var response = ApiHelper.Execute<CorrectiveActionStatusListResponse>("api/CorrectiveActionStatus/GetCorrectiveActionStatus", Method.GET, "", param);
                // An unsuccessful response is discarded and the empty default is returned instead.
                if (response.Success)
                {
                    responce = response;
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "CorrectiveActionStatus.Fetch()", false);
            }
            return responce;
        }
    }
}
