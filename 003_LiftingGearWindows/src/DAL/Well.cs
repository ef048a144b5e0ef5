/*
 * Keeps a local SQLite table of wells and fetches a rig's wells from the web API. The write
 * methods fill any missing audit fields and a default sync id before writing, and reads use the
 * passed model as the SQLite.GetAll filter. Errors from the write and read methods are logged, and
 * those methods return 0 or an empty list.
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
    public class Well
    {
        #region Private Member

        private const string TABLE_NAME = "Well"; 

        #endregion

        #region Public Methods


        /// <summary>
        /// Fills missing audit fields on each item in place and bulk-inserts the list; an exception
        /// is logged and leaves the result at 0.
        /// </summary>
        public int BulkInsertUpdate(List<WellModel> list)
        {
            int iResult = 0;
            try
            {

                foreach (var item in list)
                {
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    if (item.ModifiedOn == null)
                    {
                        item.ModifiedOn = DateTime.Now;
                    }

                    // A missing SyncId falls back to the Id as text, so Id 12 gives "12".
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                    if (item.CreatedOn == null)
                    {
                        item.CreatedOn = DateTime.Now;
                    }

                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                }
                iResult = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string innerMsg = ex.Message;
                CommonMethods.LogError(innerMsg, "Well.BulkInsertUpdate()", false);
            }
            return iResult;
        }

        public int InsertUpdate(WellModel model)
        {
            int iResult = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                // ModifiedOn is always reset to now and IsUpdated is set to 1 on every save,
                // whether the row is inserted or updated.
                model.ModifiedOn = DateTime.Now;
                // SyncId is set before the insert, so a new well with Id 0 gets SyncId "0", not
                // the new key.
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;
                bool bEntryExists = SQLite.Exists(TABLE_NAME,model.Id);
                // An Id above zero means update; otherwise the key returned by Insert is written
                // back into Id, and the save counts only if that key is positive.
                if (model.Id > 0)
                {
                    var result = SQLite.Update(TABLE_NAME, model);
                    if (result != null)
                        iResult++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    iResult = model.Id > 0 ? iResult + 1 : iResult ;
                }
            }
            catch (Exception ex)
            {
                string innerMsg = ex.Message;
                CommonMethods.LogError(innerMsg, "Well.InsertUpdate()", false);
            }
            return iResult;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // The row to delete is identified only by the id on an otherwise empty WellModel.
            int iResult = SQLite.Delete(new WellModel() { Id = id }, "");
            return iResult;
        }

        public List<WellModel> Get(WellModel model)
        {
            List<WellModel> list = new List<WellModel>();
            try
            {
                list = SQLite.GetAll<WellModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string innerMsg = ex.Message;
                CommonMethods.LogError(innerMsg, "Well.Get()", false);
            }
            // Returns an empty list, not null, when the read fails, unlike Rigs.Get.
            return list;
        }

        public WellListResponse Fetch(int rigId, int pagenumber = 1, int maxrecords = 10000)
        {
            // Starts with an empty WellList so callers get a non-null list when the call fails or
            // throws.
            WellListResponse wellListResponse = new WellListResponse() { WellList = new List<WellModel>() };
            try
            {
                // The query string carries rigId and maxrecords, which defaults to 10000;
                // exceptions are swallowed by the empty catch.
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add("rigId", rigId);
                dictionary.Add("maxrecords", maxrecords);
                WellListResponse res = ApiHelper.Execute<WellListResponse>("api/Well/getwellForMobile",
                                                            RestSharp.Method.GET, "", dictionary);

                if (res.Success)
                {
                    wellListResponse = res;
                }
            }
            catch (Exception)
            {
            }
            return wellListResponse;
        }
        #endregion
    }
}
