/*
 * Shows a mass-start draw list in an Infragistics data grid and turns keyboard, context-menu and
 * drag-and-drop actions into commands on the MassStartDrawGridController found in DataContext.
 * Grid selections become row ranges (SelectedRacersRange) or single row indexes
 * (SelectedRacerIndex), and these are passed as command parameters. After removing, shifting or
 * inserting, the control clears the grid selection. For shifts and inserts it then reselects the
 * affected rows in the Racer column. The DrawMethod property and the combo box keep each other in
 * sync, and the big-fonts toggle is stored in the application setting named by BigFontsSetting.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Vitesse.Competition.Races.MassStart;
using Vitesse.UI.Controllers;

using Infragistics.Windows;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.DataPresenter;

using System;

namespace Vitesse.UI {
    //
    // Displays the individual field grid for the draw list
    public partial class MassStartDrawGrid: UserControl {
        //
        // Note that when the Cell is retrieved for specific field,  it's field Key must match
        // the value in the attribute of the cell in the XAML 'field = "" '
        //

#region Dependency Properties

        public static readonly DependencyProperty DrawMethodProperty = DependencyProperty.Register(nameof(DrawMethod), typeof(MassStartDrawMethod), typeof(MassStartDrawGrid), new FrameworkPropertyMetadata {
            DefaultValue = MassStartDrawMethod.SeedTime,
            PropertyChangedCallback = OnDrawMethodChanged,
            BindsTwoWayByDefault = true
        });

        /// <summary>
        /// Defaults to SeedTime and binds two-way, so choices made in the combo box flow back to
        /// the bound source.
        /// </summary>
        public MassStartDrawMethod DrawMethod {
        get { return (MassStartDrawMethod)GetValue(DrawMethodProperty); }
        set { SetValue(DrawMethodProperty, value); } }
        
        /// <summary>
        /// Moves the new value into the combo box. DrawMethod_SetSelection only assigns
        /// SelectedItem when it differs, so the round trip through DrawMethod_SelectionChanged ends
        /// after one pass.
        /// </summary>
        private static void OnDrawMethodChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var drawGrid = sender as MassStartDrawGrid;
            var drawMethod = (MassStartDrawMethod)e.NewValue;
            if (drawGrid != null)
                drawGrid.DrawMethod_SetSelection(drawMethod);
        }

        /// <summary>
        /// Has no default value and no change callback; it is only stored and returned.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(MassStartDrawGrid));

        public string Header {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Names a boolean entry in Vitesse.Properties.Settings. The empty-string default means no
        /// setting is read or written.
        /// </summary>
        public static readonly DependencyProperty BigFontsSettingProperty = DependencyProperty.Register("BigFontsSetting", typeof(string), typeof(MassStartDrawGrid), new PropertyMetadata(string.Empty, new PropertyChangedCallback(OnBigFontsSettingChanged)));

        /// <summary>
        /// Bindings and XAML call SetValue directly and skip this setter, so
        /// OnBigFontsSettingChanged repeats the lookup. When the value is set from code, the
        /// checkbox is assigned twice with the same value.
        /// </summary>
        public string BigFontsSetting {
            get { return (string)GetValue(BigFontsSettingProperty); }
            set {
                SetValue(BigFontsSettingProperty, value);
                if (value != string.Empty) {
                    // The cast requires the named setting to hold a bool.
                    this.BigFontsButton.IsChecked = (bool)Vitesse.Properties.Settings.Default[value];
                }
            }
        }
        
        private static void OnBigFontsSettingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
            var drawGrid = (MassStartDrawGrid)sender;
            var settingName = (string)e.NewValue;
            if (settingName != string.Empty) {
                drawGrid.BigFontsButton.IsChecked = (bool)Vitesse.Properties.Settings.Default[settingName];
            }
        }

#endregion



#region Selected Positions Support

        // Return the Index of all selected rows
        public class SelectedRacersRange {
            public int StartRow { get; private set; }
            public int EndRow { get; private set; }
            /// <summary>
            /// Takes the smallest and largest index among the selected records. A non-contiguous
            /// selection of rows 2, 5 and 3 therefore becomes 2..5, including the unselected row 4.
            /// Reading rows[0] first requires at least one record.
            /// </summary>
            public SelectedRacersRange(SelectedRecordCollection rows) {
                StartRow = rows[0].Index;
                EndRow = rows[0].Index;
                foreach (var row in rows) {
                    StartRow = Math.Min(StartRow, row.Index);
                    EndRow = Math.Max(EndRow, row.Index);
                }
            }
            /// <summary>
            /// Several selected cells in the same row collapse to that row's index. As with the
            /// record version, at least one cell is required.
            /// </summary>
            public SelectedRacersRange(SelectedCellCollection cells) {
                StartRow = cells[0].Record.Index;
                EndRow = cells[0].Record.Index;
                foreach (var cell in cells) {
                    StartRow = Math.Min(StartRow, cell.Record.Index);
                    EndRow = Math.Max(EndRow, cell.Record.Index);
                }
            }
            /// <summary>
            /// The bounds are not checked here; SelectRacers ignores ranges that fall outside the
            /// grid.
            /// </summary>
            public SelectedRacersRange(int startRow, int endRow) {
                StartRow = startRow;
                EndRow = endRow;
            }
        }

        /// <summary>
        /// Wraps one row index. It is passed to RemoveRacerCommand and SkaterForIndex, and
        /// GetDropRacer uses it to mark the drop target.
        /// </summary>
        public class SelectedRacerIndex {
            public int Row { get; private set; }
            public SelectedRacerIndex(int row) {
                Row = row;
            }
            public SelectedRacerIndex(Cell cell) : this(cell.Record.Index) { }
        }

        /// <summary>
        /// Uses whole-record selection and returns null when no record is selected. RemoveSelected
        /// tries this before falling back to a single cell.
        /// </summary>
        public MassStartDrawGrid.SelectedRacersRange SelectedPositions() {
            if (Grid.SelectedItems.Records.Count > 0) {
                return new SelectedRacersRange(Grid.SelectedItems.Records);
            }
            else {
                return null;
            }
        }

    public MassStartDrawGrid.SelectedRacersRange SelectedRacers() {
            // Infragistics can not return a simple collection of row indexes when we have multiple selection,so we need to iterate over all cells to find the selected rows
            if (Grid.SelectedItems.Cells.Count > 0) {
                return new SelectedRacersRange(Grid.SelectedItems.Cells);
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Exactly one selected cell is required; with two or more cells this returns null, so
        /// dragging and single removal do nothing.
        /// </summary>
        public MassStartDrawGrid.SelectedRacerIndex SelectedRacer() {
            if (Grid.SelectedItems.Cells.Count == 1) {
                // Selected item
                return new SelectedRacerIndex(Grid.SelectedItems.Cells[0]);
            }
            else {
                return null;
            }
        }


        /// <summary>
        /// Shifts the selected range down and then reselects it one row lower. For example, rows
        /// 2..4 become 3..5. If the range already ends on the last row, the new range runs past the
        /// grid and nothing is reselected.
        /// </summary>
        void ShiftRacersDown() {
            var drawGridController = this.DataContext as MassStartDrawGridController;
            if (drawGridController != null) {
                var range = this.SelectedRacers();
                if (range != null) {
                    drawGridController.ShiftRacersDownCommand.Execute(range);
                    // Clears the selection first so the old rows do not stay selected next to the
                    // new ones.
                    this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                    this.SelectRacers(new MassStartDrawGrid.SelectedRacersRange(range.StartRow + 1, range.EndRow + 1));
                }
            }
        }

        /// <summary>
        /// Mirrors ShiftRacersDown. A range that starts at row 0 becomes StartRow -1, and
        /// SelectRacers then selects nothing.
        /// </summary>
        void ShiftRacersUp() {
            var controller = this.DataContext as MassStartDrawGridController;
            if (controller != null) {
                var range = this.SelectedRacers();
                if (range != null) {
                    controller.ShiftRacersUpCommand.Execute(range);
                    this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                    this.SelectRacers(new MassStartDrawGrid.SelectedRacersRange(range.StartRow - 1, range.EndRow - 1));
                }
            }
        }

        public void ClearAllSelected()
        {
            this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
        }

        /// <summary>
        /// Selects the Racer cell of each data record in the range. The whole range is skipped
        /// unless it lies within 0..Count-1. Because only Racer cells are selected,
        /// Grid_SelectedItemsChanged leaves the new selection intact.
        /// </summary>
        void SelectRacers(MassStartDrawGrid.SelectedRacersRange range) {
            if (range.StartRow >= 0 && range.EndRow < this.Grid.Records.Count) {
                for (int i = range.StartRow; i <= range.EndRow; i++) {
                    if (this.Grid.Records[i].IsDataRecord) {
                        var selectedRecord = this.Grid.Records[i] as DataRecord;
                        selectedRecord.Cells[fieldKey_Racer].IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Record selection wins and goes to RemovePositionsCommand. Otherwise exactly one selected
        /// cell goes to RemoveRacerCommand. Several cells with no selected records remove nothing,
        /// though the selection is still cleared.
        /// </summary>
        void RemoveSelected() {
            var controller = this.DataContext as MassStartDrawGridController;
            if (controller != null) {
                var positions = SelectedPositions();
                if (positions != null) {
                    controller.RemovePositionsCommand.Execute(positions);
                }
                else {
                    var racer = SelectedRacer();
                    if (racer != null) {
                        controller.RemoveRacerCommand.Execute(racer);
                    }
                }
                // Clear any selected rows from the grid - these are no longer valid
                this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
            }
        }

        /// <summary>
        /// Inserting before uses the selection's StartRow and inserting after uses its EndRow. For
        /// example, with rows 3..5 selected, "after" sends 5 and then selects row 6, while "before"
        /// sends 3 and selects row 3. With no selection the index is 0 or the last row, and with an
        /// empty grid it is 0.
        /// </summary>
        void InsertPosition(bool insertBefore) {
            var drawGridController = this.DataContext as MassStartDrawGridController;
            if (drawGridController != null) {
                int insertPosition = -1;
                if (this.Grid.Records.Count > 0) {
                    var range = SelectedRacers();
                    if (range != null) {
                        insertPosition = insertBefore ? range.StartRow : range.EndRow;
                    }
                    // SelectedRacers never yields a negative row, so -1 here means nothing was
                    // selected.
                    if (insertPosition == -1) {
                        insertPosition = insertBefore ? 0 : this.Grid.Records.Count - 1;
                    }
                }
                else {
                    // Inserting an position for the first racer
                    insertPosition = 0;
                }
                if (insertBefore) {
                    drawGridController.InsertBeforeCommand.Execute(insertPosition);
                }
                else {
                    drawGridController.InsertAfterCommand.Execute(insertPosition);
                }
                // Clear any selected rows from the grid - these are no longer valid
                this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                // Need to select how ever many positions were inserted...(currently only 1 position at a time supported)
                int newPositionIndex = insertBefore ? insertPosition : insertPosition + 1;
                // After inserting "after" into an empty grid this index is 1, so it is selected
                // only if row 1 exists.
                SelectRacers(new MassStartDrawGrid.SelectedRacersRange(newPositionIndex, newPositionIndex));

            }
        }

        /// <summary>
        /// The user is asked to confirm only when the command can run, and No is the default
        /// button.
        /// </summary>
        private void RemoveAll() {
            var controller = this.DataContext as MassStartDrawGridController;
            if (controller != null) {
                if (controller.RemoveAllCommand.CanExecute(null)) {
                    if (MessageBox.Show("Clear the start list?", "Remove All", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes) {
                        controller.RemoveAllCommand.Execute(null);
                    }
                }
            }
        }

#endregion

        /// <summary>
        /// Marks "no row found" in GetDropRacer.
        /// </summary>
        const int NullIndex = -1;

        private const string fieldKey_Header = "Number";
        /// <summary>
        /// Must equal the Racer field's Name; SelectRacers uses it as a cell key and GetDropRacer
        /// compares against it.
        /// </summary>
        private const string fieldKey_Racer = "Racer";


#region Drag/Drop

        /// <summary>
        /// Recorded in window coordinates on each left-button press, and used in
        /// Grid_PreviewMouseMove to measure how far the pointer has moved.
        /// </summary>
        Point dragStartPoint;

        /// <summary>
        /// Walks up from the element under the pointer to its record presenter and cell presenter.
        /// It returns a row only when the drop landed on a Racer cell, and otherwise returns null.
        /// </summary>
        private SelectedRacerIndex GetDropRacer(DependencyObject source) {
            int index = NullIndex;
            var fieldName = "";
            if (source != null) {
                var rowPresenter = Utilities.GetAncestorFromType(source, typeof(DataRecordPresenter), true) as DataRecordPresenter;
                if (rowPresenter != null) {
                    index = rowPresenter.Record.Index;
                    var cellPresenter = Utilities.GetAncestorFromType(source, typeof(CellValuePresenter), true) as CellValuePresenter;
                    if (cellPresenter != null) {
                        fieldName = cellPresenter.Field.Name;
                    }
                }
            }
            if (index != NullIndex && fieldName.Equals(fieldKey_Racer)) {
                return new SelectedRacerIndex(index);
            }
            return null;
        }

        /// <summary>
        /// Refuses payloads that lack the "vitesseRaceParticipant" format and leaves the offered
        /// effects for those that have it.
        /// </summary>
        private void Grid_DragOver(object sender, DragEventArgs e) {
            // DragDropEffects.None  - make the drop not available
            if (!e.Data.GetDataPresent("vitesseRaceParticipant"))
                e.Effects = DragDropEffects.None;
        }

        private void Grid_Drop(object sender, DragEventArgs e) {

            if (e.Data.GetDataPresent("vitesseRaceParticipant")) {
                var drawGridController = this.DataContext as MassStartDrawGridController;
                if (drawGridController != null) {
                    DependencyObject originalSource = e.OriginalSource as DependencyObject;
                    SelectedRacerIndex dropIndex = GetDropRacer(originalSource);

                    var draggedRacer = e.Data.GetData("vitesseRaceParticipant");
                    // A drop outside a Racer cell still arrives here with a null index;
                    // SetRacerCommand.CanExecute decides whether it is accepted.
                    var rowAndRacer = Tuple.Create(dropIndex, draggedRacer);
                    if (drawGridController.SetRacerCommand.CanExecute(rowAndRacer)) {
                        drawGridController.SetRacerCommand.Execute(rowAndRacer);
                    }
                }
            }
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            dragStartPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Starts a drag only while the left button is held and the pointer has moved beyond the
        /// system minimum drag distance.
        /// </summary>
        private void Grid_PreviewMouseMove(object sender, MouseEventArgs e) {
            var drawGridController = this.DataContext as MassStartDrawGridController;
            if (drawGridController != null) {
                Point position = e.GetPosition(null);
                Vector diff = dragStartPoint - position;
                if (e.LeftButton == MouseButtonState.Pressed
                    && (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance
                    || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)) {
                    // Exactly one selected cell is required.
                    var dragIndex = this.SelectedRacer();
                    if (dragIndex != null) {
                        // Dragging out a racer
                        var draggedRacer = drawGridController.SkaterForIndex(dragIndex);
                        if (draggedRacer != null) {
                            DataObject dragData = new DataObject("vitesseRaceParticipant", draggedRacer);
                            // Clearing the selection first means SelectedRacer returns null
                            // afterwards, so later mouse moves cannot start another drag until a
                            // cell is selected again. DoDragDrop blocks until the drop completes.
                            this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                            DragDrop.DoDragDrop(this, dragData, DragDropEffects.Move);
                        }
                    }
                }
            }
        }

#endregion

        public MassStartDrawGrid() {
            this.InitializeComponent();
            // Matches the combo box to the SeedTime default of DrawMethod.
            this.DrawMethodCombo.SelectedItem = this.ItemSeedTime;
        }

        /// <summary>
        /// Items other than ItemRandom and ItemSeedTime leave DrawMethod unchanged.
        /// </summary>
        private void DrawMethod_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (DrawMethodCombo.SelectedItem == ItemRandom) {
                this.DrawMethod = MassStartDrawMethod.Random;
            }
            else if (DrawMethodCombo.SelectedItem == ItemSeedTime) {
                this.DrawMethod = MassStartDrawMethod.SeedTime;
            }
        }
        /// <summary>
        /// Methods other than Random and SeedTime leave the combo box unchanged.
        /// </summary>
        private void DrawMethod_SetSelection(MassStartDrawMethod method) {
            ComboBoxItem itemToSelect = null;
            if (method == MassStartDrawMethod.Random) {
                itemToSelect = ItemRandom;
            }
            else if (method == MassStartDrawMethod.SeedTime) {
                itemToSelect = ItemSeedTime;
            }
            if (itemToSelect != null) {
                if (itemToSelect != this.DrawMethodCombo.SelectedItem) {
                    this.DrawMethodCombo.SelectedItem = itemToSelect;
                }
            }
        }

        // Restrict the selection to one colum
        private void Grid_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e) {
            // Keeps only the column of the first selected cell. The cells are copied into an array
            // first so that deselecting does not change the collection being iterated.
            if (this.Grid.SelectedItems.Cells.Count > 0) {
                int i = this.Grid.SelectedItems.Cells[0].Field.Index;
                var cells = new Cell[this.Grid.SelectedItems.Cells.Count];
                for (int k = 0; k < cells.Length; k++) {
                    cells[k] = this.Grid.SelectedItems.Cells[k];
                }
                foreach (var cell in cells) {
                    if (cell.Field.Index != i) {
                        cell.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// The Ctrl+Up and Ctrl+Down checks require Control alone, so Ctrl+Shift+Down does not
        /// shift. Keys accepted by KeyActions.IsDelete remove the selection. Nothing happens unless
        /// DataContext is a MassStartDrawGridController.
        /// </summary>
        private void Grid_KeyDown(object sender, KeyEventArgs e) {
            if(this.DataContext is MassStartDrawGridController) {
                if(e.Key == Key.Down && Keyboard.Modifiers == ModifierKeys.Control) {
                    e.Handled = true;
                    this.ShiftRacersDown();
                }
                else if(e.Key == Key.Up && Keyboard.Modifiers == ModifierKeys.Control) {
                    e.Handled = true;
                    this.ShiftRacersUp();
                }
                else if (KeyActions.IsDelete(e.Key)) {
                    e.Handled = true;
                    RemoveSelected();
                }
            }
        }

        // Override the default Infragistics handling of Ctrl-Up & Ctrl-Down so that we can control when the draw will be changed
        // Unless an edit action is occuring we want to move the racer to a different table 'position'
        private void Grid_ExecutingCommand(object sender, ExecutingCommandEventArgs e)
        {
            // Cancel the up and down key as they are used for 'shifting' the racer
            if (e.Command == DataPresenterCommands.CellAbove || e.Command == DataPresenterCommands.CellBelow) {
                // Only Control alone cancels, so plain Up and Down still move between cells while
                // Ctrl+Up and Ctrl+Down are left for shifting.
                if (Keyboard.Modifiers == ModifierKeys.Control) {
                    e.Cancel = true;
                }
            }
        }

        // Verify that the 'Number' when entered is uniqee in the drawlist
        private void Grid_EditModeEnding(object sender, EditModeEndingEventArgs e) {
            // Text that is not a number from 0 to 65535 is rejected, so "70000" and "abc" both
            // fail. A parsed number is kept only if RenumberAllowed accepts it for this record's
            // data item. Without a controller, the edit is accepted unchecked.
            if (e.Cell.Field.Name.Equals("Helmet")) {
                var drawGridController = this.DataContext as MassStartDrawGridController;
                if (drawGridController != null) {
                    ushort newNumber;
                    if (System.UInt16.TryParse(e.Editor.Text, out newNumber)) {
                        if (!drawGridController.RenumberAllowed(e.Cell.Record.DataItem, newNumber)) {
                            e.AcceptChanges = false;
                        }
                    }
                    else {
                        e.AcceptChanges = false;
                    }
                }
            }
        }

        //
        // Context Menu Event Handlers

        private void menuRemove_Click(object sender, RoutedEventArgs e) {
            // Removal, clearing, inserting and shifting from the context menu share the same
            // methods as the keyboard handlers.
            RemoveSelected();
        }
        private void menuClear_Click(object sender, RoutedEventArgs e) {
            RemoveAll();
        }
        private void menuInsertBefore_Click(object sender, RoutedEventArgs e) {
            this.InsertPosition(true);
        }
        private void menuInsertAfter_Click(object sender, RoutedEventArgs e) {
            this.InsertPosition(false);
        }

        private void menuShiftDown_Click(object sender, RoutedEventArgs e) {
            ShiftRacersDown();
        }

        private void menuShiftUp_Click(object sender, RoutedEventArgs e) {
            ShiftRacersUp();
        }

        /// <summary>
        /// Switches the grid between 20 and 12 point text. The choice is saved to disk only when
        /// BigFontsSetting names a setting.
        /// </summary>
        private void BigFontsButton_BigFontsChanged(bool bigFonts) {
            if (bigFonts == true) {
                this.Grid.FontSize = 20L;
            }
            else {
                this.Grid.FontSize = 12L;
            }
            if (this.BigFontsSetting != string.Empty) {
                Vitesse.Properties.Settings.Default[this.BigFontsSetting] = bigFonts;
                Vitesse.Properties.Settings.Default.Save();
            }
        }

#region Header Double Click

        public delegate void HeaderDoubleClickHandler(object sender);
        /// <summary>
        /// Raised with this control as sender and no event data.
        /// </summary>
        public event HeaderDoubleClickHandler HeaderDoubleClick;

        /// <summary>
        /// The null check skips raising the event when nothing has subscribed.
        /// </summary>
        private void OnHeaderDoubleClick() {
            if (HeaderDoubleClick != null) {
                HeaderDoubleClick(this);
            }
        }

        private void Header_DoubleClick(object sender, MouseButtonEventArgs e) {
            OnHeaderDoubleClick();
        }

#endregion
    }
}
