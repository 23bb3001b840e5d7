/*
 * Hosts the pairs page of a team race. It builds a teams grid controller and a pairs grid
 * controller over the same race, and passes each PairTeam request from the teams grid to
 * TeamPairsGridController.TeamAdd. Pressing Delete or Backspace on the race participants grid
 * removes the selected participants. It listens to the race's participant collection so the skater
 * count label is read again after every change.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;

using Vitesse.Competition.Races;
using Vitesse.Competition.Skaters;
using Vitesse.Competition.Races.TeamRaces;

namespace Vitesse.UI.Controllers
{
    internal class TeamRacePairsController: UIController<TeamRacePairs>
    {
        public TeamRace Race { get; private set; }

        public TeamsGridController TeamsController { get; private set; }

        public TeamPairsGridController PairsController { get; private set; }

        public TeamRacePairsController(TeamRacePairs control, TeamRace race)
            : base(control)
        {
            Race = race;
            Race.Participants.CollectionChanged += new NotifyCollectionChangedEventHandler(RaceParticipants_CollectionChanged);

            TeamsController = new TeamsGridController(Control.Teams, race);
            PairsController = new TeamPairsGridController(Control.Pairs, race);

            Control.RaceParticipants.KeyDown += new KeyEventHandler(RaceParticipants_KeyDown);
            TeamsController.PairTeam += new TeamsGridController.PairTeamHandler(Teams_PairTeam);
        }

        /// <summary>
        /// Empty for no participants, "1 skater" for one, and for example "5 skaters" for five.
        /// </summary>
        public string RaceParticipantsCount
        {
            get
            {
                int count = Race.Participants.Count;
                string c = "";

                if (count == 1)
                {
                    c = "1 skater";
                }
                else if (count > 1)
                {
                    c = count.ToString() + " skaters";
                }

                return c;
            }
        }

        private void ParticipantRemove(RaceParticipant participant)
        {
            Race.Participants.Remove(participant);
        }

        private void ParticipantsRemove(IEnumerable<RaceParticipant> participants)
        {
            foreach (RaceParticipant p in participants)
            {
                ParticipantRemove(p);
            }
        }

        private void RaceParticipants_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("RaceParticipantsCount");
        }

        private void RaceParticipants_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                // Marking the event handled stops Delete or Backspace from routing any further.
                e.Handled = true;

                // Selected items are copied into a separate list first, so participants are not
                // removed while the selection is still being enumerated. Items that are not
                // RaceParticipant are skipped.
                List<RaceParticipant> participants = new List<RaceParticipant>();

                foreach (object o in Control.RaceParticipants.SelectedParticipants)
                {
                    if (o is RaceParticipant)
                    {
                        participants.Add((RaceParticipant)o);
                    }
                }

                ParticipantsRemove(participants);
            }
        }

        private void Teams_PairTeam(Team team)
        {
            // A team paired from the teams grid goes into the selected pair cell, or at the end of
            // the pair list when no cell is selected.
            PairsController.TeamAdd(team);
        }
    }
}
