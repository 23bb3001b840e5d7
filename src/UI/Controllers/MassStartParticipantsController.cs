/*
 * Controller for choosing the participants of a mass-start race. A ParticipantSelectorController
 * over the full list feeds its selections into Race.Participants. Items dropped onto the race list
 * are added as well, and the Delete key removes the selected race participants. Race type changes
 * are passed on to the selector. Each change to Race.Participants raises a property change for the
 * skater-count text. The race collection is added to with Participant objects but removed from
 * with RaceParticipant objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Collections.Specialized;

using System.Windows.Input;

using Vitesse.UI;
using Vitesse.UI.Controllers.BackingData;
using Vitesse.Competition.Skaters;
using Vitesse.Competition.Races.MassStart;
using Vitesse.Data.Records;
using Vitesse.Competition.Races;

using Vitesse.Competition;

namespace Vitesse.UI.Controllers
{
    internal class MassStartParticipantsController : UIController<MassStartParticipants>
    {
        #region Construction
        public MassStartRace Race { get; private set; }
        public ParticipantSelectorController ParticipantsController { get; private set; }

        public MassStartParticipantsController(MassStartParticipants control, MassStartRace race) :
            base(control)
        {
            Race = race;
            // Keeps the selector's RaceType in step whenever the race type changes after
            // construction.
            Race.TypeChanged += Race_TypeChanged;
            Race.Participants.CollectionChanged += RaceParticipants_CollectionChanged;

            ParticipantsController = new ParticipantSelectorController(Control.AllParticipants, race);
            // Whatever the selector reports as selected is added straight to the race.
            ParticipantsController.ParticipantsSelected += ParticipantsController_ParticipantsSelected;

            Control.RaceParticipants.KeyDown += RaceParticipants_KeyDown;
            Control.RaceParticipants.ParticipantsDropped += RaceParticipants_ParticipantsDropped;
        }
        #endregion // Construction

        #region Participants
        private void ParticipantAdd(Participant participant)
        {
            // No check against adding the same participant twice is made here; any such rule
            // belongs to Race.Participants.
            Race.Participants.Add(participant);
        }

        private void ParticipantsAdd(IEnumerable<Participant> participants)
        {
            foreach (Participant participant in participants)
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
            foreach (RaceParticipant participant in participants)
            {
                ParticipantRemove(participant);
            }
        }

        public string RaceParticipantsCount
        {
            get
            {
                int count = Race.Participants.Count;
                // For example, 0 participants gives an empty string, 1 gives "1 skater" and 3
                // gives "3 skaters".
                string plural = "";
                if (count == 1)
                {
                    plural = "1 skater";
                }
                else if (count > 1)
                {
                    plural = count + " skaters";
                }

                return plural;
            }
        }
        #endregion // Participants

        #region Events
        private void ParticipantsController_ParticipantsSelected(IEnumerable<Participant> participants)
        {
            ParticipantsAdd(participants);
        }

        void Race_TypeChanged(Race race, Race.TypeChangedEventArgs args)
        {
            // args.NewValue carries the race's new type.
            ParticipantsController.RaceType = args.NewValue;
        }

        private void RaceParticipants_KeyDown(object sender, KeyEventArgs e)
        {
            if (KeyActions.IsDelete(e.Key))
            {
                // Marking the event handled keeps the Delete key from being processed further by
                // the grid.
                e.Handled = true;
                // Removing the participants will remove them from the selection list
                List<RaceParticipant> selected = new List<RaceParticipant>();
                foreach (object obj in Control.RaceParticipants.SelectedParticipants)
                {
                    // Only RaceParticipant items are collected; other selected objects are
                    // skipped.
                    if (obj is RaceParticipant)
                    {
                        selected.Add((RaceParticipant)obj);
                    }
                }

                ParticipantsRemove(selected);
            }
        }

        private void RaceParticipants_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("RaceParticipantsCount");
        }

        private void RaceParticipants_ParticipantsDropped(IEnumerable<object> items)
        {
            // Dropped items can be of any type; only Participant objects are added, and everything
            // else is ignored.
            foreach (object obj in items)
            {
                if (obj is Participant)
                {
                    ParticipantAdd((Participant)obj);
                }
            }
        }
        #endregion // Events
    }
}
