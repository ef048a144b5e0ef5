/*
 * Static helpers that save a piping visual inspection row and its UTG thickness measurements to
 * local storage. They also prepare new rows and copies, hand out SyncIds by taking the highest
 * local value plus one, create and delete picture records, and send inspections and pictures to
 * the server. SaveLocal chooses an insert or update path from UTGInspectionId and the
 * isAdding/isEditing flags. SendInspectionAsync has to succeed first, because UploadPicturesAsync
 * needs the server id it returns; when that id is zero or there is no connection, the pictures are
 * marked as not synced. Measurement and picture handling is shared with
 * UTGItemInspectionEditViewModel.
 */
using Newtonsoft.Json;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using static VelteVel.APIResponses.PipeVisual_Inspection_Response;
using VelteVel.APIResponses;
using static VelteVel.APIResponses.UTG_Item_InspectionsResponse;
using VelteVel.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using DataAccess = LiftingGear_Windows.DAL.DataAccess;
using LoginModel = VelteVel.Classes.LoginModel;

namespace LiftingGear_Windows.ViewModels.NDTSection
{
    public class PipingVisualEditViewModel : BaseViewModel
    {
        /// <summary>
        /// These three wrappers send a row to the store by different keys: Insert for a brand-new
        /// row, UpdateBySyncId for a row that only exists locally, and UpdateByInspectionId once
        /// the server has assigned UTGInspectionId.
        /// </summary>
        public static void InsertInspection(Pipe_Visual_Inspections row) => PipingInspectionStore.Insert(row);
        public static void UpdateInspectionBySyncId(Pipe_Visual_Inspections row) => PipingInspectionStore.UpdateBySyncId(row);
        public static void UpdateInspectionById(Pipe_Visual_Inspections row) => PipingInspectionStore.UpdateByInspectionId(row);
        /// <summary>
        /// A null row is ignored. With UTGInspectionId 0, isAdding inserts the row and its
        /// measurements, and isEditing updates by SyncId. If neither flag is set, nothing is
        /// written. A nonzero id always takes the synced path. One measurement SyncId is computed
        /// per save and passed to whichever measurement method runs.
        /// </summary>
        public static void SaveLocal(Pipe_Visual_Inspections row, bool isAdding, bool isEditing)
        {
            if (row == null) return;
            // An empty list is created so the measurement calls below never receive null.
            if (row.UTGMeasurements == null) row.UTGMeasurements = new ObservableCollection<UTGMeasurement>();
            // Reading-point fields are aligned before any measurement is written, so the stored
            // rows carry the synced values.
            SyncReadingPointFields(row.UTGMeasurements);
            string measurementSyncId = NextMeasurementSyncId();
            if (row.UTGInspectionId == 0)
            {
                if (isAdding)
                {
                    InsertInspection(row);
                    UTGItemInspectionEditViewModel.InsertMeasurementsForNewInspection(row.UTGMeasurements, row.SyncId, measurementSyncId);
                }
                else if (isEditing)
                {
                    UpdateInspectionBySyncId(row);
                    UTGItemInspectionEditViewModel.SaveMeasurementsForLocalEdit(row.UTGMeasurements, row.UTGInspectionId, row.SyncId, measurementSyncId);
                }
            }
            else
            {
                UpdateInspectionById(row);
                SaveMeasurementsForSyncedInspection(row.UTGMeasurements, row.UTGInspectionId, row.SyncId, measurementSyncId);
            }
        }
        /// <summary>
        /// Every measurement gets ModifiedOn/ModifiedBy stamped. One with neither a server id nor a
        /// local id is new and is inserted under the server-backed inspection. Its creation stamps
        /// are filled only when unset, and CreatedOn equal to DateTime.MinValue counts as unset.
        /// Otherwise a local id takes precedence over the SyncId for choosing the update key.
        /// </summary>
        private static void SaveMeasurementsForSyncedInspection(IEnumerable<UTGMeasurement> measurements, int inspectionId, string inspectionSyncId, string measurementSyncId)
        {
            if (measurements == null) return;
            foreach (UTGMeasurement measurement in measurements)
            {
                measurement.ModifiedOn = DateTime.Now;
                measurement.ModifiedBy = LoginModel.ID;
                if (measurement.UTGMeasurementId == 0 && measurement.LocalUTGMeasurementId == 0)
                {
                    if (measurement.CreatedOn == DateTime.MinValue) measurement.CreatedOn = DateTime.Now;
                    if (string.IsNullOrEmpty(measurement.CreatedBy)) measurement.CreatedBy = LoginModel.ID;
                    UtgMeasurementStore.InsertForExistingInspection(measurement, inspectionId, inspectionSyncId, measurementSyncId);
                    continue;
                }
                if (measurement.LocalUTGMeasurementId != 0) UtgMeasurementStore.UpdateByLocalId(measurement, inspectionSyncId);
                else UtgMeasurementStore.UpdateBySyncId(measurement);
            }
        }
        /// <summary>
        /// Returns the highest UTGMeasurement SyncId, cast to integer, plus one, as a string; for
        /// example, a maximum of 41 gives "42". An empty table (NULL result), an unparsable value
        /// or any exception gives "1", and the exception is only written to the console.
        /// </summary>
        private static string NextMeasurementSyncId()
        {
            try
            {
                object scalar = DataAccess.ExecuteScalar("SELECT MAX(CAST(SyncId AS INTEGER)) FROM UTGMeasurement");
                if (scalar != null && scalar != DBNull.Value && long.TryParse(scalar.ToString(), out long maxSyncId))
                {
                    return (maxSyncId + 1L).ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting next measurement SyncId: " + ex.Message);
            }
            return "1";
        }
        /// <summary>
        /// A null row is ignored. Each of the seven date fields is normalised so DateTime.MinValue
        /// becomes null, and a missing measurement list is replaced with an empty one.
        /// </summary>
        public static void PrepareRow(Pipe_Visual_Inspections row)
        {
            if (row == null) return;
            row.Insp_Date = BlankDate(row.Insp_Date);
            row.Next_Insp_Date = BlankDate(row.Next_Insp_Date);
            row.Insp_Start_Date = BlankDate(row.Insp_Start_Date);
            row.Insp_End_Date = BlankDate(row.Insp_End_Date);
            row.CalibrationDate = BlankDate(row.CalibrationDate);
            row.RevisionDate = BlankDate(row.RevisionDate);
            row.DeadlineForUTM = BlankDate(row.DeadlineForUTM);
            if (row.UTGMeasurements == null) row.UTGMeasurements = new ObservableCollection<UTGMeasurement>();
        }
        /// <summary>
        /// Null or DateTime.MinValue becomes null; any other value is returned unchanged.
        /// </summary>
        private static DateTime? BlankDate(DateTime? value) => value.HasValue && value.Value != DateTime.MinValue ? value : null;
        public static Task UpdateInspectionServerId(int syncId, int entityId) => UtgInspectionStore.UpdateServerIdAsync(syncId, entityId);
        public static Task UpdatePictureServerId(int syncId, int entityId) => UtgInspectionStore.UpdatePictureServerIdAsync(syncId, entityId);
        public static Task DeletePictureByPath(string picturePath) => UtgInspectionStore.DeletePictureByPathAsync(picturePath);
        public static Task DeletePictureBySyncId(string syncId) => UtgInspectionStore.DeletePictureBySyncIdAsync(syncId);
        /// <summary>
        /// A PictureId of 0 means the picture has no server id yet, so it is deleted by SyncId;
        /// otherwise it is deleted by PictureId.
        /// </summary>
        public static Task DeleteLocalPicture(UTG_InspectionItems_Pictures picture)
        {
            return picture.PictureId == 0
                ? UtgInspectionStore.DeletePictureBySyncIdAsync(picture.SyncId)
                : UtgInspectionStore.DeletePictureByPictureIdAsync(picture.PictureId);
        }
        public static Task MarkInspectionSynced(object syncId, object inspectionId) => UtgInspectionStore.MarkPipingInspectionSyncedAsync(syncId, inspectionId);
        public static Task MarkPictureSynced(object syncId, object inspectionId) => UtgInspectionStore.MarkPictureSyncedAsync(syncId, inspectionId);
        public static Task MarkPictureNotSynced(object syncId, object comments) => UtgInspectionStore.MarkPipingPictureNotSyncedAsync(syncId, comments);
        public static Task UpdatePictureSoftDelete(object syncId, int isDeleted, string syncStatus, object modifiedBy) => UtgInspectionStore.UpdatePictureSoftDeleteAsync(syncId, isDeleted, syncStatus, modifiedBy);
        public static bool SerialNumberExists(string serialNumber) => UTGItemInspectionEditViewModel.SerialNumberExists(serialNumber);
        /// <summary>
        /// Resets UTGInspectionId to 0 so SaveLocal treats the row as not yet on the server, gives
        /// it a fresh SyncId, and sets both creator and modifier to userId with both timestamps at
        /// now. A null row throws NullReferenceException at the first assignment.
        /// </summary>
        public static void PrepareNewInspection(Pipe_Visual_Inspections row, string userId, int jobNo)
        {
            row.SyncId = NextInspectionSyncId();
            row.UTGInspectionId = 0;
            row.CreatedBy = userId;
            row.ModifiedBy = userId;
            row.CreatedOn = DateTime.Now;
            row.ModifiedOn = DateTime.Now;
            row.SubcategoryId = UTGInspectionDAL.PipingSubcategoryId;
            row.JobNo = jobNo;
        }
        /// <summary>
        /// The JSON round-trip gives a deep copy that shares no object references with the source.
        /// The copy then gets a new SyncId, id 0, a blank serial number and no measurements, so
        /// only the header fields carry over. A null source returns null.
        /// </summary>
        public static Pipe_Visual_Inspections CopyForNew(Pipe_Visual_Inspections source)
        {
            if (source == null) return null;
            Pipe_Visual_Inspections row = JsonConvert.DeserializeObject<Pipe_Visual_Inspections>(JsonConvert.SerializeObject(source));
            row.SyncId = NextInspectionSyncId();
            row.UTGInspectionId = 0;
            row.SerialNumber = string.Empty;
            row.UTGMeasurements = new ObservableCollection<UTGMeasurement>();
            return row;
        }
        /// <summary>
        /// Same highest-plus-one rule on UTGInspections, but without a try/catch, so database
        /// exceptions reach the caller; NULL or an unparsable value gives "1".
        /// </summary>
        public static string NextInspectionSyncId()
        {
            object scalar = DataAccess.ExecuteScalar("SELECT MAX(CAST(SyncId AS INTEGER)) FROM UTGInspections");
            return scalar != null && scalar != DBNull.Value && long.TryParse(scalar.ToString(), out long maxSyncId)
                ? (maxSyncId + 1L).ToString()
                : "1";
        }
        /// <summary>
        /// Task-returning wrappers whose query runs synchronously on the calling thread; the result
        /// is wrapped with Task.FromResult.
        /// </summary>
        public static Task<int> NextPictureSyncIdAsync() => Task.FromResult(NextNumericSyncId("UTG_InspectionItem_Pictures"));
        public static Task<int> NextInspectionSyncIdAsync() => Task.FromResult(NextNumericSyncId("UTGInspections"));
        /// <summary>
        /// PictureId 0 marks the new record as local only. For sketches, the record passed to
        /// InsertLocalPictureAsync carries the comment run through WithSketchMark. Comments is then
        /// reset to the plain text, so the returned object shows the unmarked comment. A null
        /// comment becomes empty.
        /// </summary>
        public static async Task<UTG_InspectionItems_Pictures> CreateLocalPictureAsync(string fileName, string comment, int inspectionId, int itemMasterId, bool isSketch = false)
        {
            int newSyncId = await NextPictureSyncIdAsync();
            var pic = new UTG_InspectionItems_Pictures()
            {
                SyncId = newSyncId.ToString(),
                PictureId = 0,
                PicturePath = fileName,
                Picture = Path.GetFileName(fileName),
                UTGInspectionId = inspectionId,
                ImageBase64 = await ReadImageBase64Async(fileName),
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now,
                ThumbnailPath = string.Empty,
                CreatedById = LoginModel.ID,
                ModifiedById = LoginModel.ID,
                Comments = isSketch ? UTGItemPictureDAL.WithSketchMark(comment ?? string.Empty) : comment ?? string.Empty,
                IsSketch = isSketch,
                UTGItemMasterId = itemMasterId
            };
            await UtgInspectionStore.InsertLocalPictureAsync(pic);
            pic.Comments = comment ?? string.Empty;
            return pic;
        }
        /// <summary>
        /// Reads the whole file into a buffer sized to the file length and returns it as base64.
        /// Any error, such as a missing file, is written to the console and returns null, so
        /// ImageBase64 can be null.
        /// </summary>
        private static async Task<string> ReadImageBase64Async(string imagePath)
        {
            try
            {
                using (var fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, useAsync: true))
                {
                    byte[] imageBytes = new byte[fileStream.Length];
                    await fileStream.ReadAsync(imageBytes, 0, imageBytes.Length);
                    return Convert.ToBase64String(imageBytes);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error converting image to Base64: " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Integer form of the highest-plus-one rule; a maximum of 7 gives 8, and an empty table
        /// gives 1. tableName is concatenated into the query, so it must name a table with a SyncId
        /// column.
        /// </summary>
        private static int NextNumericSyncId(string tableName)
        {
            object scalar = DataAccess.ExecuteScalar("SELECT MAX(CAST(SyncId AS INT)) FROM " + tableName);
            return scalar != null && scalar != DBNull.Value && int.TryParse(scalar.ToString(), out int maxSyncId) ? maxSyncId + 1 : 1;
        }
        /// <summary>
        /// The single-item sync runs on a thread-pool thread. It succeeds only if the result list
        /// is non-empty, its first entry reports no error, and EntityId parses to a positive
        /// number. In that case the server id is stored locally, pictures are stamped with the
        /// parent id, the row is marked synced and gets the server id. Every other outcome,
        /// including exceptions (logged to the console), returns 0.
        /// </summary>
        public static async Task<int> SendInspectionAsync(Pipe_Visual_Inspections row)
        {
            try
            {
                UTGInspectionModel model = ToInspectionModel(row);
                List<SyncResult> responseObject = await Task.Run(() => new UTGInspectionDAL(UTGInspectionDAL.PipingSubcategoryId).SyncItems(new List<UTGInspectionModel> { model }, false));
                if (responseObject != null && responseObject.Count > 0 && !responseObject[0].ErrorOccured)
                {
                    SyncResult well = responseObject[0];
                    // A non-numeric EntityId leaves entityId at 0, which skips the success branch.
                    int.TryParse(well.EntityId, out int entityId);
                    if (entityId > 0)
                    {
                        // The server's SyncId is preferred, with the row's own SyncId as fallback.
                        // A key that parses to a positive number updates by numeric SyncId; any
                        // other key updates by its string form.
                        string syncKey = !string.IsNullOrWhiteSpace(well.SyncId) ? well.SyncId : row.SyncId;
                        int.TryParse(syncKey, out int numericSyncId);
                        if (numericSyncId > 0) await UpdateInspectionServerId(numericSyncId, entityId);
                        else await UtgInspectionStore.UpdateServerIdBySyncKeyAsync(syncKey, entityId);
                        UTGInspectionDAL.StampPictureParentId(entityId, syncKey);
                        await MarkInspectionSynced(syncKey, entityId);
                        row.UTGInspectionId = entityId;
                        return entityId;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
            }
            return 0;
        }
        public static async Task UploadPicturesAsync(IEnumerable<UTG_InspectionItems_Pictures> pictures, int inspectionId)
        {
            // A null picture list is treated as empty.
            var images = pictures == null ? new List<UTG_InspectionItems_Pictures>() : pictures.ToList();
            // Without a positive server parent id the pictures cannot be attached, so each one is
            // marked not synced, keeping its comments. The same happens when offline, further
            // down.
            if (inspectionId <= 0)
            {
                foreach (var image in images) await MarkPictureNotSynced(image.SyncId, image.Comments);
                return;
            }
            // Online, pictures are uploaded one at a time. A failed picture shows a message box
            // and the loop moves on to the next, leaving that picture's local state unchanged.
            if (InternetChecker.CheckForInternetConnection())
            {
                foreach (var image in images)
                {
                    UTGItemPictureModel model = UTGItemInspectionEditViewModel.ToPictureModel(image, inspectionId);
                    List<SyncResult> responseObject = await Task.Run(() => new UTGItemPictureDAL().SyncItems(new List<UTGItemPictureModel> { model }));
                    if (responseObject != null && responseObject.Count > 0 && !responseObject[0].ErrorOccured)
                    {
                        SyncResult well = responseObject[0];
                        // The server id comes from EntityId, with PictureId as fallback. If
                        // neither parses, 0 is written as the server id.
                        if (!int.TryParse(well.EntityId, out int entityId)) int.TryParse(well.PictureId, out entityId);
                        string pictureSyncKey = !string.IsNullOrWhiteSpace(well.SyncId) ? well.SyncId : image.SyncId;
                        await UtgInspectionStore.UpdatePictureServerIdBySyncKeyAsync(pictureSyncKey, entityId);
                        // The picture is marked synced by its local SyncId, even when the server
                        // returned a different key.
                        await MarkPictureSynced(image.SyncId, inspectionId);
                    }
                    else
                    {
                        string message = responseObject != null && responseObject.Count > 0 && !string.IsNullOrWhiteSpace(responseObject[0].ErrorMessage)
                            ? responseObject[0].ErrorMessage
                            : "Error uploading Piping Visual images.";
                        MessageBox.Show(message);
                    }
                }
                return;
            }
            foreach (var image in images) await MarkPictureNotSynced(image.SyncId, image.Comments);
        }
        /// <summary>
        /// A null picture returns false. A picture with PictureId 0 is deleted locally without any
        /// network call and returns true. A server-backed picture needs a connection, and its local
        /// row is removed only after PictureCallAccepted approves the server delete. Offline,
        /// rejected or exception cases show a message box and return false.
        /// </summary>
        public static async Task<bool> DeletePictureAsync(UTG_InspectionItems_Pictures picture)
        {
            if (picture == null) return false;
            if (picture.PictureId == 0)
            {
                await DeleteLocalPicture(picture);
                return true;
            }
            if (!InternetChecker.CheckForInternetConnection())
            {
                MessageBox.Show("Cannot delete picture offline because it is saved on the server.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            try
            {
                UTGItemPictureModel model = UTGItemInspectionEditViewModel.ToPictureModel(picture, picture.UTGInspectionId);
                List<SyncResult> results = await Task.Run(() => new UTGItemPictureDAL().PostDelete(new List<UTGItemPictureModel> { model }));
                if (UTGItemInspectionEditViewModel.PictureCallAccepted(results))
                {
                    await DeleteLocalPicture(picture);
                    return true;
                }
                MessageBox.Show("Error deleting image.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }
        /// <summary>
        /// Creation and modification fields use the current login and the current time rather than
        /// the row's stored values, and the subcategory is always forced to piping.
        /// </summary>
        private static UTGInspectionModel ToInspectionModel(Pipe_Visual_Inspections row)
        {
            var model = new UTGInspectionModel()
            {
                UTGInspectionId = row.UTGInspectionId,
                SerialNumber = row.SerialNumber,
                JobNo = row.JobNo,
                InspectorId = row.InspectorId,
                ItemtypeId = row.ItemtypeId,
                StandardId = row.StandardId,
                LocationId = row.LocationId,
                SubcategoryId = UTGInspectionDAL.PipingSubcategoryId,
                ManufacturerId = row.ManufacturerId,
                OperationalDataId = row.OperationalDataId,
                Revision = row.Revision,
                ExecutedService = row.ExecutedService,
                InspectLineSys = row.InspectLineSys,
                TypeAndTag = row.TypeAndTag,
                Transducer = row.Transducer,
                CalibrationDate = row.CalibrationDate,
                InspectDate = row.Insp_Date,
                NextInspectDate = row.Next_Insp_Date,
                InspectStartDate = row.Insp_Start_Date,
                InspectEndDate = row.Insp_End_Date,
                CalibrationBlock = row.CalibrationBlock,
                CalibrationValidity = row.CalibrationValidity,
                RevisionDate = row.RevisionDate,
                RevisionReason = row.RevisionReason,
                RevisionReviewNo = row.RevisionReviewNo,
                Comments = row.Comments,
                Wo = row.Wo,
                Scope = row.Scope,
                TestExamExecuted = row.TestExamExecuted,
                Results = row.Results,
                ManufactureYear = row.ManufactureYear,
                MaterialSpecification = row.MaterialSpecification,
                DesignTemperature = row.DesignTemperature,
                DesignPressure = row.DesignPressure,
                ThicknessRange = row.ThicknessRange,
                HighestCorrosionRate = row.HighestCorrosionRate,
                LowestRemainingLife = row.LowestRemainingLife,
                Technique = row.Technique,
                InstrumentManufacturer = row.InstrumentManufacturer,
                InstrumentModel = row.InstrumentModel,
                InstrumentSerialNumber = row.InstrumentSerialNumber,
                TransducerSerialNumber = row.TransducerSerialNumber,
                TransducerModelFrequency = row.TransducerModelFrequency,
                TransducerManufacturer = row.TransducerManufacturer,
                CalibrationBlockIdentification = row.CalibrationBlockIdentification,
                CalibrationCertificate = row.CalibrationCertificate,
                MeasuredPartTemperature = row.MeasuredPartTemperature,
                MeasuredSurfaceCondition = row.MeasuredSurfaceCondition,
                Couplant = row.Couplant,
                Feature = row.Feature,
                Piping = row.Piping,
                RemainingLife = row.RemainingLife,
                CorrosionRate = row.CorrosionRate,
                External = row.External,
                Internal = row.Internal,
                Equipment = row.Equipment,
                DeadlineForUTM = row.DeadlineForUTM,
                MAWP = row.MAWP,
                HydrotestPressure = row.HydrotestPressure,
                Fluid = row.Fluid,
                PreviousReferenceReport = row.PreviousReferenceReport,
                CreatedBy = LoginModel.ID,
                ModifiedBy = LoginModel.ID,
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now,
                SyncId = row.SyncId,
                Measurements = new List<UTGMeasurementModel>(),
                Pictures = new List<UTGItemPictureModel>()
            };
            // With no measurement list, the model is sent with empty Measurements and Pictures
            // lists.
            if (row.UTGMeasurements == null) return model;
            foreach (UTGMeasurement measurement in row.UTGMeasurements)
            {
                // The serial is the trimmed SerialNumber, falling back to the trimmed
                // PointNPosition, and becomes "0" when both are blank. It is written back to both
                // fields on the local measurement, so the row is changed even if the send later
                // fails. Example: SerialNumber "  " and PointNPosition " P3 " give "P3" in both.
                string serialNumber = FirstNonEmpty(measurement.SerialNumber, measurement.PointNPosition);
                serialNumber = BlankAsZero(serialNumber);
                measurement.SerialNumber = serialNumber;
                measurement.PointNPosition = serialNumber;
                model.Measurements.Add(new UTGMeasurementModel()
                {
                    UTGMeasurementId = measurement.UTGMeasurementId,
                    UTGInspectionId = row.UTGInspectionId,
                    SerialNumber = serialNumber,
                    PointNPosition = serialNumber,
                    Drawing = BlankAsZero(measurement.Drawing),
                    CorrosionLoop = BlankAsZero(measurement.CorrosionLoop),
                    Piping = BlankAsZero(measurement.Piping),
                    TNominal = BlankAsZero(measurement.TNominal),
                    LastThickness = BlankAsZero(measurement.LastThickness),
                    CurrentThickness = BlankAsZero(measurement.CurrentThickness),
                    MinThickness = BlankAsZero(measurement.MinThickness),
                    Difference = BlankAsZero(measurement.Difference),
                    CorrosionRate = BlankAsZero(measurement.CorrosionRate),
                    RemainingLife = BlankAsZero(measurement.RemainingLife),
                    PreviousMeasureDate = measurement.PreviousMeasureDate,
                    CurrentMeasureDate = measurement.CurrentMeasureDate,
                    Laudo = measurement.Laudo,
                    DesignLife = measurement.DesignLife,
                    SEC = measurement.SEC,
                    CreatedBy = LoginModel.ID,
                    ModifiedBy = LoginModel.ID,
                    CreatedOn = DateTime.Now,
                    ModifiedOn = DateTime.Now,
                    SyncId = measurement.SyncId
                });
            }
            return model;
        }
        /// <summary>
        /// Null, empty or whitespace becomes "0"; any other value is returned untrimmed.
        /// </summary>
        private static string BlankAsZero(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? "0" : value;
        }
        /// <summary>
        /// Returns the first non-blank argument trimmed, or an empty string when both are blank.
        /// </summary>
        private static string FirstNonEmpty(string primary, string fallback)
        {
            if (!string.IsNullOrWhiteSpace(primary)) return primary.Trim();
            if (!string.IsNullOrWhiteSpace(fallback)) return fallback.Trim();
            return string.Empty;
        }
        /// <summary>
        /// Delegates to the shared implementation, so piping and item inspections align
        /// reading-point fields the same way.
        /// </summary>
        public static void SyncReadingPointFields(IEnumerable<UTGMeasurement> measurements)
        {
            UTGItemInspectionEditViewModel.SyncReadingPointFields(measurements);
        }
    }
}
