namespace DORVERIX.Entities
{
    /// <summary>
    /// Result option of an inspection prompt (table InspectionResultOption), such as pass or fail.
    /// </summary>
    public class InspectionResultOptionModel : BaseModel
    {
        private int _id;
        private int _inspecPromptResultOptionId;
        private string _abbreviation;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int InspecPromptResultOptionId
        {
            get { return _inspecPromptResultOptionId; }
            set { SetProperty(ref _inspecPromptResultOptionId, value); }
        }
        public string Abbreviation
        {
            get { return _abbreviation; }
            set { SetProperty(ref _abbreviation, value); }
        }
    }
}
