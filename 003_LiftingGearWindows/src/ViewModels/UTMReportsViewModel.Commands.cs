/*
 * Drives the UTM report screen: it loads the job's reports for the chosen categories into a grid,
 * and lets the user add, edit, copy and delete a report with its thickness reading rows. LoadData
 * fills ItemsCollection on a background task and keeps JSON clones in OriginalList, while the form
 * works on CurrentModel and on ItemsCollections, the reading rows. A save writes the report and
 * its readings to the local store first (SaveReport), then SyncReport uploads what SaveReport
 * kept, so the two must run in that order. New structures, class rules and panels follow one
 * pattern: insert locally, set SyncId and the next id, save again, then sync. The plan and class
 * pickers copy files into a per-item folder under the user's documents folder.
 */
using System;
using Zentanor.RennoVo;
using System.IO;
using System.Data;
 using System.Data.SQLite;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Strings;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using System.Threading.Tasks;
using System.Windows;
using System.Net.Mail;
using System.Threading;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    public partial class UTMReportsViewModel : BaseViewModel, IDisposable
    {

        /// <summary>
        /// Most of these windows are replaced by a new instance when their command opens them,
        /// since a WPF window that has been closed cannot be shown again. The fields keep the
        /// latest instance so the Save, Add and import handlers can close it.
        /// </summary>
        frmNewItemTypePopupxaml ItemTypePopup = new frmNewItemTypePopupxaml();
        frmAddNewStructurePopup structurePopup = new frmAddNewStructurePopup();
        frmAddNewReadingPopup readingPopup = new frmAddNewReadingPopup();
        frmAddEditPanel panelPopup = new frmAddEditPanel();
        frmAddEditLocation locationPopup = new frmAddEditLocation();
        frmAddNewClassRulePopup classRulePopup = new frmAddNewClassRulePopup();
        frmImportPanel importPanelPopup = new frmImportPanel();

        // Selection Properties
        private bool _suppressStructureChangeConfirmation = false;
        /// <summary>
        /// This flag is true only while ExecuteAddCommand sets SelectedStructure to null, and the
        /// flag above is true only while LoadReport reads the readings; both are lowered right
        /// after that one step.
        /// </summary>
        private bool _isInternalStructureUpdate = false;

        private LocationModel _selectedLocation = new LocationModel();

        /// <summary>
        /// ExecuteAddNewClassRuleCommand replaces this with a fresh model each time the popup
        /// opens, and SaveNewClassRule fills its ids and structure before it is uploaded.
        /// </summary>
        public ClassRuleModel NewClassRule { get; set; } = new ClassRuleModel(); // Initialized for the Add popup

        public int reportID = 0;
        /// <summary>
        /// Needs at least one category in cats: with four or fewer, the title comes from the first
        /// category's name, and an empty list would give null there. The lists start empty so none
        /// is null while the lookups below run synchronously; LoadData then fills the report grid
        /// on a background task.
        /// </summary>
        public UTMReportsViewModel(List<CategoryModel> cats)
        {
            IsEditing = false;
            Photos = new PhotosDataModel();
            StandardTypes = new List<StandardTypeModel>();
            Inspectors = new List<InspectorModel>();

            // Initialize
            ItemTypes = new List<ItemTypeModel>();
            Structures = new List<StructureModel>();
            ClassRules = new List<ClassRuleModel>();

            ItemsList = new List<UTMReportModel>();
            ItemsCollection = new ObservableCollection<UTMReportDataModel>();
            OriginalList = new List<UTMReportDataModel>();
            CurrentModel = new UTMReportDataModel();

            // Init Lists
            LocationsList = new List<LocationModel>();
            PanelsList = new ObservableCollection<PanelModel>();
            PanelsGroupList = new ObservableCollection<PanelGroupModel>();

            SubCategories = new List<SubCategoryModel>();

            // 1. Store Filters
            SelectedCategories = cats;
            // With five or more categories the title is the fixed "Inspection Items"; with one to
            // four it is the first category's name in upper case.
            if (this.SelectedCategories.Count > 4)
                FormTitle = "Inspection Items";
            else
                FormTitle = this.SelectedCategories.FirstOrDefault().CategoryName.ToUpper(); // Set Form Title based on Category

            // ---------------------------------------------------------
            // 2. GLOBAL COMPLETION LOGIC
            // ---------------------------------------------------------

            // Attach Events
            OnCompleted += UTMReportsViewModel_OnCompleted;

            // ItemsCollections holds the reading rows of the report open in the form; it is
            // separate from ItemsCollection, which holds the report rows of the grid.
            ItemsCollections = new ObservableCollection<UTMReportDataModel>();

            // Commands
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            ViewCommand = new RelayCommand(ExecuteViewCommand);
            DeleteCommand = new RelayCommand(ExecuteDeleteCommand);
            DeleteReadingCommand = new RelayCommand(ExecuteDeleteReadingCommand);
            CopyReadingCommand = new RelayCommand(ExecuteCopyReadingsCommand);
            CopyCommand = new RelayCommand(ExecuteCopyCommand);
            RefreshCommand = new RelayCommand(ExecuteRefreshCommand);
            AddNewItemTypeCommand = new RelayCommand(ExecuteAddNewItemTypeCommand);
            AddNewStructureCommand = new RelayCommand(ExecuteAddNewStructureCommand);
            AddNewPanelCommand = new RelayCommand(ExecuteAddNewPanelCommand);
            ImportFromExcelCommand = new RelayCommand(ExecuteImportFromExcelCommand);
            EditItemPanelCommand = new RelayCommand(ExecuteEditPanelCommand);
            AddNewPanelGroupCommand = new RelayCommand(ExecuteAddNewPanelGroupCommand);
            AddNewReadingCommand = new RelayCommand(ExecuteAddNewReadingCommand);
            AddNewClassRuleCommand = new RelayCommand(ExecuteAddNewClassRuleCommand);
            AddNewLocationCommand = new RelayCommand(ExecuteAddNewLocationCommand);
            GridSaveCommand = new RelayCommand(ExecuteGridSaveCommand);
            // All four page commands call UpdatePaging, which puts every report on one page, so
            // they only refresh the counters.
            FirstPageCommand = new RelayCommand(MoveToFirstPage);
            PreviousPageCommand = new RelayCommand(MoveToPreviousPage);
            NextPageCommand = new RelayCommand(MoveToNextPage);
            LastPageCommand = new RelayCommand(MoveToLastPage);
            AddNewDrawingCommand = new RelayCommand(ExecuteAddNewDrawing);
            AddNewInspectionPlan = new RelayCommand(ExecuteAddNewInspectionPlan);
            AddNewInspectionClass = new RelayCommand(ExecuteAddNewInspectionClass);
            AddNewJobInspectionImageCommand = new RelayCommand(UploadJobInspectionFileCommand);
            DeletePanelDrawingCommand = new RelayCommand(ExecuteDeletePanelDrawing);
            EditPanelDrawingCommand = new RelayCommand(ExecuteEditPanelDrawing);
            DeletePlanFileCommand = new RelayCommand(ExecuteDeletePlanFile);
            EditPlanFileCommand = new RelayCommand(ExecuteEditPlanFile);
            DeleteClassFileCommand = new RelayCommand(ExecuteDeleteClassFile);
            EditClassFileCommand = new RelayCommand(ExecuteEditClassFile);
            OpenFileCommand = new RelayCommand(ExecuteOpenFileCommand);
            ImportPanelCommand = new RelayCommand(ExecuteImportPanelCommand);
            SaveStructureCommand = new RelayCommand(ExecuteSaveStructureCommand);
            SaveClassRuleCommand = new RelayCommand(ExecuteSaveClassRuleCommand);
            AddReadingRowCommand = new RelayCommand(ExecuteAddReadingRowCommand);

            // Fetch Standards

            StandardTypes = new StandardType().Get();
            // Only structures with ItemtypeId 2910 are offered; SaveReport and SaveNewStructure
            // write the same id, and ExecuteSaveStructureCommand reloads with this same query.
            string structSql = "SELECT * FROM Structures WHERE ItemtypeId = 2910 ORDER BY StructureName";
            Structures = SQLiteManager.SQLite.GetAll<StructureModel>("", structSql);
            Inspectors = new Inspector()
                            .Get()
                            .OrderBy(x => x.InspectorName)
                            .ToList();


            // Only inspectors mapped to the current job (FetchDataParam.jobNo) stay in the list,
            // in the name order set above; a job with no mappings leaves the list empty.
            var mappings = new JobInspector().Get(new JobInspectorModel { JobNo = FetchDataParam.jobNo });
            var allowedInspectorIds = mappings.Select(x => x.InspectorId).ToList();

            Inspectors = Inspectors
                            .Where(i => allowedInspectorIds.Contains(i.InspectorId))
                            .ToList();

            // LocationsList is used again by LoadData to resolve each report's location and by
            // LoadReport to select the report's location.
            LocationsList = new Locations().GetByRig();

            // Initialize New Item Form Data
            SelectedItemType = new ItemTypeModel();
            SelectedStructure = new StructureModel();


            // The category ids are joined into a comma list for the SQL IN clauses; for example,
            // categories 3 and 7 give "3,7". LoadData reads SubCategories again with the same
            // filter.
            string categoryIds = string.Join(",", SelectedCategories.Select(x => x.CategoryId).ToList());
            SubCategories = SQLiteManager.SQLite.GetAll<SubCategoryModel>("", $"select * from subcategory where categoryid in ({categoryIds}) order by name");


            // Item types are those linked to any selected category through itemtypecategory. They
            // are added to the list created above, which is still empty at this point.
            var types = SQLiteManager.SQLite.GetAll<ItemTypeModel>("", $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({categoryIds})) order by name");
            ItemTypes.AddRange(types);

            // Start Loading
            LoadData();
            // LoadData returns as soon as its task starts, so the representatives are read while
            // the grid is still loading.
            LoadRepresentatives();
        }


        /// <summary>
        /// Keeps the picked file's original path and its whole content as Base64 in CurrentModel.
        /// Unlike the plan and class pickers, it copies nothing into the item folder and checks no
        /// size. Cancelling the dialog leaves the model as it was.
        /// </summary>
        private void ExecuteAddNewDrawing(object obj)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Supported Files (*.png;*.jpg;*.jpeg;*.bmp;*.pdf;*.xls;*.xlsx)|*.png;*.jpg;*.jpeg;*.bmp;*.pdf;*.xls;*.xlsx";
            dialog.Title = "Select DRAFT PDF/Excel";

            if (dialog.ShowDialog() == true)
            {
                string sourcePath = dialog.FileName;
                string fileName = System.IO.Path.GetFileName(sourcePath);
                string ext = System.IO.Path.GetExtension(sourcePath).ToLower();
                // The whole file is read into memory to build ImageBase64, and PicturePath and
                // ThumbnailPath both point at the original file.
                byte[] bytes = File.ReadAllBytes(sourcePath);
                string serverPath = Convert.ToBase64String(bytes);
                CurrentModel.PicturePath = sourcePath;
                CurrentModel.PictureName = fileName;
                CurrentModel.ImageBase64 = serverPath;
                CurrentModel.ThumbnailPath = sourcePath;
            }
        }

        /// <summary>
        /// Copies the picked plan file into the item's StructureFiles folder after a size check,
        /// then points CurrentModel's plan fields at the copy. A cancelled dialog or an oversized
        /// file leaves the model unchanged.
        /// </summary>
        private void ExecuteAddNewInspectionPlan(object obj)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Supported Files (*.pdf;*.xls;*.xlsx)|*.pdf;*.xls;*.xlsx";
            dialog.Title = "Select SPREADSHEET PDF/Excel";

            if (dialog.ShowDialog() == true)
            {
                string sourcePath = dialog.FileName;
                string fileName = System.IO.Path.GetFileName(sourcePath);
                string ext = System.IO.Path.GetExtension(sourcePath).ToLower();
                FileInfo fileInfo = new FileInfo(sourcePath);
                long fileSize = fileInfo.Length;

                // 🔥 10MB Limit
                const long maxFileSize = 10 * 1024 * 1024; // 10MB

                // The limit is 10 * 1024 * 1024 = 10,485,760 bytes, and a file of exactly that
                // size passes. The message shows the size in MB rounded to two places; for
                // example, 15,728,640 bytes shows as 15MB.
                if (fileSize > maxFileSize)
                {
                    MessageBox.Show(
                        $"File size exceeds the maximum limit of 10MB.\n" +
                        $"Selected file: {Math.Round(fileSize / (1024.0 * 1024.0), 2)}MB",
                        "File Too Large",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                // Picks the folder key in three cases. With no SyncId and no SubFolderId, a new
                // GUID becomes SubFolderId. With no SyncId but a SubFolderId, that id is reused,
                // so later files of the same unsaved item land in the same folder. With a SyncId,
                // that id is used and also copied into SubFolderId.
                string syncId = Guid.NewGuid().ToString();
                if (string.IsNullOrWhiteSpace(CurrentModel.SyncId) && string.IsNullOrEmpty(CurrentModel.SubFolderId))
                    CurrentModel.SubFolderId = syncId;
                else if (string.IsNullOrWhiteSpace(CurrentModel.SyncId) && !string.IsNullOrEmpty(CurrentModel.SubFolderId))
                    syncId = CurrentModel.SubFolderId;
                else
                {
                    syncId = CurrentModel.SyncId;
                    CurrentModel.SubFolderId = CurrentModel.SyncId;
                }

                // An unsaved item's folder is "SFile_" followed by the key, and a synced item's
                // folder is its SyncId alone; the edit pickers build the same name from the same
                // fields.
                string folderName = string.IsNullOrWhiteSpace(CurrentModel.SyncId) ? ("SFile_" + syncId) : CurrentModel.SyncId;

                // ✅ Local folder
                string localFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Tank", "StructureFiles", folderName);

                // CreateDirectory does nothing when the folder already exists. Copy with overwrite
                // set to true replaces a file of the same name, so picking the same file twice
                // leaves one copy.
                Directory.CreateDirectory(localFolder);

                string destinationPath = Path.Combine(localFolder, fileName);

                File.Copy(sourcePath, destinationPath, true);

                byte[] bytes = File.ReadAllBytes(sourcePath);

                // ✅ Save local path for Grid display
                CurrentModel.PlanPath = destinationPath;
                CurrentModel.PlanName = fileName;
                CurrentModel.PlanFileExtension = ext;
                // The size is stored as the byte count in text form, for example "524288".
                CurrentModel.PlanFileSize = fileInfo.Length.ToString();
            }
        }

        /// <summary>
        /// Follows the plan picker's steps for the class fields: size check, folder key, copy into
        /// the item folder, then CurrentModel points at the copy.
        /// </summary>
        private void ExecuteAddNewInspectionClass(object obj)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Supported Files (*.pdf;*.xls;*.xlsx)|*.pdf;*.xls;*.xlsx";
            dialog.Title = "Select DRAWING PDF/Excel";

            if (dialog.ShowDialog() == true)
            {
                string sourcePath = dialog.FileName;
                string fileName = System.IO.Path.GetFileName(sourcePath);
                string ext = System.IO.Path.GetExtension(sourcePath).ToLower();
                // 🔥 10MB Limit Check

                FileInfo fileInfo = new FileInfo(sourcePath);
                long fileSize = fileInfo.Length;

                // 10 MB Limit
                const long maxFileSize = 10 * 1024 * 1024; // 10MB

                // Above 10,485,760 bytes the pick is refused with a warning, and the class fields
                // keep their old values.
                if (fileSize > maxFileSize)
                {
                    MessageBox.Show(
                        $"File size exceeds the maximum limit of 10MB.\n" +
                        $"Selected file: {Math.Round(fileSize / (1024.0 * 1024.0), 2)}MB",
                        "File Too Large",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                // The folder key rules match the plan picker's, so an item's plan and class files
                // end up in one folder.
                string syncId = Guid.NewGuid().ToString();
                if (string.IsNullOrWhiteSpace(CurrentModel.SyncId) && string.IsNullOrEmpty(CurrentModel.SubFolderId))
                    CurrentModel.SubFolderId = syncId;
                else if (string.IsNullOrWhiteSpace(CurrentModel.SyncId) && !string.IsNullOrEmpty(CurrentModel.SubFolderId))
                    syncId = CurrentModel.SubFolderId;
                else
                {
                    syncId = CurrentModel.SyncId;
                    CurrentModel.SubFolderId = CurrentModel.SyncId;
                }

                string folderName = string.IsNullOrWhiteSpace(CurrentModel.SyncId) ? ("SFile_" + syncId) : CurrentModel.SyncId;

                // ✅ Local folder
                string localFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Tank", "StructureFiles", folderName);

                Directory.CreateDirectory(localFolder);

                string destinationPath = Path.Combine(localFolder, fileName);

                File.Copy(sourcePath, destinationPath, true);

                byte[] bytes = File.ReadAllBytes(sourcePath);

                // ✅ Save local path for Grid display
                CurrentModel.ClassFilePath = destinationPath;
                CurrentModel.ClassFileName = fileName;
                CurrentModel.ClassFileExtension = ext;
                CurrentModel.ClassFileSize = fileInfo.Length.ToString();
            }
        }

        /// <summary>
        /// Takes the slot name from the command parameter, stores the picked file locally as a job
        /// inspection file, then tries to upload it. Once the local save succeeds, the file is
        /// added to CurrentModel.JobFiles whether the upload succeeds, is refused, or throws; the
        /// last two show a warning. A null parameter or a cancelled dialog ends the command with
        /// nothing stored.
        /// </summary>
        private void UploadJobInspectionFileCommand(object parameter)
        {
            try
            {
                if (parameter == null)
                    return;

                // "Slot1" gets the section name "Inspection Plan" and "Slot2" gets "Inspection
                // Class". Any other text keeps "Unknown" as the section name but is still stored
                // as the slot.
                string slot = parameter.ToString();

                // Determine slot title
                string titleString = "Unknown";

                switch (slot)
                {
                    case "Slot1":
                        titleString = "Inspection Plan";
                        break;

                    case "Slot2":
                        titleString = "Inspection Class";
                        break;
                }

                // Open file dialog
                var dialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "Supported Files|*.pdf;*.xlsx;*.xls|PDF Files|*.pdf|Excel Files|*.xlsx;*.xls",
                    Title = "Select PDF or Excel File",
                    Multiselect = false
                };

                if (dialog.ShowDialog() != true)
                    return;

                string sourcePath = dialog.FileName;

                // Extension
                string ext = Path.GetExtension(sourcePath).ToLower();

                // Convert file to Base64
                byte[] bytes = File.ReadAllBytes(sourcePath);
                // The file goes into the model as Base64, while FileUrl and ThumbnailPath keep the
                // original path. FileType is "PDF" for .pdf and "Excel" for any other extension,
                // such as .xls or .xlsx.
                string base64 = Convert.ToBase64String(bytes);

                // Create model
                AddInspFile model = new AddInspFile
                {
                    AdditionalalInspId = 0,
                    JobNo = FetchDataParam.jobNo,
                    PdfAddInspFileBase64 = base64,
                    FileName = Path.GetFileName(sourcePath),
                    FileUrl = sourcePath,
                    ThumbnailPath = sourcePath,
                    FileExtension = ext,
                    FileOrder = 1,
                    SectionName = titleString,
                    Slot = slot,
                    SyncId = null,
                    UserId = GetLoginParameter.UserId,
                    FileType = ext == ".pdf" ? "PDF" : "Excel",
                    IsUpdated = 1
                };

                // Save locally first
                int localSaveResult = new JobInspectionFilesDAL().InsertUpdate(model);

                // A result of 0 or less means the local insert failed, so the command stops before
                // any upload and nothing is added to the form.
                if (localSaveResult <= 0)
                {
                    MessageBox.Show("File could not be saved locally.",
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    return;
                }

                try
                {
                    // The sync id is taken from the model's Id after the local insert, and stored,
                    // since the server's answer finds the row by it.
                    model.SyncId = model.Id.ToString();
                    new JobInspectionFilesDAL().InsertUpdate(model);
                    // A Sync result above 0 counts as uploaded; 0 or less leaves the file saved
                    // only in the local store and shows the offline warning.
                    int syncResult = new JobInspectionFilesDAL().Sync(model);

                    // Check sync result
                    if (syncResult > 0)
                    { 
                        // Add to UI collection only if everything succeeded
                        AddFileToCollection(model);
                    }
                    else
                    {
                        // Sync failed - show warning but still add to collection
                        MessageBox.Show("File saved locally but not synced to server.\nSync manually later.",
                                        "Offline Save",
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Warning);

                        // Still add to collection so user sees the file
                        AddFileToCollection(model);
                    }
                }
                catch (Exception cloudEx)
                {
                    // Network/HTTP error during sync
                    model.IsUpdated = 1;
                    // An exception from the second save or from the upload lands here, and the row
                    // written by the first insert stays in the local store. If this save throws
                    // too, the outer handler shows the error and the file is not added to the
                    // form.
                    new JobInspectionFilesDAL().InsertUpdate(model);

                    MessageBox.Show($"File saved locally but upload failed.\nError: {cloudEx.Message}",
                                    "Upload Failed",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);

                    // Still add to collection so user sees the file
                    AddFileToCollection(model);
                }
            }
            catch (Exception ex)
            {
                // Errors before the local save, such as a file that cannot be read, end here with
                // nothing added to JobFiles.
                MessageBox.Show($"Unexpected error: {ex.Message}",
                                "Exception",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Creates JobFiles when it is missing, then appends the file. The four slot properties are
        /// computed from JobFiles and have no setters, so their change notices are raised by hand.
        /// </summary>
        private void AddFileToCollection(AddInspFile newFile)
        {
            if (CurrentModel.JobFiles == null)
                CurrentModel.JobFiles = new ObservableCollection<AddInspFile>();
            // Add
            CurrentModel.JobFiles.Add(newFile);

            // Notify UI
            OnPropertyChanged(nameof(HasFileSlot1));
            OnPropertyChanged(nameof(HasFileSlot2));
            OnPropertyChanged(nameof(FileSlot1));
            OnPropertyChanged(nameof(FileSlot2));
        }


        /// <summary>
        /// Clears the four drawing fields of CurrentModel, and nothing on disk is touched. The next
        /// SaveReport writes these nulls into the report.
        /// </summary>
        private void ExecuteDeletePanelDrawing(object obj)
        {
            CurrentModel.PicturePath = null;
            CurrentModel.PictureName = null;
            CurrentModel.ImageBase64 = null;
            CurrentModel.ThumbnailPath = null;
        }
        /// <summary>
        /// Replaces the drawing the same way as ExecuteAddNewDrawing: a new pick overwrites all
        /// four drawing fields, and a cancel keeps the old ones.
        /// </summary>
        private void ExecuteEditPanelDrawing(object obj)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Supported Files (*.png;*.jpg;*.jpeg;*.bmp;*.pdf;*.xls;*.xlsx)|*.png;*.jpg;*.jpeg;*.bmp;*.pdf;*.xls;*.xlsx";
            dialog.Title = "Select Panel Drawing / PDF / Excel";

            if (dialog.ShowDialog() == true)
            {
                string sourcePath = dialog.FileName;
                string fileName = System.IO.Path.GetFileName(sourcePath);
                string ext = System.IO.Path.GetExtension(sourcePath).ToLower();
                byte[] bytes = File.ReadAllBytes(sourcePath);
                string serverPath = Convert.ToBase64String(bytes);
                CurrentModel.PicturePath = sourcePath;
                CurrentModel.PictureName = fileName;
                CurrentModel.ImageBase64 = serverPath;
                CurrentModel.ThumbnailPath = sourcePath;
            }
        }


        /// <summary>
        /// Opens the path with its default application through the shell. A null, empty or
        /// non-string parameter does nothing, and a failure to start shows the exception text.
        /// </summary>
        private void ExecuteOpenFileCommand(object obj)
        {
            string path = obj as string;

            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    // Opens the file using the system's default application
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = path,
                        UseShellExecute = true
                    });
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to open file.\n" + ex.Message,
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Only the model's references are cleared; the copied file stays in the item's
        /// StructureFiles folder.
        /// </summary>
        private void ExecuteDeletePlanFile(object obj)
        {
            CurrentModel.PlanPath = null;
            CurrentModel.PlanName = null;
            CurrentModel.ImageBase64 = null;
            CurrentModel.PlanFileExtension = null;
            CurrentModel.PlanFileSize = null;
        }
        /// <summary>
        /// Replaces the plan using the same size check and copy as ExecuteAddNewInspectionPlan. The
        /// folder is taken from SyncId or SubFolderId as they stand, without setting SubFolderId,
        /// so with neither set the folder is named just "SFile_".
        /// </summary>
        private void ExecuteEditPlanFile(object obj)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Supported Files (*.pdf;*.xls;*.xlsx)|*.pdf;*.xls;*.xlsx";
            dialog.Title = "Select Plan File PDF/Excel";

            if (dialog.ShowDialog() == true)
            {
                string sourcePath = dialog.FileName;
                string fileName = System.IO.Path.GetFileName(sourcePath);
                string ext = System.IO.Path.GetExtension(sourcePath).ToLower();
                FileInfo fileInfo = new FileInfo(sourcePath);
                long fileSize = fileInfo.Length;

                // 🔥 10MB Limit
                const long maxFileSize = 10 * 1024 * 1024; // 10MB

                if (fileSize > maxFileSize)
                {
                    MessageBox.Show(
                        $"File size exceeds the maximum limit of 10MB.\n" +
                        $"Selected file: {Math.Round(fileSize / (1024.0 * 1024.0), 2)}MB",
                        "File Too Large",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                // ✅ Local folder
                string localFolder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    "Tank",
                    "StructureFiles",
                    // An unsaved item has no SyncId; its files are in its "SFile_" folder.
                    string.IsNullOrWhiteSpace(CurrentModel.SyncId) ? "SFile_" + CurrentModel.SubFolderId : CurrentModel.SyncId);

                Directory.CreateDirectory(localFolder);

                string destinationPath = Path.Combine(localFolder, fileName);

                File.Copy(sourcePath, destinationPath, true);

                byte[] bytes = File.ReadAllBytes(sourcePath);

                // ✅ Save local path for Grid display
                CurrentModel.PlanPath = destinationPath;
                CurrentModel.PlanName = fileName;
                CurrentModel.PlanFileExtension = ext;
                CurrentModel.PlanFileSize = fileInfo.Length.ToString();
                
            }
        }
        /// <summary>
        /// Clears the class fields; the copied file stays on disk.
        /// </summary>
        private void ExecuteDeleteClassFile(object obj)
        {
            CurrentModel.ClassFilePath = null;
            CurrentModel.ClassFileName = null;
            CurrentModel.ImageBase64 = null;
            CurrentModel.ClassFileExtension = null;
            CurrentModel.ClassFileSize = null;
        }
        /// <summary>
        /// Replaces the class file using the same size check and folder rule as
        /// ExecuteEditPlanFile.
        /// </summary>
        private void ExecuteEditClassFile(object obj)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Supported Files (*.pdf;*.xls;*.xlsx)|*.pdf;*.xls;*.xlsx";
            dialog.Title = "Select Panel Drawing / PDF / Excel";

            if (dialog.ShowDialog() == true)
            {
                string sourcePath = dialog.FileName;
                string fileName = System.IO.Path.GetFileName(sourcePath);
                string ext= System.IO.Path.GetExtension(sourcePath).ToLower();

                FileInfo fileInfo = new FileInfo(sourcePath);
                long fileSize = fileInfo.Length;    
                // 10MB Limit
                const long maxFileSize = 10 * 1024 * 1024;

                if (fileSize > maxFileSize)
                {
                    MessageBox.Show(
                        $"File size exceeds the maximum limit of 10MB.\n" +
                        $"Selected file: {Math.Round(fileSize / (1024.0 * 1024.0), 2)}MB",
                        "File Too Large",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                // The folder follows the rule used in ExecuteEditPlanFile, so a replaced class
                // file lands in the same folder as the item's plan.
                string localFolder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    "Tank",
                    "StructureFiles",
                    string.IsNullOrWhiteSpace(CurrentModel.SyncId) ? "SFile_" + CurrentModel.SubFolderId : CurrentModel.SyncId);

                Directory.CreateDirectory(localFolder);
                

                string destinationPath = Path.Combine(localFolder, fileName);

                File.Copy(sourcePath, destinationPath, true);

                byte[] bytes = File.ReadAllBytes(sourcePath);


                // ✅ Save local path for Grid display
                CurrentModel.ClassFilePath = destinationPath;
                CurrentModel.ClassFileName = fileName;
                CurrentModel.ClassFileExtension = ext;
                CurrentModel.ClassFileSize = fileInfo.Length.ToString();

            }
        }
        /// <summary>
        /// Empties the three lists, then, on a background task, reads the job's reports for the
        /// selected categories and builds one UTMReportDataModel per report. Each model gets its
        /// property columns, attached panels, revision files and subcategory ticks. Each row is
        /// added to ItemsCollection on the UI thread, and a JSON clone goes into OriginalList,
        /// which UpdatePaging counts at the end. The method returns as soon as the task starts, so
        /// callers see empty lists until rows arrive.
        /// </summary>
        private void LoadData(string query = "")
        {
            ShowLoader = true;

            Message = "Please wait while the system is loading data...";
            ItemsList = new List<UTMReportModel>();
            ItemsCollection = new ObservableCollection<UTMReportDataModel>();
            OriginalList = new List<UTMReportDataModel>();
            Task.Factory.StartNew(() =>
            {
                ItemsList = new UTMReportsDAL().Get(new UTMReportModel
                {
                    JobNo = FetchDataParam.jobNo,
                    Categories = SelectedCategories,
                });



                // The search match ignores case and only looks at ExaminedPart; a report without
                // one does not match.
                if (!string.IsNullOrWhiteSpace(query))
                    ItemsList = ItemsList.Where(x => (x.ExaminedPart ?? string.Empty).ToLower().Contains(query.ToLower())).ToList();

                // Items are sorted newest first by id, and both collections are filled in this
                // order.
                // A deleted report stays in the table, flagged, until its delete reaches the server;
                // it is not listed.
                ItemsList = ItemsList.Where(x => x.IsDeleted == 0).OrderByDescending(x => x.UTMReportId).ToList();
                // With LocationId 0 every panel of the job is read; otherwise only the location's
                // panels are read. These are offered to reports that have no saved panel links.
                List<PanelModel> panels;
                if (FetchDataParam.LocationId == 0)
                    panels = new PanelDAL().GetByJob(FetchDataParam.jobNo);
                else
                    panels = new PanelDAL().GetByLocation(FetchDataParam.LocationId);
                // This list is joined with ", ", for example "3, 7", which SQL reads the same way
                // as "3,7".
                string catIds = string.Join(", ", SelectedCategories.Select(x => x.CategoryId));
                var reportIds = ItemsList.Select(x => x.UTMReportId).ToList();

                // The subcategory links of all listed reports are read in one query and then split
                // per report in the loop below.
                var subResults = new UTMReportCategories().GetResult(new UTMReportCategoryModel
                {
                    QueryString = $"SELECT * FROM UTMReportCategories WHERE UTMReportId IN ({string.Join(",", reportIds)}) AND CategoryId IN ({catIds})"
                });

                // Indexes offset - 3 to offset - 1, that is 38, 39 and 40, hold the three pipe
                // fields of each property row. Indexes from 41 onwards become the extra names in
                // AcceptableValues and the AddensionalProperties entries.
                int offset = 41;

                Thread.Sleep(1000);
                // 3. Map to DataGrid
                foreach (var x in ItemsList)
                {
                    // These are this report's subcategory links in SubCategoryId order; only their
                    // ids are kept, as tempModel.SubCategories.
                    var settings = subResults.Where(s => s.UTMReportId == x.UTMReportId).OrderBy(s => s.SubCategoryId).ToList();
                    // One property query runs per report, and rows 0, 1 and 2 of the result are
                    // read below as the discharge, suction and relief rows.
                    var properties = new UTMReportPropertiesDAL().Get(new UTMReportPropertiesModel
                    {
                        UTMReportId = x.UTMReportId
                    });

                    // A report whose LocationId is not in LocationsList gets LocationItemId 0.
                    LocationModel locationSelected = LocationsList.FirstOrDefault(y => y.LocationId == x.LocationId);

                    // --- MAPPING START ---
                    ObservableCollection<string> acceptableValues = new ObservableCollection<string>();

                    // Check if we have valid properties for this item
                    if (properties.Count > 0)
                    {
                        // 1. Define Standard Field Names
                        acceptableValues.Add("Discharge Pipe");
                        acceptableValues.Add("Suction Pipe");
                        acceptableValues.Add("Relief Pipe");

                        // 2. Get Extended Columns from Database (Starting after index 40)
                        // We use string.Empty as a fallback to prevent crashes
                        for (int k = offset; k < properties[0].Columns.Count; k++)
                        {
                            // For example, if the first row has 44 columns, the values at 41, 42
                            // and 43 follow the three fixed names, giving six entries; a null
                            // column adds an empty string.
                            acceptableValues.Add(properties[0].Columns[k] ?? string.Empty);
                        }
                    }

                    // 2. Create UI Item
                    UTMReportDataModel tempModel = new UTMReportDataModel()
                    {

                        UTMReportId = x.UTMReportId,
                        LocalUTMReportId = x.LocalUTMReportId,
                        SyncId = x.SyncId,
                        Date = x.ReportDate,
                        ReportNo = x.ReportNo,
                        ClientRef = x.ClientRef,
                        NoOfReadings = Convert.ToInt32(x.NoOfReadings),
                        Description = x.ExaminedPart,
                        Standard = x.StandardType,
                        ExaminedPart = x.ExaminedPart,
                        TestArea = x.TestArea,
                        StandardName = x.StandardName,
                        CoatType = x.CoatType,
                        CoatingBrand = x.CoatingBrand,
                        CoatThickness = x.CoatThickness,
                        ItemType = x.ItemType,
                        ItemTypeId = x.ItemTypeID,
                        SubCategories = settings.Select(a => a.SubCategoryId).ToList(),
                        CategoryId = x.CategoryId,
                        AssessmentMethod = x.AssessmentMethod, 

                        // --- NEW FORM DATA MAPPING ---
                        StructureId = x.StructureId,
                        ClassRuleId = x.ClassRuleId,
                        IsNDT = "1" == x.IsAdditionalProcedure,

                        IsAutoSize = x.IsAutoGrid,
                        Picture = x.Picture,
                        PictureName = x.PictureName,
                        PicturePath = x.Thumbnail,
                        ThumbnailPath = x.Thumbnail,
                        ImageBase64 = x.Picture,
                        PlanImage = x.PlanImage,
                        PlanName = x.PlanName,
                        PlanPath = x.Plan,
                        PlanFileExtension = x.PlanFileExtension,
                        PlanFileSize = x.PlanFileSize,
                        ClassFileImage = x.ClassFileImage,
                        ClassFileName = x.ClassFileName,
                        ClassPath = x.Class,
                        ClassFileExtension = x.ClassFileExtension,
                        ClassFileSize = x.ClassFileSize,
                        LocationItemId = locationSelected?.LocationId ?? 0,

                        // Panel Data
                        PanelId = x.PanelId,
                        DrawingNo = x.DrawingNo,
                        VesselArea = x.VesselArea,
                        PanelGroupId = x.PanelGroupId,

                        // Inspector Data
                        InspectorId = x.InspectorId,
                        EmployeeNo = x.EmployeeNo,
                        CertificationNo = x.CertificationNo,


                        // UI Flags
                        IsSelected = false,
                        IsEditable = false,
                        IsLocked = true,
                        EnableItemOpenClose = false,
                        AcceptableValues = acceptableValues
                    };

                    // Helper to safe-parse numeric columns
                    string GetSafeProp(List<string> colData, int index)
                    {
                        // Returns "" for a null list, an index past the end, or a null cell, so
                        // short rows read as empty fields instead of throwing.
                        if (colData == null || index >= colData.Count)
                            return string.Empty;
                        return colData[index] ?? string.Empty;
                    }

                    // The property rows are read only when the report has the three rows
                    // (discharge, suction and relief, in that order); a report without them
                    // keeps these fields empty.
                    if (properties.Count > 2)
                    {
                        // Use the helper for all columns
                        tempModel.NominalSize = GetSafeProp(properties[0].Columns, 38);

                        // With offset 41, the three fields of each row come from columns 38, 39
                        // and 40.
                        tempModel.DischargePipe = GetSafeProp(properties[0].Columns, offset - 3);
                        tempModel.SectionH = GetSafeProp(properties[0].Columns, offset - 2);
                        tempModel.SectionP = GetSafeProp(properties[0].Columns, offset - 1);

                        tempModel.SuctionPipe = GetSafeProp(properties[1].Columns, offset - 3);
                        tempModel.EjectorSuction = GetSafeProp(properties[1].Columns, offset - 2);
                        tempModel.EjectorDischarge = GetSafeProp(properties[1].Columns, offset - 1);

                        tempModel.ReliefPipe = GetSafeProp(properties[2].Columns, offset - 3);
                        tempModel.ReliefSizeA = GetSafeProp(properties[2].Columns, offset - 2);
                        tempModel.ReliefSizeF = GetSafeProp(properties[2].Columns, offset - 1);

                        // Safe Column Loop
                        // acceptableValues holds the three fixed names first, so the name of the
                        // column at index 41 is acceptableValues[3].
                        int dynamicColumnIndex = 3;
                        // The loop runs up to the first row's column count; where the second or
                        // third row is shorter, GetSafeProp gives "" for it.
                        for (int i = offset; i < properties[0].Columns.Count; i++)
                        {
                            // We pass the index 'i' (41, 42, 43...) directly
                            string discVal = GetSafeProp(properties[0].Columns, i);
                            string suctVal = GetSafeProp(properties[1].Columns, i);
                            string reliVal = GetSafeProp(properties[2].Columns, i);

                            // A value is kept when it is Y, P or N, or when column 3 of its row
                            // holds that row's pipe name; otherwise it is replaced by "". For
                            // example, "X" in the discharge row is kept only if that row's column
                            // 3 reads "Discharge Pipe". FileName keeps the column index as text,
                            // for example "41".
                            tempModel.AddensionalProperties.Add(new UTMReportPropertiesDataModel
                            {
                                FileName = i.ToString(),
                                Name = acceptableValues[dynamicColumnIndex],
                                DischargePipe = discVal == "Y" || discVal == "P" || discVal == "N" || GetSafeProp(properties[0].Columns, 3) == "Discharge Pipe" ? discVal : string.Empty,
                                SuctionPipe = suctVal == "Y" || suctVal == "P" || suctVal == "N" || GetSafeProp(properties[1].Columns, 3) == "Suction Pipe" ? suctVal : string.Empty,
                                ReliefPipe = reliVal == "Y" || reliVal == "P" || reliVal == "N" || GetSafeProp(properties[2].Columns, 3) == "Relief Pipe" ? reliVal : string.Empty
                            });
                            dynamicColumnIndex++;
                        }
                    }

                    tempModel.AttachedPanels = new ObservableCollection<AttachedPanelModel>();
                    var panelResult = new UTMPanels().Get(new UTMPanelModel()
                    {
                        UTMReportId = x.UTMReportId,
                    });

                    // Saved panel links take precedence; with none, every panel read above is
                    // offered unticked. The list is empty only when the job or location has no
                    // panels.
                    if (panelResult.Any())
                    {
                        tempModel.AttachedPanels = new ObservableCollection<AttachedPanelModel>(
                            panelResult.Select(p => new AttachedPanelModel
                            {
                                PanelId = p.PanelId,
                                PanelDescription = p.PanelDescription,
                                IsSelected = p.IsSelected
                            })
                        );
                    }
                    else
                    {
                        tempModel.AttachedPanels = new ObservableCollection<AttachedPanelModel>();
                        foreach (var panel in panels)
                        {
                            tempModel.AttachedPanels.Add(new AttachedPanelModel
                            {
                                PanelId = panel.PanelId,
                                PanelDescription = panel.Description,
                                IsSelected = false
                            });
                        }
                    }

                    // Revision files are read by UTMReportId, and the last part of each file's
                    // path decides its group below.
                    var aadditionFilesResult = new UTMQueryRevisionFilesDAL().Get(new UTMQueryRevisionFileModel
                    {
                        QueryString = $"UTMReportId = { x.UTMReportId }"
                    });

                    List<UTMQueryRevisionFileItemDataModel> additionFilesDataModel = aadditionFilesResult
                        .Select(f => new UTMQueryRevisionFileItemDataModel(f))
                        .ToList();

                    // AdditionalJobFilesDataModel is given this new list first, so the Adds in the
                    // loop fill the model's own list.
                    List<UTMQueryRevisionFileItemDataModel> additionalInspFilesDataModel = new List<UTMQueryRevisionFileItemDataModel>();

                    tempModel.AdditionalJobFilesDataModel = additionalInspFilesDataModel;

                    foreach (var file in additionFilesDataModel)
                    {
                        double fileSize = 0;

                        if (!string.IsNullOrEmpty(file.Path) && File.Exists(file.Path))
                        {
                            FileInfo fi = new FileInfo(file.Path);
                            fileSize = fi.Length;
                        }

                         
                        List<string> slots = new List<string>();
                        if (!string.IsNullOrEmpty(file.Path))
                        {
                            // The name is the text after the last backslash, and the prefix is the
                            // text before its first underscore; for example, a path ending
                            // "\Slot2_plan.pdf" gives the prefix "Slot2". Slot1 and Slot2 files
                            // are typed AdditionalInspectionFile, and the other two known prefixes
                            // get JobInspectorFile. Files with any other prefix, or with no path,
                            // are left out. The prefix match ignores case.
                            var nameParts = file.Path.Split('\\');
                            var name = nameParts[nameParts.Length - 1];
                            string prefix = name.Split('_')[0];

                            if (string.Equals(prefix, "Slot1", StringComparison.OrdinalIgnoreCase) || string.Equals(prefix, "Slot2", StringComparison.OrdinalIgnoreCase))
                            {
                                slots.Add("AdditionalInspectionFile");
                                file.InspectionFileType = "AdditionalInspectionFile";
                                file.FileName = name;
                                tempModel.AdditionalJobFilesDataModel.Add(file);
                            }
                            else if (string.Equals(prefix, "AdditionalInspectionFile", StringComparison.OrdinalIgnoreCase))
                            {
                                slots.Add("JobInspectorFile");
                                file.InspectionFileType = "JobInspectorFile";
                                file.FileName = name;
                                tempModel.AdditionalJobFilesDataModel.Add(file);
                            }
                            else if(string.Equals(prefix, "JobInspectorFile", StringComparison.OrdinalIgnoreCase))
                            {
                                slots.Add("JobInspectorFile");
                                file.InspectionFileType = "JobInspectorFile";
                                file.FileName = name;
                                tempModel.AdditionalJobFilesDataModel.Add(file);
                            }
                        }
                        
                    }

                        // The add goes through the dispatcher, so ItemsCollection changes on the
                        // UI thread while the rest of the loop stays on the task. OriginalList
                        // gets a JSON clone, a snapshot that later edits to the grid row do not
                        // change.
                        Application.Current.Dispatcher.Invoke(() => ItemsCollection.Add(tempModel));
                    OriginalList.Add(JSon.Clone(tempModel));
                }
                // SubCategories is read again with this task's category list. Each report then
                // gets its own clones, so ticking IsSelected on one report's entry leaves the
                // other reports unchanged. For example, a report linked to subcategories 4 and 9
                // gets those two entries ticked.
                SubCategories = SQLiteManager.SQLite.GetAll<SubCategoryModel>("", $"select * from subcategory where categoryid in ({catIds}) order by name");
                foreach (var item in ItemsCollection)
                {
                    item.SubCategoriesCollection = new List<SubCategoryModel>(
                        SubCategories.Select(a => JSon.Clone(a))
                    );
                    foreach (var cat in item.SubCategoriesCollection)
                    {
                        if (item.SubCategories.Contains(cat.SubCategoryId))
                        {
                            cat.IsSelected = true;
                        }
                    }
                }
                // UpdatePaging runs after every report has been added, so the counters cover the
                // full list.
                UpdatePaging();
                Task.Delay(2000);

            });

        }
        #region Commands

        /// <summary>
        /// These three commands are created in the constructor with the structure save, class rule
        /// save and reading row handlers below.
        /// </summary>
        public ICommand SaveStructureCommand { get; set; }
        public ICommand SaveClassRuleCommand { get; set; }
        public ICommand AddReadingRowCommand { get; set; }

        /// <summary>
        /// The structure being entered in the new structure popup.
        /// </summary>
        public StructureModel NewStructure { get; set; } = new StructureModel();

        /// <summary>
        /// The reading row being entered in the new reading popup.
        /// </summary>
        public UTMReportDataModel NewReading { get; set; }

        /// <summary>
        /// The current report's job files by slot (Slot1 inspection plan, Slot2 inspection class),
        /// the latest of each.
        /// </summary>
        public AddInspFile FileSlot1 => CurrentModel?.JobFiles?.LastOrDefault(f => f.Slot == "Slot1");
        public AddInspFile FileSlot2 => CurrentModel?.JobFiles?.LastOrDefault(f => f.Slot == "Slot2");
        /// <summary>
        /// These read FileSlot1 and FileSlot2 on each call, and the UI learns of changes only when
        /// AddFileToCollection or GetJobFiles raises their notices.
        /// </summary>
        public bool HasFileSlot1 => FileSlot1 != null;
        public bool HasFileSlot2 => FileSlot2 != null;

        /// <summary>
        /// Holds readings removed from the form since the last Add or Load. SyncReport sends
        /// deletes for those that have a server ReadingId, then empties the list.
        /// </summary>
        private readonly List<UTMReadingModel> _deletedReadings = new List<UTMReadingModel>();

        /// <summary>
        /// Starts a blank report dated today in yyyy-MM-dd form and clears the structure, class
        /// rule, location and readings. It then loads the job files and tells the view to open the
        /// form.
        /// </summary>
        private void ExecuteAddCommand(object obj)
        {
            IsEditing = false;
            _deletedReadings.Clear();
            CurrentModel = new UTMReportDataModel() { Date = DateTime.Now.ToString("yyyy-MM-dd") };
            // _isInternalStructureUpdate is true only while SelectedStructure is being set to null
            // here.
            _isInternalStructureUpdate = true;
            SelectedStructure = null;
            _isInternalStructureUpdate = false;
            OnPropertyChanged(nameof(PreviewSource));
            SelectedClassRule = null;
            SelectedLocation = null;
            ItemsCollections = new ObservableCollection<UTMReportDataModel>();
            // GetJobFiles runs after CurrentModel is replaced, because it stores the files on the
            // new model.
            GetJobFiles();
            OnPropertyChanged(nameof(CurrentModel));
            OnAddEditPressed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only a UTMReportDataModel parameter is handled; anything else does nothing.
        /// </summary>
        private void ExecuteEditCommand(object obj)
        {
            if (!(obj is UTMReportDataModel row))
                return;
            LoadReport(row);
            OnAddEditPressed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// View opens the same editable form that Edit opens.
        /// </summary>
        private void ExecuteViewCommand(object obj)
        {
            ExecuteEditCommand(obj);
        }

        /// <summary>
        /// Opens the form with a copy of the report and its readings, saved as a new report.
        /// </summary>
        private void ExecuteCopyCommand(object obj)
        {
            if (!(obj is UTMReportDataModel row))
                return;
            LoadReport(row);
            // LoadReport sets IsEditing to true and loads the readings with their ids. Clearing
            // every id afterwards makes SaveReport find no LocalUTMReportId, so it inserts a new
            // report and new readings instead of updating the originals.
            IsEditing = false;
            CurrentModel.LocalUTMReportId = 0;
            CurrentModel.UTMReportId = 0;
            CurrentModel.ReportId = 0;
            CurrentModel.SyncId = null;
            foreach (var reading in ItemsCollections)
                ResetReadingIds(reading.ReadingModel);
            OnAddEditPressed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Puts a saved report and its readings into the form.
        /// </summary>
        public void LoadReport(UTMReportDataModel row)
        {
            // CurrentModel is the grid's row object itself, not a copy, so changes in the form
            // appear on that row; LoadData rebuilds the rows after a save.
            IsEditing = true;
            _deletedReadings.Clear();
            CurrentModel = row;
            ItemsCollections = new ObservableCollection<UTMReportDataModel>();
            // The confirmation flag is true only while GetPanelUTMData reads the readings.
            _suppressStructureChangeConfirmation = true;
            var readings = GetPanelUTMData(row.ReportId, row.StructureId, row.ClassRuleId, row.LocalUTMReportId);
            _suppressStructureChangeConfirmation = false;
            ItemsCollections = new ObservableCollection<UTMReportDataModel>(readings);
            // When the row's location is not in LocationsList, the previous SelectedLocation
            // stays.
            SelectedLocation = LocationsList.FirstOrDefault(l => l.LocationId == row.LocationItemId) ?? SelectedLocation;
            OnPropertyChanged(nameof(CurrentModel));
        }

        private void ExecuteBackCommand(object obj)
        {
            OnBackPressed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reloads with no search query, so any filter is dropped.
        /// </summary>
        private void ExecuteRefreshCommand(object obj)
        {
            LoadData();
        }

        /// <summary>
        /// A failed check shows its message and leaves the form open. After a local save the upload
        /// runs; a result of 0 or less only shows a notice, because the data is already stored. The
        /// grid then reloads and the form closes through OnBackPressed.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
            string message = SaveReport();
            if (message != null)
            {
                MessageBox.Show(message, "UTM Report", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (SyncReport() <= 0)
                new Alerts().ShowNotification("Report saved, but not synced to the server.", false);
            IsItemSaved = true;
            LoadData();
            OnItemSaved?.Invoke(this, EventArgs.Empty);
            OnBackPressed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The grid's save takes the same path as the form's save.
        /// </summary>
        private void ExecuteGridSaveCommand(object obj)
        {
            ExecuteSaveCommand(obj);
        }

        /// <summary>
        /// Checks the form and saves the report with its readings locally; returns the message for
        /// the user when a check fails, otherwise null.
        /// </summary>
        public string SaveReport()
        {
            // The checks run in this order, and only the first failure's message is returned, so
            // the user sees one problem at a time.
            if (SelectedStructure == null || SelectedStructure.StructureId <= 0)
                return "Please select a Structure.";
            // A location passes with either a LocationId or a LocalInternalLocationId other than
            // 0; it fails only when both are 0.
            if (SelectedLocation == null || (SelectedLocation.LocationId == 0 && SelectedLocation.LocalInternalLocationId == 0))
                return "Please select a Location.";
            // Any row whose reading holds an invalid value blocks the save; a row with no
            // ReadingModel is not checked here.
            if (ItemsCollections.Any(r => r.ReadingModel != null && r.ReadingModel.HasInvalidReading))
                return "Readings must be decimal numbers.";
            if (ItemsCollections.Any(r => r.SelectedPanel == null || r.SelectedPanel.PanelId == 0))
                return "Please select a Panel for every reading.";

            var dal = new UTMReportsDAL();
            // An existing local report is read back and updated, so fields not set below keep
            // their stored values. With LocalUTMReportId 0, or when no stored report is found, a
            // new report marked IsNew is built.
            var report = (CurrentModel.LocalUTMReportId > 0 ? dal.Get(new UTMReportModel { LocalUTMReportId = CurrentModel.LocalUTMReportId }).FirstOrDefault() : null)
                ?? new UTMReportModel { IsNew = true };
            report.StructureId = SelectedStructure.StructureId;
            report.LocalStructureId = SelectedStructure.LocalStructureId;
            // The class rule chosen in the form takes precedence; with none chosen, the report
            // keeps CurrentModel's ClassRuleId.
            report.ClassRuleId = SelectedClassRule?.RuleId ?? CurrentModel.ClassRuleId;
            report.LocationId = SelectedLocation.LocationId;
            // Only the first selected category is stored, and with no categories the id is 0.
            report.CategoryId = SelectedCategories?.FirstOrDefault()?.CategoryId ?? 0;
            // This is the same 2910 item type id that the structure queries filter on.
            report.ItemTypeID = 2910;
            report.ReportDate = CurrentModel.Date;
            report.ReportNo = CurrentModel.ReportNo;
            report.ClientRef = CurrentModel.ClientRef;
            report.ExaminedPart = CurrentModel.ExaminedPart;
            report.TestArea = CurrentModel.TestArea;
            report.DrawingNo = CurrentModel.DrawingNo;
            report.VesselArea = CurrentModel.VesselArea;
            report.InspectorId = CurrentModel.InspectorId;
            // NoOfReadings is the row count as text; for example, five rows give "5".
            report.NoOfReadings = ItemsCollections.Count.ToString();
            report.PicturePath = CurrentModel.PicturePath;
            report.PictureName = CurrentModel.PictureName;
            // Thumbnail and ThumbnailPath, Plan and PlanPath, and Class and ClassFilePath each get
            // the same value. LoadData reads Thumbnail, Plan and Class back into the form.
            report.Thumbnail = CurrentModel.ThumbnailPath;
            report.ThumbnailPath = CurrentModel.ThumbnailPath;
            report.PlanPath = CurrentModel.PlanPath;
            report.Plan = CurrentModel.PlanPath;
            report.PlanName = CurrentModel.PlanName;
            report.PlanFileExtension = CurrentModel.PlanFileExtension;
            report.PlanFileSize = CurrentModel.PlanFileSize;
            report.ClassFilePath = CurrentModel.ClassFilePath;
            report.Class = CurrentModel.ClassFilePath;
            report.ClassFileName = CurrentModel.ClassFileName;
            report.ClassFileExtension = CurrentModel.ClassFileExtension;
            report.ClassFileSize = CurrentModel.ClassFileSize;
            // A result of 0 or less means the write failed. In that case _savedReport keeps its
            // previous value and no reading is written.
            if (dal.InsertUpdate(report) <= 0)
                return "Failed to save the record. Please see the error logs.";
            // _savedReport is what SyncReport uploads. LocalUTMReportId is copied back to
            // CurrentModel so that a second save of the same form updates this report instead of
            // adding another.
            _savedReport = report;
            CurrentModel.LocalUTMReportId = report.LocalUTMReportId;

            foreach (var row in ItemsCollections)
            {
                // ReportId can still be 0 for a report not yet uploaded; SyncReport sets it again
                // from _savedReport before the readings go up.
                var reading = row.ReadingModel;
                reading.LocalReportId = report.LocalUTMReportId;
                reading.ReportId = report.ReportId;
                reading.PanelId = row.SelectedPanel.PanelId;
                // A row with no group gives a null PanelGroupId.
                reading.PanelGroupId = row.SelectedPanelGroup?.PanelGroupId;
                reading.StructureName = SelectedStructure.StructureName;
            }
            // The averages follow the panels and groups the rows have now.
            RecalculateReadings();
            // The readings are written after RecalculateReadings, so the stored averages match the
            // final set of rows.
            var readingsDal = new UTMReadingsDAL();
            foreach (var row in ItemsCollections)
                readingsDal.InsertUpdate(row.ReadingModel);
            return null;
        }

        /// <summary>
        /// Set only by a SaveReport whose report write succeeds; SyncReport returns 0 while it is
        /// null.
        /// </summary>
        private UTMReportModel _savedReport;

        /// <summary>
        /// Uploads the report saved last, then its readings and the readings removed from it;
        /// returns the number of reports the server took.
        /// </summary>
        public int SyncReport()
        {
            if (_savedReport == null)
                return 0;
            // Readings and deletes go up only after the server accepts the report. With a result
            // of 0 or less, the readings stay local and _deletedReadings is kept for the next
            // attempt.
            int synced = new UTMReportsDAL().Sync(new List<UTMReportModel> { _savedReport });
            if (synced <= 0)
                return synced;
            // Every reading gets _savedReport.ReportId as it stands after the report upload.
            var readings = ItemsCollections.Select(r => r.ReadingModel).ToList();
            foreach (var reading in readings)
                reading.ReportId = _savedReport.ReportId;
            new UTMReadingsDAL().Sync(readings);
            // Only readings with a server ReadingId above 0 are sent as deletes. Readings that
            // existed only locally were already deleted when they were removed, so they are just
            // dropped from the list.
            var deleted = _deletedReadings.Where(r => r.ReadingId > 0).Select(r => new DeletedItem { Id = r.ReadingId }).ToList();
            if (deleted.Any())
                new UTMReadingsDAL().SyncDelete(deleted);
            _deletedReadings.Clear();
            // The return value is the report sync count; the results of the reading uploads are
            // not included.
            return synced;
        }

        /// <summary>
        /// Asks for confirmation, then reads the report from the local store by LocalUTMReportId
        /// and deletes it there. The server delete is sent only when the report has a ReportId
        /// above 0. A row with no local match does nothing.
        /// </summary>
        private void ExecuteDeleteCommand(object obj)
        {
            if (!(obj is UTMReportDataModel row))
                return;
            if (MessageBox.Show("Delete this report?", "UTM Report", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            var dal = new UTMReportsDAL();
            var report = dal.Get(new UTMReportModel { LocalUTMReportId = row.LocalUTMReportId }).FirstOrDefault();
            if (report == null)
                return;
            dal.Delete(report);
            if (report.ReportId > 0)
                dal.SyncDelete(new List<DeletedItem> { new DeletedItem { Id = report.ReportId } });
            LoadData();
        }

        /// <summary>
        /// Opens the new reading popup; its Add button puts the row into the readings grid.
        /// </summary>
        private void ExecuteAddNewReadingCommand(object obj)
        {
            // A fresh row with an IsNew reading is made each time, along with a new window,
            // because a closed window cannot be shown again.
            NewReading = new UTMReportDataModel() { ReadingModel = new UTMReadingModel() { IsNew = true } };
            readingPopup = new frmAddNewReadingPopup() { DataContext = this };
            readingPopup.ShowDialog();
        }

        /// <summary>
        /// Adds the popup's row to the grid, then closes the popup.
        /// </summary>
        private void ExecuteAddReadingRowCommand(object obj)
        {
            AddReadingRow(NewReading);
            readingPopup.Close();
        }

        /// <summary>
        /// Adds a reading row to the form for the current structure and class rule and works out
        /// its averages.
        /// </summary>
        public void AddReadingRow(UTMReportDataModel row)
        {
            // Each reading gets the form's current structure, class rule and panel list, and the
            // panel ids come from the row's choices; a row with no panel gives a null PanelId.
            row.ReadingModel.SelectedStructure = SelectedStructure;
            row.ReadingModel.SelectedClassRule = SelectedClassRule;
            row.ReadingModel.PanelsList = PanelsList;
            row.ReadingModel.PanelId = row.SelectedPanel?.PanelId;
            row.ReadingModel.PanelGroupId = row.SelectedPanelGroup?.PanelGroupId;
            // As for the rows of a loaded report, a typed reading works the averages out again.
            row.ReadingModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName.StartsWith("Thickness"))
                    RecalculateReadings();
            };
            ItemsCollections.Add(row);
            RecalculateReadings();
        }

        /// <summary>
        /// Adds a copy of each given row (one row or the grid's selected rows) as a new reading.
        /// </summary>
        public void ExecuteCopyReadingsCommand(object obj)
        {
            // Accepts a single row or any IList, such as the grid's selected items, keeping only
            // its UTMReportDataModel entries. Any other parameter gives null, and the command does
            // nothing.
            var rows = obj is UTMReportDataModel one ? new List<UTMReportDataModel> { one } : (obj as System.Collections.IList)?.OfType<UTMReportDataModel>().ToList();
            if (rows == null)
                return;
            foreach (var row in rows)
            {
                // CopyTo makes a separate reading, and ResetReadingIds clears its ids so the next
                // save inserts it. The copy takes the original row's panel and group choices.
                var reading = CommonMethods.CopyTo<UTMReadingModel>(row.ReadingModel);
                ResetReadingIds(reading);
                AddReadingRow(new UTMReportDataModel() { SelectedPanel = row.SelectedPanel, SelectedPanelGroup = row.SelectedPanelGroup, ReadingModel = reading });
            }
        }

        /// <summary>
        /// Removes the given rows (one row or the grid's selected rows) from the form; saved
        /// readings are marked deleted and their delete is uploaded with the next save.
        /// </summary>
        public void ExecuteDeleteReadingCommand(object obj)
        {
            // ToList takes a copy, so removing rows below does not change what the loop walks,
            // even if the passed list shrinks as a result.
            var rows = obj is UTMReportDataModel one ? new List<UTMReportDataModel> { one } : (obj as System.Collections.IList)?.OfType<UTMReportDataModel>().ToList();
            if (rows == null)
                return;
            foreach (var row in rows)
            {
                ItemsCollections.Remove(row);
                // Only readings already stored (LocalReadingId above 0) are deleted locally and
                // queued for the server delete; a row added since the last save is simply removed
                // from the form.
                if (row.ReadingModel != null && row.ReadingModel.LocalReadingId > 0)
                {
                    new UTMReadingsDAL().Delete(row.ReadingModel);
                    _deletedReadings.Add(row.ReadingModel);
                }
            }
            // The averages are computed again over the rows that remain.
            RecalculateReadings();
        }

        /// <summary>
        /// Clears both ids and SyncId and sets IsNew, so the next InsertUpdate stores the reading
        /// as a new row.
        /// </summary>
        private static void ResetReadingIds(UTMReadingModel reading)
        {
            reading.LocalReadingId = 0;
            reading.ReadingId = 0;
            reading.SyncId = null;
            reading.IsNew = true;
        }

        /// <summary>
        /// Every reading gets the same full list and recomputes its group and flange averages from
        /// it, so all averages come from one set of rows.
        /// </summary>
        private void RecalculateReadings()
        {
            var all = ItemsCollections.Select(r => r.ReadingModel).ToList();
            foreach (var reading in all)
            {
                reading.AllReadings = all;
                reading.CalculateGroupAverages(all);
                reading.CalculateFlangeGroupAverages(all);
            }
        }

        /// <summary>
        /// Opens a new structure popup with ComponentType set to "Plates"; SaveStructureCommand
        /// saves and uploads the structure.
        /// </summary>
        private void ExecuteAddNewStructureCommand(object obj)
        {
            NewStructure = new StructureModel() { ComponentType = "Plates" };
            structurePopup = new frmAddNewStructurePopup() { DataContext = this };
            structurePopup.ShowDialog();
        }

        private void ExecuteSaveStructureCommand(object obj)
        {
            string message = SaveNewStructure();
            if (message != null)
            {
                MessageBox.Show(message, "Structure", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Sync is given a copy of NewStructure. The list is then read again with the
            // constructor's query, and the new structure is selected by LocalStructureId; if it is
            // not found, SelectedStructure becomes null.
            new StructuresDAL().Sync(new List<StructureModel>() { CommonMethods.CopyTo<StructureModel>(NewStructure) }, false);
            Structures = SQLiteManager.SQLite.GetAll<StructureModel>("", "SELECT * FROM Structures WHERE ItemtypeId = 2910 ORDER BY StructureName");
            SelectedStructure = Structures.FirstOrDefault(s => s.LocalStructureId == NewStructure.LocalStructureId);
            structurePopup.Close();
        }

        /// <summary>
        /// Saves NewStructure locally; returns the message for the user when a check fails,
        /// otherwise null. The Save command uploads it, then reads the structures the form offers.
        /// </summary>
        public string SaveNewStructure()
        {
            if (string.IsNullOrWhiteSpace(NewStructure.StructureName))
                return "Please enter Structure Name.";
            var db = new StructuresDAL();
            // Blank fields are stored as "", so the name check (which compares all four) finds
            // them again.
            NewStructure.ComponentType = NewStructure.ComponentType ?? "";
            NewStructure.Code = NewStructure.Code ?? "";
            NewStructure.Side = NewStructure.Side ?? "";
            // The duplicate check takes the name together with component type, code and side, so
            // the same name with a different side can pass.
            if (db.CheckIfStructureExists(NewStructure.StructureName, NewStructure.ComponentType, NewStructure.Code, NewStructure.Side))
                return "This Structure is already exist, please try other Name";
            NewStructure.ItemtypeId = 2910;
            // The first InsertUpdate gives the structure its LocalStructureId, and that id becomes
            // SyncId. StructureId is set to the highest stored StructureId plus one (for example,
            // 57 gives 58), and the second InsertUpdate stores these values.
            if (db.InsertUpdate(NewStructure) <= 0)
                return "Failed to save the record. Please see the error logs.";
            NewStructure.SyncId = NewStructure.LocalStructureId.ToString();
            NewStructure.StructureId = db.GetMaxStructureID() + 1;
            NewStructure.IsNew = true;
            db.InsertUpdate(NewStructure);

            return null;
        }

        private void ExecuteAddNewClassRuleCommand(object obj)
        {
            // NewClassRule is replaced each time so the popup starts blank, and a new window is
            // made because a closed one cannot be shown again.
            NewClassRule = new ClassRuleModel();
            classRulePopup = new frmAddNewClassRulePopup() { DataContext = this };
            classRulePopup.ShowDialog();
        }

        private void ExecuteSaveClassRuleCommand(object obj)
        {
            string message = SaveNewClassRule();
            if (message != null)
            {
                MessageBox.Show(message, "Class Rule", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            new ClassRuleDAL().Sync(new List<ClassRuleModel>() { CommonMethods.CopyTo<ClassRuleModel>(NewClassRule) }, false);
            // LocalRuleId is kept before the list is reloaded. Rules are read only for the
            // selected structure, newest CreatedOn first, and the new one is found by that local
            // id.
            int localId = NewClassRule.LocalRuleId;
            ClassRules = new ClassRuleDAL().Get(new ClassRuleModel() { StructureId = SelectedStructure.StructureId }).OrderByDescending(x => x.CreatedOn).ToList();
            SelectedClassRule = ClassRules.FirstOrDefault(r => r.LocalRuleId == localId);
            classRulePopup.Close();
        }

        /// <summary>
        /// Saves NewClassRule locally for the selected structure; returns the message for the user
        /// when a check fails, otherwise null. The Save command uploads it, then selects it.
        /// </summary>
        public string SaveNewClassRule()
        {
            // A class rule needs a structure with a StructureId above 0, because it is stored with
            // both of the structure's ids.
            if (SelectedStructure == null || SelectedStructure.StructureId <= 0)
                return "Please select a Structure first.";
            if (string.IsNullOrWhiteSpace(NewClassRule.Class))
                return "Please enter Class.";
            var db = new ClassRuleDAL();
            // The duplicate check receives LocalRuleId (0 for a new rule) along with the class and
            // the structure.
            if (db.CheckIfStructureExists(NewClassRule.Class, SelectedStructure.StructureId, NewClassRule.LocalRuleId))
                return "This Class Rule is already exist, please try other Name";
            NewClassRule.StructureId = SelectedStructure.StructureId;
            NewClassRule.LocalStructureId = SelectedStructure.LocalStructureId;
            // This is the same two-step save used for structures: the first insert gives
            // LocalRuleId, which becomes SyncId, and RuleId becomes the highest stored RuleId plus
            // one.
            if (db.InsertUpdate(NewClassRule) <= 0)
                return "Failed to save the record. Please see the error logs.";
            NewClassRule.SyncId = NewClassRule.LocalRuleId.ToString();
            NewClassRule.RuleId = db.GetMaxClassRuleID() + 1;
            NewClassRule.IsNew = true;
            db.InsertUpdate(NewClassRule);

            return null;
        }

        /// <summary>
        /// Opens the panel popup on the panel screen's view model for the selected structure; a
        /// saved panel is offered in the form's panel lists.
        /// </summary>
        private void ExecuteAddNewPanelCommand(object obj)
        {
            // The panel view model lists its own structures, and the one with the same StructureId
            // is selected. It is null when no structure is chosen here or when the panel view
            // model does not list it.
            var panelVm = new UTMPanelViewModel();
            panelVm.SelectedStructure = panelVm.StructuresList.FirstOrDefault(s => s.StructureId == SelectedStructure?.StructureId);
            panelVm.OnCompleted += (sender, e) =>
            {
                // Only a sender of true reloads PanelsList, and the reload goes through the
                // dispatcher so the list is replaced on the UI thread.
                if (sender is bool && (bool)sender)
                    Application.Current.Dispatcher.Invoke(() => ReloadPanels());
            };
            panelVm.AddCommand.Execute(null);
        }

        private void ExecuteAddNewPanelGroupCommand(object obj)
        {
            // The group popup has no structure choice and its save reads the structure.
            if (SelectedStructure == null || SelectedStructure.StructureId <= 0)
            {
                MessageBox.Show("Please select a Structure first.", "Panel Group", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            frmAddNewPanelGroup groupPopup = new frmAddNewPanelGroup();
            var groupVm = new UTMPanelGroupViewModel();
            if (SelectedStructure != null)
            {
                groupVm.SelectedStructure = SelectedStructure;
                groupVm.CurrentModel.IsNew = true;
            }
            // Every completion closes the popup. Only a sender of true, with a structure still
            // selected, reloads that structure's groups by name, with a blank entry appended last.
            groupVm.OnCompleted += (sender, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    groupPopup.Close();
                    if (sender is bool && (bool)sender && SelectedStructure != null)
                    {
                        PanelsGroupList = new ObservableCollection<PanelGroupModel>(new PanelGroupDAL().Get(null).Where(x => x.StructureId == SelectedStructure.StructureId).OrderBy(x => x.GroupName));
                        PanelsGroupList.Add(new PanelGroupModel() { GroupName = "" });
                    }
                });
            };
            groupPopup.DataContext = groupVm;
            groupPopup.ShowDialog();
        }

        /// <summary>
        /// Edits the thicknesses of a reading row's panel, saves and uploads the panel and works
        /// the averages out again.
        /// </summary>
        private void ExecuteEditPanelCommand(object obj)
        {
            // Only a row whose panel is stored locally (LocalPanelId other than 0) can be edited;
            // otherwise nothing happens.
            var panel = (obj as UTMReportDataModel)?.SelectedPanel;
            if (panel == null || panel.LocalPanelId == 0)
                return;
            // The dialog edits the panel object that the row holds, so its changes are in place
            // when the dialog closes. The panel is then saved whatever the dialog returned.
            new frmEditItemPanel() { DataContext = panel }.ShowDialog();
            if (new PanelDAL().InsertUpdate(panel) > 0)
            {
                // A copy is uploaded with SyncId set to the local id, and only after a local save
                // that returned more than 0.
                var model = CommonMethods.CopyTo<PanelModel>(panel);
                model.SyncId = panel.LocalPanelId.ToString();
                new PanelDAL().Sync(new List<PanelModel>() { model }, false);
            }
            // This runs even when the save fails, because the row's panel already carries the
            // edited thicknesses.
            RecalculateReadings();
        }

        private void ExecuteImportPanelCommand(object obj)
        {
            // A new import window is made each time, and ExecuteImportFromExcelCommand closes it
            // after the import.
            importPanelPopup = new frmImportPanel() { DataContext = this };
            importPanelPopup.ShowDialog();
        }

        /// <summary>
        /// Reads panels from an Excel sheet (Sheet1, first row the headers) or a CSV file.
        /// </summary>
        private void ExecuteImportFromExcelCommand(object obj)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Excel or CSV Files|*.xlsx;*.xls;*.csv",
                Title = "Select the panels file"
            };
            if (dialog.ShowDialog() != true)
                return;
            // A .csv file is read as CSV, and any other file is read through the Excel reader from
            // Sheet1; the extension check ignores case.
            DataTable table = Path.GetExtension(dialog.FileName).ToLower() == ".csv"
                ? DataAccess.ReadCSVThroughInterop(dialog.FileName)
                : DataAccess.ReadExcelThroughInterop(dialog.FileName, "Sheet1", "Yes");
            // Only the panels that ImportPanels saved are uploaded, as copies. The panel list is
            // reloaded and the count shown even when it is 0.
            var saved = ImportPanels(table);
            if (saved.Any())
                new PanelDAL().Sync(saved.Select(p => CommonMethods.CopyTo<PanelModel>(p)).ToList(), false);
            ReloadPanels();
            MessageBox.Show($"{saved.Count} Panels Imported", "Import Panel", MessageBoxButton.OK, MessageBoxImage.Information);
            importPanelPopup?.Close();
        }

        /// <summary>
        /// Saves one panel per row for the selected structure, in the columns the panel paste
        /// takes: Panel Name, As Built Web, Reassessment Web, then optional As Built Flange and
        /// Reassessment Flange. Rows without a name or both web values, and names the structure
        /// already has, are skipped. Returns the saved panels, which the command uploads and then
        /// offers.
        /// </summary>
        public List<PanelModel> ImportPanels(DataTable table)
        {
            // Returns an empty list, with nothing saved, when there is no table or no selected
            // structure with a StructureId above 0.
            var saved = new List<PanelModel>();
            if (SelectedStructure == null || SelectedStructure.StructureId <= 0 || table == null)
                return saved;
            var db = new PanelDAL();
            foreach (DataRow row in table.Rows)
            {
                // Column 0 is the panel name, trimmed. A DBNull cell becomes "" through
                // Convert.ToString, so that row is skipped below.
                string name = Convert.ToString(row[0]).Trim();
                // Read(i) gives null when the table has no column i or when the cell's text is not
                // a decimal; for example, "12.5" gives 12.5, while "" or "n/a" give null. Flange
                // values may be null, but web values may not.
                decimal? Read(int i) => table.Columns.Count > i && decimal.TryParse(Convert.ToString(row[i]), out decimal d) ? d : null;
                var panel = new PanelModel()
                {
                    PanelName = name,
                    AsBuiltThickness = Read(1),
                    ReassessmentThickness = Read(2),
                    AsBuiltThickness_F = Read(3),
                    ReassessmentThickness_F = Read(4),
                    StructureId = SelectedStructure.StructureId,
                    LocalStructureId = SelectedStructure.LocalStructureId,
                    IsNew = true
                };
                // A row is skipped for an empty name, a missing web value, or a name the structure
                // already has. A failed insert skips the row too, and it is not returned.
                if (string.IsNullOrEmpty(name) || !panel.AsBuiltThickness.HasValue || !panel.ReassessmentThickness.HasValue
                    || db.CheckIfStructureExists(name, SelectedStructure.StructureId))
                    continue;
                if (db.InsertUpdate(panel) <= 0)
                    continue;
                // This is the same two-step save used for structures: the local id becomes SyncId,
                // and PanelId is the highest stored PanelId plus one (for example, 120 gives 121).
                panel.SyncId = panel.LocalPanelId.ToString();
                panel.PanelId = db.GetMaxPanelID() + 1;
                db.InsertUpdate(panel);
                saved.Add(panel);
            }
            return saved;
        }

        /// <summary>
        /// The selected structure's panels, by name, with the blank entry last.
        /// </summary>
        private void ReloadPanels()
        {
            // Without a selected structure, PanelsList keeps its old content.
            if (SelectedStructure == null)
                return;
            PanelsList = new ObservableCollection<PanelModel>(new PanelDAL().Get().Where(x => x.StructureId == SelectedStructure.StructureId).OrderBy(x => x.PanelName));
            PanelsList.Add(new PanelModel() { PanelName = "" });
        }

        /// <summary>
        /// Any OnCompleted raised on this view model reloads the grid.
        /// </summary>
        private void UTMReportsViewModel_OnCompleted(object sender, EventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// The representatives already entered on UTM items, offered in the form.
        /// </summary>
        private void LoadRepresentatives()
        {
            // Null and blank representatives are left out, and each of the rest appears once,
            // sorted.
            Representative = SQLiteManager.SQLite.GetDistinct("SELECT DISTINCT Representative FROM UTM_Item_Inspections WHERE Representative IS NOT NULL AND Representative != '' ORDER BY Representative");
        }

        /// <summary>
        /// The job's inspection files (plan and class slots) for the current report.
        /// </summary>
        private void GetJobFiles()
        {
            if (CurrentModel == null)
                return;
            // Files are read by job number alone, so every report of the job shows the same plan
            // and class files.
            CurrentModel.JobFiles = new ObservableCollection<AddInspFile>(
                SQLiteManager.SQLite.GetAll<AddInspFile>("AdditionalalInspFiles", new AddInspFile { JobNo = FetchDataParam.jobNo }));
            // The slot properties are computed, so their notices are raised here after JobFiles is
            // replaced.
            OnPropertyChanged(nameof(HasFileSlot1));
            OnPropertyChanged(nameof(HasFileSlot2));
            OnPropertyChanged(nameof(FileSlot1));
            OnPropertyChanged(nameof(FileSlot2));
        }

        /// <summary>
        /// Every report of the list is on one page; the counters follow the loaded list.
        /// </summary>
        private void UpdatePaging()
        {
            // For example, 12 loaded reports give 12 records on page 1 of 1, covering items 1 to
            // 12; with no reports, every counter is 0.
            TotalRecords = OriginalList.Count;
            TotalPages = TotalRecords > 0 ? 1 : 0;
            PageIndex = TotalPages;
            FirstIndex = TotalRecords > 0 ? 1 : 0;
            LastIndex = TotalRecords;
        }

        /// <summary>
        /// Each move only recomputes the counters, since there is only ever one page.
        /// </summary>
        private void MoveToFirstPage(object obj)
        {
            UpdatePaging();
        }

        private void MoveToPreviousPage(object obj)
        {
            UpdatePaging();
        }

        private void MoveToNextPage(object obj)
        {
            UpdatePaging();
        }

        private void MoveToLastPage(object obj)
        {
            UpdatePaging();
        }

        /// <summary>
        /// Opens the new item type popup on the item type view model, as the item forms do; a
        /// saved type is offered in the item type list.
        /// </summary>
        private void ExecuteAddNewItemTypeCommand(object obj)
        {
            // A new window is made each time. The view model is created for the first selected
            // category, with both of its models marked as new.
            ItemTypePopup = new frmNewItemTypePopupxaml();
            var itemTypeVm = new ItemTypeViewModel(SelectedCategories.FirstOrDefault());
            itemTypeVm.CurrentModel.IsNew = true;
            itemTypeVm.PopupModel.ItemType.IsNew = true;
            itemTypeVm.OnCompleted += (sender, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ItemTypePopup.Close();
                    // A null sender means the save did not complete.
                    if (sender == null)
                        return;
                    // After a save the list is read again with the constructor's query, and the
                    // result replaces ItemTypes instead of being added to it.
                    string categoryIds = string.Join(",", SelectedCategories.Select(x => x.CategoryId).ToList());
                    ItemTypes = SQLiteManager.SQLite.GetAll<ItemTypeModel>("", $"select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in ({categoryIds})) order by name");
                });
            };
            ItemTypePopup.DataContext = itemTypeVm;
            ItemTypePopup.ShowDialog();
        }

        /// <summary>
        /// Opens the location form on a location view model, as the item forms do; a saved
        /// location is offered in the location list.
        /// </summary>
        private void ExecuteAddNewLocationCommand(object obj)
        {
            locationPopup = new frmAddEditLocation();
            LocationViewModel locationVm = new LocationViewModel(true);
            locationVm.IsAddNew = true;
            locationVm.OnCompleted += (sender, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    locationPopup.Close();
                    // A null sender means the save did not complete.
                    if (sender == null)
                        return;
                    // After a save, LocationsList is read again by rig, as in the constructor.
                    LocationsList = new Locations().GetByRig();
                });
            };
            locationPopup.DataContext = locationVm;
            locationPopup.ShowDialog();
        }

        #endregion
    }
}
