/*
 * Drives the team race setup window. It shows the event type, laps and race type, hosts the
 * participants and pairs pages, and decides on close whether edits are kept, rolled back or
 * reported to the competition server. An existing race gets a TeamRaceBackup when the window
 * opens. Save accepts the changes and drops the backup; Cancel restores and then drops it. Closing
 * while the backup still exists asks the user. The revised-heats time from the pairs grid is
 * written to the race on save, on a Yes answer and before printing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xaml;
using System.Windows.Controls;
using System.Windows.Xps.Serialization;
using System.Windows.Xps;

using Vitesse.Data;
using Vitesse.Reports;
using Vitesse.Server;
using Vitesse.Competition;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.TeamRaces;
using Vitesse.UI.Controllers.BackingData;

namespace Vitesse.UI.Controllers
{
    internal class TeamRaceSetupController: UIController<TeamRaceSetup>
    {
        public TeamRace Race { get; private set; }

        /// <summary>
        /// Snapshot of an existing race, taken when the window opens. It is null for a new race and
        /// after Save or Cancel, which also turns off the closing prompt.
        /// </summary>
        private TeamRaceBackup backup;
        /// <summary>
        /// Set when the closing handler must report the race to CompServer.
        /// </summary>
        private bool updateServer;

        public bool IsNew { get; private set; }

        public TeamRaceParticipantsController ParticipantsController { get; private set; }

        public TeamRacePairsController PairsController { get; private set; }

        /// <summary>
        /// Defaults that apply until the constructor copies in the race's own distance.
        /// </summary>
        private Data.RaceDistance.DistanceCategory eventType = Data.RaceDistance.DistanceCategory.TeamPursuit;
        private ushort laps = 8;

        public TeamRaceSetupController(TeamRaceSetup control, TeamRace race, bool isNew = false)
            : base(control)
        {
            Race = race;
            // The distance is read into a local first, because setting EventType can overwrite
            // Race.Distance with default laps; Laps then restores the stored count. Example: a
            // TeamSprint race stored with 4 laps gets laps 3 from EventType and then Laps sets 4
            // again.
            RaceDistance distance = race.Distance;
            EventType = distance.Category;
            Laps = distance.Distance;

            IsNew = isNew;

            if (isNew == false)
            {
                // The backup is taken after the distance assignments above, so it holds the race
                // as those writes left it.
                backup = new TeamRaceBackup(race);
            }

            CommandsBind();

            ParticipantsController = new TeamRaceParticipantsController(Control.Participants, race);
            PairsController = new TeamRacePairsController(Control.Pairs, race);

            // A race that already has teams or pairs opens on the pairs page; otherwise the window
            // opens on the participants page.
            if (race.Teams.Count > 0 || race.Pairs.Count > 0)
            {
                Control.ShowPairs();
            }
            else
            {
                Control.ShowParticipants();
            }

            Control.Closing += new System.ComponentModel.CancelEventHandler(Window_Closing);
        }

        public Data.RaceDistance.DistanceCategory EventType
        {
            get
            {
                return eventType;
            }

            set
            {
                // On a real change the default laps are 3 for TeamSprint, 8 for a Men race and 6
                // otherwise. The field is written directly, so Race.Distance is rebuilt once below
                // rather than also through the Laps setter.
                if (SetField(ref eventType, value, "EventType"))
                {
                    // Set default valid number of laps for this event

                    if (value == Data.RaceDistance.DistanceCategory.TeamSprint)
                    {
                        laps = 3;
                    }
                    else if (RaceType == Competition.Races.Race.RaceType.Men)
                    {
                        laps = 8;
                    }
                    else
                    {
                        laps = 6;
                    }

                    OnPropertyChanged("Laps");

                    // Set Race.Distance

                    Race.Distance = new RaceDistance(value, Laps);
                }
            }
        }

        public ushort Laps
        {
            get
            {
                return laps;
            }

            set
            {
                // Only a changed lap count rebuilds Race.Distance.
                if (SetField(ref laps, value, "Laps"))
                {
                    // Set Race.Distance

                    Race.Distance = new RaceDistance(EventType, value);
                }
            }
        }


        public Race.RaceType RaceType
        {
            get
            {
                return Race.Type;
            }

            set
            {
                // When the current participants do not fit the new type, the user must confirm. On
                // No, Race.Type keeps its old value.
                if (Race.ParticipantsGenderValid(value) == false)
                {
                    if (MessageBox.Show("All " + ((value == Competition.Races.Race.RaceType.Men) ? "ladies" : "men") +
                        " will be removed from race.  Continue?", "Race Type Changed", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        Race.Type = value;
                    }
                }
                else
                {
                    Race.Type = value;
                }

                // Raised in every case, so a control bound to RaceType reads Race.Type back; after
                // a No this shows the old type again.
                OnPropertyChanged("RaceType");
            }
        }

        // Update the RevisedTime in context of holding with file save until
        // final commit to *.rac file.

        private void RevisedUpdate()
        {
            // If the option was shown and the user unchecked it, the revised time is removed.
            // Otherwise a revised time of now is stamped only for an existing race whose backup
            // reports the pairs as revised, so new races get none here.
            if (PairsController.PairsController.ShowRevised == true && PairsController.PairsController.CheckRevised == false)
            {
                Race.HeatsRevisedTime = null;
                return;
            }

            if (backup != null && backup.PairsRevised == true)
            {
                Race.HeatsRevisedTime = DateTime.Now;
            }
        }
        
        // Accept changes done in race editor.

        private void ChangesAccept()
        {
            RevisedUpdate();

            // With the backup gone, the closing handler's QueryAndSave returns true without
            // asking.
            backup = null; // once we accept changes, disable backup mechanism.
        }

        // Rollback all changes done in race editor.

        private void ChangesRollback()
        {
            // New races have no backup, so there is nothing to roll back.
            if (backup != null)
            {
                backup.Restore();
            }
        }

        /// <summary>
        /// Returns false only when the user picks Cancel, which keeps the window open. Yes keeps
        /// the edits and flags a server update, and No restores the backup. With no backup or no
        /// changes, nothing is asked and true is returned.
        /// </summary>
        private bool QueryAndSave()
        {
            if (backup != null && backup.HasChanges == true)
            {
                bool ret = false;

                MessageBoxResult r = MessageBox.Show(Control, "Save changes to " + Race.Name + "?",
                    "Save Changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);

                if (r == MessageBoxResult.Yes)
                {
                    RevisedUpdate();
                    updateServer = true;
                    ret = true;
                }
                else if (r == MessageBoxResult.No)
                {
                    ChangesRollback();
                    ret = true;
                }
                else
                {
                    ret = false;
                }

                return ret;
            }

            return true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (QueryAndSave() == false)
            {
                e.Cancel = true;
                return;
            }

            // After a Yes answer or a Save with changes the race is reported to the server. A new
            // race is always reported, even after Cancel.
            if (updateServer == true || IsNew == true)  // IsNew handles remote create and cancel.
            {
                CompServer.GetInstance().RaceUpdated(Race);
            }
        }

        public RelayCommand SaveCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand PrintCommand { get; private set; }

        // Bind commands

        private void CommandsBind()
        {
            SaveCommand = new RelayCommand(Save_Executed);
            CancelCommand = new RelayCommand(Cancel_Executed);
            PrintCommand = new RelayCommand(Print_Execute, Print_CanExecute);
        }

        // Save the current race

        private void Save_Executed(object p)
        {
            // Read before ChangesAccept clears the backup, because after that HasChanges can no
            // longer be checked.
            updateServer = backup != null && backup.HasChanges; // on remote db do DML only if necessary.

            ChangesAccept();
            Control.Close();
        }

        private void Cancel_Executed(object p)
        {
            // The backup is dropped right after a rollback so that the closing prompt does not
            // appear.
            ChangesRollback();
            backup = null;
            Control.Close();
        }

        private void Print_Execute(object p)
        {
            // Set revised time if necessary

            RevisedUpdate();

            // Use class to perform print

            new StartListsReportWriter(Race.Competition, Race).Save(ReportWriter.FileFormat.PDF);
        }

        private bool Print_CanExecute(object p)
        {
            // Printing is enabled only while the race has pairs.
            return (Race.Pairs.Count > 0);
        }
    }
}
