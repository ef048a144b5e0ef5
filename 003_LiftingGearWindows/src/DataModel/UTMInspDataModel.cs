/*
 * Form model for one UTM inspection entry. It holds identifiers, thickness and dimension readings
 * kept as strings, comments and audit fields, with SetProperty change notices. Validation goes
 * through IDataErrorInfo: the indexer checks SerialNumber, OrgThk and RuleThk, but only once
 * IsFormLoaded is true. Validate(true) sets that flag, then raises PropertyChanged for the three
 * fields on the event declared here, so bound views query the indexer again, and returns
 * IsValidForm.
 */
using LiftingGear_Windows.Classes;
using DORVERIX.Entities;
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;


namespace LiftingGear_Windows.DataModel
{
    public class UTMInspDataModel : BaseModel, INotifyPropertyChanged, IDataErrorInfo
    {
        private int _utmId;
        private int _utmInspectId;
        private int _itemtypeId;
        private string _itemTypeName;
        private int _jobNo;
        private int _inspectorId;
        private int _standardId;
        private int _subcategoryId;
        private int _categoryId;
        private string _serialNumber;
        private string _representative;
        private string _orgThk;
        private string _ruleThk;
        private string _maxAllowDim;
        private string _gaugedPort;
        private string _gaugedStarboard;
        /// <summary>
        /// Gates the indexer checks; only Validate sets it in this class, and Validate(false) turns
        /// the checks off again.
        /// </summary>
        public bool IsFormLoaded { get; set; }
        /// <summary>
        /// Rewritten by every indexer call, so it reflects only the field queried last.
        /// </summary>
        public bool IsValidForm { get; set; }

        private BitmapImage _thumbnailPicture;

        public BitmapImage ThumbnailPicture
        {
               get { return _thumbnailPicture; }
              set { SetProperty(ref _thumbnailPicture, value); }
        }
        public int UTMId
        {
            get { return _utmId; }
            set { SetProperty(ref _utmId, value); }
        }
        public int UTMInspectId
        {
            get { return _utmInspectId; }
            set { SetProperty(ref _utmInspectId, value); }
        }
        public int ItemtypeId
        {
            get { return _itemtypeId; }
            set { SetProperty(ref _itemtypeId, value); }
        }
        public string ItemTypeName
        {
            get { return _itemTypeName; }
            set { SetProperty(ref _itemTypeName, value); }
        }
        public int JobNo
        {
            get { return _jobNo; }
            set { SetProperty(ref _jobNo, value); }
        }
        public int InspectorId
        {
            get { return _inspectorId; }
            set { SetProperty(ref _inspectorId, value); }
        }

        public int StandardId
        {
            get { return _standardId; }
            set { SetProperty(ref _standardId, value); }
        }

        public int SubCategoryId
        {
            get { return _subcategoryId; }
            set { SetProperty(ref _subcategoryId, value); }
        }

        public int CategoryId
        {
            get { return _categoryId; }
            set { SetProperty(ref _categoryId, value); }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { SetProperty(ref _serialNumber, value); }
        }

        public string Representative
        {
            get { return _representative; }
            set { SetProperty(ref _representative, value); }
        }
        public string OrgThk
        {
            get { return _orgThk; }
            set { SetProperty(ref _orgThk, value); }
        }
        public string RuleThk
        {
            get { return _ruleThk; }
            set { SetProperty(ref _ruleThk, value); }
        }

        public string MaxAllowDim
        {
            get { return _maxAllowDim; }
            set { SetProperty(ref _maxAllowDim, value); }
        }
        public string GaugedPort
        {
            get { return _gaugedPort; }
            set { SetProperty(ref _gaugedPort, value); }
        }
        public string GaugedStarboard
        {
            get { return _gaugedStarboard; }
            set { SetProperty(ref _gaugedStarboard, value); }
        }

        private string _dimPort;
        public string DimPort
        {
            get { return _dimPort; }
            set { SetProperty(ref _dimPort, value); }
        }

        private string _dimPortPct;
        public string DimPortPct
        {
            get { return _dimPortPct; }
            set { SetProperty(ref _dimPortPct, value); }
        }

        private string _dimStarboard;
        public string DimStarboard
        {
            get { return _dimStarboard; }
            set { SetProperty(ref _dimStarboard, value); }
        }

        private string _dimStarboardPct;
        public string DimStarboardPct
        {
            get { return _dimStarboardPct; }
            set { SetProperty(ref _dimStarboardPct, value); }
        }


        private string _comments;
        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }

        private string _syncId;
        private string _createdby;
        private DateTime _createdon;
        private string _modifiedby;
        private DateTime _modifiedon;

        public string CreatedBy
        {
            get { return _createdby; }
            set { SetProperty(ref _createdby, value); }
        }
        public string ModifiedBy
        {
            get { return _modifiedby; }
            set { SetProperty(ref _modifiedby, value); }
        }
        public DateTime CreatedOn
        {
            get { return _createdon; }
            set { SetProperty(ref _createdon, value); }
        }
        public DateTime ModifiedOn
        {
            get { return _modifiedon; }
            set { SetProperty(ref _modifiedon, value); }
        }

        /// <summary>
        /// Each call first resets IsValidForm to true, then sets it false and returns a message
        /// when the queried field is blank or whitespace. Any other column, or any call before the
        /// form is loaded, returns null, meaning no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {   
                this.IsValidForm = true;
                if (IsFormLoaded)
                {
                    if (columnName == "SerialNumber")
                    {
                        if (string.IsNullOrWhiteSpace(SerialNumber))
                        {
                            if (this.IsValidForm)
                            {
                                this.IsValidForm = false;
                            }
                            return "Serial Number is required.";
                        }
                    }
                    if (columnName == "OrgThk")
                    {
                        if (string.IsNullOrWhiteSpace(OrgThk))
                        {
                            if (this.IsValidForm)
                            {
                                this.IsValidForm = false;
                            }
                            return "This field is required.";
                        }
                    }
                    if (columnName == "RuleThk")
                    {
                        if (string.IsNullOrWhiteSpace(RuleThk))
                        {
                            if (this.IsValidForm)
                            {
                                this.IsValidForm = false;
                            }
                            return "This field is required.";
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// No object-level error is reported; all messages come from the per-field indexer.
        /// </summary>
        public string Error { get { return null; } }

        /// <summary>
        /// Returns whatever IsValidForm holds after the handlers of the three notices have run.
        /// With no subscriber, nothing calls the indexer and the earlier value is returned. Called
        /// with false, it returns false and disables the checks.
        /// </summary>
        public bool Validate(bool FormLoaded = false, UTMInspectionModel model=null)
        {
            this.IsFormLoaded = FormLoaded;
            if (FormLoaded)
            {
                this.OnPropertyChanged("SerialNumber");
                this.OnPropertyChanged("OrgThk");
                this.OnPropertyChanged("RuleThk");
                return this.IsValidForm;
            }
            return false;
        }

        /// <summary>
        /// Hides the base class event; because this class lists INotifyPropertyChanged itself, the
        /// interface maps to this event, and OnPropertyChanged raises only this one.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Copies every field one for one, so the copy shares reference members such as
        /// ThumbnailPicture and starts with the same PropertyChanged subscribers.
        /// </summary>
        public UTMInspDataModel ShallowCopy()
        {
            return (UTMInspDataModel)this.MemberwiseClone();
        }
    }
}
