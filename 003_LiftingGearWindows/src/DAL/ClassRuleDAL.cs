/*
 * Keeps class rules in the local SQLite table ClassRules and exchanges them with the server. Local
 * edits go through InsertUpdate or Delete, which set the IsUpdated or IsDeleted flags that
 * Count(true) reports as pending. Sync posts pending rules and writes the server ids back into
 * ClassRules and UTMReports, and SyncDelete removes rows the server confirms as deleted. Fetch
 * pulls rules from the server, and BulkInsertUpdate stores such a list. Most methods log
 * exceptions and return 0, an empty result or -1 instead of throwing; Clear,
 * CheckIfStructureExists and ExecuteSyncUpdate let exceptions propagate.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class ClassRuleDAL
    {
        const string TABLE_NAME = "ClassRules";

        /// <summary>
        /// Fills in any missing audit fields and a default SyncId on each model, then bulk inserts
        /// the whole list. It returns the insert count, or 0 if anything throws. Existing values
        /// are kept, so server-supplied creator and modifier data survive. For example, a rule with
        /// LocalRuleId 7 and no SyncId is stored with SyncId "7".
        /// </summary>
        public int BulkInsertUpdate(List<ClassRuleModel> list)
        {
            int count = 0;
            try
            {
                foreach (ClassRuleModel model in list)
                {
                    model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : Models.GetLoginParameter.UserId;
                    if (model.ModifiedOn == null)
                    {
                        model.ModifiedOn = DateTime.Now.ToString();
                    }
                    model.SyncId = model.SyncId != null ? model.SyncId : model.LocalRuleId.ToString();
                    if (model.CreatedOn == null)
                    {
                        model.CreatedOn = DateTime.Now.ToString();
                    }
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : Models.GetLoginParameter.UserId;
                }
                count = SQLite.BulkInsert<ClassRuleModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ClassRulesClassRuleDAL.BulkInsertUpdate()");
            }
            return count;
        }

        /// <summary>
        /// Saves one rule: a positive LocalRuleId updates that row, and anything else inserts a new
        /// row and writes the generated id back into the model. It returns 1 on success and 0 on
        /// failure or exception. Modification time is always reset, and IsUpdated = 1 marks the row
        /// as pending for Count(true) and the next Sync.
        /// </summary>
        public int InsertUpdate(ClassRuleModel model)
        {
            int count = 0;
            try
            {

                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : Models.GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now.ToString();
                model.SyncId = model.SyncId != null ? model.SyncId : model.LocalRuleId.ToString() ;

                model.IsUpdated = 1;
                bool exists = SQLite.Exists(TABLE_NAME, model.LocalRuleId);
                if (model.LocalRuleId > 0)
                {
                    var result = SQLite.Update<StructureModel>(TABLE_NAME, model);
                    if (result != null)
                        count++;
                }
                else
                {
                    // Creation fields are set only on this insert path, so updates keep the row's
                    // original creator and time.
                    model.CreatedOn = DateTime.Now.ToString();
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : Models.GetLoginParameter.UserId;
                    model.LocalRuleId = SQLite.Insert<ClassRuleModel>(TABLE_NAME, model, true);
                    // Insert returns the new local id, and anything above 0 counts as success.
                    count = model.LocalRuleId > 0 ? count + 1 : count;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ClassRulesUTMInspectionDAL.InsertUpdate()");
            }
            return count;
        }

        public int Clear()
        {
            int count = SQLite.ClearTable(TABLE_NAME);
            return count;
        }

        /// <summary>
        /// Deletion is soft: the row is only flagged and resaved. It remains locally until
        /// SyncDelete gets the server's confirmation and removes it by RuleId.
        /// </summary>
        public int Delete(ClassRuleModel model)
        {
            model.IsDeleted = 1;
            int count = InsertUpdate(model);
            return count;
        }

        /// <summary>
        /// Passing a model filters the rows by it, and null returns every row. On an exception the
        /// empty list is returned and the error is logged.
        /// </summary>
        public List<ClassRuleModel> Get(ClassRuleModel model = null)
        {
            List<ClassRuleModel> list = new List<ClassRuleModel>();
            try
            {
                list = SQLite.GetAll<ClassRuleModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ClassRulesClassRuleDAL.Get()");
            }
            return list;
        }


        /// <summary>
        /// Doubling single quotes keeps a class name that contains an apostrophe inside the SQL
        /// literal. Any count above zero converts to true. The match here is exact, unlike
        /// CheckIfStructureExists.
        /// </summary>
        public bool IsExists(string className)
        {
            int count = 0;
            try
            {
                string commandString = "SELECT COUNT(*) FROM ClassRules WHERE Class = '" + className?.Replace("'", "''") + "' ";
                var answer = SQLite.RunQuery(commandString, true);
                if (answer != null)
                    count = Convert.ToInt32(answer);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ClassRulesClassRuleDAL.Get()");
            }

            return Convert.ToBoolean(count);
        }


        /// <summary>
        /// unSync = true counts only rows still waiting for upload: those with no SyncId, or
        /// flagged as updated or deleted. Otherwise it counts every row. Returns 0 on an exception.
        /// </summary>
        public int Count(bool unSync)
        {
            int count = 0;
            try
            {
                string commandString = "SELECT COUNT(*) FROM ClassRules";
                if (unSync)
                    commandString = "SELECT COUNT(*) FROM ClassRules WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var answer = SQLite.RunQuery(commandString, true);
                if (answer != null)
                    count = Convert.ToInt32(answer);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ClassRulesUTMInspectionDAL.Get()");
            }

            return count;
        }

        /// <summary>
        /// The result starts with an empty ClassRuleList, so callers still get a non-null list when
        /// the server reports failure or the call throws.
        /// </summary>
        public BulkClassRuleListResponse Fetch()
        {
            BulkClassRuleListResponse result = new BulkClassRuleListResponse()
            {
                ClassRuleList = new List<ClassRuleResponse>()
            };
            try
            {

                Dictionary<string, object> requestparams = new Dictionary<string, object>();

                BulkClassRuleListResponse response = ApiHelper.Execute<BulkClassRuleListResponse>("api/UTMItemInspections/getClassRules", Method.GET, "", requestparams);

                if (response.Success)
                {
                    result = response;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ClassRulesStructuresDAL.Fetch()");
            }
            return result;
        }

        /// <summary>
        /// Uploads a copy of the rules and uses each returned SyncResult to update local data. It
        /// returns the number of successful results, or -1 if anything throws.
        /// </summary>
        public int Sync(List<ClassRuleModel> list, bool showLog = false)
        {
            int count = 0;
            try
            {
                // Zeroing RuleId on new items happens on this copy, so the caller's models keep
                // their values.
                var dtolist = CommonMethods.CopyToList<ClassRuleModel>(list);
                foreach (ClassRuleModel item in dtolist)
                {
                    if (item.IsNew)
                    {
                       
                        item.RuleId = 0;
                    }
                }

                Dictionary<string, object> requestparams = new Dictionary<string, object>();
                requestparams.Add("ClassRuleList", dtolist);

                var jsonStringLocationData = JsonConvert.SerializeObject(requestparams);
                List<SyncResult> list1 = ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/saveClassRule", Method.POST, jsonStringLocationData, null);
                // A failed result is stored for later and can raise a message box when showLog is
                // set. A successful result drops any stored result with the same SyncId and
                // EntityName, writes the server id into RuleId, relinks UTMReports from the local
                // id to the server id, and clears IsNew.
                foreach (SyncResult item in list1)
                {
                    
                    if (item.ErrorOccured)
                    {
                        if (showLog)
                        {
                            System.Windows.MessageBox.Show(item.ErrorMessage);
                        }
                        item.Save();
                        
                       
                    }
                    else
                    {
                        
                        count++;
                        List<SyncResult> syncList = new SyncResult().GetAll();
                        syncList = syncList.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(syncList);
                        SQLite.UpdateSyncResult(TABLE_NAME, "RuleId", item.EntityId, item.SyncId);

                        string commandString = "UPDATE UTMReports SET ClassRuleId = @EntityId WHERE LocalClassRuleId = @SyncId";
                        ExecuteSyncUpdate(commandString, item.SyncId, item.EntityId);

                        string clearIsNewCommand = "UPDATE ClassRules SET IsNew = 0 WHERE LocalRuleId = @SyncId";
                        ExecuteSyncUpdate(clearIsNewCommand, item.SyncId);
                    }


                }

            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ClassRulesUTMInspectionDAL.Sync()");
                count = -1;
            }
            return count;
        }

        private static int ExecuteSyncUpdate(string query, string syncId, object entityId = null)
        {
            using (var connection = new System.Data.SQLite.SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                using (var command = new System.Data.SQLite.SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@SyncId", syncId);
                    if (entityId != null)
                        command.Parameters.AddWithValue("@EntityId", entityId);
                    return command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Sends the deleted ids to the server and removes the local class rule rows the server
        /// confirms; returns -1 if the call throws.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int count = 0;
            try
            {
                Dictionary<string, object> requestparams = new Dictionary<string, object>();
                requestparams.Add("Ids", list);

                var jsonStringLocationData = JsonConvert.SerializeObject(requestparams);
                List<SyncResult> list1 = ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/deleteUTMItemInspections", Method.POST, jsonStringLocationData);
                foreach (SyncResult item in list1)
                {
                    if (item.ErrorOccured)
                        item.Save();
                        
                    else
                    {
                        
                        count++;
                        List<SyncResult> syncList = new SyncResult().GetAll();
                        syncList = syncList.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(syncList);
                        string commandString = "DELETE FROM  ClassRules where RuleId = @EntityId;";
                        int answer = SQLiteHelper.ExecuteQuery(commandString, new List<System.Data.SQLite.SQLiteParameter> { new System.Data.SQLite.SQLiteParameter("@EntityId", item.EntityId) });
                    }

                }

            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ClassRulesUTMInspectionDAL.Sync()");
                count = -1;
            }
            return count;
        }

        /// <summary>
        /// Reports whether another rule with the same class name, compared case-insensitively,
        /// already exists for the structure. Excluding LocalRuleId means a rule being edited does
        /// not match itself.
        /// </summary>
        public bool CheckIfStructureExists(string className, int structureId, int LocalRuleId)
        {
            string query = @"
        SELECT COUNT(1)
        FROM ClassRules
        WHERE LOWER(Class) = LOWER(@Class)
        AND StructureId = @StructureId
        AND (LocalRuleId <> @LocalRuleId)    

";

            using (var connection = new System.Data.SQLite.SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                using (var command = new System.Data.SQLite.SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@Class", className.ToLower());
                    command.Parameters.AddWithValue("@StructureId", structureId);
                    command.Parameters.AddWithValue("@LocalRuleId", LocalRuleId);
                    return Convert.ToInt32(command.ExecuteScalar()) > 0;
                }
            }
        }

        /// <summary>
        /// IFNULL turns an empty table's NULL maximum into 0. An exception is written to the
        /// console and 0 is returned.
        /// </summary>
        public int GetMaxClassRuleID()
        {
            int maxId = 0;

            using (var connection = new System.Data.SQLite.SQLiteConnection(Connections.GetSqliteConnection()))
            {

                string query = @"SELECT IFNULL(MAX(RuleId), 0) FROM ClassRules";

                using (var command = new System.Data.SQLite.SQLiteCommand(query, connection))
                {
                    try
                    {
                        connection.Open();
                        object result = command.ExecuteScalar();
                        if (result != null && int.TryParse(result.ToString(), out int parsedId))
                        {
                            maxId = parsedId;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }

            return maxId;
        }

    }

}
