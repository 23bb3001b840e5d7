/*
 * A WPF control showing numbered pairs in an Infragistics grid, where each row has a
 * finishing-racer cell and a crossing-racer cell. Key presses and menu clicks go through private
 * helpers. These read the current selection into range objects, pass them to commands on the
 * TeamPairsGridController found in DataContext, then clear the selection and reselect so it
 * follows the rows that moved. Drag and drop carries a team under the "vitesseTeam" format from
 * one selected racer cell to the cell under the drop point. A big-fonts toggle switches the grid
 * font size and can store the choice in application settings.
 */
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Vitesse.UI.Controllers;

namespace Vitesse.UI
{
	/// <summary>
	/// Interaction logic for TeamPairsGrid.xaml
	/// </summary>
	public partial class TeamPairsGrid : UserControl
	{
		// Members

		private const string fieldKey_Header = "Number";
		/// <summary>
		/// A cell in this column is lane 1. Any other field key is treated as lane 2 by the range
		/// and index classes.
		/// </summary>
		private const string fieldKey_Finishing = "FinishingRacer";
		private const string fieldKey_Crossing = "CrossingRacer";

		/// <summary>
		/// Recorded on every preview left-button press and compared on mouse move to decide when a
		/// drag has begun.
		/// </summary>
		private Point dragStartPoint;


		// Initialization

		public TeamPairsGrid()
		{
			InitializeComponent();
		}


		// Header

		public string Header
		{
			get { return (string)GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		// Using a DependencyProperty as the backing store for Header.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty HeaderProperty =
			DependencyProperty.Register("Header", typeof(string), typeof(TeamPairsGrid), new PropertyMetadata());


		// Big Fonts

		public string BigFontsSetting
		{
			// Bindings and styles call SetValue directly and skip this setter, so
			// OnBigFontsSettingChanged repeats the same work for those paths.
			get { return (string)GetValue(BigFontsSettingProperty); }
			set
			{ 
				SetValue(BigFontsSettingProperty, value);
				// An empty name means no setting is linked, so the button state is not read from
				// settings.
				if (value != string.Empty)
				{
					// The value must name a bool setting, because it is cast directly.
					BigFontsButton.IsChecked = (bool)Properties.Settings.Default[value];
				}
			}
		}

		public static readonly DependencyProperty BigFontsSettingProperty =
			DependencyProperty.Register("BigFontsSetting", typeof(string), typeof(TeamPairsGrid), new PropertyMetadata(string.Empty, OnBigFontsSettingChanged));

		private static void OnBigFontsSettingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			TeamPairsGrid grid = (TeamPairsGrid)sender;
			string settingName = (string)e.NewValue;
			if (settingName != string.Empty)
			{
				grid.BigFontsButton.IsChecked = (bool)Properties.Settings.Default[settingName];
			}
		}

		/// <summary>
		/// Checked gives font size 20 and unchecked gives 12. The choice is saved to settings at
		/// once, but only when a setting name is linked.
		/// </summary>
		private void BigFontsButton_BigFontsChanged(bool bigFonts)
		{
			if (bigFonts)
			{
				Grid.FontSize = 20;
			}
			else
			{
				Grid.FontSize = 12;
			}

			if (BigFontsSetting != string.Empty)
			{
				Properties.Settings.Default[BigFontsSetting] = bigFonts;
				Properties.Settings.Default.Save();
			}
		}


		// Events

		public delegate void HeaderDoubleClickHandler(object sender);

		public event HeaderDoubleClickHandler HeaderDoubleClick;

		private void OnHeaderDoubleClick()
		{
			// Raised only when at least one handler is attached.
			if (HeaderDoubleClick != null)
			{
				HeaderDoubleClick.Invoke(this);
			}
		}

		private void Header_DoubleClick(object sender, MouseButtonEventArgs e)
		{
			OnHeaderDoubleClick();
		}


		// Selected Racers

		public class SelectedRacersRange
		{
			/// <summary>
			/// Built from the selected cells. The lane is taken from the first cell only;
			/// Grid_SelectedItemsChanged keeps every selected cell in one column. StartRow and
			/// EndRow are the smallest and largest record index, so cells at rows 4, 2 and 7 give 2
			/// to 7. The cell collection must not be empty, which SelectedRacers checks.
			/// </summary>
			public int Lane { get; private set; }
			public int StartRow { get; private set; }
			public int EndRow { get; private set; }

			public SelectedRacersRange(SelectedCellCollection cells)
			{
				Lane = cells[0].Field.Name.Equals(fieldKey_Finishing) ? 1 : 2;
				StartRow = cells[0].Record.Index;
				EndRow = cells[0].Record.Index;

				foreach (Cell cell in cells)
				{
					StartRow = Math.Min(StartRow, cell.Record.Index);
					EndRow = Math.Max(EndRow, cell.Record.Index);
				}
			}

			/// <summary>
			/// Lets callers build a shifted or single-row range to pass to SelectRacers.
			/// </summary>
			public SelectedRacersRange(int lane, int startRow, int endRow)
			{
				Lane = lane;
				StartRow = startRow;
				EndRow = endRow;
			}
		}

		public class SelectedRacerIndex
		{
			public int Lane { get; private set; }
			public int Row { get; private set; }

			/// <summary>
			/// A field key equal to fieldKey_Finishing gives lane 1; any other key gives lane 2.
			/// </summary>
			public SelectedRacerIndex(int row, string fieldKey)
			{
				Row = row;
				Lane = fieldKey.Equals(fieldKey_Finishing) ? 1 : 2;
			}

			public SelectedRacerIndex(Cell cell) : this(cell.Record.Index, cell.Field.Name) { }
		}

		public class SelectedPairsRange
		{
			/// <summary>
			/// Built from the selected records as the smallest and largest record index, the same
			/// way as SelectedRacersRange. Rows must be non-empty.
			/// </summary>
			public int StartRow { get; private set; }
			public int EndRow { get; private set; }

			public SelectedPairsRange(SelectedRecordCollection rows)
			{
				StartRow = rows[0].Index;
				EndRow = rows[0].Index;

				foreach (Record row in rows)
				{
					StartRow = Math.Min(StartRow, row.Index);
					EndRow = Math.Max(EndRow, row.Index);
				}
			}

			public SelectedPairsRange(int startRow, int endRow)
			{
				StartRow = startRow;
				EndRow = endRow;
			}
		}

		/// <summary>
		/// Returns null when no cells are selected.
		/// </summary>
		public SelectedRacersRange SelectedRacers()
		{
			if (Grid.SelectedItems.Cells.Count > 0)
			{
				return new SelectedRacersRange(Grid.SelectedItems.Cells);
			}

			return null;
		}

		/// <summary>
		/// Returns an index only when exactly one cell is selected, and null for none or several.
		/// </summary>
		public SelectedRacerIndex SelectedRacer()
		{
			if (Grid.SelectedItems.Cells.Count == 1)
			{
				return new SelectedRacerIndex(Grid.SelectedItems.Cells[0]);
			}

			return null;
		}

		public SelectedPairsRange SelectedPairs()
		{
			if (Grid.SelectedItems.Records.Count > 0)
			{
				return new SelectedPairsRange(Grid.SelectedItems.Records);
			}

			return null;
		}

		public void ClearAllSelected()
		{
			Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
		}


		// Edit Racers

		private void SelectRacers(SelectedRacersRange range)
		{
			// If either end is outside the grid, nothing is selected at all. For example, shifting
			// the last row down gives an EndRow equal to the record count, so the selection is
			// lost.
			if (range.StartRow >= 0 && range.EndRow < Grid.Records.Count)
			{
				string fieldKey = range.Lane == 1 ? fieldKey_Finishing : fieldKey_Crossing;
				for (int row = range.StartRow; row <= range.EndRow; ++row)
				{
					// Non-data records are skipped, since only DataRecord exposes Cells by field
					// key.
					if (Grid.Records[row].IsDataRecord)
					{
						((DataRecord)Grid.Records[row]).Cells[fieldKey].IsSelected = true;
					}
				}
			}
		}

		private void ShiftRacersDown()
		{
			if (DataContext is TeamPairsGridController controller)
			{
				SelectedRacersRange selectedRange = SelectedRacers();
				if (selectedRange != null)
				{
					controller.ShiftRacersDownCommand.Execute(selectedRange);
					Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
					// The range is reselected one row lower in the same lane so the selection
					// follows the racers, e.g. rows 2 to 4 become 3 to 5.
					SelectRacers(new SelectedRacersRange(selectedRange.Lane, selectedRange.StartRow + 1, selectedRange.EndRow + 1));
				}
			}
		}

		private void ShiftRacersUp()
		{
			if (DataContext is TeamPairsGridController controller)
			{
				SelectedRacersRange selectedRange = SelectedRacers();
				if (selectedRange != null)
				{
					controller.ShiftRacersUpCommand.Execute(selectedRange);
					Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
					// The range is reselected one row higher, e.g. rows 2 to 4 become 1 to 3. A
					// range that started at row 0 ends at -1 and is not reselected.
					SelectRacers(new SelectedRacersRange(selectedRange.Lane, selectedRange.StartRow - 1, selectedRange.EndRow - 1));
				}
			}
		}

		private void RemoveSelected()
		{
			if (DataContext is TeamPairsGridController controller)
			{
				// Whole selected pairs take priority. A single racer is removed only when no
				// records are selected. Several selected cells remove nothing, but the selection
				// is still cleared.
				SelectedPairsRange selectedPairs = SelectedPairs();
				if (selectedPairs != null)
				{
					controller.RemovePairsCommand.Execute(selectedPairs);
				}
				else
				{
					SelectedRacerIndex selectedRacer = SelectedRacer();
					if (selectedRacer != null)
					{
						controller.RemoveRacerCommand.Execute(selectedRacer);
					}
				}
				Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
			}
		}

		private void InsertPair(bool insertBefore)
		{
			if (DataContext is TeamPairsGridController controller)
			{
				// The row is chosen in this order: selected pairs, then selected racers, then the
				// first or last row. Insert-before uses the start of the range and insert-after
				// uses its end. An empty grid uses row 0.
				int row = -1;

				if (Grid.Records.Count > 0)
				{
					SelectedPairsRange selectedPairsRange = SelectedPairs();
					if (selectedPairsRange != null)
					{
						row = insertBefore ? selectedPairsRange.StartRow : selectedPairsRange.EndRow;
					}
					else
					{
						SelectedRacersRange selectedRacersRange = SelectedRacers();
						if (selectedRacersRange != null)
						{
							row = insertBefore ? selectedRacersRange.StartRow : selectedRacersRange.EndRow;
						}
					}
					if (row == -1)
					{
						row = insertBefore ? 0 : Grid.Records.Count - 1;
					}
				}
				else
				{
					row = 0;
				}
				
				if (insertBefore)
				{
					controller.InsertBeforeCommand.Execute(row);
				}
				else
				{
					controller.InsertAfterCommand.Execute(row);
				}

				Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
				// Selects the finishing cell of the new pair. For example, with pairs 3 to 5
				// selected, insert-after passes 5 and then selects row 6.
				int adjustedRow = insertBefore ? row : (row + 1);
				SelectRacers(new SelectedRacersRange(1, adjustedRow, adjustedRow));
			}
		}

		private void ClearPairs()
		{
			// Conditions short-circuit, so the dialog appears only when the command can run. It
			// defaults to No.
			if (DataContext is TeamPairsGridController controller && controller.ClearPairsCommand.CanExecute(null) && 
				MessageBox.Show("Remove all pairs?", "Remove All Pairs", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
			{
				controller.ClearPairsCommand.Execute(null);
			}
		}


		// Drag and Drop

		private SelectedRacerIndex GetDropRacer(DependencyObject source)
		{
			// Walks up from the element under the pointer to find the row presenter and the cell
			// presenter. Returns null unless both are found and the cell is in a racer column, so
			// a drop on the Number column gives null.
			int drop_index = -1;
			string drop_fieldKey = "";

			if (source != null)
			{
				DataRecordPresenter recordPresenter = Utilities.GetAncestorFromType(source, typeof(DataRecordPresenter), true) as DataRecordPresenter;
				if (recordPresenter != null)
				{
					drop_index = recordPresenter.Record.Index;

					CellValuePresenter cellPresenter = Utilities.GetAncestorFromType(source, typeof(CellValuePresenter), true) as CellValuePresenter;
					if (cellPresenter != null)
					{
						drop_fieldKey = cellPresenter.Field.Name;
					}
				}
			}

			if (drop_index != -1)
			{
				if (drop_fieldKey.Equals(fieldKey_Finishing) || drop_fieldKey.Equals(fieldKey_Crossing))
				{
					return new SelectedRacerIndex(drop_index, drop_fieldKey);
				}
			}

			return null;
		}

		private void Grid_DragOver(object sender, DragEventArgs e)
		{
			// Refuses any other data format. For team data the default effect is left unchanged.
			if (!e.Data.GetDataPresent("vitesseTeam"))
			{
				e.Effects = DragDropEffects.None;
			}
		}

		private void Grid_Drop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent("vitesseTeam"))
			{
				if (DataContext is TeamPairsGridController controller)
				{
					DependencyObject source = e.OriginalSource as DependencyObject;
					var target = GetDropRacer(source);
					var team = e.Data.GetData("vitesseTeam");
					// The target may be null when the drop misses a racer cell. The controller's
					// CanExecute decides whether such a tuple is accepted.
					var tuple = new Tuple<SelectedRacerIndex, Object>(target, team);

					if (controller.SetRacerCommand.CanExecute(tuple))
					{
						controller.SetRacerCommand.Execute(tuple);
					}
				}
			}
		}

		private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			dragStartPoint = e.GetPosition(null);
		}

		private void Grid_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (DataContext is TeamPairsGridController controller)
			{
				Point mousePosition = e.GetPosition(null);
				Vector diff = dragStartPoint - mousePosition;

				// A drag starts only while the left button is down and the pointer has moved past
				// the system drag threshold on either axis since the press.
				if (e.LeftButton == MouseButtonState.Pressed)
				{
					if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
						Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
					{
						SelectedRacerIndex selectedIndex = SelectedRacer();
						if (selectedIndex != null)
						{
							// A drag needs exactly one selected racer cell that the controller
							// maps to a team.
							object team = controller.TeamForIndex(selectedIndex);
							if (team != null)
							{
								DataObject data = new DataObject("vitesseTeam", team);

								// The selection is cleared before DoDragDrop, which blocks until
								// the drop completes or is cancelled.
								Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
								DragDrop.DoDragDrop(this, data, DragDropEffects.Move);
							}
						}
					}
				}
			}
		}

		private void Grid_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
		{
			// Keeps the selection within one column. Every cell not in the first selected cell's
			// field is deselected. ToList copies the collection first, because changing IsSelected
			// changes the collection during the loop.
			if (Grid.SelectedItems.Cells.Count > 0)
			{
				int fieldIndex = Grid.SelectedItems.Cells[0].Field.Index;
				foreach (Cell cell in Grid.SelectedItems.Cells.ToList())
				{
					if (cell.Field.Index != fieldIndex)
					{
						cell.IsSelected = false;
					}
				}
			}
		}


		// Grid Commands
		private void Grid_KeyDown(object sender, KeyEventArgs e)
		{
			if (DataContext is TeamPairsGridController)
			{
				// The modifier must be exactly Control, so Ctrl+Shift+Down does nothing here.
				// Handled stops the grid from also processing the key.
				if (e.Key == Key.Down && Keyboard.Modifiers == ModifierKeys.Control)
				{
					e.Handled = true;
					ShiftRacersDown();
				}
				else if (e.Key == Key.Up && Keyboard.Modifiers == ModifierKeys.Control)
				{
					e.Handled = true;
					ShiftRacersUp();
				}
				else if (e.Key == Key.Delete || e.Key == Key.Back)
				{
					e.Handled = true;
					RemoveSelected();
				}
			}
		}

		private void Grid_ExecutingCommand(object sender, ExecutingCommandEventArgs e)
		{
			// Cancels the grid's own up and down cell moves while Control is held, so Ctrl+arrow
			// only shifts racers and does not also move the active cell.
			if (e.Command == DataPresenterCommands.CellAbove || e.Command == DataPresenterCommands.CellBelow)
			{
				if (Keyboard.Modifiers == ModifierKeys.Control)
				{
					e.Cancel = true;
				}
			}
		}

		private void menuShiftDown_Click(object sender, RoutedEventArgs e)
		{
			ShiftRacersDown();
		}

		private void menuShiftUp_Click(object sender, RoutedEventArgs e)
		{
			ShiftRacersUp();
		}

		private void menuRemove_Click(object sender, RoutedEventArgs e)
		{
			RemoveSelected();
		}

		private void menuClear_Click(object sender, RoutedEventArgs e)
		{
			ClearPairs();
		}

		private void menuInsertBefore_Click(object sender, RoutedEventArgs e)
		{
			InsertPair(true);
		}

		private void menuInsertAfter_Click(object sender, RoutedEventArgs e)
		{
			InsertPair(false);
		}
	}
}
