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
