/*
 * Lets the user choose skaters from a grid, either with the grid itself or from a search box whose
 * arrow, page and Return keys are forwarded to the grid. A XamDataGridSearch object is built over
 * the grid and the search box. Return or a double click collects the selected data items and runs
 * the SkaterSelectorController's SkatersSelectedCommand, then clears the grid selection and the
 * search target for the next pick.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using Infragistics.Windows.DataPresenter;

using Vitesse.UI.Controllers;
using Vitesse.Data;

namespace Vitesse.UI
{
	/// <summary>
	/// Interaction logic for SkaterSelector.xaml
	/// </summary>
	public partial class SkaterSelector : UserControl
	{
		private XamDataGridSearch search;
		
		public SkaterSelector() {
			this.InitializeComponent();

			this.search = new XamDataGridSearch(this.SkatersGrid, this.SkatersSearch);
			this.SkatersSearch.NavKeypress += new SearchBox.NavKeypressHandler(this.SkatersSearch_NavKeypress);
		}
		
		/// <summary>
		/// Builds a new list of the data items behind the selected DataRecords each time it is
		/// read; it is empty when nothing is selected.
		/// </summary>
		List<object> SelectedSkaters {
			get {
				List<object> skaters = new List<object>();
				foreach(var record in this.SkatersGrid.SelectedItems.Records) {
					DataRecord drecord = record as DataRecord;
					if(drecord != null) {
						skaters.Add(drecord.DataItem);
					}
				}
				return skaters;
			}
		}
		
		void SkatersGrid_KeyDown(object sender, KeyEventArgs e) {
			if(e.Key == Key.Return) {
				e.Handled = true;
				this.SkatersSelected();
			}
		}

		void SkatersGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
			this.SkatersSelected();
		}

		void SkatersSelected() {
			SkaterSelectorController controller = this.DataContext as SkaterSelectorController;
			if(controller != null) {
				// The list is built before the selection is cleared on the next line, so this
				// order must be kept; the command runs even with an empty list.
				controller.SkatersSelectedCommand.Execute(this.SelectedSkaters);
				this.SkatersGrid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
				this.search.ClearTarget();
			}
		}
		
		void SkatersSearch_NavKeypress(Key navKey) {
			switch(navKey) {
				case Key.Up:
					this.SkatersGrid.ExecuteCommand(DataPresenterCommands.RecordAbove);
					break;
				case Key.Down:
					this.SkatersGrid.ExecuteCommand(DataPresenterCommands.RecordBelow);
					break;
				case Key.PageUp:
					this.SkatersGrid.ExecuteCommand(DataPresenterCommands.RecordPageAbove);
					break;
				case Key.PageDown:
					this.SkatersGrid.ExecuteCommand(DataPresenterCommands.RecordPageBelow);
					break;
				case Key.Return:
					this.SkatersSelected();
					break;
			}
		}
	}
}
