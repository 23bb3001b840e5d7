/*
 * Writes a start-list workbook with one sheet per race that has starters. The sheet type is chosen
 * by the kind of race: pairs, mass start or team race. Sheets are numbered only for races actually
 * written, so skipped races leave no gaps. When no sheet is written, a placeholder sheet is added
 * instead, and Generate does nothing at all when the race list is empty.
 */
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Vitesse.Competition;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.MassStart;
using Vitesse.Competition.Races.PairsRace;
using Vitesse.Competition.Races.TeamRaces;
using Vitesse.Lib;
using Vitesse.Options;

namespace Vitesse.Reports.XLS
{
    class StartListsReport : Report
    {
        private IEnumerable<Race> Races { get; set; }

        public StartListsReport(FileInfo outFile, CompetitionInfo competitionInfo, IEnumerable<Race> races) : base(outFile, competitionInfo)
        {
            Races = races;
        }

        public override void Generate()
        {
            // Count() enumerates the whole sequence just to test for any race.
            if (Races.Count() > 0)
            {
                base.Generate();
            }
        }


        protected override void WriteSpreadsheet()
        {
            Package.Workbook.Properties.Title = "Start Lists";
            int index = 1;

            foreach ( Race race in Races )
            {
                // PairsRace is tested first. A race that matches no branch, or whose pairs or
                // start positions are empty, gets no sheet and does not advance index. For races A
                // (no pairs), B and C, the sheets are "1. B" and "2. C".
                if (race is PairsRace && ((PairsRace)race).Pairs.Count > 0)
                {
                    new PairsWorksheet(Package, CompetitionInfo, Generated, index.ToString() + ". " + race.Name, (PairsRace)race).Write();
                    ++index;
                }
                else if (race is MassStartRace && ((MassStartRace)race).StartPositions.Count > 0  )
                {
                    new MassStartWorksheet(Package, CompetitionInfo, Generated, index.ToString() + ". " + race.Name, (MassStartRace)race).Write();
                    ++index;
                }
                else if (race is TeamRace && ((TeamRace)race).Pairs.Count > 0)
                {
                    new TeamPairsWorksheet(Package, CompetitionInfo, Generated,index.ToString() + ". " + race.Name, (TeamRace)race).Write();
                    ++index;
                }
            }
            // An index still at 1 means no race sheet was written, so the placeholder keeps the
            // workbook from being left without a worksheet.
            if ( index == 1 )
            {
                new PlaceholderWorksheet(Package, CompetitionInfo, Generated).Write();
            }
        }
    }
}
