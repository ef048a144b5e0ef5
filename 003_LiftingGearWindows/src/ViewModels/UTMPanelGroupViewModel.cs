/*
 * Backs a panel group screen. The constructor loads the structures whose ItemtypeId is 2910 and
 * all panel groups, and flags each group's sync state. Add and Edit put a fresh or copied model
 * into CurrentModel, and Save validates and persists it. Save checks the name, the chosen
 * structure and duplicates on the UI thread, then saves, reloads and syncs on a background task.
 * The result is reported through OnCompleted, with the sender set to true or false, and Back
 * raises OnBackPressed.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;


namespace LiftingGear_Windows.ViewModels
{
    public class UTMPanelGroupViewModel : BaseModel
    {
        #region "Variables"
        private ObservableCollection<PanelGroupModel> _itemsCollection;
        private PanelGroupModel _popupModel;
        private PanelGroupDAL db;
        public event PropertyChangedEventHandler PropertyChanged;

        #region PropertyChanges
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        /// <summary>
        /// Set to true by Edit and to false by Add.
        /// </summary>
        public bool IsEditing { get; set; }
        public PanelGroupModel NewlyAddedGroup { get; private set; }

        private LiftingGear_Windows.Views.Popups.frmAddNewPanelGroup AddEditForm = new frmAddNewPanelGroup();

        public ObservableCollection<PanelGroupModel> PanelGroupCollection { get; set; }
        public List<StructureModel> StructuresList { get; set; }

        private PanelGroupModel _currentModel;
        /// <summary>
        /// Working model that Save validates, writes and syncs; Add and Edit replace it rather than
        /// changing it in place.
        /// </summary>
        public PanelGroupModel CurrentModel
        {
            get { return _currentModel; }
            set
            {
                SetProperty(ref _currentModel, value, "CurrentModel");
            }
        }

        private StructureModel _selectedStructure;
        /// <summary>
        /// Must be non-null before Save goes on; it supplies the StructureId for the duplicate
        /// check and the structure ids given to newly synced groups.
        /// </summary>
        public StructureModel SelectedStructure
        {
            get { return _selectedStructure; }
            set
            {
                SetProperty(ref _selectedStructure, value, "SelectedStructure");
            }
        }

        /// <summary>
        /// Rebuilt from a new DAL query sorted by GroupName in the constructor and after every
        /// successful save.
        /// </summary>
        public ObservableCollection<PanelGroupModel> PanelGroupList { get; set; }
        public PanelGroupModel SelectedPanelGroup { get; set; }
        public PanelGroupModel PopupModel { get; set; }

        private List<PanelGroupModel> OriginalList = new List<PanelGroupModel>();

        #endregion

        #region "Commands"

        public ICommand AddCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand BackCommand { get; private set; }


        #endregion

        #region Parameters

        public event EventHandler OnCompleted;
        public event EventHandler OnBackPressed;

        #endregion


        #region Private Functions

        private void ExecuteBackCommand(object obj)
        {
            // Passes a null sender and null event args.
            OnBackPressed?.Invoke(null, null);
        }
        private void ExecuteEditCommand(object obj)
        {
            // The command parameter must be a PanelGroupModel; any other type fails the cast, and
            // null fails on the field reads below.
            var model = (PanelGroupModel)obj;

            // Copies the row into a new instance, so edits stay off the listed item until Save
            // writes them; IsNew false marks it as an existing record.
            CurrentModel = new PanelGroupModel()
            {
                Id = model.Id,
                StructureId = model.StructureId,
                PanelGroupId = model.PanelGroupId,
                GroupName = model.GroupName,
                SyncId = model.SyncId,
                IsNew = false
            };

            IsEditing = true;
        }
        private void ExecuteAddCommand(object obj)
        {
            CurrentModel = new PanelGroupModel()
            {
                IsNew = true
            };

            IsEditing = false;
        }
        private void ExecuteSaveCommand(object obj)
        {
            // Checks run in order: name, then structure, then duplicate. Each failure shows a
            // message and returns before anything is written.
            if (string.IsNullOrEmpty(CurrentModel.GroupName))
            {
                MessageBox.Show("Please Enter Group Name.");
                return;
            }

            if (SelectedStructure == null)
            {
                MessageBox.Show("Please Select Structure.");
                return;
            }

            // Looks up the group name against the selected structure's id; any match stops the
            // save.
            var IfExists = db.CheckIfStructureExists(CurrentModel.GroupName, SelectedStructure.StructureId);

            if (IfExists)
            {
                new frmMessageBox()
                {
                    Message = "This Group Name is already exist, please try other Name",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                }.ShowDialog();

                return;
            }

            // Shown on the UI thread before the task starts; every branch below closes it through
            // the Dispatcher.
            var progressBar = new frmSyncProgress();
            progressBar.Show();

            // Database and sync calls run off the UI thread, so window and list updates go through
            // Application.Current.Dispatcher.Invoke.
            Task.Factory.StartNew(() =>
            {
                var _AffectedRecords = db.InsertUpdate(CurrentModel);

                if (_AffectedRecords > 0)
                {
                    #region New Panel Group Synched

                    // An empty or "0" SyncId marks a row written for the first time. It then gets
                    // its own Id as SyncId, the selected structure's ids and the next
                    // PanelGroupId, e.g. a stored maximum of 14 gives 15. It is then written a
                    // second time.
                    if (string.IsNullOrEmpty(CurrentModel.SyncId) || CurrentModel.SyncId == "0")
                    {
                        CurrentModel.SyncId = CurrentModel.Id.ToString();
                        CurrentModel.StructureId = SelectedStructure.StructureId;
                        CurrentModel.LocalStructureId = SelectedStructure.LocalStructureId;
                        CurrentModel.PanelGroupId = GetPanelGroupIDMax() + 1;
                        CurrentModel.IsNew = true;
                        db.InsertUpdate(CurrentModel);
                    }

                    //Reloading the list
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Replaces the collection instead of editing it, using a fresh
                        // PanelGroupDAL and ordering by GroupName.
                        PanelGroupList =
                            new ObservableCollection<PanelGroupModel>(new PanelGroupDAL().Get(null).OrderBy(x => x.GroupName).ToList());

                        progressBar.ItemName = CurrentModel.GroupName;
                    });


                    #endregion

                    // Sync gets a copy whose SyncId is the local Id, so CurrentModel itself is not
                    // handed to the sync call.
                    var _NewCurrentModel = CommonMethods.CopyTo<PanelGroupModel>(CurrentModel);
                    _NewCurrentModel.SyncId = CurrentModel.Id.ToString();

                    // Adds the rows from the first save to the count Sync returns. For example, 1
                    // saved plus 1 synced gives 2 and counts as success, while 1 plus 0 gives 1
                    // and reports a sync failure.
                    int _IsSyncedSuccessfully = _AffectedRecords +
                       db.Sync(new List<PanelGroupModel>() { _NewCurrentModel }, false);

                    if (_IsSyncedSuccessfully >= 2)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            new frmMessageBox()
                            {
                                Message = ("Panel Group Saved and Synced Successfully"),
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = "Cancel"
                            }.ShowDialog();
                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            new frmMessageBox()
                            {
                                Message = ("Failed to Sync the Panel Group to Server. Try Syncing Manually"),
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok, Got It",
                                CancelText = "Cancel"
                            }.ShowDialog();
                        });
                    }

                    // Raised on the background thread with the boolean true as sender, so handlers
                    // that touch UI must marshal to the Dispatcher themselves.
                    OnCompleted?.Invoke(true, null);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new Alerts().ShowNotification("Failed to Save the record. Please See Exception Logs for recent activity", false);
                    });

                    // Sender false means InsertUpdate reported no affected rows, so no sync was
                    // tried.
                    OnCompleted?.Invoke(false, null);
                }
            });
        }
        /// <summary>
        /// Returns the highest stored PanelGroupId; Save adds one to it for a new group.
        /// </summary>
        private int GetPanelGroupIDMax()
        {
            return db.GetMaxPanelGroupID();
        }
        #endregion


        /// <summary>
        /// Wires the four commands, then loads structures and groups synchronously, so the DAL
        /// queries run before the view model is usable.
        /// </summary>
        public UTMPanelGroupViewModel()
        {
            AddCommand = new RelayCommand(ExecuteAddCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);

            db = new PanelGroupDAL();
            PanelGroupList = new ObservableCollection<PanelGroupModel>();
            PanelGroupCollection = new ObservableCollection<PanelGroupModel>();
            CurrentModel = new PanelGroupModel();

            // Keeps only structures with ItemtypeId 2910, sorted by StructureName for the
            // selection list.
            StructuresList = new StructuresDAL().Get(null).Where(x => x.ItemtypeId == 2910).OrderBy(x => x.StructureName).ToList();

            PanelGroupList = new ObservableCollection<PanelGroupModel>(new PanelGroupDAL().Get(null).OrderBy(x => x.GroupName));

            foreach (var item in PanelGroupList)
            {
                // Synced is true only when the group has a nonzero StructureId and is flagged
                // neither updated nor deleted. For example, StructureId 5 with both flags 0 gives
                // true, and IsUpdated 1 gives false.
                item.Synced = (item.StructureId != 0 && item.IsUpdated != 1 && item.IsDeleted != 1) ? true : false;

                // PanelGroupCollection holds the same instances as this first PanelGroupList;
                // Save's reload replaces PanelGroupList only.
                PanelGroupCollection.Add(item);
            }

        }

    }
}
