using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Controls;

using Vitesse.Competition.Races.PairsRace;
using Vitesse.UI.Controllers;


namespace Vitesse.UI {

    public partial class PairsGrid : UserControl {

        // 'Header' contain the index, as a string
        private const string fieldKey_Header = "Number";
        /// <summary>
        /// These keys must match the field names in the XAML field layout.
        /// </summary>
        private const string fieldKey_Inner = "InnerRacer";
        private const string fieldKey_Outer = "OuterRacer";

        // Data format used for dragging race participants
        private const string dragFormat_RaceParticipant = "vitesseRaceParticipant";


        // Used for drag n' drop, stores the drag starting point
        Point dragStartPoint;


        // Register the 'DrawMethod' (of type PairDrawMethod) dependency property, which is bound
        // to the combo box and is forwarded to the parent tournament
        public static readonly DependencyProperty DrawMethodProperty =
            DependencyProperty.Register("DrawMethod", typeof(PairDrawMethod), typeof(PairsGrid),
            new FrameworkPropertyMetadata()
            {
                DefaultValue = PairDrawMethod.Random,
                PropertyChangedCallback = new PropertyChangedCallback(OnDrawMethodChanged),
                BindsTwoWayByDefault = true
            });


        // Event handler. Raised when corresponding dependency properity changed
        private static void OnDrawMethodChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            PairsGrid pairsGrid = sender as PairsGrid;

            PairDrawMethod newMethod = (PairDrawMethod)e.NewValue;
            if (pairsGrid != null)
                pairsGrid.DrawMethod_SetSelection(newMethod);
        }
        // Wrapper for the corresponding dependency property
        public PairDrawMethod DrawMethod {
            get { return (PairDrawMethod)GetValue(DrawMethodProperty); }
            set { SetValue(DrawMethodProperty, value); }
        }


        // Register the 'Header' dependency property, which is the text shown on top of the grid
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(PairsGrid)
            );

        public string Header {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }


        // Register the 'BigFontsSetting' dependency property, which is application setting that stores the big fonts setting
        public static readonly DependencyProperty BigFontsSettingProperty =
            DependencyProperty.Register("BigFontsSetting", typeof(string), typeof(PairsGrid),
            new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnBigFontsSettingChanged))
            );

        // Event handler. Raised when corresponding dependency properity changed
        private static void OnBigFontsSettingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            PairsGrid pairsGrid = (PairsGrid)sender;

            string newSetting = (string)e.NewValue;
            // An empty name means no setting is linked. Otherwise the name must be a key in
            // application settings holding a bool, or the cast throws.
            if (newSetting != string.Empty)
                pairsGrid.BigFontsButton.IsChecked = (bool)Properties.Settings.Default[newSetting];
        }
        // Wrapper for the corresponding dependency property
        public string BigFontsSetting {
            get { return (string)GetValue(BigFontsSettingProperty); }
            set {
                SetValue(BigFontsSettingProperty, value);

                // Bindings and XAML call SetValue directly and skip this wrapper, so the callback
                // is what applies the setting in those cases. When set from code, this line
                // applies it a second time.
                if (value != string.Empty)
                    BigFontsButton.IsChecked = (bool)Properties.Settings.Default[value];
            }
        }


        public PairsGrid() {
            InitializeComponent();
            // Selecting the item raises SelectionChanged, which sets DrawMethod to Random,
            // matching the property's default.
            DrawMethodCombo.SelectedItem = ItemRandom;
        }



        // Convenience class. Stores information about selected range of racers
        // Either the inner or the out ouster lane must be selected, not both
        public class SelectedRacersRange {

            public int Lane { get; private set; }
            public int StartRow { get; private set; }
            public int EndRow { get; private set; }


            public SelectedRacersRange(SelectedCellCollection cells) {
                // Lane comes from the first cell only. Grid_SelectedItemsChanged keeps every
                // selected cell in that cell's field, so the first cell stands for all of them.
                // Any field other than the inner one maps to lane 2.
                Lane = cells[0].Field.Name.Equals(fieldKey_Inner) ? 1 : 2;
                // Start and end are seeded from the first cell so min/max gives the right range
                // whatever order the cells were selected in. For example, cells picked on rows 5,
                // 2 and 7 give StartRow 2 and EndRow 7. The collection must not be empty;
                // SelectedRacers checks this.
                StartRow = cells[0].Record.Index;
                EndRow = cells[0].Record.Index;

                foreach (Cell cell in cells) {
                    StartRow = Math.Min(StartRow, cell.Record.Index);
                    EndRow = Math.Max(EndRow, cell.Record.Index);
                }
            }

            public SelectedRacersRange(int lane, int startRow, int endRow) {
                Lane = lane;
                StartRow = startRow;
                EndRow = endRow;
            }
        }


        // Convenience class. Stores information about selected skater
        public class SelectedRacerIndex {
            public int Lane { get; private set; }
            public int Row { get; private set; }


            public SelectedRacerIndex(int row, string fieldKey) {
                Row = row;
                // Lane is 1 only for the inner field. Every other key, including the header
                // column, gives 2.
                Lane = fieldKey.Equals(fieldKey_Inner) ? 1 : 2;
            }

            public SelectedRacerIndex(Cell cell)
                : this(cell.Record.Index, cell.Field.Name) { }
        }


        // Convenience class. Stores information about selected range of pairs
        public class SelectedPairsRange {

            public int StartRow { get; private set; }
            public int EndRow { get; private set; }


            public SelectedPairsRange(SelectedRecordCollection rows) {
                // Seeded from the first record for the same reason as the racers range, and the
                // collection must likewise be non-empty.
                StartRow = rows[0].Index;
                EndRow = rows[0].Index;

                foreach (Record row in rows) {
                    StartRow = Math.Min(StartRow, row.Index);
                    EndRow = Math.Max(EndRow, row.Index);
                }
            }

            public SelectedPairsRange(int startRow, int endRow) {
                StartRow = startRow;
                EndRow = endRow;
            }
        }




        // Defines a convenient method to determine what cell, row and grid are selected
        public SelectedRacersRange SelectedRacers() {
            if (Grid.SelectedItems.Cells.Count > 0)
                return new SelectedRacersRange(Grid.SelectedItems.Cells);

            return null;
        }

        public SelectedRacerIndex SelectedRacer() {
            // Exactly one cell is required; zero or several selected cells return null.
            if (Grid.SelectedItems.Cells.Count == 1)
                return new SelectedRacerIndex(Grid.SelectedItems.Cells[0]);

            return null;
        }

        public SelectedPairsRange SelectedPairs() {
            if (Grid.SelectedItems.Records.Count > 0)
                return new SelectedPairsRange(Grid.SelectedItems.Records);

            return null;
        }


        public void ClearAllSelected() {
            Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
        }








        // Convenience method. Merges two pairs into a Vitesse-specific "quad"
        private void Quads() {
            // Quads needs at least two whole rows selected.
            if (Grid.SelectedItems.Records.Count >= 2) {
                PairsGridController gridController = this.DataContext as PairsGridController;

                if (gridController != null) {

                    // First try to determine the selected pairs
                    SelectedPairsRange pairs = SelectedPairs();

                    // If that failed, determine the selected rows
                    if (pairs == null) {
                        SelectedRacersRange racers = SelectedRacers();

                        if (racers != null) {
                            pairs = new SelectedPairsRange(racers.StartRow, racers.EndRow);
                        }
                    }

                    if (pairs != null)
                        gridController.QuadsCommand.Execute(pairs);

                    // Selection is cleared even when no range could be built.
                    Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);

                }

            }
        }


        // Convenience method. Selects the specfied racers (range). We use it after shifting to re-select the "moved" racers
        private void SelectRacers(SelectedRacersRange range) {

            // The whole range is skipped if either end falls outside the grid. After shifting rows
            // 0–2 up the range becomes -1–1, so nothing is reselected.
            if (range.StartRow >= 0 && range.EndRow < Grid.Records.Count) {
                string fieldKey = (range.Lane == 1) ? fieldKey_Inner : fieldKey_Outer;

                for (int row = range.StartRow; row <= range.EndRow; row++) {
                    if (Grid.Records[row].IsDataRecord)
                        ((DataRecord)Grid.Records[row]).Cells[fieldKey].IsSelected = true;
                }
            }

        }


        // Convenience method. Shifts the selected racers down and moves the whole pair if adjacent members were selected
        private void ShiftRacersDown() {
            PairsGridController gridController = this.DataContext as PairsGridController;

            if (gridController != null) {
                SelectedRacersRange range = SelectedRacers();

                if (range != null) {
                    gridController.ShiftRacersDownCommand.Execute(range);

                    // We must manually un-select destination cells, since default behaviour will be to select the shifted cells as well
                    Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                    // Order matters: execute the shift, then clear, then reselect one row lower.
                    // Rows 2–4 shifted down become 3–5. If the shift reached the last row, EndRow
                    // + 1 equals the record count and SelectRacers selects nothing.
                    SelectRacers(new SelectedRacersRange(range.Lane, range.StartRow + 1, range.EndRow + 1));
                }

            }
        }

        // Convenience method. Shifts the selected racers up and moves the whole pair if adjacent members were selected
        private void ShiftRacersUp() {
            PairsGridController gridController = this.DataContext as PairsGridController;

            if (gridController != null) {
                SelectedRacersRange range = SelectedRacers();

                if (range != null) {
                    gridController.ShiftRacersUpCommand.Execute(range);

                    // We must manually un-select destination cells, since default behaviour will be to select the shifted cells as well
                    Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                    // Same as shifting down, one row higher. Rows 2–4 become 1–3.
                    SelectRacers(new SelectedRacersRange(range.Lane, range.StartRow - 1, range.EndRow - 1));
                }

            }
        }

        // Convenience method. Removes the selected pair(s). Accepts either a cell selection, or a row selection
        private void RemoveSelected() {
            PairsGridController gridController = this.DataContext as PairsGridController;

            if (gridController != null) {
                // A row selection takes precedence. A single racer is removed only when exactly
                // one cell is selected; a multi-cell selection removes nothing.
                SelectedPairsRange pairs = SelectedPairs();

                if (pairs != null)
                    gridController.RemovePairsCommand.Execute(pairs);

                else {
                    SelectedRacerIndex racer = SelectedRacer();

                    if (racer != null)
                        gridController.RemoveRacerCommand.Execute(racer);

                }

                // Cleared in every case, so a stale selection never points at shifted rows.
                Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
            }
        }


        // Convenience method. Inserts new pair before or after the selected rows. If no rows, inserts a pari at every end of the grid
        private void InsertPair(bool insertBefore) {
            PairsGridController gridController = this.DataContext as PairsGridController;

            if (gridController != null) {
                // -1 means "no selection found yet" and is replaced below before use.
                int index = -1;

                if (Grid.Records.Count > 0) {
                    SelectedPairsRange pairs = SelectedPairs();
                    if (pairs != null)
                        index = insertBefore ? pairs.StartRow : pairs.EndRow;

                    else {
                        SelectedRacersRange racers = SelectedRacers();
                        if (racers != null)
                            index = insertBefore ? racers.StartRow : racers.EndRow;

                    }
                    // With nothing selected, insert-before targets the first row and insert-after
                    // targets the last row.
                    if (index == -1)
                        index = insertBefore ? 0 : Grid.Records.Count - 1;

                }
                else {
                    // An empty grid always inserts at 0, whichever direction was asked for.
                    index = 0;

                }

                if (insertBefore)
                    gridController.InsertBeforeCommand.Execute(index);

                else
                    gridController.InsertAfterCommand.Execute(index);

                Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);

                // Insert-after places the new pair one row below the reference, so inserting after
                // row 3 selects row 4. Insert-before puts it at the reference row itself. The
                // inner racer cell of the new pair is selected.
                int newIndex = insertBefore ? index : index + 1;
                SelectRacers(new SelectedRacersRange(1, newIndex, newIndex));
            }
        }

        // Convenience method. Removes all pairs from the table.
        private void ClearPairs() {
            PairsGridController gridController = this.DataContext as PairsGridController;

            // CanExecute is checked first so the question is not asked when there is nothing to
            // clear. The default button is No, so pressing Enter keeps the pairs.
            if (gridController != null && gridController.ClearPairsCommand.CanExecute(null)) {
                if (MessageBox.Show("Remove all pairs?", "Remove All Pairs",
                    MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    gridController.ClearPairsCommand.Execute(null);
            }
        }


        // Convenience method used to determine what cell/row was dragged and what index to use as reference
        private SelectedRacerIndex GetDropRacer(DependencyObject source) {
            // The empty string rather than null lets the Equals calls below run without a null
            // check.
            int index = -1;
            string field = "";

            if (source != null) {
                // The element under the mouse may be nested inside the cell, so the code walks up
                // to the enclosing row and cell presenters.
                DataRecordPresenter row = Infragistics.Windows.Utilities.GetAncestorFromType(source, typeof(DataRecordPresenter), true) as DataRecordPresenter;

                if (row != null) {
                    index = row.Record.Index;

                    CellValuePresenter cell = Infragistics.Windows.Utilities.GetAncestorFromType(source, typeof(CellValuePresenter), true) as CellValuePresenter;

                    if (cell != null)
                        field = cell.Field.Name;
                }
            }

            // Only a drop on an inner or outer racer cell yields a target. Drops on the number
            // column or outside any row return null.
            if (index != -1) {
                if (field.Equals(fieldKey_Inner) || field.Equals(fieldKey_Outer))
                    return new SelectedRacerIndex(index, field);
            }

            return null;
        }





        // Dragging over the grid. Only race participants are accepted
        private void Grid_DragOver(object sender, DragEventArgs e) {
            // Only foreign data is refused here; for a participant the effect offered by the drag
            // source is left unchanged.
            if (!e.Data.GetDataPresent(dragFormat_RaceParticipant)) {
                e.Effects = DragDropEffects.None;
            }
        }

        // End of one drag n' drop. Determined what to do next. We expect to receive a Participant object
        private void Grid_Drop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(dragFormat_RaceParticipant)) {
                PairsGridController gridController = this.DataContext as PairsGridController;

                if (gridController != null) {
                    // Figure out what we dragged, and what we dropped it on
                    DependencyObject target = e.OriginalSource as DependencyObject;

                    SelectedRacerIndex dropRacer = GetDropRacer(target);
                    object raceParticipant = e.Data.GetData(dragFormat_RaceParticipant);

                    // If source and destination was determined, we can move skaters between pairs
                    Tuple<SelectedRacerIndex, object> sourceDestParticipant = new Tuple<SelectedRacerIndex, object>(dropRacer, raceParticipant);
                    if (gridController.SetRacerCommand.CanExecute(sourceDestParticipant))
                        gridController.SetRacerCommand.Execute(sourceDestParticipant);

                }
            }
        }

        // Store the mouse position so we can determine when drag should be initiated
        private void Grid_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Both mouse handlers measure relative to the window (null), so the two points can be
            // compared.
            dragStartPoint = e.GetPosition(null);
        }

        // Start of one drag n' drop. Clears selection and starts dragging the selected skater
        private void Grid_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
            PairsGridController gridController = this.DataContext as PairsGridController;

            if (gridController != null) {
                // Check if a skater was selected, if so and a little mouse action, start drag
                Point mousePos = e.GetPosition(null);
                Vector diff = dragStartPoint - mousePos;

                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) {
                    // A drag starts once either axis moves past the system drag threshold while
                    // the button is still down.
                    if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
                       Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance) {

                        // Only a single selected cell can be dragged; multi-cell selections never
                        // start a drag.
                        SelectedRacerIndex racer = SelectedRacer();

                        if (racer != null) {
                            object raceParticipant = gridController.SkaterForIndex(racer);

                            if (raceParticipant != null) {
                                DataObject dataObj = new DataObject(dragFormat_RaceParticipant, raceParticipant);

                                // DoDragDrop blocks until the drop completes, so the selection is
                                // cleared before it starts.
                                Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);

                                DragDrop.DoDragDrop(this, dataObj, DragDropEffects.Move);

                            }
                        }
                    }
                }
            }
        }








        /************ COMBO BOX HANDLING ************/


        // ComboBox selection changed. Update weather we should uses the parallel lanes drawing method, or the skater order
        private void DrawMethod_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (DrawMethodCombo.SelectedItem == ItemRandom)
                DrawMethod = PairDrawMethod.Random;

            else if (DrawMethodCombo.SelectedItem == ItemOrdered)
                DrawMethod = PairDrawMethod.Ordered;

            else if (DrawMethodCombo.SelectedItem == ItemOrderedRandom)
                DrawMethod = PairDrawMethod.OrderedRandom;
        }


        /* DP callback */
        // 'Drawing method descriptor' changed. Update GUI
        private void DrawMethod_SetSelection(PairDrawMethod method) {
            ComboBoxItem newSelectedItem = null;

            if (method == PairDrawMethod.Random) {
                newSelectedItem = ItemRandom;
            }
            else if (method == PairDrawMethod.Ordered) {
                newSelectedItem = ItemOrdered;
            }
            else if (method == PairDrawMethod.OrderedRandom) {
                newSelectedItem = ItemOrderedRandom;
            }

            // Skipping an unchanged item stops a loop. A combo change sets DrawMethod, whose
            // callback lands here with the item already selected.
            if (newSelectedItem != null && newSelectedItem != DrawMethodCombo.SelectedItem) {
                 DrawMethodCombo.SelectedItem = newSelectedItem;
            }
        }




        /* EVENT HANDLERS */
        // Called after selection changed. Ensures that left and right selection can't span over multiple lanes
        private void Grid_SelectedItemsChanged(object sender, Infragistics.Windows.DataPresenter.Events.SelectedItemsChangedEventArgs e) {
            if (Grid.SelectedItems.Cells.Count > 0) {
                // Every selected cell must share the first cell's field, and any other cell is
                // deselected. SelectedRacersRange relies on this to read a single lane.
                int firstFieldIndex = Grid.SelectedItems.Cells[0].Field.Index;

                // Neighter 'Race order' nor 'Index' can't be selected simultaneously as 'Right'/'Left' racer
                foreach (Cell cell in Grid.SelectedItems.Cells.ToList()) {
                    if (cell.Field.Index != firstFieldIndex)
                        cell.IsSelected = false;
                }
            }
        }


        // Convenience operations - shorcuts in key from
        private void Grid_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            // Only allow these operations if the grid is data-bound
            if (this.DataContext is PairsGridController) {


                // Control-key
                if (e.Key == System.Windows.Input.Key.Down && System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control) {
                    // Marking the key handled first keeps the grid from also acting on it.
                    e.Handled = true;

                    ShiftRacersDown();
                }
                else if (e.Key == System.Windows.Input.Key.Up && System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control) {
                    e.Handled = true;

                    ShiftRacersUp();
                }


                // Non-control-key
                else if (e.Key == System.Windows.Input.Key.Delete || e.Key == System.Windows.Input.Key.Back) {
                    // Delete and Backspace act with any modifiers held.
                    e.Handled = true;

                    RemoveSelected();
                }

                else if (e.Key == System.Windows.Input.Key.Q && System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control) {
                    e.Handled = true;

                    Quads();
                }

            }
        }


        // Disables infamous control+arrow-up/-down
        private void Grid_ExecutingCommand(object sender, Infragistics.Windows.Controls.Events.ExecutingCommandEventArgs e) {
            // With Control held, the grid would also move the active cell up or down while the
            // racers shift. Cancelling leaves only the shift.
            if (e.Command == DataPresenterCommands.CellAbove || e.Command == DataPresenterCommands.CellBelow) {
                if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control) {
                    e.Cancel = true;
                }
            }
        }



        /* Context menu */
        private void menuQuads_Click(object sender, RoutedEventArgs e) {
            Quads();
        }

        private void menuShiftDown_Click(object sender, RoutedEventArgs e) {
            ShiftRacersDown();
        }

        private void menuShiftUp_Click(object sender, RoutedEventArgs e) {
            ShiftRacersUp();
        }

        private void menuRemove_Click(object sender, RoutedEventArgs e) {
            RemoveSelected();
        }

        private void menuClear_Click(object sender, RoutedEventArgs e) {
            ClearPairs();
        }

        private void menuInsertBefore_Click(object sender, RoutedEventArgs e) {
            InsertPair(true);
        }

        private void menuInsertAfter_Click(object sender, RoutedEventArgs e) {
            InsertPair(false);
        }





        /************ BIG FONTS ************/


        // When the toggled, we only update the grid's font size
        private void BigFontsButton_BigFontsChanged(bool bigFonts) {
            // 20 and 12 are device-independent units, and only the grid's font size changes.
            if (bigFonts)
                Grid.FontSize = 20.0;

            else
                Grid.FontSize = 12.0;

            // Persisted only when a setting key is linked. Save writes it right away, so the next
            // start reads the same key through BigFontsSetting.
            if (BigFontsSetting != string.Empty) {
                Properties.Settings.Default[BigFontsSetting] = bigFonts;
                Properties.Settings.Default.Save();
            }
        }





        // Called after we received two LDblClks. Whole header area response on 2xLClk
        public delegate void HeaderDoubleClickHandler(object sender);
        public event HeaderDoubleClickHandler HeaderDoubleClick;
        private void OnHeaderDoubleClick() {
            // fire the event to the listener
            if (HeaderDoubleClick != null)
                HeaderDoubleClick(this);
        }

        private void Header_DoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            OnHeaderDoubleClick();
        }
    }

}
