/*
 * Hosts the participants page of a team race. A participant selector lists the available skaters,
 * and participants chosen there or dropped onto the race grid are added to Race.Participants.
 * Delete or Backspace on the race grid removes the selected participants. Changes to the race's
 * type are passed on to the selector. Each change to the participant collection makes the bound
 * skater count be read again.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;

using Vitesse.Data;
using Vitesse.Competition.Races;
using Vitesse.Competition.Skaters;
using Vitesse.Competition.Races.TeamRaces;

namespace Vitesse.UI.Controllers
{
    internal class TeamRaceParticipantsController: UIController<TeamRaceParticipants>
    {
        public TeamRace Race { get; private set; }

        public ParticipantSelectorController ParticipantsController { get; private set; }

        public TeamRaceParticipantsController(TeamRaceParticipants control, TeamRace race)
            : base(control)
        {
            Race = race;
            Race.TypeChanged += new Race.TypeChangedHandler(Race_TypeChanged);
            Race.Participants.CollectionChanged += new NotifyCollectionChangedEventHandler(RaceParticipants_CollectionChanged);

            // The selector also receives the race. Its ParticipantsSelected event is the route by
            // which chosen participants reach ParticipantsAdd.
            ParticipantsController = new ParticipantSelectorController(Control.AllParticipants, race);
            ParticipantsController.ParticipantsSelected += new ParticipantSelectorController.ParticipantsSelectedHandler(ParticipantsController_ParticipantsSelected);

            Control.RaceParticipants.KeyDown += new KeyEventHandler(RaceParticipants_KeyDown);
            Control.RaceParticipants.ParticipantsDropped += new RaceParticipantsGrid.ParticipantsDroppedHandler(RaceParticipants_ParticipantsDropped);
        }

        private void ParticipantAdd(Participant participant)
        {
            // Adds go straight into the race's collection, whose CollectionChanged event then
            // refreshes RaceParticipantsCount.
            Race.Participants.Add(participant);
        }

        private void ParticipantsAdd(IEnumerable<Participant> participants)
        {
            foreach (Participant p in participants)
            {
                ParticipantAdd(p);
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

        /// <summary>
        /// Empty for no participants, "1 skater" for one, and for example "3 skaters" for three.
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

        private void ParticipantsController_ParticipantsSelected(IEnumerable<Participant> participants)
        {
            ParticipantsAdd(participants);
        }

        private void Race_TypeChanged(Race race, Race.TypeChangedEventArgs args)
        {
            // Keeps the selector's RaceType in step with the race, using the new value carried in
            // the event arguments.
            ParticipantsController.RaceType = args.NewValue;
        }

        private void RaceParticipants_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                // Marking the event handled stops the key from routing any further.
                e.Handled = true;

                // The selection is copied into its own list before any removal, and
                // non-RaceParticipant items are skipped.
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

        private void RaceParticipants_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("RaceParticipantsCount");
        }

        private void RaceParticipants_ParticipantsDropped(IEnumerable<object> items)
        {
            // Dropped items may be of any type; only Participant objects are added and the rest
            // are ignored.
            foreach (object o in items)
            {
                if (o is Participant)
                {
                    ParticipantAdd((Participant)o);
                }
            }
        }
    }
}
