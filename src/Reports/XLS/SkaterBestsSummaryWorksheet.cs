/*
 * Writes one summary sheet per gender. It has one row per skater with identity, age class and date
 * of birth, followed by a best-time column for each distance in Distances. Each distance column is
 * keyed by the prefix plus the distance value. DefineColumns, WriteHeader and WriteParticipant
 * walk Distances in the same way and find each column by that key. LastColumn records the final
 * distance column, which bounds both the heading shading and the autofilter.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Collections.Generic;
using System.Drawing;
using Vitesse.Competition.Skaters;
using Vitesse.Data;
using Vitesse.Data.Skaters;
using Vitesse.Lib;
using Vitesse.Options;

namespace Vitesse.Reports.XLS
{
    class SkaterBestsSummaryWorksheet : Worksheet
    {
        private const string colKey_AgeClass = "AgeClass";
        private const string colKey_Club = "Club";
        private const string colKey_Country = "Country";
        private const string colKey_DoB = "DoB";
        private const string colKey_Name = "Name";
        private const string colKey_Number = "Number";
        /// <summary>
        /// Prefix for distance column keys. DistanceKey appends the distance value, so a Distance
        /// of 500 gives "D_500".
        /// </summary>
        private const string colKey_Distance = "D_";

        private ParticipantsView Skaters { get; set; }
        private string Header { get; set; }
        private System.Func<Participant, SkaterBests> GetTimes { get; set; }
        /// <summary>
        /// Enumerated in DefineColumns, WriteHeader and every WriteParticipant call. It must yield
        /// the same distances each time, or keys will be looked up that were never added.
        /// </summary>
        private IEnumerable<RaceDistance> Distances { get; set; }

        /// <summary>
        /// Set only inside the DefineColumns distance loop. Distances must therefore hold at least
        /// one distance before Write and WriteHeader read its Position.
        /// </summary>
        private ColumnDefinition LastColumn { get; set; }

        public SkaterBestsSummaryWorksheet(ExcelPackage package, CompetitionInfo competitionInfo, string generated, string gender, string header, ParticipantsView skaters, System.Func<Participant, SkaterBests> getTimes, IEnumerable<RaceDistance> distances)
            : base(package, competitionInfo, generated, gender)
        {
            Skaters = skaters;
            Header = header;
            GetTimes = getTimes;
            Distances = distances;
            HaveClubs = skaters.HaveClubs;
        }

        private string DistanceKey(RaceDistance d) { return colKey_Distance + d.Distance.ToString(); }

        public override void Write()
        {
            base.Write();
            Row += WriteHeader(Row);
            // WriteHeader ends just after the heading row, so Row - 1 is where the filter begins.
            int firstSkaterRow = Row - 1;

            foreach ( Participant skater in Skaters )
            {
                Row += WriteParticipant( Row, skater );
            }
            // The filter spans from column 1 through the last distance column.
            XLSWorksheet.Cells[firstSkaterRow, 1, Row - 1, LastColumn.Position].AutoFilter = true;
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
            WriteCell(row, Columns[colKey_DoB], lang["dob"]);
            // Each distance column is headed by the distance's short form.
            foreach ( RaceDistance distance in Distances )
            {
                WriteCell(row, Columns[DistanceKey(distance)], distance.ToShortString());
            }
            // Shading reaches the last distance column, so it covers every column added in
            // DefineColumns.
            StyleRange(row, 1, row, LastColumn.Position, new CellStyle(background: ColorTranslator.FromHtml("LightGray")));
            ++row;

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
            // Every "?" is removed from the age class here. The per-distance sheet writes it
            // unchanged.
            WriteCell(row, Columns[colKey_AgeClass], skater.AgeClass.Replace("?", ""));
            WriteCell(row, Columns[colKey_DoB], DateFormatter.Date(skater.Info.DateOfBirth, false));
            // GetTimes is called once per skater, and the same bests are then indexed for each
            // distance.
            SkaterBests bests = GetTimes(skater);

            foreach ( RaceDistance distance in Distances)
            {
                SkaterBest bestTime = bests[distance];
                WriteCell(row, Columns[DistanceKey(distance)], bestTime.Time.TimeXLS);
            }

            return 1;
        }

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
            Columns.Add(colKey_DoB, new ColumnDefinition(col++, 20d));
            foreach ( RaceDistance distance in Distances )
            {
                // Distance columns follow date of birth, each 10 wide. Without clubs, date of
                // birth is column 5 and the distances start at 6, so six distances end at column
                // 11, which becomes LastColumn.
                ColumnDefinition column = new ColumnDefinition(col++, 10d);
                Columns.Add(DistanceKey(distance), column);
                LastColumn = column;
            }
        }
    }
}
