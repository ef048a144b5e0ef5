/*
 * Keeps the local SQLite table CategoryType in step with the server: Fetch pulls the list from the
 * API, BulkInsertUpdate stores a batch, and InsertUpdate writes one row. Get, Delete and Clear
 * read or remove rows. Every method works on the single table named by TABLE_NAME through the
 * shared SQLite helper. BulkInsertUpdate, InsertUpdate, Get and Fetch log any exception with
 * CommonMethods.LogError and return 0, null or an empty response, while Clear and Delete let
 * exceptions reach the caller.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using LiftingGear_Windows.Classes;
using Zentanor.RennoVo.SQLiteManager;
using LiftingGear_Windows.Models;
using DORVERIX.Entities;
using ApiManager.Response;

namespace LiftingGear_Windows.DAL
{
    public class CategoryType
    {
        const string TABLE_NAME = "CategoryType";

        /// <summary>
        /// Returns the count reported by SQLite.BulkInsert, or 0 if anything throws.
        /// </summary>
        public int BulkInsertUpdate(List<CategoryTypeModel> list)
        {
            var result = 0;
            try
            {
                foreach (var item in list)
                {
                    // A row without a SyncId takes its server key as text, so category type 12
                    // gets SyncId "12"; an existing SyncId is kept.
                    item.SyncId = item.SyncId != null ? item.SyncId : item.CategoryTypeId.ToString();
                }
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"{nameof(CategoryType)}.{nameof(BulkInsertUpdate)}()");
            }
            return result;
        }

        public int InsertUpdate(CategoryTypeModel model)
        {
            var result = 0;
            try
            {
                var exists = SQLite.Exists(TABLE_NAME, model.CategoryTypeId);
                // The path is chosen by the local Id alone: any positive Id is updated and flagged
                // IsUpdated, and zero or less is inserted.
                if (model.Id > 0)
                {
                    model.IsUpdated = 1;
                    var update = SQLite.Update<CategoryTypeModel>(TABLE_NAME, model);
                    if (update != null) result++;
                }
                else
                {
                    model.Id = SQLite.Insert<CategoryTypeModel>(TABLE_NAME, model, true);
                    // Counts the insert only if a positive Id came back: an Id of 7 gives 1, and
                    // an Id of 0 leaves 0.
                    result = model.Id > 0 ? ++result : result;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"{nameof(CategoryType)}.{nameof(InsertUpdate)}()");
            }
            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            int result = SQLite.Delete(new CategoryTypeModel { CategoryTypeId = id });
            return result;
        }

        public List<CategoryTypeModel> Get(CategoryTypeModel model = null)
        {
            List<CategoryTypeModel> list;
            try
            {
                list = new List<CategoryTypeModel>();
                list = SQLite.GetAll<CategoryTypeModel>(TABLE_NAME, model);
                // Sorted by CategoryTypeId ascending; on error the caller gets null, not an empty
                // list.
                return list.OrderBy(x => x.CategoryTypeId).ToList();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"{nameof(CategoryType)}.{nameof(Get)}()");
                return null;
            }
        }

        /// <summary>
        /// Sends maxrecords as the only query parameter; an unsuccessful call or exception returns
        /// a response whose CategoryTypMobileList is empty, not null.
        /// </summary>
        public CategoryTypeListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            CategoryTypeListResponse result = new CategoryTypeListResponse() { CategoryTypMobileList = new List<CategoryTypeModel>() };
            try
            {
                var parameters = new Dictionary<string, object>();
                parameters.Add("maxrecords", maxrecords);
                var response = ApiHelper.Execute<CategoryTypeListResponse>("api/categoryType/getAllCategoryType", RestSharp.Method.GET, "", parameters);
                if (response.Success)
                {
                    result = response;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"{nameof(CategoryType)}.{nameof(Get)}()");
            }
            return result;
        }
    }

}
