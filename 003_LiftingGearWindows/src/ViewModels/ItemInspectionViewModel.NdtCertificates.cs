/*
 * Reads item inspection rows, plus job, job equipment and inspector details, from the SQLite
 * database, and writes test, dye penetrant, magnetic particle and eddy current certificates as PDF
 * files with iTextSharp. Each Execute…Pdf handler stops when OriginalList is empty and asks for a
 * save path. It then opens a Document over a FileStream with a page-event handler attached, and
 * writes each item's section on a background task while a progress window counts the items done.
 * Once that awaited work ends, the handler closes the document and opens the file with the shell's
 * default program. Helper methods build boxed cells, label and value cells, and tick or cross
 * icons read from the Assets folder beside the executable. The query methods each open and dispose
 * their own connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Microsoft.Win32;
using BaseColor = iTextSharp.text.BaseColor;
using Font = iTextSharp.text.Font;
using Image = iTextSharp.text.Image;
using DORVERIX.Entities;
using De.TorstenMandelkow.MetroChart;


namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        /// <summary>
        /// Loads every ItemMaster row of one subcategory, with the item type, manufacturer,
        /// standard and location names joined in. The work runs inside Task.Run, so the blocking
        /// SQLite calls stay off the caller's thread. The awaited list comes back in CertId order
        /// and is empty when no row matches.
        /// </summary>
        public async Task<List<ItemInspectionDataModel>> GetAllItemsBySubCategoryIdAsync(int subCategoryId)
        {
            return await Task.Run(() =>
            {
                List<ItemInspectionDataModel> data = new List<ItemInspectionDataModel>();

                // The LEFT JOINs keep an item whose type, manufacturer, standard or location id
                // has no match; that joined name then comes back NULL. Name and the aliases
                // StandardName and LocationName are the keys the reader loop uses, so renaming a
                // column or alias here means changing the matching rdr[...] key below.
                string query = @"
            SELECT 
                it.Name,
                im.Description,
                im.SafeLoad,
                im.SWLUnit,
                im.SerialNo,
                m.ManufactureName,
                im.ManufactureDate,
                im.TestCertNum,
                im.TestCertDate,
                s.Name AS StandardName,
                im.InspectDate,
                l.Name AS LocationName,
                im.Result,
                im.Comments,
                im.ProofLoad,
                im.PctSafeLoad,
                im.LoadCell,
                im.MeasurementReading,
                im.DrawingRefNo,
                im.DPIS,
                im.SubCategoryId,
                im.CertId
            FROM ItemMaster im
            LEFT JOIN ItemType it ON it.ItemTypeID = im.ItemType
            LEFT JOIN Manufacturer m ON m.ManufactureId = im.ManufacturerId
            LEFT JOIN Standard s ON s.StandardID = im.StandardId
            LEFT JOIN InternalRigLocation l ON l.Id = im.LocationId
            WHERE im.SubCategoryId = @SubCategoryId
            ORDER BY im.CertId;
        ";

                // The connection is created, opened and disposed inside this call, so the query on
                // the pool thread shares no connection with the other methods here.
                using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                    {
                        // The id is bound as a parameter rather than written into the SQL text.
                        cmd.Parameters.AddWithValue("@SubCategoryId", subCategoryId);
                        conn.Open();
                        using (SQLiteDataReader rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                // For a NULL column the indexer returns DBNull.Value, not null, so
                                // the ?. never applies and DBNull.ToString() gives an empty
                                // string. A NULL Description therefore arrives as "", not null.
                                // Only the two integer columns test for DBNull and default to 0,
                                // because Convert.ToInt32 throws on DBNull.
                                data.Add(new ItemInspectionDataModel()
                                {
                                    ItemTypeName = rdr["Name"]?.ToString(),
                                    Description = rdr["Description"]?.ToString(),
                                    SafeLoad = rdr["SafeLoad"]?.ToString(),
                                    SWLUnit = rdr["SWLUnit"]?.ToString(),
                                    SerialNo = rdr["SerialNo"]?.ToString(),
                                    ManufactureName = rdr["ManufactureName"]?.ToString(),
                                    ManufactureDate = rdr["ManufactureDate"]?.ToString(),
                                    TestCertNum = rdr["TestCertNum"]?.ToString(),
                                    TestCertDate = rdr["TestCertDate"]?.ToString(),
                                    StandardName = rdr["StandardName"]?.ToString(),
                                    InspectDate = rdr["InspectDate"]?.ToString(),
                                    LocationName = rdr["LocationName"]?.ToString(),
                                    Result = rdr["Result"]?.ToString(),
                                    Comments = rdr["Comments"]?.ToString(),
                                    ProofLoad = rdr["ProofLoad"]?.ToString(),
                                    PctSafeLoad = rdr["PctSafeLoad"]?.ToString(),
                                    LoadCell = rdr["LoadCell"]?.ToString(),
                                    MeasurementReading = rdr["MeasurementReading"]?.ToString(),
                                    DrawingRefNo = rdr["DrawingRefNo"]?.ToString(),
                                    DPIS = rdr["DPIS"]?.ToString(),
                                    SubCategoryId = rdr["SubCategoryId"] != DBNull.Value
                                        ? Convert.ToInt32(rdr["SubCategoryId"])
                                        : 0,
                                    CertId = rdr["CertId"] != DBNull.Value
                                        ? Convert.ToInt32(rdr["CertId"])
                                        : 0
                                });
                            }
                        }
                    }
                }

                return data;
            });
        }

        /// <summary>
        /// Builds a boxed, centred cell with the text in 8-point Helvetica, followed by a tick icon
        /// when isChecked is true or a cross icon when it is false.
        /// </summary>
        private iTextSharp.text.pdf.PdfPCell MakeCheckCell(string text, bool isChecked)
        {
            string iconFile = isChecked ? "check.png" : "crosscheck.png";
            // BaseDirectory is the folder of the running executable, so the icon lookup does not
            // depend on the process's current directory.
            string fullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", iconFile);

            var phrase = new iTextSharp.text.Phrase(text + " ", iTextSharp.text.FontFactory.GetFont("Helvetica", 8));
            // When the icon file is absent, the cell holds only the text and its trailing space.
            if (File.Exists(fullPath))
            {
                var img = iTextSharp.text.Image.GetInstance(fullPath);
                // ScaleToFit keeps the aspect ratio inside an 8 by 8 point box. With changeLeading
                // set to true, the image chunk may raise the line height to fit the icon.
                img.ScaleToFit(8f, 8f);
                phrase.Add(new iTextSharp.text.Chunk(img, 0, 0, true));
            }

            return new iTextSharp.text.pdf.PdfPCell(phrase)
            {
                Border = iTextSharp.text.pdf.PdfPCell.BOX,
                HorizontalAlignment = Element.ALIGN_CENTER,
                Padding = 4f
            };
        }

        /// <summary>
        /// Boxed cell with 3 points of padding and text centred vertically. Most label and value
        /// cells in the certificates below come from here, so a change here alters all of their
        /// tables at once.
        /// </summary>
        private iTextSharp.text.pdf.PdfPCell CreateCell(string text, iTextSharp.text.Font font)
        {
            return new iTextSharp.text.pdf.PdfPCell(new iTextSharp.text.Phrase(text, font))
            {
                Border = iTextSharp.text.pdf.PdfPCell.BOX,
                Padding = 3f,
                VerticalAlignment = Element.ALIGN_MIDDLE
            };
        }

        /// <summary>
        /// Writes a test certificate PDF. The user picks a path, and then each item of OriginalList
        /// becomes one five-column layout table with a nested load-test table. Each table goes on
        /// its own page and is built on a background task. The finished file is opened with its
        /// default program.
        /// </summary>
        private async void ExecuteAddTestPdf(object obj)
        {
            // A document with no pages cannot be closed, so an empty list stops here.
            if (OriginalList == null || OriginalList.Count == 0)
            {
                MessageBox.Show("No Data Found.");
                return;
            }

            // The suggested name carries a timestamp down to milliseconds, so two exports in the
            // same second still get different names.
            SaveFileDialog dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Test_Certificate" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf",
            };

            // ShowDialog returns a nullable bool, and only an explicit true continues. Cancelling
            // or closing the dialog returns before any file is created.
            if (dlg.ShowDialog() != true) return;
            string filePath = dlg.FileName;

            // A4 with 36-point (half-inch) margins on the left, right and top, and 10 points at
            // the bottom.
            Document doc = new Document(PageSize.A4, 36, 36, 36, 10);
            // FileMode.Create replaces any existing file at the chosen path.
            PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(dlg.FileName, FileMode.Create));
            // The page-event handler is attached before doc.Open(), so it takes part from the
            // first page on.
            writer.PageEvent = new CustomWatermarkEventHandler();
            doc.Open();

            Font bold = FontFactory.GetFont("Helvetica-Bold", 9);
            Font normal = FontFactory.GetFont("Helvetica", 9);
            Font titleFont = FontFactory.GetFont("Helvetica-Bold", 13);
            Font smallBold = FontFactory.GetFont("Helvetica-Bold", 8);
            Font smallNormal = FontFactory.GetFont("Helvetica", 8);
            Font subTitleFont = FontFactory.GetFont("Helvetica-Bold", 11);
            Font labelFont = FontFactory.GetFont("Helvetica-Bold", 9);
            Font valueFont = FontFactory.GetFont("Helvetica", 9);

            // The progress window is shown on the UI thread before the loop starts. The loop
            // raises Progress as each item finishes.
            var progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();
            int totalItems = OriginalList.Count;
            int currentItem = 0;
            // Awaiting here keeps doc.Close() from running until every item has been added, since
            // the loop writes into the same open document.
            await Task.Run(() =>
            {
                foreach (var test in OriginalList)
                {
                    // Column widths are 1.5:2.2:1.5:1.5:2.3, out of 9 units. The last column,
                    // which holds the logo, gets 2.3/9, about a quarter of the width.
                    PdfPTable mainLayoutTable = new PdfPTable(5)
                    {
                        WidthPercentage = 100f,
                        KeepTogether = false,
                    };
                    // With HeaderRows set to 1, the first row (title, blank span and logo) is
                    // repeated at the top of each page the table runs onto.
                    mainLayoutTable.HeaderRows = 1;

                    mainLayoutTable.SetWidths(new float[] { 1.5f, 2.2f, 1.5f, 1.5f, 2.3f });

                    // Local helper for borderless, top-aligned labels in 9-point bold. It captures
                    // labelFont from the enclosing method.
                    PdfPCell rowLabelCell(string text)
                    {
                        return new PdfPCell(new Phrase(text, labelFont))
                        {
                            Border = PdfPCell.NO_BORDER,
                            Padding = 3f,
                            VerticalAlignment = Element.ALIGN_TOP
                        };
                    }

                    // The first row is the title cell, a blank three-column span and the logo
                    // cell: 1 + 3 + 1 = 5 columns.
                    mainLayoutTable.AddCell(CreateCell("  Test Certificate", titleFont));
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER, Colspan = 3 });

                    string imagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "LogoSwn.png");
                    // When the logo file is missing, a blank borderless cell with the same two-row
                    // span takes its place. That keeps the grid aligned, so the rows below need no
                    // change.
                    if (File.Exists(imagePath))
                    {
                        Image logo = Image.GetInstance(imagePath);
                        logo.ScaleToFit(90f, 50f);
                        PdfPCell cell = new PdfPCell(logo)
                        {
                            Border = PdfPCell.NO_BORDER,
                            Rowspan = 2,
                            HorizontalAlignment = Element.ALIGN_CENTER,
                            VerticalAlignment = Element.ALIGN_MIDDLE,
                            Padding = 3f
                        };
                        mainLayoutTable.AddCell(cell);
                    }
                    else
                    {
                        mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER, Rowspan = 2 });
                    }

                    // The logo holds column 5 of this row, so it takes four cells.
                    mainLayoutTable.AddCell(CreateCell("", smallNormal));
                    mainLayoutTable.AddCell(rowLabelCell("Certificate Number:"));
                    mainLayoutTable.AddCell(CreateCell(test.TestCertNum ?? "-", valueFont));
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER });

                    // Third row: blank, label, value and a two-column blank, which fills 1 + 1 + 1
                    // + 2 = 5 columns.
                    mainLayoutTable.AddCell(CreateCell("", smallNormal));
                    mainLayoutTable.AddCell(rowLabelCell("Last Inspected By:"));
                    mainLayoutTable.AddCell(CreateCell("[InspName]", valueFont));
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER, Colspan = 2 });

                    // This row starts with two blanks. Its label therefore lands in column 3 and
                    // the date in column 4, one column to the right of the rows above.
                    mainLayoutTable.AddCell(CreateCell("", smallNormal));
                    mainLayoutTable.AddCell(CreateCell("", smallNormal));
                    mainLayoutTable.AddCell(rowLabelCell("Inspection Date:"));
                    // A stored date that does not parse prints "-".
                    mainLayoutTable.AddCell(CreateCell(DateTime.TryParse(test.InspectDate, out DateTime inspectedOn) ? string.Format("{0:d MMMM yyyy}", inspectedOn) : "-", valueFont));
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER });

                    // From here on, each row is label, value, label, value and one closing cell,
                    // five columns in all.
                    mainLayoutTable.AddCell(CreateCell("  Client:", labelFont));
                    mainLayoutTable.AddCell(CreateCell("[Client Name]", valueFont));
                    mainLayoutTable.AddCell(CreateCell("  Job:", labelFont));
                    mainLayoutTable.AddCell(CreateCell(test.JobNo ?? "[Job Reference]", valueFont));
                    mainLayoutTable.AddCell(new PdfPCell());

                    mainLayoutTable.AddCell(CreateCell("  Location:", labelFont));
                    mainLayoutTable.AddCell(CreateCell(test.LocationName ?? "-", valueFont));
                    mainLayoutTable.AddCell(CreateCell("  Model No:", labelFont));
                    mainLayoutTable.AddCell(CreateCell(test.Description ?? "-", valueFont));
                    mainLayoutTable.AddCell(new PdfPCell());

                    mainLayoutTable.AddCell(CreateCell("  Equipment Description:", smallBold));
                    mainLayoutTable.AddCell(CreateCell(test.ItemTypeName ?? "-", smallNormal));
                    mainLayoutTable.AddCell(CreateCell("  Serial Number:", smallBold));
                    mainLayoutTable.AddCell(CreateCell(test.SerialNo ?? "-", smallNormal));
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER });

                    mainLayoutTable.AddCell(CreateCell("  Lifting Limit:", subTitleFont));
                    // A null SWLUnit falls back to "kg" in the Lifting Limit value. The Rated
                    // Capacity value always puts " kg" after SafeLoad.
                    mainLayoutTable.AddCell(CreateCell(test.SafeLoad + " " + (test.SWLUnit ?? "kg"), subTitleFont));
                    mainLayoutTable.AddCell(CreateCell("  Rated Capacity:", subTitleFont));
                    mainLayoutTable.AddCell(CreateCell(test.SafeLoad + " kg", subTitleFont));
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER });

                    mainLayoutTable.AddCell(CreateCell("  Manufacture Date:", smallBold));
                    // An empty value and the text "Unknown" both print as "--". Any other text
                    // prints as stored, without date parsing.
                    string manDate = string.IsNullOrEmpty(test.ManufactureDate) || test.ManufactureDate == "Unknown" ? "--" : test.ManufactureDate;
                    mainLayoutTable.AddCell(CreateCell(manDate, smallNormal));
                    mainLayoutTable.AddCell(CreateCell("  Manufacturer:", smallBold));
                    mainLayoutTable.AddCell(CreateCell(test.ManufactureName ?? "-", smallNormal));
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER });

                    // Spans two columns next to a one-column standard cell, with no left label; a
                    // blank two-column cell ends the row.
                    PdfPCell certNoVal = new PdfPCell(new Phrase(
                        (string.IsNullOrEmpty(test.TestCertNum) || test.TestCertNum == "Unknown")
                        ? "--"
                        : $"{test.TestCertNum} ({test.TestCertDate:d})",
                        smallNormal))
                    {
                        Border = iTextSharp.text.Rectangle.NO_BORDER,
                        Colspan = 2,
                        Padding = 0f,
                        PaddingBottom = 3f
                    };
                    // Both value cells have no border and no side or top padding, with 3 points
                    // below. This sets them apart from the boxed CreateCell values in the rows
                    // above.
                    PdfPCell standardVal = new PdfPCell(new Phrase(test.StandardName ?? "-", smallNormal))
                    {
                        Border = iTextSharp.text.Rectangle.NO_BORDER,
                        Padding = 0f,
                        PaddingBottom = 3f
                    };
                    mainLayoutTable.AddCell(certNoVal);
                    mainLayoutTable.AddCell(standardVal);
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER, Colspan = 2 });

                    // drawingRef stays "N/A" unless both SerialNo and StandardName have text.
                    string drawingRef = "N/A";
                    if (!string.IsNullOrEmpty(test.SerialNo) && !string.IsNullOrEmpty(test.StandardName))
                    {
                        string[] refs = new string[] {
        "3994", "3995", "3151", "3151", "3194", 
        "3194", "3015", "3016", "3017", "3018", 
        "3019", "3020", "3021", "3022", "3023", 
        "3024", "3025", "3026", "3027", "3028", 
        "3029", "3030"
    };

                        // The index depends only on the serial's length: more than two characters
                        // picks refs[2], otherwise refs[0]. For example, SerialNo "AB123" with
                        // StandardName "S1" gives "SSH-" + refs[2] + " (S1)".
                        int idx = (test.SerialNo.Length > 2) ? 2 : 0;
                        if (idx < refs.Length)
                        {
                            drawingRef = $"SSH-{refs[idx]} ({test.StandardName})";
                        }
                    }
                    mainLayoutTable.AddCell(CreateCell("  Drawing Ref:", smallBold));
                    mainLayoutTable.AddCell(CreateCell(drawingRef, smallNormal));
                    mainLayoutTable.AddCell(CreateCell("  Manual Ref:", smallBold));
                    // A null DPIS prints as "Unknown".
                    mainLayoutTable.AddCell(CreateCell(test.DPIS ?? "Unknown", smallNormal));
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER });

                    mainLayoutTable.AddCell(CreateCell("  Lifting Limit:", subTitleFont));
                    mainLayoutTable.AddCell(CreateCell(test.SafeLoad + " " + (test.SWLUnit ?? "kg"), subTitleFont));
                    mainLayoutTable.AddCell(CreateCell("  Rated Capacity:", subTitleFont));
                    mainLayoutTable.AddCell(CreateCell(test.SafeLoad + " kg", subTitleFont));
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER });
                    // This banner compares Comments, not Result, with "pass" in any letter case.
                    // On a match it shows Result, or "-" when Result is null. Otherwise it shows
                    // Comments upper-cased plus " Write-Off": "damaged" becomes "DAMAGED
                    // Write-Off", and a null Comments gives " Write-Off".
                    if (test.Comments?.ToLower() == "pass")
                    {
                        AddCellWithBorderAndBg(mainLayoutTable, test.Result ?? "-", smallBold, Element.ALIGN_CENTER, iTextSharp.text.BaseColor.LIGHT_GRAY, colspan: 5);
                    }
                    else
                    {
                        AddCellWithBorderAndBg(mainLayoutTable, $"{test.Comments?.ToUpper()} Write-Off", smallBold, Element.ALIGN_CENTER, iTextSharp.text.BaseColor.LIGHT_GRAY, colspan: 5);
                    }

                    // Five blank, borderless, full-width cells add vertical space before the
                    // additional-information row.
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER, Colspan = 5 });
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER, Colspan = 5 });
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER, Colspan = 5 });
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER, Colspan = 5 }); 
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER, Colspan = 5 });
                    // The label takes one column and a borderless "N/A" spans the other four, so
                    // the row is complete. Another blank full-width row follows.
                    mainLayoutTable.AddCell(CreateCell("  Additional Information:", smallBold));
                    mainLayoutTable.AddCell(new PdfPCell(new Phrase("N/A", smallNormal)) { Border = PdfPCell.NO_BORDER, Colspan = 4 });
                    mainLayoutTable.AddCell(new PdfPCell() { Border = PdfPCell.NO_BORDER, Colspan = 5 });

                    // Local helper for a full-width heading in 13-point bold, centred, with only a
                    // 1-point rule beneath it.
                    PdfPCell fullColspanRow(string text)
                    {
                        return new PdfPCell(new Phrase(text, titleFont))
                        {
                            Colspan = 5,
                            HorizontalAlignment = Element.ALIGN_CENTER,
                            Padding = 5f,
                            Border = PdfPCell.BOTTOM_BORDER,
                            BorderWidth = 1f,
                            PaddingBottom = 5f,
                        };
                    }

                    mainLayoutTable.AddCell(fullColspanRow("Load Test Details (Tested to 110% Rated Capacity)"));
                    // Set after the rows are added but before doc.Add, which is when iText reads
                    // it. If the table fits on one page but not on the current one, it moves to a
                    // fresh page instead of splitting.
                    mainLayoutTable.KeepTogether = true;

                    // A two-column table that is later nested into one full-width cell of the
                    // layout table. Each AddLoadRow call fills exactly one of its rows.
                    PdfPTable loadTestTable = new PdfPTable(2)
                    {
                        WidthPercentage = 100
                    };

                    // The label is in 9-point bold with two leading spaces, and the value is in
                    // 9-point regular with one. Both sit in light-grey 1.2-point boxes.
                    void AddLoadRow(string label, string value)
                    {
                        loadTestTable.AddCell(new PdfPCell(new Phrase("  " + label, labelFont))
                        {
                            Padding = 5f,
                            PaddingBottom = 5f,
                            Border = PdfPCell.BOX,
                            BorderColor = BaseColor.LIGHT_GRAY,
                            BorderWidth = 1.2f,
                            VerticalAlignment = Element.ALIGN_TOP
                        });
                        loadTestTable.AddCell(new PdfPCell(new Phrase(" " + value, valueFont))
                        {
                            Padding = 5f,
                            Border = PdfPCell.BOX,
                            BorderColor = BaseColor.LIGHT_GRAY,
                            BorderWidth = 1.2f,
                            PaddingBottom = 5f,
                            VerticalAlignment = Element.ALIGN_TOP
                        });
                    }

                 
                    // The percent sign is stripped before parsing, and decimal.TryParse uses the
                    // current culture. "110%" and "110" both give 110 / 100 = 1.1. A null or
                    // unparseable value falls back to the same 1.1.
                    decimal pctSafe = decimal.TryParse(
                        test.PctSafeLoad?.Replace("%", "").Trim(),
                        out var pct) ? pct / 100m : 1.1m;

                    // A SafeLoad that does not parse counts as 0. That makes proofLoad 0, and the
                    // Proof Load row then prints "-".
                    decimal safeLoad = decimal.TryParse(test.SafeLoad, out var load) ? load : 0;

                    // Worked example: SafeLoad "1000" and PctSafeLoad "110%" give proofLoad 1000 ×
                    // 1.1 = 1100.
                    decimal proofLoad = safeLoad * pctSafe;

                    
                    // swl is null exactly when SafeLoad fails to parse. It decides whether the two
                    // minimum-break values below get a value at all.
                    var swl = decimal.TryParse(test.SafeLoad, out var sl) ? sl : (decimal?)null;

                  
                    var actualLoad = proofLoad;

                    
                    // With actualLoad 1100, minDYNADS = 1100 × 1.32 = 1452 and minmm = 1100 ×
                    // 0.055 × 100 = 6050. Both stay null when SafeLoad did not parse.
                    var minDYNADS = swl.HasValue ? (decimal?)(actualLoad * 1.32m) : null;
                    var minmm = swl.HasValue ? (decimal?)((actualLoad * 0.055m) * 100m) : null; 

                    
                    // The nine rows below fill the table two cells at a time. Missing text fields
                    // fall back to "-", a missing unit to "kg", and a missing LoadCell to "01".
                    AddLoadRow("Cert No:", $"{test.TestCertNum ?? "-"} ({test.TestCertDate ?? "-"})");
                    AddLoadRow("Description:", test.Description ?? "-");
                    AddLoadRow("Cell No:", test.LoadCell ?? "01");

                    AddLoadRow("SWL:", $" {test.SafeLoad ?? "-"}   {test.SWLUnit ?? "kg"}");
                    // A zero factor prints "-" and skips 1 / pctSafe, which would throw
                    // DivideByZeroException for decimals. Otherwise 1.1 gives 1 / 1.1 = 0.909…,
                    // rounded to one place, so the row reads "1:0.9".
                    AddLoadRow("Ratio:", $"{(pctSafe == 0m ? "-" : $"1:{Math.Round(1 / pctSafe, 1)}")}");
                    AddLoadRow("Serial No:", test.SerialNo ?? "-");

                    // The proof load is rounded to three decimal places, and a zero load prints
                    // "-". The unit is always printed as kg.
                    AddLoadRow("Proof Load:", $" {(actualLoad == 0m ? "-" : Math.Round(actualLoad, 3).ToString())}   kg");
                    // pctSafe 1.1 gives 1.1 × 100 = 110, rounded to at most two places. The text
                    // "(110%)" after it is fixed.
                    AddLoadRow("SWL %:", $"{Math.Round(pctSafe * 100, 2)} %   (110%)");
                    AddLoadRow("Manufacturer:", test.ManufactureName ?? "-");

                    // A value of zero prints "-". Otherwise minmm is rounded to four places and
                    // minDYNADS to three before the unit is added.
                    AddLoadRow("2c Min Break at mm:", minmm == 0m ? "-" : $"{Math.Round(minmm.Value, 4)}     mm");
                    AddLoadRow("Min Break (DYNA) KG:", minDYNADS == 0m ? "-" : $"{Math.Round(minDYNADS.Value, 3)}   kg");
                    AddLoadRow("Date:", test.InspectDate ?? "-");

                    // The whole load-test table sits in one borderless five-column cell. It
                    // therefore spans the layout table's full width and follows its KeepTogether
                    // rule.
                    PdfPCell containerCell = new PdfPCell(loadTestTable)
                    {
                        Border = PdfPCell.NO_BORDER,
                        Padding = 0f,
                        HorizontalAlignment = Element.ALIGN_CENTER,
                        VerticalAlignment = Element.ALIGN_TOP,
                        Colspan = 5
                    };

                    mainLayoutTable.AddCell(containerCell);
                    // The closing banner shows Result, or "-" when it is null, whatever Comments
                    // holds.
                    AddCellWithBorderAndBg(mainLayoutTable, test.Result ?? "-", smallBold, Element.ALIGN_CENTER, iTextSharp.text.BaseColor.LIGHT_GRAY, colspan: 5);
                    doc.Add(mainLayoutTable);
                    // Each item ends with a page break, so the next item starts on a fresh page.
                    // iText ignores NewPage on a page with no content, so the call after the last
                    // item adds no blank page.
                    doc.NewPage();
                    currentItem++;
                    // Percent of items done, truncated to a whole number. With 3 items the bar
                    // reads 33, 66 and then 100.
                    progressBar.Progress = (int)((currentItem / (double)totalItems) * 100);
                }
            });
            // Closing flushes the remaining content and finishes the PDF file. It runs on the UI
            // thread once the awaited loop has ended.
            doc.Close();
            progressBar.Progress = 100;
            progressBar.Close();

            // UseShellExecute opens the file with the program the system associates with PDF
            // files. If no file is found at the path after writing, the user gets a message
            // instead.
            if (File.Exists(filePath))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = Path.GetFullPath(filePath),
                    UseShellExecute = true
                });
            }
            else
            {
                MessageBox.Show($"PDF was created but could not be located:\n{filePath}", "File Not Found", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

        }

        /// <summary>
        /// Writes a liquid penetrant inspection certificate. It follows the same steps as the test
        /// certificate, but uses a CertificatePageEvent with a fixed heading and the wider margins
        /// below. Items flow one after another, and page breaks follow only the rule described
        /// above the indications check.
        /// </summary>
        private async void ExecuteAddDyePenPdf(object obj)
        {
            if (OriginalList == null || OriginalList.Count <= 0)
            {
                MessageBox.Show("No Data Found.");
                return;
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Liquid_Penetrant_Inspection_Certificate" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf"
            };
            if (saveFileDialog.ShowDialog() != true) return;

            var filePath = saveFileDialog.FileName;
            string logoUrl = ""; 

            // A4 with a 100-point top margin and a 50-point bottom margin; the sides are 36
            // points.
            Document doc = new Document(PageSize.A4, 36, 36, 100, 50);

            PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(saveFileDialog.FileName, System.IO.FileMode.Create));

            writer.PageEvent = new CertificatePageEvent(logoUrl, "LIQUID PENETRANT INSPECTION CERTIFICATE");

            doc.Open();


            Font normal = FontFactory.GetFont("Helvetica", 8f);
            Font bold = FontFactory.GetFont("Helvetica-Bold", 8f);
            Font heading = FontFactory.GetFont("Helvetica-Bold", 12f);
            Font valueFont = FontFactory.GetFont("Helvetica", 8);
            Font valueFont5 = FontFactory.GetFont("Helvetica", 6);

            var progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();
            int totalItems = OriginalList.Count;
            int currentItem = 0;
            // isFirstItem lets the first item skip the page break that later items get when the
            // indications image exists.
            bool isFirstItem = true;
            await Task.Run(() =>
            {
                foreach (var test in OriginalList)
                {
                    // The query depends only on FetchDataParam.jobNo, so every item reads the same
                    // list. Only the first AssetName is printed, or "-" when the list is empty.
                    var jobEquipements = GetJobEquipementContextInfo();

                    // InspectDate is parsed in the current culture and printed as day/month/year.
                    // A value that fails to parse shows "-".
                    string dateStr = DateTime.TryParse(test.InspectDate, out DateTime parsedDate)
                                     ? parsedDate.ToString("dd/MM/yyyy")
                                     : "-";

                    // Ten columns whose widths add up to 53 units. Row one is Date (5 columns),
                    // Cert No label, value and Client (3 columns) = 10. Row two is a blank, Cert
                    // Date label, value, the location block (5), Model label and value = 10. Row
                    // three is Next Due (5), Serial label, value, item type, Mfr label and value =
                    // 10.
                    PdfPTable contactTable = new PdfPTable(new float[] { 8f, 4f, 4f, 7f, 5f, 3f, 6f, 3f, 8f, 5f })
                    { WidthPercentage = 100 };

                    var cellDate = CreateCell($"Date: {dateStr}", bold);
                    cellDate.Colspan = 5;
                    contactTable.AddCell(cellDate);

                    contactTable.AddCell(CreateCell("Cert No:", bold));
                    contactTable.AddCell(CreateCell(test.TestCertNum ?? "-", normal));

                    var cellClient = CreateCell($"Client: {test.LocationName ?? "-"}", normal);
                    cellClient.Colspan = 3;
                    contactTable.AddCell(cellClient);
                    contactTable.AddCell(CreateCell("", normal));

                    contactTable.AddCell(CreateCell("Cert Date:", bold));
                    contactTable.AddCell(CreateCell(test.TestCertDate ?? "-", normal));

                    // The cell holds two lines: LocationName, then the first equipment asset name.
                    var cellLocation = CreateCell($"{test.LocationName ?? "-"}\n{jobEquipements.FirstOrDefault()?.AssetName ?? "-"}", normal);
                    cellLocation.Colspan = 5;
                    contactTable.AddCell(cellLocation);

                    contactTable.AddCell(CreateCell("Model No:", bold));
                    contactTable.AddCell(CreateCell(test.Description ?? "-", normal));

                    var cellNextDue = CreateCell($"Next Due: Next routine inspection by Example Marine Services", normal);
                    cellNextDue.Colspan = 5;
                    contactTable.AddCell(cellNextDue);
                    contactTable.AddCell(CreateCell("Serial No:", bold));
                    contactTable.AddCell(CreateCell(test.SerialNo ?? "-", normal));

                    contactTable.AddCell(CreateCell($"{test.ItemTypeName ?? "-"}", normal));
                    contactTable.AddCell(CreateCell("Mfr:", bold));
                    contactTable.AddCell(CreateCell(test.ManufactureName ?? "-", normal));

                    // Shows PctSafeLoad, then "%:", SafeLoad and SWLUnit. Stored values "110",
                    // "1000" and "kg" give "110%: 1000 kg".
                    contactTable.AddCell(CreateCell($"{test.PctSafeLoad ?? "-"}%: {test.SafeLoad ?? "-"} {test.SWLUnit ?? "-"}", normal));
                    contactTable.AddCell(CreateCell("Mfr Date:", bold));
                    contactTable.AddCell(CreateCell(test.ManufactureDate ?? "-", normal));
                    // The last row holds three of the ten cells; an incomplete row is not written.
                    contactTable.CompleteRow();

                    // This relative path resolves against the process's current directory, not the
                    // executable folder that the tick and cross icons below use.
                    string indicationsPath = "Assets/indications.png";
                    // A new page is started only when the indications image is there, and never
                    // for the first item, before the item's header table. Items without that
                    // image file continue on the same page.
                    if (File.Exists(indicationsPath))
                    {
                        if (!isFirstItem)
                            doc.NewPage();
                        else
                            isFirstItem = false;
                    }

                    doc.Add(contactTable);


                    try
                    {
                        if (File.Exists(indicationsPath))
                        {
                            var indicationsImg = Image.GetInstance(indicationsPath);
                            // An absolutely positioned image is drawn with its lower-left corner
                            // 36 points from the left and 300 from the bottom of the current page.
                            // It does not move the text position, so the content that follows
                            // flows as if the image were not there.
                            indicationsImg.SetAbsolutePosition(36, 300);
                            // The image is scaled to fit within 220 by 200 points, keeping its
                            // aspect ratio.
                            indicationsImg.ScaleToFit(220, 200);
                            doc.Add(indicationsImg);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure loading or placing the image is written to the console, and
                        // the item continues without it.
                        Console.WriteLine("Indication icons skipped: " + ex.Message);
                    }


                    // Three line breaks act as a spacer before the Examination heading.
                    doc.Add(new Chunk("\n\n\n"));

                    doc.Add(new Paragraph("Examination:", bold));
                    PdfPTable examTable = new PdfPTable(2) { WidthPercentage = 100, SpacingBefore = 2f, SpacingAfter = 8f, HorizontalAlignment = Element.ALIGN_CENTER };
                    // Widths of 30:40, with an empty borderless first cell, place the note in the
                    // right four sevenths of the page width.
                    float[] colWidthForPerformedBy = { 30f, 40f };
                    examTable.SetWidths(colWidthForPerformedBy);

                    examTable.AddCell(new PdfPCell { Border = 0 });
                    examTable.AddCell(new PdfPCell(new Phrase("Note: Please refer to the Torch Report and associated documents for full inspection details.", valueFont)) { Border = 0, HorizontalAlignment = Element.ALIGN_CENTER });
                    doc.Add(examTable);

                    doc.Add(new Paragraph("Comments:", bold));
                    PdfPTable commentsTable = new PdfPTable(1) { WidthPercentage = 100, SpacingBefore = 2f, SpacingAfter = 8f, HorizontalAlignment = Element.ALIGN_CENTER };
                    // Border = 1 is iText's TOP flag, so only a rule above the box is drawn.
                    // FixedHeight keeps the box 50 points tall whatever the length of the comment.
                    PdfPCell commentsCell = new PdfPCell(new Phrase(test.Comments, valueFont))
                    {
                        Border = 1,
                        Padding = 5f,
                        FixedHeight = 50,
                        HorizontalAlignment = Element.ALIGN_LEFT,
                        VerticalAlignment = Element.ALIGN_TOP
                    };
                    commentsTable.AddCell(commentsCell);
                    doc.Add(commentsTable);

                    string chkImgPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "check.png");
                    string crossImgPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "crosscheck.png");
                    iTextSharp.text.Image imgPassOrFail;
                    // Only a Result that reads "pass" after trimming, in any case, gets the tick
                    // image. Null or any other text gets the cross.
                    if (test.Result?.Trim().ToLower() == "pass")
                    {
                        imgPassOrFail = Image.GetInstance(chkImgPath);
                    }
                    else
                    {
                        imgPassOrFail = Image.GetInstance(crossImgPath);
                    }


                    if (imgPassOrFail != null)
                    {
                        // The image is fitted within 60 by 20 points and centred on its own line
                        // after the comments box.
                        imgPassOrFail.ScaleToFit(60f, 20f);
                        imgPassOrFail.Alignment = Element.ALIGN_CENTER;
                        doc.Add(imgPassOrFail);
                    }
                    else
                        doc.Add(new Paragraph());

                    currentItem++;
                    // The same truncated percentage of items done as in the test certificate.
                    progressBar.Progress = (int)((currentItem / (double)totalItems) * 100);
                }
            });

            doc.Close();
            progressBar.Progress = 100;
            progressBar.Close();

            if (File.Exists(filePath))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = Path.GetFullPath(filePath),
                    UseShellExecute = true
                });
            }
            else
            {
                MessageBox.Show($"PDF was created but could not be located:\n{filePath}", "File Not Found", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Writes a magnetic particle test report. It uses the same dialog, document and
        /// progress-window steps as the other handlers, with a 120-point top margin and a
        /// CertificatePageEvent heading. The page content comes from WriteMagneticParticlePages on
        /// a background task.
        /// </summary>
        private async void ExecuteAddMPIPdf(object obj)
        {
            if (OriginalList == null || OriginalList.Count == 0)
            {
                MessageBox.Show("No Data Found.");
                return;
            }

            var dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Magnetic_Particle_Test_Report" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf"
            };
            if (dlg.ShowDialog() != true) return;


            string filePath = dlg.FileName;
            string logoUrl = "";

            Document doc = new Document(PageSize.A4, 36, 36, 120, 50);
            // RGB 240,240,240 is the label background. Borders are black.
            BaseColor lightGrey = new BaseColor(240, 240, 240);
            BaseColor borderColor = BaseColor.BLACK;

            Font headerFont = FontFactory.GetFont("Helvetica-Bold", 10, BaseColor.BLACK);
            Font valueFont = FontFactory.GetFont("Helvetica", 10, BaseColor.BLACK);
            Font mainHeadingFont = FontFactory.GetFont("Helvetica-Bold", 16, BaseColor.BLACK);
            Font footerFont = FontFactory.GetFont("Helvetica-Oblique", 8, BaseColor.GRAY);

            PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(dlg.FileName, FileMode.Create));
            writer.PageEvent = new CertificatePageEvent(logoUrl, "MAGNETIC PARTICLE TEST REPORT");

            doc.Open();

            var progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();
            int totalItems = OriginalList.Count;

            // Fonts, colours and the progress window are passed in. The helper reads OriginalList
            // itself and counts the items it has done.
            await Task.Run(() => WriteMagneticParticlePages(doc, lightGrey, borderColor, headerFont, valueFont, progressBar, totalItems));

            doc.Close();
            progressBar.Progress = 100;
            progressBar.Close();

            if (File.Exists(filePath))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = Path.GetFullPath(filePath),
                    UseShellExecute = true
                });
            }
        }

        /// <summary>
        /// The Magnetic Particle Test Report's pages, laid out as the dye penetrant certificate
        /// lays out its items: for each item of OriginalList a details table (labels in headerFont
        /// on lightGrey, values in valueFont, borders in borderColor), the comments and the
        /// result; each item after the first starts a new page. Progress is the items done out of
        /// totalItems.
        /// </summary>
        private void WriteMagneticParticlePages(Document doc, BaseColor lightGrey, BaseColor borderColor, Font headerFont, Font valueFont, frmProgressBar progressBar, int totalItems)
        {
            int currentItem = 0;
            foreach (var test in OriginalList)
            {
                // The break comes before every item after the first rather than after each item,
                // so no page break follows the last one.
                if (currentItem > 0)
                    doc.NewPage();

                // Dates that do not parse print as "-", as on the dye penetrant certificate.
                string dateStr = DateTime.TryParse(test.InspectDate, out DateTime parsedDate)
                                 ? parsedDate.ToString("dd/MM/yyyy")
                                 : "-";

                // Both local builders capture this method's fonts and colours. valueCell prints
                // "-" for a null, empty or whitespace value, so every row still has four filled
                // cells.
                PdfPCell labelCell(string text)
                {
                    return new PdfPCell(new Phrase(text, headerFont))
                    {
                        BackgroundColor = lightGrey,
                        BorderColor = borderColor,
                        Padding = 4f
                    };
                }

                PdfPCell valueCell(string text)
                {
                    return new PdfPCell(new Phrase(string.IsNullOrWhiteSpace(text) ? "-" : text, valueFont))
                    {
                        BorderColor = borderColor,
                        Padding = 4f
                    };
                }

                // Label, value, label, value: every row adds four cells.
                PdfPTable detailsTable = new PdfPTable(new float[] { 3f, 5f, 3f, 5f }) { WidthPercentage = 100 };

                detailsTable.AddCell(labelCell("Date:"));
                detailsTable.AddCell(valueCell(dateStr));
                detailsTable.AddCell(labelCell("Cert No:"));
                detailsTable.AddCell(valueCell(test.TestCertNum));

                detailsTable.AddCell(labelCell("Location:"));
                detailsTable.AddCell(valueCell(test.LocationName));
                detailsTable.AddCell(labelCell("Cert Date:"));
                detailsTable.AddCell(valueCell(test.TestCertDate));

                detailsTable.AddCell(labelCell("Model No:"));
                detailsTable.AddCell(valueCell(test.Description));
                detailsTable.AddCell(labelCell("Serial No:"));
                detailsTable.AddCell(valueCell(test.SerialNo));

                detailsTable.AddCell(labelCell("Item:"));
                detailsTable.AddCell(valueCell(test.ItemTypeName));
                detailsTable.AddCell(labelCell("Mfr:"));
                detailsTable.AddCell(valueCell(test.ManufactureName));

                detailsTable.AddCell(labelCell("Technique:"));
                detailsTable.AddCell(valueCell(test.Technique));
                detailsTable.AddCell(labelCell("Detection Media:"));
                detailsTable.AddCell(valueCell(test.DetectionMedia));

                // Five complete rows of four cells each, so no partial row is held back when the
                // table is added.
                doc.Add(detailsTable);

                doc.Add(new Paragraph("Comments:", headerFont));
                PdfPTable commentsTable = new PdfPTable(1) { WidthPercentage = 100, SpacingBefore = 2f, SpacingAfter = 8f };
                // A null Comments prints as an empty box, kept 50 points tall by FixedHeight.
                commentsTable.AddCell(new PdfPCell(new Phrase(test.Comments ?? "", valueFont))
                {
                    BorderColor = borderColor,
                    Padding = 5f,
                    FixedHeight = 50
                });
                doc.Add(commentsTable);

                // Widths of 3:13 give the label 3/16, about 19 percent of the width, and the value
                // the rest.
                PdfPTable resultTable = new PdfPTable(new float[] { 3f, 13f }) { WidthPercentage = 100 };
                resultTable.AddCell(labelCell("Result:"));
                resultTable.AddCell(valueCell(test.Result));
                doc.Add(resultTable);

                currentItem++;
                // The same truncated percentage of items done as in the other handlers.
                progressBar.Progress = (int)((currentItem / (double)totalItems) * 100);
            }
        }

        /// <summary>
        /// Writes an eddy current inspection certificate. The layout matches the dye penetrant
        /// certificate, except that the header block takes the company address and report issue
        /// date from the job record. There is no indications image, and every item ends with a page
        /// break.
        /// </summary>
        private async void ExecuteAddEddyCurrentPdf(object obj)
        {
            if (OriginalList == null || OriginalList.Count == 0)
            {
                MessageBox.Show("No Data Found.");
                return;
            }

            var dlg = new SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Eddy_Current_Inspection_Certificate" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf"
            };
            if (dlg.ShowDialog() != true) return;


            string filePath = dlg.FileName;
            string logoUrl = "";

            Document doc = new Document(PageSize.A4, 36, 36, 80, 50);
            BaseColor lightGrey = new BaseColor(240, 240, 240);
            BaseColor borderColor = BaseColor.BLACK;

            Font headerFont = FontFactory.GetFont("Helvetica-Bold", 8, BaseColor.BLACK);
            Font valueFont = FontFactory.GetFont("Helvetica", 8, BaseColor.BLACK);
            Font mainHeadingFont = FontFactory.GetFont("Helvetica-Bold", 16, BaseColor.BLACK);
            Font footerFont = FontFactory.GetFont("Helvetica-Oblique", 6, BaseColor.GRAY);

            PdfWriter writer = PdfWriter.GetInstance(doc, new FileStream(dlg.FileName, FileMode.Create));
            // Read once before the loop, so every item shows the same company address and report
            // issue date. GetJobContextInfo always returns an object, so the info?. checks below
            // never meet null.
            var info = GetJobContextInfo();
            writer.PageEvent = new CertificatePageEvent(logoUrl, $"EDDY CURRENT INSPECTION CERTIFICATE");

            doc.Open();

            Font normal = FontFactory.GetFont("Helvetica", 8f);
            Font bold = FontFactory.GetFont("Helvetica-Bold", 8f);
            Font heading = FontFactory.GetFont("Helvetica-Bold", 12f);

            var progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();
            int totalItems = OriginalList.Count;
            int currentItem = 0;

            await Task.Run(() =>
            {
                foreach (var test in OriginalList)
                {
                    string dateStr = DateTime.TryParse(test.InspectDate, out DateTime parsedDate)
                                     ? parsedDate.ToString("dd/MM/yyyy")
                                     : "-";

                    PdfPTable contactTable = new PdfPTable(new float[] { 8f, 4f, 4f, 7f, 5f, 3f, 6f, 3f, 8f, 5f })
                    { WidthPercentage = 100 };

                    var cellDate = CreateCell($"Date: {dateStr}", bold);
                    cellDate.Colspan = 5;
                    contactTable.AddCell(cellDate);

                    contactTable.AddCell(CreateCell("Cert No:", bold));
                    contactTable.AddCell(CreateCell(test.TestCertNum ?? "-", normal));

                    var cellClient = CreateCell($"Client : {test.LocationName ?? "-"}", normal);
                    cellClient.Colspan = 3;
                    contactTable.AddCell(cellClient);
                    contactTable.AddCell(CreateCell("", normal));

                    contactTable.AddCell(CreateCell("Cert Date :", bold));
                    contactTable.AddCell(CreateCell(test.TestCertDate ?? "-", normal));

                    // Two lines: LocationName, then the job's CompanyAddress, or "-" when it is
                    // null.
                    var cellLocation = CreateCell($"{test.LocationName ?? "-"}\n{info?.CompanyAddress ?? "-"}", normal);
                    cellLocation.Colspan = 5;
                    contactTable.AddCell(cellLocation);

                    contactTable.AddCell(CreateCell("Model No :", bold));
                    contactTable.AddCell(CreateCell(test.Description ?? "-", normal));

                    // Fixed text that takes the five-column slot the dye penetrant certificate
                    // uses for its Next Due note.
                    var cellIndicationRef = CreateCell($"Indication Ref Ed : 6", normal);
                    cellIndicationRef.Colspan = 5;
                    contactTable.AddCell(cellIndicationRef);
                    contactTable.AddCell(CreateCell("Serial No : ", bold));
                    contactTable.AddCell(CreateCell(test.SerialNo ?? "-", normal));

                    contactTable.AddCell(CreateCell($"{test.ItemTypeName ?? "-"}", normal));
                    contactTable.AddCell(CreateCell("Mfr :", bold));
                    contactTable.AddCell(CreateCell(test.ManufactureName ?? "-", normal));

                    // ReportIssueDate prints as stored, with no date parsing.
                    contactTable.AddCell(CreateCell($"{info?.ReportIssueDate ?? "-"}", normal));
                    contactTable.AddCell(CreateCell("Mfr Date :", bold));
                    contactTable.AddCell(CreateCell(test.ManufactureDate ?? "-", normal));
                    // The last row holds three of the ten cells; an incomplete row is not written.
                    contactTable.CompleteRow();

                    doc.Add(contactTable);



                    doc.Add(new Paragraph("\n"));
                    doc.Add(new Paragraph("Examination:", bold));
                    PdfPTable examTable = new PdfPTable(2) { WidthPercentage = 100, SpacingBefore = 2f, SpacingAfter = 8f, HorizontalAlignment = Element.ALIGN_CENTER };
                    float[] colWidthForPerformedBy = { 30f, 40f };
                    examTable.SetWidths(colWidthForPerformedBy);

                    examTable.AddCell(new PdfPCell { Border = 0 });
                    examTable.AddCell(new PdfPCell(new Phrase("Note: Please refer to the Torch Report and associated documents for full inspection details.", valueFont)) { Border = 0, HorizontalAlignment = Element.ALIGN_CENTER });
                    doc.Add(examTable);

                    doc.Add(new Paragraph("Comments:", bold));
                    PdfPTable commentsTable = new PdfPTable(1) { WidthPercentage = 100, SpacingBefore = 2f, SpacingAfter = 8f, HorizontalAlignment = Element.ALIGN_CENTER };
                    // A null Comments falls back to a fixed sentence instead of an empty box.
                    PdfPCell commentsCell = new PdfPCell(new Phrase(test.Comments ?? "All welds checked free from cracks.", valueFont))
                    {
                        Border = 1,
                        Padding = 5f,
                        FixedHeight = 50,
                        HorizontalAlignment = Element.ALIGN_LEFT,
                        VerticalAlignment = Element.ALIGN_TOP
                    };
                    commentsTable.AddCell(commentsCell);
                    doc.Add(commentsTable);


                    string chkImgPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "check.png");
                    string crossImgPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "crosscheck.png");
                    iTextSharp.text.Image imgPassOrFail;

                    // The same tick rule as the dye penetrant certificate, written as a trimmed,
                    // ordinal, case-insensitive compare. A null or whitespace Result gets the
                    // cross.
                    if (!string.IsNullOrWhiteSpace(test.Result) && test.Result.Trim().Equals("pass", StringComparison.OrdinalIgnoreCase))
                    {
                        imgPassOrFail = Image.GetInstance(chkImgPath);
                    }
                    else
                    {
                        imgPassOrFail = Image.GetInstance(crossImgPath);
                    }

                    if (imgPassOrFail != null)
                    {
                        imgPassOrFail.ScaleToFit(60f, 20f);
                        imgPassOrFail.Alignment = Element.ALIGN_CENTER;
                        doc.Add(imgPassOrFail);
                    }
                    else
                    {
                        doc.Add(new Paragraph());
                    }

                    // Each item ends with a page break. The call after the last item adds no page,
                    // because iText ignores NewPage on an empty page.
                    doc.NewPage();
                    currentItem++;
                    progressBar.Progress = (int)((currentItem / (double)totalItems) * 100);
                }
            });

            doc.Close();
            progressBar.Progress = 100;
            progressBar.Close();

            if (File.Exists(filePath))
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = Path.GetFullPath(filePath),
                    UseShellExecute = true
                });
            }
            else
            {
                MessageBox.Show($"PDF was created but could not be located:\n{filePath}", "File Not Found", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Reads one job's header details. The job row is matched on FetchDataParam.jobNo, while
        /// the client and rig rows are matched directly on FetchDataParam.clientId and rigId, not
        /// on columns of the job. If no job matches, the new JobContextInfo comes back with its
        /// properties as constructed. If several match, only the first row read is used.
        /// </summary>
        public JobContextInfo GetJobContextInfo()
        {
            JobContextInfo info = new JobContextInfo();

            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                string query = @"
                SELECT 
                    c.ClientName,
                    r.RigName,
                    j.JobNumber,
                    j.WONumber,
                    j.PoNumber,
                    j.CertifiedEquipmentColor,
                    j.ReportIssueDate,
                    j.CompanyAddress,
                    j.RigLocation,
                    j.ClientRepName,
                    j.ClientRepSignatureUrl,
                    j.ManagerSignatureUrl,
                    j.ManagerName,
                    j.InspectionDate,
                    j.ModelNo,
                    j.JobDescription,
                    j.SingImageManagerBinary    
                FROM Job j
                LEFT JOIN Clients c ON c.ClientId = @ClientId
                LEFT JOIN Rigs r ON r.RigId = @RigId
                WHERE j.JobNo = @JobNo
                ";

                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@ClientId", FetchDataParam.clientId);
                    cmd.Parameters.AddWithValue("@RigId", FetchDataParam.rigId);
                    cmd.Parameters.AddWithValue("@JobNo", FetchDataParam.jobNo);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            info.ClientName = reader["ClientName"]?.ToString();
                            info.RigName = reader["RigName"]?.ToString();
                            info.JobNumber = reader["JobNumber"]?.ToString();
                            info.WONumber = reader["WONumber"]?.ToString();
                            info.PoNumber = reader["PoNumber"]?.ToString();
                            info.CertifiedEquipmentColor = reader["CertifiedEquipmentColor"]?.ToString();
                            info.ReportIssueDate = reader["ReportIssueDate"]?.ToString();
                            info.CompanyAddress = reader["CompanyAddress"]?.ToString();
                            info.RigLocation = reader["RigLocation"]?.ToString();
                            info.ClientRepSignatureUrl = reader["ClientRepSignatureUrl"]?.ToString();
                            info.ManagerSignatureUrl = reader["ManagerSignatureUrl"]?.ToString();
                            info.ClientRepName = reader["ClientRepName"]?.ToString();
                            info.JobDescription = reader["JobDescription"]?.ToString();
                            info.ModelNo = reader["ModelNo"]?.ToString();
                            info.ManagerName = reader["ManagerName"]?.ToString();
                            info.InspectionDate = reader["InspectionDate"]?.ToString();
                            // The signature blob is cast to a byte array; a NULL column gives
                            // null.
                            info.SingImageManagerBinary = reader["SingImageManagerBinary"] != DBNull.Value ? (byte[])reader["SingImageManagerBinary"] : null;
                        }
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Lists every JobEquipements row of job FetchDataParam.jobNo, returning an empty list when
        /// there are none. The query has no ORDER BY, so callers taking the first entry get
        /// whichever row SQLite returns first.
        /// </summary>
        public List<JobEquipementModel> GetJobEquipementContextInfo()
        {
            List<JobEquipementModel> jobEquipements = new List<JobEquipementModel>();

            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                string query = @"
            SELECT  
                AssetName,
                PersonalName,
                DeliveryDate,
                SerialNumber,
                Category,
                Description
            FROM JobEquipements
            WHERE JobNo = @JobNo
        ";

                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@JobNo", FetchDataParam.jobNo);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            jobEquipements.Add(new JobEquipementModel
                            {
                                AssetName = reader["AssetName"]?.ToString(),
                                PersonalName = reader["PersonalName"]?.ToString(),
                                DeliveryDate = reader["DeliveryDate"]?.ToString(),
                                SerialNumber = reader["SerialNumber"]?.ToString(),
                                Category = reader["Category"]?.ToString(),
                                Description = reader["Description"]?.ToString(),
                            });
                        }
                    }
                }
            }

            return jobEquipements;
        }

        /// <summary>
        /// Returns null when no inspector has the given id, so callers must check before reading
        /// its properties.
        /// </summary>
        public InspectorInfo GetInspectorInfoById(int inspectorId)
        {
            InspectorInfo info = null;

            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                // For each IRATAHours row of the inspector, the subquery adds the five hour
                // columns, treating NULL as 0, sums across rows and casts the total to text. Rows
                // (2, NULL, 1, 0, 3) and (4, 0, 0, 0, NULL) give 6 + 4 = 10. With no rows, SUM is
                // NULL and the total becomes 0.
                string query = @"
                                 SELECT 
                                    insp.InspectorName,
                                    insp.Qualification,
                                    insp.SignatureUrl,
                                    insp.SingImageBinary,
                                        (
                                            SELECT CAST(
                                                SUM(
                                                    IFNULL(exp.OS_RopeHrs, 0) +
                                                    IFNULL(exp.OS_OtherHrs, 0) +
                                                    IFNULL(exp.OF_RopeHrs, 0) +
                                                    IFNULL(exp.OF_OtherHrs, 0) +
                                                    IFNULL(exp.TrainingHrs, 0)
                                                ) AS TEXT
                                            )
                                            FROM IRATAHours exp
                                            WHERE exp.InspectorId = insp.InspectorId
                                        ) AS TotalHrs
                                    FROM Inspector insp
                                    WHERE insp.InspectorId = @InspectorId
                                    LIMIT 1;
                                ";

                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@InspectorId", inspectorId);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            info = new InspectorInfo
                            {
                                InspectorName = reader["InspectorName"]?.ToString(),
                                Qualification = reader["Qualification"]?.ToString(),
                                SignatureUrl = reader["SignatureUrl"]?.ToString(),
                                TotaHours = reader["TotalHrs"] != DBNull.Value ? Convert.ToDecimal(reader["TotalHrs"]) : 0,
                                SingImageBinary = reader["SingImageBinary"] != DBNull.Value ? (byte[])reader["SingImageBinary"] : null,
                            };
                        }
                    }
                }
            }

            return info;
        }



        /// <summary>
        /// Adds three cells per call: the question, Yes and No. In a three-column table each call
        /// fills one row. The two flags are independent, so both, one or neither can be shown as
        /// ticked.
        /// </summary>
        private void AddQuestionWithYesNo(PdfPTable table, string question, bool yesChecked, bool noChecked, Font font)
        {
            PdfPCell questionCell = new PdfPCell(new Phrase(question, font))
            {
                BorderColor = BaseColor.BLACK,
                Padding = 4
            };
            table.AddCell(questionCell);

            // Yes Cell
            PdfPCell yesCell = new PdfPCell();
            AddCheckboxToCell(yesCell, yesChecked, "Yes", font);
            table.AddCell(yesCell);

            PdfPCell noCell = new PdfPCell();
            AddCheckboxToCell(noCell, noChecked, "No", font);
            table.AddCell(noCell);
        }

        /// <summary>
        /// Puts a tick or cross image, scaled to 9 by 9 points and lowered 1 point, before the
        /// text. When the image file is missing, Unicode ballot-box symbols are used instead.
        /// </summary>
        private void AddCheckboxToCell(PdfPCell cell, bool isChecked, string text, Font font)
        {
            Phrase phrase = new Phrase();
            

            string imagePath = isChecked
        ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "check.png")
        : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "crosscheck.png");

            if (File.Exists(imagePath))
            {
                var img = iTextSharp.text.Image.GetInstance(imagePath);
                img.ScaleToFit(9, 9);
                phrase.Add(new Chunk(img, 0, -1, true));
                phrase.Add(new Chunk(" " + text, font));
            }
            else
            {
                // fallback to symbol if image not found
                phrase.Add(new Chunk((isChecked ? "☑ " : "☐ ") + text, font));
            }

            // AddElement switches the cell to composite mode, where layout comes from the added
            // elements. Border colour and padding are set here on the caller's cell.
            cell.AddElement(phrase);
            cell.BorderColor = BaseColor.BLACK;
            cell.Padding = 4;
        }

        /// <summary>
        /// A null text prints as an em dash. A null bgColor leaves the cell without a background.
        /// colspan lets the test certificate's result banners span all five columns.
        /// </summary>
        private void AddCellWithBorderAndBg(PdfPTable table, string text, Font font, int alignment = Element.ALIGN_LEFT, BaseColor bgColor = null, int colspan = 1)
        {
            PdfPCell cell = new PdfPCell(new Phrase(text ?? "—", font))
            {
                Padding = 5f,
                HorizontalAlignment = alignment,
                BorderWidth = 1f,
                BorderColor = BaseColor.BLACK,
                Colspan = colspan
            };

            if (bgColor != null)
            {
                cell.BackgroundColor = bgColor;
            }

            table.AddCell(cell);
        }

        /// <summary>
        /// The same black 1-point bordered cell, without a background colour.
        /// </summary>
        private void AddCellWithBorder(PdfPTable table, string text, Font font, int alignment = Element.ALIGN_LEFT, int colspan = 1)
        {
            AddCellWithBorderAndBg(table, text, font, alignment, null, colspan);
        }

        /// <summary>
        /// Builds its own 8-point font on each call. A missing icon file, or any failure while
        /// loading it, falls back to a ballot-box symbol followed by the text.
        /// </summary>
        private void AddYesNoCell(PdfPTable table, string text, bool isChecked)
        {
            Font font = FontFactory.GetFont("Helvetica", 8f);
            Phrase ph = new Phrase();

            try
            {
                string iconPath = isChecked
                    ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "check.png")
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "crosscheck.png");

                if (File.Exists(iconPath))
                {
                    var img = iTextSharp.text.Image.GetInstance(iconPath);
                    img.ScaleToFit(8f, 8f);
                    ph.Add(new Chunk(img, 0f, 0f, true));
                    ph.Add(new Chunk(" " + text, font));
                }
                else
                {
                    ph.Add(new Chunk((isChecked ? "☑ " : "☐ ") + text, font));
                }
            }
            catch
            {
                ph.Add(new Chunk((isChecked ? "☑ " : "☐ ") + text, font));
            }

            PdfPCell cell = new PdfPCell(ph)
            {
                BorderWidth = 1f,
                BorderColor = BaseColor.BLACK,
                Padding = 5f,
                HorizontalAlignment = Element.ALIGN_LEFT
            };

            table.AddCell(cell);
        }



    }

}
