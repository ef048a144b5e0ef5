using System.Collections.Generic;
using DORVERIX.Entities;
using Newtonsoft.Json;

namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// A report's category and sub category (table UTMReportCategories). QueryString carries the
    /// select that UTMReportCategories.GetResult runs.
    /// </summary>
    public class UTMReportCategoryModel : BaseModel
    {
        public int UTMReportId { get; set; }
        public int CategoryId { get; set; }
        public int SubCategoryId { get; set; }
        [JsonIgnore]
        public string QueryString { get; set; }
    }

    /// <summary>
    /// One property row of a report: its column values in order (UTMReportPropertiesDAL).
    /// </summary>
    public class UTMReportPropertiesModel : BaseModel
    {
        public int UTMReportId { get; set; }
        public List<string> Columns { get; set; } = new List<string>();
    }

    /// <summary>
    /// One extra property of a report as the report row shows it, with its value per pipe.
    /// </summary>
    public class UTMReportPropertiesDataModel : BaseModel
    {
        public string FileName { get; set; }
        public string Name { get; set; }
        public string DischargePipe { get; set; }
        public string SuctionPipe { get; set; }
        public string ReliefPipe { get; set; }
    }

    /// <summary>
    /// A panel stored for a report (UTMPanels).
    /// </summary>
    public class UTMPanelModel : BaseModel
    {
        public int UTMReportId { get; set; }
        public int PanelId { get; set; }
        public string PanelDescription { get; set; }
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// A file stored for a report (UTMQueryRevisionFilesDAL); QueryString carries the filter.
    /// </summary>
    public class UTMQueryRevisionFileModel : BaseModel
    {
        public string Path { get; set; }
        public string FileName { get; set; }
        [JsonIgnore]
        public string QueryString { get; set; }
    }

    /// <summary>
    /// A report's file as the report row lists it, typed by its file name prefix.
    /// </summary>
    public class UTMQueryRevisionFileItemDataModel : BaseModel
    {
        public UTMQueryRevisionFileItemDataModel()
        {
        }

        public UTMQueryRevisionFileItemDataModel(UTMQueryRevisionFileModel file)
        {
            Path = file.Path;
            FileName = file.FileName;
        }

        public string Path { get; set; }
        public string FileName { get; set; }
        public string InspectionFileType { get; set; }
    }
}
