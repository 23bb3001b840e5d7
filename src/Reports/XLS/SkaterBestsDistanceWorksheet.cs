/*
 * Writes one worksheet listing every skater of one gender with their best time on a single
 * distance, plus where and when it was set. Write runs the base writer, then a title block and
 * column headings, then one row per skater, then puts an autofilter over the heading and skater
 * rows and adds the page footer. DefineColumns, WriteHeader and WriteParticipant all check
 * HaveClubs, so the club column is defined, headed and filled together, and every later column
 * moves one place to the right when it is present.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;
using Vitesse.Competition.Races;
using Vitesse.Competition.Skaters;
using Vitesse.Data;
using Vitesse.Data.Skaters;
using Vitesse.Lib;
using Vitesse.Options;

namespace Vitesse.Reports.XLS
{
    class SkaterBestsDistanceWorksheet : Worksheet
    {
        /// <summary>
        /// Keys into Columns. Each key is read through Columns[...] only after DefineColumns has
        /// added it, and the club key is only read behind a HaveClubs check.
        /// </summary>
        private const string colKey_AgeClass = "AgeClass";
        private const string colKey_Club = "Club";
        private const string colKey_Country = "Country";
        private const string colKey_Date = "Date";
        private const string colKey_Location = "Location";
        private const string colKey_Name = "Name";
        private const string colKey_Number = "Number";
        private const string colKey_Time = "Time";

        private RaceDistance Distance { get; set; }
        private ParticipantsView Skaters { get; set; }
        private string Header { get; set; }
        /// <summary>
        /// Supplied by the caller. Its result is indexed by Distance once for each skater row.
        /// </summary>
        private System.Func<Participant, SkaterBests> GetTimes { get; set; }

        /// <summary>
        /// The sheet name carries the distance, as a workbook holds no two sheets of one name.
        /// </summary>
        public SkaterBestsDistanceWorksheet(ExcelPackage package, CompetitionInfo competitionInfo, string generated, string gender, string header, ParticipantsView skaters, System.Func<Participant, SkaterBests> getTimes, RaceDistance distance)
            : base(package, competitionInfo, generated, gender + " " + distance.ToShortString())
        {
            Skaters = skaters;
            Header = header;
            GetTimes = getTimes;
            Distance = distance;
            // Taken from the skater view, so the club column appears only when these skaters have
            // clubs.
            HaveClubs = skaters.HaveClubs;
        }

        public override void Write()
        {
            base.Write();
            Row += WriteHeader(Row);
            // WriteHeader ends just after the heading row, so Row - 1 is that row. For example, if
            // base.Write leaves Row at 5, the header fills rows 5 to 7, Row becomes 8 and the
            // filter starts on row 7.
            int firstSkaterRow = Row - 1;

            foreach ( Participant skater in Skaters )
            {
                Row += WriteParticipant( Row, skater );
            }
            // Runs from the heading row down to the last skater row, and across to the Date
            // column, which is defined last. With no skaters, Row - 1 is the heading row, so only
            // the headings get filters.
            XLSWorksheet.Cells[firstSkaterRow, 1, Row - 1, Columns[colKey_Date].Position].AutoFilter = true;
            Row += PageFooter(Row);
        }

        private int WriteHeader(int row)
        {
            Language lang = Language.GetInstance();

            int startRow = row;
            WriteCell(row, 1, Name + " - " + Header);
            StyleCell(row, 1, new CellStyle(14));
            ++row;

            // The singular form is used only for exactly one skater. Zero also takes the plural.
            WriteCell(row, 1, Skaters.Count.ToString() + " " + (Skaters.Count > 1 ? lang["skaters"] : lang["skater"]));
            ++row;

            WriteCell(row, Columns[colKey_Number], lang["num"]);
            WriteCell(row, Columns[colKey_Name], lang["name"]);
            if ( HaveClubs )
            {
                WriteCell(row, Columns[colKey_Club], lang["org"]);
            }
            WriteCell(row, Columns[colKey_Country], lang["nat"]);
            WriteCell(row, Columns[colKey_AgeClass], lang["age"]);
            WriteCell(row, Columns[colKey_Time], lang["time"]);
            WriteCell(row, Columns[colKey_Location], lang["location"]);
            WriteCell(row, Columns[colKey_Date], lang["date"]);
            // Shades from column 1 to the Date column, the last one defined, whether or not the
            // club column exists.
            StyleRange(row, 1, row, Columns[colKey_Date].Position, new CellStyle(background: ColorTranslator.FromHtml("LightGray")));
            ++row;

            // Here row is the first skater row, so the title, count and heading rows stay in view
            // while scrolling. Column 1 means no columns are frozen.
            XLSWorksheet.View.FreezePanes(row,1);

            // Always 3 rows: title, skater count and headings.
            return row - startRow;
        }

        private int WriteParticipant( int row, Participant skater )
        {
            WriteCell(row, Columns[colKey_Number], skater.RaceNumber);
            WriteCell(row, Columns[colKey_Name], skater.Info.Name);
            if ( HaveClubs)
            {
                WriteCell(row, Columns[colKey_Club], skater.Info.Club);
            }
            WriteCell(row, Columns[colKey_Country], skater.Info.Country);
            WriteCell(row, Columns[colKey_AgeClass], skater.AgeClass);

            // The bests returned by GetTimes are indexed by this sheet's distance. Time, location
            // and date all come from that one record.
            SkaterBest bestTime = GetTimes(skater)[Distance];
            WriteCell(row, Columns[colKey_Time], bestTime.Time.TimeXLS);
            WriteCell(row, Columns[colKey_Location], bestTime.Location);
            WriteCell(row, Columns[colKey_Date], DateFormatter.Date(bestTime.Date, false));

            // Each skater takes exactly one row, which Write adds to Row.
            return 1;
        }

        /// <summary>
        /// Columns are numbered from 1 in this order. Without clubs, Country is column 3 and Date
        /// is column 7. With clubs, Country moves to 4 and Date to 8.
        /// </summary>
        protected override void DefineColumns()
        {
            base.DefineColumns();
            int col = 1;
            Columns.Add(colKey_Number, new ColumnDefinition(col++, 5d));
            Columns.Add(colKey_Name, new ColumnDefinition(col++, 40d));
            if ( HaveClubs )
            {
                Columns.Add(colKey_Club, new ColumnDefinition(col++, 14d));
            }
            Columns.Add(colKey_Country, new ColumnDefinition(col++, 8d));
            Columns.Add(colKey_AgeClass, new ColumnDefinition(col++, 6d));
            Columns.Add(colKey_Time, new ColumnDefinition(col++, 10d));
            Columns.Add(colKey_Location, new ColumnDefinition(col++, 30d));
            Columns.Add(colKey_Date, new ColumnDefinition(col++, 20d));
        }
    }
}
