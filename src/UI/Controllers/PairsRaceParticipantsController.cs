/*
 * Manages the participants page of a pairs race setup. Participants chosen in the selector or
 * dragged onto the race list are added to Race.Participants, and Delete or Backspace on that list
 * removes the selected entries. Every change to that collection raises PropertyChanged for
 * RaceParticipantsCount. When the race type changes, the new type is passed to the selector so it
 * follows the race's current type.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.PairsRace;
using Vitesse.Competition.Skaters;

namespace Vitesse.UI.Controllers
{
    class PairsRaceParticipantsController : UIController<PairsRaceParticipants>
    {
        public PairsRace Race { get; private set; }
        public ParticipantSelectorController ParticipantsController { get; private set; }

        public PairsRaceParticipantsController(PairsRaceParticipants control, PairsRace race)
            :base(control)
        {
            Race = race;
            // Keeps the selector's RaceType in step with the race after construction; the handler
            // copies args.NewValue across.
            Race.TypeChanged += Race_TypeChanged;
            Race.Participants.CollectionChanged += RaceParticipants_CollectionChanged;

            // The selector works over the control's full participant list for this race.
            ParticipantsController = new ParticipantSelectorController(Control.AllParticipants, race);

            // Items picked in the selector arrive as a batch and are added one by one through
            // ParticipantsAdd.
            ParticipantsController.ParticipantsSelected += ParticipantsController_ParticipantsSelected;

            Control.RaceParticipants.KeyDown += RaceParticipants_KeyDown;
            Control.RaceParticipants.ParticipantsDropped += RaceParticipants_ParticipantsDropped;
        }

        private void ParticipantAdd(Participant participant)
        {
            Race.Participants.Add(participant);
        }

        /// <summary>
        /// Adds each participant separately, so the count property is refreshed once for each
        /// collection change the race raises.
        /// </summary>
        private void ParticipantsAdd(IEnumerable<Participant> participants)
        {
            foreach(Participant participant in participants)
            {
                ParticipantAdd(participant);
            }
        }

        private void ParticipantRemove(RaceParticipant participant)
        {
            Race.Participants.Remove(participant);
        }

        private void ParticipantsRemove(IEnumerable<RaceParticipant> participants)
        {
            foreach(RaceParticipant participant in participants)
            {
                ParticipantRemove(participant);
            }
        }

        /// <summary>
        /// Formats the count the same way as the pairs page: 0 gives "", 1 gives "1 skater", and 5
        /// gives "5 skaters".
        /// </summary>
        public string RaceParticipantsCount
        {
            get
            {
                int count = Race.Participants.Count;
                string display = "";
                if (count == 1)
                {
                    display = "1 skater";
                }
                else if (count > 1)
                {
                    display = count.ToString() + " skaters";
                }
                return display;
            }

        }

        private void ParticipantsController_ParticipantsSelected(IEnumerable<Participant> participants)
        {
            ParticipantsAdd(participants);
        }

        private void Race_TypeChanged(Race race, Race.TypeChangedEventArgs args)
        {
            ParticipantsController.RaceType = args.NewValue;
        }

        /// <summary>
        /// The selection is collected into a list before any removal, and only RaceParticipant
        /// items are kept; handling the key stops further processing by the list.
        /// </summary>
        private void RaceParticipants_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Delete || e.Key == Key.Back)
            {
                e.Handled = true;
                var selected = new List<RaceParticipant>();
                foreach (var p in Control.RaceParticipants.SelectedParticipants)
                {
                    if (p is RaceParticipant)
                        selected.Add((RaceParticipant)p);
                }
                ParticipantsRemove(selected);
            }
        }

        private void RaceParticipants_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("RaceParticipantsCount");
        }

        /// <summary>
        /// Dropped items have no fixed type, so only Participant items are added. For example, two
        /// participants and one other object dropped together add two skaters.
        /// </summary>
        private void RaceParticipants_ParticipantsDropped(IEnumerable<object> items)
        {
            foreach (var item in items)
            {
                if (item is Participant)
                {
                    ParticipantAdd((Participant)item);
                }
            }
        }

    }
}
