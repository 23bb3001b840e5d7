using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Vitesse.UI.Controllers;

namespace Vitesse.UI
{
	/// <summary>
	/// Interaction logic for TeamsGrid.xaml
	/// </summary>
	public partial class TeamsGrid : UserControl
	{
		private Point dragStartPoint;

		public TeamsGrid()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A new list on every read: the data items (teams and team skaters) of the selected
		/// records.
		/// </summary>
		public List<object> SelectedItems
		{
			get
			{
				List<object> items = new List<object>();
				foreach (Record record in Grid.SelectedItems.Records)
				{
					if (record is DataRecord)
					{
						items.Add(((DataRecord)record).DataItem);
					}
				}
				return items;
			}
		}

		/// <summary>
		/// Hands the one selected team on for pairing; the selection is cleared in any case.
		/// </summary>
		private void TeamSelected()
		{
			if (DataContext is TeamsGridController controller && Grid.SelectedItems.Records.Count == 1)
			{
				DataRecord record = Grid.SelectedItems.Records[0] as DataRecord;
				if (record != null && controller.TeamSelectedCommand.CanExecute(record.DataItem))
				{
					controller.TeamSelectedCommand.Execute(record.DataItem);
				}
				Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
			}
		}

		private void Grid_InitializeRecord(object sender, InitializeRecordEventArgs e)
		{
			// Teams open expanded, showing their skaters.
			Grid.ExecuteCommand(DataPresenterCommands.ToggleRecordIsExpanded, e.Record);
		}

		private void Grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			TeamSelected();
		}

		private void Grid_KeyDown(object sender, KeyEventArgs e)
		{
			if (DataContext is TeamsGridController controller)
			{
				if (KeyActions.IsSelect(e.Key))
				{
					e.Handled = true;
					TeamSelected();
				}
				else if (KeyActions.IsAdd(e.Key))
				{
					e.Handled = true;
					controller.AddCommand.Execute(null);
				}
				else if (KeyActions.IsDelete(e.Key))
				{
					e.Handled = true;
					controller.RemoveCommand.Execute(null);
					Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
				}
			}
		}

		/// <summary>
		/// A team number typed in the grid is refused when another team holds it, or when it is not
		/// a number.
		/// </summary>
		private void Grid_EditModeEnding(object sender, EditModeEndingEventArgs e)
		{
			if (e.Cell.Field.Name.Equals("Number") && DataContext is TeamsGridController controller)
			{
				uint number;
				if (!UInt32.TryParse(e.Editor.Text, out number) || !controller.RenumberAllowed(e.Cell.Record.DataItem, number))
				{
					e.AcceptChanges = false;
				}
			}
		}

		private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			dragStartPoint = e.GetPosition(null);
		}

		/// <summary>
		/// The controller decides what the one selected row drags: a team as "vitesseTeam", a
		/// skater as "vitesseRaceParticipant", an empty slot nothing.
		/// </summary>
		private void Grid_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (DataContext is TeamsGridController controller && e.LeftButton == MouseButtonState.Pressed)
			{
				Vector diff = dragStartPoint - e.GetPosition(null);
				if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
					Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
				{
					if (Grid.SelectedItems.Records.Count == 1 && Grid.SelectedItems.Records[0] is DataRecord record)
					{
						Tuple<string, object> drag = controller.IsDraggable(record.DataItem);
						if (drag != null)
						{
							// Cleared first because DoDragDrop blocks until the drop completes.
							Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
							DragDrop.DoDragDrop(this, new DataObject(drag.Item1, drag.Item2), DragDropEffects.Copy);
						}
					}
				}
			}
		}

		/// <summary>
		/// The data item (team or team skater) of the row under the pointer, or null.
		/// </summary>
		private object GetDropItem(DependencyObject source)
		{
			if (source != null)
			{
				DataRecordPresenter presenter = Utilities.GetAncestorFromType(source, typeof(DataRecordPresenter), true) as DataRecordPresenter;
				if (presenter != null && presenter.DataRecord != null)
				{
					return presenter.DataRecord.DataItem;
				}
			}
			return null;
		}

		private void Grid_DragOver(object sender, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(DragData.dataKey_RaceParticipant) || GetDropItem(e.OriginalSource as DependencyObject) == null)
			{
				e.Effects = DragDropEffects.None;
			}
		}

		private void Grid_Drop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DragData.dataKey_RaceParticipant) && DataContext is TeamsGridController controller)
			{
				var parameter = new Tuple<object, object>(GetDropItem(e.OriginalSource as DependencyObject), e.Data.GetData(DragData.dataKey_RaceParticipant));
				if (controller.AddSkaterCommand.CanExecute(parameter))
				{
					controller.AddSkaterCommand.Execute(parameter);
				}
			}
		}
	}
}
