/*
 * Runs the setup window for a pairs race. It edits distance and race type, hosts the participants
 * and pairs controllers, and handles Save, Cancel, Print and window closing. For an existing race
 * it takes a PairsRaceBackup at construction so edits can be restored; a new race has none. Save
 * and Cancel both drop the backup, so the closing prompt only appears when the window is closed
 * another way and the backup reports changes. Once closing proceeds, the server is told about the
 * race if a save was chosen or the race is new.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.PairsRace;
using Vitesse.Reports;
using Vitesse.Server;
using Vitesse.UI.Controllers.BackingData;

namespace Vitesse.UI.Controllers
{
    class PairsRaceSetupController : UIController<PairsRaceSetup>
    {
        #region data members

        /// <summary>
        /// Local copy of the distance, kept in step with Race.Distance by the Distance setter.
        /// </summary>
        private ushort distance;
        /// <summary>
        /// Null for new races and after Save or Cancel; a null backup means no rollback and no save
        /// prompt on close.
        /// </summary>
        private PairsRaceBackup backup;
        /// <summary>
        /// Set by Save or by a Yes answer at the closing prompt, and read in Window_Closing to
        /// decide whether to notify the server.
        /// </summary>
        private bool updateServer;

        #endregion

        #region properties

        public PairsRace Race { get; private set; }
        public bool IsNew { get; private set; }

        public PairsRaceParticipantsController ParticipantsController { get; private set; }
        public PairsRacePairsController PairsController { get; private set; }

        #endregion

        #region constructors

        public PairsRaceSetupController(PairsRaceSetup control, PairsRace race, bool isNew = false)
            : base(control)
        {
            Race = race;
            Distance = race.Distance.Distance;
            IsNew = isNew;

            // Only existing races get a backup to compare against and restore from.
            if (!isNew)
            {
                backup = new PairsRaceBackup(race);
            }

            CommandsBind();

            ParticipantsController = new PairsRaceParticipantsController(Control.Participants, race);
            PairsController = new PairsRacePairsController(Control.Pairs, race);

            // The window opens on the pairs page when seed groups or pairs already exist, and on
            // the participants page otherwise.
            if(race.SeedGroups.Count > 0 || race.Pairs.Count > 0)
            {
                Control.ShowPairs();
            }
            else
            {
                Control.ShowParticipants();
            }
            
            Control.Closing += Window_Closing;
        }

        #endregion

        #region distance

        public ushort Distance
        {
            get { return distance; }
            set
            {
                // Race.Distance is replaced with a new RaceDistance only when SetField reports
                // that the value changed.
                if(SetField(ref distance, value))
                {
                    Race.Distance = new Data.RaceDistance(value);
                }
            }
        }

        #endregion

        #region race type

        public Race.RaceType RaceType
        {
            get { return Race.Type; }
            set
            {
                // If current participants don't fit the new type, the user must confirm. Choosing
                // Men warns that ladies will be removed; any other type warns about men.
                if (!Race.ParticipantsGenderValid(value))
                {
                    string message = "All " + (value == Competition.Races.Race.RaceType.Men ? "ladies" : "men") + " will be removed from race.  Continue?";
                    if(MessageBox.Show(
                        message,
                        "Race Type Changed",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question,
                        MessageBoxResult.No)
                        == MessageBoxResult.Yes
                        )
                    {
                        Race.Type = value; 
                    }
                }
                else
                {
                    Race.Type = value;
                }
                // This is raised even when the user declines, so bound controls re-read Race.Type
                // and show the unchanged value.
                OnPropertyChanged("RaceType");
            }
        }

        #endregion

        #region changes tracking

        /// <summary>
        /// If the revised option is shown but unchecked, the revised time is cleared; otherwise it
        /// is stamped with the current time only when a backup exists and reports that the pairs
        /// were revised. The first branch wins when both apply.
        /// </summary>
        private void RevisedUpdate()
        {
            if(PairsController.PairsController.ShowRevised && !PairsController.PairsController.CheckRevised)
            {
                Race.HeatsRevisedTime = null;
            }
            else if(backup != null && backup.PairsRevised)
            {
                Race.HeatsRevisedTime = DateTime.Now;
            }
        }
        
        private void ChangesAccept()
        {
            // This must run before the backup is cleared, because RevisedUpdate reads
            // backup.PairsRevised.
            RevisedUpdate();
            backup = null;
        }

        private void ChangesRollback()
        {
            if (backup != null)
            {
                backup.Restore();
            }
        }

        /// <summary>
        /// Returns whether closing may go on. With no backup or no changes it returns true without
        /// asking. Yes stamps the revised time and flags a server update, No restores the backup,
        /// and Cancel returns false.
        /// </summary>
        private bool QueryAndSave()
        {
            if (backup != null && backup.HasChanges)
            {
                bool result = false;
                MessageBoxResult response = MessageBox.Show(Control, "Save changes to " + Race.Name + "?", "Save Changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel);
                if (response == MessageBoxResult.Yes)
                {
                    RevisedUpdate();
                    updateServer = true;
                    result = true;
                }
                else if (response == MessageBoxResult.No)
                {
                    ChangesRollback();
                    result = true;
                }
                else
                {
                    result = false;
                }
                return result;
            }
            return true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!QueryAndSave())
            {
                e.Cancel = true;
                return;
            }

            // A new race has no backup and never prompts, so every close of a new race reaches
            // this notification.
            if (updateServer || IsNew)
            {
                CompServer.GetInstance().RaceUpdated(Race);
            }

        }

        #endregion

        #region commands

        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand PrintCommand { get; private set; }

        private void CommandsBind()
        {
            SaveCommand = new RelayCommand(Save_Executed);
            CancelCommand = new RelayCommand(Cancel_Executed);
            PrintCommand = new RelayCommand(Print_Execute, Print_CanExecute);
        }

        private void Save_Executed(object p)
        {
            // HasChanges has to be read here, before ChangesAccept sets the backup to null.
            updateServer = (backup != null && backup.HasChanges);
            ChangesAccept();
            Control.Close();
        }

        private void Cancel_Executed(object p)
        {
            // Restore first, then drop the backup, so closing does not prompt
            // again.
            ChangesRollback();
            backup = null;
            Control.Close();
        }

        private void Print_Execute(object p)
        {
            // The revised time is updated before the report is written, so the start list reflects
            // it.
            RevisedUpdate();
            new StartListsReportWriter(Race.Competition, Race).Save(ReportWriter.FileFormat.PDF);
        }

        private bool Print_CanExecute(object p)
        {
            // Printing is enabled only once the race has pairs.
            return Race.Pairs.Count > 0; 
        }

        #endregion

    }
}
