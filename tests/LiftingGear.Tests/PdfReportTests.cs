using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using Xunit;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// The UTG and piping draft PDF. UtgPipingDraftPdf.Download names WPF types (save dialog,
    /// Dispatcher, message box) and cannot run here; the test writes the page as Download does,
    /// through its own header writer and DRAFT watermark, which hold the iText 5 names.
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
            FetchDataParam.jobNo = 41; FetchDataParam.clientId = 7; FetchDataParam.rigId = 3;

            var pdf = typeof(UtgPipingDraftPdf);
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            var document = new Document(PageSize.A4.Rotate(), 36f, 36f, 130f, 72f);
            using (var stream = new FileStream(file, FileMode.Create))
            {
                PdfWriter writer = PdfWriter.GetInstance(document, stream);
                writer.PageEvent = (IPdfPageEvent)Activator.CreateInstance(pdf.GetNestedType("DraftWatermark", BindingFlags.NonPublic), true);
                document.Open();
                pdf.GetMethod("WriteHeader", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { writer, document, "UTG Inspections" });
                document.Close();
            }

            Assert.Equal("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 4));
            using var read = UglyToad.PdfPig.PdfDocument.Open(file);
            var page = read.GetPage(1);
            var text = string.Join(" ", page.GetWords().Select(w => w.Text));
            Assert.Contains("UTG Inspections", text);
            Assert.Contains("RigID:Rig Alpha", text);
            Assert.Contains("JobID:JOB-0041", text);
            Assert.Contains("DRAFT", page.Text);
        }
    }
}
