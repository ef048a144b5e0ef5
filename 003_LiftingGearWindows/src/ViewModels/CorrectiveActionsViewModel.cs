using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// Backs the corrective-action list of the current job and the form that adds or edits one
    /// action with its severity, status and up to four pictures. The item screens open the same
    /// form on one item, with the item already chosen.
    /// </summary>
    public class CorrectiveActionsViewModel : BaseViewModel
    {
        #region Events

        public event EventHandler OnSaved;

        public event EventHandler OnSynced;

        public event EventHandler OnBackPressed;

        public event EventHandler OnAddEditPressed;

        #endregion

        #region Properties

        private CorrectiveActionDataModel _currentModel;
        private ObservableCollection<CorrectiveActionDataModel> _itemsCollection;
        private ObservableCollection<CriticalityDataModel> _criticalityList;
        private List<CorrectiveActionStatusModel> _statusList;
        private List<InspectionItemModel> _itemsList;
        private bool _isDraftMode;
        private bool _showItemSelection = true;
        private List<InspectionItemModel> _jobItems = new List<InspectionItemModel>();
        private List<ItemTypeModel> _auditItemTypes;
        private int _selectedItemTypeId;

        public CorrectiveActionDataModel CurrentModel
        {
            get { return _currentModel; }
            set { SetProperty(ref _currentModel, value); }
        }

        /// <summary>
        /// The job's corrective actions, as LoadData reads them.
        /// </summary>
        public ObservableCollection<CorrectiveActionDataModel> ItemsCollection
        {
            get { return _itemsCollection; }
            set { SetProperty(ref _itemsCollection, value); }
        }

        public ObservableCollection<CriticalityDataModel> CriticalityList
        {
            get { return _criticalityList; }
            set { SetProperty(ref _criticalityList, value); }
        }

        public List<CorrectiveActionStatusModel> StatusList
        {
            get { return _statusList; }
            set { SetProperty(ref _statusList, value); }
        }

        /// <summary>
        /// The job's items an action can be raised on, when the form offers the choice.
        /// </summary>
        public List<InspectionItemModel> ItemsList
        {
            get { return _itemsList; }
            set { SetProperty(ref _itemsList, value); }
        }

        /// <summary>
        /// True while the action being edited has not been stored before.
        /// </summary>
        public bool IsDraftMode
        {
            get { return _isDraftMode; }
            set { SetProperty(ref _isDraftMode, value); }
        }

        /// <summary>
        /// False when the form is opened from an item, which is then the action's item.
        /// </summary>
        public bool ShowItemSelection
        {
            get { return _showItemSelection; }
            set { SetProperty(ref _showItemSelection, value); }
        }

        /// <summary>
        /// Set for the audit tracker (ItemTypeViewModel.CategoryTypeListForAudit): only the items
        /// whose item type belongs to one of these category types, and their actions, are shown.
        /// Null for the corrective-action list.
        /// </summary>
        public List<CategoryTypeModel> AuditCategoryTypes { get; set; }

        /// <summary>
        /// The item types of the audit category types, to choose the audit item by its type.
        /// </summary>
        public List<ItemTypeModel> AuditItemTypes
        {
            get { return _auditItemTypes; }
            set { SetProperty(ref _auditItemTypes, value); }
        }

        /// <summary>
        /// Narrows the items offered to those of this item type; 0 offers them all.
        /// </summary>
        public int SelectedItemTypeId
        {
            get { return _selectedItemTypeId; }
            set
            {
                SetProperty(ref _selectedItemTypeId, value);
                ItemsList = _jobItems.Where(x => value <= 0 || x.ItemType == value).ToList();
            }
        }

        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand BackCommand { get; private set; }
        public ICommand SelectSeverityCommand { get; private set; }
        public ICommand AddAuditItemTypeCommand { get; private set; }

        #endregion

        #region Constructor

        public CorrectiveActionsViewModel()
        {
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            SelectSeverityCommand = new RelayCommand(ExecuteSelectSeverityCommand);
            AddAuditItemTypeCommand = new RelayCommand(ExecuteAddAuditItemTypeCommand);

            CurrentModel = new CorrectiveActionDataModel();
            ItemsCollection = new ObservableCollection<CorrectiveActionDataModel>();
            ItemsList = new List<InspectionItemModel>();

            CriticalityList = new ObservableCollection<CriticalityDataModel>(
                new Criticality().Get(null).OrderBy(x => x.CriticalityId).Select(x => new CriticalityDataModel { Severity = x }));
            StatusList = new CorrectiveActionStatus().Get(null);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the job's items (for the audit tracker, its audit items) and the corrective
        /// actions raised on them (deleted ones left out), each with its item, severity and status.
        /// </summary>
        public void LoadData()
        {
            _jobItems = new InspectionItem().Get(new InspectionItemModel { JobNo = FetchDataParam.jobNo.ToString() })
                .OrderBy(x => x.SerialNo).ToList();
            if (AuditCategoryTypes != null)
            {
                var categoryTypeIds = AuditCategoryTypes.Select(x => x.CategoryTypeId).ToList();
                AuditItemTypes = new ItemType().Get(null).Where(x => categoryTypeIds.Contains(x.CategoryTypeId)).OrderBy(x => x.Name).ToList();
                var itemTypeIds = AuditItemTypes.Select(x => x.ItemTypeID).ToList();
                _jobItems = _jobItems.Where(x => itemTypeIds.Contains(x.ItemType)).ToList();
            }
            SelectedItemTypeId = 0;

            var items = _jobItems.ToDictionary(x => x.Id);
            var actions = new CorrectiveActions().Get(null)
                .Where(x => x.IsDeleted == 0 && items.ContainsKey(x.LocalItemId))
                .OrderByDescending(x => x.ActiveSince)
                .ToList();

            ItemsCollection = new ObservableCollection<CorrectiveActionDataModel>(actions.Select(x => new CorrectiveActionDataModel
            {
                CorActionModel = x,
                Item = items[x.LocalItemId],
                Severity = CriticalityList.Select(c => c.Severity).FirstOrDefault(c => c.CriticalityId == x.CriticalityId),
                Status = StatusList.FirstOrDefault(s => s.Id == x.Status)
            }));
        }

        /// <summary>
        /// Marks the given severity as chosen and gives it to the current action; null clears the
        /// choice.
        /// </summary>
        public void SelectSeverity(CriticalityModel severity)
        {
            foreach (var item in CriticalityList)
                item.IsSelected = severity != null && item.Severity.CriticalityId == severity.CriticalityId;

            CurrentModel.Severity = severity;
            CurrentModel.CorActionModel.CriticalityId = severity?.CriticalityId ?? 0;
        }

        /// <summary>
        /// Stores the action and its new or changed pictures locally, marked for the next sync,
        /// and reloads the list. Returns false when the action was not stored.
        /// </summary>
        public bool Save()
        {
            var model = CurrentModel.CorActionModel;
            if (ShowItemSelection)
                CurrentModel.Item = _jobItems.FirstOrDefault(x => x.Id == model.LocalItemId) ?? CurrentModel.Item;
            if (CurrentModel.Item != null)
            {
                model.ItemID = CurrentModel.Item.ItemId;
                model.LocalItemId = CurrentModel.Item.Id;
            }
            // An action never given a date is dated now.
            if (model.ActiveSince.Year == 1)
                model.ActiveSince = DateTime.Now;

            if (new CorrectiveActions().InsertUpdate(model) <= 0)
                return false;

            foreach (var picture in CurrentModel.CorActionPictures ?? new List<CorrectiveActionsPicturesModel>())
            {
                // Pictures already stored and not replaced are left as they are.
                if (picture.Id > 0 && picture.IsUpdated <= 0) continue;
                picture.LocalCarId = model.Id;
                picture.CarID = model.carID;
                picture.ItemId = model.ItemID;
                picture.IsUpdated = 1;
                new CorrectiveActionsPictures().InsertUpdate(picture);
            }

            IsDraftMode = false;
            LoadData();
            return true;
        }

        /// <summary>
        /// Loads a picture chosen in a file dialog into the given slot (1 to 4).
        /// </summary>
        public void SelectPicture(int index)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Image Only(*.jpg; *.jpeg; *.gif; *.bmp; *.png)|*.jpg; *.jpeg; *.gif; *.bmp; *.png";

            dlg.ShowDialog();

            if (!string.IsNullOrEmpty(dlg.FileName))
            {
                AddPhoto(index, dlg.FileName);
            }
        }

        /// <summary>
        /// Dropped files fill consecutive slots from the target slot up to slot 4; the rest are
        /// ignored.
        /// </summary>
        public void DropPictures(int index, string[] files)
        {
            for (int i = 0; i < files.Length && index + i <= 4; i++)
            {
                AddPhoto(index + i, files[i]);
            }
        }

        /// <summary>
        /// Copies the picture into the Photos folder with a 200 by 200 thumbnail beside the other
        /// thumbnails, and puts it in the slot: a slot already holding a picture is replaced,
        /// otherwise the picture is added after the others.
        /// </summary>
        private void AddPhoto(int index, string filePath)
        {
            string IMAGE_DIR = Globals.BASE_DIR + "Photos\\";
            string IMAGE_THUMBS_DIR = IMAGE_DIR + "thumbs\\";
            if (!Directory.Exists(IMAGE_THUMBS_DIR))
                Directory.CreateDirectory(IMAGE_THUMBS_DIR);

            var picture = IMAGE_DIR + Path.GetFileName(filePath);
            if (!string.Equals(Path.GetFullPath(filePath), Path.GetFullPath(picture), StringComparison.OrdinalIgnoreCase))
                File.Copy(filePath, picture, true);

            var thumb = IMAGE_THUMBS_DIR + Path.GetFileNameWithoutExtension(filePath) + "_thumb.png";
            var img = CommonMethods.resizeImage(new System.Drawing.Bitmap(picture), new System.Windows.Size(200, 200));
            img.Save(thumb, System.Drawing.Imaging.ImageFormat.Png);

            if (CurrentModel.CorActionPictures == null) CurrentModel.CorActionPictures = new List<CorrectiveActionsPicturesModel>();
            if (CurrentModel.CorActionPictures.Count > index - 1)
            {
                var selectedModel = CurrentModel.CorActionPictures[index - 1];
                selectedModel.PicturePath = picture;
                selectedModel.ThumbnailPath = thumb;
                selectedModel.PictureName = Path.GetFileName(picture);
                selectedModel.IsUpdated = 1;
            }
            else
            {
                CurrentModel.CorActionPictures.Add(new CorrectiveActionsPicturesModel { PicturePath = picture, ThumbnailPath = thumb, PictureName = Path.GetFileName(picture), IsUpdated = 1 });
            }
            ShowPictures();
        }

        /// <summary>
        /// Shows the action's first four pictures in the slots, an empty frame where there is none.
        /// </summary>
        private void ShowPictures()
        {
            var pictures = CurrentModel.CorActionPictures ?? new List<CorrectiveActionsPicturesModel>();
            CurrentModel.Pic1 = CommonMethods.GetBitmapImage(pictures.Count > 0 ? pictures[0].PicturePath : "", false);
            CurrentModel.Pic2 = CommonMethods.GetBitmapImage(pictures.Count > 1 ? pictures[1].PicturePath : "", false);
            CurrentModel.Pic3 = CommonMethods.GetBitmapImage(pictures.Count > 2 ? pictures[2].PicturePath : "", false);
            CurrentModel.Pic4 = CommonMethods.GetBitmapImage(pictures.Count > 3 ? pictures[3].PicturePath : "", false);
        }

        #endregion

        #region Command Execute Methods

        private void ExecuteAddCommand(object obj)
        {
            IsDraftMode = true;
            ShowItemSelection = true;
            CurrentModel = new CorrectiveActionDataModel();
            CurrentModel.CorActionModel.ActiveSince = DateTime.Now;
            SelectSeverity(null);
            ShowPictures();
            OnAddEditPressed?.Invoke(this, null);
        }

        /// <summary>
        /// Opens a copy of the chosen action, so leaving the form without saving keeps the list
        /// as it was.
        /// </summary>
        private void ExecuteEditCommand(object obj)
        {
            var selected = obj as CorrectiveActionDataModel;
            if (selected == null) return;

            IsDraftMode = false;
            ShowItemSelection = true;
            CurrentModel = new CorrectiveActionDataModel
            {
                CorActionModel = CommonMethods.CopyTo<CorrectiveActionsModel>(selected.CorActionModel),
                Item = selected.Item,
                Status = selected.Status,
                CorActionPictures = new CorrectiveActionsPictures().Get(new CorrectiveActionsPicturesModel { LocalCarId = selected.CorActionModel.Id })
            };
            SelectSeverity(selected.Severity);
            ShowPictures();
            OnAddEditPressed?.Invoke(this, null);
        }

        /// <summary>
        /// Adds an audit item type in its popup; the audit category types and item types are then
        /// read again.
        /// </summary>
        private void ExecuteAddAuditItemTypeCommand(object obj)
        {
            var itemTypeVm = new ItemTypeViewModel();
            itemTypeVm.PopupModel.ItemType.IsNew = true;
            var popup = new frmNewItemTypePopupForAudit { DataContext = itemTypeVm };
            itemTypeVm.OnCompleted += (sender, e) => System.Windows.Application.Current.Dispatcher.Invoke(() => popup.Close());
            popup.ShowDialog();

            AuditCategoryTypes = itemTypeVm.CategoryTypeListForAudit;
            LoadData();
        }

        private void ExecuteSelectSeverityCommand(object obj)
        {
            SelectSeverity(obj as CriticalityModel);
        }

        private void ExecuteSaveCommand(object obj)
        {
            if (!Save())
            {
                new frmMessageBox()
                {
                    Message = "The corrective action could not be saved.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                }.ShowDialog();
                return;
            }
            OnSaved?.Invoke(this, null);
        }

        private void ExecuteBackCommand(object obj)
        {
            OnBackPressed?.Invoke(this, null);
        }

        #endregion
    }
}
