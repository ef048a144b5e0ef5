/*
 * Keeps daily-meeting pictures in the local SQLite table Daily_Meeting_Pictures and exchanges them
 * with the server. Local writes fill in audit fields and a SyncId, and turn any Base64 image into
 * the binary column. Sync reads each picture file from disk, sends the records to the server one
 * at a time, then writes the server's ids and file paths back into the local rows. DeleteSync
 * sends deletions and removes local rows only for results the server accepted. Server errors are
 * stored as SyncResult entries, and a later success for the same SyncId and entity removes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Linq;
using System.Windows;
using System.Drawing;
using Zentanor.RennoVo.SQLiteManager;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Data.SQLite;
using DORVERIX.Entities;
using Newtonsoft.Json;
using ApiManager.Response;
using ApiManager.Requests;

namespace LiftingGear_Windows.DAL
{
    public class DailyMeetingPictures
    {
        #region "Variables"
        const string TABLE_NAME = "Daily_Meeting_Pictures";
        #endregion

        #region "CRUD Operations"
        /// <summary>
        /// Fills missing audit fields, the SyncId and the image binary on every model, then inserts
        /// the whole list in one call. ModifiedOn and CreatedOn are set only when null, so values
        /// that came with the records are kept. A new record with LocalDMPId 0 gets SyncId "0",
        /// which Sync later replaces. An invalid Base64 string throws before BulkInsert runs, so
        /// nothing is written and 0 is returned.
        /// </summary>
        public int BulkInsertUpdate(List<DailyMeetingPicturesModel> list)
        {
            var recorsAffected = 0;

            try
            {
                foreach (var model in list)
                {
                    model.ModifiedBy = model.ModifiedBy ?? Models.GetLoginParameter.UserId;
                    if (model.ModifiedOn == null)
                        model.ModifiedOn = DateTime.Now;
                    model.SyncId = model.SyncId ?? model.LocalDMPId.ToString();

                    // Decodes the Base64 text so the database holds raw bytes. A null string
                    // leaves the binary null rather than keeping an older value.
                    model.ItemImageBinary = model.ImageBase64 != null ? Convert.FromBase64String(model.ImageBase64) : null;

                    if (model.CreatedOn == null)
                        model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? Models.GetLoginParameter.UserId;
                }

                recorsAffected = SQLite.BulkInsert<DailyMeetingPicturesModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "Daily_Meeting_Pictures.BulkInsertUpdate()");
            }

            return recorsAffected;
        }

        /// <summary>
        /// Returns 1 when a row was updated or inserted and 0 otherwise, including when an
        /// exception was caught and logged. A positive LocalDMPId means update; zero or less means
        /// insert, and the model then carries the new id.
        /// </summary>
        public int InsertUpdate(DailyMeetingPicturesModel model)
        {
            int recorsAffected = 0;

            try
            {
                model.ModifiedBy = model.ModifiedBy ?? Models.GetLoginParameter.UserId;
                // The modified time is always overwritten here, unlike BulkInsertUpdate, which
                // keeps an existing value.
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId ?? model.LocalDMPId.ToString();
                model.ItemImageBinary = model.ImageBase64 != null ? Convert.FromBase64String(model.ImageBase64) : null;

                bool isUpdate = SQLite.Exists(TABLE_NAME, model.LocalDMPId);

                if (model.LocalDMPId > 0)
                {
                    object res = SQLite.Update<DailyMeetingPicturesModel>(TABLE_NAME, model);

                    if (res != null)
                        recorsAffected++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? Models.GetLoginParameter.UserId;

                    // The id returned by Insert is written back into the model, so callers can use
                    // it right after the call.
                    model.LocalDMPId = SQLite.Insert<DailyMeetingPicturesModel>(TABLE_NAME, model, true);

                    recorsAffected = model.LocalDMPId > 0 ? ++recorsAffected : recorsAffected;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "Daily_Meeting_Pictures.InsertUpdate()");
            }

            return recorsAffected;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            var recorsAffected = SQLite.Delete(new DailyMeetingPicturesModel() { LocalDMPId = id }, TABLE_NAME);

            return recorsAffected;
        }

        /// <summary>
        /// The path is put into the SQL text with single quotes doubled, so a path like
        /// "O'Neil.jpg" becomes 'O''Neil.jpg'. True is returned whenever RunQuery does not throw,
        /// even if no row matched.
        /// </summary>
        public bool RemovePic(string picturepath)
        {
            // Delete the picture record from the database
            string query = "DELETE FROM Daily_Meeting_Pictures WHERE PicturePath = @PicturePath";
            try
            {
                query = query.Replace("@PicturePath", "'" + picturepath?.Replace("'", "''") + "'");
                var result = SQLite.RunQuery(query);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                return false;
            }
        }

        public List<DailyMeetingPicturesModel> Get(DailyMeetingPicturesModel model)
        {
            List<DailyMeetingPicturesModel> list = new List<DailyMeetingPicturesModel>();

            try
            {
                list = SQLite.GetAll<DailyMeetingPicturesModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "Daily_Meeting_Pictures.Get()");
            }

            return list;
        }

        /// <summary>
        /// With unSync set, counts only rows that still need syncing: rows with no SyncId, or rows
        /// flagged as updated or deleted. Returns 0 if the query fails or gives null.
        /// </summary>
        public int Count(bool unSync)
        {
            int count = 0;

            try
            {
                string query = "SELECT COUNT(*) FROM Daily_Meeting_Pictures";

                if (unSync)
                    query = "SELECT COUNT(*) FROM Daily_Meeting_Pictures WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";

                var result = SQLite.RunQuery(query);

                if (result != null)
                    count = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "Daily_Meeting_Pictures.Get()");
            }

            return count;
        }
        #endregion

        #region "Methods"
        /// <summary>
        /// Works in two passes. The first pass loads image bytes from the files on disk. The second
        /// pass posts each item as a separate request and applies the server's result to the local
        /// row. Returns the number of successful results, or -1 when an exception escapes.
        /// </summary>
        public int Sync(List<DailyMeetingPicturesModel> list)
        {
            var isSync = 0;

            try
            {
                foreach (var model in list)
                {
                    // "0" is the SyncId that BulkInsertUpdate gives a record whose LocalDMPId was
                    // still 0, so it is replaced with the current local id.
                    if (model.SyncId == "0")
                        model.SyncId = model.LocalDMPId.ToString();

                    if (!string.IsNullOrEmpty(model.PicturePath) && File.Exists(model.PicturePath))
                    {
                        string fileExtension = Path.GetExtension(model.PicturePath).ToLower();

                        // PDF files are sent byte for byte; any other file is decoded as an image,
                        // which would fail on a PDF.
                        if (!string.IsNullOrWhiteSpace(fileExtension) && fileExtension.Contains(".pdf"))
                        {
                            var fileBytes = File.ReadAllBytes(model.PicturePath);
                            model.ItemImageBinary = fileBytes;
                        }
                        else
                        {
                            using (Bitmap img = new Bitmap(model.PicturePath))
                            {
                                Bitmap _img = img;
                                // Images 720 pixels wide or wider are resized to a 720 by 720
                                // target before encoding. For example, a 1280-pixel image is
                                // resized and a 640-pixel one is sent unchanged. The using block
                                // disposes only the loaded bitmap.
                                if (img.Width >= 720)
                                    _img = (Bitmap)CommonMethods.resizeImage(img, new System.Windows.Size(720, 720));

                                model.ItemImageBinary = CommonMethods.ImageToByte(_img);
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(model.ThumbnailPath) && File.Exists(model.ThumbnailPath))
                    {
                        using (Bitmap img = new Bitmap(model.ThumbnailPath))
                        {
                            model.ItemImageBinary = CommonMethods.ImageToByte(img);
                        }
                    }

                    // Records with neither file keep any ItemImageBinary they already had, and are
                    // still posted.
                    if (model.ItemImageBinary != null)
                        model.ImageBase64 = Convert.ToBase64String(model.ItemImageBinary);
                }

                if (list != null && list.Count > 0)
                {
                    foreach (var item in list)
                    {
                        // Every item is sent with its local id as SyncId, so the server's result
                        // can be matched back to this row.
                        item.SyncId = item.LocalDMPId.ToString();

                        var data = new Dictionary<string, List<DailyMeetingPicturesModel>>
                        {
                            {
                                "DailyMeetingPicturesList",
                                new List<DailyMeetingPicturesModel>
                                {
                                    item
                                }
                            }
                        };

                        var request = JsonConvert.SerializeObject(data);
                        var results = ApiHelper.Execute<List<SyncResult>>("api/dailyMeeting/saveDailyMeetingPictures", RestSharp.Method.POST, request);
                        

                        foreach (var result in results)
                        {
                            if (result.ErrorOccured)
                            {
                                result.Save();
                                // An error sets the counter to -1, and any later success in the
                                // same call counts up from there.
                                isSync = -1;
                            }
                            else
                            {
                                isSync++;

                                //Removing related errors/response if any
                                var storedSyncResults = new SyncResult().GetAll();
                                // Rewrites the stored sync results, dropping only those for the
                                // same entity with the same SyncId.
                                storedSyncResults = storedSyncResults
                                           .Where(x => !(x.SyncId == result.SyncId && x.EntityName == result.EntityName))
                                           .ToList();
                                // The filtered list replaces the whole stored set, which removes
                                // earlier errors for this picture.
                                new SyncResult().SaveAll(storedSyncResults);

                                // Maps the local SyncId to the server's EntityId in the PictureId
                                // column. The path update below selects by PictureId, so it must
                                // run after this mapping.
                                SQLite.UpdateSyncResult(TABLE_NAME, "PictureId", result.EntityId, result.SyncId);

                                // Replaces the local file paths with the paths returned by the
                                // server, with quotes doubled as in RemovePic.
                                var q = $"UPDATE Daily_Meeting_Pictures SET PicturePath = '{result.ImagePath?.Replace("'", "''")}', ThumbnailPath = '{result.ImageThumbnailPath?.Replace("'", "''")}' WHERE PictureId = {result.EntityId}";
                                SQLite.RunQuery(q);

                            }
                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                CommonMethods.LogError(ex.Message, "Daily_Meeting_Pictures.Sync()");
                isSync = -1;
            }
            return isSync;
        }

        /// <summary>
        /// Posts the whole list in one request. For each result without an error, the local row
        /// with that PictureId is deleted. Error results are stored for later. Returns the number
        /// of deleted rows, or -1 on an exception.
        /// </summary>
        public int DeleteSync(List<DailyMeetingPicturesModel> list)
        {
            var isSync = 0;

            try
            {
                var data = new Dictionary<string, List<DailyMeetingPicturesModel>>();
                data.Add("DailyMeetingPicturesList", list);

                var request = JsonConvert.SerializeObject(data);
                var results = ApiHelper.Execute<List<SyncResult>>("api/dailyMeeting/DeleteDailyMeetingImage", RestSharp.Method.POST, request);

                foreach (var result in results)
                {
                    if (result.ErrorOccured)
                    {
                        result.Save();
                    }
                    else
                    {
                        var sQuery = "Delete from {0} Where pictureid = {1}";

                        sQuery = string.Format(sQuery, TABLE_NAME, result.PictureId);

                        SQLite.RunQuery(sQuery, false);

                        isSync++;
                    }
                }

                var str = results.ToString();

            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "Daily_Meeting_Pictures.Sync()");
                isSync = -1;
            }
            return isSync;
        }
        #endregion

    }
}
