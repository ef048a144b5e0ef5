/*
 * Turns rows of a local inspection table into an object graph shaped like the inspection list
 * response. MapDataTableToRoot builds one Pipe_Visual_Inspections per row; when a pictures table
 * is passed, it also attaches the picture rows that belong to that inspection. Columns are read in
 * three ways: direct indexing, which throws if the column is absent; CellText and CellDate, which
 * tolerate a missing column; and ReadDate, which tries several column names in order.
 * Pipe_Visual_Inspections carries the stored fields plus display-only names and filter lists
 * marked JsonIgnore, and its ListPicturePath chooses which attached picture to show.
 */
using Newtonsoft.Json;
using VelteVel.APIResponses;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace VelteVel.APIResponses
{
    /// <summary>
    /// Static container for the mapper and its helpers, and also the scope for the nested
    /// Pipe_Visual_Inspections and Root types.
    /// </summary>
    public static class PipeVisual_Inspection_Response
    {
        // Reads the first non-null value among the given columns that parses as a date.
        private static DateTime? ReadDate(System.Data.DataRow row, params string[] columns)
        {
            // Column names are tried left to right. A name absent from the table, a DBNull cell,
            // or text that does not parse all move on to the next name rather than throwing. For
            // example, with ("Inspect_Date", "InspectDate") and only the second column present,
            // the first is skipped and the second is parsed.
            foreach (var column in columns)
            {
                if (!row.Table.Columns.Contains(column) || row[column] == System.DBNull.Value) continue;
                // Parsing goes through the cell's string form, so the result depends on the
                // current culture's date format.
                if (DateTime.TryParse(row[column].ToString(), out var parsed)) return parsed;
            }
            // Null when no listed column gives a parseable date, including when no names are
            // passed.
            return null;
        }

        /// <summary>
        /// inspectionTable must not be null, since its Rows are read at once. Each of its rows must
        /// contain every column read by direct indexing, or the DataRow indexer throws.
        /// picturesTable may be null, in which case no pictures are attached.
        /// </summary>
        public static Root MapDataTableToRoot(
      System.Data.DataTable inspectionTable,
      System.Data.DataTable measurementTable = null,
      System.Data.DataTable picturesTable = null)
        {
            // TotalRecords is the raw row count of inspectionTable, and Success is set to true
            // unconditionally. The root-level UTGItemPictures is created empty and stays empty
            // here, because pictures are added to each item instead.
            var root = new Root
            {
                UTG_Item_InspectionsList = new ObservableCollection<Pipe_Visual_Inspections>(),
                UTGItemPictures = new ObservableCollection<UTG_InspectionItems_Pictures>(),
                IsAdminUser = false,
                TotalRecords = inspectionTable.Rows.Count,
                Id = 0,
                Success = true,
                Errors = new List<object>()
            };

            // Output order follows the table's row order, one item per row.
            foreach (System.Data.DataRow inspectionRow in inspectionTable.Rows)
            {
                // Directly indexed cells map DBNull to 0 for int fields and to an empty string for
                // text. StandardId and ManufacturerId map DBNull to null instead. Insp_Date
                // accepts either "Inspect_Date" or "InspectDate" via ReadDate. The next, start and
                // end dates treat DBNull or whitespace as null, but Convert.ToDateTime throws on
                // other unparseable text. Fields read through CellText or CellDate may have their
                // column missing from the table. Both collections start empty so later code can
                // add to them without null checks.
                var item = new Pipe_Visual_Inspections
                {
                    UTGInspectionId = inspectionRow["UTGInspectionId"] != System.DBNull.Value ? Convert.ToInt32(inspectionRow["UTGInspectionId"]) : 0,
                    SerialNumber = inspectionRow["SerialNumber"] != System.DBNull.Value ? inspectionRow["SerialNumber"].ToString() : string.Empty,
                    JobNo = inspectionRow["JobNo"] != System.DBNull.Value ? Convert.ToInt32(inspectionRow["JobNo"]) : 0,
                    InspectorId = inspectionRow["InspectorId"] != System.DBNull.Value ? Convert.ToInt32(inspectionRow["InspectorId"]) : 0,
                    ItemtypeId = inspectionRow["ItemtypeId"] != System.DBNull.Value ? Convert.ToInt32(inspectionRow["ItemtypeId"]) : 0,
                    StandardId = inspectionRow["StandardId"] != System.DBNull.Value ? Convert.ToInt32(inspectionRow["StandardId"]) : null,
                    LocationId = inspectionRow["LocationId"] != System.DBNull.Value ? Convert.ToInt32(inspectionRow["LocationId"]) : 0,
                    SubcategoryId = inspectionRow["SubcategoryId"] != System.DBNull.Value ? Convert.ToInt32(inspectionRow["SubcategoryId"]) : 0,
                    ManufacturerId = inspectionRow["ManufacturerId"] != System.DBNull.Value ? Convert.ToInt32(inspectionRow["ManufacturerId"]) : null,
                    OperationalDataId = inspectionRow["OperationalDataId"] != System.DBNull.Value ? Convert.ToInt32(inspectionRow["OperationalDataId"]) : 0,
                    Revision = inspectionRow["Revision"] != System.DBNull.Value ? inspectionRow["Revision"].ToString() : string.Empty,
                    ExecutedService = inspectionRow["ExecutedService"] != System.DBNull.Value ? inspectionRow["ExecutedService"].ToString() : string.Empty,
                    Insp_Date = ReadDate(inspectionRow, "Inspect_Date", "InspectDate"),
                    Next_Insp_Date = inspectionRow["Next_Insp_Date"] != System.DBNull.Value && !string.IsNullOrWhiteSpace(inspectionRow["Next_Insp_Date"].ToString()) ? Convert.ToDateTime(inspectionRow["Next_Insp_Date"]) : null,
                    Insp_Start_Date = inspectionRow["Inspect_Start_Date"] != System.DBNull.Value && !string.IsNullOrWhiteSpace(inspectionRow["Inspect_Start_Date"].ToString()) ? Convert.ToDateTime(inspectionRow["Inspect_Start_Date"]) : null,
                    Insp_End_Date = inspectionRow["Inspect_End_Date"] != System.DBNull.Value && !string.IsNullOrWhiteSpace(inspectionRow["Inspect_End_Date"].ToString()) ? Convert.ToDateTime(inspectionRow["Inspect_End_Date"]) : null,
                    InspectLineSys = inspectionRow["InspectLineSys"] != System.DBNull.Value ? inspectionRow["InspectLineSys"].ToString() : string.Empty,
                    Wo = inspectionRow["Wo"] != System.DBNull.Value ? inspectionRow["Wo"].ToString() : string.Empty,
                    TypeAndTag = inspectionRow["TypeAndTag"] != System.DBNull.Value ? inspectionRow["TypeAndTag"].ToString() : string.Empty,
                    Transducer = CellText(inspectionRow, "Transducer"),
                    CalibrationDate = CellDate(inspectionRow, "CalibrationDate"),
                    CalibrationBlock = CellText(inspectionRow, "CalibrationBlock"),
                    CalibrationValidity = CellText(inspectionRow, "CalibrationValidity"),
                    RevisionDate = CellDate(inspectionRow, "RevisionDate"),
                    RevisionReason = CellText(inspectionRow, "RevisionReason"),
                    RevisionReviewNo = CellText(inspectionRow, "RevisionReviewNo"),
                    Comments = CellText(inspectionRow, "Comments"),
                    ManufactureYear = CellText(inspectionRow, "ManufactureYear"),
                    MaterialSpecification = CellText(inspectionRow, "MaterialSpecification"),
                    DesignTemperature = CellText(inspectionRow, "DesignTemperature"),
                    DesignPressure = CellText(inspectionRow, "DesignPressure"),
                    ThicknessRange = CellText(inspectionRow, "ThicknessRange"),
                    HighestCorrosionRate = CellText(inspectionRow, "HighestCorrosionRate"),
                    LowestRemainingLife = CellText(inspectionRow, "LowestRemainingLife"),
                    Technique = CellText(inspectionRow, "Technique"),
                    InstrumentManufacturer = CellText(inspectionRow, "InstrumentManufacturer"),
                    InstrumentModel = CellText(inspectionRow, "InstrumentModel"),
                    InstrumentSerialNumber = CellText(inspectionRow, "InstrumentSerialNumber"),
                    TransducerSerialNumber = CellText(inspectionRow, "TransducerSerialNumber"),
                    TransducerModelFrequency = CellText(inspectionRow, "TransducerModelFrequency"),
                    TransducerManufacturer = CellText(inspectionRow, "TransducerManufacturer"),
                    CalibrationBlockIdentification = CellText(inspectionRow, "CalibrationBlockIdentification"),
                    CalibrationCertificate = CellText(inspectionRow, "CalibrationCertificate"),
                    MeasuredPartTemperature = CellText(inspectionRow, "MeasuredPartTemperature"),
                    MeasuredSurfaceCondition = CellText(inspectionRow, "MeasuredSurfaceCondition"),
                    Couplant = CellText(inspectionRow, "Couplant"),
                    Feature = CellText(inspectionRow, "Feature"),
                    Piping = CellText(inspectionRow, "Piping"),
                    RemainingLife = CellText(inspectionRow, "RemainingLife"),
                    CorrosionRate = CellText(inspectionRow, "CorrosionRate"),
                    External = CellText(inspectionRow, "External"),
                    Internal = CellText(inspectionRow, "Internal"),
                    Equipment = CellText(inspectionRow, "Equipment"),
                    DeadlineForUTM = CellDate(inspectionRow, "DeadlineForUTM"),
                    MAWP = CellText(inspectionRow, "MAWP"),
                    HydrotestPressure = CellText(inspectionRow, "HydrotestPressure"),
                    Fluid = CellText(inspectionRow, "Fluid"),
                    PreviousReferenceReport = CellText(inspectionRow, "PreviousReferenceReport"),
                    Scope = inspectionRow["Scope"] != System.DBNull.Value ? inspectionRow["Scope"].ToString() : string.Empty,
                    TestExamExecuted = inspectionRow["TestExamExecuted"] != System.DBNull.Value ? inspectionRow["TestExamExecuted"].ToString() : string.Empty,
                    Results = inspectionRow["Results"] != System.DBNull.Value ? inspectionRow["Results"].ToString() : string.Empty,
                    CreatedBy = inspectionRow["CreatedBy"] != System.DBNull.Value ? inspectionRow["CreatedBy"].ToString() : string.Empty,
                    ModifiedBy = inspectionRow["ModifiedBy"] != System.DBNull.Value ? inspectionRow["ModifiedBy"].ToString() : string.Empty,
                    SyncId = inspectionRow["SyncId"] != System.DBNull.Value ? inspectionRow["SyncId"].ToString() : string.Empty,
                    UTGMeasurements = new ObservableCollection<UTG_Item_InspectionsResponse.UTGMeasurement>(),
                    UTGItemPictures = new ObservableCollection<UTG_InspectionItems_Pictures>()
                };

                // Without a pictures table, every item keeps its empty picture collection.
                if (picturesTable != null)
                {
                    // Pictures are matched by the inspection id when there is one,
                    // otherwise by the sync id of rows without a picture id.
                    System.Data.DataRow[] selectedRows;

                    // Matching example: UTGInspectionId 12 selects rows "UTGInspectionId = 12 AND
                    // PictureId > 0". An id of 0 with SyncId "7" selects "UTGItemMasterId = 7 AND
                    // PictureId = 0". An id of 0 with a SyncId that is not an integer selects
                    // nothing.
                    if (item.UTGInspectionId > 0)
                    {
                        // The filter uses DataTable.Select expression syntax, so picturesTable
                        // needs UTGInspectionId and PictureId columns or Select throws. The id is
                        // an int, so interpolating it cannot break the expression.
                        selectedRows = picturesTable.Select($"UTGInspectionId = {item.UTGInspectionId} AND PictureId > 0");
                    }
                    else if (int.TryParse(item.SyncId, out var masterId))
                    {
                        // This branch is reached only when the inspection id is 0 or negative; it
                        // needs a UTGItemMasterId column in the pictures table.
                        selectedRows = picturesTable.Select($"UTGItemMasterId = {masterId} AND PictureId = 0");
                    }
                    else
                    {
                        // An empty array lets the loop below run uniformly with zero iterations.
                        selectedRows = new System.Data.DataRow[0];
                    }

                    foreach (var pictureRow in selectedRows)
                    {
                        // IsSketch is the only picture column checked for existence; all others
                        // must be present. IsSketch is true only for a non-DBNull value that
                        // converts to a nonzero int. Missing dates become DateTime.MinValue, text
                        // becomes null, and ItemImageBinary is a direct cast, so that column must
                        // hold byte[].
                        var picture = new UTG_InspectionItems_Pictures
                        {
                            SyncId = pictureRow["SyncId"] != System.DBNull.Value ? pictureRow["SyncId"].ToString() : null,
                            PicturePath = pictureRow["PicturePath"] != System.DBNull.Value ? pictureRow["PicturePath"].ToString() : null,
                            Picture = pictureRow["Picture"] != System.DBNull.Value ? pictureRow["Picture"].ToString() : null,
                            UTGInspectionId = pictureRow["UTGInspectionId"] != System.DBNull.Value ? Convert.ToInt32(pictureRow["UTGInspectionId"]) : 0,
                            UTGItemMasterId = pictureRow["UTGItemMasterId"] != System.DBNull.Value ? Convert.ToInt32(pictureRow["UTGItemMasterId"]) : 0,
                            CreatedOn = pictureRow["CreatedOn"] != System.DBNull.Value ? Convert.ToDateTime(pictureRow["CreatedOn"]) : DateTime.MinValue,
                            ModifiedOn = pictureRow["ModifiedOn"] != System.DBNull.Value ? Convert.ToDateTime(pictureRow["ModifiedOn"]) : DateTime.MinValue,
                            CreatedById = pictureRow["CreatedById"] != System.DBNull.Value ? pictureRow["CreatedById"].ToString() : null,
                            ModifiedById = pictureRow["ModifiedById"] != System.DBNull.Value ? pictureRow["ModifiedById"].ToString() : null,
                            ThumbnailPath = pictureRow["ThumbnailPath"] != System.DBNull.Value ? pictureRow["ThumbnailPath"].ToString() : null,
                            ItemImageBinary = pictureRow["ItemImageBinary"] != System.DBNull.Value ? (byte[])pictureRow["ItemImageBinary"] : null,
                            ImageBase64 = pictureRow["ImageBase64"] != System.DBNull.Value ? pictureRow["ImageBase64"].ToString() : null,
                            PictureId = pictureRow["PictureId"] != System.DBNull.Value ? Convert.ToInt32(pictureRow["PictureId"]) : 0,
                            Comments = pictureRow["Comments"] != System.DBNull.Value ? pictureRow["Comments"].ToString() : null,
                            IsSketch = pictureRow.Table.Columns.Contains("IsSketch")
                                       && pictureRow["IsSketch"] != System.DBNull.Value
                                       && Convert.ToInt32(pictureRow["IsSketch"]) != 0,
                        };

                        // Pictures go on the item, so each inspection owns only the rows selected
                        // for it.
                        item.UTGItemPictures.Add(picture);
                    }
                }

                // The item is added only after its pictures are attached, so the list never holds
                // a partly filled item.
                root.UTG_Item_InspectionsList.Add(item);
            }

            // The root is returned even when inspectionTable has no rows, giving an empty list
            // with TotalRecords 0.
            return root;
        }

        // A missing column or a DBNull cell yields an empty value.
        private static string CellText(System.Data.DataRow row, string column)
        {
            // For example, a table without a "Couplant" column yields an empty string for Couplant
            // rather than throwing.
            return row.Table.Columns.Contains(column) && row[column] != System.DBNull.Value
                ? row[column].ToString()
                : string.Empty;
        }

        /// <summary>
        /// Returns null when the column is missing or the cell is DBNull or whitespace.
        /// </summary>
        private static DateTime? CellDate(System.Data.DataRow row, string column)
        {
            // Unlike ReadDate, non-empty text that does not parse makes Convert.ToDateTime throw a
            // FormatException.
            return row.Table.Columns.Contains(column) && row[column] != System.DBNull.Value && !string.IsNullOrWhiteSpace(row[column].ToString())
                ? Convert.ToDateTime(row[column])
                : null;
        }

        /// <summary>
        /// One inspection row, with its measurements and pictures. Within this class, only the
        /// three display-name setters raise PropertyChanged, so changes to other properties are not
        /// announced to bindings.
        /// </summary>
        public class Pipe_Visual_Inspections : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises PropertyChanged for the named property when any handler is attached.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            public int UTGInspectionId { get; set; }
            public string SerialNumber { get; set; }
            public int JobNo { get; set; }
            public int InspectorId { get; set; }
            public int ItemtypeId { get; set; }
            public int? StandardId { get; set; }
            public int? LocationId { get; set; }
            public int SubcategoryId { get; set; }
            public int? ManufacturerId { get; set; }
            public int OperationalDataId { get; set; }
            public string Revision { get; set; }
            public string ExecutedService { get; set; }
            public string InspectLineSys { get; set; }
            public string Wo { get; set; }
            public string Scope { get; set; }
            public string TestExamExecuted { get; set; }
            public string Results { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }

            /// <summary>
            /// JsonProperty maps the JSON names InspectDate, NextInspectDate and so on onto these
            /// underscored properties. The DataTable mapper reads its own column names instead,
            /// such as Inspect_Date or InspectDate.
            /// </summary>
            [JsonProperty("InspectDate")]
            public DateTime? Insp_Date { get; set; }

            [JsonProperty("NextInspectDate")]
            public DateTime? Next_Insp_Date { get; set; }

            [JsonProperty("InspectStartDate")]
            public DateTime? Insp_Start_Date { get; set; }

            [JsonProperty("InspectEndDate")]
            public DateTime? Insp_End_Date { get; set; }

            public string SyncId { get; set; }
            public string TypeAndTag { get; set; }
            public string Transducer { get; set; }
            public DateTime? CalibrationDate { get; set; }
            public string CalibrationBlock { get; set; }
            public string CalibrationValidity { get; set; }
            public DateTime? RevisionDate { get; set; }
            public string RevisionReason { get; set; }
            public string RevisionReviewNo { get; set; }
            public string Comments { get; set; }
            public string ManufactureYear { get; set; }
            public string MaterialSpecification { get; set; }
            public string DesignTemperature { get; set; }
            public string DesignPressure { get; set; }
            public string ThicknessRange { get; set; }
            public string HighestCorrosionRate { get; set; }
            public string LowestRemainingLife { get; set; }
            public string Technique { get; set; }
            public string InstrumentManufacturer { get; set; }
            public string InstrumentModel { get; set; }
            public string InstrumentSerialNumber { get; set; }
            public string TransducerSerialNumber { get; set; }
            public string TransducerModelFrequency { get; set; }
            public string TransducerManufacturer { get; set; }
            public string CalibrationBlockIdentification { get; set; }
            public string CalibrationCertificate { get; set; }
            public string MeasuredPartTemperature { get; set; }
            public string MeasuredSurfaceCondition { get; set; }
            public string Couplant { get; set; }
            public string Feature { get; set; }
            public string Piping { get; set; }
            public string RemainingLife { get; set; }
            public string CorrosionRate { get; set; }
            public string External { get; set; }
            public string Internal { get; set; }
            public string Equipment { get; set; }
            public DateTime? DeadlineForUTM { get; set; }
            public string MAWP { get; set; }
            public string HydrotestPressure { get; set; }
            public string Fluid { get; set; }
            public string PreviousReferenceReport { get; set; }


            /// <summary>
            /// Measurement entries reuse the UTGMeasurement type from UTG_Item_InspectionsResponse.
            /// MapDataTableToRoot always leaves this collection empty.
            /// </summary>
            public ObservableCollection<UTG_Item_InspectionsResponse.UTGMeasurement> UTGMeasurements { get; set; }
            public ObservableCollection<UTG_InspectionItems_Pictures> UTGItemPictures { get; set; }


            // Display-only name of the item type; not serialized.
            [JsonIgnore]
            public string ItemTypeName
            {
                get => _itemTypeName;
                set { _itemTypeName = value; OnPropertyChanged(nameof(ItemTypeName)); }
            }

            // Display-only name of the manufacturer; not serialized.
            [JsonIgnore]
            public string ManufacturerName
            {
                get => _manufacturerName;
                set { _manufacturerName = value; OnPropertyChanged(nameof(ManufacturerName)); }
            }

            // Display-only name of the standard; not serialized.
            [JsonIgnore]
            public string StandardName
            {
                get => _standardName;
                set { _standardName = value; OnPropertyChanged(nameof(StandardName)); }
            }

            /// <summary>
            /// Picks the first non-sketch picture's path, falling back to the first picture. For
            /// example, [sketch A, photo B] gives B's path, [sketch A, sketch C] gives A's path,
            /// and a null or empty collection gives null. It is computed on every read and never
            /// raises PropertyChanged.
            /// </summary>
            [JsonIgnore]
            public string ListPicturePath
            {
                get
                {
                    if (UTGItemPictures == null || UTGItemPictures.Count == 0)
                        return null;

                    var main = UTGItemPictures.FirstOrDefault(p => !p.IsSketch);
                    return (main ?? UTGItemPictures[0]).PicturePath;
                }
            }
            /// <summary>
            /// Each instance starts with its own empty list, so code filling it needs no null
            /// check; JsonIgnore keeps it out of serialized output.
            /// </summary>
            [JsonIgnore]
            public ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures> FilteredManufacturers { get; set; } = new ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures>();
            [JsonIgnore]
            public ObservableCollection<UTG_Standards_Response.UTG_Standards> FilteredStandards { get; set; } = new ObservableCollection<UTG_Standards_Response.UTG_Standards>();
            /// <summary>
            /// Backing fields for the three display-name properties, whose setters raise
            /// PropertyChanged.
            /// </summary>
            private string _itemTypeName;
            private string _manufacturerName;
            private string _standardName;
        }

        /// <summary>
        /// Response envelope for inspections. MapDataTableToRoot fills the list, count and flags,
        /// and leaves ErrorMessage null.
        /// </summary>
        public class Root
        {
            public ObservableCollection<Pipe_Visual_Inspections> UTG_Item_InspectionsList { get; set; }
            public ObservableCollection<UTG_InspectionItems_Pictures> UTGItemPictures { get; set; }
            public bool IsAdminUser { get; set; }
            public int TotalRecords { get; set; }
            public int Id { get; set; }
            public object ErrorMessage { get; set; }
            public bool Success { get; set; }
            public List<object> Errors { get; set; }
        }
    }

}
