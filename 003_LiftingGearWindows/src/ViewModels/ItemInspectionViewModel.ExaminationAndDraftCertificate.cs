  /*
   * Builds the pieces of a draft certificate of test and thorough examination for lifting gear as
   * a PDF, using iTextSharp tables. Most sections build a PdfPTable, set its TotalWidth to the
   * printable width and draw it at a fixed position on writer.DirectContent with
   * WriteSelectedRows. Each of these has a paired ...Top method that returns its offset in points.
   * Three sections (certificate number, owner/manufacturer, place/standard) instead go through
   * doc.Add, so they stack in the order they are called. Values come from the
   * ItemInspectionDataModel passed in, and some sections also read a record from
   * FetchDataDetailsSession. The caller must supply a writer and document that are already open,
   * because both DirectContent and doc.Add need an open document.
   */
  using System;
  using System.ComponentModel;
  using System.IO;
  using System.Windows.Media;
  using System.Linq;
  using System.Net.Http;
  using System.Net.Http.Headers;
  using Newtonsoft.Json;
  using System.Net.Security;
  using System.Windows;
  using iTextSharp.text.pdf;
  using iTextSharp.text;
  using iTextSharp.text.pdf.draw;
  using LiftingGear_Windows.DAL;
  using LiftingGear_Windows.DataModel;
  using Ookii.Dialogs.Wpf;
  using Path = System.IO.Path;
  using System.Reflection.Emit;
  using MaterialDesignThemes.Wpf;
  using LiftingGear_Windows.Models;
  using System.Windows.Controls;
  using Document = iTextSharp.text.Document;
  using Font = iTextSharp.text.Font;
  using Image = iTextSharp.text.Image;

  namespace LiftingGear_Windows.ViewModels;

  public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
  {
    /// <summary>
    /// Draws the bordered box of examination interval questions as two columns. The left column
    /// holds the two installation questions and the right column holds the interval questions, each
    /// followed by Yes and No icons. The whole box is drawn at an absolute position.
    /// </summary>
    private void ExaminationIntervalSection(PdfWriter writer, Document doc, string title)
    {
      // The top margin cancels out when this is added back in WriteSelectedRows, so the top edge
      // ends up at PageSize.Height - 440 whatever the margins are.
      var y = doc.TopMargin - ExaminationIntervalSectionTop() - 20;
      PdfPTable mainTable = new PdfPTable(1);
      // WriteSelectedRows lays out by TotalWidth, not WidthPercentage, so the width has to be set
      // before the table is written.
      mainTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

      // Two equal relative widths split the full printable width in half. The nested table is
      // given the same absolute width as its parent.
      PdfPTable questionsTable = new PdfPTable(new float[] { 1f, 1f });
      questionsTable.TotalWidth = mainTable.TotalWidth;

      string[] questions = { "Is this the first examination after installation or assembly at new site or location?", "If the answer to the above question is Yes, then has the equipment been installed correctly?" };
      string[] nestedQuestions = { "Was the examination carried out", "* Within an interval of 3 months?", "* Within an interval of 6 months?", "* Within an interval of 12 months?", "* In accordance with an examination scheme?", "* After the occurrence of exceptional circumstances?" };
      // The loop runs Math.Max(2, 6) = 6 times. Rows 0 and 1 carry a question in both columns. In
      // rows 2 to 5 the left cell is left empty but is still added, so the right-hand questions
      // stay in the second column.
      for (int i = 0; i < Math.Max(questions.Length, nestedQuestions.Length); i++)
      {
        PdfPCell cell = new PdfPCell();
        if (i < questions.Length)
        {
          Phrase phrase = new Phrase();
          phrase.Add(new Chunk(questions[i], new Font(Font.FontFamily.TIMES_ROMAN, 5)));
          phrase.Add(new Chunk(" Yes ", new Font(Font.FontFamily.TIMES_ROMAN, 6)));
          // The icons are loaded from an Assets folder under the application base directory. Those
          // files must be deployed beside the executable for this section to render.
          string imagePath1 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "check.png");

          Image checkImage = Image.GetInstance(imagePath1);
          // ScaleToFit keeps the aspect ratio, so the icon fits inside a 10 by 10 point box
          // without being stretched.
          checkImage.ScaleToFit(10, 10); // Adjust size as needed
          // Passing true for changeLeading lets the line height grow to fit the inline image, so
          // the icon does not overlap the line above.
          phrase.Add(new Chunk(checkImage, 0, 0, true));

          phrase.Add(new Chunk(" No ", new Font(Font.FontFamily.TIMES_ROMAN, 6)));
          string imagePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "crosscheck.png");
          Image gifImage = Image.GetInstance(imagePath);
          gifImage.ScaleToFit(10, 10); // Adjust size as needed
          phrase.Add(new Chunk(gifImage, 0, 0, true));

          cell.AddElement(phrase);
        }
        // Left cells have no border. Together with the left-only border on the right cells, this
        // gives a single vertical divider and no grid lines.
        cell.Border = 0;
        questionsTable.AddCell(cell);

        PdfPCell nestedCell = new PdfPCell();
        if (i < nestedQuestions.Length)
        {
          Phrase phrase1 = new Phrase();
          phrase1.Add(new Chunk(nestedQuestions[i], new Font(Font.FontFamily.TIMES_ROMAN, 6)));
          phrase1.Add(new Chunk("         Yes ", new Font(Font.FontFamily.TIMES_ROMAN, 6)));
          string imagePath1 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "check.png");

          Image checkImage = Image.GetInstance(imagePath1);
          checkImage.ScaleToFit(10, 10); // Adjust size as needed
          phrase1.Add(new Chunk(checkImage, 0, 0, true));

          phrase1.Add(new Chunk("             No ", new Font(Font.FontFamily.TIMES_ROMAN, 6)));
          string imagePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "crosscheck.png");
          Image gifImage = Image.GetInstance(imagePath);
          gifImage.ScaleToFit(10, 10); // Adjust size as needed
          phrase1.Add(new Chunk(gifImage, 0, 0, true));
          nestedCell.AddElement(phrase1);
        }
        // Only the left edge is drawn, which forms the divider between the two question columns.
        nestedCell.Border = PdfPCell.LEFT_BORDER;
        questionsTable.AddCell(nestedCell);
      }

      PdfPCell singleCell = new PdfPCell(new Phrase(""));
      singleCell.FixedHeight = 120;

      singleCell.BorderColor = BaseColor.BLACK;
      singleCell.BorderWidthLeft = 1f;
      singleCell.BorderWidthRight = 1f;
      questionsTable.AddCell(singleCell);

      PdfPCell mainCell = new PdfPCell(questionsTable);
      // The outer box is fixed at 120 points tall, no matter how much height the six nested rows
      // ask for.
      mainCell.FixedHeight = 120;

      mainCell.BorderWidth = 1f;
      mainCell.BorderColor = BaseColor.BLACK;
      mainTable.AddCell(mainCell);

      // Example: with a page height of 842 the top edge is at 842 - 440 = 402.
      mainTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + y, writer.DirectContent);
    }

    /// <summary>
    /// This is the distance in points from the top margin down to the start of the examination interval section. It is the
    /// same 420 that ExaminationIntervalYesNoSection uses, so those two sections occupy the same band.
    /// </summary>
    private float ExaminationIntervalSectionTop()
    {
      return 420; 
    }
    /// <summary>
    /// This is an alternative layout for the same questions, with one row per question. It is drawn
    /// at the same 420 offset as ExaminationIntervalSection, so it would overlap that section if both were called
    /// for one page.
    /// </summary>
    private void ExaminationIntervalYesNoSection(PdfWriter writer, Document doc, string title)
    {
      // Set a smaller font size for the questions
      Font smallNormal = FontFactory.GetFont("Helvetica", 8);

      // The same 420 + 20 offset as ExaminationIntervalSection, so the margin cancels in the same
      // way when y is added back below.
      var y = doc.TopMargin - ExaminationIntervalYesNoSectionTop() - 20;

      // Create a new table for the body with a single column
      PdfPTable mainTable = new PdfPTable(1);
      // This must be set before WriteSelectedRows, because the absolute write uses TotalWidth.
      mainTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

      // Create a nested table for the questions
      PdfPTable questionsTable = new PdfPTable(2) { WidthPercentage = 100, SpacingBefore = 10 };

      // Question 1
      AddQuestionRow("Is this the first examination after installation or assembly at new site or location?", smallNormal, ref questionsTable);
      // The flags passed to AddYesNoCell differ from one question to the next and are fixed in the
      // code. The PDF does not take them from the inspection data.
      AddYesNoCell(questionsTable, "Yes", false);
      AddYesNoCell(questionsTable, "No", true);

      // Question 2
      AddQuestionRow("If the answer to the above question is YES, then has the equipment been installed correctly?", smallNormal, ref questionsTable);
      AddYesNoCell(questionsTable, "Yes", false);
      AddYesNoCell(questionsTable, "No", true);

      // Question 3
      AddQuestionRow("Was the examination carried out within an interval of 3 months?", smallNormal, ref questionsTable);
      AddYesNoCell(questionsTable, "Yes", false);
      AddYesNoCell(questionsTable, "No", false);

      // Question 4
      AddQuestionRow("Was the examination carried out within an interval of 6 months?", smallNormal, ref questionsTable);
      AddYesNoCell(questionsTable, "Yes", true);
      AddYesNoCell(questionsTable, "No", false);

      // Question 5
      AddQuestionRow("Was the examination carried out within an interval of 12 months?", smallNormal, ref questionsTable);
      AddYesNoCell(questionsTable, "Yes", false);
      AddYesNoCell(questionsTable, "No", false);

      // Question 6
      AddQuestionRow("Was the examination carried out in accordance with an examination scheme?", smallNormal, ref questionsTable);
      AddYesNoCell(questionsTable, "Yes", true);
      AddYesNoCell(questionsTable, "No", false);

      // Question 7
      AddQuestionRow("Was the examination carried out after the occurrence of exceptional circumstances?", smallNormal, ref questionsTable);
      AddYesNoCell(questionsTable, "Yes", false);
      AddYesNoCell(questionsTable, "No", false);

      // Add the nested table to the main table
      PdfPCell questionsCell = new PdfPCell(questionsTable)
      {
        BorderWidth = 1,
        BorderColor = BaseColor.BLACK,
        Padding = 2
      };
      // The single outer cell gives all the question rows one black border and 2 points of
      // padding.
      mainTable.AddCell(questionsCell);

      // The top edge sits at PageSize.Height - 440, the same spot as ExaminationIntervalSection.
      mainTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + y, writer.DirectContent);

    }
    /// <summary>
    /// Kept equal to ExaminationIntervalSectionTop, so both layouts start 440 points below the top
    /// edge of the page.
    /// </summary>
    private float ExaminationIntervalYesNoSectionTop()
    {
      return 420;
    }

    /// <summary>
    /// Appends one left-aligned question cell to the given table. Where it lands depends on how
    /// many cells are already in the current row of the two-column table.
    /// </summary>
    private void AddQuestionRow(string question, Font font, ref PdfPTable questionsTable)
    {
      // The 25-point fixed height makes every question row the same height, however long the text
      // is. The 0.1 border draws a hairline grid.
      PdfPCell questionCell = new PdfPCell(new Phrase(question, font))
      {
        BorderWidth = 0.1f,
        FixedHeight = 25f, // Set fixed height for the row
        HorizontalAlignment = 0 // Align left
      };
      questionsTable.AddCell(questionCell);
    }
    /// <summary>
    /// Draws one 30-point box with the examination result text at PageSize.Height - 565, which is
    /// 545 + 20 below the top edge of the page.
    /// </summary>
    private void ExaminationResultSection(PdfWriter writer, Document doc, string title)
    {
      
      // The top edge sits at PageSize.Height - 565. The result, defect and two danger sections are 35 points apart and each
      // holds a 30-point row, which leaves a 5-point gap between boxes.
      var y = doc.TopMargin - ExaminationResultSectionTop() -20;
      // A single-column table at the full printable width. Its one row comes from the one-element
      // dataMatrix below.
      PdfPTable mainTable = new PdfPTable(1);
      mainTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

      string[][] dataMatrix = new string[][]
       {
            new string[] { "Examination Result: Expected" },
       };
      foreach (var row in dataMatrix)
        {
          PdfPCell cell = new PdfPCell(new Phrase(row[0], new Font(Font.FontFamily.TIMES_ROMAN, 8)));
          // The fixed height is what keeps this box inside its 35-point slot. Without it the row
          // could grow into the defect identification section.
          cell.FixedHeight = 30;  // Mandatory to control the exact height
          // The text is fed to the cell constructor as a phrase (text mode), so the cell's left
          // and middle alignment are applied.
          cell.HorizontalAlignment = Element.ALIGN_LEFT;
          cell.VerticalAlignment = Element.ALIGN_MIDDLE;
          mainTable.AddCell(cell);
        }
      mainTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + y, writer.DirectContent);
    }
    /// <summary>
    /// This is the offset below the top margin for the examination result section.
    /// </summary>
    private float ExaminationResultSectionTop()
    {
      return 545;
    }
    /// <summary>
    /// Draws the defect identification box: the question label, then the answer on the next line,
    /// in a 30-point row at PageSize.Height - 600.
    /// </summary>
    private void DefectIdentificationSection(PdfWriter writer, Document doc, string title)
    {
     
      // The top edge sits at PageSize.Height - 600, which is 35 points below the examination result section.
      var y = doc.TopMargin - DefectIdentificationSectionTop() - 20;
      PdfPTable mainTable = new PdfPTable(1);
      mainTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

      string[][] dataMatrix = new string[][]
       {

              new string[] { " Identification of any part found to have a defect which is or could become a danger to persons and a description of the defect (if none state NONE)","NONE" },
       };
      foreach (var row in dataMatrix)
        {
          // The two strings are joined with a newline so the answer (here NONE) sits under the
          // label. The smaller 7-point font leaves room for both lines in the fixed height.
          PdfPCell cell = new PdfPCell(new Phrase(row[0] + "\n" + row[1], new Font(Font.FontFamily.TIMES_ROMAN, 7)));
          // The height stays 30 points even if the long label wraps onto more lines than fit.
          cell.FixedHeight = 30;  // Mandatory to control the exact height
          cell.HorizontalAlignment = Element.ALIGN_LEFT;
          cell.VerticalAlignment = Element.ALIGN_MIDDLE;

          mainTable.AddCell(cell);

        }

      mainTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + y, writer.DirectContent);
    }
    /// <summary>
    /// This is the offset below the top margin for the defect identification section.
    /// </summary>
    private float DefectIdentificationSectionTop()
    {
      return 580;
    }
    /// <summary>
    /// Draws the immediate danger question with Yes and No icons in one 30-point row at
    /// PageSize.Height - 635, which is 615 + 20 below the top.
    /// </summary>
    private void ImmediateDangerSection(PdfWriter writer, Document doc, string title)
    {
     
      // The margin cancels as in the other sections. Example: on an 842-point page the top edge is
      // at 207.
      var y = doc.TopMargin - ImmediateDangerSectionTop() - 20;
      PdfPTable mainTable = new PdfPTable(1);
      mainTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

      string[][] dataMatrix = new string[][]
       {
              new string[] { "Is the above a defect which is of immediate danger of persons?" },
       };
      foreach (var row in dataMatrix)
        {
          PdfPCell cell = new PdfPCell();
          cell.FixedHeight = 30;  // Mandatory to control the exact height
          cell.HorizontalAlignment = Element.ALIGN_LEFT;
          cell.VerticalAlignment = Element.ALIGN_MIDDLE;
          // The phrase is built from several chunks and assigned through cell.Phrase, which keeps
          // the cell in text mode. That way the ALIGN_MIDDLE set above still centres it
          // vertically.
          Phrase phrase = new Phrase();
          phrase.Add(new Chunk(row[0], new Font(Font.FontFamily.TIMES_ROMAN, 8)));
          phrase.Add(new Chunk("           Yes ", new Font(Font.FontFamily.TIMES_ROMAN, 8)));
          string imagePath1 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "check.png");

          Image checkImage = Image.GetInstance(imagePath1);
          checkImage.ScaleToFit(10, 10); // Adjust size as needed
          phrase.Add(new Chunk(checkImage, 0, 0, true));

          // The runs of spaces before Yes and No are what separate the labels and icons on the
          // line. Changing them moves the icons.
          phrase.Add(new Chunk("                       No ", new Font(Font.FontFamily.TIMES_ROMAN, 8)));
          string imagePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "crosscheck.png");
          Image gifImage = Image.GetInstance(imagePath);
          gifImage.ScaleToFit(10, 10); // Adjust size as needed
          phrase.Add(new Chunk(gifImage, 0, 0, true));
          cell.Phrase = phrase;
          mainTable.AddCell(cell);

        }

      mainTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + y, writer.DirectContent);
    }
    /// <summary>
    /// This is the offset below the top margin for the immediate danger section.
    /// </summary>
    private float ImmediateDangerSectionTop()
    {
      return 615;
    }
    /// <summary>
    /// Draws the future danger question with Yes and No icons at PageSize.Height - 670. It is built
    /// in the same way as ImmediateDangerSection, including the text-mode phrase.
    /// </summary>
    private void FutureDangerSection(PdfWriter writer, Document doc, string title)
    {
      
      // 650 + 20 puts this box 35 points below the immediate danger box. Its 30-point row leaves a
      // 5-point gap.
      var y = doc.TopMargin - FutureDangerSectionTop() - 20;
      PdfPTable mainTable = new PdfPTable(1);
      mainTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

      string[][] dataMatrix = new string[][]
       {
             new string[] { "Is the above a defect which is not yet but could become a danger to persons? (if yes state the date by when)" },
       };
      foreach (var row in dataMatrix)
      {
        PdfPCell cell = new PdfPCell();
        cell.FixedHeight = 30;  // Mandatory to control the exact height
        cell.HorizontalAlignment = Element.ALIGN_LEFT;
        cell.VerticalAlignment = Element.ALIGN_MIDDLE;

        Phrase phrase = new Phrase();
        phrase.Add(new Chunk(row[0], new Font(Font.FontFamily.TIMES_ROMAN, 8)));
        phrase.Add(new Chunk("           Yes ", new Font(Font.FontFamily.TIMES_ROMAN, 8)));
        string imagePath1 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "check.png");

        Image checkImage = Image.GetInstance(imagePath1);
        checkImage.ScaleToFit(10, 10); // Adjust size as needed
        phrase.Add(new Chunk(checkImage, 0, 0, true));

        phrase.Add(new Chunk("                       No ", new Font(Font.FontFamily.TIMES_ROMAN, 8)));
        string imagePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "crosscheck.png");
        Image gifImage = Image.GetInstance(imagePath);
        gifImage.ScaleToFit(10, 10); // Adjust size as needed
        phrase.Add(new Chunk(gifImage, 0, 0, true));
        cell.Phrase = phrase;
        mainTable.AddCell(cell);

      }


     
      mainTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + y, writer.DirectContent);
    }
    /// <summary>
    /// This is the offset below the top margin for the future danger section. The repair and test particulars start 40 points lower
    /// rather than 35.
    /// </summary>
    private float FutureDangerSectionTop()
    {
      return 650;
    }
    /// <summary>
    /// Draws the repair and test particulars box at PageSize.Height - 710. Since the future danger
    /// box ends at 700 points down, this leaves a 10-point gap.
    /// </summary>
    private void RepairAndTestParticularsSection(PdfWriter writer, Document doc, string title)
    {
    
      var y = doc.TopMargin - RepairAndTestParticularsSectionTop() - 20;
      PdfPTable mainTable = new PdfPTable(1);
      mainTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
      // Relative widths 2:1 give the text column two thirds of the width and the empty right
      // column one third.
      PdfPTable questionsTable = new PdfPTable(new float[] { 2f, 1f });
      questionsTable.TotalWidth = mainTable.TotalWidth;

      // Entries alternate between a label and its answer, so rows 0 and 2 are labels and rows 1
      // and 3 are the answers under them.
      string[] questions = { "Particulars of any repair, renewal, or alteration required to remedy the defect identified above:", "None", "Particulars of any tests carried out as part of the examination: (if none state None)", "None" };
      string[] nestedQuestions = { "","" };
      // The loop runs Math.Max(4, 2) = 4 times. The right-column cells in rows 2 and 3 get no
      // paragraph, but they are still added so that each row is complete.
      for (int i = 0; i < Math.Max(questions.Length, nestedQuestions.Length); i++)
      {
        PdfPCell cell = new PdfPCell();
        if (i < questions.Length)
        {
          cell.AddElement(new Paragraph(questions[i], new Font(Font.FontFamily.TIMES_ROMAN, 8)));
        }
        cell.HorizontalAlignment = Element.ALIGN_LEFT;
        cell.VerticalAlignment = Element.ALIGN_MIDDLE;
        cell.Border = 0;
        questionsTable.AddCell(cell);

        PdfPCell nestedCell = new PdfPCell();
        if (i < nestedQuestions.Length)
        {
          nestedCell.AddElement(new Paragraph(nestedQuestions[i], new Font(Font.FontFamily.TIMES_ROMAN, 8)));
        }
        nestedCell.HorizontalAlignment = Element.ALIGN_LEFT;
        nestedCell.VerticalAlignment = Element.ALIGN_MIDDLE;
        // As in ExaminationIntervalSection, the left-only border draws the vertical divider and no
        // other grid lines.
        nestedCell.Border = PdfPCell.LEFT_BORDER;
        questionsTable.AddCell(nestedCell);
      }

      PdfPCell mainCell = new PdfPCell(questionsTable);
      // Fixes the outer box at 120 points. On the page it spans from 710 to 830 points below the
      // top edge.
      mainCell.FixedHeight = 120;

      mainCell.BorderWidth = 1f;
      mainCell.BorderColor = BaseColor.BLACK;
      mainTable.AddCell(mainCell);


      mainTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + y, writer.DirectContent);
    }
    /// <summary>
    /// This is the offset below the top margin for the repair and test particulars section.
    /// </summary>
    private float RepairAndTestParticularsSectionTop()
    {
      return 690;
    }
    /// <summary>
    /// Draws the bold two-line DRAFT CERTIFICATE title box in the band just above the top margin.
    /// The absolute-position sections below are all measured from that margin.
    /// </summary>
    private void DraftCertificateHeader(PdfWriter writer, Document doc, string title)
    {
      var fetchSession = new FetchDataDetailsSession();
      var fetchdata = fetchSession.GetDetail();

      PdfPTable mainTable = new PdfPTable(1);
      mainTable.DefaultCell.BorderColor = BaseColor.BLACK;
      Phrase phrase = new Phrase();
      // Both chunks share a 14-point bold Times font. The embedded newlines put the title on three
      // lines in a 60-point box.
      phrase.Add(new Chunk("DRAFT\nCERTIFICATE", new Font(Font.FontFamily.TIMES_ROMAN, 14f, Font.BOLD, BaseColor.BLACK)));
      phrase.Add(new Chunk("\nOf Test &Thorough Examination of Lifting Gears / Appliance",new Font(Font.FontFamily.TIMES_ROMAN, 14f, Font.BOLD, BaseColor.BLACK)));
      PdfPCell cell = new PdfPCell(phrase);

      cell.HorizontalAlignment = Element.ALIGN_CENTER;
      cell.VerticalAlignment = Element.ALIGN_MIDDLE;
      cell.BorderColor = BaseColor.BLACK;
      cell.BorderWidth = 1.5f;
      cell.FixedHeight = 60;

      mainTable.AddCell(cell);
      // TotalWidth is set before TotalHeight is read on the next line. iTextSharp works out row
      // heights only once the width is known.
      mainTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
      // The top edge is placed TotalHeight above the top margin line. The box then hangs down and
      // its bottom edge sits exactly on that line.
      mainTable.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - doc.TopMargin + mainTable.TotalHeight, writer.DirectContent);
    }
    /// <summary>
    /// Adds a flow-layout row with certificate number, job number and print date in three equal
    /// columns. The print date shown is data.InspectDate.
    /// </summary>
    private void CertificateNoJobDateSection(PdfWriter writer, Document doc, string title, ItemInspectionDataModel data)
    {
      PdfPTable informationTable = new PdfPTable(1);
      // At 101 percent the table is a little wider than the space between the margins.
      informationTable.WidthPercentage = 101;
      
     

      // Cell with three-column table for the first row
      PdfPCell column1And2Cell = new PdfPCell();
      column1And2Cell.Border = 0;
      // Three equal columns. The string and Phrase overloads of AddCell use the table's
      // DefaultCell, so these cells keep its default border.
      PdfPTable column1And2Table = new PdfPTable(3);
      column1And2Table.WidthPercentage = 100;
      column1And2Table.AddCell(new Phrase("Test Certificate No.:"+ data.TestCertNum));
      column1And2Table.AddCell("Job No:" + data.JobNo.ToString());
      column1And2Table.AddCell(" Print Date:" + data.InspectDate);

      // The inner table is nested inside a borderless outer cell, so only the inner cells' borders
      // show.
      column1And2Cell.AddElement(column1And2Table);
      informationTable.AddCell(column1And2Cell);

      // Add the information table to the document
      doc.Add(informationTable);
    }
    /// <summary>
    /// This section is placed by the flow layout through doc.Add, in the same way as
    /// CertificateNoJobDateSection.
    /// </summary>
    private void OwnerManufacturerSection(PdfWriter writer, Document doc, string title,ItemInspectionDataModel data)
    {
      // The owner name shown below comes from this session record, not from the inspection data
      // passed in.
      var fetchSession = new FetchDataDetailsSession();
      var fetchdata = fetchSession.GetDetail();
      PdfPTable informationTable = new PdfPTable(1);
      informationTable.WidthPercentage = 101;

      // Cell with two-column table for the first row
      PdfPCell column1And2Cell = new PdfPCell();
      column1And2Cell.Border = 0;
      PdfPTable column1And2Table = new PdfPTable(2);
      column1And2Table.WidthPercentage = 100;
      // Set fixed height for the table
      float fixedHeight = 40f;
      column1And2Table.DefaultCell.FixedHeight = fixedHeight;
      column1And2Table.DefaultCell.VerticalAlignment = Element.ALIGN_BOTTOM;
      // The label and value are split by a blank line. Top alignment keeps the label at the top of
      // the cell.
      PdfPCell cell111 = new PdfPCell(new Phrase("Name & Address of the Owner:"+ "\n\n"+ fetchdata.Rig));

      cell111.VerticalAlignment = Element.ALIGN_TOP;
      cell111.HorizontalAlignment = Element.ALIGN_LEFT;
      column1And2Table.AddCell(cell111);

      // The manufacturer or supplier comes from the inspection data. Its cell gets the same top
      // alignment as the owner cell.
      PdfPCell cell11 = new PdfPCell(new Phrase("Manufacturer or Supplier:" + "\n\n" + data.ManufactureName));
      cell11.VerticalAlignment = Element.ALIGN_TOP; ;
      column1And2Table.AddCell(cell11);

      column1And2Cell.AddElement(column1And2Table);
      informationTable.AddCell(column1And2Cell);

      // Add the information table to the document
      doc.Add(informationTable);
    }
    /// <summary>
    /// Adds a flow-layout row with the place of inspection and an inspection standard cell in two
    /// equal columns. It is nested in a borderless outer cell like the sections before it.
    /// </summary>
    private void PlaceAndStandardSection(PdfWriter writer, Document doc, string title, ItemInspectionDataModel data)
    {
      var fetchSession = new FetchDataDetailsSession();
      var fetchdata = fetchSession.GetDetail();
      PdfPTable informationTable = new PdfPTable(1);
      informationTable.WidthPercentage = 101;



      // Cell with two-column table for the second row
      PdfPCell column3And4Cell = new PdfPCell();
      column3And4Cell.Border = 0;
      PdfPTable column3And4Table = new PdfPTable(2);
      column3And4Table.WidthPercentage = 100;
      float fixedHeight = 30;
      column3And4Table.DefaultCell.FixedHeight = fixedHeight;
      // Shows the location name from the inspection data on the line below its label.
      PdfPCell cell11 = new PdfPCell(new Phrase("Place of Inspection:" + "\n" + data.LocationName));
      cell11.VerticalAlignment = Element.ALIGN_TOP;
      cell11.HorizontalAlignment = Element.ALIGN_LEFT;
      column3And4Table.AddCell(cell11);
      PdfPCell cell1 = new PdfPCell(new Phrase(" Inspection Standard:" + data.InspectDate));
      cell1.VerticalAlignment = Element.ALIGN_CENTER;
      cell1.HorizontalAlignment = Element.ALIGN_LEFT;

      column3And4Table.AddCell(cell1);
   
      column3And4Cell.AddElement(column3And4Table);
      informationTable.AddCell(column3And4Cell);

      // Add the information table to the document
      doc.Add(informationTable);
    }
    /// <summary>
    /// Draws the six-column item table: a 20-point header row and a 100-point data row filled from
    /// the inspection record.
    /// </summary>
    private void CertificateItemTable(PdfWriter writer, Document doc, string title,ItemInspectionDataModel data)
    {
      // Unlike the examination sections, the top margin is subtracted and not cancelled. Example:
      // with TopMargin 36 on an 842-point page, the top edge is at 842 - 36 - 100 = 706.
      var y = doc.PageSize.Height - doc.TopMargin- CertificateItemTableTop()-20;
      // Create table with 6 columns
      PdfPTable mainTable = new PdfPTable(6);
      mainTable.WidthPercentage = 100;
      float fixedHeight = 20f;
      float fixedHeight1 = 100f;
      Font boldFont = new Font(Font.FontFamily.TIMES_ROMAN, 9, Font.BOLD);

      // Define fixed width for each column
      float[] columnWidths = { 2, 1, 3,2,3,2 };
      PdfPTable informationTable = new PdfPTable(columnWidths);
      mainTable.WidthPercentage = 100;


      // Add header row

      PdfPCell cell11 = new PdfPCell(new Phrase("Serial / ID No.:", boldFont));
      // Every header cell is fixed at 20 points, so the header row is 20 points tall.
      cell11.FixedHeight = fixedHeight;
      cell11.HorizontalAlignment = Element.ALIGN_CENTER;
      mainTable.AddCell(cell11);
      PdfPCell cell1 = new PdfPCell(new Phrase("QTY", boldFont));
      cell1.FixedHeight = fixedHeight;
      cell1.HorizontalAlignment = Element.ALIGN_CENTER;
      mainTable.AddCell(cell1);
      PdfPCell cell2 = new PdfPCell(new Phrase("Description", boldFont));
      cell2.FixedHeight = fixedHeight;
      cell2.HorizontalAlignment = Element.ALIGN_CENTER;
      mainTable.AddCell(cell2);
       PdfPCell cell3 = new PdfPCell(new Phrase("Location", boldFont));
      cell3.FixedHeight = fixedHeight;
      cell3.HorizontalAlignment = Element.ALIGN_CENTER;
      mainTable.AddCell(cell3);
       PdfPCell cell4 = new PdfPCell(new Phrase("SWL or Gross Weight",boldFont));
      cell4.FixedHeight = fixedHeight;
      cell4.HorizontalAlignment = Element.ALIGN_CENTER;
      mainTable.AddCell(cell4);
       PdfPCell cell5 = new PdfPCell(new Phrase("Proof Load", boldFont));
      cell5.FixedHeight = fixedHeight;
      cell5.HorizontalAlignment = Element.ALIGN_CENTER;
      mainTable.AddCell(cell5);

      // Add data rows

      PdfPCell cella = new PdfPCell(new Phrase(data.SerialNo));
      // Every data cell is fixed at 100 points. Together with the header this makes the table 120
      // points tall, ending 220 points below the top margin.
      cella.FixedHeight = fixedHeight1;
      mainTable.AddCell(cella);
      PdfPCell cellb = new PdfPCell(new Phrase(data.Quantity));
      cellb.FixedHeight = fixedHeight1;
      mainTable.AddCell(cellb);
      PdfPCell cellc = new PdfPCell(new Phrase(data.Description));
      cellc.FixedHeight = fixedHeight1;
      mainTable.AddCell(cellc);
      PdfPCell celld = new PdfPCell(new Phrase(data.LocationName));
      celld.FixedHeight = fixedHeight1;
      mainTable.AddCell(celld);
      PdfPCell celle = new PdfPCell(new Phrase(data.SafeLoad));
      celle.FixedHeight = fixedHeight1;
      mainTable.AddCell(celle);
      PdfPCell cellf = new PdfPCell(new Phrase(data.ProofLoad));
      cellf.FixedHeight = fixedHeight1;
      mainTable.AddCell(cellf);

      // Add the table to the document
     
      mainTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
      // Uses the margin-relative y computed above. Changing the top margin moves this table but
      // not the examination sections further down.
      mainTable.WriteSelectedRows(0, -1, doc.LeftMargin,y, writer.DirectContent);
    }

    private float CertificateItemTableTop()
    {
      return 80;
    }
    /// <summary>
    /// Draws a three-column table with the load test date, the status and an empty colour code
    /// cell. It uses the same 20 + 100 point row heights as CertificateItemTable.
    /// </summary>
    private void LoadTestStatusTable(PdfWriter writer, Document doc, string title,ItemInspectionDataModel data)
    {

      // 205 + 20 puts the top 225 points below the top margin. That is 5 points below the bottom
      // of the item table, which ends at 220.
      var y = doc.PageSize.Height - doc.TopMargin - LoadTestStatusTableTop()-20;
      // Create table with 3 columns
      PdfPTable mainTable = new PdfPTable(3);
      mainTable.WidthPercentage = 100;
      float fixedHeight = 20f;
      float fixedHeight1 = 100f;
      Font boldFont = new Font(Font.FontFamily.TIMES_ROMAN, 9, Font.BOLD);


      // Add header row

      PdfPCell cell11 = new PdfPCell(new Phrase("Date of Load Test", boldFont));
      cell11.FixedHeight = fixedHeight;
      cell11.HorizontalAlignment = Element.ALIGN_CENTER;
      mainTable.AddCell(cell11);
      PdfPCell cell1 = new PdfPCell(new Phrase("Status", boldFont));
      cell1.FixedHeight = fixedHeight;
      cell1.HorizontalAlignment = Element.ALIGN_CENTER;
      mainTable.AddCell(cell1);
      PdfPCell cell2 = new PdfPCell(new Phrase("Colour Code", boldFont));
      cell2.FixedHeight = fixedHeight;
      cell2.HorizontalAlignment = Element.ALIGN_CENTER;
      mainTable.AddCell(cell2);

      // Add data rows

      PdfPCell cella = new PdfPCell(new Phrase(data.InspectDate));
      cella.FixedHeight = fixedHeight1;
      mainTable.AddCell(cella);
      PdfPCell cellb = new PdfPCell(new Phrase(data.Status));
      cellb.FixedHeight = fixedHeight1;
      mainTable.AddCell(cellb);
      // The colour code cell is written with empty text. Only its 100-point box and border show.
      PdfPCell cellc = new PdfPCell(new Phrase(""));
      cellc.FixedHeight = fixedHeight1;
      mainTable.AddCell(cellc);

      // Add the table to the document

      mainTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
      // Like the item table, this is placed relative to the top margin. It ends 345 points below
      // the margin.
      mainTable.WriteSelectedRows(0, -1, doc.LeftMargin, y, writer.DirectContent);
    }

    private float LoadTestStatusTableTop()
    {
      return 205;
    }
    /// <summary>
    /// Draws the inspector block (120 points) over a footer text block (60 points) at a
    /// margin-relative position.
    /// </summary>
    private void InspectorFooterSection(PdfWriter writer, Document doc, string title)
    {
      // 335 + 20 puts the top 355 points below the top margin, which is 10 points below the load
      // test table. The block ends at 535 points below the margin.
      var y = doc.PageSize.Height - doc.TopMargin - InspectorFooterSectionTop() - 20;
      PdfPTable informationTable = new PdfPTable(1);
      informationTable.WidthPercentage = 100;

      // Cell with the first row
      PdfPCell firstRowCell = new PdfPCell();
      // The name and qualification text is fixed in the code. It does not come from the inspection
      // data.
      firstRowCell.FixedHeight = 120f;
      firstRowCell.AddElement(new Paragraph("Name & Qualification:\nJordan Sample "+"\n\n"+"Inspector", new Font(Font.FontFamily.TIMES_ROMAN,10,Font.NORMAL)));
      informationTable.AddCell(firstRowCell);

      // Cell with the second row
      PdfPCell secondRowCell = new PdfPCell();
      // The 60-point footer row holds three short lines of fixed 8-point text.
      secondRowCell.FixedHeight = 60f;
      secondRowCell.AddElement(new Paragraph("report footer statement. " + "\n" + "opyright & term condition details. " + "\n" +"details here to put at the certificates bottom.", new Font(Font.FontFamily.TIMES_ROMAN,8f, Font.NORMAL)));
      informationTable.AddCell(secondRowCell);

      // Add the information table to the document
      informationTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
      // TotalWidth is set on the line just above because WriteSelectedRows ignores the 100 percent
      // WidthPercentage.
      informationTable.WriteSelectedRows(0, -1, doc.LeftMargin, y, writer.DirectContent);
    }
    private float InspectorFooterSectionTop()
    {
      return 335;
    }
  }
