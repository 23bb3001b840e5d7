/*
 * Builds a worksheet listing the pairs of a pairs race. It has a title block, a grey
 * column-heading row, then two rows per pair, with the inner racer above the outer racer. Write
 * drives the sequence: each writer takes the current row and returns how many rows it used, and
 * Write adds that to the shared Row counter. DefineColumns sets up the columns according to
 * HaveClubs, so the club column exists, and is written, only when the race's participants have
 * clubs. The pair's Quad flag chooses the lane labels and the lane cell colours.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;
using System;
using Vitesse.Data;
using Vitesse.Competition;
using Vitesse.Options;
using Vitesse.Competition.Races.PairsRace;
using Vitesse.Competition.Races;
using Vitesse.Lib;

namespace Vitesse.Reports.XLS
{
    class PairsWorksheet : Worksheet
    {
        private PairsRace Race { get; set; }

        public PairsWorksheet(ExcelPackage package,
                              CompetitionInfo competition,
                              string generated,
                              string name,
                              PairsRace race) : base(package, competition, generated, name)
        {
            this.Race = race;
            // HaveClubs is read by DefineColumns, WriteHeader and WritePair, so it must hold the
            // race's value before any of them run.
            this.HaveClubs = this.Race.Participants.HaveClubs;
        }

        public override void Write()
        {
            // The base Write runs first, and the header then starts at the current Row.
            base.Write();

            this.Row += this.WriteHeader(this.Row);

            // Pairs are written in the order the race holds them, and each pair takes two rows.
            foreach(Pair pair in this.Race.Pairs)
            {
                this.Row += this.WritePair(this.Row, 
                                           pair);
            }

            this.Row += this.PageFooter(this.Row);
        }

        /// <summary>
        /// Writes the title, the date row and the column headings, and returns the number of rows
        /// used. Starting at row r, the title goes at r, the date at r+1, a blank row at r+2 and
        /// the headings at r+3, so it returns 4.
        /// </summary>
        private int WriteHeader(int row)
        {
            Language language = Language.GetInstance();

            int headerStart = row;

            this.WriteCell(row, 1, this.Race.Name);
            this.StyleCell(row, 
                           1,
                           new CellStyle(size: 14f, 
                                         bold: true));
            row++;

            this.WriteCell(row, 1, DateFormatter.Date(this.Race.Date));

            // When the heats have a revised time, a bold red note with day, month and
            // hours:minutes goes on the date row under the Name column.
            if (this.Race.HeatsRevisedTime.HasValue)
            {
                this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Name], $"{language["rev"]}: {DateFormatter.DayAndMonth(this.Race.HeatsRevisedTime.Value, true)} {DateFormatter.TimeHM(this.Race.HeatsRevisedTime.Value)}");
                this.StyleCell(row,
                               this.Columns[PairsWorksheet.colKey_Name],
                               new CellStyle(0f,
                                             true,
                                             Color.Red));
            }
            
            // Skips one row so that a blank line separates the date from the headings.
            row += 2;

            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Pair], language["pair"]);
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Lane], language["lane"]);
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Number], language["num"]);
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Name],  language["name"]);
            // The Club heading is written only when that column was defined, because Columns has
            // no Club key otherwise.
            if (this.HaveClubs)
            {
                this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Club],  language["org"]);
            }
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Country], language["nat"]);
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_AgeClass], language["age"]);

            // The bold grey style spans from the Pair column to the AgeClass column, which is the
            // last column whether or not Club is present.
            this.StyleRange(row, 
                            this.Columns[PairsWorksheet.colKey_Pair].Position, 
                            row, 
                            this.Columns[PairsWorksheet.colKey_AgeClass].Position,
                            new CellStyle(0f, true, null, Color.LightGray));

            row++;

            return row - headerStart;
        }

        /// <summary>
        /// Writes one pair over two rows and returns 2. The first row holds the pair number and the
        /// inner racer, and the second holds the outer racer with no pair number.
        /// </summary>
        private int WritePair(int row,
                              Pair pair)
        {
            int pairStart = row;

            this.WriteCell(row, 
                           this.Columns[PairsWorksheet.colKey_Pair],
                           pair.Number.ToString());
            
            // SkaterInfo's tuple is Item1 number, Item2 name, Item3 country, Item4 age class and
            // Item5 club, so the items are not in column order and Item5 is written before Item3.
            Tuple<String, String, String,String, String> rowData = this.SkaterInfo(pair.InnerRacer.Skater);
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Lane],         this.InnerLane(pair));
            this.StyleCell(row, this.Columns[PairsWorksheet.colKey_Lane],         this.InnerStyle(pair));
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Number],       rowData.Item1);
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Name],         rowData.Item2);
            if (this.HaveClubs)
            {
                this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Club],         rowData.Item5);
            }
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Country],      rowData.Item3);
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_AgeClass],     rowData.Item4);

            row++;

            // rowData is reused for the outer racer. An empty lane yields empty strings but still
            // gets its lane label and colour.
            rowData = this.SkaterInfo(pair.OuterRacer.Skater);
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Lane],         this.OuterLane(pair));
            this.StyleCell(row, this.Columns[PairsWorksheet.colKey_Lane],         this.OuterStyle(pair));
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Number],       rowData.Item1);
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Name],         rowData.Item2);
            if (this.HaveClubs)
            {
               this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Club],         rowData.Item5);
            }
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_Country],      rowData.Item3);
            this.WriteCell(row, this.Columns[PairsWorksheet.colKey_AgeClass],     rowData.Item4);

            // The bottom border under the pair's second row separates the pairs: a hair line after
            // a QuadPair1 pair, and a medium dash-dot line after any other pair, QuadPair2
            // included.
            this.StyleRange(pairStart, 
                            this.Columns[PairsWorksheet.colKey_Pair].Position, 
                            row, 
                            this.Columns[PairsWorksheet.colKey_AgeClass].Position,
                            new CellStyle(borderBottom: pair.Quad == Pair.QuadFlag.QuadPair1 ? ExcelBorderStyle.Hair : ExcelBorderStyle.MediumDashDot));
            row++;

            return row - pairStart;
        }


        /// <summary>
        /// Lane labels come from Language keys chosen by Quad, and the default case covers every
        /// pair flagged neither QuadPair1 nor QuadPair2.
        /// </summary>
        private string InnerLane(Pair pair)
        {
            Language language = Language.GetInstance();

            switch(pair.Quad)
            {
                case Pair.QuadFlag.QuadPair1:
                    return language["W"];
                case Pair.QuadFlag.QuadPair2:
                    return language["Y"];
                default:
                    return language["I"];
            }
        }

        /// <summary>
        /// Mirrors InnerLane with a separate key for each Quad case, so a pair's two rows never
        /// share a lane label.
        /// </summary>
        private string OuterLane(Pair pair)
        {
            Language language = Language.GetInstance();

            switch (pair.Quad)
            {
                case Pair.QuadFlag.QuadPair1:
                    return language["R"];
                case Pair.QuadFlag.QuadPair2:
                    return language["B"];
                default:
                    return language["O"];
            }
        }

        /// <summary>
        /// Centred lane cell that uses Color.Yellow for QuadPair2 and Color.White for every other
        /// pair.
        /// </summary>
        private CellStyle InnerStyle(Pair pair)
        {
            if(pair.Quad == Pair.QuadFlag.QuadPair2)
            {
                return new CellStyle(0f, false, null, Color.Yellow, null, null, null, null, ExcelHorizontalAlignment.Center);
            }
            else
            {
                return new CellStyle(0f, false, null, Color.White, null, null, null, null, ExcelHorizontalAlignment.Center);
            }

        }

        /// <summary>
        /// Both outer styles are centred and pass Color.White, paired with Color.MediumBlue for
        /// QuadPair2 or Color.Firebrick otherwise, so the outer cell never matches the inner one of
        /// the same pair.
        /// </summary>
        private CellStyle OuterStyle(Pair pair)
        {
            if (pair.Quad == Pair.QuadFlag.QuadPair2)
            {
                return new CellStyle(0f, false, Color.White, Color.MediumBlue, null, null, null, null, ExcelHorizontalAlignment.Center);
            }
            else
            {
                return new CellStyle(0f, false, Color.White, Color.Firebrick, null, null, null, null, ExcelHorizontalAlignment.Center);
            }
        }

        /// <summary>
        /// Flattens a racer into the five text fields that WritePair needs. A null racer gives five
        /// empty strings, so an unfilled lane writes blanks instead of failing. Any "?" in the age
        /// class is removed, so "A?" becomes "A".
        /// </summary>
        private Tuple<String, String, String,String, String> SkaterInfo(RaceParticipant skater)
        {
            if (skater != null)
            {
                return new Tuple<String, String, String,string, String>(skater.Participant.RaceNumber.ToString(), 
                                                          skater.Participant.Info.Name,
                                                          skater.Participant.Info.Country, 
                                                          skater.Participant.AgeClass.Replace("?", ""), 
                                                          skater.Participant.Info.Club);
            }
            else
            {
                return new Tuple<String, String, String, String, string>("", "", "", "", "");
            }
        }

        /// <summary>
        /// Positions are handed out in sequence, so leaving out Club shifts the later columns left:
        /// with clubs Country is 6 and AgeClass is 7, and without them they are 5 and 6.
        /// </summary>
        protected override void DefineColumns()
        {
            base.DefineColumns();

            int pos = 1;
            this.Columns.Add(PairsWorksheet.colKey_Pair,     new ColumnDefinition(pos++,   5.0));
            this.Columns.Add(PairsWorksheet.colKey_Lane,     new ColumnDefinition(pos++,   5.0));
            this.Columns.Add(PairsWorksheet.colKey_Number,   new ColumnDefinition(pos++,   5.0));
            this.Columns.Add(PairsWorksheet.colKey_Name,     new ColumnDefinition(pos++,  40.0));
            if (this.HaveClubs)
            {
                this.Columns.Add(PairsWorksheet.colKey_Club,     new ColumnDefinition(pos++,  14.0));
            }
            this.Columns.Add(PairsWorksheet.colKey_Country,  new ColumnDefinition(pos++,   8.0));
            this.Columns.Add(PairsWorksheet.colKey_AgeClass, new ColumnDefinition(pos++,   6.0));
        }

        /// <summary>
        /// Keys into Columns for this sheet's layout. WriteCell and StyleRange look positions up
        /// through them.
        /// </summary>
        private const string colKey_Pair = "Pair";
        private const string colKey_Lane = "Lane";
        private const string colKey_Number = "Number";
        private const string colKey_Name = "Name";
        private const string colKey_Club = "Club";
        private const string colKey_Country = "Country";
        private const string colKey_AgeClass = "AgeClass";

  }
}
