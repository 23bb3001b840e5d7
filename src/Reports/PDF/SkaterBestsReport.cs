/*
 * Builds a PDF listing each participant's personal best times, with date and location, per
 * distance, split into a women's section and then a men's section with skaters sorted by name. The
 * caller supplies the function that looks up each skater's bests. The constructor decides once
 * whether any race in the competition uses a non-PR distance. That flag then sets the table header
 * text, the number of rows each skater takes, and how many skaters fit on a page. WriteReport
 * drives the sections, and each section pages itself by flushing its table once RowCount reaches
 * RowsPerPage.
 */
using iTextSharp.text;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Vitesse.Reports.PDF
{
    class SkaterBestsReport : Report
    {
        private Competition.Competition Competition { get; set; }
        private String Header { get; set; }
        /// <summary>
        /// Called once per participant in WriteParticipant; its result is indexed by every PR
        /// distance, and also by every non-PR distance when NonPRDistances is set.
        /// </summary>
        private Func<Competition.Skaters.Participant, Data.Skaters.SkaterBests> GetTimes { get; set; }

        /// <summary>
        /// When true, each skater takes six table rows instead of three, and each header cell also
        /// names a non-PR distance.
        /// </summary>
        private bool NonPRDistances { get; set; }

        public SkaterBestsReport(System.IO.FileInfo outFile,
                                 Competition.Competition competition,
                                 String header,
                                 Func<Competition.Skaters.Participant, Data.Skaters.SkaterBests> getTimes,
                                 bool prDistOnly = false) : base(outFile, new CompetitionInfo(competition), false, true)
        {
            this.Competition = competition;
            this.Header = header;
            this.GetTimes = getTimes;

            // Copied from the participants so WriteParticipant can choose between the club name
            // and a blank cell under the skater's name.
            this.HaveClubs = competition.Participants.HaveClubs;

            // With prDistOnly set, the check is skipped and NonPRDistances stays false, so only PR
            // distances are shown even if such races exist.
            if (!prDistOnly)
            {
                this.CheckNonPRDistances();
            }
            
        }

        public override void Generate()
        {
            // With no participants, base generation is skipped entirely.
            if (this.Competition.Participants.Count > 0)
            {
                base.Generate();
            }
        }

        /// <summary>
        /// Sets NonPRDistances to true as soon as one race's distance is in the non-PR list;
        /// otherwise sets it to false.
        /// </summary>
        private void CheckNonPRDistances()
        {
            foreach (Competition.Races.Race race in this.Competition.Races)
            {
                if (Data.RaceDistance.NonPRMetricDistances.Contains(race.Distance))
                {
                    this.NonPRDistances = true;
                    return;
                }
            }
            
            this.NonPRDistances = false;
        }

        protected override void WriteReport()
        {
            Options.Language lang = Options.Language.GetInstance();

            // True only once the women's section has been written, so a page break comes before
            // the men only when a women's section comes first.
            bool reportHeader = false;
            if (this.Competition.Participants.Ladies.Count > 0)
            {
                this.WriteGenderBests(lang["women"], this.Competition.Participants.Ladies, reportHeader);
                reportHeader = true;
            }

            if (this.Competition.Participants.Men.Count > 0)
            {
                this.WriteGenderBests(lang["men"], this.Competition.Participants.Men, reportHeader);
            }
        }

        private void WriteGenderBests(String gender, Competition.Skaters.ParticipantsView participants, bool writeReportHeader)
        {
            if (writeReportHeader)
            {
                this.NewPage(false, true);
            }

            String title = gender + " - " + this.Header;
            bool forceNewTable = false;

            // SectionHeading is null while the title paragraph is written and holds the title from
            // then on.
            this.SectionHeading = null;
            this.WriteSectionHeader(title);
            this.SectionHeading = title;
            iTextSharp.text.pdf.PdfPTable t = this.NewTable();
            bool writeTableHeader = true;
            // Starts at 1 and is incremented after each participant, so it is one more than the
            // number written so far.
            int i = 1;
            foreach (Competition.Skaters.Participant participant in participants.OrderBy(p => p.Info.Name))
            {
                // The full table is added to the document before the page break, so each page gets
                // its own table with a fresh header row.
                if (forceNewTable)
                {
                    this.Document.Add(t);
                    this.NewPage(true, false);
                    forceNewTable = false;
                    t = this.NewTable();
                    writeTableHeader = true;
                }

                if (writeTableHeader)
                {
                    this.WriteTableHeader(t);
                    writeTableHeader = false;
                }

                this.WriteParticipant(t, participant);
                i++;

                // RowCount counts participants, not PDF rows, so this fires after 12 skaters (or 6
                // in the six-row layout) while skaters remain.
                if (this.RowCount == this.RowsPerPage && i < participants.Count)
                {
                    forceNewTable = true;
                }
            }

            // Adds the last, possibly partly filled table; an empty view still adds a table that
            // has only the header row.
            this.Document.Add(t);
        }

        private void WriteSectionHeader(String title)
        {
            this.WriteParagraph(title, 12, Font.BOLD, null, 5, 5);
        }

        private iTextSharp.text.pdf.PdfPTable NewTable()
        {
            // Nine relative widths: a narrow number column, a wide name column, a narrow
            // country/club/age column, then one column per distance.
            return this.CreateTable(9, null, new float[] { 2f, 10f, 2f, 5f, 5f, 5f, 5f, 5f, 5f });
        }
        private void WriteTableHeader(iTextSharp.text.pdf.PdfPTable t)
        {
            Options.Language lang = Options.Language.GetInstance();
            iTextSharp.text.Font headerFont = this.GetFont(10, Font.BOLD);

            // Sized for six distance columns, matching the six distance widths in NewTable.
            string[] distances = new string[6];
            int i = 0;
            foreach (Data.RaceDistance distance in Data.RaceDistance.PRMetricDistances)
            {
                distances[i++] = distance.ToString();
            }

            if (this.NonPRDistances)
            {
                i = 0;
                foreach (Data.RaceDistance distance in Data.RaceDistance.NonPRMetricDistances)
                {
                    // Non-PR distances are paired with PR columns by position from index 0, so a
                    // header reads "A / B", and WriteParticipant puts B's values under the same
                    // column.
                    distances[i++] += " / " + distance.ToString();
                }
            }            

            this.WriteTextCell(t, lang["num"], headerFont, 1, 1, Element.ALIGN_LEFT, Element.ALIGN_TOP, 0, 0, 0, 5, SeparatorThinRow, SeparatorThinHeight);
            this.WriteTextCell(t, lang["name"], headerFont, 1, 1, Element.ALIGN_LEFT, Element.ALIGN_TOP, 0, 0, 0, 5, SeparatorThinRow, SeparatorThinHeight);
            // Blank header over the country/age-class column.
            this.WriteTextCell(t, "", headerFont, 1, 1, Element.ALIGN_LEFT, Element.ALIGN_TOP, 0, 0, 0, 5, SeparatorThinRow, SeparatorThinHeight);
            foreach (string d in distances)
            {
                this.WriteTextCell(t, d, headerFont, 1, 1, Element.ALIGN_CENTER, Element.ALIGN_TOP, 0, 0, 0, 5, SeparatorThinRow, SeparatorThinHeight);
            }
        }

        private void WriteParticipant(iTextSharp.text.pdf.PdfPTable t, Competition.Skaters.Participant skater)
        {
            iTextSharp.text.Font normalFont = this.GetFont(10, Font.NORMAL);
            iTextSharp.text.Font smallFont = this.GetFont(8, Font.NORMAL);
            iTextSharp.text.Font dateFont = this.GetFont(8, Font.ITALIC);

            // Row one: number, name, country and the best time for each PR distance.
            this.WriteTextCell(t, skater.RaceNumber.ToString(), normalFont, columnSpan: 1);
            this.WriteTextCell(t, skater.Info.Name, normalFont, columnSpan: 1);
            this.WriteTextCell(t, skater.Info.Country, normalFont, columnSpan: 1);

            Data.Skaters.SkaterBests bestTimes = this.GetTimes(skater);
            foreach (Data.RaceDistance distance in Data.RaceDistance.PRMetricDistances)
            {
                this.WriteTextCell(t, bestTimes[distance].Time.ToString(), normalFont, columnSpan: 1, horizontalAlignment: Element.ALIGN_CENTER);
            }

            // Row two: club (or blank) under the name, age class with any "?" removed, and the
            // date for each PR distance.
            this.WriteTextCell(t, "", smallFont, columnSpan: 1);
            if (this.HaveClubs)
            {
                this.WriteTextCell(t, skater.Info.Club, smallFont, columnSpan: 1, padLeft: 5);
            }
            else
            {
                this.WriteTextCell(t, "", smallFont, columnSpan: 1);
            }
            this.WriteTextCell(t, skater.AgeClass.Replace("?", ""), smallFont, columnSpan: 1);
            foreach (Data.RaceDistance distance in Data.RaceDistance.PRMetricDistances)
            {
                this.WriteTextCell(t, Lib.DateFormatter.Date(bestTimes[distance].Date, false), dateFont, columnSpan: 1, padTop: 0, horizontalAlignment: Element.ALIGN_CENTER);
            }
            // In the six-row layout the leading three cells of the location row get no bottom
            // border, so the separator under those columns is drawn only after the non-PR block.
            int borderbottom = this.NonPRDistances ? 0 : SeparatorThinRow;
            // Row three: three leading cells and the location for each PR distance; location cells
            // always carry the separator.
            this.WriteTextCell(t, " ", smallFont, columnSpan: 1, border: borderbottom);
            this.WriteTextCell(t, "", smallFont, columnSpan: 1, border: borderbottom);
            this.WriteTextCell(t, "", smallFont, columnSpan: 1, border: borderbottom);
            foreach (Data.RaceDistance distance in Data.RaceDistance.PRMetricDistances)
            {
                this.WriteTextCell(t, bestTimes[distance].Location, smallFont, columnSpan: 1, horizontalAlignment: Element.ALIGN_CENTER, padBottom: 5, border: SeparatorThinRow);
            }

            // Rows four to six repeat time, date and location for the non-PR distances, each
            // ending with a single trailing cell.
            if (this.NonPRDistances)
            {
                this.WriteTextCell(t, "", normalFont, columnSpan: 1);
                this.WriteTextCell(t, "", normalFont, columnSpan: 1);
                this.WriteTextCell(t, "", normalFont, columnSpan: 1);
                foreach (Data.RaceDistance distance in Data.RaceDistance.NonPRMetricDistances)
                {
                    this.WriteTextCell(t, bestTimes[distance].Time.ToString(), normalFont, columnSpan: 1, horizontalAlignment: Element.ALIGN_CENTER);
                }

                this.WriteTextCell(t, " ", normalFont, columnSpan: 1);

                this.WriteTextCell(t, "", smallFont, columnSpan: 1);
                this.WriteTextCell(t, "", smallFont, columnSpan: 1);
                this.WriteTextCell(t, "", smallFont, columnSpan: 1);
                foreach (Data.RaceDistance distance in Data.RaceDistance.NonPRMetricDistances)
                {
                    this.WriteTextCell(t, Lib.DateFormatter.Date(bestTimes[distance].Date, false), dateFont, columnSpan: 1, padTop: 0, horizontalAlignment: Element.ALIGN_CENTER);
                }
                this.WriteTextCell(t, " ", smallFont, columnSpan: 1);
                // These three leading cells carry the separator that was left off the PR location
                // row above.
                this.WriteTextCell(t, "", smallFont, columnSpan: 1, border: SeparatorThinRow);
                this.WriteTextCell(t, "", smallFont, columnSpan: 1, border: SeparatorThinRow);
                this.WriteTextCell(t, "", smallFont, columnSpan: 1, border: SeparatorThinRow);
                foreach (Data.RaceDistance distance in Data.RaceDistance.NonPRMetricDistances)
                {
                    this.WriteTextCell(t, bestTimes[distance].Location, smallFont, columnSpan: 1, horizontalAlignment: Element.ALIGN_CENTER, padBottom: 5, border: SeparatorThinRow);
                }
                this.WriteTextCell(t, " ", smallFont, border: SeparatorThinRow);
            }

            // Counted once per skater, whatever the number of table rows written, which is why
            // RowsPerPage halves in the six-row layout.
            this.RowCount++;
        }

        protected override int RowsPerPage
        {
            get
            {
                // Skaters per page: 12 with three rows each, 6 with six rows each.
                return this.NonPRDistances ? 6 : 12;
            }
        }
        protected override int RowsPerReportHeader
        {
            get
            {
                // Halved in the six-row layout, matching RowsPerPage.
                return this.NonPRDistances ? 1 : 2;
            }
        }
        protected override int RowsPerPageHeader
        {
            get
            {
                return 1;
            }
        }
    }
}
