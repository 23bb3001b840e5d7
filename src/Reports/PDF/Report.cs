/*
 * Base for the PDF reports: Generate opens an iTextSharp document on the output file, using the
 * paper size from preferences and the given orientation, writes the report header, lets the
 * subclass fill the body through WriteReport, then closes the document. Subclasses lay out content
 * with CreateTable, WriteTextCell and WriteCell, and take fonts from GetFont, which caches one
 * Font per size, style and colour. Paging is done by hand: subclasses add to RowCount per row and
 * call NewPage, which zeroes the count and writes a report or page header. The static constructor
 * registers the Arial font files under the names GetFont looks up and builds the colour set that
 * all reports share.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;

namespace Vitesse.Reports.PDF
{
  abstract class Report
  {
    private FileInfo OutFile { get; set; }
    private Dictionary<FontInfo, Font> FontCache { get; set; }

    protected CompetitionInfo CompetitionInfo { get; private set; }

    protected Document Document { get; private set; }
    protected Rectangle PageSize { get; private set; }
    protected bool Landscape { get; private set; }
    protected bool PrintColor { get; private set; }
    /// <summary>
    /// Optional line printed under the page header; subclasses set it per section, and null leaves
    /// it out.
    /// </summary>
    protected string SectionHeading { get; set; }

    /// <summary>
    /// One Colors instance, built in the static constructor and shared by every report.
    /// </summary>
    protected static Colors Color { get; private set; }

    protected bool haveClubs;
    protected bool HaveClubs
    {
      get
      {
        return this.haveClubs;
      }

      set
      {
        // When the ShowClubs preference is off the stored flag is forced to false; the preference
        // is read at assignment, so later changes do not reach an existing report.
        this.haveClubs = Preferences.GetInstance().ShowClubs ? value : false;
      }
    }

    /// <summary>
    /// Rows counted on the current page; Generate and NewPage reset it to 0 and the header writers
    /// add their row costs. It holds only what callers add; nothing here measures the page.
    /// </summary>
    protected int RowCount { get; set; }

    /// <summary>
    /// The printable area is 540 by 756 points in portrait; landscape swaps the two so the margins
    /// below still centre it.
    /// </summary>
    protected float DataWidth { get { return this.Landscape ? Report.dataHeight : Report.dataWidth; } }
    protected float DataHeight { get { return this.Landscape ? Report.dataWidth : Report.dataHeight; } }

    protected bool NoReportHeader { get; set; }

    protected const string FontName = "arial";
    protected const string FontBoldName = "arial-b";
    protected const string FontItalicName = "arial-i";
    protected const string FontBoldItalicName = "arial-bi";

    private const float dataWidth = 540;
    private const float dataHeight = 756;
    protected const float ReportMarginLeft = 18;
    protected const float ReportMarginRight = 18;
    protected const float ReportMarginTop = 18;
    protected const float ReportMarginBottom = 18;
    protected const float SeparatorHeight = 0.5f;
    protected const float SeparatorThinHeight = 0.2f;
    protected const int SeparatorThinRow = PdfPCell.BOTTOM_BORDER;
    protected const float PadLeftDefault = 2;
    protected const float PadRightDefault = 2;
    protected const float PadTopDefault = 2;
    protected const float PadBottomDefault = 2;

    protected class FontSize
    {
      public const float H1 = 18;
      public const float H2 = 14;
      public const float H3 = 12;
      public const float H4 = 11;

      public const float Text = 10;
      public const float TextMedium = 9;
      public const float TextSmall = 8;
      public const float PageFooter = 6;
      public const float PageHeader1 = 8;
      public const float PageHeader2 = 10;
    }

    protected class Colors
    {
      public BaseColor White { get; private set; }
      public BaseColor Red { get; private set; }
      public BaseColor Blue { get; private set; }
      public BaseColor Gray { get; private set; }
      public BaseColor Black { get; private set; }
      public BaseColor PairRed { get; private set; }
      public BaseColor PairYellow { get; private set; }
      public BaseColor PairBlue { get; private set; }

      public Colors()
      {
        this.White = new BaseColor(System.Drawing.Color.White);
        this.Red = new BaseColor(System.Drawing.Color.DarkRed);
        this.Blue = new BaseColor(System.Drawing.Color.DarkBlue);
        this.Gray = new BaseColor(System.Drawing.Color.Silver);
        this.Black = new BaseColor(System.Drawing.Color.Black);
        this.PairRed = new BaseColor(System.Drawing.Color.Firebrick);
        this.PairYellow = new BaseColor(System.Drawing.Color.Yellow);
        this.PairBlue = new BaseColor(System.Drawing.Color.MediumBlue);
      }
    }

    static Report()
    {
      // The colour set is built before any report instance exists.
      Report.Color = new Colors();

      // Font files are read from the Fonts folder under the SystemRoot environment variable, a
      // Windows path; each is registered under the name GetFont uses for its style.
      FontFactory.Register(System.Environment.GetEnvironmentVariable("SystemRoot") + "\\Fonts\\arial.ttf", FontName);
      FontFactory.Register(System.Environment.GetEnvironmentVariable("SystemRoot") + "\\Fonts\\arialbd.ttf", FontBoldName);
      FontFactory.Register(System.Environment.GetEnvironmentVariable("SystemRoot") + "\\Fonts\\ariali.ttf", FontItalicName);
      FontFactory.Register(System.Environment.GetEnvironmentVariable("SystemRoot") + "\\Fonts\\arialbi.ttf", FontBoldItalicName);
    }

    public Report(FileInfo outFile, CompetitionInfo competitionInfo, bool noReportHeader = false, bool landscape = false)
    {
      this.OutFile = outFile;
      this.CompetitionInfo = competitionInfo;
      this.SectionHeading = null;
      this.NoReportHeader = noReportHeader;

      this.FontCache = new Dictionary<FontInfo, Font>();

      // Colour printing and paper size are read once, when the report is constructed.
      this.PrintColor = Preferences.GetInstance().PrintColor;
      this.Landscape = landscape;

      // A4 only when chosen; Letter and any other value use Letter. Rotate swaps width and height
      // for landscape.
      switch (Preferences.GetInstance().PaperSize)
      {
        case PaperSize.A4:
          this.PageSize = landscape ? iTextSharp.text.PageSize.A4.Rotate() : iTextSharp.text.PageSize.A4;
          break;

        case PaperSize.Letter:
        default:
          this.PageSize = landscape ? iTextSharp.text.PageSize.Letter.Rotate() : iTextSharp.text.PageSize.Letter;
          break;
      }
    }

    /// <summary>
    /// Cache key for GetFont with value equality: sizes and styles must match, and colours must be
    /// both null or equal under BaseColor.Equals. The hash XORs the same three parts so equal keys
    /// hash alike.
    /// </summary>
    private class FontInfo
    {
      public float Size { get; private set; }
      public int Style { get; private set; }
      public BaseColor Color { get; private set; }

      public FontInfo(float size, int style, BaseColor color)
      {
        this.Size = size;
        this.Style = style;
        this.Color = color;
      }

      public override bool Equals(object obj)
      {
        if (obj is FontInfo)
        {
          var fontInfo = (FontInfo)obj;

          if (this.Size == fontInfo.Size && this.Style == fontInfo.Style)
          {
            if (((this.Color == null && fontInfo.Color == null))
                  || (this.Color != null && fontInfo.Color != null && this.Color.Equals(fontInfo.Color)))
              return true;
          }
        }

        return false;
      }

      public override int GetHashCode()
      {
        return (this.Size.GetHashCode() ^ this.Style.GetHashCode() ^ (this.Color != null ? this.Color.GetHashCode() : 0));
      }
    }

    public virtual void Generate()
    {
      if (this.OutFile != null)
      {
        // Margins come from the virtual Margin properties, which centre the data area on the page.
        this.Document = new Document(this.PageSize, this.MarginLeft, this.MarginRight, this.MarginTop, this.MarginBottom);

        // The writer is tied to the document before Open; FileMode.Create replaces an existing
        // file of that name.
        PdfWriter.GetInstance(this.Document, new FileStream(this.OutFile.FullName, FileMode.Create));

        this.Document.Open();

        // The count restarts at 0 so the report header's rows are the first counted on page one.
        this.RowCount = 0;

        // Header before body, so WriteReport starts with RowCount already holding the header rows.
        WriteReportHeader();
        WriteReport();

        this.Document.Close();
      }
    }

    protected abstract void WriteReport();

    /// <summary>
    /// Half the spare width goes to each side: Letter portrait is 612 points wide, so (612 - 540) /
    /// 2 = 36; A4 portrait is 595 wide, giving 27.5.
    /// </summary>
    protected virtual float MarginLeft { get { return (this.PageSize.Width - this.DataWidth) / 2; } }
    protected virtual float MarginRight { get { return (this.PageSize.Width - this.DataWidth) / 2; } }
    /// <summary>
    /// Letter portrait is 792 high, so (792 - 756) / 2 = 18 at top and bottom; A4 portrait is 842
    /// high, giving 43.
    /// </summary>
    protected virtual float MarginTop { get { return (this.PageSize.Height - this.DataHeight) / 2; } }
    protected virtual float MarginBottom { get { return (this.PageSize.Height - this.DataHeight) / 2; } }

    protected float PageWidth
    {
      get
      {
        // Width inside the margins; it is 0 until Generate creates the document, so callers that
        // use it as a table width must run after that, as WriteReportHeader does.
        if (this.Document != null)
          return this.Document.PageSize.Width - this.Document.LeftMargin - this.Document.RightMargin;

        else
          return 0;
      }
    }

    /// <summary>
    /// Subclasses give the row budget per page and how many rows each kind of header costs.
    /// </summary>
    protected abstract int RowsPerPage { get; }

    protected abstract int RowsPerReportHeader { get; }

    protected abstract int RowsPerPageHeader { get; }

    protected Font GetFont(float size = Report.FontSize.Text, int style = 0, BaseColor color = null)
    {
      Font f;

      // The colour is dropped when colour printing is off, from the key and the font alike.
      var fontInfo = new FontInfo(size, style, this.PrintColor ? color : null);

      // The cache belongs to the report instance, so within one report a font is built once per
      // size, style and colour.
      if (this.FontCache.ContainsKey(fontInfo))
      {
        f = this.FontCache[fontInfo];
      }
      else
      {
        string fontName;

        // Style picks the registered font file: bold, italic and bold italic have their own files,
        // and any other style value falls back to regular Arial.
        switch (style)
        {
          case Font.BOLD:
            fontName = Report.FontBoldName;
            break;

          case Font.ITALIC:
            fontName = Report.FontItalicName;
            break;

          case Font.BOLDITALIC:
            fontName = Report.FontBoldItalicName;
            break;

          default:
            fontName = Report.FontName;
            break;
        }

        // The Font is requested with NORMAL style because the bold or italic look already comes
        // from the chosen file; Identity-H with embedding set to true puts the glyphs in the PDF.
        if (fontInfo.Color == null)
          f = FontFactory.GetFont(fontName, "Identity-H", true, size, Font.NORMAL);
        else
          f = FontFactory.GetFont(fontName, "Identity-H", true, size, Font.NORMAL, fontInfo.Color);

        this.FontCache.Add(fontInfo, f);
      }

      return f;
    }

    protected void WriteParagraph(string text, float size = Report.FontSize.Text, int style = 0, BaseColor color = null, float spacingBefore = 0, float spacingAfter = 0)
    {
      var paragraph = new Paragraph();
      // The paragraph font is also given to the chunk so the text is drawn with it.
      paragraph.Font = this.GetFont(size: size, style: style, color: color);
      paragraph.SpacingBefore = spacingBefore;
      paragraph.SpacingAfter = spacingAfter;
      paragraph.Add(new Chunk(text, paragraph.Font));

      this.Document.Add(paragraph);
    }

    protected void WriteCell(PdfPTable t, PdfPCell cell, int rowSpan = 1, int columnSpan = 1, int horizontalAlignment = PdfPCell.ALIGN_LEFT, int verticalAlignment = PdfPCell.ALIGN_BOTTOM, float padLeft = 0, float padRight = 0, float padTop = 0, float padBottom = 5, int border = PdfPCell.NO_BORDER, float borderWidth = 0, BaseColor borderColor = null, BaseColor background = null)
    {
      cell.Rowspan = rowSpan;
      cell.Colspan = columnSpan;

      cell.HorizontalAlignment = horizontalAlignment;
      cell.VerticalAlignment = verticalAlignment;

      // A padding of 0 or less means the 2-point default, so this helper cannot give a cell zero
      // padding.
      if (padLeft > 0)
        cell.PaddingLeft = padLeft;
      else
        cell.PaddingLeft = PadLeftDefault;

      if (padRight > 0)
        cell.PaddingRight = padRight;
      else
        cell.PaddingRight = PadRightDefault;

      if (padTop > 0)
        cell.PaddingTop = padTop;
      else
        cell.PaddingTop = PadTopDefault;

      if (padBottom > 0)
        cell.PaddingBottom = padBottom;
      else
        cell.PaddingBottom = PadBottomDefault;

      cell.Border = border;

      // Width and colour apply only when some border is drawn; a width of 0 keeps iText's default
      // width.
      if (border != PdfPCell.NO_BORDER)
      {
        if (borderWidth > 0)
          cell.BorderWidth = borderWidth;

        if (borderColor != null)
          cell.BorderColor = borderColor;
      }

      if (background != null)
        cell.BackgroundColor = background;

      t.AddCell(cell);
    }

    protected void WriteTextCell(PdfPTable t, string text, Font font = null, int rowSpan = 1, int columnSpan = 1, int horizontalAlignment = PdfPCell.ALIGN_LEFT, int verticalAlignment = PdfPCell.ALIGN_BOTTOM, float padLeft = 0, float padRight = 0, float padTop = 0, float padBottom = 0, int border = PdfPCell.NO_BORDER, float borderWidth = 0, BaseColor borderColor = null, BaseColor background = null)
    {
      // A null font means regular text at FontSize.Text.
      if (font == null)
        font = this.GetFont(Report.FontSize.Text);

      var cell = new PdfPCell(new Phrase(new Chunk(text, font)));

      WriteCell(t, cell, rowSpan, columnSpan, horizontalAlignment, verticalAlignment, padLeft, padRight, padTop, padBottom, border, borderWidth, borderColor, background);
    }

    protected PdfPTable CreateTable(int numColumns, float[] absoluteColumnWidths = null, float[] relativeColumnWidths = null, float widthPercentage = 100, float spacingBefore = 0, float spacingAfter = 0)
    {
      var t = new PdfPTable(numColumns);
      t.SpacingBefore = spacingBefore;
      t.SpacingAfter = spacingAfter;
      t.WidthPercentage = widthPercentage;

      // Absolute widths win and lock the table to their total; otherwise relative widths share the
      // width percentage; with neither, the columns are equal.
      if (absoluteColumnWidths != null)
      {
        t.SetTotalWidth(absoluteColumnWidths);
        t.LockedWidth = true;
      }
      else if (relativeColumnWidths != null)
      {
        t.SetWidths(relativeColumnWidths);
      }

      return t;
    }

    protected void WriteReportHeader()
    {
      // With NoReportHeader set, the first page and every break that asks for a report header get
      // the smaller page header instead.
      if (!this.NoReportHeader)
      {
        // One column spanning PageWidth, so this needs the open document; name, venue and date are
        // centred on three lines, with a grey rule under the name.
        PdfPTable t = CreateTable(1, new float[] { this.PageWidth }, null, 100, 0, 0);

        WriteTextCell(t, this.CompetitionInfo.Name, GetFont(Report.FontSize.H1, Font.BOLD), padBottom: 0, border: PdfPCell.BOTTOM_BORDER, borderWidth: Report.SeparatorHeight, borderColor: Report.Color.Gray, horizontalAlignment: PdfPCell.ALIGN_CENTER);
        WriteTextCell(t, this.CompetitionInfo.Venue, GetFont(Report.FontSize.H2, Font.BOLD), padBottom: 0, horizontalAlignment: PdfPCell.ALIGN_CENTER);
        WriteTextCell(t, this.CompetitionInfo.Date, GetFont(Report.FontSize.H3, Font.ITALIC), padBottom: 0, horizontalAlignment: PdfPCell.ALIGN_CENTER);

        this.Document.Add(t);

        // The whole header counts as RowsPerReportHeader rows, however many lines it draws.
        this.RowCount += this.RowsPerReportHeader;
      }
      else
        WritePageHeader();
    }

    protected void WritePageHeader()
    {
      // Two equal columns: the name on the left and the date on the right above a grey rule, then
      // the section heading across both when set; 10 points of space follow.
      PdfPTable t = CreateTable(2, null, null, 100, 0, 10);

      WriteTextCell(t, this.CompetitionInfo.Name, GetFont(Report.FontSize.PageHeader1, Font.BOLD), padBottom: 0, border: PdfPCell.BOTTOM_BORDER, borderWidth: Report.SeparatorHeight, borderColor: Report.Color.Gray);
      WriteTextCell(t, this.CompetitionInfo.Date, GetFont(Report.FontSize.PageHeader1, Font.ITALIC), padBottom: 0, border: PdfPCell.BOTTOM_BORDER, borderWidth: Report.SeparatorHeight, borderColor: Report.Color.Gray, horizontalAlignment: PdfPCell.ALIGN_RIGHT);

      if (this.SectionHeading != null)
        WriteTextCell(t, this.SectionHeading, GetFont(style: Font.BOLD), columnSpan: 2, padBottom: 0);

      this.Document.Add(t);

      // The page header costs RowsPerPageHeader rows whether or not the section heading line was
      // added.
      this.RowCount += this.RowsPerPageHeader;
    }

    protected void NewPage(bool pageHeader = true, bool reportHeader = false)
    {
      this.Document.NewPage();

      this.RowCount = 0;

      // reportHeader takes precedence over pageHeader; with both false the new page starts with no
      // header and RowCount at 0.
      if (reportHeader)
        this.WriteReportHeader();

      else if (pageHeader)
        this.WritePageHeader();
    }
  }
}
