using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Thickness readings of a panel in a UTM report (table UTMReadings); dates are kept as text.
    /// </summary>
    public class UTMReadingModel : BaseModel
    {
        private int _localReadingId;
        private int _readingId;
        private int? _reportId;
        private int _localReportId;
        private int? _panelId;
        private int? _panelGroupId;
        private string _structureName;
        private decimal? _thickness1;
        private decimal? _thickness2;
        private decimal? _thickness3;
        private decimal? _thickness4;
        private decimal? _thickness5;
        private decimal? _thickness6;
        private decimal? _thickness7;
        private decimal? _thickness8;
        private decimal? _thickness9;
        private decimal? _thickness10;
        private decimal? _thickness11;
        private decimal? _thickness12;
        private decimal? _thickness13;
        private decimal? _thickness14;
        private decimal? _thickness15;
        private decimal? _thickness16;
        private decimal? _thickness17;
        private decimal? _thickness18;
        private decimal? _thickness19;
        private decimal? _thickness20;
        private decimal? _thickness21;
        private decimal? _thickness22;
        private decimal? _thickness23;
        private decimal? _thickness24;
        private decimal? _thickness25;
        private decimal? _thickness26;
        private decimal? _thickness27;
        private decimal? _thickness28;
        private decimal? _thickness29;
        private decimal? _thickness30;
        private decimal? _thickness31;
        private decimal? _thickness32;
        private decimal? _thickness33;
        private decimal? _thickness34;
        private decimal? _thickness35;
        private decimal? _thickness36;
        private decimal? _thickness37;
        private decimal? _thickness38;
        private decimal? _thickness39;
        private decimal? _thickness40;
        private decimal? _limitThickness;
        private decimal? _averageThickness;
        private decimal? _averageWastagePercent;
        private decimal? _corrosionAllowancePercent;
        private decimal? _limitThickness_F;
        private decimal? _averageThickness_F;
        private decimal? _averageWastagePercent_F;
        private decimal? _corrosionAllowancePercent_F;
        private string _status;
        private bool _isNew;
        private string _createdBy;
        private string _modifiedBy;
        private string _createdOn;
        private string _modifiedOn;

        [JsonIgnore]
        public int LocalReadingId
        {
            get { return _localReadingId; }
            set { SetProperty(ref _localReadingId, value); }
        }
        public int ReadingId
        {
            get { return _readingId; }
            set { SetProperty(ref _readingId, value); }
        }
        public int? ReportId
        {
            get { return _reportId; }
            set { SetProperty(ref _reportId, value); }
        }
        [JsonIgnore]
        public int LocalReportId
        {
            get { return _localReportId; }
            set { SetProperty(ref _localReportId, value); }
        }
        public int? PanelId
        {
            get { return _panelId; }
            set { SetProperty(ref _panelId, value); }
        }
        public int? PanelGroupId
        {
            get { return _panelGroupId; }
            set { SetProperty(ref _panelGroupId, value); }
        }
        public string StructureName
        {
            get { return _structureName; }
            set { SetProperty(ref _structureName, value); }
        }
        public decimal? Thickness1
        {
            get { return _thickness1; }
            set { SetProperty(ref _thickness1, value); }
        }
        public decimal? Thickness2
        {
            get { return _thickness2; }
            set { SetProperty(ref _thickness2, value); }
        }
        public decimal? Thickness3
        {
            get { return _thickness3; }
            set { SetProperty(ref _thickness3, value); }
        }
        public decimal? Thickness4
        {
            get { return _thickness4; }
            set { SetProperty(ref _thickness4, value); }
        }
        public decimal? Thickness5
        {
            get { return _thickness5; }
            set { SetProperty(ref _thickness5, value); }
        }
        public decimal? Thickness6
        {
            get { return _thickness6; }
            set { SetProperty(ref _thickness6, value); }
        }
        public decimal? Thickness7
        {
            get { return _thickness7; }
            set { SetProperty(ref _thickness7, value); }
        }
        public decimal? Thickness8
        {
            get { return _thickness8; }
            set { SetProperty(ref _thickness8, value); }
        }
        public decimal? Thickness9
        {
            get { return _thickness9; }
            set { SetProperty(ref _thickness9, value); }
        }
        public decimal? Thickness10
        {
            get { return _thickness10; }
            set { SetProperty(ref _thickness10, value); }
        }
        public decimal? Thickness11
        {
            get { return _thickness11; }
            set { SetProperty(ref _thickness11, value); }
        }
        public decimal? Thickness12
        {
            get { return _thickness12; }
            set { SetProperty(ref _thickness12, value); }
        }
        public decimal? Thickness13
        {
            get { return _thickness13; }
            set { SetProperty(ref _thickness13, value); }
        }
        public decimal? Thickness14
        {
            get { return _thickness14; }
            set { SetProperty(ref _thickness14, value); }
        }
        public decimal? Thickness15
        {
            get { return _thickness15; }
            set { SetProperty(ref _thickness15, value); }
        }
        public decimal? Thickness16
        {
            get { return _thickness16; }
            set { SetProperty(ref _thickness16, value); }
        }
        public decimal? Thickness17
        {
            get { return _thickness17; }
            set { SetProperty(ref _thickness17, value); }
        }
        public decimal? Thickness18
        {
            get { return _thickness18; }
            set { SetProperty(ref _thickness18, value); }
        }
        public decimal? Thickness19
        {
            get { return _thickness19; }
            set { SetProperty(ref _thickness19, value); }
        }
        public decimal? Thickness20
        {
            get { return _thickness20; }
            set { SetProperty(ref _thickness20, value); }
        }
        public decimal? Thickness21
        {
            get { return _thickness21; }
            set { SetProperty(ref _thickness21, value); }
        }
        public decimal? Thickness22
        {
            get { return _thickness22; }
            set { SetProperty(ref _thickness22, value); }
        }
        public decimal? Thickness23
        {
            get { return _thickness23; }
            set { SetProperty(ref _thickness23, value); }
        }
        public decimal? Thickness24
        {
            get { return _thickness24; }
            set { SetProperty(ref _thickness24, value); }
        }
        public decimal? Thickness25
        {
            get { return _thickness25; }
            set { SetProperty(ref _thickness25, value); }
        }
        public decimal? Thickness26
        {
            get { return _thickness26; }
            set { SetProperty(ref _thickness26, value); }
        }
        public decimal? Thickness27
        {
            get { return _thickness27; }
            set { SetProperty(ref _thickness27, value); }
        }
        public decimal? Thickness28
        {
            get { return _thickness28; }
            set { SetProperty(ref _thickness28, value); }
        }
        public decimal? Thickness29
        {
            get { return _thickness29; }
            set { SetProperty(ref _thickness29, value); }
        }
        public decimal? Thickness30
        {
            get { return _thickness30; }
            set { SetProperty(ref _thickness30, value); }
        }
        public decimal? Thickness31
        {
            get { return _thickness31; }
            set { SetProperty(ref _thickness31, value); }
        }
        public decimal? Thickness32
        {
            get { return _thickness32; }
            set { SetProperty(ref _thickness32, value); }
        }
        public decimal? Thickness33
        {
            get { return _thickness33; }
            set { SetProperty(ref _thickness33, value); }
        }
        public decimal? Thickness34
        {
            get { return _thickness34; }
            set { SetProperty(ref _thickness34, value); }
        }
        public decimal? Thickness35
        {
            get { return _thickness35; }
            set { SetProperty(ref _thickness35, value); }
        }
        public decimal? Thickness36
        {
            get { return _thickness36; }
            set { SetProperty(ref _thickness36, value); }
        }
        public decimal? Thickness37
        {
            get { return _thickness37; }
            set { SetProperty(ref _thickness37, value); }
        }
        public decimal? Thickness38
        {
            get { return _thickness38; }
            set { SetProperty(ref _thickness38, value); }
        }
        public decimal? Thickness39
        {
            get { return _thickness39; }
            set { SetProperty(ref _thickness39, value); }
        }
        public decimal? Thickness40
        {
            get { return _thickness40; }
            set { SetProperty(ref _thickness40, value); }
        }
        public decimal? LimitThickness
        {
            get { return _limitThickness; }
            set { SetProperty(ref _limitThickness, value); }
        }
        public decimal? AverageThickness
        {
            get { return _averageThickness; }
            set { SetProperty(ref _averageThickness, value); }
        }
        public decimal? AverageWastagePercent
        {
            get { return _averageWastagePercent; }
            set { SetProperty(ref _averageWastagePercent, value); }
        }
        public decimal? CorrosionAllowancePercent
        {
            get { return _corrosionAllowancePercent; }
            set { SetProperty(ref _corrosionAllowancePercent, value); }
        }
        public decimal? LimitThickness_F
        {
            get { return _limitThickness_F; }
            set { SetProperty(ref _limitThickness_F, value); }
        }
        public decimal? AverageThickness_F
        {
            get { return _averageThickness_F; }
            set { SetProperty(ref _averageThickness_F, value); }
        }
        public decimal? AverageWastagePercent_F
        {
            get { return _averageWastagePercent_F; }
            set { SetProperty(ref _averageWastagePercent_F, value); }
        }
        public decimal? CorrosionAllowancePercent_F
        {
            get { return _corrosionAllowancePercent_F; }
            set { SetProperty(ref _corrosionAllowancePercent_F, value); }
        }
        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }
        [JsonIgnore]
        public bool IsNew
        {
            get { return _isNew; }
            set { SetProperty(ref _isNew, value); }
        }
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }
        public string CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }
        public string ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }
    }
}
