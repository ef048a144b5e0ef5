/*
 * Links one inspector to one job by pairing JobNo with InspectorId, each assignment going through
 * SetProperty of BaseModel. The class has no JSON attributes, so all three fields, Id included,
 * keep their own names.
 */
namespace DORVERIX.Entities
{
    /// <summary>
    /// Assignment of an inspector to a job (table JobInspector).
    /// </summary>
    public class JobInspectorModel : BaseModel
    {
        private int _id;
        private int _jobNo;
        private int _inspectorId;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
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
    }
}
