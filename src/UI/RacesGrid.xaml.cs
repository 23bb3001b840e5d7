/*
 * A WPF user control listing races in an Infragistics grid. It turns button clicks, double clicks
 * and keys into commands on the RacesGridController found in DataContext. Every action does
 * nothing when that controller is missing or the command's CanExecute refuses. Edit, delete and
 * report clear the grid selection only after their command has run. Dragging sends the whole
 * current selection under the "vitesseRace" format.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Infragistics.Windows.DataPresenter;
using System.Collections.Generic;
using Vitesse.UI.Controllers;
using System.Linq;
using Vitesse.Competition.Races;
using System.Windows.Input;

namespace Vitesse.UI {
	/// <summary>
	/// Interaction logic for RacesGrid.xaml
	/// </summary>
	public partial class RacesGrid : UserControl {
		private Point dragStartPoint;

		/// <summary>
		/// The pairs, mass-start and team variants differ only in the RaceStyle value passed to
		/// AddCommand.
		/// </summary>
		void AddPairs() {
			RacesGridController controller = this.DataContext as RacesGridController;
			RacesGridController.RaceStyle style = RacesGridController.RaceStyle.Pairs;
			if (controller != null && controller.AddCommand.CanExecute(style)) {
				controller.AddCommand.Execute(style);
			}
		}
		void AddMassStart() {
			RacesGridController controller = this.DataContext as RacesGridController;
			RacesGridController.RaceStyle style = RacesGridController.RaceStyle.MassStart;
			if (controller != null && controller.AddCommand.CanExecute(style)) {
				controller.AddCommand.Execute(style);
			}
		}
		void AddTeamRace() {
			RacesGridController controller = this.DataContext as RacesGridController;
			RacesGridController.RaceStyle style = RacesGridController.RaceStyle.Team;
			if (controller != null && controller.AddCommand.CanExecute(style)) {
				controller.AddCommand.Execute(style);
			}
		}
		/// <summary>
		/// Passes the selected data items as a list; with nothing selected, the command is not even
		/// asked.
		/// </summary>
		void Edit() {
			RacesGridController controller = this.DataContext as RacesGridController;
			if(controller != null) {
				List<object> races = this.SelectedRaces;
				if(races.Count > 0 && controller.EditCommand.CanExecute(races)) {
					controller.EditCommand.Execute(races);
					this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
				}
			}
		}
		void Delete() {
			RacesGridController controller = this.DataContext as RacesGridController;
			if(controller != null) {
				List<object> races = this.SelectedRaces;
				if(races.Count > 0 && controller.DeleteCommand.CanExecute(races)) {
					controller.DeleteCommand.Execute(races);
					this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
				}
			}
		}
		/// <summary>
		/// Keeps only pairs, mass-start and team races from the selection. For example, if two
		/// races are selected and one is of another type, only one is passed on. If none qualify,
		/// nothing runs and the selection stays.
		/// </summary>
		void PairsReport() {
			RacesGridController controller = this.DataContext as RacesGridController;
			if (controller != null && this.SelectedRaces.Count > 0) {
				List<Race> races = new List<Race>();
				foreach(object o in SelectedRaces) {
					if (o is Vitesse.Competition.Races.PairsRace.PairsRace ||
						o is Vitesse.Competition.Races.MassStart.MassStartRace ||
						o is Vitesse.Competition.Races.TeamRaces.TeamRace) {
							races.Add((Race)o);
					}
				}
				if(races.Count > 0 && controller.PairsReportCommand.CanExecute(races)) {
					controller.PairsReportCommand.Execute(races);
					this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
				}
			}
		}

		public RacesGrid() {
			InitializeComponent();

		}
		public void SetActive(object race) {
			this.Grid.ActiveDataItem = race;
		}
		/// <summary>
		/// Like the participants grid, this keeps only DataRecord items and builds a new list on
		/// each read.
		/// </summary>
		List<object> SelectedRaces {
			get {
				List<object> races = new List<object>();
				foreach(Record record in this.Grid.SelectedItems.Records)
					if(record is DataRecord)
						races.Add((record as DataRecord).DataItem);
				return races;
			}
		}
		private void AddPairs_Click(object sender, RoutedEventArgs e) {
			this.AddPairs();
		}

		private void AddMassStart_Click(object sender, RoutedEventArgs e) {
			this.AddMassStart();
		}

		private void AddTeam_Click(object sender, RoutedEventArgs e) {
			this.AddTeamRace();
		}

		private void Del_Click(object sender, RoutedEventArgs e) {
			this.Delete();
		}

		private void Edit_Click(object sender, RoutedEventArgs e) {
			this.Edit();
		}

		private void Pairs_Click(object sender, RoutedEventArgs e) {
			this.PairsReport();
		}

		private void Grid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			this.Edit();
		}

		/// <summary>
		/// Return edits, Insert or numpad plus adds a pairs race only, and Delete, Backspace or
		/// numpad minus deletes. Only these keys are marked handled; all others pass through to the
		/// grid.
		/// </summary>
		private void Grid_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
			switch(e.Key) {
			case Key.Return:
				e.Handled = true;
				this.Edit();
				break;
			case Key.Insert:
			case Key.Add:
				e.Handled = true;
				this.AddPairs();
				break;
			case Key.Delete:
			case Key.Back:
			case Key.Subtract:
				e.Handled = true;
				this.Delete();
				break;
			}
		}

		private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			this.dragStartPoint = e.GetPosition(null);
		}

		/// <summary>
		/// Unlike the participants grid, any number of selected races may be dragged. The list is
		/// put in the DataObject before the selection is cleared, so clearing does not empty the
		/// payload.
		/// </summary>
		private void Grid_PreviewMouseMove(object sender, MouseEventArgs e) {
			Point position = e.GetPosition(null);
			Vector diff = this.dragStartPoint - position;
			if (e.LeftButton == MouseButtonState.Pressed) {
				if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance) {
					IEnumerable<object> races = SelectedRaces;
					if (races.Count() > 0) {
						DataObject dragData = new DataObject("vitesseRace",races);
						this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
						DragDrop.DoDragDrop(this, dragData, DragDropEffects.Copy);
					}
				}
			}
		}
	}
}
