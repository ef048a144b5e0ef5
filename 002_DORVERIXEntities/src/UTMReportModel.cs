/*
 * Holds one UTM thickness report as a flat set of properties. Every setter passes its backing
 * field by ref to the base class's SetProperty. Newtonsoft.Json attributes split the members into
 * two groups. Properties marked JsonIgnore (the local ids, the category list, the image bytes and
 * IsNew) are neither written to nor read from JSON. All other properties, including the
 * server-side ids, travel in JSON. No property checks, converts or derives a value; each one
 * stores exactly what it is given.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DORVERIX.Entities
{
    /// <summary>
    /// UTM thickness report (table UTMReports); ReportId is the server id.
    /// </summary>
    public class UTMReportModel : BaseModel
    {
        /// <summary>
        /// Device-side id for the report. Its property is JsonIgnore, so Newtonsoft never writes it
        /// out or fills it from JSON, unlike ReportId and UTMReportId below.
        /// </summary>
        private int _localUTMReportId;
        private int _reportId;
        private int _uTMReportId;
        private int _jobNo;
        private int _locationId;
        private int _subCategoryId;
        private int _categoryId;
        /// <summary>
        /// In-memory list of categories for the report. Its property is JsonIgnore, so the list is
        /// not sent in JSON. It stays null until a caller assigns it.
        /// </summary>
        private List<CategoryModel> _categories;
        private int _itemTypeID;
        private string _itemType;
        private string _itemSerialNumber;
        /// <summary>
        /// Structure and class rule each come as a server id plus a local twin (_localStructureId,
        /// _localClassRuleId). Only the server ids are serialized. Nothing in this class keeps each
        /// pair in step.
        /// </summary>
        private int _structureId;
        private int _localStructureId;
        private int _classRuleId;
        private int _localClassRuleId;
        private int _panelId;
        private int _panelGroupId;
        private int _inspectorId;
        private string _employeeNo;
        private string _certificationNo;
        /// <summary>
        /// The two dates and most of the fields that follow are plain strings. This class enforces
        /// no date format, number range or length on them.
        /// </summary>
        private string _inspectDate;
        private string _reportDate;
        private string _reportNo;
        private string _clientRef;
        private string _noOfReadings;
        private string _examinedPart;
        private string _testArea;
        private string _standardType;
        private string _standardName;
        private string _coatType;
        private string _coatingBrand;
        private string _coatThickness;
        private string _assessmentMethod;
        /// <summary>
        /// Held as a string even though it reads as a yes/no field, unlike the bool _isAutoGrid
        /// just below. Any text is accepted.
        /// </summary>
        private string _isAdditionalProcedure;
        private bool _isAutoGrid;
        private string _drawingNo;
        private string _vesselArea;
        /// <summary>
        /// The picture group (picture, name, path, thumbnail, thumbnail path) is all strings and is
        /// serialized as is.
        /// </summary>
        private string _picture;
        private string _pictureName;
        private string _picturePath;
        private string _thumbnail;
        private string _thumbnailPath;
        /// <summary>
        /// The image exists in two forms. ImageBase64 is serialized, while _itemImageBinary sits
        /// behind a JsonIgnore property, so its bytes stay in memory only. Nothing here converts
        /// one form into the other.
        /// </summary>
        private string _imageBase64;
        private byte[] _itemImageBinary;
        /// <summary>
        /// The plan attachment is described by six parallel strings: content, name, path,
        /// extension, size and image. Size is text, not a number.
        /// </summary>
        private string _plan;
        private string _planName;
        private string _planPath;
        private string _planFileExtension;
        private string _planFileSize;
        private string _planImage;
        /// <summary>
        /// The class attachment mirrors the plan group field for field, and is likewise all
        /// strings.
        /// </summary>
        private string _class;
        private string _classFileName;
        private string _classFilePath;
        private string _classFileExtension;
        private string _classFileSize;
        private string _classFileImage;
        /// <summary>
        /// Flag kept on the device only; its property is JsonIgnore.
        /// </summary>
        private bool _isNew;
        private string _createdBy;
        private string _modifiedBy;
        /// <summary>
        /// Non-nullable DateTime values, so an unset one holds DateTime.MinValue rather than null.
        /// </summary>
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        [JsonIgnore]
        public int LocalUTMReportId
        {
            get { return _localUTMReportId; }
            set { SetProperty(ref _localUTMReportId, value); }
        }
        /// <summary>
        /// ReportId and UTMReportId are separate ints and both are serialized. The class never
        /// copies one into the other.
        /// </summary>
        public int ReportId
        {
            get { return _reportId; }
            set { SetProperty(ref _reportId, value); }
        }
        public int UTMReportId
        {
            get { return _uTMReportId; }
            set { SetProperty(ref _uTMReportId, value); }
        }
        public int JobNo
        {
            get { return _jobNo; }
            set { SetProperty(ref _jobNo, value); }
        }
        public int LocationId
        {
            get { return _locationId; }
            set { SetProperty(ref _locationId, value); }
        }
        public int SubCategoryId
        {
            get { return _subCategoryId; }
            set { SetProperty(ref _subCategoryId, value); }
        }
        public int CategoryId
        {
            get { return _categoryId; }
            set { SetProperty(ref _categoryId, value); }
        }
        /// <summary>
        /// JsonIgnore means a list present in incoming JSON is skipped, and the current list is
        /// left out of outgoing JSON.
        /// </summary>
        [JsonIgnore]
        public List<CategoryModel> Categories
        {
            get { return _categories; }
            set { SetProperty(ref _categories, value); }
        }
        public int ItemTypeID
        {
            get { return _itemTypeID; }
            set { SetProperty(ref _itemTypeID, value); }
        }
        public string ItemType
        {
            get { return _itemType; }
            set { SetProperty(ref _itemType, value); }
        }
        public string ItemSerialNumber
        {
            get { return _itemSerialNumber; }
            set { SetProperty(ref _itemSerialNumber, value); }
        }
        public int StructureId
        {
            get { return _structureId; }
            set { SetProperty(ref _structureId, value); }
        }
        /// <summary>
        /// Local counterpart of StructureId, kept out of JSON.
        /// </summary>
        [JsonIgnore]
        public int LocalStructureId
        {
            get { return _localStructureId; }
            set { SetProperty(ref _localStructureId, value); }
        }
        public int ClassRuleId
        {
            get { return _classRuleId; }
            set { SetProperty(ref _classRuleId, value); }
        }
        /// <summary>
        /// Local counterpart of ClassRuleId, kept out of JSON.
        /// </summary>
        [JsonIgnore]
        public int LocalClassRuleId
        {
            get { return _localClassRuleId; }
            set { SetProperty(ref _localClassRuleId, value); }
        }
        public int PanelId
        {
            get { return _panelId; }
            set { SetProperty(ref _panelId, value); }
        }
        public int PanelGroupId
        {
            get { return _panelGroupId; }
            set { SetProperty(ref _panelGroupId, value); }
        }
        public int InspectorId
        {
            get { return _inspectorId; }
            set { SetProperty(ref _inspectorId, value); }
        }
        public string EmployeeNo
        {
            get { return _employeeNo; }
            set { SetProperty(ref _employeeNo, value); }
        }
        public string CertificationNo
        {
            get { return _certificationNo; }
            set { SetProperty(ref _certificationNo, value); }
        }
        public string InspectDate
        {
            get { return _inspectDate; }
            set { SetProperty(ref _inspectDate, value); }
        }
        public string ReportDate
        {
            get { return _reportDate; }
            set { SetProperty(ref _reportDate, value); }
        }
        public string ReportNo
        {
            get { return _reportNo; }
            set { SetProperty(ref _reportNo, value); }
        }
        public string ClientRef
        {
            get { return _clientRef; }
            set { SetProperty(ref _clientRef, value); }
        }
        public string NoOfReadings
        {
            get { return _noOfReadings; }
            set { SetProperty(ref _noOfReadings, value); }
        }
        public string ExaminedPart
        {
            get { return _examinedPart; }
            set { SetProperty(ref _examinedPart, value); }
        }
        public string TestArea
        {
            get { return _testArea; }
            set { SetProperty(ref _testArea, value); }
        }
        public string StandardType
        {
            get { return _standardType; }
            set { SetProperty(ref _standardType, value); }
        }
        public string StandardName
        {
            get { return _standardName; }
            set { SetProperty(ref _standardName, value); }
        }
        public string CoatType
        {
            get { return _coatType; }
            set { SetProperty(ref _coatType, value); }
        }
        public string CoatingBrand
        {
            get { return _coatingBrand; }
            set { SetProperty(ref _coatingBrand, value); }
        }
        public string CoatThickness
        {
            get { return _coatThickness; }
            set { SetProperty(ref _coatThickness, value); }
        }
        public string AssessmentMethod
        {
            get { return _assessmentMethod; }
            set { SetProperty(ref _assessmentMethod, value); }
        }
        /// <summary>
        /// String-typed, so callers decide what text counts as true.
        /// </summary>
        public string IsAdditionalProcedure
        {
            get { return _isAdditionalProcedure; }
            set { SetProperty(ref _isAdditionalProcedure, value); }
        }
        public bool IsAutoGrid
        {
            get { return _isAutoGrid; }
            set { SetProperty(ref _isAutoGrid, value); }
        }
        public string DrawingNo
        {
            get { return _drawingNo; }
            set { SetProperty(ref _drawingNo, value); }
        }
        public string VesselArea
        {
            get { return _vesselArea; }
            set { SetProperty(ref _vesselArea, value); }
        }
        public string Picture
        {
            get { return _picture; }
            set { SetProperty(ref _picture, value); }
        }
        public string PictureName
        {
            get { return _pictureName; }
            set { SetProperty(ref _pictureName, value); }
        }
        public string PicturePath
        {
            get { return _picturePath; }
            set { SetProperty(ref _picturePath, value); }
        }
        public string Thumbnail
        {
            get { return _thumbnail; }
            set { SetProperty(ref _thumbnail, value); }
        }
        public string ThumbnailPath
        {
            get { return _thumbnailPath; }
            set { SetProperty(ref _thumbnailPath, value); }
        }
        public string ImageBase64
        {
            get { return _imageBase64; }
            set { SetProperty(ref _imageBase64, value); }
        }
        /// <summary>
        /// Excluded from JSON. Only the ImageBase64 string form of the image is carried over the
        /// wire.
        /// </summary>
        [JsonIgnore]
        public byte[] ItemImageBinary
        {
            get { return _itemImageBinary; }
            set { SetProperty(ref _itemImageBinary, value); }
        }
        public string Plan
        {
            get { return _plan; }
            set { SetProperty(ref _plan, value); }
        }
        public string PlanName
        {
            get { return _planName; }
            set { SetProperty(ref _planName, value); }
        }
        public string PlanPath
        {
            get { return _planPath; }
            set { SetProperty(ref _planPath, value); }
        }
        public string PlanFileExtension
        {
            get { return _planFileExtension; }
            set { SetProperty(ref _planFileExtension, value); }
        }
        public string PlanFileSize
        {
            get { return _planFileSize; }
            set { SetProperty(ref _planFileSize, value); }
        }
        public string PlanImage
        {
            get { return _planImage; }
            set { SetProperty(ref _planImage, value); }
        }
        public string Class
        {
            get { return _class; }
            set { SetProperty(ref _class, value); }
        }
        public string ClassFileName
        {
            get { return _classFileName; }
            set { SetProperty(ref _classFileName, value); }
        }
        public string ClassFilePath
        {
            get { return _classFilePath; }
            set { SetProperty(ref _classFilePath, value); }
        }
        public string ClassFileExtension
        {
            get { return _classFileExtension; }
            set { SetProperty(ref _classFileExtension, value); }
        }
        public string ClassFileSize
        {
            get { return _classFileSize; }
            set { SetProperty(ref _classFileSize, value); }
        }
        public string ClassFileImage
        {
            get { return _classFileImage; }
            set { SetProperty(ref _classFileImage, value); }
        }
        /// <summary>
        /// Not serialized, so a model rebuilt from JSON starts with IsNew false.
        /// </summary>
        [JsonIgnore]
        public bool IsNew
        {
            get { return _isNew; }
            set { SetProperty(ref _isNew, value); }
        }
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }
        /// <summary>
        /// Serialized as DateTime values. An unset one goes out as DateTime.MinValue.
        /// </summary>
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }
        public DateTime ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }
    }
}
