/*
 * Controller for the mass-start draw control. It keeps the race, creates a
 * MassStartDrawGridController for the control's Draw element, keeps a skater-count text current
 * and lets the Delete key remove selected race participants. Every change to Race.Participants,
 * whether from a key press here or from elsewhere, raises a property change for
 * RaceParticipantsCount so that bound text refreshes.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;

using Vitesse.UI;
using Vitesse.UI.Controllers.BackingData;
using Vitesse.Competition.Skaters;
using Vitesse.Competition.Races.MassStart;
using Vitesse.Competition.Races;

namespace Vitesse.UI.Controllers
{
    internal class MassStartDrawController : UIController<MassStartDraw>
    {
        public MassStartRace Race { get; private set; }
        public MassStartDrawGridController DrawController { get; private set; }

        public MassStartDrawController(MassStartDraw control, MassStartRace race) :
            base(control)
        {
            Race = race;

            // This subscription is what makes RaceParticipantsCount refresh when participants are
            // added or removed.
            Race.Participants.CollectionChanged += RaceParticipants_CollectionChanged;

            DrawController = new MassStartDrawGridController(Control.Draw, race);

            Control.RaceParticipants.KeyDown += RaceParticipants_KeyDown;
        }

        public string RaceParticipantsCount
        {
            get
            {
                int count = Race.Participants.Count;
                // For example, 0 participants gives an empty string, 1 gives "1 skater" and 5
                // gives "5 skaters".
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

        #region Participants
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
        #endregion // Participants

        #region Events
        private void RaceParticipants_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("RaceParticipantsCount");
        }
        #endregion // Events

        #region Grid
        private void RaceParticipants_KeyDown(object sender, KeyEventArgs e)
        {
            if (KeyActions.IsDelete(e.Key))
            {
                // Marking the event handled stops later handlers from also processing the Delete
                // key.
                e.Handled = true;
                // Removing the participants will remove them from the selection list
                List<RaceParticipant> selected = new List<RaceParticipant>();
                foreach (object obj in Control.RaceParticipants.SelectedParticipants)
                {
                    // Only RaceParticipant items are collected; any other selected object is
                    // skipped.
                    if (obj is RaceParticipant)
                    {
                        selected.Add((RaceParticipant)obj);
                    }
                }

                ParticipantsRemove(selected);
            }
        }
        #endregion // Grid
    }
}
