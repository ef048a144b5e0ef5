/*
 * Stores additional inspection file records in the local table AdditionalalInspFiles and uploads
 * them one at a time. InsertUpdate saves a record and flags it as updated. Sync posts a record
 * and, for each successful result, writes the server id and returned file URL back and clears the
 * flag. GetUnsync reads flagged rows from any named table.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class JobInspectionFilesDAL
    {
        const string TABLE_NAME = "AdditionalalInspFiles";
        /// <summary>
        /// Unlike the other tables, this one checks whether the row exists before choosing between
        /// update and insert. It returns 1 on success and 0 otherwise.
        /// </summary>
        public int InsertUpdate(AddInspFile model)
        {
            int count = 0;
            try
            {
                model.IsUpdated = 1;
                bool exists = SQLite.Exists(TABLE_NAME, model.Id);
                if (exists)
                {
                    var result = SQLite.Update<AddInspFile>(TABLE_NAME, model);
                    if (result != null)
                        count++;
                }
                else
                {
                    model.Id = SQLite.Insert<AddInspFile>(TABLE_NAME, model, true);
                    count = model.Id  > 0 ? count + 1 : count;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AdditionalalInspFiles.Get()");
            }
            return count;
        }
        /// <summary>
        /// SyncId is set to the local Id so the server's results can be matched back to this row.
        /// AdditionalalInspId is zeroed before posting. Returns the success count, or -1 on an
        /// exception.
        /// </summary>
        public int Sync(AddInspFile list)
        {
            int count = 0;
            try
            {
                list.AdditionalalInspId = 0;
                list.SyncId = list.Id.ToString();
                var jsonStringLocationData = JsonConvert.SerializeObject(list);
                List<SyncResult> list1 = ApiHelper.Execute<List<SyncResult>>("api/jobs/uploadAddInspFiles", RestSharp.Method.POST, jsonStringLocationData);
                foreach (SyncResult item in list1)
                {

                    if (item.ErrorOccured)
                    {
                        item.Save();
                    }
                    else
                    {
                        count++;
                        List<SyncResult> syncList = new SyncResult().GetAll();
                        syncList = syncList.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(syncList);
                        // The server id goes into AdditionalalInspId, IsUpdated is reset, and
                        // FileUrl is replaced with the ImagePath the server returned. All three
                        // match the row by SyncId.
                        SQLite.UpdateSyncResult(TABLE_NAME, "AdditionalalInspId", item.EntityId, item.SyncId);
                        string updateQuery = "UPDATE AdditionalalInspFiles SET IsUpdated = 0 WHERE SyncId = '" + item.SyncId?.Replace("'", "''") + "'";
                        SQLiteHelper.ExecuteQuery(updateQuery, false);
                        string query = "UPDATE AdditionalalInspFiles SET FileUrl = '"+ item.ImagePath?.Replace("'", "''") + "' WHERE SyncId = '" + item.SyncId?.Replace("'", "''") + "'";
                        SQLite.RunQuery(query, true);
                        
                        
                    }
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "AdditionalalInspFiles.Sync()");
                count = -1;
            }
            return count;
        }

        /// <summary>
        /// The table name is inserted into the SQL text as given. Any failure returns null rather
        /// than an empty list.
        /// </summary>
        public static List<T> GetUnsync<T>(string tableName)
        {
            try
            {
                string query = @"SELECT * FROM <TABLENAME> WHERE ISUPDATED = 1";
                query = query.Replace("<TABLENAME>", tableName);
                DataTable data = SQLiteHelper.ExecuteTable(query, false);
                return SQLite.ToList<T>(data);
            }
            catch (Exception)
            {

                return null;
            }
        }
        public int Clear()
        {
            int count = SQLite.ClearTable(TABLE_NAME);
            return count;
        }
    }
}
