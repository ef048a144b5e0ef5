/*
 * Holds one job with its report details, display colours and two signatures, each signature kept
 * both as a URL and as raw image bytes. The URLs travel in JSON, but the byte arrays are marked
 * JsonIgnore, so the bytes exist only locally and are null on any instance just deserialized.
 * Every setter hands its value to SetProperty of BaseModel. Report and inspection dates are
 * strings, while CreatedOn and ModifiedOn are DateTime.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Job row (table Job, key JobNo) with report colours and the downloaded signature images.
    /// </summary>
    public class JobModel : BaseModel
    {
        /// <summary>
        /// JobNo is the int key; JobNumber below is a separate text value, and neither is derived
        /// from the other here.
        /// </summary>
        private int _jobNo;
        /// <summary>
        /// RigID is an int with the same name as RigModel.RigID; nothing here checks that such a
        /// rig exists, and an unset value reads 0.
        /// </summary>
        private int _rigID;
        private string _jobNumber;
        private string _wONumber;
        private string _poNumber;
        private string _jobDescription;
        private string _officeName;
        private int _reportingOfficeId;
        /// <summary>
        /// ReportIssueDate and InspectionDate stay text, so their format is whatever the source
        /// supplied.
        /// </summary>
        private string _reportIssueDate;
        private string _inspectionDate;
        private string _companyAddress;
        private string _rigLocation;
        private string _modelNo;
        /// <summary>
        /// The three colour fields are plain strings with no format check; an unset colour reads
        /// null.
        /// </summary>
        private string _certifiedEquipmentColor;
        private string _quarantinedEquipmentColor;
        private string _rejectedEquipmentColor;
        private string _clientRepName;
        /// <summary>
        /// ClientRepSignatureUrl is serialized, while the image bytes for the same signature are
        /// not; the two are set separately and nothing here keeps them in step.
        /// </summary>
        private string _clientRepSignatureUrl;
        private byte[] _singImageBinary;
        private string _managerName;
        private string _managerSignatureUrl;
        private byte[] _singImageManagerBinary;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        public int JobNo
        {
            get { return _jobNo; }
            set { SetProperty(ref _jobNo, value); }
        }
        public int RigID
        {
            get { return _rigID; }
            set { SetProperty(ref _rigID, value); }
        }
        public string JobNumber
        {
            get { return _jobNumber; }
            set { SetProperty(ref _jobNumber, value); }
        }
        public string WONumber
        {
            get { return _wONumber; }
            set { SetProperty(ref _wONumber, value); }
        }
        public string PoNumber
        {
            get { return _poNumber; }
            set { SetProperty(ref _poNumber, value); }
        }
        public string JobDescription
        {
            get { return _jobDescription; }
            set { SetProperty(ref _jobDescription, value); }
        }
        public string OfficeName
        {
            get { return _officeName; }
            set { SetProperty(ref _officeName, value); }
        }
        public int ReportingOfficeId
        {
            get { return _reportingOfficeId; }
            set { SetProperty(ref _reportingOfficeId, value); }
        }
        public string ReportIssueDate
        {
            get { return _reportIssueDate; }
            set { SetProperty(ref _reportIssueDate, value); }
        }
        public string InspectionDate
        {
            get { return _inspectionDate; }
            set { SetProperty(ref _inspectionDate, value); }
        }
        public string CompanyAddress
        {
            get { return _companyAddress; }
            set { SetProperty(ref _companyAddress, value); }
        }
        public string RigLocation
        {
            get { return _rigLocation; }
            set { SetProperty(ref _rigLocation, value); }
        }
        public string ModelNo
        {
            get { return _modelNo; }
            set { SetProperty(ref _modelNo, value); }
        }
        public string CertifiedEquipmentColor
        {
            get { return _certifiedEquipmentColor; }
            set { SetProperty(ref _certifiedEquipmentColor, value); }
        }
        public string QuarantinedEquipmentColor
        {
            get { return _quarantinedEquipmentColor; }
            set { SetProperty(ref _quarantinedEquipmentColor, value); }
        }
        public string RejectedEquipmentColor
        {
            get { return _rejectedEquipmentColor; }
            set { SetProperty(ref _rejectedEquipmentColor, value); }
        }
        public string ClientRepName
        {
            get { return _clientRepName; }
            set { SetProperty(ref _clientRepName, value); }
        }
        public string ClientRepSignatureUrl
        {
            get { return _clientRepSignatureUrl; }
            set { SetProperty(ref _clientRepSignatureUrl, value); }
        }
        /// <summary>
        /// JsonIgnore keeps these bytes out of JSON in both directions, so a job read from the
        /// server carries null here until code fills it.
        /// </summary>
        [JsonIgnore]
        public byte[] SingImageBinary
        {
            get { return _singImageBinary; }
            set { SetProperty(ref _singImageBinary, value); }
        }
        public string ManagerName
        {
            get { return _managerName; }
            set { SetProperty(ref _managerName, value); }
        }
        public string ManagerSignatureUrl
        {
            get { return _managerSignatureUrl; }
            set { SetProperty(ref _managerSignatureUrl, value); }
        }
        /// <summary>
        /// Same rule as SingImageBinary: the manager signature URL is exchanged in JSON, its bytes
        /// never are.
        /// </summary>
        [JsonIgnore]
        public byte[] SingImageManagerBinary
        {
            get { return _singImageManagerBinary; }
            set { SetProperty(ref _singImageManagerBinary, value); }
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
        /// DateTime cannot be null, so a job whose JSON has no CreatedOn keeps DateTime.MinValue.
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
