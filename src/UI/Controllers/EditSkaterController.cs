using System;
using System.Windows;

using Vitesse.Competition.Skaters;
using Vitesse.Data.Skaters;
using Vitesse.Server;

namespace Vitesse.UI.Controllers
{
    /// <summary>
    /// Editor for an existing participant: edits a copy of its details, number and seed times and
    /// writes them back to the participant on save, so a cancelled editor changes nothing.
    /// </summary>
    class EditSkaterController : SkaterEditorController
    {
        public override string Title { get { return "Edit Skater"; } }

        Participant Participant { get; set; }

        public override uint RaceNumber
        {
            get { return base.RaceNumber; }
            set
            {
                // As for a new skater, a number held by another participant is refused and the
                // field goes back to the previous number.
                var p = Competition.Participants.RaceNumbers.IsNumberAssigned(value);
                if (p != null && p != Participant)
                {
                    MessageBox.Show(
                        "Race number " + value + " already assigned to " + p.Name,
                        "Race Number Unavailable",
                        MessageBoxButton.OK, MessageBoxImage.Hand);

                    OnPropertyChanged("RaceNumber");
                }
                else
                    base.RaceNumber = value;
            }
        }

        public EditSkaterController(SkaterEditor window, Participant participant, Competition.Competition competition)
            : base(window, participant.Male, competition, participant.Info, participant.RaceNumber, participant.SeedTimes, participant.PRs, participant.SBs)
        {
            Participant = participant;
        }

        protected override void Save_Executed(object p)
        {
            Participant.ParticipantInfo info = Participant.Info;
            info.FamilyName = SkaterInfo.FamilyName;
            info.GivenName = SkaterInfo.GivenName;
            info.DateOfBirth = SkaterInfo.DateOfBirth;
            info.Club = SkaterInfo.Club;

            // The participant moves to its new country through the competition's country list.
            if (info.Country != SkaterInfo.Country)
            {
                info.Country = SkaterInfo.Country;
                Participant.Country = Competition.Countries.SkaterReference(Participant);
            }

            CompServer server = CompServer.GetInstance();
            if (Participant.RaceNumber != RaceNumber)
            {
                uint old = Participant.RaceNumber;
                Competition.Participants.RaceNumbers.AssignNumber(Participant, RaceNumber);
                server.SkaterRenumber(new Tuple<uint, uint>(old, Participant.RaceNumber));
            }

            // Seed times with a time, and those the participant had (so a cleared time clears).
            foreach (SkaterBest best in SeedTimes)
            {
                if (best.Time.IsSet || Participant.SeedTimes.Contains(best.Distance))
                    Participant.SeedTimes[best.Distance].Update(best);
            }

            server.SkaterUpdated(Participant);

            base.Save_Executed(p);
        }
    }
}
