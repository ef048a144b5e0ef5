/*
 * Handles local storage and server exchange for the DailyMeetings table. Bulk insert works on
 * DailyMeetingModel. Single insert/update, get, fetch and sync work on SuspectAreaModel and
 * SuspectAreaRequestModel. Fetch pulls suspect areas from the server. Sync posts local records,
 * then replaces the temporary local ids with server ids both in this table and in ItemMaster,
 * where rows refer to a suspect area by SusAreaId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Drawing;
using Zentanor.RennoVo.SQLiteManager;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using System.Windows.Media;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Data.SQLite;
using ApiManager.Response;
using Newtonsoft.Json;
using DORVERIX.Entities;
using ApiManager.Requests;
using Brushes = System.Windows.Media.Brushes;

namespace LiftingGear_Windows.DAL
{
    public class DailyMeetings
    {
        #region "Variables"
        const string TABLE_NAME = "DailyMeetings";
        #endregion

        #region "CRUD Operations"
        /// <summary>
        /// Only fills SyncId from DailyMeetingId when it is missing, then inserts the list in one
        /// call. Returns 0 if the insert throws.
        /// </summary>
        public int BulkInsertUpdate(List<DailyMeetingModel> list)
        {
            var recorsAffected = 0;

            try
            {
                foreach (var model in list)
                {
                    model.SyncId = model.SyncId ?? model.DailyMeetingId.ToString();

                }

                recorsAffected = SQLite.BulkInsert<DailyMeetingModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "DailyMeetings.BulkInsertUpdate()");
            }

            return recorsAffected;
        }

        /// <summary>
        /// Marks the record IsUpdated = 1 so it is treated as changed. An Id greater than zero
        /// updates the row; otherwise the row is inserted and the new id is stored back in the
        /// model. Returns 1 on success and 0 otherwise.
        /// </summary>
        public int InsertUpdate(SuspectAreaModel model)
        {
            int recorsAffected = 0;

            try
            {
                model.ModifiedBy = model.ModifiedBy ?? Models.GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId ?? model.Id.ToString();
                model.IsUpdated = 1;

                bool isUpdate = SQLite.Exists(TABLE_NAME, model.Id);

                if (model.Id > 0)
                {
                    object res = SQLite.Update<SuspectAreaModel>(TABLE_NAME, model);

                    if (res != null)
                        recorsAffected++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? Models.GetLoginParameter.UserId;

                    model.Id = SQLite.Insert<SuspectAreaModel>(TABLE_NAME, model, true);

                    recorsAffected = model.Id > 0 ? ++recorsAffected : recorsAffected;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "DailyMeetings.InsertUpdate()");
            }

            return recorsAffected;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            var recorsAffected = SQLite.Delete(new SuspectAreaModel() { Id = id }, "");

            return recorsAffected;
        }

        /// <summary>
        /// A null filter is passed on to GetAll unchanged. On an exception, an empty list is
        /// returned instead of null.
        /// </summary>
        public List<SuspectAreaModel> Get(SuspectAreaModel model = null)
        {
            List<SuspectAreaModel> list = new List<SuspectAreaModel>();

            try
            {
                list = SQLite.GetAll<SuspectAreaModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "DailyMeetings.Get()");
            }

            return list;
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Sends maxrecords as a query parameter and returns the server response only when Success
        /// is true. Otherwise the caller gets a response with an empty suspectAreaList, never null.
        /// </summary>
        public SuspectAreaListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            var taggedRecords = new SuspectAreaListResponse { suspectAreaList = new List<SuspectAreaModel>() };
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>()
                {
                    {"maxrecords",maxrecords }
                };

                //Pull suspect areas from the server
                var suspectAreaListResponse = ApiHelper.Execute<SuspectAreaListResponse>("api/SuspectArea/getSuspectAreas", RestSharp.Method.GET, "", parameters);

                if (suspectAreaListResponse.Success)
                {
                    taggedRecords = suspectAreaListResponse;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "DailyMeetings.Fetch()");
            }

            return taggedRecords;
        }

        /// <summary>
        /// Posts the full list in one request. Returns the number of successful results, or 0 when
        /// an exception is caught; results counted before the exception are dropped.
        /// </summary>
        public int Sync(List<SuspectAreaRequestModel> list)
        {
            var isSync = 0;

            try
            {
                var data = new Dictionary<string, List<SuspectAreaRequestModel>>();
                data.Add("suspectAreaList", list);

                var request = JsonConvert.SerializeObject(data);
                var results = ApiHelper.Execute<List<SyncResult>>("api/SuspectArea/saveSuspectArea", RestSharp.Method.POST, request);

                foreach (var item in results)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        isSync++;

                        //Removing related errors/response if any
                        var storedSyncResults = new SyncResult().GetAll();
                        storedSyncResults = storedSyncResults
                                   .Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName))
                                   .ToList();
                        new SyncResult().SaveAll(storedSyncResults);

                        // Records the server id against the local SyncId in the SusAreaId column.
                        SQLite.UpdateSyncResult(TABLE_NAME, "SusAreaId", item.EntityId, item.SyncId);

                        //Updating SuspectArea synced Id in ItemMaster
                        var q = "UPDATE ItemMaster SET SusAreaId = @EntityId WHERE SusAreaId = @SyncId";
                        var queryParameters = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@EntityId", item.EntityId),
                            new SQLiteParameter("@SyncId", item.SyncId)
                        };
                        SQLiteHelper.ExecuteQuery(q, false, true, queryParameters);
                    }

                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "DailyMeetings.Sync()");
                isSync = 0;
            }
            return isSync;
        }
        #endregion

    }
}
