/*
 * Tracks which inspection picture and PDF rows in the local SQLite table are sketches, and moves
 * those rows between the local database and the server API. Sketch status is carried three ways:
 * the IsSketch column, a marker appended to comments sent to the server, and a text file of sketch
 * keys that ReadSketchMarks rewrites from the table and falls back to when the table yields no
 * rows. ApplySketchMarks then uses those keys, together with the comment marker, to set IsSketch
 * on loaded models. Insert, Prepare and the query methods manage local rows. SyncItems and
 * SyncDelete/PostDelete post pending rows to the API, then update or remove local rows by the ids
 * and SyncIds the server returns.
 */
using DORVERIX.Entities;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;

namespace LiftingGear_Windows.DAL
{
    public class UTGItemPictureDAL
    {
        /// <summary>
        /// Table name passed to SQLite.Insert; the other queries in this class write the same name
        /// literally in their SQL.
        /// </summary>
        private const string TABLE_NAME = "UTG_InspectionItem_Pictures";
        /// <summary>
        /// Marker appended to picture comments in upload requests, so that sketch status survives a
        /// round trip through the server; ApplySketchMarks treats any comment containing it as a
        /// sketch.
        /// </summary>
        public const string SketchMark = "{{SK}}";

        /// <summary>
        /// Idempotent: comments that already contain the marker come back unchanged, and null
        /// becomes the marker alone. For example, "Crack" becomes "Crack{{SK}}", and "Crack{{SK}}"
        /// stays as it is.
        /// </summary>
        public static string WithSketchMark(string comments)
        {
            if (comments != null && comments.Contains(SketchMark))
                return comments;
            return (comments ?? string.Empty) + SketchMark;
        }

        /// <summary>
        /// Null or empty input, or text without the marker, is returned as the same value.
        /// Otherwise every occurrence is removed, so "A{{SK}}B{{SK}}" becomes "AB".
        /// </summary>
        public static string WithoutSketchMark(string comments)
        {
            if (string.IsNullOrEmpty(comments) || comments.IndexOf(SketchMark, StringComparison.Ordinal) < 0)
                return comments;
            return comments.Replace(SketchMark, string.Empty);
        }

        /// <summary>
        /// Builds sketch keys from non-deleted rows, each by picture id, SyncId, full path and bare
        /// file name. A string key is kept only when every row carrying it is a sketch: a SyncId,
        /// path or name that appears on both a sketch row and a non-sketch row is dropped. Picture
        /// ids are unique per row, so they need no such check.
        /// </summary>
        public UTGItemPictureDAL.SketchMarks ReadSketchMarks()
        {
            var marks = new UTGItemPictureDAL.SketchMarks();
            // Counts rows read; it decides below whether the table or the saved file is the source
            // of the result.
            int rowCount = 0;
            try
            {
                using (SQLiteConnection conn = Classes.Connections.GetSqliteConnection())
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT PictureId, SyncId, PicturePath, Picture, IFNULL(IsSketch,0) FROM UTG_InspectionItem_Pictures WHERE IFNULL(IsDeleted,0) = 0", conn))
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        // All key sets compare case-insensitively, so "A.JPG" and "a.jpg" count as
                        // the same key.
                        HashSet<string> markedSyncIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        HashSet<string> unmarkedSyncIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        HashSet<string> markedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        HashSet<string> unmarkedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        HashSet<string> markedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        HashSet<string> unmarkedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        HashSet<int> knownPictureIds = new HashSet<int>();
                        HashSet<string> knownSyncIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        HashSet<string> knownPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        HashSet<string> knownNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        while (reader.Read())
                        {
                            rowCount++;
                            // Null columns become 0 or empty; AddKey and the pictureId > 0 checks
                            // then skip them, so they never become keys.
                            int pictureId = reader[0] == DBNull.Value ? 0 : Convert.ToInt32(reader[0]);
                            string syncId = reader[1] == DBNull.Value ? string.Empty : reader[1].ToString();
                            string path = reader[2] == DBNull.Value ? string.Empty : reader[2].ToString();
                            string thumbnailPath = reader[3] == DBNull.Value ? string.Empty : reader[3].ToString();
                            bool isSketch = reader[4] != DBNull.Value && Convert.ToInt32(reader[4]) != 0;
                            HashSet<string> targetPaths = isSketch ? markedPaths : unmarkedPaths;
                            HashSet<string> targetNames = isSketch ? markedNames : unmarkedNames;

                            AddKey(targetPaths, path);
                            // Names are taken from both the picture path and the Picture column,
                            // so a file can match later by either name.
                            AddKey(targetNames, FileNameKey(path));
                            AddKey(targetNames, FileNameKey(thumbnailPath));
                            AddKey(knownPaths, path);
                            AddKey(knownNames, FileNameKey(path));
                            AddKey(knownNames, FileNameKey(thumbnailPath));
                            if (pictureId > 0) knownPictureIds.Add(pictureId);

                            if (isSketch && pictureId > 0)
                                marks.PictureIds.Add(pictureId);
                            // Rows without a SyncId still contribute path, name and id keys; only
                            // the SyncId bookkeeping is skipped.
                            if (string.IsNullOrWhiteSpace(syncId)) continue;

                            string normalizedSyncId = syncId.Trim();
                            knownSyncIds.Add(normalizedSyncId);
                            if (isSketch)
                                markedSyncIds.Add(syncId);
                            else
                                unmarkedSyncIds.Add(syncId);
                        }

                        // Set difference: a SyncId marked on one row and unmarked on another is
                        // left out, which keeps the IsSketch flag from spreading to non-sketch
                        // rows that share it.
                        foreach (string syncId in markedSyncIds)
                        {
                            if (!unmarkedSyncIds.Contains(syncId))
                                marks.SyncIds.Add(syncId);
                        }

                        foreach (string path in markedPaths)
                        {
                            if (!unmarkedPaths.Contains(path))
                                marks.Paths.Add(path);
                        }

                        foreach (string name in markedNames)
                        {
                            // FileNameKey can return an empty name, so blanks are filtered here as
                            // well.
                            if (!string.IsNullOrWhiteSpace(name) && !unmarkedNames.Contains(name))
                                marks.Names.Add(name);
                        }
                        // Merges in saved file keys that match no current row, so marks for rows
                        // no longer in the table are not lost.
                        KeepClearedSketchMarks(marks, knownPictureIds, knownSyncIds, knownPaths, knownNames);
                    }
                }
            }
            catch (Exception ex)
            {
                LiftingGear_Windows.Classes.CommonMethods.LogError(ex.Message, "UTG_InspectionItem_Pictures.ReadSketchMarks()", false);
            }

            // When at least one row was read, the table is authoritative: the file is rewritten
            // with the result, or deleted when there are no keys. When no rows were read, which
            // includes a failure before the first row, the saved file is returned instead, or the
            // empty marks if there is no file.
            if (rowCount > 0)
            {
                if (marks.HasAny())
                    WriteSketchMarkFile(marks);
                else
                    ClearSketchMarkFile();
                return marks;
            }

            var persisted = ReadSketchMarkFile();
            return persisted ?? marks;
        }

        /// <summary>
        /// Carries keys from the saved file into marks only when no current row has that key. A key
        /// present in the table is decided by the table alone, even if the file disagrees. For
        /// example, a saved "S|abc" is added only when no non-deleted row has SyncId "abc".
        /// </summary>
        private static void KeepClearedSketchMarks(UTGItemPictureDAL.SketchMarks marks,
            HashSet<int> knownPictureIds,
            HashSet<string> knownSyncIds,
            HashSet<string> knownPaths,
            HashSet<string> knownNames)
        {
            // ReadSketchMarkFile is an instance method, so a temporary instance is created to call
            // it from this static method.
            var persisted = new UTGItemPictureDAL().ReadSketchMarkFile();
            if (persisted == null) return;

            foreach (int pictureId in persisted.PictureIds)
            {
                if (!knownPictureIds.Contains(pictureId))
                    marks.PictureIds.Add(pictureId);
            }
            foreach (string syncId in persisted.SyncIds)
            {
                if (!knownSyncIds.Contains(syncId))
                    marks.SyncIds.Add(syncId);
            }
            foreach (string path in persisted.Paths)
            {
                if (!knownPaths.Contains(path))
                    marks.Paths.Add(path);
            }
            foreach (string name in persisted.Names)
            {
                if (!knownNames.Contains(name))
                    marks.Names.Add(name);
            }
        }

        /// <summary>
        /// Sets IsSketch on loaded models, using their own flag, their comment marker and the keys
        /// from ReadSketchMarks. It only ever sets IsSketch to true and never clears it. A null
        /// marks argument still applies the comment check.
        /// </summary>
        public void ApplySketchMarks(IEnumerable<UTGItemPictureModel> pictures, UTGItemPictureDAL.SketchMarks marks)
        {
            if (pictures == null)
                return;

            foreach (var picture in pictures)
            {
                if (picture == null)
                    continue;

                // Models without a local PictureId take the server row id, so PictureId keys
                // recorded after a sync can still match them.
                if (picture.PictureId <= 0 && picture.ServerRowId > 0)
                    picture.PictureId = picture.ServerRowId;

                bool markCommittedInComments = picture.Comments != null &&
                    picture.Comments.IndexOf(SketchMark, StringComparison.Ordinal) >= 0;

                if (picture.IsSketch || markCommittedInComments)
                    picture.IsSketch = true;

                if (marks == null)
                    continue;

                // Matching runs from most to least specific: picture id, SyncId, full path, then
                // file name of either the path or the Picture value. The first hit is enough.
                if (picture.PictureId > 0 && marks.PictureIds.Contains(picture.PictureId))
                    picture.IsSketch = true;
                else if (!string.IsNullOrWhiteSpace(picture.SyncId) && marks.SyncIds.Contains(picture.SyncId))
                    picture.IsSketch = true;
                else if (marks.Paths.Contains(picture.PicturePath ?? string.Empty))
                    picture.IsSketch = true;
                else if (marks.Names.Contains(FileNameKey(picture.PicturePath)) ||
                         marks.Names.Contains(FileNameKey(picture.Picture)))
                    picture.IsSketch = true;
            }
        }

        /// <summary>
        /// Deleting the file makes ReadSketchMarkFile return null, so no saved marks are merged or
        /// returned afterwards. Failures are logged rather than thrown.
        /// </summary>
        public void ClearSketchMarkFile()
        {
            try
            {
                string path = SketchMarkFilePath();
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception ex)
            {
                LiftingGear_Windows.Classes.CommonMethods.LogError(ex.Message, "UTG_InspectionItem_Pictures.ClearSketchMarkFile()", false);
            }
        }

        /// <summary>
        /// Saves one picture/PDF row in the local SQLite table used for inspection
        /// pictures; it does not call the server API.
        /// </summary>
        public int Insert(UTGItemPictureModel model, UTGInspectionModel inspection, bool fromServer = false)
        {
            try
            {
                // Prepare must run first, because it fills the SyncId, sync status and inspection
                // links that the insert writes.
                Prepare(model, inspection, fromServer);
                model.Id = SQLite.Insert(TABLE_NAME, model, true);
                // After a sketch is inserted, every row sharing its SyncId is also flagged as a
                // sketch, so earlier rows with the same SyncId agree with the new one.
                if (model.Id > 0 && model.IsSketch)
                {
                    SQLiteHelper.ExecuteQuery("UPDATE UTG_InspectionItem_Pictures SET IsSketch = 1 WHERE SyncId = @SyncId", false, false, new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@SyncId", model.SyncId ?? string.Empty)
                    });
                }
                // Returns 1 or 0 as a success flag. The new row id is left in model.Id.
                return model.Id > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                LiftingGear_Windows.Classes.CommonMethods.LogError(ex.Message, "UTG_InspectionItem_Pictures.Insert()", false);
                return 0;
            }
        }

        public List<UTGItemPictureModel> GetForInspection(int utgInspectionId, string inspectionSyncId)
        {
            try
            {
                int itemMasterId = 0;
                // A numeric inspection SyncId also identifies pictures by UTGItemMasterId; a
                // non-numeric one leaves itemMasterId at 0 and that clause is omitted.
                int.TryParse(inspectionSyncId, out itemMasterId);
                // Doubles single quotes so the SyncId can sit inside the quoted SQL literal below;
                // a null SyncId becomes an empty literal.
                string safeSync = (inspectionSyncId ?? string.Empty).Replace("'", "''");
                // Clauses are joined with OR, so a row matching any one id is returned. For
                // example, id 0 and SyncId "42" give "(InspectionSyncId = '42' OR UTGItemMasterId
                // = 42)".
                var where = "SELECT * FROM UTG_InspectionItem_Pictures WHERE IFNULL(IsDeleted,0) = 0 AND (" +
                            (utgInspectionId > 0 ? "UTGInspectionId = " + utgInspectionId + " OR " : "") +
                            "InspectionSyncId = '" + safeSync + "'" +
                            (itemMasterId > 0 ? " OR UTGItemMasterId = " + itemMasterId : "") + ")";
                var result = SQLite.GetAll<UTGItemPictureModel>("", where);
                return result ?? new List<UTGItemPictureModel>();
            }
            catch (Exception ex)
            {
                LiftingGear_Windows.Classes.CommonMethods.LogError(ex.Message, "UTG_InspectionItem_Pictures.GetForInspection()", false);
                return new List<UTGItemPictureModel>();
            }
        }

        /// <summary>
        /// Hard-deletes every row linked to the inspection, whether or not it is soft-deleted, by
        /// the same three ids GetForInspection uses. A null inspection throws inside the try, so
        /// the method logs and returns 0. Otherwise it returns what ExecuteQuery returns.
        /// </summary>
        public int DeleteForInspection(UTGInspectionModel inspection)
        {
            try
            {
                int itemMasterId = 0;
                int.TryParse(inspection.SyncId, out itemMasterId);
                string sql = "DELETE FROM UTG_InspectionItem_Pictures WHERE InspectionSyncId = @InspectionSyncId" +
                             (inspection.UTGInspectionId > 0 ? " OR UTGInspectionId = @UTGInspectionId" : "") +
                             (itemMasterId > 0 ? " OR UTGItemMasterId = @UTGItemMasterId" : "");
                // All three parameters are always supplied, even when their clause is left out of
                // the SQL.
                return SQLiteHelper.ExecuteQuery(sql, false, false, new List<SQLiteParameter>
                {
                    new SQLiteParameter("@InspectionSyncId", inspection.SyncId ?? string.Empty),
                    new SQLiteParameter("@UTGInspectionId", inspection.UTGInspectionId),
                    new SQLiteParameter("@UTGItemMasterId", itemMasterId)
                });
            }
            catch (Exception ex)
            {
                LiftingGear_Windows.Classes.CommonMethods.LogError(ex.Message, "UTG_InspectionItem_Pictures.DeleteForInspection()", false);
                return 0;
            }
        }

        /// <summary>
        /// Soft-deleted image rows that still need to be sent to the server.
        /// </summary>
        public List<UTGItemPictureModel> GetPendingDeletes(int subcategoryId)
        {
            try
            {
                // Although the join is a LEFT JOIN, the SubcategoryId condition in WHERE keeps
                // only pictures that found an inspection in that subcategory. The inspection must
                // also not be deleted.
                string sql = @"SELECT p.* FROM UTG_InspectionItem_Pictures p
                    LEFT JOIN UTGInspections i
                        ON p.UTGInspectionId = i.UTGInspectionId
                        OR p.UTGItemMasterId = i.SyncId
                    WHERE p.IsDeleted = 1
                        AND p.SyncStatus = 'NOT SYNCED'
                        AND (i.IsDeleted = 0 OR i.IsDeleted IS NULL)
                        AND i.SubcategoryId = " + subcategoryId.ToString();

                var result = SQLite.GetAll<UTGItemPictureModel>("", sql);
                return result ?? new List<UTGItemPictureModel>();
            }
            catch (Exception ex)
            {
                LiftingGear_Windows.Classes.CommonMethods.LogError(ex.Message, "UTG_InspectionItem_Pictures.GetPendingDeletes()", false);
                return new List<UTGItemPictureModel>();
            }
        }

        /// <summary>
        /// Finds locally saved picture/PDF rows that have not been uploaded yet.
        /// </summary>
        public List<UTGItemPictureModel> GetPendingUploads(int subcategoryId)
        {
            try
            {
                // A row qualifies only when it is not synced, has a positive UTGInspectionId, is
                // not soft-deleted and links to an inspection of the subcategory. The link can be
                // its numeric item master id, compared as text with the inspection SyncId, or its
                // InspectionSyncId.
                string sql = @"SELECT pic.* FROM UTG_InspectionItem_Pictures pic
                    INNER JOIN UTGInspections ins
                        ON CAST(pic.UTGItemMasterId AS TEXT) = CAST(ins.SyncId AS TEXT)
                        OR pic.InspectionSyncId = ins.SyncId
                    WHERE pic.SyncStatus = 'NOT SYNCED'
                        AND IFNULL(pic.UTGInspectionId, 0) > 0
                        AND ins.SubcategoryId = " + subcategoryId.ToString() + @"
                        AND (pic.IsDeleted = 0 OR pic.IsDeleted IS NULL)";

                var result = SQLite.GetAll<UTGItemPictureModel>("", sql);
                return result ?? new List<UTGItemPictureModel>();
            }
            catch (Exception ex)
            {
                LiftingGear_Windows.Classes.CommonMethods.LogError(ex.Message, "UTG_InspectionItem_Pictures.GetPendingUploads()", false);
                return new List<UTGItemPictureModel>();
            }
        }

        /// <summary>
        /// Removes the local soft-deleted row, matched by SyncId or by PictureId when it is set.
        /// </summary>
        public int DeleteSoftDeleted(UTGItemPictureModel model, int subcategoryId)
        {
            // With neither a PictureId nor a SyncId there is nothing to match on, so nothing is
            // deleted and 0 is returned.
            if (model == null || (model.PictureId <= 0 && string.IsNullOrWhiteSpace(model.SyncId)))
                return 0;

            try
            {
                // The "@PictureId > 0" test stops a model without a PictureId from matching every
                // row stored with PictureId 0. EXISTS limits the delete to rows whose inspection
                // is in the given subcategory.
                string sql = @"DELETE FROM UTG_InspectionItem_Pictures
                      WHERE IsDeleted = 1
                        AND (SyncId = @SyncId OR (PictureId = @PictureId AND @PictureId > 0))
                        AND EXISTS (
                            SELECT 1 FROM UTGInspections i
                            WHERE i.SubcategoryId = " + subcategoryId.ToString() + @"
                              AND (i.UTGInspectionId = UTG_InspectionItem_Pictures.UTGInspectionId
                                   OR i.SyncId = UTG_InspectionItem_Pictures.UTGItemMasterId)
                        )";

                return SQLiteHelper.ExecuteQuery(sql, false, false, new List<SQLiteParameter>
                {
                    new SQLiteParameter("@SyncId", model.SyncId ?? string.Empty),
                    new SQLiteParameter("@PictureId", model.PictureId)
                });
            }
            catch (Exception ex)
            {
                LiftingGear_Windows.Classes.CommonMethods.LogError(ex.Message, "UTG_InspectionItem_Pictures.DeleteSoftDeleted()", false);
                return 0;
            }
        }

        /// <summary>
        /// Returns -1 when the request failed or threw, and otherwise the number of non-null
        /// results without an error.
        /// </summary>
        public int Sync(List<UTGItemPictureModel> list)
        {
            var result = SyncItems(list);
            if (result == null) return -1;
            return result.Count(item => item != null && !item.ErrorOccured);
        }

        /// <summary>
        /// Posts the rows to the save endpoint and writes the server's ids and paths back to the
        /// local rows, matched by SyncId. Returns the server results, or null on a missing response
        /// or any exception, including a null list.
        /// </summary>
        public List<SyncResult> SyncItems(List<UTGItemPictureModel> list)
        {
            try
            {
                foreach (var item in list)
                {
                    // Each row needs a SyncId before upload, because the response is matched back
                    // to local rows by it.
                    if (string.IsNullOrWhiteSpace(item.SyncId) || item.SyncId == "0") item.SyncId = Guid.NewGuid().ToString();
                    AttachImage(item);
                }

                var requestList = LiftingGear_Windows.Classes.CommonMethods.CopyToList<ApiManager.Requests.UTGItemPictureRequestModel>(list);
                // Relies on CopyToList keeping the order of list, so index i in both lists is the
                // same picture. The loop stops at the shorter list.
                for (int syncIndex = 0; syncIndex < requestList.Count && syncIndex < list.Count; syncIndex++)
                {
                    // The sketch marker is added only to the request copy; the local model's
                    // comments are not changed.
                    if (list[syncIndex] != null && list[syncIndex].IsSketch && requestList[syncIndex] != null)
                        requestList[syncIndex].Comments = WithSketchMark(requestList[syncIndex].Comments);
                }
                var dictionary = new Dictionary<string, object>();
                dictionary.Add("UTG_Item_PicturesList", requestList);
                string jsonString = JsonConvert.SerializeObject(dictionary);

                var result = ApiHelper.Execute<List<SyncResult>>(
                    "api/UTGItemPictures/saveUTG_itemPictures", Method.POST, jsonString);

                if (result == null) return null;

                foreach (var item in result)
                {
                    // Failed results are persisted through SyncResult.Save, and their local row
                    // stays NOT SYNCED for a later attempt.
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }

                    int entityId;
                    // The server id comes from EntityId, or from PictureId when EntityId is not
                    // numeric. For example, EntityId "" and PictureId "55" give 55.
                    if (!int.TryParse(item.EntityId, out entityId))
                        int.TryParse(item.PictureId, out entityId);

                    if (entityId <= 0 || string.IsNullOrWhiteSpace(item.SyncId))
                        continue;

                    // Marks the row synced and stores the server id. The CASE expressions keep the
                    // existing local path when the server returns no path.
                    string update = "UPDATE UTG_InspectionItem_Pictures SET PictureId = @PictureId, IsUpdated = 0, SyncStatus = 'SYNCED', "
                                  + "PicturePath = CASE WHEN @PicturePath IS NULL OR @PicturePath = '' THEN PicturePath ELSE @PicturePath END, "
                                  + "ThumbnailPath = CASE WHEN @ThumbnailPath IS NULL OR @ThumbnailPath = '' THEN ThumbnailPath ELSE @ThumbnailPath END "
                                  + "WHERE SyncId = @SyncId";
                    SQLiteHelper.ExecuteQuery(update, false, false, new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@PictureId", entityId),
                        new SQLiteParameter("@PicturePath", item.ImagePath ?? (object)DBNull.Value),
                        new SQLiteParameter("@ThumbnailPath", item.ImageThumbnailPath ?? (object)DBNull.Value),
                        new SQLiteParameter("@SyncId", item.SyncId)
                    });
                }

                return result;
            }
            catch (Exception ex)
            {
                LiftingGear_Windows.Classes.CommonMethods.LogError(ex.Message, "UTG_InspectionItem_Pictures.Sync()", false);
                return null;
            }
        }

        /// <summary>
        /// Uploads soft-deleted picture/PDF rows, then removes only rows accepted by
        /// the server from the local UTG inspection picture table.
        /// </summary>
        public int SyncDelete(List<UTGItemPictureModel> list)
        {
            // Returns -1 when the post failed, and otherwise the number of local deletes issued
            // for accepted results.
            var result = PostDelete(list);
            if (result == null) return -1;

            int deleted = 0;
            foreach (var item in result)
            {
                if (item == null || item.ErrorOccured) continue;

                int pictureId;
                // PictureId is tried first here, then EntityId, which is the reverse of the order
                // SyncItems uses.
                if (!int.TryParse(item.PictureId, out pictureId))
                    int.TryParse(item.EntityId, out pictureId);

                // A result with neither id cannot be matched to a local row, so it is skipped and
                // not counted.
                if (pictureId <= 0 && string.IsNullOrWhiteSpace(item.SyncId))
                    continue;

                SQLiteHelper.ExecuteQuery(
                    "DELETE FROM UTG_InspectionItem_Pictures WHERE " + (pictureId > 0 ? "PictureId = @PictureId" : "1 = 0") + (!string.IsNullOrWhiteSpace(item.SyncId) ? " OR SyncId = @SyncId" : ""),
                    false, false, new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@PictureId", pictureId),
                        new SQLiteParameter("@SyncId", item.SyncId ?? string.Empty)
                    });

                deleted++;
            }

            return deleted;
        }

        /// <summary>
        /// Sends the rows to the delete endpoint and persists any failed results. It changes no
        /// local rows itself; SyncDelete does that. Returns null on a missing response or any
        /// exception.
        /// </summary>
        public List<SyncResult> PostDelete(List<UTGItemPictureModel> list)
        {
            try
            {
                var requestList = LiftingGear_Windows.Classes.CommonMethods.CopyToList<ApiManager.Requests.UTGItemPictureRequestModel>(list);
                var dictionary = new Dictionary<string, object>();
                dictionary.Add("UTG_Item_PicturesList", requestList);
                string jsonString = JsonConvert.SerializeObject(dictionary);

                var result = ApiHelper.Execute<List<SyncResult>>(
                    "api/UTGItemPictures/DeleteUTGItemImage", Method.POST, jsonString);

                if (result == null)
                    return null;

                foreach (var item in result)
                {
                    if (item != null && item.ErrorOccured)
                        item.Save();
                }

                return result;
            }
            catch (Exception ex)
            {
                LiftingGear_Windows.Classes.CommonMethods.LogError(ex.Message, "UTG_InspectionItem_Pictures.SyncDelete()", false);
                return null;
            }
        }

        /// <summary>
        /// Fills defaults before a local insert. Blank user ids become the logged-in user. Unset
        /// DateTime values, whose year is 1, become now. Sync state is set as already synced for
        /// rows that came from the server, and as pending for rows created locally.
        /// </summary>
        private static void Prepare(UTGItemPictureModel model, UTGInspectionModel inspection, bool fromServer)
        {
            model.ModifiedById = string.IsNullOrWhiteSpace(model.ModifiedById) ? GetLoginParameter.UserId : model.ModifiedById;
            model.CreatedById = string.IsNullOrWhiteSpace(model.CreatedById) ? GetLoginParameter.UserId : model.CreatedById;
            model.ModifiedOn = model.ModifiedOn.Year > 1 ? model.ModifiedOn : DateTime.Now;
            model.CreatedOn = model.CreatedOn.Year > 1 ? model.CreatedOn : DateTime.Now;
            model.IsUpdated = fromServer ? 0 : 1;
            model.SyncStatus = fromServer ? "SYNCED" : "NOT SYNCED";
            if (string.IsNullOrWhiteSpace(model.SyncId) || model.SyncId == "0")
                model.SyncId = Guid.NewGuid().ToString();

            // Without an inspection, the link fields keep whatever the model already holds.
            if (inspection == null) return;
            model.UTGInspectionId = inspection.UTGInspectionId;
            model.InspectionSyncId = inspection.SyncId;
            int itemMasterId;
            // A numeric inspection SyncId is also stored as UTGItemMasterId, so the lookups that
            // match on that column find this row.
            if (int.TryParse(inspection.SyncId, out itemMasterId))
                model.UTGItemMasterId = itemMasterId;
        }

        /// <summary>
        /// Stores keys trimmed, and never stores a null or whitespace value.
        /// </summary>
        private static void AddKey(HashSet<string> keys, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
                keys.Add(value.Trim());
        }

        /// <summary>
        /// Reduces a path to its file name for matching, so "C:\\pics\\a.jpg" gives "a.jpg". Blank
        /// input, a path ending in a separator, or any exception from Path.GetFileName all give an
        /// empty string.
        /// </summary>
        private static string FileNameKey(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return string.Empty;

            try
            {
                string name = Path.GetFileName(path.Trim());
                return string.IsNullOrWhiteSpace(name) ? string.Empty : name;
            }
            catch
            {
                return string.Empty;
            }
        }

        private static string SketchMarkFilePath()
        {
            return Path.Combine(Globals.BASE_DIR, "utg-sketch-marks.txt");
        }

        /// <summary>
        /// Writes one line per key, with a letter giving its kind and "|" before the value: P for
        /// picture ids, S for SyncIds, U for full paths and F for file names. Each call replaces
        /// the previous file. Failures are logged rather than thrown.
        /// </summary>
        private void WriteSketchMarkFile(UTGItemPictureDAL.SketchMarks marks)
        {
            try
            {
                Directory.CreateDirectory(Globals.BASE_DIR);
                var lines = new List<string>();
                foreach (int pictureId in marks.PictureIds)
                    lines.Add("P|" + pictureId);
                foreach (string syncId in marks.SyncIds)
                    lines.Add("S|" + syncId);
                foreach (string path in marks.Paths)
                    lines.Add("U|" + path);
                foreach (string name in marks.Names)
                    lines.Add("F|" + name);

                File.WriteAllLines(SketchMarkFilePath(), lines);
            }
            catch (Exception ex)
            {
                LiftingGear_Windows.Classes.CommonMethods.LogError(ex.Message, "UTG_InspectionItem_Pictures.WriteSketchMarkFile()", false);
            }
        }

        /// <summary>
        /// Parses the format WriteSketchMarkFile writes. Lines shorter than three characters, lines
        /// without "|" as the second character, unknown letters and non-positive ids are skipped,
        /// so "P|17" gives id 17. Returns null when the file is missing, yields no keys, or cannot
        /// be read.
        /// </summary>
        private UTGItemPictureDAL.SketchMarks ReadSketchMarkFile()
        {
            try
            {
                string path = SketchMarkFilePath();
                if (!File.Exists(path)) return null;

                var marks = new UTGItemPictureDAL.SketchMarks();
                foreach (string line in File.ReadAllLines(path))
                {
                    if (string.IsNullOrWhiteSpace(line) || line.Length < 3 || line[1] != '|') continue;
                    string value = line.Substring(2);
                    if (line[0] == 'P')
                    {
                        int pictureId;
                        if (int.TryParse(value, out pictureId) && pictureId > 0) marks.PictureIds.Add(pictureId);
                    }
                    else if (line[0] == 'S') AddKey(marks.SyncIds, value);
                    else if (line[0] == 'U') AddKey(marks.Paths, value);
                    else if (line[0] == 'F') AddKey(marks.Names, value);
                }
                return marks.HasAny() ? marks : null;
            }
            catch (Exception ex)
            {
                LiftingGear_Windows.Classes.CommonMethods.LogError(ex.Message, "UTG_InspectionItem_Pictures.ReadSketchMarkFile()", false);
                return null;
            }
        }

        /// <summary>
        /// Loads the bytes to upload for one row: the full file when it exists, otherwise the
        /// thumbnail. When neither file exists, ItemImageBinary keeps any value it already had.
        /// </summary>
        private static void AttachImage(UTGItemPictureModel item)
        {
            if (!string.IsNullOrEmpty(item.PicturePath) && File.Exists(item.PicturePath))
            {
                // PDFs are sent to the API as their original bytes.
                string extension = Path.GetExtension(item.PicturePath).ToLower();
                // The extension is lower-cased first, so ".PDF" is also sent as raw bytes.
                if (!string.IsNullOrWhiteSpace(extension) && extension.Contains(".pdf"))
                {
                    item.ItemImageBinary = File.ReadAllBytes(item.PicturePath);
                }
                else
                {
                    using (Bitmap original = new Bitmap(item.PicturePath))
                    {
                        Bitmap bitmap = original;
                        // Only images at least 720 pixels wide are passed through the resize
                        // helper with a 720 by 720 limit; narrower images are sent as they are.
                        if (bitmap.Width >= 720)
                            // Images are resized only for the server request. The local file
                            // remains the full-resolution copy.
                            bitmap = (Bitmap)CommonMethods.resizeImage(bitmap, new System.Windows.Size(720, 720));
                        try
                        {
                            item.ItemImageBinary = CommonMethods.ImageToByte(bitmap);
                        }
                        finally
                        {
                            // Disposes only the resized copy; the original is disposed by its
                            // using block, and disposing it twice is avoided.
                            if (!ReferenceEquals(bitmap, original))
                                bitmap.Dispose();
                        }
                    }
                }
            }
            else if (!string.IsNullOrEmpty(item.ThumbnailPath) && File.Exists(item.ThumbnailPath))
            {
                using (Bitmap thumbnail = new Bitmap(item.ThumbnailPath))
                    item.ItemImageBinary = CommonMethods.ImageToByte(thumbnail);
            }

            // The Base64 string is derived from whatever ItemImageBinary holds, including a value
            // set before this call.
            if (item.ItemImageBinary != null)
                item.ImageBase64 = Convert.ToBase64String(item.ItemImageBinary);
        }

        /// <summary>
        /// Key sets produced by ReadSketchMarks and consumed by ApplySketchMarks. String keys
        /// compare case-insensitively, and HasAny decides whether the file is written or deleted.
        /// </summary>
        public class SketchMarks
        {
            public HashSet<int> PictureIds { get; } = new HashSet<int>();
            public HashSet<string> SyncIds { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public HashSet<string> Paths { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public HashSet<string> Names { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public bool HasAny() { return PictureIds.Count > 0 || SyncIds.Count > 0 || Paths.Count > 0 || Names.Count > 0; }
        }
    }
}
