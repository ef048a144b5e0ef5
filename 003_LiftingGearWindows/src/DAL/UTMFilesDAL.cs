/*
 * Keeps UTM file records in a local SQLite table and moves them to and from a web API. Local edits
 * go through InsertUpdate or Delete, which stamp audit fields and set IsUpdated; Count(true) then
 * reports how many rows still await upload. Sync base64-encodes each file or image into Picture,
 * posts the batch, and writes back the server PictureId and paths. SyncDelete posts deletions and,
 * for each accepted result, removes the local row and its files. Failed results are kept through
 * SyncResult so they can be retried, and successful ones clear any earlier failure for the same
 * entity.
 */
using ApiManager;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using Zentanor.RennoVo;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Most methods catch exceptions, log them and return 0, -1 or an empty list instead of
    /// throwing; Clear and the two Max queries let exceptions reach the caller.
    /// </summary>
    public class UTMFilesDAL
    {
        /// <summary>
        /// The raw SQL in Count, Sync, SyncDelete and the Max queries spells the table name out, so
        /// renaming the table means changing those strings as well as this constant.
        /// </summary>
        private const string TABLE_NAME = "UTMFiles";

        /// <summary>
        /// Fills only the audit fields left unset and then inserts the whole list in one call.
        /// Unlike InsertUpdate, it does not set IsUpdated.
        /// </summary>
        public int BulkInsertUpdate(List<UTMFilesModel> list)
        {
            int retValue = 0;
            try
            {
                foreach (var model in list)
                {
                    model.ModifiedBy = model.ModifiedBy == null ? Models.GetLoginParameter.UserId : model.ModifiedBy;
                    model.ModifiedOn = model.ModifiedOn == default(DateTime) ? DateTime.Now : model.ModifiedOn;
                    // SyncId falls back to the current LocalId text, so it reflects whatever
                    // LocalId the model has when it arrives.
                    model.SyncId = model.SyncId == null ? model.LocalId.ToString() : model.SyncId;
                    model.CreatedOn = model.CreatedOn == default(DateTime) ? DateTime.Now : model.CreatedOn;
                    model.CreatedBy = model.CreatedBy == null ? Models.GetLoginParameter.UserId : model.CreatedBy;
                }
                retValue = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTMFiles.BulkInsertUpdate()", false);
            }
            return retValue;
        }

        /// <summary>
        /// A positive LocalId means the row already exists and is updated. Otherwise the row is
        /// inserted and the new LocalId is written back onto the model. The return value is 1 on
        /// success and 0 on failure or exception.
        /// </summary>
        public int InsertUpdate(UTMFilesModel model)
        {
            int retValue = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy == null ? Models.GetLoginParameter.UserId : model.ModifiedBy;
                model.ModifiedOn = DateTime.Now;
                // Flagging IsUpdated is what makes Count(true) count this row as pending upload.
                model.IsUpdated = 1;
                if (model.LocalId > 0)
                {
                    model.SyncId = model.SyncId == null ? model.LocalId.ToString() : model.SyncId;
                    var rowEffected = SQLite.Update(TABLE_NAME, model);
                    // Any non-null result from Update counts as success; the number of rows
                    // changed is not checked.
                    if (rowEffected != null)
                        retValue++;
                }
                else
                {
                    model.CreatedOn = model.CreatedOn == default(DateTime) ? DateTime.Now : model.CreatedOn;
                    model.CreatedBy = model.CreatedBy == null ? Models.GetLoginParameter.UserId : model.CreatedBy;
                    // The third argument asks Insert to return the new LocalId, which is needed to
                    // build SyncId.
                    model.LocalId = SQLite.Insert(TABLE_NAME, model, true);
                    retValue = (model.LocalId > 0) ? 1 : 0;
                    if (model.LocalId > 0)
                    {
                        // SyncId can only be set once the id is known, so a second write persists
                        // it. For example, if Insert returns 42, SyncId becomes "42".
                        model.SyncId = model.LocalId.ToString();
                        SQLite.Update(TABLE_NAME, model);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTMFiles.InsertUpdate()", false);
            }
            return retValue;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Soft delete: the row stays and goes through InsertUpdate, which also sets IsUpdated so
        /// the deletion is picked up by a later sync.
        /// </summary>
        public int Delete(UTMFilesModel model)
        {
            model.IsDeleted = 1;
            return InsertUpdate(model);
        }

        public List<UTMFilesModel> Get(UTMFilesModel model = null)
        {
            try
            {
                return SQLite.GetAll<UTMFilesModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTMFiles.Get()", false);
                return new List<UTMFilesModel>();
            }
        }

        /// <summary>
        /// When unSync is true, counts rows not yet sent (no SyncId) or carrying a pending update
        /// or delete flag. A null query result yields 0.
        /// </summary>
        public int Count(bool unSync)
        {
            try
            {
                string sql = "SELECT COUNT(*) FROM UTMFiles";
                if (unSync == true)
                    sql += " WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";

                object result = SQLite.RunQuery(sql, true);
                return result != null ? Convert.ToInt32(result) : 0;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTMFiles.Count()", false);
                return 0;
            }
        }

        /// <summary>
        /// The response always carries a non-null list. It is replaced by the API result only when
        /// Success is true.
        /// </summary>
        public UTMFilesResponse Fetch(int jobNo)
        {
            UTMFilesResponse response = new UTMFilesResponse { UTMFilesList = new List<UTMFilesModel>() };
            try
            {
                var query = new Dictionary<string, object>();
                query.Add("jobNo", jobNo);

                var apiResult = ApiHelper.Execute<UTMFilesResponse>(@"api/UTMItemInspections/getUTMInspections", Method.GET, "", query);
                if (apiResult.Success)
                {
                    response = apiResult;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTMFiles.Fetch()", false);
            }
            return response;
        }

        /// <summary>
        /// Returns the number of results the server accepted, or -1 if the call returned nothing or
        /// threw. The list items are modified in place.
        /// </summary>
        public int Sync(List<UTMFilesModel> list, bool showLog = false)
        {
            int retValue = 0;
            var response = new List<SyncResult>();
            try
            {
                foreach (UTMFilesModel File in list)
                {
                    File.SyncId = string.IsNullOrEmpty(File.SyncId) ? File.LocalId.ToString() : File.SyncId;
                    File.IsUpdated = 1;
                    // Cleared first so an item whose files are missing is sent with no picture
                    // rather than a stale one.
                    File.Picture = null;
                    if (!string.IsNullOrEmpty(File.PicturePath) && System.IO.File.Exists(File.PicturePath))
                    {
                        string extension = System.IO.Path.GetExtension(File.PicturePath).ToLower();
                        File.Extension = extension;
                        // Documents and spreadsheets are sent as raw bytes. Every other extension
                        // is decoded as an image and re-encoded.
                        if (extension == ".pdf" || extension == ".xls" || extension == ".xlsx")
                        {
                            File.Picture = Convert.ToBase64String(System.IO.File.ReadAllBytes(File.PicturePath));
                        }
                        else
                        {
                            using (Bitmap original = new Bitmap(File.PicturePath))
                            {
                                Bitmap bmp = original;
                                // Only images at least 720 pixels wide are resized toward a 720 by
                                // 720 box. A 1920-wide photo is resized; a 640-wide one is sent as
                                // is.
                                if (bmp.Width >= 720)
                                    bmp = (Bitmap)CommonMethods.resizeImage(bmp, new System.Windows.Size(720d, 720d));
                                try
                                {
                                    File.Picture = Convert.ToBase64String(CommonMethods.ImageToByte(bmp));
                                }
                                finally
                                {
                                    // Disposes only a resized copy; the original bitmap is
                                    // disposed by its using block.
                                    if (!ReferenceEquals(bmp, original))
                                        bmp.Dispose();
                                }
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(File.ThumbnailPath) && System.IO.File.Exists(File.ThumbnailPath))
                    {
                        using (Bitmap thumbnail = new Bitmap(File.ThumbnailPath))
                            File.Picture = Convert.ToBase64String(CommonMethods.ImageToByte(thumbnail));
                    }
                }
                var parameters = new Dictionary<string, object>();
                parameters.Add("UTMFilesList", list);
                string postdata = Newtonsoft.Json.JsonConvert.SerializeObject(parameters);
                response = ApiHelper.Execute<List<SyncResult>>(@"api/UTMFiles/saveUTMFiles", Method.POST, postdata);

                if (response == null)
                    return -1;

                foreach (var item in response)
                {
                    // A failed result is stored through Save for later review or retry and is not
                    // counted.
                    if (item.ErrorOccured)
                    {
                        if (showLog)
                            MessageBox.Show(item.ErrorMessage);
                        item.Save();
                        continue;
                    }
                    else
                        retValue++;

                    // Results are matched back to local items by SyncId, which is why every item
                    // gets a SyncId before posting.
                    var local = list.FirstOrDefault(x => x.SyncId == item.SyncId);
                    if (local != null && !string.IsNullOrEmpty(item.EntityId))
                    {
                        local.PictureId = Convert.ToInt32(item.EntityId);
                    }

                    // Rewrites the stored SyncResult list without entries for this SyncId and
                    // entity name, clearing any earlier failure now that the item has synced.
                    var temp = new SyncResult().GetAll().Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                    new SyncResult().SaveAll(temp);

                    // Runs before the EntityId check below, so it is also called when the server
                    // returned no id.
                    SQLite.UpdateSyncResult(TABLE_NAME, "PictureId", item.EntityId, item.SyncId);

                    if (string.IsNullOrEmpty(item.EntityId))
                        continue;

                    string ImagePath = item.ImagePath ?? string.Empty;
                    string ImageThumbnailPath = item.ImageThumbnailPath ?? string.Empty;

                    // Stores the server's file paths on the row keyed by the new PictureId. Single
                    // quotes are doubled so a path such as O'Neil stays inside the SQL string
                    // literal.
                    string updatedSql = @"UPDATE UTMFiles " +
                                        @"SET PicturePath   = '" + ImagePath.Replace("'", "''") + "', " +
                                        @"     ThumbnailPath = '" + ImageThumbnailPath.Replace("'", "''") + "'  " +
                                        @"WHERE PictureId   = " + Convert.ToInt32(item.EntityId);

                    SQLite.RunQuery(updatedSql, true);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTMFiles.Sync()", false);
                retValue = -1;
            }
            return retValue;
        }

        /// <summary>
        /// Sends only PictureId, ReportId and the two paths, with null ids sent as 0. Returns the
        /// accepted count, or -1 on a null response or an exception.
        /// </summary>
        public int SyncDelete(List<UTMFilesModel> list, bool showLog = false)
        {
            int retValue = 0;
            List<SyncResult> response = new List<SyncResult>();
            try
            {
                var filteredList = list.Select(x => new
                {
                    PictureId = x.PictureId ?? 0,
                    ReportId = x.ReportId ?? 0,
                    PicturePath = x.PicturePath,
                    ThumbnailPath = x.ThumbnailPath
                }).ToList();

                var parameters = new Dictionary<string, object>();
                parameters.Add("UTMFilesList", filteredList);

                string postdata = Newtonsoft.Json.JsonConvert.SerializeObject(parameters);

                response = ApiHelper.Execute<List<SyncResult>>(@"api/UTMFiles/DeleteUTMFiles", Method.POST, postdata);

                if (response == null)
                    return -1;

                foreach (var item in response)
                {
                    if (item.ErrorOccured)
                    {
                        if (showLog)
                            MessageBox.Show(item.ErrorMessage);
                        item.Save();
                        continue;
                    }
                    else
                        retValue++;

                    var temp = new SyncResult().GetAll().Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                    new SyncResult().SaveAll(temp);

                    // A null PictureId in the result becomes "", which never equals a local id's
                    // text. A local null becomes "0".
                    var localRec = list.FirstOrDefault(x => x.PictureId.GetValueOrDefault().ToString() == (item.PictureId ?? ""));
                    if (localRec != null)
                    {
                        // This is a hard delete. The row was already soft-deleted locally and is
                        // removed only after the server confirms.
                        string query = $"DELETE FROM UTMFiles WHERE PictureId = {localRec.PictureId.GetValueOrDefault()};";
                        SQLiteHelper.ExecuteQuery(query, false, true, null);

                        // File removal errors are swallowed so the remaining results are still
                        // processed after the row is gone.
                        try
                        {
                            if (!string.IsNullOrEmpty(localRec.PicturePath) && System.IO.File.Exists(localRec.PicturePath))
                                System.IO.File.Delete(localRec.PicturePath);

                            if (!string.IsNullOrEmpty(localRec.ThumbnailPath) && System.IO.File.Exists(localRec.ThumbnailPath))
                                System.IO.File.Delete(localRec.ThumbnailPath);
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTMFiles.SyncDelete()", false);
                retValue = -1;
            }
            return retValue;
        }

        /// <summary>
        /// MAX over an empty table returns DBNull, which is mapped to 0.
        /// </summary>
        public int GetMaxPictureId()
        {
            string query = "SELECT MAX(PictureId) FROM UTMFiles";
            object result = SQLiteHelper.ExecuteScalar(query, false, Classes.Connections.GetSqliteConnection());
            return (result != null && result != DBNull.Value) ? Convert.ToInt32(result) : 0;
        }

        /// <summary>
        /// Reports the largest LocalId in the table, which is not necessarily the id of the most
        /// recent insert on this connection.
        /// </summary>
        public int GetLastInsertedLocalId()
        {
            string query = "SELECT MAX(LocalId) FROM UTMFiles";
            object result = SQLiteHelper.ExecuteScalar(query, false, Classes.Connections.GetSqliteConnection());
            return (result != null && result != DBNull.Value) ? Convert.ToInt32(result) : 0;
        }
    }
}
