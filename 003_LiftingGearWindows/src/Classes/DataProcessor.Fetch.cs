/*
 * Pulls reference and job data from the server into the local SQLite store, and pushes locally
 * changed rows back up. FetchData runs on the calling thread: it refuses a second concurrent
 * fetch, checks connectivity, shows a cancellable progress window and then hands the work to
 * FetchProgress on a background task. FetchProgress opens or reuses a fetch session. It either
 * clears local data for a fresh run or resumes from a saved step, then runs each step in a fixed
 * order through RunFetchStep and ends by completing, cancelling or failing the session. Fetch
 * state is shared through FetchDataParam (in-progress flag, session id, resume page counters) and
 * the _activeFetch fields, which are reset after every outcome. The Sync methods upload unsynced
 * rows through the DAL classes and then either reload the table or raise OnSynced. The query
 * helpers read ids and changed item types directly from SQLite.
 */
using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Net.NetworkInformation;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        /// <summary>
        /// Copies each StandardModel field by field into a request object, keeping list order; an
        /// empty input gives an empty list. SyncId goes through Convert.ToInt32, which turns a null
        /// value into 0 and throws for a value it cannot convert, so one bad row stops the whole
        /// conversion.
        /// </summary>
        private List<StandardRequestModel> ConvertToStandardRequestModel(List<StandardModel> standardModels)
        {
            List<StandardRequestModel> standardRequestModels = new List<StandardRequestModel>();
            foreach (var standard in standardModels)
            {
                StandardRequestModel standardRequestModel = new StandardRequestModel
                {
                    StandardID = standard.StandardID,
                    Standardtypeid = standard.Standardtypeid,
                    ItemtypeID = standard.ItemtypeID,
                    Name = standard.Name,
                    CreatedBy = standard.CreatedBy,
                    CreatedOn = standard.CreatedOn,
                    ModifiedBy = standard.ModifiedBy,
                    ModifiedOn = standard.ModifiedOn,
                    SyncId = Convert.ToInt32(standard.SyncId),
                    IsNew = standard.IsNew
                };

                standardRequestModels.Add(standardRequestModel);
            }
            return standardRequestModels;
        }

        /// <summary>
        /// Same mapping for standard types: one request object per input, in the same order, with
        /// SyncId converted to an int (null becomes 0, an unconvertible value throws).
        /// </summary>
        private List<StandardTypeRequestModel> ConvertToStandardTypeRequestModel(List<StandardTypeModel> standardTypes)
        {
            List<StandardTypeRequestModel> standardTypeRequestModels = new List<StandardTypeRequestModel>();
            foreach (var standardType in standardTypes)
            {
                StandardTypeRequestModel standardTypeRequestModel = new StandardTypeRequestModel
                {
                    StandardID = standardType.StandardID,
                    StandardName = standardType.StandardName,
                    CreatedBy = standardType.CreatedBy,
                    CreatedOn = standardType.CreatedOn,
                    ModifiedBy = standardType.ModifiedBy,
                    ModifiedOn = standardType.ModifiedOn,
                    SyncId = Convert.ToInt32(standardType.SyncId),
                    IsNew = standardType.IsNew
                };

                standardTypeRequestModels.Add(standardTypeRequestModel);
            }
            return standardTypeRequestModels;
        }

        /// <summary>
        /// Uploads internal rig locations that the local store reports as unsynced. When the server
        /// reports success, the local Locations table is wiped and refilled from the server for the
        /// current rig. With no unsynced rows nothing is sent and nothing is cleared.
        /// </summary>
        public void SyncUnsyncedLocations()
        {
            var locations = Zentanor.RennoVo.SQLiteManager.SQLite.GetUnsyncLocation<InternalRigLocationModel>("InternalRigLocation");
            if (locations.Count > 0)
            {
                foreach (var location in locations)
                {
                    // Rows saved with RigId 0 are given the rig from the current fetch parameters
                    // before upload.
                    if (location.RigId == 0)
                    {
                        location.RigId = FetchDataParam.rigId;
                    }

                    // SyncId is set to the row's LocalId as text, so each uploaded row carries its
                    // local id.
                    location.SyncId = location.LocalId.ToString();
                }

                LocationRequestModel requestModel = new LocationRequestModel()
                {
                    InternalRigLocationList = locations
                };

                int syncResult = new DAL.InternalRigLocation().Sync(requestModel);

                // A result below 1 counts as a failed upload; returning here skips the clear and
                // reload below, so local locations are kept as they are.
                if (syncResult < 1)
                {
                   return;
                }

                // Delete all existing locations and reload them from the server
                new Locations().Clear();

                // Only page 1, with up to 10000 rows, is requested for the current rig. If it
                // comes back empty, the table stays empty after the clear above.
                var response = new Locations().Fetch(FetchDataParam.rigId, 1, 10000);
                if (response.LocationList.Count > 0)
                {
                    new Locations().BulkInsertUpdate(response.LocationList);
                }
            }
        }

        /// <summary>
        /// Uploads suspect areas that the local store reports as unsynced, mapping each one to a
        /// request model. Listeners are notified only when the server accepts at least one.
        /// </summary>
        public void SyncUnsyncedSusAreas()
        {
            var susAreas = Zentanor.RennoVo.SQLiteManager.SQLite.GetUnsyncLocation<SuspectAreaModel>("SuspectArea");
            List<SuspectAreaRequestModel> requestModels = new List<SuspectAreaRequestModel>();
            foreach (var susArea in susAreas)
            {
                // SyncId is set on the loaded object to its local Id as text before mapping, so
                // the request carries the local id.
                susArea.SyncId = susArea.Id.ToString();
                SuspectAreaRequestModel requestModel = new SuspectAreaRequestModel()
                {
                    SusAreaId = susArea.SusAreaId,
                    SusAreaName = susArea.SusAreaName,
                    CreatedBy = susArea.CreatedBy,
                    CreatedOn = susArea.CreatedOn,
                    SyncId = susArea.SyncId,
                    ModifiedBy = susArea.ModifiedBy,
                    ModifiedOn = susArea.ModifiedOn
                };

                requestModels.Add(requestModel);
            }

            // There is no empty-list check here, unlike the job colour sync, so Sync is called
            // even when nothing was found.
            int syncResult =new DAL.SuspectedAreas().Sync(requestModels);

            if (syncResult > 0)
            {
                // Listeners receive only the name "SuspectedAreas"; no data is passed with the
                // event.
                OnSynced?.Invoke("SuspectedAreas", null);
            }
        }

        /// <summary>
        /// Uploads jobs flagged as updated and notifies listeners with "JobColors" when the server
        /// accepts them.
        /// </summary>
        public void SyncUnsyncedJobColors()
        {
            // A null result from the local store is treated as an empty list, so the filter below
            // never sees null.
            var jobs = Zentanor.RennoVo.SQLiteManager.SQLite.GetUnsync<JobModel>("Job") ?? new List<JobModel>();
            // Only rows with IsUpdated equal to 1 are sent; any other value, including 0, is
            // skipped. When none qualify, the method returns before any server call.
            var unsynced = jobs.Where(x => x.IsUpdated == 1).ToList();
            if (unsynced.Count == 0) return;

            int result = new DAL.Jobs().Sync(unsynced);
            if (result > 0)
                OnSynced?.Invoke("JobColors", null);
        }

        /// <summary>
        /// Returns the ItemTypeId values of Item_Type_Manufacturer rows whose SyncId column equals
        /// the given id, in reader order, or an empty list when none match. Each call opens its own
        /// connection, and the using blocks dispose the reader, command and connection even if the
        /// read throws.
        /// </summary>
        public static List<int> GetItemTypeIdsForManufacturer(int manufacturerId)
        {
            List<int> itemTypeIds = new List<int>();

            string query = "SELECT ItemTypeId FROM Item_Type_Manufacturer WHERE SyncId = @ManufacturerId";

            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, conn))
                {
                    // The id is bound as a parameter instead of being concatenated into the SQL
                    // text.
                    command.Parameters.AddWithValue("@ManufacturerId", manufacturerId);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // GetInt32 has no null check, so a row with a NULL ItemTypeId makes
                            // the read throw.
                            itemTypeIds.Add(reader.GetInt32(0));
                        }
                    }
                }
            }
            return itemTypeIds;
        }

        /// <summary>
        /// Returns the CategoryId values linked to one local item type id through ItemTypeCategory,
        /// or an empty list. It uses the same open, read and dispose pattern as the manufacturer
        /// lookup, and a NULL CategoryId makes the read throw.
        /// </summary>
        public List<int> GetCategoryIdsByLocalItemTypeId(int localItemTypeId)
        {
            List<int> categoryIds = new List<int>();

            string query = @"SELECT CategoryId FROM ItemTypeCategory WHERE LocalItemTypeId = @LocalItemTypeId";

            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, conn))
                {
                    command.Parameters.AddWithValue("@LocalItemTypeId", localItemTypeId);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            categoryIds.Add(reader.GetInt32(0));
                        }
                    }
                }
            }

            return categoryIds;
        }


        /// <summary>
        /// Loads every ItemType row with IsUpdated = 1 into models, reading columns by name so
        /// column order in the table does not matter. Returns an empty list when nothing is
        /// flagged.
        /// </summary>
        public List<ItemTypeModel> GetUnsyncedItemTypes()
        {
            List<ItemTypeModel> itemTypes = new List<ItemTypeModel>();

            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                string query = "SELECT * FROM ItemType WHERE IsUpdated = 1";
                using (SQLiteCommand command = new SQLiteCommand(query, conn))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Id, ItemTypeID, Name and CategoryTypeId are read without a null
                            // check, so these columns must hold values. Nullable text columns
                            // become null. A NULL CreatedOn or ModifiedOn is replaced by the
                            // current time at the moment of reading, and a NULL IsNew reads as
                            // false.
                            ItemTypeModel itemType = new ItemTypeModel
                            {
                                Id = reader.GetInt32(reader.GetOrdinal("Id")),
                                SyncId = reader.IsDBNull(reader.GetOrdinal("SyncId")) ? null : reader.GetString(reader.GetOrdinal("SyncId")),
                                ItemTypeID = reader.GetInt32(reader.GetOrdinal("ItemTypeID")),
                                Name = reader.GetString(reader.GetOrdinal("Name")),
                                CreatedOn = reader.IsDBNull(reader.GetOrdinal("CreatedOn")) ? DateTime.Now : reader.GetDateTime(reader.GetOrdinal("CreatedOn")),
                                ModifiedOn = reader.IsDBNull(reader.GetOrdinal("ModifiedOn")) ? DateTime.Now : reader.GetDateTime(reader.GetOrdinal("ModifiedOn")),
                                CreatedBy = reader.IsDBNull(reader.GetOrdinal("CreatedBy")) ? null : reader.GetString(reader.GetOrdinal("CreatedBy")),
                                ModifiedBy = reader.IsDBNull(reader.GetOrdinal("ModifiedBy")) ? null : reader.GetString(reader.GetOrdinal("ModifiedBy")),
                                CategoryTypeId = reader.GetInt32(reader.GetOrdinal("CategoryTypeId")),
                                IsNew = !reader.IsDBNull(reader.GetOrdinal("IsNew")) && reader.GetBoolean(reader.GetOrdinal("IsNew")),
                            };

                            itemTypes.Add(itemType);
                        }
                    }
                }
            }

            return itemTypes;
        }

        /// <summary>
        /// Starts a fetch and returns at once, with the work continuing on a background task. The
        /// outcome reaches callers through OnCompleted, OnCancelled or message boxes.
        /// </summary>
        public void FetchData()
        {
            // Only one fetch may run at a time. The flag is set below before the task starts and
            // cleared only in FetchProgress's finally block, so a second click is rejected until
            // the first run ends.
            if (FetchDataParam.isFetchInProgress)
            {
                InformUI("Fetch is already running. Please wait for it to complete or cancel it from the progress window.", false);
                return;
            }

            // Without a connection the method leaves before any state changes, so the in-progress
            // flag stays false.
            if (!EnsureInternetAvailableForServerOperation("Fetch", showMessage: true))
            {
                return;
            }

            // A cancel request left over from an earlier run is cleared before the new run can
            // check it.
            _isFetchCancellationRequested = false;
            FetchDataParam.isFetchInProgress = true;
            progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.StatusText = "Preparing fetch...";
            progressBar.IsCancelVisible = true;
            progressBar.IsCancelEnabled = true;
            // Each fetch creates a new progress window and attaches the cancel handler to it. The
            // Cancel button only sets the request, and the running step notices it at its next
            // cancellation check.
            progressBar.CancelRequested += RequestFetchCancellation;
            progressBar.Show();
            progressBar.Start();
            progressBar.ShowInternetWarning = true;

            // The in-progress flag and progress window are already set up before this task starts,
            // so FetchProgress can rely on them.
            Task.Factory.StartNew(FetchProgress);
        }

        /// <summary>
        /// Runs the whole fetch on the background thread. It opens or reuses a session, prepares
        /// local data for a fresh or resumed run, then runs every step in order. It records
        /// completion, cancellation or failure on the session, and the finally block resets the
        /// shared fetch state whatever happens.
        /// </summary>
        private void FetchProgress()
        {
            // A positive session id in FetchDataParam means a session already exists, and it is
            // reused. Zero or less means a new session is started below and written back to
            // FetchDataParam.
            int fetchSessionId = FetchDataParam.fetchSessionId;
            string currentFetchStage = "Starting fetch";
            _activeFetchSessionId = fetchSessionId;
            _activeFetchStage = currentFetchStage;
            ResetFetchErrorLog();
            try
            {
                // The session table is created if needed before StartSession or ResumeFromStep
                // writes to it.
                _fetchSessionDAL.EnsureTable();

                if (fetchSessionId <= 0)
                {
                    fetchSessionId = _fetchSessionDAL.StartSession(
                        FetchDataParam.clientId,
                        FetchDataParam.rigId,
                        FetchDataParam.jobNo,
                        "Fetch started from DataProcessor");
                    FetchDataParam.fetchSessionId = fetchSessionId;
                    _activeFetchSessionId = fetchSessionId;
                }

                _activeFetchSessionId = fetchSessionId;
                FetchStep startFetchStep = GetStartFetchStep();
                bool breakRequest = FetchDataParam.resumeFetchFromStep;
                // Integer division: with 30 ordered steps each step is worth 3 percent. With more
                // than 100 steps the result would be 0, and a step count of 0 would throw.
                int progressPerItem = 100 / Models.FetchStepHelper.GetOrderedSteps().Count;

                // A resumed run starts the progress counter at 5, and a fresh run at 0.
                int currentProgress = breakRequest ? 5 : 0;

                if (!breakRequest)
                {
                    // The API check runs before ClearAllFetchData, so a check that throws stops
                    // the run while local data is still intact.
                    VerifyApiBeforeClearingLocalData(fetchSessionId, ref currentFetchStage);
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Clearing existing local data before fetch");
                    ThrowIfFetchCancellationRequested();
                    ClearAllFetchData();
                    ThrowIfFetchCancellationRequested();
                }
                else
                {
                    // A resumed run skips the clear and keeps the rows saved by the interrupted
                    // run; the session is marked as resuming from the start step.
                    VerifyApiBeforeContinuingFetch(fetchSessionId, ref currentFetchStage);
                    ThrowIfFetchCancellationRequested();
                    _fetchSessionDAL.ResumeFromStep(fetchSessionId, startFetchStep, "Resuming fetch from " + Models.FetchStepHelper.GetDisplayName(startFetchStep));
                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Resuming fetch from " + Models.FetchStepHelper.GetDisplayName(startFetchStep));
                }

                // Steps run in the order written here. Each call passes the resume start step and
                // flag to RunFetchStep. The lambdas capture the locals currentFetchStage and
                // currentProgress, so changes made through ref inside a step are seen by later
                // steps and by the catch blocks.
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.SubCategories, "Fetching Sub Categories", startFetchStep, breakRequest, () => FetchSubCategory(fetchSessionId, ref currentFetchStage, ref currentProgress, progressPerItem));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.CorrectiveActionStatus, "Fetching Corrective Action Status", startFetchStep, breakRequest, () => FetchCorrectiveActionStatus(fetchSessionId, ref currentFetchStage, ref currentProgress, progressPerItem));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.InspectionResultOptions, "Fetching Inspection Result Options", startFetchStep, breakRequest, () => FetchInspectionResultOption(fetchSessionId, ref currentFetchStage, ref currentProgress, progressPerItem));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.Rigs, "Fetching Rigs", startFetchStep, breakRequest, () => FetchRigs(fetchSessionId, ref currentFetchStage, ref currentProgress, progressPerItem));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.JobEquipment, "Fetching Job Equipment", startFetchStep, breakRequest, () => FetchJobEquipment(fetchSessionId, ref currentFetchStage, ref currentProgress, progressPerItem));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.Jobs, "Fetching Jobs", startFetchStep, breakRequest, () => FetchJobs(fetchSessionId, ref currentFetchStage, ref currentProgress, progressPerItem));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.Clients, "Fetching Clients", startFetchStep, breakRequest, () => FetchClients(fetchSessionId, ref currentFetchStage, ref currentProgress, progressPerItem));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.InspectionUnits, "Fetching Inspection Units", startFetchStep, breakRequest, () => FetchInspectionUnit(fetchSessionId, ref currentFetchStage, ref currentProgress, progressPerItem));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.CategoryTypes, "Fetching Category Types", startFetchStep, breakRequest, () => FetchCategoryTypes(fetchSessionId, ref currentFetchStage, ref currentProgress, progressPerItem));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.Categories, "Fetching Categories", startFetchStep, breakRequest, () => FetchCategories(fetchSessionId, ref currentFetchStage, ref currentProgress, progressPerItem));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.ItemTypes, "Fetching Item Types", startFetchStep, breakRequest, () => FetchItemTypes(fetchSessionId, ref currentFetchStage, ref currentProgress, progressPerItem));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.ItemTypeCategories, "Fetching Item Type Categories", startFetchStep, breakRequest, () => new ItemTypeCategory().BulkInsertUpdate(new ItemTypeCategory().Fetch(0, 0)));
                // Like most steps below, this one asks for page 1 with up to 10000 rows and
                // bulk-saves the returned list in a single call.
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.InspectionPrompts, "Fetching Inspection Prompts", startFetchStep, breakRequest, () => new InspectionPrompts().BulkInsertUpdate(new InspectionPrompts().Fetch(1, 10000).InspectionPromptList));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.Criticality, "Fetching Criticality List", startFetchStep, breakRequest, () => new Criticality().BulkInsertUpdate(new Criticality().Fetch(1, 10000).CriticalityList));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.Sections, "Fetching Sections", startFetchStep, breakRequest, () => new Sections().BulkInsertUpdate(new Sections().Fetch().SectionDatalist));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.Manufacturers, "Fetching Manufacturers", startFetchStep, breakRequest, () => new Manufacturer().BulkInsertUpdate(new Manufacturer().Fetch(1, 10000, 0, "ManufactureId", "ASC").ManufactureList));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.ItemTypeManufacturers, "Fetching Item Type Manufacturers", startFetchStep, breakRequest, () => new ItemTypeManufacturer().BulkInsertUpdate(new ItemTypeManufacturer().Fetch(1, 10000).ItemType_M_List));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.PipeDetails, "Fetching Pipe Details", startFetchStep, breakRequest, () => new PipeDetail().BulkInsertUpdate(new PipeDetail().Fetch(1, 10000).PipeDetailsList));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.PipeInspectionTools, "Fetching Pipe Inspection Tools", startFetchStep, breakRequest, () => new PipeInspectionTool().BulkInsertUpdate(new PipeInspectionTool().Fetch(GetLoginParameter.UserId, 1, 10000).PipeInspectionToolList));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.StandardTypes, "Fetching Standard Types", startFetchStep, breakRequest, () => new StandardType().BulkInsertUpdate(new StandardType().Fetch(1, 10000).StandardTypes));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.Standards, "Fetching Standards", startFetchStep, breakRequest, () => new Standards().BulkInsertUpdate(new Standards().Fetch(1, 10000).Standards));
                // Inspectors and job inspectors share one step, so a failure in the second one
                // fails the whole step.
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.Inspectors, "Fetching Inspectors and Job Inspectors", startFetchStep, breakRequest, () => { new Inspector().BulkInsertUpdate(new Inspector().Fetch(FetchDataParam.jobNo, 1, 10000).inspectorList); new JobInspector().BulkInsertUpdate(new JobInspector().Fetch(FetchDataParam.rigId, FetchDataParam.jobNo, 1, 10000).JobInspectorList); });
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.SuspectAreas, "Fetching Suspect Areas", startFetchStep, breakRequest, () => new LiftingGear_Windows.DAL.SuspectedAreas().BulkInsertUpdate(new LiftingGear_Windows.DAL.SuspectedAreas().Fetch(1, 10000).suspectAreaList));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.AssetInventory, "Fetching Asset Inventory", startFetchStep, breakRequest, () => new AssetInventoryDAL().BulkInsertUpdate(new AssetInventoryDAL().Fetch(1, 10000).AssetInventoryList));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.RACategory, "Fetching RA Category", startFetchStep, breakRequest, () => new RACategoryDAL().BulkInsertUpdate(new RACategoryDAL().Fetch(1, 10000).RACategories));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.RAEquipType, "Fetching RA Equip Type", startFetchStep, breakRequest, () => new RAEquipTypeDAL().BulkInsertUpdate(new RAEquipTypeDAL().Fetch(1, 10000).RAEquipTypes));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.CraneLiftingMedia, "Fetching Crane Lifting Media", startFetchStep, breakRequest, () => new CraneLifingMediaDAL().BulkInsertUpdate(new CraneLifingMediaDAL().Fetch(1, 10000).CraneLiftingMediaList));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.UTIItems, "Fetching UTI Items", startFetchStep, breakRequest, () => new UTIItemsDAL().BulkInsertUpdate(new UTIItemsDAL().Fetch().ItemsList));
                // This is the only paged step. It records the last saved page in FetchDataParam so
                // it can resume partway through the list.
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.InspectionItems, "Fetching Inspection Items", startFetchStep, breakRequest, () => FetchInspectionItems(fetchSessionId, ref currentFetchStage));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.Well, "Fetching Well", startFetchStep, breakRequest, () => new Well().BulkInsertUpdate(new Well().Fetch(FetchDataParam.rigId).WellList));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.OrganizationSettings, "Fetching Organization Settings", startFetchStep, breakRequest, () => new OrganizationSetting().BulkInsertUpdate(new OrganizationSetting().Fetch().OrganizationSettings));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.Locations, "Fetching Locations", startFetchStep, breakRequest, () => new Locations().BulkInsertUpdate(new Locations().Fetch(FetchDataParam.rigId).LocationList));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.DailyMeetings, "Fetching Daily Meetings and Work Scope", startFetchStep, breakRequest, () => FetchDailyMeetings());
                // The server's UTM inspection list is converted by MapToUTMInspectionModel before
                // it is saved.
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.UTMInspections, "Fetching UTM Inspections", startFetchStep, breakRequest, () => new UTMInspectionDAL().BulkInsertUpdate(MapToUTMInspectionModel(new UTMInspectionDAL().Fetch(FetchDataParam.rigId, FetchDataParam.jobNo).UTM_Item_InspectionsList)));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.UTGInspections, "Fetching UTG / Piping Visual Inspections", startFetchStep, breakRequest, () => ReloadUtgAndPipingFromServer());
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.SOP, "Fetching SOP and Reporting Office Options", startFetchStep, breakRequest, () => { new SOPDAL().BulkInsertUpdate(new SOPDAL().Fetch(FetchDataParam.jobNo).sopList); new OptionSetDAL().BulkInsertUpdate(new OptionSetDAL().Fetch(10000)); });
                // When no system user is logged in, inspector id 0 is sent.
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.IRATAHours, "Fetching IRATA Hours", startFetchStep, breakRequest, () => new IRATAHoursDAL().BulkInsertUpdate(new IRATAHoursDAL().Fetch(GetLoginParameter.SystemUser?.InspectorId ?? 0).InspIRATAExpList));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.TimeSheets, "Fetching Time Sheets", startFetchStep, breakRequest, () => new TimeSheetDAL().BulkInsertUpdate(new TimeSheetDAL().Fetch(FetchDataParam.jobNo).TimeSheetList));
                // This second call also uses the TimeSheets step. It reads time sheets back from
                // local storage with Get(null), so it must run after the time sheet step above has
                // saved them, and it fetches and saves the assets of each sheet one at a time.
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.TimeSheets, "Fetching TimeSheet Assets", startFetchStep, breakRequest, () => new TimeSheetDAL().Get(null).ForEach(ts => new TimeSheetAssetInventoryDAL().BulkInsertUpdate(new TimeSheetAssetInventoryDAL().Fetch(ts.TimeSheetId))));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.InternalRigLocations, "Fetching Internal Rig Locations", startFetchStep, breakRequest, () => new InternalRigLocation().BulkInsertUpdate(new InternalRigLocation().Fetch(FetchDataParam.rigId).InternalRigLocationList));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.TestsPerformed, "Fetching Tests Performed", startFetchStep, breakRequest, () => new TestPerformedDAL().BulkInsertUpdate(new TestPerformedDAL().Fetch().TestsList));
                RunFetchStep(fetchSessionId, ref currentFetchStage, Models.FetchStep.ItemTests, "Fetching Item Tests", startFetchStep, breakRequest, () => new ItemTestsDAL().BulkInsertUpdate(new ItemTestsDAL().Fetch().ItemTestsList));

                // The completion text depends on whether any API warnings were logged during the
                // run.
                int warningCount = GetFetchWarningCount();
                string completionMessage = warningCount > 0
                    ? "Fetch completed with API warnings"
                    : "Fetch completed successfully";
                UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, completionMessage);
                CompleteFetchSession(fetchSessionId);

                CloseProgressBarSafely();
                // The summary is shown through the WPF dispatcher because this code is running on
                // the background thread.
                System.Windows.Application.Current.Dispatcher.Invoke(() => ShowFetchCompletionSummary());

                // OnCompleted is raised only after the session is closed, the progress window is
                // closed and the summary has been shown.
                OnCompleted?.Invoke(null, null);
            }
            catch (OperationCanceledException ex)
            {
                // A failure while recording the cancellation is only logged, so the window still
                // closes and OnCancelled still fires.
                try
                {
                    _fetchSessionDAL.CancelSession(fetchSessionId, currentFetchStage, ex.Message);
                }
                catch (Exception innerEx)
                {
                    CommonMethods.LogError(innerEx.Message, "DataProcessor.FetchData.CancelSession");
                }

                CloseProgressBarSafely();
                InformUI("Fetch was cancelled. You can resume it later from the last saved checkpoint.", false);
                OnCancelled?.Invoke(null, null);
            }
            catch (Exception ex)
            {
                // Any other exception marks the session as failed at the stage reached, closes the
                // window and shows the message, followed by the inner message if there is one.
                FailFetchSession(fetchSessionId, currentFetchStage, ex);
                CloseProgressBarSafely();
                System.Windows.MessageBox.Show(ex.Message);
                if (ex.InnerException != null)
                    System.Windows.MessageBox.Show(ex.InnerException.Message);
            }
            finally
            {
                // This runs after success, cancellation or failure, so a new fetch can always
                // start. The active session id and stage are reset to their idle values.
                FetchDataParam.isFetchInProgress = false;
                _isFetchCancellationRequested = false;
                _activeFetchSessionId = 0;
                _activeFetchStage = string.Empty;
            }
        }

        /// <summary>
        /// Downloads the job's inspection items page by page and saves each page with its
        /// pictures, results, corrective actions, media and readings. A page is recorded as the
        /// last successful one only after it is saved, so a cancelled or failed fetch resumes
        /// from the next page.
        /// </summary>
        private void FetchInspectionItems(int fetchSessionId, ref string currentFetchStage)
        {
            // On a resumed run, the saved last page and total page count are used; on a fresh run
            // both start at 0.
            int startPage = GetInspectionItemsStartPage();
            int pageSize = InspectionItemsFetchPageSize;
            int lastSuccessfulPage = IsInspectionItemsResumeRequested() ? FetchDataParam.resumeInspectionItemsLastSuccessfulPage : 0;
            int totalPages = IsInspectionItemsResumeRequested() ? FetchDataParam.resumeInspectionItemsTotalPages : 0;
            int inspectionItemsTotalRecords = 0;
            // These counters are added up across pages by SaveInspectionItemsPage through ref;
            // only totalItems is shown in the final message.
            int totalItems = 0, totalItemPics = 0, totalInspResult = 0, totalResults = 0;
            int totalCorActions = 0, totalCorActionPics = 0, totalCraneLiftingMedia = 0, totalUTIReadings = 0;

            // Resume support is switched on before the first page and off only after the last one.
            // If a page throws, the session stays resumable and FetchDataParam keeps the last
            // saved page.
            _fetchSessionDAL.UpdateResumeSupport(fetchSessionId, true);
            // A fresh run starts with endPage equal to startPage and raises it once the first
            // response gives the page count. A resumed run knows the count from the start.
            int endPage = (totalPages > 0) ? totalPages : startPage;
            // The loop condition reads endPage on every pass, so raising it inside the loop
            // extends the run.
            for (int pageNumber = startPage; pageNumber <= endPage; pageNumber++)
            {
                ThrowIfFetchCancellationRequested();
                BulkItemsListResponse inspectionItemsResponse = FetchInspectionItemsPageOrThrow(fetchSessionId, ref currentFetchStage, pageNumber, pageSize, totalPages, lastSuccessfulPage);
                // A response reporting 0 records does not overwrite a count already received.
                if (inspectionItemsResponse.TotalRecords > 0)
                    inspectionItemsTotalRecords = inspectionItemsResponse.TotalRecords;

                // The page count comes from the first response of a fresh run; an empty result
                // still counts as one page.
                if (totalPages <= 0)
                {
                    totalPages = Math.Max(1, CalculateTotalPages(inspectionItemsTotalRecords, pageSize));
                    endPage = totalPages;
                }

                ThrowIfFetchCancellationRequested();
                SaveInspectionItemsPage(fetchSessionId, ref currentFetchStage, pageNumber, totalPages, lastSuccessfulPage,
                    inspectionItemsResponse, ref totalItems, ref totalItemPics, ref totalInspResult, ref totalResults,
                    ref totalCorActions, ref totalCorActionPics, ref totalCraneLiftingMedia, ref totalUTIReadings);
                // This check runs after the save. A cancel caught here leaves the page it just
                // saved unrecorded as successful.
                ThrowIfFetchCancellationRequested();

                // The checkpoint moves forward only after the page is saved and no cancel is
                // pending. It is then written to FetchDataParam and to the session.
                lastSuccessfulPage = pageNumber;
                FetchDataParam.resumeInspectionItemsLastSuccessfulPage = lastSuccessfulPage;
                UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Inspection Items page " + pageNumber.ToString() + " saved successfully", pageNumber, totalPages, lastSuccessfulPage);
            }
            _fetchSessionDAL.UpdateResumeSupport(fetchSessionId, false);
            // The resume counters are cleared only after every page has been saved.
            FetchDataParam.ResetFetchResumeState();

            // Reports items saved against the server's total record count, for example "950/950".
            InformUI(totalItems.ToString() + "/" + inspectionItemsTotalRecords.ToString() + " Inspection Items Fetched Successfully.", true);
        }

        /// <summary>
        /// Downloads the job's daily meetings with their pictures and the project planning work
        /// scope, replacing the rows already stored for them.
        /// </summary>
        private void FetchDailyMeetings()
        {
            // A null list from the server is treated as empty.
            List<DailyMeetingModel> dailyMeetings = new DailyMeetingDAL().Fetch(FetchDataParam.jobNo).DailyMeetingList ?? new List<DailyMeetingModel>();
            // Meetings whose picture list is null add no pictures; the pictures of all the other
            // meetings are gathered into one list.
            List<DailyMeetingPicturesModel> dailyMeetingPics = dailyMeetings.Where(dm => dm.DailyMeetingPictures != null).SelectMany(dm => dm.DailyMeetingPictures).ToList();
            // The rows already stored for these meetings and pictures are removed before the new
            // rows are written.
            RemoveExistingDailyMeetingData(dailyMeetings, dailyMeetingPics);
            // Meetings are saved in batches of 250 and before their pictures, which follow in
            // batches of 100.
            SaveListInBatches(dailyMeetings, 250, batch => new DailyMeetingDAL().BulkInsertUpdate(batch));
            SaveListInBatches(dailyMeetingPics, 100, batch => new DailyMeetingPictures().BulkInsertUpdate(batch));

            // The work scope goes through the same steps: a null list becomes empty, existing rows
            // are removed, and the new rows are saved in batches of 250.
            List<WorkScopeModel> workScopes = new WorkScopeDAL().Fetch(FetchDataParam.jobNo).DailyWorkScopeList ?? new List<WorkScopeModel>();
            RemoveExistingWorkScopeData(workScopes);
            SaveListInBatches(workScopes, 250, batch => new WorkScopeDAL().BulkInsertUpdate(batch));
        }
    }
}
