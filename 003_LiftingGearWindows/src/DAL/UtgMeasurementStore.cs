/*
 * Reads and writes UTG measurement rows in the UTGMeasurement table of the local SQLite database.
 * Both insert paths first pass the measurement through EnsureLocalMeasurementAudit, which fills
 * missing audit fields and aligns SerialNumber with PointNPosition; the two update paths skip that
 * step and write the object's fields as they stand. Updates find the row either by its local row
 * id (LocalUTGMeasurementId) or by its SyncId. Deletion comes in two forms: a hard delete that
 * removes rows inside one transaction, and a soft delete that flags rows one by one and marks them
 * 'NOT SYNCED'.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using LiftingGear_Windows.Models;
using VelteVel.APIResponses;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Stateless static store: every method builds its own SQL and parameters, so callers can use
    /// any method in any order without setup beyond a configured DataAccess connection.
    /// </summary>
    public static class UtgMeasurementStore
    {
        /// <summary>
        /// Mutates the caller's measurement in place so the values written by the inserts match
        /// what the caller still holds afterwards.
        /// </summary>
        private static void EnsureLocalMeasurementAudit(VelteVel.APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement measurement)
        {
            // A null measurement is left alone here; the inserts would then fail when they read
            // its properties for the parameter list.
            if (measurement == null) return;
            // The login user id is taken from GetLoginParameter first and falls back to
            // LoginModel.ID only when the first is null, empty or whitespace.
            string currentUserId = GetLoginParameter.UserId;
            if (string.IsNullOrWhiteSpace(currentUserId))
                currentUserId = VelteVel.Classes.LoginModel.ID;
            // An unset DateTime is DateTime.MinValue (year 1), so any date in year 1 counts as
            // missing and is replaced with the local current time.
            if (measurement.CreatedOn == DateTime.MinValue || measurement.CreatedOn.Year <= 1)
                measurement.CreatedOn = DateTime.Now;
            if (measurement.ModifiedOn == DateTime.MinValue || measurement.ModifiedOn.Year <= 1)
                measurement.ModifiedOn = DateTime.Now;
            if (string.IsNullOrWhiteSpace(measurement.CreatedBy))
                measurement.CreatedBy = currentUserId;
            // CreatedBy was filled just above unless the user id was blank, so ModifiedBy normally
            // copies CreatedBy; for example, CreatedBy "u7" already set and ModifiedBy empty gives
            // ModifiedBy "u7", not the current user.
            if (string.IsNullOrWhiteSpace(measurement.ModifiedBy))
                measurement.ModifiedBy = string.IsNullOrWhiteSpace(measurement.CreatedBy) ? currentUserId : measurement.CreatedBy;
            // SerialNumber wins when it has text; otherwise PointNPosition is used, and both
            // properties end up holding the same value (possibly null or blank if both were
            // empty).
            string serialNumber = !string.IsNullOrWhiteSpace(measurement.SerialNumber)
                ? measurement.SerialNumber
                : measurement.PointNPosition;
            measurement.SerialNumber = serialNumber;
            measurement.PointNPosition = serialNumber;
        }

        /// <summary>
        /// Inserts a measurement whose parent inspection may only exist locally: the server
        /// inspection id comes from the measurement itself, while the local inspection link and the
        /// measurement's SyncId come from the caller.
        /// </summary>
        public static void InsertForNewInspection(
            VelteVel.APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement measurement,
            string localInspectionSyncId,
            string measurementSyncId)
        {
            // Must run before the parameter list is built, because the audit fields and
            // PointNPosition bound below are the values this call fills in.
            EnsureLocalMeasurementAudit(measurement);
            string insertQuery = @"
INSERT INTO UTGMeasurement 
(UTGInspectionId,LocalUTGInspectionId, PointNPosition, TNominal, LastThickness, CurrentThickness, 
 MinThickness, Difference, CorrosionRate, RemainingLife, PreviousMeasureDate, CurrentMeasureDate, Laudo, DesignLife, SEC, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncId) 
VALUES 
(@UTGInspectionId,@LocalUTGInspectionId, @PointNPosition, @TNominal, @LastThickness, @CurrentThickness, 
 @MinThickness, @Difference, @CorrosionRate, @RemainingLife, @PreviousMeasureDate, @CurrentMeasureDate, @Laudo, @DesignLife, @SEC, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncId);";
            // Nullable fields are cast to object so a null becomes DBNull.Value and is stored as
            // SQL NULL. The non-nullable numeric fields are bound directly.
            List<SQLiteParameter> sqlParams = new List<SQLiteParameter>
            {
                new SQLiteParameter("@UTGInspectionId", measurement.UTGInspectionId),
                new SQLiteParameter("@LocalUTGInspectionId", localInspectionSyncId),
                new SQLiteParameter("@PointNPosition", measurement.PointNPosition),
                new SQLiteParameter("@TNominal", measurement.TNominal),
                new SQLiteParameter("@LastThickness", measurement.LastThickness),
                new SQLiteParameter("@CurrentThickness", measurement.CurrentThickness),
                new SQLiteParameter("@MinThickness", measurement.MinThickness),
                new SQLiteParameter("@Difference", measurement.Difference),
                new SQLiteParameter("@CorrosionRate", measurement.CorrosionRate),
                new SQLiteParameter("@RemainingLife", measurement.RemainingLife),
                new SQLiteParameter("@PreviousMeasureDate", (object)measurement.PreviousMeasureDate ?? DBNull.Value),
                new SQLiteParameter("@CurrentMeasureDate", (object)measurement.CurrentMeasureDate ?? DBNull.Value),
                new SQLiteParameter("@Laudo", (object)measurement.Laudo ?? DBNull.Value),
                new SQLiteParameter("@DesignLife", (object)measurement.DesignLife ?? DBNull.Value),
                new SQLiteParameter("@SEC", (object)measurement.SEC ?? DBNull.Value),
                new SQLiteParameter("@CreatedOn", measurement.CreatedOn),
                new SQLiteParameter("@ModifiedOn", measurement.ModifiedOn),
                new SQLiteParameter("@CreatedBy", measurement.CreatedBy),
                new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy),
                new SQLiteParameter("@SyncId", measurementSyncId)
            };
            // Execution, connection handling and error reporting are left to
            // DataAccess.ExecuteSQLParameterized; this method returns nothing and does not read
            // back the new row's id.
            DataAccess.ExecuteSQLParameterized(insertQuery, sqlParams);
        }

        /// <summary>
        /// Same insert as InsertForNewInspection, except the UTGInspectionId column takes the
        /// inspectionId argument rather than the measurement's own UTGInspectionId, which is
        /// ignored.
        /// </summary>
        public static void InsertForExistingInspection(
            VelteVel.APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement measurement,
            int inspectionId,
            string localInspectionSyncId,
            string measurementSyncId)
        {
            // Fills audit fields and aligns SerialNumber and PointNPosition on the caller's object
            // before they are bound as parameters.
            EnsureLocalMeasurementAudit(measurement);
            string insertQuery = @"
            INSERT INTO UTGMeasurement 
            (UTGInspectionId, LocalUTGInspectionId, PointNPosition, TNominal, LastThickness, CurrentThickness, 
             MinThickness, Difference, CorrosionRate, RemainingLife, PreviousMeasureDate, CurrentMeasureDate, Laudo, DesignLife, SEC, CreatedOn, ModifiedOn, CreatedBy, ModifiedBy, SyncId) 
            VALUES 
            (@UTGInspectionId, @LocalUTGInspectionId, @PointNPosition, @TNominal, @LastThickness, @CurrentThickness, 
             @MinThickness, @Difference, @CorrosionRate, @RemainingLife, @PreviousMeasureDate, @CurrentMeasureDate, @Laudo, @DesignLife, @SEC, @CreatedOn, @ModifiedOn, @CreatedBy, @ModifiedBy, @SyncId);";
            // The only binding that differs from the new-inspection insert is @UTGInspectionId,
            // taken from the inspectionId argument.
            List<SQLiteParameter> sqlParams = new List<SQLiteParameter>
            {
                new SQLiteParameter("@UTGInspectionId", inspectionId),
                new SQLiteParameter("@LocalUTGInspectionId", localInspectionSyncId),
                new SQLiteParameter("@PointNPosition", measurement.PointNPosition),
                new SQLiteParameter("@TNominal", measurement.TNominal),
                new SQLiteParameter("@LastThickness", measurement.LastThickness),
                new SQLiteParameter("@CurrentThickness", measurement.CurrentThickness),
                new SQLiteParameter("@MinThickness", measurement.MinThickness),
                new SQLiteParameter("@Difference", measurement.Difference),
                new SQLiteParameter("@CorrosionRate", measurement.CorrosionRate),
                new SQLiteParameter("@RemainingLife", measurement.RemainingLife),
                new SQLiteParameter("@PreviousMeasureDate", (object)measurement.PreviousMeasureDate ?? DBNull.Value),
                new SQLiteParameter("@CurrentMeasureDate", (object)measurement.CurrentMeasureDate ?? DBNull.Value),
                new SQLiteParameter("@Laudo", (object)measurement.Laudo ?? DBNull.Value),
                new SQLiteParameter("@DesignLife", (object)measurement.DesignLife ?? DBNull.Value),
                new SQLiteParameter("@SEC", (object)measurement.SEC ?? DBNull.Value),
                new SQLiteParameter("@CreatedOn", measurement.CreatedOn),
                new SQLiteParameter("@ModifiedOn", measurement.ModifiedOn),
                new SQLiteParameter("@CreatedBy", measurement.CreatedBy),
                new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy),
                new SQLiteParameter("@SyncId", measurementSyncId)
            };
            // Runs as a single statement through DataAccess; no transaction spans several
            // measurements inserted one after another.
            DataAccess.ExecuteSQLParameterized(insertQuery, sqlParams);
        }

        /// <summary>
        /// Overwrites every data and audit column of the row whose LocalUTGMeasurementId matches
        /// the measurement's, and re-links it to localInspectionSyncId. SyncId is not changed. No
        /// audit defaults are applied, so a blank CreatedBy or a MinValue date on the object is
        /// written as is.
        /// </summary>
        public static void UpdateByLocalId(
            VelteVel.APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement measurement,
            string localInspectionSyncId)
        {
            // CreatedOn and CreatedBy are in the SET list too, so the stored creation audit is
            // replaced by whatever the object carries.
            string updateQuery = @"
            UPDATE UTGMeasurement
            SET
                UTGInspectionId = @UTGInspectionId,
                PointNPosition = @PointNPosition,
                TNominal = @TNominal,
                LastThickness = @LastThickness,
                CurrentThickness = @CurrentThickness,
                MinThickness = @MinThickness,
                Difference = @Difference,
                CorrosionRate = @CorrosionRate,
                RemainingLife = @RemainingLife,
                PreviousMeasureDate = @PreviousMeasureDate,
                CurrentMeasureDate = @CurrentMeasureDate,
                Laudo = @Laudo,
                DesignLife = @DesignLife,
                SEC = @SEC,
                CreatedOn = @CreatedOn,
                ModifiedOn = @ModifiedOn,
                CreatedBy = @CreatedBy,
                ModifiedBy = @ModifiedBy,
                LocalUTGInspectionId = @LocalUTGInspectionId
                WHERE LocalUTGMeasurementId = @LocalUTGMeasurementId;";
            // Parameters are matched to the query by name, so their order here need not follow the
            // column order in the SQL.
            List<SQLiteParameter> sqlParams = new List<SQLiteParameter>
            {
                new SQLiteParameter("@LocalUTGMeasurementId", measurement.LocalUTGMeasurementId),
                new SQLiteParameter("@UTGInspectionId", measurement.UTGInspectionId),
                new SQLiteParameter("@LocalUTGInspectionId", localInspectionSyncId),
                new SQLiteParameter("@PointNPosition", measurement.PointNPosition),
                new SQLiteParameter("@TNominal", measurement.TNominal),
                new SQLiteParameter("@LastThickness", measurement.LastThickness),
                new SQLiteParameter("@CurrentThickness", measurement.CurrentThickness),
                new SQLiteParameter("@MinThickness", measurement.MinThickness),
                new SQLiteParameter("@Difference", measurement.Difference),
                new SQLiteParameter("@CorrosionRate", measurement.CorrosionRate),
                new SQLiteParameter("@RemainingLife", measurement.RemainingLife),
                new SQLiteParameter("@PreviousMeasureDate", (object)measurement.PreviousMeasureDate ?? DBNull.Value),
                new SQLiteParameter("@CurrentMeasureDate", (object)measurement.CurrentMeasureDate ?? DBNull.Value),
                new SQLiteParameter("@Laudo", (object)measurement.Laudo ?? DBNull.Value),
                new SQLiteParameter("@DesignLife", (object)measurement.DesignLife ?? DBNull.Value),
                new SQLiteParameter("@SEC", (object)measurement.SEC ?? DBNull.Value),
                new SQLiteParameter("@CreatedOn", measurement.CreatedOn),
                new SQLiteParameter("@ModifiedOn", measurement.ModifiedOn),
                new SQLiteParameter("@CreatedBy", measurement.CreatedBy),
                new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy),
                new SQLiteParameter("@UTGMeasurementId", measurement.UTGMeasurementId)
            };
            // If no row has that LocalUTGMeasurementId, the statement changes nothing and no error
            // arises here.
            DataAccess.ExecuteSQLParameterized(updateQuery, sqlParams);
        }

        /// <summary>
        /// Overwrites the data and audit columns of the row whose SyncId matches
        /// measurement.SyncId. LocalUTGInspectionId and the local row id are left untouched, so the
        /// row stays linked to its current local inspection.
        /// </summary>
        public static void UpdateBySyncId(
            VelteVel.APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement measurement)
        {
            // Keyed on SyncId, so if several rows shared one SyncId, every one of them would
            // receive these values.
            string updateQuery = @"
                                    UPDATE UTGMeasurement
                                    SET
                                        UTGInspectionId = @UTGInspectionId,
                                        PointNPosition = @PointNPosition,
                                        TNominal = @TNominal,
                                        LastThickness = @LastThickness,
                                        CurrentThickness = @CurrentThickness,
                                        MinThickness = @MinThickness,
                                        Difference = @Difference,
                                        CorrosionRate = @CorrosionRate,
                                        RemainingLife = @RemainingLife,
                                        PreviousMeasureDate = @PreviousMeasureDate,
                                        CurrentMeasureDate = @CurrentMeasureDate,
                                        Laudo = @Laudo,
                                        DesignLife = @DesignLife,
                                        SEC = @SEC,
                                        CreatedOn = @CreatedOn,
                                        ModifiedOn = @ModifiedOn,
                                        CreatedBy = @CreatedBy,
                                        ModifiedBy = @ModifiedBy
                                    WHERE SyncId = @SyncId;";
            // No @LocalUTGInspectionId is bound because the query does not set that column.
            List<SQLiteParameter> sqlParams = new List<SQLiteParameter>
            {
                new SQLiteParameter("@UTGInspectionId", measurement.UTGInspectionId),
                new SQLiteParameter("@PointNPosition", measurement.PointNPosition),
                new SQLiteParameter("@TNominal", measurement.TNominal),
                new SQLiteParameter("@LastThickness", measurement.LastThickness),
                new SQLiteParameter("@CurrentThickness", measurement.CurrentThickness),
                new SQLiteParameter("@MinThickness", measurement.MinThickness),
                new SQLiteParameter("@Difference", measurement.Difference),
                new SQLiteParameter("@CorrosionRate", measurement.CorrosionRate),
                new SQLiteParameter("@RemainingLife", measurement.RemainingLife),
                new SQLiteParameter("@PreviousMeasureDate", (object)measurement.PreviousMeasureDate ?? DBNull.Value),
                new SQLiteParameter("@CurrentMeasureDate", (object)measurement.CurrentMeasureDate ?? DBNull.Value),
                new SQLiteParameter("@Laudo", (object)measurement.Laudo ?? DBNull.Value),
                new SQLiteParameter("@DesignLife", (object)measurement.DesignLife ?? DBNull.Value),
                new SQLiteParameter("@SEC", (object)measurement.SEC ?? DBNull.Value),
                new SQLiteParameter("@CreatedOn", measurement.CreatedOn),
                new SQLiteParameter("@ModifiedOn", measurement.ModifiedOn),
                new SQLiteParameter("@CreatedBy", measurement.CreatedBy),
                new SQLiteParameter("@ModifiedBy", measurement.ModifiedBy),
                new SQLiteParameter("@SyncId", measurement.SyncId)
            };
            // A SyncId with no matching row leaves the table unchanged.
            DataAccess.ExecuteSQLParameterized(updateQuery, sqlParams);
        }

        #region Hard And Soft Delete

        /// <summary>
        /// Removes each given measurement's row by LocalUTGMeasurementId. All deletes share one
        /// transaction, so either every row goes or, on any failure, none do.
        /// </summary>
        public static async Task HardDeleteAsync(IEnumerable<VelteVel.APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement> measurements)
        {
            // Any failure, including opening the connection, is rethrown as a plain Exception that
            // carries only the original message behind a fixed prefix.
            try
            {
                // Opens its own connection from DataAccess's connection string instead of going
                // through ExecuteSQLParameterized, so it can hold a transaction across several
                // commands.
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    // Disposing the transaction without a Commit rolls it back, which is what
                    // undoes earlier deletes if a later one throws.
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        // An empty sequence commits an empty transaction and deletes nothing; a
                        // null sequence throws and is reported through the catch below.
                        foreach (var measurement in measurements)
                        {
                            string deleteQuery = @"DELETE FROM UTGMeasurement WHERE LocalUTGMeasurementId = @LocalUTGMeasurementId";
                            
                            using (var command = new SQLiteCommand(deleteQuery, connection, transaction))
                            {
                                // Rows are matched only by local id, so a measurement with no
                                // local row id removes nothing.
                                command.Parameters.AddWithValue("@LocalUTGMeasurementId", measurement.LocalUTGMeasurementId);
                                await command.ExecuteNonQueryAsync();
                            }
                        }
                        // Reached only after every delete in the loop has succeeded.
                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                // The new exception keeps the original message text but is not linked to the
                // caught exception as its inner exception.
                throw new Exception("Error hard deleting UTG measurements from database: " + ex.Message);
            }
        }

        /// <summary>
        /// Marks each measurement as deleted instead of removing it, stamping ModifiedOn and
        /// ModifiedBy and setting SyncStatus to 'NOT SYNCED'. There is no transaction, so each
        /// update stands on its own and a failure part way leaves the earlier rows already flagged.
        /// </summary>
        public static async Task SoftDeleteAsync(IEnumerable<VelteVel.APIResponses.UTG_Item_InspectionsResponse.UTGMeasurement> measurements, object modifiedBy)
        {
            try
            {
                // Uses its own connection like HardDeleteAsync, but every update commits as soon
                // as it runs.
                using (SQLiteConnection connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    
                    // An empty sequence opens the connection and updates nothing.
                    foreach (var measurement in measurements)
                    {
                        // A row matches by either id, so a measurement known to the server
                        // (UTGMeasurementId) or only locally (LocalUTGMeasurementId) is flagged; a
                        // row matching both ids is still updated once.
                        string updateQuery = @"UPDATE UTGMeasurement 
                                     SET IsDeleted = 1, 
                                         ModifiedOn = @ModifiedOn,
                                         ModifiedBy = @ModifiedBy,
                                         SyncStatus = 'NOT SYNCED'
                                     WHERE (UTGMeasurementId = @UTGMeasurementId OR LocalUTGMeasurementId = @LocalUTGMeasurementId)";
                        
                        using (var command = new SQLiteCommand(updateQuery, connection))
                        {
                            // Both ids are always bound; an unset id only matches a row whose
                            // column holds that same value.
                            command.Parameters.AddWithValue("@UTGMeasurementId", measurement.UTGMeasurementId);
                            command.Parameters.AddWithValue("@LocalUTGMeasurementId", measurement.LocalUTGMeasurementId);
                            // The timestamp is taken per row, so rows in one call can get slightly
                            // different ModifiedOn values.
                            command.Parameters.AddWithValue("@ModifiedOn", DateTime.Now);
                            // modifiedBy is an object and is bound as is; a null here is passed to
                            // AddWithValue unchanged.
                            command.Parameters.AddWithValue("@ModifiedBy", modifiedBy);
                            
                            await command.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows updated before the failure stay flagged, because no transaction rolls them
                // back.
                throw new Exception("Error soft deleting UTG measurements in database: " + ex.Message);
            }
        }
        #endregion
    }
}
