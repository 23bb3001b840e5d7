/*
 * Two WPF controllers edit a mass-start race. MassStartDrawGridController turns grid actions
 * (adding, moving, inserting and removing racers, renumbering helmets, drawing a start list) into
 * edits on the race's StartPositions, and keeps the revised-heats flags in step with the race's
 * HeatsRevisedTime. MassStartSetupController backs the setup window. It builds the participants
 * and draw controllers for the same race, writes distance and race type back to the race, and
 * keeps a backup so changes can be saved or rolled back. When the window closes it asks whether to
 * save and may notify CompServer.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Vitesse.Competition.Races;
using Vitesse.Competition.Races.MassStart;
using Vitesse.Data;
using Vitesse.Lib;
using Vitesse.Reports;
using Vitesse.Server;
using Vitesse.UI.Controllers.BackingData;

namespace Vitesse.UI.Controllers
{
    /// <summary>
    /// Grid rows are zero-based but StartPositions is indexed from 1, so every row from the grid
    /// gets 1 added before it is used as an index.
    /// </summary>
    internal class MassStartDrawGridController : UIController<MassStartDrawGrid>
    {
        public MassStartRace Race { get; private set; }

        /// <summary>
        /// True while the race has a HeatsRevisedTime, which lets the view show the revised option.
        /// </summary>
        private bool showRevised;
        /// <summary>
        /// The user's choice to mark heats as revised; RevisedTime holds the text that goes with
        /// it.
        /// </summary>
        private bool checkRevised;
        private string revisedTime = "";

        public MassStartDrawGridController(MassStartDrawGrid control, MassStartRace race) :
            base(control)
        {
            Race = race;
            Race.PropertyChanged += Race_PropertyChanged;

            // Setting CheckRevised through its setter also fills RevisedTime from the race's
            // stored time.
            if(Race.HeatsRevisedTime.HasValue)
            {
                CheckRevised = true;
                ShowRevised = true;
            }

            CommandsBind();
        }

        public MassStartDrawMethod DrawMethod
        {
            // Writes straight to the race and raises the change on this controller, because the
            // race's own notification would not reach bindings on this object.
            set 
            {
                Race.DrawMethod = value;
                OnPropertyChanged("DrawMethod");
            }
            get { return Race.DrawMethod; }
        }

        public bool ShowRevised
        {
            private set { SetField(ref showRevised, value, "ShowRevised"); }
            get { return showRevised; }
        }

        public bool CheckRevised
        {
            set 
            {
                // Reacts only when SetField reports a real change, so setting the same value twice
                // leaves RevisedTime alone.
                if (SetField(ref checkRevised, value, "CheckRevised"))
                {
                    if(checkRevised)
                    {
                        RevisedTime = FormattedRevisedTime();
                    }
                    else
                    {
                        RevisedTime = "";
                    }
                }
            }
            get { return checkRevised; }
        }

        public string RevisedTime
        {
            private set { SetField(ref revisedTime, value, "RevisedTime"); }
            get { return revisedTime; }
        }

        /// <summary>
        /// Gives an empty string when the race has no revised time; otherwise day and month
        /// followed by hours and minutes.
        /// </summary>
        private string FormattedRevisedTime()
        {
            string s = "";

            if(Race.HeatsRevisedTime.HasValue)
            {
                s = DateFormatter.DayAndMonth(Race.HeatsRevisedTime.Value, true) + " " + DateFormatter.TimeHM(Race.HeatsRevisedTime.Value);
            }

            return s;
        }

        public ushort HelmetNumberStart
        {
            // Passes straight through to Race.HelmetFirst and raises no change notification of its
            // own.
            set { Race.HelmetFirst = value; }
            get { return Race.HelmetFirst; }
        }

        public void GenerateStartList()
        {
            // Asks for confirmation only when a start list already exists. Cancel is the default
            // button and returns before AutoDraw runs.
            if(Race.StartPositions.Count > 0)
            {
                if(MessageBox.Show("Existing start list will be removed.  Continue?",
                    "Create Start List",
                    MessageBoxButton.OKCancel, 
                    MessageBoxImage.Question,
                    MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            Race.AutoDraw();
        }

        /// <summary>
        /// With a selected cell, replaces the skater at that position and keeps the position. With
        /// no selection, appends a new position holding the skater.
        /// </summary>
        private void SkaterSet(MassStartDrawGrid.SelectedRacerIndex index, 
            RaceParticipant skater)
        {
            if (index != null)
            {
                Race.StartPositions[index.Row + 1].Racer.Skater = skater;
            }
            else
            {
                Race.StartPositions.Add(skater);
            }
        }

        public void SkaterAdd(RaceParticipant skater)
        {
            MassStartDrawGrid.SelectedRacerIndex selectedIndex = Control.SelectedRacer();

            if (selectedIndex != null)
            {
                SkaterSet(selectedIndex, skater);
                Control.ClearAllSelected();
            }
            else
            {
                // Count is also the number of the last position, because positions start at 1.
                // Example: with 5 positions, position 5 is checked.
                int lastRow = Race.StartPositions.Count;

                // Fills a trailing empty slot first, so a position made by the insert commands
                // gets used before the list grows. An empty list skips the check and goes straight
                // to Add.
                if ((lastRow != 0) && Race.StartPositions[lastRow].IsEmpty)
                {
                    Race.StartPositions[lastRow].Racer.Skater = skater;
                }
                else
                {
                    Race.StartPositions.Add(skater);
                }
            }
        }

        private void RemovePositions(MassStartDrawGrid.SelectedRacersRange range)
        {
            // Converts both ends of the selected grid range to position numbers before handing
            // them to RemoveRange.
            Race.StartPositions.RemoveRange(range.StartRow + 1, range.EndRow + 1);
        }

        private void RemoveRacer(MassStartDrawGrid.SelectedRacerIndex index)
        {
            // Clears only the skater, so the position, and its number, stay in the list.
            Race.StartPositions[index.Row + 1].Racer.Skater = null;
        }

        private void ShiftRacersDown(MassStartDrawGrid.SelectedRacersRange range)
        {
            int startRow = range.StartRow + 1;
            int lastRow = range.EndRow + 1;

            // Moves the block down only when the position just below it exists and has no skater.
            // Otherwise nothing happens.
            if((lastRow < Race.StartPositions.Count)
                && (Race.StartPositions[lastRow + 1].Racer.Skater == null))
            {
                // Runs from the bottom of the range upward so no skater is overwritten. Example:
                // rows 2..3 are positions 3..4; position 4 moves to 5, then 3 moves to 4, and
                // position 3 is left empty.
                for(int r = lastRow; r >= startRow; r--)
                {
                    RaceParticipant rp = Race.StartPositions[r].Racer.Skater;
                    Race.StartPositions[r].Racer.Skater = null;
                    Race.StartPositions[r + 1].Racer.Skater = rp;
                }
            }
        }

        private void ShiftRacersUp(MassStartDrawGrid.SelectedRacersRange range)
        {
            int startRow = range.StartRow + 1;
            int lastRow = range.EndRow + 1;

            // Position 1 cannot move up, and the position above the block must be empty. The loop
            // then runs top-down for the same reason the downward shift runs bottom-up.
            if((startRow > 1) 
                && (Race.StartPositions[startRow - 1].Racer.Skater == null))
            {
                for(int r = startRow; r <= lastRow; r++)
                {
                    RaceParticipant rp = Race.StartPositions[r].Racer.Skater;
                    Race.StartPositions[r].Racer.Skater = null;
                    Race.StartPositions[r - 1].Racer.Skater = rp;
                }
            }
        }

        private void InsertPosition(int currentRow, bool insertBefore)
        {
            // Inserting before grid row n puts a null entry at position n+1, which is that row's
            // own position. Inserting after puts it at n+2.
            if (insertBefore)
            {
                Race.StartPositions.Insert(currentRow + 1, null);
            }
            else
            {
                Race.StartPositions.Insert(currentRow + 2, null);
            }
        }

        public object SkaterForIndex(MassStartDrawGrid.SelectedRacerIndex index)
        {
            return Race.StartPositions[index.Row + 1].Racer.Skater;
        }

        /// <summary>
        /// Allows a helmet number that no position uses, or that the edited position already holds.
        /// A clash shows which position has the number and, if a skater is there, that skater's
        /// name. An item that is not a StartPosition is refused without a message.
        /// </summary>
        public bool RenumberAllowed(object dataItem, ushort newValue)
        {
            bool allowed = false;

            StartPosition position = dataItem as StartPosition;

            if(position != null)
            {
                StartPosition usedBy = Race.HelmetNumberUsed(newValue);

                if((usedBy == null) || ReferenceEquals(usedBy, position))
                {
                    allowed = true;
                }
                else
                {
                    string name = "";

                    if(usedBy.Racer.Skater != null)
                    {
                        name = " - " + usedBy.Racer.Skater.DisplayName;
                    }

                    MessageBox.Show("Helmet " + newValue.ToString() + " already assigned to position " + usedBy.Number.ToString() + name,
                        "Helmet Number",
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }
            }

            return allowed;
        }

        #region Commands

        public RelayCommand GenerateCommand { get; private set; }
        public RelayCommand RemovePositionsCommand { get; private set; }
        public RelayCommand RemoveRacerCommand { get; private set; }
        public RelayCommand ShiftRacersDownCommand { get; private set; }
        public RelayCommand ShiftRacersUpCommand { get; private set; }
        public RelayCommand InsertBeforeCommand { get; private set; }
        public RelayCommand InsertAfterCommand { get; private set; }
        public RelayCommand SetRacerCommand { get; private set; }
        public RelayCommand RenumberHelmetsCommand { get; private set; }
        public RelayCommand RemoveAllCommand { get; private set; }

        /// <summary>
        /// Only SetRacer and RemoveAll have CanExecute checks. The other commands check their
        /// parameter's type when they run and quietly ignore anything else.
        /// </summary>
        private void CommandsBind()
        {
            GenerateCommand = new RelayCommand(Generate_Execute);
            RemovePositionsCommand = new RelayCommand(RemovePositions_Execute);
            RemoveRacerCommand = new RelayCommand(RemoveRacer_Execute);
            ShiftRacersDownCommand = new RelayCommand(ShiftRacersDown_Execute);
            ShiftRacersUpCommand = new RelayCommand(ShiftRacersUp_Execute);
            InsertBeforeCommand = new RelayCommand(InsertBefore_Execute);
            InsertAfterCommand = new RelayCommand(InsertAfter_Execute);
            SetRacerCommand = new RelayCommand(SetRacer_Execute, SetRacer_CanExecute);
            RenumberHelmetsCommand = new RelayCommand(RenumberHelmets_Execute);
            RemoveAllCommand = new RelayCommand(RemoveAll_Execute, RemoveAll_CanExecute);
        }

        private void Generate_Execute(object p)
        {
            GenerateStartList();
        }

        private void RemovePositions_Execute(object p)
        {
            MassStartDrawGrid.SelectedRacersRange range = p as MassStartDrawGrid.SelectedRacersRange;

            if (range != null)
            {
                RemovePositions(range);
            }
        }

        private void RemoveRacer_Execute(object p)
        {
            MassStartDrawGrid.SelectedRacerIndex selectedRacer = p as MassStartDrawGrid.SelectedRacerIndex;

            if (selectedRacer != null)
            {
                RemoveRacer(selectedRacer);
            }
        }

        private void ShiftRacersDown_Execute(object p)
        {
            MassStartDrawGrid.SelectedRacersRange range = p as MassStartDrawGrid.SelectedRacersRange;

            if (range != null)
            {
                ShiftRacersDown(range);
            }
        }

        private void ShiftRacersUp_Execute(object p)
        {
            MassStartDrawGrid.SelectedRacersRange range = p as MassStartDrawGrid.SelectedRacersRange;

            if (range != null)
            {
                ShiftRacersUp(range);
            }
        }

        private void InsertBefore_Execute(object p)
        {
            // The insert commands expect the grid row as a boxed int. Any other parameter does
            // nothing.
            if (p is int)
            {
                int n = (int)p;
                InsertPosition(n, true);
            }
        }

        private void InsertAfter_Execute(object p)
        {
            if (p is int)
            {
                int n = (int)p;
                InsertPosition(n, false);
            }
        }

        private bool SetRacer_CanExecute(object p)
        {
            var t = p as Tuple<MassStartDrawGrid.SelectedRacerIndex, object>;

            // Needs a tuple of selection and dropped item, where the item is a RaceParticipant;
            // the cell part may be null, which appends.
            return ((t != null) && t.Item2 is RaceParticipant);
        }

        private void SetRacer_Execute(object p)
        {
            // Casts directly, relying on SetRacer_CanExecute having accepted the same parameter.
            var t = (Tuple<MassStartDrawGrid.SelectedRacerIndex, object>)p;
            SkaterSet(t.Item1, (RaceParticipant)t.Item2);
        }

        private void RenumberHelmets_Execute(object p)
        {
            Race.HelmetsRenumber();
        }

        private bool RemoveAll_CanExecute(object p)
        {

            return (Race.StartPositions.Count > 0);
        }

        private void RemoveAll_Execute(object p)
        {
            Race.StartPositions.Clear();
        }

        #endregion Commands

        private void Race_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the view's flags following the race when HeatsRevisedTime changes, including
            // changes made by the setup controller.
            if(e.PropertyName == "HeatsRevisedTime")
            {
                if(!Race.HeatsRevisedTime.HasValue)
                {
                    CheckRevised = false;
                    ShowRevised = false;
                }
                else
                {
                    CheckRevised = true;
                    ShowRevised = true;
                    // Sets the text explicitly because CheckRevised may already have been true,
                    // and then its setter would not refresh RevisedTime with the new time.
                    RevisedTime = FormattedRevisedTime();
                }
            }
        }
    }

    internal class MassStartSetupController : UIController<MassStartSetup>
    {
        public MassStartRace Race { get; private set; }
        public bool IsNew { get; private set; }
        public MassStartParticipantsController ParticipantsController { get; private set; }
        public MassStartDrawController DrawController { get; private set; }

        /// <summary>
        /// Starting values that the constructor immediately replaces with the race's own distances.
        /// </summary>
        private ushort distance = RaceDistance.MassStart16.Distance;
        private ushort seedDistance = RaceDistance.Metric1500.Distance;
        /// <summary>
        /// Snapshot of an existing race, used to detect changes and roll them back. It is null for
        /// a new race, and also after a save or a cancel, so closing does not prompt again.
        /// </summary>
        private MassStartBackup backup;
        /// <summary>
        /// Set when saved changes should be reported to the competition server as the window
        /// closes.
        /// </summary>
        private bool updateServer;

        public MassStartSetupController(MassStartSetup control, MassStartRace race, bool isNew = false) : 
            base(control)
        {
            Race = race;
            Distance = race.Distance.Distance;  // Don't use backing - problems with lock compensation
            SeedDistance = race.SeedDistance.Distance;
            IsNew = isNew;

            // A new race has no backup, so QueryAndSave never prompts for it and RevisedUpdate
            // never stamps a revision time.
            if(!isNew)
            {
                backup = new MassStartBackup(race);
            }

            CommandsBind();
            ParticipantsController = new MassStartParticipantsController(Control.Participants, race);
            DrawController = new MassStartDrawController(Control.Draw, race);

            // Opens on the draw view when a start list already exists, otherwise on participants.
            if(race.StartPositions.Count > 0)
            {
                Control.ShowDraw();
            }
            else
            {
                Control.ShowParticipants();
            }

            Control.Closing += Window_Closing;
        }

        public ushort Distance
        {
            set
            {
                // Each real change replaces Race.Distance with a new mass-start RaceDistance
                // rather than editing the existing one.
                if (SetField(ref distance, value, "Distance"))
                {
                    Race.Distance = new RaceDistance(RaceDistance.DistanceCategory.MassStart, value);
                }
            }
            get { return distance; }
        }

        public ushort SeedDistance
        {
            set
            {
                if (SetField(ref seedDistance, value, "SeedDistance"))
                {
                    Race.SeedDistance = new RaceDistance(seedDistance);
                }
            }
            get { return seedDistance; }
        }

        public Competition.Races.Race.RaceType RaceType
        {
            get
            {
                return Race.Type;
            }
            set
            {
                // Removing racers of the other gender needs confirmation. Example: changing to Men
                // with ladies entered asks whether all ladies should be removed.
                if (!Race.ParticipantsGenderValid(value))
                {
                    if (MessageBox.Show("All " + (value == Competition.Races.Race.RaceType.Men ? "ladies" : "men") +
                        " will be removed from race.  Continue?",
                        "Race Type Changed",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question,
                        MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        Race.Type = value;
                    }
                }
                else
                {
                    Race.Type = value;
                }
                // Raised even when the user declines, so bindings read back the unchanged
                // Race.Type and the selector returns to its old value.
                OnPropertyChanged("RaceType");
            }
        }

        /// <summary>
        /// Decides HeatsRevisedTime on save or print. If the race already had a revised time and
        /// the box is cleared, the time is removed. Otherwise, while the box is checked or not yet
        /// shown, the time is stamped with the current time only when the backup reports the start
        /// list was revised.
        /// </summary>
        private void RevisedUpdate()
        {
            if (DrawController.DrawController.ShowRevised)
            {
                if (DrawController.DrawController.CheckRevised)
                {
                    if (backup != null && backup.StartListRevised)
                    {
                        Race.HeatsRevisedTime = DateTime.Now;
                    }
                }
                else
                {
                    Race.HeatsRevisedTime = null;
                }
            }
            else
            {
                if (backup != null && backup.StartListRevised)
                {
                    Race.HeatsRevisedTime = DateTime.Now;
                }
            }
        }

        private void ChangesAccept()
        {
            RevisedUpdate();
            // Dropping the backup stops Window_Closing from asking again after an explicit save.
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
        /// Returns false only when the user cancels. Yes applies the revision time and marks the
        /// race for a server update; No restores the backup. With no backup or no changes, it
        /// returns true without asking.
        /// </summary>
        private bool QueryAndSave()
        {
            if ((backup != null) && backup.HasChanges)
            {
                bool contine = false;

                switch(MessageBox.Show(Control,
                    "Save changes to " + Race.Name + "?",
                    "Save Changes",
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question,
                    MessageBoxResult.Cancel))
                {
                    case MessageBoxResult.Yes:
                        RevisedUpdate();
                        updateServer = true;
                        contine = true;
                        break;
                    case MessageBoxResult.No:
                        ChangesRollback();
                        contine = true;
                        break;
                    default: // .Cancel
                        contine = false;
                        break;
                }

                return contine;
            }

            return true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if(!QueryAndSave())
            {
                e.Cancel = true;
                return;
            }

            // New races are always reported, even when nothing was changed, because they have no
            // backup to compare against.
            if (updateServer || IsNew)
            {
                CompServer.GetInstance().RaceUpdated(Race);
            }
        }

        #region Commands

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
            // Must be read before ChangesAccept clears the backup, or HasChanges could no longer
            // be checked.
            updateServer = (backup != null && backup.HasChanges);
            ChangesAccept();
            Control.Close();
        }

        private void Cancel_Executed(object p)
        {
            // The backup is cleared after restoring, so the closing handler finds nothing to query
            // and does not roll back twice.
            ChangesRollback();
            backup = null;
            Control.Close();
        }

        private void Print_Execute(object p)
        {
            // Applies the revision time to the race first so the PDF shows it. This changes the
            // race even if the window is later closed without saving.
            RevisedUpdate();

            StartListsReportWriter report = new StartListsReportWriter(Race.Competition, Race);

            report.Save(ReportWriter.FileFormat.PDF);
        }

        private bool Print_CanExecute(object p)
        {
            // Printing is possible only once the race has start positions.
            return (Race.StartPositions.Count > 0);
        }

        #endregion Commands
    }
}
