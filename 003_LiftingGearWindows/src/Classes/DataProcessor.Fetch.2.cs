/*
 * Moves lifting-gear reference data between the server API and the local SQLite database. It
 * converts standard models into API request models, pushes locally unsynced internal rig locations
 * and suspect areas to the server, and reads id lists and edited item types from local tables.
 * FetchData rejects a second concurrent run and offline use, then opens a cancellable progress
 * window. It continues on a background task that opens or reuses a fetch session and either clears
 * local data or resumes from a saved step. Each download runs through RunFetchStep in a fixed
 * order. Run state is shared through the static FetchDataParam fields and the instance fields
 * _activeFetchSessionId, _activeFetchStage and _isFetchCancellationRequested, and the finally
 * block resets them.
 */
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using ApiManager;
using ApiManager.Requests;
using ApiManager.Response;
using Zentanor.RennoVo;
using Zentanor.RennoVo.SQLiteManager;
using LiftingGear_Windows.Properties;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.Views;
using DORVERIX.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows;


namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        #region Methods

        /// <summary>
        /// Builds one request model per standard by copying fields, so the output has the same
        /// count and order as the input; an empty list gives an empty list. The string SyncId
        /// becomes an int through Convert.ToInt32. A null SyncId gives 0, "12" gives 12, and a
        /// non-numeric value throws FormatException, which ends the whole conversion.
        /// </summary>
        private List<StandardRequestModel> ConvertToStandardRequestModel(List<StandardModel> standardModels)
        {
            var standardRequestModels = new List<ApiManager.Requests.StandardRequestModel>();

            foreach (var standardModel in standardModels)
            {
                // SyncId holds the StandardID as text, written when standards are fetched, so
                // converting it back yields the server id.
                var standardRequestModel = new ApiManager.Requests.StandardRequestModel
                {
                    StandardID = standardModel.StandardID,
                    Standardtypeid = standardModel.Standardtypeid,
                    ItemtypeID = standardModel.ItemtypeID,
                    Name = standardModel.Name,
                    CreatedBy = standardModel.CreatedBy,
                    CreatedOn = standardModel.CreatedOn,
                    ModifiedBy = standardModel.ModifiedBy,
                    ModifiedOn = standardModel.ModifiedOn,
                    SyncId = Convert.ToInt32(standardModel.SyncId),
                    IsNew = standardModel.IsNew
                };

                standardRequestModels.Add(standardRequestModel);
            }

            return standardRequestModels;
        }

        /// <summary>
        /// Converts each standard type to its request model one to one, in input order, turning the
        /// text SyncId back into an int. A null SyncId gives 0, and text that is not a number
        /// throws FormatException.
        /// </summary>
        private List<StandardTypeRequestModel> ConvertToStandardTypeRequestModel(List<StandardTypeModel> standardTypes)
        {
            var standardTypeRequestModels = new List<ApiManager.Requests.StandardTypeRequestModel>();

            foreach (var standardType in standardTypes)
            {
                var standardTypeRequestModel = new ApiManager.Requests.StandardTypeRequestModel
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
        /// Sends unsynced internal rig locations to the server and, if the server reports at least
        /// one synced row, rebuilds the local Locations table from a fresh server fetch. If there
        /// are no unsynced rows, nothing is sent and nothing is cleared.
        /// </summary>
        public void SyncUnsyncedLocations()
        {
            // Rows are read from the InternalRigLocation table, the same table the
            // InternalRigLocations fetch step fills.
            List<InternalRigLocationModel> lstLocation = SQLite.GetUnsyncLocation<InternalRigLocationModel>("InternalRigLocation");
            if (lstLocation.Count > 0)
            {
                foreach (InternalRigLocationModel locationModel in lstLocation)
                {
                    // A RigId of 0 means the row has no rig yet, so it takes the rig of the
                    // current fetch parameters before sending.
                    if (locationModel.RigId == 0)
                    {
                        locationModel.RigId = FetchDataParam.rigId;
                    }
                    // SyncId carries the local row id as text, e.g. LocalId 17 is sent as "17".
                    // The change is made on the same objects that go into the request.
                    locationModel.SyncId = locationModel.LocalId.ToString();
                }

                LocationRequestModel lmRequest = new LocationRequestModel
                {
                    InternalRigLocationList = lstLocation
                };

                // The returned count decides the next step. Only a result of 1 or more triggers
                // the refresh, and 0 or a negative value leaves local Locations untouched.
                int result = new DAL.InternalRigLocation().Sync(lmRequest);
                if (result >= 1)
                {
                    // The table is cleared before the new fetch, so if the fetch returns no
                    // locations or throws, the Locations table is left empty.
                    new DAL.Locations().Clear();
                    // Only page 1 with a page size of 10000 is requested, so at most that many
                    // locations for the current rig are reloaded.
                    LocationsResponse locationsResponse = new Locations().Fetch(FetchDataParam.rigId, 1, 10000);
                    if (locationsResponse.LocationList.Count > 0)
                    {

                        new DAL.Locations().BulkInsertUpdate(locationsResponse.LocationList);

                    }
                }

            }
        }
        /// <summary>
        /// Sends every unsynced suspect area to the server and raises OnSynced with the key
        /// "SuspectedAreas" when the server reports at least one synced row. Unlike the location
        /// sync, Sync is called even when no unsynced rows exist.
        /// </summary>
        public void SyncUnsyncedSusAreas()
        {
            List<SuspectAreaModel> lstSusAreas = SQLite.GetUnsyncLocation<SuspectAreaModel>("SuspectArea");
            List<SuspectAreaRequestModel> lstSusReq = new List<SuspectAreaRequestModel>();
            foreach (SuspectAreaModel model in lstSusAreas)
            {
                // Each area's SyncId is set to its local Id as text before the request copy is
                // made, so the request and the local model carry the same value.
                model.SyncId = model.Id.ToString();
                // Only the listed fields are copied into the request, and any other field of the
                // local model is not sent.
                SuspectAreaRequestModel mod = new SuspectAreaRequestModel()
                {
                    SusAreaId = model.SusAreaId,
                    SusAreaName = model.SusAreaName,
                    CreatedBy = model.CreatedBy,
                    CreatedOn = model.CreatedOn,
                    SyncId = model.SyncId,
                    ModifiedBy = model.ModifiedBy,
                    ModifiedOn = model.ModifiedOn,

                };
                lstSusReq.Add(mod);
            }
            int result = new SuspectedAreas().Sync(lstSusReq);
            // OnSynced is raised with a null second argument, and only for a positive count.
            if (result > 0)
            {
                OnSynced?.Invoke("SuspectedAreas", null);
            }
        }



        /// <summary>
        /// Returns the ItemTypeId of every Item_Type_Manufacturer row whose SyncId column equals
        /// the given id. It matches on SyncId, not on a manufacturer id column. The result is empty
        /// when nothing matches. It opens its own connection and disposes it before returning.
        /// </summary>
        public static List<int> GetItemTypeIdsForManufacturer(int manufacturerId)
        {
            List<int> itemTypeIds = new List<int>();

            // Construct the SQL query
            string query = "SELECT ItemTypeId FROM Item_Type_Manufacturer WHERE SyncId = @ManufacturerId";

            // Create the database connection
            using (SQLiteConnection connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();

                // Execute the query
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    // The id is bound as a parameter rather than joined into the SQL text.
                    command.Parameters.AddWithValue("@ManufacturerId", manufacturerId);
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // Reads column 0 of each row as an int, in the order SQLite returns rows,
                        // which is unspecified because the query has no ORDER BY.
                        while (reader.Read())
                        {
                            // Add the ItemTypeId to the list
                            itemTypeIds.Add(reader.GetInt32(0));
                        }
                    }
                }
            }

            return itemTypeIds;
        }
        /// <summary>
        /// Lists the CategoryId values linked to one local item type in the ItemTypeCategory table,
        /// one entry per matching row, with duplicates kept. The method uses no instance state. It
        /// returns an empty list when the item type has no categories.
        /// </summary>
        public List<int> GetCategoryIdsByLocalItemTypeId(int localItemTypeId)
        {
            List<int> categoryIds = new List<int>();
            string query = @"SELECT CategoryId FROM ItemTypeCategory WHERE LocalItemTypeId = @LocalItemTypeId";

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            using (var command = new SQLiteCommand(query, connection))
            {
                command.Parameters.AddWithValue("@LocalItemTypeId", localItemTypeId);
                // The connection is opened after the parameter is added. It only has to be open
                // before ExecuteReader runs.
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        categoryIds.Add(reader.GetInt32(0));
                    }
                }
            }

            return categoryIds;
        }
        /// <summary>
        /// Loads every ItemType row flagged IsUpdated = 1, that is, rows edited locally and not yet
        /// pushed, as ItemTypeModel objects. Columns are looked up by name, so column order in the
        /// table does not matter.
        /// </summary>
        public List<ItemTypeModel> GetUnsyncedItemTypes()
        {
            List<ItemTypeModel> unsyncedItemTypeModels = new List<ItemTypeModel>();

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();

                // Updated SQL query to select only the unsynced records
                string query = "SELECT * FROM ItemType WHERE IsUpdated = 1";

                using (var command = new SQLiteCommand(query, connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // SyncId, CreatedBy and ModifiedBy may be NULL and map to null. A NULL
                        // CreatedOn or ModifiedOn is replaced with the current time at read, so
                        // two reads of the same row can give different dates. Id, ItemTypeID, Name
                        // and CategoryTypeId are read with no NULL check, and a NULL in any of
                        // them throws.
                        var itemTypeModel = new ItemTypeModel
                        {
                            Id = reader.GetInt32(reader.GetOrdinal("Id")),
                            SyncId = reader.IsDBNull(reader.GetOrdinal("SyncId")) ? null : reader.GetString(reader.GetOrdinal("SyncId")),
                            ItemTypeID = reader.GetInt32(reader.GetOrdinal("ItemTypeID")),
                            Name = reader.GetString(reader.GetOrdinal("Name")),
                            CreatedOn = reader.IsDBNull(reader.GetOrdinal("CreatedOn")) ? DateTime.Now : reader.GetDateTime(reader.GetOrdinal("CreatedOn")),
                            ModifiedOn = reader.IsDBNull(reader.GetOrdinal("ModifiedOn")) ? DateTime.Now : reader.GetDateTime(reader.GetOrdinal("ModifiedOn")),
                            CreatedBy = reader.IsDBNull(reader.GetOrdinal("CreatedBy")) ? null : reader.GetString(reader.GetOrdinal("CreatedBy")),
                            ModifiedBy = reader.IsDBNull(reader.GetOrdinal("ModifiedBy")) ? null : reader.GetString(reader.GetOrdinal("ModifiedBy")),
                            CategoryTypeId = reader.GetInt32(reader.GetOrdinal("CategoryTypeId"))
                        };
                        unsyncedItemTypeModels.Add(itemTypeModel);
                    }
                }
            }

            return unsyncedItemTypeModels;
        }

        /// <summary>
        /// Runs a full download of reference and job data into the local database and returns at
        /// once, because the work runs on a background task. A fresh run clears local data first. A
        /// resumed run keeps it and restarts from the step that GetStartFetchStep returns. Each
        /// outcome, whether completion, cancellation or failure, is recorded on the fetch session.
        /// </summary>
        public void FetchData()
        {
            // The flag is set on the calling thread before the task starts, so a second call made
            // while a fetch is running is refused here with a message.
            if (FetchDataParam.isFetchInProgress)
            {
                InformUI("Fetch is already running. Please wait for it to complete or cancel it from the progress window.", false);
                return;
            }

            // If the internet check fails, the method returns before any flag is set or the
            // progress window is created.
            if (!EnsureInternetAvailableForServerOperation("Fetch", true))
                return;

            // A cancel request left over from an earlier run is dropped before the new run is
            // marked as in progress.
            _isFetchCancellationRequested = false;
            FetchDataParam.isFetchInProgress = true;

            // The progress window is created and shown on the calling thread, before the
            // background work begins. Its cancel button is wired to RequestFetchCancellation, and
            // the steps below check for cancellation through ThrowIfFetchCancellationRequested.
            progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.StatusText = "Preparing fetch...";
            progressBar.IsCancelVisible = true;
            progressBar.IsCancelEnabled = true;
            progressBar.CancelRequested += RequestFetchCancellation;
            progressBar.Show();
            progressBar.Start();
            progressBar.ShowInternetWarning = true;
            // Every exception is caught inside the task, so failures reach the user through the
            // handlers below rather than through the returned task, which is not kept.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // A saved session id of 0 or less means there is no earlier session, so a new one
                // is started below.
                var fetchSessionId = FetchDataParam.fetchSessionId;
                var currentFetchStage = "Starting fetch";
                _activeFetchSessionId = fetchSessionId;
                _activeFetchStage = currentFetchStage;
                // The error log is reset once per run, so the warning count checked at the end
                // covers this run only.
                ResetFetchErrorLog();

                try
                {
                    // The session table must exist before StartSession, ResumeFromStep or any
                    // stage update writes to it.
                    _fetchSessionDAL.EnsureTable();

                    if (fetchSessionId <= 0)
                    {
                        // The new id is stored in FetchDataParam as well as locally, so it
                        // outlives this run and a later call can resume the same session.
                        fetchSessionId = _fetchSessionDAL.StartSession(
                            FetchDataParam.clientId,
                            FetchDataParam.rigId,
                            FetchDataParam.jobNo,
                            "Fetch started from DataProcessor"
                        );
                        FetchDataParam.fetchSessionId = fetchSessionId;
                        _activeFetchSessionId = fetchSessionId;
                    }

                    _activeFetchSessionId = fetchSessionId;

                    // The resume flag and start step are read once and passed to every
                    // RunFetchStep call, so each step gets the same starting point for the whole
                    // run.
                    var startFetchStep = GetStartFetchStep();
                    var isResumingFetch = FetchDataParam.resumeFetchFromStep;
                    var orderedSteps = FetchStepHelper.GetOrderedSteps();
                    int progressPerItem = 100 / orderedSteps.Count;
                    int currentProgress = isResumingFetch ? 5 : 0;

                    // On a fresh fetch the API is verified before anything is deleted. If the
                    // check throws, control jumps to a catch handler and ClearAllFetchData never
                    // runs, so existing local data survives.
                    if (!isResumingFetch)
                    {
                        VerifyApiBeforeClearingLocalData(fetchSessionId, ref currentFetchStage);
                        UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Clearing existing local data before fetch");
                        // Cancellation is checked on both sides of the clear. A cancel before it
                        // keeps local data. A cancel after it ends the run with the tables already
                        // emptied, and a resumed fetch can then refill them.
                        ThrowIfFetchCancellationRequested();
                        ClearAllFetchData();
                        ThrowIfFetchCancellationRequested();
                    }
                    else
                    {
                        // On resume, local data is kept and the session is moved back to the start
                        // step, with a stage text naming that step.
                        VerifyApiBeforeContinuingFetch(fetchSessionId, ref currentFetchStage);
                        ThrowIfFetchCancellationRequested();
                        _fetchSessionDAL.ResumeFromStep(fetchSessionId, startFetchStep, "Resuming fetch from " + FetchStepHelper.GetDisplayName(startFetchStep));
                        UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Resuming fetch from " + FetchStepHelper.GetDisplayName(startFetchStep));
                    }

                    // Each step passes its enum value, its display stage, the start step, the
                    // resume flag and a lambda that does the work. currentFetchStage is passed by
                    // ref, so after each step the catch handlers know the last stage reached. In
                    // most steps an empty server list skips the insert, leaving that table as
                    // cleared or as before.
                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.SubCategories, "Fetching Sub Categories", startFetchStep, isResumingFetch, () =>
                    {
                        SubCategoryListResponse response = new SubCategory().Fetch(1, 10000);
                        List<SubCategoryModel> subCategoryList = response.subCategoryList;
                        if (subCategoryList.Count > 0)
                        {
                            SQLite.BulkInsert(subCategoryList, "SubCategory");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.CorrectiveActionStatus, "Fetching Corrective Action Status", startFetchStep, isResumingFetch, () =>
                    {
                        CorrectiveActionStatusListResponse response = new CorrectiveActionStatus().Fetch(1, 10000);
                        List<CorrectiveActionStatusModel> correctiveActionStatusList = response.correctiveActionStatusList;
                        if (correctiveActionStatusList.Count > 0)
                        {
                            SQLite.BulkInsert(correctiveActionStatusList, "CorrectiveActionStatus");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.InspectionResultOptions, "Fetching Inspection Result Options", startFetchStep, isResumingFetch, () =>
                    {
                        InspectionResultOptionListResponse response = new InspectionResultOption().Fetch(1, 10000);
                        List<InspectionResultOptionModel> inspectionResultOptionList = response.inspectionResultOptionList;
                        if (inspectionResultOptionList.Count > 0)
                        {
                            SQLite.BulkInsert(inspectionResultOptionList, "InspectionResultOption");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.Rigs, "Fetching Rigs", startFetchStep, isResumingFetch, () =>
                    {
                        // Rigs are fetched for the logged-in user, using page 1, a page size of
                        // 10000 and an extra argument of 0.
                        RigsListResponse response = new Rigs().Fetch(GetLoginParameter.UserId, 1, 10000, 0);
                        List<RigModel> rigList = response.RigList;
                        if (rigList.Count > 0)
                        {
                            SQLite.BulkInsert(rigList, "Rig");

                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.JobEquipment, "Fetching Job Equipment", startFetchStep, isResumingFetch, () =>
                    {
                        // Equipment for the current job number is stored in the Equipment_Details
                        // table.
                        JobEquipmentResponse response = new JobEquipmentDAL().Fetch(FetchDataParam.jobNo, 1, 10000);
                        List<JobEquipmentModel> jobEquipmentList = response.JobEquipmentList;
                        if (jobEquipmentList.Count > 0)
                        {
                            SQLite.BulkInsert(jobEquipmentList, "Equipment_Details");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.Jobs, "Fetching Jobs", startFetchStep, isResumingFetch, () =>
                    {
                        JobsListResponse response = new Jobs().Fetch(GetLoginParameter.UserId, 1, 10000);
                        List<JobModel> jobList = response.JobList;
                        if (jobList.Count > 0)
                        {
                            SQLite.BulkInsert(jobList, "Job");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.Clients, "Fetching Clients", startFetchStep, isResumingFetch, () =>
                    {
                        ClientsListResponse response = new Clients().Fetch(GetLoginParameter.UserId, 1, 10000);
                        List<ClientsModel> clientList = response.ClientList;
                        if (clientList.Count > 0)
                        {
                            SQLite.BulkInsert(clientList, "Client");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.InspectionUnits, "Fetching Inspection Units", startFetchStep, isResumingFetch, () =>
                    {
                        InspectionUnitListResponse response = new InspectionUnit().Fetch(1, 10000);
                        List<InspectionUnitModel> inspectionUnitList = response.InspectionUnitList;
                        if (inspectionUnitList.Count > 0)
                        {
                            SQLite.BulkInsert(inspectionUnitList, "InspectionUnit");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.CategoryTypes, "Fetching Category Types", startFetchStep, isResumingFetch, () =>
                    {
                        CategoryTypeListResponse response = new CategoryType().Fetch(1, 10000);
                        List<CategoryTypeModel> categoryTypeList = response.categoryTypeList;
                        if (categoryTypeList.Count > 0)
                        {
                            SQLite.BulkInsert(categoryTypeList, "CategoryType");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.Categories, "Fetching Categories", startFetchStep, isResumingFetch, () =>
                    {
                        CategoryListResponse response = new Category().Fetch(1, 10000);
                        List<CategoryModel> categoryList = response.categoryList;
                        if (categoryList.Count > 0)
                        {
                            SQLite.BulkInsert(categoryList, "Category");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.ItemTypes, "Fetching Item Types", startFetchStep, isResumingFetch, () =>
                    {
                        ItemTypesListResponse response = new ItemTypes().Fetch(1, 10000);
                        List<ItemTypeModel> itemTypeList = response.ItemTypeList;
                        if (itemTypeList.Count > 0)
                        {
                            // Each item type's SyncId is set from its Id before insert, e.g. Id 42
                            // is stored with SyncId "42". GetUnsyncedItemTypes later reads this
                            // column back.
                            foreach (ItemTypeModel obj in itemTypeList)
                            {
                                obj.SyncId = obj.Id.ToString();
                            }
                            SQLite.BulkInsert(itemTypeList, "ItemType");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.ItemTypeCategories, "Fetching Item Type Categories", startFetchStep, isResumingFetch, () =>
                    {

                        // The rows for this step are built from the result of
                        // GetItemTypesWithCategories rather than from an API list. It maps an item
                        // type id to its category ids. Each pair becomes one row, so {5: [1, 3]}
                        // gives rows (5, 1) and (5, 3).
                        List<ItemTypeCategoryModel> itemtypeCategoryModelList = new List<ItemTypeCategoryModel>();
                        var itemTypesWithCategories = GetItemTypesWithCategories();
                        foreach (var itemTypeWithCategories in itemTypesWithCategories)
                        {
                            var itemTypeId = itemTypeWithCategories.Key;
                            // One row is added for each category linked to the item type.
                            foreach (var categoryId in itemTypeWithCategories.Value)
                            {
                                ItemTypeCategoryModel itemTypeCategory = new ItemTypeCategoryModel
                                {
                                    LocalItemTypeId = itemTypeId,
                                    CategoryId = categoryId

                                };
                                itemtypeCategoryModelList.Add(itemTypeCategory);
                            }
                        }
                        // Unlike most steps, the insert runs even when the list is empty.
                        SQLite.BulkInsert(itemtypeCategoryModelList, "ItemTypeCategory");
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.InspectionPrompts, "Fetching Inspection Prompts", startFetchStep, isResumingFetch, () =>
                    {
                        InspectionPromptListResponse response = new InspectionPrompt().Fetch(1, 10000);
                        List<InspectionPromptModel> inspectionPromptList = response.InpectionPromptList;
                        if (inspectionPromptList.Count > 0)
                        {
                            SQLite.BulkInsert(inspectionPromptList, "InspectionPrompt");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.Criticality, "Fetching Criticality List", startFetchStep, isResumingFetch, () =>
                    {
                        CriticalityListResponse response = new Criticality().Fetch(1, 10000);
                        List<CriticalityModel> criticalityList = response.criticalityList;
                        if (criticalityList.Count > 0)
                        {
                            SQLite.BulkInsert(criticalityList, "Criticality");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.Sections, "Fetching Sections", startFetchStep, isResumingFetch, () =>
                    {
                        SectionListResponse response = new Section().Fetch(1, 10000);
                        List<SectionModel> sectionList = response.SectionList;
                        if (sectionList.Count > 0)
                        {
                            SQLite.BulkInsert(sectionList, "Section");
                        }

                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.Manufacturers, "Fetching Manufacturers", startFetchStep, isResumingFetch, () =>
                    {
                        ManufacturerListResponse response = new Manufacturer().Fetch(1, 10000);
                        List<ManufacturerModel> manufacturerList = response.ManufacturerList;
                        if (manufacturerList.Count > 0)
                        {
                            SQLite.BulkInsert(manufacturerList, "Manufacturer");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.ItemTypeManufacturers, "Fetching Item Type Manufacturers", startFetchStep, isResumingFetch, () =>
                    {
                        ItemTypeManufacturerListResponse response = new ItemTypeManufacturer().Fetch(1, 10000);
                        List<ItemTypeManufacturerModel> itemTypeManufacturerList = response.ItemTypeDetailListResponse;
                        if (itemTypeManufacturerList.Count > 0)
                        {
                            // These rows fill Item_Type_Manufacturer, the table that
                            // GetItemTypeIdsForManufacturer reads.
                            SQLite.BulkInsert(itemTypeManufacturerList, "Item_Type_Manufacturer");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.PipeDetails, "Fetching Pipe Details", startFetchStep, isResumingFetch, () =>
                    {
                        PipeDetailListResponse response = new PipeDetail().Fetch(1, 10000);
                        List<PipeDetailModel> pipeList = response.pipeDetailList;
                        if (pipeList.Count > 0)
                        {
                            SQLite.BulkInsert(pipeList, "PipeDetail");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.PipeInspectionTools, "Fetching Pipe Inspection Tools", startFetchStep, isResumingFetch, () =>
                    {
                        PipeInspectionToolListResponse response = new PipeInspectionTool().Fetch(1, 10000);
                        List<PipeInspectionToolModel> toolsList = response.pipeInspectionToolList;
                        if (toolsList.Count > 0)
                        {
                            SQLite.BulkInsert(toolsList, "PipeInspectionTool");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.StandardTypes, "Fetching Standard Types", startFetchStep, isResumingFetch, () =>
                    {
                        StandardTypesListResponse response = new StandardType().Fetch(1, 10000);
                        List<StandardTypeModel> standardTypesList = response.standardTypeList;
                        if (standardTypesList.Count > 0)
                        {
                            // SyncId is set from StandardID, e.g. 7 becomes "7".
                            // ConvertToStandardTypeRequestModel turns it back into the int 7 when
                            // these rows are sent.
                            foreach (StandardTypeModel obj in standardTypesList)
                            {
                                obj.SyncId = obj.StandardID.ToString();
                            }
                            SQLite.BulkInsert(standardTypesList, "StandardType");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.Standards, "Fetching Standards", startFetchStep, isResumingFetch, () =>
                    {
                        StandardsListResponse response = new Standard().Fetch(1, 10000);
                        List<StandardModel> standardsList = response.standardList;
                        if (standardsList.Count > 0)
                        {
                            foreach (StandardModel obj in standardsList)
                            {
                                // The same SyncId rule as standard types applies.
                                // ConvertToStandardRequestModel turns this text back into an int.
                                obj.SyncId = obj.StandardID.ToString();
                            }
                            SQLite.BulkInsert(standardsList, "Standard");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.Inspectors, "Fetching Inspectors and Job Inspectors", startFetchStep, isResumingFetch, () =>
                    {
                        InspectorListResponse response = new Inspector().Fetch(1, 10000);
                        List<InspectorModel> inspectorList = response.InspectorList;
                        // Job inspectors are fetched only when at least one inspector came back,
                        // and their list is inserted without a count check.
                        if (inspectorList.Count > 0)
                        {
                            SQLite.BulkInsert(inspectorList, "Inspector");

                            var ret2 = new JobInspector().Fetch(1, 10000);
                            List<JobInspectorModel> jobInspectors = ret2.JobInspectorList;
                            SQLite.BulkInsert(jobInspectors, "JobInspector");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.SuspectAreas, "Fetching Suspect Areas", startFetchStep, isResumingFetch, () =>
                    {
                        // Suspect areas are fetched with no paging arguments, unlike the other
                        // list steps.
                        SuspectAreaListResponse response = new SuspectedAreas().Fetch();
                        List<SuspectAreaModel> susatreaList = response.suspectAreaModelsList;
                        if (susatreaList.Count > 0)
                        {
                            SQLite.BulkInsert(susatreaList, "SuspectArea");
                        }
                    });

                    // Asset inventory, crane lifting media, inspection items and IRATA hours are
                    // handled by separate methods. This method passes the arguments shown, with
                    // the current job number or rig id where needed.
                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.AssetInventory, "Fetching Asset Inventory", startFetchStep, isResumingFetch, () => FetchAssetInventory(0));
                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.RACategory, "Fetching RA Category", startFetchStep, isResumingFetch, () =>
                    {
                        RACategoryListResponse response = new RACategory().Fetch(1, 10000);
                        List<RACategoryModel> RACategoryList = response.RACategoryList;
                        if (RACategoryList.Count > 0)
                        {
                            SQLite.BulkInsert(RACategoryList, "RACategory");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.RAEquipType, "Fetching RA Equip Type", startFetchStep, isResumingFetch, () =>
                    {
                        RAEquipTypeListResponse response = new RAEquipType().Fetch(1, 10000);
                        List<RAEquipTypeModel> rAEquipTypeList = response.RAEquipTypeList;
                        if (rAEquipTypeList.Count > 0)
                        {
                            SQLite.BulkInsert(rAEquipTypeList, "RAEquipType");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.CraneLiftingMedia, "Fetching Crane Lifting Media", startFetchStep, isResumingFetch, () => FetchCraneLiftingMedia(0, 0));
                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.InspectionItems, "Fetching Inspection Items", startFetchStep, isResumingFetch, () => FetchInspectionItems(FetchDataParam.jobNo));

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.Well, "Fetching Well", startFetchStep, isResumingFetch, () =>
                    {
                        WellListResponse response = new Well().Fetch(1, 10000);
                        List<WellModel> wellList = response.wellList;
                        if (wellList.Count > 0)
                        {
                            SQLite.BulkInsert(wellList, "Well");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.OrganizationSettings, "Fetching Organization Settings", startFetchStep, isResumingFetch, () =>
                    {
                        // Existing settings are deleted before the new ones are saved. A null
                        // settings object in the response therefore leaves no settings stored
                        // locally.
                        OrganizationSettingsResponse response = new OrganizationSettingsBAL().Fetch();
                        Settings settingsBM = response.settings;
                        SettingsDAL.Delete();
                        if (settingsBM != null)
                        {
                            SettingsDAL.Save(settingsBM);
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.Locations, "Fetching Locations", startFetchStep, isResumingFetch, () =>
                    {
                        LocationsResponse response = new Locations().Fetch(FetchDataParam.rigId, 1, 10000);
                        List<LocationModel> locationsList = response.LocationList;
                        if (locationsList.Count > 0)
                        {
                            SQLite.BulkInsert(locationsList, "Location");

                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.DailyMeetings, "Fetching Daily Meetings and Work Scope", startFetchStep, isResumingFetch, () =>
                    {
                        // Meetings are fetched for the current client and job. Meeting pictures
                        // are inserted only when meetings exist.
                        DailyMeetingResponse response = new DailyMeeting().Fetch(FetchDataParam.clientId, FetchDataParam.jobNo, false);
                        List<DailyMeetingModel> dailyMeetingList = response.DailyMeetingList;
                        if (dailyMeetingList.Count > 0)
                        {
                            SQLite.BulkInsert(dailyMeetingList, "DailyMeeting");

                            List<DailyMeetingPicturesModel> ret2 = response.DailyMeetingPictures;
                            SQLite.BulkInsert(ret2, "DailyMeetingPictures");
                        }

                        // Work scope is fetched in the same step whether or not any meetings were
                        // found.
                        WorkScopeListResponse response2 = new WorkScope().Fetch(0);
                        List<WorkScopeModel> workScopeList = response2.Data;
                        if (workScopeList.Count > 0)
                        {
                            SQLite.BulkInsert(workScopeList, "WorkScope");
                        }
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.UTMInspections, "Fetching UTM Inspections", startFetchStep, isResumingFetch, () =>
                    {
                        var response = new UTMItem().BulkFetch();
                        // Each bulk item is converted with a new RepositoryUTMInspections
                        // instance. The list is inserted with no count check, so an empty response
                        // still calls BulkInsert.
                        List<UTMInspectionModel> UTMInspectionList = response.BulkData.Select(Entity => new RepositoryUTMInspections().ToEntity(Entity)).ToList();
                        SQLite.BulkInsert(UTMInspectionList, "UTMInspectionItems");
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.SOP, "Fetching SOP and Reporting Office Options", startFetchStep, isResumingFetch, () =>
                    {
                        // SOP options use a page size of 999, not 10000.
                        SOPListResponse response = new SOP().Fetch(2, null, 1, 999);
                        List<OptionSet> sopList = response.optionSet;
                        if (sopList.Count > 0)
                        {
                            SQLite.BulkInsert(sopList, "SOP");
                        }

                        // Reporting offices come from GetReportingOfficesList rather than from the
                        // server in this step, and they are always inserted.
                        SQLite.BulkInsert(GetReportingOfficesList(), "ReportingOffice");
                    });

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.IRATAHours, "Fetching IRATA Hours", startFetchStep, isResumingFetch, () => FetchIRATAHours(FetchDataParam.rigId));

                    RunFetchStep(fetchSessionId, ref currentFetchStage, FetchStep.InternalRigLocations, "Fetching Internal Rig Locations", startFetchStep, isResumingFetch, () =>
                    {
                        // These rows fill InternalRigLocation, the table that
                        // SyncUnsyncedLocations reads its unsynced rows from.
                        InternalRigLocationListResponse response = new InternalRigLocation().Fetch(FetchDataParam.rigId, 1, 10000);
                        List<InternalRigLocationModel> internalRigLocationList = response.InternalRigLocationList;
                        if (internalRigLocationList.Count > 0)
                        {
                            SQLite.BulkInsert(internalRigLocationList, "InternalRigLocation");
                        }

                    });


                    // Warnings logged during the steps do not stop the run. They only change the
                    // final status text.
                    var completionStatus = GetFetchWarningCount() > 0
                        ? "Fetch completed with API warnings"
                        : "Fetch completed successfully";

                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, completionStatus);
                    // The session is completed and the window closed before the summary is shown,
                    // so the summary appears after the progress window is gone.
                    CompleteFetchSession(fetchSessionId);
                    CloseProgressBarSafely();

                    // Dispatcher.Invoke runs the summary on the UI thread and waits for it to
                    // return before OnCompleted is raised.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ShowFetchCompletionSummary();
                    });

                    // OnCompleted is raised on the background thread with null arguments.
                    if (OnCompleted != null)
                        OnCompleted(null, null);
                }
                catch (OperationCanceledException ex)
                {
                    try
                    {
                        _fetchSessionDAL.CancelSession(fetchSessionId, currentFetchStage, ex.Message);
                    }
                    catch (Exception logEx)
                    {
                        // A failure while recording the cancel is only logged, so the progress
                        // window still closes and the user is still told.
                        CommonMethods.LogError(logEx.Message, "DataProcessor.FetchData.CancelSession");
                    }

                    CloseProgressBarSafely();
                    // FetchDataParam.fetchSessionId is not reset, so the next run can find this
                    // session and resume it.
                    InformUI("Fetch was cancelled. You can resume it later from the last saved checkpoint.", false);

                    if (OnCancelled != null)
                        OnCancelled(null, null);
                }
                catch (Exception ex)
                {
                    // Any other failure marks the session failed at the current stage. The window
                    // is closed and the message is shown, followed by the inner exception's
                    // message when there is one.
                    FailFetchSession(fetchSessionId, currentFetchStage, ex);
                    CloseProgressBarSafely();
                    MessageBox.Show(ex.Message);
                    if (ex.InnerException != null)
                        MessageBox.Show(ex.InnerException.Message);

                }
                finally
                {
                    // Cleanup runs on every path, so a later FetchData call is allowed again. The
                    // active session id and stage are cleared here, while the saved session id in
                    // FetchDataParam is kept.
                    FetchDataParam.isFetchInProgress = false;
                    _isFetchCancellationRequested = false;
                    _activeFetchSessionId = 0;
                    _activeFetchStage = string.Empty;
                }

            });//End of task
        }

        #endregion
    }
}
