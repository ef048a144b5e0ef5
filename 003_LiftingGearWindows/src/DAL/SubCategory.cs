/*
 * Stores subcategory records in the local SubCategory table and lets callers read, insert or
 * update, delete and clear them. Fetch pulls the full list from the server, BulkInsertUpdate
 * writes it locally with a SyncId on each row, and Get reads it back. Each of these catches and
 * logs its own exceptions and returns 0 or an empty result.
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
    public class SubCategory
    {
        const string TABLE_NAME = "SubCategory";

        public int BulkInsertUpdate(List<SubCategoryModel> list)
        {
            int TotalCount = 0;
            try
            {
                foreach (var item in list)
                {
                    // Items without a SyncId take their Id as text, so Id 12 becomes SyncId "12".
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                }

                TotalCount = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "SubCategory.BulkInsertUpdate()", false);
            }

            return TotalCount;
        }
        /// <summary>
        /// An Id above 0 updates the row and counts 1 if Update returns non-null. Otherwise the row
        /// is inserted and the number Insert returns is added to the count as it stands, without
        /// being written back to the model's Id.
        /// </summary>
        public int InsertUpdate(SubCategoryModel model)
        {
            int TotalCount = 0;
            try
            {
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                var RowsIfExists = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    var rows = SQLite.Update(TABLE_NAME, model);
                    if (rows != null) TotalCount++;
                }
                else
                {
                    TotalCount += SQLite.Insert(TABLE_NAME, model, false);
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "SubCategory.InsertUpdate()", false);
            }
            return TotalCount;
        }
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }
        public int Delete(int id)
        {
            // Only Id is set on the model handed to SQLite.Delete, whose result is returned as the
            // count of deleted rows; exceptions are not caught here.
            int deletedIdsCount = SQLite.Delete(new SubCategoryModel { Id = id }, "");
            return deletedIdsCount;
        }
        public List<SubCategoryModel> Get(SubCategoryModel model = null)
        {
            List<SubCategoryModel> list = new List<SubCategoryModel>();
            try
            {
                list = SQLite.GetAll<SubCategoryModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "SubCategory.Get()", false);
            }
            return list;
        }

        /// <summary>
        /// Sends maxrecords, 10000 by default, as the only query parameter. A failed or thrown call
        /// yields an empty SubCategoryList instead of null.
        /// </summary>
        public SubCategoryListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            var list = new SubCategoryListResponse() { SubCategoryList = new List<SubCategoryModel>() };
            try
            {

                var param = new System.Collections.Generic.Dictionary<string, object>();
                param.Add("maxrecords", maxrecords);
                SubCategoryListResponse response = ApiHelper.Execute<SubCategoryListResponse>("api/subcategory/getAllSubCategory", Method.GET, "", param);
                if (response.Success)
                {
                    list = response;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "SubCategory.Fetch()", false);
            }
            return list;
        }
    }
}
