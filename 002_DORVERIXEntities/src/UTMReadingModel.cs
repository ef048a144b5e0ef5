/*
 * Holds one panel's row of up to forty thickness readings and turns them into rounded averages.
 * Grid cells write text into the ThicknessNText properties, which parse it into the numeric
 * ThicknessN readings. CalculateFields and CalculateFlangeFields average those readings, splitting
 * them into web and flange halves when SelectedStructure is a web-plus-flange stiffener. The group
 * methods then average the stored row averages over rows that share a PanelGroupId. Properties
 * marked JsonIgnore are kept out of Newtonsoft serialization, so only the stored readings, results
 * and keys travel as JSON, and every setter notifies bindings only when its value actually
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Thickness readings of a panel in a UTM report (table UTMReadings); dates are kept as text.
    /// </summary>
    public class UTMReadingModel : BaseModel
    {
        /// <summary>
        /// Local key of the reading row; its property carries JsonIgnore, so it never leaves the
        /// device, while _readingId is the key sent to the server.
        /// </summary>
        private int _localReadingId;
        private int _readingId;
        /// <summary>
        /// The server report id is nullable, but the local report id is a plain int, so a row can
        /// point at a local report that has no server id yet.
        /// </summary>
        private int? _reportId;
        private int _localReportId;
        private int? _panelId;
        /// <summary>
        /// Null or any value not above 0 means the row has no group; GroupAverage then averages
        /// this row on its own.
        /// </summary>
        private int? _panelGroupId;
        /// <summary>
        /// Stored text only; the web and flange split is decided by SelectedStructure, not by this
        /// name.
        /// </summary>
        private string _structureName;
        /// <summary>
        /// Readings are nullable so an empty cell stays distinct from a typed 0, though Average
        /// skips both alike. Thickness1 to Thickness20 are the web half and Thickness21 to
        /// Thickness40 the flange half when HasFlange holds.
        /// </summary>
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
        /// <summary>
        /// Of these four web results, only _averageThickness is written by code in this class; the
        /// limit, wastage and corrosion values are stored as they are set.
        /// </summary>
        private decimal? _limitThickness;
        private decimal? _averageThickness;
        private decimal? _averageWastagePercent;
        private decimal? _corrosionAllowancePercent;
        /// <summary>
        /// Flange counterparts of the four results above; only _averageThickness_F is written here,
        /// and only for web-plus-flange stiffeners.
        /// </summary>
        private decimal? _limitThickness_F;
        private decimal? _averageThickness_F;
        private decimal? _averageWastagePercent_F;
        private decimal? _corrosionAllowancePercent_F;
        private string _status;
        private bool _isNew;
        private string _createdBy;
        private string _modifiedBy;
        /// <summary>
        /// Created and modified times are kept as text; nothing here parses or formats them.
        /// </summary>
        private string _createdOn;
        private string _modifiedOn;

        /// <summary>
        /// Kept out of JSON, so the server never sees or overwrites the local key.
        /// </summary>
        [JsonIgnore]
        public int LocalReadingId
        {
            get { return _localReadingId; }
            set { SetProperty(ref _localReadingId, value); }
        }
        /// <summary>
        /// The server's reading key; it is serialized, unlike LocalReadingId.
        /// </summary>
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
        /// <summary>
        /// Excluded from JSON just like LocalReadingId; the link to the server report goes through
        /// ReportId.
        /// </summary>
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
        /// <summary>
        /// Rows with the same value above 0 form one group for GroupAverageThickness and
        /// GroupAverageThickness_F.
        /// </summary>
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
        /// <summary>
        /// Setting a reading directly does not update Thickness1Text; the link runs only from the
        /// text to the number.
        /// </summary>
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
        /// <summary>
        /// Last of the forty readings; with a flange it is the twentieth flange reading, since
        /// Readings.Skip(20) starts at Thickness21.
        /// </summary>
        public decimal? Thickness40
        {
            get { return _thickness40; }
            set { SetProperty(ref _thickness40, value); }
        }
        /// <summary>
        /// Stored as set; no calculation in this class reads or writes the limit.
        /// </summary>
        public decimal? LimitThickness
        {
            get { return _limitThickness; }
            set { SetProperty(ref _limitThickness, value); }
        }
        /// <summary>
        /// Overwritten on each CalculateFields call, and set to null when no reading above 0
        /// exists.
        /// </summary>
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
        /// <summary>
        /// Written only by CalculateFlangeFields, so for a row without a flange it keeps whatever
        /// value it was given.
        /// </summary>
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
        /// <summary>
        /// Free status text stored as given.
        /// </summary>
        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }
        /// <summary>
        /// Kept out of JSON, so this flag exists only on the device.
        /// </summary>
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
        /// <summary>
        /// Kept as the raw text received or stored; no date conversion happens here.
        /// </summary>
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
        #region Readings grid

        /// <summary>
        /// Backing text of each grid cell. These fields are null until a cell is edited, because
        /// loading a reading into ThicknessN does not fill its text.
        /// </summary>
        private string _thickness1Text;
        private string _thickness2Text;
        private string _thickness3Text;
        private string _thickness4Text;
        private string _thickness5Text;
        private string _thickness6Text;
        private string _thickness7Text;
        private string _thickness8Text;
        private string _thickness9Text;
        private string _thickness10Text;
        private string _thickness11Text;
        private string _thickness12Text;
        private string _thickness13Text;
        private string _thickness14Text;
        private string _thickness15Text;
        private string _thickness16Text;
        private string _thickness17Text;
        private string _thickness18Text;
        private string _thickness19Text;
        private string _thickness20Text;
        private string _thickness21Text;
        private string _thickness22Text;
        private string _thickness23Text;
        private string _thickness24Text;
        private string _thickness25Text;
        private string _thickness26Text;
        private string _thickness27Text;
        private string _thickness28Text;
        private string _thickness29Text;
        private string _thickness30Text;
        private string _thickness31Text;
        private string _thickness32Text;
        private string _thickness33Text;
        private string _thickness34Text;
        private string _thickness35Text;
        private string _thickness36Text;
        private string _thickness37Text;
        private string _thickness38Text;
        private string _thickness39Text;
        private string _thickness40Text;
        /// <summary>
        /// Group results for the web and flange averages; both are excluded from JSON and are set
        /// only by the group methods.
        /// </summary>
        private decimal? _groupAverageThickness;
        private decimal? _groupAverageThickness_F;

        /// <summary>
        /// Typed text of each reading cell. Text that reads as a decimal sets the reading, blank
        /// text clears it, and any other text leaves the reading as it was.
        /// </summary>
        [JsonIgnore]
        public string Thickness1Text
        {
            // Returns the cell text as typed, which may not be a valid number.
            get { return _thickness1Text; }
            // SetProperty runs first and returns true only when the text really changed, so
            // re-setting the same text does not re-parse it. Example: "12.5" sets Thickness1 to
            // 12.5, "" clears it to null, and "12.x" leaves the previous reading in place.
            set { if (SetProperty(ref _thickness1Text, value)) Thickness1 = ReadingFromText(value, Thickness1); }
        }
        [JsonIgnore]
        public string Thickness2Text
        {
            get { return _thickness2Text; }
            // Same text-to-reading rule as Thickness1Text, applied to Thickness2.
            set { if (SetProperty(ref _thickness2Text, value)) Thickness2 = ReadingFromText(value, Thickness2); }
        }
        [JsonIgnore]
        public string Thickness3Text
        {
            get { return _thickness3Text; }
            set { if (SetProperty(ref _thickness3Text, value)) Thickness3 = ReadingFromText(value, Thickness3); }
        }
        [JsonIgnore]
        public string Thickness4Text
        {
            get { return _thickness4Text; }
            set { if (SetProperty(ref _thickness4Text, value)) Thickness4 = ReadingFromText(value, Thickness4); }
        }
        [JsonIgnore]
        public string Thickness5Text
        {
            get { return _thickness5Text; }
            set { if (SetProperty(ref _thickness5Text, value)) Thickness5 = ReadingFromText(value, Thickness5); }
        }
        [JsonIgnore]
        public string Thickness6Text
        {
            get { return _thickness6Text; }
            set { if (SetProperty(ref _thickness6Text, value)) Thickness6 = ReadingFromText(value, Thickness6); }
        }
        [JsonIgnore]
        public string Thickness7Text
        {
            get { return _thickness7Text; }
            set { if (SetProperty(ref _thickness7Text, value)) Thickness7 = ReadingFromText(value, Thickness7); }
        }
        [JsonIgnore]
        public string Thickness8Text
        {
            get { return _thickness8Text; }
            set { if (SetProperty(ref _thickness8Text, value)) Thickness8 = ReadingFromText(value, Thickness8); }
        }
        [JsonIgnore]
        public string Thickness9Text
        {
            get { return _thickness9Text; }
            set { if (SetProperty(ref _thickness9Text, value)) Thickness9 = ReadingFromText(value, Thickness9); }
        }
        [JsonIgnore]
        public string Thickness10Text
        {
            get { return _thickness10Text; }
            // Same rule for Thickness10; each of the forty cells feeds only its own reading.
            set { if (SetProperty(ref _thickness10Text, value)) Thickness10 = ReadingFromText(value, Thickness10); }
        }
        [JsonIgnore]
        public string Thickness11Text
        {
            get { return _thickness11Text; }
            set { if (SetProperty(ref _thickness11Text, value)) Thickness11 = ReadingFromText(value, Thickness11); }
        }
        [JsonIgnore]
        public string Thickness12Text
        {
            get { return _thickness12Text; }
            set { if (SetProperty(ref _thickness12Text, value)) Thickness12 = ReadingFromText(value, Thickness12); }
        }
        [JsonIgnore]
        public string Thickness13Text
        {
            get { return _thickness13Text; }
            set { if (SetProperty(ref _thickness13Text, value)) Thickness13 = ReadingFromText(value, Thickness13); }
        }
        [JsonIgnore]
        public string Thickness14Text
        {
            get { return _thickness14Text; }
            set { if (SetProperty(ref _thickness14Text, value)) Thickness14 = ReadingFromText(value, Thickness14); }
        }
        [JsonIgnore]
        public string Thickness15Text
        {
            get { return _thickness15Text; }
            set { if (SetProperty(ref _thickness15Text, value)) Thickness15 = ReadingFromText(value, Thickness15); }
        }
        [JsonIgnore]
        public string Thickness16Text
        {
            get { return _thickness16Text; }
            set { if (SetProperty(ref _thickness16Text, value)) Thickness16 = ReadingFromText(value, Thickness16); }
        }
        [JsonIgnore]
        public string Thickness17Text
        {
            get { return _thickness17Text; }
            set { if (SetProperty(ref _thickness17Text, value)) Thickness17 = ReadingFromText(value, Thickness17); }
        }
        [JsonIgnore]
        public string Thickness18Text
        {
            get { return _thickness18Text; }
            set { if (SetProperty(ref _thickness18Text, value)) Thickness18 = ReadingFromText(value, Thickness18); }
        }
        [JsonIgnore]
        public string Thickness19Text
        {
            get { return _thickness19Text; }
            set { if (SetProperty(ref _thickness19Text, value)) Thickness19 = ReadingFromText(value, Thickness19); }
        }
        [JsonIgnore]
        public string Thickness20Text
        {
            get { return _thickness20Text; }
            // Thickness20Text is the last web cell when the structure has a flange.
            set { if (SetProperty(ref _thickness20Text, value)) Thickness20 = ReadingFromText(value, Thickness20); }
        }
        [JsonIgnore]
        public string Thickness21Text
        {
            get { return _thickness21Text; }
            // Thickness21Text is the first flange cell when HasFlange is true; otherwise it is
            // simply the twenty-first web reading.
            set { if (SetProperty(ref _thickness21Text, value)) Thickness21 = ReadingFromText(value, Thickness21); }
        }
        [JsonIgnore]
        public string Thickness22Text
        {
            get { return _thickness22Text; }
            set { if (SetProperty(ref _thickness22Text, value)) Thickness22 = ReadingFromText(value, Thickness22); }
        }
        [JsonIgnore]
        public string Thickness23Text
        {
            get { return _thickness23Text; }
            set { if (SetProperty(ref _thickness23Text, value)) Thickness23 = ReadingFromText(value, Thickness23); }
        }
        [JsonIgnore]
        public string Thickness24Text
        {
            get { return _thickness24Text; }
            set { if (SetProperty(ref _thickness24Text, value)) Thickness24 = ReadingFromText(value, Thickness24); }
        }
        [JsonIgnore]
        public string Thickness25Text
        {
            get { return _thickness25Text; }
            set { if (SetProperty(ref _thickness25Text, value)) Thickness25 = ReadingFromText(value, Thickness25); }
        }
        [JsonIgnore]
        public string Thickness26Text
        {
            get { return _thickness26Text; }
            set { if (SetProperty(ref _thickness26Text, value)) Thickness26 = ReadingFromText(value, Thickness26); }
        }
        [JsonIgnore]
        public string Thickness27Text
        {
            get { return _thickness27Text; }
            set { if (SetProperty(ref _thickness27Text, value)) Thickness27 = ReadingFromText(value, Thickness27); }
        }
        [JsonIgnore]
        public string Thickness28Text
        {
            get { return _thickness28Text; }
            set { if (SetProperty(ref _thickness28Text, value)) Thickness28 = ReadingFromText(value, Thickness28); }
        }
        [JsonIgnore]
        public string Thickness29Text
        {
            get { return _thickness29Text; }
            set { if (SetProperty(ref _thickness29Text, value)) Thickness29 = ReadingFromText(value, Thickness29); }
        }
        [JsonIgnore]
        public string Thickness30Text
        {
            get { return _thickness30Text; }
            set { if (SetProperty(ref _thickness30Text, value)) Thickness30 = ReadingFromText(value, Thickness30); }
        }
        [JsonIgnore]
        public string Thickness31Text
        {
            get { return _thickness31Text; }
            set { if (SetProperty(ref _thickness31Text, value)) Thickness31 = ReadingFromText(value, Thickness31); }
        }
        [JsonIgnore]
        public string Thickness32Text
        {
            get { return _thickness32Text; }
            set { if (SetProperty(ref _thickness32Text, value)) Thickness32 = ReadingFromText(value, Thickness32); }
        }
        [JsonIgnore]
        public string Thickness33Text
        {
            get { return _thickness33Text; }
            set { if (SetProperty(ref _thickness33Text, value)) Thickness33 = ReadingFromText(value, Thickness33); }
        }
        [JsonIgnore]
        public string Thickness34Text
        {
            get { return _thickness34Text; }
            set { if (SetProperty(ref _thickness34Text, value)) Thickness34 = ReadingFromText(value, Thickness34); }
        }
        [JsonIgnore]
        public string Thickness35Text
        {
            get { return _thickness35Text; }
            set { if (SetProperty(ref _thickness35Text, value)) Thickness35 = ReadingFromText(value, Thickness35); }
        }
        [JsonIgnore]
        public string Thickness36Text
        {
            get { return _thickness36Text; }
            set { if (SetProperty(ref _thickness36Text, value)) Thickness36 = ReadingFromText(value, Thickness36); }
        }
        [JsonIgnore]
        public string Thickness37Text
        {
            get { return _thickness37Text; }
            set { if (SetProperty(ref _thickness37Text, value)) Thickness37 = ReadingFromText(value, Thickness37); }
        }
        [JsonIgnore]
        public string Thickness38Text
        {
            get { return _thickness38Text; }
            set { if (SetProperty(ref _thickness38Text, value)) Thickness38 = ReadingFromText(value, Thickness38); }
        }
        [JsonIgnore]
        public string Thickness39Text
        {
            get { return _thickness39Text; }
            set { if (SetProperty(ref _thickness39Text, value)) Thickness39 = ReadingFromText(value, Thickness39); }
        }
        [JsonIgnore]
        public string Thickness40Text
        {
            get { return _thickness40Text; }
            // Last cell of the grid; like every text setter, it never changes any reading except
            // its own.
            set { if (SetProperty(ref _thickness40Text, value)) Thickness40 = ReadingFromText(value, Thickness40); }
        }

        /// <summary>
        /// The average of the row's group (same PanelGroupId), or of the row alone without a group.
        /// </summary>
        [JsonIgnore]
        public decimal? GroupAverageThickness
        {
            // Set only by CalculateGroupAverages; it stays unchanged until that method runs again.
            get { return _groupAverageThickness; }
            set { SetProperty(ref _groupAverageThickness, value); }
        }
        [JsonIgnore]
        public decimal? GroupAverageThickness_F
        {
            // Set only by CalculateFlangeGroupAverages, from the rows' AverageThickness_F values.
            get { return _groupAverageThickness_F; }
            set { SetProperty(ref _groupAverageThickness_F, value); }
        }

        /// <summary>
        /// Every reading row of the report, for the group averages.
        /// </summary>
        [JsonIgnore]
        public List<UTMReadingModel> AllReadings { get; set; }
        /// <summary>
        /// Plain auto-property excluded from JSON; assigning it raises no change notification.
        /// </summary>
        [JsonIgnore]
        public ClassRuleModel SelectedClassRule { get; set; }
        /// <summary>
        /// Plain auto-property excluded from JSON; replacing the collection raises no change
        /// notification.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<PanelModel> PanelsList { get; set; }
        /// <summary>
        /// Its ComponentType and StiffenerType decide HasFlange. Assigning a new structure does not
        /// recalculate anything, so the Calculate methods must run again for the averages to follow
        /// it.
        /// </summary>
        [JsonIgnore]
        public StructureModel SelectedStructure { get; set; }

        /// <summary>
        /// True when a reading cell holds text that is not a decimal number.
        /// </summary>
        [JsonIgnore]
        public bool HasInvalidReading
        {
            // Computed afresh on each read and never raised through PropertyChanged, so a binding
            // sees a new value only when it reads again. Null or blank cells count as valid; "abc"
            // counts as invalid. Because an invalid cell keeps the previous reading, this is the
            // only sign that the shown text and the stored number differ.
            get { return new[] { Thickness1Text, Thickness2Text, Thickness3Text, Thickness4Text, Thickness5Text, Thickness6Text, Thickness7Text, Thickness8Text, Thickness9Text, Thickness10Text, Thickness11Text, Thickness12Text, Thickness13Text, Thickness14Text, Thickness15Text, Thickness16Text, Thickness17Text, Thickness18Text, Thickness19Text, Thickness20Text, Thickness21Text, Thickness22Text, Thickness23Text, Thickness24Text, Thickness25Text, Thickness26Text, Thickness27Text, Thickness28Text, Thickness29Text, Thickness30Text, Thickness31Text, Thickness32Text, Thickness33Text, Thickness34Text, Thickness35Text, Thickness36Text, Thickness37Text, Thickness38Text, Thickness39Text, Thickness40Text }.Any(t => !string.IsNullOrWhiteSpace(t) && !decimal.TryParse(t, out _)); }
        }

        /// <summary>
        /// Turns cell text into a reading, given the reading that is currently stored.
        /// </summary>
        private static decimal? ReadingFromText(string text, decimal? current)
        {
            // Null, empty or whitespace-only text clears the reading rather than keeping the old
            // one.
            if (string.IsNullOrWhiteSpace(text))
                return null;
            // decimal.TryParse uses the current culture's number format, so the decimal separator
            // follows the device's culture. On a failed parse the current reading is returned, so
            // an invalid entry does not erase a value.
            return decimal.TryParse(text, out decimal value) ? value : current;
        }

        /// <summary>
        /// Web + Flange stiffeners take Thickness1-20 as web and Thickness21-40 as flange readings;
        /// every other structure uses all forty as web readings.
        /// </summary>
        private bool HasFlange
        {
            // A null SelectedStructure gives false, because the null-conditional access compares
            // null with each string. Both comparisons are exact and case-sensitive, so
            // "stiffeners" would not match.
            get { return SelectedStructure?.ComponentType == "Stiffeners" && SelectedStructure?.StiffenerType == "Web + Flange"; }
        }

        private decimal?[] Readings
        {
            // A new array is built on each read, with index 0 holding Thickness1 and index 39
            // holding Thickness40; Take(20) and Skip(20) depend on that order.
            get { return new decimal?[] { Thickness1, Thickness2, Thickness3, Thickness4, Thickness5, Thickness6, Thickness7, Thickness8, Thickness9, Thickness10, Thickness11, Thickness12, Thickness13, Thickness14, Thickness15, Thickness16, Thickness17, Thickness18, Thickness19, Thickness20, Thickness21, Thickness22, Thickness23, Thickness24, Thickness25, Thickness26, Thickness27, Thickness28, Thickness29, Thickness30, Thickness31, Thickness32, Thickness33, Thickness34, Thickness35, Thickness36, Thickness37, Thickness38, Thickness39, Thickness40 }; }
        }

        /// <summary>
        /// Average of the readings above 0; a reading left blank is not counted.
        /// </summary>
        private static decimal? Average(IEnumerable<decimal?> readings)
        {
            // Null readings and readings of 0 or below are both dropped, so neither one lowers the
            // average.
            var taken = readings.Where(r => r.HasValue && r.Value > 0).Select(r => r.Value).ToList();
            // Math.Round on a decimal rounds halves to even by default. Example: readings 10.0,
            // 10.25, null and 0 keep only 10.0 and 10.25, whose average of 10.125 rounds to 10.12.
            // With no reading above 0 the result is null, not 0.
            return taken.Any() ? Math.Round(taken.Average(), 2) : null;
        }

        public void CalculateFields()
        {
            // With a flange only Thickness1 to Thickness20 count toward the web average. Example:
            // Thickness1 8, Thickness2 9 and Thickness21 12 give 8.5 here; without a flange all
            // three count and give 9.67.
            AverageThickness = Average(HasFlange ? Readings.Take(20) : Readings);
        }

        public void CalculateFlangeFields()
        {
            // Rows without a flange return early, so AverageThickness_F is neither recalculated
            // nor cleared.
            if (!HasFlange)
                return;
            // Readings.Skip(20) takes Thickness21 to Thickness40; in the example above
            // AverageThickness_F becomes 12.
            AverageThickness_F = Average(Readings.Skip(20));
        }

        public void CalculateGroupAverages(List<UTMReadingModel> all)
        {
            // Only this row's own average is refreshed first. The other rows' AverageThickness
            // values are read as they are stored, so each row needs its own CalculateFields run
            // for the group result to be current.
            CalculateFields();
            // The group result is an average of row averages, so a row with two readings weighs as
            // much as a row with forty.
            GroupAverageThickness = GroupAverage(all, r => r.AverageThickness);
        }

        public void CalculateFlangeGroupAverages(List<UTMReadingModel> all)
        {
            // For a row without a flange this leaves AverageThickness_F as it was, yet the group
            // average below is still taken from the stored values.
            CalculateFlangeFields();
            // Reads each group row's stored AverageThickness_F, which is null for rows that never
            // received a flange average.
            GroupAverageThickness_F = GroupAverage(all, r => r.AverageThickness_F);
        }

        private decimal? GroupAverage(List<UTMReadingModel> all, Func<UTMReadingModel, decimal?> value)
        {
            // The group is drawn from all, so this row counts only if all contains it. When
            // PanelGroupId is above 0, a null all makes Where throw ArgumentNullException; a row
            // without a group never reads all.
            var group = PanelGroupId > 0 ? all.Where(r => r.PanelGroupId == PanelGroupId) : new[] { this };
            // Rows whose average is null are skipped, so they neither count as 0 nor reduce the
            // divisor.
            var values = group.Select(value).Where(v => v.HasValue).Select(v => v.Value).ToList();
            // Example: group rows with averages 10.12, 9.80 and null give (10.12 + 9.80) / 2 =
            // 9.96. When no row in the group has a value, the result is null.
            return values.Any() ? Math.Round(values.Average(), 2) : null;
        }

        #endregion
    }
}
