/*
 * Local SQLite store for inspection prompt options, filled in bulk from server data and changed
 * one row at a time. InsertUpdate marks every row it writes with IsUpdated = 1, which is what
 * Count(true) uses to find rows waiting to go to the server. Delete is a soft delete that goes
 * through the same path. Errors are logged and turned into 0 or an empty list.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using System;
using System.Collections.Generic;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class InspectionPromptOptions
    {
        public const string TABLE_NAME = "InspectionPromptOption";

        /// <summary>
        /// Fills a missing ModifiedBy or CreatedBy with the logged-in user and a missing SyncId
        /// with the Id as text, then inserts the whole list in one call. Any exception skips the
        /// insert and returns 0.
        /// </summary>
        public int BulkInsertUpdate(List<InspectionPromptOptionModel> list)
        {
            int result = 0;
            try
            {
                foreach (InspectionPromptOptionModel item in list)
                {
                    item.ModifiedBy = (item.ModifiedBy ?? GetLoginParameter.UserId);
                    item.SyncId = (item.SyncId ?? item.Id.ToString());
                    item.CreatedBy = (item.CreatedBy ?? GetLoginParameter.UserId);
                }
                result = SQLite.BulkInsert<InspectionPromptOptionModel>("InspectionPromptOption", list);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "InspectionPromptOption.BulkInsertUpdate()");

               
            }
            return result;
        }

        /// <summary>
        /// An Id above 0 updates the row; any other Id inserts it with creation fields set and
        /// writes the new Id back into the model. Returns 1 on success, else 0.
        /// </summary>
        public int InsertUpdate(InspectionPromptOptionModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = ((model.ModifiedBy != null) ? model.ModifiedBy : GetLoginParameter.UserId);
                model.ModifiedOn = DateTime.Now;
                model.SyncId = ((model.SyncId != null) ? model.SyncId : model.Id.ToString());
                // This is set before the insert-or-update choice, so new rows as well as edited
                // ones count as unsynced.
                model.IsUpdated = 1;
                bool flag = SQLite.Exists("InspectionPromptOption", model.Id);
                if (model.Id > 0)
                {
                    object obj = SQLite.Update<InspectionPromptOptionModel>("InspectionPromptOption", model);
                    if (obj != null)
                    {
                        result++;
                    }
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = ((model.CreatedBy != null) ? model.CreatedBy : GetLoginParameter.UserId);
                    model.Id = SQLite.Insert<InspectionPromptOptionModel>("InspectionPromptOption", model);
                    result = ((model.Id > 0) ? (result + 1) : result);
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "InspectionPromptOption.InsertUpdate()");
            }
            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable("InspectionPromptOption");
        }

        /// <summary>
        /// Sets IsDeleted and saves through InsertUpdate, so the row stays in the table. With Id 0,
        /// this inserts a new row that is already marked deleted.
        /// </summary>
        public int Delete(InspectionPromptOptionModel model)
        {
            model.IsDeleted = 1;
            int num = InsertUpdate(model);
            return num;
        }

        public List<InspectionPromptOptionModel> Get(InspectionPromptOptionModel model = null)
        {
            List<InspectionPromptOptionModel> list = new List<InspectionPromptOptionModel>();
            try
            {
                list = SQLite.GetAll<InspectionPromptOptionModel>("InspectionPromptOption", model);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "InspectionPromptOption.Get()");
            }
            return list;
        }

        public int Count(bool unSync)
        {
            int result = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM InspectionPromptOption";
                if (unSync)
                {
                    // Deleted rows are counted too, because Delete goes through InsertUpdate,
                    // which sets IsUpdated.
                    query = "SELECT COUNT(*) FROM InspectionPromptOption WHERE SyncId IS NULL OR ISUPDATED = 1";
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
                CommonMethods.LogError(message, "InspectionPromptOption.Get()");
            }
            return result;
        }
    }
}
