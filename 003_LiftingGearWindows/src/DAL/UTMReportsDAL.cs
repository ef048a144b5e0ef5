/*
 * Stores UTM inspection reports in a local SQLite table and synchronises them with the server API.
 * BulkInsertUpdate fills audit defaults, starts background downloads of each report's class and
 * plan files into a per-report folder under Documents, then bulk inserts. InsertUpdate saves
 * single rows and marks them updated; Delete only flags a row and saves it. Sync packs images as
 * base64 and posts reports with attached files through SyncUTMWithFiles. It then writes the
 * returned server ids into UTMReports and UTMReadings. SyncDelete removes local rows once the
 * server confirms. Most methods log exceptions and return 0, -1 or an empty result instead of
 * throwing.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Zentanor.RennoVo;
using System.Drawing;
using System.Data.SQLite;
using DORVERIX.Entities;
using ApiManager.Response;

namespace LiftingGear_Windows.DAL
{
    public class UTMReportsDAL
    {
        /// <summary>
        /// Used by the SQLiteManager calls; the raw SQL strings below name the table directly, so a
        /// rename must change both.
        /// </summary>
        private const string TABLE_NAME = "UTMReports";

        /// <summary>
        /// Returns the count reported by BulkInsert, or 0 if anything throws (the error is logged).
        /// The file downloads run on a Task.Run that is not awaited, so this method returns without
        /// waiting for them. Each download only rewrites the path on the in-memory model when it
        /// finishes.
        /// </summary>
        public int BulkInsertUpdate(List<UTMReportModel> list)
        {
            int count = 0;
            try
            {
                foreach (var model in list)
                {
                    // On Windows, SpecialFolder.Personal is the user's Documents folder, so files
                    // go under Documents\Tank\StructureFiles\<SyncId or local id>.
                    var filesRoot = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                        "Tank",
                        "StructureFiles");
                    // Built before SyncId is defaulted below, so the same default is applied here.
                    var localFolder = Path.Combine(filesRoot, model.SyncId ?? model.LocalUTMReportId.ToString());
                    model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                    // Concatenating with "" turns a null date into an empty string, so a missing
                    // ModifiedOn becomes the current time; the same applies to CreatedOn below.
                    model.ModifiedOn = string.IsNullOrEmpty(model.ModifiedOn + "") ? DateTime.Now : model.ModifiedOn;
                    model.SyncId = model.SyncId != null ? model.SyncId : model.LocalUTMReportId.ToString();
                    model.CreatedOn = string.IsNullOrEmpty(model.CreatedOn + "") ? DateTime.Now : model.CreatedOn;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    // Downloads start only when there is a file to fetch and the per-report folder
                    // resolves inside filesRoot. A SyncId such as "..\Temp" would point outside it
                    // and skip the download.
                    if ((!String.IsNullOrWhiteSpace(model.ClassFilePath) || !String.IsNullOrWhiteSpace(model.PlanPath))
                        && IsInsideFolder(localFolder, filesRoot))
                    {
                        Task.Run(async () =>
                        {
                            if (!String.IsNullOrWhiteSpace(model.ClassFilePath))
                            {
                                 // The saved file takes its name from ClassFileName, not from the
                                 // URL.
                                 var localPath = await GetLocalOrDownloadFileAsync(model.ClassFilePath, model.ClassFileName, localFolder);
                                if (!string.IsNullOrEmpty(localPath))
                                    model.ClassFilePath = localPath;  // local file path save
                            }

                           
                            if (!String.IsNullOrWhiteSpace(model.PlanPath))
                            {
                                var localplanPath = await GetLocalOrDownloadFileAsync(model.PlanPath, model.PlanName, localFolder);
                                if (!string.IsNullOrEmpty(localplanPath))
                                    model.PlanPath = localplanPath;  // local file path save
                            }

                        });
                    }
                }

                // Inserts the whole list in one call after all models are defaulted.
                count = SQLiteManager.SQLite.BulkInsert(TABLE_NAME, list);
                
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "UTMReportsUTMInspectionDAL.BulkInsertUpdate()");
            }
            return count;
        }

        /// <summary>
        /// Returns a local path, or null when the URL is blank, the target path falls outside
        /// localFolder, the HTTP status is not a success, or anything throws. An existing file with
        /// the same name is returned without downloading, so a changed remote file under an
        /// unchanged name is not fetched again.
        /// </summary>
        public async Task<string> GetLocalOrDownloadFileAsync(string fileUrl,string FileName,string localFolder)
        {
            if (string.IsNullOrWhiteSpace(fileUrl))
                return null;

            try
            {
                // Setup folder
               
                string fileName = FileName;
                string localPath = Path.Combine(localFolder, fileName);
                // Path.Combine returns FileName unchanged when it is rooted, and ".." segments can
                // climb out. Either case fails this check and downloads nothing.
                if (!IsInsideFolder(localPath, localFolder))
                    return null;
                // Creates the folder if needed; this does nothing when it already exists.
                Directory.CreateDirectory(localFolder);

                if (File.Exists(localPath))
                    return localPath; // already exists

                // Download file
                using (HttpClient httpClient = new HttpClient())
                using (var response = await httpClient.GetAsync(fileUrl))
                {
                    
                    if (response.IsSuccessStatusCode)
                    {
                        // FileMode.Create overwrites any partial file at that path.
                        using (var fs = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            await response.Content.CopyToAsync(fs);
                        }
                    }
                    else
                    {
                        Console.WriteLine($"Error downloading file: {response.StatusCode}");
                        return null;
                    }
                }

                return localPath; // return local path after download
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Error downloading file: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns 1 when a row was updated or inserted, else 0. A positive LocalUTMReportId means
        /// update; zero or negative means insert, which assigns the new id back onto the model.
        /// Every save sets IsUpdated = 1, so Count(true) includes the row until it syncs.
        /// </summary>
        public int InsertUpdate(UTMReportModel model)
        {
            int count = 0;
            try
            {
                // InspectDate is parsed as an en-US (month/day/year) string and stored as
                // yyyy-MM-dd. An unparseable value throws, and the catch below returns 0 with
                // nothing written.
                model.InspectDate = string.IsNullOrEmpty(model.InspectDate) ? "" : (Convert.ToDateTime(model.InspectDate, new CultureInfo("en-US"))).ToString("yyyy-MM-dd");
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.LocalUTMReportId.ToString();
                model.IsUpdated = 1;
                // SubCategoryId is always overwritten with 63; Sync sets the same value and
                // IsExists filters on it.
                model.SubCategoryId = 63;
                model.JobNo = FetchDataParam.jobNo;
                bool exists = SQLiteManager.SQLite.Exists(TABLE_NAME, model.LocalUTMReportId);
                if (model.LocalUTMReportId > 0)
                {
                    object updatedID = SQLiteManager.SQLite.Update(TABLE_NAME, model);
                    if (updatedID != null)
                        count++;
                }
                else
                {
                    // Creation audit fields are set only on insert, so an update keeps the
                    // original CreatedOn.
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.LocalUTMReportId = SQLiteManager.SQLite.Insert(TABLE_NAME, model, true);
                    count = (model.LocalUTMReportId > 0) ? count + 1 : count;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "UTMReportsUTMInspectionDAL.InsertUpdate()");
            }
            return count;
        }

        /// <summary>
        /// Deletes every row with no error handling, so exceptions reach the caller.
        /// </summary>
        public int Clear()
        {
            int count = SQLiteManager.SQLite.ClearTable(TABLE_NAME);
            return count;
        }

        /// <summary>
        /// A soft delete: the row stays with IsDeleted = 1 and IsUpdated = 1, and is counted as
        /// pending by Count(true).
        /// </summary>
        public int Delete(UTMReportModel model)
        {
            model.IsDeleted = 1;
            int count = InsertUpdate(model);
            return count;
        }

        /// <summary>
        /// Hands the optional model straight to GetAll; on error it logs and returns an empty list,
        /// never null.
        /// </summary>
        public List<UTMReportModel> Get(UTMReportModel model = null)
        {
            var list = new List<UTMReportModel>();
            try
            {
                list = SQLiteManager.SQLite.GetAll<UTMReportModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "UTMReportsUTMInspectionDAL.Get()");
            }
            return list;
        }

        /// <summary>
        /// A null serial number is matched as an empty string. Returns true when at least one row
        /// matches; the count is 0 (false) after a logged failure.
        /// </summary>
        public bool IsExists(string serialNo, int subCategoryId)
        {
            int count = 0;
            try
            {
                string _Qry = "SELECT COUNT(*) FROM UTMReports WHERE ItemSerialNumber = @SerialNo AND SubCategoryId = @SubCategoryId";
                object _Obj;
                using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
                {
                    conn.Open();
                    using (SQLiteCommand cmd = new SQLiteCommand(_Qry, conn))
                    {
                        cmd.Parameters.AddWithValue("@SerialNo", serialNo ?? "");
                        cmd.Parameters.AddWithValue("@SubCategoryId", subCategoryId);
                        _Obj = cmd.ExecuteScalar();
                    }
                }

                if (_Obj != null)
                    count = Convert.ToInt32(_Obj);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "UTMReportsUTMInspectionDAL.Get()");
            }
            return Convert.ToBoolean(count);

        }

        /// <summary>
        /// With unSync set, counts rows still pending: never synced (null SyncId), edited, or
        /// soft-deleted.
        /// </summary>
        public int Count(bool unSync)
        {
            int count = 0;
            try
            {
                string _Qry = "SELECT COUNT(*) FROM UTMReports";
                if (unSync)
                    _Qry = "SELECT COUNT(*) FROM UTMReports WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";

                object _Obj = SQLiteManager.SQLite.RunQuery(_Qry, true);

                if (_Obj != null)
                    count = Convert.ToInt32(_Obj);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "UTMReportsUTMReportsDAL.Get()");
            }
            return count;
        }

        /// <summary>
        /// If the API call fails or throws, the caller still gets a response object holding an
        /// empty UTMInspectionsList.
        /// </summary>
        public BulkUTMReportListResponse Fetch(int jobNo)
        {
            var result = new BulkUTMReportListResponse();
            result.UTMInspectionsList = new List<UTMReportResponse>();
            try
            {
                var postBody = new Dictionary<string, object>();
                postBody.Add("jobNo", jobNo);

                var res = ApiHelper.Execute<BulkUTMReportListResponse>("api/UTMItemInspections/getUTMInspections", Method.GET, "", postBody);
                if (res.Success)
                {
                    result = res;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "UTMReportsUTMInspectionDAL.Fetch()");
            }
            return result;
        }

        /// <summary>
        /// Prepares every report, sends them all in one request, then handles each result. Returns
        /// the number of successful results, or -1 if an exception escapes. Failed results are
        /// saved through SyncResult.Save and shown in a message box when showLog is set.
        /// </summary>
        public int Sync(List<UTMReportModel> list, bool showLog = false)
        {
            int count = 0;
            try
            {
                foreach (var report in list)
                {
                    if (report.IsNew)
                    {
                        // ReportId 0 marks the report as new for the server.
                        report.ReportId = 0;
                    }
                    report.JobNo = report.JobNo == 0 ? FetchDataParam.jobNo : report.JobNo;
                    // SyncId is reset to the local id so each server result can be matched back;
                    // the matching below and the UPDATE statements treat item.SyncId as
                    // LocalUTMReportId.
                    report.SyncId = report.LocalUTMReportId.ToString();
                    report.SubCategoryId = 63;
                    report.ItemTypeID = 2910;
                    if (!string.IsNullOrEmpty(report.PicturePath))
                    {
                        if (File.Exists(report.PicturePath))
                        {
                            string extension = Path.GetExtension(report.PicturePath).ToLower();
                            // PDF and Excel attachments are sent as raw bytes; any other file is
                            // loaded as a bitmap.
                            if (extension == ".pdf" || extension == ".xls" || extension == ".xlsx")
                            {
                                 var byteData = File.ReadAllBytes(report.PicturePath);
                                report.ItemImageBinary =byteData;

                            }
                            else
                            {
                                Bitmap img = new Bitmap(report.PicturePath);
                                // Images 720 pixels wide or wider go to resizeImage with a 720×720
                                // size. The original is disposed once the resized copy exists, and
                                // the final image is disposed after encoding.
                                if (img.Width >= 720)
                                {
                                    using (Bitmap original = img)
                                        img = (Bitmap)CommonMethods.resizeImage(original, new System.Windows.Size(720, 720));
                                }
                                using (img)
                                    report.ItemImageBinary = CommonMethods.ImageToByte(img);
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(report.ThumbnailPath))
                    {
                        if (File.Exists(report.ThumbnailPath))
                            using (Bitmap thumbnail = new Bitmap(report.ThumbnailPath))
                                report.ItemImageBinary = CommonMethods.ImageToByte(thumbnail);
                    }
                    // The JSON payload carries the image as base64, since ImageBase64 is what
                    // SyncUTMWithFiles serialises with the model.
                    if (report.ItemImageBinary != null)
                        report.ImageBase64 = Convert.ToBase64String(report.ItemImageBinary);


                   
                }
                var results =  SyncUTMWithFiles("/api/UTMItemInspections/saveUTMInspection", list);
                foreach (var item in results)
                {
                    if (item.ErrorOccured)
                    {
                        if (showLog)
                            MessageBox.Show(item.ErrorMessage);
                        item.Save();
                    }
                    else
                    {
                        count++;
                        // Copies the server id onto the in-memory report so the caller's list
                        // reflects the sync.
                        var model = list.FirstOrDefault(r => r.SyncId == item.SyncId);
                        if (model != null)
                        {
                            model.ReportId = Convert.ToInt32(item.EntityId);
                            model.IsNew = false;
                        }

                        SyncResult sr = new SyncResult();
                        // Previously saved results for this SyncId and entity are dropped, so
                        // earlier failures stop being retried.
                        List<SyncResult> storedSyncResults = sr.GetAll();
                        // Removes earlier saved results for this SyncId and entity type.
                        storedSyncResults = storedSyncResults.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        sr.SaveAll(storedSyncResults);
                        // Stores the server ReportId on the local row whose SyncId matches.
                        SQLiteManager.SQLite.UpdateSyncResult(TABLE_NAME, "ReportId", item.EntityId, item.SyncId);
                        // The server has the report now, so a later upload updates it instead of adding
                        // another (Sync sends a new report with ReportId 0).
                        ExecuteParameterizedQuery("UPDATE UTMReports SET IsNew = 0 WHERE LocalUTMReportId = @LocalUTMReportId", new SQLiteParameter("@LocalUTMReportId", item.SyncId));
                        // Readings link to reports by LocalReportId, so each one gets the new
                        // server ReportId too.
                        var query = "UPDATE UTMReadings SET ReportId = @ReportId WHERE LocalReportId = @LocalReportId";
                        ExecuteParameterizedQuery(query,
                            new SQLiteParameter("@ReportId", item.EntityId),
                            new SQLiteParameter("@LocalReportId", item.SyncId));
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTMReportsUTMInspectionDAL.Sync()");
                count = -1;
            }
            return count;
        }


        /// <summary>
        /// Builds one multipart POST holding the whole list as JSON in the "model" field. For each
        /// report with a class or plan file on disk, the file is attached under the repeated field
        /// name ClassFile or PlanFile. Any failure, whether no response, a non-success status,
        /// empty data or a thrown exception, returns a single SyncResult flagged ErrorOccured. The
        /// caller always gets a list, even though these results carry no SyncId.
        /// </summary>
        public List<SyncResult> SyncUTMWithFiles(string apiUrl, List<UTMReportModel> list)
        {
            List<SyncResult> results = new List<SyncResult>();

            try
            {
                var client = new RestClient
                {
                    BaseUrl = new Uri(Globals.BASE_URL),
                    Timeout = -1
                };

                var request = new RestRequest(apiUrl, Method.POST)
                {
                    AlwaysMultipartFormData = true
                };

                string json = JsonConvert.SerializeObject(new { model = list });
                request.AddParameter("model", json, ParameterType.GetOrPost);

                foreach (var report in list)
                {
                    if (!string.IsNullOrEmpty(report.ClassFilePath) && File.Exists(report.ClassFilePath))
                    {
                        string mimeType = GetMimeType(report.ClassFilePath);
                        // Files are read fully into memory; a file deleted between the Exists
                        // check and this read is caught below as FileNotFoundException.
                        request.AddFile("ClassFile", File.ReadAllBytes(report.ClassFilePath), Path.GetFileName(report.ClassFilePath), mimeType);
                    }

                    if (!string.IsNullOrEmpty(report.PlanPath) && File.Exists(report.PlanPath))
                    {
                        string mimeType = GetMimeType(report.PlanPath);
                        request.AddFile("PlanFile", File.ReadAllBytes(report.PlanPath), Path.GetFileName(report.PlanPath), mimeType);
                    }

             
                }
                IRestResponse<List<SyncResult>> response = client.Execute<List<SyncResult>>(request);

                // Null check (critical)
                if (response == null)
                {
                    results.Add(new SyncResult
                    {
                        ErrorOccured = true,
                        ErrorMessage = "No response from server."
                    });

                    return results;
                }

                // HTTP failure
                if (!response.IsSuccessful)
                {
                    results.Add(new SyncResult
                    {
                        ErrorOccured = true,
                        ErrorMessage = $"Server error: {response.StatusCode} - {response.ErrorMessage}"
                    });

                    return results;
                }
                // A successful reply whose body cannot be deserialised into results leaves Data
                // null, which becomes one error entry.
                List<SyncResult> data = response.Data;
                if (data == null)
                {
                    data = new List<SyncResult>();
                    data.Add(new LiftingGear_Windows.Models.SyncResult
                    {
                        ErrorOccured = true,
                        ErrorMessage = "Empty response data."
                    });

                }
                results = data;
                
            }
            catch (FileNotFoundException fnfEx)
            {
                results.Add(new SyncResult
                {
                    ErrorOccured = true,
                    ErrorMessage = "File not found: " + fnfEx.FileName
                });
            }
            catch (IOException ioEx)
            {
                results.Add(new SyncResult
                {
                    ErrorOccured = true,
                    ErrorMessage = "File IO error: " + ioEx.Message
                });
            }
            catch (JsonException jsonEx)
            {
                results.Add(new SyncResult
                {
                    ErrorOccured = true,
                    ErrorMessage = "JSON serialization error: " + jsonEx.Message
                });
            }
            catch (Exception ex)
            {
                results.Add(new SyncResult
                {
                    ErrorOccured = true,
                    ErrorMessage = "Unexpected error: " + ex.Message
                });
            }

            return results;
        }

        /// <summary>
        /// Lowercases the extension, so ".XLSX" still matches; unknown extensions are sent as
        /// application/octet-stream.
        /// </summary>
        private string GetMimeType(string filePath)
        {
            string extension = Path.GetExtension(filePath).ToLower();
            switch (extension)
            {
                case ".pdf": return "application/pdf";
                case ".xls": return "application/vnd.ms-excel";
                case ".xlsx": return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                default: return "application/octet-stream";
            }
        }

        /// <summary>
        /// Sends the deleted ids in a JSON body. For each confirmed result, it clears stored
        /// results and then deletes the report and its readings by server ReportId (EntityId).
        /// Errors are saved for retry. Returns the confirmed count, or -1 when an exception
        /// escapes.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int count = 0;
            try
            {
                var postBody = new Dictionary<string, object>();
                postBody.Add("Ids", list);

                string result = JsonConvert.SerializeObject(postBody);
                var results = ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/deleteUTMInspection", Method.POST, result, null);
                foreach (var item in results)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        count++;
                        SyncResult sr = new SyncResult();
                        List<SyncResult> storedSyncResults = sr.GetAll();
                        storedSyncResults = storedSyncResults.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        sr.SaveAll(storedSyncResults);
                        var queryReport = "DELETE FROM  UTMReports where ReportId = @ReportId;";
                        int result2 = ExecuteParameterizedQuery(queryReport, new SQLiteParameter("@ReportId", item.EntityId));
                        var queryReading = "DELETE FROM  UTMReadings where ReportId = @ReportId;";
                        ExecuteParameterizedQuery(queryReading, new SQLiteParameter("@ReportId", item.EntityId));

                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, "UTMReportsUTMInspectionDAL.Sync()");
                count = -1;
            }
            return count;
        }

        /// <summary>
        /// Appending a separator to the root avoids prefix matches on sibling folders. For example,
        /// root C:\A\12\ does not match C:\A\123\f, although "C:\A\12" would. The comparison
        /// ignores case, as Windows paths do.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Opens a new connection for each statement and returns the number of rows affected.
        /// </summary>
        private int ExecuteParameterizedQuery(string query, params SQLiteParameter[] parameters)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddRange(parameters);
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// MAX over an empty table yields SQL NULL, returned as DBNull, so the result is 0.
        /// </summary>
        public int GetMaxReportId()
        {
            var query = "SELECT MAX(ReportId) FROM UTMReports";
            var result = SQLiteManager.SQLiteHelper.ExecuteScalar(query, false, Connections.GetSqliteConnection());
            return result != DBNull.Value ? Convert.ToInt32(result) : 0;
        }

        /// <summary>
        /// Also maps a null result to 0, so an empty table gives 0.
        /// </summary>
        public int GetLastInsertedLocalUTMReportId()
        {
            var query = "SELECT MAX(LocalUTMReportId) FROM UTMReports";
            var result = SQLiteManager.SQLiteHelper.ExecuteScalar(query, false, Connections.GetSqliteConnection());
            return (result != null && result != DBNull.Value) ? Convert.ToInt32(result) : 0;
        }



        /// <summary>
        /// Counts readings by server ReportId, so readings of a never-synced report are only found
        /// once Sync has set that id. There is no error handling, so exceptions reach the caller.
        /// </summary>
        public int GetUTMReadingsCount(int reportId)
        {
            int count = 0;
            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT COUNT(1) FROM UTMReadings WHERE ReportId = @ReportId", conn))
                {
                    cmd.Parameters.AddWithValue("@ReportId", reportId);
                    count = Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            return count;
        }
    }

}
