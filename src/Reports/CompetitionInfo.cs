/*
 * Snapshots a competition's name, start-to-end date text and a venue line as display strings, all
 * computed once when the object is built.
 */
using Vitesse.Competition;
using Vitesse.Lib;

namespace Vitesse.Reports
{
    class CompetitionInfo
    {
        public CompetitionInfo(Competition.Competition competition)
        {
            Name = competition.Name;
            Date = DateFormatter.Dates(competition.StartDate, competition.EndDate, false);

            // A blank venue leaves only the location; otherwise the line reads "Venue - Location".
            if (!string.IsNullOrWhiteSpace(competition.Track.Venue))
            {
                Venue = competition.Track.Venue + " - " + competition.Track.Location;
            }
            else
            {
                Venue = competition.Track.Location;
            }
        }

        public string Name { get; private set; }
        public string Date { get; private set; }
        public string Venue { get; private set; }
    }
}
