/*
 * Moves data between the local SQLite store and the web API so inspectors can work offline. Upload
 * methods read pending local records through a DAL object, check connectivity by ping, and then
 * post or report those records. Download methods compare the local count from FetchLatest with the
 * count the API returns, and upsert the remote list only when the server has more. OfflineSync
 * runs the upload steps in a fixed order. Each method shares the api base URL, the _tokenModel
 * token and loggedInspector, and wraps any failure in a new Exception whose message starts with a
 * step name.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using ApiManager.Response;
using ApiManager;
using LiftingGear_Windows.ViewModels;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Data.Common;
using RestSharp;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        #region Save SuspectAreaData
        /// <summary>
        /// Uploads locally pending suspect areas one request at a time, then flags as integrated
        /// the rows the server echoes back. It returns true only when rows were pending and the
        /// ping succeeded. It returns false when nothing was pending or the machine was offline. A
        /// failure part-way stops the loop: rows sent earlier keep their new status and the later
        /// rows stay pending.
        /// </summary>
        public async Task<bool> SaveSuspectAreaData()
        {
            var status = false;
            try
            {
                OnCompleteOfferDAL prpDAL = new OnCompleteOfferDAL();
                // With zero TotalRecords the method returns false at once, without pinging or
                // calling the API.
                var suspResponse = await prpDAL.FetchAllLevelSuspectAreasByInspectorId();

                if (suspResponse.TotalRecords > 0)
                {
                    // Connectivity is checked once, before the loop, not again for each record.
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {                        
                        foreach (var SuspRecord in suspResponse.SuspectAreasList)
                        {
                            // A new client and request are built for every record, so each suspect
                            // area is its own POST to SaveSuspectArea.
                            var SAUrl = api.BaseUrl + "SuspectAreaApi/SaveSuspectArea";
                            var client = new RestClient(SAUrl);
                            client.Timeout = -1;
                            var Crequest = new RestRequest(Method.POST);

                            // The bearer token is read from _tokenModel, so a login must have set
                            // it before this runs.
                            Crequest.AddHeader("Authorization", "Bearer " + _tokenModel.AccessToken);
                            Crequest.AddHeader("Content-Type", "application/json");

                            // The local record is mapped to SuspectAreaModel before it is
                            // serialized, so the body carries that model's shape rather than the
                            // DAL row's.
                            var SARequest = ObjectMapper.Mapper.Map<SuspectAreaModel>(SuspRecord);
                            var reqBody = Newtonsoft.Json.JsonConvert.SerializeObject(SARequest);

                            Crequest.AddParameter("application/json", reqBody, ParameterType.RequestBody);
                            // Each request is awaited before the next one starts, so records go
                            // out strictly in list order.
                            IRestResponse restResponse = await client.ExecuteAsync(Crequest);

                            // An empty or non-JSON body makes deserialization return null or
                            // throw. The Count call below then fails, and the catch turns that
                            // into a "SaveSuspectAreaData:" exception.
                            var saveResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<SuspectAreaResponse>(restResponse.Content);

                            if (saveResponse.SuspectAreasList.Count() > 0)
                            {
                                // Only the SADetailId values the server returned are flagged. A
                                // record the server leaves out of its reply stays pending and is
                                // sent again on the next sync.
                                await prpDAL.UpdateSuspectAreaIntegrationStatus(saveResponse.SuspectAreasList.Select(x => x.SADetailId).ToList());
                            }
                        }

                        // The result is set once the whole loop has finished, even if some replies
                        // carried no ids.
                        status = true;

                        int n = 0;
                        // Dispatcher.CurrentDispatcher is the dispatcher of whichever thread runs
                        // this line, so Invoke runs the notification synchronously on that thread.
                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{suspResponse.TotalRecords} SuspectAreas Saved Successfully.", true);
                        });
                    }
                }
                

            }
            catch (Exception ex)
            {
                throw new Exception("SaveSuspectAreaData: " + ex.Message);
            }

            return status;
        }
        #endregion

        #region Save Corrective Action Status Data
        /// <summary>
        /// Returns true when the local store holds corrective action results for the inspector and
        /// the ping succeeds, after showing a notification with their total. Otherwise it returns
        /// false.
        /// </summary>
        public async Task<bool> SaveSorActionStatus()
        {
            var status = false;
            try
            {
                InspectionItemDAL prpDAL = new InspectionItemDAL();

                // This DAL call is synchronous, so it runs on the caller's thread before any
                // await.
                var corStatusResponse = prpDAL.FetchAllInspectionResultsCorrectiveActionsByInspectorId();

                if (corStatusResponse.TotalRecords > 0)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        int n = 0;
                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{corStatusResponse.TotalRecords} Corrective Action Status Saved Successfully.", true);
                        });

                        status = true;
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("SaveSuspectAreaData: " + ex.Message);
            }

            return status;
        }
        #endregion

        #region Save AssetInventoryData
        /// <summary>
        /// Counts the time sheet asset inventory rows held for the inspector. When there are any
        /// and the ping succeeds, it shows a notification with the total and returns true;
        /// otherwise it returns false.
        /// </summary>
        public async Task<bool> SaveAssetInventoryData()
        {
            var status = false;
            try
            {
                TimeSheetAssetInventoryDAL prpDAL = new TimeSheetAssetInventoryDAL();
                var AssetInvResponse = prpDAL.FetchAllTimeSheetAssetInventoryByInspectorId();

                if (AssetInvResponse.TotalRecords > 0)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        int n = 0;
                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{AssetInvResponse.TotalRecords} Asset Inventory Saved Successfully.", true);
                        });

                        status = true;
                    }
                }
                

            }
            catch (Exception ex)
            {
                throw new Exception("SaveAssetInventoryData: " + ex.Message);
            }

            return status;
        }
        #endregion

        #region Save RACategoryData
        /// <summary>
        /// Download direction: FetchLatest gives a local count and SyncDownRAData gives the server
        /// list. Only when the server list is longer and a ping succeeds is the whole list
        /// upserted. For example, local 10 and server 12 upserts all 12 rows and returns true;
        /// local 12 and server 12 does nothing and returns false.
        /// </summary>
        public async Task<bool> SaveRACategoryData()
        {
            var status = false;
            try
            {
                RACategoryDAL prpDAL = new RACategoryDAL();
                var raStatusResponse = prpDAL.FetchLatest();

                // The server list is requested before the connectivity check, so an offline run
                // still makes this call. A null response makes the comparison below throw, which
                // the catch wraps.
                RACategoryListResponse? RACategoryResponse = await prpDAL.SyncDownRAData();

                // Only a strictly larger server count triggers an update. Equal or smaller counts
                // leave the local table as it is, even if its contents differ.
                if (raStatusResponse < RACategoryResponse.RACategories.Count)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        #region Load Categories
                        // Upsert receives the full server list, not only the rows missing locally.
                        await prpDAL.Upsert(RACategoryResponse.RACategories);
                        #endregion

                        int n = 0;
                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{RACategoryResponse.RACategories.Count} RACategory Records Saved Successfully.", true);
                        });
                        status = true;
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("SaveRACategoryData: " + ex.Message);
            }

            return status;
        }
        #endregion

        #region Save SaveRAEquipTypeData
        /// <summary>
        /// Same count-then-upsert download as the RA categories, for equipment types. The local
        /// count is compared with the length of the RAEquipTypes list.
        /// </summary>
        public async Task<bool> SaveRAEquipTypeData()
        {
            var status = false;
            try
            {
                RAEquipTypeDAL prpDAL = new RAEquipTypeDAL();
                var raTypeStatusResponse = prpDAL.FetchLatest();

                RAEquipTypeListResponse? raEquipTypeResponse = await prpDAL.SyncDownRAEquipTypeData();

                if (raTypeStatusResponse < raEquipTypeResponse.RAEquipTypes.Count)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        #region Load RAEquipType
                        await prpDAL.Upsert(raEquipTypeResponse.RAEquipTypes);
                        #endregion

                        int n = 0;
                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{raEquipTypeResponse.RAEquipTypes.Count} RA Equip Type Records Saved Successfully.", true);
                        });
                        status = true;
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("SaveRAEquipTypedata: " + ex.Message);
            }

            return status;
        }
        #endregion
        #region SaveCraneLifingMedia
        /// <summary>
        /// Counts the inspection items returned by FetchByInspectorId. When there are any and the
        /// ping succeeds, it shows a notification with the total and returns true.
        /// </summary>
        public async Task<bool> SaveCraneLifingMedia()
        {
            var status = false;
            try
            {
                InspectionItemDAL prpDAL = new InspectionItemDAL();
                var CraneLifingResponse = prpDAL.FetchByInspectorId();
                if (CraneLifingResponse.TotalRecords > 0)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        int n = 0;
                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{CraneLifingResponse.TotalRecords} Crane Lifting Media Saved Successfully.", true);
                        });
                        status = true;
                    }
                }
                

            }
            catch (Exception ex)
            {
                throw new Exception("SaveCraneLifingMedia: " + ex.Message);
            }

            return status;
        }
        #endregion

        #region UtiItems
        /// <summary>
        /// Same count-then-upsert download for UTI items. The local count is compared with
        /// ItemsList.Count, and the full list is upserted when the server has more.
        /// </summary>
        public async Task<bool> SaveUtiItems()
        {
            var status = false;
            try
            {
                UTIItemsDAL prpDAL = new UTIItemsDAL();
                var utiItemsResponse = prpDAL.FetchLatest();

                UTIItemsListResponse? utisResponse = await prpDAL.SyncDownItems();

                if (utiItemsResponse < utisResponse.ItemsList.Count)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        #region Load UTIItems
                        await prpDAL.Upsert(utisResponse.ItemsList);
                        #endregion

                        int n = 0;
                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{utisResponse.ItemsList.Count} UTI Items Saved Successfully.", true);
                        });
                        status = true;
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("SaveUtiData: " + ex.Message);
            }

            return status;
        }
        #endregion

        #region Inspection Result Options
        /// <summary>
        /// Downloads inspection result options. It differs from PopulateInspectionResultOptions
        /// only in the comparison: here the local count is tested against the list length, while
        /// the notification shows TotalRecords.
        /// </summary>
        public async Task<bool> SaveInspectionResultOptions()
        {
            var status = false;
            try
            {
                InspectionResultOptionDAL prpDAL = new InspectionResultOptionDAL();
                var inspResultOptionResponse = prpDAL.FetchLatest();

                InspectionResultOptionListResponse? inspResultOptionsResponse = await prpDAL.SyncDownOptions();

                if (inspResultOptionResponse < inspResultOptionsResponse.InspectionResultOptionList.Count)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        #region Load InspectionResultOption
                        await prpDAL.Upsert(inspResultOptionsResponse.InspectionResultOptionList);
                        #endregion

                        int n = 0;
                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{inspResultOptionsResponse.TotalRecords} Inspection Options Saved Successfully.", true);
                        });
                        status = true;
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("SaveInspectionResultOptions: " + ex.Message);
            }

            return status;
        }
        #endregion

        #region Offline Sync

        /// <summary>
        /// Returns "failed" when the ping fails and "sync all" otherwise. Uploads run only when at
        /// least one inspection is not yet integrated, in this order: asset inventory, crane
        /// lifting media, a bulk post of non-integrated inspection items, then suspect areas. An
        /// exception in any step stops the steps after it. It is rethrown with the step's message
        /// text, which already carries that step's prefix.
        /// </summary>
        public async Task<string> OfflineSync()
        {
            var status = "";

            try
            {
                bool hasInternet = InternetChecker.CheckForInternetConnection();
                if (hasInternet)
                {
                    InspectionDAL dal = new InspectionDAL();
                    // This gate holds back every upload below, even pending suspect areas or asset
                    // rows, while no inspection is waiting to be integrated.
                    var inspectionList = dal.FetchNotIntegratedLatest();
                    if (inspectionList.TotalRecords > 0)
                    {
                        await SaveAssetInventoryData();
                        await SaveCraneLifingMedia();
                        status = "SaveCraneLifingMedia";
                        InspectionItemDAL prpDal2 = new InspectionItemDAL();
                        // Only inspection items not yet integrated are collected, and the bulk
                        // post is skipped when there are none.
                        var inspectionItem = prpDal2.FetchAllNotIntegratedInspectionItems();

                        if (inspectionItem.TotalRecords > 0)
                        {
                            // IntegrateInspections rewrites the items in this list in place before
                            // posting them.
                            await IntegrateInspections(inspectionItem.InspectionItemList);
                        }
                        

                        OnCompleteOfferDAL prpDal = new OnCompleteOfferDAL();
                        // Suspect areas are fetched here only to decide whether to call
                        // SaveSuspectAreaData, which fetches them again itself.
                        var suspResponse = await prpDal.FetchAllLevelSuspectAreasByInspectorId();
                        if (suspResponse.TotalRecords > 0)
                        {
                            await SaveSuspectAreaData();
                        }
                    }
                    // This is reached whether or not the pending-inspection branch ran, so "sync
                    // all" means only that a connection was present.
                    status = "sync all";
                }
                else
                {
                    status = "failed";
                }
                
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return status;
        }

        /// <summary>
        /// Sends every pending inspection item in one POST, after rewriting each one in place into
        /// create form. Local ids are zeroed, and the local item id is kept in
        /// InspectionItemReference. If the response is not successful, the method returns quietly
        /// and the integration status stays unchanged, so those items are picked up again by the
        /// next sync. On success it calls UpdateIntegrationStatus. The caller's list no longer
        /// holds the local ids afterwards.
        /// </summary>
        private static async Task IntegrateInspections(List<InspectionItemModel> inspectionItem)
        {
            try
            {
                bool hasInternet = InternetChecker.CheckForInternetConnection();
                if (hasInternet)
                {
                    // One client and request serve the whole batch, unlike the per-record posts
                    // used for suspect areas.
                    var ItemsUrl = api.BaseUrl + "InspectionItemApi/BulkInspectionItemCreateView";
                    var ItemsClient = new RestClient(ItemsUrl);
                    ItemsClient.Timeout = -1;
                    var ItemsRequest = new RestRequest(Method.POST);

                    ItemsRequest.AddHeader("Authorization", "Bearer " + _tokenModel.AccessToken);
                    ItemsRequest.AddHeader("Content-Type", "application/json");

                    foreach (var item in inspectionItem)
                    {
                        // Copies the view code and category into the fields serialized for the
                        // API: InspectionCodeView into InspectionCode, and EquipmentCategory into
                        // EquipmentType.
                        item.InspectionCode = item.InspectionCodeView;
                        item.EquipmentType = item.EquipmentCategory;
                        // A status of zero or less is sent as 2, and positive values pass through.
                        // For example, -1 becomes 2, while 3 stays 3.
                        item.Status = item.Status <= 0 ? 2 : item.Status;

                        // Type and equipment status are sent as empty strings, whatever they held
                        // locally.
                        item.InspectionType = "";
                        item.EquipmentStatus = "";
                        // The local id must be copied before the next line zeroes it. Reversing
                        // the two lines would send a reference of 0.
                        item.InspectionItemReference = Convert.ToInt64(item.InspectionItemId);
                        item.InspectionItemId = 0;
                        item.InspectionId = 0;
                        item.EditedBy = 0;
                        // EditedDatetime becomes the local time of the upload, not of the original
                        // edit.
                        item.EditedDatetime = DateTime.Now;

                        // Nested objects are reset only when present, so a null child is sent as
                        // null.
                        if (item.ContainerEquipment != null)
                        {
                            item.ContainerEquipment.InspectionItemId = 0;
                            item.ContainerEquipment.ContainerEquipmentId = 0;
                        }

                        if (item.InspectionResultsModel != null)
                        {
                            item.InspectionResultsModel.InspectionItemId = 0;
                            item.InspectionResultsModel.InspectionResultId = 0;
                            // The detail model is left out of the body entirely.
                            item.InspectionResultsModel.InspectionResultsDetailModel = null;


                            if (item.InspectionResultsModel.CorrectiveActions != null)
                            {
                                item.InspectionResultsModel.CorrectiveActions.CorrectiveActionsId = 0;
                                item.InspectionResultsModel.CorrectiveActions.InspectionResultId = 0;
                                item.InspectionResultsModel.CorrectiveActions.InspectionItemId = 0;

                                if (item.InspectionResultsModel.CorrectiveActions.CorrectiveActionsPictures != null)
                                {
                                    // Corrective action pictures lose both ids, so the server
                                    // treats them as new rows.
                                    item.InspectionResultsModel.CorrectiveActions.CorrectiveActionsPictures.ForEach(x =>
                                    {
                                        x.CorrectiveActionsPictureId = 0;
                                        x.CorrectiveActionsId = 0;
                                    });
                                }
                            }

                            if (item.InspectionResultsModel.InspectionResultPicturesList != null)
                            {
                                item.InspectionResultsModel.InspectionResultPicturesList.ForEach(x =>
                                {
                                    x.InspectionResultPictureId = 0;
                                    x.InspectionResultId = 0;
                                    x.InspectionItemId = 0;
                                    // Each result picture takes the parent item's serial number.
                                    x.SerialNumber = item.SerialNumber;
                                });
                                // An empty picture list, or a null Image on the first picture,
                                // gives "".
                                item.InspectionResultsModel.InspectionResultPictures = item.InspectionResultsModel.InspectionResultPicturesList.Select(obj => obj.Image).FirstOrDefault()?? "";
                            }
                        }
                    }

                    // The list is serialized once, after every item has been rewritten.
                    var itemsBody = Newtonsoft.Json.JsonConvert.SerializeObject(inspectionItem);

                    ItemsRequest.AddParameter("application/json", itemsBody, ParameterType.RequestBody);
                    IRestResponse itemsResponse = await ItemsClient.ExecuteAsync(ItemsRequest);
                    // RestSharp reports an error status or a transport failure through
                    // IsSuccessful rather than by throwing. Both paths leave without a
                    // notification or a status update.
                    if (!itemsResponse.IsSuccessful)
                    {
                        return;
                    }

                    int n = 0;
                    Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                    {
                        new Alerts().ShowNotification($"{n}/{inspectionItem.Count} Inspections Synced Successfully.", true);
                    });
                    InspectionDAL prpDAL = new InspectionDAL();
                    // UpdateIntegrationStatus takes no arguments, so the DAL alone decides which
                    // inspections it marks, not the list sent here.
                    prpDAL.UpdateIntegrationStatus();

                }

            }
            catch (Exception ex)
            {
                throw new Exception("IntegrateInspections: " + ex.Message);
            }
        }
        #endregion

        #region Get All Masters From Api and store in DataBase


        #region Locations

        /// <summary>
        /// Download direction for locations. When the server's TotalRecords exceeds the local count
        /// and the ping succeeds, it upserts the list and returns true. It returns false when
        /// offline or when the counts give no reason to update. On failure it writes the chain of
        /// inner messages to the console before throwing.
        /// </summary>
        public async Task<bool> SaveLocationsInSQLite()
        {
            var InguestLocations = false;
            try
            {
                LocationDAL prpDAL = new LocationDAL();
                var locResponse = prpDAL.FetchLatest();

                // The server is asked for locations before the ping, so this call is made even
                // when offline.
                LocationsResponse? getLocResponse = await prpDAL.ReSyncDown();

                if (locResponse < getLocResponse.TotalRecords)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        // An empty server list skips the upsert, but the notification and the true
                        // result still follow.
                        if (getLocResponse.LocationList.Any())
                        {
                            prpDAL.UpsertLocation(getLocResponse.LocationList);
                        }

                        int n = 0;

                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{getLocResponse.TotalRecords} Locations Fetched Successfully.", true);
                        });

                        InguestLocations = true;
                    }

                    else
                    {
                        InguestLocations = false;
                    }

                }

            }
            catch (Exception ex)
            {
                Exception? innerException = ex.InnerException;

                // The loop walks the InnerException chain from outermost to innermost and writes
                // each message. Only the outer message goes into the new exception.
                while (innerException != null)
                {
                    Console.WriteLine($"Inner Exception: {innerException.Message}");
                    innerException = innerException.InnerException;
                }
                throw new Exception("SaveApiDataInSQLite Locations: " + ex.Message);

            }
            return InguestLocations;
        }
        #endregion

        #region DailyMeeting

        /// <summary>
        /// Downloads daily meetings when the server's TotalRecords exceeds the local count and the
        /// ping succeeds. It upserts the meetings, then collects the pictures of every meeting and
        /// upserts them. It then fetches work scopes and stores them through ProjectPlanningDAL.
        /// Pictures and work scopes are loaded only when the meeting list is non-empty. The console
        /// logging and wrapping on failure match the locations sync.
        /// </summary>
        public async Task<bool> SaveDailyMeetingInSQLite()
        {
            var InguestDailyMeeting = false;
            try
            {
                DailyMeetingDAL prpDAL = new DailyMeetingDAL();
                var dailyMResponse = prpDAL.FetchLatest();

                DailyMeetingResponse? getDailyResponse = await prpDAL.SyncDownDailyMeeting();

                if (dailyMResponse < getDailyResponse.TotalRecords)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        if (getDailyResponse.DailyMeetingList.Any())
                        {
                            // Meetings are written before their pictures.
                            await prpDAL.UpsertDailyMeeting(getDailyResponse.DailyMeetingList);

                            if (getDailyResponse.DailyMeetingList.Any())
                            {
                                #region Load DailyMeetingList Pictures

                                var dailyMeetingPics = new List<DailyMeetingPicturesModel>();
                                foreach (var dm in getDailyResponse.DailyMeetingList)
                                {
                                    // A meeting whose DailyMeetingPicturesList is null makes
                                    // AddRange throw ArgumentNullException, which ends in the
                                    // catch below.
                                    dailyMeetingPics.AddRange(dm.DailyMeetingPicturesList);
                                }

                                if (dailyMeetingPics.Any())
                                {
                                    // All pictures from all meetings go to
                                    // UpsertDailyMeetingPhotos in one call.
                                    await prpDAL.UpsertDailyMeetingPhotos(dailyMeetingPics);
                                }

                                int totalDMPics = 0;
                                Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                                {
                                    new Alerts().ShowNotification($"{totalDMPics}/{dailyMeetingPics.Count} Daily Meeting Pictures Fetched Successfully.", true);
                                });

                                #endregion
                            }

                            #region Load WorkScopes
                            if (getDailyResponse.DailyMeetingList.Any())
                            {
                                var workScopeResponse = new WorkScopeListResponse();
                                // The new empty WorkScopeListResponse is replaced straight away by
                                // the awaited server result.
                                workScopeResponse = await prpDAL.SyncDownWorkScope();
                                ProjectPlanningDAL PpDAL = new ProjectPlanningDAL();
                                if (workScopeResponse.DailyWorkScopeList.Any())
                                {
                                    // Work scopes are written through ProjectPlanningDAL rather
                                    // than DailyMeetingDAL.
                                    await PpDAL.UpsertPpWorkScope(workScopeResponse.DailyWorkScopeList);
                                }

                                int totalDWS = 0;
                                Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                                {
                                    new Alerts().ShowNotification($"{totalDWS}/{workScopeResponse.DailyWorkScopeList.Count} Project Planning (Work Scope) Fetched Successfully.", true);
                                });
                            }
                            #endregion
                        }

                        else if (dailyMResponse > getDailyResponse.TotalRecords)
                        {
                            #region Work Scope Push
                            InguestDailyMeeting = false;
                            #endregion
                        }
                    
                        int n = 0;

                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{getDailyResponse.TotalRecords} Daily Meetings Fetched Successfully.", true);
                        });

                        InguestDailyMeeting = true;
                    }

                    else
                    {
                        InguestDailyMeeting = false;
                    }

                }

            }
            catch (Exception ex)
            {
                Exception? innerException = ex.InnerException;

                while (innerException != null)
                {
                    Console.WriteLine($"Inner Exception: {innerException.Message}");
                    innerException = innerException.InnerException;
                }
                throw new Exception("SaveApiDataInSQLite Daily Meeting: " + ex.Message);
            }
            return InguestDailyMeeting;
        }
        #endregion


        /// <summary>
        /// Hands the whole download to SyncDownUTGVisualInspection, with no local count comparison
        /// or ping here. Exceptions are logged and wrapped the same way as in the locations sync.
        /// </summary>
        public async Task<bool> SaveUTGVisualInspectionDataSQLite()
        {
            var status = false;
            try
            {
                UTGVisualInspectionDAL prpDAL = new UTGVisualInspectionDAL();
                 await prpDAL.SyncDownUTGVisualInspection();
            }
            catch (Exception ex)
            {
                Exception? innerException = ex.InnerException;

                while (innerException != null)
                {
                    Console.WriteLine($"Inner Exception: {innerException.Message}");
                    innerException = innerException.InnerException;
                }
                throw new Exception("SaveUTGVisualInspectionDataSQLite: " + ex.Message);

            }

             return status;
            
        }

        #region SOPS
        /// <summary>
        /// Downloads SOPs when the server's TotalRecords exceeds the local count and the ping
        /// succeeds. It stores SOPListSimple, the list the response carries for upsert.
        /// </summary>
        public async Task<bool> SaveSOPsInSQLite()
        {
            var saveSOPsStatus = false;
            try
            {
                SOPDAL prpDAL = new SOPDAL();
                var sopStatusResponse = prpDAL.FetchLatest();

                SOPListResponse? sopResponse = await prpDAL.SyncDownSOPs();

                if (sopStatusResponse < sopResponse.TotalRecords)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        #region Load SOPs
                        await prpDAL.UpsertSOPs(sopResponse.SOPListSimple);
                        #endregion

                        int n = 0;
                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{sopResponse.TotalRecords} SOPs Saved Successfully.", true);
                        });
                        saveSOPsStatus = true;

                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("SaveApiDataInSQLite SOPs: " + ex.Message);

            }

            return saveSOPsStatus;
        }
        #endregion

        #region PopulateInspectionResultOptions
        /// <summary>
        /// Same download of inspection result options as SaveInspectionResultOptions. Here the
        /// local count is compared with the server's TotalRecords instead of the list length, so
        /// the two can decide differently when those numbers disagree.
        /// </summary>
        public async Task<bool> PopulateInspectionResultOptions()
        {
            var saveStatus = false;
            try
            {
                InspectionResultOptionDAL prpDAL = new InspectionResultOptionDAL();
                var ispStatusResponse = prpDAL.FetchLatest();

                InspectionResultOptionListResponse? inspResultOptionResponse = await prpDAL.SyncDownOptions();

                if (ispStatusResponse < inspResultOptionResponse.TotalRecords)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        #region Load InspectionResultOptions
                        await prpDAL.Upsert(inspResultOptionResponse.InspectionResultOptionList);
                        #endregion

                        int n = 0;
                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{inspResultOptionResponse.TotalRecords} Inspection Options Saved Successfully.", true);
                        });
                        saveStatus = true;
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("PopulateInspectionResultOptions: " + ex.Message);
            }

            return saveStatus;
        }
        #endregion

        #region Pictures
        /// <summary>
        /// For each picture the DAL reports as not uploaded, passes its id, bytes, URL and
        /// reference ids to UpdateProgress. The calls are awaited one at a time, so a failure
        /// leaves the remaining pictures untouched until the next run.
        /// </summary>
        public async Task<bool> SavePictures()
        {
            var status = false;
            try
            {
                PictureDAL prpDAL = new PictureDAL();
                // With an empty Pictures list, nothing is pinged or sent.
                var pictureRecords = prpDAL.FetchUnUploadPics();
                if (pictureRecords.Pictures.Count > 0)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        foreach (var Record in pictureRecords.Pictures)
                        {
                            byte[] attachment = Record.Attachment;
                            await prpDAL.UpdateProgress(Record.PicId, attachment, Record.Url, Record.ReferenceId, Record.ParentReferenceId, Record.PageReference);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("SavePictures: " + ex.Message);
            }

            return status;
        }
        #endregion

        #region AllUploadedFiles
        /// <summary>
        /// Fetches the uploaded-file list for the current _tokenModel.InspectionId when online and
        /// shows a success notification. When offline it shows a failure notification instead of
        /// throwing.
        /// </summary>
        public async Task<bool> GetUploadedFiles()
        {
            var status = false;
            try
            {
                PictureDAL pictureDAL = new PictureDAL();
                
                bool hasInternet = InternetChecker.CheckForInternetConnection();
                if (hasInternet)
                {
                    var items = await pictureDAL.GetUploadsFilesByIpnectionId(_tokenModel.InspectionId);
                    Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                    {
                        new Alerts().ShowNotification($"{_tokenModel.InspectionId} All Uploaded Files for this Inspection are fetched successfully.", true);
                    });
                }
                else
                {
                    Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                    {
                        new Alerts().ShowNotification($"{_tokenModel.InspectionId} Failed to Process.", true);
                    });
                }

            }
            catch (Exception ex)
            {
                throw new Exception("GetUploadedFiles: " + ex.Message);
            }

            return status;
        }
        #endregion

        #region IRATA Hours
        /// <summary>
        /// Counts the IRATA hours rows stored for loggedInspector. When there are any and the ping
        /// succeeds, it shows a notification naming the inspector and returns true. loggedInspector
        /// must be set before the call.
        /// </summary>
        public async Task<bool> SaveIRATAHours()
        {
            var saveStatus = false;
            try
            {
                IRATAHoursDAL irataDAL = new IRATAHoursDAL();
                var irataHoursResponse = irataDAL.Fetch(loggedInspector.InspectorId);

                if (irataHoursResponse.TotalRecords > 0)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        int n = 0;
                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{irataHoursResponse.TotalRecords} IRATA Hours Saved Successfully for " + loggedInspector.InspectorName + ".", true);
                        });
                        saveStatus = true;
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("SaveIRATAHours: " + ex.Message);
            }

            return saveStatus;
        }

        #endregion

        #region TimeSheet
        /// <summary>
        /// The time sheets are gated on TotalRecords, while the notification shows the length of
        /// TimeSheetList.
        /// </summary>
        public async Task<bool> SaveTimeSheets()
        {
            var saveStatus = false;
            try
            {
                TimeSheetDAL timesheetDAL = new TimeSheetDAL();
                var timeSheetResponse = timesheetDAL.FetchLatest();

                if (timeSheetResponse.TotalRecords > 0)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        int n = 0;
                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{timeSheetResponse.TimeSheetList.Count} Time Sheets Saved Successfully.", true);
                        });
                        saveStatus = true;
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("SaveTimeSheets: " + ex.Message);
            }

            return saveStatus;
        }
        #endregion

        #region TimeSheetAssets

        /// <summary>
        /// Works in place on AllApiRecords.AllTimeSheets. It converts the start and end date and
        /// time strings to MySQL form and posts the list to CalculateTimesheetHoursAsync. When the
        /// reply text contains "StatusCode", it reads four hour values per sheet from a dynamic
        /// JSON object and formats the dates and times back to display form. It returns true in
        /// every case that does not throw, including offline or a null list.
        /// </summary>
        public async Task<bool> CalculateTimesheetHours()
        {
            bool hasInternet = InternetChecker.CheckForInternetConnection();

            var allTimeSheets = AllApiRecords.AllTimeSheets;


            if (hasInternet && allTimeSheets != null)
            {
                foreach (TimeSheetModel ts in allTimeSheets)
                {
                    allTimeSheets.ToList().ForEach(t =>
                    {
                        // FromString parses the stored text, and ToMysqlString turns it into the
                        // form the hours API receives.
                        t.WorkStartDate = DateTimeExtensions.FromString(t.WorkStartDate).ToMysqlString();
                        t.WorkEndDate = DateTimeExtensions.FromString(t.WorkEndDate).ToMysqlString();
                        t.WorkStartTime = TimeExtensions.FromString(t.WorkStartTime).ToMysqlString();
                        t.WorkEndTime = TimeExtensions.FromString(t.WorkEndTime).ToMysqlString();
                    });

                    // The whole list is posted in one request.
                    var result = await ApiMethod.CalculateTimesheetHoursAsync(allTimeSheets.ToList());

                    // The null-conditional chain makes a missing Content evaluate to false. Any
                    // reply without "StatusCode" in its text leaves the strings in MySQL form.
                    if (result.Content?.ToString()?.Contains("StatusCode") == true)
                    {
                        try
                        {
                            dynamic jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject(result.Content.ToString());

                            allTimeSheets.ToList().ForEach(t =>
                            {
                                string random_number = (new Random()).Next(1000000000, int.MaxValue).ToString() + ((DateTime.Now.Ticks / 10) % 1000000000);
                                decimal total_hours = Convert.ToDecimal(jsonObj[random_number + "Total_Hours"]);
                                decimal offrope_hours = Convert.ToDecimal(jsonObj[random_number + "OffRopeHours"]);
                                decimal onrope_hours = Convert.ToDecimal(jsonObj[random_number + "OnRopeHours"]);
                                decimal other_hours = Convert.ToDecimal(jsonObj[random_number + "SSOW_Hours"]);

                                // Dates go back to "dd-MMM-yyyy" and times to 12-hour "hh:mm tt".
                                t.WorkStartDate = DateTimeExtensions.FromMysqlWmsDateString(t.WorkStartDate).ToString("dd-MMM-yyyy");
                                t.WorkStartTime = TimeExtensions.FromMysqlWmsDateString(t.WorkStartTime).ToString("hh:mm tt");
                                // End date and time may be null, and are converted only when
                                // present. Start values are always converted.
                                if (t.WorkEndDate != null) t.WorkEndDate = DateTimeExtensions.FromMysqlWmsDateString(t.WorkEndDate).ToString("dd-MMM-yyyy");
                                if (t.WorkEndTime != null) t.WorkEndTime = TimeExtensions.FromMysqlWmsDateString(t.WorkEndTime).ToString("hh:mm tt");

                                t.decTotalHours = total_hours;
                                t.decOffRopeHours = offrope_hours;
                                t.decOnRopeHours = onrope_hours;
                                t.decOtherHours = other_hours;
                            });

                        }
                        catch (Exception ex)
                        {
                            throw new Exception("CalculateTimesheetHours Error - SaveTimeSheetAssets: " + ex.Message);
                        }
                    }
                }


            }


            return await Task.FromResult(true);
        }


        /// <summary>
        /// Collects the asset inventory rows of every time sheet in AllApiRecords.AllTimeSheets and
        /// shows a notification with their total when online. It returns true in every case that
        /// does not throw.
        /// </summary>
        public async Task<bool> SaveTimeSheetAssets()
        {
            bool hasInternet = InternetChecker.CheckForInternetConnection();
            var allTimeSheetAssets = new List<TimeSheetAssetInventoryModel>();

            if (hasInternet && AllApiRecords.AllTimeSheets.Count > 0)
            {
                foreach (var ts in AllApiRecords.AllTimeSheets)
                {
                    // Each DAL fetch runs through Task.Run and is awaited before the next starts,
                    // so the fetches never overlap.
                    var timesheetAssets = await Task.Run(() => new TimeSheetAssetInventoryDAL().Fetch(ts.TimeSheetId));
                    if (timesheetAssets != null && timesheetAssets.Count > 0)
                    {
                        allTimeSheetAssets.AddRange(timesheetAssets);
                    }
                }
            }

            if (hasInternet && allTimeSheetAssets.Count > 0)
            {
                int n = 0;
                Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                {
                    new Alerts().ShowNotification($"{n}/{allTimeSheetAssets.Count} TimeSheet Assets Saved Successfully.", true);
                });
            }
            return await Task.FromResult(true);
        }
        #endregion

        #region InternalRigLocations

        /// <summary>
        /// When the inspector has internal rig locations on their time sheets and the ping
        /// succeeds, this trims the local table. For each LocId it keeps only the five rows with
        /// the highest IntRigLocId and deletes the rest. It then shows a notification and returns
        /// true.
        /// </summary>
        public async Task<bool> SaveInternalRigLocations()
        {
            var saveStatus = false;
            try
            {
                InternalRigLocationDAL internalLocDAL = new InternalRigLocationDAL();
                // The null-forgiving operator assumes loggedInspector.InspectorId is set.
                var internalLocResponse = internalLocDAL.FetchAllByTimesheets(loggedInspector.InspectorId!);

                if (internalLocResponse.TotalRecords > 0)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        var allIrLocations = internalLocDAL.FetchAll();
                        if (allIrLocations.TotalRecords > 0)
                        {
                            var locationIds = allIrLocations.InternalRigLocations.Select(x => x.LocId).Distinct().ToList();
                            locationIds.ForEach(irLocId =>
                            {
                                var availableThings = allIrLocations.InternalRigLocations.Where(x => x.LocId == irLocId);
                                // Sorted descending, Skip(5) leaves everything after the top five.
                                // For example, ids 1 to 8 under one LocId keep 8, 7, 6, 5 and 4,
                                // and delete 3, 2 and 1.
                                var removableThings = availableThings.OrderByDescending(x => x.IntRigLocId).Select(x => x.IntRigLocId).Skip(5).ToList();
                                if (removableThings.Count > 0)
                                {
                                    removableThings.ForEach(id => internalLocDAL.Delete(id));
                                }
                            });
                        }

                        int n = 0;
                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{internalLocResponse.TotalRecords} Internal Rig Locations Saved Successfully.", true);
                        });
                        saveStatus = true;
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("SaveInternalRigLocations: " + ex.Message);
            }

            return saveStatus;
        }
        #endregion

        #region Rigs
        /// <summary>
        /// Trims rigs the same way as internal rig locations, but grouped by Name. The five highest
        /// RigId values survive for each name.
        /// </summary>
        public async Task<bool> SaveRigs()
        {
            var saveStatus = false;
            try
            {
                RigsDAL rigsDAL = new RigsDAL();
                var rigsResponse = rigsDAL.FetchLatestByTimeSheets(loggedInspector.InspectorId!);

                if (rigsResponse.TotalRecords > 0)
                {
                    bool hasInternet = InternetChecker.CheckForInternetConnection();
                    if (hasInternet)
                    {
                        var allRigs = rigsDAL.FetchAll();
                        if (allRigs.TotalRecords > 0)
                        {
                            var rigIds = allRigs.Rigs.Select(x => x.Name).Distinct().ToList();
                            rigIds.ForEach(rigId =>
                            {
                                var availableThings = allRigs.Rigs.Where(x => x.Name == rigId);
                                // A name with five or fewer rows produces an empty list, and
                                // nothing is deleted.
                                var removableThings = availableThings.OrderByDescending(x => x.RigId).Select(x => x.RigId).Skip(5).ToList();
                                if (removableThings.Count > 0)
                                {
                                    removableThings.ForEach(id => rigsDAL.Delete(id));
                                }
                            });
                        }

                        int n = 0;
                        Dispatcher.CurrentDispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification($"{n}/{rigsResponse.TotalRecords} Rigs Saved Successfully.", true);
                        });
                        saveStatus = true;
                    }
                }

            }
            catch (Exception ex)
            {
                throw new Exception("SaveInternalRigLocations: " + ex.Message);
            }

            return saveStatus;
        }
        #endregion


        /// <summary>
        /// Returns the first inspector entry for the given inspection. When the DAL result is null
        /// or reports zero records, it returns a new InspectorInfo with all fields at their
        /// defaults.
        /// </summary>
        public InspectorInfo UpdateInspectorInfo(int inspectionId)
        {
            var inspectorInfo = new InspectorInfo();
            var resp = new InspectorDAL().GetInspectorInfoForInspectionFormSingleInspection(inspectionId.ToString());
            if (resp != null && resp.TotalRecords > 0)
            {
                inspectorInfo = resp.InspectorInfo.FirstOrDefault();
            }
            return inspectorInfo;
        }




        #endregion
    }
}
