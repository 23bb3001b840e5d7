/*
 * Writes one worksheet listing a mass-start race's start positions. Below the base page header it
 * writes the race title and date, a grey column-header row, one bordered row per start position,
 * and then the footer text. The column layout comes from DefineColumns, which the base Write
 * calls, and it includes the club column only when HaveClubs is true. Each write helper returns
 * the number of rows it used, and Write adds that number to Row.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Drawing;
using Vitesse.Lib;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.MassStart;
using Vitesse.Options;

namespace Vitesse.Reports.XLS
{
    class MassStartWorksheet : Worksheet
    {
        /// <summary>
        /// These are keys into Columns. The club key is looked up only under HaveClubs, the same
        /// condition under which DefineColumns adds it.
        /// </summary>
        const string colKey_AgeClass = "AgeClass";
        const string colKey_Club = "Club";
        const string colKey_Country = "Country";
        const string colKey_Helmet = "Helmet";
        const string colKey_Name = "Name";
        const string colKey_Number = "Number";
        const string colKey_Position = "Position";


        private MassStartRace Race { get; set; }

        public MassStartWorksheet(ExcelPackage package, CompetitionInfo competition, string generated, string name, MassStartRace race) :
            base(package, competition, generated, name) 
        { 
            Race = race;
            // HaveClubs must be set here, before Write, because base.Write calls DefineColumns,
            // which reads it. The setter also forces false when the ShowClubs preference is off.
            HaveClubs = Race.Participants.HaveClubs;
        }

        public override void Write()
        {
            base.Write();

            Row += WriteHeader(Row);

            foreach (var position in Race.StartPositions)
            {
                Row += WritePosition(Row, position);
            }
            
            Row += PageFooter(Row);
        }

        /// <summary>
        /// Uses four rows: the title, the date, a blank spacer, and the column headers.
        /// </summary>
        private int WriteHeader(int row)
        {
            var language = Language.GetInstance();

            int rowStart = row;

            WriteCell(row, 1, Race.Name);
            StyleCell(row, 1, new CellStyle(14, true));
            row++;

            WriteCell(row, 1, DateFormatter.Date(Race.Date));

            // Revised time
            if (Race.HeatsRevisedTime != null)
            {
                // The revised time shares the date row but sits in the Name column, which is
                // column 4 whether clubs are shown or not.
                WriteCell(row, Columns[colKey_Name], language["rev"] + ": " + DateFormatter.DayAndMonth((DateTime)Race.HeatsRevisedTime, true) + " " + DateFormatter.TimeHM((DateTime)Race.HeatsRevisedTime));
                StyleCell(row, Columns[colKey_Name], new CellStyle(bold: true, color: Color.Red));
            }

            row+=2;

            // Header
            WriteCell(row, Columns[colKey_Position], language["pos"]);
            WriteCell(row, Columns[colKey_Helmet], language["helm"]);
            WriteCell(row, Columns[colKey_Number], language["num"]);
            WriteCell(row, Columns[colKey_Name], language["name"]);

            if (HaveClubs)
                WriteCell(row, Columns[colKey_Club], language["org"]);

            WriteCell(row, Columns[colKey_Country], language["nat"]);
            WriteCell(row, Columns[colKey_AgeClass], language["age"]);

            // The grey band runs from the Position column to the AgeClass column, which are the
            // first and last columns, so it covers the club column only when that column exists.
            StyleRange(row, Columns[colKey_Position].Position, row, Columns[colKey_AgeClass].Position, new CellStyle(bold: true, background: Color.LightGray));

            row++;

            return row - rowStart;
        }

       

        /// <summary>
        /// Always uses one row. A position whose racer has no skater still gets its number, helmet
        /// and bottom border, with blank skater cells.
        /// </summary>
        private int WritePosition(int row, StartPosition position)
        {
            int rowStart = row;

            WriteCell(row, Columns[colKey_Position], position.Number.ToString());
            WriteCell(row, Columns[colKey_Helmet], position.Racer.Helmet.ToString());

            var skaterInfo = SkaterInfo(position.Racer.Skater);

            WriteCell(row, Columns[colKey_Number], skaterInfo.Item1);
            WriteCell(row, Columns[colKey_Name], skaterInfo.Item2);

            if (HaveClubs)
                WriteCell(row, Columns[colKey_Club], skaterInfo.Item5);

            WriteCell(row, Columns[colKey_Country], skaterInfo.Item3);
            WriteCell(row, Columns[colKey_AgeClass], skaterInfo.Item4);

            StyleRange(row, Columns[colKey_Position].Position, row, Columns[colKey_AgeClass].Position, new CellStyle(borderBottom: ExcelBorderStyle.Thin));

            row++;

            return row - rowStart;
        }

        /// <summary>
        /// The tuple order is number, name, country, age class, club, which is why callers read the
        /// club from Item5. Any '?' is removed from the age class, so "A?" becomes "A".
        /// </summary>
        private Tuple<string, string, string, string, string> SkaterInfo(RaceParticipant skater)
        {
            if (skater != null)
                return new Tuple<string, string, string, string, string>(
                    skater.Participant.RaceNumber.ToString(),
                    skater.Participant.Info.Name,
                    skater.Participant.Info.Country,
                    skater.Participant.AgeClass.Replace("?", ""),
                    skater.Participant.Info.Club);

            return new Tuple<string, string, string, string, string>("", "", "", "", "");
        }

        /// <summary>
        /// Columns are numbered from 1 in the order they are added. With clubs, Position through
        /// AgeClass are 1 to 7; without clubs, Country and AgeClass move to 5 and 6.
        /// </summary>
        protected override void DefineColumns()
        {
            base.DefineColumns();

            int position = 1;

            Columns.Add(colKey_Position, new ColumnDefinition(position++, 7.5));
            Columns.Add(colKey_Helmet, new ColumnDefinition(position++, 7.5));
            Columns.Add(colKey_Number, new ColumnDefinition(position++, 5));
            Columns.Add(colKey_Name, new ColumnDefinition(position++, 40));

            if (HaveClubs)
                Columns.Add(colKey_Club, new ColumnDefinition(position++, 14));

            Columns.Add(colKey_Country, new ColumnDefinition(position++, 8));
            Columns.Add(colKey_AgeClass, new ColumnDefinition(position++, 6));
        }
    }
}
