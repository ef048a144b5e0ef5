/*
 * Exports rows as a landscape A4 PDF table with DRAFT printed across every page. Download runs on
 * the UI thread to check the rows and ask for a file path, then builds the document on a
 * background task, sending progress, the success message and errors back through the application
 * dispatcher. Each row becomes a picture cell in the first column, followed by text cells that
 * fill the remaining header columns. A header band with rig, job, client, title and date is drawn
 * once on the first page inside the top margin, and a page event paints the watermark beneath each
 * page's content.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using Microsoft.Win32;

namespace LiftingGear_Windows.Classes
{
    public static class UtgPipingDraftPdf
    {
        /// <summary>
        /// PicturePath fills the first column and Cells fill the rest in order; extra entries are
        /// ignored and missing ones print as blank.
        /// </summary>
        public class DraftRow
        {
            public string PicturePath { get; set; }
            public string[] Cells { get; set; }
        }

        /// <summary>
        /// Must be called on the UI thread because it opens a dialog and a window; widths needs one
        /// entry per header, and the first header labels the picture column.
        /// </summary>
        public static void Download(string title, string[] headers, float[] widths, IList<DraftRow> rows)
        {
            // Null or empty rows stop before any dialog opens.
            if (rows == null || rows.Count == 0) { MessageBox.Show("No Data Found."); return; }

            var draft = new SaveFileDialog { Filter = "PDF Files (*.pdf)|*.pdf|All files (*.*)|*.*" };
            // ShowDialog returns a nullable bool, so both cancel and a null result end the export
            // here.
            if (draft.ShowDialog() != true) return;

            var progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();
            // The path is read on the UI thread before the background task starts.
            var file = draft.FileName;

            // The task is not awaited, so Download returns at once; every failure inside is caught
            // and reported through the dispatcher.
            Task.Factory.StartNew(() =>
            {
                // Margins are in points, 36 on each side and 72 at the bottom; the 130-point top
                // margin leaves room for the header band that WriteHeader draws there.
                var document = new Document(PageSize.A4.Rotate(), 36f, 36f, 130f, 72f);
                // Tells the finally block whether the document still needs closing.
                bool created = false;
                try
                {
                    PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(file, FileMode.Create));

                    // Registered before any page ends, so every page, the first included, gets the
                    // watermark.
                    writer.PageEvent = new DraftWatermark();

                    document.Open();
                    // Runs after Open because the first page exists only from that point.
                    WriteHeader(writer, document, title);

                    PdfPTable table = new PdfPTable(headers.Length);
                    table.WidthPercentage = 100;
                    table.SetWidths(widths);

                    // Head
                    var headFont = new Font(Font.FontFamily.HELVETICA, 7, Font.BOLD);
                    foreach (var h in headers)
                        table.AddCell(new PdfPCell(new Phrase(h, headFont))
                        {
                            BackgroundColor = BaseColor.LIGHT_GRAY,
                            HorizontalAlignment = Element.ALIGN_CENTER,
                            VerticalAlignment = Element.ALIGN_MIDDLE,
                            Padding = 3f
                        });

                    var cellFont = new Font(Font.FontFamily.HELVETICA, 7, Font.NORMAL);
                    // Never zero here, thanks to the early return, so the percentage division
                    // below always has a nonzero divisor.
                    int total = rows.Count;
                    for (int i = 0; i < total; i++)
                    {
                        var row = rows[i];

                        // 1) Picture
                        table.AddCell(PictureCell(row?.PicturePath));

                        // 2) qolgan ustunlar
                        var cells = row?.Cells;
                        // One column goes to the picture, so every row adds exactly headers.Length
                        // cells and keeps the table aligned.
                        int textCols = headers.Length - 1;
                        for (int c = 0; c < textCols; c++)
                        {
                            // Example: with 5 headers, textCols is 4; a row with two cells prints
                            // them in columns 2 and 3, and columns 4 and 5 stay blank.
                            string v = (cells != null && c < cells.Length && cells[c] != null) ? cells[c] : "";
                            table.AddCell(new PdfPCell(new Phrase(v, cellFont))
                            {
                                VerticalAlignment = Element.ALIGN_MIDDLE,
                                Padding = 3f
                            });
                        }

                        // Integer percent of rows built; with 3 rows it steps through 33, 66 and
                        // 100.
                        int percent = (i + 1) * 100 / total;
                        // Invoke blocks the task until the UI has applied the value.
                        Application.Current.Dispatcher.Invoke(() => progressBar.Progress = percent);
                    }

                    // The table is added only after every row is built, so the progress bar tracks
                    // row building rather than writing to the file.
                    document.Add(table);
                    document.Close();
                    // Set after Close so the finally block does not close the document a second
                    // time.
                    created = true;

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new frmMessageBox { Message = "PDF created successfully.", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                        // Runs only after the message box is dismissed, and opens the file with
                        // whatever program the shell has for it.
                        Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
                    });
                }
                catch (Exception ex)
                {
                    // A failure while opening the finished file also lands here, after the PDF has
                    // already been written.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Errors from closing the progress window are ignored so the message box
                        // still appears.
                        try { progressBar.Close(); } catch { }
                        MessageBox.Show("Error while exporting data: " + ex.Message, "Error");
                    });
                }
                finally
                {
                    // Closing errors are swallowed so they do not hide the exception already
                    // reported.
                    if (!created) { try { document.Close(); } catch { } }
                }
            });
        }

        /// <summary>Path (URL/local) ni PdfPCell qilib qaytaradi; topilmasa "notfound" rasmi yoki bo'sh katak.</summary>
        private static PdfPCell PictureCell(string path)
        {
            Image img = null;
            try
            {
                if (!string.IsNullOrWhiteSpace(path))
                {
                    // The "http" prefix also covers "https"; anything else is treated as a local
                    // path, and a missing file falls through to the placeholder.
                    if (path.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                        img = Image.GetInstance(new Uri(path));
                    else if (File.Exists(path))
                        img = Image.GetInstance(path);
                }
            }
            catch { img = null; }

            // The bundled placeholder image is tried only when the row's own picture could not be
            // loaded.
            if (img == null)
            {
                // Fallback: assets ichidagi "notfound" rasmi bo'lsa shu, bo'lmasa bo'sh joy
                var asset = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "notfound.png");
                if (File.Exists(asset)) { try { img = Image.GetInstance(asset); } catch { img = null; } }
            }

            // A blank cell 36 points tall matches the picture box, so rows without a picture keep
            // a similar height.
            if (img == null)
                return new PdfPCell(new Phrase("")) { MinimumHeight = 36f, HorizontalAlignment = Element.ALIGN_CENTER, VerticalAlignment = Element.ALIGN_MIDDLE };

            // Keeps the aspect ratio inside a 36-point box; for example, a 200×100 image becomes
            // 36×18.
            img.ScaleToFit(36f, 36f);
            return new PdfPCell(img) { HorizontalAlignment = Element.ALIGN_CENTER, VerticalAlignment = Element.ALIGN_MIDDLE, Padding = 3f };
        }

        private static void WriteHeader(PdfWriter writer, Document doc, string title)
        {
            // With no session detail, all three IDs print as empty text after their labels.
            var detail = new FetchDataDetailsSession().GetDetail();
            var rigOut = detail?.Rig ?? "";
            var jobOut = detail?.JobNo ?? "";
            var clientOut = detail?.Client ?? "";

            // Five columns: the ID block takes one, the title spans three, the date takes one, and
            // then a blank row spans all five.
            PdfPTable table = new PdfPTable(5);
            table.DefaultCell.Border = PdfPCell.NO_BORDER;
            var font = new Font(Font.FontFamily.HELVETICA, 8, Font.NORMAL, BaseColor.BLACK);

            PdfPTable leftInner = new PdfPTable(1);
            leftInner.DefaultCell.Border = PdfPCell.NO_BORDER;
            leftInner.AddCell(PlainCell("RigID:" + rigOut, font));
            leftInner.AddCell(PlainCell("JobID:" + jobOut, font));
            leftInner.AddCell(PlainCell("ClientID:" + clientOut, font));
            PdfPCell left = new PdfPCell(leftInner);
            left.Border = PdfPCell.NO_BORDER;
            table.AddCell(left);

            PdfPCell middle = new PdfPCell(new Phrase(title, new Font(Font.FontFamily.HELVETICA, 14, Font.BOLD, BaseColor.BLACK)));
            middle.HorizontalAlignment = Element.ALIGN_CENTER;
            middle.VerticalAlignment = Element.ALIGN_MIDDLE;
            middle.BorderColor = BaseColor.BLACK;
            middle.BorderWidth = 1.5f;
            middle.Colspan = 3;
            table.AddCell(middle);

            PdfPTable right = new PdfPTable(1);
            right.DefaultCell.Border = PdfPCell.NO_BORDER;
            // Shows the day, the abbreviated month name in the current culture, and a two-digit
            // year.
            var dateCell = PlainCell("DATE: " + DateTime.Now.ToString("dd-MMM-yy"), font);
            dateCell.HorizontalAlignment = Element.ALIGN_RIGHT;
            right.AddCell(dateCell);
            PdfPCell rightCell = new PdfPCell(right);
            rightCell.Border = PdfPCell.NO_BORDER;
            table.AddCell(rightCell);

            PdfPCell tableLast = new PdfPCell(new Phrase(" "));
            tableLast.Border = PdfPCell.NO_BORDER;
            tableLast.Colspan = 5;
            table.AddCell(tableLast);

            // The total width must be set before positioning, and it also fixes TotalHeight, which
            // the next line uses.
            table.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // The top edge is placed one table height above the top-margin line, so the band ends
            // at the margin; on a 595-point-high page with a 130-point margin, a 60-point band
            // runs from 525 down to 465.
            table.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + table.TotalHeight, writer.DirectContent);
        }

        private static PdfPCell PlainCell(string text, Font font)
        {
            PdfPCell cell = new PdfPCell(new Phrase(text, font));
            cell.Border = Rectangle.NO_BORDER;
            cell.HorizontalAlignment = Element.ALIGN_LEFT;
            return cell;
        }

        /// <summary>
        /// Runs as each page ends and draws beneath the content on that page.
        /// </summary>
        private class DraftWatermark : PdfPageEventHelper
        {
            public override void OnEndPage(PdfWriter writer, Document document)
            {
                base.OnEndPage(writer, document);
                Font failed = new Font(Font.FontFamily.HELVETICA, 100.0F, Font.NORMAL, BaseColor.LIGHT_GRAY);
                // Drawn on the under-layer at the page centre and rotated 45 degrees, so the table
                // prints over the light grey text.
                ColumnText.ShowTextAligned(writer.DirectContentUnder, Element.ALIGN_CENTER, new Phrase("DRAFT", failed),
                    document.PageSize.Width / 2f, document.PageSize.Height / 2f, 45);
            }
        }
    }
}
