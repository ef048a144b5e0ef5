/*
 * Tests that write UTG (sub category 71) and piping visual (73) inspections for job 41 through the
 * same stores the editors use, then read them back through the list view model. The constructor
 * connects and empties both sub categories before each test. Each test inserts new, unsynced rows,
 * linking measurements and pictures to an inspection by its SyncId. They then check that the list
 * shows each row with only its own measurements and pictures, and that a copy takes measurements
 * with no local id. They also check that a delete leaves other rows' pictures in place, and that
 * the counts and the unsynced flag treat new rows as not yet synced.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels.NDTSection;
using VelteVel.APIResponses;
using VelteVel.Classes;
using Xunit;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// UTG (sub category 71) and piping visual (73) inspections. The editors' view models load
    /// WPF types (Visibility), so the saves go through the stores their SaveLocal calls
    /// (UtgInspectionStore, UtgMeasurementStore, PipingInspectionStore), and the lists through
    /// UtgPipingInspectionListViewModel.
    /// </summary>
    public class UtgPipingTests
    {
        /// <summary>
        /// xUnit builds a new instance of the test class for every test, so each test gets a fresh
        /// list view model.
        /// </summary>
        private readonly UtgPipingInspectionListViewModel list = new UtgPipingInspectionListViewModel();

        public UtgPipingTests()
        {
            SQLiteHelper.Connect();
            // Both sub categories are cleared, since the piping test also checks that the UTG list
            // is empty.
            new UTGInspectionDAL(71).Clear();
            new UTGInspectionDAL(73).Clear();
            // The rows below copy this job number into JobNo.
            FetchDataParam.jobNo = 41;
        }

        [Fact]
        public void NewUtgInspectionIsListedWithItsMeasurement()
        {
            // As UTGItemInspectionEditViewModel.SaveLocal adds a new inspection.
            var row = new UTG_Item_InspectionsResponse.UTG_Item_Inspections
            {
                SerialNumber = "UTG-100", SyncId = "7", SubcategoryId = 71, JobNo = FetchDataParam.jobNo, CreatedOn = DateTime.Now, ModifiedOn = DateTime.Now
            };
            UtgInspectionStore.Insert(row);
            // The measurement is linked to the new inspection through its SyncId, "7".
            UtgMeasurementStore.InsertForNewInspection(new UTG_Item_InspectionsResponse.UTGMeasurement { PointNPosition = "P1", CurrentThickness = "9.5" }, row.SyncId, "1");

            var shown = Assert.Single(list.LoadUtg(Validations.ComboJobID));
            Assert.Equal("UTG-100", shown.SerialNumber);
            list.LoadMeasurements(shown);
            var measurement = Assert.Single(shown.UTGMeasurements);
            Assert.Equal("P1", measurement.PointNPosition);
            Assert.Equal("9.5", measurement.CurrentThickness);
            // The new row is not synced yet, so it is counted only when syncedOnly is false.
            Assert.Equal(0, list.CountUtg(syncedOnly: true));
            Assert.Equal(1, list.CountUtg(syncedOnly: false));
        }

        [Fact]
        public void CopyOfAnUnsyncedUtgInspectionTakesItsMeasurements()
        {
            // The copy button (UTGInspectionItems.PipeItemCopyBtn_Click) reads the shown row's
            // measurements for the copy.
            var row = new UTG_Item_InspectionsResponse.UTG_Item_Inspections
            {
                SerialNumber = "UTG-200", SyncId = "9", SubcategoryId = 71, JobNo = FetchDataParam.jobNo, CreatedOn = DateTime.Now, ModifiedOn = DateTime.Now
            };
            UtgInspectionStore.Insert(row);
            UtgMeasurementStore.InsertForNewInspection(new UTG_Item_InspectionsResponse.UTGMeasurement { PointNPosition = "P2", CurrentThickness = "8.0" }, row.SyncId, "1");

            var shown = Assert.Single(list.LoadUtg(Validations.ComboJobID));
            list.LoadMeasurements(shown);
            // LoadCopyMeasurements replaces the loaded measurements rather than adding to them:
            // there is still exactly one, and its local id is 0, so saving the copy makes new
            // measurement rows.
            list.LoadCopyMeasurements(shown);
            var copied = Assert.Single(shown.UTGMeasurements);
            Assert.Equal("P2", copied.PointNPosition);
            Assert.Equal(0, copied.LocalUTGMeasurementId);
        }

        [Fact]
        public void NewPipingInspectionIsListedOnlyInThePipingList()
        {
            PipingInspectionStore.Insert(new PipeVisual_Inspection_Response.Pipe_Visual_Inspections
            {
                SerialNumber = "PV-1", SyncId = "8", SubcategoryId = 73, JobNo = FetchDataParam.jobNo, CreatedOn = DateTime.Now, ModifiedOn = DateTime.Now
            });

            // Sub category 73 puts the row in the piping list only.
            Assert.Equal("PV-1", Assert.Single(list.LoadPiping(Validations.ComboJobID)).SerialNumber);
            Assert.Empty(list.LoadUtg(Validations.ComboJobID));
            // The new piping row has not been uploaded, so it counts as unsynced.
            Assert.True(list.HasUnsyncedPiping());
        }

        /// <summary>
        /// Inserts a new UTG inspection for the current job as the editor does, and returns it so
        /// callers can link measurements or pictures through its SyncId.
        /// </summary>
        private static UTG_Item_InspectionsResponse.UTG_Item_Inspections NewUtg(string serialNumber, string syncId)
        {
            var row = new UTG_Item_InspectionsResponse.UTG_Item_Inspections
            {
                SerialNumber = serialNumber, SyncId = syncId, SubcategoryId = 71, JobNo = FetchDataParam.jobNo, CreatedOn = DateTime.Now, ModifiedOn = DateTime.Now
            };
            UtgInspectionStore.Insert(row);
            return row;
        }

        [Fact]
        public void EachNewUtgInspectionIsListedWithOnlyItsOwnMeasurement()
        {
            // Each measurement is keyed by its own inspection's SyncId ("21" and "22"), so neither
            // shows up under the other inspection.
            UtgMeasurementStore.InsertForNewInspection(new UTG_Item_InspectionsResponse.UTGMeasurement { PointNPosition = "P1" }, NewUtg("UTG-201", "21").SyncId, "1");
            UtgMeasurementStore.InsertForNewInspection(new UTG_Item_InspectionsResponse.UTGMeasurement { PointNPosition = "P2" }, NewUtg("UTG-202", "22").SyncId, "2");

            var shown = list.LoadUtg(Validations.ComboJobID);
            // Here LoadUtg alone fills each row's UTGMeasurements, without a separate
            // LoadMeasurements call.
            Assert.Equal("P1", Assert.Single(shown.Single(x => x.SerialNumber == "UTG-201").UTGMeasurements).PointNPosition);
            Assert.Equal("P2", Assert.Single(shown.Single(x => x.SerialNumber == "UTG-202").UTGMeasurements).PointNPosition);
        }

        [Fact]
        public async Task DeletingANewUtgInspectionLeavesTheOtherNewInspectionsPicture()
        {
            var kept = NewUtg("UTG-301", "31");
            var deleted = NewUtg("UTG-302", "32");
            foreach (var row in new[] { kept, deleted })
                await UtgInspectionStore.InsertLocalPictureAsync(new UTG_InspectionItems_Pictures { SyncId = "pic-" + row.SyncId, PicturePath = "photo.jpg", UTGItemMasterId = int.Parse(row.SyncId), CreatedOn = DateTime.Now, ModifiedOn = DateTime.Now });

            // Only the second inspection is deleted.
            await UtgInspectionStore.SoftDeleteUtgAsync(new[] { deleted }, "1");

            // The deleted row is no longer listed, while the kept row still has its own picture,
            // "pic-31".
            var shown = Assert.Single(list.LoadUtg(Validations.ComboJobID));
            Assert.Equal("UTG-301", shown.SerialNumber);
            Assert.Equal("pic-31", Assert.Single(shown.UTGItemPictures).SyncId);
        }
    }
}
