/*
 * Turns pairs-grid selections into edits on a pairs race: racer indexes, racer ranges, pair ranges
 * and row numbers arrive as command parameters and are applied to Race.Pairs. The grid's row 0 is
 * the group heading, so each grid row r addresses Pairs[r + 1], and Pairs[Count] is the last pair.
 * The controller also listens to the race's PropertyChanged to keep ShowRevised, CheckRevised and
 * RevisedTime in step with Race.HeatsRevisedTime. DrawMethod reads and writes straight through to
 * the race.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Vitesse.Lib;
using Vitesse.Competition.Races.PairsRace;
using Reg = Vitesse.Competition.Races;

namespace Vitesse.UI.Controllers
{
    /// <summary>
    /// PairsGrid Controller and Events
    /// </summary>
    internal class PairsGridController : UIController<PairsGrid>
    {
        public Reg.PairsRace.PairsRace Race
        {
            get;
            private set;
        }

        private bool showRevised;
        private bool checkRevised;

        public PairDrawMethod DrawMethod
        {
            get { return Race.DrawMethod; }
            // There is no backing field to compare, so the change is raised every time the value
            // is set.
            set { Race.DrawMethod = value; OnPropertyChanged(nameof(DrawMethod)); }
        }


        public bool ShowRevised
        {
            get { return showRevised; }
            private set { SetField(ref showRevised, value); }
        }

        public bool CheckRevised
        {
            get { return checkRevised; }
            set
            {
                // RevisedTime follows the checkbox only when SetField returns true: unchecking
                // blanks the text, and checking formats the race's current revised time, which is
                // empty if there is none.
                if (SetField(ref checkRevised, value) == true)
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

        private string revisedTime = "";
        public string RevisedTime
        {
            get { return revisedTime; }
            private set { SetField(ref revisedTime, value); }
        }

        public PairsGridController(PairsGrid control, Reg.PairsRace.PairsRace race)
            : base(control)
        {
            this.Race = race;
            this.Race.PropertyChanged += Race_PropertyChanged;

            // Setting CheckRevised from false to true goes through its setter, so RevisedTime is
            // already filled in by the time ShowRevised is set.
            if (Race.HeatsRevisedTime.HasValue)
            {
                CheckRevised = true;
                ShowRevised = true;
            }

            CommandsBind();
        }

        /// <summary>
        /// Joins the day-and-month text and the hour-minute text with a space; returns an empty
        /// string when the race has no revised time.
        /// </summary>
        private string FormattedRevisedTime()
        {
            if (Race.HeatsRevisedTime.HasValue == true)
            {
                return DateFormatter.DayAndMonth(Race.HeatsRevisedTime.Value, true) + " " + DateFormatter.TimeHM(Race.HeatsRevisedTime.Value);
            }

            return "";
        }

        #region pair/heat management

        public void GeneratePairs()
        {
            // Confirmation is asked only when pairs exist; choosing Cancel, which is also the
            // default button, returns before AutoDraw runs.
            if (Race.Pairs.Count > 0)
            {
                if (MessageBox.Show("Existing pairs will be removed.  Continue?", "Create Pairs", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
                {
                    // don't continue
                    return;
                }
            }

            Race.AutoDraw();
        }

        /// <summary>
        /// A null index means no cell is targeted, so the skater becomes the first racer of a new
        /// pair; otherwise grid row r maps to Pairs[r + 1].
        /// </summary>
        private void SkaterSet(PairsGrid.SelectedRacerIndex index, Reg.RaceParticipant skater)
        {
            if (index == null)
            {
                // add a new pair
                Race.Pairs.Add(skater, null);
            }
            else
            {
                // assign to a lane
                Race.Pairs[index.Row + 1].Lane(index.Lane).Skater = skater;
            }
        }

        /// <summary>
        /// Assign skater to the selected lane, otherwise to a free lane of the last pair or to a new pair
        /// </summary>
        public void SkaterAdd(Reg.RaceParticipant skater)
        {
            // A selected cell takes precedence and its selection is cleared afterwards, so the
            // next add does not land in the same lane.
            PairsGrid.SelectedRacerIndex index = Control.SelectedRacer();

            if (index != null)
            {
                SkaterSet(index, skater);
                Control.ClearAllSelected();
                return;
            }

            // Pairs[rows] is the last pair. Example: with three pairs where pair 3 has only its
            // inner skater, the new skater fills pair 3's outer lane; if pair 3 is full, a fourth
            // pair is added. With no pairs, a new pair is always added.
            int rows = Race.Pairs.Count;

            if (rows != 0 && Race.Pairs[rows].IsEmpty)
            {
                // empty pair row - curious but we'll use it
                Race.Pairs[rows].InnerRacer.Skater = skater;
            }
            else if (rows != 0 && Race.Pairs[rows].OuterRacer.Skater == null)
            {
                Race.Pairs[rows].OuterRacer.Skater = skater;
            }
            else
            {
                // new row
                Race.Pairs.Add(skater, null);
            }
        }

        /// <summary>
        /// Both ends of the selected grid range are shifted by one into Pairs indexes.
        /// </summary>
        private void RemovePairs(PairsGrid.SelectedPairsRange range)
        {
            // this is taking into account that row 0 is the group heading
            Race.Pairs.RemoveRange(range.StartRow + 1, range.EndRow + 1);
        }

        private void RemoveRacer(PairsGrid.SelectedRacerIndex index)
        {
            // Clears only the skater; the pair row itself stays.
            Race.Pairs[index.Row + 1].Lane(index.Lane).Skater = null;
        }

        private void ShiftRacersDown(PairsGrid.SelectedRacersRange range)
        {
            var lane = range.Lane;
            var startRow = range.StartRow + 1;
            var endRow = range.EndRow + 1;

            // this is taking into account that row 0 is the group heading
            if (endRow < Race.Pairs.Count && Race.Pairs[endRow + 1].Lane(lane).Skater == null)
            {
                for (Int32 i = endRow, j = endRow + 1; i >= startRow; i--, j--)
                {
                    Reg.RaceParticipant skater = Race.Pairs[i].Lane(lane).Skater;
                    Race.Pairs[i].Lane(lane).Skater = null;
                    Race.Pairs[j].Lane(lane).Skater = skater;
                }
            }
        }

        private void ShiftRacersUp(PairsGrid.SelectedRacersRange range)
        {
            var lane = range.Lane;
            var startRow = range.StartRow + 1;
            var endRow = range.EndRow + 1;

            // this is taking into account that row 0 is the group heading
            if (startRow > 1 && Race.Pairs[startRow - 1].Lane(lane).Skater == null)
            {
                for (int i = startRow, j = startRow - 1; i <= endRow; i++, j++)
                {
                    Reg.RaceParticipant skater = Race.Pairs[i].Lane(lane).Skater;
                    Race.Pairs[i].Lane(lane).Skater = null;
                    Race.Pairs[j].Lane(lane).Skater = skater;
                }
            }
        }

        /// <summary>
        /// Grid row r is Pairs[r + 1], so inserting before uses that index and inserting after uses
        /// r + 2; for example, row 0 inserts at 1 or at 2.
        /// </summary>
        private void InsertPair(int currentRow, bool insertBefore)
        {
            if (insertBefore == true)
            {
                Race.Pairs.Insert(currentRow + 1, null, null);
            }
            else
            {
                // the plus one adjusts for the header row
                Race.Pairs.Insert(currentRow + 2, null, null);
            }
        }
        #endregion

        public object SkaterForIndex(PairsGrid.SelectedRacerIndex index)
        {
            // Uses the same row offset as the edit methods.
            return Race.Pairs[index.Row + 1].Lane(index.Lane).Skater;
        }

        #region commands

        public RelayCommand GenerateCommand
        {
            get;
            private set;
        }

        public RelayCommand QuadsCommand
        {
            get;
            private set;
        }

        public RelayCommand RemovePairsCommand
        {
            get;
            private set;
        }

        public RelayCommand RemoveRacerCommand
        {
            get;
            private set;
        }

        public RelayCommand ShiftRacersDownCommand
        {
            get;
            private set;
        }

        public RelayCommand ShiftRacersUpCommand
        {
            get;
            private set;
        }

        public RelayCommand InsertBeforeCommand
        {
            get;
            private set;
        }

        public RelayCommand InsertAfterCommand
        {
            get;
            private set;
        }

        public RelayCommand SetRacerCommand
        {
            get;
            private set;
        }

        public RelayCommand ClearPairsCommand
        {
            get;
            private set;
        }


        private void CommandsBind()
        {
            GenerateCommand = new RelayCommand(Generate_Execute, null);
            // Quads needs at least two pairs, SetRacer accepts only a racer-index tuple whose
            // payload is a race participant, and ClearPairs needs at least one pair; the other
            // commands are always enabled and their handlers ignore parameters of the wrong type.
            QuadsCommand = new RelayCommand(Quads_Execute, Quads_CanExecute);
            RemovePairsCommand = new RelayCommand(RemovePairs_Execute, null);
            RemoveRacerCommand = new RelayCommand(RemoveRacer_Execute, null);
            ShiftRacersDownCommand = new RelayCommand(ShiftRacersDown_Execute, null);
            ShiftRacersUpCommand = new RelayCommand(ShiftRacersUp_Execute, null);
            InsertBeforeCommand = new RelayCommand(InsertBefore_Execute, null);
            InsertAfterCommand = new RelayCommand(InsertAfter_Execute, null);
            SetRacerCommand = new RelayCommand(SetRacer_Execute, SetRacer_CanExecute);
            ClearPairsCommand = new RelayCommand(ClearPairs_Execute, ClearPairs_CanExecute);
        }

        private void Generate_Execute(object p)
        {
            GeneratePairs();
        }

        private void Quads_Execute(object p)
        {
            var range = p as PairsGrid.SelectedPairsRange;
            if (range != null)
            {
                // ToggleQuads receives the selected range converted to Pairs indexes.
                Race.Pairs.ToggleQuads(range.StartRow + 1, range.EndRow + 1);
            }
        }
        private bool Quads_CanExecute(object p)
        {
            return Race.Pairs.Count >= 2;
        }

        private void RemovePairs_Execute(object p)
        {
            var range = p as PairsGrid.SelectedPairsRange;
            if (range != null)
            {
                RemovePairs(range);
            }
        }

        private void RemoveRacer_Execute(object p)
        {
            var index = p as PairsGrid.SelectedRacerIndex;
            if (index != null)
            {
                RemoveRacer(index);
            }
        }

        private void ShiftRacersDown_Execute(object p)
        {
            var range = p as PairsGrid.SelectedRacersRange;
            if (range != null)
            {
                ShiftRacersDown(range);
            }
        }

        private void ShiftRacersUp_Execute(object p)
        {
            var range = p as PairsGrid.SelectedRacersRange;
            if (range != null)
            {
                ShiftRacersUp(range);
            }
        }

        private void InsertBefore_Execute(object p)
        {
            // Row numbers arrive boxed as Int32; any other parameter is ignored.
            if (p is Int32)
            {
                Int32 currentRow = (Int32)p;

                InsertPair(currentRow, true);
            }
        }

        private void InsertAfter_Execute(object p)
        {
            if (p is Int32)
            {
                Int32 currentRow = (Int32)p;

                InsertPair(currentRow, false);
            }
        }

        private bool SetRacer_CanExecute(object p)
        {
            var data = p as Tuple<PairsGrid.SelectedRacerIndex, object>;
            return data != null && data.Item2 is Reg.RaceParticipant;
        }

        private void SetRacer_Execute(object p)
        {
            // These direct casts throw on any other parameter shape, and they match the check in
            // SetRacer_CanExecute; a null racer index inside the tuple adds a new pair through
            // SkaterSet.
            var data = (Tuple<PairsGrid.SelectedRacerIndex, object>)p;
            SkaterSet(data.Item1, (Reg.RaceParticipant)data.Item2);
        }

        private bool ClearPairs_CanExecute(object p)
        {
            return Race.Pairs.Count > 0;
        }

        private void ClearPairs_Execute(object p)
        {
            Race.Pairs.Clear();
        }
        #endregion

        private void Race_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the time gains a value while CheckRevised is already true, the setter does not
            // reformat, so RevisedTime is assigned explicitly to show the new time; when the time
            // is cleared, the CheckRevised setter blanks RevisedTime if the box was checked.
            if (e.PropertyName == "HeatsRevisedTime")
            {
                if (Race.HeatsRevisedTime.HasValue == false)
                {
                    CheckRevised = false;
                    ShowRevised = false;
                }
                else
                {
                    CheckRevised = true;
                    ShowRevised = true;

                    RevisedTime = FormattedRevisedTime();
                }
            }
        }
    }
}
