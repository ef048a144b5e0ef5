/*
 * Backs the edit screen for one inspection row. It holds the row's photo and sketch lists and
 * offers static helpers that save the row and its measurements to the local SQLite database and
 * push them to the server. The row and the add/edit mode are read through delegates on every call,
 * so an instance works on whatever row the caller currently holds. Pictures flow from a file
 * dialog through AddFilesAsync and InsertAsync into the collections and a local table.
 * UploadPendingAsync then posts those that are new or changed since the last Load, but only once a
 * positive inspection id exists. SendInspectionAsync writes the server id back to the stored row
 * and its pictures, and local sync ids come from one more than the largest numeric SyncId in a
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.Views;
using DORVERIX.Entities;
using VelteVel.APIResponses;
using VelteVel.Classes;
using LoginModel = VelteVel.Classes.LoginModel;
using Microsoft.Win32;

namespace LiftingGear_Windows.ViewModels.NDTSection
{
    /// <summary>
    /// Instance members manage the picture collections for the current row. The static members are
    /// helpers for inspection and measurement persistence that need no instance state.
    /// </summary>
    public class UTGItemInspectionEditViewModel : BaseViewModel
    {
        private const int MaxPhotos = 8;
        private const int MaxSketches = 1;
        /// <summary>
        /// These are delegates rather than values, so each call reads the owner's current row and
        /// mode, and switching rows in the owner needs no rebinding here.
        /// </summary>
        private readonly Func<UTG_Item_InspectionsResponse.UTG_Item_Inspections> _row;
        private readonly Func<bool> _isAdding;
        private readonly Func<bool> _isEditing;
        /// <summary>
        /// Supplies the inspection id to use while the row's UTGInspectionId is still 0, both when
        /// stamping new pictures and when uploading.
        /// </summary>
        private readonly Func<int> _itemIdForImage;
        /// <summary>
        /// Maps a picture SyncId to the comment and sync status that Load captured;
        /// PictureNeedsSync compares against it. Only Load refreshes it, so a picture uploaded
        /// afterwards still compares against the old snapshot until the next Load.
        /// </summary>
        private readonly Dictionary<string, string> _loadedPictureState = new Dictionary<string, string>();
        private string _photoLimitMessage;
        private string _sketchLimitMessage;
        private Visibility _photoLimitVisibility;
        private Visibility _sketchLimitVisibility;
        private int _selectedTab;
        /// <summary>
        /// Holds 0 when idle and 1 while a file dialog or the file adding it started is running.
        /// </summary>
        private int _uploadGate;

        /// <summary>
        /// Wires both upload commands to the shared Upload handler with a sketch flag. Only
        /// Sketches is hooked, so the sketch prompt, preview and column count rebind when a sketch
        /// is added or removed. Both limit banners start hidden.
        /// </summary>
        public UTGItemInspectionEditViewModel(
            Func<UTG_Item_InspectionsResponse.UTG_Item_Inspections> row,
            Func<bool> isAdding,
            Func<bool> isEditing,
            Func<int> itemIdForImage)
        {
            _row = row;
            _isAdding = isAdding;
            _isEditing = isEditing;
            _itemIdForImage = itemIdForImage;
            Photos = new ObservableCollection<UTG_InspectionItems_Pictures>();
            Sketches = new ObservableCollection<UTG_InspectionItems_Pictures>();
            Sketches.CollectionChanged += (_, __) => NotifySketchLayout();
            UploadPhotoCommand = new RelayCommand(_ => Upload(false));
            UploadSketchCommand = new RelayCommand(_ => Upload(true));
            DeleteImageCommand = new RelayCommand(Delete);
            PhotoLimitVisibility = Visibility.Collapsed;
            SketchLimitVisibility = Visibility.Collapsed;
        }

        public ObservableCollection<UTG_InspectionItems_Pictures> Photos { get; }
        public ObservableCollection<UTG_InspectionItems_Pictures> Sketches { get; }
        public ICommand UploadPhotoCommand { get; }
        public ICommand UploadSketchCommand { get; }
        public ICommand DeleteImageCommand { get; }

        public string PhotoLimitMessage { get => _photoLimitMessage; set => SetProperty(ref _photoLimitMessage, value); }
        public string SketchLimitMessage { get => _sketchLimitMessage; set => SetProperty(ref _sketchLimitMessage, value); }
        public Visibility PhotoLimitVisibility { get => _photoLimitVisibility; set => SetProperty(ref _photoLimitVisibility, value); }
        public Visibility SketchLimitVisibility { get => _sketchLimitVisibility; set => SetProperty(ref _sketchLimitVisibility, value); }

        /// <summary>
        /// The prompt and the preview are exact opposites, so the view shows one or the other.
        /// These computed properties raise no change on their own and rely on NotifySketchLayout.
        /// </summary>
        public Visibility SketchPromptVisibility => Sketches.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        public Visibility SketchPreviewVisibility => Sketches.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
        /// <summary>
        /// Sets grid width by sketch count: 0 or 1 sketch gives 1 column, 2 to 4 give 2, and 5 or
        /// more give 3. For example, 3 sketches give 2 columns.
        /// </summary>
        public int SketchColumns => Sketches.Count <= 1 ? 1 : Sketches.Count <= 4 ? 2 : 3;

        private void NotifySketchLayout()
        {
            OnPropertyChanged(nameof(SketchPromptVisibility));
            OnPropertyChanged(nameof(SketchPreviewVisibility));
            OnPropertyChanged(nameof(SketchColumns));
        }

        public int SelectedTab { get => _selectedTab; set => SetProperty(ref _selectedTab, value); }

        /// <summary>
        /// Yields photos first, then sketches. It is enumerated lazily, so a caller that changes
        /// either collection while iterating must call ToList first, as UploadPendingAsync does.
        /// </summary>
        public IEnumerable<UTG_InspectionItems_Pictures> AllImages()
        {
            return Photos.Concat(Sketches);
        }

        /// <summary>
        /// Posts each new or changed picture to the server one at a time and records the returned
        /// server id locally. The target id is the row's UTGInspectionId, or the provider's id when
        /// the row is null or its id is 0.
        /// </summary>
        public async Task UploadPendingAsync()
        {
            var row = _row();
            int inspectionId = row != null && row.UTGInspectionId != 0 ? row.UTGInspectionId : _itemIdForImage();
            var pictures = AllImages().Where(PictureNeedsSync).ToList();
            // With nothing new or changed, no database or network work is done.
            if (pictures.Count == 0) return;

            // Without a positive parent id, each pending picture is only flagged as not synced
            // locally, with its comment, and nothing is sent.
            if (inspectionId <= 0)
            {
                foreach (var imageDetails in pictures)
                    await UtgInspectionStore.MarkPipingPictureNotSyncedAsync(imageDetails.SyncId, imageDetails.Comments);
                return;
            }

            // Runs only when the row has a local SyncId to match on. The same stamping call
            // follows a successful send in SendInspectionAsync.
            if (!string.IsNullOrWhiteSpace(row?.SyncId))
                UTGInspectionDAL.StampPictureParentId(inspectionId, row.SyncId);

            // Connectivity is checked once for the whole batch, not per picture.
            if (InternetChecker.CheckForInternetConnection())
            {
                foreach (var imageDetails in pictures)
                {
                    var model = ToPictureModel(imageDetails, inspectionId);
                    // Sending one model per call lets the first result be read as this picture's
                    // outcome.
                    var responseObject = await Task.Run(() => new UTGItemPictureDAL().SyncItems(new List<UTGItemPictureModel> { model }));
                    // Three cases follow. A non-empty result without an error counts as success; a
                    // null result or an error shows a message. An empty result list matches
                    // neither branch, so that picture is left as it was with no message.
                    if (responseObject != null && responseObject.Count > 0 && !responseObject[0].ErrorOccured)
                    {
                        var well = responseObject[0];
                        // Takes the server id from EntityId, else from PictureId; if both fail to
                        // parse, TryParse leaves 0. For example, EntityId "x" with PictureId "57"
                        // gives 57.
                        if (!int.TryParse(well.EntityId, out int entityId))
                            int.TryParse(well.PictureId, out entityId);

                        // The server's SyncId is used when present; otherwise the local one finds
                        // the stored row.
                        var pictureSyncKey = !string.IsNullOrWhiteSpace(well.SyncId) ? well.SyncId : imageDetails.SyncId;
                        // A failed id write is reported, but the picture is still marked synced
                        // below.
                        try
                        {
                            await UtgInspectionStore.UpdatePictureServerIdBySyncKeyAsync(pictureSyncKey, entityId);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Error updating ExPictureId in database: " + ex.Message);
                        }

                        // Marks the picture by its local SyncId, not by pictureSyncKey, together
                        // with the parent id used for the post.
                        await MarkPictureSynced(imageDetails.SyncId, inspectionId);
                    }
                    else if (responseObject == null || (responseObject.Count > 0 && responseObject[0].ErrorOccured))
                    {
                        // Shows the server's message when it has one; a null response or a blank
                        // message falls back to generic text.
                        var message = responseObject != null && responseObject.Count > 0 && !string.IsNullOrWhiteSpace(responseObject[0].ErrorMessage)
                            ? responseObject[0].ErrorMessage
                            : "Error uploading image.";
                        MessageBox.Show(message);
                    }
                }
            }
            else
            {
                // Offline, each pending picture is flagged as not synced with its comment, and
                // nothing is posted.
                foreach (var imageDetails in pictures)
                    await UtgInspectionStore.MarkPipingPictureNotSyncedAsync(imageDetails.SyncId, imageDetails.Comments);
            }
        }

        /// <summary>
        /// Builds the snapshot key from the comment and the sync status joined by a newline, with
        /// nulls counted as empty. For example, comment "Crack A" with status "SYNCED" gives "Crack
        /// A\nSYNCED".
        /// </summary>
        private static string PictureState(UTG_InspectionItems_Pictures picture)
        {
            return (picture.Comments ?? string.Empty) + "\n" + (picture.SyncStatus ?? string.Empty);
        }

        /// <summary>
        /// A picture needs sync unless Load recorded it as SYNCED and its comment is unchanged
        /// since then. A blank SyncId, or one Load never saw (any picture added later), means it
        /// needs sync. For example, loaded "Crack A\nSYNCED" with the comment still "Crack A" gives
        /// false; editing the comment to "Crack B" gives true; loaded "Crack A\nPENDING" gives
        /// true.
        /// </summary>
        public bool PictureNeedsSync(UTG_InspectionItems_Pictures picture)
        {
            if (picture == null) return false;
            string loadedState;
            if (string.IsNullOrEmpty(picture.SyncId) ||
                !_loadedPictureState.TryGetValue(picture.SyncId, out loadedState))
                return true;
            // The first test ignores case, but the second rebuilds the key with uppercase SYNCED
            // and compares ordinally. So a stored status of "Synced" still counts as needing sync.
            if (loadedState.EndsWith("\nSYNCED", StringComparison.OrdinalIgnoreCase) &&
                string.Equals(loadedState, (picture.Comments ?? string.Empty) + "\nSYNCED", StringComparison.Ordinal))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the picture into the upload model but takes the inspection id from the argument.
        /// That way a picture saved under a fallback id is posted under the parent chosen by the
        /// caller.
        /// </summary>
        public static UTGItemPictureModel ToPictureModel(UTG_InspectionItems_Pictures picture, int inspectionId)
        {
            return new UTGItemPictureModel
            {
                SyncId = picture.SyncId,
                PictureId = picture.PictureId,
                PicturePath = picture.PicturePath,
                Picture = picture.Picture,
                Comments = picture.Comments,
                UTGInspectionId = inspectionId,
                IsSketch = picture.IsSketch,
                ImageBase64 = picture.ImageBase64,
                ThumbnailPath = picture.ThumbnailPath,
                CreatedById = picture.CreatedById,
                ModifiedById = picture.ModifiedById,
                CreatedOn = picture.CreatedOn,
                ModifiedOn = picture.ModifiedOn
            };
        }

        /// <summary>
        /// Returns true when there is a result list and no entry reports an error. Null entries are
        /// ignored and an empty list counts as accepted.
        /// </summary>
        public static bool PictureCallAccepted(List<SyncResult> results)
        {
            if (results == null) return false;
            foreach (var r in results)
            {
                if (r != null && r.ErrorOccured)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces both collections and the sync snapshot with the stored pictures. Each file
        /// appears once: the key is PicturePath ignoring case, or SyncId when the path is blank.
        /// For example, rows with "C:\a.JPG" and "c:\a.jpg" load once, and the later row is
        /// skipped.
        /// </summary>
        public void Load(int inspectionId, string syncId)
        {
            Photos.Clear();
            Sketches.Clear();
            _loadedPictureState.Clear();
            var loadedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Compares IsDeleted as 0 or null, the same test the SQL in ReadPictures applies.
            foreach (var picture in ReadPictures(inspectionId, syncId).Where(p => p.IsDeleted == 0 || p.IsDeleted == null))
            {
                var duplicateKey = string.IsNullOrWhiteSpace(picture.PicturePath) ? picture.SyncId : picture.PicturePath;
                // A row with both path and SyncId blank has no key and is never treated as a
                // duplicate.
                if (!string.IsNullOrWhiteSpace(duplicateKey) && !loadedPaths.Add(duplicateKey))
                    continue;
                // Only pictures with a SyncId get a snapshot; those without one always count as
                // needing sync.
                if (!string.IsNullOrEmpty(picture.SyncId))
                    _loadedPictureState[picture.SyncId] = PictureState(picture);
                // IsSketch here already includes the comment-marker test made in ReadPictures.
                if (picture.IsSketch)
                    Sketches.Add(picture);
                else
                    Photos.Add(picture);
            }
        }
        /// <summary>
        /// Only changes the in-memory list, picking it by the IsSketch flag; stored rows are
        /// handled by DeletePictureAsync.
        /// </summary>
        public void Remove(UTG_InspectionItems_Pictures picture)
        {
            if (picture == null) return;
            if (picture.IsSketch)
                Sketches.Remove(picture);
            else
                Photos.Remove(picture);
        }

        /// <summary>
        /// Returns true only when the stored picture is gone. A local-only picture (PictureId 0) is
        /// deleted from the database without any network call. A server picture needs a connection
        /// and an accepted server delete before its local row is removed, so an offline or refused
        /// delete keeps both copies.
        /// </summary>
        private async Task<bool> DeletePictureAsync(UTG_InspectionItems_Pictures picture)
        {
            if (picture == null) return false;
            if (picture.PictureId == 0)
            {
                await DeleteLocalPicture(picture);
                return true;
            }
            if (InternetChecker.CheckForInternetConnection())
            {
                try
                {
                    // Posts under the picture's own inspection id, while uploads pass the parent
                    // id resolved by UploadPendingAsync.
                    var model = ToPictureModel(picture, picture.UTGInspectionId);
                    var results = await Task.Run(() => new UTGItemPictureDAL().PostDelete(new List<UTGItemPictureModel> { model }));
                    if (PictureCallAccepted(results))
                    {
                        await DeleteLocalPicture(picture);
                        return true;
                    }
                    MessageBox.Show("Error deleting image.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            MessageBox.Show("Cannot delete picture offline because it is saved on the server.", "Error",
                MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }

        private async void Upload(bool isSketch)
        {
            // Interlocked.Exchange returns the old value, so a second click while the gate is 1
            // returns at once; the finally reopens it even if the dialog or the adding throws.
            if (Interlocked.Exchange(ref _uploadGate, 1) == 1) return;
            try
            {
                // Photos allow several files per dialog; a sketch allows one.
                var dialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "Image files (*.png;*.jpeg;*.jpg)|*.png;*.jpeg;*.jpg",
                    Multiselect = !isSketch
                };
                if (dialog.ShowDialog() == true)
                    await AddFilesAsync(dialog.FileNames, isSketch);
            }
            finally
            {
                _uploadGate = 0;
            }
        }

        /// <summary>
        /// Validates, limits and then inserts the chosen files. Each file must exist and end in
        /// .png, .jpg or .jpeg in any case. The limit is checked against the whole batch before
        /// duplicates are skipped. For example, with 6 photos, choosing 3 files gives 9, which is
        /// over 8, so the whole batch is refused even if one file is already present.
        /// </summary>
        public async Task AddFilesAsync(IEnumerable<string> fileNames, bool isSketch)
        {
            var allowedExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".png", ".jpg", ".jpeg" };
            var files = (fileNames ?? Enumerable.Empty<string>())
                .Where(file => !string.IsNullOrWhiteSpace(file) && File.Exists(file) && allowedExtensions.Contains(System.IO.Path.GetExtension(file)))
                .ToArray();
            var target = isSketch ? Sketches : Photos;
            if (files.Length == 0)
            {
                ShowLimit(isSketch, "Please choose a PNG or JPG file.");
                return;
            }
            // Extra sketch files are dropped quietly rather than refused.
            if (isSketch && files.Length > 1) files = new[] { files[0] };
            int maxItems = isSketch ? 1 : 8;
            if (target.Count + files.Length > maxItems)
            {
                ShowLimit(isSketch, isSketch ? "Only 1 sketch is allowed." : "Maximum 8 images are allowed.");
                return;
            }
            // A passing check hides any banner left by an earlier refusal.
            if (isSketch) SketchLimitVisibility = Visibility.Collapsed; else PhotoLimitVisibility = Visibility.Collapsed;
            foreach (var fileName in files)
            {
                // Files already in either list, matched by path ignoring case, are skipped with no
                // message.
                if (Photos.Any(picture => SamePictureFile(picture, fileName)) ||
                    Sketches.Any(picture => SamePictureFile(picture, fileName)))
                {
                    continue;
                }
                // The file name without its extension becomes the first comment. A failure on one
                // file is reported, and the loop goes on with the next.
                try { await InsertAsync(fileName, System.IO.Path.GetFileNameWithoutExtension(fileName), isSketch); }
                catch (Exception ex) { MessageBox.Show("Picture was not saved.\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
            }
        }

        /// <summary>
        /// Sets the text before the visibility, so the banner appears with the new message.
        /// </summary>
        private void ShowLimit(bool isSketch, string message)
        {
            if (isSketch) { SketchLimitMessage = message; SketchLimitVisibility = Visibility.Visible; }
            else { PhotoLimitMessage = message; PhotoLimitVisibility = Visibility.Visible; }
        }

        /// <summary>
        /// Asks for confirmation first. The picture leaves its list only when DeletePictureAsync
        /// reports the stored copy gone; after a refusal or an error it stays visible.
        /// </summary>
        private async void Delete(object parameter)
        {
            if (!(parameter is UTG_InspectionItems_Pictures picture)) return;
            var box = new frmMessageBox
            {
                Message = picture.IsSketch ? "Are you sure you want to delete this sketch?" : "Are you sure you want to delete this image?",
                BoxTitle = "Inspection Management System", SubmitText = "Yes", CancelText = "No"
            };
            box.ShowDialog();
            if (!box.OkClicked) return;
            try
            {
                if (await DeletePictureAsync(picture))
                    Remove(picture);
            }
            catch (Exception ex)
            {
                new frmMessageBox { Message = ex.Message, BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "" }.ShowDialog();
            }
        }

        /// <summary>
        /// A picture with a blank path never matches, so it cannot block a new file.
        /// </summary>
        private static bool SamePictureFile(UTG_InspectionItems_Pictures picture, string fileName)
        {
            return picture != null && !string.IsNullOrWhiteSpace(picture.PicturePath) &&
                   string.Equals(picture.PicturePath, fileName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Creates a stored picture for one file and shows it at once. It does nothing unless there
        /// is a row and the screen is adding or editing. It checks duplicates and the one-sketch
        /// limit itself, apart from AddFilesAsync.
        /// </summary>
        private async Task InsertAsync(string fileName, string comment, bool isSketch)
        {
            var row = _row();
            if (row == null || (!_isAdding() && !_isEditing())) return;
            if (Photos.Any(picture => SamePictureFile(picture, fileName)) ||
                Sketches.Any(picture => SamePictureFile(picture, fileName)))
            {
                return;
            }
            if (isSketch && Sketches.Count >= 1) return;
            // The new picture's SyncId is one above the largest numeric SyncId in the picture
            // table; a maximum of 41 gives 42.
            int newSyncId = await NextPictureSyncIdAsync();
            // Is null when the file cannot be read; the picture is still created, just without
            // base64 data.
            var imageBase64 = await ToBase64Async(fileName);
            // masterId ties the picture to its inspection through the row's local SyncId. A blank
            // or "0" SyncId first gets a new inspection SyncId written back to the row: with a
            // largest stored value of 41, the row becomes "42" and masterId 42. A non-numeric
            // SyncId such as "A1" stays on the row, and masterId comes from a fresh query instead.
            if (!int.TryParse(row.SyncId, out int masterId) || masterId <= 0)
            {
                if (string.IsNullOrWhiteSpace(row.SyncId) || row.SyncId == "0") row.SyncId = NextInspectionSyncId();
                if (!int.TryParse(row.SyncId, out masterId) || masterId <= 0)
                    masterId = await NextInspectionSyncIdAsync();
            }

            // The inspection id falls back to the provider's id while the row has none, as in
            // UploadPendingAsync. For sketches, the stored comment is first passed through
            // WithSketchMark.
            var image = new UTG_InspectionItems_Pictures
            {
                SyncId = newSyncId.ToString(),
                PictureId = 0,
                PicturePath = fileName,
                Picture = System.IO.Path.GetFileName(fileName),
                UTGInspectionId = row.UTGInspectionId == 0 ? _itemIdForImage() : row.UTGInspectionId,
                ImageBase64 = imageBase64,
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now,
                ThumbnailPath = "",
                CreatedById = LoginModel.ID,
                ModifiedById = LoginModel.ID,
                Comments = isSketch ? UTGItemPictureDAL.WithSketchMark(comment ?? "") : (comment ?? ""),
                IsSketch = isSketch,
                UTGItemMasterId = masterId
            };
            // The picture is added to its list before the insert is awaited, so it shows straight
            // away.
            if (isSketch)
                Sketches.Add(image);
            else
                Photos.Add(image);
            await UtgInspectionStore.InsertLocalPictureAsync(image);
            // After the insert, the in-memory comment goes back to the plain text, so the view
            // shows it without the sketch mark.
            image.Comments = comment ?? "";
        }

        /// <summary>
        /// Reads the whole file in one ReadAsync and encodes it. Any failure, such as a file that
        /// does not exist or cannot be opened, yields null instead of an exception.
        /// </summary>
        private static async Task<string> ToBase64Async(string imagePath)
        {
            try
            {
                using (var fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, useAsync: true))
                {
                    var fileBytes = new byte[fileStream.Length];
                    await fileStream.ReadAsync(fileBytes, 0, fileBytes.Length);
                    return Convert.ToBase64String(fileBytes);
                }
            }
            catch { return null; }
        }

        private static async Task<int> NextPictureSyncIdAsync()
        {
            return await NextSyncIdAsync("UTG_InspectionItem_Pictures");
        }

        private static async Task<int> NextInspectionSyncIdAsync()
        {
            return await NextSyncIdAsync("UTGInspections");
        }

        /// <summary>
        /// Returns one more than the largest SyncId cast to an integer. An empty table gives NULL,
        /// so the result is 1. The table name is joined into the SQL text, and its two callers pass
        /// fixed names.
        /// </summary>
        private static async Task<int> NextSyncIdAsync(string table)
        {
            int maxSyncId = 0;
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                await connection.OpenAsync();
                using (var command = new SQLiteCommand("SELECT MAX(CAST(SyncId AS INT)) FROM " + table, connection))
                {
                    var result = await command.ExecuteScalarAsync();
                    if (result != null && result != DBNull.Value && int.TryParse(result.ToString(), out int parsed))
                        maxSyncId = parsed;
                }
            }
            return maxSyncId + 1;
        }


        /// <summary>
        /// Saves the row and its measurements locally, by case. A new row (id 0 while adding) is
        /// inserted along with its measurements under its SyncId. An unsynced row being edited (id
        /// 0 while editing) is updated by SyncId, and a row with a server id is updated by that id.
        /// Id 0 in neither mode saves nothing. Results and reading-point fields are normalised
        /// first, and one measurement SyncId is computed and passed for the whole batch.
        /// </summary>
        public static void SaveLocal(UTG_Item_InspectionsResponse.UTG_Item_Inspections row, bool isAdding, bool isEditing)
        {
            if (row != null) row.Results = NormalizeResult(row.Results);
            if (row?.UTGMeasurements != null) SyncReadingPointFields(row.UTGMeasurements);
            var measurementSyncId = NextMeasurementSyncId();

            if (row.UTGInspectionId == 0 && isAdding)
            {
                InsertInspection(row);
                InsertMeasurementsForNewInspection(row.UTGMeasurements, row.SyncId, measurementSyncId);
            }
            else if (row.UTGInspectionId == 0 && isEditing)
            {
                UpdateInspectionBySyncId(row);
                SaveMeasurementsForLocalEdit(row.UTGMeasurements, row.UTGInspectionId, row.SyncId, measurementSyncId);
            }
            else if (row.UTGInspectionId != 0)
            {
                UpdateInspectionById(row);
                SaveMeasurementsForServerInspection(row, measurementSyncId);
            }
        }

        /// <summary>
        /// Gives SerialNumber and PointNPosition the same trimmed value, preferring SerialNumber.
        /// For example, SerialNumber " " with PointNPosition " P3 " makes both "P3"; if both are
        /// blank, both become empty.
        /// </summary>
        public static void SyncReadingPointFields(IEnumerable<UTG_Item_InspectionsResponse.UTGMeasurement> measurements)
        {
            if (measurements == null) return;
            foreach (var measurement in measurements)
            {
                var id = FirstNonEmpty(measurement.SerialNumber, measurement.PointNPosition);
                measurement.SerialNumber = id;
                measurement.PointNPosition = id;
            }
        }

        /// <summary>
        /// Whitespace-only text counts as empty, and the chosen value is trimmed.
        /// </summary>
        private static string FirstNonEmpty(string primary, string fallback)
        {
            if (!string.IsNullOrWhiteSpace(primary)) return primary.Trim();
            if (!string.IsNullOrWhiteSpace(fallback)) return fallback.Trim();
            return string.Empty;
        }

        /// <summary>
        /// Follows the same max-plus-one rule over measurements, parsed as a long and returned as
        /// text: a maximum of 99 gives "100". An empty table or a query error gives "1", and the
        /// error only goes to the console.
        /// </summary>
        private static string NextMeasurementSyncId()
        {
            try
            {
                var result = DataAccess.ExecuteScalar($"SELECT MAX(CAST(SyncId AS INTEGER)) FROM UTGMeasurement");
                if (result != null && result != DBNull.Value && long.TryParse(result.ToString(), out var syncId))
                {
                    var nextSyncId = syncId + 1;
                    return nextSyncId.ToString();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting next SyncId: " + ex.Message);
            }
            return "1";
        }

        /// <summary>
        /// Readies a loaded row for editing. DateTime.MinValue dates become null so they show as
        /// empty, a null measurement list becomes an empty one, and the reading-point fields and
        /// Results are normalised.
        /// </summary>
        public static void PrepareRow(UTG_Item_InspectionsResponse.UTG_Item_Inspections row)
        {
            if (row == null) return;
            row.RevisionDate = BlankDate(row.RevisionDate);
            row.CalibrationDate = BlankDate(row.CalibrationDate);
            row.Insp_Date = BlankDate(row.Insp_Date);
            row.Next_Insp_Date = BlankDate(row.Next_Insp_Date);
            row.Insp_Start_Date = BlankDate(row.Insp_Start_Date);
            row.Insp_End_Date = BlankDate(row.Insp_End_Date);
            row.DeadlineForUTM = BlankDate(row.DeadlineForUTM);
            if (row.UTGMeasurements == null)
                row.UTGMeasurements = new ObservableCollection<UTG_Item_InspectionsResponse.UTGMeasurement>();
            SyncReadingPointFields(row.UTGMeasurements);
            row.Results = NormalizeResult(row.Results);
        }

        /// <summary>
        /// Lists the canonical result texts; NormalizeResult maps case variants onto these
        /// spellings.
        /// </summary>
        private static readonly string[] ResultChoices = new[]
        {
            "Approved",
            "Rejected",
            "Not Applicable",
            "Thickness Loss",
            "Recommendation For Additional Examination",
            "Wear Rate",
            "Residual Life"
        };

        /// <summary>
        /// Blank input, including null, is returned unchanged. Otherwise the trimmed value is
        /// matched ignoring case: "  approved " becomes "Approved". Text not in the list, such as "
        /// Pass ", comes back trimmed as "Pass".
        /// </summary>
        public static string NormalizeResult(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return value;
            foreach (var choice in ResultChoices)
            {
                if (string.Equals(choice, value.Trim(), StringComparison.OrdinalIgnoreCase))
                    return choice;
            }
            return value.Trim();
        }

        /// <summary>
        /// Treats the default DateTime as no date at all.
        /// </summary>
        private static DateTime? BlankDate(DateTime? value)
        {
            return value == null || value == DateTime.MinValue ? null : value;
        }

        /// <summary>
        /// Builds a new, unsaved measurement from an existing one. All ids are 0 and SyncId is "0",
        /// so SaveMeasurementsForLocalEdit and SaveMeasurementsForServerInspection insert it. Audit
        /// fields take the given user and the current time, and the readings are copied.
        /// SerialNumber and PointNPosition each fall back to the other when blank, without
        /// trimming.
        /// </summary>
        public static UTG_Item_InspectionsResponse.UTGMeasurement CopyMeasurement(
            UTG_Item_InspectionsResponse.UTGMeasurement source,
            string userId)
        {
            return new UTG_Item_InspectionsResponse.UTGMeasurement
            {
                UTGMeasurementId = 0,
                LocalUTGMeasurementId = 0,
                UTGInspectionId = 0,
                LocalUTGInspectionId = 0,
                SyncId = "0",
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now,
                CreatedBy = userId,
                ModifiedBy = userId,
                SerialNumber = string.IsNullOrWhiteSpace(source.SerialNumber) ? source.PointNPosition : source.SerialNumber,
                PointNPosition = string.IsNullOrWhiteSpace(source.PointNPosition) ? source.SerialNumber : source.PointNPosition,
                Drawing = source.Drawing,
                CorrosionLoop = source.CorrosionLoop,
                Piping = source.Piping,
                TNominal = source.TNominal,
                LastThickness = source.LastThickness,
                CurrentThickness = source.CurrentThickness,
                MinThickness = source.MinThickness,
                Difference = source.Difference,
                CorrosionRate = source.CorrosionRate,
                RemainingLife = source.RemainingLife,
                PreviousMeasureDate = source.PreviousMeasureDate,
                CurrentMeasureDate = source.CurrentMeasureDate,
                Laudo = source.Laudo,
                DesignLife = source.DesignLife,
                SEC = source.SEC
            };
        }

        /// <summary>
        /// Looks up the full item type by id. If the lookup returns nothing or throws, it builds a
        /// model from the selected item's id, name and category so the popup still has data. Null
        /// input gives null.
        /// </summary>
        public static ItemTypeModel ItemTypeForPopup(
            UTG_ItemTypes_Response.UTG_ItemTypes selected)
        {
            if (selected == null) return null;
            try
            {
                var list = new ItemType().Get(new ItemTypeModel { ItemTypeID = selected.ItemTypeID });
                var found = list?.FirstOrDefault();
                if (found != null) return found;
            }
            catch { }
            return new ItemTypeModel
            {
                ItemTypeID = selected.ItemTypeID,
                Name = selected.Name,
                CategoryTypeId = selected.CategoryTypeId
            };
        }

        /// <summary>
        /// Counts inspections with exactly this serial number through a parameter; null is searched
        /// as an empty string.
        /// </summary>
        public static bool SerialNumberExists(string serialNumber)
        {
            var result = DataAccess.ExecuteScalar(
                $@"SELECT COUNT(1) FROM UTGInspections WHERE SerialNumber = @SerialNumber",
                new List<SQLiteParameter> { new SQLiteParameter("@SerialNumber", serialNumber ?? string.Empty) });
            return result != null && result != DBNull.Value && Convert.ToInt32(result) > 0;
        }

        /// <summary>
        /// Gives a new row the next local SyncId and clears its server id, so SaveLocal takes the
        /// insert branch while adding. It also sets the owner, the subcategory and the job number.
        /// </summary>
        public static void PrepareNewInspection(UTG_Item_InspectionsResponse.UTG_Item_Inspections row, string userId, int jobNo)
        {
            row.SyncId = NextInspectionSyncId();
            row.UTGInspectionId = 0;
            row.CreatedBy = userId;
            row.ModifiedBy = userId;
            row.SubcategoryId = UTGInspectionDAL.UTGSubcategoryId;
            row.JobNo = jobNo;
        }

        /// <summary>
        /// Follows the same max-plus-one rule over the inspection table: a maximum of 41 gives
        /// "42". An empty table or a failing query gives "1".
        /// </summary>
        private static string NextInspectionSyncId()
        {
            try
            {
                var result = DataAccess.ExecuteScalar($@"SELECT MAX(CAST(SyncId AS INTEGER)) FROM UTGInspections");
                if (result != null && result != DBNull.Value && long.TryParse(result.ToString(), out var syncId))
                {
                    var nextSyncId = syncId + 1;
                    return nextSyncId.ToString();
                }
            }
            catch (Exception ex) { Console.WriteLine("Error getting next SyncId: " + ex.Message); }
            return "1";
        }

        /// <summary>
        /// Posts the row with its measurements and returns the server id, or 0 on failure. On
        /// success, the stored row gets the server id through the numeric SyncId when the key
        /// parses as a positive number, otherwise through the key text. Then its pictures are
        /// stamped, the row is marked synced with the returned AutoNumber, and the in-memory row
        /// takes the id. An id of 0 or less returns 0 before any local change; exceptions are
        /// written to the console and give 0.
        /// </summary>
        public static async Task<int> SendInspectionAsync(UTG_Item_InspectionsResponse.UTG_Item_Inspections row)
        {
            try
            {
                var model = ToInspectionModel(row);
                var responseObject = await Task.Run(() => new UTGInspectionDAL(UTGInspectionDAL.UTGSubcategoryId).SyncItems(new List<UTGInspectionModel> { model }, false));
                if (responseObject != null && responseObject.Count > 0 && !responseObject[0].ErrorOccured)
                {
                    var well = responseObject[0];
                    int.TryParse(well.EntityId, out var entityId);
                    if (entityId <= 0) return 0;
                    // The server's SyncId is used when present; the row's own is the fallback.
                    var syncKey = !string.IsNullOrWhiteSpace(well.SyncId) ? well.SyncId : row.SyncId;
                    int.TryParse(syncKey, out var numericSyncId);
                    if (numericSyncId > 0) await UpdateInspectionServerId(numericSyncId, entityId);
                    else await UtgInspectionStore.UpdateServerIdBySyncKeyAsync(syncKey, entityId);
                    // Pictures entered before the master row existed can be
                    // repaired in-database once the real parent id is known.
                    UTGInspectionDAL.StampPictureParentId(entityId, syncKey);
                    await MarkInspectionSynced(syncKey, entityId, well.AutoNumber);
                    row.UTGInspectionId = entityId;
                    return entityId;
                }
            }
            catch (Exception ex) { Console.WriteLine("Exception: " + ex.Message); }
            return 0;
        }

        /// <summary>
        /// Maps the row to the upload model. Audit fields are set to the current user and the
        /// current time on every send, and the subcategory is always
        /// UTGInspectionDAL.UTGSubcategoryId. Each measurement's reading-point fields are also
        /// rewritten on the row itself.
        /// </summary>
        private static UTGInspectionModel ToInspectionModel(UTG_Item_InspectionsResponse.UTG_Item_Inspections row)
        {
            var model = new UTGInspectionModel
            {
                UTGInspectionId = row.UTGInspectionId,
                CertId = row.CertId,
                SerialNumber = row.SerialNumber,
                JobNo = row.JobNo,
                InspectorId = row.InspectorId,
                ItemtypeId = row.ItemtypeId,
                StandardId = row.StandardId,
                LocationId = row.LocationId,
                SubcategoryId = UTGInspectionDAL.UTGSubcategoryId,
                ManufacturerId = row.ManufacturerId,
                TypeAndTag = row.TypeAndTag,
                Transducer = row.Transducer,
                InspectStartDate = row.Insp_Start_Date,
                InspectEndDate = row.Insp_End_Date,
                CalibrationBlock = row.CalibrationBlock,
                RevisionReason = row.RevisionReason,
                Comments = row.Comments,
                OperationalDataId = row.OperationalDataId,
                Revision = row.Revision,
                ExecutedService = row.ExecutedService,
                InspectLineSys = row.InspectLineSys,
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
                DesignLife = row.DesignLife,
                Equipment = row.Equipment,
                CreatedBy = VelteVel.Classes.LoginModel.ID,
                ModifiedBy = VelteVel.Classes.LoginModel.ID,
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now,
                SyncId = row.SyncId,
                Measurements = new List<UTGMeasurementModel>()
            };

            // With no measurements, an empty list is sent, not null.
            if (row.UTGMeasurements == null) return model;
            foreach (var measurement in row.UTGMeasurements)
            {
                // With both SerialNumber and PointNPosition blank, the id is "0", and that value
                // is also written back to the measurement.
                var id = BlankAsZero(FirstNonEmpty(measurement.SerialNumber, measurement.PointNPosition));
                measurement.SerialNumber = id;
                measurement.PointNPosition = id;
                // Each measurement carries the row's UTGInspectionId, which is 0 for a row never
                // synced. Blank numeric fields are sent as "0".
                model.Measurements.Add(new UTGMeasurementModel
                {
                    UTGMeasurementId = measurement.UTGMeasurementId,
                    UTGInspectionId = row.UTGInspectionId,
                    SerialNumber = id,
                    PointNPosition = id,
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
                    CreatedBy = VelteVel.Classes.LoginModel.ID,
                    ModifiedBy = VelteVel.Classes.LoginModel.ID,
                    CreatedOn = DateTime.Now,
                    ModifiedOn = DateTime.Now,
                    SyncId = measurement.SyncId
                });
            }
            return model;
        }

        /// <summary>
        /// Blank text becomes "0"; any other text passes through unchanged.
        /// </summary>
        private static string BlankAsZero(string value) => string.IsNullOrWhiteSpace(value) ? "0" : value;

        /// <summary>
        /// Copes with optional columns: an absent column or a DBNull gives an empty string instead
        /// of throwing.
        /// </summary>
        private static string Cell(DataRow row, string column)
        {
            if (row == null || row.Table == null || !row.Table.Columns.Contains(column) || row[column] == DBNull.Value)
                return string.Empty;
            return row[column].ToString();
        }

        /// <summary>
        /// Deletes one measurement. A server measurement, while online, is deleted on the server
        /// first: success removes the local row, and a false result soft-deletes it. Offline, a
        /// server measurement is soft-deleted with the current user. A measurement with no server
        /// id is removed locally.
        /// </summary>
        public static async Task DeleteMeasurementAsync(UTG_Item_InspectionsResponse.UTGMeasurement measurement)
        {
            if (measurement == null) return;
            var online = InternetChecker.CheckForInternetConnection();
            if (measurement.UTGMeasurementId > 0 && online)
            {
                bool deletedOnServer;
                try
                {
                    deletedOnServer = await Task.Run(() => new UTGMeasurementDAL().DeleteOnServer(new List<int> { measurement.UTGMeasurementId }));
                }
                catch (Exception ex)
                {
                    // A failing server call is rethrown with context before anything local
                    // changes.
                    throw new Exception("Error deleting records from server: " + ex.Message);
                }
                if (deletedOnServer)
                    await HardDeleteMeasurements(new[] { measurement });
                else
                    await SoftDeleteMeasurements(new[] { measurement }, LoginModel.ID);
            }
            else if (measurement.UTGMeasurementId > 0)
            {
                await SoftDeleteMeasurements(new[] { measurement }, LoginModel.ID);
            }
            else
            {
                await HardDeleteMeasurements(new[] { measurement });
            }
        }

        public static void InsertInspection(UTG_Item_InspectionsResponse.UTG_Item_Inspections row) => UtgInspectionStore.Insert(row);

        public static void UpdateInspectionBySyncId(UTG_Item_InspectionsResponse.UTG_Item_Inspections row) => UtgInspectionStore.UpdateBySyncId(row);

        public static void UpdateInspectionById(UTG_Item_InspectionsResponse.UTG_Item_Inspections row) => UtgInspectionStore.UpdateByInspectionId(row);

        public static Task UpdateInspectionServerId(int syncId, int entityId) => UtgInspectionStore.UpdateServerIdAsync(syncId, entityId);

        public static Task UpdatePictureServerId(int syncId, int entityId) => UtgInspectionStore.UpdatePictureServerIdAsync(syncId, entityId);

        public static Task DeletePictureByPath(string picturePath) => UtgInspectionStore.DeletePictureByPathAsync(picturePath);

        public static Task DeletePictureBySyncId(string syncId) => UtgInspectionStore.DeletePictureBySyncIdAsync(syncId);

        /// <summary>
        /// Finds an unsynced picture by SyncId and a synced one by its server PictureId.
        /// </summary>
        public static Task DeleteLocalPicture(UTG_InspectionItems_Pictures picture)
        {
            if (picture.PictureId == 0)
                return UtgInspectionStore.DeletePictureBySyncIdAsync(picture.SyncId);
            return UtgInspectionStore.DeletePictureByPictureIdAsync(picture.PictureId);
        }

        public static Task MarkInspectionSynced(object syncId, object inspectionId, object certId) =>
            UtgInspectionStore.MarkUtgInspectionSyncedAsync(syncId, inspectionId, certId);

        public static Task MarkPictureSynced(object syncId, object inspectionId) =>
            UtgInspectionStore.MarkPictureSyncedAsync(syncId, inspectionId);

        public static Task MarkPictureNotSynced(object syncId) =>
            UtgInspectionStore.MarkPictureNotSyncedAsync(syncId);

        public static Task UpdatePictureSoftDelete(object syncId, int isDeleted, string syncStatus, object modifiedBy) =>
            UtgInspectionStore.UpdatePictureSoftDeleteAsync(syncId, isDeleted, syncStatus, modifiedBy);

        /// <summary>
        /// Fills the audit fields of each measurement, then inserts it linked to the new
        /// inspection's local SyncId.
        /// </summary>
        public static void InsertMeasurementsForNewInspection(IEnumerable<UTG_Item_InspectionsResponse.UTGMeasurement> measurements, string localInspectionSyncId, string measurementSyncId)
        {
            if (measurements == null) return;
            foreach (var measurement in measurements)
            {
                EnsureMeasurementAudit(measurement);
                UtgMeasurementStore.InsertForNewInspection(measurement, localInspectionSyncId, measurementSyncId);
            }
        }

        /// <summary>
        /// Inserts measurements that have neither a server id nor a local id, and updates the rest
        /// by local id under the inspection's SyncId.
        /// </summary>
        public static void SaveMeasurementsForLocalEdit(IEnumerable<UTG_Item_InspectionsResponse.UTGMeasurement> measurements, int inspectionId, string localInspectionSyncId, string measurementSyncId)
        {
            if (measurements == null) return;
            foreach (var measurement in measurements)
            {
                EnsureMeasurementAudit(measurement);
                if (measurement.UTGMeasurementId == 0 && measurement.LocalUTGMeasurementId == 0)
                    UtgMeasurementStore.InsertForExistingInspection(measurement, inspectionId, localInspectionSyncId, measurementSyncId);
                else
                    UtgMeasurementStore.UpdateByLocalId(measurement, localInspectionSyncId);
            }
        }

        /// <summary>
        /// Runs only for rows with a server id. New measurements are inserted, ones with a local id
        /// are updated by it, and ones known only by server id are updated by SyncId. Null entries
        /// are skipped.
        /// </summary>
        public static void SaveMeasurementsForServerInspection(UTG_Item_InspectionsResponse.UTG_Item_Inspections row, string measurementSyncId)
        {
            if (row?.UTGMeasurements == null || row.UTGInspectionId == 0) return;
            foreach (var measurement in row.UTGMeasurements)
            {
                if (measurement == null) continue;
                EnsureMeasurementAudit(measurement);
                if (measurement.UTGMeasurementId == 0 && measurement.LocalUTGMeasurementId == 0)
                    UtgMeasurementStore.InsertForExistingInspection(measurement, row.UTGInspectionId, row.SyncId, measurementSyncId);
                else if (measurement.LocalUTGMeasurementId != 0)
                    UtgMeasurementStore.UpdateByLocalId(measurement, row.SyncId);
                else
                    UtgMeasurementStore.UpdateBySyncId(measurement);
            }
        }

        /// <summary>
        /// Fills audit fields before a save. The user is the logged-in id, or the login parameter's
        /// id when that is blank. CreatedOn is set only when unset, while ModifiedOn is always set
        /// to now. ModifiedBy falls back to CreatedBy, then to the user, and the reading-point
        /// fields are aligned last.
        /// </summary>
        public static void EnsureMeasurementAudit(UTG_Item_InspectionsResponse.UTGMeasurement measurement)
        {
            if (measurement == null) return;
            var user = VelteVel.Classes.LoginModel.ID;
            if (string.IsNullOrWhiteSpace(user)) user = LiftingGear_Windows.Models.GetLoginParameter.UserId;
            if (measurement.CreatedOn == DateTime.MinValue || measurement.CreatedOn.Year <= 1) measurement.CreatedOn = DateTime.Now;
            measurement.ModifiedOn = DateTime.Now;
            if (string.IsNullOrWhiteSpace(measurement.CreatedBy)) measurement.CreatedBy = user;
            if (string.IsNullOrWhiteSpace(measurement.ModifiedBy)) measurement.ModifiedBy = !string.IsNullOrWhiteSpace(measurement.CreatedBy) ? measurement.CreatedBy : user;
            SyncReadingPointFields(new[] { measurement });
        }

        public static Task HardDeleteMeasurements(IEnumerable<UTG_Item_InspectionsResponse.UTGMeasurement> measurements) =>
            UtgMeasurementStore.HardDeleteAsync(measurements);

        public static Task SoftDeleteMeasurements(IEnumerable<UTG_Item_InspectionsResponse.UTGMeasurement> measurements, object modifiedBy) =>
            UtgMeasurementStore.SoftDeleteAsync(measurements, modifiedBy);

        /// <summary>
        /// Builds measurements from the stored rows for the inspection. Most columns are read
        /// directly and must exist; the two dates, Laudo, DesignLife and SEC go through Cell and
        /// may be absent. SerialNumber is not read from the table and is filled from PointNPosition
        /// afterwards. IsDeleted is copied, and nothing is filtered on it here.
        /// </summary>
        public static ObservableCollection<UTG_Item_InspectionsResponse.UTGMeasurement> LoadMeasurements(int inspectionId, string syncId)
        {
            var dataTable = UtgInspectionLookup.MeasurementsForInspection(inspectionId, syncId);
            var result = new ObservableCollection<UTG_Item_InspectionsResponse.UTGMeasurement>();
            foreach (DataRow row in dataTable.Rows)
            {
                result.Add(new UTG_Item_InspectionsResponse.UTGMeasurement
                {
                    UTGMeasurementId = row["UTGMeasurementId"] != DBNull.Value ? Convert.ToInt32(row["UTGMeasurementId"]) : 0,
                    LocalUTGMeasurementId = row["LocalUTGMeasurementId"] != DBNull.Value ? Convert.ToInt32(row["LocalUTGMeasurementId"]) : 0,
                    PointNPosition = row["PointNPosition"]?.ToString(),
                    Drawing = row["Drawing"]?.ToString(),
                    CorrosionLoop = row["CorrosionLoop"]?.ToString(),
                    Piping = row["Piping"]?.ToString(),
                    TNominal = row["TNominal"]?.ToString(),
                    LastThickness = row["LastThickness"]?.ToString(),
                    CurrentThickness = row["CurrentThickness"]?.ToString(),
                    MinThickness = row["MinThickness"]?.ToString(),
                    Difference = row["Difference"]?.ToString(),
                    CorrosionRate = row["CorrosionRate"]?.ToString(),
                    RemainingLife = row["RemainingLife"]?.ToString(),
                    PreviousMeasureDate = Cell(row, "PreviousMeasureDate"),
                    CurrentMeasureDate = Cell(row, "CurrentMeasureDate"),
                    Laudo = Cell(row, "Laudo"),
                    DesignLife = Cell(row, "DesignLife"),
                    SEC = Cell(row, "SEC"),
                    CreatedBy = row["CreatedBy"]?.ToString(),
                    ModifiedBy = row["ModifiedBy"]?.ToString(),
                    CreatedOn = row["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(row["CreatedOn"]) : DateTime.MinValue,
                    ModifiedOn = row["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(row["ModifiedOn"]) : DateTime.MinValue,
                    SyncId = row["SyncId"]?.ToString(),
                    SyncStatus = row["SyncStatus"]?.ToString(),
                    IsDeleted = row["IsDeleted"] != DBNull.Value ? Convert.ToInt32(row["IsDeleted"]) : 0
                });
                var loadedRow = result[result.Count - 1];
                if (string.IsNullOrWhiteSpace(loadedRow.SerialNumber))
                    loadedRow.SerialNumber = loadedRow.PointNPosition;
            }
            return result;
        }

        /// <summary>
        /// Public entry point that returns ReadPictures' list as is.
        /// </summary>
        public static List<UTG_InspectionItems_Pictures> LoadPictures(int inspectionId, string syncId)
        {
            return ReadPictures(inspectionId, syncId);
        }

        /// <summary>
        /// Reads the non-deleted pictures for one inspection into new objects.
        /// </summary>
        private static List<UTG_InspectionItems_Pictures> ReadPictures(int inspectionId, string syncId)
        {
            var result = new List<UTG_InspectionItems_Pictures>();
            using (var connection = new SQLiteConnection(DataAccess.Connection.ConnectionString))
            {
                connection.Open();
                using (var command = new SQLiteCommand())
                {
                    command.Connection = connection;
                    // A non-zero inspectionId selects by UTGInspectionId. Zero selects by
                    // UTGItemMasterId using syncId, the local key InsertAsync stores as masterId,
                    // so pictures of a row never sent can still be found.
                    if (inspectionId != 0)
                    {
                        command.CommandText = @"SELECT SyncId, PictureId, PicturePath, Picture, UTGInspectionId,
                             CreatedOn, ModifiedOn, ThumbnailPath,
                             CreatedById, ModifiedById, IsDeleted, Comments, IsSketch, SyncStatus
                      FROM UTG_InspectionItem_Pictures
                      WHERE UTGInspectionId = @InspectionId AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                        command.Parameters.AddWithValue("@InspectionId", inspectionId);
                    }
                    else
                    {
                        command.CommandText = @"SELECT SyncId, PictureId, PicturePath, Picture, UTGInspectionId,
                             CreatedOn, ModifiedOn, ThumbnailPath,
                             CreatedById, ModifiedById, IsDeleted, Comments, IsSketch, SyncStatus
                      FROM UTG_InspectionItem_Pictures
                      WHERE UTGItemMasterId = @UTGItemMasterId AND (IsDeleted = 0 OR IsDeleted IS NULL)";
                        command.Parameters.AddWithValue("@UTGItemMasterId", syncId);
                    }
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var picturePath = reader["PicturePath"] != DBNull.Value ? reader["PicturePath"].ToString() : string.Empty;
                            var comment = reader["Comments"] != DBNull.Value ? reader["Comments"].ToString() : string.Empty;
                            // A row counts as a sketch when its IsSketch column is non-zero or its
                            // comment contains the {{SK}} marker.
                            bool isSketch = (reader["IsSketch"] != DBNull.Value && Convert.ToInt32(reader["IsSketch"]) != 0)
                                            || comment.IndexOf("{{SK}}", StringComparison.Ordinal) >= 0;
                            // Image data is left empty and only the path is kept; the comment is
                            // passed through WithoutSketchMark before it reaches the view.
                            result.Add(new UTG_InspectionItems_Pictures
                            {
                                SyncId = reader["SyncId"] != DBNull.Value ? reader["SyncId"].ToString() : string.Empty,
                                PictureId = reader["PictureId"] != DBNull.Value ? Convert.ToInt32(reader["PictureId"]) : 0,
                                PicturePath = picturePath,
                                Picture = reader["Picture"] != DBNull.Value ? reader["Picture"].ToString() : string.Empty,
                                UTGInspectionId = reader["UTGInspectionId"] != DBNull.Value ? Convert.ToInt32(reader["UTGInspectionId"]) : 0,
                                ImageBase64 = string.Empty,
                                CreatedOn = reader["CreatedOn"] != DBNull.Value ? Convert.ToDateTime(reader["CreatedOn"]) : DateTime.MinValue,
                                ModifiedOn = reader["ModifiedOn"] != DBNull.Value ? Convert.ToDateTime(reader["ModifiedOn"]) : DateTime.MinValue,
                                ThumbnailPath = reader["ThumbnailPath"] != DBNull.Value ? reader["ThumbnailPath"].ToString() : string.Empty,
                                CreatedById = reader["CreatedById"] != DBNull.Value ? reader["CreatedById"].ToString() : string.Empty,
                                ModifiedById = reader["ModifiedById"] != DBNull.Value ? reader["ModifiedById"].ToString() : string.Empty,
                                IsDeleted = reader["IsDeleted"] != DBNull.Value ? Convert.ToInt32(reader["IsDeleted"]) : 0,
                                Comments = UTGItemPictureDAL.WithoutSketchMark(comment),
                                IsSketch = isSketch,
                                SyncStatus = reader["SyncStatus"] != DBNull.Value ? reader["SyncStatus"].ToString() : string.Empty
                            });
                        }
                    }
                }
            }
            return result;
        }
    }
}
