/*
 * Builds the inspection registers as PDF files with iTextSharp, using the job, inspector and item
 * data that the rest of the view model holds. Each register handler follows the same path: it asks
 * for a file name, binds a landscape Document to a new FileStream through a PdfWriter with the
 * watermark page event, and opens the document. It then shows the progress window and fills the
 * document on a worker thread, updating the window through its Dispatcher. After that it closes
 * the document back on the UI thread and opens the file in the shell. The not-found, load test and
 * items registers read the date-filtered OriginalList, while the rope access register reads the
 * grid rows in ItemsCollection once it has checked them for unsaved changes. Every register starts
 * with the same three-column header block, and the three cell helpers at the end print "N/A" for
 * any blank value.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Microsoft.Win32;
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LiftingGear_Windows.Classes;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Writes the not-found items register, with a nine-column row for each date-filtered item.
        /// If the save dialog is cancelled it returns before any file or progress window exists.
        /// </summary>
        private async void ExecuteAddNotFoundRegister(object obj)
        {
            // The timestamp goes down to milliseconds, so two exports in a row get different
            // default names.
            var dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Not_Found_Inspection_Register" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf"
            };

            // ShowDialog returns a nullable bool, so only an explicit OK goes on; a false or a
            // null cancels the export.
            if (dlg.ShowDialog() != true) return;

            // This is landscape A4, with margins of 36 points on the left, right and bottom and 50
            // points on the top.
            var doc = new Document(PageSize.A4.Rotate(), 36, 36, 50, 36);
            // FileMode.Create replaces any existing file of that name, so the file is empty before
            // the writer starts.
            var writer = PdfWriter.GetInstance(doc, new FileStream(dlg.FileName, FileMode.Create));
            // The page event is attached before Open, so every page, including the first, gets the
            // watermark.
            writer.PageEvent = new CustomWatermarkEventHandler();
            // Elements can only be added to the document after Open. The worker thread below
            // relies on this having already run.
            doc.Open();

            var titleFont = FontFactory.GetFont("Helvetica-Bold", 14);
            var bold = FontFactory.GetFont("Helvetica-Bold", 9);
            var normal = FontFactory.GetFont("Helvetica", 9);
            var smallBold = FontFactory.GetFont("Helvetica-Bold", 8);
            var smallNormal = FontFactory.GetFont("Helvetica", 8);

            // The job context and the inspector are read here on the UI thread, before the work
            // moves to the worker thread.
            JobContextInfo info = GetJobContextInfo();
            // The inspector is the one on the first grid row. An empty grid gives 0, and the
            // lookup result is then used with null checks below.
            int inspId = ItemsCollection.Select(x => x.InspectorId).FirstOrDefault();
            var insInfo = GetInspectorInfoById(inspId);

            // The progress window is created and shown on the UI thread. From here on, the worker
            // can reach it only through its Dispatcher.
            frmProgressBar progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();




            // The whole document body is built on a thread-pool thread. This method resumes on the
            // UI thread only after every table has been added, and only then is the document
            // closed.
            await Task.Run(async () =>
            {
            var headerTable = new PdfPTable(3)
            {
                WidthPercentage = 100
            };
            // These widths are relative: the left, middle and right columns take 22%, 58% and 20%
            // of the usable page width.
            headerTable.SetWidths(new float[] { 22f, 58f, 20f });

            // Fonts
            var labelFont = FontFactory.GetFont("Arial", 8, Font.BOLD);
            var valueFont = FontFactory.GetFont("Arial", 8, Font.NORMAL);

            // ===== COLUMN 1 =====
            var col1Cell = new PdfPCell
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_LEFT,
                VerticalAlignment = Element.ALIGN_TOP
            };

            // The left column is a nested two-column table of label and value pairs, split 30/70.
            var col1Table = new PdfPTable(2)
            {
                WidthPercentage = 100
            };
            col1Table.SetWidths(new float[] { 30f, 70f });

            col1Table.AddCell(CreateCell("Rig:", labelFont, Element.ALIGN_LEFT));
            col1Table.AddCell(CreateCell(info.RigName, valueFont, Element.ALIGN_LEFT));

            col1Table.AddCell(CreateCell("Inspector:", labelFont, Element.ALIGN_LEFT));
            // If no inspector was found, insInfo is null, so the value is null and CreateCell
            // prints "N/A".
            col1Table.AddCell(CreateCell(insInfo?.InspectorName, valueFont, Element.ALIGN_LEFT));

            col1Table.AddCell(CreateCell("JobNo:", labelFont, Element.ALIGN_LEFT));
            col1Table.AddCell(CreateCell(info.JobNumber, valueFont, Element.ALIGN_LEFT));

            col1Cell.AddElement(col1Table);
            headerTable.AddCell(col1Cell);

            // ===== COLUMN 2 =====
            var col2Cell = new PdfPCell
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_TOP
            };

            var col2Table = new PdfPTable(1)
            {
                WidthPercentage = 100,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            // Logo cell
            var logoCell = new PdfPCell
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_BOTTOM,
                PaddingBottom = 5
            };

            // If loading the logo throws, the error is only logged. The cell is then added with no
            // content, and the rest of the header is still written.
            try
            {
                Image logo = null;
                
                // Try to load organization-specific logo
                byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();
                // An empty or missing logo array takes the blank branch, so Image.GetInstance
                // never sees zero bytes.
                if (logoBytes != null && logoBytes.Length > 0)
                {
                    logo = Image.GetInstance(logoBytes);
                    // ScaleToFit keeps the aspect ratio and fits the image inside 100 by 40
                    // points. For example, a 400 by 100 image becomes 100 by 25.
                    logo.ScaleToFit(100f, 40f);
                    logo.Alignment = Element.ALIGN_CENTER;
                    logoCell.AddElement(logo);
                }
                else
                {
                    // If no organization logo available, create an empty cell (blank space)
                    logoCell.AddElement(new Phrase(""));
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "PDF Logo Load");
            }

            // The logo row comes first and the title row under it, both in the one-column middle
            // table.
            col2Table.AddCell(logoCell);

            // Header title cell
            var headerCell = new PdfPCell(new Phrase("NOT FOUND ITEMS REGISTER", titleFont))
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_BOTTOM,
                PaddingTop = 0
            };

            col2Table.AddCell(headerCell);

            col2Cell.AddElement(col2Table);
            headerTable.AddCell(col2Cell);

            // ===== COLUMN 3 =====
            var col3Cell = new PdfPCell
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_RIGHT,
                VerticalAlignment = Element.ALIGN_TOP
            };

            var col3Table = new PdfPTable(2)
            {
                WidthPercentage = 100
            };
            col3Table.SetWidths(new float[] { 40f, 60f });
            col3Table.HorizontalAlignment = Element.ALIGN_RIGHT;

            col3Table.AddCell(CreateCell("Date:", labelFont, Element.ALIGN_RIGHT));
            // This is the export date, not an inspection date, written like "05-Mar-2021".
            col3Table.AddCell(CreateCell($"{DateTime.Now:dd-MMM-yyyy}", valueFont, Element.ALIGN_LEFT));

            col3Table.AddCell(CreateCell("Color Code:", labelFont, Element.ALIGN_RIGHT));
            // A null colour prints "NA". A non-null but blank colour reaches CreateCell and prints
            // "N/A" instead.
            col3Table.AddCell(CreateCell(info.CertifiedEquipmentColor ?? "NA", valueFont, Element.ALIGN_LEFT));

            col3Cell.AddElement(col3Table);
            headerTable.AddCell(col3Cell);

            // The header block is added before the item table, so it appears only once, at the top
            // of the first page.
            doc.Add(headerTable);

            // This empty paragraph leaves a line of space between the header block and the item
            // table.
            doc.Add(new Paragraph("\n"));

            // ================= TABLE =================
            int columnCount = 9;
            // There is one relative width for each of the nine columns, in the same order as the
            // headers and the row cells below.
            float[] columnWidths = new[]
            {
            10f,   // Cert Id
            13f,   // Serial Number
            14f,   // Item Type
            13f,   // Description
            14f,   // Location
            7f,    // PL
            8f,    // SWL + Unit
            11f,   // Inspection Date
            10f    // DPIS
                    };

           
            // The session detail supplies the job number that goes at the start of the certificate
            // number.
            var JobInfo = new FetchDataDetailsSession().GetDetail();
            // Only items whose SubCategoryId equals this value get a composed certificate number.
            // All other items show "0".
            int subCategoryId = 19;

            

            // The rows come from OriginalList after the date filter, not from the grid, so the
            // register follows the date range rather than what the grid shows.
            var allItems = ApplyDateFilterToList(OriginalList);
            int total = allItems.Count;
            int itemsProcessed = 0;

            // HeaderRows = 1 repeats the gray header row on every page. With SplitLate false and
            // SplitRows true, a tall row is split where the page ends instead of being moved whole
            // to the next page.
            var mainTable = new PdfPTable(columnCount)
            {
                WidthPercentage = 100,
                HeaderRows = 1,
                SplitLate = false,
                SplitRows = true     // Allow PDF to split rows if needed
            };
            mainTable.SetWidths(columnWidths);

            // The header order must match the order of the AddCell calls in the loop. Cells fill
            // the table row by row, so any mismatch moves every value under the wrong heading.
            string[] headers =
            {
            "Cert Id",
            "Serial Number",
            "Item Type",
            "Description",
            "Location",
            "PL",
            "SWL",
            "Inspection Date",
            "DPIS"
        };

            // Each header cell is boxed and filled with light gray, while the values use
            // CreateCellForRegister.
            foreach (var h in headers)
            {
                var hc = CreateCell(h, smallBold, Element.ALIGN_CENTER);
                hc.BackgroundColor = BaseColor.LIGHT_GRAY;
                hc.Border = Rectangle.BOX;
                mainTable.AddCell(hc);
            }

            // When the filtered list is empty, the loop body never runs, so the progress division
            // below always has a total of at least 1.
            for (int i = 0; i < total; i++)
            {
                var item = allItems[i];

                // The unit is appended after a space when there is one. For example, SafeLoad "5"
                // with SWLUnit "t" gives "5 t", and an empty unit leaves "5".
                string swlWithUnit =
                string.IsNullOrEmpty(item.SWLUnit)
                    ? item.SafeLoad
                    : item.SafeLoad + " " + item.SWLUnit;

                // With JobNo "J100" and CertId 7, this gives "J100/NFR/7" for a matching item.
                string certNo =
               (item.SubCategoryId == subCategoryId)
               ? $"{JobInfo.JobNo}/NFR/{item.CertId}"
               : "0";

                mainTable.AddCell(CreateCellForRegister(certNo, smallNormal));
                mainTable.AddCell(CreateCellForRegister(item.SerialNo, smallNormal));
                mainTable.AddCell(CreateCellForRegister(item.ItemTypeName, smallNormal));
                mainTable.AddCell(CreateCellForRegister(item.Description, smallNormal));
                mainTable.AddCell(CreateCellForRegister(item.LocationName, smallNormal));
                mainTable.AddCell(CreateCellForRegister(item.ProofLoad, smallNormal));
                mainTable.AddCell(CreateCellForRegister(swlWithUnit, smallNormal));
                mainTable.AddCell(CreateCellForRegister(item.InspectDate, smallNormal));
                // A null DPIS prints "UNKNOWN", but an empty or whitespace DPIS still prints "N/A"
                // through CreateCellForRegister.
                mainTable.AddCell(CreateCellForRegister(item.DPIS ?? "UNKNOWN", smallNormal));

                
                itemsProcessed++;
                // Invoke waits until the UI thread has run the update, so the captured count is
                // the current one when it is read.
                progressBar.Dispatcher.Invoke(() =>
                {
                    // The percentage uses integer division. For example, 3 of 8 items gives 300 /
                    // 8 = 37.
                    progressBar.Progress = (itemsProcessed * 100) / total;
                });

            }

            // The table is added only after all its rows are built, so the PDF layout work happens
            // here in one call.
            doc.Add(mainTable);

            // ================= FOOTER =================
            var footerTable = new PdfPTable(1)
            {
                WidthPercentage = 100,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            // The footer text comes from the reportFooter member and is centred under the last
            // row, 20 points below it.
            var footerCell = new PdfPCell(new Phrase(reportFooter, valueFont))
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_BOTTOM,
                PaddingTop = 20
            };

            footerTable.AddCell(footerCell);
            doc.Add(footerTable);


            });


            // Closing the document finishes the PDF file. It has to come after the await, because
            // the worker is still adding to the document until then.
            doc.Close();

            // This update runs on the UI thread after the await, so it sets the window directly
            // without using the Dispatcher.
            progressBar.Progress = 100;
            progressBar.Close();
            // UseShellExecute opens the saved file in whatever program the system has registered
            // for PDF files.
            Process.Start(new ProcessStartInfo(dlg.FileName) { UseShellExecute = true });
        }
        /// <summary>
        /// Writes the load test items register with thirteen columns. The rows are put in separate
        /// tables of 50, and each table after the first starts on a new page.
        /// </summary>
        private async void ExecuteAddLoadTestRegister(object obj)
        {
            var dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Load_Test_Items_Register" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf"
            };

            if (dlg.ShowDialog() != true) return;

            // This uses the same landscape A4 page, margins and watermark as the not-found
            // register.
            var doc = new Document(PageSize.A4.Rotate(), 36, 36, 50, 36);
            var writer = PdfWriter.GetInstance(doc, new FileStream(dlg.FileName, FileMode.Create));
            writer.PageEvent = new CustomWatermarkEventHandler();
            doc.Open();

            var titleFont = FontFactory.GetFont("Helvetica-Bold", 14);
            var bold = FontFactory.GetFont("Helvetica-Bold", 9);
            var normal = FontFactory.GetFont("Helvetica", 9);
            var smallBold = FontFactory.GetFont("Helvetica-Bold", 8);
            var smallNormal = FontFactory.GetFont("Helvetica", 8);

            // The client, rig and job number come from the job context. The inspector is again
            // taken from the first grid row.
            JobContextInfo info = GetJobContextInfo();
            int inspId = ItemsCollection.Select(x => x.InspectorId).FirstOrDefault();
            var insInfo = GetInspectorInfoById(inspId);


            frmProgressBar progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();


              // As in the not-found register, the document is filled on a worker thread and is
              // closed only after that work finishes.
              await Task.Run(async () =>
            {



                var headerTable = new PdfPTable(3)
            {
                WidthPercentage = 100
            };
            headerTable.SetWidths(new float[] { 22f, 58f, 20f });

            // Fonts
            var labelFont = FontFactory.GetFont("Arial", 8, Font.BOLD);
            var valueFont = FontFactory.GetFont("Arial", 8, Font.NORMAL);

            // ===== COLUMN 1 =====
            var col1Cell = new PdfPCell
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_LEFT,
                VerticalAlignment = Element.ALIGN_TOP
            };

            var col1Table = new PdfPTable(2)
            {
                WidthPercentage = 100
            };
            col1Table.SetWidths(new float[] { 30f, 70f });

            // The left column of this header shows the client, then the rig name under the label
            // "Vessel / Item", then the job number.
            col1Table.AddCell(CreateCell("Client:", labelFont, Element.ALIGN_LEFT));
            col1Table.AddCell(CreateCell(info.ClientName, valueFont, Element.ALIGN_LEFT));

            col1Table.AddCell(CreateCell("Vessel / Item:", labelFont, Element.ALIGN_LEFT));
            // The rig name is printed here under a different label from the one used in the other
            // registers.
            col1Table.AddCell(CreateCell(info.RigName, valueFont, Element.ALIGN_LEFT));

            col1Table.AddCell(CreateCell("JobNo:", labelFont, Element.ALIGN_LEFT));
            col1Table.AddCell(CreateCell(info.JobNumber, valueFont, Element.ALIGN_LEFT));

            col1Cell.AddElement(col1Table);
            headerTable.AddCell(col1Cell);

            // ===== COLUMN 2 =====
            var col2Cell = new PdfPCell
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_TOP
            };

            var col2Table = new PdfPTable(1)
            {
                WidthPercentage = 100,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            // Logo cell
            var logoCell = new PdfPCell
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_BOTTOM,
                PaddingBottom = 5
            };

            try
            {
                Image logo = null;
                
                // Try to load organization-specific logo
                byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();
                if (logoBytes != null && logoBytes.Length > 0)
                {
                    logo = Image.GetInstance(logoBytes);
                    logo.ScaleToFit(100f, 40f);
                    logo.Alignment = Element.ALIGN_CENTER;
                    logoCell.AddElement(logo);
                }
                else
                {
                    // If no organization logo available, create an empty cell (blank space)
                    logoCell.AddElement(new Phrase(""));
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "PDF Logo Load");
            }

            col2Table.AddCell(logoCell);

            // Header title cell
            var headerCell = new PdfPCell(new Phrase("LOAD TEST ITEMS REGISTER", titleFont))
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_BOTTOM,
                PaddingTop = 0
            };

            col2Table.AddCell(headerCell);

            col2Cell.AddElement(col2Table);
            headerTable.AddCell(col2Cell);

            // ===== COLUMN 3 =====
            var col3Cell = new PdfPCell
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_RIGHT,
                VerticalAlignment = Element.ALIGN_TOP
            };

            var col3Table = new PdfPTable(2)
            {
                WidthPercentage = 100
            };
            col3Table.SetWidths(new float[] { 40f, 60f });
            col3Table.HorizontalAlignment = Element.ALIGN_RIGHT;

            col3Table.AddCell(CreateCell("Date:", labelFont, Element.ALIGN_RIGHT));
            col3Table.AddCell(CreateCell($"{DateTime.Now:dd-MMM-yyyy}", valueFont, Element.ALIGN_LEFT));

            col3Table.AddCell(CreateCell("Inspector:", labelFont, Element.ALIGN_RIGHT));
            // In this register the inspector goes in the right column, where the other registers
            // print the colour code.
            col3Table.AddCell(CreateCell(insInfo?.InspectorName, valueFont, Element.ALIGN_LEFT));

            col3Cell.AddElement(col3Table);
            headerTable.AddCell(col3Cell);


            doc.Add(headerTable);

                doc.Add(new Paragraph("\n"));

                // ================= TABLE =================
                int columnCount = 13;
                // There are thirteen relative widths, one for each header below, in the same
                // order.
                float[] columnWidths = new[]
                {
                6f,   // Report No.
                10f,
                12f,
                7f,
                7f,
                7f,
                7f,
                7f,
                7f,
                7f,
                8f,
                7f,
                8f
            };

                var JobInfo = new FetchDataDetailsSession().GetDetail();
                // Only items in this sub-category get a composed certificate number. Other items
                // get an empty string, which the cell helper prints as "N/A".
                int subCategoryId = 39; // Load Test Items
                                        // Apply date filter to items
                var allItems = ApplyDateFilterToList(OriginalList);
                int total = allItems.Count;
                int itemsProcessed = 0;
                // Rows are written in tables of at most 50 rows each.
                int batchSize = 50;
                // The batch count is rounded up. For example, 120 items give Ceiling(2.4) = 3
                // batches, and 0 items give 0 batches, so no item table is written.
                int totalBatches = (int)Math.Ceiling((double)total / batchSize);


                for (int batch = 0; batch < totalBatches; batch++)
                {
                    // Each batch after the first starts on a new page, so every batch table begins
                    // at the top of a page.
                    if (batch > 0)
                    {
                        doc.NewPage();
                    }

                    // A new table is created for each batch, and each one gets its own gray header
                    // row.
                    var table = new PdfPTable(columnCount)
                    {
                        WidthPercentage = 100,
                        HeaderRows = 1,
                        
                    };
                    table.SetWidths(columnWidths);

                    string[] headers =
                    {
                                    "Report No.",
                                    "Inspected On",
                                    "Location",
                                    "SWL",
                                    "% Above SWL",
                                    "Equipment ID",
                                    "Load Cell / Pressure Gauge",
                                    "Reference Procedure",
                                    "Measurement Reading",
                                    "Drawing Reference",
                                    "Description of Items Inspected",
                                    "Proof Load Applied",
                                    "Result"
                    };

                    foreach (var h in headers)
                    {
                        var hc = CreateCell(h, smallBold, Element.ALIGN_CENTER);
                        hc.BackgroundColor = BaseColor.LIGHT_GRAY;
                        hc.Border = Rectangle.BOX;
                        table.AddCell(hc);
                    }

                    // With 120 items, batch 2 covers indexes 100 up to 120. Math.Min stops the
                    // last batch at the end of the list.
                    int startIndex = batch * batchSize;
                    int endIndex = Math.Min(startIndex + batchSize, total);

                    for (int i = startIndex; i < endIndex; i++)
                    {
                        var item = allItems[i];

                        string swlWithUnit =
                            string.IsNullOrEmpty(item.SWLUnit)
                                ? item.SafeLoad
                                : item.SafeLoad + " " + item.SWLUnit;

                        // For a matching item this gives a number such as "J100/LTR/7", with the
                        // same pattern as the not-found register but using "LTR".
                        string certNo =
                            (item.SubCategoryId == subCategoryId)
                            ? $"{JobInfo.JobNo}/LTR/{item.CertId}"
                            : "";

                        // The cell order here must follow the headers array: report number, date,
                        // location, SWL and so on, ending with the result.
                        table.AddCell(CreateCellForRegister(certNo, smallNormal));
                        table.AddCell(CreateCellForRegister(item.InspectDate, smallNormal));
                        table.AddCell(CreateCellForRegister(item.LocationName, smallNormal));
                        table.AddCell(CreateCellForRegister(swlWithUnit, smallNormal));
                        table.AddCell(CreateCellForRegister(item.PctSafeLoad, smallNormal));
                        table.AddCell(CreateCellForRegister(item.SerialNo, smallNormal));
                        table.AddCell(CreateCellForRegister(item.LoadCell, smallNormal));
                        table.AddCell(CreateCellForRegister(item.StandardName, smallNormal));
                        table.AddCell(CreateCellForRegister(item.MeasurementReading, smallNormal));
                        table.AddCell(CreateCellForRegister(item.DrawingRefNo, smallNormal));
                        table.AddCell(CreateCellForRegister(item.Description, smallNormal));
                        table.AddCell(CreateCellForRegister(item.ProofLoad, smallNormal));
                        table.AddCell(CreateCellForRegister(item.Result, smallNormal));

                        // The counter runs over all batches, so the percentage reaches 100 only at
                        // the last row of the last batch.
                        itemsProcessed++;
                        progressBar.Dispatcher.Invoke(() =>
                        {
                            progressBar.Progress = (itemsProcessed * 100) / total;
                        });
                    }

                    // Each batch table is added when it is complete, before the next batch starts
                    // a new page.
                    doc.Add(table);
                }


                // ================= FOOTER =================
                var footerTable = new PdfPTable(1)
            {
                WidthPercentage = 100,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            var footerCell = new PdfPCell(new Phrase(reportFooter, valueFont))
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_BOTTOM,
                PaddingTop = 20
            };

            footerTable.AddCell(footerCell);
            // The footer is added once, after the last batch.
            doc.Add(footerTable);


            });


            // The document is closed on the UI thread once the worker has added every batch and
            // the footer.
            doc.Close();

            progressBar.Progress = 100;
            progressBar.Close();
            Process.Start(new ProcessStartInfo(dlg.FileName) { UseShellExecute = true });
        }

        /// <summary>
        /// Writes the test items register, for the "Test Item Register" sub-category that
        /// ExecuteGenerateRegister dispatches on.
        /// </summary>
        private void ExecuteAddTestRegister(object obj)
        {
            // This passes the printed title and the default file name prefix to the shared writer.
            ExecuteAddItemsRegister("TEST ITEMS REGISTER", "Test_Items_Register");
        }

        /// <summary>
        /// Writes the visual items register, for the "Visual Items Register" sub-category that
        /// ExecuteGenerateRegister dispatches on.
        /// </summary>
        private void ExecuteAddVisualRegister(object obj)
        {
            // This uses the same shared writer, changing only the title and the file name prefix.
            ExecuteAddItemsRegister("VISUAL ITEMS REGISTER", "Visual_Items_Register");
        }

        /// <summary>
        /// Writes a register as the not-found register is written: landscape A4 with the DRAFT
        /// watermark, filled on a worker thread while the progress window shows, then opened.
        /// Returns at once if the save dialog is cancelled, before any file is created.
        /// </summary>
        private async void ExecuteAddItemsRegister(string title, string fileName)
        {
            // The file name prefix is joined directly to the timestamp, with no separator between
            // them.
            var dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = fileName + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf"
            };

            if (dlg.ShowDialog() != true) return;

            // The document is set up on the UI thread and given to the worker already open.
            var doc = new Document(PageSize.A4.Rotate(), 36, 36, 50, 36);
            var writer = PdfWriter.GetInstance(doc, new FileStream(dlg.FileName, FileMode.Create));
            writer.PageEvent = new CustomWatermarkEventHandler();
            doc.Open();

            // The progress window is shown but never updated during the writing; it only closes
            // once the file is done.
            frmProgressBar progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();

            // Close comes after the awaited task, so every table is in the file before it is
            // finished.
            await Task.Run(() => WriteItemsRegister(doc, title));

            // The task has finished by this point, so closing the document writes out the complete
            // file.
            doc.Close();

            progressBar.Progress = 100;
            progressBar.Close();
            // The saved file is opened in the shell's default PDF viewer.
            Process.Start(new ProcessStartInfo(dlg.FileName) { UseShellExecute = true });
        }

        /// <summary>
        /// The register's pages: the header block (rig, inspector and job number; logo and title;
        /// date and colour code), one row per item of the date-filtered OriginalList with its
        /// result, then the footer. The inspector is the first grid item's, as on the not-found
        /// register; with none found the cell prints "N/A".
        /// </summary>
        private void WriteItemsRegister(Document doc, string title)
        {
            // The fonts are created inside the method, so everything it uses is built on the
            // worker thread that calls it.
            var titleFont = FontFactory.GetFont("Helvetica-Bold", 14);
            var smallBold = FontFactory.GetFont("Helvetica-Bold", 8);
            var smallNormal = FontFactory.GetFont("Helvetica", 8);
            var labelFont = FontFactory.GetFont("Arial", 8, Font.BOLD);
            var valueFont = FontFactory.GetFont("Arial", 8, Font.NORMAL);

            // The job context and inspector lookup run here, on the worker thread, unlike the
            // not-found register, which reads them before Task.Run.
            JobContextInfo info = GetJobContextInfo();
            int inspId = ItemsCollection.Select(x => x.InspectorId).FirstOrDefault();
            var insInfo = GetInspectorInfoById(inspId);

            // This builds the same three-column header block as the not-found register, with the
            // title passed in by the caller.
            var headerTable = new PdfPTable(3)
            {
                WidthPercentage = 100
            };
            headerTable.SetWidths(new float[] { 22f, 58f, 20f });

            // ===== COLUMN 1 =====
            var col1Table = new PdfPTable(2)
            {
                WidthPercentage = 100
            };
            // The left column holds label and value pairs split 30/70: rig, inspector and job
            // number.
            col1Table.SetWidths(new float[] { 30f, 70f });

            col1Table.AddCell(CreateCell("Rig:", labelFont, Element.ALIGN_LEFT));
            col1Table.AddCell(CreateCell(info.RigName, valueFont, Element.ALIGN_LEFT));

            col1Table.AddCell(CreateCell("Inspector:", labelFont, Element.ALIGN_LEFT));
            col1Table.AddCell(CreateCell(insInfo?.InspectorName, valueFont, Element.ALIGN_LEFT));

            col1Table.AddCell(CreateCell("JobNo:", labelFont, Element.ALIGN_LEFT));
            col1Table.AddCell(CreateCell(info.JobNumber, valueFont, Element.ALIGN_LEFT));

            var col1Cell = new PdfPCell
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_LEFT,
                VerticalAlignment = Element.ALIGN_TOP
            };
            col1Cell.AddElement(col1Table);
            headerTable.AddCell(col1Cell);

            // ===== COLUMN 2 =====
            var col2Table = new PdfPTable(1)
            {
                WidthPercentage = 100,
                HorizontalAlignment = Element.ALIGN_CENTER
            };

            var logoCell = new PdfPCell
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_BOTTOM,
                PaddingBottom = 5
            };

            // A logo that fails to load is only logged; the cell stays blank.
            try
            {
                // An empty or missing logo array gives a blank phrase. A logo that throws leaves
                // the cell with nothing added.
                byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();
                if (logoBytes != null && logoBytes.Length > 0)
                {
                    Image logo = Image.GetInstance(logoBytes);
                    // The logo is fitted inside 100 by 40 points and keeps its aspect ratio.
                    logo.ScaleToFit(100f, 40f);
                    logo.Alignment = Element.ALIGN_CENTER;
                    logoCell.AddElement(logo);
                }
                else
                {
                    logoCell.AddElement(new Phrase(""));
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "PDF Logo Load");
            }

            col2Table.AddCell(logoCell);

            // The title cell sits under the logo, and its text is whatever the calling handler
            // passed in.
            col2Table.AddCell(new PdfPCell(new Phrase(title, titleFont))
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_BOTTOM,
                PaddingTop = 0
            });

            var col2Cell = new PdfPCell
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_TOP
            };
            col2Cell.AddElement(col2Table);
            headerTable.AddCell(col2Cell);

            // ===== COLUMN 3 =====
            var col3Table = new PdfPTable(2)
            {
                WidthPercentage = 100
            };
            col3Table.SetWidths(new float[] { 40f, 60f });
            col3Table.HorizontalAlignment = Element.ALIGN_RIGHT;

            col3Table.AddCell(CreateCell("Date:", labelFont, Element.ALIGN_RIGHT));
            col3Table.AddCell(CreateCell($"{DateTime.Now:dd-MMM-yyyy}", valueFont, Element.ALIGN_LEFT));

            col3Table.AddCell(CreateCell("Color Code:", labelFont, Element.ALIGN_RIGHT));
            // There is no "NA" fallback here, so a null or blank colour both print "N/A" through
            // CreateCell.
            col3Table.AddCell(CreateCell(info.CertifiedEquipmentColor, valueFont, Element.ALIGN_LEFT));

            var col3Cell = new PdfPCell
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_RIGHT,
                VerticalAlignment = Element.ALIGN_TOP
            };
            col3Cell.AddElement(col3Table);
            headerTable.AddCell(col3Cell);

            // The header goes once at the top of the first page, followed by a blank paragraph as
            // a spacer.
            doc.Add(headerTable);
            doc.Add(new Paragraph("\n"));

            // ================= TABLE =================
            // Nine relative widths, one for each entry in headers, in the same order.
            var mainTable = new PdfPTable(9)
            {
                WidthPercentage = 100,
                HeaderRows = 1,
                SplitLate = false,
                SplitRows = true
            };
            mainTable.SetWidths(new[] { 13f, 14f, 16f, 13f, 8f, 8f, 10f, 10f, 8f });

            // Unlike the not-found register, there is no certificate number column; this register
            // shows the next examination date and the result.
            string[] headers =
            {
                "Serial Number",
                "Item Type",
                "Description",
                "Location",
                "SWL",
                "PL",
                "Inspection Date",
                "Next Exam",
                "Result"
            };

            // The header cells are boxed and gray, and HeaderRows repeats them on every page.
            foreach (var h in headers)
            {
                var hc = CreateCell(h, smallBold, Element.ALIGN_CENTER);
                hc.BackgroundColor = BaseColor.LIGHT_GRAY;
                hc.Border = Rectangle.BOX;
                mainTable.AddCell(hc);
            }

            // The date filter runs once here to supply the rows, and items are written in the
            // order the filter returns them.
            foreach (var item in ApplyDateFilterToList(OriginalList))
            {
                // For example, SafeLoad "2" with unit "t" prints "2 t", and a blank unit prints
                // just "2".
                string swlWithUnit = string.IsNullOrEmpty(item.SWLUnit) ? item.SafeLoad : item.SafeLoad + " " + item.SWLUnit;

                mainTable.AddCell(CreateCellForRegister(item.SerialNo, smallNormal));
                mainTable.AddCell(CreateCellForRegister(item.ItemTypeName, smallNormal));
                mainTable.AddCell(CreateCellForRegister(item.Description, smallNormal));
                mainTable.AddCell(CreateCellForRegister(item.LocationName, smallNormal));
                mainTable.AddCell(CreateCellForRegister(swlWithUnit, smallNormal));
                mainTable.AddCell(CreateCellForRegister(item.ProofLoad, smallNormal));
                mainTable.AddCell(CreateCellForRegister(item.InspectDate, smallNormal));
                // The next examination date is printed as it is stored, and a blank value prints
                // "N/A".
                mainTable.AddCell(CreateCellForRegister(item.DateNextThExam, smallNormal));
                mainTable.AddCell(CreateCellForRegister(item.Result, smallNormal));
            }

            // All the rows are in one table, which splits across pages as the page ends.
            doc.Add(mainTable);

            // ================= FOOTER =================
            var footerTable = new PdfPTable(1)
            {
                WidthPercentage = 100,
                HorizontalAlignment = Element.ALIGN_CENTER
            };
            // The footer text from reportFooter is centred below the table, with 20 points of
            // padding above it.
            footerTable.AddCell(new PdfPCell(new Phrase(reportFooter, valueFont))
            {
                Border = Rectangle.NO_BORDER,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_BOTTOM,
                PaddingTop = 20
            });
            doc.Add(footerTable);
        }

        /// <summary>
        /// Builds a 60-point-high cell holding the signature image of the inspector on the first
        /// grid row, or a single space when there is no signature.
        /// </summary>
        private PdfPCell CreateSignatureCell()
        {
            // An empty grid gives inspector id 0, and the null check below then leaves the cell
            // blank.
            int inspId = ItemsCollection.Select(x => x.InspectorId).FirstOrDefault();
            var insInfo = GetInspectorInfoById(inspId);

            var cell = new PdfPCell
            {
                FixedHeight = 60,
                Padding = 4,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_BOTTOM
            };

            // The image is used only when the lookup found an inspector and the signature array
            // has bytes.
            if (insInfo?.SingImageBinary != null && insInfo.SingImageBinary.Length > 0)
            {
                var img = Image.GetInstance(insInfo.SingImageBinary);
                // The signature keeps its aspect ratio and fits inside 90 by 40 points, which is
                // within the cell's fixed height of 60 points less its padding.
                img.ScaleToFit(90, 40);
                img.Alignment = Element.ALIGN_CENTER;
                cell.AddElement(img);
            }
            else
            {
                // A space in an 8-point font gives the cell some content, so it still takes its
                // fixed height with no image.
                cell.AddElement(new Phrase(" ", FontFactory.GetFont("Arial", 8)));
            }

            return cell;
        }

        /// <summary>
        /// Builds the same kind of signature cell from bytes the caller passes in, instead of
        /// looking up an inspector.
        /// </summary>
        private PdfPCell CreateSignatureManagerCell(byte[] singImageManagerBinary)
        {


            var cell = new PdfPCell
            {
                FixedHeight = 60,
                Padding = 4,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_BOTTOM
            };

            // A null or empty array gives the blank space cell, so the caller may pass null.
            if (singImageManagerBinary != null && singImageManagerBinary.Length > 0)
            {
                var img = Image.GetInstance(singImageManagerBinary);
                img.ScaleToFit(90, 40);
                img.Alignment = Element.ALIGN_CENTER;
                cell.AddElement(img);
            }
            else
            {
                cell.AddElement(new Phrase(" ", FontFactory.GetFont("Arial", 8)));
            }

            return cell;
        }

        /// <summary>
        /// Writes the rope access register from the grid rows, but only when OriginalList has data
        /// and every grid row is complete and saved.
        /// </summary>
        private async void ExecuteAddRopeAccessRegister(object obj)
        {
            // A null or empty list stops the export before any checks, dialogs or files.
            if (OriginalList == null || OriginalList.Count == 0)
            {
                System.Windows.MessageBox.Show("No Rope Access Data Found.");
                return;
            }

            // ---------- CHECK GRID FOR UNSAVED DATA ----------

            var invalidItem = ItemsCollection.FirstOrDefault(x =>
            !(
                !string.IsNullOrWhiteSpace(x.SerialNo)
                && x.ItemType > 0
                && x.ManufacturerId > 0
                && x.LocationId > 0                
            )
            ||
            !(
                x.InspectorId > 0
            )
            );
            // A row fails the check above if its serial number is blank, or if ItemType,
            // ManufacturerId, LocationId or InspectorId is not positive. The first such row stops
            // the export with this message.
            if (invalidItem != null)
            {
                frmMessageBox frm = new frmMessageBox();
                frm.Message = "There is unsaved data in the grid. Please click the Save button to store the data.";
                frm.BoxTitle = "Inspection Management System";
                frm.SubmitText = "OK";
                frm.CancelText = "";
                
                frm.ShowDialog();                
                return;
            }

            // Check if any grid item is modified or new
            var UnsavedItems = ItemsCollection.FirstOrDefault(x => x.IsModified || x.Id == 0);
            // Rows that are complete but marked as modified, or that have Id 0 and so are not yet
            // stored, also stop the export. This means the PDF only shows data that is already
            // saved.
            if (UnsavedItems != null)
            {
                frmMessageBox frm = new frmMessageBox();
                frm.Message = "There is unsaved data in the grid. Please click the Save button to store the data.";
                frm.BoxTitle = "Inspection Management System";
                frm.SubmitText = "OK";
                frm.CancelText = "";

                frm.ShowDialog();
                return;
            }

            // The timestamp is taken before the dialog opens and is appended straight after the
            // file name prefix.
            string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff");
            var dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Rope_Access_Inspection_Register" + timestamp + ".pdf"
            };

            // Only an explicit OK continues; cancelling leaves no file behind.
            if (dlg.ShowDialog() != true) return;

            

            // These sizes are in PDF points of 1/72 inch, so 756 × 72 = 10.5 × 72 × 72 / 72. The
            // page is taller than it is wide, unlike the landscape A4 registers.
            float width = 756f;   // 10.5 inch
            float height = 1044f; // 14.5 inch

            // The margins are 20 points on the left and right and 10 points on the top and bottom,
            // tighter than in the other registers to fit sixteen columns.
            var doc = new Document(new Rectangle(width, height), 20, 20, 10, 10);

            var writer = PdfWriter.GetInstance(doc, new FileStream(dlg.FileName, FileMode.Create));
            writer.PageEvent = new CustomWatermarkEventHandler();
            // The watermark event is attached before Open, as in the other registers.
            doc.Open();

            var titleFont = FontFactory.GetFont("Helvetica-Bold", 14);
            var bold = FontFactory.GetFont("Helvetica-Bold", 10);
            var normal = FontFactory.GetFont("Helvetica", 10);
            var smallBold = FontFactory.GetFont("Helvetica-Bold", 9);
            var smallNormal = FontFactory.GetFont("Helvetica", 9);

            var info = GetJobContextInfo();

            // The equipment list is read on the UI thread, and only its first entry's name is used
            // in the header.
            var equInfo = GetJobEquipementContextInfo();


            int inspId = ItemsCollection.Select(x => x.InspectorId).FirstOrDefault();
            // The inspector again comes from the first grid row. Here its name is read without a
            // null check.
            var insInfo = GetInspectorInfoById(inspId);



            frmProgressBar progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();




            // The header and table are built on a worker thread. The document is closed only after
            // the await returns to the UI thread.
            await Task.Run(async () =>
            {



                // =====================================================
                // INSPECTION REPORT (SWMS STYLE)
                // =====================================================


                var headerTable = new PdfPTable(3)
                {
                    WidthPercentage = 100
                };
                // This uses the same 22/58/20 split as the other headers, but the left column has
                // four rows because it adds the client.
                headerTable.SetWidths(new float[] { 22f, 58f, 20f });

                // Fonts
                var labelFont = FontFactory.GetFont("Arial", 8, Font.BOLD);
                var valueFont = FontFactory.GetFont("Arial", 8, Font.NORMAL);

                // ===== COLUMN 1 =====
                var col1Cell = new PdfPCell
                {
                    Border = Rectangle.NO_BORDER,
                    HorizontalAlignment = Element.ALIGN_LEFT,
                    VerticalAlignment = Element.ALIGN_TOP
                };

                var col1Table = new PdfPTable(2)
                {
                    WidthPercentage = 100
                };
                col1Table.SetWidths(new float[] { 30f, 70f });

                col1Table.AddCell(CreateCell("Client:", labelFont, Element.ALIGN_LEFT));
                col1Table.AddCell(CreateCell(info.ClientName, valueFont, Element.ALIGN_LEFT));

                col1Table.AddCell(CreateCell("Rig:", labelFont, Element.ALIGN_LEFT));
                col1Table.AddCell(CreateCell(info.RigName, valueFont, Element.ALIGN_LEFT));

                col1Table.AddCell(CreateCell("Inspector:", labelFont, Element.ALIGN_LEFT));
                col1Table.AddCell(CreateCell(insInfo.InspectorName, valueFont, Element.ALIGN_LEFT));

                col1Table.AddCell(CreateCell("JobNo:", labelFont, Element.ALIGN_LEFT));
                col1Table.AddCell(CreateCell(info.JobNumber, valueFont, Element.ALIGN_LEFT));

                col1Cell.AddElement(col1Table);
                headerTable.AddCell(col1Cell);

                // ===== COLUMN 2 =====
                var col2Cell = new PdfPCell
                {
                    Border = Rectangle.NO_BORDER,
                    HorizontalAlignment = Element.ALIGN_CENTER,
                    VerticalAlignment = Element.ALIGN_TOP
                };

                var col2Table = new PdfPTable(1)
                {
                    WidthPercentage = 100,
                    HorizontalAlignment = Element.ALIGN_CENTER
                };

                // Logo cell
                var logoCell = new PdfPCell
                {
                    Border = Rectangle.NO_BORDER,
                    HorizontalAlignment = Element.ALIGN_CENTER,
                    VerticalAlignment = Element.ALIGN_BOTTOM,
                    PaddingBottom = 5
                };

                // Unlike the other registers, this catch also adds a blank phrase, so the logo
                // cell has content whether the logo loads or not.
                try
                {
                    Image logo = null;
                    
                    // Try to load organization-specific logo
                    
                    byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();
                    if (logoBytes != null && logoBytes.Length > 0)
                    {
                        logo = Image.GetInstance(logoBytes);
                        logo.ScaleToFit(100f, 40f);
                        logo.Alignment = Element.ALIGN_CENTER;
                        logoCell.AddElement(logo);
                    }
                    else
                    {
                        // If no organization logo available, create an empty cell (blank space)
                        logoCell.AddElement(new Phrase(""));
                    }
                }
                catch (Exception ex)
                {
                    // If logo loading fails, create an empty cell (blank space)
                    CommonMethods.LogError(ex.Message, "PDF Logo Load");
                    logoCell.AddElement(new Phrase(""));
                }

                col2Table.AddCell(logoCell);

                // Header title cell
                var headerCell = new PdfPCell(new Phrase("ROPE ACCESS INSPECTION REGISTER", titleFont))
                {
                    Border = Rectangle.NO_BORDER,
                    HorizontalAlignment = Element.ALIGN_CENTER,
                    VerticalAlignment = Element.ALIGN_BOTTOM,
                    PaddingTop = 0
                };
                
                // The title row sits under the logo in the centre column.
                col2Table.AddCell(headerCell);

                col2Cell.AddElement(col2Table);
                headerTable.AddCell(col2Cell);

                // ===== COLUMN 3 =====
                var col3Cell = new PdfPCell
                {
                    Border = Rectangle.NO_BORDER,
                    HorizontalAlignment = Element.ALIGN_RIGHT,
                    VerticalAlignment = Element.ALIGN_TOP
                };

                var col3Table = new PdfPTable(2)
                {
                    WidthPercentage = 100
                };
                col3Table.SetWidths(new float[] { 40f, 60f });
                col3Table.HorizontalAlignment = Element.ALIGN_RIGHT;

                col3Table.AddCell(CreateCell("Date:", labelFont, Element.ALIGN_RIGHT));
                col3Table.AddCell(CreateCell($"{DateTime.Now:dd-MMM-yyyy}", valueFont, Element.ALIGN_LEFT));

                

                col3Table.AddCell(CreateCell("Color Code:", labelFont, Element.ALIGN_RIGHT));
                // A null colour prints "NA", and a blank non-null colour prints "N/A".
                col3Table.AddCell(CreateCell(info.CertifiedEquipmentColor ?? "NA", valueFont, Element.ALIGN_LEFT));

                col3Table.AddCell(CreateCell("Equipment:", labelFont, Element.ALIGN_RIGHT));
                // The first job equipment's name; interpolation turns a missing one into "", which
                // CreateCell then prints as "N/A".
                col3Table.AddCell(CreateCell($"{equInfo.FirstOrDefault()?.AssetName}", valueFont, Element.ALIGN_LEFT));

                col3Cell.AddElement(col3Table);
                headerTable.AddCell(col3Cell);




                // The header is added once, so it appears only on the first page.
                doc.Add(headerTable);





                // Move past header
                doc.Add(new Paragraph("\n"));



                // =====================================================
                // EQUIPMENT INSPECTION TABLE (GRID STYLE)
                // =====================================================
                int total = ItemsCollection.Count;

                // Sixteen columns, matching the sixteen widths, the sixteen headers and the
                // sixteen cells added for each row.
                int columnCount = 16;
                // The widths are relative; their order must stay the same as the headers and the
                // row cells below.
                var columnWidths = new[]
                {
                5f,   // Report Ref
                9f,   // Manufacturer Serial No
                9f,   // Category
                8f,   // Client Id
                10f,  // Description
                7f,   // Location
                9f,   // Test Standard
                8f,   // Safe Working Load (tons)
                8f,   // Unintended Gap (cm)
                7f,   // Proof Load Applied (tons)
                7f,   // Proof Load Sling (%)
                7f,   // Result
                10f,  // Issue Date
                10f,  // Expiry Date
                7f,   // Colour Code
                8f    // Size/Type
            };

                

                // ===== TABLE =====
                var tbl = new PdfPTable(columnCount)
                {
                    WidthPercentage = 100,
                    HeaderRows = 1,
                    KeepTogether = false,     // allow splitting if too long
                    SplitLate = true,
                    SpacingBefore = 0f        // reduce space before table
                };

                // SetWidths expects one width for each column in the table.
                tbl.SetWidths(columnWidths);

                string[] headers =
                {
                "R.Ref",
                "Ser.No",
                "Category",
                "Cli.Id",
                "Description",
                "Location",
                "Standard",
                "SWL (t)",
                "Gap (cm)",
                "PL Applied",
                "PL %-Sling",
                "Result",
                "Issued On",
                "Expiry Date",
                "Clr Code",
                "Size/Type"
                };

                // Add header row
                foreach (var h in headers)
                {
                    // The header cells are gray and boxed, and HeaderRows = 1 repeats them on
                    // every page.
                    var hc = CreateCell(h, smallBold, Element.ALIGN_CENTER);
                    hc.BackgroundColor = BaseColor.LIGHT_GRAY;
                    hc.Border = Rectangle.BOX;
                    tbl.AddCell(hc);
                }

                


                // ===== DATA ROWS =====
                for (int i = 0; i < total; i++)
                {
                    // The rows come from the grid collection in grid order, not from the
                    // date-filtered OriginalList used by the other registers.
                    var item = ItemsCollection[i];
                    // For example, SafeLoad "1.5" with unit "t" gives "1.5 t", while the header
                    // already says the column is in tonnes.
                    string swlWithUnit = string.IsNullOrEmpty(item.SWLUnit) ? item.SafeLoad : item.SafeLoad + " " + item.SWLUnit;

                    // The boxed rope access cell prints "N/A" for any null or blank value, so
                    // every one of the sixteen columns gets a cell.
                    tbl.AddCell(CreateCellForRopeAccess(item.ReportRef, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(item.SerialNo, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(item.ItemTypeName, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(item.ClientId, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(item.Description, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(item.LocationName, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(item.StandardName, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(swlWithUnit, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(item.UnintendedGap, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(item.ProofLoad, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(item.PctSafeLoad, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(item.Result, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(item.InspectDate, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(item.TagExpireDate, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(item.ColourCode, smallNormal));
                    tbl.AddCell(CreateCellForRopeAccess(item.SizeName, smallNormal));

                    // Progress update
                    
                    progressBar.Dispatcher.Invoke(() =>
                    {
                        // Invoke runs synchronously, so i still holds this row's index when it is
                        // read. For example, row index 4 of 10 gives 5 × 100 / 10 = 50.
                        progressBar.Progress = ((i + 1) * 100) / total;
                    });
                    

                }
                tbl.WidthPercentage = 100;
                // The whole table goes into the document in one call after all the rows are built.
                // Because SplitLate is true, a row that does not fit moves to the next page.
                doc.Add(tbl);
                           
  

            });

            

            // The document is closed here, on the UI thread, after the worker has added the table.
            doc.Close();


            progressBar.Progress = 100;
            progressBar.Close();
            // The finished file opens in the shell's default viewer.
            Process.Start(new ProcessStartInfo(dlg.FileName) { UseShellExecute = true });
        }

        /// <summary>
        /// Makes a borderless header cell. A null, empty or whitespace text becomes "N/A", and the
        /// alignment defaults to centre when not given.
        /// </summary>
        private PdfPCell CreateCell(string text, Font font, int align = Element.ALIGN_CENTER)
        {
            return new PdfPCell(new Phrase(string.IsNullOrWhiteSpace(text) ? "N/A" : text, font))
            {
                Border = Rectangle.NO_BORDER,
                Padding = 4,
                HorizontalAlignment = align,
                VerticalAlignment = Element.ALIGN_BOTTOM
            };
        }

        /// <summary>
        /// Works like CreateCell but with a full box border, so the rope access table shows a grid.
        /// Blank text also becomes "N/A".
        /// </summary>
        private PdfPCell CreateCellForRopeAccess(string text, Font font, int align = Element.ALIGN_CENTER)
        {
            return new PdfPCell(new Phrase(string.IsNullOrWhiteSpace(text) ? "N/A" : text, font))
            {
                Border = Rectangle.BOX,
                Padding = 4,
                HorizontalAlignment = align,
                VerticalAlignment = Element.ALIGN_BOTTOM
            };
        }

        /// <summary>
        /// Makes a boxed, centred cell for the register tables. Any null or whitespace value prints
        /// "N/A", so a row always has as many cells as the table has columns.
        /// </summary>
        private PdfPCell CreateCellForRegister(string text, Font font)
        {
            return new PdfPCell(new Phrase(string.IsNullOrWhiteSpace(text) ? "N/A" : text, font))
            {
                Border = Rectangle.BOX,
                Padding = 4,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_BOTTOM
            };
        }
    }
}
