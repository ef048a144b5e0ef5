/*
 * Opens and manages the corrective-action dialog for a failed inspection item, and adds helpers
 * for reporting offices, unit lists and picture removal. When an item reports a fail,
 * CurrentItem_OnFailSelected builds a CorrectiveActionsViewModel from the item's in-memory
 * corrective action, a stored record found by local or server item id, or a new draft. It then
 * preselects severity, fills four picture slots and shows frmAddEditCorrectiveAction modally,
 * keeping the window in corActionScreen. The view model's save and sync events are passed on
 * through OnItemSaved and OnItemSynced, and saving or going back closes that window.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using MaterialDesignThemes.Wpf;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Reopens the corrective-action popup for the item passed as the command parameter, and
        /// afterwards wires both back and save on CAViewModel to the handler that closes the
        /// dialog.
        /// </summary>
        private void ExecuteShowCorrectiveActionCommand(object obj)
        {
            var item = obj as ItemInspectionDataModel;

            if (item == null)
                return;

            // Goes on when the item is in the Quarantine category, has no condition, or has the
            // condition "Fail"; for example a Quarantine item marked "Pass" goes on, while a
            // non-quarantine item marked "Pass" returns here.
            if (!(item.CategoryId == (int)ItemCategoryType.Quarantine || string.IsNullOrEmpty(item.Condition))
                && item.Condition != "Fail")
                return;

            // The flag is set to false before true, so it changes value even when it was already
            // true; code that reacts only to a changed value still sees this second opening.
            item.IsCorrectivePopupOpen = false;
            item.IsCorrectivePopupOpen = true;

            OpenCorrectiveActionForItem(item);

            // Removing each handler before adding it leaves exactly one subscription however often
            // the command runs; removing a handler that is not attached does nothing in C#.
            CAViewModel.OnBackPressed -= CAViewModel_OnBackPressed;
            CAViewModel.OnSaved -= CAViewModel_OnBackPressed;

            CAViewModel.OnBackPressed += CAViewModel_OnBackPressed;
            CAViewModel.OnSaved += CAViewModel_OnBackPressed;
        }

        /// <summary>
        /// Raised by an item when a fail is selected. The sender becomes CurrentItem, so a sender
        /// of any other type sets CurrentItem to null.
        /// </summary>
        public void CurrentItem_OnFailSelected(object sender, EventArgs e)
        {
            try
            {
                CurrentItem = sender as ItemInspectionDataModel;

                CorrectiveActionsModel cAModelMatch = null;

                // The item already holds a corrective action in memory, so that model is reused in
                // draft mode without a database lookup.
                if (CurrentItem.CorrectiveActionDataModel != null)
                {
                    var pic = CurrentItem.CorrectiveActionDataModel.CorActionPictures;
                    CAViewModel = new CorrectiveActionsViewModel
                    {
                        IsDraftMode = true,
                        CurrentModel = CurrentItem.CorrectiveActionDataModel,
                        ShowItemSelection = false
                    };
                    CAViewModel.OnSaved -= CAViewModel_OnSaved;
                    CAViewModel.OnSynced -= CAViewModel_OnSynced;
                    CAViewModel.OnSaved += CAViewModel_OnSaved;
                    CAViewModel.OnSynced += CAViewModel_OnSynced;

                    CAViewModel.OnBackPressed -= CAViewModel_OnBackPressed;
                    CAViewModel.OnBackPressed += CAViewModel_OnBackPressed;

                    // The lambda reads corActionScreen only when the event fires, so it closes
                    // whichever window the field holds at that moment.
                    CAViewModel.OnSaved += (_, __) => {
                        corActionScreen.Close();
                    };


                    // Rope access items get sub-category 78 before the item is copied into the
                    // corrective action's Item.
                    if (CurrentCategory == (int)ItemCategoryType.RopeAccess) CurrentItem.SubCategoryId = 78;
                    CAViewModel.CurrentModel.Item = CurrentItem.CopyTo<InspectionItemModel>();

                    // Severity is preselected only for a positive criticality id that has a
                    // matching entry in CriticalityList; otherwise no severity is selected.
                    if (CAViewModel.CurrentModel.CorActionModel.CriticalityId > 0)
                    {
                        var criticality = CAViewModel.CriticalityList.FirstOrDefault(x => x.Severity.CriticalityId == CAViewModel.CurrentModel.CorActionModel.CriticalityId);
                        if (criticality != null)
                        {
                            CAViewModel.SelectSeverity(criticality.Severity);
                        }
                    }
                    // All four slots are first reset from an empty path, so images from an earlier
                    // item do not stay on screen.
                    CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage("", false);
                    CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage("", false);
                    CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage("", false);
                    CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage("", false);

                    // Only the first four pictures are shown. With two pictures, Pic1 and Pic2
                    // load from their paths and Pic3 and Pic4 keep the empty image. A null list
                    // makes each check false.
                    if (pic?.Count > 0) CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage(pic[0].PicturePath, false);
                    if (pic?.Count > 1) CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage(pic[1].PicturePath, false);
                    if (pic?.Count > 2) CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage(pic[2].PicturePath, false);
                    if (pic?.Count > 3) CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage(pic[3].PicturePath, false);

                    corActionScreen = new frmAddEditCorrectiveAction();
                    corActionScreen.DataContext = CAViewModel;
                    // ShowDialog blocks until the window closes, and the return skips the database
                    // lookup below.
                    corActionScreen.ShowDialog();
                    return;
                }

                // An item that exists only locally (ItemId 0, positive Id) is matched by
                // LocalItemId, and a server item by ItemID. When both ids are zero, no lookup runs
                // and a new draft is created.
                if (CurrentItem.ItemId == 0 && CurrentItem.Id > 0)
                {
                    cAModelMatch = new CorrectiveActions().Get(new CorrectiveActionsModel { LocalItemId = CurrentItem.Id })
                        .FirstOrDefault();
                }
                else if (CurrentItem.ItemId > 0)
                {
                    cAModelMatch = new CorrectiveActions().Get(new CorrectiveActionsModel { ItemID = CurrentItem.ItemId })
                        .FirstOrDefault();
                }

                if (cAModelMatch != null)
                {
                    // The stored record is copied, and its pictures are loaded by the record's
                    // local Id through LocalCarId.
                    CurrentItem.CorrectiveActionDataModel = new CorrectiveActionDataModel
                    {
                        CorActionModel = CommonMethods.CopyTo<CorrectiveActionsModel>(cAModelMatch),
                        CorActionPictures = new CorrectiveActionsPictures().Get(new CorrectiveActionsPicturesModel
                        { LocalCarId = cAModelMatch.Id })
                    };
                    CurrentItem.CorrectiveActionDataModel.CorActionModel.InspectionPromptResultId = null;
                }
                else
                {
                    // A new corrective action takes the current job number and the current time as
                    // ActiveSince. Like a stored record, it has InspectionPromptResultId cleared.
                    CurrentItem.CorrectiveActionDataModel = new CorrectiveActionDataModel();
                    CurrentItem.CorrectiveActionDataModel.CorActionModel.JobNo = FetchDataParam.jobNo;
                    CurrentItem.CorrectiveActionDataModel.CorActionModel.ActiveSince = DateTime.Now;
                    CurrentItem.CorrectiveActionDataModel.CorActionModel.InspectionPromptResultId = null;
                }

                // Draft mode is on only when no stored record was found.
                CAViewModel = new CorrectiveActionsViewModel
                {
                    IsDraftMode = cAModelMatch == null,
                    CurrentModel = CurrentItem.CorrectiveActionDataModel,
                    ShowItemSelection = false
                };
                CAViewModel.OnSaved -= CAViewModel_OnSaved;
                CAViewModel.OnSynced -= CAViewModel_OnSynced;
                CAViewModel.OnBackPressed -= CAViewModel_OnBackPressed;
                CAViewModel.OnSaved += CAViewModel_OnSaved;
                CAViewModel.OnSynced += CAViewModel_OnSynced;
                CAViewModel.OnBackPressed += CAViewModel_OnBackPressed;

                CAViewModel.OnSaved += (_, __) => {
                    corActionScreen.Close();
                };

                if (CurrentCategory == (int)ItemCategoryType.RopeAccess) CurrentItem.SubCategoryId = 78;
                CAViewModel.CurrentModel.Item = CurrentItem.CopyTo<InspectionItemModel>();

                if (CAViewModel.CurrentModel.CorActionModel.CriticalityId > 0)
                {
                    var criticality = CAViewModel.CriticalityList.FirstOrDefault(x => x.Severity.CriticalityId == CAViewModel.CurrentModel.CorActionModel.CriticalityId);
                    if (criticality != null)
                    {
                        CAViewModel.SelectSeverity(criticality.Severity);
                    }
                }
                CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage("", false);
                CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage("", false);
                CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage("", false);
                CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage("", false);

                var corActionPictures = CAViewModel.CurrentModel.CorActionPictures;
                if (corActionPictures?.Count > 0) CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage(corActionPictures[0].PicturePath, false);
                if (corActionPictures?.Count > 1) CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage(corActionPictures[1].PicturePath, false);
                if (corActionPictures?.Count > 2) CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage(corActionPictures[2].PicturePath, false);
                if (corActionPictures?.Count > 3) CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage(corActionPictures[3].PicturePath, false);

                corActionScreen = new frmAddEditCorrectiveAction();
                corActionScreen.DataContext = CAViewModel;
                corActionScreen.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any exception while the dialog is built or shown ends here and is reported in a
                // message box that shows its message.
                var messageBox = new frmMessageBox
                {
                    Message = $"An error occurred: {ex.Message}",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                };
                messageBox.ShowDialog();
            }
        }
        private void CAViewModel_OnSynced(object sender, EventArgs e) { OnItemSynced?.Invoke(sender, e); }

        private void CAViewModel_OnSaved(object sender, EventArgs e) { OnItemSaved?.Invoke(sender, e); }

        /// <summary>
        /// Wired to both back and save by the show command. It detaches this view model from the
        /// current item's fail event before closing, so later fail selections on that item do not
        /// open the dialog again. If no window was ever opened, it does nothing.
        /// </summary>
        private void CAViewModel_OnBackPressed(object sender, EventArgs e)
        {
            if (corActionScreen != null)
            {
                _currentItem.OnFailSelected -= CurrentItem_OnFailSelected;
                corActionScreen.Close();
            }
        }

        /// <summary>
        /// Uses the first job with this number. Only a job with a non-blank office name becomes the
        /// single reporting office and is selected; otherwise the list is emptied and
        /// SelectedReportingOffice is left as it was.
        /// </summary>
        public void LoadOfficeNameFromJobNo(int jobNo)
        {
            var job = new Jobs().Get(new JobModel { JobNo = jobNo })
                .FirstOrDefault();

            if (job != null && !string.IsNullOrWhiteSpace(job.OfficeName))
            {
                ReportingOffices = new List<JobModel> { job };
                SelectedReportingOffice = job;
            }
            else
            {
                ReportingOffices = new List<JobModel>();
            }
        }

        /// <summary>
        /// Stored category names are trimmed before they are compared with the given names, but the
        /// given names are not trimmed. No match gives an empty list.
        /// </summary>
        private List<InspectionUnitModel> GetSortedUnits(List<CategoryModel> allCategories, params string[] categoryNames)
        {
            var categoryIds = allCategories
                .Where(y => categoryNames.Contains(y.CategoryName.Trim()))
                .Select(x => x.CategoryId)
                .ToList();

            if (!categoryIds.Any()) return new List<InspectionUnitModel>();

            // Only the first matching category id is queried, even when several names match.
            var units = new InspectionUnit()
                .Get(new InspectionUnitModel
                {
                    CategoryId = categoryIds.FirstOrDefault()
                });

            // Units are ordered by serial number through CustomUnitComparer rather than by plain
            // string order.
            return units
                .OrderBy(u => u.UnitSerialNumber, new CustomUnitComparer())
                .ToList();
        }

        /// <summary>
        /// The parameter may be a file URI. Its local path is used to find the first picture record
        /// with that path, and nothing happens when none is found.
        /// </summary>
        private void ExecuteRemovePicCommand(object obj)
        {
            var picPath = obj.ToString();
            var model = new InspectionItemPicturesModel();
            if (Uri.TryCreate(picPath, UriKind.Absolute, out Uri uri) && uri.IsFile)
            {
                picPath = uri.LocalPath;
            }
            model.PicturePath = picPath;

            var matchingPics = new InspectionItemPictures().Get(model);

            InspectionItemPicturesModel picObj = matchingPics.FirstOrDefault();
            if (picObj == null)
                return;

            var isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
            // Online, the deletion is synced at once, the photos are reloaded, and the local row
            // is removed only when the sync reports affected rows.
            if (isNetworkAvailable)
            {
                var affectedRows = new InspectionItemPictures()
                    .DeleteSync(new List<InspectionItemPicturesModel> { picObj });
                LoadCurrentCategoryPhotos();
                if (affectedRows > 0)
                {
                    DeleteLocalOnly(picObj.Id, true);
                }
            }
            else if (picObj.PictureId > 0)
            {
                // Offline, a picture that already has a server id is marked as deleted rather than
                // removed, which keeps the record.
                new InspectionItemPictures()
                    .MarkAsDeleted(picObj.PictureId);
                LoadCurrentCategoryPhotos();
            }
            else
            {
                // Offline, a picture that never reached the server has no server record, so only
                // the local row is deleted.
                DeleteLocalOnly(picObj.Id, true);
                LoadCurrentCategoryPhotos();
            }
        }
    }
}
