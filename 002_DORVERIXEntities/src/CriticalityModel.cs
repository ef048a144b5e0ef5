/*
 * Holds one criticality row whose three properties, like the inherited sync fields, store values
 * through BaseModel.SetProperty, so bindings are told of a change only when a value differs.
 */
namespace DORVERIX.Entities
{
    /// <summary>
    /// Criticality level lookup row (table Criticality), with the colour shown for it.
    /// </summary>
    public class CriticalityModel : BaseModel
    {
        private int _criticalityId;
        private string _criticalityName;
        private string _colorCode;

        public int CriticalityId
        {
            get { return _criticalityId; }
            set { SetProperty(ref _criticalityId, value); }
        }
        public string CriticalityName
        {
            get { return _criticalityName; }
            set { SetProperty(ref _criticalityName, value); }
        }
        /// <summary>
        /// The colour text is stored and returned exactly as given; nothing here checks its format.
        /// </summary>
        public string ColorCode
        {
            get { return _colorCode; }
            set { SetProperty(ref _colorCode, value); }
        }
    }
}
