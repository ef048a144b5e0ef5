/*
 * Reads and writes the local SQLite records for inspections and their pictures and measurements,
 * and keeps them in step with a remote server through sync flags and id write-backs. Inserts and
 * full updates pass through DataAccess.ExecuteSQLParameterized with one shared parameter list,
 * which always stores SyncStatus as 'NOT SYNCED'. The Mark…Synced and Update…Id methods later
 * write 'SYNCED' and the server-assigned id back onto rows found by their local SyncId. Deletion
 * can be two-step: a soft delete sets IsDeleted = 1 and marks the row unsynced, and a separate
 * remove pass deletes only flagged rows. Most methods open and close their own connection, while
 * the Delete…ForMaster and Delete…BySyncId helpers run on the caller's connection and transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading.Tasks;
using System.Data.Common;
using System.Linq;
using static VelteVel.APIResponses.UTG_Item_InspectionsResponse;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Static helpers with no fields, so calls share no in-memory state and only meet through the
    /// database tables. The local SyncId of an inspection is the key that ties related rows
    /// together: pictures carry it in UTGItemMasterId and measurements in LocalUTGInspectionId, as
    /// the queries below use it.
    /// </summary>
    public static class UtgInspectionStore
    {
        /// <summary>
        /// Adds a new inspection row. UTGInspectionId is not in the column list, so the server id
        /// stays at whatever the table gives it until UpdateServerIdBySyncKeyAsync or a Mark…Synced
        /// method writes it.
        /// </summary>
        public static void Insert(UTG_Item_Inspections row)
        {
            // The column list and the VALUES list must keep the same order and count. Every @name
            // here must also exist in CommonParameters, because the parameters are bound by name.
            string query = @"
INSERT INTO UTGInspections 
(SerialNumber, JobNo, InspectorId, ItemtypeId, StandardId, LocationId, SubcategoryId, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncId, 
 ManufacturerId, Revision, ExecutedService, InspectLineSys, Wo, Scope, TestExamExecuted, RevisionReason, Results, Comments, OperationalDataId, OperationalDataSyncId, TypeAndTag, Transducer, 
 CalibrationBlock, Inspect_Start_Date, Inspect_End_Date,
 ManufactureYear, MaterialSpecification, DesignTemperature, DesignPressure, ThicknessRange,
 HighestCorrosionRate, LowestRemainingLife, Technique, InstrumentManufacturer, InstrumentModel,
 InstrumentSerialNumber, TransducerSerialNumber, TransducerModelFrequency, TransducerManufacturer,
 CalibrationBlockIdentification, CalibrationCertificate, MeasuredPartTemperature, MeasuredSurfaceCondition,
 Couplant, DesignLife, Equipment, SyncStatus) 
VALUES 
(@SerialNumber, @JobNo, @InspectorId, @ItemtypeId, @StandardId,@LocationId, @SubcategoryId, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncId, 
 @ManufacturerId, @Revision, @ExecutedService, @InspectLineSys, @Wo, @Scope, @TestExamExecuted, @RevisionReason, @Results, @Comments, @OperationalDataId, @OperationalDataSyncId, @TypeAndTag, @Transducer, 
 @CalibrationBlock, @Inspect_Start_Date, @Inspect_End_Date,
 @ManufactureYear, @MaterialSpecification, @DesignTemperature, @DesignPressure, @ThicknessRange,
 @HighestCorrosionRate, @LowestRemainingLife, @Technique, @InstrumentManufacturer, @InstrumentModel,
 @InstrumentSerialNumber, @TransducerSerialNumber, @TransducerModelFrequency, @TransducerManufacturer,
 @CalibrationBlockIdentification, @CalibrationCertificate, @MeasuredPartTemperature, @MeasuredSurfaceCondition,
 @Couplant, @DesignLife, @Equipment, @SyncStatus);";

            // SyncStatus is always bound to 'NOT SYNCED' by CommonParameters, so a freshly
            // inserted row is always waiting to be sent, whatever row.SyncStatus holds.
            DataAccess.ExecuteSQLParameterized(query, CommonParameters(row));
        }

        /// <summary>
        /// Overwrites every column of the row whose SyncId matches row.SyncId. The server id is
        /// written from row.UTGInspectionId here, which makes this the form to use when the local
        /// key is known and the server id may be new.
        /// </summary>
        public static void UpdateBySyncId(UTG_Item_Inspections row)
        {
            // SyncId is only in the WHERE clause and is never changed by this statement. If no row
            // has that SyncId, nothing is updated and no error is raised by the SQL itself.
            string query = @"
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
    Comments = @Comments,
    TestExamExecuted = @TestExamExecuted,
    RevisionReason = @RevisionReason,
    Results = @Results,
    OperationalDataId = @OperationalDataId,
    OperationalDataSyncId = @OperationalDataSyncId,
    TypeAndTag = @TypeAndTag,
    Transducer = @Transducer,
    CalibrationBlock = @CalibrationBlock,
    Inspect_Start_Date = @Inspect_Start_Date,
    Inspect_End_Date = @Inspect_End_Date,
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
    DesignLife = @DesignLife,
    Equipment = @Equipment,
    SyncStatus = @SyncStatus
WHERE SyncId = @SyncId";

            // Starts from the same list that Insert uses, so the row is marked 'NOT SYNCED' again
            // after every update.
            var parameters = CommonParameters(row);

            parameters.Add(new SQLiteParameter("@IsUpdated", 1));
            parameters.Add(new SQLiteParameter("@IsDeleted", System.Data.DbType.AnsiString));
            // CommonParameters has no @UTGInspectionId, so it is added here to feed the
            // UTGInspectionId = @UTGInspectionId assignment in the SET clause.
            parameters.Add(new SQLiteParameter("@UTGInspectionId", row.UTGInspectionId));

            DataAccess.ExecuteSQLParameterized(query, parameters);
        }

        /// <summary>
        /// Overwrites every column of the rows whose server id equals row.UTGInspectionId. Unlike
        /// UpdateBySyncId, this form rewrites SyncId from the row and uses the server id only as
        /// the match key.
        /// </summary>
        public static void UpdateByInspectionId(UTG_Item_Inspections row)
        {
            // Compared with UpdateBySyncId, the roles swap: SyncId moves into SET and
            // UTGInspectionId becomes the match key. Any row whose UTGInspectionId equals the
            // passed value is changed.
            string query = @"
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
    Comments = @Comments,
    TestExamExecuted = @TestExamExecuted,
    RevisionReason = @RevisionReason,
    Results = @Results,
    OperationalDataId = @OperationalDataId,
    OperationalDataSyncId = @OperationalDataSyncId,
    TypeAndTag = @TypeAndTag,
    Transducer = @Transducer,
    CalibrationBlock = @CalibrationBlock,
    Inspect_Start_Date = @Inspect_Start_Date,
    Inspect_End_Date = @Inspect_End_Date,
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
    DesignLife = @DesignLife,
    Equipment = @Equipment,
    SyncStatus = @SyncStatus
WHERE UTGInspectionId = @UTGInspectionId";

            // The row is reset to 'NOT SYNCED' here too, since the status comes from the shared
            // list.
            var parameters = CommonParameters(row);
            parameters.Add(new SQLiteParameter("@IsUpdated", 1));
            parameters.Add(new SQLiteParameter("@IsDeleted", System.Data.DbType.AnsiString));
            // Added because the WHERE clause needs @UTGInspectionId and the shared list does not
            // supply it.
            parameters.Add(new SQLiteParameter("@UTGInspectionId", row.UTGInspectionId));

            DataAccess.ExecuteSQLParameterized(query, parameters);
        }

        /// <summary>
        /// Builds the parameter set shared by Insert and both Update forms; a new column needs its
        /// parameter here as well as in all three SQL texts. The fields from CalibrationBlock
        /// onward are converted to DBNull.Value when null, while the earlier ones are passed as
        /// they are. The model's Insp_Start_Date and Insp_End_Date feed the Inspect_Start_Date and
        /// Inspect_End_Date columns. The last entry fixes SyncStatus to 'NOT SYNCED' and ignores
        /// the row's own status.
        /// </summary>
        private static List<SQLiteParameter> CommonParameters(UTG_Item_Inspections row)
        {
            return new List<SQLiteParameter>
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
                new SQLiteParameter("@Comments", row.Comments),
                new SQLiteParameter("@TestExamExecuted", row.TestExamExecuted),
                new SQLiteParameter("@RevisionReason", row.RevisionReason),
                new SQLiteParameter("@Results", row.Results),
                new SQLiteParameter("@OperationalDataId", row.OperationalDataId),
                new SQLiteParameter("@OperationalDataSyncId", row.OperationalDataSyncId),
                new SQLiteParameter("@TypeAndTag", row.TypeAndTag),
                new SQLiteParameter("@Transducer", row.Transducer),
                new SQLiteParameter("@CalibrationBlock", row.CalibrationBlock),
                new SQLiteParameter("@Inspect_Start_Date", (object)row.Insp_Start_Date ?? DBNull.Value),
                new SQLiteParameter("@Inspect_End_Date", (object)row.Insp_End_Date ?? DBNull.Value),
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
                new SQLiteParameter("@DesignLife", (object)row.DesignLife ?? DBNull.Value),
                new SQLiteParameter("@Equipment", (object)row.Equipment ?? DBNull.Value),
                new SQLiteParameter("@SyncStatus", "NOT SYNCED")
            };
        }

        /// <summary>
        /// Converts the numeric local key to its decimal string, so syncId 42 becomes "42", then
        /// defers to the string form, which holds the guard and the SQL.
        /// </summary>
        public static async Task UpdateServerIdAsync(int syncId, int entityId)
        {
            // Delegate to string method
            await UpdateServerIdBySyncKeyAsync(syncId.ToString(), entityId);
        }

        public static async Task UpdateServerIdBySyncKeyAsync(string syncId, int entityId)
        {
            // Returns without touching the database when the server id is zero or negative or the
            // key is null, empty or whitespace. For example, entityId 0 with syncId "42" does
            // nothing, so a failed or empty server reply cannot overwrite a stored id.
            if (entityId <= 0 || string.IsNullOrWhiteSpace(syncId)) return;

            // Uses its own connection rather than a shared one, so the update is applied as soon
            // as the statement runs and does not wait on any caller transaction.
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                // Only the server id is set. SyncStatus is left as it was, and pictures and
                // measurements keep their old UTGInspectionId; UpdateSyncedUtgIdsAsync is the form
                // that also reaches them.
                string updateQuery = "UPDATE UTGInspections SET UTGInspectionId = @entityId WHERE SyncId = @syncid";

                using (var command = new SQLiteCommand(updateQuery, connection))
                {
                    command.Parameters.AddWithValue("@entityId", entityId);
                    command.Parameters.AddWithValue("@syncid", syncId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Same int-to-string step as UpdateServerIdAsync, applied to picture rows.
        /// </summary>
        public static async Task UpdatePictureServerIdAsync(int syncId, int entityId)
        {
            // Delegate to string method
            await UpdatePictureServerIdBySyncKeyAsync(syncId.ToString(), entityId);
        }

        /// <summary>
        /// Writes the server's picture id into PictureId for every picture row with this SyncId.
        /// The guard matches the inspection version: a non-positive id or a blank key makes the
        /// call return without running any SQL.
        /// </summary>
        public static async Task UpdatePictureServerIdBySyncKeyAsync(string syncId, int entityId)
        {
            if (entityId <= 0 || string.IsNullOrWhiteSpace(syncId)) return;

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string updateQuery = "UPDATE UTG_InspectionItem_Pictures SET PictureId = @entityId WHERE SyncId = @syncid";

                using (var command = new SQLiteCommand(updateQuery, connection))
                {
                    command.Parameters.AddWithValue("@entityId", entityId);
                    command.Parameters.AddWithValue("@syncid", syncId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Stores one picture row locally, then sets its InspectionSyncId in a second statement on
        /// the same connection. The two statements are not wrapped in a transaction, so the insert
        /// stays even if the second statement fails.
        /// </summary>
        public static async Task InsertLocalPictureAsync(VelteVel.APIResponses.UTG_InspectionItems_Pictures image)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                // Fifteen columns and fifteen @names, in the same order. InspectionSyncId is not
                // in this list and is filled by the follow-up update below.
                using (var command = new SQLiteCommand(@"INSERT INTO UTG_InspectionItem_Pictures(
        SyncId, PictureId, PicturePath, Picture, UTGInspectionId,
        ImageBase64, CreatedOn, ModifiedOn, ThumbnailPath,
        CreatedById, ModifiedById, SyncStatus, Comments, IsSketch, UTGItemMasterId)
    VALUES (
        @SyncId, @PictureId, @PicturePath, @Picture, @UTGInspectionId,
        @ImageBase64, @CreatedOn, @ModifiedOn, @ThumbnailPath,
        @CreatedById, @ModifiedById, @SyncStatus, @Comments, @IsSketch, @UTGItemMasterId)", connection))
                {
                    command.Parameters.AddWithValue("@SyncId", image.SyncId);
                    command.Parameters.AddWithValue("@PictureId", image.PictureId);
                    command.Parameters.AddWithValue("@PicturePath", image.PicturePath);
                    command.Parameters.AddWithValue("@Picture", image.Picture);
                    command.Parameters.AddWithValue("@UTGInspectionId", image.UTGInspectionId);
                    command.Parameters.AddWithValue("@ImageBase64", image.ImageBase64);
                    command.Parameters.AddWithValue("@CreatedOn", image.CreatedOn);
                    command.Parameters.AddWithValue("@ModifiedOn", image.ModifiedOn);
                    command.Parameters.AddWithValue("@ThumbnailPath", image.ThumbnailPath);
                    command.Parameters.AddWithValue("@CreatedById", image.CreatedById);
                    command.Parameters.AddWithValue("@ModifiedById", image.ModifiedById);
                    command.Parameters.AddWithValue("@Comments", (object)image.Comments ?? DBNull.Value);
                    // The boolean is stored as the integers 1 and 0.
                    command.Parameters.AddWithValue("@IsSketch", image.IsSketch ? 1 : 0);
                    command.Parameters.AddWithValue("@UTGItemMasterId", image.UTGItemMasterId);
                    // Every newly stored picture starts as 'NOT SYNCED', whatever status the image
                    // object carries.
                    command.Parameters.AddWithValue("@SyncStatus", "NOT SYNCED");
                    await command.ExecuteNonQueryAsync();
                }

                // Ensure InspectionSyncId is set (should refer to UTGItemMasterId)
                try
                {
                    // Matches on SyncId, so every picture row sharing this SyncId gets the same
                    // InspectionSyncId, not only the row just inserted.
                    using (var link = new SQLiteCommand(@"UPDATE UTG_InspectionItem_Pictures
                          SET InspectionSyncId = @InspectionSyncId
                          WHERE SyncId = @SyncId", connection))
                    {
                        // A positive master id is stored as its decimal text, so 12 becomes "12".
                        // Zero or a negative value stores an empty string rather than leaving the
                        // column unset.
                        link.Parameters.AddWithValue("@InspectionSyncId", image.UTGItemMasterId > 0 ? image.UTGItemMasterId.ToString() : string.Empty);
                        link.Parameters.AddWithValue("@SyncId", image.SyncId);
                        await link.ExecuteNonQueryAsync();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Deletes every picture row whose PicturePath equals the argument. Only the table row is
        /// removed by this SQL.
        /// </summary>
        public static async Task DeletePictureByPathAsync(string picturePath)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string deleteQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE PicturePath = @PicturePath";
                using (var command = new SQLiteCommand(deleteQuery, connection))
                {
                    command.Parameters.AddWithValue("@PicturePath", picturePath);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Removes picture rows by their local key at once, with no soft-delete flag and no sync
        /// status change.
        /// </summary>
        public static async Task DeletePictureBySyncIdAsync(string syncId)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string deleteQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE SyncId = @SyncId";
                using (var command = new SQLiteCommand(deleteQuery, connection))
                {
                    command.Parameters.AddWithValue("@SyncId", syncId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Removes picture rows by their server picture id. If pictureId is 0, this matches every
        /// row whose PictureId is 0.
        /// </summary>
        public static async Task DeletePictureByPictureIdAsync(int pictureId)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string deleteQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE PictureId = @PictureId";
                using (var command = new SQLiteCommand(deleteQuery, connection))
                {
                    command.Parameters.AddWithValue("@PictureId", pictureId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Runs inside the caller's connection and transaction, so nothing is final until the
        /// caller commits, and a rollback undoes it. The inspection's SyncId is compared against
        /// each picture's UTGItemMasterId.
        /// </summary>
        public static async Task DeletePicturesForMasterAsync(SQLiteConnection connection, SQLiteTransaction transaction, object syncId)
        {
            string deleteImagesQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE UTGItemMasterId = @SyncId";
            using (var command = new SQLiteCommand(deleteImagesQuery, connection, transaction))
            {
                command.Parameters.AddWithValue("@SyncId", syncId);
                await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// Deletes the pictures of one inspection, picking the key by whether a server id exists.
        /// For example, (0, 15) deletes pictures with UTGItemMasterId 15, while (8, 15) deletes
        /// pictures with UTGInspectionId 8 and ignores 15.
        /// </summary>
        public static async Task DeletePicturesForInspectionAsync(int utgInspectionId, int utgItemMasterId)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string deleteQuery;

                // A server id of 0 is treated as "not yet synced", so the local master key is used
                // instead. This is the same rule as the picture update in
                // SoftDeleteInspectionsAsync.
                if (utgInspectionId == 0)
                {
                    deleteQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE UTGItemMasterId = @UTGItemMasterId";
                }
                else
                {
                    deleteQuery = "DELETE FROM UTG_InspectionItem_Pictures WHERE UTGInspectionId = @UTGInspectionId";
                }

                using (var command = new SQLiteCommand(deleteQuery, connection))
                {
                    // The parameter added must match the placeholder chosen above; binding the
                    // other name would leave the query's parameter unset.
                    if (utgInspectionId == 0)
                        command.Parameters.AddWithValue("@UTGItemMasterId", utgItemMasterId);
                    else
                        command.Parameters.AddWithValue("@UTGInspectionId", utgInspectionId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Uses the caller's transaction, like DeletePicturesForMasterAsync. Measurements are
        /// linked to an inspection through LocalUTGInspectionId, which holds the inspection's
        /// SyncId.
        /// </summary>
        public static async Task DeleteMeasurementsForMasterAsync(SQLiteConnection connection, SQLiteTransaction transaction, object syncId)
        {
            string deleteMeasurementsQuery = "DELETE FROM UTGMeasurement WHERE LocalUTGInspectionId = @SyncId";
            using (var command = new SQLiteCommand(deleteMeasurementsQuery, connection, transaction))
            {
                command.Parameters.AddWithValue("@SyncId", syncId);
                await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// Hard delete within the caller's transaction. The literal SubCategoryId = 71 keeps this
        /// from removing a row of the other subcategory that shares the same SyncId.
        /// </summary>
        public static async Task DeleteUtgInspectionBySyncIdAsync(SQLiteConnection connection, SQLiteTransaction transaction, object syncId)
        {
            string deleteQuery = "DELETE FROM UTGInspections WHERE SyncId = @SyncId AND SubCategoryId = 71";
            using (var command = new SQLiteCommand(deleteQuery, connection, transaction))
            {
                command.Parameters.AddWithValue("@SyncId", syncId);
                await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// Same as DeleteUtgInspectionBySyncIdAsync but restricted by the literal SubCategoryId =
        /// 73.
        /// </summary>
        public static async Task DeletePipingInspectionBySyncIdAsync(SQLiteConnection connection, SQLiteTransaction transaction, object syncId)
        {
            string deleteQuery = "DELETE FROM UTGInspections WHERE SyncId = @SyncId AND SubCategoryId = 73";
            using (var command = new SQLiteCommand(deleteQuery, connection, transaction))
            {
                command.Parameters.AddWithValue("@SyncId", syncId);
                await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// Maps each model to a pair (server id, SyncId) and soft-deletes it under
        /// UTGInspectionDAL.UTGSubcategoryId. The Select is lazy, so items are read one by one
        /// inside the loop while the connection is open.
        /// </summary>
        public static async Task SoftDeleteUtgAsync(IEnumerable<UTG_Item_Inspections> items, object modifiedBy)
        {
            await SoftDeleteInspectionsAsync(items.Select(item => new KeyValuePair<int, object>(item.UTGInspectionId, item.SyncId)), UTGInspectionDAL.UTGSubcategoryId, modifiedBy);
        }

        /// <summary>
        /// Same as SoftDeleteUtgAsync for the piping model; only the subcategory passed on differs.
        /// </summary>
        public static async Task SoftDeletePipingAsync(IEnumerable<VelteVel.APIResponses.PipeVisual_Inspection_Response.Pipe_Visual_Inspections> items, object modifiedBy)
        {
            await SoftDeleteInspectionsAsync(items.Select(item => new KeyValuePair<int, object>(item.UTGInspectionId, item.SyncId)), UTGInspectionDAL.PipingSubcategoryId, modifiedBy);
        }

        /// <summary>
        /// Physically removes the listed rows, but only those that a soft delete has already
        /// flagged with IsDeleted = 1.
        /// </summary>
        public static async Task RemoveSoftDeletedUtgAsync(IEnumerable<UTG_Item_Inspections> items)
        {
            await RemoveSoftDeletedInspectionsAsync(items.Select(item => item.SyncId), UTGInspectionDAL.UTGSubcategoryId);
        }

        /// <summary>
        /// Piping counterpart of RemoveSoftDeletedUtgAsync.
        /// </summary>
        public static async Task RemoveSoftDeletedPipingAsync(IEnumerable<VelteVel.APIResponses.PipeVisual_Inspection_Response.Pipe_Visual_Inspections> items)
        {
            await RemoveSoftDeletedInspectionsAsync(items.Select(item => item.SyncId), UTGInspectionDAL.PipingSubcategoryId);
        }

        /// <summary>
        /// For each pair, flags the inspection header and its pictures as deleted, stamping
        /// ModifiedOn and ModifiedBy. The header is also set back to 'NOT SYNCED', so the deletion
        /// is picked up by the next sync. Each statement runs on its own with no transaction, so an
        /// exception partway through the list leaves the earlier items already flagged. An empty
        /// list only opens and closes the connection.
        /// </summary>
        private static async Task SoftDeleteInspectionsAsync(IEnumerable<KeyValuePair<int, object>> items, int subCategoryId, object modifiedBy)
        {
            // The subCategoryId argument only chooses between two fixed SQL texts. The value equal
            // to UTGInspectionDAL.PipingSubcategoryId selects the 73 text, and any other value
            // selects the 71 text.
            string inspectionSql = subCategoryId == UTGInspectionDAL.PipingSubcategoryId
                ? @"UPDATE UTGInspections 
                                     SET IsDeleted = 1, 
                                         ModifiedOn = @ModifiedOn,
                                         ModifiedBy = @ModifiedBy,
                                         SyncStatus = 'NOT SYNCED'
                                     WHERE (UTGInspectionId = @UTGInspectionId OR SyncId = @SyncId) AND SubCategoryId = 73"
                : @"UPDATE UTGInspections 
                                     SET IsDeleted = 1, 
                                         ModifiedOn = @ModifiedOn,
                                         ModifiedBy = @ModifiedBy,
                                         SyncStatus = 'NOT SYNCED'
                                     WHERE (UTGInspectionId = @UTGInspectionId OR SyncId = @SyncId) AND SubCategoryId = 71";

            // Pictures are matched by UTGInspectionId, or by UTGItemMasterId when the server id is
            // zero, with no subcategory filter. Their SyncStatus is left as it was.
            string pictureSql = @"UPDATE UTG_InspectionItem_Pictures 
                                     SET IsDeleted = 1, 
                                         ModifiedOn = @ModifiedOn,
                                         ModifiedById = @ModifiedBy                                       
                                     WHERE (@UTGInspectionId <> 0 AND UTGInspectionId = @UTGInspectionId)
                                        OR (@UTGInspectionId = 0 AND UTGItemMasterId = @SyncId)";

            // One connection serves every item, and each statement is applied as soon as it runs.
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                // The pair key carries UTGInspectionId and the value carries SyncId, as built by
                // the two public wrappers.
                foreach (KeyValuePair<int, object> item in items)
                {
                    using (SQLiteCommand command = new SQLiteCommand(inspectionSql, connection))
                    {
                        command.Parameters.AddWithValue("@UTGInspectionId", item.Key);
                        command.Parameters.AddWithValue("@SyncId", item.Value);
                        // DateTime.Now is read separately for the header and the picture
                        // statement, so their ModifiedOn values can differ by a few ticks.
                        command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now);
                        command.Parameters.AddWithValue("@ModifiedBy", modifiedBy);
                        await command.ExecuteNonQueryAsync();
                    }

                    // Runs after the header update for the same item; the picture SQL does not use
                    // the subcategory, so pictures are matched only by the ids.
                    using (SQLiteCommand command = new SQLiteCommand(pictureSql, connection))
                    {
                        command.Parameters.AddWithValue("@UTGInspectionId", item.Key);
                        command.Parameters.AddWithValue("@SyncId", item.Value);
                        command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now);
                        command.Parameters.AddWithValue("@ModifiedBy", modifiedBy);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes only rows that are flagged IsDeleted = 1, have the given SyncId and are in the
        /// chosen subcategory. A SyncId that was never soft-deleted, or belongs to the other
        /// subcategory, is left in place.
        /// </summary>
        private static async Task RemoveSoftDeletedInspectionsAsync(IEnumerable<object> syncIds, int subCategoryId)
        {
            // As in SoftDeleteInspectionsAsync, the piping id selects 73 and any other value
            // selects 71.
            string deleteQuery = subCategoryId == UTGInspectionDAL.PipingSubcategoryId
                                            ? "DELETE FROM UTGInspections WHERE SyncId = @SyncId AND IsDeleted = 1 AND SubCategoryId = 73"
                                            : "DELETE FROM UTGInspections WHERE SyncId = @SyncId AND IsDeleted = 1 AND SubCategoryId = 71";

            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                // One DELETE per SyncId on the same connection, with no transaction, so rows
                // removed before a failure stay removed.
                foreach (object syncId in syncIds)
                {
                    using (var command = new SQLiteCommand(deleteQuery, connection))
                    {
                        command.Parameters.AddWithValue("@SyncId", syncId);
                        await command.ExecuteNonQueryAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Records the server reply for a header: sets 'SYNCED' and writes the server inspection id
        /// and certificate id onto the row with this SyncId.
        /// </summary>
        public static async Task MarkUtgInspectionSyncedAsync(object syncId, object inspectionId, object certId)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                // CertId is set only here; the piping variant below leaves it untouched.
                string updateQuery = @"UPDATE UTGInspections
                       SET SyncStatus = 'SYNCED',
                           UTGInspectionId = @UTGInspectionId,
                           CertId = @CertId
                       WHERE SyncId = @SyncId";

                using (var command = new SQLiteCommand(updateQuery, connection))
                {
                    command.Parameters.AddWithValue("@SyncId", syncId);
                    command.Parameters.AddWithValue("@UTGInspectionId", inspectionId);
                    command.Parameters.AddWithValue("@CertId", certId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Same as MarkUtgInspectionSyncedAsync without CertId.
        /// </summary>
        public static async Task MarkPipingInspectionSyncedAsync(object syncId, object inspectionId)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string updateQuery = @"UPDATE UTGInspections
                                                   SET SyncStatus = 'SYNCED',
                                                    UTGInspectionId = @UTGInspectionId
                                                   WHERE SyncId = @SyncId";

                using (var command = new SQLiteCommand(updateQuery, connection))
                {
                    command.Parameters.AddWithValue("@SyncId", syncId);
                    command.Parameters.AddWithValue("@UTGInspectionId", inspectionId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Marks a picture as sent and also copies the server inspection id onto it, so its
        /// UTGInspectionId lines up with its header after sync.
        /// </summary>
        public static async Task MarkPictureSyncedAsync(object syncId, object inspectionId)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string updateQuery = @"UPDATE UTG_InspectionItem_Pictures
                                                   SET SyncStatus = 'SYNCED',
                                                    UTGInspectionId = @UTGInspectionId
                                                   WHERE SyncId = @SyncId";

                using (var command = new SQLiteCommand(updateQuery, connection))
                {
                    command.Parameters.AddWithValue("@SyncId", syncId);
                    command.Parameters.AddWithValue("@UTGInspectionId", inspectionId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Resets a picture to 'NOT SYNCED' so it is sent again; nothing else on the row changes.
        /// </summary>
        public static async Task MarkPictureNotSyncedAsync(object syncId)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string updateQuery = @"UPDATE UTG_InspectionItem_Pictures
                                       SET SyncStatus = 'NOT SYNCED'
                                       WHERE SyncId = @SyncId";

                using (var command = new SQLiteCommand(updateQuery, connection))
                {
                    command.Parameters.AddWithValue("@SyncId", syncId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Like MarkPictureNotSyncedAsync, but also overwrites Comments with the given value.
        /// </summary>
        public static async Task MarkPipingPictureNotSyncedAsync(object syncId, object comments)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string updateQuery = @"UPDATE UTG_InspectionItem_Pictures
                                       SET SyncStatus = 'NOT SYNCED',
                                           Comments = @Comments
                                       WHERE SyncId = @SyncId";

                using (var command = new SQLiteCommand(updateQuery, connection))
                {
                    command.Parameters.AddWithValue("@Comments", comments);
                    command.Parameters.AddWithValue("@SyncId", syncId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// The caller sets both the delete flag and the status, so the same call can flag (1) or
        /// restore (0) a picture and choose the status text freely. ModifiedOn is always the local
        /// current time.
        /// </summary>
        public static async Task UpdatePictureSoftDeleteAsync(object syncId, int isDeleted, string syncStatus, object modifiedBy)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                string updateQuery = @"UPDATE UTG_InspectionItem_Pictures 
                              SET IsDeleted = @IsDeleted,                                 
                                  ModifiedOn = @ModifiedOn,
                                  ModifiedById = @ModifiedById,
                                  SyncStatus = @SyncStatus
                              WHERE SyncId = @SyncId";

                using (var command = new SQLiteCommand(updateQuery, connection))
                {
                    command.Parameters.AddWithValue("@IsDeleted", isDeleted);
                    command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now);
                    command.Parameters.AddWithValue("@ModifiedById", modifiedBy);
                    command.Parameters.AddWithValue("@SyncStatus", syncStatus);
                    command.Parameters.AddWithValue("@SyncId", syncId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// After the server accepts a header, copies its server id onto the header, its
        /// measurements and its pictures, all found through the same local key. The steps run in
        /// order on one connection with no transaction, so if a later step throws, the earlier
        /// updates stay applied. Unlike UpdateServerIdBySyncKeyAsync, there is no guard against a
        /// zero or negative entityId.
        /// </summary>
        public static async Task UpdateSyncedUtgIdsAsync(int syncId, int entityId)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                // 1. Unificar Cabecera UTG (UTGInspections)
                string updateQuery = @"UPDATE UTGInspections SET UTGInspectionId = @entityId WHERE SyncId = @syncid";
                // Header row: matched by its own SyncId.
                using (var command = new SQLiteCommand(updateQuery, connection))
                {
                    command.Parameters.AddWithValue("@entityId", entityId);
                    command.Parameters.AddWithValue("@syncid", syncId);
                    await command.ExecuteNonQueryAsync();
                }

                // 2. Unificar Medidas UTG (UTGMeasurement)
                string updateMQuery = @"UPDATE UTGMeasurement SET UTGInspectionId = @entityId WHERE LocalUTGInspectionId = @syncid";
                // Measurements: matched by LocalUTGInspectionId, which holds the header's SyncId.
                using (var command = new SQLiteCommand(updateMQuery, connection))
                {
                    command.Parameters.AddWithValue("@entityId", entityId);
                    command.Parameters.AddWithValue("@syncid", syncId);
                    await command.ExecuteNonQueryAsync();
                }

                // 3. Unificar Croquis UTG (UTG_InspectionItem_Pictures)
                string updatePicturesQuery = @"UPDATE UTG_InspectionItem_Pictures SET UTGInspectionId = @entityId WHERE UTGItemMasterId = @syncid";
                // Pictures: matched by UTGItemMasterId, which holds the header's SyncId. This is
                // the same link that DeletePicturesForMasterAsync and the soft delete use.
                using (var command = new SQLiteCommand(updatePicturesQuery, connection))
                {
                    command.Parameters.AddWithValue("@entityId", entityId);
                    command.Parameters.AddWithValue("@syncid", syncId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Piping version of UpdateSyncedUtgIdsAsync. It updates the header and its pictures but
        /// has no measurement step, and it also runs without a transaction or an id guard.
        /// </summary>
        public static async Task UpdateSyncedPipingIdsAsync(int syncId, int entityId)
        {
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();

                // 1. Unificar Cabecera Piping (UTGInspections)
                string updateQuery = @"UPDATE UTGInspections SET UTGInspectionId = @entityId WHERE SyncId = @syncid";
                using (var command = new SQLiteCommand(updateQuery, connection))
                {
                    command.Parameters.AddWithValue("@entityId", entityId);
                    command.Parameters.AddWithValue("@syncid", syncId);
                    await command.ExecuteNonQueryAsync();
                }

                // 2. Unificar Fotos del UTG (UTG_InspectionItem_Pictures)
                string updatePicturesQuery = @"UPDATE UTG_InspectionItem_Pictures SET UTGInspectionId = @entityId WHERE UTGItemMasterId = @syncid";
                // Pictures are found by UTGItemMasterId equal to the header's SyncId, as in the
                // other variant.
                using (var command = new SQLiteCommand(updatePicturesQuery, connection))
                {
                    command.Parameters.AddWithValue("@entityId", entityId);
                    command.Parameters.AddWithValue("@syncid", syncId);
                    await command.ExecuteNonQueryAsync();
                }
            }
        }
    }
}
