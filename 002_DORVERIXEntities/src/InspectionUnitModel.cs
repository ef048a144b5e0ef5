/*
 * Holds an inspection unit's local id, server id, category id and serial number as bindable
 * properties set through BaseModel.SetProperty. All four are serialized, and the class carries no
 * audit fields.
 */
namespace DORVERIX.Entities
{
    /// <summary>
    /// Inspection unit (instrument) of a category (table InspectionUnits).
    /// </summary>
    public class InspectionUnitModel : BaseModel
    {
        private int _id;
        private int _inspectionUnitId;
        private int _categoryId;
        /// <summary>
        /// Serial number is free text with no uniqueness or format check here.
        /// </summary>
        private string _unitSerialNumber;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int InspectionUnitId
        {
            get { return _inspectionUnitId; }
            set { SetProperty(ref _inspectionUnitId, value); }
        }
        public int CategoryId
        {
            get { return _categoryId; }
            set { SetProperty(ref _categoryId, value); }
        }
        public string UnitSerialNumber
        {
            get { return _unitSerialNumber; }
            set { SetProperty(ref _unitSerialNumber, value); }
        }
    }
}
