/*
 * Stores criticality rows in a local SQLite table and loads them from a paged API call. Fetch
 * returns the server's response only when it reports success; otherwise it returns a response
 * holding an empty CriticalityList. That list has the element type BulkInsertUpdate takes.
 * InsertUpdate keys on CriticalityId and flags updated rows with IsUpdated.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class Criticality
    {
        private const string TABLE_NAME = "Criticality";

        /// <summary>
        /// Inserts the list exactly as given in one BulkInsert call, with no audit fields filled
        /// in. Errors are logged and return 0.
        /// </summary>
        public int BulkInsertUpdate(List<CriticalityModel> list)
        {
            int result = 0;
            try
            {
                foreach (var item in list)
                {

                }
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "Criticality.BulkInsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// Updates when CriticalityId is above zero, and counts 1 for any non-null Update result.
        /// Otherwise it adds the value Insert returns to the result instead of storing it as an id.
        /// Errors are logged and leave 0.
        /// </summary>
        public int InsertUpdate(CriticalityModel model)
        {
            int result = 0;
            try
            {
                if (model.CriticalityId > 0)
                {
                    model.IsUpdated = 1;
                    var outParam = SQLite.Update(TABLE_NAME, model);

                    if (outParam != null)
                        result++;
                }
                else
                {
                    result += SQLite.Insert(TABLE_NAME, model, false);
                }
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "Criticality.InsertUpdate()");
            }
            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public List<CriticalityModel> Get(CriticalityModel model = null)
        {
            var result = new List<CriticalityModel>();
            try
            {
                result = SQLite.GetAll<CriticalityModel>(TABLE_NAME, model);
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "Criticality.Get()");
            }
            return result;
        }

        /// <summary>
        /// Sends pageNumber and maxRecords as request parameters to the GET endpoint. A failed
        /// call, or a null response that throws on the Success check, yields the empty
        /// CriticalityList instead of null.
        /// </summary>
        public CriticalityListResponse Fetch(int pagenumber = 1, int maxrecords = 100)
        {
            var result = new CriticalityListResponse() { CriticalityList = new List<CriticalityModel>() };
            try
            {
                var dict = new Dictionary<string, object>();

                dict.Add("pageNumber", pagenumber);
                dict.Add("maxRecords", maxrecords);
                var response = ApiHelper.Execute<CriticalityListResponse>("api/InspectionPrompt/GetCriticalityData", RestSharp.Method.GET, "", dict);
                if (response.Success == true)
                {
                    result = response;
                }
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "Criticality.Fetch()");
            }
            return result;
        }
    }
}
