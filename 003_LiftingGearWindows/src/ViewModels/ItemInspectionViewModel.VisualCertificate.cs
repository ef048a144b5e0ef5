/*
 * Writes one "Certificate of Thorough Examination" block per date-filtered inspection record into
 * a PDF the user names, and sends register generation to one of four writers chosen by the
 * selected subcategory's name. The certificate export runs on the calling thread up to the save
 * dialog. Page building then moves to a background task that shares the open iTextSharp document,
 * the fonts and the progress window with the calling method, and progress goes back through the
 * application dispatcher. After the task ends, the method either closes the document and opens the
 * file, or cleans up and reports the error. The register entry point only checks the data and the
 * selection, then delegates.
 */
using System;
using System.Linq;
using System.Security.AccessControl;
using System.Windows;
using DORVERIX.Entities;
using Microsoft.Win32;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using System.IO;
using Newtonsoft.Json.Linq;
using RestSharp;
using ApiManager.Response;
using Newtonsoft.Json;
using MaterialDesignThemes.Wpf;
using LiftingGear_Windows.Views;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Threading.Tasks;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Runs as a command callback that returns nothing to await, so the whole export, including
        /// error reporting, is handled inside this method.
        /// </summary>
        private async void ExecuteAddVisualpdf(object obj)
        {
            // A date filter that leaves no record gives a document with no pages, which fails to
            // close; the message is the other writers' own.
            if (ApplyDateFilterToList(OriginalList).Count == 0)
            {
                // The check runs before any dialog or file is created, so nothing is written to
                // disk when the filter leaves no records.
                MessageBox.Show("No Data Found.");
                return;
            }

            // The timestamp follows the fixed prefix with no separator and changes every
            // millisecond, so repeated exports suggest different names. The user can still pick an
            // existing file, which FileMode.Create then overwrites.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff");

            // Create and configure SaveFileDialog  
            SaveFileDialog dlg = new SaveFileDialog()
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Certificate_of_Thorough_Examination" + timestamp + ".pdf"
            };

            // ShowDialog returns a nullable bool, and only an explicit true continues. Cancelling
            // or closing the dialog (false or null) exits before any file is opened.
            if (dlg.ShowDialog() != true)
                return;

            // Create document  
            Document doc = new Document(PageSize.A4, 36f, 36f, 50f, 36f);
            // Margins are left, right, top and bottom in points. The file stream goes to the
            // writer and is released when the document is closed, so every exit after this point
            // has to close the document.
            PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(dlg.FileName, FileMode.Create));

            // The page event handler is attached before Open so that its events also fire for the
            // first page.
            writer.PageEvent = new CustomWatermarkEventHandler();
            doc.Open();

            // Fonts  
            var bold = FontFactory.GetFont("Helvetica-Bold", 9);
            // The fonts are created once here and captured by the background task, so every
            // certificate page uses the same font objects.
            var normal = FontFactory.GetFont("Helvetica", 9);
            var titleFont = FontFactory.GetFont("Helvetica-Bold", 13);
            var smallBold = FontFactory.GetFont("Helvetica-Bold", 8);
            var smallNormal = FontFactory.GetFont("Helvetica", 8);

            // Show progress bar
            var progressBar = new LiftingGear_Windows.Views.frmProgressBar();
            // The window is created and shown on the calling thread before the task starts. The
            // task changes it only through the dispatcher.
            progressBar.Progress = 0;
            progressBar.Show();

            // These counters are captured by the task, and currentItem goes up once for each
            // record written.
            int totalItems = OriginalList.Count;
            int currentItem = 0;

            // All page building runs on a thread-pool thread so the window stays responsive. Only
            // this task uses the document, writer and fonts until it finishes; the awaiting code
            // closes them afterwards.
            Task build = Task.Run(() =>
            {
                // The logo is loaded and scaled once, and the same Image object is added on every
                // record's page. It stays null when there are no bytes or loading fails.
                Image logoImg = null;
                try
                {
                    byte[] logoBytes = LiftingGear_Windows.Classes.OrganizationHelper.GetOrganizationLogoBytes();
                    if (logoBytes != null && logoBytes.Length > 0)
                    {
                        logoImg = Image.GetInstance(logoBytes);
                        // ScaleToFit keeps the aspect ratio and fits the image within 545 by 147
                        // points.
                        logoImg.ScaleToFit(545f, 147f);
                        // SetAbsolutePosition places the image's lower-left corner. On A4 (842
                        // points high) with a 50-point top margin, that is x = 36 and y = 842 - 50
                        // - 30 = 762, a fixed spot independent of the text flow.
                        logoImg.SetAbsolutePosition(doc.LeftMargin, doc.PageSize.Height - doc.TopMargin - 30);
                    }
                }
                catch (Exception ex)
                {
                    // A logo failure is only logged, and the export continues without a logo.
                    LiftingGear_Windows.Classes.CommonMethods.LogError(ex.Message, "PDF Logo Load", false);
                }

                // The filter is applied again here to get the records actually written; each one
                // becomes its own page block.
                var filteredList = ApplyDateFilterToList(OriginalList);
                foreach (var rec in filteredList)
                {
                    // A new page starts before every record after the first, so the first
                    // certificate uses the page that doc.Open began.
                    if (filteredList.IndexOf(rec) > 0)
                    {
                        doc.NewPage();
                    }

                    // Add logo  
                    if (logoImg != null)
                        doc.Add(logoImg);

                    // Add title  
                    Paragraph title = new Paragraph("CERTIFICATE OF THOROUGH EXAMINATION", titleFont)
                    {
                        Alignment = Element.ALIGN_CENTER,
                        SpacingAfter = 3f
                    };
                    // The title and subtitle are fixed text, repeated at the top of each record.
                    doc.Add(title);

                    Paragraph subTitle = new Paragraph("This report complies with the Lifting Operations and Lifting Equipment Regulations", smallNormal)
                    {
                        Alignment = Element.ALIGN_CENTER,
                        SpacingAfter = 10f
                    };
                    doc.Add(subTitle);

                    // Customer Info Table  
                    var jobContext = GetJobContextInfo();
                    // Job context is read once per record. The inspector is looked up by the
                    // record's InspectorId and may be null, which the signature and name code
                    // later tolerates through ?. checks.
                    var inspector = GetInspectorInfoById(rec.InspectorId);

                    // The relative widths 15:35:15:35 form two label/value pairs. Each of the
                    // three rows below adds exactly four cells, so every row is complete.
                    var customerTable = new PdfPTable(4)
                    {
                        WidthPercentage = 100,
                        SpacingBefore = 5f
                    };
                    customerTable.SetWidths(new float[] { 15f, 35f, 15f, 35f });

                    // Format inspection date  
                    string formattedDate;
                    DateTime inspectionDate;
                    // TryParse follows the current culture. A parsed date prints as day,
                    // abbreviated month name and four-digit year. Unparseable non-blank text is
                    // shown exactly as stored, and blank text shows "NA".
                    if (DateTime.TryParse(rec.InspectDate, out inspectionDate))
                    {
                        formattedDate = inspectionDate.ToString("dd-MMM-yyyy");
                    }
                    else
                    {
                        formattedDate = string.IsNullOrWhiteSpace(rec.InspectDate) ? "NA" : rec.InspectDate;
                    }

                    // Row 1: Customer & Date of Inspection  
                    AddCellWithBorderAndBg(customerTable, "Customer:", bold, 0, BaseColor.LIGHT_GRAY);
                    AddCellWithBorder(customerTable, jobContext.ClientName ?? "NA", normal);
                    AddCellWithBorderAndBg(customerTable, "Date of Inspection:", bold, 0, BaseColor.LIGHT_GRAY);
                    AddCellWithBorder(customerTable, formattedDate ?? "", normal);

                    // Row 2  
                    AddCellWithBorderAndBg(customerTable, "Work Order No.:", bold, 0, BaseColor.LIGHT_GRAY);
                    AddCellWithBorder(customerTable, jobContext.WONumber ?? "NA", normal);
                    AddCellWithBorderAndBg(customerTable, "Inspection Report No.:", bold, 0, BaseColor.LIGHT_GRAY);
                    AddCellWithBorder(customerTable, jobContext.JobNumber ?? "NA", normal);

                    // Row 3  
                    AddCellWithBorderAndBg(customerTable, "Purchased Order No.:", bold, 0, BaseColor.LIGHT_GRAY);
                    AddCellWithBorder(customerTable, jobContext.PoNumber ?? "NA", normal);
                    AddCellWithBorderAndBg(customerTable, "Work Location:", bold, 0, BaseColor.LIGHT_GRAY);
                    AddCellWithBorder(customerTable, jobContext.RigName ?? "NA", normal);

                    doc.Add(customerTable);

                    // Inspection Type  
                    var typeTable = new PdfPTable(2)
                    {
                        WidthPercentage = 100,
                        SpacingBefore = 4f
                    };
                    typeTable.SetWidths(new float[] { 25f, 75f });

                    AddCellWithBorderAndBg(typeTable, "Type of Inspection: ", bold, 0, BaseColor.LIGHT_GRAY);
                    // The inspection type cell shows the record's Comments field. "NONE" appears
                    // only when it is null; an empty string stays empty.
                    AddCellWithBorder(typeTable, rec.Comments ?? "NONE", normal);

                    doc.Add(typeTable);


                    // Equipment Details Table  
                    var equipmentTable = new PdfPTable(5)
                    {
                        WidthPercentage = 100,
                        SpacingBefore = 6f
                    };
                    // Five columns match the five header labels, followed by one value row of five
                    // cells.
                    equipmentTable.SetWidths(new float[] { 15f, 8f, 47f, 15f, 15f });

                    // Table Headers 
                    string[] headers = { "I.D. NUMBER", "QTY", "DESCRIPTION", "SWL / Payload", "PROOF LOAD" };
                    foreach (string headerText in headers)
                    {
                        PdfPCell cell = new PdfPCell(new Phrase(headerText, smallBold))
                        {
                            BackgroundColor = BaseColor.LIGHT_GRAY,
                            HorizontalAlignment = Element.ALIGN_CENTER,
                            Padding = 4f,
                            BorderColor = BaseColor.BLACK
                        };
                        equipmentTable.AddCell(cell);
                    }

                    // ID Number  
                    var idCell = new PdfPCell(new Phrase(rec.SerialNo ?? "NA", normal))
                    {
                        Padding = 4f,
                        BorderColor = BaseColor.BLACK
                    };
                    equipmentTable.AddCell(idCell);

                    // Quantity  
                    var qtyCell = new PdfPCell(new Phrase(rec.Quantity?.ToString() ?? "NA", normal))
                    {
                        Padding = 4f,
                        HorizontalAlignment = Element.ALIGN_CENTER,
                        BorderColor = BaseColor.BLACK
                    };
                    // Quantity?.ToString() yields null for a missing quantity, which then prints
                    // as "NA".
                    equipmentTable.AddCell(qtyCell);

                    // Description  
                    var descCell = new PdfPCell() { Padding = 4f, BorderColor = BaseColor.BLACK };
                    // Item type and description are stacked on two lines. Concatenation treats a
                    // null part as empty, so a missing part leaves that line blank.
                    descCell.AddElement(new Phrase(rec.ItemTypeName + "\n" + rec.Description, normal));
                    descCell.AddElement(Chunk.NEWLINE);

                    Phrase phraseColorCode = new Phrase();
                    phraseColorCode.Add(new Chunk("Color Code: ", smallBold));
                    // The colour code comes from the job context, not from the record, and falls
                    // back to "NA" when blank.
                    phraseColorCode.Add(new Chunk(string.IsNullOrWhiteSpace(jobContext.CertifiedEquipmentColor) ? "NA" : jobContext.CertifiedEquipmentColor, normal));
                    descCell.AddElement(phraseColorCode);

                    Phrase phraseSubLocation = new Phrase();
                    phraseSubLocation.Add(new Chunk("Sub Location: ", smallBold));
                    phraseSubLocation.Add(new Chunk(rec.LocationName ?? "NA", normal));
                    descCell.AddElement(phraseSubLocation);

                    equipmentTable.AddCell(descCell);

                    // Format Payload/SWL as "Value Unit"  
                    string paybloadValue = "NA";
                    // Worked cases: load "2" with unit "t" gives "2 t". Load "2" with no unit
                    // gives "2 ", trimmed to "2". No load with unit "t" gives "NA t". Both blank
                    // leaves "NA".
                    if (!string.IsNullOrWhiteSpace(rec.SafeLoad) || !string.IsNullOrWhiteSpace(rec.SWLUnit))
                    {
                        var safeLoad = string.IsNullOrWhiteSpace(rec.SafeLoad) ? "NA" : rec.SafeLoad;
                        var unit = string.IsNullOrWhiteSpace(rec.SWLUnit) ? "" : rec.SWLUnit;
                        paybloadValue = $"{safeLoad} {unit}".Trim();
                    }
                    var swlCell = new PdfPCell(new Phrase(paybloadValue, normal))
                    {
                        Padding = 4f,
                        HorizontalAlignment = Element.ALIGN_CENTER,
                        BorderColor = BaseColor.BLACK
                    };
                    equipmentTable.AddCell(swlCell);

                    // Proof Load  
                    var proofLoadText = string.IsNullOrWhiteSpace(rec.ProofLoad) ? "NA" : rec.ProofLoad;
                    // A blank or null proof load prints "NA". The SWL and proof values are centred
                    // in their columns.
                    var proofCell = new PdfPCell(new Phrase(proofLoadText, normal))
                    {
                        Padding = 4f,
                        HorizontalAlignment = Element.ALIGN_CENTER,
                        BorderColor = BaseColor.BLACK
                    };
                    equipmentTable.AddCell(proofCell);

                    doc.Add(equipmentTable);

                    // Examination Accordance  
                    var accordTable = new PdfPTable(1)
                    {
                        WidthPercentage = 100,
                        SpacingBefore = 6f
                    };
                    Phrase phAccordance = new Phrase();
                    phAccordance.Add(new Chunk("Examined Accordance with: ", bold));
                    // Label and value sit in one phrase inside a single full-width cell, so they
                    // wrap together as one line of text.
                    phAccordance.Add(new Chunk(rec.StandardName ?? "NA" ?? "", normal));

                    var accordCell = new PdfPCell(phAccordance)
                    {
                        HorizontalAlignment = Element.ALIGN_LEFT,
                        Padding = 6f
                    };
                    accordTable.AddCell(accordCell);
                    doc.Add(accordTable);

                    // MPI Details
                    var mpiTable = new PdfPTable(7)
                    {
                        WidthPercentage = 100,
                        SpacingBefore = 5f
                    };
                    // Seven equal columns. The heading cell plus six label/value cells fill
                    // exactly one row.
                    mpiTable.SetWidths(new float[] { 14f, 14f, 14f, 14f, 14f, 14f, 14f });

                    AddCellWithBorderAndBg(mpiTable, "MPI Details", smallBold, 0, BaseColor.LIGHT_GRAY);
                    AddCellWithBorder(mpiTable, "Done By:", smallBold);
                    // A blank MPI company prints "Inspector on Duty" rather than "NA".
                    var mpiCompany = string.IsNullOrWhiteSpace(rec.MPICompany) ? "Inspector on Duty" : rec.MPICompany;
                    AddCellWithBorder(mpiTable, mpiCompany, normal);
                    AddCellWithBorder(mpiTable, "Certificate No:", smallBold);
                    var mpiCertNum = string.IsNullOrWhiteSpace(rec.MPICertNum) ? "NA" : rec.MPICertNum;
                    AddCellWithBorder(mpiTable, mpiCertNum, normal);
                    AddCellWithBorder(mpiTable, "MPI Date:", smallBold);
                    string mpiDate = "NA";
                    // The MPI date uses numeric day-month-year, unlike the abbreviated month used
                    // for the inspection date. A blank or unparseable value prints "NA".
                    if (!string.IsNullOrWhiteSpace(rec.MPICertDate) && DateTime.TryParse(rec.MPICertDate, out DateTime mpiCertDate))
                    {
                        mpiDate = mpiCertDate.ToString("dd-MM-yyyy");
                    }
                    AddCellWithBorder(mpiTable, mpiDate, normal);

                    doc.Add(mpiTable);

                    // Manufacturer / Tester Details
                    var testerTable = new PdfPTable(7)
                    {
                        WidthPercentage = 100,
                        SpacingBefore = 5f
                    };
                    // This row repeats the MPI layout exactly, with the tester company,
                    // certificate number and test date fields.
                    testerTable.SetWidths(new float[] { 14f, 14f, 14f, 14f, 14f, 14f, 14f });

                    AddCellWithBorderAndBg(testerTable, "Manufacture or Tester Name", smallBold, 0, BaseColor.LIGHT_GRAY);
                    AddCellWithBorder(testerTable, "Done By:", smallBold);
                    var testerCompany = string.IsNullOrWhiteSpace(rec.TesterCompany) ? "Inspector on Duty" : rec.TesterCompany;
                    AddCellWithBorder(testerTable, testerCompany, normal);
                    AddCellWithBorder(testerTable, "Certificate No:", smallBold);
                    var testCertNum = string.IsNullOrWhiteSpace(rec.TestCertNum) ? "NA" : rec.TestCertNum;
                    AddCellWithBorder(testerTable, testCertNum, normal);
                    AddCellWithBorder(testerTable, "Test Date", smallBold);
                    string testDate = "NA";
                    if (!string.IsNullOrWhiteSpace(rec.TestCertDate) && DateTime.TryParse(rec.TestCertDate, out DateTime testCertDate))
                    {
                        testDate = testCertDate.ToString("dd-MM-yyyy");
                    }
                    AddCellWithBorder(testerTable, testDate, normal);

                    doc.Add(testerTable);

                    // Both dates are parsed again here to work out how many whole months separate
                    // the inspection from the next thorough examination.
                    bool hasFirstDate = DateTime.TryParse(rec.InspectDate, out DateTime firstExam);
                    bool hasNextDate = DateTime.TryParse(rec.DateNextThExam, out DateTime nextExam);

                    int intervalInMonths = 0;
                    // Worked example: a next date six calendar months later on the same day of the
                    // month gives 6. One day earlier in the month gives 6 - 1 = 5. If either date
                    // fails to parse, the interval stays 0.
                    if (hasFirstDate && hasNextDate)
                    {
                        // Accurate interval calculation
                        intervalInMonths = (nextExam.Year - firstExam.Year) * 12 + nextExam.Month - firstExam.Month;

                        // Adjust if day is earlier (not a full month)
                        if (nextExam.Day < firstExam.Day)
                            intervalInMonths--;
                    }

                    // Precise interval logic
                    bool interval3 = intervalInMonths == 3;
                    // The checks use exact equality. Only intervals of exactly 3, 6 or 12 months
                    // mark a Yes; 0, 5 or 9 months mark No on all three rows.
                    bool interval6 = intervalInMonths == 6;
                    bool interval12 = intervalInMonths == 12;

                    // ---- Results & Compliance Section ----
                    PdfPTable checkTable = new PdfPTable(2) { WidthPercentage = 100, SpacingBefore = 8f };
                    // Two equal halves. Each half is a nested table wrapped in a bordered
                    // container cell.
                    checkTable.SetWidths(new float[] { 1f, 1f });

                    // Left side - Installation checks
                    PdfPTable leftFailures = new PdfPTable(2) { WidthPercentage = 100 };

                    // Question 1: First examination after installation
                    PdfPCell q1Cell = new PdfPCell(new Phrase("Is this the first examination after installation or assembly at new site or location?", smallNormal))
                    {
                        Colspan = 2,
                        BackgroundColor = BaseColor.LIGHT_GRAY,
                        Padding = 4f,
                        BorderColor = BaseColor.BLACK
                    };
                    leftFailures.AddCell(q1Cell);
                    // The installation questions always receive these same fixed Yes/No arguments;
                    // no record field selects the answers.
                    AddYesNoCell(leftFailures, "Yes", true);
                    AddYesNoCell(leftFailures, "No", false);

                    // Question 2: Equipment installed correctly
                    PdfPCell q2Cell = new PdfPCell(new Phrase("If the answer to the above question is YES then has the equipment been installed correctly?", smallNormal))
                    {
                        Colspan = 2,
                        BackgroundColor = BaseColor.LIGHT_GRAY,
                        Padding = 4f,
                        BorderColor = BaseColor.BLACK
                    };
                    leftFailures.AddCell(q2Cell);
                    AddYesNoCell(leftFailures, "Yes", true);
                    AddYesNoCell(leftFailures, "No", false);

                    // Right side - Examination Results
                    PdfPTable rightFailures = new PdfPTable(3) { WidthPercentage = 100 };
                    // The 70:15:15 widths hold the question text and the Yes and No columns; the
                    // header cell spans all three.
                    rightFailures.SetWidths(new float[] { 70f, 15f, 15f });

                    // Header for interval section
                    PdfPCell headerCell = new PdfPCell(new Phrase("Was the examination carried out:", smallNormal))
                    {
                        Colspan = 3,
                        BackgroundColor = BaseColor.LIGHT_GRAY,
                        Padding = 4f,
                        BorderColor = BaseColor.BLACK
                    };
                    // Each interval row below gets the flag for Yes and its negation for No, so
                    // exactly one of the two is marked in every row.
                    rightFailures.AddCell(headerCell);

                    // Row: Within an interval of 3 months?
                    AddQuestionWithYesNo(rightFailures, "Within an interval of 3 months?", interval3, !interval3, smallNormal);

                    // Row: Within an interval of 6 months?
                    AddQuestionWithYesNo(rightFailures, "Within an interval of 6 months?", interval6, !interval6, smallNormal);

                    // Row: Within an interval of 12 months?
                    AddQuestionWithYesNo(rightFailures, "Within an interval of 12 months?", interval12, !interval12, smallNormal);
                    // Create container cell for left section
                    PdfPCell leftSection = new PdfPCell(leftFailures)
                    {
                        BorderWidth = 1f,
                        BorderColor = BaseColor.BLACK,
                        Padding = 2f
                    };

                    // Create container cell for right section
                    PdfPCell rightSection = new PdfPCell(rightFailures)
                    {
                        BorderWidth = 1f,
                        BorderColor = BaseColor.BLACK,
                        Padding = 2f
                    };

                    // Add both sections to results table
                    checkTable.AddCell(leftSection);
                    // The results table has two columns, so these two container cells form its
                    // only row.
                    checkTable.AddCell(rightSection);
                    doc.Add(checkTable);

                    // Examination Result  
                    var resultTable = new PdfPTable(1)
                    {
                        WidthPercentage = 100,
                        SpacingBefore = 6f
                    };

                    Phrase phResult = new Phrase();
                    phResult.Add(new Chunk("Examination Result: ", bold));
                    // A blank result prints "NA" after the bold label in the same cell.
                    phResult.Add(new Chunk(string.IsNullOrWhiteSpace(rec.Result) ? "NA" : rec.Result, normal));

                    var resultCell = new PdfPCell(phResult)
                    {
                        HorizontalAlignment = Element.ALIGN_LEFT,
                        Padding = 6f
                    };
                    resultTable.AddCell(resultCell);

                    doc.Add(resultTable);

                    // Defects Section  
                    var defectsTable = new PdfPTable(1)
                    {
                        WidthPercentage = 100,
                        SpacingBefore = 6f
                    };

                    // Border = 15 is iTextSharp's top, bottom, left and right flags combined (1 +
                    // 2 + 4 + 8), a full box around the cell.
                    var defectsHeaderCell = new PdfPCell(
                        new Phrase("Identification of any part found to have a defect which is or could become a danger to persons and a description of the defect (if none state NONE)",
                        smallBold))
                    {
                        Padding = 4f,
                        Border = 15
                    };
                    defectsTable.AddCell(defectsHeaderCell);

                    var defectsText = string.IsNullOrWhiteSpace(rec.Defects) ? "NONE" : rec.Defects;
                    var defectsCell = new PdfPCell(new Phrase(defectsText, normal))
                    {
                        Padding = 6f,
                        MinimumHeight = 25f,
                        Border = 15
                    };
                    defectsTable.AddCell(defectsCell);

                    // Add immediate danger row  
                    var immediateDangerTable = new PdfPTable(4) { WidthPercentage = 100f };
                    immediateDangerTable.SetWidths(new float[] { 70f, 10f, 10f, 10f });
                    immediateDangerTable.AddCell(new PdfPCell(new Phrase("Is the above a defect which is of immediate danger of persons?", smallNormal))
                    {
                        Padding = 4f,
                        Border = 15
                    });
                    // "NO" radio button
                    // The record holds no danger answer: with no defect listed the answer is NO,
                    // and a listed defect keeps YES.
                    bool hasDefect = !string.IsNullOrWhiteSpace(rec.Defects);
                    // One defect flag drives both danger rows: NO is marked when the defect text
                    // is blank, and YES otherwise.
                    immediateDangerTable.AddCell(MakeCheckCell("NO", !hasDefect));
                    immediateDangerTable.AddCell(MakeCheckCell("YES", hasDefect));
                    immediateDangerTable.AddCell(new PdfPCell(new Phrase("", normal))
                    {
                        Border = 15
                    });

                    // Wrapper cells use Border = 0 so that only the boxes of the nested cells are
                    // drawn inside the single-column defects table.
                    defectsTable.AddCell(new PdfPCell(immediateDangerTable) { Border = 0 });

                    // Add a row for "Is the above a defect which is not yet but could become a danger to persons? (If yes state the date by when)"
                    var dangerousDateTable = new PdfPTable(5) { WidthPercentage = 100f };
                    dangerousDateTable.SetWidths(new float[] { 55f, 10f, 10f, 10f, 15f });
                    dangerousDateTable.AddCell(new PdfPCell(new Phrase("Is the above a defect which is not yet but could become a danger to persons? (If yes state the date by when)", smallNormal))
                    {
                        Padding = 4f,
                        Border = 15
                    });

                    // The same flag answers the "could become a danger" question. The date cell
                    // after "By:" is always left blank.
                    dangerousDateTable.AddCell(MakeCheckCell("NO", !hasDefect));
                    dangerousDateTable.AddCell(MakeCheckCell("YES", hasDefect));
                    dangerousDateTable.AddCell(new PdfPCell(new Phrase("By:", smallNormal))
                    {
                        Border = 15
                    });
                    dangerousDateTable.AddCell(new PdfPCell(new Phrase("", normal))
                    {
                        Border = 15
                    });

                    defectsTable.AddCell(new PdfPCell(dangerousDateTable) { Border = 0 });

                    // Create a table with two cells in a row  
                    var footerMainTable = new PdfPTable(2) { WidthPercentage = 100f };
                    // The 65:35 split puts the particulars text on the left and the inspector's
                    // signature on the right.
                    footerMainTable.SetWidths(new float[] { 65f, 35f });

                    // First Cell  
                    var firstCell = new PdfPTable(1)
                    {
                        WidthPercentage = 100
                    };
                    firstCell.AddCell(new PdfPCell(new Phrase("Particulars of any repair, renewal or alteration required to remedy the defect identified above:", smallBold))
                    {
                        Padding = 4f,
                        Border = 15
                    });
                    // Repair particulars always print "NONE"; no record field feeds this cell.
                    firstCell.AddCell(new PdfPCell(new Phrase("NONE", normal))
                    {
                        Padding = 6f,
                        MinimumHeight = 25f,
                        Border = 15
                    });

                    firstCell.AddCell(new PdfPCell(new Phrase("Particulars of any tests carried out as part of the examination: (If none state None)", smallBold))
                    {
                        Padding = 4f,
                        Border = 15
                    });
                    // ExamParticulars is passed as it is, without the "NA" or "NONE" fallback used
                    // for the other fields.
                    firstCell.AddCell(new PdfPCell(new Phrase(rec.ExamParticulars, normal))
                    {
                        Padding = 6f,
                        Border = 15
                    });
                    footerMainTable.AddCell(new PdfPCell(firstCell) { Border = 0 });

                    // Second Cell  
                    var secondCell = new PdfPCell()
                    {
                        Padding = 8f,
                        Border = 15,
                        HorizontalAlignment = Element.ALIGN_CENTER,
                        VerticalAlignment = Element.ALIGN_BOTTOM
                    };
                    // A signature is drawn only when an inspector was found and has image bytes.
                    // An unreadable image throws out of the task and is handled after the await.
                    if (inspector?.SingImageBinary != null)
                    {
                        Image inspectorSig = Image.GetInstance(inspector.SingImageBinary);
                        // The signature is scaled to fit within 120 by 60 points, keeping its
                        // aspect ratio, and is right-aligned at the bottom of its cell.
                        inspectorSig.ScaleToFit(120f, 60f);
                        inspectorSig.Alignment = Element.ALIGN_RIGHT;
                        secondCell.AddElement(inspectorSig);
                    }

                    // The defects table holds defects, both danger rows and this footer, so they
                    // are added to the document as one unit.
                    footerMainTable.AddCell(secondCell);

                    // Add the main table to the container  
                    defectsTable.AddCell(new PdfPCell(footerMainTable) { Border = 0 });

                    // Defects, repair particulars, tests and signature all reach the page in this
                    // single add.
                    doc.Add(defectsTable);

                    // Next Inspection Info
                    // Font definitions
                    var headerFont = FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 9);
                    // These fonts are recreated for each record with the same faces and sizes as
                    // the shared bold and normal fonts.
                    var valueFont = FontFactory.GetFont(FontFactory.HELVETICA, 9);

                    // Create a table with two columns (50/50)
                    PdfPTable infoTable = new PdfPTable(2) { WidthPercentage = 100, SpacingBefore = 20f };
                    infoTable.SetWidths(new float[] { 50f, 50f });

                    // Headers
                    infoTable.AddCell(CreateCell("Next Inspection", headerFont));
                    infoTable.AddCell(CreateCell("Inspector / Level", headerFont));

                    // Row 1 Values
                    infoTable.AddCell(CreateCell(rec.DateNextThExam, valueFont));
                    // With no inspector found, ?. yields null and concatenation leaves only the
                    // newline and the fixed level text, which is the same for every inspector.
                    infoTable.AddCell(CreateCell(inspector?.InspectorName + "\n Level II & Lifting Equipment Inspector", valueFont));

                    doc.Add(infoTable);

                    currentItem++;
                    // Multiplying by 100.0 first keeps the division in floating point. For
                    // example, the third of eight records gives 3 * 100.0 / 8 = 37.5, truncated to
                    // 37.
                    int progressValue = (int)((currentItem * 100.0) / totalItems);
                    // Invoke blocks the task until the dispatcher thread applies the value, so
                    // progress updates arrive in order.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Progress = progressValue;
                    });
                }
            });
            try
            {
                // The await resumes on the context that started the handler, so the code below
                // runs where the progress window and message boxes belong.
                await build;
            }
            catch (Exception ex)
            {
                // Any failure while building, such as an unreadable signature image, still closes
                // the document, releasing the file, and the progress window.
                try
                {
                    // The IsOpen check avoids closing a document that is no longer open.
                    if (doc.IsOpen())
                    {
                        doc.Close();
                    }
                }
                catch
                {
                    // If closing the document throws, the writer is closed directly to release the
                    // file. Any further error is swallowed so that the window cleanup and message
                    // still run.
                    try { writer.Close(); } catch { }
                }
                progressBar.Close();
                MessageBox.Show("Error while exporting data: " + ex.Message, "Error");
                return;
            }

            // Closing writes out the last page and releases the file. It must happen before the
            // viewer is launched, because the file is incomplete until then.
            doc.Close();

            // Close progress bar
            progressBar.Progress = 100;
            // The progress value is forced to 100 just before the window closes, whatever the last
            // computed value was.
            progressBar.Close();

            // With UseShellExecute set to true, the operating system opens the PDF in its
            // associated application instead of treating the path as a program to run.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(dlg.FileName) { UseShellExecute = true });
        }

        /// <summary>
        /// This is the entry point for register generation. It checks the data and the selection,
        /// then picks one of four register writers by the subcategory's name.
        /// </summary>
        private void ExecuteGenerateRegister(object obj)
        {
            if (OriginalList == null || OriginalList.Count == 0)
            {
                // The application's own modal message window reports the empty list, and the
                // method stops without touching the selection.
                new LiftingGear_Windows.Views.frmMessageBox
                {
                    Message = "No data available to generate the register.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "OK",
                    CancelText = ""
                }.ShowDialog();
                return;
            }

            // Validate SelectedCategories and SelectedSubCategory
            var selectedCategory = SelectedCategories?.FirstOrDefault();
            // Only the first selected category counts. The ?. operator and FirstOrDefault both
            // yield null for a null or empty collection, so either case stops at the check below.
            var selectedSubCategoryId = SelectedSubCategory;

            // Only the category is tested here. The subcategory id goes straight to the name
            // lookup, and a name matching none of the four cases reaches the final branch.
            if (selectedCategory == null)
            {
                MessageBox.Show("Please select Category and Subcategory.");
                return;
            }

            // Get subcategory name
            var subCategoryName = GetSubCategoryNameById(selectedSubCategoryId);

            // Matching is exact, case-sensitive string equality on the returned name. The literal
            // "NOT FOUND" is routed to its own register writer like the other three names.
            if (subCategoryName == "Test Item Register")
            {
                ExecuteAddTestRegister(obj);
            }
            else if (subCategoryName == "Visual Items Register")
            {
                ExecuteAddVisualRegister(obj);
            }
            else if (subCategoryName == "NOT FOUND")
            {
                ExecuteAddNotFoundRegister(obj);
            }
            else if (subCategoryName == "Load Test Report")
            {
                ExecuteAddLoadTestRegister(obj);
            }
            else
            {
                // Any other name, including null, ends here without generating anything.
                MessageBox.Show("Unsupported subcategory.");
            }
        }
    }
}
