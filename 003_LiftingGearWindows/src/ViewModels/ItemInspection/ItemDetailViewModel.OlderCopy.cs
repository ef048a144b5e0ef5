/*
 * Builds a view model for an item inspection screen. The constructor creates every lookup
 * collection and command, then fills item types and inspection units for each inspection category
 * by matching category names read from SQLite. Dropdown options are built by merging distinct
 * values already stored in ITEMMASTER with fixed defaults. Inspectors are narrowed to those
 * assigned to the job in the static FetchDataParam.jobNo, which also drives the loading of
 * locations and assets at the end of the constructor. The class also holds crane media templates,
 * one reusable instance of each add or edit popup, and a handler that opens the corrective action
 * view for an item and closes it on back or save.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using WinMedia = System.Windows.Media;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        private bool _isLoadingAssets = false;
        /// <summary>
        /// Each MediaTypeModel pairs a group heading with the media names listed under it; this set
        /// has one "Crane Lifting Media" group with four entries, wire rope and load chain, each
        /// marked A and B.
        /// </summary>
        private List<MediaTypeModel> itemType1Medias = new List<MediaTypeModel>()
        {
           
            new MediaTypeModel()
            {
                MediaType = "Crane Lifting Media",
                Medias = new List<string>()
                {
                    "Hoist Wire Rope (A)",
                    "Hoist Wire Rope (B)",
                    "Hoist Load Chain (A)",
                    "Hoist Load Chain (B)",
                }
            }
        };

        /// <summary>
        /// Has two groups: five wire rope descriptions and three hook block entries.
        /// </summary>
        private List<MediaTypeModel> itemType2Medias = new List<MediaTypeModel>()
        {
           
            new MediaTypeModel()
            {
                MediaType = "Crane Wire Ropes",
                Medias = new List<string>()
                {
                    "Main Hoist Rope Description",
                    "Auxiliary Hoist Rope Description",
                    "Boom Hoist Rope Description",
                    "Stabiliser Lines Description",
                    "Boom Wire Rope Pendants Description",
                }
            },
             new MediaTypeModel()
            {
                MediaType = "Crane Hook Blocks",
                Medias = new List<string>()
                {
                    "Main Hoist Hook Block",
                    "Auxiliary Hoist Hook Block",
                    "Hook Block Lifting Accessories",
                }
            }
        };
        /// <summary>
        /// Uses the same two group headings as itemType2Medias, but its wire rope group has three
        /// entries, with "Tugger Winch Wire Rope(s)" in place of the boom and stabiliser lines. Its
        /// hook block group is the same.
        /// </summary>
        private List<MediaTypeModel> itemType3Medias = new List<MediaTypeModel>()
        {
            
            new MediaTypeModel()
            {
                MediaType = "Crane Wire Ropes",
                Medias = new List<string>()
                {
                    "Main Hoist Rope Description",
                    "Auxiliary Hoist Rope Description",
                    "Tugger Winch Wire Rope(s)",
                }
            },
             new MediaTypeModel()
            {
                MediaType = "Crane Hook Blocks",
                Medias = new List<string>()
                {
                    "Main Hoist Hook Block",
                    "Auxiliary Hoist Hook Block",
                    "Hook Block Lifting Accessories",
                }
            }
        };

        /// <summary>
        /// Starts as an empty LocationModel rather than null, so code that reads it before a
        /// location is picked gets a blank object.
        /// </summary>
        private LocationModel _selectedLocation = new LocationModel();
        private bool _openCAAfterSave = false;
        /// <summary>
        /// Takes the chosen categories and fills every lookup the screen binds to. The order
        /// matters: the empty collections are created first, then commands are wired, then database
        /// queries replace most of the lists, and the job-specific loads run last.
        /// </summary>
        public ItemDetailViewModel(List<CategoryModel> cats)
        {
            // Collections are created before any query runs, so bound controls and later code find
            // empty collections, not null, even for lists this constructor never fills.
            AnomalyPhotos = new ObservableCollection<InspectionItemPicturesModel>();
            Photos = new PhotosDataModel();
            // Replaces the DAL instance made by the field initializer, which runs before this
            // constructor body.
            manufacturerDAL = new DAL.Manufacturer();
            itemTypeDAL = new DAL.ItemType();
            CurrentItem = new ItemInspectionDataModel();
            Manufacturers = new List<ManufacturerModel>();
            SuspectAreas = new List<SuspectAreaModel>();

            // These manufacturer lists stay empty here; nothing in this constructor fills them.
            ManufacturersListTestVisual = new List<ManufacturerModel>();
            ManufacturersListMPI = new List<ManufacturerModel>();
            ManufacturersListEddyCurrent = new List<ManufacturerModel>();
            ManufacturersListDyePen = new List<ManufacturerModel>();
            ManufacturersListVisual = new List<ManufacturerModel>();
            ManufacturersListUltraSonic = new List<ManufacturerModel>();
            ManufacturersListRejected = new List<ManufacturerModel>();
            ManufacturersListQuarantine = new List<ManufacturerModel>();

            // Standards lists and SOPs also stay empty in this constructor.
            StandardsTestVisual = new List<StandardModel>();
            StandardsContainer = new List<StandardModel>();
            SOPs = new List<SOPModel>();
            StandardsMPI = new List<StandardModel>();
            StandardsEddyCurrent = new List<StandardModel>();
            StandardsRopeAccess = new List<StandardModel>();
            StandardsDyePen = new List<StandardModel>();
            StandardsVisual = new List<StandardModel>();
            StandardsUltraSonic = new List<StandardModel>();
            StandardsAnomalyVisual = new List<StandardModel>();
            StandardsRejected = new List<StandardModel>();
            StandardsQuarantine = new List<StandardModel>();

            // Placeholder only; it is replaced by the job-filtered inspector list further down.
            Inspectors = new List<InspectorModel>();

            // ItemTypes and LocationsList are ObservableCollections, while the other item type
            // lists are plain Lists that are later replaced whole by query results.
            ItemTypesTestVisual = new List<ItemTypeModel>();
            ItemTypes = new ObservableCollection<ItemTypeModel>();
            LocationsList = new ObservableCollection<LocationModel>();
            ItemTypesMPI = new List<ItemTypeModel>();
            ItemTypesDyePen = new List<ItemTypeModel>();
            ItemTypesVisual = new List<ItemTypeModel>();
            ItemTypesUltraSonic = new List<ItemTypeModel>();
            ItemTypesEddyCurrent = new List<ItemTypeModel>();
            ItemTypesRejected = new List<ItemTypeModel>();
            ItemTypesQuarantine = new List<ItemTypeModel>();
            ItemTypesAnomalyVisual = new List<ItemTypeModel>();

            // Each selection starts as a blank ItemTypeModel instead of null, so code that reads
            // its members before the user picks anything does not hit a null reference.
            SelectedItemTypeAnomalyVisual = new ItemTypeModel();
            SelectedItemTypeTestVisual = new ItemTypeModel();
            SelectedItemTypeMPI = new ItemTypeModel();
            SelectedItemTypeEddyCurrent = new ItemTypeModel();
            SelectedItemTypeDyePen = new ItemTypeModel();
            SelectedVisualItemType = new ItemTypeModel();
            SelectedUltraSonicItemType = new ItemTypeModel();
            SelectedItemTypeRejected = new ItemTypeModel();
            SelectedItemTypeQuarantine = new ItemTypeModel();

            // All eight of these lists are overwritten by GetSortedUnits calls below; these empty
            // lists only matter if a call before that point reads them.
            InspectionUnitsTestVisual = new List<InspectionUnitModel>();
            InspectionUnitsMPI = new List<InspectionUnitModel>();
            InspectionUnitsDyePen = new List<InspectionUnitModel>();
            InspectionUnitsEddyCurrent = new List<InspectionUnitModel>();
            InspectionUnitsRejected = new List<InspectionUnitModel>();
            InspectionUnitsQuarantine = new List<InspectionUnitModel>();
            InspectionUnitsVisual = new List<InspectionUnitModel>();
            InspectionUnitsUltraSonic = new List<InspectionUnitModel>();
            CanSave = true;
            // Each command wraps the matching Execute method of this partial class; the method
            // receives the command parameter from the view.
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            SaveCurrentItemCommand = new RelayCommand(ExecuteSaveCurrentItemCommand);
            GridSaveCommand = new RelayCommand(ExecuteCraneMediaSaveCommand);
            MoveToTestCommand = new RelayCommand(ExecuteMoveToTestCommand);
            MoveToVisualCommand = new RelayCommand(ExecuteMoveToVisualCommand);
            InsepctionUnitAddCommand = new RelayCommand(ExecuteInsepctionUnitAddCommand);
            AddNewItemTypeCommand = new RelayCommand(ExecuteAddNewItemTypeCommand);
            AddNewManufacturerCommand = new RelayCommand(ExecuteAddNewManufacturerCommand);
            AddNewRAManufacturerCommand = new RelayCommand(ExecuteAddRANewManufacturerCommand);
            AddNewSuspectAreaCommand = new RelayCommand(ExecuteAddNewSuspectAreaCommand);
            SaveAndCreateCACCommand = new RelayCommand(ExecuteSaveAndCreateCACommand);
            AddNewSOPCommand = new RelayCommand(ExecuteAddNewSOPCommand);
            AddNewStandardTypeCommand = new RelayCommand(ExecuteAddNewStandardTypeCommand);
            AddNewLocationCommand = new RelayCommand(ExecuteAddNewLocationCommand);

            RemovePicCommand = new RelayCommand(ExecuteRemovePicCommand);
            RemoveCranePicCommand = new RelayCommand(ExecuteRemoveCranePicCommand);
            InsepctionUnitEddyCurrentAddCommand = new RelayCommand(ExecuteInsepctionUnitEddyCurrentAddCommand);
            InsepctionUnitUFIAddCommand = new RelayCommand(ExecuteInsepctionUnitUFIAddCommand);
            ShowCorrectiveActionCommand = new RelayCommand(ExecuteShowCorrectiveActionCommand);
            // The parameter is cast with "as", so a parameter that is not an AssetInventoryModel
            // reaches the remove method as null.
            RemoveUTAssetCommand = new RelayCommand(o => ExecuteRemoveUTAsset(o as AssetInventoryModel));
            RemoveTransducerAssetCommand = new RelayCommand(o => ExecuteRemoveTransducerAsset(o as AssetInventoryModel));

            // The command parameter is ignored; the UT and Transducer commands share one method
            // and differ only in the asset kind string passed.
            AddNewUTAssetCommand = new RelayCommand(_ => ExecuteAddNewNDTAsset("UT"));
            AddNewTransducerAssetCommand = new RelayCommand(_ => ExecuteAddNewNDTAsset("Transducer"));

            AddConRowCommand = new RelayCommand(ExecuteAddConRow);
            DeleteConRowCommand = new RelayCommand(ExecuteDeleteConRow);
            AddNewAssetCommand = new RelayCommand(ExecuteAddNewAsset);


            // Stores the caller's list reference as given.
            SelectedCategories = cats;
            // All categories are read once and reused for every name lookup below. Names are
            // trimmed before comparing, so stored names with surrounding spaces still match, but
            // the match is case-sensitive.
            var allStandardCategory = new DAL.Category().Get(null);
            // Example: if "Test & Visual Items" has id 3 and "Load Test" has id 9, categoryIds is
            // "3,9", and the query below selects item types linked to either id in
            // itemtypecategory.
            string categoryIds = string.Join(",", allStandardCategory.Where(y => y.CategoryName.Trim() == "Test & Visual Items" || y.CategoryName.Trim() == "Load Test").ToList().Select(x => x.CategoryId).ToList());
            // The category ids are put into the IN list of the subquery. Item types come back
            // ordered by name, and an item type linked to both categories appears once because the
            // outer query reads itemtype directly.
            ItemTypesTestVisual = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<ItemTypeModel>("", $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({categoryIds})) order by name");
            // GetSortedUnits is given the same category names used to build categoryIds, so the
            // units match the item types chosen above.
            InspectionUnitsTestVisual = GetSortedUnits(allStandardCategory, new[] { "Test & Visual Items", "Load Test" });

            categoryIds = string.Join(",", allStandardCategory.Where(y => y.CategoryName.Trim() == "MPI Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesMPI = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<ItemTypeModel>("", $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({categoryIds})) order by name");
            InspectionUnitsMPI = GetSortedUnits(allStandardCategory, new[] { "MPI Items" });

            // The names used below must match the stored category names exactly after trimming,
            // including case, for example "Dye pen Items" and "ULTRASONIC FLAW INSPECTION".
            categoryIds = string.Join(",", allStandardCategory.Where(y => y.CategoryName.Trim() == "Dye pen Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesDyePen = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<ItemTypeModel>("", $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({categoryIds})) order by name");
            InspectionUnitsDyePen = GetSortedUnits(allStandardCategory, new[] { "Dye pen Items" });

            categoryIds = string.Join(",", allStandardCategory.Where(y => y.CategoryName.Trim() == "Visual Inspection Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesVisual = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<ItemTypeModel>("", $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({categoryIds})) order by name");
            InspectionUnitsVisual = GetSortedUnits(allStandardCategory, new[] { "Visual Inspection Items" });

            categoryIds = string.Join(",", allStandardCategory.Where(y => y.CategoryName.Trim() == "ULTRASONIC FLAW INSPECTION").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesUltraSonic = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<ItemTypeModel>("", $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({categoryIds})) order by name");
            InspectionUnitsUltraSonic = GetSortedUnits(allStandardCategory, new[] { "ULTRASONIC FLAW INSPECTION" });

            categoryIds = string.Join(",", allStandardCategory.Where(y => y.CategoryName.Trim() == "Eddy Current Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesEddyCurrent = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<ItemTypeModel>("", $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({categoryIds})) order by name");
            InspectionUnitsEddyCurrent = GetSortedUnits(allStandardCategory, new[] { "Eddy Current Items" });

            categoryIds = string.Join(",", allStandardCategory.Where(y => y.CategoryName.Trim() == "Quarantine Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesQuarantine = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<ItemTypeModel>("", $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({categoryIds})) order by name");
            InspectionUnitsQuarantine = GetSortedUnits(allStandardCategory, new[] { "Quarantine Items" });

            categoryIds = string.Join(",", allStandardCategory.Where(y => y.CategoryName.Trim() == "Rejected Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesRejected = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<ItemTypeModel>("", $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({categoryIds})) order by name");
            InspectionUnitsRejected = GetSortedUnits(allStandardCategory, new[] { "Rejected Items" });

            // Anomaly Visual Inspection gets item types only; no inspection unit list is loaded
            // for it here.
            categoryIds = string.Join(",", allStandardCategory.Where(y => y.CategoryName.Trim() == "Anomaly Visual Inspection").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesAnomalyVisual = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<ItemTypeModel>("", $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({categoryIds})) order by name");

            // Rope Access item types go into the general ItemTypes collection, which is rebuilt as
            // a new ObservableCollection, not filled in place.
            categoryIds = string.Join(",", allStandardCategory.Where(y => y.CategoryName.Trim() == "Rope Access Inspection").ToList().Select(x => x.CategoryId).ToList());
            ItemTypes = new ObservableCollection<ItemTypeModel>(Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<ItemTypeModel>("", $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({categoryIds})) order by name"));

            Results = new List<string>();
            // GetDistinct runs the given SELECT DISTINCT and returns the values as a list; the
            // WHERE clause leaves out empty strings. The values come from results already saved on
            // items.
            Results = Zentanor.RennoVo.SQLiteManager.SQLite.GetDistinct("SELECT DISTINCT RESULT FROM ITEMMASTER WHERE RESULT != ''");
            ItemValidity = new List<string>();
            ItemValidity = Zentanor.RennoVo.SQLiteManager.SQLite.GetDistinct("SELECT DISTINCT ItemValidity FROM ITEMMASTER WHERE ItemValidity != ''");
            Statuses = new List<string>();
            Statuses = Zentanor.RennoVo.SQLiteManager.SQLite.GetDistinct("SELECT DISTINCT Status FROM ITEMMASTER WHERE Status != ''");
            Criterias = new List<string>();
            // The acceptance criteria texts already saved in ITEMMASTER, taken only from rows that
            // also have a status, with empty strings left out.
            Criterias = Zentanor.RennoVo.SQLiteManager.SQLite.GetDistinct("SELECT DISTINCT AcceptCriteria FROM ITEMMASTER WHERE Status != '' AND AcceptCriteria !=''");
            // The defaults are appended after the stored values only when missing, so none is
            // listed twice. List.Contains compares with case, so a stored "accepted" does not stop
            // "Accepted" from being added, and both appear.
            if (!Results.Contains("Accepted")) Results.Add("Accepted");
            if (!Results.Contains("Rejected")) Results.Add("Rejected");
            if (!Results.Contains("Approved")) Results.Add("Approved");
            if (!Results.Contains("Not Approved")) Results.Add("Not Approved");
            if (!Results.Contains("Quarantine")) Results.Add("Quarantine");

            // Statuses get the same merge: stored values first, then any of the four defaults not
            // already present, in this order.
            if (!Statuses.Contains("Ok")) Statuses.Add("Ok");
            if (!Statuses.Contains("Not Ok")) Statuses.Add("Not Ok");
            if (!Statuses.Contains("Satisfactory")) Statuses.Add("Satisfactory");
            if (!Statuses.Contains("Not Satisfactory")) Statuses.Add("Not Satisfactory");
            // Example: if ITEMMASTER only holds "UNLIMITED", ItemValidity ends up as "UNLIMITED",
            // "Five (5) years", "Ten (10) years".
            if (!ItemValidity.Contains("UNLIMITED")) ItemValidity.Add("UNLIMITED");
            if (!ItemValidity.Contains("Five (5) years")) ItemValidity.Add("Five (5) years");
            if (!ItemValidity.Contains("Ten (10) years")) ItemValidity.Add("Ten (10) years");

            // The lists from here to YesNoOptions are fixed option sets built in code and do not
            // read the database.
            DetectionMediaList = new List<string>();
            DetectionMediaList.Add("Solvent Removable");
            DetectionMediaList.Add("Water Washable");
            DetectionMediaList.Add("Post Emulsifying");

            TechniqueList = new List<string>();
            TechniqueList.Add("Colour contrast");
            TechniqueList.Add("Fluorescent");

            MPIDetectionMediaList = new List<string>();
            MPIDetectionMediaList.Add("Wet");
            MPIDetectionMediaList.Add("Dry");
            MPIDetectionMediaList.Add("Color contrast");
            MPIDetectionMediaList.Add("Fluorescent");

            MPITechniqueList = new List<string>();
            MPITechniqueList.Add("Yoke");
            MPITechniqueList.Add("Coil");
            MPITechniqueList.Add("Central conductor");


            MPICurrentList = new List<string>();
            MPICurrentList.Add("AC");
            MPICurrentList.Add("DC");
            MPICurrentList.Add("Permanent magnet");

            MPIStrengths = new List<string>();
            MPIStrengths.Add("Pie Gauge");
            MPIStrengths.Add("Castrol strip");

            // MPITypes is created empty and gets no entries here.
            MPITypes = new List<string>();

            YesNoOptions = new List<string>();
            YesNoOptions.Add("Yes");
            YesNoOptions.Add("No");

            // All inspectors are read and sorted by name, then filtered to those assigned to the
            // current job. Where keeps the sorted order. Example: if the job lists inspector ids 4
            // and 7, only those two remain, still ordered by name. A job with no assigned
            // inspectors leaves the list empty.
            Inspectors = new DAL.Inspector().Get(null).OrderBy(x => x.InspectorName).ToList();
            var jobIns = new DAL.JobInspector().Get(new JobInspectorModel { JobNo = FetchDataParam.jobNo });
            var jins = jobIns.Select(x => x.InspectorId).ToList();
            Inspectors = Inspectors.Where(i => jins.Contains(i.InspectorId)).ToList();

            // These loads run after the lookups above and use FetchDataParam.jobNo, so that value
            // must be set before this view model is built.
            LoadOfficeNameFromJobNo(FetchDataParam.jobNo);
            ReloadLocations();
            LoadNDTAssetInventories();
            LoadAssetInventories();
            // Suspect areas are loaded for all entries, with no job filter, and replace the empty
            // list created above.
            SuspectAreas = new DAL.SuspectedAreas().Get(null);

        }
        /// <summary>
        /// Opens the corrective action view for the item passed as the command parameter and marks
        /// its popup as open.
        /// </summary>
        private void ExecuteShowCorrectiveActionCommand(object sender)
        {
            var item = sender as ItemInspectionDataModel;
            // A parameter that is not an ItemInspectionDataModel ends the command with no effect.
            if (item is null)
                return;
            // Continues when CategoryId is 7, when Condition is null or empty, or when Condition
            // is "Fail". Example: CategoryId 3 with Condition "Pass" returns here; CategoryId 3
            // with Condition "Fail" goes on.
            if (!(item.CategoryId == 7 || string.IsNullOrEmpty(item.Condition)) && item.Condition != "Fail")
                return;
            // Resetting to false before setting true makes the second assignment a change from
            // false to true every time, even when the flag was already set.
            item.IsCorrectivePopupOpen = false;
            item.IsCorrectivePopupOpen = true;
            OpenCorrectiveActionForItem(item);
            // The handler captures this item and clears its popup flag when the corrective action
            // view raises back or saved.
            EventHandler closePopup = (_, __) => { if (item is not null) item.IsCorrectivePopupOpen = false; };
            CAViewModel.OnBackPressed -= closePopup;
            CAViewModel.OnSaved -= closePopup;
            // The same handler is attached to both events, so going back and saving both close the
            // item's popup.
            CAViewModel.OnBackPressed += closePopup;
            CAViewModel.OnSaved += closePopup;
        }

        /// <summary>
        /// Field initializers run once when the view model is built, so each popup window instance
        /// is created once and reused by later add or edit commands.
        /// </summary>
        private LiftingGear_Windows.Views.frmAddEditItemType ItemTypePopup = new LiftingGear_Windows.Views.frmAddEditItemType();
        private frmAddUpdateStandards standardPopup = new frmAddUpdateStandards();
        private frmAddNewSOP sopPopup = new frmAddNewSOP();
        private Views.Popups.frmNewManufacturerPopup manufPopup = new Views.Popups.frmNewManufacturerPopup();
        private Views.Popups.frmAddNewSuspectAreaPopup susAreaPopup = new Views.Popups.frmAddNewSuspectAreaPopup();
        private LiftingGear_Windows.Views.frmAddEditLocation locationPopup = new LiftingGear_Windows.Views.frmAddEditLocation();
        /// <summary>
        /// This initializer's instance is replaced in the constructor body by a new one of the same
        /// type.
        /// </summary>
        private DAL.Manufacturer manufacturerDAL = new DAL.Manufacturer();
        private DAL.ItemType itemTypeDAL = new DAL.ItemType();

    }
}
