/*
 * Stores inspection pictures in a local SQLite table and syncs them with the web API. The local
 * write methods fill missing audit fields and decode ImageBase64 into ItemImageBinary before
 * writing. Sync loads each picture's bytes from disk, Base64-encodes them and posts the list. For
 * each successful result it clears matching stored SyncResult entries and rewrites the row's sync
 * id and file paths from the server's reply, while failed results are saved. DeleteSync posts the
 * list to the delete endpoint and removes the local rows the server confirms, and Count reports
 * all rows or only those awaiting sync.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class UTMInspPicturesDAL
    {
        #region Private Member

        private const string TABLE_NAME = "UTM_Inspection_Pictures";

        #endregion

        #region Public Methods


        /// <summary>
        /// Any exception in the loop or the insert is logged and the method returns 0, so one bad
        /// item stops the whole batch from being inserted.
        /// </summary>
        public int BulkInsertUpdate(List<UTMInspPicturesModel> list)
        {
            int iResult = 0;
            try
            {
                foreach (var item in list)
                {   
                    // Looks up the parent inspection by the item's UTMInspectId and writes back
                    // the id found; if there is no match, FirstOrDefault gives null, and the
                    // resulting exception lands in the catch below. This costs one database read
                    // per item.
                    item.UTMInspectId = new UTMInspectionDAL().Get(new UTMInspectionModel() { UTMInspectId = item.UTMInspectId }).FirstOrDefault().UTMInspectId;
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    if (item.ModifiedOn == null)
                    {
                        item.ModifiedOn = DateTime.Now;
                    }

                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                    // An ImageBase64 that is not valid Base64 throws a FormatException and takes
                    // the same catch path.
                    item.ItemImageBinary = item.ImageBase64 != null ? Convert.FromBase64String(item.ImageBase64) : null;
                    if (item.CreatedOn == null)
                    {
                        item.CreatedOn = DateTime.Now;
                    }

                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                }
                iResult = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string innerMsg = ex.Message;
                CommonMethods.LogError(innerMsg, "UTM_Inspection_Pictures.BulkInsertUpdate()", false);
            }
            return iResult;
        }

        public int InsertUpdate(UTMInspPicturesModel model)
        {
            int iResult = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                // Unlike the bulk path, ModifiedOn is always overwritten with the current time.
                model.ModifiedOn = DateTime.Now;
             
                // Here the SyncId default comes from UTMId, not from Id as in BulkInsertUpdate.
                model.SyncId = model.SyncId != null ? model.SyncId : model.UTMId.ToString();
                model.ItemImageBinary = model.ImageBase64 != null ? Convert.FromBase64String(model.ImageBase64) : null;
                bool bEntryExists = SQLite.Exists(TABLE_NAME,model.Id);
                // Update or insert is chosen by Id alone: above zero updates, and zero or below
                // inserts.
                if (model.Id > 0)
                {
                    var result = SQLite.Update(TABLE_NAME, model);
                    if (result != null)
                        iResult++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;

                    // The new key is written into Id, and success is judged from model.Id.
                    model.Id = Convert.ToInt32(SQLite.Insert(TABLE_NAME, model, true));
                    iResult = model.Id > 0 ? iResult + 1 : iResult;
                }
            }
            catch (Exception ex)
            {
                string innerMsg = ex.Message;
                CommonMethods.LogError(innerMsg, "UTM_Inspection_Pictures.InsertUpdate()", false);
            }
            return iResult;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // Unlike Rigs.Delete, the table name is passed along with the id-only model.
            int iResult = SQLite.Delete(new DORVERIX.Entities.UTMInspPicturesModel() { Id = id }, TABLE_NAME);
            return iResult;
        }

        public bool RemovePic(string picturepath)
        {
            string query = "DELETE FROM UTM_Inspection_Pictures WHERE PicturePath = @PicturePath";

            try
            {
                // The path is inlined as a quoted SQL literal with single quotes doubled, so
                // O'Neil.jpg becomes 'O''Neil.jpg'; a null path becomes '' and matches rows with
                // an empty path.
                query = query.Replace("@PicturePath", "'"+ (picturepath ?? "").Replace("'", "''") +"'");
                var r = SQLite.RunQuery(query,true);
                // Returns true whether or not any row matched; false comes only from an exception,
                // which is printed to the console rather than logged.
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                return false;
            }
        }
        public List<UTMInspPicturesModel> Get(UTMInspPicturesModel model)
        {
            List<UTMInspPicturesModel> list = new List<UTMInspPicturesModel>();
            try
            {
                list = SQLite.GetAll<UTMInspPicturesModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string innerMsg = ex.Message;
                CommonMethods.LogError(innerMsg, "UTM_Inspection_Pictures.Get()", false);
            }
            return list;
        }

        public int Count(bool unSync)
        {
            int uiResult = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM UTM_Inspection_Pictures";
                // In unsynced mode it counts rows with no SyncId or with the ISUPDATED or
                // ISDELETED flag set to 1.
                if (unSync)
                    query = "SELECT COUNT(*) FROM UTM_Inspection_Pictures WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var count = SQLite.RunQuery(query, true);
                // A null result or an exception leaves the count at 0.
                if (count != null)
                    uiResult = Convert.ToInt32(count);
            }
            catch (Exception ex)
            {
                string innerMsg = ex.Message;
                CommonMethods.LogError(innerMsg, "UTM_Inspection_Pictures.Get()", false);
            }
            return uiResult;
        }
        public int Sync(List<UTMInspPicturesModel> list)
        {
            int iResult = 0;

            try
            {
                #region For Image
                foreach (var item in list)
                {
                    // A SyncId of "0" is replaced by the UTMId as text before sending.
                    if (item.SyncId == "0")
                        item.SyncId = item.UTMId.ToString();
                    // PicturePath takes priority, and the thumbnail is used only when PicturePath
                    // is empty; if a set path's file is missing, nothing is read and
                    // ItemImageBinary keeps any earlier value.
                    if (!String.IsNullOrEmpty(item.PicturePath))
                    {
                        if (System.IO.File.Exists(item.PicturePath))
                        {

                            var extn = System.IO.Path.GetExtension(item.PicturePath).ToLower();
                            // Any extension containing ".pdf" is sent as the raw file bytes
                            // without image decoding.
                            if (!String.IsNullOrWhiteSpace(extn) && extn.Contains(".pdf"))
                            {
                                // convert pdf to byte array
                                byte[] pdfBytes = System.IO.File.ReadAllBytes(item.PicturePath);
                                item.ItemImageBinary = pdfBytes;
                            }
                            else
                            {
                                using (var original = new System.Drawing.Bitmap(item.PicturePath))
                                {
                                    var bit = original;
                                    // Images 720 pixels wide or wider go through resizeImage with
                                    // a 720 by 720 target, and narrower ones are encoded as
                                    // loaded.
                                    if (bit.Width >= 720)
                                    {
                                        bit = (System.Drawing.Bitmap)CommonMethods.resizeImage(bit, new System.Windows.Size(720, 720));
                                    }

                                    try
                                    {
                                        item.ItemImageBinary = CommonMethods.ImageToByte(bit);
                                    }
                                    finally
                                    {
                                        // Only the resized copy is disposed here, because the
                                        // using block already disposes the original bitmap.
                                        if (!ReferenceEquals(bit, original))
                                            bit.Dispose();
                                    }
                                }
                            }
                        }

                    }
                    else if (!String.IsNullOrEmpty(item.ThumbnailPath))
                    {
                        if (System.IO.File.Exists(item.ThumbnailPath))
                            using (var thumbnail = new System.Drawing.Bitmap(item.ThumbnailPath))
                                item.ItemImageBinary = CommonMethods.ImageToByte(thumbnail);
                    }
                    // ImageBase64 is the payload the API receives, and it is left unchanged when
                    // no bytes were loaded.
                    if (item.ItemImageBinary != null)
                        item.ImageBase64 = Convert.ToBase64String(item.ItemImageBinary);
                }
                #endregion
                Dictionary<string, List<UTMInspPicturesModel>> keyValues = new Dictionary<string, List<UTMInspPicturesModel>>();
                // The list is wrapped under the key Inspection_Item_PicturesList to form the JSON
                // body.
                keyValues.Add("Inspection_Item_PicturesList", list);
                string json = JsonConvert.SerializeObject(keyValues);
                List<SyncResult> resultList = ApiHelper.Execute<List<SyncResult>>("api/inspectionItemPictures/saveInspection_itemPictures", RestSharp.Method.POST, json);
                foreach (SyncResult item in resultList)
                {
                    // Failed results are persisted through SyncResult.Save and are not counted.
                    if (item.ErrorOccured)
                    {
                        item.Save();
                    }
                    else
                    {
                        iResult++;
                        #region Delete old sync result
                        // Rewrites the stored SyncResult list without any entry having this SyncId
                        // and EntityName, which clears an earlier failure record for the same
                        // picture; each success costs a full read and rewrite.
                        List<SyncResult> result = new SyncResult().GetAll();
                        result = result.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(result);
                        #endregion
                        // save the file name , indicating the record is synced

                        var rec = SQLite.UpdateSyncResult(TABLE_NAME, "PictureId", item.EntityId, item.SyncId);

                        // The server-returned paths have their quotes doubled and are inlined into
                        // an update keyed on EntityId, and a null path is stored as an empty
                        // string.
                        string pth =  (item.ImagePath ?? "").Replace("'", "''");
                        string thumb = (item.ImageThumbnailPath ?? "").Replace("'", "''");
                        string changePath = "Update UTM_Inspection_Pictures Set PicturePath ='"+ pth +"',ThumbnailPath='"+ thumb +"' WHERE pictureid = "+ item.EntityId +" ";
                        var res = SQLite.RunQuery(changePath,true);
                    }
                }

            }
            catch (Exception ex)
            {
                string innerMsg = ex.Message;
                CommonMethods.LogError(innerMsg, "UTM_Inspection_Pictures.Sync()", false);
                // Any exception returns -1, even if some rows were already updated locally before
                // it was thrown.
                iResult = -1;
            }
            return iResult;
        }

        /// <summary>
        /// A local row is removed only when its result carries no error, and failed results are
        /// saved instead; the return is the number of rows deleted, or -1 on an exception.
        /// </summary>
        public int DeleteSync(List<UTMInspPicturesModel> list)
        {
            int iResult = 0;

            try
            {
                Dictionary<string, List<UTMInspPicturesModel>> keyValues = new Dictionary<string, List<UTMInspPicturesModel>>();
                keyValues.Add("Inspection_Item_PicturesList", list);
                string json = JsonConvert.SerializeObject(keyValues);
                List<SyncResult> resultList = ApiHelper.Execute<List<SyncResult>>("api/inspectionItemPictures/DeleteItemImage", RestSharp.Method.POST, json);
                foreach (SyncResult item in resultList)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                    }
                    else
                    {
                        string deletesync = "Delete from {0} Where pictureid = {1}";
                        // With PictureId 15 this builds "Delete from UTM_Inspection_Pictures Where
                        // pictureid = 15".
                        deletesync = string.Format(deletesync, TABLE_NAME, item.PictureId);
                        var r = SQLite.RunQuery(deletesync,false);
                        iResult++;
                    }
                }

                string result = resultList.ToString();

            }
            catch (Exception ex)
            {
                string innerMsg = ex.Message;
                CommonMethods.LogError(innerMsg, "UTM_Inspection_Pictures.Sync()", false);
                iResult = -1;
            }
            return iResult;
        }
        #endregion

    }
}
