/*
 * Race report setup dialog that writes the races selected in the dialog to JSON start lists
 * through JsonexPairsWriter. The participants flag given at construction is passed to the writer's
 * Save unchanged.
 */
using System.Collections.Generic;

using Vitesse.Export.Json;
using Vitesse.Competition;
using Vitesse.Competition.Races;

namespace Vitesse.UI.Controllers
{
    class JsonexPairsSetupController : RaceReportSetupController
    {
        /// <summary>
        /// Passed as the only argument to JsonexPairsWriter.Save.
        /// </summary>
        bool Participants { get; set; }
        #region Constructor

        public JsonexPairsSetupController(RaceReportSetup window, Competition.Competition competition, IEnumerable<Race> races, bool participants) :
            base(window, competition, races)
        {
            Participants = participants;
        }
        public override string Title
        {
            get
            {
                return "Start Lists (JSON)";
            }
        }
        #endregion // Constructor

        #region Processing
        protected override void Save_Execute(object p)
        {
            // Copies the selection into its own List<Race>, which is what the writer is
            // constructed with.
            List<Race> selected = new List<Race>();
            foreach (Race race in Races.SelectedRaces)
            {
                selected.Add(race);
            }

            JsonexPairsWriter jsonWriter = new JsonexPairsWriter(Competition, selected);
            jsonWriter.Save(Participants);
        }
        #endregion // Processing
    }
}
