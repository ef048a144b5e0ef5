using LiftingGear_Windows;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VelteVel.Classes
{
    /// <summary>
    /// Outbound helpers for UTG and Piping inspection data: pull the pending
    /// rows into the API-payload shape and POST pending inspections.
    /// </summary>
    public static class ItemInspectionService
    {
        /// <summary>
        /// Rows written by the latest UTG_Item_InspectionsApi run, summed over both sections. It is
        /// static and shared, and reset at the start of each run.
        /// </summary>
        public static int Number = 0;

        /// <summary>
        /// Pull pending UTG rows, attach the sketch marks to their pictures and
        /// BulkInsert them per section template.
        /// </summary>
        public static async Task UTG_Item_InspectionsApi()
        {
            Number = 0;

            int rigId;
            // A failed parse leaves 0, so an unset rig or job is fetched as 0.
            int.TryParse(Convert.ToString(Validations.ComboRigID), out rigId);
            int jobNo;
            int.TryParse(Convert.ToString(Validations.ComboJobID), out jobNo);

            // Read the sketch marks once, then apply them to BOTH the UTG and
            // Piping row sets.
            var pictures = new UTGItemPictureDAL();
            UTGItemPictureDAL.SketchMarks sketchMarks = pictures.ReadSketchMarks();

            var inspDAL = new UTGInspectionDAL(UTGInspectionDAL.UTGSubcategoryId);
            var fetched = inspDAL.Fetch(rigId, jobNo);
            // A null result becomes an empty list, so both sections are still cleared and the
            // sketch file is still removed when nothing is pending.
            var allRows = (fetched != null && fetched.UTG_Item_InspectionsList != null)
                ? fetched.UTG_Item_InspectionsList
                : new System.Collections.Generic.List<DORVERIX.Entities.UTGInspectionModel>();

            // Bucket by SubcategoryId: Piping rows (73) go to the Piping
            // payload, everything else to the UTG payload.
            var utgRows = allRows.Where(r => r.SubcategoryId != UTGInspectionDAL.PipingSubcategoryId).ToList();
            var pipingRows = allRows.Where(r => r.SubcategoryId == UTGInspectionDAL.PipingSubcategoryId).ToList();

            // Marks must be applied before the inserts below so they are stored with the pictures.
            foreach (var row in utgRows.Concat(pipingRows))
                pictures.ApplySketchMarks(row.Pictures, sketchMarks);

            // Each row set gets its section template: UTG rows = 71,
            // piping rows = 73.
            var utg = new UTGInspectionDAL(UTGInspectionDAL.UTGSubcategoryId);
            // Clear runs even when this bucket is empty; only the insert is skipped.
            utg.Clear();
            if (utgRows.Count > 0) Number += utg.BulkInsertUpdate(utgRows);

            var piping = new UTGInspectionDAL(UTGInspectionDAL.PipingSubcategoryId);
            piping.Clear();
            if (pipingRows.Count > 0) Number += piping.BulkInsertUpdate(pipingRows);

            // Reached only after both inserts succeed, so an exception above keeps the marks for
            // the next run.
            pictures.ClearSketchMarkFile();

            // All work above runs synchronously on the caller's thread.
            await Task.CompletedTask;
        }

        /// <summary>
        /// POSTs pending UTG inspections to the configured backend through the
        /// shared <see cref="UTGInspectionDAL.SyncPending"/> and shows any error.
        /// </summary>
        public static async Task SendJsonDataAsyncUTGInspection()
        {
            try
            {
                // SyncPending runs on the thread pool. The await resumes on the caller's context,
                // so the dialog opens on the UI thread when called from it.
                string error = await Task.Run(() => new UTGInspectionDAL(UTGInspectionDAL.UTGSubcategoryId).SyncPending());

                if (!string.IsNullOrWhiteSpace(error))
                {
                    new LiftingGear_Windows.Views.frmMessageBox()
                    {
                        Message = error,
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                        CancelText = "Cancel"
                    }.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Failures go to the console only, and no dialog is shown.
                Console.WriteLine("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// POSTs pending Piping Visual inspections to the configured backend.
        /// Same shared implementation as <see cref="SendJsonDataAsyncUTGInspection"/>.
        /// </summary>
        public static async Task SendJsonDataAsyncPipingVisual()
        {
            try
            {
                // 73 selects the Piping section template.
                string error = await Task.Run(() => new UTGInspectionDAL(UTGInspectionDAL.PipingSubcategoryId).SyncPending());

                if (!string.IsNullOrWhiteSpace(error))
                {
                    new LiftingGear_Windows.Views.frmMessageBox()
                    {
                        Message = error,
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                        CancelText = "Cancel"
                    }.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
            }
        }
    }
}
