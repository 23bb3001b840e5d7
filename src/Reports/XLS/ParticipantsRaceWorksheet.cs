/*
 * Builds one seed-times worksheet for a single race. It has a title with the seed-time date range,
 * a skater count and frozen bold grey headings, then one row per participant sorted by seed time.
 * Write runs the header, the participant rows and the footer in that order, advancing the shared
 * Row counter by each writer's returned row count. It then puts an auto filter over the heading
 * row and all data rows. DefineColumns sets up the columns and includes the club column only when
 * the race's participants have clubs.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;
using System.Linq;
using Vitesse.Data;
using Vitesse.Data.Skaters;
using Vitesse.Competition;
using Vitesse.Options;
using Vitesse.Competition.Races.MassStart;
using Vitesse.Competition.Races;
using Vitesse.Lib;

namespace Vitesse.Reports.XLS
{
    class ParticipantsRaceWorksheet : Worksheet
    {
        private Race Race { get; set; }

        public ParticipantsRaceWorksheet(ExcelPackage package,
                                         CompetitionInfo competitionInfo,
                                         string generated,
                                         string name,
                                         Race race) : base(package, competitionInfo, generated, name)
        {
            this.Race = race;
            // Set here because DefineColumns, WriteHeader and WriteParticipant all branch on it.
            this.HaveClubs = this.Race.Participants.HaveClubs;
        }

        public override void Write()
        {
            base.Write();

            this.Row += this.WriteHeader(this.Row);
            // WriteHeader leaves Row on the first data row, so Row - 1 is the heading row, which
            // the auto filter needs as its top row. The filter ends at the last participant row,
            // and with no participants it covers the heading row alone.
            int dataStart = this.Row - 1;

            // Sorted ascending by TimeXLS, the same value written to the Time column, so the
            // lowest seed time comes first. OrderBy is stable, so ties keep their collection
            // order.
            foreach (RaceParticipant skater in this.Race.Participants.OrderBy(p => p.SeedTime.TimeXLS))
            {
                this.Row += this.WriteParticipant(this.Row, skater);
            }

            // set the auto filter
            this.XLSWorksheet.Cells[dataStart, 1,
                                    this.Row - 1, 
                                    this.Columns[ParticipantsRaceWorksheet.colKey_Competition].Position].AutoFilter = true;

            this.Row += this.PageFooter(this.Row);
        }

        /// <summary>
        /// Starting at row r, it writes the title at r, the count at r+1 and the headings at r+2,
        /// and returns 3.
        /// </summary>
        private int WriteHeader(int row)
        {
            Language language = Language.GetInstance();

            int headerStart = row;

            // The title shows the competition's configured seed-time window, from its start date
            // to its end date.
            string seedTimeDateRange = DateFormatter.Dates(this.Race.Competition.SeedTimesConfig.StartDate, this.Race.Competition.SeedTimesConfig.EndDate);
            this.WriteCell(row, 1, $"{this.Race.Name} - {language["seeds"]} ({seedTimeDateRange})");
            this.StyleCell(row,
                           1,
                           new CellStyle(size: 14f,
                                         bold: true));
            // The count row uses the plural key only when Count is above 1, so 1 and 0 both take
            // the singular.
            row++;

            // number of skaters
            this.WriteCell(row, 1, this.Race.Participants.Count.ToString() + " " + (this.Race.Participants.Count > 1 ? language["skaters"] : language["skater"]));
            row++;

            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Number],       language["num"]);
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Name],         language["name"]);
            if (this.HaveClubs)
            {
                this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Club],         language["org"]);
            }
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Country],      language["nat"]);
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_AgeClass],     language["age"]);
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Time],         language["time"]);
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Location],     language["location"]);
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Date],         language["date"]);
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Competition],  language["comp"]);

            // The style starts at column 1, which is Number, and ends at Competition, the last
            // defined column.
            this.StyleRange(row, 
                            1, 
                            row, 
                            this.Columns[ParticipantsRaceWorksheet.colKey_Competition].Position,
                            new CellStyle(0f, true, null, Color.LightGray));
            row++;

            // row now points at the first data row, so freezing there keeps the title, count and
            // headings in view while scrolling. Passing column 1 freezes no columns.
            this.XLSWorksheet.View.FreezePanes(row, 1);

            return row - headerStart;
        }

        /// <summary>
        /// Writes one participant on a single row and returns 1. The race's seed distance selects
        /// which of the skater's best times fills Time, Location, Date and Competition.
        /// </summary>
        private int WriteParticipant(int row, RaceParticipant skater)
        {
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Number],       skater.Participant.RaceNumber);
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Name],         skater.Participant.Info.Name);
            if (this.HaveClubs)
            {
                this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Club],      skater.Participant.Info.Club);
            }
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Country],   skater.Participant.Info.Country);
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_AgeClass],  skater.Participant.AgeClass);

            SkaterBest bestTime = skater.Participant.SeedTimes[this.Race.SeedDistance];
            // The raw TimeXLS value is written here, matching the sort key used in Write.
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Time],         bestTime.Time.TimeXLS);
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Location],    bestTime.Location);
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Date],         DateFormatter.Date(bestTime.Date));
            this.WriteCell(row, this.Columns[ParticipantsRaceWorksheet.colKey_Competition],  bestTime.CompetitionName);

            return 1;
        }

        /// <summary>
        /// Positions run from 1 to 9 with clubs and from 1 to 8 without. Competition is always
        /// last, which the header style and the auto filter range depend on.
        /// </summary>
        protected override void DefineColumns()
        {
            base.DefineColumns();

            int pos = 1;
            this.Columns.Add(ParticipantsRaceWorksheet.colKey_Number,      new ColumnDefinition(pos++,   5.0));
            this.Columns.Add(ParticipantsRaceWorksheet.colKey_Name,        new ColumnDefinition(pos++,  40.0));
            if (this.HaveClubs)
            {
                this.Columns.Add(ParticipantsRaceWorksheet.colKey_Club,    new ColumnDefinition(pos++,  14.0));
            }
            this.Columns.Add(ParticipantsRaceWorksheet.colKey_Country,     new ColumnDefinition(pos++,   8.0));
            this.Columns.Add(ParticipantsRaceWorksheet.colKey_AgeClass,    new ColumnDefinition(pos++,   6.0));
            this.Columns.Add(ParticipantsRaceWorksheet.colKey_Time,        new ColumnDefinition(pos++,  10.0));
            this.Columns.Add(ParticipantsRaceWorksheet.colKey_Location,    new ColumnDefinition(pos++,  30.0));
            this.Columns.Add(ParticipantsRaceWorksheet.colKey_Date,        new ColumnDefinition(pos++,  20.0));
            this.Columns.Add(ParticipantsRaceWorksheet.colKey_Competition, new ColumnDefinition(pos++,  30.0));
        }

        private const string colKey_Number = "Number";
        private const string colKey_Name = "Name";
        private const string colKey_Club = "Club";
        private const string colKey_Country = "Country";
        private const string colKey_AgeClass = "AgeClass";
        private const string colKey_Time = "Time";
        private const string colKey_Location = "Location";
        private const string colKey_Date = "Date";
        private const string colKey_Competition = "Competition";
    }
}
