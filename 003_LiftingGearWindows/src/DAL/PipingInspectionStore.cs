/*
 * Writes a piping inspection sheet, held in a Pipe_Visual_Inspections row, into the SQLite
 * UTGInspections table through DataAccess.ExecuteSQLParameterized. Insert, UpdateBySyncId and
 * UpdateByInspectionId each build one SQL statement from a fixed block of common columns plus the
 * shared piping column text. All three bind the same parameter list from CommonParameters. The two
 * updates differ in which key selects the row and which key they overwrite: one matches on SyncId
 * and rewrites UTGInspectionId, the other matches on UTGInspectionId and rewrites SyncId. Every
 * write through this class sets SyncStatus to NOT SYNCED.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using static VelteVel.APIResponses.PipeVisual_Inspection_Response;

namespace LiftingGear_Windows.DAL
{
    // Persistence for the PIPING inspection sheet. The common fields
    // (dates, core ids, executed service, inspection outcome) live in the shared
    // UTGInspections table; the rich, piping-specific readings live in these
    // additional columns so they can be captured and re-synced offline.
    public static class PipingInspectionStore
    {
        /// <summary>
        /// Column list for the INSERT. Its order must match PipingExtraValues entry by entry,
        /// because INSERT pairs columns with values by position. Adding a piping field means
        /// editing this, PipingExtraValues, PipingExtraUpdate and CommonParameters together. If the
        /// column and value counts differ, SQLite rejects the INSERT.
        /// </summary>
        private const string PipingExtraColumns = @"
 RevisionDate, RevisionReason, RevisionReviewNo, Comments, OperationalDataId,
 TypeAndTag, Transducer, CalibrationDate, Inspect_Date, Next_Insp_Date, Inspect_Start_Date, Inspect_End_Date,
 CalibrationBlock, CalibrationValidity,
 ManufactureYear, MaterialSpecification, DesignTemperature, DesignPressure, ThicknessRange,
 HighestCorrosionRate, LowestRemainingLife, Technique, InstrumentManufacturer, InstrumentModel,
 InstrumentSerialNumber, TransducerSerialNumber, TransducerModelFrequency, TransducerManufacturer,
 CalibrationBlockIdentification, CalibrationCertificate, MeasuredPartTemperature, MeasuredSurfaceCondition,
 Couplant, Feature, Piping, RemainingLife, CorrosionRate, External, Internal, Equipment, DeadlineForUTM,
 MAWP, HydrotestPressure, Fluid, PreviousReferenceReport, SyncStatus";

        private const string PipingExtraValues = @"
 @RevisionDate, @RevisionReason, @RevisionReviewNo, @Comments, @OperationalDataId,
 @TypeAndTag, @Transducer, @CalibrationDate, @Inspect_Date, @Next_Insp_Date, @Inspect_Start_Date, @Inspect_End_Date,
 @CalibrationBlock, @CalibrationValidity,
 @ManufactureYear, @MaterialSpecification, @DesignTemperature, @DesignPressure, @ThicknessRange,
 @HighestCorrosionRate, @LowestRemainingLife, @Technique, @InstrumentManufacturer, @InstrumentModel,
 @InstrumentSerialNumber, @TransducerSerialNumber, @TransducerModelFrequency, @TransducerManufacturer,
 @CalibrationBlockIdentification, @CalibrationCertificate, @MeasuredPartTemperature, @MeasuredSurfaceCondition,
 @Couplant, @Feature, @Piping, @RemainingLife, @CorrosionRate, @External, @Internal, @Equipment, @DeadlineForUTM,
 @MAWP, @HydrotestPressure, @Fluid, @PreviousReferenceReport, @SyncStatus";

        /// <summary>
        /// SET clause shared by both updates. It is spliced in after the common assignments, which
        /// end with a comma, so it has no leading comma of its own. SyncStatus is assigned here
        /// too, so every update resets it to the fixed value bound in CommonParameters.
        /// </summary>
        private const string PipingExtraUpdate = @"
    RevisionDate = @RevisionDate,
    RevisionReason = @RevisionReason,
    RevisionReviewNo = @RevisionReviewNo,
    Comments = @Comments,
    OperationalDataId = @OperationalDataId,
    TypeAndTag = @TypeAndTag,
    Transducer = @Transducer,
    CalibrationDate = @CalibrationDate,
    Inspect_Date = @Inspect_Date,
    Next_Insp_Date = @Next_Insp_Date,
    Inspect_Start_Date = @Inspect_Start_Date,
    Inspect_End_Date = @Inspect_End_Date,
    CalibrationBlock = @CalibrationBlock,
    CalibrationValidity = @CalibrationValidity,
    ManufactureYear = @ManufactureYear,
    MaterialSpecification = @MaterialSpecification,
    DesignTemperature = @DesignTemperature,
    DesignPressure = @DesignPressure,
    ThicknessRange = @ThicknessRange,
    HighestCorrosionRate = @HighestCorrosionRate,
    LowestRemainingLife = @LowestRemainingLife,
    Technique = @Technique,
    InstrumentManufacturer = @InstrumentManufacturer,
    InstrumentModel = @InstrumentModel,
    InstrumentSerialNumber = @InstrumentSerialNumber,
    TransducerSerialNumber = @TransducerSerialNumber,
    TransducerModelFrequency = @TransducerModelFrequency,
    TransducerManufacturer = @TransducerManufacturer,
    CalibrationBlockIdentification = @CalibrationBlockIdentification,
    CalibrationCertificate = @CalibrationCertificate,
    MeasuredPartTemperature = @MeasuredPartTemperature,
    MeasuredSurfaceCondition = @MeasuredSurfaceCondition,
    Couplant = @Couplant,
    Feature = @Feature,
    Piping = @Piping,
    RemainingLife = @RemainingLife,
    CorrosionRate = @CorrosionRate,
    External = @External,
    Internal = @Internal,
    Equipment = @Equipment,
    DeadlineForUTM = @DeadlineForUTM,
    MAWP = @MAWP,
    HydrotestPressure = @HydrotestPressure,
    Fluid = @Fluid,
    PreviousReferenceReport = @PreviousReferenceReport,
    SyncStatus = @SyncStatus";

        /// <summary>
        /// Adds a new row. UTGInspectionId is neither listed nor bound, so whatever value the row
        /// object holds for it is not written by this statement.
        /// </summary>
        public static void Insert(Pipe_Visual_Inspections row)
        {
            // Interpolation only splices in the constant column and placeholder texts; every field
            // value still travels as a parameter.
            string query = $@"
INSERT INTO UTGInspections 
(SerialNumber, JobNo, InspectorId, ItemtypeId, StandardId, LocationId, SubcategoryId, CreatedBy, ModifiedBy, CreatedOn, ModifiedOn, SyncId, 
 ManufacturerId, Revision, ExecutedService, InspectLineSys, Wo, Scope, Results, TestExamExecuted,
 {PipingExtraColumns}) 
VALUES 
(@SerialNumber, @JobNo, @InspectorId, @ItemtypeId, @StandardId, @LocationId, @SubcategoryId, @CreatedBy, @ModifiedBy, @CreatedOn, @ModifiedOn, @SyncId, 
 @ManufacturerId, @Revision, @ExecutedService, @InspectLineSys, @Wo, @Scope, @Results, @TestExamExecuted,
 {PipingExtraValues});";

            // CommonParameters already supplies every placeholder this statement uses, so unlike
            // the updates nothing extra is added here.
            DataAccess.ExecuteSQLParameterized(query, CommonParameters(row));
        }

        /// <summary>
        /// Updates the row whose SyncId equals row.SyncId, copying all common and piping fields
        /// from the row object, UTGInspectionId included. If no row has that SyncId, the statement
        /// changes nothing, and nothing in this method checks for that case.
        /// </summary>
        public static void UpdateBySyncId(Pipe_Visual_Inspections row)
        {
            // SyncId is the match key here, so it appears only in WHERE. UTGInspectionId is
            // assigned instead and takes whatever value the row object holds.
            string query = $@"
UPDATE UTGInspections SET
    UTGInspectionId = @UTGInspectionId,
    SerialNumber = @SerialNumber,
    JobNo = @JobNo,
    InspectorId = @InspectorId,
    ItemtypeId = @ItemtypeId,
    StandardId = @StandardId,
    LocationId = @LocationId,
    SubcategoryId = @SubcategoryId,
    CreatedOn = @CreatedOn,
    ModifiedOn = @ModifiedOn,
    CreatedBy = @CreatedBy,
    ModifiedBy = @ModifiedBy,
    ManufacturerId = @ManufacturerId,
    Revision = @Revision,
    ExecutedService = @ExecutedService,
    InspectLineSys = @InspectLineSys,
    Wo = @Wo,
    Scope = @Scope,
    TestExamExecuted = @TestExamExecuted,
    Results = @Results,
    {PipingExtraUpdate}
WHERE SyncId = @SyncId";

            // The shared list lacks @UTGInspectionId, which this statement references, so it is
            // appended before executing.
            List<SQLiteParameter> parameters = CommonParameters(row);
            parameters.Add(new SQLiteParameter("@UTGInspectionId", row.UTGInspectionId));
            DataAccess.ExecuteSQLParameterized(query, parameters);
        }

        /// <summary>
        /// Mirror of UpdateBySyncId: it matches on UTGInspectionId and overwrites SyncId from the
        /// row. For example, a row object with UTGInspectionId 5 and a new SyncId gets that SyncId
        /// stored against record 5.
        /// </summary>
        public static void UpdateByInspectionId(Pipe_Visual_Inspections row)
        {
            string query = $@"
UPDATE UTGInspections SET
    SerialNumber = @SerialNumber,
    JobNo = @JobNo,
    InspectorId = @InspectorId,
    ItemtypeId = @ItemtypeId,
    StandardId = @StandardId,
    LocationId = @LocationId,
    SubcategoryId = @SubcategoryId,
    CreatedOn = @CreatedOn,
    ModifiedOn = @ModifiedOn,
    CreatedBy = @CreatedBy,
    ModifiedBy = @ModifiedBy,
    SyncId = @SyncId,
    ManufacturerId = @ManufacturerId,
    Revision = @Revision,
    ExecutedService = @ExecutedService,
    InspectLineSys = @InspectLineSys,
    Wo = @Wo,
    Scope = @Scope,
    TestExamExecuted = @TestExamExecuted,
    Results = @Results,
    {PipingExtraUpdate}
WHERE UTGInspectionId = @UTGInspectionId";

            // Same addition as in UpdateBySyncId, but here @UTGInspectionId feeds the WHERE clause
            // rather than a SET.
            List<SQLiteParameter> parameters = CommonParameters(row);
            parameters.Add(new SQLiteParameter("@UTGInspectionId", row.UTGInspectionId));
            DataAccess.ExecuteSQLParameterized(query, parameters);
        }

        private static List<SQLiteParameter> CommonParameters(Pipe_Visual_Inspections row)
        {
            // The cast to object is needed for ??, because it gives both operands a common type,
            // so a null string or nullable value falls back to DBNull.Value. The last entry binds
            // SyncStatus to the fixed text NOT SYNCED, whatever status the record had before.
            List<SQLiteParameter> parameters = new List<SQLiteParameter>
            {
                new SQLiteParameter("@SerialNumber", row.SerialNumber),
                new SQLiteParameter("@JobNo", row.JobNo),
                new SQLiteParameter("@InspectorId", row.InspectorId),
                new SQLiteParameter("@ItemtypeId", row.ItemtypeId),
                new SQLiteParameter("@StandardId", row.StandardId),
                new SQLiteParameter("@LocationId", row.LocationId),
                new SQLiteParameter("@SubcategoryId", row.SubcategoryId),
                new SQLiteParameter("@CreatedOn", row.CreatedOn),
                new SQLiteParameter("@ModifiedOn", row.ModifiedOn),
                new SQLiteParameter("@CreatedBy", row.CreatedBy),
                new SQLiteParameter("@ModifiedBy", row.ModifiedBy),
                new SQLiteParameter("@SyncId", row.SyncId),
                new SQLiteParameter("@ManufacturerId", row.ManufacturerId),
                new SQLiteParameter("@Revision", row.Revision),
                new SQLiteParameter("@ExecutedService", row.ExecutedService),
                new SQLiteParameter("@InspectLineSys", row.InspectLineSys),
                new SQLiteParameter("@Wo", row.Wo),
                new SQLiteParameter("@Scope", row.Scope),
                new SQLiteParameter("@TestExamExecuted", row.TestExamExecuted),
                new SQLiteParameter("@Results", row.Results),
                new SQLiteParameter("@RevisionDate", (object)row.RevisionDate ?? DBNull.Value),
                new SQLiteParameter("@RevisionReason", (object)row.RevisionReason ?? DBNull.Value),
                new SQLiteParameter("@RevisionReviewNo", (object)row.RevisionReviewNo ?? DBNull.Value),
                new SQLiteParameter("@Comments", (object)row.Comments ?? DBNull.Value),
                new SQLiteParameter("@OperationalDataId", row.OperationalDataId),
                new SQLiteParameter("@TypeAndTag", row.TypeAndTag),
                new SQLiteParameter("@Transducer", (object)row.Transducer ?? DBNull.Value),
                new SQLiteParameter("@CalibrationDate", (object)row.CalibrationDate ?? DBNull.Value),
                new SQLiteParameter("@Inspect_Date", (object)row.Insp_Date ?? DBNull.Value),
                new SQLiteParameter("@Next_Insp_Date", (object)row.Next_Insp_Date ?? DBNull.Value),
                new SQLiteParameter("@Inspect_Start_Date", (object)row.Insp_Start_Date ?? DBNull.Value),
                new SQLiteParameter("@Inspect_End_Date", (object)row.Insp_End_Date ?? DBNull.Value),
                new SQLiteParameter("@CalibrationBlock", (object)row.CalibrationBlock ?? DBNull.Value),
                new SQLiteParameter("@CalibrationValidity", (object)row.CalibrationValidity ?? DBNull.Value),
                new SQLiteParameter("@ManufactureYear", (object)row.ManufactureYear ?? DBNull.Value),
                new SQLiteParameter("@MaterialSpecification", (object)row.MaterialSpecification ?? DBNull.Value),
                new SQLiteParameter("@DesignTemperature", (object)row.DesignTemperature ?? DBNull.Value),
                new SQLiteParameter("@DesignPressure", (object)row.DesignPressure ?? DBNull.Value),
                new SQLiteParameter("@ThicknessRange", (object)row.ThicknessRange ?? DBNull.Value),
                new SQLiteParameter("@HighestCorrosionRate", (object)row.HighestCorrosionRate ?? DBNull.Value),
                new SQLiteParameter("@LowestRemainingLife", (object)row.LowestRemainingLife ?? DBNull.Value),
                new SQLiteParameter("@Technique", (object)row.Technique ?? DBNull.Value),
                new SQLiteParameter("@InstrumentManufacturer", (object)row.InstrumentManufacturer ?? DBNull.Value),
                new SQLiteParameter("@InstrumentModel", (object)row.InstrumentModel ?? DBNull.Value),
                new SQLiteParameter("@InstrumentSerialNumber", (object)row.InstrumentSerialNumber ?? DBNull.Value),
                new SQLiteParameter("@TransducerSerialNumber", (object)row.TransducerSerialNumber ?? DBNull.Value),
                new SQLiteParameter("@TransducerModelFrequency", (object)row.TransducerModelFrequency ?? DBNull.Value),
                new SQLiteParameter("@TransducerManufacturer", (object)row.TransducerManufacturer ?? DBNull.Value),
                new SQLiteParameter("@CalibrationBlockIdentification", (object)row.CalibrationBlockIdentification ?? DBNull.Value),
                new SQLiteParameter("@CalibrationCertificate", (object)row.CalibrationCertificate ?? DBNull.Value),
                new SQLiteParameter("@MeasuredPartTemperature", (object)row.MeasuredPartTemperature ?? DBNull.Value),
                new SQLiteParameter("@MeasuredSurfaceCondition", (object)row.MeasuredSurfaceCondition ?? DBNull.Value),
                new SQLiteParameter("@Couplant", (object)row.Couplant ?? DBNull.Value),
                new SQLiteParameter("@Feature", (object)row.Feature ?? DBNull.Value),
                new SQLiteParameter("@Piping", (object)row.Piping ?? DBNull.Value),
                new SQLiteParameter("@RemainingLife", (object)row.RemainingLife ?? DBNull.Value),
                new SQLiteParameter("@CorrosionRate", (object)row.CorrosionRate ?? DBNull.Value),
                new SQLiteParameter("@External", (object)row.External ?? DBNull.Value),
                new SQLiteParameter("@Internal", (object)row.Internal ?? DBNull.Value),
                new SQLiteParameter("@Equipment", (object)row.Equipment ?? DBNull.Value),
                new SQLiteParameter("@DeadlineForUTM", (object)row.DeadlineForUTM ?? DBNull.Value),
                new SQLiteParameter("@MAWP", (object)row.MAWP ?? DBNull.Value),
                new SQLiteParameter("@HydrotestPressure", (object)row.HydrotestPressure ?? DBNull.Value),
                new SQLiteParameter("@Fluid", (object)row.Fluid ?? DBNull.Value),
                new SQLiteParameter("@PreviousReferenceReport", (object)row.PreviousReferenceReport ?? DBNull.Value),
                new SQLiteParameter("@SyncStatus", "NOT SYNCED")
            };
            // A new list is built on every call, so the updates can append to it without affecting
            // any other caller.
            return parameters;
        }
    }
}
