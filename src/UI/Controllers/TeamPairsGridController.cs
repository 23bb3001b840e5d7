/*
 * Connects a pairs grid to a team race's pair list. Grid commands for generating, removing,
 * shifting, inserting, setting and clearing become edits of Race.Pairs. The race's heats-revised
 * time is mirrored into three bindable properties. Grid rows count from zero while Race.Pairs is
 * addressed from one, so each edit adds one to a grid row before indexing; grid row 0 is
 * Race.Pairs[1]. The controller subscribes to the race's PropertyChanged, so a change to
 * HeatsRevisedTime made elsewhere also updates ShowRevised, CheckRevised and RevisedTime here.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;

using Vitesse.Lib;
using Vitesse.Competition.Races.TeamRaces;

namespace Vitesse.UI.Controllers
{
    internal class TeamPairsGridController: UIController<TeamPairsGrid>
    {
        public TeamRace Race { get; private set; }

        // Has revised time.  Indicates user has reset the heats.

        private bool showRevised;
        /// <summary>
        /// Bound to the revised check box. Clearing it blanks RevisedTime, and setting it fills
        /// RevisedTime from the race.
        /// </summary>
        private bool checkRevised;
        /// <summary>
        /// Formatted text of Race.HeatsRevisedTime while CheckRevised is true, and empty otherwise.
        /// </summary>
        private string revisedTime = "";

        public TeamPairsGridController(TeamPairsGrid control, TeamRace race)
            : base(control)
        {
            Race = race;
            Race.PropertyChanged += new PropertyChangedEventHandler(Race_PropertyChanged);

            // A race that already has a revised time starts with the option shown and checked.
            // Setting CheckRevised here also fills RevisedTime through its setter.
            if (Race.HeatsRevisedTime != null)
            {
                CheckRevised = true;
                ShowRevised = true;
            }

            CommandsBind();
        }
        
        /// <summary>
        /// True once the race has a HeatsRevisedTime and false when it is cleared. Only this class
        /// can set it.
        /// </summary>
        public bool ShowRevised
        {
            get
            {
                return showRevised;
            }

            private set
            {
                SetField(ref showRevised, value, "ShowRevised");
            }
        }

        public bool CheckRevised
        {
            get
            {
                return checkRevised;
            }
            set
            {
                // RevisedTime is recomputed only when SetField reports a real change, so assigning
                // the value CheckRevised already has leaves RevisedTime alone.
                if (SetField(ref checkRevised, value, "CheckRevised"))
                {
                    if (checkRevised == false)
                    {
                        RevisedTime = "";
                    }
                    else
                    {
                        RevisedTime = FormattedRevisedTime();
                    }
                }
            }
        }

        public string RevisedTime
        {
            get
            {
                return revisedTime;
            }

            private set
            {
                SetField(ref revisedTime, value, "RevisedTime");
            }
        }

        /// <summary>
        /// Joins the day-and-month text and the hour-and-minute text of HeatsRevisedTime with a
        /// space. Returns an empty string when the race has no revised time.
        /// </summary>
        private string FormattedRevisedTime()
        {
            if (Race.HeatsRevisedTime != null)
            {
                return DateFormatter.DayAndMonth((DateTime)Race.HeatsRevisedTime, true) + " " + DateFormatter.TimeHM((DateTime)Race.HeatsRevisedTime);
            }

            return "";
        }

        public void GeneratePairs()
        {
            // The user is asked before existing pairs are replaced, and Cancel (the default
            // button) leaves Race.Pairs untouched. With no pairs the draw runs without a prompt.
            if (Race.Pairs.Count > 0)
            {
                if (MessageBox.Show("Existing pairs will be removed.  Continue?", "Create Pairs",
                    MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            Race.AutoDraw();
        }

        // Set team in Race.PairsList

        private void TeamSet(TeamPairsGrid.SelectedRacerIndex index, Team team)
        {
            // A null index means no cell is chosen, so the team starts a new pair. Otherwise the
            // team replaces whatever sits in the chosen lane of the chosen pair.
            if (index == null)
            {
                Race.Pairs.Add(team, null);
            }
            else
            {
                Race.Pairs[index.Row + 1].Lane(index.Lane).Team = team;  // +1 for heading
            }
        }

        // Handle request from Teams grid for adding a team to Race.PairsList.

        public void TeamAdd(Team team)
        {
            // Called when a team is paired from the teams grid. Without a selected cell the team
            // fills the last pair. In an empty list it starts pair 1. If the last pair is empty it
            // goes into FinishingRacer. If only CrossingRacer is free it goes there. If both are
            // taken, a new pair is added. With a selected cell the team goes into that cell and
            // the selection is cleared.
            TeamPairsGrid.SelectedRacerIndex index = Control.SelectedRacer();

            if (index == null)
            {
                // Because Race.Pairs is indexed from one, n is both the pair count and the index
                // of the last pair.
                int n = Race.Pairs.Count;

                if (n == 0)
                {
                    Race.Pairs.Add(team, null);
                }
                else if (Race.Pairs[n].IsEmpty)
                {
                    Race.Pairs[n].FinishingRacer.Team = team;
                }
                else if (Race.Pairs[n].CrossingRacer.Team == null)
                {
                    Race.Pairs[n].CrossingRacer.Team = team;
                }
                else
                {
                    Race.Pairs.Add(team, null);
                }
            }
            else
            {
                TeamSet(index, team);
                Control.ClearAllSelected();
            }
        }

        // Handle request for removing pairs from pairs list.

        private void RemovePairs(TeamPairsGrid.SelectedPairsRange range)
        {
            // Both selected grid rows are shifted by one before they reach RemoveRange; grid rows
            // 0 and 2 become 1 and 3.
            Race.Pairs.RemoveRange(range.StartRow + 1, range.EndRow + 1); // Add 1 for heading
        }

        // Handle request to remove a single racer from a pair.

        private void RemoveRacer(TeamPairsGrid.SelectedRacerIndex index)
        {
            // Only the team is cleared; the pair itself stays in the list.
            Race.Pairs[index.Row + 1].Lane(index.Lane).Team = null;
        }

        // Handle request to shift racers down within a lane

        private void ShiftRacersDown(TeamPairsGrid.SelectedRacersRange range)
        {
            // Moves the selected block of teams in one lane down by one pair, and only when a pair
            // exists below the block with an empty slot in that lane. Other lanes are not touched.
            int lane = range.Lane;
            int firstRow = range.StartRow + 1; // adjust for heading
            int lastRow = range.EndRow + 1;     // likewise

            // lastRow < Count guarantees that Pairs[lastRow + 1] exists. Example: with 4 pairs and
            // grid rows 1 to 2 selected, pairs 2 to 3 move into 3 to 4 if pair 4's slot in that
            // lane is empty.
            if (lastRow < Race.Pairs.Count && Race.Pairs[lastRow + 1].Lane(lane).Team == null)
            {
                // The loop runs from the bottom up, so each team moves into a slot already vacated
                // and nothing is overwritten.
                for (int i = lastRow; i >= firstRow; i--)
                {
                    Team t = Race.Pairs[i].Lane(lane).Team;
                    Race.Pairs[i].Lane(lane).Team = null;
                    Race.Pairs[i + 1].Lane(lane).Team = t;
                }
            }
        }

        // Handle request to shift racers up within a lane

        private void ShiftRacersUp(TeamPairsGrid.SelectedRacersRange range)
        {
            int lane = range.Lane;
            int firstRow = range.StartRow + 1; // adjust for heading
            int lastRow = range.EndRow + 1;     // likewise

            // Mirror of the downward shift. firstRow > 1 keeps Pairs[firstRow - 1] at index 1 or
            // above, and the slot just above the block must be empty.
            if (firstRow > 1 && Race.Pairs[firstRow - 1].Lane(lane).Team == null)
            {
                // Walks top down, so each team lands in the slot freed by the previous step.
                for (int i = firstRow; i <= lastRow; i++)
                {
                    Team t = Race.Pairs[i].Lane(lane).Team;
                    Race.Pairs[i].Lane(lane).Team = null;
                    Race.Pairs[i - 1].Lane(lane).Team = t;
                }
            }
        }

        /// <summary>
        /// Adds an empty pair. For grid row 2 (pair 3), inserting before puts the new pair at index
        /// 3 and the old pair moves past it; inserting after puts the new pair at index 4.
        /// </summary>
        private void InsertPair(int currentRow, bool insertBefore)
        {
            if (insertBefore == true)
            {
                Race.Pairs.Insert(currentRow + 1, null, null); // adjust for heading.
            }
            else
            {
                Race.Pairs.Insert(currentRow + 2, null, null);
            }
        }

        public object TeamForIndex(TeamPairsGrid.SelectedRacerIndex index)
        {
            // Returns the team, or null, in the given grid cell, using the same one-row shift as
            // the edit methods.
            return Race.Pairs[index.Row + 1].Lane(index.Lane).Team;
        }

        public RelayCommand GenerateCommand { get; private set; }

        public RelayCommand RemovePairsCommand { get; private set; }

        public RelayCommand RemoveRacerCommand { get; private set; }

        public RelayCommand ShiftRacersDownCommand { get; private set; }

        public RelayCommand ShiftRacersUpCommand { get; private set; }

        public RelayCommand InsertBeforeCommand { get; private set; }

        public RelayCommand InsertAfterCommand { get; private set; }

        public RelayCommand SetRacerCommand { get; private set; }

        public RelayCommand ClearPairsCommand { get; private set; }

        private void CommandsBind()
        {
            GenerateCommand = new RelayCommand(Generate_Execute);
            RemovePairsCommand = new RelayCommand(RemovePairs_Execute);
            RemoveRacerCommand = new RelayCommand(RemoveRacer_Execute);
            ShiftRacersDownCommand = new RelayCommand(ShiftRacersDown_Execute);
            ShiftRacersUpCommand = new RelayCommand(ShiftRacersUp_Execute);
            InsertBeforeCommand = new RelayCommand(InsertBefore_Execute);
            InsertAfterCommand = new RelayCommand(InsertAfter_Execute);
            // Only SetRacer and ClearPairs have CanExecute checks. The other handlers test their
            // parameter's type themselves and do nothing when it does not match.
            SetRacerCommand = new RelayCommand(SetRacer_Execute, SetRacer_CanExecute);
            ClearPairsCommand = new RelayCommand(ClearPairs_Execute, ClearPairs_CanExecute);
        }

        private void Generate_Execute(object p)
        {
            GeneratePairs();
        }

        private void RemovePairs_Execute(object p)
        {
            TeamPairsGrid.SelectedPairsRange range = p as TeamPairsGrid.SelectedPairsRange;

            if (range != null)
            {
                RemovePairs(range);
            }
        }

        private void RemoveRacer_Execute(object p)
        {
            TeamPairsGrid.SelectedRacerIndex index = p as TeamPairsGrid.SelectedRacerIndex;

            if (index != null)
            {
                RemoveRacer(index);
            }
        }

        // Shift racers down in the selected lane

        private void ShiftRacersDown_Execute(object p)
        {
            TeamPairsGrid.SelectedRacersRange range = p as TeamPairsGrid.SelectedRacersRange;

            if (range != null)
            {
                ShiftRacersDown(range);
            }
        }

        // Shift racers up in the selected lane

        private void ShiftRacersUp_Execute(object p)
        {
            TeamPairsGrid.SelectedRacersRange range = p as TeamPairsGrid.SelectedRacersRange;

            if (range != null)
            {
                ShiftRacersUp(range);
            }
        }

        // Insert a pair before the current row.

        private void InsertBefore_Execute(object p)
        {
            // The insert commands receive the grid row as a boxed int; any other parameter is
            // ignored.
            if (p is int)
            {
                int row = (int)p;
                InsertPair(row, true);
            }
        }

        // Insert a pair following the current row.

        private void InsertAfter_Execute(object p)
        {
            if (p is int)
            {
                int row = (int)p;
                InsertPair(row, false);
            }
        }

        // Checks if racer can be set.

        private bool SetRacer_CanExecute(object p)
        {
            Tuple<TeamPairsGrid.SelectedRacerIndex, object> t = p as Tuple<TeamPairsGrid.SelectedRacerIndex, object>;
            // Enabled only for a tuple of a cell index and an object that is a Team.
            return ((t != null) && (t.Item2 is Team));
        }

        // Sets a racer in a pair to a specific team.

        private void SetRacer_Execute(object p)
        {
            // Casts without checks, relying on SetRacer_CanExecute having accepted the same
            // parameter.
            Tuple<TeamPairsGrid.SelectedRacerIndex, object> t = (Tuple<TeamPairsGrid.SelectedRacerIndex, object>)p;
            TeamSet(t.Item1, (Team)t.Item2);
        }

        private bool ClearPairs_CanExecute(object p)
        {
            // Clearing is enabled only while pairs exist.
            return Race.Pairs.Count > 0;
        }

        private void ClearPairs_Execute(object p)
        {
            Race.Pairs.Clear();
        }

        private void Race_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HeatsRevisedTime")
            {
                // A cleared time hides and unchecks the option, and unchecking also blanks
                // RevisedTime.
                if (Race.HeatsRevisedTime == null)
                {
                    CheckRevised = false;
                    ShowRevised = false;
                    return;
                }

                CheckRevised = true;  // Sets revised time, too.
                ShowRevised = true;
                // Assigned explicitly because CheckRevised refreshes RevisedTime only when it
                // flips. If it was already true, a new revised time would otherwise not be shown.
                RevisedTime = FormattedRevisedTime();
            }
        }
    }
}
