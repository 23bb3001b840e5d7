/*
 * Generates each report twice from the same fixture competition, once with the PDF writer and once
 * with the Excel writer, and reads both back. PDF text comes from ReportFixture.PdfText with one
 * line per shown string. Excel content becomes a list of cell values per sheet name, so the
 * assertions can check page counts, sheet order and individual texts. Two tests change the
 * Preferences singleton or the competition to check colour, paper size, extra distances and page
 * overflow.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OfficeOpenXml;
using Vitesse.Data;
using Vitesse.Reports;
using Xunit;

namespace Vitesse.Tests
{
    /// <summary>
    /// Each report written as PDF and as Excel through the classes the report writers hand the
    /// chosen file to, then read back.
    /// </summary>
    public class ReportTests
    {
        private static Dictionary<string, List<string>> Sheets(FileInfo file)
        {
            // Each sheet becomes a flat list of its cells' values as text, with null for empty
            // values, keyed by sheet name. The tests compare the keys in workbook order.
            using (var package = new ExcelPackage(file))
                return package.Workbook.Worksheets.ToDictionary(s => s.Name, s => s.Cells.Select(c => c.Value?.ToString()).ToList());
        }

        private static string Pdf(FileInfo file, out int pages)
        {
            // The raw content stream is only needed by the colour test, so it is discarded here.
            return ReportFixture.PdfText(file, out pages, out _);
        }

        [Fact]
        public void StartListsReport()
        {
            var competition = ReportFixture.Build();
            var info = new CompetitionInfo(competition);
            var pdf = ReportFixture.OutFile(".pdf");
            var xlsx = ReportFixture.OutFile(".xlsx");

            new Reports.PDF.StartListsReport(pdf, info, competition.Races).Generate();
            new Reports.XLS.StartListsReport(xlsx, info, competition.Races).Generate();

            var text = Pdf(pdf, out int pages);
            // Three races give three pages: pairs, mass start and team pursuit.
            Assert.Equal(3, pages);
            Assert.Contains("500m Women\n", text);
            // Names print as upper-case family name and given name, then the club if any, then the
            // country. Østergaard has no club, so NOR follows her name directly.
            Assert.Contains("ØSTERGAARD Åse\nNOR\n", text);
            Assert.Contains("DE VRIES Jan\nThialf\nNED\n", text);
            Assert.Contains("Team 2\n", text);
            var sheets = Sheets(xlsx);
            // Each race sheet is named by its number, a dot and the race title.
            Assert.Equal(new[] { "1. 500m Women", "2. Mass Start (16 Laps) Men", "3. Team Pursuit (8 Laps) Men" }, sheets.Keys);
            Assert.Contains("JANSEN Anna", sheets["1. 500m Women"]);
            Assert.Contains("MÜLLER Jürgen", sheets["2. Mass Start (16 Laps) Men"]);
            Assert.Contains("KOWALSKI Adam", sheets["3. Team Pursuit (8 Laps) Men"]);
        }

        [Fact]
        public void ParticipantsReport()
        {
            var competition = ReportFixture.Build();
            var pdf = ReportFixture.OutFile(".pdf");
            var xlsx = ReportFixture.OutFile(".xlsx");

            new Reports.PDF.ParticipantsReport(pdf, competition).Generate();
            new Reports.XLS.ParticipantsReport(xlsx, competition).Generate();

            var text = Pdf(pdf, out int pages);
            Assert.True(pages >= 2);
            Assert.Contains("SMITH Kate\n", text);
            Assert.Contains("NOVAK Petr\n", text);
            var sheets = Sheets(xlsx);
            // The two gender sheets come before one sheet per race.
            Assert.Equal(new[] { "Women", "Men", "1. 500m Women", "2. Mass Start (16 Laps) Men", "3. Team Pursuit (8 Laps) Men" }, sheets.Keys);
            Assert.Contains("SMITH Kate", sheets["Women"]);
            Assert.Contains("NOVAK Petr", sheets["2. Mass Start (16 Laps) Men"]);
        }

        [Fact]
        public void SeedTimesReport()
        {
            var competition = ReportFixture.Build();
            var pdf = ReportFixture.OutFile(".pdf");
            var xlsx = ReportFixture.OutFile(".xlsx");

            new Reports.PDF.SeedTimesReport(pdf, competition).Generate();
            // Women get only a 500m sheet and men get 500m and 1500m sheets, matching the two
            // distance lists passed in.
            new Reports.XLS.SeedTimesReport(xlsx, competition, new List<RaceDistance> { RaceDistance.Metric500 },
                new List<RaceDistance> { RaceDistance.Metric500, RaceDistance.Metric1500 }).Generate();

            var text = Pdf(pdf, out int pages);
            Assert.Equal(2, pages);
            Assert.Contains("Women - Seed Times\n", text);
            // The PDF keeps the comma notation of the stored seed time.
            Assert.Contains("JANSEN Anna\nNED\n40,11\n", text);
            var sheets = Sheets(xlsx);
            Assert.Equal(new[] { "Women", "Men", "Women 500m", "Men 500m", "Men 1500m" }, sheets.Keys);
            // Excel shows times as mm:ss.ff. Østergaard (id 2) has 40,12, shown as 00:40.12, and
            // de Vries (id 4) has 1.50,14, shown as 01:50.14.
            Assert.Contains("00:40.12", sheets["Women 500m"]);
            Assert.Contains("01:50.14", sheets["Men 1500m"]);
            Assert.Contains("World Cup", sheets["Men 1500m"]);
        }

        [Theory]
        [InlineData(true, "38,11", "Salt Lake City")]
        [InlineData(false, "39,11", "Heerenveen")]
        public void PRsAndSBsReports(bool prs, string time, string location)
        {
            var competition = ReportFixture.Build();
            var pdf = ReportFixture.OutFile(".pdf");
            var xlsx = ReportFixture.OutFile(".xlsx");

            if (prs)
            {
                new Reports.PDF.PRsReport(pdf, competition).Generate();
                new Reports.XLS.PRsReport(xlsx, competition).Generate();
            }
            else
            {
                new Reports.PDF.SBsReport(pdf, competition).Generate();
                new Reports.XLS.SBsReport(xlsx, competition).Generate();
            }

            var text = Pdf(pdf, out int pages);
            Assert.Equal(2, pages);
            // Jansen is id 1, so her PR is 38,11 and her SB 39,11, each followed on the page by
            // where it was skated.
            Assert.Contains("JANSEN Anna\nNED\n" + time + "\n", text);
            Assert.Contains(location + "\n", text);
            var sheets = Sheets(xlsx);
            // One Women and one Men sheet, plus a sheet per gender for each PR distance.
            Assert.Equal(2 + 2 * RaceDistance.PRMetricDistances.Count, sheets.Count);
            Assert.Contains("Women 10000m", sheets.Keys);
            Assert.Contains(location, sheets["Women 500m"]);
            // The gender sheet lists Jansen's 500m time in Excel notation, e.g. 38,11 as 00:38.11.
            Assert.Contains("00:" + time.Replace(',', '.'), sheets["Women"]);
        }

        /// <summary>
        /// One race on a distance without PRs (here 300m) brings those distances into both reports.
        /// </summary>
        [Fact]
        public void SkaterBestsReportsTakeNonPRDistances()
        {
            var competition = ReportFixture.Build();
            // The added race has no skaters; its distance alone has to bring 300m in.
            competition.Races.Add(new Competition.Races.PairsRace.PairsRace(competition, RaceDistance.Metric300, Competition.Races.Race.RaceType.Men));
            var pdf = ReportFixture.OutFile(".pdf");
            var xlsx = ReportFixture.OutFile(".xlsx");

            new Reports.PDF.PRsReport(pdf, competition).Generate();
            new Reports.XLS.PRsReport(xlsx, competition).Generate();

            Assert.Contains("500m / 100m\n", Pdf(pdf, out _));
            Assert.Contains("Men 300m", Sheets(xlsx).Keys);
        }

        /// <summary>
        /// In black and white no text or cell is coloured (the revised-heats text asked for red
        /// font once, and the cached font made every later name red); Letter paper gives Letter pages.
        /// </summary>
        [Fact]
        public void StartListsFollowColourAndPaperPreferences()
        {
            var competition = ReportFixture.Build();
            var pdf = ReportFixture.OutFile(".pdf");
            var preferences = Preferences.GetInstance();
            // Preferences is a shared singleton, so the finally block restores colour and A4 even
            // when generation throws, and later tests generate with those settings again.
            try
            {
                preferences.PrintColor = false;
                preferences.PaperSize = PaperSize.Letter;
                new Reports.PDF.StartListsReport(pdf, new CompetitionInfo(competition), competition.Races).Generate();
            }
            finally
            {
                preferences.PrintColor = true;
                preferences.PaperSize = PaperSize.A4;
            }

            ReportFixture.PdfText(pdf, out _, out string content);
            // Each rg operator sets a fill colour from three components, and equal components mean
            // grey. For example, 0 0 0 rg passes and 1 0 0 rg fails; NotEmpty ensures at least one
            // colour was set.
            var colours = Regex.Matches(content, @"([\d.]+) ([\d.]+) ([\d.]+) rg").Select(m => m.Groups);
            Assert.NotEmpty(colours);
            Assert.All(colours, g => Assert.True(g[1].Value == g[2].Value && g[2].Value == g[3].Value, g[0].Value));
            // Letter is 8.5 inches wide, which is 612 points at 72 points per inch; A4 would be
            // about 595.
            Assert.Equal(612, new iTextSharp.text.pdf.PdfReader(pdf.FullName).GetPageSize(1).Width);
        }

        /// <summary>
        /// A pairs race longer than a page ends the page with "continued", also with the club column.
        /// </summary>
        [Fact]
        public void LongStartListWithClubsSaysContinued()
        {
            // Forty more women give 43 skaters in the pairs race, more than one page holds.
            var competition = ReportFixture.Build(moreWomen: 40);
            var pdf = ReportFixture.OutFile(".pdf");

            // Only the pairs race is reported, so both pages belong to it.
            new Reports.PDF.StartListsReport(pdf, new CompetitionInfo(competition), competition.Races.Take(1)).Generate();

            var text = Pdf(pdf, out int pages);
            Assert.Equal(2, pages);
            Assert.Contains("JANSEN Anna\nThialf\n", text);
            Assert.Contains("continued\n", text);
        }
    }
}
