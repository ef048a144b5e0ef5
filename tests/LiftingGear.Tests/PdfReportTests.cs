using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.Classes;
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
            SQLiteHelper.ExecuteQuery("DELETE FROM Job; DELETE FROM Clients; DELETE FROM Rigs;");
            SQLiteHelper.ExecuteQuery("INSERT INTO Job (JobNo, JobNumber) VALUES (41, 'JOB-0041'); INSERT INTO Clients (ClientID, ClientName) VALUES (7, 'North Sea Drilling'); INSERT INTO Rigs (RigID, RigName) VALUES (3, 'Rig Alpha');");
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
