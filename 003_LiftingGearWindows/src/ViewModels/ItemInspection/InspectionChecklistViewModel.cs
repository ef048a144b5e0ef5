/*
 * Builds and runs an inspection checklist for one item. The constructor loads the sections for the
 * item's type, the prompts in each section and any stored result for each prompt, and wraps each
 * section in a tab item for the view. A stored result restores the prompt's answer flag and its
 * linked corrective action. Choosing an unsatisfactory answer raises an event that saves and syncs
 * that prompt's result, opens a modal corrective-action dialog, and reloads the action once the
 * dialog closes. The save command writes every answered prompt and then syncs the results or keeps
 * them locally, depending on connectivity.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    /// <summary>
    /// One tab of the checklist, holding a single section and its prompts; the constructor gives a
    /// new tab an empty section, so the property is not null before a real section is assigned.
    /// </summary>
    public class InspectionPromptTabItem : BaseModel
    {
        private SectionDataModel _section;
        public SectionDataModel InspectionSection
        {
            get { return _section; }
            set { SetProperty(ref _section, value); }
        }
        public InspectionPromptTabItem()
        {
            InspectionSection = new SectionDataModel();
        }
    }
    public class InspectionChecklistViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept as a field so CAViewModel_OnBackPressed can close whichever dialog the
        /// unsatisfactory handler last opened.
        /// </summary>
        Views.Popups.frmAddEditCorrectiveAction corActionScreen;
        /// <summary>
        /// Replaced with a fresh instance each time the corrective-action dialog is opened, so the
        /// handlers attached here only belong to the latest dialog.
        /// </summary>
        public CorrectiveActionsViewModel CAViewModel;
        /// <summary>
        /// Raised by forwarding the corrective-action view model's OnSaved event, with its sender
        /// and arguments unchanged.
        /// </summary>
        public event EventHandler OnItemSaved;
        public event EventHandler OnItemSynced;

        /// <summary>
        /// Filled once in the constructor by calling the option data layer with a null filter.
        /// </summary>
        private List<InspectionResultOptionModel> _resultOptions;
        public List<InspectionResultOptionModel> ResultOptions
        {
            get { return _resultOptions; }
            set { SetProperty(ref _resultOptions, value); }
        }

        private ObservableCollection<InspectionPromptTabItem> _tabItems;
        public ObservableCollection<InspectionPromptTabItem> TabItems
        {
            get { return _tabItems; }
            set { SetProperty(ref _tabItems, value); }
        }

        /// <summary>
        /// The item under inspection; when its ItemId is zero, result and corrective-action lookups
        /// use the local Id instead of the server ItemId.
        /// </summary>
        private InspectionItemModel CurrentItem;
        private InspectionResults resultDAL;
        private InspectionPrompts promptDAL;
        private Sections sectionDAL;
        public bool IsLoaded { get; set; }
        public ICommand SaveChecklistCommand { get; set; }
        /// <summary>
        /// True only while the constructor builds the prompts, so unsatisfactory events raised
        /// while stored answers are restored are ignored and no dialog opens during loading.
        /// </summary>
        private bool _viewMode = false;

        /// <summary>
        /// The view mode flag is set before any prompt is built and cleared after the last tab is
        /// added, which fences the whole load.
        /// </summary>
        public InspectionChecklistViewModel(InspectionItemModel _item)
        {
            _viewMode = true;
            IsLoaded = false;
            resultDAL = new InspectionResults();
            promptDAL = new InspectionPrompts();
            sectionDAL = new Sections();
            TabItems = new ObservableCollection<InspectionPromptTabItem>();
            // Also creates an initial CorrectiveActionsViewModel, which the unsatisfactory handler
            // replaces before showing a dialog.
            ResultOptions = new InspectionResultOption().Get(null);
            CAViewModel = new CorrectiveActionsViewModel();

            //item passed to checklist page
            CurrentItem = _item;

            //subscribe to button click event
            SaveChecklistCommand = new RelayCommand(ExecuteSaveChecklistCommand);

            //get item sections
            List<SectionModel> sections = sectionDAL.Get(new SectionModel { ItemTypeId = CurrentItem.ItemType });

            // Sections and prompts keep the order the data layer returns, and each section becomes
            // exactly one tab.
            foreach (SectionModel _section in sections)
            {
                //create section data model and add section to that
                SectionDataModel _sectionDataModel = new SectionDataModel();
                _sectionDataModel.Section = _section;

                _sectionDataModel.Prompts = new List<InspectionPromptDataModel>();
                //get prompts for current section
                List<InspectionPromptModel> prompts = promptDAL.Get(new InspectionPromptModel { SectionId = _section.SectionId });
                foreach (InspectionPromptModel _prompt in prompts)
                {
                    //create prompt data model and add prompt to that
                    InspectionPromptDataModel _inspectionPrompt = new InspectionPromptDataModel();
                    // The handler is attached before the stored result is applied, so an event
                    // raised while flags are restored reaches it; _viewMode is what stops it from
                    // acting.
                    _inspectionPrompt.OnUnsatSelected += _inspectionPrompt_OnUnsatSelected;
                    if (!string.IsNullOrWhiteSpace(_prompt.PromptText))
                    {
                        // Turns a literal backslash-n pair stored in the prompt text into a real
                        // line break, e.g. a stored "Check hook\nCheck latch" shows as two lines.
                        _prompt.PromptText = _prompt.PromptText.Replace("\\n", Environment.NewLine);
                    }
                    _inspectionPrompt.InspectionPrompt = _prompt;
                    // Every prompt starts with an empty result carrying the item and prompt ids,
                    // so an unanswered prompt still has a result object to bind to and to save
                    // later.
                    _inspectionPrompt.PromptResult = new InspectionResultModel { ItemId = CurrentItem.ItemId, ItemMasterId = CurrentItem.Id, InspectionPromptId = _prompt.InspectionPromptId };

                    // With no server ItemId, past results are matched on ItemMasterId (the local
                    // item Id); otherwise they are matched on the server ItemId.
                    if (CurrentItem.ItemId == 0)
                    {
                        List<InspectionResultModel> _pastResults = resultDAL.Get(new InspectionResultModel { InspectionPromptId = _prompt.InspectionPromptId, ItemMasterId = CurrentItem.Id });

                        if (_pastResults != null && _pastResults.Count > 0)
                        {
                            // Only the first returned result is used, even when the query returns
                            // more than one for this prompt.
                            _inspectionPrompt.PromptResult = _pastResults.FirstOrDefault();
                            SetPromptStateBasedOnResult(_inspectionPrompt);
                            HandleCorrectiveActions(_inspectionPrompt);
                        }
                    }
                    else
                    {
                        List<InspectionResultModel> _pastResults = resultDAL.Get(new InspectionResultModel { InspectionPromptId = _prompt.InspectionPromptId, ItemId = CurrentItem.ItemId });

                        if (_pastResults != null && _pastResults.Count > 0)
                        {
                            _inspectionPrompt.PromptResult = _pastResults.FirstOrDefault();
                            SetPromptStateBasedOnResult(_inspectionPrompt);
                            HandleCorrectiveActions(_inspectionPrompt);
                        }
                    }
                    _sectionDataModel.Prompts.Add(_inspectionPrompt);
                }
                // The section is added as a tab only after all of its prompts are built.
                TabItems.Add(new InspectionPromptTabItem { InspectionSection = _sectionDataModel });
            }
            // IsLoaded is true only once every section and prompt has been built.
            IsLoaded = true;
            _viewMode = false;
        }

        /// <summary>
        /// Looks up the result option by the stored option id and sets the one flag that matches
        /// its abbreviation; for example, an option whose abbreviation is "AM" sets IsToMonitoring.
        /// </summary>
        private void SetPromptStateBasedOnResult(InspectionPromptDataModel _inspectionPrompt)
        {
            List<InspectionResultOptionModel> _inspectionPromptOption = new InspectionResultOption().Get(new InspectionResultOptionModel() { InspecPromptResultOptionId = _inspectionPrompt.PromptResult.InspecPromptResultOptionId });

            if (_inspectionPromptOption != null)
            {
                // An empty option list gives null here, which falls to the default case and leaves
                // every flag unchanged.
                switch (_inspectionPromptOption.FirstOrDefault()?.Abbreviation)
                {
                    case "Sat":
                        _inspectionPrompt.IsSatisfactory = true;
                        break;
                    case "Unsat":
                        _inspectionPrompt.IsUnsatisfactory = true;
                        break;
                    case "A":
                        _inspectionPrompt.IsPass = true;
                        break;
                    case "AM":
                        _inspectionPrompt.IsToMonitoring = true;
                        break;
                    case "AR":
                        _inspectionPrompt.IsToRepair = true;
                        break;
                    case "R":
                        _inspectionPrompt.IsFail = true;
                        break;
                    case "NA":
                        _inspectionPrompt.IsNA = true;
                        break;
                    default:
                        // No option is selected or abbreviation does not match any known option
                        break;
                }
            }
        }

        /// <summary>
        /// Attaches the first corrective action linked to the prompt's result, preferring the
        /// server result id and falling back to the local result Id; when both are zero nothing is
        /// loaded.
        /// </summary>
        private void HandleCorrectiveActions(InspectionPromptDataModel _inspectionPrompt)
        {
            if (_inspectionPrompt.PromptResult.InspectionPromptResultId != 0)
            {
                List<CorrectiveActionsModel> _existingCorActionModel = new CorrectiveActions().Get(new CorrectiveActionsModel() { InspectionPromptResultId = _inspectionPrompt.PromptResult.InspectionPromptResultId });
                if (_existingCorActionModel != null && _existingCorActionModel.Count > 0)
                {
                    // The filter repeats the query condition, so this is simply the first action
                    // returned for that server result id.
                    CorrectiveActionsModel _lastAction = _existingCorActionModel.FirstOrDefault(action => action.InspectionPromptResultId == _inspectionPrompt.PromptResult.InspectionPromptResultId);
                    if (_lastAction != null)
                    {
                        _inspectionPrompt.CorAction = _lastAction;
                        _inspectionPrompt.HasCorAction = true;
                        // The status name is null when the status lookup returns nothing, while
                        // HasCorAction is still set to true.
                        _inspectionPrompt.CorActionStatus = new CorrectiveActionStatus().Get(new CorrectiveActionStatusModel() { Id = _lastAction.Status })?.FirstOrDefault()?.Name;
                    }
                }
            }
            else if (_inspectionPrompt.PromptResult.Id != 0)
            {
                List<CorrectiveActionsModel> _existingCorActionModel = new CorrectiveActions().Get(new CorrectiveActionsModel() { LocalInspectionPromptResultId = _inspectionPrompt.PromptResult.Id });
                if (_existingCorActionModel != null && _existingCorActionModel.Count > 0)
                {
                    // FirstOrDefault takes the first action for this local result id, as is done
                    // for the server id above.
                    CorrectiveActionsModel _lastAction = _existingCorActionModel.FirstOrDefault(action => action.LocalInspectionPromptResultId == _inspectionPrompt.PromptResult.Id);
                    if (_lastAction != null)
                    {
                        _inspectionPrompt.CorAction = _lastAction;
                        _inspectionPrompt.HasCorAction = true;
                        _inspectionPrompt.CorActionStatus = new CorrectiveActionStatus().Get(new CorrectiveActionStatusModel() { Id = _lastAction.Status })?.FirstOrDefault()?.Name; ;
                    }
                }
            }
        }


        /// <summary>
        /// Finds the tab whose section equals the selected one and shows a message box for each
        /// prompt in it that has unsaved changes; it does not block the tab change itself.
        /// </summary>
        public void OnSectionChange(InspectionPromptTabItem selectedItem)
        {
            var tempItem = TabItems.Where(x => x.InspectionSection.Equals(selectedItem.InspectionSection)).FirstOrDefault();

            if (tempItem != null)
            {
                List<InspectionPromptDataModel> _tempPrompts = tempItem.InspectionSection.Prompts;
                foreach (InspectionPromptDataModel _prompt in _tempPrompts)
                {
                    if (_prompt.HasChanges)
                    {
                        MessageBox.Show("save first");
                    }
                }
            }
        }

        /// <summary>
        /// Runs when a prompt is marked unsatisfactory. Outside loading it makes sure the result is
        /// stored, then edits the prompt's existing corrective action or a new one in a modal
        /// dialog, and finally reloads the latest action onto the prompt.
        /// </summary>
        private void _inspectionPrompt_OnUnsatSelected(object sender, EventArgs e)
        {
            InspectionPromptDataModel _inspectionPrompt = (InspectionPromptDataModel)sender;

            if (!_viewMode)
            {
                // An Id of zero or less means the result has no local record yet; it is inserted
                // first so the corrective action can reference its ids.
                if (_inspectionPrompt.PromptResult.Id <= 0)
                {
                    //save item in a record in InspectionResult
                    int _res = resultDAL.InsertUpdate(_inspectionPrompt.PromptResult);

                    // Sync is attempted only when the insert returned a positive value, and the
                    // sync's own return value is not checked.
                    if (_res > 0)
                    {
                        //sync  this record on server
                        _inspectionPrompt.PromptResult.ResultDate = "";
                        _res = resultDAL.Sync(new List<InspectionResultModel>() { _inspectionPrompt.PromptResult });
                    }
                }

                //get saved inspection result
                InspectionResultModel _result = resultDAL.Get(new InspectionResultModel()
                {
                    Id = _inspectionPrompt.PromptResult.Id
                }).FirstOrDefault();

                //save cor action
                CorrectiveActionDataModel _corActionDataModel = new CorrectiveActionDataModel();

                // An existing action is reused, with its pictures and severity loaded so the
                // dialog opens pre-filled.
                if (_inspectionPrompt.HasCorAction)
                {
                    //get cor action model
                    _corActionDataModel.CorActionModel = _inspectionPrompt.CorAction;

                    // A carID of zero means the action has no server id, so its pictures are
                    // looked up by the action's local Id.
                    if (_corActionDataModel.CorActionModel.carID == 0)
                    {
                        _corActionDataModel.CorActionPictures = new CorrectiveActionsPictures().Get(new CorrectiveActionsPicturesModel() { LocalCarId = _inspectionPrompt.CorAction.Id });
                    }
                    else
                    {
                        _corActionDataModel.CorActionPictures = new CorrectiveActionsPictures().Get(new CorrectiveActionsPicturesModel() { CarID = _inspectionPrompt.CorAction.carID });
                    }

                    //get severities and selcted severity
                    _corActionDataModel.Severity = new Criticality().Get(new CriticalityModel { CriticalityId = _inspectionPrompt.CorAction.CriticalityId })?.FirstOrDefault();
                }
                else
                {

                    // A new action links both the server and local result ids and item ids, taken
                    // from the result reloaded above, and starts active from the current time.
                    _corActionDataModel.CorActionModel = new CorrectiveActionsModel
                    {
                        InspectionPromptResultId = _result.InspectionPromptResultId,
                        LocalInspectionPromptResultId = _result.Id,
                        ItemID = CurrentItem.ItemId,
                        LocalItemId = CurrentItem.Id,
                        ActiveSince = DateTime.Now
                    };
                }

                #region load correction action screen

                // Handlers are attached to this new instance only, so events from an earlier
                // dialog's view model are not re-subscribed here.
                CAViewModel = new CorrectiveActionsViewModel();

                CAViewModel.OnSaved += CAViewModel_OnSaved;
                CAViewModel.OnSynced += CAViewModel_OnSynced;

                // Turns off item selection in the dialog, since the action belongs to the item
                // being inspected.
                CAViewModel.ShowItemSelection = false;

                CAViewModel.OnBackPressed += CAViewModel_OnBackPressed;

                CAViewModel.CurrentModel = _corActionDataModel;
                CAViewModel.CurrentModel.Item = CurrentItem;

                if (CAViewModel.CurrentModel != null)
                {
                    // All four picture slots are first reset with an empty path, then filled from
                    // the first four stored pictures; for example, two pictures fill Pic1 and Pic2
                    // while Pic3 and Pic4 keep the reset image.
                    CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage("", false);
                    CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage("", false);
                    CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage("", false);
                    CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage("", false);

                    if (CAViewModel.CurrentModel.CorActionPictures != null)
                    {
                        if (CAViewModel.CurrentModel.CorActionPictures.Count > 0)
                        {
                            CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage(CAViewModel.CurrentModel.CorActionPictures[0].PicturePath, false);
                        }
                        if (CAViewModel.CurrentModel.CorActionPictures.Count > 1)
                        {
                            CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage(CAViewModel.CurrentModel.CorActionPictures[1].PicturePath, false);
                        }
                        if (CAViewModel.CurrentModel.CorActionPictures.Count > 2)
                        {
                            CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage(CAViewModel.CurrentModel.CorActionPictures[2].PicturePath, false);
                        }
                        if (CAViewModel.CurrentModel.CorActionPictures.Count > 3)
                        {
                            CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage(CAViewModel.CurrentModel.CorActionPictures[3].PicturePath, false);
                        }
                    }
                    // For a new action Severity was never set, so whatever value the model holds
                    // is passed on.
                    CAViewModel.SelectSeverity(CAViewModel.CurrentModel.Severity);
                }

                corActionScreen = new Views.Popups.frmAddEditCorrectiveAction();
                corActionScreen.DataContext = CAViewModel;
                // ShowDialog blocks until the dialog closes through Back or otherwise, so the
                // reload below sees whatever the dialog saved.
                corActionScreen.ShowDialog();

                #endregion

                //check if corrective action is added/updated
                List<CorrectiveActionsModel> _correctiveActions = new List<CorrectiveActionsModel>();

                // The reload uses local ids while the item has no server ItemId, and server ids
                // once it has one, mirroring the checks in the constructor.
                if (CurrentItem.ItemId == 0)
                {
                    _correctiveActions = new CorrectiveActions().Get(new CorrectiveActionsModel() { LocalInspectionPromptResultId = _result.Id, LocalItemId = CurrentItem.Id });

                }
                else
                {
                    _correctiveActions = new CorrectiveActions().Get(new CorrectiveActionsModel() { InspectionPromptResultId = _result.InspectionPromptResultId, ItemID = CurrentItem.ItemId });
                }

                if (_correctiveActions != null && _correctiveActions.Count > 0)
                {
                    // The last action in the returned list is taken as the latest, whereas loading
                    // in HandleCorrectiveActions takes the first.
                    CorrectiveActionsModel _latestAction = _correctiveActions.LastOrDefault();
                    _inspectionPrompt.CorAction = _latestAction;
                    _inspectionPrompt.HasCorAction = true;
                    _inspectionPrompt.CorActionStatus = new CorrectiveActionStatus().Get(new CorrectiveActionStatusModel() { Id = _latestAction.Status })?.FirstOrDefault()?.Name;
                }
            }

        }


        /// <summary>
        /// Passes the corrective-action sync event up to this view model's listeners.
        /// </summary>
        private void CAViewModel_OnSynced(object sender, EventArgs e)
        {
            OnItemSynced?.Invoke(sender, e);
        }
        /// <summary>
        /// Passes the corrective-action save event up to this view model's listeners.
        /// </summary>
        private void CAViewModel_OnSaved(object sender, EventArgs e)
        {
            OnItemSaved?.Invoke(sender, e);
        }
        /// <summary>
        /// Closing the dialog here ends its ShowDialog call, which lets the unsatisfactory handler
        /// go on to its reload step.
        /// </summary>
        private void CAViewModel_OnBackPressed(object sender, EventArgs e)
        {
            if (corActionScreen != null)
            {
                corActionScreen.Close();
            }
        }
        /// <summary>
        /// True when at least one prompt in any tab has a selected option id above zero; comments
        /// or a cert number alone do not count here, although the save command also stores those.
        /// </summary>
        public bool CanSave
        {
            get
            {
                // Check if any item in TabItems has prompts with InspecPromptResultOptionId not equal to 0
                return TabItems.Any(item => item.InspectionSection.Prompts.Any(prompt => prompt.PromptResult.InspecPromptResultOptionId > 0));
            }
        }

        /// <summary>
        /// Saves all the results entered in each and every 'TabItem' whenever user clicks on save checklist button 
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteSaveChecklistCommand(object obj)
        {
            // Moving focus to the main window and clearing keyboard focus makes a text box that is
            // still being edited lose focus, so under WPF's default lost-focus update its text
            // reaches the result before the loop reads it.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(Application.Current.MainWindow), Application.Current.MainWindow);
            Keyboard.ClearFocus();

            #region Save Checklist

            List<InspectionResultModel> _results = new List<InspectionResultModel>();

            foreach (InspectionPromptTabItem _tabItem in TabItems)
            {
                //get InspectionSections in that tabItem
                SectionDataModel _section = _tabItem.InspectionSection;

                //now get inspection prompts in that section
                foreach (InspectionPromptDataModel _prompt in _section.Prompts)
                {
                    InspectionResultModel _promptResult = _prompt.PromptResult;


                    // A prompt is skipped only when it has no option, no comments and no cert
                    // number; any one of these is enough to save it.
                    if (_promptResult.InspecPromptResultOptionId <= 0 && string.IsNullOrEmpty(_promptResult.Comments) && string.IsNullOrEmpty(_promptResult.CertNumber))
                    {
                        // No radio button is selected and no comments and cert number entered for this prompt. Handle this case accordingly.
                    }
                    else
                    {
                        //now we will save inspection results one by one
                        _promptResult.ItemId = CurrentItem.ItemId;
                        // The ids are written again from the current item, section and prompt, so
                        // each saved result carries both the local and server item ids.
                        _promptResult.ItemMasterId = CurrentItem.Id;
                        _promptResult.SectionId = _section.Section.SectionId;
                        _promptResult.InspectionPromptId = _prompt.InspectionPrompt.InspectionPromptId;

                        // For subcategory 41, empty comments are filled from the cert number; for
                        // example, Comments "" with CertNumber "C-12" saves Comments as "C-12".
                        if (CurrentItem.SubCategoryId == 41)
                        {
                            _promptResult.Comments = !string.IsNullOrEmpty(_promptResult.Comments) ? _promptResult.Comments : _promptResult.CertNumber;
                        }

                        // For subcategory 62, an option id of 0 or 1 is replaced with 3 before
                        // saving.
                        if (CurrentItem.SubCategoryId == 62)
                        {
                            if (_promptResult.InspecPromptResultOptionId == 0 || _promptResult.InspecPromptResultOptionId == 1)
                            {
                                _promptResult.InspecPromptResultOptionId = 3;
                            }
                        }

                        // A positive return is treated as a successful save, and only those
                        // results are collected for syncing.
                        int _x = resultDAL.InsertUpdate(_promptResult);


                        if (_x > 0)
                        {
                            //if record is saved successfully, add that record to the list for syncing
                            _results.Add(_promptResult);
                        }
                    }
                }
            }
            #endregion

            #region Sync Checklist
            // When nothing was saved, only a message is shown and no sync is attempted.
            if (_results.Count == 0)
            {
                new frmMessageBox
                {
                    Message = "No prompt results were entered to save.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                }.ShowDialog();
            }
            else if (IsOnline())
            {
                // Sync results to server
                resultDAL.Sync(_results);

                // The message is shown after Sync returns, and Sync's result is not checked.
                new frmMessageBox
                {
                    Message = "All the Prompt Results Saved and Synced Successfully.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                }.ShowDialog();
            }
            else
            {
                // Save results to local database for later sync
                SaveOfflineResults(_results);

                // When offline, the collected results go through InsertUpdate a second time via
                // SaveOfflineResults before the message is shown.
                new frmMessageBox
                {
                    Message = "Prompt Results Saved Locally. Sync will happen when back online.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                }.ShowDialog();
            }
            #endregion
        }

        /// <summary>
        /// Connectivity is checked at save time only, through InternetChecker.
        /// </summary>
        private bool IsOnline()
        {
            return InternetChecker.CheckForInternetConnection();
        }

        /// <summary>
        /// Calls InsertUpdate for each result in list order and ignores the return values.
        /// </summary>
        private void SaveOfflineResults(List<InspectionResultModel> results)
        {
            foreach (InspectionResultModel result in results)
            {
                resultDAL.InsertUpdate(result);
            }
        }

    }
}
