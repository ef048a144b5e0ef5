/*
 * Moves calibration statement records between the server API and one local SQLite table named by a
 * constant. Fetch pulls the list from the server. BulkInsertUpdate writes a list into the local
 * table, Clear empties it, and Get reads rows back with an optional model passed along as a filter
 * argument. Every method except Clear catches exceptions, logs the message with its method name
 * and returns a default value instead of throwing.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using System;
using System.Collections.Generic;


namespace LiftingGear_Windows.DAL
{
    public class CalibrationStatementDAL
    {
        const string TABLE_NAME = "CalibrationStatement";

        /// <summary>
        /// Batch Insert or Update the CalibrationStatement
        /// </summary>
        /// <param name="list">CalibrationStatement List</param>
        /// <returns>Number of records affected</returns>
        public int BulkInsertUpdate(List<CalibrationStatementModel> list)
        {
            // Stays 0 when the bulk write throws, so callers see zero affected records rather than
            // an exception.
            int records = 0;
            try
            {
                records = Zentanor.RennoVo.SQLiteManager.SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "CalibrationStatement.BulkInsertUpdate()");
            }
            return records;
        }

        /// <summary>
        /// Clear the CalibrationStatement on local db
        /// </summary>
        /// <returns>Number of records affected</returns>
        public int Clear()
        {
            // This method has no try/catch, so a database failure propagates to the caller.
            return Zentanor.RennoVo.SQLiteManager.SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Fetch CalibrationStatements from server
        /// </summary>
        public BulkCalibrationStatementListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            // Pre-filled with an empty list so that an exception or an unsuccessful API result
            // still returns a usable object rather than null.
            BulkCalibrationStatementListResponse response = new BulkCalibrationStatementListResponse
            {
                CalibrationStatement = new List<BulkCalibrationStatementResponse>()
            };

            try
            {
                Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();

                var apiResponse = ApiHelper.Execute<BulkCalibrationStatementListResponse>("api/CalibrationStatement/getCalibrationStatement", RestSharp.Method.GET, "", keyValuePairs);
                // Only a successful result replaces the empty default; a failed result is dropped
                // without logging.
                if (apiResponse.Success)
                {
                    response = apiResponse;
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "CalibrationStatement.Fetch()");
            }

            return response;
        }

        /// <summary>
        /// Get CalibrationStatements from the local database
        /// </summary>
        public List<DORVERIX.Entities.CalibrationStatementModel> Get(CalibrationStatementModel model = null)
        {
            // Returned as an empty list if the query throws.
            List<DORVERIX.Entities.CalibrationStatementModel> calibrationStatementList = new List<DORVERIX.Entities.CalibrationStatementModel>();
            try
            {
                // The model argument is forwarded unchanged, including the null default.
                calibrationStatementList = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<CalibrationStatementModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "CalibrationStatement.Get()");
            }

            return calibrationStatementList;
        }
    }
}
