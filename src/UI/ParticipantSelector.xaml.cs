using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Infragistics.Windows.DataPresenter;

using Vitesse.UI.Controllers;

namespace Vitesse.UI
{
	/// <summary>
	/// Interaction logic for ParticipantSelector.xaml
	/// </summary>
	public partial class ParticipantSelector : UserControl
	{
		private Point dragStartPoint;
		private XamDataGridSearch search;

		public ParticipantSelector() {
			this.InitializeComponent();

			// Arrow, page and Return keys pressed in the search box are forwarded to the grid, as
			// in SkaterSelector.
			this.search = new XamDataGridSearch(this.ParticipantsGrid, this.ParticipantsSearch);
			this.ParticipantsSearch.NavKeypress += new SearchBox.NavKeypressHandler(this.ParticipantsSearch_NavKeypress);
		}

		/// <summary>
		/// Builds a new list on every read; records that are not data records are skipped.
		/// </summary>
		List<object> SelectedParticipants {
			get {
				List<object> participants = new List<object>();
				foreach(var record in this.ParticipantsGrid.SelectedItems.Records) {
					DataRecord drecord = record as DataRecord;
					if(drecord != null) {
						participants.Add(drecord.DataItem);
					}
				}
				return participants;
			}
		}

		void ParticipantsSelected() {
			ParticipantSelectorController controller = this.DataContext as ParticipantSelectorController;
			if(controller != null) {
				// Runs before the selection is cleared, because the list is built from it.
				controller.ParticipantsSelectedCommand.Execute(this.SelectedParticipants);
				this.ParticipantsGrid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
				this.search.ClearTarget();
			}
		}

		void ParticipantsSearch_NavKeypress(Key navKey) {
			switch(navKey) {
				case Key.Up:
					this.ParticipantsGrid.ExecuteCommand(DataPresenterCommands.RecordAbove);
					break;
				case Key.Down:
					this.ParticipantsGrid.ExecuteCommand(DataPresenterCommands.RecordBelow);
					break;
				case Key.PageUp:
					this.ParticipantsGrid.ExecuteCommand(DataPresenterCommands.RecordPageAbove);
					break;
				case Key.PageDown:
					this.ParticipantsGrid.ExecuteCommand(DataPresenterCommands.RecordPageBelow);
					break;
				case Key.Return:
					this.ParticipantsSelected();
					break;
			}
		}

		void ParticipantsGrid_KeyDown(object sender, KeyEventArgs e) {
			if(KeyActions.IsSelect(e.Key)) {
				e.Handled = true;
				this.ParticipantsSelected();
			}
		}

		void ParticipantsGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
			this.ParticipantsSelected();
		}

		void ParticipantsGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			this.dragStartPoint = e.GetPosition(null);
		}

		/// <summary>
		/// The selected participants are dragged as a list under "vitesseParticipants", the format
		/// RaceParticipantsGrid accepts.
		/// </summary>
		void ParticipantsGrid_PreviewMouseMove(object sender, MouseEventArgs e) {
			Vector diff = this.dragStartPoint - e.GetPosition(null);
			if(e.LeftButton == MouseButtonState.Pressed
				&& (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance
				|| Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)) {
				List<object> participants = this.SelectedParticipants;
				if(participants.Count > 0) {
					DataObject dragData = new DataObject(DragData.dataKey_Participants, participants);
					// Cleared first because DoDragDrop blocks until the drop completes.
					this.ParticipantsGrid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
					DragDrop.DoDragDrop(this, dragData, DragDropEffects.Copy);
				}
			}
		}
	}
}
