/*
 * Extends the ItemMaster row model with the state the item screens need: display names,
 * report-only values, pictures, rope-access manufacturers, HIMP file slots and the corrective
 * action. Every setter goes through SetProperty so bindings see changes. NextExamDuration also
 * recomputes DateNextThExam from the last thorough examination or the inspection date.
 * LoadManufacturers and GetPictures query local storage using the inherited ItemType and Id, so
 * those must be filled first. OnFailSelected fires only through RaiseFailSelected.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using System;
using System.Data.SQLite;
using Zentanor.RennoVo.SQLiteManager;
using System.Collections.Generic;
using System.Linq;

namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// An inspection item as the item screens show and edit it: the ItemMaster row
    /// (InspectionItemModel, read from VIEW_INSPECTIONITEMS) with the screen's own state.
    /// </summary>
    public class ItemInspectionDataModel : InspectionItemModel
    {
        /// <summary>
        /// Raised only by RaiseFailSelected; no setter in this class raises it.
        /// </summary>
        public event EventHandler OnFailSelected;

        /// <summary>
        /// Nothing in this class sets IsModified; it changes only when a caller assigns it.
        /// </summary>
        private bool _isModified;
        private bool _isCorrectivePopupOpen;
        /// <summary>
        /// Starts as an empty list so bindings see no rows rather than null. GetPictures replaces
        /// it with a new list instead of adding to it.
        /// </summary>
        private List<InspectionItemPicturesModel> _inspectionItemPictures = new List<InspectionItemPicturesModel>();

        public bool IsModified
        {
            get { return _isModified; }
            set { SetProperty(ref _isModified, value); }
        }

        public bool IsCorrectivePopupOpen
        {
            get { return _isCorrectivePopupOpen; }
            set { SetProperty(ref _isCorrectivePopupOpen, value); }
        }

        /// <summary>
        /// Adding to or removing from this List raises no notice; only assigning a new list does.
        /// </summary>
        public List<InspectionItemPicturesModel> InspectionItemPictures
        {
            get { return _inspectionItemPictures; }
            set { SetProperty(ref _inspectionItemPictures, value); }
        }

        private string _locationName;
        public string LocationName
        {
            get { return _locationName; }
            set { SetProperty(ref _locationName, value); }
        }

        private string _itemTypeName;
        public string ItemTypeName
        {
            get { return _itemTypeName; }
            set { SetProperty(ref _itemTypeName, value); }
        }

        private string _manufactureName;
        public string ManufactureName
        {
            get { return _manufactureName; }
            set { SetProperty(ref _manufactureName, value); }
        }

        private string _standardName;
        public string StandardName
        {
            get { return _standardName; }
            set { SetProperty(ref _standardName, value); }
        }

        private string _assetManufacturerName;
        public string AssetManufacturerName
        {
            get { return _assetManufacturerName; }
            set { SetProperty(ref _assetManufacturerName, value); }
        }

        /// <summary>
        /// Nullable, so an item with no asset inventory link keeps null rather than 0.
        /// </summary>
        private int? _assetInventoryId;
        public int? AssetInventoryId
        {
            get { return _assetInventoryId; }
            set { SetProperty(ref _assetInventoryId, value); }
        }

        /// <summary>
        /// CategoryId and InspectorId default to 0 until assigned.
        /// </summary>
        private int _categoryId;
        public int CategoryId
        {
            get { return _categoryId; }
            set { SetProperty(ref _categoryId, value); }
        }

        private int _inspectorId;
        public int InspectorId
        {
            get { return _inspectorId; }
            set { SetProperty(ref _inspectorId, value); }
        }

        /// <summary>
        /// Held as text, so no numeric check is made here.
        /// </summary>
        private string _quantity;
        public string Quantity
        {
            get { return _quantity; }
            set { SetProperty(ref _quantity, value); }
        }




        private string _type;
        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }






        private string _phase;
        public string Phase
        {
            get { return _phase; }
            set { SetProperty(ref _phase, value); }
        }



        #region Report fields (not columns of ItemMaster; shown in the PDF reports)

        private string _reportRef;
        public string ReportRef
        {
            get { return _reportRef; }
            set { SetProperty(ref _reportRef, value); }
        }

        private string _clientId;
        public string ClientId
        {
            get { return _clientId; }
            set { SetProperty(ref _clientId, value); }
        }

        private string _unintendedGap;
        public string UnintendedGap
        {
            get { return _unintendedGap; }
            set { SetProperty(ref _unintendedGap, value); }
        }

        /// <summary>
        /// Kept as text, with no date parsing or formatting in this class, unlike DateNextThExam.
        /// </summary>
        private string _tagExpireDate;
        public string TagExpireDate
        {
            get { return _tagExpireDate; }
            set { SetProperty(ref _tagExpireDate, value); }
        }

        private string _colourCode;
        public string ColourCode
        {
            get { return _colourCode; }
            set { SetProperty(ref _colourCode, value); }
        }

        private string _sizeName;
        public string SizeName
        {
            get { return _sizeName; }
            set { SetProperty(ref _sizeName, value); }
        }

        private string _installation;
        public string Installation
        {
            get { return _installation; }
            set { SetProperty(ref _installation, value); }
        }

        private string _batchNumber;
        public string BatchNumber
        {
            get { return _batchNumber; }
            set { SetProperty(ref _batchNumber, value); }
        }

        /// <summary>
        /// BatchNo and BatchNumber are separate fields; setting one does not change the other.
        /// </summary>
        private string _batchNo;
        public string BatchNo
        {
            get { return _batchNo; }
            set { SetProperty(ref _batchNo, value); }
        }

        private string _cleanerBatchNo;
        public string CleanerBatchNo
        {
            get { return _cleanerBatchNo; }
            set { SetProperty(ref _cleanerBatchNo, value); }
        }


        private string _temperature;
        public string Temperature
        {
            get { return _temperature; }
            set { SetProperty(ref _temperature, value); }
        }

        private string _preperation;
        public string Preperation
        {
            get { return _preperation; }
            set { SetProperty(ref _preperation, value); }
        }

        private string _consumables;
        public string Consumables
        {
            get { return _consumables; }
            set { SetProperty(ref _consumables, value); }
        }

        private string _makeType;
        public string MakeType
        {
            get { return _makeType; }
            set { SetProperty(ref _makeType, value); }
        }


        private string _removalMethod;
        public string RemovalMethod
        {
            get { return _removalMethod; }
            set { SetProperty(ref _removalMethod, value); }
        }


        private string _lightIntensity;
        public string LightIntensity
        {
            get { return _lightIntensity; }
            set { SetProperty(ref _lightIntensity, value); }
        }

        private string _lightMeterSN;
        public string LightMeterSN
        {
            get { return _lightMeterSN; }
            set { SetProperty(ref _lightMeterSN, value); }
        }

        private string _mPICompany;
        public string MPICompany
        {
            get { return _mPICompany; }
            set { SetProperty(ref _mPICompany, value); }
        }

        private string _mPICertNum;
        public string MPICertNum
        {
            get { return _mPICertNum; }
            set { SetProperty(ref _mPICertNum, value); }
        }

        private string _mPICertDate;
        public string MPICertDate
        {
            get { return _mPICertDate; }
            set { SetProperty(ref _mPICertDate, value); }
        }

        private string _testerCompany;
        public string TesterCompany
        {
            get { return _testerCompany; }
            set { SetProperty(ref _testerCompany, value); }
        }


        /// <summary>
        /// Defaults to 0, which computes no next examination date.
        /// </summary>
        private int _nextExamDuration;
        /// <summary>
        /// Months to the next thorough examination, from the period chosen on the form; setting it
        /// puts the next examination that many months after the last thorough examination (or,
        /// with none, the inspection date).
        /// </summary>
        public int NextExamDuration
        {
            get { return _nextExamDuration; }
            set
            {
                // The next date is recomputed on every assignment, even when the months value is
                // unchanged. Re-assigning the same period after the dates change therefore
                // refreshes DateNextThExam.
                SetProperty(ref _nextExamDuration, value);
                // Only a null or empty DateLastThInspection falls back to InspectDate; one that is
                // present but unparsable does not, and then nothing is computed. The dates are
                // read at assignment time, so setting NextExamDuration before them (for example,
                // earlier in an object initializer) works from stale or empty values.
                var from = !string.IsNullOrEmpty(DateLastThInspection) ? DateLastThInspection : InspectDate;
                // TryParse uses the current culture. A zero or negative value, or a date that does
                // not parse, leaves DateNextThExam as it was. AddMonths clamps to the month end,
                // so day 31 plus 1 month into a 30-day month gives day 30.
                if (value > 0 && DateTime.TryParse(from, out DateTime date))
                    DateNextThExam = date.AddMonths(value).ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private string _examParticulars;
        public string ExamParticulars
        {
            get { return _examParticulars; }
            set { SetProperty(ref _examParticulars, value); }
        }

        #endregion

        private CorrectiveActionDataModel _correctiveActionDataModel;
        public CorrectiveActionDataModel CorrectiveActionDataModel
        {
            get { return _correctiveActionDataModel; }
            set { SetProperty(ref _correctiveActionDataModel, value); }
        }

        /// <summary>
        /// Starts empty; LoadManufacturers replaces the whole list.
        /// </summary>
        private List<ManufacturerModel> _manufacturersListRopeAccess = new List<ManufacturerModel>();
        /// <summary>The manufacturers of the row's item type, for the rope access grid.</summary>
        public List<ManufacturerModel> ManufacturersListRopeAccess
        {
            get { return _manufacturersListRopeAccess; }
            set { SetProperty(ref _manufacturersListRopeAccess, value); }
        }

        private string _originalCondition;
        /// <summary>The rope access row's condition before the grid edit.</summary>
        public string OriginalCondition
        {
            get { return _originalCondition; }
            set { SetProperty(ref _originalCondition, value); }
        }

        private int _nextExamSelectedIndex = -1;
        /// <summary>The period choice of the container form; -1 is none.</summary>
        public int NextExamSelectedIndex
        {
            get { return _nextExamSelectedIndex; }
            set { SetProperty(ref _nextExamSelectedIndex, value); }
        }

        /// <summary>
        /// Starts as an empty collection, so FileSlot1 and FileSlot2 return null rather than
        /// failing before any file is added.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<AddInspFile> _jobFiles = new System.Collections.ObjectModel.ObservableCollection<AddInspFile>();
        /// <summary>The files chosen for the HIMP item's slots (AdditionalalInspFiles).</summary>
        public System.Collections.ObjectModel.ObservableCollection<AddInspFile> JobFiles
        {
            get { return _jobFiles; }
            set
            {
                // The slot properties are computed, so their notices are raised here by hand.
                // Files added to or removed from the current collection raise no FileSlot1 or
                // FileSlot2 notice; only replacing JobFiles does.
                if (SetProperty(ref _jobFiles, value))
                {
                    RaisePropertyChanged(nameof(FileSlot1));
                    RaisePropertyChanged(nameof(FileSlot2));
                }
            }
        }

        /// <summary>The latest file of each HIMP slot, or null.</summary>
        public AddInspFile FileSlot1 => JobFiles?.LastOrDefault(f => f.Slot == "Slot1");
        /// <summary>
        /// Slot names match exactly and case-sensitively, and with several files in one slot the
        /// last in collection order wins.
        /// </summary>
        public AddInspFile FileSlot2 => JobFiles?.LastOrDefault(f => f.Slot == "Slot2");

        /// <summary>
        /// Reloads ManufacturersListRopeAccess with the manufacturers linked to the row's item type,
        /// by server id or, for one not yet synced, by local id.
        /// </summary>
        public void LoadManufacturers()
        {
            // The item type is passed as a bound parameter and used by both subqueries. Results
            // come back sorted by manufacturename, and assigning the new list raises the change
            // notice for the grid.
            ManufacturersListRopeAccess = SQLite.GetAll<ManufacturerModel>("",
                "SELECT * FROM manufacturer WHERE (ManufactureId != 0 AND ManufactureId IN (SELECT manufacturerid FROM item_type_manufacturer WHERE itemtypeid = @itemType)) " +
                "OR (ManufactureId = 0 AND Id IN (SELECT LocalManId FROM item_type_manufacturer WHERE itemtypeid = @itemType)) ORDER BY manufacturename",
                new SQLiteParameter("@itemType", ItemType));
        }

        /// <summary>
        /// Reloads InspectionItemPictures with the item's local picture rows; a new item (Id 0)
        /// has none (a filter of 0 would match every picture).
        /// </summary>
        public void GetPictures()
        {
            InspectionItemPictures = Id > 0 ? new InspectionItemPictures().Get(new InspectionItemPicturesModel { ItemMasterId = Id }) : new List<InspectionItemPicturesModel>();
        }

        /// <summary>Copies the same-named properties into a new T (CommonMethods.CopyTo).</summary>
        public T CopyTo<T>()
        {
            return CommonMethods.CopyTo<T>(this);
        }

        public void RaiseFailSelected()
        {
            // The null-conditional invoke makes a call with no subscribers do nothing.
            OnFailSelected?.Invoke(this, EventArgs.Empty);
        }
    }
}
