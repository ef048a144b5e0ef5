/*
 * Static helpers for the WPF client. They copy property values between model objects and from
 * DataTable rows by matching property names with reflection, and only a few type pairs are
 * converted. They log errors to a JSON file and a sync error record, total up sync progress counts
 * from several data classes, and load or resize images, using Assets placeholders when no usable
 * source is given. They also store app settings as JSON and download logo images through one
 * shared HttpClient. Error logging rewrites the whole log file each time, reading it back through
 * GetErrorLogs before appending.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace LiftingGear_Windows.Classes
{
    public class CommonMethods
    {
        // Shared reusable HttpClient for downloading images
        private static readonly HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// Copies the sequence into a new ObservableCollection, so WPF bindings are notified of
        /// later adds and removes on the result but not on the original sequence.
        /// </summary>
        public static ObservableCollection<T> ConvertList<T>(IEnumerable<T> original)
        {
            return new ObservableCollection<T>(original);
        }

        /// <summary>
        /// Method is use to copy properties and values from parent functional class to child 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T CopyTo<T>(Object obj)
        {
            // Every source property is paired with every target property of exactly the same name,
            // case-sensitive. A null obj throws here at GetType.
            Type sourceType = obj.GetType();
            // T needs a public parameterless constructor for Activator.CreateInstance.
            T OBJ = Activator.CreateInstance<T>();
            foreach (PropertyInfo prop in sourceType.GetProperties())
            {
                foreach (PropertyInfo childprop in OBJ.GetType().GetProperties())
                {
                    if (childprop.Name == prop.Name)
                    {
                        // A direct copy needs equal types, a writable target and no indexer
                        // parameters.
                        if (childprop != null && childprop.GetIndexParameters().Length == 0 && childprop.CanWrite && childprop.PropertyType == prop.PropertyType)
                            childprop.SetValue(OBJ, prop.GetValue(obj));
                        else
                        {
                            // Reached when the types differ or the target is read-only or indexed.
                            // Only an Int32 target is filled, through Convert.ToInt32: a bool true
                            // becomes 1 and a null becomes 0. Every other mismatch leaves the
                            // target at its default.
                            if (childprop.PropertyType.Name == "Int32")
                            {
                                childprop.SetValue(OBJ, Convert.ToInt32(prop.GetValue(obj)));
                            }
                        }
                    }
                }
            }
            return OBJ;
        }

        /// <summary>
        /// Calling method should know the type i.e copy this list to this type 
        /// Method to copy properties and values from parent functional class to child. It copies list also.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static List<T> CopyToList<T>(IEnumerable<Object> list)
        {
            // Each item gets its own new T, and the output keeps the input order. Unlike CopyTo,
            // names match case-insensitively and only writable target properties are used.
            List<T> returnList = new List<T>();

            foreach (Object item in list)
            {
                Type sourceType = item.GetType();
                T OBJ = Activator.CreateInstance<T>();

                foreach (PropertyInfo prop in sourceType.GetProperties())
                {
                    foreach (PropertyInfo childprop in OBJ.GetType().GetProperties())
                    {
                        if (childprop.CanWrite && childprop.Name.ToLower() == prop.Name.ToLower())
                        {

                            // Types are compared by their short Name, so int? and DateTime? are
                            // both seen as "Nullable`1". Two nullable properties therefore count
                            // as the same type and go to the direct assignment below.
                            if (childprop.PropertyType.Name != prop.PropertyType.Name)
                            {
                                // Only these pairs convert: bool to int (true gives 1), int to or
                                // from a Nullable (a null gives 0), int to bool (0 gives false,
                                // anything else true), int or int? to string (5 gives "5"), and
                                // string to int ("5" gives 5, non-numeric text throws). Any other
                                // mismatched pair is skipped and keeps its default.
                                if (childprop.PropertyType.Name == "Int32" && prop.PropertyType.Name == "Boolean")
                                    childprop.SetValue(OBJ, Convert.ToInt32(prop.GetValue(item)));
                                else if (childprop.PropertyType.Name == "Int32" && prop.PropertyType.Name == "Nullable`1" || prop.PropertyType.Name == "Int32" && childprop.PropertyType.Name == "Nullable`1")
                                    childprop.SetValue(OBJ, Convert.ToInt32(prop.GetValue(item)));
                                else if (childprop.PropertyType.Name == "Boolean" && prop.PropertyType.Name == "Int32")
                                    childprop.SetValue(OBJ, Convert.ToBoolean(prop.GetValue(item)));
                                else if ((prop.PropertyType.Name == "Int32" || prop.PropertyType == typeof(int?)) && childprop.PropertyType.Name == "String")
                                    childprop.SetValue(OBJ, Convert.ToString(prop.GetValue(item)));
                                else if (prop.PropertyType.Name == "String" && childprop.PropertyType.Name == "Int32")
                                    childprop.SetValue(OBJ, Convert.ToInt32(prop.GetValue(item)));
                            }
                            else
                            {
                                childprop.SetValue(OBJ, prop.GetValue(item));
                            }
                        }
                    }
                }
                returnList.Add(OBJ);
            }
            return returnList;
        }

        /// <summary>
        /// Calling method should only pass type and new object. No need to pass the old object from the list
        /// Method to copy properties and values.
        /// It replaces the new object with based on option 1 the old object from the parent list 
        /// needs 2 parameter 
        /// 1. List to update
        /// 2. OBJ to be updated from list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static void UpdateList<T>(IEnumerable<Object> list, Object obj)
        {
            // The incoming object must have an ID property holding an int. Each list item's ID is
            // read the same way and unboxed with (int), so a missing ID or a non-int ID throws.
            Type sourceType = obj.GetType();
            Object objId = sourceType.GetProperty("ID").GetValue(obj, null);
            // Starts as a fresh T. If no ID matches, the copy below lands on this unattached
            // instance and no list item changes.
            T foundObj = Activator.CreateInstance<T>();
            foreach (Object item in list)
            {
                Object itemId = item.GetType().GetProperty("ID").GetValue(item, null);
                if ((int)objId == (int)itemId)
                {
                    // The matching list item itself is cast to T, so copying onto it changes the
                    // object held in the list in place.
                    foundObj = (T)item;
                    break;
                }
            }

            if (foundObj != null)
            {
                // Every property with the same name is assigned, with no check of writability or
                // type. A read-only or differently typed target therefore throws.
                foreach (PropertyInfo prop in sourceType.GetProperties())
                {
                    Type childType = foundObj.GetType();

                    foreach (PropertyInfo childprop in childType.GetProperties())
                    {
                        if (childprop.Name == prop.Name)
                        {
                            childprop.SetValue(foundObj, prop.GetValue(obj));
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Builds one T per row through GetItem, in row order; an empty table gives an empty list.
        /// </summary>
        public static List<T> ToList<T>(DataTable dt)
        {
            List<T> lst = new List<T>();

            foreach (DataRow dr in dt.Rows)
            {
                T item = GetItem<T>(dr);
                lst.Add(item);
            }

            return lst;
        }

        public static T GetItem<T>(DataRow dr)
        {
            Type temp = typeof(T);
            T obj = Activator.CreateInstance<T>();

            // For each column, T's properties are scanned for one whose name matches the column
            // name exactly. A DBNull cell is skipped, so that property keeps its default value.
            foreach (DataColumn column in dr.Table.Columns)
            {
                foreach (PropertyInfo pro in temp.GetProperties())
                {
                    if (pro.Name == column.ColumnName)
                    {
                        if (!dr.IsNull(column.ColumnName))
                        {
                            // Int32 and Int64 columns are narrowed with Convert.ToInt32, which
                            // throws for a long outside the int range. The matching property must
                            // accept an int.
                            if (column.DataType.Name == "Int64" || column.DataType.Name == "Int32")
                                pro.SetValue(obj, Convert.ToInt32(dr[column.ColumnName]), null);
                            else
                            {
                                // For other columns the property type decides the conversion.
                                // DateTime goes through Convert.ToDateTime. UserInfo is wrapped
                                // with only Id set from the cell text. Int32 is parsed from the
                                // text, so a string cell "12" gives 12. Anything else is assigned
                                // raw.
                                if (pro.PropertyType.Name == "DateTime")
                                    pro.SetValue(obj, Convert.ToDateTime(dr[column.ColumnName]), null);
                                else if (pro.PropertyType.Name == "UserInfo")
                                {
                                    UserInfo info = new UserInfo { Id = dr[column.ColumnName].ToString() };
                                    pro.SetValue(obj, info, null);
                                }
                                else if (pro.PropertyType.Name == "Int32")
                                    pro.SetValue(obj, Convert.ToInt32(dr[column.ColumnName].ToString()), null);
                                else
                                    pro.SetValue(obj, dr[column.ColumnName], null);
                            }
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            return obj;
        }

        public static void LogError(string error, string source, bool show = false)
        {
            // The error is recorded in two places: first through SyncResult.SaveError, then
            // appended to the JSON log file.
            SyncResult sync = new SyncResult()
            {
                EntityName = source,
                ErrorOccured = true,
                ErrorMessage = error
            };
            sync.SaveError();

            ErrorLog log = new ErrorLog
            {
                LogMessage = error,
                LogSource = source,
                LogDate = DateTime.Now
            };
            // The whole file is read, appended to and rewritten. If reading fails, GetErrorLogs
            // returns an empty list, and the rewrite leaves only this entry in the file.
            List<ErrorLog> lstErrors = GetErrorLogs();
            lstErrors.Add(log);
            string jsonLogs = JsonConvert.SerializeObject(lstErrors);
            // A write failure here is not caught and reaches the caller.
            File.WriteAllText(Globals.ErrorLogFilePath, jsonLogs);


            // The message box appears only when show is true, after both records above are
            // written.
            if (show)
            {
                frmMessageBox msg = new frmMessageBox()
                {
                    BoxTitle = "Inspection Management System",
                    Message = log.LogMessage,
                    SubmitText = "Ok, Got It"
                };
                msg.ShowDialog();
            }
        }

        public static List<ErrorLog> GetErrorLogs()
        {
            // A missing file, an unreadable file or malformed JSON all give an empty list. An
            // empty file, as ClearLogs leaves it, gives an empty list too.
            try
            {
                List<ErrorLog> lstLogs = new List<ErrorLog>();
                string getLogs = File.ReadAllText(Globals.ErrorLogFilePath);
                if (!string.IsNullOrEmpty(getLogs))
                    lstLogs = JsonConvert.DeserializeObject<List<ErrorLog>>(getLogs);

                return lstLogs;
            }
            catch (Exception)
            {
                return new List<ErrorLog>();
            }
        }

        public static bool ClearLogs()
        {
            try
            {
                // Empties the file rather than deleting it. On failure the exception message is
                // shown in a MessageBox and false is returned.
                File.WriteAllText(Globals.ErrorLogFilePath, "");
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }
        public static byte[] ImageToByte(System.Drawing.Image img)
        {
            byte[] byteArray = new byte[0];
            // ImageConverter encodes the image to bytes; its result replaces the empty array
            // assigned just above.
            byteArray = (byte[])(new ImageConverter()).ConvertTo(img, typeof(byte[]));
            return byteArray;
        }

        public static SyncDetail GetSyncInfo()
        {
            // Each Count(false) is taken as a total and each Count(unSync: true) as the part not
            // yet synced; synced means total minus not synced. Example: 10 inspection items with 2
            // unsynced, 4 meetings with 1 unsynced and no UTM items gives TotalItems 14 and
            // SyncedItems 11.
            SyncDetail syncInfo = new SyncDetail();
            int totalItems = new InspectionItem().Count(false);
            int notSyncedItems = new InspectionItem().Count(unSync: true);
            int totalUTMItems = new UTMInspectionDAL().Count(false);
            int notSyncedUTMItems = new UTMInspectionDAL().Count(unSync: true);
            int totalTCItems = new DailyMeetingDAL().Count(false);
            int notSyncedTCItems = new DailyMeetingDAL().Count(unSync: true);

            // UTM inspection counts are added to both totals.
            syncInfo.TotalItems = totalItems + totalTCItems + totalUTMItems;
            int notSynced = notSyncedItems + notSyncedTCItems + notSyncedUTMItems;
            syncInfo.SyncedItems = syncInfo.TotalItems - notSynced;


            int totalpics = new InspectionItemPictures().Count(false);
            int notsyncpics = new InspectionItemPictures().Count(unSync: true);
            int syncedPics = totalpics - notsyncpics;
            int containerpics = new ContainerEquipDAL().Count(false);
            int notsynccontainerpics = new ContainerEquipDAL().Count(unSync: true);
            int syncedContainerPics = containerpics - notsynccontainerpics;
            int tcpics = new DailyMeetingPictures().Count(false);
            int notsynctcpics = new DailyMeetingPictures().Count(unSync: true);
            int syncedtcPics = tcpics - notsynctcpics;

            // Item pictures combine inspection and meeting pictures. Container equipment pictures
            // are left out of this total and reported separately below.
            syncInfo.TotalItemPictures = totalpics + tcpics;
            syncInfo.SyncedItemPictures = syncedPics + syncedtcPics;

            syncInfo.TotalContainerEquip = containerpics;
            syncInfo.SyncedContainerEquip = syncedContainerPics;


            ///Get Damage/Deficiency Rules Synced
            syncInfo.TotalCorrectiveActions = new CorrectiveActions().Count(false);
            int notsyncactions = new CorrectiveActions().Count(unSync: true);
            syncInfo.SyncedCorrectiveActions = syncInfo.TotalCorrectiveActions - notsyncactions;


            // Corrective-action pictures follow the same total-minus-unsynced pattern.
            syncInfo.TotalCorrectiveActionPictures = new CorrectiveActionsPictures().Count(false);
            int notsyncedCorrectiveActionPictures = new CorrectiveActionsPictures().Count(unSync: true);
            syncInfo.SyncedCorrectiveActionPictures = syncInfo.TotalCorrectiveActionPictures - notsyncedCorrectiveActionPictures;


            return syncInfo;
        }

        /// <summary>
        /// OnLoad caching reads the whole image during EndInit, so the file is not held open
        /// afterwards. IgnoreImageCache forces a fresh read of the same URI. An empty url picks
        /// notfound.png in view mode and photoadd.png otherwise. Any failure returns photoadd.png
        /// without logging.
        /// </summary>
        public static BitmapImage GetBitmapImage_New(string url, bool view)
        {
            try
            {
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmapImage.UriSource = new Uri(string.IsNullOrEmpty(url) ? System.IO.Path.Combine(Environment.CurrentDirectory, "Assets", view ? "notfound.png" : "photoadd.png") : url, UriKind.RelativeOrAbsolute);
                bitmapImage.EndInit();
                return bitmapImage;
            }
            catch
            {
                return new BitmapImage(new Uri(System.IO.Path.Combine(Environment.CurrentDirectory, "Assets", "photoadd.png"), UriKind.RelativeOrAbsolute));
            }
        }
        public static BitmapImage GetBitmapImage(string url, bool view = false)
        {
            // A non-empty url must be an absolute URI, and no cache option is set. The placeholder
            // paths are built the same way as in GetBitmapImage_New.
            BitmapImage bitmapImage = new BitmapImage();
            try
            {
                bitmapImage.BeginInit();
                if (string.IsNullOrEmpty(url))
                {
                    if (view)
                        bitmapImage.UriSource = new Uri(Environment.CurrentDirectory + "\\Assets\\notfound.png", UriKind.RelativeOrAbsolute);
                    else
                        bitmapImage.UriSource = new Uri(Environment.CurrentDirectory + "\\Assets\\photoadd.png", UriKind.RelativeOrAbsolute);
                }
                else
                    bitmapImage.UriSource = new Uri(url, UriKind.Absolute);
                bitmapImage.EndInit();
            }
            catch (Exception ex)
            {
                LogError("Error loading image: " + ex.Message, " GetBitmapImage .Get()", false);
                // A new instance is created because BeginInit was already called on the failed
                // one. The failure itself is logged without a dialog.
                bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(Environment.CurrentDirectory + "\\Assets\\photoadd.png", UriKind.RelativeOrAbsolute);
                bitmapImage.EndInit();
            }

            return bitmapImage;
        }




        public static BitmapImage GetBitmapImage_Norrobex(string url, bool view)
        {
            // BeginInit runs once before the try and EndInit once after it, so the catch only has
            // to replace UriSource. Non-empty urls are sorted into three cases: a PDF, a web link,
            // or an image to load.
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    if (view)
                        bitmapImage.UriSource = new Uri(Environment.CurrentDirectory + "\\Assets\\notfound.png", UriKind.RelativeOrAbsolute);
                    else
                        bitmapImage.UriSource = new Uri(Environment.CurrentDirectory + "\\Assets\\photoadd.png", UriKind.RelativeOrAbsolute);
                }
                else
                {
                    // Check if the URL ends with .pdf (case insensitive)
                    if (url.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                    {
                        bitmapImage.UriSource = new Uri(Environment.CurrentDirectory + "\\Assets\\pdf.png", UriKind.RelativeOrAbsolute);
                    }
                    else if (Uri.IsWellFormedUriString(url, UriKind.Absolute) &&
                            (url.StartsWith("http", StringComparison.OrdinalIgnoreCase) ||
                             url.StartsWith("www", StringComparison.OrdinalIgnoreCase)))
                    {
                        bitmapImage.UriSource = new Uri(Environment.CurrentDirectory + "\\Assets\\link.png", UriKind.RelativeOrAbsolute);
                    }
                    else
                    {
                        bitmapImage.UriSource = new Uri(url, UriKind.Absolute);
                    }
                }
            }
            catch (Exception ex)
            {
                // After a failure the source falls back to the default image so EndInit can run.
                LogError(ex.Message, " Error GetBitmapImage .Get()", false);
                bitmapImage.UriSource = new Uri(Environment.CurrentDirectory + "\\Assets\\photoadd.png", UriKind.RelativeOrAbsolute);
            }
            bitmapImage.EndInit();
            return bitmapImage;
        }

        /// <summary>
        /// Scales by the smaller of the two ratios, so the result fits inside size and keeps its
        /// aspect ratio. Example: 400x200 into 100x100 gives ratios 0.25 and 0.5, picks 0.25, and
        /// produces 100x50. The same rule enlarges small images.
        /// </summary>
        public static System.Drawing.Image resizeImage(System.Drawing.Image imgToResize, System.Windows.Size size)
        {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;

            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            nPercentW = ((float)size.Width / sourceWidth);
            nPercentH = ((float)size.Height / sourceHeight);

            if (nPercentH < nPercentW)
                nPercent = nPercentH;
            else
                nPercent = nPercentW;

            // Sizes are truncated toward zero, so a very small target can give a width or height
            // of 0, which new Bitmap rejects.
            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);

            Bitmap b = new Bitmap(destWidth, destHeight);
            Graphics g = Graphics.FromImage(b);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;

            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            // Only the Graphics object is disposed; the caller owns the returned Bitmap, and the
            // source image is left as it is.
            g.Dispose();

            return b;
        }
    

        /// <summary>
        /// Writes the three values to the settings file as JSON, replacing its contents; the
        /// password is stored as passed in. Any failure returns false without logging.
        /// </summary>
        public static bool SaveAppSettings(string _userName, string _password, string _server)
        {
            try
            {
                AppSettings appSettings = new AppSettings();
                appSettings.UserName = _userName;
                appSettings.Password = _password;
                appSettings.ServerUrl = _server;

                string settingsData = JsonConvert.SerializeObject(appSettings);
                File.WriteAllText(Globals.SettingsFilePath, settingsData);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns null if the file is missing or unreadable or the JSON cannot be parsed, so
        /// callers must check for null.
        /// </summary>
        public static AppSettings GetAppSettings()
        {
            try
            {
                string getSettings = File.ReadAllText(Globals.SettingsFilePath);

                AppSettings settingsData = JsonConvert.DeserializeObject<AppSettings>(getSettings);
                return settingsData;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public static void LoadVersionInfo()
        {
            // Copies three persisted user settings into VersionCheckInfo; no version check over
            // the network happens here.
            VersionCheckInfo.IsLatest = Properties.Settings.Default.IsLatest;
            VersionCheckInfo.LatestVersion = Properties.Settings.Default.LatestVersion;
            VersionCheckInfo.ErrorMessage = Properties.Settings.Default.ErrorMessage;
        }

        /// <summary>
        /// Downloads an image from the specified URL and returns its byte array.
        /// Uses the shared _httpClient.
        /// </summary>
        public static async Task<byte[]> DownloadLogoImageAsync(string imageUrl)
        {
            // Returns null for blank or non-absolute input, for a non-success status code, or for
            // any exception, which is logged without a dialog. Only a successful response yields
            // the bytes.
            try
            {
                if (string.IsNullOrWhiteSpace(imageUrl))
                    return null;

                // Validate URI
                if (!Uri.TryCreate(imageUrl, UriKind.Absolute, out Uri uri))
                    return null;

                // Download the image using the shared HttpClient
                HttpResponseMessage response = await _httpClient.GetAsync(uri);
                if (!response.IsSuccessStatusCode)
                    return null;

                return await response.Content.ReadAsByteArrayAsync();
            }
            catch (Exception ex)
            {
                // Log the error
                LogError(ex.Message, "DownloadLogoImageAsync", false);
                return null;
            }
        }

        /// <summary>
        /// Synchronous wrapper that calls DownloadLogoImageAsync().
        /// </summary>
        public static byte[] DownloadLogoImage(string imageUrl)
        {
            try
            {
                // Blocks the calling thread until the download completes. GetAwaiter().GetResult()
                // surfaces the original exception rather than an AggregateException.
                return DownloadLogoImageAsync(imageUrl).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                LogError(ex.Message, "DownloadLogoImage", false);
                return null;
            }
        }
    }
}
