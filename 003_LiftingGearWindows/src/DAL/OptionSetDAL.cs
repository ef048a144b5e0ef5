/*
 * Keeps a local SQLite copy of option-set rows in the ReportingOffice table and refreshes it from
 * the server. Fetch downloads the list through ApiHelper, BulkInsertUpdate writes it locally, and
 * Get and GetOptionsByJobNo read it back; Clear empties the table. Every method calls the static
 * SQLite helper directly, so the class holds no state of its own. Most methods catch and log
 * exceptions and return 0, null or an empty list instead of throwing.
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
    public class OptionSetDAL
    {
        /// <summary>
        /// Every SQLite call here names this table, but the join in GetOptionsByJobNo spells
        /// ReportingOffice out literally, so a rename must change both.
        /// </summary>
        const string TABLE_NAME = "ReportingOffice";

        public int BulkInsertUpdate(List<OptionSet> list)
        {
            // Stays 0 if the insert throws, so a failed write and an empty input list both return
            // 0.
            int count = 0;
            try
            {
                count = SQLite.BulkInsert<OptionSet>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "ReportingOffice.BulkInsertUpdate()");
            }
            return count;
        }

        /// <summary>
        /// Gets records from local sqlite db.
        /// </summary>
        public List<OptionSet> Get(OptionSet model = null)
        {
            // On failure this returns null rather than an empty list, so callers must check for
            // null.
            try
            {
                List<OptionSet> list = new List<OptionSet>();
                list = SQLite.GetAll<OptionSet>(TABLE_NAME, model);
                return list;
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "ReportingOffice.Get()");
                return null;
            }
        }

        /// <summary>
        /// Clears the entire record table.
        /// </summary>
        public int Clear()
        {
            // No try/catch here, so any error from ClearTable reaches the caller.
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Fetches all records from server.
        /// </summary>
        public List<OptionSet> Fetch(int maxrecords = 10000)
        {
            // Starts empty so that a null reply or an exception still gives the caller a non-null
            // list.
            List<OptionSet> response = new List<OptionSet>();
            try
            {
                Dictionary<string, dynamic> parameters = new Dictionary<string, dynamic>
                {
                    { "maxrecords", maxrecords }
                };

                // Only maxrecords goes to the server, as a query parameter; a null result leaves
                // the empty default in place.
                List<OptionSet> _response = ApiHelper.Execute<List<OptionSet>>("api/ReportingOffice/GetReportingOfficeOptionSet", Method.GET, "", parameters);
                if (_response != null)
                {
                    response = _response;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "ReportingOffice.Fetch()");
            }
            return response;
        }

        public List<OptionSet> GetOptionsByJobNo(string jobNo)
        {
            // Links each job to its reporting office through job.reportingofficeid and keeps the
            // rows for one job number, which is bound as the named parameter @jobNo. Exceptions
            // are not caught.
            string query = @"
    SELECT os.*
    FROM ReportingOffice os
    INNER JOIN job j ON os.id = j.reportingofficeid
    WHERE j.jobno = @jobNo";

            return SQLite.GetAllByQuery<OptionSet>(query,
                new { jobNo = jobNo }
                );
        }
    }
}
