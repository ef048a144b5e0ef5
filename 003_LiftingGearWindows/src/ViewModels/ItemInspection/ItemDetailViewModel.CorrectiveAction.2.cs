/*
 * Opens the corrective-action screen when an inspection item is failed, and removes and redisplays
 * inspection photos. CurrentItem_OnFailSelected either reuses a corrective action the item already
 * holds or looks one up in the local store, creating a blank one if none is found. It then binds
 * the action to a fresh CorrectiveActionsViewModel and shows it modally. That view model's save,
 * sync and back events are relayed through this class's own OnItemSaved and OnItemSynced events.
 * Photo removal deletes or marks the picture record by connectivity, then
 * LoadCurrentCategoryPhotos rebuilds the photo slots of the category being shown.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {

        #region EventHandlers

        /// <summary>
        /// Runs when an item raises OnFailSelected; the sender must be the ItemInspectionDataModel
        /// being failed. Any exception in the body, including a null CurrentItem when the sender is
        /// of another type, ends in the error message box instead of propagating.
        /// </summary>
        public void CurrentItem_OnFailSelected(object sender, EventArgs e)
        {
            try
            {
                // CurrentItem is shared view-model state that the rest of the method reads and
                // writes, so it is set before anything else.
                CurrentItem = sender as ItemInspectionDataModel;
                CorrectiveActionsModel model = null;

                // First path: the item already carries a corrective action in memory, for example
                // from an earlier failure in this session. It is reused as is and not reloaded
                // from the store.
                if (CurrentItem.CorrectiveActionDataModel != null)
                {
                    var corActionPictures = CurrentItem.CorrectiveActionDataModel.CorActionPictures;
                    // The in-memory action is always opened in draft mode here, whatever state it
                    // was saved in.
                    CAViewModel = new CorrectiveActionsViewModel
                    {
                        IsDraftMode = true,
                        CurrentModel = CurrentItem.CorrectiveActionDataModel,
                        ShowItemSelection = false
                    };
                    // Each handler is removed before it is added, so none is attached twice to
                    // this instance.
                    CAViewModel.OnSaved -= CAViewModel_OnSaved;
                    CAViewModel.OnSynced -= CAViewModel_OnSynced;
                    CAViewModel.OnSaved += CAViewModel_OnSaved;
                    CAViewModel.OnSynced += CAViewModel_OnSynced;
                    CAViewModel.OnBackPressed -= CAViewModel_OnBackPressed;
                    CAViewModel.OnBackPressed += CAViewModel_OnBackPressed;
                    // Closes the dialog after any save. It reads the corActionScreen field when it
                    // runs, and the field is assigned below before ShowDialog, so it refers to
                    // this dialog.
                    CAViewModel.OnSaved += (_, __) =>
                    {
                        corActionScreen.Close();
                    };

                    // The subcategory is set before the copy on the next line so that the copied
                    // InspectionItemModel carries it.
                    if (CurrentCategory == 1049)//product category, if the item belongs to product, load chain
                        CurrentItem.SubCategoryId = 78;
                    // The corrective action gets a copy of the item, not a reference to
                    // CurrentItem.
                    CAViewModel.CurrentModel.Item = CurrentItem.CopyTo<InspectionItemModel>();

                    // A stored CriticalityId above zero is matched against the list; if no entry
                    // has that id, no severity is selected and the id is left untouched.
                    if(CAViewModel.CurrentModel.CorActionModel.CriticalityId > 0)
                    {
                        var selectedCriticality = CAViewModel.CriticalityList.FirstOrDefault(x => x.Severity.CriticalityId == CAViewModel.CurrentModel.CorActionModel.CriticalityId);
                        if(selectedCriticality != null)
                        {
                            CAViewModel.SelectSeverity(selectedCriticality.Severity);
                        }
                    }

                    // All four slots are blanked first, so a slot with no picture shows the empty
                    // image rather than one from an earlier item.
                    CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage("");
                    CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage("");
                    CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage("");
                    CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage("");

                    // Slots are filled in list order from the first four pictures. With 2
                    // pictures, Pic1 and Pic2 are loaded and Pic3 and Pic4 stay blank; a fifth
                    // picture is not shown. A null list leaves all four blank.
                    if (corActionPictures?.Count > 0)
                        CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage(corActionPictures[0].PicturePath);
                    if (corActionPictures?.Count > 1)
                        CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage(corActionPictures[1].PicturePath);
                    if (corActionPictures?.Count > 2)
                        CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage(corActionPictures[2].PicturePath);
                    if (corActionPictures?.Count > 3)
                        CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage(corActionPictures[3].PicturePath);
                                       
                    // ShowDialog blocks until the dialog is closed by save, back or the window
                    // itself; the return then skips the lookup path below.
                    corActionScreen = new frmAddEditCorrectiveAction { DataContext = CAViewModel };
                    corActionScreen.ShowDialog();
                    return;
                }
                else
                {
                    // Second path: a record with ItemId 0 but a positive local Id has no server
                    // item id yet, so its stored action is found by the local item id. If both ids
                    // are 0, nothing is looked up and a new action is created.
                    if (CurrentItem.ItemId == 0 && CurrentItem.Id > 0)
                    {
                        // Only the first match is used when several actions share the same item
                        // id.
                        model = new CorrectiveActions()
                            .Get(new CorrectiveActionsModel { LocalItemId = CurrentItem.Id })
                            .FirstOrDefault();
                    }
                    else if (CurrentItem.ItemId > 0)
                    {
                        model = new CorrectiveActions()
                            .Get(new CorrectiveActionsModel { ItemID = CurrentItem.ItemId })
                            .FirstOrDefault();
                    }
                }

                // When a stored action is found, it is copied into a new data model, so edits in
                // the dialog change the copy and not the object returned by the lookup.
                if (model != null)
                {
                    CurrentItem.CorrectiveActionDataModel = new CorrectiveActionDataModel();
                    CurrentItem.CorrectiveActionDataModel.CorActionModel = model.CopyTo<CorrectiveActionsModel>();
                    // Pictures are linked to the action through its local Id, the LocalCarId field
                    // of the picture record.
                    CurrentItem.CorrectiveActionDataModel.CorActionPictures = new CorrectiveActionsPictures()
                            .Get(new CorrectiveActionsPicturesModel { LocalCarId = model.Id });
                    // InspectionPromptResultId is cleared on both branches, so the dialog never
                    // opens with one set.
                    CurrentItem.CorrectiveActionDataModel.CorActionModel.InspectionPromptResultId = null;
                }
                else
                {
                    //create a new corrective action

                    CurrentItem.CorrectiveActionDataModel = new CorrectiveActionDataModel();
                    // A new action takes the job number from FetchDataParam and the current local
                    // time as its start.
                    CurrentItem.CorrectiveActionDataModel.CorActionModel.JobNo = FetchDataParam.jobNo;
                    CurrentItem.CorrectiveActionDataModel.CorActionModel.ActiveSince = DateTime.Now;
                    CurrentItem.CorrectiveActionDataModel.CorActionModel.InspectionPromptResultId = null;
                }

                // Draft mode is on only when no stored action was found; an action loaded from the
                // store opens out of draft mode.
                CAViewModel = new CorrectiveActionsViewModel
                {
                    IsDraftMode = model == null,
                    CurrentModel = CurrentItem.CorrectiveActionDataModel,
                    ShowItemSelection = false
                };
                // Same wiring as the first path: unsubscribe then subscribe, so each handler is
                // attached once to this new instance.
                CAViewModel.OnSaved -= CAViewModel_OnSaved;
                CAViewModel.OnSynced -= CAViewModel_OnSynced;
                CAViewModel.OnBackPressed -= CAViewModel_OnBackPressed;
                CAViewModel.OnSaved += CAViewModel_OnSaved;
                CAViewModel.OnSynced += CAViewModel_OnSynced;
                CAViewModel.OnBackPressed += CAViewModel_OnBackPressed;
                // As above, this closes the dialog on save through the corActionScreen field,
                // which is assigned before the dialog opens.
                CAViewModel.OnSaved += (_, __) =>
                {
                    corActionScreen.Close();
                };

                if (CurrentCategory == 1049)//product category, if the item belongs to product, load chain
                    CurrentItem.SubCategoryId = 78;
                // The item copy is taken after the subcategory adjustment above, so it sees the
                // updated value.
                CAViewModel.CurrentModel.Item = CurrentItem.CopyTo<InspectionItemModel>();

                // Preselects the stored severity when its CriticalityId is found in
                // CriticalityList; with an id of 0 or no match, nothing is selected.
                if (CAViewModel.CurrentModel.CorActionModel.CriticalityId > 0)
                {
                    var selectedCriticality = CAViewModel.CriticalityList.FirstOrDefault(x => x.Severity.CriticalityId == CAViewModel.CurrentModel.CorActionModel.CriticalityId);
                    if (selectedCriticality != null)
                    {
                        CAViewModel.SelectSeverity(selectedCriticality.Severity);
                    }
                }

                // Blanked before filling, so an action with fewer than four pictures shows empty
                // images in the remaining slots.
                CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage("");
                CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage("");
                CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage("");
                CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage("");
                // For a new action this list comes from the fresh data model; for a stored one it
                // is the list loaded by LocalCarId above.
                var corrPictures = CAViewModel.CurrentModel.CorActionPictures;

                if (corrPictures?.Count > 0)
                    CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage(corrPictures[0].PicturePath);
                if (corrPictures?.Count > 1)
                    CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage(corrPictures[1].PicturePath);
                if (corrPictures?.Count > 2)
                    CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage(corrPictures[2].PicturePath);
                if (corrPictures?.Count > 3)
                    CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage(corrPictures[3].PicturePath);


                // A new dialog is created on every failure, and the field keeps the latest one for
                // the close and back handlers.
                corActionScreen = new frmAddEditCorrectiveAction { DataContext = CAViewModel };
                corActionScreen.ShowDialog();
            }
            catch (Exception ex)
            {
                // The exception message is shown in a modal box; the error is not logged or
                // rethrown.
                new frmMessageBox { Message = "An error occurred: " + ex.Message, BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
            }
        }


        /// <summary>
        /// Forwards a sync from the corrective-action view model to this view model's listeners,
        /// passing the original sender on.
        /// </summary>
        void CAViewModel_OnSynced(object sender, EventArgs e)
        {
            OnItemSynced?.Invoke(sender, e);
        }

        /// <summary>
        /// Forwards a save the same way. The dialog is closed by the separate handler added when it
        /// was opened.
        /// </summary>
        void CAViewModel_OnSaved(object sender, EventArgs e)
        {
            OnItemSaved?.Invoke(sender, e);
        }

        /// <summary>
        /// Does nothing if no dialog was created yet. Otherwise it first detaches this handler from
        /// the item's OnFailSelected, so further fail selections on that item no longer open the
        /// screen unless it is reattached elsewhere.
        /// </summary>
        void CAViewModel_OnBackPressed(object sender, EventArgs e)
        {
            if (corActionScreen != null)
            {
                _currentItem.OnFailSelected -= CurrentItem_OnFailSelected;
                corActionScreen.Close();
            }
        }


        #endregion
        /// <summary>
        /// Fills the reporting-office list from the first job with the given number.
        /// </summary>
        public void LoadOfficeNameFromJobNo(int jobNo)
        {
            var matchingJob = new Jobs().Get(new JobModel { JobNo = jobNo }).FirstOrDefault();
            // A job whose OfficeName is null, empty or whitespace counts as no match.
            if (matchingJob != null && !String.IsNullOrWhiteSpace(matchingJob.OfficeName))
            {
                ReportingOffices = new List<JobModel> { matchingJob };
                SelectedReportingOffice = matchingJob;
            }
            else
            {
                // With no usable job, the list is emptied but SelectedReportingOffice is left as
                // it was.
                ReportingOffices = new List<JobModel>();
            }

        }
        /// <summary>
        /// Returns the units of the first category whose trimmed name is one of categoryNames,
        /// sorted by serial number.
        /// </summary>
        private List<InspectionUnitModel> GetSortedUnits(List<CategoryModel> allCategories, params string[] categoryNames)
        {
            // Only the category name is trimmed; the match is otherwise exact and case-sensitive,
            // so " Chains " matches "Chains" but "chains" does not.
            var matchingCategories = allCategories
                .Where(y => categoryNames.Contains(y.CategoryName.Trim()))
                .Select(x => x.CategoryId)
                .ToList();

            // No matching name gives an empty list without querying units.
            if (!matchingCategories.Any()) return new List<InspectionUnitModel>();

            // Only the first matching category id is queried. If names map to ids 5 and 9, only
            // the units of category 5 are returned.
            var units = new InspectionUnit().Get(new InspectionUnitModel { CategoryId = matchingCategories.FirstOrDefault() });
            // Ordering uses CustomUnitComparer on UnitSerialNumber rather than the default string
            // order.
            return units.OrderBy(u => u.UnitSerialNumber, new CustomUnitComparer()).ToList();
        }


        /// <summary>
        /// Removes one photo, given by its path or file URI, then refreshes the photo slots of the
        /// current category.
        /// </summary>
        private void ExecuteRemovePicCommand(object obj)
        {
            // obj must not be null, since ToString is called on it directly.
            var filePath = obj.ToString();
            InspectionItemPicturesModel model = new InspectionItemPicturesModel();

            if (Uri.TryCreate(filePath, UriKind.Absolute, out var uriResult) && uriResult.IsFile)
            {
                filePath = uriResult.LocalPath;
            }

            model.PicturePath = filePath;


            // The picture record is found by path; only the first match is handled.
            var mediaModel = new InspectionItemPictures().Get(model);
            var pic = mediaModel.FirstOrDefault();
            // A path with no stored record makes the method return without doing anything.
            if (pic == null) return;

            // Connectivity only checks that some network interface is available; it does not test
            // whether the server can be reached.
            bool isOnline = NetworkInterface.GetIsNetworkAvailable();

            if (isOnline)//Item with jobNo and itemId
            {
                // When online, the deletion is synced first. A positive response then also removes
                // the local record, which reloads the photos again through DeleteLocalOnly.
                var response = new InspectionItemPictures().DeleteSync(new List<InspectionItemPicturesModel> { pic });
                LoadCurrentCategoryPhotos();
                if (response > 0)
                {
                    DeleteLocalOnly(pic.Id);
                }
            }
            else
            {
                // When offline, a picture with a positive PictureId is only marked as deleted, so
                // the record is kept. A picture without one is removed locally at once.
                if (pic.PictureId > 0)
                {
                    new InspectionItemPictures().MarkAsDeleted(pic.PictureId);
                    LoadCurrentCategoryPhotos();
                }
                else
                {
                    DeleteLocalOnly(pic.Id);
                    LoadCurrentCategoryPhotos();
                }
            }
        }

        /// <summary>
        /// Rebuilds the photo slots for CurrentCategory from the matching current item's pictures,
        /// which are reread through GetPictures first.
        /// </summary>
        private void LoadCurrentCategoryPhotos()
        {
            // Each case blanks every slot before filling, so deleted pictures do not linger.
            // TestVisual, Visual, Quarantine, Rejected and FollowAction have four slots; MPI,
            // DyePen, Eddy and UltraSonic have eight. Pictures beyond the slot count are not
            // shown.
            switch (CurrentCategory)
            {
                case (int)ItemCategories.TestVisual:
                    TestVisualPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    TestVisualPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    TestVisualPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    TestVisualPhotos.Pic4 = CommonMethods.GetBitmapImage("");

                    // GetPictures is called before InspectionItemPictures is read, so the list
                    // includes the deletion just made.
                    CurrentTestVisualItem.GetPictures();
                    var picturesTestVisual = CurrentTestVisualItem.InspectionItemPictures;
                    if (picturesTestVisual.Count > 0)
                        TestVisualPhotos.Pic1 = CommonMethods.GetBitmapImage(picturesTestVisual[0].PicturePath);
                    if (picturesTestVisual.Count > 1)
                        TestVisualPhotos.Pic2 = CommonMethods.GetBitmapImage(picturesTestVisual[1].PicturePath);
                    if (picturesTestVisual.Count > 2)
                        TestVisualPhotos.Pic3 = CommonMethods.GetBitmapImage(picturesTestVisual[2].PicturePath);
                    if (picturesTestVisual.Count > 3)
                        TestVisualPhotos.Pic4 = CommonMethods.GetBitmapImage(picturesTestVisual[3].PicturePath);
                    break;

                // Eight slots: with 5 pictures, Pic1 to Pic5 are loaded and Pic6 to Pic8 stay
                // blank.
                case (int)ItemCategories.MPI:
                    MpiPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic5 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic6 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic7 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic8 = CommonMethods.GetBitmapImage("");

                    CurrentMpiItem.GetPictures();
                    var picturesMpi = CurrentMpiItem.InspectionItemPictures;
                    if (picturesMpi.Count > 0)
                        MpiPhotos.Pic1 = CommonMethods.GetBitmapImage(picturesMpi[0].PicturePath);
                    if (picturesMpi.Count > 1)
                        MpiPhotos.Pic2 = CommonMethods.GetBitmapImage(picturesMpi[1].PicturePath);
                    if (picturesMpi.Count > 2)
                        MpiPhotos.Pic3 = CommonMethods.GetBitmapImage(picturesMpi[2].PicturePath);
                    if (picturesMpi.Count > 3)
                        MpiPhotos.Pic4 = CommonMethods.GetBitmapImage(picturesMpi[3].PicturePath);
                    if (picturesMpi.Count > 4)
                        MpiPhotos.Pic5 = CommonMethods.GetBitmapImage(picturesMpi[4].PicturePath);
                    if (picturesMpi.Count > 5)
                        MpiPhotos.Pic6 = CommonMethods.GetBitmapImage(picturesMpi[5].PicturePath);
                    if (picturesMpi.Count > 6)
                        MpiPhotos.Pic7 = CommonMethods.GetBitmapImage(picturesMpi[6].PicturePath);
                    if (picturesMpi.Count > 7)
                        MpiPhotos.Pic8 = CommonMethods.GetBitmapImage(picturesMpi[7].PicturePath);
                    break;

                case (int)ItemCategories.DyePen:
                    DyePenPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic5 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic6 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic7 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic8 = CommonMethods.GetBitmapImage("");

                    CurrentDyePenItem.GetPictures();
                    var picturesDyePen = CurrentDyePenItem.InspectionItemPictures;
                    if (picturesDyePen.Count > 0)
                        DyePenPhotos.Pic1 = CommonMethods.GetBitmapImage(picturesDyePen[0].PicturePath);
                    if (picturesDyePen.Count > 1)
                        DyePenPhotos.Pic2 = CommonMethods.GetBitmapImage(picturesDyePen[1].PicturePath);
                    if (picturesDyePen.Count > 2)
                        DyePenPhotos.Pic3 = CommonMethods.GetBitmapImage(picturesDyePen[2].PicturePath);
                    if (picturesDyePen.Count > 3)
                        DyePenPhotos.Pic4 = CommonMethods.GetBitmapImage(picturesDyePen[3].PicturePath);
                    if (picturesDyePen.Count > 4)
                        DyePenPhotos.Pic5 = CommonMethods.GetBitmapImage(picturesDyePen[4].PicturePath);
                    if (picturesDyePen.Count > 5)
                        DyePenPhotos.Pic6 = CommonMethods.GetBitmapImage(picturesDyePen[5].PicturePath);
                    if (picturesDyePen.Count > 6)
                        DyePenPhotos.Pic7 = CommonMethods.GetBitmapImage(picturesDyePen[6].PicturePath);
                    if (picturesDyePen.Count > 7)
                        DyePenPhotos.Pic8 = CommonMethods.GetBitmapImage(picturesDyePen[7].PicturePath);
                    break;

                // Visual uses its own item and photo set but follows the same four-slot pattern as
                // TestVisual.
                case (int)ItemCategories.Visual:
                    VisualPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    VisualPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    VisualPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    VisualPhotos.Pic4 = CommonMethods.GetBitmapImage("");

                    CurrentVisualItem.GetPictures();
                    var picturesVisual = CurrentVisualItem.InspectionItemPictures;
                    if (picturesVisual.Count > 0)
                        VisualPhotos.Pic1 = CommonMethods.GetBitmapImage(picturesVisual[0].PicturePath);
                    if (picturesVisual.Count > 1)
                        VisualPhotos.Pic2 = CommonMethods.GetBitmapImage(picturesVisual[1].PicturePath);
                    if (picturesVisual.Count > 2)
                        VisualPhotos.Pic3 = CommonMethods.GetBitmapImage(picturesVisual[2].PicturePath);
                    if (picturesVisual.Count > 3)
                        VisualPhotos.Pic4 = CommonMethods.GetBitmapImage(picturesVisual[3].PicturePath);

                    break;
                case (int)ItemCategories.Eddy:
                    EddyCurrentPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic5 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic6 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic7 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic8 = CommonMethods.GetBitmapImage("");

                    CurrentEddyItem.GetPictures();
                    var picturesEddy = CurrentEddyItem.InspectionItemPictures;
                    if (picturesEddy.Count > 0)
                        EddyCurrentPhotos.Pic1 = CommonMethods.GetBitmapImage(picturesEddy[0].PicturePath);
                    if (picturesEddy.Count > 1)
                        EddyCurrentPhotos.Pic2 = CommonMethods.GetBitmapImage(picturesEddy[1].PicturePath);
                    if (picturesEddy.Count > 2)
                        EddyCurrentPhotos.Pic3 = CommonMethods.GetBitmapImage(picturesEddy[2].PicturePath);
                    if (picturesEddy.Count > 3)
                        EddyCurrentPhotos.Pic4 = CommonMethods.GetBitmapImage(picturesEddy[3].PicturePath);
                    if (picturesEddy.Count > 4)
                        EddyCurrentPhotos.Pic5 = CommonMethods.GetBitmapImage(picturesEddy[4].PicturePath);
                    if (picturesEddy.Count > 5)
                        EddyCurrentPhotos.Pic6 = CommonMethods.GetBitmapImage(picturesEddy[5].PicturePath);
                    if (picturesEddy.Count > 6)
                        EddyCurrentPhotos.Pic7 = CommonMethods.GetBitmapImage(picturesEddy[6].PicturePath);
                    if (picturesEddy.Count > 7)
                        EddyCurrentPhotos.Pic8 = CommonMethods.GetBitmapImage(picturesEddy[7].PicturePath);

                    break;
                case (int)ItemCategories.UltraSonic:
                    UltraSonicPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic5 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic6 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic7 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic8 = CommonMethods.GetBitmapImage("");

                    CurrentUltraSonicItem.GetPictures();
                    var picturesUltraSonic = CurrentUltraSonicItem.InspectionItemPictures;
                    if (picturesUltraSonic.Count > 0)
                        UltraSonicPhotos.Pic1 = CommonMethods.GetBitmapImage(picturesUltraSonic[0].PicturePath);
                    if (picturesUltraSonic.Count > 1)
                        UltraSonicPhotos.Pic2 = CommonMethods.GetBitmapImage(picturesUltraSonic[1].PicturePath);
                    if (picturesUltraSonic.Count > 2)
                        UltraSonicPhotos.Pic3 = CommonMethods.GetBitmapImage(picturesUltraSonic[2].PicturePath);
                    if (picturesUltraSonic.Count > 3)
                        UltraSonicPhotos.Pic4 = CommonMethods.GetBitmapImage(picturesUltraSonic[3].PicturePath);
                    if (picturesUltraSonic.Count > 4)
                        UltraSonicPhotos.Pic5 = CommonMethods.GetBitmapImage(picturesUltraSonic[4].PicturePath);
                    if (picturesUltraSonic.Count > 5)
                        UltraSonicPhotos.Pic6 = CommonMethods.GetBitmapImage(picturesUltraSonic[5].PicturePath);
                    if (picturesUltraSonic.Count > 6)
                        UltraSonicPhotos.Pic7 = CommonMethods.GetBitmapImage(picturesUltraSonic[6].PicturePath);
                    if (picturesUltraSonic.Count > 7)
                        UltraSonicPhotos.Pic8 = CommonMethods.GetBitmapImage(picturesUltraSonic[7].PicturePath);
                   

                    break;
                // Quarantine and Rejected each refresh from their own current item into their own
                // four-slot photo set.
                case (int)ItemCategories.Quarantine:
                    QuarantinePhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    QuarantinePhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    QuarantinePhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    QuarantinePhotos.Pic4 = CommonMethods.GetBitmapImage("");

                    CurrentQuarantineItem.GetPictures();
                    var picturesQuarantine = CurrentQuarantineItem.InspectionItemPictures;
                    if (picturesQuarantine.Count > 0)
                        QuarantinePhotos.Pic1 = CommonMethods.GetBitmapImage(picturesQuarantine[0].PicturePath);
                    if (picturesQuarantine.Count > 1)
                        QuarantinePhotos.Pic2 = CommonMethods.GetBitmapImage(picturesQuarantine[1].PicturePath);
                    if (picturesQuarantine.Count > 2)
                        QuarantinePhotos.Pic3 = CommonMethods.GetBitmapImage(picturesQuarantine[2].PicturePath);
                    if (picturesQuarantine.Count > 3)
                        QuarantinePhotos.Pic4 = CommonMethods.GetBitmapImage(picturesQuarantine[3].PicturePath);
                    break;

                case (int)ItemCategories.Rejected:
                    RejectedPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    RejectedPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    RejectedPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    RejectedPhotos.Pic4 = CommonMethods.GetBitmapImage("");

                    CurrentRejectedItem.GetPictures();
                    var picturesRejected = CurrentRejectedItem.InspectionItemPictures;
                    if (picturesRejected.Count > 0)
                        RejectedPhotos.Pic1 = CommonMethods.GetBitmapImage(picturesRejected[0].PicturePath);
                    if (picturesRejected.Count > 1)
                        RejectedPhotos.Pic2 = CommonMethods.GetBitmapImage(picturesRejected[1].PicturePath);
                    if (picturesRejected.Count > 2)
                        RejectedPhotos.Pic3 = CommonMethods.GetBitmapImage(picturesRejected[2].PicturePath);
                    if (picturesRejected.Count > 3)
                        RejectedPhotos.Pic4 = CommonMethods.GetBitmapImage(picturesRejected[3].PicturePath);
                    break;
                // FollowAction uses the general CurrentItem and Photos, not a category-specific
                // item.
                case (int)ItemCategories.FollowAction:
                    Photos.Pic1 = CommonMethods.GetBitmapImage("");
                    Photos.Pic2 = CommonMethods.GetBitmapImage("");
                    Photos.Pic3 = CommonMethods.GetBitmapImage("");
                    Photos.Pic4 = CommonMethods.GetBitmapImage("");

                    CurrentItem.GetPictures();
                    var pictures = CurrentItem.InspectionItemPictures;
                    if (pictures.Count > 0)
                        Photos.Pic1 = CommonMethods.GetBitmapImage(pictures[0].PicturePath);
                    if (pictures.Count > 1)
                        Photos.Pic2 = CommonMethods.GetBitmapImage(pictures[1].PicturePath);
                    if (pictures.Count > 2)
                        Photos.Pic3 = CommonMethods.GetBitmapImage(pictures[2].PicturePath);
                    if (pictures.Count > 3)
                        Photos.Pic4 = CommonMethods.GetBitmapImage(pictures[3].PicturePath);
                    break;
                // AlertBoard and any unlisted category leave all photo slots as they are.
                case (int)ItemCategories.AlertBoard:
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Looks up a picture by its local Id and, by default, deletes it. In every case where the
        /// record exists, it notifies listeners and refreshes the slots. The returned status stays
        /// at its initial value.
        /// </summary>
        public int DeleteLocalOnly(int pictureId, bool deleteFile = true)
        {
            int deleteStatus = 0;
            try
            {
                // A missing record skips the delete, the event and the reload alike.
                var item = new InspectionItemPictures().Get(new InspectionItemPicturesModel { Id = pictureId }).FirstOrDefault();

                if (item != null)
                {
                    // With deleteFile false, nothing is deleted, but the event and reload below
                    // still run.
                    if (deleteFile)
                    {
                        new InspectionItemPictures().Delete(pictureId);
                    }
                    // The picture record is passed as the sender with null event args, so handlers
                    // must not rely on e.
                    OnItemSynced?.Invoke(item, null);
                    LoadCurrentCategoryPhotos();

                }
            }
            catch (Exception ex)
            {
                // Failures are written to the error log only; the caller gets the same return
                // value as on success.
                CommonMethods.LogError("Error deleting picture locally: " + ex.Message, "Inspection_Item_Pictures.DeleteLocalOnly()", false);
            }
            return deleteStatus;
        }
    }
}
