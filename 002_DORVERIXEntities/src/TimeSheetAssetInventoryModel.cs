/*
 * Holds one link between a timesheet and an asset inventory record as a bindable model. Every
 * property keeps its own private field and assigns it through the inherited SetProperty, passing
 * the field by reference. The link and its timesheet each carry two ids, a Local one and a plain
 * one. Unlike the UTG models, this class applies no JSON attributes.
 */
namespace DORVERIX.Entities
{
    public class TimeSheetAssetInventoryModel : BaseModel
    {
        /// <summary>
        /// The link and its timesheet each have a Local id and a plain id. Nothing here keeps each
        /// pair in step, so callers must assign both.
        /// </summary>
        private int _localTimeSheetAssetInventoryId;
        public int LocalTimeSheetAssetInventoryId
        {
            get { return _localTimeSheetAssetInventoryId; }
            set { SetProperty(ref _localTimeSheetAssetInventoryId, value); }
        }

        private int _timeSheetAssetInventoryId;

        public int TimeSheetAssetInventoryId
        {
            get { return _timeSheetAssetInventoryId; }
            set { SetProperty(ref _timeSheetAssetInventoryId, value); }
        }

        private int _timeSheetId;
        public int TimeSheetId
        {
            get { return _timeSheetId; }
            set { SetProperty(ref _timeSheetId, value); }
        }

        private int _localTimeSheetId;
        public int LocalTimeSheetId
        {
            get { return _localTimeSheetId; }
            set { SetProperty(ref _localTimeSheetId, value); }
        }

        private int _assetInventoryId;
        public int AssetInventoryId
        {
            get { return _assetInventoryId; }
            set { SetProperty(ref _assetInventoryId, value); }
        }

        /// <summary>
        /// SyncId is declared with its own backing field, so it reads and writes _syncId and not
        /// the SyncId on BaseModel that UTGMeasurementModel forwards to. Code holding this object
        /// typed as BaseModel sees the base value instead.
        /// </summary>
        private string _syncId;
        public string SyncId
        {
            get { return _syncId; }
            set { SetProperty(ref _syncId, value); }
        }

        /// <summary>
        /// IsUpdated and IsDeleted are ints, not bools, and this class does not limit them to 0 and
        /// 1.
        /// </summary>
        private int _isUpdated;
        public int IsUpdated
        {
            get { return _isUpdated; }
            set { SetProperty(ref _isUpdated, value); }
        }

        private int _isDeleted;
        public int IsDeleted
        {
            get { return _isDeleted; }
            set { SetProperty(ref _isDeleted, value); }
        }

        private string _createdBy;
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }

        private System.DateTime _createdOn;
        public System.DateTime CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }

        private string _modifiedBy;
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }

        /// <summary>
        /// ModifiedOn accepts null. CreatedOn is non-nullable, so an unset CreatedOn reads as
        /// DateTime.MinValue.
        /// </summary>
        private System.DateTime? _modifiedOn;
        public System.DateTime? ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }
    }
}
