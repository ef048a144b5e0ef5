/*
 * Saves the three static FetchDataParam values (rig, job number and client ids) to a one-table
 * store, loads them back, and turns them into display names. The usual order is Clear then Add to
 * save, and Get to restore the static fields before GetDetail reads them. Every method except
 * Clear swallows exceptions: Add returns -1, Get leaves the fields unchanged, and GetDetail
 * returns null.
 */
using System;
using System.Collections.Generic;
using Zentanor.RennoVo.SQLiteManager;
using System.Data.SQLite;
using System.Data;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Classes;

namespace LiftingGear_Windows.DAL
{
    class FetchDataDetailsSession
    {
        /// <summary>
        /// Inserts the current static values as a new row, using parameters. This does not remove
        /// earlier rows, so Clear should run first if only one set is to be kept.
        /// </summary>
        public int Add()
        {
            {
                try
                {
                    List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                    parameters.Add(new SQLiteParameter("@rigId", FetchDataParam.rigId));
                    parameters.Add(new SQLiteParameter("@jobNo", FetchDataParam.jobNo));
                    parameters.Add(new SQLiteParameter("@clientId", FetchDataParam.clientId));


                    return SQLiteHelper.ExecuteQuery(@"INSERT INTO FetchDataParam
                                                                             ([rigId],[jobNo],[clientId])
                                                                 VALUES(@rigId, @jobNo, @clientId) ", false, true, parameters);
                }
                catch (Exception)
                {
                    return -1;
                }

            }
        }

        public int Clear()
        {
            return SQLite.ClearTable("FetchDataParam");
        }

        /// <summary>
        /// Copies only the first row returned into the static FetchDataParam fields. Values that
        /// are not integers throw, the error is ignored, and fields already assigned in this call
        /// keep their new values.
        /// </summary>
        public void Get()
        {
            try
            {
                DataTable table = SQLiteHelper.ExecuteTable("Select rigId,jobNo,clientId from FetchDataParam");
                if (table.Rows.Count > 0)
                {
                    FetchDataParam.rigId = Convert.ToInt32(table.Rows[0]["rigId"].ToString());
                    FetchDataParam.jobNo = Convert.ToInt32(table.Rows[0]["jobNo"].ToString());
                    FetchDataParam.clientId = Convert.ToInt32(table.Rows[0]["clientId"].ToString());


                }
            }
            catch (Exception)
            {
            }
        }

        public FetchDataDetails GetDetail()
        {
            FetchDataDetails item = null;

            try
            {
                // Four statements run in one batch, and their result tables come back in this
                // order: job, client, rig, inspectors. The indexes below depend on this order.
                string query = @"
                          Select JobNumber,jobNo as JobId from Job Where jobNo = @jobNo;
                          Select ClientName from Clients Where clientId = @clientId;
                          Select RigName from Rigs Where rigId = @rigId;
                          Select Ins.InspectorName from Inspector Ins inner join JobInspector jpinsp on ins.InspectorId = jpinsp.InspectorId Where JobNo = @jobNo";

                List<SQLiteParameter> parameters = new List<SQLiteParameter>
                {
                    new SQLiteParameter("@jobNo",FetchDataParam.jobNo),
                    new SQLiteParameter("@clientId",FetchDataParam.clientId),
                    new SQLiteParameter("@rigId",FetchDataParam.rigId)
                };

                var ds = SQLiteHelper.ExecuteDataset(query, parameters: parameters);

                // If fewer than four tables come back, the indexing throws and the method returns
                // null. A table with no rows only leaves that field unset.
                if (ds.Tables.Count > 0)
                {
                    var table = ds.Tables[0];
                    var custable = ds.Tables[1];
                    var rigtable = ds.Tables[2];
                    var insptable = ds.Tables[3];
                    item = new FetchDataDetails();

                    if (table.Rows.Count > 0)
                    {
                        item.JobNo = table.Rows[0]["JobNumber"].ToString();
                        item.JobId = Convert.ToInt32(table.Rows[0]["JobId"]);
                    }

                    if (custable.Rows.Count > 0)
                    {
                        item.Client = custable.Rows[0]["ClientName"].ToString();
                    }

                    if (rigtable.Rows.Count > 0)
                    {
                        item.Rig += rigtable.Rows[0]["RigName"].ToString();
                    }


                    // Inspector names are joined with ", ", for example "Ann, Bob". With no
                    // inspectors, Inspector keeps its initial value.
                    for (int i = 0; i < insptable.Rows.Count; i++)
                    {
                        item.Inspector += i > 0 ? (", " + insptable.Rows[i]["InspectorName"].ToString()) : insptable.Rows[i]["InspectorName"].ToString();
                    }


                }
            }
            catch (Exception)
            {
            }

            return item;
        }
    }
}
