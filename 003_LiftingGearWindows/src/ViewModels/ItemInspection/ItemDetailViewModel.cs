using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Both flags are fields of this partial class; nothing in the constructor sets them.
        /// </summary>
        private bool _isLoadingAssets = false;
        private List<TestsPerformedModel> _allTestsPerformed = new List<TestsPerformedModel>();
        private ObservableCollection<TestsPerformedModel> _testsPerformedList = new ObservableCollection<TestsPerformedModel>();
        private ObservableCollection<TestsPerformedModel> _linkedTests = new ObservableCollection<TestsPerformedModel>();

        /// <summary>
        /// Fixed media names for the first item-type variant. Each MediaTypeModel is one heading
        /// with its media entries listed under it.
        /// </summary>
        private List<MediaTypeModel> itemType1Medias = new List<MediaTypeModel>{
                new MediaTypeModel {
                    MediaType = "Crane Lifting Media",
                    Medias = new List<string> {
                        "Hoist Wire Rope (A)",
                        "Hoist Wire Rope (B)",
                        "Hoist Load Chain (A)",
                        "Hoist Load Chain (B)" } }
            };
        /// <summary>
        /// Same two headings as itemType3Medias. Only the wire rope entries differ between the two
        /// lists.
        /// </summary>
        private List<MediaTypeModel> itemType2Medias = new List<MediaTypeModel>{
                new MediaTypeModel {
                    MediaType = "Crane Wire Ropes",
                    Medias = new List<string> {
                        "Main Hoist Rope Description",
                        "Auxiliary Hoist Rope Description",
                        "Boom Hoist Rope Description",
                        "Stabiliser Lines Description",
                        "Boom Wire Rope Pendants Description" } },
                        new MediaTypeModel {
                    MediaType = "Crane Hook Blocks",
                    Medias = new List<string> {
                        "Main Hoist Hook Block",
                        "Auxiliary Hoist Hook Block",
                        "Hook Block Lifting Accessories" } },
            };
        private List<MediaTypeModel> itemType3Medias = new List<MediaTypeModel>{
                new MediaTypeModel {
                    MediaType = "Crane Wire Ropes",
                    Medias = new List<string> {
                        "Main Hoist Rope Description",
                        "Auxiliary Hoist Rope Description",
                        "Tugger Winch Wire Rope(s)" } },
                        new MediaTypeModel {
                    MediaType = "Crane Hook Blocks",
                    Medias = new List<string> {
                        "Main Hoist Hook Block",
                        "Auxiliary Hoist Hook Block",
                        "Hook Block Lifting Accessories" } },
            };
        private LocationModel _selectedLocation = new LocationModel();
        private bool _openCAAfterSave = false;
        /// <summary>
        /// Each add/edit popup is created once per view model, so every open of a popup reuses that
        /// same window instance.
        /// </summary>
        private frmAddEditItemType ItemTypePopup = new frmAddEditItemType();
        private frmAddUpdateStandards standardPopup = new frmAddUpdateStandards();
        private Views.frmAddNewSOP sopPopup = new Views.frmAddNewSOP();
        private frmNewManufacturerPopup manufPopup = new frmNewManufacturerPopup();
        private frmAddNewSuspectAreaPopup susAreaPopup = new frmAddNewSuspectAreaPopup();
        private frmAddEditLocation locationPopup = new frmAddEditLocation();

        private Manufacturer manuDB = new Manufacturer();
        private ItemType ITDB = new ItemType();
        /// <summary>
        /// Reads FetchDataParam.jobNo for the inspector filter and the office, location and asset
        /// loads, so that value must be set before this view model is built.
        /// </summary>
        public ItemDetailViewModel(List<CategoryModel> cats)
        {
            // Every list and selection is created before the database loads below. Bindings
            // therefore start empty rather than null if a later load throws.
            AnomalyPhotos = new ObservableCollection<InspectionItemPicturesModel>();

            Photos = new PhotosDataModel();
            manuDB = new Manufacturer();
            ITDB = new ItemType();
            CurrentItem = new ItemInspectionDataModel();

            Manufacturers = new List<ManufacturerModel>();
            SuspectAreas = new List<SuspectAreaModel>();
            ManufacturersListTestVisual = new List<ManufacturerModel>();
            ManufacturersListMPI = new List<ManufacturerModel>();
            ManufacturersListEddyCurrent = new List<ManufacturerModel>();
            ManufacturersListDyePen = new List<ManufacturerModel>();
            ManufacturersListVisual = new List<ManufacturerModel>();
            ManufacturersListUltraSonic = new List<ManufacturerModel>();
            ManufacturersListUltraReport = new List<ManufacturerModel>();
            ManufacturersListUltraThick = new List<ManufacturerModel>();
            ManufacturersListRejected = new List<ManufacturerModel>();
            ManufacturersListQuarantine = new List<ManufacturerModel>();

            StandardsTestVisual = new List<StandardModel>();
            StandardsContainer = new List<StandardModel>();
            SOPs = new List<SOPModel>();
            StandardsMPI = new List<StandardModel>();
            StandardsEddyCurrent = new List<StandardModel>();
            StandardsRopeAccess = new List<StandardModel>();
            StandardsDyePen = new List<StandardModel>();
            StandardsVisual = new List<StandardModel>();
            StandardsUltraSonic = new List<StandardModel>();
            StandardsUltraReport = new List<StandardModel>();
            StandardsUltraThick = new List<StandardModel>();
            StandardsAnomalyVisual = new List<StandardModel>();
            StandardsRejected = new List<StandardModel>();
            StandardsQuarantine = new List<StandardModel>();

            Inspectors = new List<InspectorModel>();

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
            ItemTypesUltraReport = new List<ItemTypeModel>();
            ItemTypesUltraThick = new List<ItemTypeModel>();

            SelectedItemTypeAnomalyVisual = new ItemTypeModel();
            SelectedItemTypeTestVisual = new ItemTypeModel();
            SelectedItemTypeMPI = new ItemTypeModel();
            SelectedItemTypeEddyCurrent = new ItemTypeModel();
            SelectedItemTypeDyePen = new ItemTypeModel();
            SelectedVisualItemType = new ItemTypeModel();
            SelectedUltraSonicItemType = new ItemTypeModel();
            SelectedItemTypeUltraThick = new ItemTypeModel();
            SelectedItemTypeUltraReport = new ItemTypeModel();
            SelectedItemTypeRejected = new ItemTypeModel();
            SelectedItemTypeQuarantine = new ItemTypeModel();

            InspectionUnitsTestVisual = new List<InspectionUnitModel>();
            InspectionUnitsMPI = new List<InspectionUnitModel>();
            InspectionUnitsDyePen = new List<InspectionUnitModel>();
            InspectionUnitsEddyCurrent = new List<InspectionUnitModel>();
            InspectionUnitsRejected = new List<InspectionUnitModel>();
            InspectionUnitsQuarantine = new List<InspectionUnitModel>();
            InspectionUnitsVisual = new List<InspectionUnitModel>();
            InspectionUnitsUltraSonic = new List<InspectionUnitModel>();
            LinkedNDTAssets = new ObservableCollection<AssetInventoryModel>();
            ConsumableAssetInventoryList = new ObservableCollection<AssetInventoryModel>();
            LinkedConsumableAssets = new ObservableCollection<AssetInventoryModel>();
            // Only active UTI items are loaded, once, when the view model is built.
            UTIItemsList = new ObservableCollection<UTIItemsModel>(new UTIItemsDAL().GetActive());
            UTIReadingsCollection = new ObservableCollection<UTIReadingsModel>();
            CanSave = true;
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            SaveCommand2 = new RelayCommand(ExecuteSaveCommand2);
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
            ShowCorrectiveActionCommand = new RelayCommand(GetCorrectiveAction);
            RemoveUTAssetCommand = new RelayCommand((object o) => ExecuteRemoveUTAsset(o as AssetInventoryModel));
            RemoveTransducerAssetCommand = new RelayCommand((object o) => ExecuteRemoveTransducerAsset(o as AssetInventoryModel));
            AddNewUTAssetCommand = new RelayCommand((_)=> ExecuteAddNewNDTAsset("UT"));
            AddNewTransducerAssetCommand = new RelayCommand((_)=> ExecuteAddNewNDTAsset("Transducer"));
            AddConRowCommand = new RelayCommand(ExecuteAddConRow);
            DeleteConRowCommand = new RelayCommand(ExecuteDeleteConRow);
            AddNewAssetCommand = new RelayCommand(ExecuteAddNewAsset);
            AddNDTAssetToJobCommand = new RelayCommand(ExecuteAddNDTAssetToJob);
            AddConsumableAssetToJobCommand = new RelayCommand(ExecuteAddConsumableAssetToJob);
            AddNewConsumableAssetCommand = new RelayCommand(ExecuteAddNewConsumableAsset);
            AddNewUTIItemCommand = new RelayCommand(ExecuteAddNewUTIItem);
            AddUTIReadingRowCommand = new RelayCommand(ExecuteAddUTIReadingRow);
            DeleteUTIReadingRowCommand = new RelayCommand(ExecuteDeleteUTIReadingRow);
            RemoveTestCommand = new RelayCommand(ExecuteRemoveTest);

            // The caller's categories are kept as given. The lookups below query every category in
            // the database and do not filter by this list.
            SelectedCategories = cats;
            List<CategoryModel> cat = new Category().Get(null);
            // Category names match exactly after trimming and are case-sensitive. If several
            // categories share a name, all their ids go in, e.g. ids 3 and 7 give "3,7". If none
            // match, the IN list is empty and no item types load.
            string catVT = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Test & Visual Items" || y.CategoryName.Trim()== "Load Test").ToList().Select(x => x.CategoryId).ToList());
            // This list takes item types from both the test-and-visual and load-test categories.
            // The query sorts them by name.
            ItemTypesTestVisual = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ("+ catVT + ")) order by name");
            // Units for each group come from the same category names as its item types.
            InspectionUnitsTestVisual = GetSortedUnits(cat, new string[] { "Test & Visual Items", "Load Test" });
            string catMPI = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "MPI Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesMPI = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catMPI + ")) order by name");
            InspectionUnitsMPI = GetSortedUnits(cat, new string[] { "MPI Items" });
            string catDPI = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Dye pen Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesDyePen = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catDPI + ")) order by name");
            InspectionUnitsDyePen = GetSortedUnits(cat, new string[] { "Dye pen Items" });
            string catVT1 = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Visual Inspection Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesVisual = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catVT1 + ")) order by name");
            InspectionUnitsVisual = GetSortedUnits(cat, new string[] { "Visual Inspection Items" });
            string catUS = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "ULTRASONIC FLAW INSPECTION").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesUltraSonic = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catUS + ")) order by name");
            InspectionUnitsUltraSonic = GetSortedUnits(cat, new string[] { "ULTRASONIC FLAW INSPECTION" });
            string catEDC = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Eddy Current Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesEddyCurrent = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catEDC + ")) order by name");
            InspectionUnitsEddyCurrent = GetSortedUnits(cat, new string[] { "Eddy Current Items" });
            string catQ = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Quarantine Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesQuarantine = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catQ + ")) order by name");
            InspectionUnitsQuarantine = GetSortedUnits(cat, new string[] { "Quarantine Items" });
            string catR = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Rejected Items").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesRejected = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catR + ")) order by name");
            InspectionUnitsRejected = GetSortedUnits(cat, new string[] { "Rejected Items" });
            // The anomaly visual, ultrasonic report and thickness groups get item types only. No
            // inspection units are loaded for them here.
            string catAV = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Anomaly Visual Inspection").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesAnomalyVisual = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catAV + ")) order by name");
            string catUSR = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Ultrasonic Examination Report").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesUltraReport = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catUSR + ")) order by name");
            string catUST = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Ultrasonic Thickness Report").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesUltraThick = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catUST + ")) order by name");
            string catRA = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Rope Access Inspection").ToList().Select(x => x.CategoryId).ToList());
            // Rope access item types go into ItemTypes, the observable collection. The
            // add-item-type popup can therefore change the list after load.
            ItemTypes = new ObservableCollection<ItemTypeModel>(SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catRA + ")) order by name"));
            Results = new List<string>();
            // Choices start from values already saved in ITEMMASTER, with blanks left out. The
            // defaults below are appended only when missing, so stored values come first.
            Results = SQLite.GetDistinct("SELECT DISTINCT RESULT FROM ITEMMASTER WHERE RESULT != ''");
            ItemValidity = new List<string>();
            ItemValidity = SQLite.GetDistinct("SELECT DISTINCT ItemValidity FROM ITEMMASTER WHERE ItemValidity != ''");
            Statuses = new List<string>();
            Statuses = SQLite.GetDistinct("SELECT DISTINCT Status FROM ITEMMASTER WHERE Status != ''");
            Criterias = new List<string>();
            Criterias = SQLite.GetDistinct("SELECT DISTINCT Status AND AcceptCriteria FROM ITEMMASTER WHERE Status != '' AND AcceptCriteria !=''");
            // Contains is case-sensitive. If a different casing such as "accepted" is stored,
            // "Accepted" is still appended and both appear.
            if (!Results.Contains("Accepted"))
                Results.Add("Accepted");
            if (!Results.Contains("Rejected"))
                Results.Add("Rejected");
            if (!Results.Contains("Approved"))
                Results.Add("Approved");
            if (!Results.Contains("Not Approved"))
                Results.Add("Not Approved");
            if (!Results.Contains("Quarantine"))
                Results.Add("Quarantine");
            if (!Statuses.Contains("Ok"))
                Statuses.Add("Ok");
            if (!Statuses.Contains("Not Ok"))
                Statuses.Add("Not Ok");
            if (!Statuses.Contains("Satisfactory"))
                Statuses.Add("Satisfactory");
            if (!Statuses.Contains("Not Satisfactory"))
                Statuses.Add("Not Satisfactory");
            // Validity strings are free text. They must match stored values exactly to avoid a
            // near-duplicate entry.
            if (!ItemValidity.Contains("UNLIMITED"))
                ItemValidity.Add("UNLIMITED");
            if (!ItemValidity.Contains("Five (5) years"))
                ItemValidity.Add("Five (5) years");
            if (!ItemValidity.Contains("Ten (10) years"))
                ItemValidity.Add("Ten (10) years");
            // Penetrant detection media and techniques are fixed lists. They are not read from the
            // database.
            DetectionMediaList = new List<string>();
            DetectionMediaList.Add("Solvent Removable");
            DetectionMediaList.Add("Water Washable");
            DetectionMediaList.Add("Post Emulsifying");
            DetectionMediaList.Add("Wet");
            DetectionMediaList.Add("Dry");
            TechniqueList = new List<string>();
            TechniqueList.Add("Colour contrast");
            TechniqueList.Add("Fluorescent");
            // The MPI list repeats "Wet" and "Dry" from the penetrant list, because each list is
            // bound on its own.
            MPIDetectionMediaList = new List<string>();
            MPIDetectionMediaList.Add("Wet");
            MPIDetectionMediaList.Add("Dry");
            MPIDetectionMediaList.Add("Color contrast");
            MPIDetectionMediaList.Add("Fluorescent");
            MPIDetectionMediaList.Add("Visible");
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
            // MPITypes starts empty, and the constructor adds nothing to it.
            MPITypes = new List<string>();

            YesNoOptions = new List<string>();
            YesNoOptions.Add("Yes");
            YesNoOptions.Add("No");

            // The list is sorted by name before filtering, and Where keeps that order. The result
            // is the job's inspectors in name order. A job with no assigned inspectors leaves the
            // list empty.
            Inspectors = new Inspector().Get(null).OrderBy(x => x.InspectorName).ToList();
            // Assignments are looked up by job number only. An inspector assigned more than once
            // appears once, because the filter runs over the inspector list.
            List<JobInspectorModel> twe = new JobInspector().Get(new JobInspectorModel { JobNo = FetchDataParam.jobNo });
            var assignedInspectors = twe.Select(x => x.InspectorId).ToList();
            Inspectors = Inspectors.Where(i => assignedInspectors.Contains(i.InspectorId)).ToList();

            // These loaders run after all lists above exist, so they can fill or replace them.
            // Each one reads the current job from FetchDataParam.jobNo.
            LoadOfficeNameFromJobNo(FetchDataParam.jobNo);
            ReloadLocations();
            LoadNDTAssetInventories();
            LoadTestsPerformed();
            LoadAssetInventories();
            // Suspect areas are fetched without a filter and replace the empty list made earlier.
            SuspectAreas = new SuspectedAreas().Get(null);
        }
    }
}
