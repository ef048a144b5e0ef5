/*
 * Builds PDF reports for the inspection items in ItemsCollection, one item per page, and sends
 * certificate generation to the test or visual register writers.
 * ExecuteAddCorrectiveActionReportsPdf asks for a target file and opens an A4 document. On a
 * background task it picks one of three section sequences by SelectedSubCategory and runs that
 * sequence for every item. Most load-test sections (subcategory 39) draw tables at absolute
 * positions on the writer's direct content, each placed by page height minus top margin minus a
 * fixed offset, so their layout rests on these hard-coded heights rather than on the document's
 * flow. ExecuteGenerateCertificate checks the list, the category and the subcategory name before
 * handing off.
 */
using System;
using System.IO;
using System.Windows;
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;

using Microsoft.Win32;

using System.Threading.Tasks;


using iTextSharp.text.pdf;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.xml;
using Image = iTextSharp.text.Image;
using System.Windows.Media;
using System.Linq;
using Path = System.IO.Path;
using Font = iTextSharp.text.Font;
using System.Security;


namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Draws a one-cell, borderless 40pt banner above the body area. WriteSelectedRows takes
        /// the y of the table's top edge, so adding TotalHeight places the banner in the top
        /// margin. On A4 (842pt high, 72pt top margin) the top edge is 770 + 40 = 810 and the
        /// bottom edge is 770.
        /// </summary>
        private void LoadTestReportHeader(iTextSharp.text.pdf.PdfWriter writer, Document doc, string title)
        {
            FetchDataDetails FetchDataDetails = new FetchDataDetailsSession().GetDetail();
            PdfPTable header = new PdfPTable(1);
            Phrase phrase = new Phrase();
            phrase.Add(new Chunk("DRAFT\nLOAD TEST REPORT", new iTextSharp.text.Font(iTextSharp.text.Font.FontFamily.HELVETICA, 18, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.BLACK)));
            PdfPCell cell = new PdfPCell(phrase);
            cell.HorizontalAlignment = Element.ALIGN_CENTER; // Align text to center
            cell.VerticalAlignment = Element.ALIGN_MIDDLE;   // Align text to middle
            cell.Border = 0;                                // Remove cell border
            cell.FixedHeight = 40f;
            header.AddCell(cell);
            // TotalWidth must be set before TotalHeight is read and before WriteSelectedRows,
            // because an absolutely placed table needs a fixed width to lay out its rows. On A4
            // with 36pt side margins this is 595 - 36 - 36 = 523pt.
            header.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            header.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + header.TotalHeight, writer.DirectContent);
        }
        /// <summary>
        /// Nests a two-column table inside a borderless cell of a one-column table, follows it with
        /// a second bordered row, and adds the result to the flowing document at the current write
        /// position.
        /// </summary>
        private void ProjectReportNestedSection(iTextSharp.text.pdf.PdfWriter writer, Document doc, string title, ItemInspectionDataModel data)
        {
            FetchDataDetails FetchDataDetails = new FetchDataDetailsSession().GetDetail();
            // Create a table with one column
            PdfPTable outerTable = new PdfPTable(1);
            outerTable.WidthPercentage = 100;
            PdfPCell outerCell = new PdfPCell();
            outerCell.Border  = 0;
            //Create left table
            PdfPTable leftTable = new PdfPTable(2);
            leftTable.WidthPercentage = 100;
            float cellHeight = 30f;
            // Setting a fixed height for each cell
            leftTable.DefaultCell.FixedHeight = cellHeight;
            PdfPCell leftcell = new PdfPCell(new Phrase("Project No:"));
            leftcell.VerticalAlignment = Element.ALIGN_TOP;
            leftcell.HorizontalAlignment = Element.ALIGN_LEFT;
            leftTable.AddCell(leftcell);
            PdfPCell rightcell = new PdfPCell(new Phrase("Report No:"));
            rightcell.VerticalAlignment = Element.ALIGN_CENTER;
            rightcell.HorizontalAlignment = Element.ALIGN_LEFT;
            leftTable.AddCell(rightcell);
            outerCell.AddElement(leftTable);
            outerTable.AddCell(outerCell);
            PdfPCell rightcell1 = new PdfPCell(new Phrase("Additional Content Below Nested Table"));
            outerTable.AddCell(rightcell1);
            doc.Add(outerTable);
        }

        /// <summary>
        /// Adds twelve cells in two columns, giving six rows. doc.Add flows them from the
        /// document's current position. Content drawn on the direct content, such as the banner,
        /// does not move that position.
        /// </summary>
        private void LoadTestProjectSection(iTextSharp.text.pdf.PdfWriter writer, Document doc, string title, ItemInspectionDataModel data)
        {
            FetchDataDetails FetchDataDetails = new FetchDataDetailsSession().GetDetail();
            // Create a table with 6 rows and 2 columns
            PdfPTable table = new PdfPTable(2);
            table.WidthPercentage = 100; // Set table width to 100% of the page width

            // Add cells to the table
            table.AddCell(new PdfPCell(new Phrase("Project No:")));
            table.AddCell(new PdfPCell(new Phrase("Report No:")));
            table.AddCell(new PdfPCell(new Phrase("Client:" + FetchDataDetails.Rig)));
            // The empty cell completes the Client row so that the Vessel / Item label starts a new
            // row. PdfPTable writes only completed rows, so the cell count must stay even.
            table.AddCell("");
            table.AddCell(new PdfPCell(new Phrase("Vessel / Item:")));
            // InspectDate and LocationName are appended using their default string form.
            table.AddCell(new PdfPCell(new Phrase("Date of Test:" + data.InspectDate + "")));
            table.AddCell(new PdfPCell(new Phrase("Location of Test:" + data.LocationName +"" )));
            table.AddCell(new PdfPCell(new Phrase("Load Cell / Pressure Gauge:N/A" )));
            table.AddCell(new PdfPCell(new Phrase("Reference Procedure:")));
            table.AddCell(new PdfPCell(new Phrase("Measurement Reading:N/A" )));
            table.AddCell(new PdfPCell(new Phrase("Drawing Reference:N/A" )));
            table.AddCell(new PdfPCell(new Phrase("")));
            

            // Write the table to the document
            doc.Add(table);
        }
        /// <summary>
        /// Places the item table 102pt below the top margin. On A4 that is 842 - 72 - 82 - 20 =
        /// 668. With a 20pt header row and a 100pt content row, it spans down to 548. The table
        /// drawn is subheaderTable, with five equal columns.
        /// </summary>
        private void LoadTestItemTable(iTextSharp.text.pdf.PdfWriter writer, Document doc, string title, ItemInspectionDataModel data)
        {
            float topMargin = doc.PageSize.Height - doc.TopMargin - LoadTestItemTableTop() - 20;
            var subheaderTable = new PdfPTable(5);
            subheaderTable.WidthPercentage = 100;
            float subheaderHeight = 20f; // New height for the header cells
            float contentHeight = 100f; // Content height

            // Set column widths
            float[] widths = { 2f, 1f, 3f, 2f, 3f };

            Font headerFont = new Font(Font.FontFamily.HELVETICA, 9, Font.BOLD);

            PdfPTable headerTable = new PdfPTable(widths);
            subheaderTable.WidthPercentage = 100;
            PdfPCell headerCell1 = new PdfPCell(new Phrase("Equipment ID", headerFont));
            headerCell1.FixedHeight = subheaderHeight;
            headerCell1.HorizontalAlignment = Element.ALIGN_CENTER; // Center the text
            subheaderTable.AddCell(headerCell1);
            

            PdfPCell headerCell2 = new PdfPCell(new Phrase("Description of Items Inspected", headerFont));
            headerCell2.FixedHeight = subheaderHeight;
            headerCell2.HorizontalAlignment = Element.ALIGN_CENTER; // Center the text
            subheaderTable.AddCell(headerCell2);

            PdfPCell headerCell3 = new PdfPCell(new Phrase("SWL", headerFont));
            headerCell3.FixedHeight = subheaderHeight;
            headerCell3.HorizontalAlignment = Element.ALIGN_CENTER; // Center the text
            subheaderTable.AddCell(headerCell3);

            PdfPCell headerCell4 = new PdfPCell(new Phrase("% Above SWL", headerFont));
            headerCell4.FixedHeight = subheaderHeight;
            headerCell4.HorizontalAlignment = Element.ALIGN_CENTER; // Center the text
            subheaderTable.AddCell(headerCell4);

            PdfPCell headerCell5 = new PdfPCell(new Phrase("Proof Load Applied", headerFont));
            headerCell5.FixedHeight = subheaderHeight;
            headerCell5.HorizontalAlignment = Element.ALIGN_CENTER; // Center the text
            subheaderTable.AddCell(headerCell5);

            // Add content cells with increased height
            PdfPCell equipmentIDCell = new PdfPCell(new Phrase(""));
            equipmentIDCell.FixedHeight = contentHeight;
            subheaderTable.AddCell(equipmentIDCell);

            PdfPCell descriptionCell = new PdfPCell(new Phrase(data.Description));
            descriptionCell.FixedHeight = contentHeight;
            subheaderTable.AddCell(descriptionCell);

            PdfPCell SWLCell = new PdfPCell(new Phrase(data.SafeLoad));
            SWLCell.FixedHeight = contentHeight;
            subheaderTable.AddCell(SWLCell);

            PdfPCell PercentageAboveSWLCell = new PdfPCell(new Phrase(data.PctSafeLoad));
            PercentageAboveSWLCell.FixedHeight = contentHeight;
            subheaderTable.AddCell(PercentageAboveSWLCell);

            PdfPCell ProofLoadAppliedCell = new PdfPCell(new Phrase(data.ProofLoad));
            ProofLoadAppliedCell.FixedHeight = contentHeight;
            subheaderTable.AddCell(ProofLoadAppliedCell);
            // Required before the absolute write that follows, as in the banner.
            subheaderTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Set the starting position for the table
            subheaderTable.WriteSelectedRows(0, -1, doc.LeftMargin, topMargin, writer.DirectContent);
        }

        /// <summary>
        /// Fixed offset of the item table below the top margin. The extra 20pt is added at the call
        /// site.
        /// </summary>
        private float LoadTestItemTableTop()
        {
            // Height of the top header
            return 82f;
        }
        /// <summary>
        /// Draws the picture grid, the result box, the sign-off row and the footer, all on the
        /// direct content. Each later block is positioned from the grid's measured height, so the
        /// blocks move down together when there are more pictures. On A4 the grid's top is 842 - 72
        /// - 200 - 20 = 550.
        /// </summary>
        private void LoadTestPicturesAndSignOffSection(Document doc, PdfWriter writer, ItemInspectionDataModel data)
        {
            // Calculate where to start writing the section
            float topMargin = doc.PageSize.Height - doc.TopMargin - LoadTestPicturesAndSignOffSectionTop() - 20;

            // Create PdfPTable for the body section
            PdfPTable bodyTable = new PdfPTable(1);
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Only this item's pictures go into the nested two-column picture grid, a row of the
            // one-column body table.
            foreach (var image in new[] { data })
            {
                // Create a table with two columns
                PdfPTable innerTable = new PdfPTable(2);
                // Two pictures per row. For example, 5 pictures give ceil(2.5) = 3 rows, and 0
                // pictures give no rows. InspectionItemPictures must be non-null.
                int numOfPictures = image.InspectionItemPictures.Count;
                int numOfRows = (int)Math.Ceiling(numOfPictures / 2.0);
                for (int i = 0; i < numOfRows; i++)
                {
                    // The row is built from a two-slot array and added straight to Rows, bypassing
                    // AddCell. A slot stays null when its picture's ThumbnailPath is null or
                    // empty.
                    PdfPRow pdfPRow = new PdfPRow(new PdfPCell[2]);
                    int index1 = i * 2;
                    if (index1 <numOfPictures)
                    {
                        string path = image.InspectionItemPictures[index1].ThumbnailPath;
                        if (!string.IsNullOrEmpty(path))
                        {
                            // Image.GetInstance loads the thumbnail from disk. If the file is
                            // missing or unreadable it throws, and the export task's catch block
                            // handles it. ScaleToFit keeps the aspect ratio within 150x150pt.
                            Image pdfImage1 = Image.GetInstance(path);
                            pdfImage1.ScaleToFit(150f, 150f);
                            PdfPCell imageCell = new PdfPCell(pdfImage1) { Padding = 5 };
                            pdfPRow.GetCells()[0] = imageCell;
                        }
                    }
                    else
                    {
                        PdfPCell imageCell = new PdfPCell(new Phrase()) { Padding = 5 };
                        pdfPRow.GetCells()[1] = imageCell;
                    }


                    // The right-hand index runs past the list only on the last row when the count
                    // is odd. For 5 pictures, row 2 has index2 = 5, and the empty cell fills the
                    // slot.
                    int index2 = (i * 2) + 1;
                    if (index2 <numOfPictures)
                    {
                        string path = image.InspectionItemPictures[index2].ThumbnailPath;
                        if (!string.IsNullOrEmpty(path))
                        {
                            Image pdfImage2 = Image.GetInstance(path);
                            pdfImage2.ScaleToFit(150f, 150f);
                            PdfPCell imageCell = new PdfPCell(pdfImage2) { Padding = 5 };
                            pdfPRow.GetCells()[1] = imageCell;
                        }
                    }
                    else
                    {
                        PdfPCell imageCell = new PdfPCell(new Phrase()) { Padding = 5 };
                        pdfPRow.GetCells()[1] = imageCell;
                    }
                    innerTable.Rows.Add(pdfPRow);  
                }
               
                // Wrapping the grid in a borderless cell puts it inside the full-width body table,
                // which has a fixed TotalWidth, so its height can be measured for the blocks
                // below.
                PdfPCell tableCell = new PdfPCell(innerTable);
                tableCell.Border = 0;
                bodyTable.AddCell(tableCell);
            }

            // Write the content cells
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, topMargin, writer.DirectContent);
            // The result box starts 6pt under the grid. For example, a grid top of 550 and a body
            // height of 160 give 384. The box is 80pt tall, so it ends 86pt below the grid bottom.
            float inspectionResultTop = (topMargin - bodyTable.TotalHeight)-6;
            var inspectionResultTable = new PdfPTable(1);
            inspectionResultTable.WidthPercentage = 100;
            // Cell for Inspection Result / Remarks
            var resultCell = new PdfPCell();
            resultCell.FixedHeight = 80; // Set fixed height
            resultCell.AddElement(new Paragraph("Inspection Result / Remarks:\nSatisfactory \n\nComments:\nFunction test performed", new iTextSharp.text.Font(iTextSharp.text.Font.FontFamily.HELVETICA, 10, iTextSharp.text.Font.NORMAL)));
            inspectionResultTable.AddCell(resultCell);
            inspectionResultTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // Write Inspection Result / Remarks table
            inspectionResultTable.WriteSelectedRows(0, -1, doc.LeftMargin, inspectionResultTop, writer.DirectContent);


            inspectionResultTable.WriteSelectedRows(0, -1, doc.LeftMargin, inspectionResultTop, writer.DirectContent);

            // Define the starting position for the second table
            float inspectorAndLocationTop = topMargin - bodyTable.TotalHeight- 90;

            // The sign-off row starts 90pt below the grid bottom, which is 4pt under the 80pt
            // result box that begins 6pt down.
            var secondTable = new PdfPTable(1);
            secondTable.WidthPercentage = 100;
           
            var subtable = new PdfPTable(2);
            subtable.WidthPercentage = 100;

            // Both cells share one fixed height so the name and signature cells line up in a
            // single 70pt row.
            float height = 70f;

            // Create and set the fixed height for each cell
            var Cell1 = new PdfPCell();
            Cell1.FixedHeight = height;

            var Cell2 = new PdfPCell();
            Cell2.FixedHeight = height;

            Cell1.AddElement(new Paragraph("Name    :    Alex Morgan\nQualification     :     Inspector", new iTextSharp.text.Font(iTextSharp.text.Font.FontFamily.HELVETICA, 10, iTextSharp.text.Font.NORMAL)));
            Cell2.AddElement(new Paragraph("Sign: \n\nDate:" + data.InspectDate+"", new iTextSharp.text.Font(iTextSharp.text.Font.FontFamily.HELVETICA, 10, iTextSharp.text.Font.NORMAL)));
         

            subtable.AddCell(Cell1);
            subtable.AddCell(Cell2);

            // Adding the two-column subtable as a cell nests it in the full-width one-column table
            // that is drawn.
            secondTable.AddCell(subtable);



            secondTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Write the second table at the calculated position
            secondTable.WriteSelectedRows(0, -1, doc.LeftMargin, inspectorAndLocationTop, writer.DirectContent);
            secondTable.WriteSelectedRows(0, -1, doc.LeftMargin, inspectorAndLocationTop, writer.DirectContent);


            // The footer begins 170pt below the grid bottom. This leaves room for the 90pt offset
            // of the sign-off row plus that row's 70pt cells and the padding around them.
            float footerPoint = topMargin - bodyTable.TotalHeight - 170;

            // Two stacked rows: a 25pt employer line and a 40pt block of small-print footer text.
            var footerTable1 = new PdfPTable(1);
            secondTable.WidthPercentage = 100;

            var subTable1_Cell1 = new PdfPCell();
            subTable1_Cell1.FixedHeight = 25;
            
            subTable1_Cell1.AddElement(new Paragraph("Name & Address of the Employer   :    Sample Industrial Park, XYZ", new iTextSharp.text.Font(iTextSharp.text.Font.FontFamily.HELVETICA, 9, iTextSharp.text.Font.NORMAL)));
            footerTable1.AddCell(subTable1_Cell1);

            var subTable2_Cell1 = new PdfPCell();
            subTable2_Cell1.FixedHeight = 40;
            subTable2_Cell1.AddElement(new Paragraph("report footer statement.\ncopyright & term condition details.\ndetails here to put at the certificates bottom", new iTextSharp.text.Font(iTextSharp.text.Font.FontFamily.HELVETICA, 7, iTextSharp.text.Font.NORMAL)));

            footerTable1.AddCell(subTable2_Cell1);

            // Needed before the absolute write, as for the other tables in this section.
            footerTable1.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Write the footer table at the calculated position
            footerTable1.WriteSelectedRows(0, -1, doc.LeftMargin, footerPoint, writer.DirectContent);
        }

        /// <summary>
        /// Fixed offset of the picture grid below the top margin. The extra 20pt is added at the
        /// call site.
        /// </summary>
        private float LoadTestPicturesAndSignOffSectionTop()
        {
            // Height of the header
            return 200f;
        }
        /// <summary>
        /// Writes one report page per item into a user-chosen file. If the save dialog is
        /// cancelled, nothing is created.
        /// </summary>
        private void ExecuteAddCorrectiveActionReportsPdf(object obj)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "PDF Files (*.pdf)|*.pdf|All files (*.*)|*.*";
            if (saveFileDialog.ShowDialog() == true)
            {
                // The progress form is shown on the UI thread before the work starts, and is
                // closed through the dispatcher once the work ends or fails.
                frmProgressBar frmProgressBar = new frmProgressBar();
                frmProgressBar.Progress = 0;
                frmProgressBar.Show();
                frmProgressBar.Start();
                // A4 with 36pt left and right margins and 72pt top and bottom margins. The
                // absolute-position sections compute their coordinates from these values.
                var document = new Document(PageSize.A4, 36, 36, 72, 72);
                // FileMode.Create creates the file or overwrites an existing one. The writer owns
                // the stream and closes it when the document closes.
                var writer = PdfWriter.GetInstance(document, new FileStream(saveFileDialog.FileName, FileMode.Create));

                // The document is opened before the task starts, because every section writer
                // needs an open document.
                document.Open();
                // Generation runs off the UI thread. The success path marshals its UI work back
                // through Application.Current.Dispatcher.Invoke.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        string title = "Corrective Action Reports";
                        foreach (var item in ItemsCollection)
                        {
                            // Subcategory 2 uses the certificate layout, 39 uses the load-test
                            // layout, and any other value uses the examination report layout. The
                            // check runs for each item, but the value stays the same throughout
                            // one export.
                            if (SelectedSubCategory == 2)
                            {
                                DraftCertificateHeader(writer, document, title);
                                CertificateNoJobDateSection(writer, document, title, item);
                                OwnerManufacturerSection(writer, document, title, item);
                                PlaceAndStandardSection(writer, document, title, item);
                                CertificateItemTable(writer, document, title, item);
                                LoadTestStatusTable(writer, document, title, item);
                                InspectorFooterSection(writer, document, title);
                            }
                            else if (SelectedSubCategory == 39)
                            {
                                LoadTestReportHeader(writer, document, title);
                                LoadTestProjectSection(writer, document, title, item);
                                LoadTestItemTable(writer, document, title, item);
                                LoadTestPicturesAndSignOffSection(document, writer, item);

                            }
                            else
                            {
                                ExaminationReportHeader(writer, document, title);
                                CustomerSection(writer, document, title, item);
                                InspectionTypeSection(writer, document, title);
                                ItemTableSection(writer, document, title, item);
                                ExaminedAccordanceSection(writer, document, title);
                                MpiDetailsSection(writer, document, title);
                                SecondMpiDetailsSection(writer, document, title);
                                ExaminationIntervalSection(writer, document, title);
                                ExaminationResultSection(writer, document, title);
                                DefectIdentificationSection(writer, document, title);
                                ImmediateDangerSection(writer, document, title);
                                FutureDangerSection(writer, document, title);
                                RepairAndTestParticularsSection(writer, document, title);
                            }
                            
                            // A page break goes only between items, so the last page has no blank
                            // page after it. IndexOf returns the first match, so a repeated item
                            // is judged by its first position.
                            if (ItemsCollection.IndexOf(item) < ItemsCollection.Count - 1)
                            {
                                document.NewPage();
                            }

                        }

                        // Closing the document flushes the PDF and releases the file before it is
                        // opened in the default viewer through the shell.
                        document.Close();
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            frmProgressBar.Close();
                            frmMessageBox msgWindow = new frmMessageBox();
                            msgWindow.Message = "PDF created successfully.";
                            msgWindow.BoxTitle = "Inspection Management System";
                            msgWindow.SubmitText = "Ok";
                            msgWindow.CancelText = "Cancel";
                            msgWindow.ShowDialog();
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(saveFileDialog.FileName) { UseShellExecute = true });
                        });
                    }
                    catch (Exception ex)
                    {
                        // On failure, the code tries a normal close of the document. If that
                        // throws, it closes the writer directly and ignores any further error.
                        // Then it closes the progress form and shows the exception message.
                        try
                        {
                            if (document.IsOpen())
                            {
                                document.Close();
                            }
                        }
                        catch
                        {
                            try { writer.Close(); } catch { }
                        }
                        Application.Current.Dispatcher.Invoke(() => frmProgressBar.Close());
                        MessageBox.Show($"Error while exporting data: {ex.Message}", "Error");
                    }
                });
            }
        }
        


        private void ExecuteGenerateCertificate(object obj)
        {
            // The certificate writers write no page for an empty list, and a document with no
            // pages fails to close; the message is the other certificate writers' own.
            if (OriginalList == null || OriginalList.Count == 0)
            {
                MessageBox.Show("No Data Found.");
                return;
            }

            // The first selected category is used. It is null when nothing is selected or when
            // SelectedCategories is null.
            var category = SelectedCategories?.FirstOrDefault();
            int subCategoryId = SelectedSubCategory;

            if (category == null)
            {
                MessageBox.Show("Please select Category and Subcategory.");
                return;
            }

            // Only this exact, case-sensitive category name continues. Every other category stops
            // with a message.
            if (category.CategoryName != "Test & Visual Items")
            {
                MessageBox.Show("Invalid category selected.");
                return;
            }

            // Automatically call the appropriate generate method based on SubCategoryName
            var subcategoryName = GetSubCategoryNameById(subCategoryId);
            // The subcategory name, looked up from the selected id, chooses between the test
            // register writer and the visual register writer. Any other name, including one the
            // lookup does not find, ends with a message.
            if (subcategoryName == "Test Item Register")
            {
                ExecuteAddTestPdf(obj);
            }
            else if (subcategoryName == "Visual Items Register")
            {
                ExecuteAddVisualpdf(obj);
            }
            else
            {
                MessageBox.Show("No certificates to display.");
            }
        }

    }
}
