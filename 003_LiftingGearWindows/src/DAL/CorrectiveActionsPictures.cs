/*
 * Stores corrective action pictures and uploads them. Image bytes are kept in CarImageBinary, and
 * each picture points at its local action through LocalCarId. BulkInsertUpdate and InsertUpdate
 * decode ImageBase64 into those bytes. Sync works the other way: it reads the thumbnail file, or
 * the picture file shrunk when wide, base64-encodes the bytes and posts them. It then records the
 * server's picture id and the paths the server returns. DeleteSync posts pictures for deletion and
 * removes the rows the server confirms. Failed results are saved through SyncResult, and an
 * exception makes either sync method return -1.
 */
#region Imports
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;
#endregion

namespace LiftingGear_Windows.DAL
{
    public class CorrectiveActionsPictures
    {
        const string TABLE_NAME = "Corrective_Actions_Pictures";

        /// <summary>
        /// The parent lookup reads the local action table, so actions must already be stored when
        /// this runs. Returns the BulkInsert count, or 0 on any caught exception.
        /// </summary>
        public int BulkInsertUpdate(List<CorrectiveActionsPicturesModel> list)
        {
            var records = 0;
            try
            {
                foreach (var item in list)
                {
                    // The parent action is looked up among the stored ones. A picture whose action
                    // is not stored locally is kept with LocalCarId 0.
                    item.LocalCarId = new CorrectiveActions().Get(new CorrectiveActionsModel() { carID = item.CarID }).FirstOrDefault()?.Id ?? 0;
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    // A missing SyncId defaults to the picture's Id as text.
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                    // The server delivers images as base64, which are decoded into the blob
                    // column. Invalid base64 throws and aborts the whole batch.
                    item.CarImageBinary = item.ImageBase64 != null ? Convert.FromBase64String(item.ImageBase64) : null;
                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                }

                records = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Corrective_Actions_Pictures.BulkInsertUpdate()", false);
            }
            return records;
        }

        /// <summary>
        /// Decodes ImageBase64 on every save; a null ImageBase64 sets CarImageBinary to null. A
        /// positive Id updates, and anything else inserts and writes the new id back. Returns 1 on
        /// success and 0 otherwise.
        /// </summary>
        public int InsertUpdate(CorrectiveActionsPicturesModel model)
        {
            var records = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // A new picture with Id 0 gets SyncId "0" here, and Sync later replaces it.
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.CarImageBinary = model.ImageBase64 != null ? Convert.FromBase64String(model.ImageBase64) : null;
                var exists = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    var instance = SQLite.Update(TABLE_NAME, model);
                    if (instance != null) records++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;

                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    records = model.Id > 0 ? records + 1 : records;
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Corrective_Actions_Pictures.InsertUpdate()", false);
            }
            return records;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Removes the row outright by Id.
        /// </summary>
        public int Delete(int id)
        {
            var records = SQLite.Delete(new CorrectiveActionsPicturesModel() { Id = id }, TABLE_NAME);
            return records;
        }

        public List<CorrectiveActionsPicturesModel> Get(CorrectiveActionsPicturesModel model = null)
        {
            List<CorrectiveActionsPicturesModel> records = new List<CorrectiveActionsPicturesModel>();
            try
            {
                records = SQLite.GetAll<CorrectiveActionsPicturesModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Corrective_Actions_Pictures.Get()", false);
            }
            return records;
        }

        /// <summary>
        /// With unSync true, counts pictures with no SyncId or flagged as updated or deleted;
        /// otherwise counts all rows.
        /// </summary>
        public int Count(bool unSync)
        {
            int count = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM Corrective_Actions_Pictures";
                if (unSync)
                    query = "SELECT COUNT(*) FROM Corrective_Actions_Pictures WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var result = SQLite.RunQuery(query, true);
                if (result != null)
                    count = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Corrective_Actions_Pictures.Get()", false);
            }
            return count;
        }

        /// <summary>
        /// Returns the number of pictures the server accepted, or -1 on an exception.
        /// CarImageBinary and ImageBase64 are rebuilt from files on disk before sending.
        /// </summary>
        public int Sync(List<CorrectiveActionsPicturesModel> list)
        {
            var records = 0;
            try
            {
                foreach (CorrectiveActionsPicturesModel item in list)
                {
                    // Replaces the placeholder left by an insert. For example, a picture saved
                    // with Id 0 gets SyncId "0", the insert assigns Id 17, and SyncId becomes "17"
                    // here.
                    if (item.SyncId == "0")
                        item.SyncId = item.Id.ToString();
                    // The thumbnail is preferred whenever ThumbnailPath is set. If that file is
                    // missing, the stored bytes are kept and the picture file is not tried.
                    if (!string.IsNullOrEmpty(item.ThumbnailPath))
                    {
                        if (System.IO.File.Exists(item.ThumbnailPath))
                            using (var thumbnail = new System.Drawing.Bitmap(item.ThumbnailPath))
                                item.CarImageBinary = CommonMethods.ImageToByte(thumbnail);
                    }
                    else
                    {
                        if (System.IO.File.Exists(item.PicturePath))
                        {
                            using (var original = new System.Drawing.Bitmap(item.PicturePath))
                            {
                                var image = original;
                                // Pictures 500 pixels wide or more are sent through resizeImage
                                // with a 300 by 300 target; a picture 499 wide is sent as is.
                                if (image.Width >= 500)
                                {
                                    //resize image
                                    image = (System.Drawing.Bitmap)CommonMethods.resizeImage(image, new System.Windows.Size(300, 300));
                                }
                                try
                                {
                                    item.CarImageBinary = CommonMethods.ImageToByte(image);
                                }
                                finally
                                {
                                    // Only the resized copy is disposed here; the original belongs
                                    // to the using block, so it is not disposed twice.
                                    if (image != null && !ReferenceEquals(image, original))
                                        image.Dispose();
                                }
                            }
                        }
                    }
                    // When no bytes were produced, ImageBase64 keeps whatever value it had.
                    if (item.CarImageBinary != null)
                        item.ImageBase64 = Convert.ToBase64String(item.CarImageBinary);
                    // Sends only the file name, e.g. a path ending in a.jpg gives a.jpg.
                    item.PictureName = System.IO.Path.GetFileName(item.PicturePath);
                }

                Dictionary<string, List<CorrectiveActionsPicturesModel>> dictionary = new Dictionary<string, List<CorrectiveActionsPicturesModel>>();
                // The body is a JSON object whose CorrectiveActionPictures property holds the
                // list.
                dictionary.Add("CorrectiveActionPictures", list);
                string json = JsonConvert.SerializeObject(dictionary);
                List<SyncResult> response = ApiHelper.Execute<List<SyncResult>>("api/correctiveActionPictures/saveCorrectiveActionPictures", Method.POST, json, null);
                foreach (var item in response)
                {
                    // Failed results are saved through SyncResult and skipped; their local rows
                    // keep their old ids and paths.
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }
                    records++;

                    //Delete saved entry
                    var syncResults = new SyncResult().GetAll().Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                    new SyncResult().SaveAll(syncResults);


                    //Update entity new IDs
                    SQLite.UpdateSyncResult(TABLE_NAME, "CarPicID", item.EntityId, item.SyncId);

                    // Update local paths
                    var picturePath = item.ImagePath ?? string.Empty;
                    var thumbnailPath = item.ImageThumbnailPath ?? string.Empty;
                    var query = "Update Corrective_Actions_Pictures Set PicturePath = @picturePath, ThumbnailPath = @thumbnailPath WHERE CarPicID = @carPicId";
                    var parameters = new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@picturePath", picturePath),
                        new SQLiteParameter("@thumbnailPath", thumbnailPath),
                        new SQLiteParameter("@carPicId", item.EntityId)
                    };
                    SQLiteHelper.ExecuteQuery(query, false, true, parameters);
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Corrective_Actions_Pictures.Sync()", false);
                records = -1;
            }
            return records;
        }

        /// <summary>
        /// Returns the number of deletions the server confirmed, or -1 on an exception. Each
        /// confirmed row is removed by the PictureId in the result.
        /// </summary>
        public int DeleteSync(List<CorrectiveActionsPicturesModel> list)
        {
            var records = 0;
            try
            {
                Dictionary<string, List<CorrectiveActionsPicturesModel>> dictionary = new Dictionary<string, List<CorrectiveActionsPicturesModel>>();
                dictionary.Add("CorrectiveActionPictures", list);
                string json = JsonConvert.SerializeObject(dictionary);
                var result = ApiHelper.Execute<List<SyncResult>>("api/correctiveActionPictures/DeleteCorectiveImage", Method.POST, json, null);
                foreach (var item in result)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }
                    records++;
                    // The table name is formatted into the text, while the id is bound as a
                    // parameter.
                    string qry = "Delete from {0} Where CarPicId = @carPicId";
                    qry = string.Format(qry, TABLE_NAME);
                    var parameters = new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@carPicId", item.PictureId)
                    };
                    SQLiteHelper.ExecuteQuery(qry, false, true, parameters);
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Corrective_Actions_Pictures.Sync()", false);
                records = -1;
            }
            return records;
        }
    }
}
