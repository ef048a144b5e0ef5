/*
 * Reloads the photo slots of the current inspection category, deletes or removes pictures, opens
 * the unit-add dialogs, and keeps the crane lifting media rows and the HIMP file slots for the
 * item on screen. Photos go from the current category's item, through GetPictures and
 * InspectionItemPictures, into fixed PicN slots through CommonMethods.GetBitmapImage. Crane media
 * rows are built from a media list chosen by item type plus the rows already saved, and on save
 * are mapped back onto stored rows or new ones. A file slot is saved, given a SyncId from its row
 * Id, synced, and the item's JobFiles list is then read again.
 */
using De.TorstenMandelkow.MetroChart;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using Newtonsoft.Json;
using NLog;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using LiftingGear_Windows.Models;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Reloads the photo slots for the category in CurrentCategory from that category's item.
        /// Each case resets every slot first and then fills slot N from picture N-1. Without the
        /// reset, a slot past the end of a shorter list would keep the image from an earlier load.
        /// PostUse, RShackle and any unlisted value have no slots, so their slots are left
        /// unchanged. The list runs it when it opens an item on its tab.
        /// </summary>
        public void LoadCurrentCategoryPhotos()
        {         
            // CurrentCategory is an int, so each case casts its DefaultCategories value to int to
            // compare; a value that matches no case falls to default and nothing is touched.
            switch (this.CurrentCategory)
            {
                // TestVisual has four slots, so at most the first four pictures of
                // CurrentTestVisualItem are shown.
                case (int)DefaultCategories.TestVisual:
                    // The four resets must come before the fill steps below, so that a slot past
                    // the end of the picture list is left with its reset value.
                    TestVisualPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    TestVisualPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    TestVisualPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    TestVisualPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    // GetPictures runs before InspectionItemPictures is read on the next line, so
                    // the slots are filled from the list it has just loaded and not from an older
                    // one.
                    this.CurrentTestVisualItem.GetPictures();
                    var testVisualPictures = this.CurrentTestVisualItem.InspectionItemPictures;
                    // Each Count check guards its index; with two pictures, Pic1 and Pic2 are set
                    // from indices 0 and 1, and Pic3 and Pic4 keep their reset value.
                    if (testVisualPictures.Count > 0)
                        TestVisualPhotos.Pic1 = CommonMethods.GetBitmapImage(testVisualPictures[0].PicturePath);
                    if (testVisualPictures.Count > 1)
                        TestVisualPhotos.Pic2 = CommonMethods.GetBitmapImage(testVisualPictures[1].PicturePath);
                    if (testVisualPictures.Count > 2)
                        TestVisualPhotos.Pic3 = CommonMethods.GetBitmapImage(testVisualPictures[2].PicturePath);
                    if (testVisualPictures.Count > 3)
                        TestVisualPhotos.Pic4 = CommonMethods.GetBitmapImage(testVisualPictures[3].PicturePath);
                    break;
                // MPI has eight slots; with ten pictures, indices 0 to 7 fill Pic1 to Pic8 and
                // indices 8 and 9 are not shown.
                case (int)DefaultCategories.MPI:
                    MpiPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic5 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic6 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic7 = CommonMethods.GetBitmapImage("");
                    MpiPhotos.Pic8 = CommonMethods.GetBitmapImage("");

                    // The list is loaded here, after all eight resets, and read on the next line.
                    this.CurrentMpiItem.GetPictures();
                    var mpiPictures = this.CurrentMpiItem.InspectionItemPictures;
                    if (mpiPictures.Count > 0)
                        MpiPhotos.Pic1 = CommonMethods.GetBitmapImage(mpiPictures[0].PicturePath);
                    if (mpiPictures.Count > 1)
                        MpiPhotos.Pic2 = CommonMethods.GetBitmapImage(mpiPictures[1].PicturePath);
                    if (mpiPictures.Count > 2)
                        MpiPhotos.Pic3 = CommonMethods.GetBitmapImage(mpiPictures[2].PicturePath);
                    if (mpiPictures.Count > 3)
                        MpiPhotos.Pic4 = CommonMethods.GetBitmapImage(mpiPictures[3].PicturePath);
                    if (mpiPictures.Count > 4)
                        MpiPhotos.Pic5 = CommonMethods.GetBitmapImage(mpiPictures[4].PicturePath);
                    if (mpiPictures.Count > 5)
                        MpiPhotos.Pic6 = CommonMethods.GetBitmapImage(mpiPictures[5].PicturePath);
                    if (mpiPictures.Count > 6)
                        MpiPhotos.Pic7 = CommonMethods.GetBitmapImage(mpiPictures[6].PicturePath);
                    if (mpiPictures.Count > 7)
                        MpiPhotos.Pic8 = CommonMethods.GetBitmapImage(mpiPictures[7].PicturePath);
                    break;
                // DyePen follows the same eight-slot pattern, reading from CurrentDyePenItem.
                case (int)DefaultCategories.DyePen:
                    DyePenPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic5 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic6 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic7 = CommonMethods.GetBitmapImage("");
                    DyePenPhotos.Pic8 = CommonMethods.GetBitmapImage("");

                    // Loads the dye pen item's pictures before the fill steps read them.
                    this.CurrentDyePenItem.GetPictures();
                    var dyePenPictures = this.CurrentDyePenItem.InspectionItemPictures;
                    if (dyePenPictures.Count > 0)
                        DyePenPhotos.Pic1 = CommonMethods.GetBitmapImage(dyePenPictures[0].PicturePath);
                    if (dyePenPictures.Count > 1)
                        DyePenPhotos.Pic2 = CommonMethods.GetBitmapImage(dyePenPictures[1].PicturePath);
                    if (dyePenPictures.Count > 2)
                        DyePenPhotos.Pic3 = CommonMethods.GetBitmapImage(dyePenPictures[2].PicturePath);
                    if (dyePenPictures.Count > 3)
                        DyePenPhotos.Pic4 = CommonMethods.GetBitmapImage(dyePenPictures[3].PicturePath);
                    if (dyePenPictures.Count > 4)
                        DyePenPhotos.Pic5 = CommonMethods.GetBitmapImage(dyePenPictures[4].PicturePath);
                    if (dyePenPictures.Count > 5)
                        DyePenPhotos.Pic6 = CommonMethods.GetBitmapImage(dyePenPictures[5].PicturePath);
                    if (dyePenPictures.Count > 6)
                        DyePenPhotos.Pic7 = CommonMethods.GetBitmapImage(dyePenPictures[6].PicturePath);
                    if (dyePenPictures.Count > 7)
                        DyePenPhotos.Pic8 = CommonMethods.GetBitmapImage(dyePenPictures[7].PicturePath);
                    break;
                // Visual has four slots and reads from CurrentVisualItem; a fifth picture or more
                // is not shown.
                case (int)DefaultCategories.Visual:
                    VisualPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    VisualPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    VisualPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    VisualPhotos.Pic4 = CommonMethods.GetBitmapImage("");

                    // Loads the visual item's pictures after the resets so that the fills below
                    // see the new list.
                    this.CurrentVisualItem.GetPictures();
                    var visualPictures = this.CurrentVisualItem.InspectionItemPictures;
                    if (visualPictures.Count > 0)
                        VisualPhotos.Pic1 = CommonMethods.GetBitmapImage(visualPictures[0].PicturePath);
                    if (visualPictures.Count > 1)
                        VisualPhotos.Pic2 = CommonMethods.GetBitmapImage(visualPictures[1].PicturePath);
                    if (visualPictures.Count > 2)
                        VisualPhotos.Pic3 = CommonMethods.GetBitmapImage(visualPictures[2].PicturePath);
                    if (visualPictures.Count > 3)
                        VisualPhotos.Pic4 = CommonMethods.GetBitmapImage(visualPictures[3].PicturePath);
                    break;
                // EddyCurrent uses eight slots filled from CurrentEddyItem.
                case (int)DefaultCategories.EddyCurrent:
                    EddyCurrentPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic5 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic6 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic7 = CommonMethods.GetBitmapImage("");
                    EddyCurrentPhotos.Pic8 = CommonMethods.GetBitmapImage("");

                    // The eddy current item's pictures are loaded here and read on the next line.
                    this.CurrentEddyItem.GetPictures();
                    var eddyPictures = this.CurrentEddyItem.InspectionItemPictures;
                    if (eddyPictures.Count > 0)
                        EddyCurrentPhotos.Pic1 = CommonMethods.GetBitmapImage(eddyPictures[0].PicturePath);
                    if (eddyPictures.Count > 1)
                        EddyCurrentPhotos.Pic2 = CommonMethods.GetBitmapImage(eddyPictures[1].PicturePath);
                    if (eddyPictures.Count > 2)
                        EddyCurrentPhotos.Pic3 = CommonMethods.GetBitmapImage(eddyPictures[2].PicturePath);
                    if (eddyPictures.Count > 3)
                        EddyCurrentPhotos.Pic4 = CommonMethods.GetBitmapImage(eddyPictures[3].PicturePath);
                    if (eddyPictures.Count > 4)
                        EddyCurrentPhotos.Pic5 = CommonMethods.GetBitmapImage(eddyPictures[4].PicturePath);
                    if (eddyPictures.Count > 5)
                        EddyCurrentPhotos.Pic6 = CommonMethods.GetBitmapImage(eddyPictures[5].PicturePath);
                    if (eddyPictures.Count > 6)
                        EddyCurrentPhotos.Pic7 = CommonMethods.GetBitmapImage(eddyPictures[6].PicturePath);
                    if (eddyPictures.Count > 7)
                        EddyCurrentPhotos.Pic8 = CommonMethods.GetBitmapImage(eddyPictures[7].PicturePath);
                    break;
                // UltraSonic uses eight slots filled from CurrentUltraSonicItem.
                case (int)DefaultCategories.UltraSonic:
                    UltraSonicPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic5 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic6 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic7 = CommonMethods.GetBitmapImage("");
                    UltraSonicPhotos.Pic8 = CommonMethods.GetBitmapImage("");

                    // Loads the ultrasonic item's pictures before the slot fills read them.
                    this.CurrentUltraSonicItem.GetPictures();
                    var ultraSonicPictures = this.CurrentUltraSonicItem.InspectionItemPictures;
                    if (ultraSonicPictures.Count > 0)
                        UltraSonicPhotos.Pic1 = CommonMethods.GetBitmapImage(ultraSonicPictures[0].PicturePath);
                    if (ultraSonicPictures.Count > 1)
                        UltraSonicPhotos.Pic2 = CommonMethods.GetBitmapImage(ultraSonicPictures[1].PicturePath);
                    if (ultraSonicPictures.Count > 2)
                        UltraSonicPhotos.Pic3 = CommonMethods.GetBitmapImage(ultraSonicPictures[2].PicturePath);
                    if (ultraSonicPictures.Count > 3)
                        UltraSonicPhotos.Pic4 = CommonMethods.GetBitmapImage(ultraSonicPictures[3].PicturePath);
                    if (ultraSonicPictures.Count > 4)
                        UltraSonicPhotos.Pic5 = CommonMethods.GetBitmapImage(ultraSonicPictures[4].PicturePath);
                    if (ultraSonicPictures.Count > 5)
                        UltraSonicPhotos.Pic6 = CommonMethods.GetBitmapImage(ultraSonicPictures[5].PicturePath);
                    if (ultraSonicPictures.Count > 6)
                        UltraSonicPhotos.Pic7 = CommonMethods.GetBitmapImage(ultraSonicPictures[6].PicturePath);
                    if (ultraSonicPictures.Count > 7)
                        UltraSonicPhotos.Pic8 = CommonMethods.GetBitmapImage(ultraSonicPictures[7].PicturePath);
                    break;
                // UltraSonicReport fills the UltraReportPhotos slots from CurrentUltraReport,
                // eight at most.
                case (int)DefaultCategories.UltraSonicReport:
                    UltraReportPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    UltraReportPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    UltraReportPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    UltraReportPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    UltraReportPhotos.Pic5 = CommonMethods.GetBitmapImage("");
                    UltraReportPhotos.Pic6 = CommonMethods.GetBitmapImage("");
                    UltraReportPhotos.Pic7 = CommonMethods.GetBitmapImage("");
                    UltraReportPhotos.Pic8 = CommonMethods.GetBitmapImage("");

                    // Loads the report's pictures after the eight resets above.
                    this.CurrentUltraReport.GetPictures();
                    var ultraReportPictures = this.CurrentUltraReport.InspectionItemPictures;
                    if (ultraReportPictures.Count > 0)
                        UltraReportPhotos.Pic1 = CommonMethods.GetBitmapImage(ultraReportPictures[0].PicturePath);
                    if (ultraReportPictures.Count > 1)
                        UltraReportPhotos.Pic2 = CommonMethods.GetBitmapImage(ultraReportPictures[1].PicturePath);
                    if (ultraReportPictures.Count > 2)
                        UltraReportPhotos.Pic3 = CommonMethods.GetBitmapImage(ultraReportPictures[2].PicturePath);
                    if (ultraReportPictures.Count > 3)
                        UltraReportPhotos.Pic4 = CommonMethods.GetBitmapImage(ultraReportPictures[3].PicturePath);
                    if (ultraReportPictures.Count > 4)
                        UltraReportPhotos.Pic5 = CommonMethods.GetBitmapImage(ultraReportPictures[4].PicturePath);
                    if (ultraReportPictures.Count > 5)
                        UltraReportPhotos.Pic6 = CommonMethods.GetBitmapImage(ultraReportPictures[5].PicturePath);
                    if (ultraReportPictures.Count > 6)
                        UltraReportPhotos.Pic7 = CommonMethods.GetBitmapImage(ultraReportPictures[6].PicturePath);
                    if (ultraReportPictures.Count > 7)
                        UltraReportPhotos.Pic8 = CommonMethods.GetBitmapImage(ultraReportPictures[7].PicturePath);
                    break;
                // UltraSonicThick fills UltraThickPhotos from CurrentUltrThickItem, eight slots at
                // most.
                case (int)DefaultCategories.UltraSonicThick:
                    UltraThickPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    UltraThickPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    UltraThickPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    UltraThickPhotos.Pic4 = CommonMethods.GetBitmapImage("");
                    UltraThickPhotos.Pic5 = CommonMethods.GetBitmapImage("");
                    UltraThickPhotos.Pic6 = CommonMethods.GetBitmapImage("");
                    UltraThickPhotos.Pic7 = CommonMethods.GetBitmapImage("");
                    UltraThickPhotos.Pic8 = CommonMethods.GetBitmapImage("");

                    // Loads the thickness item's pictures before the slot fills read them.
                    this.CurrentUltrThickItem.GetPictures();
                    var ultraThickPictures = this.CurrentUltrThickItem.InspectionItemPictures;
                    if (ultraThickPictures.Count > 0)
                        UltraThickPhotos.Pic1 = CommonMethods.GetBitmapImage(ultraThickPictures[0].PicturePath);
                    if (ultraThickPictures.Count > 1)
                        UltraThickPhotos.Pic2 = CommonMethods.GetBitmapImage(ultraThickPictures[1].PicturePath);
                    if (ultraThickPictures.Count > 2)
                        UltraThickPhotos.Pic3 = CommonMethods.GetBitmapImage(ultraThickPictures[2].PicturePath);
                    if (ultraThickPictures.Count > 3)
                        UltraThickPhotos.Pic4 = CommonMethods.GetBitmapImage(ultraThickPictures[3].PicturePath);
                    if (ultraThickPictures.Count > 4)
                        UltraThickPhotos.Pic5 = CommonMethods.GetBitmapImage(ultraThickPictures[4].PicturePath);
                    if (ultraThickPictures.Count > 5)
                        UltraThickPhotos.Pic6 = CommonMethods.GetBitmapImage(ultraThickPictures[5].PicturePath);
                    if (ultraThickPictures.Count > 6)
                        UltraThickPhotos.Pic7 = CommonMethods.GetBitmapImage(ultraThickPictures[6].PicturePath);
                    if (ultraThickPictures.Count > 7)
                        UltraThickPhotos.Pic8 = CommonMethods.GetBitmapImage(ultraThickPictures[7].PicturePath);
                    break;
                // Quarantined has four slots filled from CurrentQuarantineItem.
                case (int)DefaultCategories.Quarantined:
                    QuarantinePhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    QuarantinePhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    QuarantinePhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    QuarantinePhotos.Pic4 = CommonMethods.GetBitmapImage("");

                    // Loads the quarantine item's pictures after its four resets.
                    this.CurrentQuarantineItem.GetPictures();
                    var quarantinePictures = this.CurrentQuarantineItem.InspectionItemPictures;
                    if (quarantinePictures.Count > 0)
                        QuarantinePhotos.Pic1 = CommonMethods.GetBitmapImage(quarantinePictures[0].PicturePath);
                    if (quarantinePictures.Count > 1)
                        QuarantinePhotos.Pic2 = CommonMethods.GetBitmapImage(quarantinePictures[1].PicturePath);
                    if (quarantinePictures.Count > 2)
                        QuarantinePhotos.Pic3 = CommonMethods.GetBitmapImage(quarantinePictures[2].PicturePath);
                    if (quarantinePictures.Count > 3)
                        QuarantinePhotos.Pic4 = CommonMethods.GetBitmapImage(quarantinePictures[3].PicturePath);
                    break;
                // Rejected has four slots filled from CurrentRejectedItem.
                case (int)DefaultCategories.Rejected:
                    RejectedPhotos.Pic1 = CommonMethods.GetBitmapImage("");
                    RejectedPhotos.Pic2 = CommonMethods.GetBitmapImage("");
                    RejectedPhotos.Pic3 = CommonMethods.GetBitmapImage("");
                    RejectedPhotos.Pic4 = CommonMethods.GetBitmapImage("");

                    // Loads the rejected item's pictures after its four resets.
                    this.CurrentRejectedItem.GetPictures();
                    var rejectedPictures = this.CurrentRejectedItem.InspectionItemPictures;
                    if (rejectedPictures.Count > 0)
                        RejectedPhotos.Pic1 = CommonMethods.GetBitmapImage(rejectedPictures[0].PicturePath);
                    if (rejectedPictures.Count > 1)
                        RejectedPhotos.Pic2 = CommonMethods.GetBitmapImage(rejectedPictures[1].PicturePath);
                    if (rejectedPictures.Count > 2)
                        RejectedPhotos.Pic3 = CommonMethods.GetBitmapImage(rejectedPictures[2].PicturePath);
                    if (rejectedPictures.Count > 3)
                        RejectedPhotos.Pic4 = CommonMethods.GetBitmapImage(rejectedPictures[3].PicturePath);
                    break;
                // PreUse is the one case that uses the plain Photos slots and CurrentItem, the
                // same item whose list ExecuteRemoveCranePicCommand edits.
                case (int)DefaultCategories.PreUse:
                    Photos.Pic1 = CommonMethods.GetBitmapImage("");
                    Photos.Pic2 = CommonMethods.GetBitmapImage("");
                    Photos.Pic3 = CommonMethods.GetBitmapImage("");
                    Photos.Pic4 = CommonMethods.GetBitmapImage("");
                    // GetPictures refreshes CurrentItem's list, so an entry removed from it in
                    // memory alone is replaced by whatever GetPictures loads.
                    this.CurrentItem.GetPictures();
                    var items = this.CurrentItem.InspectionItemPictures;
                    if (items.Count > 0)
                        Photos.Pic1 = CommonMethods.GetBitmapImage(items[0].PicturePath);
                    if (items.Count > 1)
                        Photos.Pic2 = CommonMethods.GetBitmapImage(items[1].PicturePath);
                    if (items.Count > 2)
                        Photos.Pic3 = CommonMethods.GetBitmapImage(items[2].PicturePath);
                    if (items.Count > 3)
                        Photos.Pic4 = CommonMethods.GetBitmapImage(items[3].PicturePath);
                    break;
                // PostUse and RShackle have explicit cases, but they do nothing, as the default
                // case does.
                case (int)DefaultCategories.PostUse:
                    break;
                case (int)DefaultCategories.RShackle:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Looks up a picture by its Id and, only when it is found, deletes its row when deleteFile
        /// is true, raises OnItemSynced and reloads the current category's slots. Any exception is
        /// caught and logged, so a caller gets no exception from this method.
        /// </summary>
        public int DeleteLocalOnly(int pictureId, bool deleteFile = true)
        {
            // result is set here and not changed on any path below.
            int result = 0;
            try
            {
                // The filter model carries only the Id; FirstOrDefault gives null when no row
                // matches, and then nothing is deleted, raised or reloaded.
                InspectionItemPicturesModel item = new InspectionItemPictures().Get(new InspectionItemPicturesModel { Id = pictureId }).FirstOrDefault();
                if (item != null)
                {
                    // With deleteFile false, no delete call is made, but the event and the reload
                    // below still run.
                    if (deleteFile)
                    {
                        new InspectionItemPictures().Delete(pictureId);
                    }

                    // The event gets the picture model and null; the null-conditional call allows
                    // the case where no handler is attached.
                    this.OnItemSynced?.Invoke(item, null);

                    // The reload goes by CurrentCategory, so it refreshes the slots of whichever
                    // category is current, not necessarily the one the picture belonged to.
                    LoadCurrentCategoryPhotos();
                }
            }
            catch (Exception ex)
            {
                // Only the exception message and a fixed location label are logged; the exception
                // does not reach the caller.
                CommonMethods.LogError("Error deleting picture locally: " + ex.Message, "Inspection_Item_Pictures.DeleteLocalOnly()");
            }
            return result;
        }

        /// <summary>
        /// Removes a picture from CurrentItem's list by its path; obj's ToString is the path
        /// compared against each PicturePath.
        /// </summary>
        public void ExecuteRemoveCranePicCommand(object obj)
        {
            var picturePath = obj.ToString();
            // Only the first picture with an equal path is taken; if several share that path, the
            // rest stay in the list.
            InspectionItemPicturesModel pictureItem = CurrentItem.InspectionItemPictures.FirstOrDefault(p => p.PicturePath == picturePath);

            if (pictureItem != null)
            {
                // A positive PictureId goes through DeleteSync; PictureId zero or less skips it
                // and goes to the else branch.
                if (pictureItem.PictureId > 0)
                {
                    // DeleteSync gets a one-element list; its return count decides whether the
                    // picture leaves the list.
                    int result = new InspectionItemPictures().DeleteSync(new List<InspectionItemPicturesModel>() { pictureItem });

                    // When DeleteSync returns zero or less, the picture stays in the list and no
                    // event is raised, so it is still shown.
                    if (result > 0)
                    {
                        // Removal comes before the event, so handlers see the list without the
                        // picture.
                        CurrentItem.InspectionItemPictures.Remove(pictureItem);
                        this.OnItemSynced?.Invoke(pictureItem, null);
                    }
                }
                else
                {
                    // A picture with no positive PictureId is removed from the in-memory list
                    // only, with no DeleteSync call and no event.
                    CurrentItem.InspectionItemPictures.Remove(pictureItem);
                }
            }
        }

        /// <summary>
        /// Opens the UFI unit-add dialog modally with a new InspectionUnitViewModel as its data
        /// context; the dialog instance is kept in unitDialogUFI.
        /// </summary>
        private void ExecuteInsepctionUnitUFIAddCommand(object obj)
        {
            unitDialogUFI = new LiftingGear_Windows.Views.Popups.frmUFIUnitAddDialog();
            InspectionUnitViewModel viewModel = new InspectionUnitViewModel();
            // The first of SelectedCategories is preselected; if that collection is empty,
            // FirstOrDefault gives null.
            viewModel.SelectedCategory = SelectedCategories.FirstOrDefault();
            // Removing the handler before adding it keeps one subscription of
            // UnitViewModel_OnCompleted on this view model.
            viewModel.OnCompleted -= UnitViewModel_OnCompleted;
            viewModel.OnCompleted += UnitViewModel_OnCompleted;

            unitDialogUFI.DataContext = viewModel;
            // ShowDialog blocks until the dialog is closed, so any completion handling runs while
            // this call is still open.
            unitDialogUFI.ShowDialog();
        }

        /// <summary>
        /// Same steps as the UFI dialog, with the eddy current unit-add form, kept in
        /// unitDialogEddyCurrent.
        /// </summary>
        private void ExecuteInsepctionUnitEddyCurrentAddCommand(object obj)
        {
            unitDialogEddyCurrent = new LiftingGear_Windows.Views.frmEddyCurrentInspectionUnitAddDialog();
            InspectionUnitViewModel viewModel = new InspectionUnitViewModel();
            // Preselects the first selected category, or null when there is none.
            viewModel.SelectedCategory = SelectedCategories.FirstOrDefault();
            // One OnCompleted subscription is kept, as in the UFI dialog.
            viewModel.OnCompleted -= UnitViewModel_OnCompleted;
            viewModel.OnCompleted += UnitViewModel_OnCompleted;

            unitDialogEddyCurrent.DataContext = viewModel;
            // Modal; the call returns only once the dialog has closed.
            unitDialogEddyCurrent.ShowDialog();
        }

        #region Crane media, HIMP files

        /// <summary>
        /// The photo lists of the HIMP, PRV and pressure gauge forms remove a picture by its path,
        /// as the crane photos do.
        /// </summary>
        public ICommand RemoveAnomalyPicCommand => RemoveCranePicCommand;

        /// <summary>
        /// Backing field for CraneMedias; set only through the property so SetProperty handles the
        /// change.
        /// </summary>
        private ObservableCollection<DisplayItem> _craneMedias;
        /// <summary>The crane form's lifting media rows: each media type heading with its media.</summary>
        public ObservableCollection<DisplayItem> CraneMedias { get => _craneMedias; set => SetProperty(ref _craneMedias, value); }

        /// <summary>
        /// The media list of an item-type variant: item type 2 and 3 have their wire rope and hook
        /// block lists, every other type the lifting media list.
        /// </summary>
        private List<MediaTypeModel> MediasOfItemType(int itemType)
        {
            // Any item type other than 2 or 3, including 0 or a negative value, gets
            // itemType1Medias; for example, item type 5 gets the lifting media list.
            switch (itemType)
            {
                case 2: return itemType2Medias;
                case 3: return itemType3Medias;
                default: return itemType1Medias;
            }
        }

        /// <summary>
        /// Builds the crane form's media rows for the current item, with the values already saved
        /// for it.
        /// </summary>
        public void LoadCraneMedias()
        {
            // With no current item, the method returns and CraneMedias keeps its previous rows.
            if (CurrentItem == null) return;
            // Saved rows are looked up by both ItemId and the item's Id; rows with IsDeleted equal
            // to 1 are left out, so soft-deleted media do not come back into the form.
            var saved = new CraneLifingMediaDAL().GetByItemId(CurrentItem.ItemId, CurrentItem.Id).Where(x => x.IsDeleted != 1).ToList();
            // The item type's media list, the item keys and the saved rows go to
            // DisplayItemHelper.BuildDisplayList, and its result replaces the whole CraneMedias
            // collection.
            CraneMedias = DisplayItemHelper.BuildDisplayList(MediasOfItemType(CurrentItem.ItemType), CurrentItem.ItemId, CurrentItem.Id, saved);
        }

        /// <summary>
        /// Saves the crane form's media rows under the saved item as the grid's save command does;
        /// a media already stored for the item is updated.
        /// </summary>
        public void SaveCraneMedias(InspectionItemModel item)
        {
            // With no item or no media rows loaded, nothing is saved.
            if (item == null || CraneMedias == null) return;
            // Unlike LoadCraneMedias, this lookup does not filter on IsDeleted, so a row marked
            // deleted can also be found and reused below.
            var saved = new CraneLifingMediaDAL().GetByItemId(item.ItemId, item.Id);
            // Heading rows (IsMediaType) are skipped; only media rows become records to save.
            var rows = CraneMedias.Where(x => !x.IsMediaType).Select(x =>
            {
                // An existing record is matched on the MediaType and Media pair; when found, that
                // stored object is reused with its other fields kept, otherwise a new model is
                // made. Two form rows with the same pair both match the same stored record.
                var row = saved.FirstOrDefault(m => m.MediaType == x.MediaType && m.Media == x.Media) ?? new CraneLiftingMediaModel();
                // Both keys come from the item argument, not CurrentItem, so the rows are saved
                // under the item passed in.
                row.ItemMasterId = item.Id;
                row.ItemId = item.ItemId;
                row.MediaType = x.MediaType;
                row.Media = x.Media;
                row.Description = x.Description;
                row.IDNumber = x.IDNumber;
                row.MBL_SWL = x.MBL_SWL;
                row.Manufacturer_DOM = x.Manufacturer_DOM;
                row.ECDeclarationOfConformity = x.ECDeclarationOfConformity;
                row.DateOfInstallation = x.DateOfInstallation;
                return row;
            }).ToList();
            // The mapped list, with reused and new records together, is handed to
            // ExecuteCraneMediaSaveCommand, which does the actual saving.
            ExecuteCraneMediaSaveCommand(rows);
        }

        /// <summary>
        /// Created on first read and reused after that.
        /// </summary>
        private ICommand _uploadFileSlotCommand;
        /// <summary>Chooses a file for a HIMP file slot ("Slot1" or "Slot2").</summary>
        public ICommand UploadFileSlotCommand => _uploadFileSlotCommand ?? (_uploadFileSlotCommand = new RelayCommand(ExecuteUploadFileSlotCommand));

        /// <summary>
        /// obj's string value names the slot and is passed on to SaveFileSlot unchanged; a null obj
        /// gives a null slot, which SaveFileSlot rejects.
        /// </summary>
        private void ExecuteUploadFileSlotCommand(object obj)
        {
            // One file at a time, limited to .pdf, .xls and .xlsx by the filter.
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "PDF or Excel (*.pdf;*.xls;*.xlsx)|*.pdf;*.xls;*.xlsx",
                Title = "Select PDF or Excel File",
                Multiselect = false
            };
            // ShowDialog returns a nullable bool, so both false and null count as cancel and
            // nothing is saved.
            if (dialog.ShowDialog() != true)
                return;
            // A false result shows an error box; a true result shows nothing, even when the server
            // sync inside SaveFileSlot failed.
            if (!SaveFileSlot(obj?.ToString(), dialog.FileName))
                MessageBox.Show("File could not be saved locally.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// The current HIMP item's files, kept under the job and the item's serial number.
        /// </summary>
        public void LoadFileSlots()
        {
            // With no current item the method returns and no list is changed.
            if (CurrentItem == null) return;
            // An item with no serial number gets an empty list; otherwise rows come from the
            // AdditionalalInspFiles table where JobNo is the current job and SectionName is the
            // item's serial number. JobFiles is replaced with a new collection, not updated in
            // place.
            CurrentItem.JobFiles = new ObservableCollection<AddInspFile>(string.IsNullOrEmpty(CurrentItem.SerialNo)
                ? new List<AddInspFile>()
                : Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<AddInspFile>("AdditionalalInspFiles", new { JobNo = FetchDataParam.jobNo, SectionName = CurrentItem.SerialNo }));
        }

        /// <summary>
        /// Saves the file into the slot of the current HIMP item and uploads it, as the UTM report
        /// files are; a file the server does not take stays pending. False when the item has no
        /// serial number yet or the local save fails.
        /// </summary>
        public bool SaveFileSlot(string slot, string sourcePath)
        {
            // Every guard returns false before any file is read or row written; a missing serial
            // number, a null or empty slot and a null item are all rejected.
            if (CurrentItem == null || string.IsNullOrEmpty(CurrentItem.SerialNo) || string.IsNullOrEmpty(slot))
                return false;
            // The extension is lowercased, so a .PDF file counts as PDF below; a path with no
            // extension gives an empty extension, which is typed Excel.
            string ext = System.IO.Path.GetExtension(sourcePath).ToLower();
            // The whole file is read into Base64 at once. FileOrder is 2 only for the exact string
            // "Slot2"; "Slot1" or any other slot name gives 1. SectionName is the serial number,
            // the same key LoadFileSlots filters on.
            var model = new AddInspFile
            {
                AdditionalalInspId = 0,
                JobNo = FetchDataParam.jobNo,
                PdfAddInspFileBase64 = Convert.ToBase64String(System.IO.File.ReadAllBytes(sourcePath)),
                FileName = System.IO.Path.GetFileName(sourcePath),
                FileUrl = sourcePath,
                ThumbnailPath = sourcePath,
                FileExtension = ext,
                FileOrder = slot == "Slot2" ? 2 : 1,
                SectionName = CurrentItem.SerialNo,
                Slot = slot,
                UserId = GetLoginParameter.UserId,
                FileType = ext == ".pdf" ? "PDF" : "Excel",
                IsUpdated = 1
            };
            // The same DAL object is used for every write and the sync in this method.
            var dal = new JobInspectionFilesDAL();
            // A first write result of zero or less ends the method with false, before any sync is
            // tried.
            if (dal.InsertUpdate(model) <= 0)
                return false;
            // The row keeps the SyncId the server's answer is matched by.
            model.SyncId = model.Id.ToString();
            // The second write stores the SyncId; it depends on the first InsertUpdate having
            // filled model.Id, since SyncId is built from it.
            dal.InsertUpdate(model);
            // A sync result of zero or less sets IsUpdated back to 1 and saves the row again, so
            // the file stays marked as pending.
            if (dal.Sync(model) <= 0)
            {
                model.IsUpdated = 1;
                dal.InsertUpdate(model);
            }
            // JobFiles is read again from the table, so the new file shows up in the slot list.
            LoadFileSlots();
            // True means the local save worked; it is returned whether or not the sync succeeded.
            return true;
        }

        #endregion
    }
}
