/*
 * Holds RA category reference data in the local SQLite table RACategory, filled from the server's
 * AssetInventory endpoint. Fetch returns the server list, BulkInsertUpdate stores it after giving
 * each row a SyncId, Get reads it back sorted by RACategoryId, and Clear empties the table. Get
 * and Fetch catch and log errors, but Clear and BulkInsertUpdate let exceptions reach the caller.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class RACategoryDAL
    {
        const string TABLE_NAME = "RACategory";

        /// <summary>
        /// Clears the entire record table.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int BulkInsertUpdate(List<RACategoryModel> list)
        {
            int count = 0;

            foreach (var model in list)
            {
                // An existing SyncId is kept; otherwise RACategoryId is used as text, so id 7
                // gives "7".
                model.SyncId = model.SyncId ?? model.RACategoryId.ToString();
            }

            // No try/catch, so an error from BulkInsert is thrown to the caller instead of being
            // returned as 0.
            count = SQLite.BulkInsert<RACategoryModel>(TABLE_NAME, list);
            return count;
        }

        public List<RACategoryModel> Get(RACategoryModel model = null)
        {
            try
            {
                List<RACategoryModel> list = new List<RACategoryModel>();
                list = SQLite.GetAll<RACategoryModel>(TABLE_NAME, model);

                // Sorted ascending in memory; on an exception null is returned.
                var _list = list.OrderBy(x => x.RACategoryId).ToList();
                return _list;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "RACategory.Get()");
                return null;
            }
        }

        /// <summary>
        /// Fetches all records from server.
        /// </summary>
        public RACategoryListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            RACategoryListResponse response = new RACategoryListResponse
            {
                RACategories = new List<RACategoryModel>()
            };

            try
            {
                // Both paging values are sent; the defaults send pagenumber=1 and
                // maxrecords=10000.
                Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
                {
                    { "pagenumber", pagenumber },
                    { "maxrecords", maxrecords }
                };
                var _response = ApiHelper.Execute<RACategoryListResponse>("api/AssetInventory/getRACategory", Method.GET, "", parameters);

                // Success false, or an exception (which includes a null reply), leaves the empty
                // RACategories default.
                if (_response.Success)
                {
                    response = _response;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "RACategory.Fetch()");
            }
            return response;
        }
    }
}
