/*
 * Stores inspector records in the local Inspector table and downloads them from the server.
 * BulkInsertUpdate saves a batch and fetches each signature image so it is stored with the row,
 * InsertUpdate writes a single record, and Fetch asks the server for a job's inspectors. Get,
 * Fetch and both write methods log exceptions and return a default, while Clear and Delete let
 * them propagate.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class Inspector
    {
        /// <summary>
        /// Table name passed to each SQLite helper call in this class.
        /// </summary>
        const string TABLE_NAME = "Inspector";

        /// <summary>
        /// For each item SyncId defaults to Id as text, a null or blank SignatureUrl becomes "",
        /// and a non-blank one is downloaded into SingImageBinary before the single BulkInsert. The
        /// downloads run one after another inside the try, so an exception from any of them skips
        /// the insert and returns 0.
        /// </summary>
        public int BulkInsertUpdate(List<InspectorModel> list)
        {
            int recordsInserted = 0;
            try
            {
                foreach (var item in list)
                {
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                    // Normalising to "" stores blank URLs as an empty string instead of null, and
                    // lets the next check download only non-blank URLs.
                    if (string.IsNullOrWhiteSpace(item.SignatureUrl))
                        item.SignatureUrl = "";
                    if (!string.IsNullOrWhiteSpace(item.SignatureUrl))
                    {
                        item.SingImageBinary = CommonMethods.DownloadLogoImage(item.SignatureUrl);
                    }
                }
                recordsInserted = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "Inspector.BulkInsertUpdate()");
            }
            return recordsInserted;
        }

        /// <summary>
        /// Sets IsUpdated to 1, updates when Id is positive, otherwise inserts and writes the new
        /// row id back to model.Id. Returns 1 when the write reports success, else 0, including
        /// after a logged exception.
        /// </summary>
        public int InsertUpdate(InspectorModel model)
        {
            int recordsInserted = 0;
            try
            {
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;
                var exists = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    var isSaved = SQLite.Update(TABLE_NAME, model);
                    if (isSaved != null) recordsInserted++;
                }
                else
                {
                    model.Id = SQLite.Insert(TABLE_NAME, model);
                    recordsInserted = model.Id > 0 ? recordsInserted + 1 : recordsInserted;
                }
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "Inspector.InsertUpdate()");
            }
            return recordsInserted;

        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Deletes by Id using a model carrying only that field; exceptions are not caught.
        /// </summary>
        public int Delete(int id)
        {
            int recordsDeleted = SQLite.Delete(new InspectorModel()
            {
                Id = id
            });
            return recordsDeleted;
        }

        /// <summary>
        /// model is handed to GetAll unchanged (null by default); a failed read returns the empty
        /// list.
        /// </summary>
        public List<InspectorModel> Get(InspectorModel model = null)
        {
            List<InspectorModel> list = new List<InspectorModel>();
            try
            {
                list = SQLite.GetAll<InspectorModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "Inspector.Get()");
            }
            return list;
        }

        /// <summary>
        /// Sends jobNo and maxrecords (default 10000) as request parameters. The empty default
        /// response is returned unless the server's response reports Success, so a failed call or
        /// an exception gives an empty inspector list.
        /// </summary>
        public InspectorListResponse Fetch(int jobNo = 0, int pagenumber = 1, int maxrecords = 10000)
        {
            InspectorListResponse inspectorList = new InspectorListResponse() { inspectorList = new List<InspectorModel>() };
            try
            {
                Dictionary<string, Object> parametersDic = new Dictionary<string, Object>();
                parametersDic.Add("jobNo", jobNo);
                parametersDic.Add("maxrecords", maxrecords);
                InspectorListResponse InspectorList = ApiHelper.Execute<InspectorListResponse>("api/Insepector/GetInspector", Method.GET, "", parametersDic);

                if (InspectorList.Success)
                {
                    inspectorList = InspectorList;
                }
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "Inspector.Fetch()");
            }
            return inspectorList;


        }
    }
}
