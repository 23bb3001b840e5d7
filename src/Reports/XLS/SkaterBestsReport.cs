/*
 * Builds a workbook of the skaters' best times for a competition. For each gender that has skaters
 * it writes a summary sheet and then one sheet per distance. The constructor chooses the distance
 * set once: unless prDistOnly is set, any race on a non-PR metric distance switches every sheet
 * from the PR distances to the standard metric distances. Generate skips the whole workbook when
 * the competition has no participants.
 */
using System.IO;
using Vitesse.Competition;
using Vitesse.Competition.Skaters;
using Vitesse.Data;
using Vitesse.Data.Skaters;
using Vitesse.Options;

namespace Vitesse.Reports.XLS
{
    class SkaterBestsReport : Report
    {
        private Competition.Competition Competition { get; set; }
        private string Header { get; set; }
        private System.Func<Participant, SkaterBests> GetTimes { get; set; }
        /// <summary>
        /// Stays at its default false when prDistOnly is true, because CheckNonPRDistances is then
        /// never called.
        /// </summary>
        private bool NonPRDistances { get; set; }
        
        public SkaterBestsReport(FileInfo outFile, Competition.Competition competition, string header, System.Func<Participant, SkaterBests> getTimes, bool prDistOnly = false)
            : base(outFile, new CompetitionInfo(competition))
        {
            Competition = competition;
            Header = header;
            GetTimes = getTimes;
            if ( !prDistOnly)
            {
                CheckNonPRDistances();
            }
        }

        /// <summary>
        /// Stops at the first race whose distance is in the non-PR set. With no races, or none
        /// matching, the flag is false.
        /// </summary>
        private void CheckNonPRDistances()
        {
            foreach ( Competition.Races.Race race in Competition.Races )
            {
                if (RaceDistance.NonPRMetricDistances.Contains(race.Distance))
                {
                    NonPRDistances = true;
                    return;
                }
            }
            NonPRDistances = false;
        }

        public override void Generate()
        {
            // With no participants, base generation is skipped entirely.
            if (Competition.Participants.Count > 0)
            {
                base.Generate();
            }
        }


        protected override void WriteSpreadsheet()
        {
            Language lang = Language.GetInstance();
            Package.Workbook.Properties.Title = Header;
            // Sheets are created in call order: the women's and then the men's summary, then all
            // the women's distance sheets, then all the men's.
            if (Competition.Participants.Ladies.Count > 0)
            {
                new SkaterBestsSummaryWorksheet(this.Package, this.CompetitionInfo, this.Generated, lang["women"], Header, Competition.Participants.Ladies, GetTimes,
                    NonPRDistances ? RaceDistance.StandardMetricDistances : RaceDistance.PRMetricDistances).Write();
            }
            if (Competition.Participants.Men.Count > 0)
            {
                new SkaterBestsSummaryWorksheet(this.Package, this.CompetitionInfo, this.Generated, lang["men"], Header, Competition.Participants.Men, GetTimes,
                    NonPRDistances ? RaceDistance.StandardMetricDistances : RaceDistance.PRMetricDistances).Write();
            }

            // A gender with no skaters gets neither a summary sheet nor any distance sheets.
            if (Competition.Participants.Ladies.Count > 0)
            {
                foreach ( RaceDistance distance in NonPRDistances ? RaceDistance.StandardMetricDistances : RaceDistance.PRMetricDistances )
                {
                    new SkaterBestsDistanceWorksheet(this.Package, this.CompetitionInfo, this.Generated, lang["women"], Header,
                        Competition.Participants.Ladies, GetTimes, distance).Write();
                }
            }
            if (Competition.Participants.Men.Count > 0)
            {
                foreach (RaceDistance distance in NonPRDistances ? RaceDistance.StandardMetricDistances : RaceDistance.PRMetricDistances)
                {
                    new SkaterBestsDistanceWorksheet(this.Package, this.CompetitionInfo, this.Generated, lang["men"], Header,
                        Competition.Participants.Men, GetTimes, distance).Write();
                }
            }

        }
    }
}
