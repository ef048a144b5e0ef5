/*
 * Carries the state of a UTM report for binding: list-row data, the open report's header and file
 * fields, and the chosen panel, panel group and reading for each readings-grid row. It holds no
 * logic, and every setter goes through BaseModel.SetProperty. No property is derived from another,
 * so related values such as PanelId and SelectedPanel must be kept in step by the code that fills
 * them. AttachedPanelModel pairs a panel id and description with a selection flag for the
 * AttachedPanels list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DORVERIX.Entities;

namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// One UTM report as the UTM screens show it: a row of the report list (mapped from
    /// UTMReportModel) and the form's current report; as a row of the readings grid it carries the
    /// panel, the panel group and the reading (ReadingModel). Setters raise change notices.
    /// </summary>
    public class UTMReportDataModel : BaseModel
    {
        /// <summary>
        /// There is no initializer, so AcceptableValues is null until assigned. The same holds for
        /// AdditionalJobFilesDataModel, AttachedPanels, JobFiles, ReadingModel and
        /// SubCategoriesCollection, and binding code must allow for that.
        /// </summary>
        private ObservableCollection<string> _acceptableValues;
        public ObservableCollection<string> AcceptableValues { get => _acceptableValues; set => SetProperty(ref _acceptableValues, value); }

        /// <summary>
        /// Starts as an empty list, so callers can add without a null check. Being a List,
        /// additions raise no change notice; only replacing it does.
        /// </summary>
        private List<UTMReportPropertiesDataModel> _addensionalProperties = new List<UTMReportPropertiesDataModel>();
        public List<UTMReportPropertiesDataModel> AddensionalProperties { get => _addensionalProperties; set => SetProperty(ref _addensionalProperties, value); }

        private List<UTMQueryRevisionFileItemDataModel> _additionalJobFilesDataModel;
        public List<UTMQueryRevisionFileItemDataModel> AdditionalJobFilesDataModel { get => _additionalJobFilesDataModel; set => SetProperty(ref _additionalJobFilesDataModel, value); }

        /// <summary>
        /// As an ObservableCollection it reports items added or removed on its own; SetProperty
        /// here reports only a new collection being assigned.
        /// </summary>
        private ObservableCollection<AttachedPanelModel> _attachedPanels;
        public ObservableCollection<AttachedPanelModel> AttachedPanels { get => _attachedPanels; set => SetProperty(ref _attachedPanels, value); }

        /// <summary>
        /// Unlike ItemInspectionDataModel.JobFiles, this one starts null and has no slot properties
        /// derived from it.
        /// </summary>
        private ObservableCollection<AddInspFile> _jobFiles;
        public ObservableCollection<AddInspFile> JobFiles { get => _jobFiles; set => SetProperty(ref _jobFiles, value); }

        /// <summary>
        /// NoOfReadings is a separate value and is not derived from ReadingModel here.
        /// </summary>
        private UTMReadingModel _readingModel;
        public UTMReadingModel ReadingModel { get => _readingModel; set => SetProperty(ref _readingModel, value); }

        /// <summary>
        /// SelectedPanel and SelectedPanelGroup are independent of PanelId and PanelGroupId;
        /// setting one leaves the other as it was.
        /// </summary>
        private PanelModel _selectedPanel;
        public PanelModel SelectedPanel { get => _selectedPanel; set => SetProperty(ref _selectedPanel, value); }

        private PanelGroupModel _selectedPanelGroup;
        public PanelGroupModel SelectedPanelGroup { get => _selectedPanelGroup; set => SetProperty(ref _selectedPanelGroup, value); }

        /// <summary>
        /// Starts empty and holds plain ids, while SubCategoriesCollection holds models and starts
        /// null; nothing here keeps the two in step.
        /// </summary>
        private List<int> _subCategories = new List<int>();
        public List<int> SubCategories { get => _subCategories; set => SetProperty(ref _subCategories, value); }

        private List<SubCategoryModel> _subCategoriesCollection;
        public List<SubCategoryModel> SubCategoriesCollection { get => _subCategoriesCollection; set => SetProperty(ref _subCategoriesCollection, value); }

        /// <summary>
        /// LocalUTMReportId and UTMReportId are separate values, both 0 until assigned, and neither
        /// is copied from the other here.
        /// </summary>
        private int _localUTMReportId;
        public int LocalUTMReportId { get => _localUTMReportId; set => SetProperty(ref _localUTMReportId, value); }

        private int _uTMReportId;
        public int UTMReportId { get => _uTMReportId; set => SetProperty(ref _uTMReportId, value); }

        /// <summary>
        /// ReportId is a third id beside those two, also defaulting to 0.
        /// </summary>
        private int _reportId;
        public int ReportId { get => _reportId; set => SetProperty(ref _reportId, value); }

        private int _structureId;
        public int StructureId { get => _structureId; set => SetProperty(ref _structureId, value); }

        private int _classRuleId;
        public int ClassRuleId { get => _classRuleId; set => SetProperty(ref _classRuleId, value); }

        private int _categoryId;
        public int CategoryId { get => _categoryId; set => SetProperty(ref _categoryId, value); }

        private int _itemTypeId;
        public int ItemTypeId { get => _itemTypeId; set => SetProperty(ref _itemTypeId, value); }

        private int _inspectorId;
        public int InspectorId { get => _inspectorId; set => SetProperty(ref _inspectorId, value); }

        /// <summary>
        /// LocationId, LocalLocationId and LocationItemId are independent ints defaulting to 0, and
        /// LocationName is not looked up from any of them here.
        /// </summary>
        private int _locationId;
        public int LocationId { get => _locationId; set => SetProperty(ref _locationId, value); }

        private int _localLocationId;
        public int LocalLocationId { get => _localLocationId; set => SetProperty(ref _localLocationId, value); }

        private int _locationItemId;
        public int LocationItemId { get => _locationItemId; set => SetProperty(ref _locationItemId, value); }

        /// <summary>
        /// Stays 0 until assigned, and no panel lookup happens when it changes.
        /// </summary>
        private int _panelId;
        public int PanelId { get => _panelId; set => SetProperty(ref _panelId, value); }

        private int _panelGroupId;
        public int PanelGroupId { get => _panelGroupId; set => SetProperty(ref _panelGroupId, value); }

        /// <summary>
        /// Defaults to 0, and no range check is made.
        /// </summary>
        private int _noOfReadings;
        public int NoOfReadings { get => _noOfReadings; set => SetProperty(ref _noOfReadings, value); }

        /// <summary>
        /// The flags from here down all default to false, and none of them is read anywhere in this
        /// class.
        /// </summary>
        private bool _isAutoSize;
        public bool IsAutoSize { get => _isAutoSize; set => SetProperty(ref _isAutoSize, value); }

        private bool _isNDT;
        public bool IsNDT { get => _isNDT; set => SetProperty(ref _isNDT, value); }

        private bool _isSelected;
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }

        private bool _isEditable;
        public bool IsEditable { get => _isEditable; set => SetProperty(ref _isEditable, value); }

        /// <summary>
        /// IsLocked and IsEditable are separate flags; setting one does not change the other.
        /// </summary>
        private bool _isLocked;
        public bool IsLocked { get => _isLocked; set => SetProperty(ref _isLocked, value); }

        private bool _enableItemOpenClose;
        public bool EnableItemOpenClose { get => _enableItemOpenClose; set => SetProperty(ref _enableItemOpenClose, value); }

        /// <summary>
        /// Held as text, with no parsing or format applied here.
        /// </summary>
        private string _date;
        public string Date { get => _date; set => SetProperty(ref _date, value); }

        private string _reportNo;
        public string ReportNo { get => _reportNo; set => SetProperty(ref _reportNo, value); }

        private string _clientRef;
        public string ClientRef { get => _clientRef; set => SetProperty(ref _clientRef, value); }

        private string _description;
        public string Description { get => _description; set => SetProperty(ref _description, value); }

        private string _standard;
        public string Standard { get => _standard; set => SetProperty(ref _standard, value); }

        private string _examinedPart;
        public string ExaminedPart { get => _examinedPart; set => SetProperty(ref _examinedPart, value); }

        private string _testArea;
        public string TestArea { get => _testArea; set => SetProperty(ref _testArea, value); }

        /// <summary>
        /// StandardName sits beside Standard as a separate string; neither is derived from the
        /// other.
        /// </summary>
        private string _standardName;
        public string StandardName { get => _standardName; set => SetProperty(ref _standardName, value); }

        private string _coatType;
        public string CoatType { get => _coatType; set => SetProperty(ref _coatType, value); }

        private string _coatingBrand;
        public string CoatingBrand { get => _coatingBrand; set => SetProperty(ref _coatingBrand, value); }

        private string _coatThickness;
        public string CoatThickness { get => _coatThickness; set => SetProperty(ref _coatThickness, value); }

        /// <summary>
        /// ItemType is text here while ItemTypeId holds the number, and the two are set
        /// independently.
        /// </summary>
        private string _itemType;
        public string ItemType { get => _itemType; set => SetProperty(ref _itemType, value); }

        private string _itemSerialNumber;
        public string ItemSerialNumber { get => _itemSerialNumber; set => SetProperty(ref _itemSerialNumber, value); }

        private string _assessmentMethod;
        public string AssessmentMethod { get => _assessmentMethod; set => SetProperty(ref _assessmentMethod, value); }

        /// <summary>
        /// StructureName and ClassRuleName are not looked up from StructureId or ClassRuleId, so
        /// whoever fills the model sets both.
        /// </summary>
        private string _structureName;
        public string StructureName { get => _structureName; set => SetProperty(ref _structureName, value); }

        private string _classRuleName;
        public string ClassRuleName { get => _classRuleName; set => SetProperty(ref _classRuleName, value); }

        private string _locationName;
        public string LocationName { get => _locationName; set => SetProperty(ref _locationName, value); }

        private string _drawingNo;
        public string DrawingNo { get => _drawingNo; set => SetProperty(ref _drawingNo, value); }

        private string _vesselArea;
        public string VesselArea { get => _vesselArea; set => SetProperty(ref _vesselArea, value); }

        private string _employeeNo;
        public string EmployeeNo { get => _employeeNo; set => SetProperty(ref _employeeNo, value); }

        private string _certificationNo;
        public string CertificationNo { get => _certificationNo; set => SetProperty(ref _certificationNo, value); }

        /// <summary>
        /// Picture, PictureName, PicturePath, ThumbnailPath and ImageBase64 are independent
        /// strings. Setting a path does not load or encode the image, and setting ImageBase64
        /// writes no file.
        /// </summary>
        private string _picture;
        public string Picture { get => _picture; set => SetProperty(ref _picture, value); }

        private string _pictureName;
        public string PictureName { get => _pictureName; set => SetProperty(ref _pictureName, value); }

        private string _picturePath;
        public string PicturePath { get => _picturePath; set => SetProperty(ref _picturePath, value); }

        private string _thumbnailPath;
        public string ThumbnailPath { get => _thumbnailPath; set => SetProperty(ref _thumbnailPath, value); }

        private string _imageBase64;
        public string ImageBase64 { get => _imageBase64; set => SetProperty(ref _imageBase64, value); }

        private string _subFolderId;
        public string SubFolderId { get => _subFolderId; set => SetProperty(ref _subFolderId, value); }

        /// <summary>
        /// The plan file fields are plain text: extension and size are stored as strings with no
        /// check against the file itself.
        /// </summary>
        private string _planImage;
        public string PlanImage { get => _planImage; set => SetProperty(ref _planImage, value); }

        private string _planName;
        public string PlanName { get => _planName; set => SetProperty(ref _planName, value); }

        private string _planPath;
        public string PlanPath { get => _planPath; set => SetProperty(ref _planPath, value); }

        private string _planFileExtension;
        public string PlanFileExtension { get => _planFileExtension; set => SetProperty(ref _planFileExtension, value); }

        private string _planFileSize;
        public string PlanFileSize { get => _planFileSize; set => SetProperty(ref _planFileSize, value); }

        /// <summary>
        /// The class file fields follow the same pattern, and ClassPath and ClassFilePath are two
        /// separate strings, each kept as given.
        /// </summary>
        private string _classFileImage;
        public string ClassFileImage { get => _classFileImage; set => SetProperty(ref _classFileImage, value); }

        private string _classFileName;
        public string ClassFileName { get => _classFileName; set => SetProperty(ref _classFileName, value); }

        private string _classPath;
        public string ClassPath { get => _classPath; set => SetProperty(ref _classPath, value); }

        private string _classFilePath;
        public string ClassFilePath { get => _classFilePath; set => SetProperty(ref _classFilePath, value); }

        private string _classFileExtension;
        public string ClassFileExtension { get => _classFileExtension; set => SetProperty(ref _classFileExtension, value); }

        private string _classFileSize;
        public string ClassFileSize { get => _classFileSize; set => SetProperty(ref _classFileSize, value); }

        /// <summary>
        /// The size and pipe fields from here down are free text, so no units or numeric format are
        /// enforced here.
        /// </summary>
        private string _nominalSize;
        public string NominalSize { get => _nominalSize; set => SetProperty(ref _nominalSize, value); }

        private string _dischargePipe;
        public string DischargePipe { get => _dischargePipe; set => SetProperty(ref _dischargePipe, value); }

        private string _sectionH;
        public string SectionH { get => _sectionH; set => SetProperty(ref _sectionH, value); }

        private string _sectionP;
        public string SectionP { get => _sectionP; set => SetProperty(ref _sectionP, value); }

        private string _suctionPipe;
        public string SuctionPipe { get => _suctionPipe; set => SetProperty(ref _suctionPipe, value); }

        private string _ejectorSuction;
        public string EjectorSuction { get => _ejectorSuction; set => SetProperty(ref _ejectorSuction, value); }

        private string _ejectorDischarge;
        public string EjectorDischarge { get => _ejectorDischarge; set => SetProperty(ref _ejectorDischarge, value); }

        private string _reliefPipe;
        public string ReliefPipe { get => _reliefPipe; set => SetProperty(ref _reliefPipe, value); }

        private string _reliefSizeA;
        public string ReliefSizeA { get => _reliefSizeA; set => SetProperty(ref _reliefSizeA, value); }

        private string _reliefSizeF;
        public string ReliefSizeF { get => _reliefSizeF; set => SetProperty(ref _reliefSizeF, value); }
    }

    /// <summary>
    /// A panel offered for a report, with whether it is attached (UTMReportDataModel.AttachedPanels).
    /// </summary>
    public class AttachedPanelModel : BaseModel
    {
        /// <summary>
        /// PanelId defaults to 0 and IsSelected to false, so a new entry starts unattached.
        /// </summary>
        private int _panelId;
        private string _panelDescription;
        private bool _isSelected;
        public int PanelId { get => _panelId; set => SetProperty(ref _panelId, value); }
        public string PanelDescription { get => _panelDescription; set => SetProperty(ref _panelDescription, value); }
        /// <summary>
        /// Changing IsSelected updates nothing else: it does not add or remove entries in
        /// AttachedPanels or change the report's PanelId.
        /// </summary>
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
    }
}
