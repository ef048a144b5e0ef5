/*
 * Keeps RA equipment types in the local SQLite table RAEquipType and loads them from the server's
 * AssetInventory endpoint. Fetch gets the list, BulkInsertUpdate gives each row a SyncId and
 * stores it, Get returns every row sorted by RAEquipTypeId, and GetByCategoryId returns one
 * category's types sorted by name. The read and fetch methods log errors and fall back, with Get
 * returning null and GetByCategoryId an empty list; Clear and BulkInsertUpdate do not catch.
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
    public class RAEquipTypeDAL
    {
        const string TABLE_NAME = "RAEquipType";

        /// <summary>
        /// Clears the entire record table.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int BulkInsertUpdate(List<RAEquipTypeModel> list)
        {
            int count = 0;

            foreach (var model in list)
            {
                // Keeps any SyncId already set; otherwise it becomes RAEquipTypeId as text, so 12
                // gives "12".
                model.SyncId = model.SyncId ?? model.RAEquipTypeId.ToString();
            }

            // Exceptions are not caught here and go to the caller.
            count = SQLite.BulkInsert<RAEquipTypeModel>(TABLE_NAME, list);
            return count;
        }

        public List<RAEquipTypeModel> Get(RAEquipTypeModel model = null)
        {
            try
            {
                List<RAEquipTypeModel> list = new List<RAEquipTypeModel>();
                list = SQLite.GetAll<RAEquipTypeModel>(TABLE_NAME, model);
                // Sorted in memory by RAEquipTypeId, ascending.
                var _list = list.OrderBy(x => x.RAEquipTypeId).ToList();
                return _list;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "RAEquipType.Get()");
                return null;
            }
        }

        /// <summary>
        /// Gets equipment types of the given category ordered by name.
        /// </summary>
        public List<RAEquipTypeModel> GetByCategoryId(int raCategoryId)
        {
            try
            {
                // The table name is a compile-time constant interpolated into the text, while the
                // category id is bound as @raCategoryId. The database sorts the result by Name.
                var query = $"SELECT * FROM {TABLE_NAME} WHERE RACategoryId = @raCategoryId ORDER BY Name";
                return SQLite.GetAllByQuery<RAEquipTypeModel>(query, new { raCategoryId = raCategoryId });
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "RAEquipType.GetByCategoryId()");
                // On failure this returns an empty list, not null as Get does, so callers can loop
                // over the result directly.
                return new List<RAEquipTypeModel>();
            }
        }

        /// <summary>
        /// Fetches all records from server.
        /// </summary>
        public RAEquipTypeListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            RAEquipTypeListResponse response = new RAEquipTypeListResponse
            {
                RAEquipTypes = new List<RAEquipTypeModel>()
            };

            try
            {
                // Sends both paging values; the defaults ask for page 1 with up to 10000 records.
                Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
                {
                    { "pagenumber", pagenumber },
                    { "maxrecords", maxrecords }
                };

                RAEquipTypeListResponse _response = ApiHelper.Execute<RAEquipTypeListResponse>("api/AssetInventory/getRAEquipType", Method.GET, "", parameters);
                // A null reply throws on this line and is caught, so the empty RAEquipTypes
                // default is returned.
                if (_response.Success)
                {
                    response = _response;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "RAEquipType.Fetch()");
            }
            return response;
        }
    }
}
