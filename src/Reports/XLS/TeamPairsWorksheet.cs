/*
 * Builds an Excel worksheet that lists the pairs of a team race, with the FinishingRacer team in
 * the left "f" columns and the CrossingRacer team in the right "c" columns, split by a narrow
 * separator column. Write adds the header block, one block per pair and a page footer; each helper
 * takes its starting row and returns how many rows it wrote, and Write adds that count to the
 * shared Row. DefineColumns sets the column positions, adding the club columns only when HaveClubs
 * is true. The cell writers then look up those positions by key and touch club columns only under
 * the same HaveClubs test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.TeamRaces;
using Vitesse.Lib;
using Vitesse.Options;
using OfficeOpenXml;
using OfficeOpenXml.Style;


namespace Vitesse.Reports.XLS
{
    /// <summary>
    /// A summary worksheet for team pairs (heats race).
    /// </summary>
    class TeamPairsWorksheet : Worksheet
    {
        /// <summary>
        /// Keys into the Columns dictionary; DefineColumns assigns each key its position and width,
        /// and every WriteCell or StyleRange call resolves the key at write time.
        /// </summary>
        private const string colKey_Pair = "Pair";
        private const string colKey_Separator = "Separator";
        private const string colKey_fNumber = "fNumber";
        private const string colKey_fName = "fName";
        private const string colKey_fClub = "fClub";
        private const string colKey_fCountry = "fCountry";
        private const string colKey_fAgeClass = "fAgeClass";
        private const string colKey_cNumber = "cNumber";
        private const string colKey_cName = "cName";
        private const string colKey_cClub = "cClub";
        private const string colKey_cCountry = "cCountry";
        private const string colKey_cAgeClass = "cAgeClass";

        /// <summary>
        /// Gets the <see cref="TeamRace"/> on which this <see cref="TeamPairsWorksheet"/>
        /// reports.
        /// </summary>
        private TeamRace Race { get; set; }

        /// <summary>
        /// A constructor.
        /// </summary>
        /// <param name="package">A <see cref="ExcelPackage"/> containing this
        /// <see cref="TeamPairsWorksheet"/>.</param>
        /// <param name="competition">A <see cref="CompetitionInfo"/> containing information
        /// about the competition associated with this <see cref="TeamPairsWorksheet"/>.</param>
        /// <param name="generated">A time at which this report was generated.</param>
        /// <param name="name">The name of the worksheet.</param>
        /// <param name="race">A <see cref="TeamRace"/> being reported.</param>
        public TeamPairsWorksheet(ExcelPackage package,
            CompetitionInfo competition, string generated, string name,
            TeamRace race)
            : base(package, competition, generated, name)
        {
            this.Race = race;
            // DefineColumns and both writers read this flag, so the club columns exist and are
            // filled only when the participants have clubs.
            HaveClubs = Race.Participants.HaveClubs;
        }

        /// <summary>
        /// Writes the contents of this <see cref="TeamPairsWorksheet"/>.
        /// </summary>
        public override void Write()
        {
            // The base content is written first, so the header starts at whatever row the base
            // left in Row.
            base.Write();

            this.Row += WriteHeader(Row);
            foreach (var pair in Race.Pairs)
            {
                // WritePair always returns 5, so each pair takes a fixed block of five rows
                // whatever the team data.
                this.Row += WritePair(this.Row, pair);
            }
            this.Row += PageFooter(Row);
        }

        /// <summary>
        /// Writes the part of the race page that has the race name
        /// and skater numbers.
        /// </summary>
        /// <param name="row">The row in which to start writing.</param>
        /// <returns>The number of rows written.</returns>
        private int WriteHeader(int row)
        {
            var language = Language.GetInstance();

            // Kept so the return value is the row count. Starting at row r: name at r, date at
            // r+1, group labels at r+3, table headers at r+4, giving 5.
            int startingRow = row;
            // Race name
            WriteCell(row, 1, this.Race.Name);
            StyleCell(row, 1, new CellStyle(
                size: 14,
                bold: true));
            row++;

            // Date
            WriteCell(row, 1, DateFormatter.Date(this.Race.Date));
            // The revised time shares the date row, placed under the crossing-side name column so
            // it lines up with that wide column.
            if (Race.HeatsRevisedTime.HasValue)
            {
                // Heats revised time
                WriteCell(row, Columns[colKey_cName], language["rev"] + ": "
                    + DateFormatter.DayAndMonth(Race.HeatsRevisedTime.Value) + " "
                    + DateFormatter.TimeHM(Race.HeatsRevisedTime.Value));
                StyleCell(row, Columns[colKey_cName], new CellStyle(
                    size: 0,
                    bold: true,
                    color: Color.Red));
            }
            // Skips one blank row between the date line and the table.
            row += 2;

            // Team racers
            WriteCell(row, Columns[colKey_fNumber], language["fs"]);
            WriteCell(row, Columns[colKey_cNumber], language["xs"]);
            row++;

            // Table headers
            WriteCell(row, Columns[colKey_Pair], language["pair"]);
            WriteCell(row, Columns[colKey_fNumber], language["num"]);
            WriteCell(row, Columns[colKey_fName], language["name"]);
            // Club cells are written only when the column was defined, since Columns holds no club
            // keys otherwise.
            if (HaveClubs)
            {
                WriteCell(row, Columns[colKey_fClub], language["org"]);
            }
            WriteCell(row, Columns[colKey_fCountry], language["nat"]);
            WriteCell(row, Columns[colKey_fAgeClass], language["age"]);
            WriteCell(row, Columns[colKey_cNumber], language["num"]);
            WriteCell(row, Columns[colKey_cName], language["name"]);
            if (HaveClubs)
            {
                WriteCell(row, Columns[colKey_cClub], language["org"]);
            }
            WriteCell(row, Columns[colKey_cCountry], language["nat"]);
            WriteCell(row, Columns[colKey_cAgeClass], language["age"]);
            // Shades both the group-label row and the header row, from the Pair column through the
            // last crossing column.
            StyleRange(row - 1, Columns[colKey_Pair].Position, row,
                Columns[colKey_cAgeClass].Position, new CellStyle(
                size: 0,
                bold: true,
                background: Color.LightGray));
            row++;

            return row - startingRow;
        } // WriteHeader

        /// <summary>
        /// Writes a single <see cref="TeamPair"/>.
        /// </summary>
        /// <param name="row">The row in which to start writing.</param>
        /// <param name="pair">The <see cref="TeamPair"/> being reported.</param>
        /// <returns>The number of rows written.</returns>
        private int WritePair(int row, TeamPair pair)
        {
            int startingRow = row;
            // Team row: pair number plus number and name of each team; TeamInfo yields empty
            // strings for a missing team.
            WriteCell(row, Columns[colKey_Pair], pair.Number.ToString());

            // Team info
            var teamInfo = TeamInfo(pair.FinishingRacer.Team);
            WriteCell(row, Columns[colKey_fNumber], teamInfo.Item1);
            WriteCell(row, Columns[colKey_fName], teamInfo.Item2);
            teamInfo = TeamInfo(pair.CrossingRacer.Team);
            WriteCell(row, Columns[colKey_cNumber], teamInfo.Item1);
            WriteCell(row, Columns[colKey_cName], teamInfo.Item2);
            StyleRange(row, Columns[colKey_Pair].Position, row, 
                Columns[colKey_cAgeClass].Position, new CellStyle(
                size: 13, 
                bold: true));
            row++;

            // Skater info
            for (int i = 1; i <= 4; i++)
            {
                // A missing team leaves its half of the row empty, but row still advances below,
                // so the block keeps its five rows.
                if (pair.FinishingRacer.Team != null)
                {
                    // SkaterInfo returns number, name, country, age class, club in that order,
                    // which differs from the column order, so Item5 goes to the club column and
                    // Item3 to country.
                    var skaterInfo = SkaterInfo(pair.FinishingRacer.Team.Skaters[i].Skater);
                    WriteCell(row, Columns[colKey_fNumber], skaterInfo.Item1);
                    // Only the number cell carries the skater's colour pair, so each of the four
                    // positions is told apart by colour.
                    StyleCell(row, Columns[colKey_fNumber], new CellStyle(
                        size: 0,
                        bold: false,
                        color: racerColors[i - 1].Item1,
                        background: racerColors[i - 1].Item2));
                    WriteCell(row, Columns[colKey_fName], skaterInfo.Item2);
                    if (HaveClubs)
                    {
                        WriteCell(row, Columns[colKey_fClub], skaterInfo.Item5);
                    }
                    WriteCell(row, Columns[colKey_fCountry], skaterInfo.Item3);
                    WriteCell(row, Columns[colKey_fAgeClass], skaterInfo.Item4);
                }
                if (pair.CrossingRacer.Team != null)
                {
                    var skaterInfo = SkaterInfo(pair.CrossingRacer.Team.Skaters[i].Skater);
                    WriteCell(row, Columns[colKey_cNumber], skaterInfo.Item1);
                    StyleCell(row, Columns[colKey_cNumber], new CellStyle(
                        size: 0,
                        bold: false,
                        color: racerColors[i - 1].Item1,
                        background: racerColors[i - 1].Item2));
                    WriteCell(row, Columns[colKey_cName], skaterInfo.Item2);
                    if (HaveClubs)
                    {
                        WriteCell(row, Columns[colKey_cClub], skaterInfo.Item5);
                    }
                    WriteCell(row, Columns[colKey_cCountry], skaterInfo.Item3);
                    WriteCell(row, Columns[colKey_cAgeClass], skaterInfo.Item4);
                }

                row++;
            }

            // row now points past the last skater row, so row - 1 puts a thick line under the
            // fourth skater to close the pair block.
            StyleRange(row - 1, Columns[colKey_Pair].Position, row - 1,
                Columns[colKey_cAgeClass].Position, new CellStyle(
                size: 0, 
                bold: false,
                borderBottom: ExcelBorderStyle.Thick));

            return row - startingRow;
        } // WritePair

        /// <summary>
        /// Returns the team number and name as text, or two empty strings for a null team, so
        /// callers can write cells without checking.
        /// </summary>
        private Tuple<string, string> TeamInfo(Team team)
        {
            if (team != null)
            {
                return new Tuple<string, string>(
                    team.Number.ToString(),
                    team.Name);
            }

            return new Tuple<string, string>("", "");
        }

        /// <summary>
        /// Packs the display fields of one racer; a null racer yields five empty strings, leaving
        /// its cells blank.
        /// </summary>
        private Tuple<string, string, string, string, string> SkaterInfo(RaceParticipant skater)
        {
            if (skater != null)
            {
                return new Tuple<string, string, string, string, string>(
                    skater.Participant.RaceNumber.ToString(),
                    skater.Participant.Info.Name,
                    skater.Participant.Info.Country,
                    skater.Participant.AgeClass.Replace("?", ""),
                    skater.Participant.Info.Club);
            }

            return new Tuple<string, string, string, string, string>("", "", "", "", "");
        }

        /// <summary>
        /// The font and background colors for each skater of a team.
        /// </summary>
        Tuple<Color, Color>[] racerColors = new Tuple<Color, Color>[] {
            new Tuple<Color, Color>(Color.Black, Color.White),
            new Tuple<Color, Color>(Color.White, Color.Firebrick),
            new Tuple<Color, Color>(Color.Black, Color.Yellow),
            new Tuple<Color, Color>(Color.White, Color.MediumBlue)};

        /// <summary>
        /// Defines the <see cref="Dictionary{String, ColumnDefinition}"/> named
        /// <see cref="Worksheet.Columns"/>, which associates key names with column
        /// definitions.
        /// </summary>
        protected override void DefineColumns()
        {
            // Base columns are added first, then positions here count up from 1. With clubs: Pair
            // 1, fNumber 2, fName 3, fClub 4, fCountry 5, fAgeClass 6, Separator 7, cNumber 8,
            // cName 9, cClub 10, cCountry 11, cAgeClass 12. Without clubs, cAgeClass ends at 10.
            base.DefineColumns();
            int position = 1;

            Columns.Add(colKey_Pair, new ColumnDefinition(position++, 5));
            Columns.Add(colKey_fNumber, new ColumnDefinition(position++, 5));
            Columns.Add(colKey_fName, new ColumnDefinition(position++, 40));
            if (HaveClubs)
            {
                Columns.Add(colKey_fClub, new ColumnDefinition(position++, 14));
            }
            Columns.Add(colKey_fCountry, new ColumnDefinition(position++, 8));
            Columns.Add(colKey_fAgeClass, new ColumnDefinition(position++, 6));
            // The separator column only gets a width; nothing is written into it, and it visibly
            // splits the two teams.
            Columns.Add(colKey_Separator, new ColumnDefinition(position++, 2.5));
            Columns.Add(colKey_cNumber, new ColumnDefinition(position++, 5));
            Columns.Add(colKey_cName, new ColumnDefinition(position++, 40));
            if (HaveClubs)
            {
                // Same test as the finishing side, so both halves have matching layouts and
                // WriteHeader's shading range ends at cAgeClass in either case.
                Columns.Add(colKey_cClub, new ColumnDefinition(position++, 14));
            }
            Columns.Add(colKey_cCountry, new ColumnDefinition(position++, 8));
            Columns.Add(colKey_cAgeClass, new ColumnDefinition(position++, 6));
        }
    } // TeamPairsWorksheet
}
