using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using System;
using System.Collections.Generic;

namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// An inspection item as the item screens show and edit it: the ItemMaster row
    /// (InspectionItemModel, read from VIEW_INSPECTIONITEMS) with the screen's own state.
    /// </summary>
    public class ItemInspectionDataModel : InspectionItemModel
    {
        public event EventHandler OnFailSelected;

        private bool _isModified;
        private bool _isCorrectivePopupOpen;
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

        private int? _assetInventoryId;
        public int? AssetInventoryId
        {
            get { return _assetInventoryId; }
            set { SetProperty(ref _assetInventoryId, value); }
        }

        private int _categoryId;
        public int CategoryId
        {
            get { return _categoryId; }
            set { SetProperty(ref _categoryId, value); }
        }

        private string _condition;
        public string Condition
        {
            get { return _condition; }
            set { SetProperty(ref _condition, value); }
        }

        private int _inspectorId;
        public int InspectorId
        {
            get { return _inspectorId; }
            set { SetProperty(ref _inspectorId, value); }
        }

        private string _quantity;
        public string Quantity
        {
            get { return _quantity; }
            set { SetProperty(ref _quantity, value); }
        }

        private string _material;
        public string Material
        {
            get { return _material; }
            set { SetProperty(ref _material, value); }
        }

        private string _testProcedureNumber;
        public string TestProcedureNumber
        {
            get { return _testProcedureNumber; }
            set { SetProperty(ref _testProcedureNumber, value); }
        }

        private string _technique;
        public string Technique
        {
            get { return _technique; }
            set { SetProperty(ref _technique, value); }
        }

        private string _type;
        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        private string _calibration;
        public string Calibration
        {
            get { return _calibration; }
            set { SetProperty(ref _calibration, value); }
        }

        private string _probe;
        public string Probe
        {
            get { return _probe; }
            set { SetProperty(ref _probe, value); }
        }

        private string _relativeSensitivity;
        public string RelativeSensitivity
        {
            get { return _relativeSensitivity; }
            set { SetProperty(ref _relativeSensitivity, value); }
        }

        private string _current;
        public string Current
        {
            get { return _current; }
            set { SetProperty(ref _current, value); }
        }

        private string _gain;
        public string Gain
        {
            get { return _gain; }
            set { SetProperty(ref _gain, value); }
        }

        private string _phase;
        public string Phase
        {
            get { return _phase; }
            set { SetProperty(ref _phase, value); }
        }

        private string _frequency;
        public string Frequency
        {
            get { return _frequency; }
            set { SetProperty(ref _frequency, value); }
        }

        private string _observation;
        public string Observation
        {
            get { return _observation; }
            set { SetProperty(ref _observation, value); }
        }

        /// <summary>
        /// Reloads InspectionItemPictures with the item's local picture rows.
        /// </summary>
        public void GetPictures()
        {
            InspectionItemPictures = new InspectionItemPictures().Get(new InspectionItemPicturesModel { ItemMasterId = Id });
        }

        /// <summary>Copies the same-named properties into a new T (CommonMethods.CopyTo).</summary>
        public T CopyTo<T>()
        {
            return CommonMethods.CopyTo<T>(this);
        }

        public void RaiseFailSelected()
        {
            OnFailSelected?.Invoke(this, EventArgs.Empty);
        }
    }
}
