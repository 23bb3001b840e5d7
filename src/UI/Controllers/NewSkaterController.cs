/*
 * Drives the editor for a new skater. It refuses race numbers already held by another participant
 * and starts the country at the one last saved, or else the first country listed. On save it
 * builds a Participant with a freshly allocated id, adds it and reports it to the competition
 * server.
 */
using System.Linq;
using System.Windows;

using Vitesse.Competition.Skaters;
using Vitesse.Data.Skaters;
using Vitesse.Server;

namespace Vitesse.UI.Controllers
{
    class NewSkaterController : SkaterEditorController
    {
        public override string Title { get { return "New Skater"; } }

        /// <summary>
        /// Static, so it outlives the window: every later new-skater editor starts with the country
        /// of the last skater saved.
        /// </summary>
        static string CountryPrev = null;

        Participants Participants { get; set; }

        public override uint RaceNumber
        {
            get { return base.RaceNumber; }
            set
            {

                var p = Competition.Participants.RaceNumbers.IsNumberAssigned(value);
                if (p != null)
                {
                    MessageBox.Show(
                        "Race number " + value + " already assigned to " + p.Name,
                        "Race Number Unavailable",
                        MessageBoxButton.OK, MessageBoxImage.Hand);

                    // The stored number stays unchanged, and raising the change makes the bound
                    // field show it again instead of the rejected value.
                    OnPropertyChanged("RaceNumber");
                }
                else
                    base.RaceNumber = value;
            }
        }

        public NewSkaterController(SkaterEditor window, bool male, Participants participants)
                        : base(window, male, participants.Competition, null, null, null, null, null)
        {
            Participants = participants;
            if (CountryPrev != null)
                Country = CountryPrev;
            else
            {
                var c = Data.Countries.CountryList.GetInstance().FirstOrDefault();
                if (c != null)
                    Country = c.Abbrev;
            }
        }

        protected override void Save_Executed(object p)
        {
            uint id = Participants.NewSkaterIdAlloc();
            var skater = new Participant(Participants, id, Male, SkaterInfo, RaceNumber);

            foreach (SkaterBest best in SeedTimes)
            {
                // Only distances with a time entered are copied, so empty rows leave the new
                // skater's seed time for that distance untouched.
                if (best.Time.IsSet)
                    skater.SeedTimes[best.Distance].Update(best);
            }

            Participants.Add(skater);

            CountryPrev = Country;

            CompServer.GetInstance().SkaterUpdated(skater);

            base.Save_Executed(p);
        }
    }
}
