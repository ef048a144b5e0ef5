/*
 * Local SQLite store for inspection prompts, plus the download of prompts from the server. Fetch
 * returns the server's prompt list, with each prompt carrying its options. BulkInsertUpdate splits
 * that list into prompt rows for this table and option rows handed to InspectionPromptOptions.
 * Single-row edits and soft deletes go through InsertUpdate, which flags rows with IsUpdated = 1
 * so Count(true) finds them. Failures are logged and end in 0, an empty list or an empty response.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using RestSharp;
using System;
using System.Collections.Generic;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class InspectionPrompts
    {
        private const string TABLE_NAME = "Item_Inspection_Prompt";

        /// <summary>
        /// Copies each request into an InspectionPromptModel and gathers every prompt's options
        /// into one flat list. Prompts are inserted first, then options. The return value counts
        /// only prompts, and the options' result is dropped. If the prompt insert throws, the
        /// options are never inserted.
        /// </summary>
        public int BulkInsertUpdate(List<InspectionPromptRequestModel> list)
        {
            int result = 0;
            try
            {
                List<InspectionPromptModel> list2 = new List<InspectionPromptModel>();
                List<InspectionPromptOptionModel> list3 = new List<InspectionPromptOptionModel>();
                foreach (InspectionPromptRequestModel current2 in list)
                {
                    InspectionPromptModel current = CommonMethods.CopyTo<InspectionPromptModel>(current2);
                    // Null or empty option lists are skipped so AddRange never receives null.
                    if (current2.PromptOptionsList != null && current2.PromptOptionsList.Count > 0)
                    {
                        list3.AddRange(current2.PromptOptionsList);
                    }
                    current.ModifiedBy = (current.ModifiedBy ?? GetLoginParameter.UserId);
                    current.SyncId = (current.SyncId ?? current.Id.ToString());
                    current.CreatedBy = (current.CreatedBy ?? GetLoginParameter.UserId);
                    list2.Add(current);
                }
                result = SQLite.BulkInsert<InspectionPromptModel>("Item_Inspection_Prompt", list2);
                new InspectionPromptOptions().BulkInsertUpdate(list3);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Item_Inspection_Prompt.BulkInsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// An Id above 0 updates the row; any other Id inserts it with creation fields set and
        /// writes the new Id back into the model. Returns 1 on success, else 0, and IsUpdated is
        /// set on both paths.
        /// </summary>
        public int InsertUpdate(InspectionPromptModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = ((model.ModifiedBy != null) ? model.ModifiedBy : GetLoginParameter.UserId);
                model.ModifiedOn = DateTime.Now;
                model.SyncId = ((model.SyncId != null) ? model.SyncId : model.Id.ToString());
                model.IsUpdated = 1;
                bool flag = SQLite.Exists("Item_Inspection_Prompt", model.Id);
                if (model.Id > 0)
                {
                    object obj = SQLite.Update<InspectionPromptModel>("Item_Inspection_Prompt", model);
                    if (obj != null)
                    {
                        result++;
                    }
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = ((model.CreatedBy != null) ? model.CreatedBy : GetLoginParameter.UserId);
                    model.Id = SQLite.Insert<InspectionPromptModel>("Item_Inspection_Prompt", model);
                    result = ((model.Id > 0) ? (result + 1) : result);
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Item_Inspection_Prompt.InsertUpdate()");
            }
            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable("Item_Inspection_Prompt");
        }

        /// <summary>
        /// Soft delete: the row stays, with IsDeleted = 1 and IsUpdated = 1. With Id 0, a new row
        /// that is already deleted is inserted.
        /// </summary>
        public int Delete(InspectionPromptModel model)
        {
            model.IsDeleted = 1;
            int num = InsertUpdate(model);
            return num;
        }

        public List<InspectionPromptModel> Get(InspectionPromptModel model = null)
        {
            List<InspectionPromptModel> list = new List<InspectionPromptModel>();
            try
            {
                list = SQLite.GetAll<InspectionPromptModel>("Item_Inspection_Prompt", model);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Item_Inspection_Prompt.Get()");
            }
            return list;
        }

        /// <summary>
        /// With unSync true, counts rows never synced or changed locally, which includes
        /// soft-deleted rows through IsUpdated. Otherwise it counts every row.
        /// </summary>
        public int Count(bool unSync)
        {
            int result = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM Item_Inspection_Prompt";
                if (unSync)
                {
                    query = "SELECT COUNT(*) FROM Item_Inspection_Prompt WHERE SyncId IS NULL OR ISUPDATED = 1";
                }
                object obj = SQLite.RunQuery(query, true);
                if (obj != null)
                {
                    result = Convert.ToInt32(obj);
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Item_Inspection_Prompt.Get()");
            }
            return result;
        }

        /// <summary>
        /// Requests one page of prompts using pageNumber and maxRecords, defaulting to page 1 with
        /// up to 10000 records. The server response is returned only when Success is true.
        /// Otherwise, or on any exception including a null response, the caller gets a response
        /// with an empty prompt list.
        /// </summary>
        public InspectionPromptListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            InspectionPromptListResponse inspectionPromptListResponse = new InspectionPromptListResponse
            {
                InspectionPromptList = new List<InspectionPromptRequestModel>()
            };
            try
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add("pageNumber", pagenumber);
                dictionary.Add("maxRecords", maxrecords);
                Dictionary<string, object> parameters = dictionary;
                InspectionPromptListResponse inspectionPromptListResponse2 = ApiHelper.Execute<InspectionPromptListResponse>("api/InspectionPrompt/GetAllInspectionPrompt", Method.GET, "", parameters);
                if (inspectionPromptListResponse2.Success)
                {
                    inspectionPromptListResponse = inspectionPromptListResponse2;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Item_Inspection_Prompt.Fetch()");
            }
            return inspectionPromptListResponse;
        }
    }
}
