/*
 * Form model for an inspection record, holding ids, audit fields, a thumbnail and thickness and
 * dimension readings kept as strings. It implements IDataErrorInfo, so WPF bindings ask the
 * indexer for an error message per property. SerialNumber, OrgThk and RuleThk are required, but no
 * error is reported until IsFormLoaded is true. Validate sets that flag and raises PropertyChanged
 * for the three fields through this class's own event, so bound controls ask the indexer again,
 * and the indexer updates IsValidForm as a side effect.
 */
using DORVERIX.Entities;
using System.Windows.Media.Imaging;

namespace LiftingGear_Windows.DataModel
{

    public class UTMInspDataModel : BaseModel, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        #region Local Variables
        /// <summary>
        /// Readings are strings, so this class accepts any text; no numeric parsing happens here.
        /// </summary>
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
        private string _dimPort;
        private string _dimPortPct;
        private string _dimStarboard;
        private string _dimStarboardPct;
        private string _comments;
        private string _syncId;
        private string _createdby;
        private System.DateTime _createdon;
        private string _modifiedby;
        private System.DateTime _modifiedon;
        private BitmapImage _thumbnailPicture;
        #endregion
        #region Public properties & Validation
        /// <summary>
        /// IsFormLoaded turns validation on; IsValidForm is written by the indexer each time it is
        /// asked.
        /// </summary>
        public bool IsFormLoaded { get; set; }
        public bool IsValidForm { get; set; }
        public BitmapImage ThumbnailPicture
        {
            get => _thumbnailPicture;
            set
            {
                SetProperty(ref _thumbnailPicture, value);
            }
        }
        public int UTMId
        {
            get => _utmId;
            set
            {
                SetProperty(ref _utmId, value);
            }
        }
        public int UTMInspectId
        {
            get => _utmInspectId;
            set
            {
                SetProperty(ref _utmInspectId, value);
            }
        }
        public int ItemtypeId
        {
            get => _itemtypeId;
            set
            {
                SetProperty(ref _itemtypeId, value);
            }
        }
        public string ItemTypeName
        {
            get => _itemTypeName;
            set
            {
                SetProperty(ref _itemTypeName, value);
            }
        }
        public int JobNo
        {
            get => _jobNo;
            set
            {
                SetProperty(ref _jobNo, value);
            }
        }
        public int InspectorId
        {
            get => _inspectorId;
            set
            {
                SetProperty(ref _inspectorId, value);
            }
        }
        public int StandardId
        {
            get => _standardId;
            set
            {
                SetProperty(ref _standardId, value);
            }
        }
        public int SubCategoryId
        {
            get => _subcategoryId;
            set
            {
                SetProperty(ref _subcategoryId, value);
            }
        }
        public int CategoryId
        {
            get => _categoryId;
            set
            {
                SetProperty(ref _categoryId, value);
            }
        }
        public string SerialNumber
        {
            get => _serialNumber;
            set
            {
                SetProperty(ref _serialNumber, value);
            }
        }
        public string Representative
        {
            get => _representative;
            set
            {
                SetProperty(ref _representative, value);
            }
        }
        public string OrgThk
        {
            get => _orgThk;
            set
            {
                SetProperty(ref _orgThk, value);
            }
        }
        public string RuleThk
        {
            get => _ruleThk;
            set
            {
                SetProperty(ref _ruleThk, value);
            }
        }
        public string MaxAllowDim
        {
            get => _maxAllowDim;
            set
            {
                SetProperty(ref _maxAllowDim, value);
            }
        }
        public string GaugedPort
        {
            get => _gaugedPort;
            set
            {
                SetProperty(ref _gaugedPort, value);
            }
        }
        public string GaugedStarboard
        {
            get => _gaugedStarboard;
            set
            {
                SetProperty(ref _gaugedStarboard, value);
            }
        }
        public string DimPort
        {
            get => _dimPort;
            set
            {
                SetProperty(ref _dimPort, value);
            }
        }
        public string DimPortPct
        {
            get => _dimPortPct;
            set
            {
                SetProperty(ref _dimPortPct, value);
            }
        }
        public string DimStarboard
        {
            get => _dimStarboard;
            set
            {
                SetProperty(ref _dimStarboard, value);
            }
        }
        public string DimStarboardPct
        {
            get => _dimStarboardPct;
            set
            {
                SetProperty(ref _dimStarboardPct, value);
            }
        }
        public string Comments
        {
            get => _comments;
            set
            {
                SetProperty(ref _comments, value);
            }
        }
        public string CreatedBy
        {
            get => _createdby;
            set
            {
                SetProperty(ref _createdby, value);
            }
        }
        public string ModifiedBy
        {
            get => _modifiedby;
            set
            {
                SetProperty(ref _modifiedby, value);
            }
        }
        public System.DateTime CreatedOn
        {
            get => _createdon;
            set
            {
                SetProperty(ref _createdon, value);
            }
        }
        public System.DateTime ModifiedOn
        {
            get => _modifiedon;
            set
            {
                SetProperty(ref _modifiedon, value);
            }
        }
        #endregion
        #region Data validation
        public string this[string columnName]
        {
            get
            {
                // The flag is reset to true on every call, so it reflects only the most recent
                // column checked, not all three fields together.
                IsValidForm = true;
                // Before the form is loaded, no field reports an error, so a fresh empty form
                // shows no required-field messages.
                if (!IsFormLoaded)
                    return null;
                
                // Whitespace-only input fails as well, so "  " counts as a missing serial number.
                if (columnName == "SerialNumber" && string.IsNullOrWhiteSpace(SerialNumber))
                {
                    if (this.IsValidForm)
                    {
                        this.IsValidForm = false;
                    }
                    return "Serial Number is required.";
                }
                else if (columnName == "OrgThk" && string.IsNullOrWhiteSpace(OrgThk))
                {
                    if (this.IsValidForm)
                    {
                        this.IsValidForm = false;
                    }
                    return "This field is required.";
                }
                else if (columnName == "RuleThk" && string.IsNullOrWhiteSpace(RuleThk))
                {
                    if (this.IsValidForm)
                    {
                        this.IsValidForm = false;
                    }
                    return "This field is required.";
                }

                // Every other column, and a required field that has text, reports no error.
                return null;
            }
        }

        /// <summary>
        /// There is no object-level error; all messages are per property.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Calling with FormLoaded false turns validation off and returns false without raising any
        /// notification.
        /// </summary>
        public bool Validate(bool FormLoaded = false, UTMInspectionModel model = null)
        {
            this.IsFormLoaded = FormLoaded;
            if (FormLoaded)
            {
                // These notifications make bound controls query the indexer; if nothing is bound,
                // IsValidForm keeps its previous value.
                this.OnPropertyChanged("SerialNumber");
                this.OnPropertyChanged("OrgThk");
                this.OnPropertyChanged("RuleThk");

                // This returns IsValidForm as left by whichever indexer call, run by the
                // notifications above, came last.
                return IsValidForm;
            }
            return false;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this class's own PropertyChanged event, which Validate uses.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public UTMInspDataModel ShallowCopy()
        {
            // MemberwiseClone copies field values only, so the copy shares the same
            // ThumbnailPicture object and the same PropertyChanged handlers as the original.
            return (UTMInspDataModel)MemberwiseClone();
        }
    }

}
