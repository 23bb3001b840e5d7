/*
 * Lets the user pick participants of a race's competition and pass them on through the
 * ParticipantsSelected event, or open the participant import dialog for that race. The list
 * offered is filtered by race type: Ladies and Men races show that group, any other type shows all
 * participants. Setting RaceType raises a change notice for ParticipantsSource as well, so bound
 * lists reload.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Vitesse.Competition.Skaters;
using Vitesse.Competition.Races;

namespace Vitesse.UI.Controllers
{
    class ParticipantSelectorController : UIController<ParticipantSelector>
    {
        Participants Participants           { get; set; }
        Race         Race                   { get; set; }

        public ParticipantSelectorController(ParticipantSelector control, Race race)
            : base(control)
        {
            // Participants is set before RaceType, because the RaceType setter raises
            // ParticipantsSource, which reads Participants.
            Participants            = race.Competition.Participants;
            RaceType                = race.Type;
            Race                    = race;
            CommandsBind();
        }

        Race.RaceType   raceType;

        public Race.RaceType RaceType
        {
            get { return raceType; }
            set
            {
                // The list notice is raised only when SetField reports an actual change.
                if (SetField(ref raceType, value, "RaceType"))
                {
                    OnPropertyChanged("ParticipantsSource");
                }
            }
        }

        public IParticipantsCollection ParticipantsSource
        {
            get
            {
                switch (raceType)
                {
                case Race.RaceType.Ladies:
                    return Participants.Ladies;
                case Race.RaceType.Men:
                    return Participants.Men;
				default:
					return Participants;
                }
            }
        }

        public RelayCommand ParticipantsSelectedCommand { get; private set; }
        public RelayCommand ImportCommand { get; private set; }

        private void CommandsBind()
        {
            ParticipantsSelectedCommand = new RelayCommand(ParticipantsSelected_Execute);
            ImportCommand = new RelayCommand(Import_Execute);
        }

        private void ParticipantsSelected_Execute(object p)
        {
            // The parameter must be an enumerable of objects, such as a list's selected items;
            // items that are not Participant are skipped.
            IEnumerable<object> selected = (IEnumerable<object>)p;
            List<Participant>   l = new List<Participant>();
            foreach (object o in selected)
            {
                Participant participant = o as Participant;
                if (participant != null)
                {
                    l.Add(participant);
                }
            }
            // An empty or non-participant selection raises no event.
            if (l.Count > 0)
            {
                OnParticipantsSelected(l);
            }
        }

        private void Import_Execute(object p)
        {
            ParticipantImport       win = new ParticipantImport();
            RaceParticipantImportController con = new RaceParticipantImportController(win, Race);
            // The dialog is owned by the window that contains this control.
            win.Owner = Window.GetWindow(Control);
            win.ShowDialog();
        }

        public delegate void ParticipantsSelectedHandler(IEnumerable<Participant> participants);
        public event ParticipantsSelectedHandler ParticipantsSelected;

        void OnParticipantsSelected(IEnumerable<Participant> participants)
        {
            // Copied to a local so a handler removed between the null check and the call cannot
            // cause a null invocation.
            ParticipantsSelectedHandler selected = ParticipantsSelected;
            if (selected != null)
            {
                selected(participants);
            }
        }
    }
}
