/*
 * Writes a PDF of a competition's entrants: a list of women and then men, each ordered by race
 * number, followed by one seed-time table per race that has entrants, ordered by skater name.
 * Paging is done by hand through the base RowCount. Every header and row adds to it, and when it
 * reaches RowsPerPage with more skaters to come, the current table is added to the document and
 * NewPage starts a fresh page. SectionHeading is set after each section's own header, so
 * continuation pages show that title in their page header.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using System.Linq;
using Vitesse.Competition;
using Vitesse.Competition.Skaters;
using Vitesse.Competition.Races;
using Vitesse.Options;
using Vitesse.Lib;

namespace Vitesse.Reports.PDF
{
  class ParticipantsReport : Report
  {
    private Competition.Competition Competition { get; set; }

    public ParticipantsReport(FileInfo outFile, Competition.Competition competition)
        : base(outFile, new CompetitionInfo(competition), false)
    {
      this.Competition = competition;

      // Routed through the base setter, so clubs stay hidden when the ShowClubs preference is off,
      // whatever the participants hold; the flag picks the column layouts below.
      this.HaveClubs = this.Competition.Participants.HaveClubs;
    }

    public override void Generate()
    {
      // With no participants nothing is written and no file is created, since base.Generate is
      // what opens the output stream.
      if (this.Competition.Participants.Count > 0)
        base.Generate();
    }

    protected override void WriteReport()
    {
      WriteParticipants();

      if (this.Competition.Races.Count > 0)
        WriteRaces();
    }

    private void WriteParticipants()
    {
      var language = Language.GetInstance();
      // False for the first group because Generate has already written the report header on page
      // one; men get their own page with a new report header only when a women's list came before.
      var reportHeader = false;

      if (this.Competition.Participants.Ladies.Count > 0)
      {
        WriteGenderParticipants(language["women"], this.Competition.Participants.Ladies, reportHeader);

        reportHeader = true;
      }

      if (this.Competition.Participants.Men.Count > 0)
        WriteGenderParticipants(language["men"], this.Competition.Participants.Men, reportHeader);
    }

    private void WriteGenderParticipants(string title, ParticipantsView participants, bool writeReportHeader)
    {
      if (writeReportHeader)
        this.NewPage(pageHeader: false, reportHeader: true);

      var newPage = false;

      this.SectionHeading = null;

      WriteParticipantsHeader(title, participants.Count);

      // Set only after the group header, so pages that continue this list repeat the group title
      // in their page header.
      this.SectionHeading = title;

      PdfPTable t = NewParticipantsTable();

      var writeHeader = true;
      var participantNumber = 1;

      foreach (var participant in participants.OrderBy(p => p.RaceNumber))
      {
        // The break is deferred to the next iteration, so the filled table is flushed and a page
        // opened only when another skater actually follows.
        if (newPage)
        {
          this.Document.Add(t);

          this.NewPage(pageHeader: true);

          newPage = false;

          t = NewParticipantsTable();

          writeHeader = true;
        }

        if (writeHeader)
        {
          WriteParticipantsTableHeader(t);

          writeHeader = false;
        }

        WriteParticipant(t, participant);

        participantNumber++;

        // The first page holds the report header (4), group header (1) and table header (1), so 36
        // skaters bring RowCount to 42; later pages start with page header and table header (2)
        // and take 40 more. participantNumber runs one ahead of the rows written, so after 36 rows
        // it is 37.
        if (this.RowCount == RowsPerPage && participantNumber < participants.Count)
          newPage = true;
      }

      this.Document.Add(t);
    }

    private PdfPTable NewParticipantsTable()
    {
      // Relative widths give the name column most of the 98% table width; the club column exists
      // only when HaveClubs, and the header and row writers must add cells in this same column
      // order.
      if (this.HaveClubs)
        return this.CreateTable(5, null, new float[] { 0.75f, 7, 1.6f, 1, 1 }, 98, 0, 0);
      else
        return this.CreateTable(4, null, new float[] { 0.75f, 7, 1, 1 }, 98, 0, 0);
    }

    private void WriteParticipantsTableHeader(PdfPTable t)
    {
      var language = Language.GetInstance();

      var font = this.GetFont(10);

      // Header cells are top-aligned with a thin bottom rule; the whole header line counts as one
      // row of the page budget.
      WriteTextCell(t, language["num"], font, 1, 1, 0, 4, 0, 0, 0, 5, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight);
      WriteTextCell(t, language["name"], font, 1, 1, 0, 4, 0, 0, 0, 5, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight);

      if (this.HaveClubs)
        WriteTextCell(t, language["org"], font, 1, 1, 0, 4, 0, 0, 0, 5, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight);

      WriteTextCell(t, language["nat"], font, 1, 1, 0, 4, 0, 0, 0, 5, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight);
      WriteTextCell(t, language["age"], font, 1, 1, 0, 4, 0, 0, 0, 5, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight);

      this.RowCount += RowsPerTableHeader;
    }

    private void WriteParticipantsHeader(string title, int count)
    {
      var language = Language.GetInstance();

      var t = CreateTable(2, null, new float[] { 2, 1 }, 100, 10, 5);

      WriteTextCell(t, title, GetFont(11, 1), 1, 1, 0, 4, 0, 0, 0, 0, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight, Report.Color.Gray);

      // Count is at least 1 here because callers skip empty groups; 1 gives the singular label and
      // anything larger the plural. Alignment 2 right-aligns the count opposite the title.
      WriteTextCell(t, count.ToString() + " " + (count > 1 ? language["skaters"] : language["skater"]), GetFont(10, 2), 1, 1, 2, 4, 0, 0, 0, 0, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight, Report.Color.Gray);

      this.Document.Add(t);

      this.RowCount += RowsPerRaceHeader;
    }

    private void WriteParticipant(PdfPTable t, Participant skater)
    {
      Font font = GetFont(10);
      Font fontBold = GetFont(10, 1);

      // Border values are iText side flags (top 1, bottom 2, left 4, right 8): 15 boxes the
      // number, 3 draws top and bottom, and 11 adds the right edge on the last column, giving a
      // grid.
      WriteTextCell(t, skater.RaceNumber.ToString(), font, 1, 1, 0, 4, 10, 0, 0, 5, 15);
      WriteTextCell(t, skater.Info.Name, font, 1, 1, 0, 4, 10, 0, 0, 5, 3);

      if (this.HaveClubs)
        WriteTextCell(t, skater.Info.Club, font, 1, 1, 0, 4, 0, 0, 0, 5, 3);

      WriteTextCell(t, skater.Info.Country, font, 1, 1, 0, 4, 0, 0, 0, 5, 3);
      // Question marks are removed from the age class before printing.
      WriteTextCell(t, skater.AgeClass.Replace("?", ""), font, 1, 1, 0, 4, 0, 0, 0, 5, 11);

      this.RowCount++;
    }

    private void WriteRaces()
    {
      foreach (var race in this.Competition.Races)
      {
        if (race.Participants.Count > 0)
        {
          // Every race with skaters begins on its own page under a fresh report header; races
          // without skaters are skipped.
          this.NewPage(pageHeader: false, reportHeader: true);

          WriteRace(race);
        }
      }
    }

    private void WriteRace(Race race)
    {
      var language = Language.GetInstance();
      var newPage = false;

      this.SectionHeading = null;

      WriteRaceHeader(race);

      // The page-header copy of the title formats the seed date range without the third argument
      // that WriteRaceHeader passes to DateFormatter.Dates.
      this.SectionHeading = race.Name + " - " + language["seeds"] + " (" + DateFormatter.Dates(this.Competition.SeedTimesConfig.StartDate, this.Competition.SeedTimesConfig.EndDate) + ")";

      PdfPTable t = NewRaceTable();

      var writeHeader = true;
      // skaterRow numbers the printed rows from 1 in name order and drives the same page-break
      // test as the entrant lists, against race.Participants.Count.
      var skaterRow = 1;

      // Race entries are cast to RaceParticipant to reach the seed time, then sorted by skater
      // name.
      foreach (var participant in race.Participants.Cast<RaceParticipant>().OrderBy(p => p.Participant.Info.Name))
      {
        if (newPage)
        {
          this.Document.Add(t);

          this.NewPage(true);

          newPage = false;

          t = NewRaceTable();

          writeHeader = true;
        }

        if (writeHeader)
        {
          WriteRaceTableHeader(t);

          writeHeader = false;
        }

        WriteRaceParticipant(t, skaterRow, participant);

        skaterRow++;

        if (this.RowCount == RowsPerPage && skaterRow < race.Participants.Count)
          newPage = true;
      }

      this.Document.Add(t);
    }

    private PdfPTable NewRaceTable()
    {
      // Compared with the entrant table, this adds a narrow row-number column first and a wider
      // seed-time column last.
      if (this.HaveClubs)
        return this.CreateTable(7, null, new float[] { 0.5f, 1, 7, 1.6f, 1, 1, 1.5f }, 98, 0, 0);
      else
        return this.CreateTable(6, null, new float[] { 0.5f, 1, 7, 1, 1, 1.5f }, 98, 0, 0);
    }

    private void WriteRaceTableHeader(PdfPTable t)
    {
      var language = Language.GetInstance();

      var font = this.GetFont(10);

      WriteTextCell(t, " ", font, 1, 1, 0, 4, 0, 0, 0, 5, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight);    // Row
      WriteTextCell(t, language["num"], font, 1, 1, 0, 4, 0, 0, 0, 5, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight);     // Race Number
      WriteTextCell(t, language["name"], font, 1, 1, 0, 4, 0, 0, 0, 5, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight);    // Name

      if (this.HaveClubs)
        WriteTextCell(t, language["org"], font, 1, 1, 0, 4, 0, 0, 0, 5, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight);   // Club

      WriteTextCell(t, language["nat"], font, 1, 1, 0, 4, 0, 0, 0, 5, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight);     // Country
      WriteTextCell(t, language["age"], font, 1, 1, 0, 4, 0, 0, 0, 5, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight);     // Age
      WriteTextCell(t, language["time"], font, 1, 1, 0, 4, 0, 0, 0, 5, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight);    // Seed Time

      this.RowCount += RowsPerTableHeader;
    }

    private void WriteRaceHeader(Race race)
    {
      var language = Language.GetInstance();

      var t = CreateTable(2, null, new float[] { 3, 1 }, 100, 10, 5);

      WriteTextCell(t, race.Name + " - " + language["seeds"] + " (" + DateFormatter.Dates(this.Competition.SeedTimesConfig.StartDate, this.Competition.SeedTimesConfig.EndDate, true) + ")", GetFont(11, 1), 1, 1, 0, 4, 0, 0, 0, 0, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight, Report.Color.Gray);
      WriteTextCell(t, DateFormatter.Date(race.Date), GetFont(10, 2), 1, 1, 2, 4, 0, 0, 0, 0, PdfPCell.BOTTOM_BORDER, Report.SeparatorThinHeight, Report.Color.Gray);

      this.Document.Add(t);

      this.RowCount += RowsPerRaceHeader;
    }

    private void WriteRaceParticipant(PdfPTable t, int skaterRow, RaceParticipant skater)
    {
      Font font = GetFont(10);
      Font fontBold = GetFont(10, 1);

      WriteTextCell(t, skaterRow.ToString(), font, 1, 1, 0, 4, 0, 0, 0, 5, 15);
      WriteTextCell(t, skater.Participant.RaceNumber.ToString(), font, 1, 1, 0, 4, 10, 0, 0, 5, 15);
      WriteTextCell(t, skater.Participant.Info.Name, font, 1, 1, 0, 4, 10, 0, 0, 5, 3);

      if (this.HaveClubs)
        WriteTextCell(t, skater.Participant.Info.Club, font, 1, 1, 0, 4, 0, 0, 0, 5, 3);

      WriteTextCell(t, skater.Participant.Info.Country, font, 1, 1, 0, 4, 0, 0, 0, 5, 3);
      WriteTextCell(t, skater.Participant.AgeClass.Replace("?", ""), font, 1, 1, 0, 4, 0, 0, 0, 5, 3);

      // The seed time is right-aligned with extra right padding, so times line up at their end.
      WriteTextCell(t, skater.SeedTime.TimeStr, font, 1, 1, 2, 4, 0, 10, 0, 5, 15);

      this.RowCount++;
    }

    /// <summary>
    /// Page budget in rows: a page holds 42 counted rows, a report header costs 4, and a page,
    /// group, race or table header costs 1 each.
    /// </summary>
    protected override int RowsPerPage { get { return 42; } }

    protected override int RowsPerReportHeader { get { return 4; } }

    protected override int RowsPerPageHeader { get { return 1; } }

    private int RowsPerRaceHeader { get { return 1; } }

    private int RowsPerTableHeader { get { return 1; } }
  }
}
