/*
 * Keeps a local SQLite table of rigs and pulls rig lists from the web API. The write methods fill
 * any missing modifier, creator, timestamp and sync id on each model from the logged-in user and
 * the current time, then write. Reads go through SQLite.GetAll, with the passed model used as the
 * filter. Fetch asks the API for rigs for a user and returns a response with an empty list unless
 * the call reports success.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using System;
using Zentanor.RennoVo.SQLiteManager;
using System.Data;
using System.Collections.Generic;

namespace LiftingGear_Windows.DAL
{
    public class Rigs
    {
        #region Private Member

        private const string TABLE_NAME = "Rigs";

        #endregion

        #region Public Methods

        /// <summary>
        /// Fills missing audit fields on each item in place, then sends the whole list in a single
        /// bulk insert; the returned count is whatever BulkInsert reports, and unlike InsertUpdate
        /// no new RigID is assigned here.
        /// </summary>
        public int BulkInsertUpdate(List<RigModel> list)
        {
            int iResult = 0;
            foreach (var item in list)
            {
                item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                if (item.ModifiedOn == null)
                {
                    item.ModifiedOn = DateTime.Now;
                }

                // A missing SyncId falls back to the rig id as text, so RigID 7 gives "7".
                item.SyncId = item.SyncId != null ? item.SyncId : item.RigID.ToString();
                if (item.CreatedOn == null)
                {
                    item.CreatedOn = DateTime.Now;
                }

                item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
            }
            iResult = SQLite.BulkInsert(TABLE_NAME, list);
            return iResult;
        }

        public int InsertUpdate(RigModel model)
        {
            int iResult = 0;
            // A zero RigID gets the table's highest id plus one, so a max of 41 gives 42; this
            // runs before the SyncId default so a new rig's SyncId becomes the new id.
            if (model.RigID == 0)
            {
                model.RigID = SQLite.GetMaxID(TABLE_NAME) + 1;
            }
            model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
            if (model.ModifiedOn == null)
            {
                model.ModifiedOn = DateTime.Now;
            }

            model.SyncId = model.SyncId != null ? model.SyncId : model.RigID.ToString();
            // The Exists check on RigID picks update or insert, and the creation fields are filled
            // only on the insert path.
            bool bEntryExists = SQLite.Exists(TABLE_NAME,model.RigID);
            if (bEntryExists)
            {
                var result = SQLite.Update(TABLE_NAME, model);
                // An update counts as one row when Update returns anything non-null.
                if (result != null)
                    iResult++;
            }
            else
            {
                if (model.CreatedOn == null)
                {
                    model.CreatedOn = DateTime.Now;
                }

                model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;

                iResult += SQLite.Insert(TABLE_NAME, model, false);
            }
            return iResult;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // The row to delete is identified only by the id carried on an otherwise empty
            // RigModel.
            int iResult = SQLite.Delete(new RigModel() { RigID = id }, "");
            return iResult;
        }

        public List<RigModel> Get(RigModel model = null )
        {
            try
            {
                List<RigModel> list = new List<RigModel>();
                list = SQLite.GetAll<RigModel>(TABLE_NAME,model);
                
                return list;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Rigs.Get(model)", false);
                // Returns null rather than an empty list when the read throws, so callers must
                // check for null.
                return null;
            }
        }

        public RigsListResponse Fetch(string userId, int pagenumber = 1, int maxrecords = 10, int rigsId = 0)
        {
            // Starts with an empty Rigs list so the caller still gets a non-null list when the
            // call fails or throws.
            RigsListResponse rigListResponse = new RigsListResponse() { Rigs = new List<RigModel>() };
            DataSet ds = new DataSet();
            try
            {

                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add("userId", userId);
                dictionary.Add("maxrecords", maxrecords);
                // The query string carries userId and maxrecords; any exception is swallowed by
                // the empty catch and the empty default is returned.
                RigsListResponse res = ApiHelper.Execute<RigsListResponse>("api/rigs/getRigs",
                                                            RestSharp.Method.GET, "", dictionary);
                if (res.Success)
                {
                    rigListResponse = res;
                }

            }
            catch (Exception)
            {
            }
            return rigListResponse;
        }
        #endregion
    }
}
