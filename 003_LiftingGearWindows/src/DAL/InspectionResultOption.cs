/*
 * Local SQLite store for inspection result options and their download from the server. Unlike the
 * prompt tables, it sets no user or time fields and only fills a missing SyncId from the Id.
 * IsUpdated is set only when an existing row is updated, not when one is inserted. Fetch returns
 * the server's options, or an empty list on failure.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using RestSharp;
using System;
using System.Collections.Generic;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class InspectionResultOption
    {
        private const string TABLE_NAME = "InspectionResultOption";

        /// <summary>
        /// A missing SyncId takes the Id as text before one bulk insert of the whole list. An
        /// exception returns 0 and inserts nothing.
        /// </summary>
        public int BulkInsertUpdate(List<InspectionResultOptionModel> list)
        {
            int result = 0;
            try
            {
                foreach (InspectionResultOptionModel item in list)
                {
                    item.SyncId = (item.SyncId ?? item.Id.ToString());
                }
                result = SQLite.BulkInsert<InspectionResultOptionModel>("InspectionResultOption", list);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "InspectionResultOption.BulkInsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// An Id above 0 updates the row and sets IsUpdated = 1. Any other Id inserts the row,
        /// leaving IsUpdated as the model had it, and writes the new Id back. Returns 1 on success,
        /// else 0.
        /// </summary>
        public int InsertUpdate(InspectionResultOptionModel model)
        {
            int result = 0;
            try
            {
                model.SyncId = ((model.SyncId != null) ? model.SyncId : model.Id.ToString());
                bool flag = SQLite.Exists("InspectionResultOption", model.Id);
                if (model.Id > 0)
                {
                    model.IsUpdated = 1;
                    object obj = SQLite.Update<InspectionResultOptionModel>("InspectionResultOption", model);
                    if (obj != null)
                    {
                        result++;
                    }
                }
                else
                {
                    model.Id = SQLite.Insert<InspectionResultOptionModel>("InspectionResultOption", model);
                    result = ((model.Id > 0) ? (result + 1) : result);
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "InspectionResultOption.InsertUpdate()");
            }
            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable("InspectionResultOption");
        }

        /// <summary>
        /// Deletes through SQLite.Delete with only Id set on the model and returns its count;
        /// exceptions are not caught here.
        /// </summary>
        public int Delete(int id)
        {
            int num = SQLite.Delete(new InspectionResultOptionModel
            {
                Id = id
            }, "");
            return num;
        }

        public List<InspectionResultOptionModel> Get(InspectionResultOptionModel model = null)
        {
            List<InspectionResultOptionModel> list = new List<InspectionResultOptionModel>();
            try
            {
                list = SQLite.GetAll<InspectionResultOptionModel>("InspectionResultOption", model);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "InspectionResultOption.Get()");
            }
            return list;
        }

        /// <summary>
        /// The server response replaces the default only when Success is true. A failed call, a
        /// null response or any exception returns the empty option list created first.
        /// </summary>
        public InspectionResultOptionListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            InspectionResultOptionListResponse inspectionResultOptionListResponse = new InspectionResultOptionListResponse
            {
                InspectionPromptResultOptForMobileList = new List<InspectionResultOptionModel>()
            };
            try
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add("maxrecords", maxrecords);
                Dictionary<string, object> parameters = dictionary;
                InspectionResultOptionListResponse inspectionResultOptionListResponse2 = ApiHelper.Execute<InspectionResultOptionListResponse>("api/inspectionPromptResultOption/getAllInspectionResultOption", Method.GET, "", parameters);
                if (inspectionResultOptionListResponse2.Success)
                {
                    inspectionResultOptionListResponse = inspectionResultOptionListResponse2;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "InspectionResultOption.Fetch()");
            }
            return inspectionResultOptionListResponse;
        }
    }
}
