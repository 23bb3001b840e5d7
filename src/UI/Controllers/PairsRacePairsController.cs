/*
 * Manages the pairs page of a pairs race setup: it shows how many skaters are in the race, lets
 * the user remove selected skaters with a key press, and passes skaters from the seed groups grid
 * to the pairs grid. The constructor builds both grid controllers on the same race, so they work
 * on shared race state. It also subscribes to changes in Race.Participants, which re-raises the
 * count property whenever the list changes.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.PairsRace;

namespace Vitesse.UI.Controllers
{
    class PairsRacePairsController : UIController<PairsRacePairs>
    {
        public PairsRace Race { get; private set; }
        public SeedGroupsGridController SeedGroupsController { get; private set; }
        public PairsGridController PairsController { get; private set; }

        public PairsRacePairsController(PairsRacePairs control, PairsRace race)
            :base(control)
        {
            Race = race;
            // Any add or remove on the race's participant list refreshes RaceParticipantsCount
            // through this handler.
            Race.Participants.CollectionChanged += RaceParticipants_CollectionChanged;

            SeedGroupsController = new SeedGroupsGridController(Control.SeedGroups, race);
            PairsController = new PairsGridController(Control.Pairs, race);
            
            Control.RaceParticipants.KeyDown += RaceParticipants_KeyDown;
            SeedGroupsController.PairSkater += SeedGroups_PairSkater;

        }

        /// <summary>
        /// Zero participants gives an empty string, one gives "1 skater", and larger counts use the
        /// number, e.g. 3 gives "3 skaters".
        /// </summary>
        public string RaceParticipantsCount
        {
            get
            {
                int count = Race.Participants.Count;
                string display = "";
                if(count == 1)
                {
                    display = "1 skater";
                }
                else if(count > 1)
                {
                    display = count.ToString() + " skaters";
                }
                return display;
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

        private void RaceParticipants_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("RaceParticipantsCount");
        }
        
        /// <summary>
        /// Delete and Backspace both remove the selection; marking the event handled stops the list
        /// from also processing the key.
        /// </summary>
        private void RaceParticipants_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Delete || e.Key == Key.Back)
            {
                e.Handled = true;
                // The selection is copied into a separate list before any removal, so the loop
                // below does not walk the live selection while the race list changes.
                var selected = new List<RaceParticipant>();
                foreach(var p in Control.RaceParticipants.SelectedParticipants)
                {
                    // Selected items that are not RaceParticipant are skipped.
                    if (p is RaceParticipant)
                        selected.Add((RaceParticipant)p);
                }
                ParticipantsRemove(selected);
            }
        }

        /// <summary>
        /// Pairing requests raised by the seed groups grid go straight to the pairs grid
        /// controller.
        /// </summary>
        private void SeedGroups_PairSkater(RaceParticipant skater)
        {
            PairsController.SkaterAdd(skater);
        }


    }
}
