/*
 * Produces the participants workbook. It holds a summary sheet for women and one for men when each
 * group is non-empty, followed by one seed-times sheet for each race that has participants.
 * Generate skips the workbook entirely when there are neither women nor men.
 */
using System.IO;
using Vitesse.Options;
using Vitesse.Competition;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Vitesse.Data;



namespace Vitesse.Reports.XLS
{
    class ParticipantsReport : Report
    {
        private Competition.Competition Competition { get; set; }

        public ParticipantsReport(FileInfo outFile, Competition.Competition competition) : base(outFile, new CompetitionInfo(competition))
        {
            this.Competition = competition;
        }

        public override void Generate()
        {
            // With no skaters in either group, base.Generate is not called.
            if(this.Competition.Participants.Ladies.Count > 0 || this.Competition.Participants.Men.Count > 0)
            {
                base.Generate();
            }
        }

        protected override void WriteSpreadsheet()
        {
            this.Package.Workbook.Properties.Title = "Participants";

            Language language = Language.GetInstance();

            if (this.Competition.Participants.Ladies.Count > 0)
            {
                ParticipantsSummaryWorksheet ladiesSummary = new ParticipantsSummaryWorksheet(this.Package, this.CompetitionInfo, this.Generated, language["women"], this.Competition.Participants.Ladies, this.Competition.Races);
                ladiesSummary.Write();
            }

            if (this.Competition.Participants.Men.Count > 0)
            {
                ParticipantsSummaryWorksheet menSummary = new ParticipantsSummaryWorksheet(this.Package, this.CompetitionInfo, this.Generated, language["men"], this.Competition.Participants.Men, this.Competition.Races);
                menSummary.Write();
            }

            if(this.Competition.Races.Count > 0)
            {
                // num counts only the sheets actually written, so empty races leave no gap. Races
                // A (3 skaters), B (0) and C (2) become sheets "1. A" and "2. C".
                int num = 1;
                foreach(Competition.Races.Race race in this.Competition.Races)
                {
                    if (race.Participants.Count > 0)
                    {
                        ParticipantsRaceWorksheet raceworksheet = new ParticipantsRaceWorksheet(this.Package, this.CompetitionInfo, this.Generated, $"{num.ToString()}. {race.Name}", race);
                        raceworksheet.Write();
                        num++;
                    }
                }
            }
        }
    }
}
