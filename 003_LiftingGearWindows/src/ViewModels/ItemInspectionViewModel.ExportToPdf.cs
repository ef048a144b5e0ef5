using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.Views;
using Ookii.Dialogs.Wpf;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// ViewModel class responsible for managing the state and behavior of the Item Inspection View.
    /// </summary>
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        // ------------------------------------------------------------------
        #region 💎 iText5 Implementation (Header, Footer, Watermark)
        // ------------------------------------------------------------------

        /// <summary>
        /// Handles header and footer rendering for the certificate.
        /// </summary>
        public partial class CertificateHeaderEvent : PdfPageEventHelper
        {
            private readonly string _logoPath;
            private readonly string _title;
            private readonly JobContextInfo _jobInfo;

            public CertificateHeaderEvent(string logoPath, string title, JobContextInfo jobInfo)
            {
                _logoPath = logoPath;
                _title = title;
                _jobInfo = jobInfo;
            }

            /// <summary>
            /// The logo (when its file exists) and the title above the top margin, then the page
            /// number in the footer.
            /// </summary>
            public override void OnEndPage(PdfWriter writer, iTextSharp.text.Document document)
            {
                var cb = writer.DirectContent;
                if (!string.IsNullOrEmpty(_logoPath) && File.Exists(_logoPath))
                {
                    var logo = iTextSharp.text.Image.GetInstance(_logoPath);
                    logo.ScaleToFit(80f, 40f);
                    logo.SetAbsolutePosition(document.LeftMargin, document.PageSize.Height - 50f);
                    cb.AddImage(logo);
                }
                Font titleFont = FontFactory.GetFont("Helvetica-Bold", 14, BaseColor.Black);
                ColumnText.ShowTextAligned(cb, Element.ALIGN_CENTER, new Phrase(_title, titleFont),
                    document.PageSize.Width / 2, document.PageSize.Height - 40f, 0);
                AddPageFooter(writer, document);
            }

            private void AddPageFooter(PdfWriter writer, iTextSharp.text.Document document)
            {
                var cb = writer.DirectContent;

                Font footerFont = FontFactory.GetFont("Helvetica", 8, BaseColor.GRAY);
                Phrase pageNumber = new Phrase(string.Format("Page {0}", writer.PageNumber), footerFont);

                // The page number's baseline is 10 pt below the bottom margin. With the 50 pt
                // bottom margin used for the certificate, it lands at y = 40, inside the margin
                // area and clear of body content.
                ColumnText.ShowTextAligned(
                    cb,
                    Element.ALIGN_CENTER,
                    pageNumber,
                    (document.PageSize.Width / 2),
                    document.BottomMargin - 10,
                    0
                );
            }
        }

        /// <summary>
        /// Main page event handler for certificate.
        /// </summary>
        public class CertificatePageEvent : PdfPageEventHelper
        {
            private readonly CertificateHeaderEvent _header;
            private readonly CustomWatermarkEventHandler _watermark;

            public CertificatePageEvent(string logoPath, string title)
            {
                _header = new CertificateHeaderEvent(logoPath, title, null);
                _watermark = new CustomWatermarkEventHandler();
            }

            /// <summary>
            /// The watermark is drawn first, and it writes to the under-content layer. The header
            /// and footer therefore sit on top of it, and the diagonal text never covers the page
            /// body.
            /// </summary>
            public override void OnEndPage(PdfWriter writer, iTextSharp.text.Document document)
            {
                // Call Watermark first so it goes behind
                _watermark.OnEndPage(writer, document);

                // Call Header and Footer
                _header.OnEndPage(writer, document);
            }
        }

        /// <summary>
        /// Handles watermark rendering for the certificate.
        /// </summary>
        public class CustomWatermarkEventHandler : PdfPageEventHelper
        {
            public override void OnEndPage(PdfWriter writer, iTextSharp.text.Document document)
            {
                base.OnEndPage(writer, document);

                // DirectContentUnder is painted beneath everything added through the document, so
                // tables and text stay legible over the large gray word.
                PdfContentByte cb = writer.DirectContentUnder;

                Font watermarkFont = new Font(Font.FontFamily.HELVETICA, 100, Font.NORMAL, BaseColor.LIGHT_GRAY);
                Phrase watermark = new Phrase("DRAFT", watermarkFont);

                float width = document.PageSize.Width;
                float height = document.PageSize.Height;

                // The text is centred on the page middle and rotated 45 degrees about that point.
                // On A4 (595 x 842 pt) the anchor is about (297.5, 421).
                float middleX = width / 2;
                float middleY = height / 2;
                float angle = 45;

                ColumnText.ShowTextAligned(cb, Element.ALIGN_CENTER, watermark, middleX, middleY, angle);
            }
        }
        #endregion

        #region Export Pdf Functions  

        // The document, job equipment, progress counts and fonts the certificate header and
        // export write with; the fonts are the test certificate's (ExecuteAddTestPdf).
        private iTextSharp.text.Document doc;
        private System.Collections.Generic.List<JobEquipementModel> equInfo = new System.Collections.Generic.List<JobEquipementModel>();
        private int currentItem;
        private int totalItems;
        private Font bold = FontFactory.GetFont("Helvetica-Bold", 9);
        private Font normal = FontFactory.GetFont("Helvetica", 9);
        private Font titleFont = FontFactory.GetFont("Helvetica-Bold", 13);
        private Font smallBold = FontFactory.GetFont("Helvetica-Bold", 8);
        private Font smallNormal = FontFactory.GetFont("Helvetica", 8);
        private Font subTitleFont = FontFactory.GetFont("Helvetica-Bold", 11);
        private Font labelFont = FontFactory.GetFont("Helvetica-Bold", 9);
        private Font valueFont = FontFactory.GetFont("Helvetica", 9);

        /// <summary>
        /// Generates the custom certificate header with logo and title.
        /// </summary>
        private async Task GenerateCertificateHeader()
        {
            // 1. Centered Logo and Title
            PdfPTable headerTable = new PdfPTable(1)
            {
                WidthPercentage = 100
            };

            PdfPCell logoCell = new PdfPCell()
            {
                Border = iTextSharp.text.Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                PaddingTop = 10
            };

            try
            {
                byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();
                // A null or zero-length logo is skipped. Any failure while loading it is
                // swallowed, so the header is still built, just without the image.
                if (logoBytes != null && logoBytes.Length > 0)
                {
                    iTextSharp.text.Image logo = iTextSharp.text.Image.GetInstance(logoBytes);
                    // ScaleToFit keeps the aspect ratio inside a 120 x 50 pt box. For example, a
                    // 600 x 200 image becomes 120 x 40.
                    logo.ScaleToFit(120f, 50f);
                    logoCell.AddElement(logo);
                    logo = null;
                }
                logoBytes = null;
            }
            catch { }
            headerTable.AddCell(logoCell);

            headerTable.AddCell(new PdfPCell(new Phrase("ROPE ACCESS", titleFont))
            {
                Border = iTextSharp.text.Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                PaddingBottom = 30
            });

            headerTable.AddCell(new PdfPCell(new Phrase("KIT MANIFEST AND INSPECTION RECORD", titleFont))
            {
                Border = iTextSharp.text.Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                PaddingBottom = 10
            });

            doc.Add(headerTable);

            Font headerFont = FontFactory.GetFont("Arial", 9f, Font.BOLD, BaseColor.WHITE);
            BaseColor sectionHeaderColor = new BaseColor(25, 37, 71);

            PdfPTable sectionHeader = new PdfPTable(1)
            {
                WidthPercentage = 100
            };
            sectionHeader.AddCell(new PdfPCell(new Phrase("INSPECTION REPORT DETAILS", headerFont))
            {
                BackgroundColor = sectionHeaderColor,
                HorizontalAlignment = Element.ALIGN_CENTER,
                Padding = 6,
            });
            doc.Add(sectionHeader);

            // 2. First Table Two Columns
            PdfPTable infoTable = new PdfPTable(4)
            {
                WidthPercentage = 100
            };
            // Widths are relative, so label columns get 20% and value columns 30% of the page
            // width.
            infoTable.SetWidths(new float[] { 20f, 30f, 20f, 30f });


            JobContextInfo info = GetJobContextInfo();
            // With an empty or null list, Convert.ToInt32 of a null value yields 0, so the
            // inspector lookup is asked for id 0.
            InspectorInfo insInfo = GetInspectorInfoById(Convert.ToInt32(OriginalList?.FirstOrDefault()?.InspectorId));

            // Left side
            infoTable.AddCell(CreateCellsForInspectionReport("Job Name"));
            infoTable.AddCell(CreateCellsForInspectionReportValue(info.JobDescription));
            infoTable.AddCell(CreateCellsForInspectionReport("Job No"));
            infoTable.AddCell(CreateCellsForInspectionReportValue(info.JobNumber));
            infoTable.AddCell(CreateCellsForInspectionReport("Kit Number"));
            infoTable.AddCell(CreateCellsForInspectionReportValue(info.ModelNo));
            infoTable.AddCell(CreateCellsForInspectionReport("Inspector"));
            infoTable.AddCell(CreateCellsForInspectionReportValue(insInfo?.InspectorName));

            infoTable.AddCell(CreateCellsForInspectionReport("IRATA Number"));
            infoTable.AddCell(CreateCellsForInspectionReportValue(insInfo?.TotaHours.ToString()));
            // Parsing uses the current culture. A missing or unreadable date prints an empty cell
            // instead of throwing, and the output is always day-month-year, for example
            // 05-Mar-2024.
            string issueDate = DateTime.TryParse(info.ReportIssueDate, out var parsedIssueDate)
                ? parsedIssueDate.ToString("dd-MMM-yyyy")
                : string.Empty;
            infoTable.AddCell(CreateCellsForInspectionReport("Date Issued"));
            infoTable.AddCell(CreateCellsForInspectionReportValue(issueDate));

            infoTable.AddCell(CreateCellsForInspectionReport("Inspection Standard"));
            infoTable.AddCell(CreateCellsForInspectionReportValue("IRATA"));

            // Right side
            infoTable.AddCell(CreateCellsForInspectionReport("Received By"));
            infoTable.AddCell(CreateCellsForInspectionReportValue(info.ManagerName));

            infoTable.AddCell(CreateCellsForInspectionReport("Signature"));
            infoTable.AddCell(CreateSignatureCell());

            // New Row for Manager Signature
            infoTable.AddCell(CreateCellsForInspectionReport("Signature"));
            infoTable.AddCell(CreateSignatureManagerCell(info.SingImageManagerBinary));


            infoTable.AddCell(CreateCellsForInspectionReport("Date"));
            // The same empty-cell rule applies, so a bad inspection date never stops the report.
            if (DateTime.TryParse(info.InspectionDate, out var parsedIssueDate1))
            {
                infoTable.AddCell(CreateCellsForInspectionReportValue(parsedIssueDate1.ToString("dd-MMM-yyyy")));
            }
            else // Handle the case where the date string cannot be parsed
            {
                // Add an empty cell or a placeholder if the date is invalid
                infoTable.AddCell(CreateCellsForInspectionReportValue(string.Empty));
            }

            infoTable.AddCell(CreateCellsForInspectionReport("Date"));
            if (DateTime.TryParse(info.InspectionDate, out var parsedIssueDate2))
            {
                infoTable.AddCell(CreateCellsForInspectionReportValue(parsedIssueDate2.ToString("dd-MMM-yyyy")));
            }
            else // Handle the case where the date string cannot be parsed
            {
                // Add an empty cell or a placeholder if the date is invalid
                infoTable.AddCell(CreateCellsForInspectionReportValue(string.Empty));
            }
            doc.Add(infoTable);
            doc.Add(new Paragraph("\n"));

            // =============================
            // 3️⃣ Second Table — Main Items
            // =============================
            int col = 6;
            // The relative widths add up to 100, so Description takes 30% of the row and each of
            // the other columns takes 10 or 15%.
            float[] colWidthMain = { 10f, 15f, 15f, 30f, 15f, 15f };

            // Fetch dynamic info
            FetchDataDetails details = new FetchDataDetailsSession().GetDetail();

            // Get dynamic list
            var list = ApplyDateFilterToList(OriginalList);

            // ⭐ CRUCIAL: Set progress for items
            int total = list.Count;
            // The counter is local to this method, so the bar runs from 0 to 100 over the manifest
            // rows alone.
            int itemsProcessed = 0;

            // HeaderRows = 1 repeats the column headings on every page the table spills onto.
            // SplitLate = false lets a tall row begin on the current page and split, instead of
            // jumping whole to the next page.
            PdfPTable tblMain1 = new PdfPTable(col)
            {
                WidthPercentage = 100,
                HeaderRows = 1, // Repeat the specified header rows on new pages
                SplitLate = false,
                SplitRows = true
            };
            tblMain1.SetWidths(colWidthMain);

            String[] headersMain = { "Quantity", "Item Type", "Manufacturer", "Description", "Serial No.", "Condition" };
            var headerBgColor = new BaseColor(25, 37, 71);
            var tableHeaderFont = FontFactory.GetFont("Arial", 8, Font.BOLD, BaseColor.WHITE);

            foreach (string h in headersMain)
            {
                var cell = CreateCell(h, tableHeaderFont, 1);
                cell.BackgroundColor = headerBgColor;
                cell.Border = Rectangle.BOX;
                tblMain1.AddCell(cell);
            }

            for (int i = 0; i < total; i++)
            {
                var dr = list[i];

                tblMain1.AddCell(CreateCellForRegister(dr.Quantity, smallNormal));
                tblMain1.AddCell(CreateCellForRegister(dr.ItemTypeName, smallNormal));
                tblMain1.AddCell(CreateCellForRegister(dr.ManufactureName, smallNormal));
                tblMain1.AddCell(CreateCellForRegister(dr.Description, smallNormal));
                tblMain1.AddCell(CreateCellForRegister(dr.SerialNo, smallNormal));
                tblMain1.AddCell(CreateCellForRegister(dr.Condition, smallNormal));

                // ⭐ Increment progress for each item
                itemsProcessed++;
                // The percentage is computed in double and then truncated, so 3 of 8 items gives
                // 37. When the list is empty the loop never runs, so there is no division by zero.
                // Invoke blocks this thread until the UI thread has applied the value.
                progressBar.Dispatcher.Invoke(() => progressBar.Progress = (int)((double)itemsProcessed * 100 / total));
            }

            doc.Add(tblMain1);

            doc.Add(new Paragraph("\n"));

            // =============================
            // 4️⃣ Tables — REASSIGNMENT
            // =============================

            // Fourth table for couple of rows
            // A. Create the Title Table
            PdfPTable eitherExecutedTable = new PdfPTable(1);

            // A. Create the SPAN Cell (Title) - Restoring the separation title
            eitherExecutedTable.AddCell(new PdfPCell(new Phrase("KIT REASSIGNMENT", titleFont))
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                PaddingBottom = 5
            });
            doc.Add(eitherExecutedTable);
            // B. FIRST TABLE — 4 columns (Has headers + potential data rows)
            float[] colWidth2 = { 20f, 20f, 30f, 30f };
            // This table uses the same paging rules as the item table, so headings repeat when
            // reassignment rows run across pages.
            PdfPTable tbl2 = new PdfPTable(4)
            {
                WidthPercentage = 100,
                HeaderRows = 1, // Repeat the specified header rows on new pages
                SplitLate = false,
                SplitRows = true
            };
            tbl2.SetWidths(colWidth2);

            // headers
            String[] headers2 = { "Date", "Returned By", "Equipment Details", "Description" };

            foreach (string h in headers2)
            {
                var cell = CreateCell(h, tableHeaderFont, 1);
                cell.BackgroundColor = headerBgColor;
                cell.Border = Rectangle.BOX;
                tbl2.AddCell(cell);
            }

            // When equInfo has no entries, only the heading row is printed.
            foreach (var equipment in equInfo)
            {

                tbl2.AddCell(CreateCellForRegister(DateTime.TryParse(equipment.DeliveryDate, out var parseDeliveryDate) ? parseDeliveryDate.ToString("dd-MMM-yyyy") : string.Empty, smallNormal));
                tbl2.AddCell(CreateCellForRegister(equipment.PersonalName, smallNormal));
                // The three parts are joined as Asset/Serial/Category. A null part becomes an
                // empty segment, so the slashes still appear.
                tbl2.AddCell(CreateCellForRegister(equipment.AssetName + "/" + equipment.SerialNumber + "/" + equipment.Category, smallNormal));
                tbl2.AddCell(CreateCellForRegister(equipment.Description, smallNormal));

            }
            doc.Add(tbl2);

            // =============================
            // 5️⃣ FOOTER (Standard Template Footer)
            // =============================
            PdfPTable footer = new PdfPTable(1)
            {
                WidthPercentage = 100,
                HorizontalAlignment = Element.ALIGN_CENTER
            };
            PdfPCell footerCell = new PdfPCell(new Phrase(reportFooter, normal))
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER, // Ensure horizontal centering
                VerticalAlignment = Element.ALIGN_BOTTOM, // Ensure vertical containment
                PaddingTop = 20
            };
            footer.AddCell(footerCell);
            doc.Add(footer);
        }

        private PdfPCell CreateCellsForInspectionReport(string text)
        {
            return new PdfPCell(new Phrase(text, bold))
            {
                Padding = 5
            };
        }

        private PdfPCell CreateCellsForInspectionReportValue(string text)
        {
            // A null value prints as an empty cell, so a missing field never throws here.
            return new PdfPCell(new Phrase(text ?? "", normal))
            {
                Padding = 5
            };
        }

        #endregion

        /// <summary>
        /// Exports the inspection data to a PDF certificate.
        /// </summary>
        private void ExportToPdf()
        {
            // A document with no pages fails to close; the message is the other writers' own.
            if (OriginalList == null || ApplyDateFilterToList(OriginalList).Count == 0)
            {
                MessageBox.Show("No Data Found.");
                return;
            }

            // 1. Create dialog
            VistaSaveFileDialog dialog = new VistaSaveFileDialog
            {
                Filter = "PDF file (*.pdf)|*.pdf",
                FileName = "InspectionCertificate.pdf"
            };

            // ShowDialog returns a nullable bool. Cancelling or closing the dialog (false or null)
            // leaves without creating a file or showing the progress bar.
            if (dialog.ShowDialog() != true) return;

            string filePath = dialog.FileName;
            progressBar ??= new frmProgressBar();
            progressBar.Show();

            // Execute all PDF logic in Task.Run
            Task.Run(() =>
            {
                // FileMode.Create overwrites an existing file of the same name. FileShare.None
                // keeps other processes out of the file until the stream is closed.
                using (FileStream fs = new FileStream(
                    filePath,
                    System.IO.FileMode.Create,
                    FileAccess.Write,
                    FileShare.None))
                {
                    // Use iTextSharp.text.Document
                    iTextSharp.text.Document doc = new iTextSharp.text.Document(PageSize.A4, 40, 40, 80, 50);
                    // The writer must be bound to the stream before Open, and the page event must
                    // be set before Open so it also fires for the first page.
                    PdfWriter writer = PdfWriter.GetInstance(doc, fs);

                    // Watermark Event
                    writer.PageEvent = new CustomWatermarkEventHandler();

                    doc.Open();

                    // 2. Logo from DB
                    iTextSharp.text.Image logo = null;
                    // A logo that cannot be read is logged, and the certificates are still
                    // produced without it.
                    try
                    {
                        byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();

                        if (logoBytes != null && logoBytes.Length > 0)
                        {
                            logo = iTextSharp.text.Image.GetInstance(logoBytes);
                            logo.ScaleToFit(100f, 40f);
                            // The absolute position puts the logo's lower-left corner 30 pt below
                            // the top margin. On A4 that is x = 40, y = 842 - 80 - 30 = 732.
                            // Re-adding it on each page stamps it at that spot on every
                            // certificate.
                            logo.SetAbsolutePosition(doc.LeftMargin, doc.PageSize.Height - doc.TopMargin - 30);
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonMethods.LogError(ex.Message, "PDF Logo Load", false);
                    }

                    var list = ApplyDateFilterToList(OriginalList);
                    currentItem = 0;
                    totalItems = list.Count;

                    // Each item that passes the date filter gets its own certificate.
                    foreach (var item in list)
                    {
                        if (OriginalList.IndexOf(item) > 0)
                        {
                            // Each certificate after the first starts on a fresh page, so
                            // certificates do not share a page.
                            doc.NewPage();
                        }

                        // Show Logo
                        if (logo != null)
                            doc.Add(logo);

                        doc.Add(new Paragraph("\n"));

                        // 1. CERTIFICATE HEADING
                        PdfPTable certificateHeader = new PdfPTable(1)
                        {
                            WidthPercentage = 100,
                        };
                        PdfPCell headerCell = new PdfPCell
                        {
                            Border = Rectangle.NO_BORDER,
                            Padding = 10,
                            HorizontalAlignment = Element.ALIGN_CENTER
                        };

                        headerCell.AddElement(new Paragraph("CERTIFICATE", titleFont)
                        {
                            Alignment = Element.ALIGN_CENTER
                        });

                        headerCell.AddElement(new Paragraph("Of Test & Thorough Examination of Lifting Gears / Appliance", subTitleFont)
                        {
                            Alignment = Element.ALIGN_CENTER
                        });

                        certificateHeader.AddCell(headerCell);
                        doc.Add(certificateHeader);
                        doc.Add(new Paragraph("\n"));

                        // 2. Update Bar
                        PdfPTable cbTableUpDate = new PdfPTable(1)
                        {
                            WidthPercentage = 100
                        };
                        PdfPCell cellUpDate = new PdfPCell
                        {
                            Border = Rectangle.TOP_BORDER,
                            BorderWidthTop = 2f,
                            FixedHeight = 10
                        };
                        cbTableUpDate.AddCell(cellUpDate);
                        doc.Add(cbTableUpDate);
                        doc.Add(new Paragraph("\n"));

                        // 3. Information Table
                        PdfPTable infoTable = new PdfPTable(6)
                        {
                            WidthPercentage = 100
                        };
                        infoTable.SetWidths(new float[] { 15f, 20f, 15f, 15f, 15f, 20f });

                        // The job context is read for every item, so all certificates in one
                        // export carry the same job, client and location data.
                        var info = GetJobContextInfo();
                        var insInfo = GetInspectorInfoById(item.InspectorId);

                        // --- REST OF TABLE CONTENT ---
                        infoTable.AddCell(CreateInfoLabelCell("Test Certificate No.:"));
                        infoTable.AddCell(CreateInfoValueCell(item.TestCertNum));
                        infoTable.AddCell(CreateInfoLabelCell("Job No.:"));
                        infoTable.AddCell(CreateInfoValueCell(info.JobNumber));
                        infoTable.AddCell(CreateInfoLabelCell("Print Date:"));
                        infoTable.AddCell(CreateInfoValueCell(DateTime.Now.ToString("dd-MMM-yyyy")));

                        infoTable.AddCell(CreateInfoLabelCell("Name & Address of the Owner:"));
                        infoTable.AddCell(CreateInfoValueCell(info.ClientName, 2));
                        infoTable.AddCell(CreateInfoLabelCell("Manufacturer or Supplier:"));
                        infoTable.AddCell(CreateInfoValueCell(item.ManufactureName, 2));

                        infoTable.AddCell(CreateInfoLabelCell("Place of Inspection:"));
                        infoTable.AddCell(CreateInfoValueCell(info.RigLocation, 2));
                        infoTable.AddCell(CreateInfoLabelCell("Inspection Standard:"));
                        infoTable.AddCell(CreateInfoValueCell(item.StandardName, 2));

                        doc.Add(infoTable);

                        // Tested Asset Details
                        PdfPTable additionalTable = new PdfPTable(6)
                        {
                            WidthPercentage = 100,
                            SpacingBefore = 20
                        };

                        string[] headers = { "Serial / ID No.", "Qty", "Description", "Location", "SWL/Gross Weight", "Proof Load" };
                        foreach (var header in headers)
                        {
                            additionalTable.AddCell(new PdfPCell(new Phrase(header, smallBold))
                            {
                                HorizontalAlignment = Element.ALIGN_CENTER,
                                VerticalAlignment = Element.ALIGN_MIDDLE,
                                BackgroundColor = BaseColor.LIGHT_GRAY,
                                Padding = 10,
                                BorderWidth = 1f,
                                BorderColor = BaseColor.BLACK
                            });
                        }

                        additionalTable.AddCell(new PdfPCell(new Phrase(TextOrNA(item.SerialNo), normal)) { Padding = 10, HorizontalAlignment = Element.ALIGN_CENTER, BorderWidth = 1f, BorderColor = BaseColor.BLACK });
                        // A null quantity prints as "NA" rather than an empty cell.
                        additionalTable.AddCell(new PdfPCell(new Phrase(item.Quantity?.ToString() ?? "NA", normal)) { Padding = 10, HorizontalAlignment = Element.ALIGN_CENTER, BorderWidth = 1f, BorderColor = BaseColor.BLACK });
                        additionalTable.AddCell(new PdfPCell(new Phrase(TextOrNA(item.ItemTypeName + " / " + item.Description), normal)) { Padding = 10, HorizontalAlignment = Element.ALIGN_LEFT, BorderWidth = 1f, BorderColor = BaseColor.BLACK });
                        additionalTable.AddCell(new PdfPCell(new Phrase(TextOrNA(item.LocationName), normal)) { Padding = 10, HorizontalAlignment = Element.ALIGN_LEFT, BorderWidth = 1f, BorderColor = BaseColor.BLACK });
                        additionalTable.AddCell(new PdfPCell(new Phrase(TextOrNA(item.SafeLoad?.ToString()), normal)) { Padding = 10, HorizontalAlignment = Element.ALIGN_CENTER, BorderWidth = 1f, BorderColor = BaseColor.BLACK });
                        additionalTable.AddCell(new PdfPCell(new Phrase(TextOrNA(item.ProofLoad?.ToString()), normal)) { Padding = 10, HorizontalAlignment = Element.ALIGN_CENTER, BorderWidth = 1f, BorderColor = BaseColor.BLACK });

                        doc.Add(additionalTable);

                        // Test Results
                        PdfPTable resultsTable = new PdfPTable(3)
                        {
                            WidthPercentage = 100,
                            SpacingBefore = 20
                        };

                        AddCellWithBorderAndBg(resultsTable, "Date of Load Test", bold);
                        AddCellWithBorderAndBg(resultsTable, "Status:", bold);
                        AddCellWithBorderAndBg(resultsTable, "Color Code:", bold);

                        AddCellWithBorder(resultsTable, TextOrNA(item.InspectDate), normal);
                        AddCellWithBorder(resultsTable, TextOrNA(item.Result), normal);
                        AddCellWithBorder(resultsTable, TextOrNA(info.CertifiedEquipmentColor), normal);

                        doc.Add(resultsTable);
                        doc.Add(new Paragraph("\n"));

                        // BIG TABLE — Full Information
                        PdfPTable testTable = new PdfPTable(2)
                        {
                            WidthPercentage = 100
                        };
                        testTable.SetWidths(new float[] { 70f, 30f });

                        PdfPCell cell1 = new PdfPCell()
                        {
                            Padding = 8,
                            Border = Rectangle.BOX
                        };

                        cell1.AddElement(new Paragraph("Name & Qualification:", labelFont)
                        {
                            SpacingAfter = 4
                        });
                        cell1.AddElement(new Paragraph($"{insInfo?.InspectorName}\n{insInfo?.Qualification}", valueFont));
                        testTable.AddCell(cell1);

                        // CELL 2: Signature
                        PdfPCell cell2 = new PdfPCell()
                        {
                            Padding = 8,
                            Border = Rectangle.BOX,
                            HorizontalAlignment = Element.ALIGN_CENTER,
                            VerticalAlignment = Element.ALIGN_MIDDLE
                        };

                        // The signature image is used only when one exists. Otherwise the word
                        // "Signature" marks where it would go.
                        if (insInfo?.SingImageBinary != null)
                        {
                            iTextSharp.text.Image singImg = iTextSharp.text.Image.GetInstance(insInfo.SingImageBinary);
                            singImg.ScaleToFit(120f, 60f);
                            singImg.Alignment = Element.ALIGN_CENTER;
                            cell2.AddElement(singImg);
                        }
                        else
                        {
                            cell2.AddElement(new Paragraph("Signature", valueFont)
                            {
                                Alignment = Element.ALIGN_CENTER
                            });
                        }

                        testTable.AddCell(cell2);
                        doc.Add(testTable);
                        doc.Add(new Paragraph("\n"));

                        // Footer
                        PdfPTable footerTable = new PdfPTable(1)
                        {
                            WidthPercentage = 100
                        };
                        PdfPCell footerCell = new PdfPCell()
                        {
                            Border = Rectangle.BOX,
                            Padding = 8
                        };
                        footerCell.AddElement(new Paragraph(reportFooter, valueFont));
                        footerTable.AddCell(footerCell);
                        doc.Add(footerTable);

                        // The certificates written out of the filtered list's count.
                        currentItem++;
                        // Progress updated on the UI thread
                        int progressValue = (int)((double)currentItem * 100 / totalItems);
                        Application.Current.Dispatcher.Invoke(() => progressBar.Progress = progressValue);
                    }
                    // The document is closed first so iText writes the trailer while the stream is
                    // still open. The using block disposes the stream again afterwards.
                    doc.Close();
                    writer.Close();
                    fs.Close();

                }

            }).ContinueWith(t =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    progressBar.Hide();
                });

                // Flatten merges nested aggregate exceptions into one, so the logged message
                // covers every failure raised while writing.
                if (t.IsFaulted && t.Exception != null)
                {
                    CommonMethods.LogError(t.Exception.Flatten().Message, "PDF Creation Failed!", false);
                    System.Windows.MessageBox.Show("PDF creation failed! Please see logs for details.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    System.Windows.MessageBox.Show("PDF created successfully!", "Success", MessageBoxButton.OK);
                }
            });
        }

        // Helpers for cell creation
        private PdfPCell CreateInfoLabelCell(string text, int colspan = 1)
        {
            PdfPCell cell = new PdfPCell(new Phrase(text, labelFont))
            {
                Colspan = colspan,
                Padding = 6,
                BackgroundColor = BaseColor.LIGHT_GRAY,
                VerticalAlignment = Element.ALIGN_MIDDLE
            };
            return cell;
        }

        private PdfPCell CreateInfoValueCell(string text, int colspan = 1)
        {
            PdfPCell cell = new PdfPCell(new Phrase(text, valueFont))
            {
                Colspan = colspan,
                Padding = 6,
                VerticalAlignment = Element.ALIGN_MIDDLE
            };
            return cell;
        }

        #region CA Request
        // Another version's corrective-action request (ContextData, CAWorkingData, Running and a
        // full-screen modal exist nowhere); nothing calls it, so it stays out of the build.
#if CA_REQUEST_OTHER_VERSION
        /// <summary>
        /// Corrective Action request.
        /// </summary>
        /// <param name="item"></param>
        private void ExecuteCARequest(ItemInspectionDataModel item)
        {
            // The popup flag is cleared on every path, including the early return and the error
            // path.
            item.IsCorrectivePopupOpen = false;

            // Items flagged with PastDate = 1 cannot get a new corrective action, and nothing else
            // happens for them.
            if (item.PastDate == 1)
            {
                ModernMessageBox.Show("A corrective action cannot be raised. \n\nYou may update it but cannot raise a new one.",
                                    "Warning",
                                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            try
            {
                // Both events go to one local handler, which unsubscribes itself from both. Each
                // opening therefore adds one pair of handlers, and the first back or save removes
                // them.
                DetailViewModel.CAViewModel.OnBackPressed += HandleBackPressed;
                DetailViewModel.CAViewModel.OnSaved += HandleBackPressed;

                // A new request is seeded from the current job context and this item's result. An
                // existing request is rebuilt from the stored working data and its saved problems.
                if (!item.IsCARequest)
                {
                    DetailViewModel.CAViewModel.ClearData();


                    DetailViewModel.CAViewModel.ContextData = new ContextData
                    {
                        ClientName = Running.CurrentContexts.JobInfo.ClientName,
                        EquipmentCertificateColor = Running.CurrentContexts.JobInfo.CertifiedEquipmentColor,
                        ModelNumber = Running.CurrentContexts.JobInfo.ModelNo,
                        ReportInspectDate = Running.CurrentContexts.JobInfo.ReportIssueDate,
                        Result = item.Result,
                        RigLocation = Running.CurrentContexts.JobInfo.RigLocation,
                        Standard = item.StandardName,
                        ItemName = item.ItemTypeName + " / " + item.Description,
                    };
                    ModernMessageBox.Show("A Corrective Action form is required to document the findings from this inspection.",
                                        "Required Documentation",
                                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    CAWorkingData cAWorkingData = new CAWorkingDataSession().GetDetail();
                    DetailViewModel.CAViewModel.ContextData = new ContextData()
                    {
                        ClientName = cAWorkingData.ClientName,
                        EquipmentCertificateColor = cAWorkingData.EquipmentCertificateColor,
                        ModelNumber = cAWorkingData.ModelNumber,
                        ReportInspectDate = cAWorkingData.ReportInspectDate,
                        Result = cAWorkingData.Result,
                        RigLocation = cAWorkingData.RigLocation,
                        Standard = cAWorkingData.Standard,
                        ItemName = cAWorkingData.ItemName,
                    };

                    // A null certificate id converts to 0 here.
                    DetailViewModel.CAViewModel.LoadSelectedProblemsByCertificateId(Convert.ToInt32(item.CertificateId));
                }


                // The modal opens only when the setup above finished without an exception. If
                // setup throws, the message and log entry replace it.
                _mainViewModel.OpenFullScreenModal(DetailViewModel.CAViewModel);

            }
            catch (Exception ex)
            {
                ModernMessageBox.Show("An error occurred while processing the data. Please check the logs for more information.",
                                        "Error",
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                CommonMethods.LogError(ex.Message, "Corrective Action Process Failed!", false);
            }

            // Handles the back pressed event for the CA view, closing the popup and unsubscribing from events.
            void HandleBackPressed(object sender, System.EventArgs e)
            {
                // This runs on either back or save, so both paths close the popup and detach the
                // handler.
                item.IsCorrectivePopupOpen = false;

                DetailViewModel.CAViewModel.OnBackPressed -= HandleBackPressed;
                DetailViewModel.CAViewModel.OnSaved -= HandleBackPressed;
            }
        }
#endif
        #endregion

    }
}
