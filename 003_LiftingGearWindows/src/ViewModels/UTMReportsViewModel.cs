/*
 * Holds the bindable state of a UTM report screen and the rules that keep its selections
 * consistent. Report rows are kept twice: OriginalList is the full set, and ItemsCollection is
 * what SelectedItemType and Keyword rebuild for display. ItemsCollections holds the readings of
 * the current report. Choosing a structure sets off a cascade: it may ask for confirmation, then
 * reloads class rules through ClassRuleDAL, readings through GetPanelUTMData, and panel groups and
 * panels for that structure, and it may select the newest class rule. The lookup-list setters
 * replace a zero id with the local id so that later lookups compare one id. CurrentModel and
 * ItemsCollections must be set before a structure or class rule is selected, because those setters
 * write to them without a null check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using Microsoft.Win32;
using NLog;
using System.Windows.Threading;

namespace LiftingGear_Windows.ViewModels
{
    public partial class UTMReportsViewModel : BaseViewModel, IDisposable
    {
        private bool _enableDraft;

        public bool EnableDraft
        {
            get { return _enableDraft; }
            set
            {
                SetProperty(ref _enableDraft, value);
            }
        }

        public bool IsEditing { get; set; }

        private bool _showLoader;
        private string _message;

        private ObservableCollection<UTMReportDataModel> _utmItemCollection;
        private ObservableCollection<UTMReportDataModel> _utmItemCollections;
        private string _formTitle;

        private PagedData _currentPage;

        /// <summary>
        /// The full, unfiltered set of report rows; SelectedItemType rebuilds ItemsCollection from
        /// this list, so filtering never loses rows.
        /// </summary>
        private List<UTMReportDataModel> _originalList = new List<UTMReportDataModel>();
        private int _firstIndex;
        private int _lastIndex;
        private int _totalRecords;
        private int _pageIndex;
        private int _totalPages;
        private int _selectedTabIndex;

        public event EventHandler OnBackPressed;
        public event EventHandler OnAddEditPressed;
        public event EventHandler OnItemSaved;
        public event EventHandler OnItemSynced;
        public event EventHandler OnCompleted;
        public event EventHandler GotoChecklist;

        private bool _isItemSaved;
        private PhotosDataModel _photos;
        private int _currentCategory;
        private int _currentSubCategory;

        private List<ItemTypeModel> _itemTypes;
        private List<StructureModel> _structures;
        private List<ClassRuleModel> _classRules;
        private List<LocationModel> _locations;
        private ObservableCollection<PanelModel> _panels;
        private ObservableCollection<PanelModel> _panelsList;
        private ObservableCollection<PanelGroupModel> _panelsGroupList;
        private ItemTypeModel _selectedItemType;
        private ClassRuleModel _selectedClassRule;
        private StructureModel _selectedStructure;
        private string _keyword;
        private List<string> _representative;

        public List<LocationModel> LocationsList
        {
            get => _locations;
            set => SetProperty(ref _locations, value);
        }

        public ObservableCollection<PanelModel> PanelsList
        {
            get => _panelsList;
            set
            {
                // The remapping runs only when SetProperty reports a change, so assigning the same
                // collection instance again leaves the readings alone.
                if (SetProperty(ref _panelsList, value))
                {
                    if (ItemsCollections != null)
                    {
                        foreach (var item in ItemsCollections)
                        {
                            if (item.SelectedPanel != null)
                            {
                                // Each reading's panel is swapped for the object with the same
                                // PanelId or LocalPanelId in the new list, so the reading refers
                                // to an instance the list contains; for example, a reading holding
                                // a panel with PanelId 12 gets the new list's panel 12, and a
                                // reading whose panel is missing from the new list ends up with
                                // null.
                                item.SelectedPanel = PanelsList.FirstOrDefault(p =>
                                     p.PanelId == item.SelectedPanel.PanelId ||
                                     p.LocalPanelId == item.SelectedPanel.LocalPanelId);
                            }
                        }
                    }
                }
            }
        }
        public ObservableCollection<PanelGroupModel> PanelsGroupList
        {
            get => _panelsGroupList;
            set
            {
                // As with PanelsList, the remapping runs only on a real change and only for
                // readings that already have a group.
                if (SetProperty(ref _panelsGroupList, value))
                {
                    if (ItemsCollections != null)
                    {
                        foreach (var item in ItemsCollections)
                        {
                            if (item.SelectedPanelGroup != null)
                            {
                                // Groups match on PanelGroupId or on Id. A reading whose group is
                                // not in the new list is left with a null SelectedPanelGroup.
                                item.SelectedPanelGroup = PanelsGroupList.FirstOrDefault(p =>
                                     p.PanelGroupId == item.SelectedPanelGroup.PanelGroupId ||
                                     p.Id == item.SelectedPanelGroup.Id);
                            }
                        }
                    }
                }
            }
        }
        public int FirstIndex
        {
            get { return _firstIndex; }
            set { SetProperty(ref _firstIndex, value); }
        }

        public int LastIndex
        {
            get { return _lastIndex; }
            set { SetProperty(ref _lastIndex, value); }
        }
        public int TotalRecords
        {
            get { return _totalRecords; }
            set { SetProperty(ref _totalRecords, value); }
        }

        public int PageIndex
        {
            get { return _pageIndex; }
            set { SetProperty(ref _pageIndex, value); }
        }

        public int TotalPages
        {
            get { return _totalPages; }
            set { SetProperty(ref _totalPages, value); }
        }

        public bool IsItemSaved
        {
            get { return _isItemSaved; }
            set { SetProperty(ref _isItemSaved, value); }
        }


        public string FormTitle
        {
            get { return _formTitle; }
            set { SetProperty(ref _formTitle, value); }
        }
        public bool ShowLoader
        {
            get { return _showLoader; }
            set
            {
                SetProperty(ref _showLoader, value);
            }
        }
        public string Message
        {
            get { return _message; }
            set
            {
                SetProperty(ref _message, value);
            }
        }

        /// <summary>
        /// These lookup lists are plain auto-properties, so replacing them raises no change
        /// notification.
        /// </summary>
        public List<StandardTypeModel> StandardTypes { get; set; }
        public List<InspectorModel> Inspectors { get; set; }
        public List<CategoryModel> SelectedCategories { get; set; }
        public List<SubCategoryModel> SubCategories { get; set; }
        public List<UTMReportModel> ItemsList { get; set; }
        public List<UTMReportDataModel> OriginalList
        {
            get { return _originalList; }
            set
            {
                SetProperty(ref _originalList, value);
            }
        }
        /// <summary>
        /// The displayed, filtered report rows. SelectedItemType and Keyword clear this collection
        /// in place, so it must already exist before either is set.
        /// </summary>
        public ObservableCollection<UTMReportDataModel> ItemsCollection
        {
            get { return _utmItemCollection; }
            set
            {
                SetProperty(ref _utmItemCollection, value);
            }
        }



        /// <summary>
        /// The readings of the current report. SelectedStructure replaces this collection with data
        /// from GetPanelUTMData, and the panel and panel-group setters remap the selections inside
        /// it.
        /// </summary>
        public ObservableCollection<UTMReportDataModel> ItemsCollections
        {
            get { return _utmItemCollections; }
            set
            {
                SetProperty(ref _utmItemCollections, value);
            }
        }
        /// <summary>
        /// The report being edited. SelectedClassRule and SelectedStructure write into it without a
        /// null check, so it has to be assigned first.
        /// </summary>
        public UTMReportDataModel CurrentModel { get; set; }

        public int CurrentCategory
        {
            get { return _currentCategory; }
            set { SetProperty(ref _currentCategory, value); }
        }

        public PagedData CurrentPage
        {
            get { return _currentPage; }
            set
            {
                SetProperty(ref _currentPage, value);
            }
        }

        public PhotosDataModel Photos
        {
            get { return _photos; }
            set
            {
                SetProperty(ref _photos, value);
            }
        }

        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand ViewCommand { get; private set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand DeleteReadingCommand { get; set; }
        public ICommand CopyCommand { get; set; }
        public ICommand CopyReadingCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        public ICommand GridSaveCommand { get; set; }
        public ICommand AddExport { get; set; }
        public ICommand Addpdf { get; set; }
        public ICommand Docketpdf { get; set; }
        



        public ICommand FirstPageCommand { get; set; }
        public ICommand PreviousPageCommand { get; set; }
        public ICommand NextPageCommand { get; set; }
        public ICommand LastPageCommand { get; set; }
        public ICommand AddNewItemTypeCommand { get; set; }
        public ICommand AddNewStructureCommand { get; set; }
        public ICommand AddNewPanelCommand { get; set; }
        public ICommand ImportFromExcelCommand { get; private set; }
        public ICommand AddNewPanelGroupCommand { get; set; }
        public ICommand AddNewReadingCommand { get; set; }
        public ICommand AddNewClassRuleCommand { get; set; }
        public ICommand AddNewLocationCommand { get; set; }
        public ICommand AddNewDrawingCommand { get; set; }
        public ICommand AddNewInspectionPlan { get; set; }
        public ICommand AddNewInspectionClass { get; set; }
        public ICommand AddNewJobInspectionImageCommand { get; set; }
        public ICommand DeletePanelDrawingCommand { get; set; }
        public ICommand EditPanelDrawingCommand { get; set; }
        public ICommand DeletePlanFileCommand { get; set; }
        public ICommand EditPlanFileCommand { get; set; }
        public ICommand DeleteClassFileCommand { get; set; }
        public ICommand EditClassFileCommand { get; set; }
        public ICommand OpenFileCommand { get; set; }
        public ICommand EditItemPanelCommand { get; set; }
        public ICommand ImportPanelCommand { get; set; }


        public int SelectedSubCategory { get; set; }

        public List<ItemTypeModel> ItemTypes
        {
            get { return _itemTypes; }
            set
            {
                // A null assignment is ignored entirely: the old list stays and no notification is
                // raised.
                if (value != null)
                {
                    foreach (var itemtype in value)
                    {
                        // Items without a server ItemTypeID take their Id. For example, an item
                        // with ItemTypeID 0 and Id 9 becomes 9, so the filter in SelectedItemType
                        // can compare ItemTypeID alone. The items are changed in place.
                        if (itemtype.ItemTypeID == 0)
                        {
                            itemtype.ItemTypeID = itemtype.Id;
                        }
                    }
                    SetProperty(ref _itemTypes, value);
                }

            }
        }

        public ItemTypeModel SelectedItemType
        {
            get { return _selectedItemType; }
            set
            {
                // The rebuild below runs even when SetProperty reports no change, so setting the
                // same item type again still refreshes the list from OriginalList.
                SetProperty(ref _selectedItemType, value);

                ItemsCollection.Clear();

                // Both null and an item type with ItemTypeID 0 show every row.
                if (_selectedItemType == null)
                {
                    foreach (var item in OriginalList)
                    {
                        ItemsCollection.Add(item);
                    }
                }
                else if (_selectedItemType.ItemTypeID == 0)
                {
                    foreach (var item in OriginalList)
                    {
                        ItemsCollection.Add(item);
                    }
                }
                else
                {
                    // Only rows whose ItemTypeId equals the selected ItemTypeID are kept. For
                    // example, selecting type 5 from rows of types 5, 5 and 8 shows two rows.
                    var filteredItems = OriginalList.Where(x => x.ItemTypeId == _selectedItemType.ItemTypeID).ToList();
                    foreach (var item in filteredItems)
                    {
                        ItemsCollection.Add(item);
                    }
                }
            }
        }

        public ClassRuleModel SelectedClassRule
        {
            get { return _selectedClassRule; }
            set
            {
                // The rule's RuleId is copied into CurrentModel only when the selection actually
                // changes to a non-null rule. Clearing the selection therefore leaves
                // CurrentModel.ClassRuleId as it was.
                if (SetProperty(ref _selectedClassRule, value))
                {
                    if (value != null)
                    {
                        CurrentModel.ClassRuleId = value.RuleId;
                    }
                }
            }
        }

        public List<StructureModel> Structures
        {
            get { return _structures; }
            set
            {
                // The same pattern as ItemTypes: null is ignored, and StructureId 0 is replaced by
                // LocalStructureId. A structure with StructureId 0 and LocalStructureId 7 becomes
                // 7, which then passes the StructureId > 0 check in SelectedStructure.
                if (value != null)
                {
                    foreach (var structure in value)
                    {
                        if (structure.StructureId == 0)
                        {
                            structure.StructureId = structure.LocalStructureId;
                        }
                    }
                    SetProperty(ref _structures, value);
                }
            }
        }







        /// <summary>
        /// A read-only mirror of SelectedStructure. It is not notified automatically, so the
        /// SelectedStructure setter raises its change by name.
        /// </summary>
        public StructureModel PreviewSource
        {
            get
            {
                return SelectedStructure;
            }
        }
        public StructureModel SelectedStructure
        {
            get { return _selectedStructure; }
            set
            {

                // While the internal-update flag is set, the value is only stored. The
                // confirmation, the notifications and the whole reload cascade are skipped.
                if (_isInternalStructureUpdate)
                {
                    SetProperty(ref _selectedStructure, value);
                    return;
                }

                // Confirmation is asked only when a different, non-null structure replaces a
                // non-null one, readings exist, and the suppression flag is off.
                bool hasReadings = ItemsCollections != null && ItemsCollections.Any();
                if (!_suppressStructureChangeConfirmation && _selectedStructure != null && value != null &&
                    _selectedStructure.StructureId != value.StructureId && hasReadings)
                {
                    var result = MessageBox.Show(
                        "Changing the structure will clear all current readings associated with this report. Do you want to continue?",
                        "Confirm Structure Change",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning);
                    // Answering No leaves the old structure in place and raises no notification.
                    if (result == MessageBoxResult.No)
                        return;
                }


                SetProperty(ref _selectedStructure, value);
                // The grid name depends on the structure's component and stiffener types, so it
                // has to be re-read after every accepted change.
                OnPropertyChanged("CurrentDataGridName");

                OnPropertyChanged(nameof(PreviewSource));

                // Selecting null does not touch CurrentModel, because SelectedClassRule copies
                // only non-null rules.
                SelectedClassRule = null;
                ClassRules = null;

                // A null structure, or one whose StructureId is still zero after normalisation,
                // stops here. Class rules, readings and panels are then not reloaded.
                if (value != null && value.StructureId > 0)
                {
                    var classRules = new ClassRuleDAL().Get(new ClassRuleModel() { StructureId = value.StructureId == 0 ? value.LocalStructureId : value.StructureId });
                    // Newest first by CreatedOn, so First() further down picks the most recently
                    // created rule.
                    var orderedClassRule = classRules.OrderByDescending(x => x.CreatedOn).ToList();

                    ClassRules = orderedClassRule;

                    ItemsCollections.Clear();

                    // The flag is raised only around the readings assignment, so any assignment to
                    // SelectedStructure made during it only stores the value.
                    _isInternalStructureUpdate = true;
                    // The readings are reloaded before the panel and group lists so that the
                    // remapping in those setters runs over the fresh readings.
                    ItemsCollections = new ObservableCollection<UTMReportDataModel>(GetPanelUTMData(CurrentModel.ReportId, 0, 0, 0));
                    _isInternalStructureUpdate = false;
                    // The panel groups are filtered to the selected structure and sorted by name.
                    // An entry with an empty GroupName is then appended, so it sits last in the
                    // list.
                    PanelsGroupList = new ObservableCollection<PanelGroupModel>(new PanelGroupDAL().Get(null).Where(x => x.StructureId == SelectedStructure.StructureId).OrderBy(x => x.GroupName));
                    if (PanelsGroupList != null)
                    {
                        PanelsGroupList.Add(new PanelGroupModel() { GroupName = "" });
                    }
                    // The panels are built the same way: filtered to the structure, sorted by
                    // PanelName, with an empty-named entry at the end.
                    PanelsList = new ObservableCollection<PanelModel>(new PanelDAL().Get(null).Where(x => x.StructureId == SelectedStructure.StructureId).OrderBy(x => x.PanelName));
                    if (PanelsList != null)
                    {
                        PanelsList.Add(new PanelModel() { PanelName = "" });
                    }

                    // The newest rule is selected automatically only for a new report. When
                    // IsEditing is true, the report's existing rule is not overwritten.
                    if (orderedClassRule.Any() && !IsEditing)
                    {
                        var firstclasrule = orderedClassRule.First();
                        // StructureId is written before the rule is selected; SelectedClassRule
                        // then sets ClassRuleId from the rule's RuleId.
                        CurrentModel.StructureId = firstclasrule.StructureId;
                        SelectedClassRule = firstclasrule;
                    }
                }
            }
        }
        public string CurrentDataGridName
        {
            get
            {
                // The alternative grid name is returned only when the component type is
                // "Stiffeners" and the stiffener type is "Web + Flange"; any other combination, or
                // no structure at all, gets "EditableDataGrid".
                if (SelectedStructure?.ComponentType == "Stiffeners" && SelectedStructure?.StiffenerType == "Web + Flange") return "new_EditableDataGrid";
                else return "EditableDataGrid";
            }
        }
        public List<ClassRuleModel> ClassRules
        {
            get { return _classRules; }
            set
            {
                // Null is ignored here too, so assigning null neither clears the list nor
                // notifies. Rules with RuleId 0 take their LocalRuleId, so a rule can be
                // identified by one id.
                if (value != null)
                {
                    foreach (var crule in value)
                    {
                        if (crule.RuleId == 0)
                        {
                            crule.RuleId = crule.LocalRuleId;
                        }
                    }
                    SetProperty(ref _classRules, value);
                }
            }
        }

        public LocationModel SelectedLocation
        {
            get => _selectedLocation;
            set
            {
                // An unsaved location is replaced by the matching instance from the list.
                if (value != null && value.LocationId == 0)
                {
                    // The lookup reads LocationsList without a null check, so the list must be
                    // loaded before an unsaved location is selected. If nothing matches, the
                    // instance that was passed in is kept.
                    var matchingLocation = LocationsList.FirstOrDefault(loc =>
                        loc.LocalInternalLocationId == value.LocalInternalLocationId);

                    if (matchingLocation != null)
                    {
                        value = matchingLocation;
                    }
                }

                SetProperty(ref _selectedLocation, value);
            }
        }


        public string Keyword
        {
            get { return _keyword; }
            set
            {
                SetProperty(ref _keyword, value);

                // The displayed rows are cleared first, and LoadData is expected to refill them.
                ItemsCollection.Clear();

                var where = "WHERE SUBCATEGORYID = 63";

                // A blank or whitespace-only keyword is passed to LoadData as an empty string. Any
                // other value is passed unchanged.
                if (string.IsNullOrWhiteSpace(value))
                {
                    LoadData("");
                }
                else
                {
                    where += " AND (ItemSerialNumber LIKE '%" + value + "%' OR ClassRuleName LIKE '%" + value + "%' OR StructureName LIKE '%" + value + "%' OR LocationName LIKE '%" + value + "%' ";

                    LoadData(value);
                }
            }
        }

        public List<string> Representative
        {
            get { return _representative; }
            set { SetProperty(ref _representative, value); }
        }


    }
}
