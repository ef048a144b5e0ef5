using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using iTextSharp.text;
using iTextSharp.text.pdf;

using WinForms = System.Windows.Data;
using WinHorizontalAlignment = System.Windows.HorizontalAlignment;
using DORVERIX.Entities;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Windows.Controls;
using System.Net.Http;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Draws the two signature blocks as a borderless two-column table at a fixed position. On
        /// A4 (842 pt high, top margin 72) the top edge lands at 842 - 72 - 680 - 20 = 70 pt above
        /// the page bottom, just over the bottom margin.
        /// </summary>
        private void CreateSignatureSection(PdfWriter writer, Document doc)
        {
            // Create a PdfPTable with 2 columns
            PdfPTable table1 = new PdfPTable(2);

            // Set the total width of the table
            table1.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // This only affects cells added as plain phrases. The two PdfPCell objects below set
            // their own Border, because DefaultCell is not applied to cells passed in as PdfPCell.
            table1.DefaultCell.Border = Rectangle.NO_BORDER;
            PdfPCell defaultCell = new PdfPCell(new Phrase("Signature:"));
            defaultCell.Border = Rectangle.NO_BORDER;
            // 0 is Element.ALIGN_LEFT.
            defaultCell.HorizontalAlignment = 0;
            table1.AddCell(defaultCell);

            // The leading spaces and line breaks are the only indent and vertical spacing in this
            // block. Changing them shifts the text inside the fixed-width cell.
            PdfPCell defaultCell2 = new PdfPCell(new Phrase("      Signature:\n\n      Client Name: Alex Morgan\n      Client Position: bnhhh"));
            defaultCell2.Border = Rectangle.NO_BORDER;
            defaultCell2.HorizontalAlignment = 0;
            table1.AddCell(defaultCell2);

            // Calculate the y-position of the header
            float headerY = doc.PageSize.Height - doc.TopMargin - SignatureSectionTop() - 20;

            // Draw the header
            table1.WriteSelectedRows(0, -1, doc.LeftMargin, headerY, writer.DirectContent);
        }

        /// <summary>
        /// Offset in points from the top margin to the signature table. It is tuned so the table
        /// sits near the page bottom, so changing it moves the block.
        /// </summary>
        private float SignatureSectionTop()
        {
            return 680; // Adjust this value based on the height of your header
        }

        /// <summary>
        /// Draws the eight-column item table at an absolute position, so it is not paged. Rows that
        /// run past the page bottom are drawn off the page rather than on a new page. On A4 the top
        /// edge is at 842 - 72 - 135 - 20 = 615 pt.
        /// </summary>
        private void CreateCrewHoursTable(PdfWriter writer, Document doc)
        {
            // Calculate the y-position where the body cell should end
            float headerY = doc.PageSize.Height - doc.TopMargin - CrewHoursTableTop() - 20;

            // Create a PdfPTable for the body
            PdfPTable bodyTable = new PdfPTable(8);
            // Only used when the table is added through Document.Add. Absolute drawing with
            // WriteSelectedRows uses TotalWidth, set further down.
            bodyTable.WidthPercentage = 100;

            // Create header font with reduced size
            Font headerFont = new Font(Font.FontFamily.HELVETICA, 7, Font.BOLD);

            // Add header cells
            PdfPCell cell1 = new PdfPCell(new Phrase("SI.No", headerFont)) { BackgroundColor = BaseColor.LIGHT_GRAY };
            // The header must have exactly eight cells to fill one row. iText only lays out
            // complete rows, so a short row would pull data cells into the header line.
            bodyTable.AddCell(cell1);

            PdfPCell cell2 = new PdfPCell(new Phrase("Details", headerFont)) { BackgroundColor = BaseColor.LIGHT_GRAY };
            bodyTable.AddCell(cell2);

            PdfPCell cell3 = new PdfPCell(new Phrase("RIW #", headerFont)) { BackgroundColor = BaseColor.LIGHT_GRAY };
            bodyTable.AddCell(cell3);

            PdfPCell cell4 = new PdfPCell(new Phrase("Role", headerFont)) { BackgroundColor = BaseColor.LIGHT_GRAY };
            bodyTable.AddCell(cell4);

            // The "\r\n " breaks each label onto two lines, which keeps the narrow 7 pt columns
            // from widening.
            PdfPCell cell5 = new PdfPCell(new Phrase("Start\r\n Time", headerFont)) { BackgroundColor = BaseColor.LIGHT_GRAY };
            bodyTable.AddCell(cell5);

            PdfPCell cell6 = new PdfPCell(new Phrase("Finish\r\n Time", headerFont)) { BackgroundColor = BaseColor.LIGHT_GRAY };
            bodyTable.AddCell(cell6);

            PdfPCell cell7 = new PdfPCell(new Phrase("Meal\r\n Break", headerFont)) { BackgroundColor = BaseColor.LIGHT_GRAY };
            bodyTable.AddCell(cell7);

            PdfPCell cell8 = new PdfPCell(new Phrase("Hours\r\n Claimed", headerFont)) { BackgroundColor = BaseColor.LIGHT_GRAY };
            bodyTable.AddCell(cell8);

            // Each item adds exactly eight cells, so every item is one full row. With an empty
            // ItemsCollection only the header row is drawn.
            Font bodyFont = new Font(Font.FontFamily.HELVETICA, 7, Font.NORMAL);

            // Add data rows
            foreach (var data in ItemsCollection)
            {
                // The same four fields fill both halves of the row. Adding or removing a cell here
                // breaks the eight-per-row alignment for every later item.
                bodyTable.AddCell(new Phrase(data.ItemTypeName, bodyFont));
                bodyTable.AddCell(new Phrase(data.SafeLoad, bodyFont));
                bodyTable.AddCell(new Phrase(data.SerialNo, bodyFont));
                bodyTable.AddCell(new Phrase(data.LocationName, bodyFont));
                bodyTable.AddCell(new Phrase(data.ItemTypeName, bodyFont));
                bodyTable.AddCell(new Phrase(data.SafeLoad, bodyFont));
                bodyTable.AddCell(new Phrase(data.SerialNo, bodyFont));
                bodyTable.AddCell(new Phrase(data.LocationName, bodyFont));
            }

            // Set the total width of the table
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Draw the table in the desired location
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, headerY, writer.DirectContent);
        }

        /// <summary>
        /// Offset in points below the top margin for the item table.
        /// </summary>
        private float CrewHoursTableTop()
        {
            return 135;
        }

        /// <summary>
        /// Asks for a target file and then builds the PDF on a worker task, so the UI thread stays
        /// responsive while the progress window runs. Nothing happens if the dialog is cancelled.
        /// </summary>
        private void ExecuteDocketpdf(object obj)
        {
            {

                // Show save file dialog to allow the user to specify the location and name of the PDF file
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                // Filter index 1 is PDF. The name is used as typed, so a name chosen under "All
                // files" may have no .pdf extension.
                saveFileDialog.Filter = "PDF Files (*.pdf)|*.pdf|All files (*.*)|*.*";

                if (saveFileDialog.ShowDialog() == true)
                {
                    // The progress window is created and shown on the UI thread. It is closed
                    // again inside Dispatcher.Invoke, because the worker task may not touch WPF
                    // objects directly.
                    var frmView = new frmProgressBar();
                    frmView.Progress = 0;
                    frmView.Show();
                    frmView.Start();
                    // Create a Document object
                    Document document = new Document(PageSize.A4, 36, 36, 72, 72);
                    document.Open();
                    // Everything below runs on a thread-pool thread. The sections draw straight
                    // onto writer.DirectContent at fixed coordinates, so their call order only
                    // decides which one paints over the other where they overlap.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {

                            // Create a PdfWriter to write the PDF file
                            PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(saveFileDialog.FileName, FileMode.Create));
                            // GetInstance binds the writer to the document. FileMode.Create
                            // overwrites an existing file of the same name.
                            document.Open();

                            // Add the header to the page
                            LogoHeader(writer, document, 20);
                            // Add the body content below the header
                            CreateCrewHoursTable(writer, document);
                            document.Close();

                            // Invoke blocks the worker until the user dismisses the message box.
                            // Process.Start then hands the file to the shell, which opens it in
                            // the default PDF viewer.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                frmView.Close();
                                var msgWindow = new frmMessageBox { Message = "PDF created successfully.", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" };
                                msgWindow.ShowDialog();
                                Process.Start(new ProcessStartInfo(saveFileDialog.FileName) { UseShellExecute = true });

                            });
                        }
                        catch (Exception ex)
                        {
                            // Any failure, including a locked or read-only target file, lands
                            // here, and the message shows only the exception text.
                            Application.Current.Dispatcher.Invoke(() => frmView.Close());
                            MessageBox.Show("Error while exporting data: " + ex.Message, "Error");
                        }
                        finally { document.Close(); }
                    });
                }
            }
        }

        /// <summary>
        /// Draws the boxed header at the top of the page: an empty left cell, a "DRAFT COPY" centre
        /// cell and a right cell holding rig, job and client IDs. It then draws the report title
        /// block beneath. Both are positioned absolutely.
        /// </summary>
        private void ExaminationReportHeader(PdfWriter writer, Document doc, string title)
        {
            // Rig, job number and client come from the session detail. Their values are
            // concatenated into the text as returned.
            FetchDataDetails fetchDataDetails = new FetchDataDetailsSession().GetDetail();

            // Create a PdfPTable with 3 columns
            PdfPTable headerTable = new PdfPTable(3);

            headerTable.DefaultCell.BorderColor = BaseColor.BLACK;

            // Empty placeholder cell that keeps the three-column layout. Removing it would shift
            // "DRAFT COPY" to the left column and leave the row incomplete.
            PdfPCell cell4 = new PdfPCell(new Phrase(""));
            cell4.HorizontalAlignment = Element.ALIGN_CENTER;
            cell4.VerticalAlignment = Element.ALIGN_MIDDLE;
            cell4.BorderColor = BaseColor.BLACK;
            cell4.BorderWidth = 1.5f;
            headerTable.AddCell(cell4);

            Font subFont = new Font(Font.FontFamily.HELVETICA, 10, Font.BOLD, BaseColor.BLACK);
            PdfPCell cell = new PdfPCell(new Phrase("DRAFT COPY", subFont));
            cell.HorizontalAlignment = Element.ALIGN_CENTER; 
            cell.VerticalAlignment = Element.ALIGN_MIDDLE; 
            cell.BorderColor = BaseColor.BLACK;
            cell.BorderWidth = 1.5f;
            headerTable.AddCell(cell);

            Font subFont1 = new Font(Font.FontFamily.HELVETICA, 8, Font.NORMAL, BaseColor.BLACK);



            // The nested one-column table stacks the three ID lines inside the single right-hand
            // cell.
            PdfPTable table1 = new PdfPTable(1);
            table1.DefaultCell.Border = Rectangle.NO_BORDER;
            // Create a table with 1 column

            PdfPCell cell1 = new PdfPCell(new Phrase("RigID:" + fetchDataDetails.Rig, subFont1));
            cell1.HorizontalAlignment = Element.ALIGN_LEFT;
            cell1.BorderColor = BaseColor.BLACK;
            table1.AddCell(cell1);

            PdfPCell cell2 = new PdfPCell(new Phrase("JobID:" + fetchDataDetails.JobNo, subFont1));
            cell2.HorizontalAlignment = Element.ALIGN_LEFT;
            cell2.BorderColor = BaseColor.BLACK;
            table1.AddCell(cell2);

            PdfPCell cell3 = new PdfPCell(new Phrase("ClientID:" + fetchDataDetails.Client, subFont1));
            cell3.HorizontalAlignment = Element.ALIGN_LEFT;
            cell3.BorderColor = BaseColor.BLACK;
            table1.AddCell(cell3);

            // Add the second table to the third cell of the main table
            PdfPCell cell5 = new PdfPCell(table1);
            cell5.BorderColor = BaseColor.BLACK;
            cell5.BorderWidth = 1.5f;
          
            headerTable.AddCell(cell5);





            // TotalWidth must be set before TotalHeight is read on the next line, because row
            // heights are only computed once the width is known.
            headerTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // The y passed is the table's top edge. 842 - 72 + TotalHeight puts the header inside
            // the top margin, with its bottom edge on the margin line.
            headerTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + headerTable.TotalHeight, writer.DirectContent);





            // Title and compliance line under the header. It is a separate table so it can be
            // centred across the full width without borders.
            PdfPTable table2 = new PdfPTable(1);
            table2.DefaultCell.Border = Rectangle.NO_BORDER;
            // Create a table with 1 column

            PdfPCell cell6 = new PdfPCell(new Phrase("REPORT OF THOROUGH EXAMINATION AND / OR TEST OF LIFTING APPLICATION / ACCESSORY", new Font(Font.FontFamily.HELVETICA, 10, Font.BOLD, BaseColor.BLACK)));
            cell6.HorizontalAlignment = Element.ALIGN_CENTER;
            cell6.Border = Rectangle.NO_BORDER;
            table2.AddCell(cell6);

            Font subFont2 = new Font(Font.FontFamily.HELVETICA, 6, Font.NORMAL, BaseColor.BLACK);
            PdfPCell cell7 = new PdfPCell(new Phrase("This Report complies with the requirements of the Lifting Operations and Lifting Equipment Regulations 1998,LEEA,ASNT", subFont2));
            cell7.HorizontalAlignment = Element.ALIGN_CENTER;
            
            cell7.Border = Rectangle.NO_BORDER;
            table2.AddCell(cell7);

            // Set before TotalHeight is read below, for the same reason as the header table.
            table2.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // The +50 lifts the title back up. Its position depends on both tables' computed
            // heights, so longer ID text or a wrapped title moves it.
            table2.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin - headerTable.TotalHeight - table2.TotalHeight + 50, writer.DirectContent);
        }

        /// <summary>
        /// Draws the customer and inspection details box for one item. Work order, report and
        /// purchase order numbers are printed as empty underlined fields.
        /// </summary>
        private void CustomerSection(PdfWriter writer, Document doc, string title, ItemInspectionDataModel data)
        {
            // Only Client is taken from the session here. Every other value comes from the item
            // passed in.
            FetchDataDetails fetchDataDetails = new FetchDataDetailsSession().GetDetail();

            // Calculate the y-position where the body cell should end
            float headerY = doc.TopMargin - CustomerSectionTop() - 20;

            // Create a PdfPTable with 1 column
            PdfPTable bodyTable = new PdfPTable(1);

            // Set the total width of the table
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Create a PdfPTable with 6 columns
            PdfPTable nextTable = new PdfPTable(new float[] { 1f, 0.1f, 1f, 1f, 0.1f, 1f });
            nextTable.TotalWidth = bodyTable.TotalWidth;

            // Add some data to the columns
            string[][] rowData = new string[][]
            {
            new string[] { "Customer:", fetchDataDetails.Client },
            new string[] { "Date Of Inspection:", data.InspectDate.ToString() },
            new string[] { "Work Order No:", "" },
            new string[] { "Inspection Report No:", "" },
            new string[] { "Purchased Order No:", "" },
            new string[] { "Work Location:", data.LocationName }
            };

            // Each pair adds three cells, so six pairs fill three complete rows. An odd number of
            // pairs would leave a half row that iText does not draw.
            foreach (var row in rowData)
            {
                PdfPCell cellLeft = new PdfPCell(new Phrase(row[0], new Font(Font.FontFamily.HELVETICA, 8)));
                cellLeft.Border = Rectangle.NO_BORDER;
                nextTable.AddCell(cellLeft);
                nextTable.AddCell(createSpacerCell());

                PdfPCell cellRight = new PdfPCell(new Phrase(row[1], new Font(Font.FontFamily.HELVETICA, 8)));
                cellRight.Border = Rectangle.NO_BORDER;
                // A bottom rule under only the value cell gives the fill-in-line look.
                cellRight.BorderWidthBottom = 1;
                nextTable.AddCell(cellRight);
            }


            // Add some other tables to the cell
            PdfPCell cell = new PdfPCell(nextTable);
            // Fixed at 50 pt for three rows of 8 pt text. Content taller than this is clipped, not
            // grown.
            cell.FixedHeight = 50;
            cell.BorderWidth = 1;
            bodyTable.AddCell(cell);

            // Draw the table in the desired location
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + headerY, writer.DirectContent);
        }

        /// <summary>
        /// Borderless empty cell used as a gap column between label and value.
        /// </summary>
        private PdfPCell createSpacerCell()
        {
            PdfPCell spacerCell = new PdfPCell(new Phrase(""));
            spacerCell.Border = Rectangle.NO_BORDER;
            return spacerCell;
        }

        /// <summary>
        /// Offset in points for the details box.
        /// </summary>
        private float CustomerSectionTop()
        {
            return 90; // Adjust this value based on the height of your header
        }

        /// <summary>
        /// One-line "Type of Inspection" box. The value is always the literal "None".
        /// </summary>
        private void InspectionTypeSection(PdfWriter writer, Document doc, string title)
        {
            // Calculate the y-position where the body cell should end
            float headerY = doc.TopMargin - InspectionTypeSectionTop() - 20;

            // Create a PdfPTable with 1 column
            PdfPTable bodyTable = new PdfPTable(1);

            // Set the total width of the table
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Create a PdfPTable with 3 columns
            PdfPTable nextTable = new PdfPTable(new float[] { 1f, 0.1f, 1f });
            nextTable.TotalWidth = bodyTable.TotalWidth;

            // Add some data to the columns
            string[][] rowData = new string[][]
            {
                new string[] { "Type of Inspection:", "None" },
            };

            // One pair fills the three columns exactly. A second pair would start a new row that
            // the fixed 20 pt height has no room for.
            foreach (var row in rowData)
            {
                PdfPCell cellLeft = new PdfPCell(new Phrase(row[0], new Font(Font.FontFamily.HELVETICA, 8)));
                cellLeft.Border = Rectangle.NO_BORDER;
                cellLeft.HorizontalAlignment = Element.ALIGN_LEFT;
                cellLeft.VerticalAlignment = Element.ALIGN_MIDDLE;
                nextTable.AddCell(cellLeft);

                nextTable.AddCell(createSpacerCell());

                PdfPCell cellRight = new PdfPCell(new Phrase(row[1], new Font(Font.FontFamily.HELVETICA, 8)));
                cellRight.Border = Rectangle.NO_BORDER;
                cellRight.HorizontalAlignment = Element.ALIGN_LEFT;
                cellRight.VerticalAlignment = Element.ALIGN_MIDDLE;
                nextTable.AddCell(cellRight);
            }

            // Add some other tables to the cell
            PdfPCell cell = new PdfPCell(nextTable);
            cell.FixedHeight = 20;
            cell.BorderWidth = 1;
            bodyTable.AddCell(cell);

            // Draw the table in the desired location
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + headerY, writer.DirectContent);
        }

        private float InspectionTypeSectionTop()
        {
            return 145; // Adjust this value based on the height of your header
        }

        /// <summary>
        /// Draws the five-column item row with a 20 pt header and a 100 pt data row. The top edge
        /// is at 842 - 72 - 100 - 20 = 650 pt on A4.
        /// </summary>
        private void ItemTableSection(PdfWriter writer, Document doc, string title, ItemInspectionDataModel data)
        {
            // Calculate the y-position where the body cell should end
            float headerY = doc.PageSize.Height - doc.TopMargin - ItemTableSectionTop() - 20;
            // Create a PdfPTable for the body
            PdfPTable bodyTable = new PdfPTable(5);
            // This is ignored for absolute drawing. The TotalWidth set before WriteSelectedRows
            // decides the width.
            bodyTable.WidthPercentage = 100;
            float headerHeight = 20;
            float cellHeight = 100;

            // Create header font with reduced size
            Font headerFont = new Font(Font.FontFamily.HELVETICA, 9, Font.BOLD);

            // Add header cells
            PdfPCell cell1 = new PdfPCell(new Phrase("I.D.NUMBER",headerFont));
            cell1.FixedHeight = headerHeight;
            bodyTable.AddCell(cell1);

            PdfPCell cell2 = new PdfPCell(new Phrase("QTY", headerFont));
            cell2.FixedHeight = headerHeight;
            bodyTable.AddCell(cell2);

            PdfPCell cell3 = new PdfPCell(new Phrase("DESCRIPTION", headerFont));
            cell3.FixedHeight = headerHeight;
            bodyTable.AddCell(cell3);

            PdfPCell cell4 = new PdfPCell(new Phrase("SWL/Payload", headerFont));
            cell4.FixedHeight = headerHeight;
            bodyTable.AddCell(cell4);

            PdfPCell cell5 = new PdfPCell(new Phrase("PROOF LOAD", headerFont));
            cell5.FixedHeight = headerHeight;
            bodyTable.AddCell(cell5);

            // Add data cells
            PdfPCell datarow1 = new PdfPCell(new Phrase(data.SerialNo));
            // Fixed heights keep the section from growing into the boxes drawn below it, at the
            // cost of clipping long descriptions.
            datarow1.FixedHeight = cellHeight;
            bodyTable.AddCell(datarow1);

            PdfPCell datarow2 = new PdfPCell(new Phrase(data.Quantity));
            datarow2.FixedHeight = cellHeight;
            bodyTable.AddCell(datarow2);


            PdfPCell datarow3 = new PdfPCell(new Phrase(data.Description));
            datarow3.FixedHeight = cellHeight;
            bodyTable.AddCell(datarow3);


            PdfPCell datarow4 = new PdfPCell(new Phrase(data.SafeLoad));
            datarow4.FixedHeight = cellHeight;
            bodyTable.AddCell(datarow4);

            PdfPCell datarow5 = new PdfPCell(new Phrase(data.ProofLoad));
            datarow5.FixedHeight = cellHeight;
            bodyTable.AddCell(datarow5);

            // Set the total width of the table
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Draw the table in the desired location
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, headerY, writer.DirectContent);
        }

        private float ItemTableSectionTop()
        {
            return 100; // Adjust this value based on the height of your header
        }

        /// <summary>
        /// "Examined in accordance with" box. Its top edge is at 842 - 72 + (72 - 300 - 20) = 522
        /// pt on A4.
        /// </summary>
        private void ExaminedAccordanceSection(PdfWriter writer, Document doc, string title)
        {
            // Calculate the y-position where the body cell should end
            float headerY = doc.TopMargin - ExaminedAccordanceSectionTop() - 20;

            // Create a PdfPTable with 1 column
            PdfPTable bodyTable = new PdfPTable(1);

            // Set the total width of the table
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Create a PdfPTable with 3 columns
            PdfPTable nextTable = new PdfPTable(new float[] { 1f, -0.4f, 1f });
            nextTable.TotalWidth = bodyTable.TotalWidth;

            // Add some data to the columns
            string[][] rowData = new string[][]
            {
                new string[] { "Examined Accordance with:", "BRAVOCO RIGGING AND LIFTING OPERATION-SECTION 6.6.5 DEFECTIVE EQUIPMENT" },
            };

            foreach (var row in rowData)
            {
                PdfPCell cellLeft = new PdfPCell(new Phrase(row[0], new Font(Font.FontFamily.HELVETICA, 8,Font.BOLD)));
                cellLeft.Border = Rectangle.NO_BORDER;
                cellLeft.HorizontalAlignment = Element.ALIGN_LEFT;
                cellLeft.VerticalAlignment = Element.ALIGN_MIDDLE;
                nextTable.AddCell(cellLeft);

                nextTable.AddCell(createSpacerCell());

                PdfPCell cellRight = new PdfPCell(new Phrase(row[1], new Font(Font.FontFamily.HELVETICA, 8)));
                cellRight.Border = Rectangle.NO_BORDER;
                cellRight.HorizontalAlignment = Element.ALIGN_LEFT;
                cellRight.VerticalAlignment = Element.ALIGN_MIDDLE;
                nextTable.AddCell(cellRight);
            }

            // Add some other tables to the cell
            PdfPCell cell = new PdfPCell(nextTable);
            // 30 pt leaves room for the long value to wrap to roughly two lines of 8 pt text.
            cell.FixedHeight = 30;
            cell.BorderWidth = 1;
            bodyTable.AddCell(cell);

            // Draw the table in the desired location
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + headerY, writer.DirectContent);
        }

        private float ExaminedAccordanceSectionTop()
        {
            return 300; // Adjust this value based on the height of your header
        }

        /// <summary>
        /// MPI details box. Its top edge is at 842 - 72 + (72 - 340 - 20) = 482 pt on A4.
        /// </summary>
        private void MpiDetailsSection(PdfWriter writer, Document doc, string title)
        {
            // Calculate the y-position where the body cell should end
            float headerY = doc.TopMargin - MpiDetailsSectionTop() -20;

            // Create a PdfPTable with 1 column
            PdfPTable bodyTable = new PdfPTable(1);

            // Set the total width of the table
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Create a PdfPTable with 5 columns
            PdfPTable nextTable = new PdfPTable(new float[] { 1f, 1f, 1f, 1f, 1f });
            nextTable.TotalWidth = bodyTable.TotalWidth;

            // Add some data to the columns
            string[][] rowData = new string[][]
            {
                new string[] { "MPI Details:", "Done By:", "N/A", "Certification No:", "MPI Date" },
            };

            // The inner loop reads exactly five entries, so every row here must have at least five
            // strings or indexing throws.
            foreach (var row in rowData)
            {
                for (int i = 0; i < 5; i++)
                {
                    PdfPCell cellLeft = new PdfPCell(new Phrase(row[i], new Font(Font.FontFamily.HELVETICA, 8)));
                    cellLeft.Border = Rectangle.NO_BORDER;
                    cellLeft.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellLeft.VerticalAlignment = Element.ALIGN_MIDDLE;
                    nextTable.AddCell(cellLeft);
                }
            }

            // Add some other tables to the cell
            PdfPCell cell = new PdfPCell(nextTable);
            cell.FixedHeight = 30;
            cell.BorderWidth = 1;
            bodyTable.AddCell(cell);

            // Draw the table in the desired location
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + headerY, writer.DirectContent);
        }

        private float MpiDetailsSectionTop()
        {
            return 340; // Adjust this value based on the height of your header
        }

        /// <summary>
        /// Second MPI box, drawn 40 pt below the previous one at 442 pt on A4. It uses the same
        /// five-cell row rule.
        /// </summary>
        private void SecondMpiDetailsSection(PdfWriter writer, Document doc, string title)
        {
            // Calculate the y-position where the body cell should end
            float headerY = doc.TopMargin - SecondMpiDetailsSectionTop() - 20;

            // Create a PdfPTable with 1 column
            PdfPTable bodyTable = new PdfPTable(1);

            // Set the total width of the table
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Create a PdfPTable with 5 columns
            PdfPTable nextTable = new PdfPTable(new float[] { 1f, 1f, 1f, 1f, 1f });
            nextTable.TotalWidth = bodyTable.TotalWidth;

            // Add some data to the columns
            string[][] rowData = new string[][]
            {
                new string[] { "MPI Details:", "N/A", "Certification No:", "N/A", "MPI Date" },
            };

            foreach (var row in rowData)
            {
                // Five cells fill the five columns in one row. A shorter row array throws
                // IndexOutOfRangeException.
                for (int i = 0; i < 5; i++)
                {
                    PdfPCell cellLeft = new PdfPCell(new Phrase(row[i], new Font(Font.FontFamily.HELVETICA, 8)));
                    cellLeft.Border = Rectangle.NO_BORDER;
                    cellLeft.HorizontalAlignment = Element.ALIGN_LEFT;
                    cellLeft.VerticalAlignment = Element.ALIGN_MIDDLE;
                    nextTable.AddCell(cellLeft);
                }
            }

            // Add some other tables to the cell
            PdfPCell cell = new PdfPCell(nextTable);
            cell.FixedHeight = 30;
            cell.BorderWidth = 1;
            bodyTable.AddCell(cell);

            // Draw the table in the desired location
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + headerY, writer.DirectContent);
        }

        private float SecondMpiDetailsSectionTop()
        {
            return 380; // Adjust this value based on the height of your header
        }
    }
}
