/*
 * Sets up the seed times report with two distance selectors, one for ladies and one for men. Each
 * is pre-ticked with the standard metric distances raced in the competition for that sex. Save
 * writes the report for whatever is ticked and is enabled only while at least one distance is
 * ticked on either side.
 */
using System.Collections.Generic;
using System.Linq;

using Vitesse.Competition.Races;
using Vitesse.Data;
using Vitesse.Reports;

namespace Vitesse.UI.Controllers
{
    class SeedTimesReportSetupController : UIController<SeedTimesReportSetup>
    {
        public Competition.Competition Competition { get; private set; }

        SeedTimesDistanceSelectorController Ladies { get; set; }

        SeedTimesDistanceSelectorController Men { get; set; }

        public SeedTimesReportSetupController(SeedTimesReportSetup window, Competition.Competition competition) : base(window)
        {
            Competition = competition;

            Ladies = new SeedTimesDistanceSelectorController(window.Ladies, SelectedDistances(false));
            Men = new SeedTimesDistanceSelectorController(window.Men, SelectedDistances(true));

            CommandsBind();
        }

        IEnumerable<RaceDistance> SelectedDistances(bool men)
        {
            // Mixed races count for both sexes; distances outside the standard metric set are
            // ignored, and each distance is listed once.
            Race.RaceType type = (men ? Race.RaceType.Men : Race.RaceType.Ladies);
            List<RaceDistance> distances = new List<RaceDistance>();
            foreach (Race race in Competition.Races)
            {
                if ((race.Type == type || race.Type == Race.RaceType.Mixed)
                    && RaceDistance.StandardMetricDistances.Contains(race.Distance))
                {
                    if (!distances.Contains(race.Distance))
                        distances.Add(race.Distance);
                }
            }
            // When the competition has no matching race, the ladies get 500 to 5000 m, and the men
            // get the same plus 10000 m.
            if (distances.Count == 0)
            {
                distances.Add(RaceDistance.Metric500);
                distances.Add(RaceDistance.Metric1000);
                distances.Add(RaceDistance.Metric1500);
                distances.Add(RaceDistance.Metric3000);
                distances.Add(RaceDistance.Metric5000);
                if (men)
                    distances.Add(RaceDistance.Metric10000);
            }
            return distances;
        }

        #region commands

        public RelayCommand SaveCommand { get; private set; }

        private void CommandsBind()
        {
            SaveCommand = new RelayCommand(Save_Execute, Save_CanExecute);
        }

        private void Save_Execute(object p)
        {
            // Writes the report for the distances ticked in each selector at the moment of saving.
            new SeedTimesReportWriter(Competition, Ladies.Selected, Men.Selected).Save();
        }

        private bool Save_CanExecute(object p)
        {
            // Enabled while either selector has at least one distance ticked.
            return (Ladies.Selected.Count > 0 || Men.Selected.Count > 0);
        }

        #endregion
    }
}
