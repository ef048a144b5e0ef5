/*
 * Builds a Root of inspection objects from an inspection DataTable. When the two optional tables
 * are given, it attaches matching measurement rows and picture rows to each inspection. Each
 * column is read with a fallback for DBNull (0, null or empty string), and the Text, DateOrNull,
 * IntOrNull and ReadDate helpers also accept a column that is absent. A child row is linked
 * through the inspection's UTGInspectionId when it has one, otherwise through its SyncId parsed as
 * an integer. The nested classes carry Newtonsoft attributes that rename or skip properties in
 * JSON, and a few inspection properties exist only for display.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Newtonsoft.Json;

namespace VelteVel.APIResponses
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;

    /// <summary>
    /// Static holder for the mapper and its helpers, and the container for the nested result types
    /// (for example UTG_Item_InspectionsResponse.Root).
    /// </summary>
    public static class UTG_Item_InspectionsResponse
    {
        /// <summary>
        /// Tries the column names in the order given and skips any that are absent or DBNull. It
        /// returns the first value whose string form DateTime.TryParse accepts in the current
        /// culture. Text that won't parse falls through to the next name instead of throwing. For
        /// example, a row with no Inspect_Date column but a parseable InspectDate gets that value,
        /// and null is returned when no name yields a date.
        /// </summary>
        private static DateTime? ReadDate(DataRow row, params string[] columns)
        {
            foreach (string column in columns)
            {
                if (!row.Table.Columns.Contains(column) || row[column] == DBNull.Value)
                {
                    continue;
                }

                if (DateTime.TryParse(Convert.ToString(row[column]), out DateTime value))
                {
                    return value;
                }
            }

            return null;
        }

        /// <summary>
        /// Every column read directly with row["..."] must exist in its table, or the indexer
        /// throws. Only the helpers and the OperationalDataSyncId and IsSketch reads check first.
        /// When measurementTable or picturesTable is null, that step is skipped and each inspection
        /// keeps an empty collection.
        /// </summary>
        public static Root MapDataTableToRoot(DataTable inspectionTable, DataTable measurementTable = null, DataTable picturesTable = null)
        {
            // TotalRecords is the raw inspection row count. Root.UTGItemPictures is created empty
            // and never filled here, because pictures are attached to each inspection instead.
            var utgItem = new Root
            {
                UTG_Item_InspectionsList = new ObservableCollection<UTG_Item_Inspections>(),
                UTGItemPictures = new ObservableCollection<UTG_InspectionItems_Pictures>(),
                IsAdminUser = false,
                TotalRecords = inspectionTable.Rows.Count,
                Id = 0,
                Success = true,
                Errors = new List<object>()
            };
            // One inspection per row, added in table row order.
            foreach (DataRow row in inspectionTable.Rows)
            {
                // On DBNull, CertId and LocationId fall back to 0 even though their properties are
                // nullable, while StandardId and ManufacturerId fall back to null. Date columns
                // read directly become null on DBNull or whitespace; otherwise Convert.ToDateTime
                // is used, which throws on text it can't parse, unlike ReadDate. Insp_Date accepts
                // either Inspect_Date or InspectDate. The Text fields become null when the column
                // is absent. CreatedOn and ModifiedOn are not read and stay at default(DateTime).
                var inspection = new UTG_Item_Inspections
                {
                    LocalUTGInspectionId = row["LocalUTGInspectionId"] != DBNull.Value ? Convert.ToInt32(row["LocalUTGInspectionId"]) : 0,
                    UTGInspectionId = row["UTGInspectionId"] != DBNull.Value ? Convert.ToInt32(row["UTGInspectionId"]) : 0,
                    SerialNumber = row["SerialNumber"] != DBNull.Value ? row["SerialNumber"].ToString() : null,
                    JobNo = row["JobNo"] != DBNull.Value ? Convert.ToInt32(row["JobNo"]) : 0,
                    InspectorId = row["InspectorId"] != DBNull.Value ? Convert.ToInt32(row["InspectorId"]) : 0,
                    ItemtypeId = row["ItemtypeId"] != DBNull.Value ? Convert.ToInt32(row["ItemtypeId"]) : 0,
                    StandardId = row["StandardId"] != DBNull.Value ? Convert.ToInt32(row["StandardId"]) : null,
                    SubcategoryId = row["SubcategoryId"] != DBNull.Value ? Convert.ToInt32(row["SubcategoryId"]) : 0,
                    CertId = row["CertId"] != DBNull.Value ? Convert.ToInt32(row["CertId"]) : 0,
                    LocationId = row["LocationId"] != DBNull.Value ? Convert.ToInt32(row["LocationId"]) : 0,
                    ManufacturerId = row["ManufacturerId"] != DBNull.Value ? Convert.ToInt32(row["ManufacturerId"]) : null,
                    OperationalDataSyncId = row.Table.Columns.Contains("OperationalDataSyncId") && row["OperationalDataSyncId"] != DBNull.Value ? row["OperationalDataSyncId"].ToString() : null,
                    TypeAndTag = row["TypeAndTag"] != DBNull.Value ? row["TypeAndTag"].ToString() : null,
                    Transducer = row["Transducer"] != DBNull.Value ? row["Transducer"].ToString() : null,
                    CalibrationDate = row["CalibrationDate"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["CalibrationDate"].ToString()) ? Convert.ToDateTime(row["CalibrationDate"]) : null,
                    Insp_Date = ReadDate(row, "Inspect_Date", "InspectDate"),
                    Next_Insp_Date = row["Next_Insp_Date"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["Next_Insp_Date"].ToString()) ? Convert.ToDateTime(row["Next_Insp_Date"]) : null,
                    Insp_Start_Date = row["Inspect_Start_Date"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["Inspect_Start_Date"].ToString()) ? Convert.ToDateTime(row["Inspect_Start_Date"]) : null,
                    Insp_End_Date = row["Inspect_End_Date"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["Inspect_End_Date"].ToString()) ? Convert.ToDateTime(row["Inspect_End_Date"]) : null,
                    RevisionDate = row["RevisionDate"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["RevisionDate"].ToString()) ? Convert.ToDateTime(row["RevisionDate"]) : null,
                    CalibrationBlock = row["CalibrationBlock"] != DBNull.Value ? row["CalibrationBlock"].ToString() : null,
                    CalibrationValidity = row["CalibrationValidity"] != DBNull.Value ? row["CalibrationValidity"].ToString() : null,
                    RevisionReason = row["RevisionReason"] != DBNull.Value ? row["RevisionReason"].ToString() : null,
                    RevisionReviewNo = row["RevisionReviewNo"] != DBNull.Value ? row["RevisionReviewNo"].ToString() : null,
                    Comments = row["Comments"] != DBNull.Value ? row["Comments"].ToString() : null,
                    OperationalDataId = row["OperationalDataId"] != DBNull.Value ? Convert.ToInt32(row["OperationalDataId"]) : 0,
                    Revision = row["Revision"] != DBNull.Value ? row["Revision"].ToString() : null,
                    ExecutedService = row["ExecutedService"] != DBNull.Value ? row["ExecutedService"].ToString() : null,
                    InspectLineSys = row["InspectLineSys"] != DBNull.Value ? row["InspectLineSys"].ToString() : null,
                    Wo = row["Wo"] != DBNull.Value ? row["Wo"].ToString() : null,
                    Scope = row["Scope"] != DBNull.Value ? row["Scope"].ToString() : null,
                    TestExamExecuted = row["TestExamExecuted"] != DBNull.Value ? row["TestExamExecuted"].ToString() : null,
                    Results = row["Results"] != DBNull.Value ? row["Results"].ToString() : null,
                    ManufactureYear = Text(row, "ManufactureYear"),
                    MaterialSpecification = Text(row, "MaterialSpecification"),
                    DesignTemperature = Text(row, "DesignTemperature"),
                    DesignPressure = Text(row, "DesignPressure"),
                    ThicknessRange = Text(row, "ThicknessRange"),
                    HighestCorrosionRate = Text(row, "HighestCorrosionRate"),
                    LowestRemainingLife = Text(row, "LowestRemainingLife"),
                    Technique = Text(row, "Technique"),
                    InstrumentManufacturer = Text(row, "InstrumentManufacturer"),
                    InstrumentModel = Text(row, "InstrumentModel"),
                    InstrumentSerialNumber = Text(row, "InstrumentSerialNumber"),
                    TransducerSerialNumber = Text(row, "TransducerSerialNumber"),
                    TransducerModelFrequency = Text(row, "TransducerModelFrequency"),
                    TransducerManufacturer = Text(row, "TransducerManufacturer"),
                    CalibrationBlockIdentification = Text(row, "CalibrationBlockIdentification"),
                    CalibrationCertificate = Text(row, "CalibrationCertificate"),
                    MeasuredPartTemperature = Text(row, "MeasuredPartTemperature"),
                    MeasuredSurfaceCondition = Text(row, "MeasuredSurfaceCondition"),
                    Couplant = Text(row, "Couplant"),
                    DesignLife = Text(row, "DesignLife"),
                    Feature = Text(row, "Feature"),
                    Piping = Text(row, "Piping"),
                    RemainingLife = Text(row, "RemainingLife"),
                    CorrosionRate = Text(row, "CorrosionRate"),
                    External = Text(row, "External"),
                    Internal = Text(row, "Internal"),
                    Equipment = Text(row, "Equipment"),
                    DeadlineForUTM = DateOrNull(row, "DeadlineForUTM"),
                    CreatedBy = row["CreatedBy"] != DBNull.Value ? row["CreatedBy"].ToString() : null,
                    ModifiedBy = row["ModifiedBy"] != DBNull.Value ? row["ModifiedBy"].ToString() : null,
                    SyncId = row["SyncId"] != DBNull.Value ? row["SyncId"].ToString() : null,
                    UTGMeasurements = new ObservableCollection<UTGMeasurement>(),
                    UTGItemPictures = new ObservableCollection<UTG_InspectionItems_Pictures>()
                };
                // Any non-zero UTGInspectionId, including a negative one, takes the first filter.
                // When the id is 0 and SyncId is null or not an integer, int.TryParse fails and no
                // measurements are attached.
                if (measurementTable != null)
                {
                    // The filter needs a UTGInspectionId column in measurementTable; without one,
                    // Select throws. An inspection without a server id takes the measurements whose
                    // LocalUTGInspectionId holds its SyncId. Measurements are attached in the order
                    // Select returns them.
                    var measurementRows = inspection.UTGInspectionId != 0
                        ? measurementTable.Select($"UTGInspectionId = {inspection.UTGInspectionId}")
                        : int.TryParse(inspection.SyncId, out int localSyncId)
                            ? measurementTable.Select($"LocalUTGInspectionId = {localSyncId}")
                            : new DataRow[0];
                    foreach (var measurementRow in measurementRows)
                    {
                        // Columns read directly fall back to string.Empty on DBNull, but the Text
                        // fields give null when the column is absent or DBNull. SerialNumber is
                        // filled from the PointNPosition column. The measurement's
                        // UTGInspectionId, LocalUTGInspectionId, SyncStatus, CreatedOn and
                        // ModifiedOn are not set, so they keep their defaults.
                        var measurement = new UTGMeasurement
                        {
                            LocalUTGMeasurementId = measurementRow["LocalUTGMeasurementId"] != DBNull.Value ? Convert.ToInt32(measurementRow["LocalUTGMeasurementId"]) : 0,
                            UTGMeasurementId = measurementRow["UTGMeasurementId"] != DBNull.Value ? Convert.ToInt32(measurementRow["UTGMeasurementId"]) : 0,
                            IsDeleted = measurementRow["IsDeleted"] != DBNull.Value ? Convert.ToInt32(measurementRow["IsDeleted"]) : 0,
                            PointNPosition = measurementRow["PointNPosition"] != DBNull.Value ? measurementRow["PointNPosition"].ToString() : string.Empty,
                            SerialNumber = measurementRow["PointNPosition"] != DBNull.Value ? measurementRow["PointNPosition"].ToString() : string.Empty,
                            Drawing = measurementRow["Drawing"] != DBNull.Value ? measurementRow["Drawing"].ToString() : string.Empty,
                            CorrosionLoop = measurementRow["CorrosionLoop"] != DBNull.Value ? measurementRow["CorrosionLoop"].ToString() : string.Empty,
                            Piping = measurementRow["Piping"] != DBNull.Value ? measurementRow["Piping"].ToString() : string.Empty,
                            TNominal = measurementRow["TNominal"] != DBNull.Value ? measurementRow["TNominal"].ToString() : string.Empty,
                            LastThickness = measurementRow["LastThickness"] != DBNull.Value ? measurementRow["LastThickness"].ToString() : string.Empty,
                            CurrentThickness = measurementRow["CurrentThickness"] != DBNull.Value ? measurementRow["CurrentThickness"].ToString() : string.Empty,
                            MinThickness = measurementRow["MinThickness"] != DBNull.Value ? measurementRow["MinThickness"].ToString() : string.Empty,
                            Difference = measurementRow["Difference"] != DBNull.Value ? measurementRow["Difference"].ToString() : string.Empty,
                            CorrosionRate = measurementRow["CorrosionRate"] != DBNull.Value ? measurementRow["CorrosionRate"].ToString() : string.Empty,
                            RemainingLife = measurementRow["RemainingLife"] != DBNull.Value ? measurementRow["RemainingLife"].ToString() : string.Empty,
                            PreviousMeasureDate = Text(measurementRow, "PreviousMeasureDate"),
                            CurrentMeasureDate = Text(measurementRow, "CurrentMeasureDate"),
                            Laudo = Text(measurementRow, "Laudo"),
                            DesignLife = Text(measurementRow, "DesignLife"),
                            SEC = Text(measurementRow, "SEC"),
                            CreatedBy = measurementRow["CreatedBy"] != DBNull.Value ? measurementRow["CreatedBy"].ToString() : string.Empty,
                            ModifiedBy = measurementRow["ModifiedBy"] != DBNull.Value ? measurementRow["ModifiedBy"].ToString() : string.Empty,
                            SyncId = measurementRow["SyncId"] != DBNull.Value ? measurementRow["SyncId"].ToString() : string.Empty
                        };
                        // Each measurement goes into the collection of the inspection that
                        // selected it, not into the Root.
                        inspection.UTGMeasurements.Add(measurement);
                    }
                }
                // Each filter refers to columns that must exist in picturesTable, or Select
                // throws. A server-side inspection takes only rows with PictureId above 0. A local
                // one takes only rows with PictureId 0 whose UTGItemMasterId equals its SyncId.
                if (picturesTable != null)
                {
                    DataRow[] pictureRows;
                    // The test is > 0 here but != 0 for measurements, so an inspection with a
                    // negative id selects measurements by that id but pictures through its SyncId.
                    if (inspection.UTGInspectionId > 0)
                    {
                        pictureRows = picturesTable.Select($"UTGInspectionId = {inspection.UTGInspectionId} AND PictureId > 0");
                    }
                    else
                    {
                        // For example, SyncId "17" builds the filter "UTGItemMasterId = 17 AND
                        // PictureId = 0". A null or non-numeric SyncId gives no pictures.
                        pictureRows = int.TryParse(inspection.SyncId, out int masterId)
                            ? picturesTable.Select("UTGItemMasterId = " + masterId + " AND PictureId = 0")
                            : new DataRow[0];
                    }
                    foreach (DataRow pictureRow in pictureRows)
                    {
                        // DBNull dates become DateTime.MinValue. ItemImageBinary is cast directly,
                        // so the column must hold byte[], or the cast throws. IsSketch is true
                        // only when the column exists, is not DBNull and converts to a non-zero
                        // integer. OldItemId and OldPictureId become null when absent or blank.
                        var picture = new UTG_InspectionItems_Pictures
                        {
                            SyncId = pictureRow["SyncId"] != DBNull.Value ? pictureRow["SyncId"].ToString() : null,
                            PicturePath = pictureRow["PicturePath"] != DBNull.Value ? pictureRow["PicturePath"].ToString() : null,
                            Picture = pictureRow["Picture"] != DBNull.Value ? pictureRow["Picture"].ToString() : null,
                            UTGInspectionId = pictureRow["UTGInspectionId"] != DBNull.Value ? Convert.ToInt32(pictureRow["UTGInspectionId"]) : 0,
                            UTGItemMasterId = pictureRow["UTGItemMasterId"] != DBNull.Value ? Convert.ToInt32(pictureRow["UTGItemMasterId"]) : 0,
                            CreatedOn = pictureRow["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(pictureRow["CreatedOn"]) : DateTime.MinValue,
                            ModifiedOn = pictureRow["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(pictureRow["ModifiedOn"]) : DateTime.MinValue,
                            CreatedById = pictureRow["CreatedById"] != DBNull.Value ? pictureRow["CreatedById"].ToString() : null,
                            ModifiedById = pictureRow["ModifiedById"] != DBNull.Value ? pictureRow["ModifiedById"].ToString() : null,
                            ThumbnailPath = pictureRow["ThumbnailPath"] != DBNull.Value ? pictureRow["ThumbnailPath"].ToString() : null,
                            ItemImageBinary = pictureRow["ItemImageBinary"] != DBNull.Value ? (byte[])pictureRow["ItemImageBinary"] : null,
                            ImageBase64 = pictureRow["ImageBase64"] != DBNull.Value ? pictureRow["ImageBase64"].ToString() : null,
                            PictureId = pictureRow["PictureId"] != DBNull.Value ? Convert.ToInt32(pictureRow["PictureId"]) : 0,
                            IsDeleted = pictureRow["IsDeleted"] != DBNull.Value ? Convert.ToInt32(pictureRow["IsDeleted"]) : 0,
                            Comments = pictureRow["Comments"] != DBNull.Value ? pictureRow["Comments"].ToString() : null,
                            IsSketch = pictureRow.Table.Columns.Contains("IsSketch") && pictureRow["IsSketch"] != DBNull.Value && Convert.ToInt32(pictureRow["IsSketch"]) != 0,
                            OldItemId = IntOrNull(pictureRow, "OldItemId"),
                            OldPictureId = IntOrNull(pictureRow, "OldPictureId")
                        };
                        inspection.UTGItemPictures.Add(picture);
                    }
                }
                // The inspection is added only after its measurements and pictures are attached.
                utgItem.UTG_Item_InspectionsList.Add(inspection);
            }
            return utgItem;
        }

        /// <summary>
        /// Returns null when the column is absent or DBNull, and otherwise its ToString(), so an
        /// empty string stays empty.
        /// </summary>
        private static string Text(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? row[column].ToString() : null;
        }

        /// <summary>
        /// Returns null when the column is absent, DBNull or whitespace. Any other value goes to
        /// Convert.ToDateTime, which throws on unparseable text.
        /// </summary>
        private static DateTime? DateOrNull(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value && !string.IsNullOrWhiteSpace(row[column].ToString()) ? Convert.ToDateTime(row[column]) : null;
        }

        /// <summary>
        /// Returns null when the column is absent, DBNull or whitespace. Otherwise it uses
        /// Convert.ToInt32, so stored text "12" gives 12 and text that is not an integer throws
        /// FormatException.
        /// </summary>
        private static int? IntOrNull(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value && !string.IsNullOrWhiteSpace(row[column].ToString()) ? Convert.ToInt32(row[column]) : null;
        }
        /// <summary>
        /// Only ItemTypeName, ManufacturerName and StandardName raise PropertyChanged. Changes to
        /// the other properties are not announced to bindings.
        /// </summary>
        public class UTG_Item_Inspections : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            private string _itemTypeName;

            /// <summary>
            /// Newtonsoft leaves LocalUTGInspectionId out of the JSON.
            /// </summary>
            [JsonIgnore]
            public int LocalUTGInspectionId { get; set; }
            public int UTGInspectionId { get; set; }
            public int? CertId { get; set; }
            public string SerialNumber { get; set; }
            public int JobNo { get; set; }
            public int InspectorId { get; set; }
            public int ItemtypeId { get; set; }
            public int? StandardId { get; set; }
            public int SubcategoryId { get; set; }
            public int? ManufacturerId { get; set; }
            public string TypeAndTag { get; set; }
            public string Transducer { get; set; }
            public DateTime? CalibrationDate { get; set; }

            /// <summary>
            /// The four date properties use the JSON names InspectDate, NextInspectDate,
            /// InspectStartDate and InspectEndDate, both when serializing and when deserializing.
            /// </summary>
            [JsonProperty("InspectDate")]
            public DateTime? Insp_Date { get; set; }

            [JsonProperty("NextInspectDate")]
            public DateTime? Next_Insp_Date { get; set; }

            [JsonProperty("InspectStartDate")]
            public DateTime? Insp_Start_Date { get; set; }

            [JsonProperty("InspectEndDate")]
            public DateTime? Insp_End_Date { get; set; }

            /// <summary>
            /// Prefers the start date and falls back to Insp_Date. It is null only when both are
            /// null, and it raises no change notification when either changes.
            /// </summary>
            public DateTime? ListInspectionDate => Insp_Start_Date ?? Insp_Date;
            public string CalibrationBlock { get; set; }
            public string CalibrationValidity { get; set; }
            public DateTime? RevisionDate { get; set; }
            public string RevisionReason { get; set; }
            public string RevisionReviewNo { get; set; }
            public string Comments { get; set; }
            public int OperationalDataId { get; set; }
            public int? LocationId { get; set; }
            /// <summary>
            /// Left out of the JSON, so it holds a value only when it is mapped from a table that
            /// has the column.
            /// </summary>
            [JsonIgnore]
            public string OperationalDataSyncId { get; set; }
            public string Revision { get; set; }
            public string ExecutedService { get; set; }
            public string InspectLineSys { get; set; }
            public string Wo { get; set; }
            public string Scope { get; set; }
            public string TestExamExecuted { get; set; }
            public string Results { get; set; }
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
            public string DesignLife { get; set; }
            public string Feature { get; set; }
            public string Piping { get; set; }
            public string RemainingLife { get; set; }
            public string CorrosionRate { get; set; }
            public string External { get; set; }
            public string Internal { get; set; }
            public string Equipment { get; set; }
            public DateTime? DeadlineForUTM { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            public string SyncId { get; set; }
            /// <summary>
            /// MapDataTableToRoot never sets these two dates.
            /// </summary>
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }
            public ObservableCollection<UTGMeasurement> UTGMeasurements { get; set; }
            public ObservableCollection<UTG_InspectionItems_Pictures> UTGItemPictures { get; set; }

            /// <summary>
            /// Null when there are no pictures; otherwise the path of the first non-sketch picture,
            /// or of the first picture if all are sketches. For example, [sketch A, photo B] gives
            /// B's path, and [sketch A] gives A's path.
            /// </summary>
            [JsonIgnore]
            public string ListPicturePath => UTGItemPictures == null || UTGItemPictures.Count == 0 ? null : (UTGItemPictures.FirstOrDefault(p => !p.IsSketch) ?? UTGItemPictures[0]).PicturePath;
            /// <summary>
            /// Display name, excluded from JSON and not filled by the mapper. The setter raises
            /// PropertyChanged on every set, even when the value is the same.
            /// </summary>
            [JsonIgnore]
            public string ItemTypeName
            {
                get => _itemTypeName;
                set
                {
                    _itemTypeName = value;
                    OnPropertyChanged(nameof(ItemTypeName));
                }
            }
            private string _manufacturerName;

            [JsonIgnore]
            public string ManufacturerName
            {
                get => _manufacturerName;
                set
                {
                    _manufacturerName = value;
                    OnPropertyChanged(nameof(ManufacturerName));
                }
            }

            /// <summary>
            /// Starts as an empty collection on each inspection, is excluded from JSON and is not
            /// filled by this mapper.
            /// </summary>
            [JsonIgnore]
            public ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures> FilteredManufacturers { get; set; } = new ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures>();

            private string _standardName;

            [JsonIgnore]
            public string StandardName
            {
                get => _standardName;
                set
                {
                    _standardName = value;
                    OnPropertyChanged(nameof(StandardName));
                }
            }

            /// <summary>
            /// Like FilteredManufacturers: empty on creation, not serialized, filled elsewhere if
            /// at all.
            /// </summary>
            [JsonIgnore]
            public ObservableCollection<UTG_Standards_Response.UTG_Standards> FilteredStandards { get; set; } = new ObservableCollection<UTG_Standards_Response.UTG_Standards>();


        }

        /// <summary>
        /// PropertyChanged is declared, but no property here raises it.
        /// </summary>
        public class UTGMeasurement : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            /// <summary>
            /// Both local ids are excluded from JSON, so only the server ids are serialized.
            /// </summary>
            [JsonIgnore]
            public int LocalUTGMeasurementId { get; set; }
            public int UTGMeasurementId { get; set; }
            public int UTGInspectionId { get; set; }
            [JsonIgnore]
            public int LocalUTGInspectionId { get; set; }
            /// <summary>
            /// IsDeleted is an int taken with Convert.ToInt32 from the column, 0 when DBNull.
            /// </summary>
            public int IsDeleted { get; set; }
            public string SerialNumber { get; set; }
            public string PointNPosition { get; set; }
            public string Drawing { get; set; }
            public string CorrosionLoop { get; set; }
            public string Piping { get; set; }
            public string TNominal { get; set; }
            public string LastThickness { get; set; }
            public string CurrentThickness { get; set; }
            public string MinThickness { get; set; }
            public string Difference { get; set; }
            public string CorrosionRate { get; set; }
            public string RemainingLife { get; set; }
            public string PreviousMeasureDate { get; set; }
            public string CurrentMeasureDate { get; set; }
            public string Laudo { get; set; }
            public string DesignLife { get; set; }
            public string SEC { get; set; }
            public string SyncId { get; set; }
            public string CreatedBy { get; set; }
            public string ModifiedBy { get; set; }
            /// <summary>
            /// SyncStatus is not read from the measurement table.
            /// </summary>
            public string SyncStatus { get; set; }
            public DateTime CreatedOn { get; set; }
            public DateTime ModifiedOn { get; set; }
        }



        /// <summary>
        /// UTGItemPictures here is separate from the per-inspection collections, and the mapper
        /// leaves it empty. Success is set true by the mapper, which never adds to Errors.
        /// </summary>
        public class Root
        {
            public ObservableCollection<UTG_Item_Inspections> UTG_Item_InspectionsList { get; set; }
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
