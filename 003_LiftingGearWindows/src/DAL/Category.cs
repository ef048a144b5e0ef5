using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using RestSharp;
using System;
using System.Collections.Generic;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Local store for the inspection categories, held in the Category table and refreshed from
    /// the server; the category menus and filters read it.
    /// </summary>
    public class Category
    {
        const string TABLE_NAME = "Category";

        /// <summary>
        /// Server rows keep their CategoryId as the key. A failure is logged and returns 0.
        /// </summary>
        public int BulkInsertUpdate(List<CategoryModel> list)
        {
            int TotalCount = 0;
            try
            {
                foreach (var item in list)
                {
                    item.SyncId = item.SyncId != null ? item.SyncId : item.CategoryId.ToString();
                }

                TotalCount = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "Category.BulkInsertUpdate()", false);
            }

            return TotalCount;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// The optional model is passed to GetAll. On any error an empty list comes back.
        /// </summary>
        public List<CategoryModel> Get(CategoryModel model = null)
        {
            List<CategoryModel> list = new List<CategoryModel>();
            try
            {
                list = SQLite.GetAll<CategoryModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "Category.Get()", false);
            }
            return list;
        }

        /// <summary>
        /// Only maxrecords is sent. An empty list is returned when the call fails or Success is
        /// false.
        /// </summary>
        public CategoryListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            var list = new CategoryListResponse() { CategoryList = new List<CategoryModel>() };
            try
            {
                var param = new Dictionary<string, object>();
                param.Add("maxrecords", maxrecords);
                CategoryListResponse response = ApiHelper.Execute<CategoryListResponse>("api/category/getAllCategory", Method.GET, "", param);
                if (response.Success)
                {
                    list = response;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "Category.Fetch()", false);
            }
            return list;
        }
    }
}
