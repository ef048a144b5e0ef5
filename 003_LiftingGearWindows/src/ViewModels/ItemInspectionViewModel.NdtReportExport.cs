/*
 * Builds PDF inspection reports with iTextSharp from the items in OriginalList, one item per A4
 * page, in two layouts: a general NDT report (ExportToPDF) and a liquid penetrant report
 * (ExportLiquidPenetrantToPdf). Each export runs on a worker thread, writes straight to the path
 * it is given, and fetches job data from GetJobContextInfo and inspector data from
 * GetInspectorInfoById for every item. It stacks PdfPTable blocks down the page and ends each page
 * with the reportFooter text. Progress is reset to zero, then pushed to the UI thread after each
 * page. Neither export throws: each returns Success, or logs the exception and returns its
 * message.
 */
using LiftingGear_Windows.Views;
using System;
using System.Threading.Tasks;
using System.Windows;
using LiftingGear_Windows.DataModel;
using iTextSharp.text.pdf;
using LiftingGear_Windows.Classes;
using iTextSharp.text;
using Paragraph = iTextSharp.text.Paragraph;
using Phrase = iTextSharp.text.Phrase;
using Image = iTextSharp.text.Image;
using Rectangle = iTextSharp.text.Rectangle;
using System.Net;
using System.IO;
using System.Windows.Media.Effects;
using System.ComponentModel;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        #region Report footer text
        /// <summary>
        /// Footer text shared by both exports and printed at the bottom of every page. The first
        /// layout uses 7 pt text and the liquid penetrant layout uses 8 pt. Because the field is
        /// public and writable, a change made before an export shows up in that export's footers.
        /// </summary>
        public string reportFooter = "The Information presented in this UT Report reflects the findings of the NDT Technician / Company at the time and date of inspection";
        #endregion
        #region Export To PDF
        /// <summary>
        /// Writes one page per item in OriginalList to the file at Path, then returns Success or
        /// the exception message. The caller should check the returned string, because failures are
        /// logged here and never rethrown.
        /// </summary>
        public async Task<string> ExportToPDF(string Path)
        {
            // The whole build runs on a thread-pool thread so the UI thread stays free. That is
            // why every progress update below goes through Application.Current.Dispatcher.
            return await Task.Run(async () =>
            {
                try
                {
                    string pdfFilePath = Path;

                    // FileMode.Create truncates any existing file at this path. The FileStream
                    // must stay open until doc.Close has written the PDF trailer, which is why
                    // Close is called inside this using block.
                    using (FileStream fs = new FileStream(pdfFilePath, FileMode.Create))
                    {
                        // This Document constructor takes only the page size, so iTextSharp's
                        // default margins apply. The liquid penetrant export passes explicit,
                        // narrower margins instead.
                        Document doc = new Document(PageSize.A4);
                        PdfWriter writer = PdfWriter.GetInstance(doc, fs);
                        // Open must be called before any Add or NewPage. Every table below is
                        // added after this point.
                        doc.Open();

                        // Fonts
                        iTextSharp.text.Font titleFont = FontFactory.GetFont("Arial", 18f, iTextSharp.text.Font.BOLD);
                        // The 18 pt and 13 pt fonts are created alongside the others, but only
                        // headerFont and valueFont appear in the table cells below.
                        iTextSharp.text.Font headerFont2 = FontFactory.GetFont("Arial", 13f, iTextSharp.text.Font.BOLD);
                        iTextSharp.text.Font headerFont = FontFactory.GetFont("Arial", 9f, iTextSharp.text.Font.BOLD);
                        iTextSharp.text.Font valueFont = FontFactory.GetFont("Arial", 7f, iTextSharp.text.Font.NORMAL);
                        iTextSharp.text.Font valueFont5 = FontFactory.GetFont("Arial", 8f, iTextSharp.text.Font.NORMAL);
                        // This light grey is the same RGB 240,240,240 that HeaderCell uses, so
                        // shaded header cells look alike across the tables.
                        BaseColor lightGrey = new BaseColor(240, 240, 240);
                        BaseColor borderColor = BaseColor.BLACK;

                        // Sets the progress bar to 0 before the loop. This runs on the dispatcher
                        // and skips the update if the progress window is null.
                        ProgressBarStatusChanges(0);
                        // TotalItems is read once and is used only as the divisor for the
                        // percentage. If the list is empty, the loop body never runs, so no
                        // division by zero happens.
                        int TotalItems = OriginalList.Count;
                        int CurrentItem = 0;
                        int ProgressValue = 0;

                        foreach (var item in OriginalList)
                        {
                            // The first item has index 0 and goes on the page opened by doc.Open.
                            // Every later item starts a new page, so each page holds one item.
                            if (OriginalList.IndexOf(item) > 0)
                            {
                                doc.NewPage();
                            }

                            // This four-column grid of equal 25 % widths is rebuilt for every
                            // item, so rows from one page never carry over to the next.
                            PdfPTable infoTable = new PdfPTable(4) { WidthPercentage = 100 };
                            infoTable.SetWidths(new float[] { 25f, 25f, 25f, 25f });

                            // This local function captures the current infoTable. Each call adds
                            // exactly four cells (label, value, label, value), which fills one
                            // complete row of the four-column table.
                            void AddInfoRow(string label1, string value1, string label2, string value2)
                            {
                                infoTable.AddCell(new PdfPCell(new Phrase(label1, headerFont)) { Padding = 4 });
                                infoTable.AddCell(new PdfPCell(new Phrase(value1, valueFont)) { Padding = 4 });
                                infoTable.AddCell(new PdfPCell(new Phrase(label2, headerFont)) { Padding = 4 });
                                infoTable.AddCell(new PdfPCell(new Phrase(value2, valueFont)) { Padding = 4 });
                            }


                            // Job data is fetched again for each item, and the inspector is looked
                            // up by the item's InspectorId. The inspector may be null, which is
                            // why every use of it below goes through ?.
                            JobContextInfo jobDetails = GetJobContextInfo();
                            InspectorInfo inspectInfo = GetInspectorInfoById(item.InspectorId);

                            string formattedDate;
                            // DateTime.TryParse uses the current culture. A parsable value is
                            // reformatted as day, abbreviated month, four-digit year. A blank
                            // value prints as NA, and any other unparsable text prints unchanged.
                            if (DateTime.TryParse(item.InspectDate, out DateTime parsedDate))
                                formattedDate = parsedDate.ToString("dd-MMM-yyyy");
                            else
                                formattedDate = string.IsNullOrWhiteSpace(item.InspectDate) ? "NA" : item.InspectDate;

                            // Both the Project No. and the Report No. cells are filled from
                            // jobDetails.JobNumber.
                            AddInfoRow("Project No.", TextOrNA(jobDetails.JobNumber),
                                       "Report No.", TextOrNA(jobDetails.JobNumber));

                            AddInfoRow("Client", TextOrNA(jobDetails.ClientName),
                                       "Date of Inspection", TextOrNA(formattedDate));

                            AddInfoRow("Installation", TextOrNA(item.Installation),
                                       "Reference Procedure", TextOrNA(item.TestProcedureNumber));

                            AddInfoRow("White Contrast Paint batch#", TextOrNA(item.BatchNumber),
                                       "Acceptance Criteria", TextOrNA(item.AcceptCriteria));

                            AddInfoRow("Black Magnatic Ink", TextOrNA(item.BatchNo),
                                       "Light Intensity", TextOrNA(item.LightIntensity));

                            AddInfoRow("Cleaner, Batch No.", TextOrNA(item.CleanerBatchNo),
                                       "Light Meter, S/N", TextOrNA(item.LightMeterSN));

                            AddInfoRow($"Drawing Reference ", TextOrNA(item.DrawingRefNo),
                                       "Surface Condition ", TextOrNA(item.Condition));

                            // Seven AddInfoRow calls give a 4×7 grid with no incomplete row. An
                            // incomplete last row would be left out of the table by iTextSharp.
                            doc.Add(infoTable);

                            //==============================================================
                            // TECHNIQUE & DETECTION MEDIA
                            //==============================================================
                            PdfPTable techniqueTable = new PdfPTable(2) { WidthPercentage = 100 };
                            // Two equal columns: the first row holds the two shaded captions and
                            // the second row holds the option tables, because cells fill left to
                            // right.
                            techniqueTable.SetWidths(new float[] { 50f, 50f });

                            // HorizontalAlignment = 1 is iTextSharp's ALIGN_CENTER, so the caption
                            // is centred over its column.
                            PdfPCell techBgCell = new PdfPCell(new Phrase("Technique", headerFont))
                            {
                                BackgroundColor = lightGrey,
                                Padding = 8,
                                BorderWidth = 0.5f,
                                BorderColor = borderColor,
                                HorizontalAlignment = 1
                            };

                            PdfPCell mediaBgCell = new PdfPCell(new Phrase("Detection Media", headerFont))
                            {
                                BackgroundColor = lightGrey,
                                Padding = 8,
                                BorderWidth = 0.5f,
                                BorderColor = borderColor,
                                HorizontalAlignment = 1
                            };
                            PdfPCell techCell = new PdfPCell
                            {
                                Padding = 8,
                                BorderWidth = 0.5f,
                                BorderColor = borderColor
                            };

                            PdfPCell techCell1 = new PdfPCell
                            {
                                Padding = 8,
                                BorderWidth = 0.5f,
                                BorderColor = borderColor
                            };

                            // A blank Technique gives an empty array, so CreateOptionsTable
                            // returns a table with no rows and the cell under the caption stays
                            // empty. A non-blank value gives exactly one ticked entry.
                            string[] techValues = string.IsNullOrWhiteSpace(item.Technique)
                                ? new string[] { }
                                : new string[] { item.Technique };

                            string[] mediaValues = string.IsNullOrWhiteSpace(item.DetectionMedia)
                                ? new string[] { }
                                : new string[] { item.DetectionMedia };

                            // Add rich table to Technique cell
                            techCell.AddElement(CreateOptionsTable(techValues));

                            // Add rich table to Media cell
                            techCell1.AddElement(CreateOptionsTable(mediaValues));

                            // Added in this order, the four cells form two rows: captions on top,
                            // contents below.
                            techniqueTable.AddCell(techBgCell);
                            techniqueTable.AddCell(mediaBgCell);
                            techniqueTable.AddCell(techCell);
                            techniqueTable.AddCell(techCell1);

                            doc.Add(techniqueTable);


                            //==============================================================
                            // ITEM DETAILS TABLE
                            //==============================================================
                            PdfPTable itemTable = new PdfPTable(3) { WidthPercentage = 100 };
                            // Three columns at 30/50/20 % of the page width: three header cells,
                            // then one row of values for the current item.
                            itemTable.SetWidths(new float[] { 30f, 50f, 20f });

                            itemTable.AddCell(HeaderCell("Item ID"));
                            itemTable.AddCell(HeaderCell("Item Description"));
                            itemTable.AddCell(HeaderCell("Accept/Reject"));

                            // Each value passes through TextOrNA, so a missing serial number,
                            // description or result prints as NA instead of leaving the cell
                            // empty.
                            itemTable.AddCell(ValueCell(TextOrNA(item.SerialNo)));
                            itemTable.AddCell(ValueCell(TextOrNA(item.Description)));
                            itemTable.AddCell(ValueCell(TextOrNA(item.Result)));
                            doc.Add(itemTable);

                            //==============================================================
                            // INSPECTION COMMENTS
                            //==============================================================
                            PdfPTable commentTable = new PdfPTable(1) { WidthPercentage = 100 };
                            commentTable.SetWidths(new float[] { 100f });

                            // The comment block is a single column: a shaded caption row followed
                            // by the item's Comments.
                            commentTable.AddCell(new PdfPCell(new Phrase("Inspection Result / Remarks", headerFont))
                            {
                                BackgroundColor = lightGrey,
                                Padding = 8,
                                BorderWidth = 0.5f,
                                BorderColor = borderColor
                            });

                            // A long comment wraps inside this cell, and the cell grows in height
                            // to fit it.
                            commentTable.AddCell(new PdfPCell(new Phrase(TextOrNA(item.Comments), valueFont))
                            {
                                Padding = 8,
                                BorderWidth = 0.5f,
                                BorderColor = borderColor
                            });

                            doc.Add(commentTable);


                            //==============================================================
                            // SIGNATURE BOXES
                            //==============================================================
                            PdfPTable signTable = new PdfPTable(2) { WidthPercentage = 100 };
                            // signTable receives four cells, filling left to right, so it lays out
                            // as two rows. Row one holds the Inspected By and Approved By boxes.
                            // Row two holds the sign-and-date table and the employer box.
                            signTable.SetWidths(new float[] { 50f, 50f });

                            // Border = 15 combines all four sides (top 1, bottom 2, left 4, right
                            // 8), so each quadrant is fully boxed. If no inspector is found, the
                            // name prints as NA.
                            signTable.AddCell(new PdfPCell(InspectorBox("Inspected By:",TextOrNA(inspectInfo?.InspectorName), "NDT Level II", "")) { Border = 15, Padding = 5f });
                            // The approver's name and date are left blank so they can be written
                            // by hand on the printed page.
                            signTable.AddCell(new PdfPCell(InspectorBox("Approved By:", "", "NDT Level III", "")) { Border = 15, Padding = 5f });

                            PdfPTable signTable1 = new PdfPTable(2) { WidthPercentage = 100 };
                            // An inner two-column table at 30/70: the label sits on the left and a
                            // borderless area at least 60 pt high sits on the right for the
                            // signature image.
                            signTable1.SetWidths(new float[] { 30f, 70f });

                            // Left label cell
                            PdfPCell leftCell = new PdfPCell(new Phrase("Sign & Date:", headerFont))
                            {
                                Border = 0,                     // NO BORDER
                                Padding = 5f,
                                VerticalAlignment = Element.ALIGN_MIDDLE,
                            };

                            signTable1.AddCell(leftCell);

                            // Right signature = simple white box
                            PdfPCell signCellOld = new PdfPCell
                            {
                                Border = 0,         // ⭐ NO BORDER
                                Padding = 5f,
                                MinimumHeight = 60
                            };

                            // Signature
                            string inspSignUrlold = inspectInfo?.SignatureUrl?.Replace("\\", "/");
                            // The normalised SignatureUrl only decides whether to try adding an
                            // image. The image itself is built from the stored SingImageBinary
                            // bytes.
                            if (!string.IsNullOrWhiteSpace(inspSignUrlold))
                            {
                                try
                                {
                                    // Any failure to decode the bytes is swallowed, and the
                                    // signature area is left blank without a placeholder.
                                    Image inspSignImgold = Image.GetInstance(inspectInfo.SingImageBinary);
                                    // ScaleToFit keeps the aspect ratio within 120×60 pt. A
                                    // 600×200 image becomes 120×40, limited by its width.
                                    inspSignImgold.ScaleToFit(120f, 60f);
                                    inspSignImgold.Alignment = Image.ALIGN_RIGHT;
                                    signCellOld.AddElement(inspSignImgold);
                                }
                                catch { }
                            }

                            // Add right cell into table
                            signTable1.AddCell(signCellOld);

                            // FINAL OUTER BORDER
                            signTable.AddCell(new PdfPCell(signTable1) { Border = 15, Padding = 5f });
                            // The employer box fills the fourth quadrant. The level and date rows
                            // are empty strings, so only the title and the company address show.
                            signTable.AddCell(new PdfPCell(InspectorBox("Name & Address of the Employer:", TextOrNA(jobDetails.CompanyAddress), "", "")) { Border = 15, Padding = 5f });

                            doc.Add(signTable);
                            // A single full-width boxed cell that holds the footer disclaimer. It
                            // is added after the signatures on every page.
                            PdfPTable footerTable = new PdfPTable(1) { WidthPercentage = 100 };

                            PdfPCell footerCell = new PdfPCell
                            {
                                Border = 15,
                                Padding = 8f
                            };

                            // The footer uses the 7 pt valueFont.
                            footerCell.AddElement(new Paragraph($"{reportFooter}",valueFont));
                            footerTable.AddCell(footerCell);
                            doc.Add(footerTable);

                            // The percentage is rounded down by the int cast. With 3 items, the
                            // updates are 33, 66, then 100, so the bar reaches 100 only after the
                            // last page.
                            CurrentItem++;
                            ProgressValue = (int)((CurrentItem * 100.0) / TotalItems);
                            // Dispatcher.Invoke is synchronous, so the worker waits for each UI
                            // update before it starts the next page.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Progress = ProgressValue;
                            });
                        }
                        // Close writes the PDF trailer. It must run before the FileStream is
                        // disposed at the end of the using block, or the file is left incomplete.
                        doc.Close();
                    }
                    // This is reached only if every page was built and the document was closed
                    // without an exception.
                    return "Success";
                }
                catch (Exception ex)
                {
                    // Only the message is logged and returned. The stack trace goes no further
                    // than this catch.
                    CommonMethods.LogError(ex.Message, "Item Inspection ExportToPDF");
                    return ex.Message;
                }
            });
        }
        #endregion

        #region Export True AS PDF
        /// <summary>
        /// Writes the liquid penetrant layout to Path, one page per item in OriginalList. Like
        /// ExportToPDF, it returns Success or the exception message instead of throwing.
        /// </summary>
        public async Task<string> ExportLiquidPenetrantToPdf(string Path)
        {
            return await Task.Run(async () =>
            {
                try
                {
                    string pdfFilePath = Path;
                    using (FileStream fs = new FileStream(pdfFilePath, FileMode.Create))
                    {
                        // Margins are set to 15 pt left and right and 20 pt top and bottom, which
                        // leaves more room for this layout's many small-font rows.
                        Document doc = new Document(PageSize.A4, 15, 15, 20, 20);
                        PdfWriter writer = PdfWriter.GetInstance(doc, fs);
                        doc.Open();

                        // Fonts
                        iTextSharp.text.Font bold = FontFactory.GetFont("Arial", 7.5f, iTextSharp.text.Font.BOLD);
                        // Most text on this page uses 7.5 pt bold or normal. The 7 pt valueFont is
                        // used only for signature placeholders, and the 8 pt valueFont5 for the
                        // footer.
                        iTextSharp.text.Font normal = FontFactory.GetFont("Arial", 7.5f, iTextSharp.text.Font.NORMAL);
                        iTextSharp.text.Font heading = FontFactory.GetFont("Arial", 12, iTextSharp.text.Font.BOLD);
                        iTextSharp.text.Font valueFont = FontFactory.GetFont("Arial", 7f, iTextSharp.text.Font.NORMAL);
                        iTextSharp.text.Font valueFont5 = FontFactory.GetFont("Arial", 8f, iTextSharp.text.Font.NORMAL);

                        ProgressBarStatusChanges(0);
                        int TotalItems = OriginalList.Count;
                        int CurrentItem = 0;
                        int ProgressValue = 0;

                        // A flag decides when to start a new page: the first item uses the page
                        // opened by doc.Open, and each later item gets a new page.
                        bool isFirstItem = true;

                        foreach (var item in OriginalList)
                        {
                            if (!isFirstItem)
                            {
                                doc.NewPage();
                            }
                            isFirstItem = false;

                            //-----------------------------------------------
                            // 1️⃣ TOP HEADER TABLE (PROJECT DETAILS)
                            //-----------------------------------------------
                            PdfPTable t1 = new PdfPTable(2) { WidthPercentage = 100 };
                            // The top band splits 70/30. The left block holds customer, rig,
                            // location and PO, and the right block holds job number and report
                            // date.
                            t1.SetWidths(new float[] { 70f, 30f });


                            JobContextInfo jobDetails = GetJobContextInfo();
                            InspectorInfo inspectInfo = GetInspectorInfoById(item.InspectorId);

                            // Left Block
                            PdfPTable leftTable = new PdfPTable(2) { WidthPercentage = 100 };
                            leftTable.SetWidths(new float[] { 35f, 65f });

                            // This local function adds a borderless label cell and a value cell,
                            // which is one full row of the two-column leftTable.
                            void AddLeftRow(string label, string value)
                            {
                                leftTable.AddCell(new PdfPCell(new Phrase(label, bold)) { Border = 0 });
                                leftTable.AddCell(new PdfPCell(new Phrase(value, normal)) { Border = 0 });
                            }

                            AddLeftRow("CUSTOMER:", SafeText(jobDetails.ClientName));
                            AddLeftRow("PROJECT/RIG:", SafeText(jobDetails.RigName));
                            AddLeftRow("LOCATION:", SafeText(item.LocationName));
                            AddLeftRow("PO NO:", SafeText(jobDetails.PoNumber));

                            // leftTable is wrapped in a padded cell so the inner rows are
                            // borderless while the outer band keeps its border.
                            PdfPCell leftCell = new PdfPCell(leftTable) { Padding = 5 };

                            // Right Block
                            PdfPTable rightTable = new PdfPTable(2) { WidthPercentage = 100 };
                            rightTable.SetWidths(new float[] { 45f, 55f });

                            void AddRightRow(string label, string value)
                            {
                                rightTable.AddCell(new PdfPCell(new Phrase(label, bold)) { Border = 0 });
                                rightTable.AddCell(new PdfPCell(new Phrase(value, normal)) { Border = 0 });
                            }

                            AddRightRow("JOB NO:", SafeText(jobDetails.JobNumber));
                            // The report date is the moment of export, not the inspection date. A
                            // re-export therefore shows a new report date, while the inspection
                            // date below stays as stored.
                            AddRightRow("DATE OF REPORT:", SafeText(DateTime.Now.ToString("dd-MMM-yyyy")));

                            PdfPCell rightCell = new PdfPCell(rightTable) { Padding = 5 };

                            // Add both blocks
                            t1.AddCell(leftCell);
                            t1.AddCell(rightCell);

                            doc.Add(t1);

                            //------------------------------------------------
                            // 2️⃣ ITEM TYPE / ASSET BAR
                            //------------------------------------------------
                            PdfPTable t2 = new PdfPTable(2) { WidthPercentage = 100 };
                            t2.SetWidths(new float[] { 70f, 30f });

                            // AddElement puts the cell into composite mode, so the empty Phrase
                            // passed to the constructor is replaced by the chunks added next.
                            PdfPCell cellA = new PdfPCell(new Phrase()) { Padding = 6 };
                            cellA.AddElement(new Chunk("Item Type / Description: ", bold));
                            cellA.AddElement(new Chunk(SafeText(item.Description), normal));

                            PdfPCell cellB = new PdfPCell(new Phrase()) { Padding = 6 };
                            cellB.AddElement(new Chunk("Asset ID: ", bold));
                            cellB.AddElement(new Chunk(SafeText(item.AssetID), normal));

                            t2.AddCell(cellA);
                            t2.AddCell(cellB);

                            doc.Add(t2);

                            //------------------------------------------------
                            // 3️⃣ MATERIAL INFO TABLE
                            //------------------------------------------------
                            PdfPTable t3 = new PdfPTable(4) { WidthPercentage = 100 };
                            // Four equal columns, each row made of two label/value pairs. The six
                            // pairs below fill three complete rows.
                            t3.SetWidths(new float[] { 25f, 25f, 25f, 25f });

                            t3.AddCell(new PdfPCell(new Phrase("MATERIAL:", bold)) { Padding = 5 });
                            t3.AddCell(new PdfPCell(new Phrase(SafeText(item.Material), normal)) { Padding = 5 });

                            t3.AddCell(new PdfPCell(new Phrase("Surface Condition:", bold)) { Padding = 5 });
                            t3.AddCell(new PdfPCell(new Phrase(SafeText(item.Condition), normal)) { Padding = 5 });

                            t3.AddCell(new PdfPCell(new Phrase("Test Temperature:", bold)) { Padding = 5 });
                            t3.AddCell(new PdfPCell(new Phrase(SafeText(item.Temperature), normal)) { Padding = 5 });

                           
                            t3.AddCell(new PdfPCell(new Phrase("Inspection Date:", bold)) { Padding = 5 });
                            string formattedDate;
                            // The same date rule as in ExportToPDF: a parsable date is
                            // reformatted, blank becomes NA, and anything else is printed as
                            // entered.
                            if (DateTime.TryParse(item.InspectDate, out DateTime parsedDate))
                                formattedDate = parsedDate.ToString("dd-MMM-yyyy");
                            else
                                formattedDate = string.IsNullOrWhiteSpace(item.InspectDate) ? "NA" : item.InspectDate;

                            t3.AddCell(new PdfPCell(new Phrase(formattedDate, normal)) { Padding = 5 });

                            t3.AddCell(new PdfPCell(new Phrase("Illumination:", bold)) { Padding = 5 });
                            t3.AddCell(new PdfPCell(new Phrase(SafeText(item.LightIntensity), normal)) { Padding = 5 });

                            t3.AddCell(new PdfPCell(new Phrase("Serial Number:", bold)) { Padding = 5 });
                            t3.AddCell(new PdfPCell(new Phrase(SafeText(item.SerialNo), normal)) { Padding = 5 });

                            doc.Add(t3);

                            //------------------------------------------------
                            // 5️⃣ NDT METHOD HEADER
                            //------------------------------------------------
                            PdfPTable t5 = new PdfPTable(1) { WidthPercentage = 100 };
                            // A one-cell, centred 12 pt heading that separates the item data from
                            // the consumables block.
                            PdfPCell ndtCell = new PdfPCell(new Phrase("Liquid Penetrant Test", heading))
                            {
                                HorizontalAlignment = Element.ALIGN_CENTER,
                                Padding = 8
                            };

                            t5.AddCell(ndtCell);
                            doc.Add(t5);

                            // ==========================
                            // LPT CONSUMABLES TABLE
                            // ==========================
                            PdfPTable lptTable = new PdfPTable(5)
                            {
                                WidthPercentage = 100
                            };
                            // Five equal columns. The three value cells with Rowspan = 3 fill
                            // columns 1–3 of rows 2–4, so the label/value pairs that follow fall
                            // into columns 4–5 beside them.
                            lptTable.SetWidths(new float[] { 20, 20, 20, 20, 20 });

                            // Header Row
                            lptTable.AddCell(new PdfPCell(new Phrase("Consumables", bold)) { Padding = 5 });
                            lptTable.AddCell(new PdfPCell(new Phrase("Make/Type", bold)) { Padding = 5 });
                            lptTable.AddCell(new PdfPCell(new Phrase("Batch No.", bold)) { Padding = 5 });
                            lptTable.AddCell(new PdfPCell(new Phrase("Surface preparations", bold)) { Padding = 5 });
                            // This value completes row 1 in column 5, beside the Surface
                            // preparations label, before the consumable values start row 2.
                            lptTable.AddCell(new PdfPCell(new Phrase(SafeText(item.Preperation), normal)) { Padding = 5 });
                            // Starts row 2. The consumable name, make/type and batch number each
                            // span rows 2–4 and are vertically centred.
                            lptTable.AddCell(new PdfPCell(new Phrase(SafeText(item.Consumables), normal)) { Padding = 5 ,Rowspan = 3,VerticalAlignment = Element.ALIGN_MIDDLE});
                            lptTable.AddCell(new PdfPCell(new Phrase(SafeText(item.MakeType), normal)) { Padding = 5, Rowspan = 3, VerticalAlignment = Element.ALIGN_MIDDLE });
                            lptTable.AddCell(new PdfPCell(new Phrase(SafeText(item.BatchNumber), normal)) { Padding = 5, Rowspan = 3, VerticalAlignment = Element.ALIGN_MIDDLE });

                            // Row 2, columns 4–5.
                            lptTable.AddCell(new PdfPCell(new Phrase("Dwell Time", bold)) { Padding = 5 });
                            lptTable.AddCell(new PdfPCell(new Phrase(SafeText(item.DwellTime), normal)) { Padding = 5 });

                            // Rows 3 and 4: each label/value pair lands in columns 4–5, because
                            // columns 1–3 are still occupied by the spanning cells. This gives
                            // exactly four complete rows.
                            lptTable.AddCell(new PdfPCell(new Phrase("Excess Penetrant Removal Method", bold)) { Padding = 5 });
                            lptTable.AddCell(new PdfPCell(new Phrase(SafeText(item.RemovalMethod), normal)) { Padding = 5 });
                            lptTable.AddCell(new PdfPCell(new Phrase("Developing time", bold)) { Padding = 5 });
                            lptTable.AddCell(new PdfPCell(new Phrase(SafeText(item.DevTime), normal)) { Padding = 5 });
                            doc.Add(lptTable);

                            // ==========================
                            // BOTTOM INFO ROWS
                            // ==========================
                            PdfPTable bottomTable = new PdfPTable(1)
                            {
                                WidthPercentage = 100
                            };

                            // Each bottom row is a single cell with a bold caption chunk followed
                            // by a normal-weight value chunk in one Phrase, so both sit on the
                            // same line.
                            Phrase p1 = new Phrase();
                            p1.Add(new Chunk("Procedure No.: ", bold));
                            p1.Add(new Chunk(SafeText(item.TestProcedureNumber), normal));

                            bottomTable.AddCell(new PdfPCell(p1) { Padding = 5 });

                            Phrase p2 = new Phrase();
                            p2.Add(new Chunk("Technique: ", bold));
                            p2.Add(new Chunk(SafeText(item.Technique), normal));

                            bottomTable.AddCell(new PdfPCell(p2) { Padding = 5 });

                            Phrase p3 = new Phrase();
                            // Other and Scope of work always print NA; no item field is read for
                            // them.
                            p3.Add(new Chunk("Other: ", bold));
                            p3.Add(new Chunk("NA", normal));

                            bottomTable.AddCell(new PdfPCell(p3) { Padding = 5 });

                            Phrase p4 = new Phrase();
                            p4.Add(new Chunk("Scope of work: ", bold));
                            p4.Add(new Chunk("NA", normal));

                            bottomTable.AddCell(new PdfPCell(p4) { Padding = 5 });

                            doc.Add(bottomTable);

                            // ==========================
                            // DRAWING / COMMENTS
                            // ==========================
                            PdfPTable drawingTable = new PdfPTable(1)
                            {
                                WidthPercentage = 100
                            };

                            // The DRAWING row holds only its caption. The comments row under it is
                            // at least 40 pt high, even when the comment is short or NA.
                            drawingTable.AddCell(new PdfPCell(new Phrase("DRAWING", bold)) { Padding = 5 });

                            Phrase p5 = new Phrase();
                            p5.Add(new Chunk("Comments: ", bold));
                            p5.Add(new Chunk(SafeText(item.Comments), normal));

                            drawingTable.AddCell(new PdfPCell(p5) { Padding = 5, MinimumHeight = 40 });

                            doc.Add(drawingTable);

                            // ==========================
                            // RESULT ROW
                            // ==========================
                            PdfPTable resultTable = new PdfPTable(1)
                            {
                                WidthPercentage = 100
                            };

                            Phrase p6 = new Phrase();
                            p6.Add(new Chunk("Result: ", bold));
                            p6.Add(new Chunk(SafeText(item.Result), normal));

                            resultTable.AddCell(new PdfPCell(p6) { Padding = 5 });

                            doc.Add(resultTable);

                            // ==========================
                            // PERSONNEL INFO (2 COLUMNS)
                            // ==========================

                            PdfPTable personnelTable = new PdfPTable(2)
                            {
                                WidthPercentage = 100
                            };
                            // Two equal columns: the technician's details on the left and the
                            // client representative's details on the right, each a nested
                            // single-column table.
                            personnelTable.SetWidths(new float[] { 50, 50 });

                            // LEFT COLUMN — TECHNICIAN INFO
                            PdfPTable leftInspTable = new PdfPTable(1);
                            leftInspTable.WidthPercentage = 100;

                            PdfPCell leftInspCell = new PdfPCell()
                            {
                                Padding = 5,
                                Border = PdfPCell.BOX
                            };

                            Phrase p8 = new Phrase();
                            p8.Add(new Chunk("Technician: ", bold));
                            // A missing inspector prints Not assigned here, where the first layout
                            // prints NA.
                            if (inspectInfo != null)
                            {
                                p8.Add(new Chunk($"{SafeText(inspectInfo.InspectorName)}", normal));
                            }
                            else
                            {
                                p8.Add(new Chunk("Not assigned", normal));
                            }


                            leftInspCell.AddElement(p8);
                            leftInspTable.AddCell(leftInspCell);

                            // Signature Image
                            if (inspectInfo != null && !string.IsNullOrWhiteSpace(inspectInfo.SignatureUrl))
                            {
                                bool imageLoaded = false;

                                try
                                {
                                    // As in the first layout, the URL only gates the attempt and
                                    // the image comes from SingImageBinary. A decode failure
                                    // leaves imageLoaded false.
                                    iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(inspectInfo.SingImageBinary);
                                    img.ScaleToFit(120f, 60f);
                                    img.Alignment = Element.ALIGN_CENTER;
                                    // Wrapping the image in its own cell with MinimumHeight 80
                                    // keeps the signature row the same height as the placeholder
                                    // row.
                                    PdfPCell imgCell = new PdfPCell(img)
                                    {
                                        Border = PdfPCell.BOX,
                                        HorizontalAlignment = Element.ALIGN_CENTER,
                                        VerticalAlignment = Element.ALIGN_MIDDLE,
                                        MinimumHeight = 80,
                                        Padding = 5
                                    };
                                    leftInspTable.AddCell(imgCell);
                                    imageLoaded = true;
                                }
                                catch { /* image read failed */ }

                                // If image was declared but failed to load → show placeholder
                                if (!imageLoaded)
                                {
                                    // The placeholder appears when decoding fails, even though a
                                    // URL was set.
                                    PdfPCell fallbackCell = new PdfPCell(new Phrase("Signature Not Available", valueFont))
                                    {
                                        Border = PdfPCell.BOX,
                                        HorizontalAlignment = Element.ALIGN_CENTER,
                                        VerticalAlignment = Element.ALIGN_MIDDLE,
                                        MinimumHeight = 80,
                                        Padding = 5
                                    };
                                    leftInspTable.AddCell(fallbackCell);
                                }
                            }
                            else
                            {
                                // No URL at all → show placeholder
                                PdfPCell fallbackCell = new PdfPCell(new Phrase("Signature Not Available", valueFont))
                                {
                                    Border = PdfPCell.BOX,
                                    HorizontalAlignment = Element.ALIGN_CENTER,
                                    VerticalAlignment = Element.ALIGN_MIDDLE,
                                    MinimumHeight = 80,
                                    Padding = 5
                                };
                                leftInspTable.AddCell(fallbackCell);
                            }
                            // Cert no
                            PdfPCell leftInspCell2 = new PdfPCell()
                            {
                                Padding = 5,
                                Border = PdfPCell.BOX
                            };

                            Phrase p9 = new Phrase();
                            p9.Add(new Chunk("ASNT Level II Cert. No.: ", bold));
                            // The certificate number comes from the item (TestCertNum), not from
                            // the inspector record.
                            p9.Add(new Chunk($"{SafeText(item.TestCertNum)}", normal));
                            leftInspCell2.AddElement(p9);
                            leftInspTable.AddCell(leftInspCell2);

                            // Cert validity
                            PdfPCell leftInspCell3 = new PdfPCell()
                            {
                                Padding = 5,
                                Border = PdfPCell.BOX
                            };
                            Phrase p10 = new Phrase();
                            p10.Add(new Chunk("ASNT Level II Cert. Validity: ", bold));
                            // Validity always prints NA; no field is read for it.
                            p10.Add(new Chunk($"NA", normal));
                            leftInspCell3.AddElement(p10);
                            leftInspTable.AddCell(leftInspCell3);
                            personnelTable.AddCell(new PdfPCell(leftInspTable) { Border = PdfPCell.BOX });
                            // RIGHT COLUMN — CLIENTS REP
                            PdfPTable rightClientTable = new PdfPTable(1);

                            // The right column has five boxed rows: today's date, the client rep's
                            // name, the signature, then Position and Date with labels only.
                            PdfPCell rightClientCell = new PdfPCell();
                            rightClientCell.AddElement(new Phrase(new Chunk("Date: ", bold)));
                            rightClientCell.AddElement(new Phrase(DateTime.Now.ToString("dd-MMM-yyyy"), normal));
                            rightClientCell.Padding = 5;
                            rightClientCell.Border = PdfPCell.BOX;

                            rightClientTable.AddCell(rightClientCell);

                            PdfPCell rightClientCell1 = new PdfPCell();
                            rightClientCell1.AddElement(new Phrase(new Chunk("Client’s Rep: ", bold)));
                            rightClientCell1.AddElement(new Phrase($"{SafeText(jobDetails.ClientRepName)}", normal));
                            rightClientCell1.Padding = 5;
                            rightClientCell1.Border = PdfPCell.BOX;

                            rightClientTable.AddCell(rightClientCell1);

                            PdfPCell rightClientCell2 = new PdfPCell();
                            rightClientCell2.Padding = 5;
                            rightClientCell2.Border = PdfPCell.BOX;
                            rightClientCell2.AddElement(new Phrase(new Chunk("Sign: ", bold)));
                            // Signature Image
                            string clientRepSignUrl = jobDetails.ClientRepSignatureUrl?.Replace("\\", "/");

                            // When no internet connection is reported, the Sign cell keeps only
                            // its label, with neither an image nor a placeholder.
                            if (InternetChecker.CheckForInternetConnection())
                            {
                                if (!string.IsNullOrWhiteSpace(clientRepSignUrl))
                                {
                                    try
                                    {
                                        byte[] imageBytes;

                                        // An absolute URI is downloaded with WebClient. Any other
                                        // value is read as a local file path. Either way the bytes
                                        // are decoded from a MemoryStream.
                                        if (Uri.IsWellFormedUriString(clientRepSignUrl, UriKind.Absolute))
                                        {
                                            using (WebClient wc = new WebClient())
                                                imageBytes = wc.DownloadData(clientRepSignUrl);
                                        }
                                        else
                                        {
                                            imageBytes = File.ReadAllBytes(clientRepSignUrl);
                                        }

                                        using (MemoryStream ms = new MemoryStream(imageBytes))
                                        {
                                            Image clientRepSignImg = Image.GetInstance(ms);
                                            // Scaled to fit within 130×60 pt with the aspect ratio
                                            // kept. A 260×60 image becomes 130×30.
                                            clientRepSignImg.ScaleToFit(130f, 60f);
                                            clientRepSignImg.Alignment = Element.ALIGN_CENTER;
                                            rightClientCell2.AddElement(clientRepSignImg);
                                        }
                                    }
                                    catch
                                    {
                                        // Any failure in downloading, reading or decoding falls
                                        // back to the placeholder text, so the export carries on.
                                        rightClientCell2.AddElement(new Phrase("Signature Not Available", normal));
                                    }
                                }
                                else
                                {
                                    rightClientCell2.AddElement(new Phrase("Signature Not Available", normal));


                                }
                            }
                            // The Sign cell is added in every case, so the right column keeps its
                            // five-row shape.
                            rightClientTable.AddCell(rightClientCell2);

                            PdfPCell rightClientCell3 = new PdfPCell();
                            rightClientCell3.AddElement(new Phrase(new Chunk("Position: ", bold)));
                            rightClientCell3.Padding = 5;
                            rightClientCell3.Border = PdfPCell.BOX;

                            rightClientTable.AddCell(rightClientCell3);

                            PdfPCell rightClientCell4 = new PdfPCell();
                            rightClientCell4.AddElement(new Phrase(new Chunk("Date: ", bold)));
                            rightClientCell4.Padding = 5;
                            rightClientCell4.Border = PdfPCell.BOX;

                            rightClientTable.AddCell(rightClientCell4);

                            personnelTable.AddCell(new PdfPCell(rightClientTable) { Border = PdfPCell.BOX });
                            doc.Add(personnelTable);

                            PdfPTable footerTable = new PdfPTable(1) { WidthPercentage = 100 };

                            PdfPCell footerCell = new PdfPCell
                            {
                                Border = 15,
                                Padding = 8f
                            };

                            // This footer uses valueFont5 (8 pt), one point larger than the first
                            // layout's footer.
                            footerCell.AddElement(new Paragraph($"{reportFooter}", valueFont5));
                            footerTable.AddCell(footerCell);
                            doc.Add(footerTable);

                            CurrentItem++;
                            // The same rounded-down percentage as the first export: with 4 items,
                            // the updates are 25, 50, 75 and 100.
                            ProgressValue = (int)((CurrentItem * 100.0) / TotalItems);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Progress = ProgressValue;
                            });
                        }
                        // Closing the document before the stream is disposed is what makes the
                        // file a complete PDF.
                        doc.Close();
                    }
                    return "Success";
                }
                catch (Exception ex)
                {
                    
                    // Failures in this export are logged under their own context label, and the
                    // message is returned to the caller.
                    CommonMethods.LogError(ex.Message, "Item Inspection ExportTrueToPDF");
                    
                    return ex.Message;

                }
            });
        }
        #endregion

        #region Report cells
        /// <summary>
        /// Null or blank text prints as "NA".
        /// </summary>
        private static string SafeText(string value) => TextOrNA(value);

        /// <summary>
        /// Creates a shaded, padded header cell in 9 pt bold Arial. A new font object is fetched on
        /// every call.
        /// </summary>
        private static PdfPCell HeaderCell(string text)
        {
            return new PdfPCell(new Phrase(text, FontFactory.GetFont("Arial", 9f, iTextSharp.text.Font.BOLD)))
            {
                BackgroundColor = new BaseColor(240, 240, 240),
                Padding = 5
            };
        }

        /// <summary>
        /// Creates a plain value cell in 8 pt Arial with 5 pt padding. The text should already have
        /// passed through TextOrNA, because an empty string renders as a blank cell.
        /// </summary>
        private static PdfPCell ValueCell(string text)
        {
            return new PdfPCell(new Phrase(text, FontFactory.GetFont("Arial", 8f, iTextSharp.text.Font.NORMAL))) { Padding = 5 };
        }

        /// <summary>
        /// A signature box: the title, the name, the qualification level and the date.
        /// </summary>
        private static PdfPTable InspectorBox(string title, string name, string level, string date)
        {
            // The box is one column with four borderless rows. Empty strings still produce rows,
            // so every box has the same height. Each call shown passes an empty date.
            var bold = FontFactory.GetFont("Arial", 8f, iTextSharp.text.Font.BOLD);
            var normal = FontFactory.GetFont("Arial", 8f, iTextSharp.text.Font.NORMAL);
            PdfPTable box = new PdfPTable(1) { WidthPercentage = 100 };
            box.AddCell(new PdfPCell(new Phrase(title, bold)) { Border = 0 });
            box.AddCell(new PdfPCell(new Phrase(name, normal)) { Border = 0 });
            box.AddCell(new PdfPCell(new Phrase(level, normal)) { Border = 0 });
            box.AddCell(new PdfPCell(new Phrase(date, normal)) { Border = 0 });
            return box;
        }

        /// <summary>
        /// One ticked box per option; no options gives an empty table.
        /// </summary>
        private static PdfPTable CreateOptionsTable(string[] options)
        {
            // Each option adds two cells, a tick mark (10 %) and its text (90 %), so the
            // two-column table never has an incomplete row. An empty array returns a table with no
            // rows.
            var normal = FontFactory.GetFont("Arial", 8f, iTextSharp.text.Font.NORMAL);
            PdfPTable table = new PdfPTable(2) { WidthPercentage = 100 };
            table.SetWidths(new float[] { 10f, 90f });
            foreach (var option in options)
            {
                table.AddCell(new PdfPCell(new Phrase("☑", normal)) { Border = 0, Padding = 2 });
                table.AddCell(new PdfPCell(new Phrase(TextOrNA(option), normal)) { Border = 0, Padding = 2 });
            }
            return table;
        }

        /// <summary>
        /// Sets the progress window's value on the UI thread; the exports run on a worker thread.
        /// </summary>
        private void ProgressBarStatusChanges(int progress)
        {
            // The null check covers exports started while no progress window is set. Invoke blocks
            // until the UI thread has applied the value.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (progressBar != null)
                    progressBar.Progress = progress;
            });
        }
        #endregion
    }
}
