/*
 * Builds start lists for several races. Save copies the races selected in the setup window into a
 * list and hands them, with the competition, to StartListsReportWriter.
 */
using System.Collections.Generic;
using Vitesse.Competition;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.PairsRace;
using Vitesse.Competition.Skaters;
using Vitesse.Reports;

namespace Vitesse.UI.Controllers
{
    class PairsReportSetupController : RaceReportSetupController
    {
        //constructor
        public PairsReportSetupController(RaceReportSetup window, Vitesse.Competition.Competition competition, IEnumerable<Race> races)
            :base(window, competition, races)
        {
        }

        //present the title for this report
        public override string Title { get { return ("Start Lists"); } }


        //Save/Print
        protected override void Save_Execute(object p)
        {
            // Copies the current selection into a list in the order SelectedRaces enumerates it.
            List<Race> races = new List<Race>();
            foreach (Race race in Races.SelectedRaces)
            {
                races.Add(race);
            }
            var writer = new StartListsReportWriter(Competition, races);
            // Unlike the single-race print, which asks for PDF, this call passes no format.
            writer.Save();

        }

    }

}
