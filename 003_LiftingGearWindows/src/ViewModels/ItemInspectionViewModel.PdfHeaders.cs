/*
 * Builds the page header for inspection PDFs in two layouts, each filling rig, job and client
 * details from a new FetchDataDetailsSession and stamping today's date. SetHeaderForTubeStar
 * stacks a spacer, a logo-and-title row and two boxed detail panels (rig/job/client and
 * date/inspector) inside a one-column wrapper. SetHeader lays out one five-column row: details on
 * the left, the title across the middle three columns and the date on the right. Neither method
 * adds content to the document flow; each draws its table on writer.DirectContent at an absolute
 * position that places the table's bottom edge on the top margin line, so the top margin must be
 * at least as tall as the header.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;

namespace LiftingGear_Windows.ViewModels
{
    public partial class ItemInspectionViewModel : BaseViewModel,IDisposable
    {
        /// <summary>
        /// Draws the boxed header with logo, title, rig/job/client and date/inspector directly on
        /// the current page. The logo is read from the embedded resource on every call, and a
        /// failure to load it still produces the header, just without the image.
        /// </summary>
        private void SetHeaderForTubeStar(PdfWriter writer, Document doc, string title)
        {
            // A fresh session fetches the details on every call, so each page header shows
            // whatever GetDetail returns at that moment.
            FetchDataDetailsSession dataSession = new FetchDataDetailsSession();
            FetchDataDetails výsledku = dataSession.GetDetail();
            var rigid = výsledku.Rig;
            var jobId = výsledku.JobNo;
            var clientId = výsledku.Client;
            var inspectorname = výsledku.Inspector;

            //==========================
            // 1. Add Logo
            //==========================
            iTextSharp.text.Image logo = null;
            // A missing or unreadable logo resource is only written to debug output; logo stays
            // null and the empty-cell branch below keeps the layout intact.
            try
            {
                byte[] logoBytes = Properties.Resources._0;
                logo = iTextSharp.text.Image.GetInstance(logoBytes);
                // Forces a 90 x 90 point box whatever the image's own aspect ratio.
                logo.ScaleAbsolute(90f, 90f);
                logo.Alignment = Element.ALIGN_LEFT;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Logo loading failed: " + ex.Message);
            }

            PdfPTable headerWrapper = new PdfPTable(1);
            // WriteSelectedRows needs an absolute width, and TotalHeight, used to place the
            // header, is only known once the width is fixed; LockedWidth keeps this width instead
            // of a percentage.
            headerWrapper.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            headerWrapper.LockedWidth = true;

            // Top margin
            PdfPCell topPad = new PdfPCell(new Phrase(" "));
            topPad.Border = PdfPCell.NO_BORDER;
            // A fixed 20-point blank row gives breathing room above the logo and title inside the
            // header area.
            topPad.FixedHeight = 20f;
            topPad.Padding = 0;
            headerWrapper.AddCell(topPad);

            //==========================
            // 2. Table with logo and title
            //==========================
            PdfPTable tableLogoTitle = new PdfPTable(2);
            tableLogoTitle.WidthPercentage = 100;
            // Relative widths split the row 15:85; on a 500-point-wide table that is 75 points for
            // the logo and 425 for the title.
            tableLogoTitle.SetWidths(new float[] { 15f, 85f }); // Title column wider

            // Logo cell
            PdfPCell logoCell = new PdfPCell();
            logoCell.Border = PdfPCell.NO_BORDER;
            logoCell.HorizontalAlignment = Element.ALIGN_LEFT;
            logoCell.VerticalAlignment = Element.ALIGN_MIDDLE;
            logoCell.PaddingTop = 20f;
            // A placeholder is still added when there is no logo, because a PdfPTable row that
            // lacks a cell is not rendered, which would also drop the title.
            if (logo != null)
                logoCell.AddElement(logo);
            else
                logoCell.AddElement(new Phrase(""));
            tableLogoTitle.AddCell(logoCell);

            // Title cell (centered)
            PdfPCell titleCell = new PdfPCell(new Phrase(title, new Font(Font.FontFamily.HELVETICA, 14, Font.BOLD, BaseColor.BLACK)));
            titleCell.HorizontalAlignment = Element.ALIGN_CENTER;
            titleCell.VerticalAlignment = Element.ALIGN_MIDDLE;
            titleCell.Border = PdfPCell.NO_BORDER;
            titleCell.Padding = 6f;
            titleCell.PaddingTop = 25f;
            tableLogoTitle.AddCell(titleCell);


            // Wrap into header wrapper cell
            PdfPCell headerWrapperCell = new PdfPCell(tableLogoTitle);
            headerWrapperCell.Border = PdfPCell.NO_BORDER;
            headerWrapperCell.PaddingBottom = 5f;
            headerWrapper.AddCell(headerWrapperCell);

            //==========================
            // 3. Table with Rig/Job/Client and Date/Inspector
            //==========================
            PdfPTable headerTable = new PdfPTable(2);
            headerTable.WidthPercentage = 100;
            // Details get 70% and date/inspector 30%; on a 500-point table that is 350 and 150
            // points.
            headerTable.SetWidths(new float[] { 70f, 30f });

            // Left table
            PdfPTable leftTable = new PdfPTable(1);
            leftTable.WidthPercentage = 100;

            Font boldFont = new Font(Font.FontFamily.HELVETICA, 10, Font.BOLD);
            Font normalFont = new Font(Font.FontFamily.HELVETICA, 10, Font.NORMAL);

            Phrase rigCell = new Phrase();
            rigCell.Add(new Chunk("RigID: ", boldFont));
            rigCell.Add(new Chunk(rigid, normalFont));

            Phrase jobCell = new Phrase();
            jobCell.Add(new Chunk("JobID: ", boldFont));
            jobCell.Add(new Chunk(jobId, normalFont));

            Phrase clientCell = new Phrase();
            clientCell.Add(new Chunk("ClientID: ", boldFont));
            clientCell.Add(new Chunk(clientId, normalFont));

            // Only the first two rows get a bottom rule as separators; the last row needs none
            // because the enclosing cell's BOX border closes the panel.
            leftTable.AddCell(new PdfPCell(rigCell) { Border = Rectangle.BOTTOM_BORDER, Padding = 8f });
            leftTable.AddCell(new PdfPCell(jobCell) { Border = Rectangle.BOTTOM_BORDER, Padding = 8f });
            leftTable.AddCell(new PdfPCell(clientCell) { Border = PdfPCell.NO_BORDER, Padding = 8f });

            PdfPCell leftTableCell = new PdfPCell(leftTable);
            leftTableCell.Border = Rectangle.BOX; // add borders around the table itself
            leftTableCell.Padding = 3f;


            // Right table
            PdfPTable rightTable = new PdfPTable(1);
            rightTable.WidthPercentage = 100;

            var inspectorValue = inspectorname;

            Phrase dateCell = new Phrase();
            dateCell.Add(new Chunk("Date: ", boldFont));
            // Formatting uses the current culture, so the month abbreviation follows the machine's
            // language settings; the two-digit year follows the day and month.
            dateCell.Add(new Chunk(DateTime.Now.ToString("dd-MMM-yy"), normalFont));

            Phrase inspectorCell = new Phrase();
            inspectorCell.Add(new Chunk("Inspector Name: ", boldFont));
            inspectorCell.Add(new Chunk(inspectorValue, normalFont));

            PdfPCell dateCellTable = new PdfPCell(dateCell)
            {
                Border = Rectangle.BOTTOM_BORDER,
                HorizontalAlignment = PdfPCell.ALIGN_LEFT,
                VerticalAlignment = PdfPCell.ALIGN_MIDDLE,
                Padding = 8f
            };

            PdfPCell inspectorCellTable = new PdfPCell(inspectorCell)
            {
                Border = PdfPCell.NO_BORDER,
                HorizontalAlignment = PdfPCell.ALIGN_LEFT,
                VerticalAlignment = PdfPCell.ALIGN_MIDDLE,
                Padding = 8f
            };

            rightTable.AddCell(dateCellTable);
            rightTable.AddCell(inspectorCellTable);

            PdfPCell rightTableCell = new PdfPCell(rightTable);
            rightTableCell.Border = Rectangle.BOX; // border around the table itself
            rightTableCell.Padding = 0f;

            headerTable.AddCell(leftTableCell);
            headerTable.AddCell(rightTableCell);

            PdfPCell headerCell = new PdfPCell(headerTable);
            headerCell.Border = PdfPCell.NO_BORDER;

            // After this third row TotalHeight covers all rows, and the write below uses it as the
            // top y so the wrapper ends exactly at the top margin: with an 842-point page, a
            // 100-point top margin and a 90-point header, the top is at 832 and the bottom at 742.
            headerWrapper.AddCell(headerCell);

            //==========================
            // 4. Final write
            //==========================
            headerWrapper.WriteSelectedRows(
                0, -1,
                doc.LeftMargin,
                doc.PageSize.Height - doc.TopMargin + headerWrapper.TotalHeight,
                writer.DirectContent
            );
        }

        /// <summary>
        /// Draws a simpler header: small plain-text details on the left, the bordered title in the
        /// centre and the date on the right, with no logo or inspector name.
        /// </summary>
        private void SetHeader(PdfWriter writer, Document doc, string title)
        {
            FetchDataDetailsSession dataSession = new FetchDataDetailsSession();
            // Values are joined with string concatenation, so a null field prints as the bare
            // label, for example "RigID:".
            FetchDataDetails result = dataSession.GetDetail();

            // Header table with 5 columns
            PdfPTable headerTable = new PdfPTable(5);
            // DefaultCell only styles cells added from text or phrases; the explicit PdfPCells
            // below set their own borders.
            headerTable.DefaultCell.Border = Rectangle.NO_BORDER;

            // Left column: three rows
            PdfPTable leftColumnTable = new PdfPTable(1);
            leftColumnTable.DefaultCell.Border = Rectangle.NO_BORDER;

            Font labelFont = new Font(Font.FontFamily.HELVETICA, 8, Font.NORMAL, BaseColor.BLACK);

            PdfPCell row1 = new PdfPCell(new Phrase("RigID:" + result.Rig, labelFont));
            row1.HorizontalAlignment = Element.ALIGN_LEFT;
            row1.Border = Rectangle.NO_BORDER;
            leftColumnTable.AddCell(row1);

            PdfPCell row2 = new PdfPCell(new Phrase("JobID:" + result.JobNo, labelFont));
            row2.HorizontalAlignment = Element.ALIGN_LEFT;
            row2.Border = Rectangle.NO_BORDER;
            leftColumnTable.AddCell(row2);

            PdfPCell row3 = new PdfPCell(new Phrase("ClientID:" + result.Client, labelFont));
            row3.HorizontalAlignment = Element.ALIGN_LEFT;
            row3.Border = Rectangle.NO_BORDER;
            leftColumnTable.AddCell(row3);

            PdfPCell leftColumnCell = new PdfPCell(leftColumnTable);
            leftColumnCell.Border = Rectangle.NO_BORDER;
            // Without SetWidths the five columns are equal, so on a 500-point table the details
            // get 100 points, the title 300 and the date 100.
            leftColumnCell.Colspan = 1; // spans one column
            headerTable.AddCell(leftColumnCell);

            // Title cell in the middle columns
            PdfPCell titlecell = new PdfPCell();
            titlecell.HorizontalAlignment = Element.ALIGN_CENTER; // center horizontally
            titlecell.VerticalAlignment = Element.ALIGN_MIDDLE;   // center vertically
            titlecell.BorderColor = BaseColor.BLACK;
            titlecell.BorderWidth = 1.5f;
            Phrase phrase = new Phrase(title, new Font(Font.FontFamily.HELVETICA, 14, Font.BOLD, BaseColor.BLACK));
            titlecell.Phrase = phrase;
            // 1 + 3 + 1 columns complete the first row exactly; changing any Colspan without
            // balancing the others leaves an incomplete row that is not drawn.
            titlecell.Colspan = 3; // spans three columns
            headerTable.AddCell(titlecell);

            // Right column: one row
            PdfPTable rightColumnTable = new PdfPTable(1);
            rightColumnTable.DefaultCell.Border = Rectangle.NO_BORDER;

            PdfPCell dateCell = new PdfPCell(new Phrase("DATE: " + DateTime.Now.ToString("dd-MMM-yy"), labelFont));
            dateCell.HorizontalAlignment = Element.ALIGN_RIGHT;
            dateCell.Border = PdfPCell.NO_BORDER;
            rightColumnTable.AddCell(dateCell);

            PdfPCell rightColumnCell = new PdfPCell(rightColumnTable);
            rightColumnCell.Border = Rectangle.NO_BORDER;
            rightColumnCell.Colspan = 1; // spans one column
            headerTable.AddCell(rightColumnCell);

            // Spacer row
            PdfPCell spacerCell = new PdfPCell(new Phrase(" "));
            spacerCell.Border = Rectangle.NO_BORDER;
            spacerCell.Colspan = 5; // span all columns
            // The spacer fills a complete second row, adding blank space under the title before
            // the page body begins.
            headerTable.AddCell(spacerCell);

            // Write the header table at the top of the PDF
            headerTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            // Uses the same placement as the other layout: the top edge sits TotalHeight above the
            // top margin line, so the table occupies exactly the margin band above the body.
            headerTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + headerTable.TotalHeight, writer.DirectContent);
        }
    }
}
