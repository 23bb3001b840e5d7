/*
 * Manages the participants setup view. Assigning a competition cleans up the old ladies and men
 * grid controllers and builds new ones. Skaters chosen in the skater selector are added to that
 * competition's participants, and the last one is shown on its tab. Competition must be set before
 * a selection arrives, since the handler reads its participant list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Vitesse.UI.Controllers
{
    using Competition;
    using Competition.Skaters;

    internal class ParticipantsSetupController : UIController<ParticipantsSetup>
    {
        public Competition Competition
        {
            get { return competition; }
            set 
            {
                // The grids are rebuilt only when SetField reports a real change; assigning the
                // same competition keeps the existing controllers.
                if (SetField(ref competition, value, "Competition"))
                {
                    // GridCleanup runs on the previous controllers before new ones are built over
                    // the same Control.Ladies and Control.Men grids.
                    if (LadiesController != null)
                        LadiesController.GridCleanup();
                    if (MensController != null)
                        MensController.GridCleanup();
                    if (competition != null)
                    {
                        LadiesController = new ParticipantsGridController(Control.Ladies, competition, false);
                        // The boolean pairs false with the ladies grid and true with the men grid.
                        MensController = new ParticipantsGridController(Control.Men, competition, true);
                    }
                    else
                    {
                        LadiesController = null;
                        MensController = null;
                    }
                    // The controller properties are auto properties without notification, so their
                    // change events are raised here by name.
                    OnPropertyChanged("LadiesController");
                    OnPropertyChanged("MensController");
                }
            }
        }
        private Competition competition;

        public SkaterSelectorController SkatersController { get; private set; }
        public ParticipantsGridController LadiesController { get; private set; }
        public ParticipantsGridController MensController { get; private set; }

        public ParticipantsSetupController(ParticipantsSetup control, Competition competition)
            : base(control)
        {
            Competition = competition;

            SkatersController = new SkaterSelectorController(Control.Skaters);
            SkatersController.SkatersSelected += SkatersController_SkatersSelected;
        }

        private void SkatersController_SkatersSelected(IEnumerable<Data.Skaters.SkaterListEntry> skaters)
        {
            Participant participant = null;            
            // A skater already in the competition is looked up by Id instead of being added again,
            // so a repeated selection does not create a second participant.
            foreach (var skater in skaters)
            {
                if (!Competition.Participants.Contains(skater.Id))
                {
                    participant = new Participant(Competition.Participants, skater);
                    Competition.Participants.Add(participant);
                }
                else
                    participant = Competition.Participants[skater.Id];
            }

            // Only the last skater of the selection is shown; selecting three skaters brings up
            // the third on the tab that matches its Male flag.
            ShowParticipant(participant);
        }

        private void ShowParticipant(Participant participant)
        {
            if (participant.Male)
            {
                Control.Tabs.SelectedItem = Control.TabMen;
                MensController.SelectSkater(participant);
            }
            else
            {
                Control.Tabs.SelectedItem = Control.TabLadies;
                LadiesController.SelectSkater(participant);
            }

        }

    }
}
