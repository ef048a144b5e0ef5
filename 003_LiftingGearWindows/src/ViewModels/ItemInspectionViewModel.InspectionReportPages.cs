/*
 * Renders one report page per inspected item into an already open iTextSharp Document.
 * AddInspectionPages walks OriginalList, looks up each item's inspector, then calls the section
 * builders in a fixed order: job header, item details grid, description and observation, comments,
 * result, and signature footer. After each item it pushes a percentage to the progress window
 * through the WPF dispatcher. The fonts and colours arrive from the caller, partly bundled in a
 * ReportCellStyle, and TextOrNA turns every blank value into "NA". The footer loads the technician
 * signature from the inspector's stored binary and the client signature from a URL or a file, and
 * prints a fallback text when an image can't be loaded.
 */
using System;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.UserControls;
using LiftingGear_Windows.ViewModels;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.IO.Compression;
using Newtonsoft.Json;
using NLog;
using LiftingGear_Windows.Classes;
using Ookii.Dialogs.Wpf;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Data.SQLite;
using System.Windows.Shapes;
using LiftingGear_Windows.Views;

using Path = System.IO.Path;
using Font = iTextSharp.text.Font;
using PdfPCell = iTextSharp.text.pdf.PdfPCell;
using PdfPTable = iTextSharp.text.pdf.PdfPTable;
using Phrase = iTextSharp.text.Phrase;
using Rectangle = iTextSharp.text.Rectangle;
using Image = iTextSharp.text.Image;
using JobContextInfo = LiftingGear_Windows.Classes.JobContextInfo;
using InspectorInfo = LiftingGear_Windows.Classes.InspectorInfo;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        // ========== CELL HELPER METHODS ==========

        private sealed class ReportCellStyle
        {
            /// <summary>
            /// Public fields that the caller fills before using the factory methods; each factory
            /// method reads them at call time, so a null font or colour here reaches every cell
            /// built afterwards.
            /// </summary>
            public Font headerFont;
            public BaseColor lightGrey;
            public BaseColor borderColor;
            public Font valueFont;

            // Cell factory for checkbox-style table cells with options
            internal PdfPTable CreateCheckboxColumn(string[] options)
            {
                // The tick box takes a narrow 10% column and the option text takes the other 90%,
                // giving one row per option; a null options array throws on the Length check.
                var table = new PdfPTable(2) { WidthPercentage = 100 };
                table.SetWidths(new float[] { 10, 90 });

                // An empty option list still yields one row, a box followed by "NA", so the table
                // is never empty; for example, two options give four cells in two rows.
                if (options.Length == 0)
                {
                    table.AddCell(new PdfPCell(new Phrase("☐", valueFont)) { Border = 0, Padding = 2 });
                    table.AddCell(new PdfPCell(new Phrase("NA", valueFont)) { Border = 0, Padding = 2 });
                }
                else
                {
                    foreach (var option in options)
                    {
                        table.AddCell(new PdfPCell(new Phrase("☐", valueFont)) { Border = 0, Padding = 2 });
                        // Blank option strings print as "NA", the same as the empty-list case.
                        table.AddCell(new PdfPCell(new Phrase(ItemInspectionViewModel.TextOrNA(option), valueFont)) { Border = 0, Padding = 2 });
                    }
                }
                return table;
            }

            /// <summary>
            /// Grey centred header cell with 8-point padding and a thin 0.5 border in the shared
            /// border colour.
            /// </summary>
            internal PdfPCell CreateHeaderCell(string text)
                => new PdfPCell(new Phrase(text, headerFont))
                {
                    BackgroundColor = lightGrey,
                    Padding = 8,
                    BorderWidth = 0.5f,
                    BorderColor = borderColor,
                    HorizontalAlignment = Element.ALIGN_CENTER
                };

            /// <summary>
            /// Same layout as the header cell but with no background and the value font, so header
            /// and value cells line up in a grid.
            /// </summary>
            internal PdfPCell CreateValueCell(string text)
                => new PdfPCell(new Phrase(text, valueFont))
                {
                    Padding = 8,
                    BorderWidth = 0.5f,
                    BorderColor = borderColor,
                    HorizontalAlignment = Element.ALIGN_CENTER
                };

            /// <summary>
            /// Two borderless label/value rows in a 35/65 split; the labels use the header font and
            /// the values use the value font.
            /// </summary>
            internal PdfPTable BuildDataTable(string heading1, string value1, string heading2, string value2)
            {
                var table = new PdfPTable(2) { WidthPercentage = 100 };
                table.SetWidths(new float[] { 35, 65 });
                table.AddCell(new PdfPCell(new Phrase(heading1, headerFont)) { Border = 0, Padding = 4 });
                table.AddCell(new PdfPCell(new Phrase(value1, valueFont)) { Border = 0, Padding = 4 });
                table.AddCell(new PdfPCell(new Phrase(heading2, headerFont)) { Border = 0, Padding = 4 });
                table.AddCell(new PdfPCell(new Phrase(value2, valueFont)) { Border = 0, Padding = 4 });
                return table;
            }
        }

        // ========== HELPER METHODS FOR THE REPORT PAGES ==========

        /// <summary>
        /// Adds one report page per inspected item and updates the progress bar
        /// </summary>
        private void AddInspectionPages(
            Document doc,
            JobContextInfo info,
            Font heading,
            Font bold,
            Font normal,
            ReportCellStyle style,
            Font footerFont,
            LiftingGear_Windows.Views.frmProgressBar progressBar,
            int currentItem,
            int totalItems)
        {
            // The caller passes currentItem and totalItems. The loop increments its own copy of
            // currentItem, so the caller's counter is left unchanged.
            foreach (ItemInspectionDataModel item in OriginalList)
            {
                // The first item goes on the page the document is already on, and each later item
                // starts a new page, so sections from different items never share a page.
                if (OriginalList.IndexOf(item) > 0)
                {
                    doc.NewPage();
                }

                // The inspector is looked up per item because each item can have its own
                // inspector; without a matching inspector the footer prints NA and no signature.
                InspectorInfo inspector =
                    GetInspectorInfoById(item.InspectorId);

                // The builders must run in this order because each one appends to the document
                // flow directly below the previous one.
                BuildInfoSection(doc, info, item, heading, bold, normal);
                BuildItemInfoSection(doc, item, style);
                BuildDescriptionSection(doc, item, bold, normal);
                BuildCommentsSection(doc, item, bold, normal);
                BuildResultSection(doc, item, bold, normal);

                BuildFooterSection(
                    doc,
                    item,
                    info,
                    inspector,
                    bold,
                    normal,
                    style.valueFont,
                    footerFont);

                // The counter is incremented before the percentage is computed. For example, with
                // currentItem 0 and totalItems 4, the first pass reports 25 and the fourth pass
                // reports 100.
                currentItem++;
                // The d suffix makes the multiplication and division use doubles before the cast
                // truncates; 1 of 3 gives 33.33, which becomes 33.
                int progressValue = (int)((currentItem * 100d) / totalItems);
                // The progress bar is a WPF control, so the assignment is marshalled to its
                // dispatcher thread; Invoke blocks until the UI thread has applied the value.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    progressBar.Progress = progressValue;
                });
            }
        }

        /// <summary>
        /// Builds the PDF header with JOB INFORMATION and the testing details heading
        /// </summary>
        private void BuildInfoSection(
            Document doc,
            JobContextInfo info,
            ItemInspectionDataModel item,
            Font heading,
            Font bold,
            Font normal)
        {
            // A 60/40 outer table holds two nested tables as single cells: customer details on the
            // left and job references on the right.
            PdfPTable infoTable = new PdfPTable(2) { WidthPercentage = 100 };
            infoTable.SetWidths(new float[] { 60f, 40f });

            // LEFT COLUMN TABLE

            var leftTable = new PdfPTable(2)
            {
                WidthPercentage = 100
            };

            leftTable.SetWidths(new float[] { 35f, 65f });

            // Local helper that closes over leftTable and adds one borderless bold-label and
            // normal-value row per call.
            void AddLeftRow(string label, string value)
            {
                leftTable.AddCell(new PdfPCell(new Phrase(label, bold)) { Border = 0 });
                leftTable.AddCell(new PdfPCell(new Phrase(value, normal)) { Border = 0 });
            }

            AddLeftRow("CUSTOMER:", TextOrNA(info.ClientName));
            AddLeftRow("PROJECT/RIG:", TextOrNA(info.RigName));
            AddLeftRow("LOCATION:", TextOrNA(info.RigLocation));
            AddLeftRow("PO NO:", TextOrNA(info.PoNumber));


            // Wrapping the nested table in a cell with padding 5 gives the column its border and
            // inner spacing.
            PdfPCell leftCell = new PdfPCell(leftTable)
            {
                Padding = 5
            };


            // RIGHT COLUMN TABLE

            var rightTable = new PdfPTable(2)
            {
                WidthPercentage = 100
            };

            rightTable.SetWidths(new float[] { 45f, 55f });

            void AddRightRow(string label, string value)
            {
                rightTable.AddCell(new PdfPCell(new Phrase(label, bold)) { Border = 0 });
                rightTable.AddCell(new PdfPCell(new Phrase(value, normal)) { Border = 0 });
            }

            string formattedReportDate;

            // A date that parses under the current culture is reprinted as day, abbreviated month
            // name and four-digit year. Unparseable text is printed as it is, and a blank value
            // becomes "NA".
            if (DateTime.TryParse(info.ReportIssueDate, out DateTime parsedReportDate))
            {
                formattedReportDate = parsedReportDate.ToString("dd-MMM-yyyy");
            }
            else
            {
                // This branch never leaves the string blank, so the TextOrNA call below has no
                // effect on the date row.
                formattedReportDate = string.IsNullOrWhiteSpace(info.ReportIssueDate) ? "NA" : info.ReportIssueDate;
            }
            AddRightRow("JOB NO:", TextOrNA(info.JobNumber));
            AddRightRow("DATE OF REPORT:", TextOrNA(formattedReportDate));
            AddRightRow("W.O.NO.:", TextOrNA(info.WONumber));
            // The report number row prints the same JobNumber value as the JOB NO row.
            AddRightRow("Report No.:", TextOrNA(info.JobNumber));

            PdfPCell rightCell = new PdfPCell(rightTable)
            {
                Padding = 5
            };

            // The two cells fill exactly the two columns of infoTable, completing its single row.
            infoTable.AddCell(leftCell);
            infoTable.AddCell(rightCell);

            doc.Add(infoTable);

            // A full-width one-cell table carries the centred "Testing Details" heading, which has
            // the default cell border, between the job header and the item grid.
            PdfPTable titleTable = new PdfPTable(1) { WidthPercentage = 100 };
            PdfPCell titleCell = new PdfPCell(new Phrase("Testing Details", heading))
            {
                HorizontalAlignment = Element.ALIGN_CENTER,
                Padding = 8
            };
            titleTable.AddCell(titleCell);

            doc.Add(titleTable);
        }

        /// <summary>
        /// Builds the testing details section (item info table)
        /// </summary>
        private void BuildItemInfoSection(
            Document doc,
            ItemInspectionDataModel item,
            ReportCellStyle style)
        {
            // Four equal columns hold two header/value pairs per row.
            PdfPTable infoTable2 = new PdfPTable(4) { WidthPercentage = 100 };
            infoTable2.SetWidths(new float[] { 25f, 25f, 25f, 25f });

            // Builds its cells inline with the style's fonts and colours, unlike CreateHeaderCell,
            // so these cells keep the default left alignment. Each call adds exactly four cells,
            // which makes one complete row.
            void AddInfoRow(string header1, string value1, string header2, string value2)
            {
                var cell1 = new PdfPCell(new Phrase(header1, style.headerFont))
                {
                    BackgroundColor = style.lightGrey,
                    Padding = 8,
                    BorderWidth = 0.5f,
                    BorderColor = style.borderColor
                };
                var cell2 = new PdfPCell(new Phrase(value1, style.valueFont))
                {
                    Padding = 8,
                    BorderWidth = 0.5f,
                    BorderColor = style.borderColor
                };
                var cell3 = new PdfPCell(new Phrase(header2, style.headerFont))
                {
                    BackgroundColor = style.lightGrey,
                    Padding = 8,
                    BorderWidth = 0.5f,
                    BorderColor = style.borderColor
                };
                var cell4 = new PdfPCell(new Phrase(value2, style.valueFont))
                {
                    Padding = 8,
                    BorderWidth = 0.5f,
                    BorderColor = style.borderColor
                };

                infoTable2.AddCell(cell1);
                infoTable2.AddCell(cell2);
                infoTable2.AddCell(cell3);
                infoTable2.AddCell(cell4);
            }

            string formattedInspectDate;

            // Same parsing and fallback rules as the report date. CalibrationDueDate below is
            // printed raw, without this reformatting.
            if (DateTime.TryParse(item.InspectDate, out DateTime parsedInspectDate))
            {
                formattedInspectDate = parsedInspectDate.ToString("dd-MMM-yyyy");
            }
            else
            {
                formattedInspectDate = string.IsNullOrWhiteSpace(item.InspectDate) ? "NA" : item.InspectDate;
            }

            AddInfoRow("Item Type", TextOrNA(item.ItemTypeName), "Inspection Date", TextOrNA(formattedInspectDate));
            AddInfoRow("Material", TextOrNA(item.Material), "Surface Condition", TextOrNA(item.Condition));
            AddInfoRow("Procedure No", TextOrNA(item.TestProcedureNumber), "Technique", TextOrNA(item.Technique));
            AddInfoRow("Type of Instrument", TextOrNA(item.Type), "Serial Number", TextOrNA(item.SerialNo));
            AddInfoRow("Calibration Due on", TextOrNA(item.CalibrationDueDate), "Calibration", TextOrNA(item.Calibration));
            AddInfoRow("Probe", TextOrNA(item.Probe), "Sensitivity", TextOrNA(item.RelativeSensitivity));
            AddInfoRow("Current", TextOrNA(item.Current), "Gain", TextOrNA(item.Gain));
            AddInfoRow("Phase Angle", TextOrNA(item.Phase), "Frequency", TextOrNA(item.Frequency));
            // The empty strings fill the last two cells so the Location row still has four cells
            // and shows as a full row with blank right-hand cells.
            AddInfoRow("Location", TextOrNA(item.LocationName), "", "");

            doc.Add(infoTable2);
        }

        /// <summary>
        /// Builds the description and observation section
        /// </summary>
        private void BuildDescriptionSection(
            Document doc,
            ItemInspectionDataModel item,
            Font bold,
            Font normal)
        {
            // Each cell holds one Phrase made of a bold label chunk followed by the normal-font
            // value, so the label and the text wrap together as one paragraph.
            PdfPTable descArea = new PdfPTable(1) { WidthPercentage = 100 };
            Phrase rtDesc = new Phrase();
            rtDesc.Add(new Chunk("Description: ", bold));
            rtDesc.Add(new Chunk(TextOrNA(item.Description), normal));
            descArea.AddCell(new PdfPCell(rtDesc) { Padding = 5 });

            Phrase rtObs = new Phrase();
            rtObs.Add(new Chunk("Observation: ", bold));
            rtObs.Add(new Chunk(TextOrNA(item.Observation), normal));
            descArea.AddCell(new PdfPCell(rtObs) { Padding = 5 });

            doc.Add(descArea);
        }

        /// <summary>
        /// Builds the comments section
        /// </summary>
        private void BuildCommentsSection(
            Document doc,
            ItemInspectionDataModel item,
            Font bold,
            Font normal)
        {
            PdfPTable commentTable = new PdfPTable(1) { WidthPercentage = 100 };
            Phrase rtComment = new Phrase();
            rtComment.Add(new Chunk("Comments: ", bold));
            rtComment.Add(new Chunk(TextOrNA(item.Comments), normal));
            // MinimumHeight 40 keeps a fixed-size comment box even when the value is only "NA".
            commentTable.AddCell(new PdfPCell(rtComment) { Padding = 5, MinimumHeight = 40 });

            doc.Add(commentTable);
        }

        /// <summary>
        /// Builds the result section
        /// </summary>
        private void BuildResultSection(
            Document doc,
            ItemInspectionDataModel item,
            Font bold,
            Font normal)
        {
            // One bordered row with a bold "Result:" label and the item's result, or "NA".
            PdfPTable resultTable = new PdfPTable(1) { WidthPercentage = 100 };

            Phrase result = new Phrase();
            result.Add(new Chunk("Result: ", bold));
            result.Add(new Chunk(TextOrNA(item.Result), normal));

            resultTable.AddCell(new PdfPCell(result) { Padding = 5 });

            doc.Add(resultTable);
        }

        /// <summary>
        /// Builds the footer section with technician signature and client signature
        /// </summary>
        private void BuildFooterSection(
            Document doc,
            ItemInspectionDataModel item,
            JobContextInfo info,
            InspectorInfo inspector,
            Font bold,
            Font normal,
            Font valueFont,
            Font footerFont)
        {
            // Main two-column footer table
            PdfPTable footerMainTable = new PdfPTable(2) { WidthPercentage = 100 };
            // Equal halves hold the technician details on the left and the client details on the
            // right; each half is a one-column nested table.
            footerMainTable.SetWidths(new float[] { 50f, 50f });

            // ================= LEFT COLUMN =================

            PdfPTable leftColumnTable = new PdfPTable(1);
            leftColumnTable.WidthPercentage = 100;


            // In iTextSharp a border value of 15 is the sum of top 1, bottom 2, left 4 and right
            // 8, so the cell is boxed on all four sides.
            PdfPCell technicianNameCell = new PdfPCell
            {
                Padding = 5,
                Border = 15    // outer border
            };

            Phrase technicianNamePhrase = new Phrase();
            technicianNamePhrase.Add(new Chunk("Technician: ", bold));
            // The null-conditional handles a missing inspector: a null name becomes "NA" through
            // TextOrNA.
            technicianNamePhrase.Add(new Chunk(TextOrNA(inspector?.InspectorName), normal));

            technicianNameCell.AddElement(technicianNamePhrase);
            leftColumnTable.AddCell(technicianNameCell);


            // Signature
            string signatureUrl = inspector?.SignatureUrl;

            // The technician image is attempted only when SignatureUrl is non-blank, but the image
            // itself is built from SingImageBinary, not from that URL.
            if (!string.IsNullOrWhiteSpace(signatureUrl))
            {
                try
                {
                    // Any exception from decoding the bytes falls through to the catch block
                    // below, which prints the fallback text in a box of the same size.
                    Image signImage =
                        Image.GetInstance(inspector.SingImageBinary);

                    // 🔥 Limit image size properly
                    signImage.ScaleToFit(120f, 60f);   // width, height
                    signImage.Alignment = Element.ALIGN_CENTER;

                    // MinimumHeight 80 reserves the same box height whether an image or the
                    // fallback text is shown, so the footer keeps a stable layout.
                    PdfPCell imageCell = new PdfPCell(signImage)
                    {
                        Border = 15,
                        HorizontalAlignment = Element.ALIGN_CENTER,
                        VerticalAlignment = Element.ALIGN_MIDDLE,
                        MinimumHeight = 80,   // reserve fixed box height
                        Padding = 5
                    };

                    leftColumnTable.AddCell(imageCell);
                }
                catch
                {
                    // Same cell settings as the image cell, so a failed load keeps the box size
                    // unchanged.
                    leftColumnTable.AddCell(
                        new PdfPCell(new Phrase("Signature Not Available", valueFont))
                        {
                            Border = 15,
                            HorizontalAlignment = Element.ALIGN_CENTER,
                            VerticalAlignment = Element.ALIGN_MIDDLE,
                            MinimumHeight = 80,
                            Padding = 5
                        });
                }
            }
            else
            {
                leftColumnTable.AddCell(
                    new PdfPCell(new Phrase("Signature Not Available", valueFont))
                    {
                        Border = 15,
                        HorizontalAlignment = Element.ALIGN_CENTER,
                        VerticalAlignment = Element.ALIGN_MIDDLE,
                        MinimumHeight = 80,
                        Padding = 5
                    });
            }


            // ASNT Cert No
            PdfPCell asntCertNoCell = new PdfPCell
            {
                Padding = 5,
                Border = 15
            };

            Phrase asntCertNoPhrase = new Phrase();
            asntCertNoPhrase.Add(new Chunk("ASNT Level II Cert. No.: ", bold));
            asntCertNoPhrase.Add(new Chunk(TextOrNA(item.TestCertNum), normal));

            asntCertNoCell.AddElement(asntCertNoPhrase);
            leftColumnTable.AddCell(asntCertNoCell);


            // ASNT Validity
            PdfPCell asntValidityCell = new PdfPCell
            {
                Padding = 5,
                Border = 15
            };

            Phrase asntValidityPhrase = new Phrase();
            asntValidityPhrase.Add(new Chunk("ASNT Level II Cert. Validity: ", bold));
            // Validity is always printed as "NA"; no item or inspector field feeds it.
            asntValidityPhrase.Add(new Chunk("NA", normal));

            asntValidityCell.AddElement(asntValidityPhrase);
            leftColumnTable.AddCell(asntValidityCell);
            // The nested left table becomes one boxed cell in the first column of the footer.
            footerMainTable.AddCell(new PdfPCell(leftColumnTable) { Border = 15 });

            // ================= RIGHT COLUMN =================

            PdfPTable rightColumnTable = new PdfPTable(1);

            // Date
            PdfPCell dateHeaderCell =
                new PdfPCell();

            dateHeaderCell.AddElement(
                new Phrase(
                    new Chunk("Date: ", bold)));

            // The date is taken from the clock at the moment the PDF is generated, not from the
            // report or inspection date.
            dateHeaderCell.AddElement(
                new Phrase(
                    DateTime.Now.ToString("dd-MMM-yyyy"),
                    normal));

            dateHeaderCell.Padding = 5;
            dateHeaderCell.Border = 15;

            rightColumnTable.AddCell(dateHeaderCell);


            // Client Rep

            PdfPCell clientRepCell =
                new PdfPCell();

            clientRepCell.AddElement(
                new Phrase(
                    new Chunk("Client’s Rep: ", bold)));

            // Label and value are added as separate elements, so in composite mode the name prints
            // on its own line below "Client's Rep:".
            clientRepCell.AddElement(
                new Phrase(
                    TextOrNA(info.ClientRepName),
                    normal));

            clientRepCell.Padding = 5;
            clientRepCell.Border = 15;

            rightColumnTable.AddCell(clientRepCell);


            // Client Signature

            PdfPCell signCell =
                new PdfPCell();

            signCell.Padding = 5;
            signCell.Border = 15;

            // The label is added first so it always shows, whether the signature image or the
            // fallback text follows it.
            signCell.AddElement(
                new Phrase(
                    new Chunk("Sign: ", bold)));

            // Normalize path for URL paths
            string signaturePath = info.ClientRepSignatureUrl?.Replace("\\", "/");

            // A null URL stays null through the null-conditional Replace, and null, empty and
            // blank values all go to the else branch.
            if (!string.IsNullOrWhiteSpace(signaturePath))
            {
                try
                {
                    byte[] imageBytes;

                    // Check if URL or local path
                    if (Uri.IsWellFormedUriString(signaturePath, UriKind.Absolute))
                    {
                        // HTTP(S) URL
                        using (var webClient = new System.Net.WebClient())
                        {
                            // DownloadData blocks this thread until the whole image has been
                            // fetched; a network error is caught below and turns into the fallback
                            // text.
                            imageBytes = webClient.DownloadData(signaturePath);
                        }
                    }
                    else
                    {
                        // Local file path
                        imageBytes = File.ReadAllBytes(signaturePath);
                    }

                    // GetInstance decodes the image while the stream is still open, so the stream
                    // can be disposed as soon as the using block ends.
                    using (var ms = new MemoryStream(imageBytes))
                    {
                        Image clientSign =
                            Image.GetInstance(ms);

                        // ScaleToFit keeps the aspect ratio inside a 130×60 box. For example, a
                        // 400×100 image is scaled by 0.325 to 130×32.5, and a 300×300 image
                        // becomes 60×60.
                        clientSign.ScaleToFit(130f, 60f);
                        clientSign.Alignment =
                            Element.ALIGN_CENTER;

                        signCell.AddElement(clientSign);
                    }
                }
                catch
                {
                    // The catch covers a bad path, a failed download and undecodable bytes alike,
                    // replacing the image with text.
                    signCell.AddElement(
                        new Phrase(
                            "Signature Not Available",
                            normal));
                }
            }
            else
            {
                signCell.AddElement(
                    new Phrase(
                        "Signature Not Available",
                        normal));
            }


            rightColumnTable.AddCell(signCell);

            // Position
            PdfPCell positionCell =
                new PdfPCell();

            // The Position and second Date cells carry only their labels, leaving blank bordered
            // space under the client signature.
            positionCell.AddElement(
                new Phrase(
                    new Chunk("Position: ", bold)));

            positionCell.Padding = 5;
            positionCell.Border = 15;

            rightColumnTable.AddCell(positionCell);


            // Date

            PdfPCell dateCell =
                new PdfPCell();

            // This Date cell gets no value, unlike the first Date cell, which prints the
            // generation date.
            dateCell.AddElement(
                new Phrase(
                    new Chunk("Date: ", bold)));

            dateCell.Padding = 5;
            dateCell.Border = 15;

            rightColumnTable.AddCell(dateCell);


            footerMainTable.AddCell(new PdfPCell(rightColumnTable) { Border = 15 });

            doc.Add(footerMainTable);

            // =====================================
            // FOOTER CONTENT (SEPARATE SECTION)
            // =====================================

            PdfPTable footerTable = new PdfPTable(1) { WidthPercentage = 100 };

            PdfPCell footerCell = new PdfPCell
            {
                Border = 15,
                Padding = 8
            };

            // The shared reportFooter text goes in its own boxed one-cell table below the
            // signature table on every item page.
            Paragraph footerParagraph =
                new Paragraph(reportFooter, footerFont);

            footerCell.AddElement(footerParagraph);

            footerTable.AddCell(footerCell);

            doc.Add(footerTable);
        }

        /// <summary>
        /// Null or blank text prints as "NA".
        /// </summary>
        internal static string TextOrNA(string value) => string.IsNullOrWhiteSpace(value) ? "NA" : value;
    }
}
