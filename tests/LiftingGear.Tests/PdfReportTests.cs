/*
 * Writes PDFs with iText 5 through the report code's own private writers, reached by reflection,
 * and reads them back with PdfPig to check the page text. The first two tests seed the job, rig
 * and, where needed, client and item tables, and set FetchDataParam so the headers can show the
 * selected job's names. Each of them writes to a new file in the temp folder. The third test
 * checks which image a yes/no cell gets, on a view model created without running its constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using Xunit;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// The UTG and piping draft PDF. UtgPipingDraftPdf.Download names WPF types (save dialog,
    /// Dispatcher, message box) and cannot run here; the test writes the page as Download does,
    /// through its own header writer and DRAFT watermark, which hold the iText 5 names. The same
    /// for the item lists' registers: ExecuteAddItemsRegister (save dialog, progress window) hands
    /// the open document to WriteItemsRegister, which the register test calls.
    /// </summary>
    public class PdfReportTests
    {
        [Fact]
        public void DraftPdfHoldsTheTitleTheJobsIdsAndTheWatermark()
        {
            SQLiteHelper.Connect();
            // The job scope as a fetch stores it.
            new Jobs().Clear(); new Clients().Clear(); new Rigs().Clear();
            new Jobs().BulkInsertUpdate(new List<JobModel> { new JobModel { JobNo = 41, JobNumber = "JOB-0041" } });
            new Clients().BulkInsertUpdate(new List<ClientModel> { new ClientModel { ClientID = 7, ClientName = "North Sea Drilling" } });
            new Rigs().BulkInsertUpdate(new List<RigModel> { new RigModel { RigID = 3, RigName = "Rig Alpha" } });
            // The header looks up these ids in the job, client and rig rows seeded above.
            FetchDataParam.jobNo = 41; FetchDataParam.clientId = 7; FetchDataParam.rigId = 3;

            var pdf = typeof(UtgPipingDraftPdf);
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            // Landscape A4; the margins are given in points as left, right, top and bottom.
            var document = new Document(PageSize.A4.Rotate(), 36f, 36f, 130f, 72f);
            using (var stream = new FileStream(file, FileMode.Create))
            {
                PdfWriter writer = PdfWriter.GetInstance(document, stream);
                // DraftWatermark is a private nested type; passing true lets CreateInstance use a
                // non-public constructor, and as the writer's page event it adds the DRAFT mark.
                writer.PageEvent = (IPdfPageEvent)Activator.CreateInstance(pdf.GetNestedType("DraftWatermark", BindingFlags.NonPublic), true);
                document.Open();
                // WriteHeader is private and static, so it is invoked with a null target.
                pdf.GetMethod("WriteHeader", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { writer, document, "UTG Inspections" });
                // Close completes the document before the using block disposes the stream.
                document.Close();
            }

            // The first four bytes must be the PDF signature.
            Assert.Equal("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 4));
            using var read = UglyToad.PdfPig.PdfDocument.Open(file);
            var page = read.GetPage(1);
            // Labels and values come out with no space between them, as the RigID and JobID
            // assertions expect.
            var text = string.Join(" ", page.GetWords().Select(w => w.Text));
            Assert.Contains("UTG Inspections", text);
            Assert.Contains("RigID:Rig Alpha", text);
            Assert.Contains("JobID:JOB-0041", text);
            // The watermark is looked for in the page's full text, not in the joined word list.
            Assert.Contains("DRAFT", page.Text);
        }

        [Fact]
        public void TestItemsRegisterListsTheSavedItemsWithTheirResults()
        {
            SQLiteHelper.Connect();
            new Jobs().Clear(); new Rigs().Clear(); new InspectionItem().Clear();
            new Jobs().BulkInsertUpdate(new List<JobModel> { new JobModel { JobNo = 42, JobNumber = "JOB-0042" } });
            new Rigs().BulkInsertUpdate(new List<RigModel> { new RigModel { RigID = 4, RigName = "Rig Bravo" } });
            // The register header takes its job number and rig name from these selected ids.
            FetchDataParam.jobNo = 42; FetchDataParam.rigId = 4;
            // Saved as ItemDetailViewModel.SaveItem saves the form's item.
            foreach (var (serial, result) in new[] { ("TIR-1", "Pass"), ("TIR-2", "Fail") })
                new InspectionItem().InsertUpdate(new ItemInspectionDataModel { SerialNo = serial, Result = result, SubCategoryId = 1, JobNo = "42" }.CopyTo<InspectionItemModel>());

            // Export on the test and visual list: the register written as ExecuteAddItemsRegister
            // writes it, on its document and watermark.
            var vm = new ItemInspectionViewModel(new List<CategoryModel> { new CategoryModel { CategoryId = 1, CategoryName = "Test & Visual Items", SubCategoryId = 1 } });
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            var document = new Document(PageSize.A4.Rotate(), 36, 36, 50, 36);
            using (var stream = new FileStream(file, FileMode.Create))
            {
                // CustomWatermarkEventHandler is the page event the list's export uses.
                PdfWriter.GetInstance(document, stream).PageEvent = new ItemInspectionViewModel.CustomWatermarkEventHandler();
                document.Open();
                // WriteItemsRegister is handed the already open document and the register's title.
                typeof(ItemInspectionViewModel).GetMethod("WriteItemsRegister", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, new object[] { document, "TEST ITEMS REGISTER" });
                document.Close();
            }

            using var read = UglyToad.PdfPig.PdfDocument.Open(file);
            var text = string.Join(" ", read.GetPage(1).GetWords().Select(w => w.Text));
            Assert.Contains("TEST ITEMS REGISTER", text);
            Assert.Contains("Rig Bravo", text);
            Assert.Contains("JOB-0042", text);
            // The seven empty columns between serial and result are each expected to print N/A.
            Assert.Contains("TIR-1 N/A N/A N/A N/A N/A N/A N/A Pass", text);
            Assert.Contains("TIR-2 N/A N/A N/A N/A N/A N/A N/A Fail", text);
        }

        [Fact]
        public void CheckboxCellShowsTheTickWhenCheckedAndTheCrossWhenNot()
        {
            // The icons are copied beside the program, as the other yes/no cells read them.
            var vm = (ItemInspectionViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ItemInspectionViewModel));
            // AddCheckboxToCell is private, so it is fetched by reflection once and used for both
            // cases.
            var add = typeof(ItemInspectionViewModel).GetMethod("AddCheckboxToCell", BindingFlags.NonPublic | BindingFlags.Instance);
            // Icon runs AddCheckboxToCell on a new cell and returns the file name of the image in
            // the first chunk of the phrase the cell receives.
            string Icon(bool isChecked)
            {
                var cell = new PdfPCell();
                add.Invoke(vm, new object[] { cell, isChecked, "Yes", FontFactory.GetFont("Helvetica", 9) });
                return Path.GetFileName(((Phrase)cell.CompositeElements[0]).Chunks.Cast<Chunk>().First().GetImage().Url.LocalPath);
            }

            // A checked value gives check.png and an unchecked one gives crosscheck.png.
            Assert.Equal("check.png", Icon(true));
            Assert.Equal("crosscheck.png", Icon(false));
        }
    }
}
