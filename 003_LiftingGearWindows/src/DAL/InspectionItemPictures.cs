/*
 * Keeps the local SQLite table of inspection item pictures and moves its rows to and from the
 * server. Downloaded pictures enter through BulkInsertUpdate, which links each one to its item
 * master row and turns its Base64 image into bytes. Local edits go through InsertUpdate,
 * MarkAsDeleted, Delete and RemovePic. Sync reads each picture or thumbnail file from disk and
 * posts one picture per request; on success it records the server's SyncId and rewrites the stored
 * paths with the ones the server returns. DeleteSync asks the server to delete pictures and drops
 * the local rows the server confirms. Most methods catch exceptions and report them, returning 0,
 * false, -1 or an empty list instead of throwing.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class InspectionItemPictures
    {
        private const string TABLE_NAME = "Inspection_Item_Pictures";

        /// <summary>
        /// Fills in fields on every item before one bulk insert. The item master Id is looked up
        /// first through InspectionItem.Get by ItemId, then by a direct query on ItemMaster, and is
        /// 0 when neither finds a row. A malformed Base64 string throws inside the loop, so nothing
        /// in the batch is inserted and 0 is returned.
        /// </summary>
        public int BulkInsertUpdate(List<InspectionItemPicturesModel> list)
        {
            int result = 0;
            try
            {
                foreach (InspectionItemPicturesModel item in list)
                {
                    InspectionItemModel itemMaster = new InspectionItem().Get(new InspectionItemModel
                    {
                        ItemId = item.ItemId
                    }).FirstOrDefault();
                    if (itemMaster != null)
                    {
                        item.ItemMasterId = itemMaster.Id;
                    }
                    else
                    {
                        itemMaster = SQLite.GetAll<InspectionItemModel>("", $"SELECT * FROM ItemMaster WHERE ItemId = {item.ItemId} LIMIT 1").FirstOrDefault();
                        item.ItemMasterId = (itemMaster?.Id ?? 0);
                    }
                    item.ModifiedBy = (item.ModifiedBy ?? GetLoginParameter.UserId);
                    // A picture without a SyncId takes its own Id as text, so Id 57 gives SyncId
                    // "57".
                    item.SyncId = (item.SyncId ?? item.Id.ToString());
                    item.ItemImageBinary = ((item.ImageBase64 != null) ? Convert.FromBase64String(item.ImageBase64) : null);
                    item.CreatedBy = (item.CreatedBy ?? GetLoginParameter.UserId);
                }
                // The return value is whatever SQLite.BulkInsert reports for the whole list.
                result = SQLite.BulkInsert<InspectionItemPicturesModel>("Inspection_Item_Pictures", list);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Inspection_Item_Pictures.BulkInsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// Chooses between update and insert by Id alone. An Id above 0 updates the row; any other
        /// Id inserts it with creation fields set and writes the new Id back into the model.
        /// Returns 1 when the update returns non-null or the insert yields a positive Id. Otherwise
        /// it returns 0, including after a logged exception.
        /// </summary>
        public int InsertUpdate(InspectionItemPicturesModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = ((model.ModifiedBy != null) ? model.ModifiedBy : GetLoginParameter.UserId);
                model.ModifiedOn = DateTime.Now;
                model.SyncId = ((model.SyncId != null) ? model.SyncId : model.Id.ToString());
                model.ItemImageBinary = ((model.ImageBase64 != null) ? Convert.FromBase64String(model.ImageBase64) : null);
                bool isNew = SQLite.Exists("Inspection_Item_Pictures", model.Id);
                if (model.Id > 0)
                {
                    object obj = SQLite.Update<InspectionItemPicturesModel>("Inspection_Item_Pictures", model);
                    if (obj != null)
                    {
                        result++;
                    }
                }
                else
                {
                        model.CreatedOn = DateTime.Now;
                        model.CreatedBy = ((model.CreatedBy != null) ? model.CreatedBy : GetLoginParameter.UserId);
                        model.Id = SQLite.Insert<InspectionItemPicturesModel>("Inspection_Item_Pictures", model);
                        result = ((model.Id > 0) ? (result + 1) : result);
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Inspection_Item_Pictures.InsertUpdate()");
            }
            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable("Inspection_Item_Pictures");
        }

        public int Delete(int id)
        {
             int num = SQLite.Delete(new InspectionItemPicturesModel
            {
                Id = id,
            }, TABLE_NAME);

            return num;
        }

        /// <summary>
        /// Deletes every row whose PicturePath equals the given path, treating a null path as an
        /// empty string. Returns true whenever the query runs without throwing, whether or not any
        /// row matched.
        /// </summary>
        public bool RemovePic(string picturepath)
        {
            string query = "DELETE FROM Inspection_Item_Pictures WHERE PicturePath = @PicturePath";

               try
                  {
                   // Single quotes are doubled so the path stays inside the SQL string literal;
                   // a'b.jpg becomes 'a''b.jpg'.
                   query = query.Replace("@PicturePath","'"+(picturepath ?? "").Replace("'", "''")+"'");
                    object obj = SQLite.RunQuery(query, true);
                    return true;
                      }
                catch (Exception ex)
                    {
                   Console.WriteLine("Error: " + ex.Message);
                return false;
                    }
            }

        /// <summary>
        /// Soft-deletes by PictureId on its own connection with a bound parameter and returns the
        /// number of rows changed. Exceptions are not caught here. ModifiedOn gets SQLite's
        /// CURRENT_TIMESTAMP, which is UTC text, while the other methods in this class use
        /// DateTime.Now.
        /// </summary>
        public int MarkAsDeleted(int pictureId)
        {
            using (var connection = new System.Data.SQLite.SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
              
                string updateQuery = @"
            UPDATE Inspection_Item_Pictures
            SET IsDeleted = 1,
                ModifiedOn = CURRENT_TIMESTAMP
            WHERE PictureId = @PictureId;
        ";
                using (var command = new System.Data.SQLite.SQLiteCommand(updateQuery, connection))
                {
                    command.Parameters.AddWithValue("@PictureId", pictureId);
                    int rowsAffected = command.ExecuteNonQuery();
                    return rowsAffected;
                    
                }

               

            }
        }

        /// <summary>
        /// Passes the model to SQLite.GetAll for this table; on an exception the empty list created
        /// first is returned.
        /// </summary>
        public List<InspectionItemPicturesModel> Get(InspectionItemPicturesModel model)
        {
            List<InspectionItemPicturesModel> list = new List<InspectionItemPicturesModel>();
            try
            {
                list = SQLite.GetAll<InspectionItemPicturesModel>("Inspection_Item_Pictures", model);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Inspection_Item_Pictures.Get()");
            }
            return list;
        }

        /// <summary>
        /// With unSync true, counts rows still to be pushed: rows never synced, edited, or flagged
        /// deleted. Otherwise it counts all rows. Returns 0 on a null result or an exception.
        /// </summary>
        public int Count(bool unSync)
        {
            int result = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM Inspection_Item_Pictures";
                if (unSync)
                {
                    query = "SELECT COUNT(*) FROM Inspection_Item_Pictures WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                }
                object obj = SQLite.RunQuery(query, true);
                if (obj != null)
                {
                    result = Convert.ToInt32(obj);
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Inspection_Item_Pictures.Get()");
            }
            return result;
        }

        /// <summary>
        /// Sends pictures to the server one at a time. The result counts successful SyncResults,
        /// but any error sets it to -1 and later successes keep counting from there, so an error
        /// followed by two successes returns 1. An exception returns -1.
        /// </summary>
        public int Sync(List<InspectionItemPicturesModel> list)
        {
            int result = 0;
            try
            {
                foreach (InspectionItemPicturesModel current in list)
                {
                    // A SyncId of "0" is replaced by the local Id as text before sending.
                    if (current.SyncId == "0")
                    {
                        current.SyncId = current.Id.ToString();
                    }
                    // The full picture is preferred, and the thumbnail file is read only when the
                    // picture path is empty or its file is missing. If neither file exists,
                    // ItemImageBinary keeps whatever the model already held.
                    if (!string.IsNullOrEmpty(current.PicturePath) && File.Exists(current.PicturePath))
                    {
                        string extension = Path.GetExtension(current.PicturePath).ToLower();
                        // Files with a .pdf extension are sent as raw bytes, since Bitmap cannot
                        // load them. The extension was lower-cased first, so .PDF matches too.
                        if (!string.IsNullOrWhiteSpace(extension) && extension.Contains(".pdf"))
                        {
                            byte[] itemImageBinary = File.ReadAllBytes(current.PicturePath);
                            current.ItemImageBinary = itemImageBinary;
                        }
                        else
                        {
                            using (Bitmap bitmap = new Bitmap(current.PicturePath))
                            {
                                Image image = bitmap;
                                // Images 720 pixels wide or wider go through
                                // CommonMethods.resizeImage with a 720 by 720 target before
                                // encoding; narrower ones are encoded as loaded.
                                if (bitmap.Width >= 720)
                                {
                                    image = CommonMethods.resizeImage(bitmap, new System.Windows.Size(720.0, 720.0));
                                }
                                current.ItemImageBinary = CommonMethods.ImageToByte((Bitmap)image);
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(current.ThumbnailPath) && File.Exists(current.ThumbnailPath))
                    {
                        using (Bitmap bitmap2 = new Bitmap(current.ThumbnailPath))
                        {
                            current.ItemImageBinary = CommonMethods.ImageToByte(bitmap2);
                        }
                    }
                    // ImageBase64 is refreshed from the bytes just read, so the posted JSON
                    // carries the current file contents.
                    if (current.ItemImageBinary != null)
                    {
                        current.ImageBase64 = Convert.ToBase64String(current.ItemImageBinary);
                    }
                }
                if (list != null && list.Count > 0)
                {
                    foreach (InspectionItemPicturesModel current2 in list)
                    {
                        // Each request carries a single picture in a one-element list, so a server
                        // error is reported against that picture only.
                        Dictionary<string, List<InspectionItemPicturesModel>> value = new Dictionary<string, List<InspectionItemPicturesModel>>
                    {
                        {
                            "Inspection_Item_PicturesList",
                            new List<InspectionItemPicturesModel>
                            {
                                current2
                            }
                        }
                    };
                        string jsonString = JsonConvert.SerializeObject(value);
                        List<SyncResult> list2 = ApiHelper.Execute<List<SyncResult>>("api/inspectionItemPictures/saveInspection_itemPictures", Method.POST, jsonString);
                        // If the response list is null, GetEnumerator throws, which skips all
                        // remaining pictures and returns -1 through the catch.
                        using (List<SyncResult>.Enumerator enumerator2 = list2.GetEnumerator())
                        {
                            while (enumerator2.MoveNext())
                            {
                                SyncResult result2 = enumerator2.Current;
                                if (result2.ErrorOccured)
                                {
                                    // Failed results are stored through Save and stay on record
                                    // until a later success with the same SyncId and EntityName
                                    // removes them.
                                    result2.Save();
                                    result = -1;
                                }
                                else
                                {
                                    result++;
                                    List<SyncResult> all = new SyncResult().GetAll();
                                    // Keeps every stored result except those with this SyncId and
                                    // EntityName, and saves that set back. This drops only this
                                    // SyncId's earlier failures for this entity.
                                    all = (from x in all
                                           where x.SyncId != result2.SyncId || x.EntityName != result2.EntityName
                                           select x).ToList();
                                    new SyncResult().SaveAll(all);
                                    // Writes the server's SyncId onto the row whose PictureId
                                    // equals EntityId.
                                    SQLite.UpdateSyncResult("Inspection_Item_Pictures", "PictureId", result2.EntityId, result2.SyncId);
                                    // string.Concat treats null as an empty string, so a missing
                                    // ImagePath or ImageThumbnailPath from the server writes ''
                                    // into that column.
                                    string query = string.Concat("UPDATE Inspection_Item_Pictures SET PicturePath = '", result2.ImagePath?.Replace("'", "''"), "', ThumbnailPath = '", result2.ImageThumbnailPath?.Replace("'", "''"), "' WHERE PictureId = ", result2.EntityId);
                                    SQLite.RunQuery(query, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "Inspection_Item_Pictures.Sync()");
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Posts the whole list in one request. For each result without an error, it deletes the
        /// local row whose pictureid matches the result's PictureId and counts it. Error results
        /// are stored through Save and their rows are kept. Returns the count, or -1 on an
        /// exception.
        /// </summary>
        public int DeleteSync(List<InspectionItemPicturesModel> list)
        {
            int num = 0;
            try
            {
                Dictionary<string, List<InspectionItemPicturesModel>> dictionary = new Dictionary<string, List<InspectionItemPicturesModel>>();
                dictionary.Add("Inspection_Item_PicturesList", list);
                Dictionary<string, List<InspectionItemPicturesModel>> value = dictionary;
                string jsonString = JsonConvert.SerializeObject(value);
                List<SyncResult> list2 = ApiHelper.Execute<List<SyncResult>>("api/inspectionItemPictures/DeleteItemImage", Method.POST, jsonString);
                foreach (var item in list2)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }
                    string query = "Delete from {0} Where pictureid = {1}";
                    query = string.Format(query, "Inspection_Item_Pictures", item.PictureId);
                    SQLite.RunQuery(query, false);
                    num++;
                }
                list2.ToString();
                return num;
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "Inspection_Item_Pictures.Sync()");
                return -1;
            }
        }
    }
}
