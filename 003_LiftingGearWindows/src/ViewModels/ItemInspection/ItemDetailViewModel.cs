/*
 * Backs an item inspection form. The constructor fills the lookup lists for each inspection
 * category tab from the local SQLite store, each category's item types and units selected by the
 * category's trimmed name, then loads the job's inspectors, locations, assets and tests.
 * CurrentCategory drives routing: ItemForCurrentCategory picks the item that the save and picture
 * commands act on, and PhotosForCurrentCategory picks the photo slots a new picture appears in;
 * each falls back to CurrentItem or Photos. SaveItem validates the item, refuses duplicate
 * serials, writes it, then its pictures, asset links and category extras. It raises OnItemSaved,
 * then opens the corrective action form or shows a success box, then raises OnCompleted.
 */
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
using System.Windows;
using System.Windows.Input;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Re-entrancy guard for LoadNDTAssetInventories. It is true only while that method runs
        /// and is reset in its finally block, so a nested call returns at once instead of clearing
        /// the linked lists a second time.
        /// </summary>
        private bool _isLoadingAssets = false;
        private List<TestsPerformedModel> _allTestsPerformed = new List<TestsPerformedModel>();
        /// <summary>
        /// Created non-null so that bindings and code reading TestsPerformedList or LinkedTests
        /// never see null before LoadTestsPerformed runs.
        /// </summary>
        private ObservableCollection<TestsPerformedModel> _testsPerformedList = new ObservableCollection<TestsPerformedModel>();
        private ObservableCollection<TestsPerformedModel> _linkedTests = new ObservableCollection<TestsPerformedModel>();

        /// <summary>
        /// A fixed catalogue of media names grouped under one media type heading, with four entries
        /// in its single group. The names are literals here and are not read from the database.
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
        /// Two groups: five wire rope descriptions under the rope heading and three hook block
        /// entries under the hook block heading.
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
        /// <summary>
        /// Same two headings as the list above, but the rope group has three entries, with tugger
        /// winch ropes in place of the boom, stabiliser and pendant lines.
        /// </summary>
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
        /// <summary>
        /// Starts as an empty LocationModel rather than null.
        /// </summary>
        private LocationModel _selectedLocation = new LocationModel();
        /// <summary>
        /// One-shot flag set by ExecuteSaveAndCreateCACommand just before it saves. SaveItem clears
        /// it immediately before opening the corrective action form, on the path where the item was
        /// written.
        /// </summary>
        private bool _openCAAfterSave = false;
        /// <summary>
        /// Popup windows, one of each kind, created once when the view model is built and held for
        /// its lifetime.
        /// </summary>
        private frmAddEditItemType ItemTypePopup = new frmAddEditItemType();
        private frmAddUpdateStandards standardPopup = new frmAddUpdateStandards();
        private Views.frmAddNewSOP sopPopup = new Views.frmAddNewSOP();
        private frmNewManufacturerPopup manufPopup = new frmNewManufacturerPopup();
        private frmAddNewSuspectAreaPopup susAreaPopup = new frmAddNewSuspectAreaPopup();
        private frmAddEditLocation locationPopup = new frmAddEditLocation();

        /// <summary>
        /// Data access objects for manufacturers and item types; the constructor assigns fresh
        /// instances to both again.
        /// </summary>
        private Manufacturer manufacturerDAL = new Manufacturer();
        private ItemType itemTypeDAL = new ItemType();

        #region Properties

        /// <summary>
        /// Backing field for CurrentItem. Its setter keeps exactly one OnFailSelected subscription
        /// on whichever item is current.
        /// </summary>
        private ItemInspectionDataModel _currentItem;
        /// <summary>
        /// The item on the form; a row set to Fail opens its corrective action form.
        /// </summary>
        public ItemInspectionDataModel CurrentItem
        {
            get => _currentItem;
            set
            {
                // Unhooks the outgoing item first, so an item no longer on the form cannot open a
                // corrective action form when one of its rows is set to Fail. If the same item is
                // assigned again, it is unhooked and then rehooked, leaving one subscription
                // rather than two.
                if (_currentItem != null) _currentItem.OnFailSelected -= CurrentItem_OnFailSelected;
                SetProperty(ref _currentItem, value);
                // A null value is allowed; in that case no handler is attached.
                if (_currentItem != null) _currentItem.OnFailSelected += CurrentItem_OnFailSelected;
            }
        }
        private ItemInspectionDataModel _currentTestVisualItem;
        /// <summary>
        /// Item shown on the test and visual tab. When null, ItemForCurrentCategory falls back to
        /// CurrentItem for that category.
        /// </summary>
        public ItemInspectionDataModel CurrentTestVisualItem { get => _currentTestVisualItem; set => SetProperty(ref _currentTestVisualItem, value); }
        public ObservableCollection<TestsPerformedModel> TestsPerformedList { get => _testsPerformedList; set => SetProperty(ref _testsPerformedList, value); }
        public ObservableCollection<TestsPerformedModel> LinkedTests { get => _linkedTests; set => SetProperty(ref _linkedTests, value); }
        /// <summary>
        /// Item type choices per category tab. The constructor creates each one empty and then
        /// replaces it with the types linked to that category through the itemtypecategory table,
        /// ordered by name.
        /// </summary>
        private List<ItemTypeModel> _itemTypesTestVisual;
        public List<ItemTypeModel> ItemTypesTestVisual { get => _itemTypesTestVisual; set => SetProperty(ref _itemTypesTestVisual, value); }
        private List<ItemTypeModel> _itemTypesMPI;
        public List<ItemTypeModel> ItemTypesMPI { get => _itemTypesMPI; set => SetProperty(ref _itemTypesMPI, value); }
        private List<ItemTypeModel> _itemTypesDyePen;
        public List<ItemTypeModel> ItemTypesDyePen { get => _itemTypesDyePen; set => SetProperty(ref _itemTypesDyePen, value); }
        private List<ItemTypeModel> _itemTypesVisual;
        public List<ItemTypeModel> ItemTypesVisual { get => _itemTypesVisual; set => SetProperty(ref _itemTypesVisual, value); }
        private List<ItemTypeModel> _itemTypesUltraSonic;
        public List<ItemTypeModel> ItemTypesUltraSonic { get => _itemTypesUltraSonic; set => SetProperty(ref _itemTypesUltraSonic, value); }
        private List<ItemTypeModel> _itemTypesEddyCurrent;
        public List<ItemTypeModel> ItemTypesEddyCurrent { get => _itemTypesEddyCurrent; set => SetProperty(ref _itemTypesEddyCurrent, value); }
        private List<ItemTypeModel> _itemTypesRejected;
        public List<ItemTypeModel> ItemTypesRejected { get => _itemTypesRejected; set => SetProperty(ref _itemTypesRejected, value); }
        private List<ItemTypeModel> _itemTypesQuarantine;
        public List<ItemTypeModel> ItemTypesQuarantine { get => _itemTypesQuarantine; set => SetProperty(ref _itemTypesQuarantine, value); }
        private List<ItemTypeModel> _itemTypesAnomalyVisual;
        public List<ItemTypeModel> ItemTypesAnomalyVisual { get => _itemTypesAnomalyVisual; set => SetProperty(ref _itemTypesAnomalyVisual, value); }
        private List<ItemTypeModel> _itemTypesUltraReport;
        public List<ItemTypeModel> ItemTypesUltraReport { get => _itemTypesUltraReport; set => SetProperty(ref _itemTypesUltraReport, value); }
        private List<ItemTypeModel> _itemTypesUltraThick;
        public List<ItemTypeModel> ItemTypesUltraThick { get => _itemTypesUltraThick; set => SetProperty(ref _itemTypesUltraThick, value); }
        /// <summary>
        /// Item types of the rope access category. Unlike the per-tab lists, this is an observable
        /// collection, so additions show up in the view without the whole list being replaced.
        /// </summary>
        private ObservableCollection<ItemTypeModel> _itemTypes;
        public ObservableCollection<ItemTypeModel> ItemTypes { get => _itemTypes; set => SetProperty(ref _itemTypes, value); }
        private ItemTypeModel _selectedItemType;
        public ItemTypeModel SelectedItemType { get => _selectedItemType; set => SetProperty(ref _selectedItemType, value); }
        /// <summary>
        /// Selected item type per tab. The constructor sets each one to an empty ItemTypeModel
        /// rather than null.
        /// </summary>
        private ItemTypeModel _selectedItemTypeAnomalyVisual;
        public ItemTypeModel SelectedItemTypeAnomalyVisual { get => _selectedItemTypeAnomalyVisual; set => SetProperty(ref _selectedItemTypeAnomalyVisual, value); }
        private ItemTypeModel _selectedItemTypeTestVisual;
        public ItemTypeModel SelectedItemTypeTestVisual { get => _selectedItemTypeTestVisual; set => SetProperty(ref _selectedItemTypeTestVisual, value); }
        private ItemTypeModel _selectedItemTypeMPI;
        public ItemTypeModel SelectedItemTypeMPI { get => _selectedItemTypeMPI; set => SetProperty(ref _selectedItemTypeMPI, value); }
        private ItemTypeModel _selectedItemTypeEddyCurrent;
        public ItemTypeModel SelectedItemTypeEddyCurrent { get => _selectedItemTypeEddyCurrent; set => SetProperty(ref _selectedItemTypeEddyCurrent, value); }
        private ItemTypeModel _selectedItemTypeDyePen;
        public ItemTypeModel SelectedItemTypeDyePen { get => _selectedItemTypeDyePen; set => SetProperty(ref _selectedItemTypeDyePen, value); }
        private ItemTypeModel _selectedVisualItemType;
        public ItemTypeModel SelectedVisualItemType { get => _selectedVisualItemType; set => SetProperty(ref _selectedVisualItemType, value); }
        private ItemTypeModel _selectedUltraSonicItemType;
        public ItemTypeModel SelectedUltraSonicItemType { get => _selectedUltraSonicItemType; set => SetProperty(ref _selectedUltraSonicItemType, value); }
        private ItemTypeModel _selectedItemTypeUltraThick;
        public ItemTypeModel SelectedItemTypeUltraThick { get => _selectedItemTypeUltraThick; set => SetProperty(ref _selectedItemTypeUltraThick, value); }
        private ItemTypeModel _selectedItemTypeUltraReport;
        public ItemTypeModel SelectedItemTypeUltraReport { get => _selectedItemTypeUltraReport; set => SetProperty(ref _selectedItemTypeUltraReport, value); }
        private ItemTypeModel _selectedItemTypeRejected;
        public ItemTypeModel SelectedItemTypeRejected { get => _selectedItemTypeRejected; set => SetProperty(ref _selectedItemTypeRejected, value); }
        private ItemTypeModel _selectedItemTypeQuarantine;
        public ItemTypeModel SelectedItemTypeQuarantine { get => _selectedItemTypeQuarantine; set => SetProperty(ref _selectedItemTypeQuarantine, value); }
        /// <summary>
        /// Inspection units per category tab, as returned by GetSortedUnits for the category names
        /// used in the constructor.
        /// </summary>
        private List<InspectionUnitModel> _inspectionUnitsTestVisual;
        public List<InspectionUnitModel> InspectionUnitsTestVisual { get => _inspectionUnitsTestVisual; set => SetProperty(ref _inspectionUnitsTestVisual, value); }
        private List<InspectionUnitModel> _inspectionUnitsMPI;
        public List<InspectionUnitModel> InspectionUnitsMPI { get => _inspectionUnitsMPI; set => SetProperty(ref _inspectionUnitsMPI, value); }
        private List<InspectionUnitModel> _inspectionUnitsDyePen;
        public List<InspectionUnitModel> InspectionUnitsDyePen { get => _inspectionUnitsDyePen; set => SetProperty(ref _inspectionUnitsDyePen, value); }
        private List<InspectionUnitModel> _inspectionUnitsVisual;
        public List<InspectionUnitModel> InspectionUnitsVisual { get => _inspectionUnitsVisual; set => SetProperty(ref _inspectionUnitsVisual, value); }
        private List<InspectionUnitModel> _inspectionUnitsUltraSonic;
        public List<InspectionUnitModel> InspectionUnitsUltraSonic { get => _inspectionUnitsUltraSonic; set => SetProperty(ref _inspectionUnitsUltraSonic, value); }
        private List<InspectionUnitModel> _inspectionUnitsEddyCurrent;
        public List<InspectionUnitModel> InspectionUnitsEddyCurrent { get => _inspectionUnitsEddyCurrent; set => SetProperty(ref _inspectionUnitsEddyCurrent, value); }
        private List<InspectionUnitModel> _inspectionUnitsRejected;
        public List<InspectionUnitModel> InspectionUnitsRejected { get => _inspectionUnitsRejected; set => SetProperty(ref _inspectionUnitsRejected, value); }
        private List<InspectionUnitModel> _inspectionUnitsQuarantine;
        public List<InspectionUnitModel> InspectionUnitsQuarantine { get => _inspectionUnitsQuarantine; set => SetProperty(ref _inspectionUnitsQuarantine, value); }
        /// <summary>
        /// Manufacturer choices per tab. Each one is created empty in the constructor.
        /// </summary>
        private List<ManufacturerModel> _manufacturersListTestVisual;
        public List<ManufacturerModel> ManufacturersListTestVisual { get => _manufacturersListTestVisual; set => SetProperty(ref _manufacturersListTestVisual, value); }
        private List<ManufacturerModel> _manufacturersListMPI;
        public List<ManufacturerModel> ManufacturersListMPI { get => _manufacturersListMPI; set => SetProperty(ref _manufacturersListMPI, value); }
        private List<ManufacturerModel> _manufacturersListDyePen;
        public List<ManufacturerModel> ManufacturersListDyePen { get => _manufacturersListDyePen; set => SetProperty(ref _manufacturersListDyePen, value); }
        private List<ManufacturerModel> _manufacturersListVisual;
        public List<ManufacturerModel> ManufacturersListVisual { get => _manufacturersListVisual; set => SetProperty(ref _manufacturersListVisual, value); }
        private List<ManufacturerModel> _manufacturersListUltraSonic;
        public List<ManufacturerModel> ManufacturersListUltraSonic { get => _manufacturersListUltraSonic; set => SetProperty(ref _manufacturersListUltraSonic, value); }
        private List<ManufacturerModel> _manufacturersListEddyCurrent;
        public List<ManufacturerModel> ManufacturersListEddyCurrent { get => _manufacturersListEddyCurrent; set => SetProperty(ref _manufacturersListEddyCurrent, value); }
        private List<ManufacturerModel> _manufacturersListRejected;
        public List<ManufacturerModel> ManufacturersListRejected { get => _manufacturersListRejected; set => SetProperty(ref _manufacturersListRejected, value); }
        private List<ManufacturerModel> _manufacturersListQuarantine;
        public List<ManufacturerModel> ManufacturersListQuarantine { get => _manufacturersListQuarantine; set => SetProperty(ref _manufacturersListQuarantine, value); }
        private List<ManufacturerModel> _manufacturersListUltraReport;
        public List<ManufacturerModel> ManufacturersListUltraReport { get => _manufacturersListUltraReport; set => SetProperty(ref _manufacturersListUltraReport, value); }
        private List<ManufacturerModel> _manufacturersListUltraThick;
        public List<ManufacturerModel> ManufacturersListUltraThick { get => _manufacturersListUltraThick; set => SetProperty(ref _manufacturersListUltraThick, value); }
        private List<ManufacturerModel> _manufacturers;
        public List<ManufacturerModel> Manufacturers { get => _manufacturers; set => SetProperty(ref _manufacturers, value); }
        /// <summary>
        /// Standards lists per tab, including container and rope access. The constructor creates
        /// each one empty.
        /// </summary>
        private List<StandardModel> _standardsTestVisual;
        public List<StandardModel> StandardsTestVisual { get => _standardsTestVisual; set => SetProperty(ref _standardsTestVisual, value); }
        private List<StandardModel> _standardsContainer;
        public List<StandardModel> StandardsContainer { get => _standardsContainer; set => SetProperty(ref _standardsContainer, value); }
        private List<StandardModel> _standardsMPI;
        public List<StandardModel> StandardsMPI { get => _standardsMPI; set => SetProperty(ref _standardsMPI, value); }
        private List<StandardModel> _standardsEddyCurrent;
        public List<StandardModel> StandardsEddyCurrent { get => _standardsEddyCurrent; set => SetProperty(ref _standardsEddyCurrent, value); }
        private List<StandardModel> _standardsRopeAccess;
        public List<StandardModel> StandardsRopeAccess { get => _standardsRopeAccess; set => SetProperty(ref _standardsRopeAccess, value); }
        private List<StandardModel> _standardsDyePen;
        public List<StandardModel> StandardsDyePen { get => _standardsDyePen; set => SetProperty(ref _standardsDyePen, value); }
        private List<StandardModel> _standardsVisual;
        public List<StandardModel> StandardsVisual { get => _standardsVisual; set => SetProperty(ref _standardsVisual, value); }
        private List<StandardModel> _standardsUltraSonic;
        public List<StandardModel> StandardsUltraSonic { get => _standardsUltraSonic; set => SetProperty(ref _standardsUltraSonic, value); }
        private List<StandardModel> _standardsUltraReport;
        public List<StandardModel> StandardsUltraReport { get => _standardsUltraReport; set => SetProperty(ref _standardsUltraReport, value); }
        private List<StandardModel> _standardsUltraThick;
        public List<StandardModel> StandardsUltraThick { get => _standardsUltraThick; set => SetProperty(ref _standardsUltraThick, value); }
        private List<StandardModel> _standardsAnomalyVisual;
        public List<StandardModel> StandardsAnomalyVisual { get => _standardsAnomalyVisual; set => SetProperty(ref _standardsAnomalyVisual, value); }
        private List<StandardModel> _standardsRejected;
        public List<StandardModel> StandardsRejected { get => _standardsRejected; set => SetProperty(ref _standardsRejected, value); }
        private List<StandardModel> _standardsQuarantine;
        public List<StandardModel> StandardsQuarantine { get => _standardsQuarantine; set => SetProperty(ref _standardsQuarantine, value); }
        private List<StandardModel> _standards;
        public List<StandardModel> Standards { get => _standards; set => SetProperty(ref _standards, value); }
        /// <summary>
        /// SOP choices, created empty in the constructor.
        /// </summary>
        private List<SOPModel> _sOPs;
        public List<SOPModel> SOPs { get => _sOPs; set => SetProperty(ref _sOPs, value); }
        /// <summary>
        /// Suspect area choices, read in full at the end of the constructor.
        /// </summary>
        private List<SuspectAreaModel> _suspectAreas;
        public List<SuspectAreaModel> SuspectAreas { get => _suspectAreas; set => SetProperty(ref _suspectAreas, value); }
        /// <summary>
        /// Only the inspectors assigned to the current job, sorted by name.
        /// </summary>
        private List<InspectorModel> _inspectors;
        public List<InspectorModel> Inspectors { get => _inspectors; set => SetProperty(ref _inspectors, value); }
        /// <summary>
        /// Locations for the job. The constructor fills it through ReloadLocations.
        /// </summary>
        private ObservableCollection<LocationModel> _locationsList;
        public ObservableCollection<LocationModel> LocationsList { get => _locationsList; set => SetProperty(ref _locationsList, value); }
        /// <summary>
        /// Acceptance criteria values already present on ITEMMASTER rows that also have a non-empty
        /// status.
        /// </summary>
        private List<string> _criterias;
        public List<string> Criterias { get => _criterias; set => SetProperty(ref _criterias, value); }
        /// <summary>
        /// Fixed detection media choices set in the constructor. They include penetrant removal
        /// types as well as the wet and dry forms.
        /// </summary>
        private List<string> _detectionMediaList;
        public List<string> DetectionMediaList { get => _detectionMediaList; set => SetProperty(ref _detectionMediaList, value); }
        private List<string> _itemValidity;
        public List<string> ItemValidity { get => _itemValidity; set => SetProperty(ref _itemValidity, value); }
        /// <summary>
        /// Result choices: distinct stored values first, then any of the fixed defaults that are
        /// missing.
        /// </summary>
        private List<string> _results;
        public List<string> Results { get => _results; set => SetProperty(ref _results, value); }
        private List<string> _statuses;
        public List<string> Statuses { get => _statuses; set => SetProperty(ref _statuses, value); }
        private List<string> _techniqueList;
        public List<string> TechniqueList { get => _techniqueList; set => SetProperty(ref _techniqueList, value); }
        /// <summary>
        /// MPI current, detection media, strength and technique choices are fixed lists built in
        /// the constructor. MPITypes is created empty.
        /// </summary>
        private List<string> _mPICurrentList;
        public List<string> MPICurrentList { get => _mPICurrentList; set => SetProperty(ref _mPICurrentList, value); }
        private List<string> _mPIDetectionMediaList;
        public List<string> MPIDetectionMediaList { get => _mPIDetectionMediaList; set => SetProperty(ref _mPIDetectionMediaList, value); }
        private List<string> _mPIStrengths;
        public List<string> MPIStrengths { get => _mPIStrengths; set => SetProperty(ref _mPIStrengths, value); }
        private List<string> _mPITechniqueList;
        public List<string> MPITechniqueList { get => _mPITechniqueList; set => SetProperty(ref _mPITechniqueList, value); }
        private List<string> _mPITypes;
        public List<string> MPITypes { get => _mPITypes; set => SetProperty(ref _mPITypes, value); }
        /// <summary>
        /// The two literal choices "Yes" and "No", in that order.
        /// </summary>
        private List<string> _yesNoOptions;
        public List<string> YesNoOptions { get => _yesNoOptions; set => SetProperty(ref _yesNoOptions, value); }
        /// <summary>
        /// Assets linked to the current item. SaveItem writes NDT and consumable links together as
        /// InspectionItems_Units rows, and LoadNDTAssetInventories splits them back into the two
        /// lists using IsConsumable.
        /// </summary>
        private ObservableCollection<AssetInventoryModel> _linkedNDTAssets;
        public ObservableCollection<AssetInventoryModel> LinkedNDTAssets { get => _linkedNDTAssets; set => SetProperty(ref _linkedNDTAssets, value); }
        private ObservableCollection<AssetInventoryModel> _linkedConsumableAssets;
        public ObservableCollection<AssetInventoryModel> LinkedConsumableAssets { get => _linkedConsumableAssets; set => SetProperty(ref _linkedConsumableAssets, value); }
        /// <summary>
        /// The job's assets offered for linking, split by IsConsumable in LoadAssetInventories.
        /// Each one is replaced as a whole on reload rather than updated in place.
        /// </summary>
        private ObservableCollection<AssetInventoryModel> _consumableAssetInventoryList;
        public ObservableCollection<AssetInventoryModel> ConsumableAssetInventoryList { get => _consumableAssetInventoryList; set => SetProperty(ref _consumableAssetInventoryList, value); }
        private ObservableCollection<AssetInventoryModel> _ndtAssetInventoryList;
        public ObservableCollection<AssetInventoryModel> NDTAssetInventoryList { get => _ndtAssetInventoryList; set => SetProperty(ref _ndtAssetInventoryList, value); }
        /// <summary>
        /// Anomaly pictures, created empty in the constructor.
        /// </summary>
        private ObservableCollection<InspectionItemPicturesModel> _anomalyPhotos;
        public ObservableCollection<InspectionItemPicturesModel> AnomalyPhotos { get => _anomalyPhotos; set => SetProperty(ref _anomalyPhotos, value); }
        /// <summary>
        /// Photo slots of the Item Detail tab. PhotosForCurrentCategory also returns these for any
        /// category without slots of its own, or when a tab's slots are null.
        /// </summary>
        private PhotosDataModel _photos = new PhotosDataModel();
        public PhotosDataModel Photos { get => _photos; set => SetProperty(ref _photos, value); }
        /// <summary>
        /// Photo slots per category tab; each one is set to an empty PhotosDataModel at
        /// declaration.
        /// </summary>
        private PhotosDataModel _testVisualPhotos = new PhotosDataModel();
        public PhotosDataModel TestVisualPhotos { get => _testVisualPhotos; set => SetProperty(ref _testVisualPhotos, value); }
        private PhotosDataModel _mpiPhotos = new PhotosDataModel();
        public PhotosDataModel MpiPhotos { get => _mpiPhotos; set => SetProperty(ref _mpiPhotos, value); }
        private PhotosDataModel _dyePenPhotos = new PhotosDataModel();
        public PhotosDataModel DyePenPhotos { get => _dyePenPhotos; set => SetProperty(ref _dyePenPhotos, value); }
        private PhotosDataModel _visualPhotos = new PhotosDataModel();
        public PhotosDataModel VisualPhotos { get => _visualPhotos; set => SetProperty(ref _visualPhotos, value); }
        private PhotosDataModel _eddyCurrentPhotos = new PhotosDataModel();
        public PhotosDataModel EddyCurrentPhotos { get => _eddyCurrentPhotos; set => SetProperty(ref _eddyCurrentPhotos, value); }
        private PhotosDataModel _ultraSonicPhotos = new PhotosDataModel();
        public PhotosDataModel UltraSonicPhotos { get => _ultraSonicPhotos; set => SetProperty(ref _ultraSonicPhotos, value); }
        private PhotosDataModel _ultraReportPhotos = new PhotosDataModel();
        public PhotosDataModel UltraReportPhotos { get => _ultraReportPhotos; set => SetProperty(ref _ultraReportPhotos, value); }
        private PhotosDataModel _ultraThickPhotos = new PhotosDataModel();
        public PhotosDataModel UltraThickPhotos { get => _ultraThickPhotos; set => SetProperty(ref _ultraThickPhotos, value); }
        private PhotosDataModel _quarantinePhotos = new PhotosDataModel();
        public PhotosDataModel QuarantinePhotos { get => _quarantinePhotos; set => SetProperty(ref _quarantinePhotos, value); }
        private PhotosDataModel _rejectedPhotos = new PhotosDataModel();
        public PhotosDataModel RejectedPhotos { get => _rejectedPhotos; set => SetProperty(ref _rejectedPhotos, value); }
        /// <summary>
        /// Item on each category tab's form. Each starts null, in which case ItemForCurrentCategory
        /// hands out CurrentItem for that category.
        /// </summary>
        private ItemInspectionDataModel _currentMpiItem;
        public ItemInspectionDataModel CurrentMpiItem { get => _currentMpiItem; set => SetProperty(ref _currentMpiItem, value); }
        private ItemInspectionDataModel _currentDyePenItem;
        public ItemInspectionDataModel CurrentDyePenItem { get => _currentDyePenItem; set => SetProperty(ref _currentDyePenItem, value); }
        private ItemInspectionDataModel _currentVisualItem;
        public ItemInspectionDataModel CurrentVisualItem { get => _currentVisualItem; set => SetProperty(ref _currentVisualItem, value); }
        private ItemInspectionDataModel _currentEddyItem;
        public ItemInspectionDataModel CurrentEddyItem { get => _currentEddyItem; set => SetProperty(ref _currentEddyItem, value); }
        private ItemInspectionDataModel _currentUltraSonicItem;
        public ItemInspectionDataModel CurrentUltraSonicItem { get => _currentUltraSonicItem; set => SetProperty(ref _currentUltraSonicItem, value); }
        private ItemInspectionDataModel _currentUltraReport;
        public ItemInspectionDataModel CurrentUltraReport { get => _currentUltraReport; set => SetProperty(ref _currentUltraReport, value); }
        private ItemInspectionDataModel _currentUltrThickItem;
        public ItemInspectionDataModel CurrentUltrThickItem { get => _currentUltrThickItem; set => SetProperty(ref _currentUltrThickItem, value); }
        private ItemInspectionDataModel _currentQuarantineItem;
        public ItemInspectionDataModel CurrentQuarantineItem { get => _currentQuarantineItem; set => SetProperty(ref _currentQuarantineItem, value); }
        private ItemInspectionDataModel _currentRejectedItem;
        public ItemInspectionDataModel CurrentRejectedItem { get => _currentRejectedItem; set => SetProperty(ref _currentRejectedItem, value); }
        /// <summary>
        /// Active UTI items, read once when the view model is built.
        /// </summary>
        private ObservableCollection<UTIItemsModel> _uTIItemsList;
        public ObservableCollection<UTIItemsModel> UTIItemsList { get => _uTIItemsList; set => SetProperty(ref _uTIItemsList, value); }
        /// <summary>
        /// Thickness readings rows. SaveItem passes them on, through SaveUTIReadings, only when the
        /// current category is ultrasonic thickness.
        /// </summary>
        private ObservableCollection<UTIReadingsModel> _uTIReadingsCollection;
        public ObservableCollection<UTIReadingsModel> UTIReadingsCollection { get => _uTIReadingsCollection; set => SetProperty(ref _uTIReadingsCollection, value); }
        /// <summary>
        /// Container equipment rows. This stays null until ExecuteAddConRow creates it on first
        /// use.
        /// </summary>
        private ObservableCollection<ContainerEquipmentModel> _wSConItemsCollection;
        public ObservableCollection<ContainerEquipmentModel> WSConItemsCollection { get => _wSConItemsCollection; set => SetProperty(ref _wSConItemsCollection, value); }
        private List<JobModel> _reportingOffices;
        public List<JobModel> ReportingOffices { get => _reportingOffices; set => SetProperty(ref _reportingOffices, value); }
        /// <summary>
        /// Reporting office selected for the job.
        /// </summary>
        private JobModel _selectedReportingOffice;
        public JobModel SelectedReportingOffice { get => _selectedReportingOffice; set => SetProperty(ref _selectedReportingOffice, value); }
        /// <summary>
        /// The category whose tab is active, compared against ItemCategoryType values. It chooses
        /// the item to save, the photo slots to fill, the sub-category for a new item, the extra
        /// duplicate check for test and visual items, and which category extras SaveItem writes.
        /// </summary>
        private int _currentCategory;
        public int CurrentCategory { get => _currentCategory; set => SetProperty(ref _currentCategory, value); }
        /// <summary>
        /// Categories handed to the constructor. SaveItem takes a new item's sub-category from the
        /// entry whose CategoryId matches CurrentCategory, else from the first entry.
        /// </summary>
        private List<CategoryModel> _selectedCategories;
        public List<CategoryModel> SelectedCategories { get => _selectedCategories; set => SetProperty(ref _selectedCategories, value); }
        /// <summary>
        /// Set to true in the constructor.
        /// </summary>
        private bool _canSave;
        public bool CanSave { get => _canSave; set => SetProperty(ref _canSave, value); }
        public CorrectiveActionsViewModel CAViewModel { get; set; }
        /// <summary>
        /// Commands bound by the view. All of them are created in the constructor as RelayCommand
        /// instances.
        /// </summary>
        public ICommand SaveCommand { get; set; }
        public ICommand SaveCurrentItemCommand { get; set; }
        public ICommand GridSaveCommand { get; set; }
        public ICommand MoveToTestCommand { get; set; }
        public ICommand MoveToVisualCommand { get; set; }
        public ICommand InsepctionUnitAddCommand { get; set; }
        public ICommand AddNewItemTypeCommand { get; set; }
        public ICommand AddNewManufacturerCommand { get; set; }
        public ICommand AddNewRAManufacturerCommand { get; set; }
        public ICommand AddNewSuspectAreaCommand { get; set; }
        public ICommand SaveAndCreateCACCommand { get; set; }
        public ICommand AddNewSOPCommand { get; set; }
        public ICommand AddNewStandardTypeCommand { get; set; }
        public ICommand AddNewLocationCommand { get; set; }
        public ICommand RemovePicCommand { get; set; }
        public ICommand RemoveCranePicCommand { get; set; }
        public ICommand InsepctionUnitEddyCurrentAddCommand { get; set; }
        public ICommand InsepctionUnitUFIAddCommand { get; set; }
        public ICommand ShowCorrectiveActionCommand { get; set; }
        public ICommand RemoveUTAssetCommand { get; set; }
        public ICommand RemoveTransducerAssetCommand { get; set; }
        public ICommand AddNewUTAssetCommand { get; set; }
        public ICommand AddNewTransducerAssetCommand { get; set; }
        public ICommand AddConRowCommand { get; set; }
        public ICommand DeleteConRowCommand { get; set; }
        public ICommand AddNewAssetCommand { get; set; }
        public ICommand AddNDTAssetToJobCommand { get; set; }
        public ICommand AddConsumableAssetToJobCommand { get; set; }
        public ICommand AddNewConsumableAssetCommand { get; set; }
        public ICommand AddNewUTIItemCommand { get; set; }
        public ICommand AddUTIReadingRowCommand { get; set; }
        public ICommand DeleteUTIReadingRowCommand { get; set; }
        public ICommand RemoveTestCommand { get; set; }

        /// <summary>
        /// OnItemSaved is raised right after the item and its links are written, before any message
        /// box. OnCompleted is raised after the box closes or the corrective action form returns.
        /// In both cases the sender is the saved InspectionItemModel and the args are null.
        /// </summary>
        public event EventHandler OnItemSaved;
        public event EventHandler OnItemSynced;
        public event EventHandler OnCompleted;

        /// <summary>
        /// Dialog windows opened by commands. unitDialogUFI is reassigned on every
        /// ExecuteAddNewNDTAsset call so that the completion handler closes the window that is
        /// currently open.
        /// </summary>
        private frmAddEditCorrectiveAction corActionScreen;
        private Views.frmInspectionUnitAddDialog unitDialog;
        private Views.frmEddyCurrentInspectionUnitAddDialog unitDialogEddyCurrent;
        private Views.Popups.frmUFIUnitAddDialog unitDialogUFI;
        /// <summary>
        /// These may be null; FetchLatestValue then uses a new InspectionUnit and a new
        /// CustomUnitComparer for each call.
        /// </summary>
        private DAL.InspectionUnit inspectionUnit;
        private Classes.CustomUnitComparer comparer;
        private List<StandardModel> _allStandardsListTestVisual;

        #endregion

        /// <summary>
        /// The cats argument becomes SelectedCategories. The rest of the constructor runs in order:
        /// empty collections, commands, per-category item types and units, dropdown values, the
        /// job's inspectors, and then the loaders. CurrentItem is set through its property so that
        /// the fail handler is attached from the start.
        /// </summary>
        public ItemDetailViewModel(List<CategoryModel> cats)
        {
            // Collections are created before any loader runs, so the loaders and bindings add to
            // existing lists instead of null ones.
            AnomalyPhotos = new ObservableCollection<InspectionItemPicturesModel>();

            Photos = new PhotosDataModel();
            manufacturerDAL = new Manufacturer();
            itemTypeDAL = new ItemType();
            // Assigned through the property, not the field, so OnFailSelected is subscribed on
            // this initial empty item.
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

            // Empty models rather than null, so bindings on a selected item type have an object to
            // read before the user chooses one.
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
            // Active UTI items are read here once. Items added later appear only if code adds them
            // to this collection.
            UTIItemsList = new ObservableCollection<UTIItemsModel>(new UTIItemsDAL().GetActive());
            UTIReadingsCollection = new ObservableCollection<UTIReadingsModel>();
            CanSave = true;
            // Commands that take no typed parameter point straight at their Execute methods; the
            // asset commands below wrap them in lambdas.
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
            // The as cast yields null for any parameter that is not an AssetInventoryModel, and
            // both remove methods ignore null.
            RemoveUTAssetCommand = new RelayCommand((object o) => ExecuteRemoveUTAsset(o as AssetInventoryModel));
            RemoveTransducerAssetCommand = new RelayCommand((object o) => ExecuteRemoveTransducerAsset(o as AssetInventoryModel));
            // The command parameter is discarded; each of these two commands opens the asset form
            // with its own fixed asset type string.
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

            SelectedCategories = cats;
            // Every category is read once, and each tab below picks its ids by comparing trimmed
            // category names exactly, so a name with different case or spelling matches nothing.
            List<CategoryModel> cat = new Category().Get(null);
            // Joins the ids of the categories named "Test & Visual Items" or "Load Test" with
            // commas. For example, ids 3 and 7 give "3,7", so the query below reads "categoryid in
            // (3,7)".
            string catVT = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Test & Visual Items" || y.CategoryName.Trim()== "Load Test").ToList().Select(x => x.CategoryId).ToList());
            // Item types are linked to categories through the itemtypecategory table; this picks
            // each type linked to any of the joined ids and sorts the result by name.
            ItemTypesTestVisual = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ("+ catVT + ")) order by name");
            // Units for the same two categories, chosen by name rather than by the joined id
            // string.
            InspectionUnitsTestVisual = GetSortedUnits(cat, new string[] { "Test & Visual Items", "Load Test" });
            // The same id-join and query pattern as above, repeated once per category name.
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
            string catAV = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Anomaly Visual Inspection").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesAnomalyVisual = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catAV + ")) order by name");
            // The ultrasonic report and thickness categories get item types here, but no
            // inspection unit list.
            string catUSR = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Ultrasonic Examination Report").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesUltraReport = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catUSR + ")) order by name");
            string catUST = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Ultrasonic Thickness Report").ToList().Select(x => x.CategoryId).ToList());
            ItemTypesUltraThick = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catUST + ")) order by name");
            string catRA = string.Join(",", cat.Where(y => y.CategoryName.Trim() == "Rope Access Inspection").ToList().Select(x => x.CategoryId).ToList());
            // Rope access item types go into the shared observable ItemTypes collection, not into
            // a per-tab list.
            ItemTypes = new ObservableCollection<ItemTypeModel>(SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + catRA + ")) order by name"));
            Results = new List<string>();
            // Distinct non-empty results already stored on ITEMMASTER rows become the first
            // choices offered.
            Results = SQLite.GetDistinct("SELECT DISTINCT RESULT FROM ITEMMASTER WHERE RESULT != ''");
            ItemValidity = new List<string>();
            ItemValidity = SQLite.GetDistinct("SELECT DISTINCT ItemValidity FROM ITEMMASTER WHERE ItemValidity != ''");
            Statuses = new List<string>();
            Statuses = SQLite.GetDistinct("SELECT DISTINCT Status FROM ITEMMASTER WHERE Status != ''");
            Criterias = new List<string>();
            // Only criteria from rows that have both a non-empty status and a non-empty acceptance
            // criterion are offered.
            Criterias = SQLite.GetDistinct("SELECT DISTINCT AcceptCriteria FROM ITEMMASTER WHERE Status != '' AND AcceptCriteria !=''");
            // Defaults are appended only when missing, so stored values come first. For example,
            // stored ["Rejected", "Passed"] becomes Rejected, Passed, Accepted, Approved, Not
            // Approved, Quarantine. Contains is case-sensitive, so a stored "accepted" does not
            // stop "Accepted" from being added.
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
            // Status defaults are merged the same way: stored values first, then any missing ones
            // of the four.
            if (!Statuses.Contains("Ok"))
                Statuses.Add("Ok");
            if (!Statuses.Contains("Not Ok"))
                Statuses.Add("Not Ok");
            if (!Statuses.Contains("Satisfactory"))
                Statuses.Add("Satisfactory");
            if (!Statuses.Contains("Not Satisfactory"))
                Statuses.Add("Not Satisfactory");
            // Validity defaults are merged the same way.
            if (!ItemValidity.Contains("UNLIMITED"))
                ItemValidity.Add("UNLIMITED");
            if (!ItemValidity.Contains("Five (5) years"))
                ItemValidity.Add("Five (5) years");
            if (!ItemValidity.Contains("Ten (10) years"))
                ItemValidity.Add("Ten (10) years");
            // Detection media, technique and MPI lists are fixed literals; the database does not
            // add to them.
            DetectionMediaList = new List<string>();
            DetectionMediaList.Add("Solvent Removable");
            DetectionMediaList.Add("Water Washable");
            DetectionMediaList.Add("Post Emulsifying");
            DetectionMediaList.Add("Wet");
            DetectionMediaList.Add("Dry");
            TechniqueList = new List<string>();
            TechniqueList.Add("Colour contrast");
            TechniqueList.Add("Fluorescent");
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
            // Left empty; nothing in the constructor adds MPI types.
            MPITypes = new List<string>();

            YesNoOptions = new List<string>();
            YesNoOptions.Add("Yes");
            YesNoOptions.Add("No");

            // Every inspector is read and sorted by name, then kept only if the job's inspector
            // rows name them. Where preserves the name order. A job with no assigned inspectors
            // leaves the list empty.
            Inspectors = new Inspector().Get(null).OrderBy(x => x.InspectorName).ToList();
            List<JobInspectorModel> jobInspectors = new JobInspector().Get(new JobInspectorModel { JobNo = FetchDataParam.jobNo });
            var assignedInspectors = jobInspectors.Select(x => x.InspectorId).ToList();
            Inspectors = Inspectors.Where(i => assignedInspectors.Contains(i.InspectorId)).ToList();

            // At this point CurrentItem is still the new empty item, so LoadNDTAssetInventories
            // clears the linked lists and links nothing unless that item's Id is above zero.
            LoadOfficeNameFromJobNo(FetchDataParam.jobNo);
            ReloadLocations();
            LoadNDTAssetInventories();
            LoadTestsPerformed();
            LoadAssetInventories();
            // Suspect areas are read in full, with no filter.
            SuspectAreas = new SuspectedAreas().Get(null);
        }
            #region Save and commands

        /// <summary>
        /// The item on the form of the current category's tab; the general detail item for any
        /// category without a tab of its own.
        /// </summary>
        private ItemInspectionDataModel ItemForCurrentCategory()
        {
            // For example, with the magnetic particle tab active and CurrentMpiItem null, the save
            // and picture commands act on CurrentItem.
            switch (CurrentCategory)
            {
                case (int)ItemCategoryType.TestAndVisual: return CurrentTestVisualItem ?? CurrentItem;
                case (int)ItemCategoryType.MagneticParticle: return CurrentMpiItem ?? CurrentItem;
                case (int)ItemCategoryType.DyePenetrant: return CurrentDyePenItem ?? CurrentItem;
                case (int)ItemCategoryType.Visual: return CurrentVisualItem ?? CurrentItem;
                case (int)ItemCategoryType.ElectromagneticConductivity: return CurrentEddyItem ?? CurrentItem;
                case (int)ItemCategoryType.Quarantine: return CurrentQuarantineItem ?? CurrentItem;
                case (int)ItemCategoryType.Rejected: return CurrentRejectedItem ?? CurrentItem;
                case (int)ItemCategoryType.UltraSonic: return CurrentUltraSonicItem ?? CurrentItem;
                case (int)ItemCategoryType.UltraReport: return CurrentUltraReport ?? CurrentItem;
                case (int)ItemCategoryType.UltraThickness: return CurrentUltrThickItem ?? CurrentItem;
                default: return CurrentItem;
            }
        }

        private void ExecuteSaveCommand(object obj)
        {
            // Saves whichever item ItemForCurrentCategory chooses for the active tab.
            SaveItem(ItemForCurrentCategory());
        }

        private void ExecuteSaveCurrentItemCommand(object obj)
        {
            // Always saves CurrentItem, whatever tab is active. SaveItem still uses
            // CurrentCategory for the sub-category, the duplicate check and the category extras.
            SaveItem(CurrentItem);
        }

        /// <summary>
        /// Saves the item, then opens its corrective action form.
        /// </summary>
        private void ExecuteSaveAndCreateCACommand(object obj)
        {
            // The flag must be set before the save, because SaveItem reads it only after the item
            // has been written.
            _openCAAfterSave = true;
            ExecuteSaveCommand(obj);
        }

        /// <summary>
        /// Saves the item locally with its pictures and linked assets; Sync uploads it. An item
        /// type and a serial number are required, and a new item whose serial is already in its
        /// sub-category is refused (InspectionItem.IsExists), a new test and visual item also when
        /// its serial is in the test or the visual items register.
        /// </summary>
        private void SaveItem(ItemInspectionDataModel target)
        {
            // A null target returns silently, with no message.
            if (target == null) return;
            // An item type of 0 means none has been chosen. A serial made only of spaces counts as
            // missing.
            if (target.ItemType == 0 || string.IsNullOrWhiteSpace(target.SerialNo))
            {
                new Views.frmMessageBox { Message = "Please select the item type and enter the serial number.", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "" }.ShowDialog();
                return;
            }

            // The sub-category comes from the category the form was opened for.
            if (target.SubCategoryId == 0)
                target.SubCategoryId = SelectedCategories?.FirstOrDefault(x => x.CategoryId == CurrentCategory)?.SubCategoryId
                                       ?? SelectedCategories?.FirstOrDefault()?.SubCategoryId ?? 0;

            // The duplicate checks apply only to new items (Id <= 0). An edited item keeps its own
            // serial without being refused: an item with Id 12 resaved with the same serial
            // passes, while a new item with a serial already in its sub-category is stopped.
            InspectionItem db = new InspectionItem();
            if (target.Id <= 0 && (db.IsExists(target.SerialNo, target.SubCategoryId)
                || (CurrentCategory == (int)ItemCategoryType.TestAndVisual && SerialExistsInTestOrVisual(db, target.SerialNo))))
            {
                new Views.frmMessageBox { Message = "An item with this serial number already exists.", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "" }.ShowDialog();
                return;
            }

            // Stamps the item with the open job number, as a string.
            target.JobNo = FetchDataParam.jobNo.ToString();
            // The DAL works on an InspectionItemModel copy, so the Id it assigns has to be copied
            // back to the form's item.
            var item = target.CopyTo<InspectionItemModel>();
            // A result of zero or less is treated as failure. Nothing else is written and the flag
            // for opening corrective actions stays as it was.
            if (db.InsertUpdate(item) <= 0)
            {
                new Views.frmMessageBox { Message = "Process Failed. Try Again Later", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "" }.ShowDialog();
                return;
            }
            // With the Id copied back, a second save from the same form takes the Id > 0 path and
            // skips the duplicate checks.
            target.Id = item.Id;

            // Items with no picture list skip this step.
            if (target.InspectionItemPictures != null)
            {
                foreach (var pic in target.InspectionItemPictures)
                {
                    // Only new pictures or ones flagged as updated are written.
                    if (pic.Id == 0 || pic.IsUpdated > 0)
                    {
                        // Restamps the parent id because AddPhoto creates pictures with the item's
                        // Id at that moment, which may be 0 for an item that has not been saved
                        // yet.
                        pic.ItemMasterId = item.Id;
                        new InspectionItemPictures().InsertUpdate(pic);
                    }
                }
            }

            // Both the NDT and consumable lists are written as links that carry only the asset id.
            // Empty lists give an empty link list.
            var links = LinkedNDTAssets.Concat(LinkedConsumableAssets)
                .Select(a => new InspectionItemsUnitsModel { AssetInventoryId = a.AssetInventoryId }).ToList();
            db.SaveInspectionItemsUnits(item.Id, item.ItemId, links);
            // Category extras: thickness readings only on the ultrasonic thickness tab, performed
            // tests only on the test and visual tab.
            if (CurrentCategory == (int)ItemCategoryType.UltraThickness) SaveUTIReadings(item);
            if (CurrentCategory == (int)ItemCategoryType.TestAndVisual) SaveItemTests(item);

            // Raised before the modal box, so listeners run before the box blocks the UI.
            OnItemSaved?.Invoke(item, null);

            if (_openCAAfterSave)
            {
                // Cleared before the form opens, so the next plain save shows the success message
                // instead.
                _openCAAfterSave = false;
                OpenCorrectiveActionForItem(target);
            }
            else
            {
                // The success box appears only when the corrective action form is not opened.
                new Views.frmMessageBox { Message = "Item Saved Successfully.", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "" }.ShowDialog();
            }
            // Raised on both branches, after the box is closed or the corrective action handler
            // returns.
            OnCompleted?.Invoke(item, null);
        }

        /// <summary>
        /// Opens the corrective action form for the item, as a Fail selection on it does.
        /// </summary>
        public void OpenCorrectiveActionForItem(ItemInspectionDataModel item)
        {
            // Routes through the same handler that a Fail selection triggers, passing the item as
            // the sender.
            CurrentItem_OnFailSelected(item, EventArgs.Empty);
        }

        /// <summary>
        /// The inspection units of the category, in unit serial order.
        /// </summary>
        private List<InspectionUnitModel> FetchLatestValue(int categoryId)
        {
            // Reads the category's units and sorts them by UnitSerialNumber using
            // CustomUnitComparer rather than the default string order.
            return (inspectionUnit ?? new InspectionUnit()).Get(new InspectionUnitModel { CategoryId = categoryId })
                .OrderBy(u => u.UnitSerialNumber, comparer ?? new CustomUnitComparer())
                .ToList();
        }

        /// <summary>
        /// Saves the crane lifting media rows handed in. The grid's Save hands in its own rows,
        /// which are saved under the current item once it has been saved (its save writes them
        /// before that).
        /// </summary>
        private void ExecuteCraneMediaSaveCommand(object obj)
        {
            // Three cases: a crane lifting media row list is written row by row; a DisplayItem
            // list is saved through SaveCraneMedias only once the current item has an Id; any
            // other parameter does nothing.
            if (obj is IEnumerable<CraneLiftingMediaModel> rows)
            {
                // Each row is inserted or updated on its own, through one DAL instance.
                var dal = new CraneLifingMediaDAL();
                foreach (var row in rows)
                    dal.InsertUpdate(row);
            }
            else if (obj is IEnumerable<DisplayItem> && CurrentItem?.Id > 0)
                SaveCraneMedias(CurrentItem.CopyTo<InspectionItemModel>());
        }

        #endregion

        #region Assets

        /// <summary>
        /// A case-insensitive match on either field counts. For example, TypesofAsset "consumable"
        /// or Category "CONSUMABLE" both return true. Null fields compare false, so such an asset
        /// counts as NDT.
        /// </summary>
        private static bool IsConsumable(AssetInventoryModel asset)
        {
            return string.Equals(asset.TypesofAsset, "Consumable", StringComparison.OrdinalIgnoreCase)
                || string.Equals(asset.Category, "Consumable", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The job's assets to choose from, consumables and NDT equipment, read in full (the job
        /// list carries no type or category), and the assets stored for this job (JobNo), as the
        /// asset form saves them with no job-equipment row, each once.
        /// </summary>
        private void LoadAssetInventories()
        {
            // Combines the job's asset list, with each entry reread by id for its full record, and
            // the assets stored with this JobNo.
            var dal = new AssetInventoryDAL();
            // GroupBy on Id keeps the first copy found, so the job-list copy wins. For example, an
            // asset with Id 5 in both sources appears once.
            var assets = dal.GetByJobNo(FetchDataParam.jobNo).Select(a => dal.GetById(a.AssetInventoryId))
                .Concat(dal.Get(new AssetInventoryModel { JobNo = FetchDataParam.jobNo }))
                .GroupBy(a => a.Id).Select(g => g.First()).ToList();
            // Everything that IsConsumable rejects goes to the NDT list, so the two lists together
            // hold every combined asset exactly once.
            ConsumableAssetInventoryList = new ObservableCollection<AssetInventoryModel>(assets.Where(IsConsumable));
            NDTAssetInventoryList = new ObservableCollection<AssetInventoryModel>(assets.Where(a => !IsConsumable(a)));
        }

        /// <summary>
        /// The assets linked to the current item (InspectionItems_Units), split into NDT equipment
        /// and consumables.
        /// </summary>
        public void LoadNDTAssetInventories()
        {
            // A nested call returns here while a load is already running.
            if (_isLoadingAssets) return;
            _isLoadingAssets = true;
            try
            {
                // Cleared before the Id check, so an unsaved item shows no links from the item
                // that was on the form before it.
                LinkedNDTAssets.Clear();
                LinkedConsumableAssets.Clear();
                // Returning inside try still runs the finally block, so the guard is always reset.
                if (CurrentItem == null || CurrentItem.Id <= 0) return;
                // Links are found by the item's local id, passed as an SQL parameter.
                var links = SQLite.GetAll<InspectionItemsUnitsModel>("", "SELECT * FROM InspectionItems_Units WHERE LocalItemId = @id",
                    new System.Data.SQLite.SQLiteParameter("@id", CurrentItem.Id));
                var dal = new AssetInventoryDAL();
                // Links with no asset id are skipped, as are ids whose asset record no longer
                // exists.
                foreach (var link in links.Where(l => l.AssetInventoryId.HasValue))
                {
                    var asset = dal.GetById(link.AssetInventoryId.Value);
                    if (asset == null) continue;
                    if (IsConsumable(asset)) LinkedConsumableAssets.Add(asset);
                    else LinkedNDTAssets.Add(asset);
                }
            }
            finally
            {
                _isLoadingAssets = false;
            }
        }

        /// <summary>
        /// Opens the asset form for a new NDT asset of the given type.
        /// </summary>
        private void ExecuteAddNewNDTAsset(string assetType)
        {
            // A new window and view model are created on every call, and the field is pointed at
            // this window for the completion handler.
            unitDialogUFI = new frmUFIUnitAddDialog();
            var vm = new AssetInventoryViewModel(false, assetType);
            // Dispatcher.Invoke runs the close and the collection change on the UI thread that
            // owns the window and the bound list.
            vm.OnCompleted += (sender, e) => Application.Current.Dispatcher.Invoke(() =>
            {
                unitDialogUFI.Close();
                // Adds the created asset only when the sender is an AssetInventoryModel that is
                // not already linked, compared by AssetInventoryId.
                if (sender is AssetInventoryModel createdAsset && !LinkedNDTAssets.Any(x => x.AssetInventoryId == createdAsset.AssetInventoryId))
                    LinkedNDTAssets.Add(createdAsset);
            });
            unitDialogUFI.DataContext = vm;
            // ShowDialog blocks until the window closes, normally through the completion handler
            // above.
            unitDialogUFI.ShowDialog();
        }

        private void ExecuteAddNewAsset(object obj)
        {
            // The parameter is passed as the asset type; any non-string parameter becomes null.
            ExecuteAddNewNDTAsset(obj as string);
        }

        private void ExecuteAddNDTAssetToJob(object obj)
        {
            // Parameters of the wrong type and assets already linked, matched by AssetInventoryId,
            // are ignored.
            if (obj is AssetInventoryModel asset && !LinkedNDTAssets.Any(x => x.AssetInventoryId == asset.AssetInventoryId))
                LinkedNDTAssets.Add(asset);
        }

        private void ExecuteAddConsumableAssetToJob(object obj)
        {
            if (obj is AssetInventoryModel asset && !LinkedConsumableAssets.Any(x => x.AssetInventoryId == asset.AssetInventoryId))
                LinkedConsumableAssets.Add(asset);
        }

        private void ExecuteRemoveUTAsset(AssetInventoryModel asset)
        {
            // Removes by reference, so only the exact instance held in the list is taken out.
            if (asset != null) LinkedNDTAssets.Remove(asset);
        }

        private void ExecuteRemoveTransducerAsset(AssetInventoryModel asset)
        {
            // Transducer assets live in the same NDT list as UT assets, so this removes from
            // LinkedNDTAssets as well.
            if (asset != null) LinkedNDTAssets.Remove(asset);
        }

        private void ExecuteAddConRow(object obj)
        {
            // Created on first use, since nothing else initialises it.
            if (WSConItemsCollection == null)
                WSConItemsCollection = new ObservableCollection<ContainerEquipmentModel>();
            WSConItemsCollection.Add(new ContainerEquipmentModel());
        }

        private void ExecuteDeleteConRow(object obj)
        {
            // The parameter must be a ContainerEquipmentModel; a null collection is tolerated.
            if (obj is ContainerEquipmentModel row)
                WSConItemsCollection?.Remove(row);
        }

        #endregion
            #region Pictures

        /// <summary>
        /// The photo slots of the tab that takes the photo: the ones it names (the Item Detail
        /// tab shows Photos whatever the category), else the current category's tab's.
        /// </summary>
        private PhotosDataModel PhotosForCurrentCategory(PhotosDataModel shown)
        {
            // Explicit slots win. For example, the Item Detail tab passes Photos, so its photo
            // lands there even while CurrentCategory is MPI.
            if (shown != null) return shown;
            switch (CurrentCategory)
            {
                case (int)ItemCategoryType.TestAndVisual: return TestVisualPhotos ?? Photos;
                case (int)ItemCategoryType.MagneticParticle: return MpiPhotos ?? Photos;
                case (int)ItemCategoryType.DyePenetrant: return DyePenPhotos ?? Photos;
                case (int)ItemCategoryType.Visual: return VisualPhotos ?? Photos;
                case (int)ItemCategoryType.ElectromagneticConductivity: return EddyCurrentPhotos ?? Photos;
                case (int)ItemCategoryType.Quarantine: return QuarantinePhotos ?? Photos;
                case (int)ItemCategoryType.Rejected: return RejectedPhotos ?? Photos;
                case (int)ItemCategoryType.UltraSonic: return UltraSonicPhotos ?? Photos;
                case (int)ItemCategoryType.UltraReport: return UltraReportPhotos ?? Photos;
                case (int)ItemCategoryType.UltraThickness: return UltraThickPhotos ?? Photos;
                default: return Photos;
            }
        }

        /// <summary>
        /// Asks for an image file for the slot (1 based); shown names the tab's slots when they
        /// are not the current category's.
        /// </summary>
        public void SelectPicture(int index, PhotosDataModel shown = null)
        {
            // Only the listed image extensions are offered.
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Image Only(*.jpg; *.jpeg; *.gif; *.bmp; *.png)|*.jpg; *.jpeg; *.gif; *.bmp; *.png";

            // The dialog's result is not read. A cancel leaves FileName empty, and the check below
            // skips the add.
            dlg.ShowDialog();

            if (!string.IsNullOrEmpty(dlg.FileName))
            {
                AddPhoto(index, dlg.FileName, shown);
            }
        }

        /// <summary>
        /// Dropped files fill consecutive slots from the target slot up to slot 8; the rest are
        /// ignored.
        /// </summary>
        public void DropPictures(int index, string[] files, PhotosDataModel shown = null)
        {
            // For example, dropping five files on slot 6 fills slots 6, 7 and 8; the fourth and
            // fifth files are ignored. Dropping three files on slot 1 fills slots 1 to 3.
            for (int i = 0; i < files.Length && index + i <= 8; i++)
            {
                AddPhoto(index + i, files[i], shown);
            }
        }

        /// <summary>
        /// Copies the picture into the Photos folder with a 200 by 200 thumbnail, and puts it in
        /// the slot of the current item: a slot already holding a picture is replaced, otherwise
        /// the picture is added after the others. Saving the item writes it.
        /// </summary>
        private void AddPhoto(int index, string filePath, PhotosDataModel shown)
        {
            // The picture list always belongs to the current category's item, even when shown
            // names other slots.
            var target = ItemForCurrentCategory();
            if (target == null) return;

            // Creating the thumbs folder also creates the Photos folder above it if that is
            // missing.
            string IMAGE_DIR = Globals.BASE_DIR + "Photos\\";
            string IMAGE_THUMBS_DIR = IMAGE_DIR + "thumbs\\";
            if (!System.IO.Directory.Exists(IMAGE_THUMBS_DIR))
                System.IO.Directory.CreateDirectory(IMAGE_THUMBS_DIR);

            // The copy keeps the file's name. The copy is skipped when the source already is that
            // Photos file, and overwrite is true, so a same-named file from elsewhere replaces the
            // stored copy.
            var picture = IMAGE_DIR + System.IO.Path.GetFileName(filePath);
            if (!string.Equals(System.IO.Path.GetFullPath(filePath), System.IO.Path.GetFullPath(picture), StringComparison.OrdinalIgnoreCase))
                System.IO.File.Copy(filePath, picture, true);

            // For example, C:\x\crack.jpg becomes Photos\crack.jpg with thumbnail
            // Photos\thumbs\crack_thumb.png, always saved as PNG.
            var thumb = IMAGE_THUMBS_DIR + System.IO.Path.GetFileNameWithoutExtension(filePath) + "_thumb.png";
            var img = CommonMethods.resizeImage(new System.Drawing.Bitmap(picture), new System.Windows.Size(200, 200));
            img.Save(thumb, System.Drawing.Imaging.ImageFormat.Png);

            if (target.InspectionItemPictures == null) target.InspectionItemPictures = new List<InspectionItemPicturesModel>();
            // A 1-based slot index maps to a list position. With two pictures, slot 2 replaces
            // position 1, while slot 5 appends a third picture, so list order need not match slot
            // numbers.
            if (target.InspectionItemPictures.Count > index - 1)
            {
                var selectedModel = target.InspectionItemPictures[index - 1];
                selectedModel.PicturePath = picture;
                selectedModel.ThumbnailPath = thumb;
                selectedModel.Picture = System.IO.Path.GetFileName(picture);
                // The flag makes SaveItem write this changed picture again.
                selectedModel.IsUpdated = 1;
            }
            else
            {
                // ItemMasterId is the item's current Id, which SaveItem restamps after the item
                // itself has been written.
                target.InspectionItemPictures.Add(new InspectionItemPicturesModel { ItemMasterId = target.Id, ItemId = target.ItemId, PicturePath = picture, ThumbnailPath = thumb, Picture = System.IO.Path.GetFileName(picture), IsUpdated = 1 });
            }

            // The list change above stands even when no slots are found; only the on-screen image
            // is skipped.
            var slots = PhotosForCurrentCategory(shown);
            if (slots == null) return;
            var image = CommonMethods.GetBitmapImage(picture);
            // An index outside 1 to 8 updates the picture list but sets no slot image.
            switch (index)
            {
                case 1: slots.Pic1 = image; break;
                case 2: slots.Pic2 = image; break;
                case 3: slots.Pic3 = image; break;
                case 4: slots.Pic4 = image; break;
                case 5: slots.Pic5 = image; break;
                case 6: slots.Pic6 = image; break;
                case 7: slots.Pic7 = image; break;
                case 8: slots.Pic8 = image; break;
            }
        }

        #endregion
    }
}
