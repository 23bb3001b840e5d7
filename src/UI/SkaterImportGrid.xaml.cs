/*
 * Hosts a grid of imported skater rows and relays user actions on it (delete key, clear and match
 * buttons, the potential-matches button, drag and drop) to the ISkaterImportGridController found
 * in the DataContext. Every handler casts the DataContext afresh and does nothing when it is not
 * such a controller. The grid's active and selected records are the shared state: SelectedMatch
 * reads or sets the selection, and UnmatchedNext, UnmatchedPrev and UnmatchedFirst move the active
 * record to a row the controller reports as unmatched. Drops carrying the "vitesseImportedMatch"
 * format are passed out through the ImportMatchDropped event rather than to the controller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;

using Vitesse.UI.Controllers;
using Vitesse.Data;
using Vitesse.Options;

namespace Vitesse.UI
{
	/// <summary>
	/// Interaction logic for SkaterImportGrid.xaml
	/// </summary>
	public partial class SkaterImportGrid : UserControl
	{
		public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(SkaterImportGrid));
		
		public SkaterImportGrid() {
			this.InitializeComponent();
		}
		
		/// <summary>
		/// Shows or collapses the RaceNumber column of the default field layout; calls made before
		/// the grid exists are ignored.
		/// </summary>
		public void GridShowRaceNumber(bool show) {
			if(Grid != null) {
				Grid.DefaultFieldLayout.Fields["RaceNumber"].Visibility = show ? Visibility.Visible : Visibility.Collapsed;
			}
		}
		
		/// <summary>
		/// Applies the controller's ShowRaceNumber once the control has loaded, since the
		/// DataContext may not be set at construction.
		/// </summary>
		void Window_Loaded(object sender, RoutedEventArgs e) {
			ISkaterImportGridController controller = this.DataContext as ISkaterImportGridController;
			if(controller != null) {
				this.GridShowRaceNumber(controller.ShowRaceNumber);
			}
		}
		
		void Grid_KeyDown(object sender, KeyEventArgs e) {
			ISkaterImportGridController controller = this.DataContext as ISkaterImportGridController;
			// Marking the key handled stops the grid's own handling of the delete key; the
			// selected row's match is cleared only if the command allows it, and the selection is
			// cleared either way.
			if(controller != null && KeyActions.IsDelete(e.Key)) {
				e.Handled = true;
				
				object selectedMatch = this.SelectedMatch;
				if(controller.ClearMatchCommand.CanExecute(selectedMatch)) {
					controller.ClearMatchCommand.Execute(selectedMatch);
				}
				
				this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
			}
		}
		
		void ParticipantsClear_Click(object sender, RoutedEventArgs e) {
			ISkaterImportGridController controller = this.DataContext as ISkaterImportGridController;
			if(controller != null) {
				// The flag is true only when Control alone is held, because Keyboard.Modifiers is
				// compared as a whole; Ctrl+Shift gives false.
				controller.ImportsClearCommand.Execute(Keyboard.Modifiers == ModifierKeys.Control);
			}
		}

		void ParticipantsMatch_Click(object sender, RoutedEventArgs e) {
			ISkaterImportGridController controller = this.DataContext as ISkaterImportGridController;
			if(controller != null) {
				controller.MatchCommand.Execute(Keyboard.Modifiers == ModifierKeys.Control);
			}
		}

		void UnmatchedPrev_Click(object sender, RoutedEventArgs e) {
			this.UnmatchedPrev();
		}
		
		void UnmatchedNext_Click(object sender, RoutedEventArgs e) {
			this.UnmatchedNext();
		}
		
		/// <summary>
		/// Carries the row and the screen position handed to ShowPotentialCommand so the controller
		/// can place its popup next to the button.
		/// </summary>
		public class PotentialInfo {
			public object SelectedMatch { get; private set; }
			public Point Location { get; private set; }
			public PotentialInfo(object selectedMatch, Point location) {
				this.SelectedMatch = selectedMatch;
				this.Location = location;
			}
		}
		
		void PotentialButton_Click(object sender, RoutedEventArgs e) {
			Button btn = sender as Button;
			ISkaterImportGridController controller = this.DataContext as ISkaterImportGridController;
			if(btn != null && controller != null && this.SelectedMatch != null) {
				// PointToScreen gives device pixels, which TransformFromDevice turns into
				// device-independent units; at 150% scaling, a pixel point of (300,150) becomes
				// (200,100).
				Point origPos = btn.PointToScreen(new Point(0,0));
				Point pt = PresentationSource.FromVisual(btn).CompositionTarget.TransformFromDevice.Transform(origPos);
				controller.ShowPotentialCommand.Execute(new PotentialInfo(this.Grid.ActiveDataItem, pt));
			}
		}
		
		/// <summary>
		/// With no active row, the search starts at the first record and accepts it if unmatched;
		/// otherwise it steps forward until an unmatched row is found or RecordNext fails, leaving
		/// the active record at the last row reached.
		/// </summary>
		public void UnmatchedNext() {
			ISkaterImportGridController controller = this.DataContext as ISkaterImportGridController;
			if(controller != null && this.Grid.Records.Count > 0) {
				bool success = false;
				if(this.Grid.ActiveDataItem == null) {
					this.Grid.ExecuteCommand(DataPresenterCommands.RecordFirstOverall);
					if(controller.IsUnmatched(this.Grid.ActiveDataItem)) {
						return;
					}
				}
				
				success = this.Grid.ExecuteCommand(DataPresenterCommands.RecordNext);
				while(success) {
					if(controller.IsUnmatched(this.Grid.ActiveDataItem)) {
						return;
					}
					
					success = this.Grid.ExecuteCommand(DataPresenterCommands.RecordNext);
				}
			}
		}
		
		/// <summary>
		/// Mirror of UnmatchedNext: it starts from the last record when none is active and steps
		/// backward with RecordPrevious.
		/// </summary>
		public void UnmatchedPrev() {
			ISkaterImportGridController controller = this.DataContext as ISkaterImportGridController;
			if(controller != null && this.Grid.Records.Count > 0) {
				bool success = false;
				if(this.Grid.ActiveDataItem == null) {
					this.Grid.ExecuteCommand(DataPresenterCommands.RecordLastOverall);
					if(controller.IsUnmatched(this.Grid.ActiveDataItem)) {
						return;
					}
				}
				
				success = this.Grid.ExecuteCommand(DataPresenterCommands.RecordPrevious);
				while(success) {
					if(controller.IsUnmatched(this.Grid.ActiveDataItem)) {
						return;
					}
					
					success = this.Grid.ExecuteCommand(DataPresenterCommands.RecordPrevious);
				}
			}
		}
		
		public void UnmatchedFirst() {
			// Clearing the active item makes UnmatchedNext begin at the first record, so the first
			// row itself can be the result.
			this.Grid.ActiveDataItem = null;
			this.UnmatchedNext();
		}
        
        public object SelectedMatch {
			get {
				// Returns the data item of the first selected record, or null when nothing is
				// selected or that record is not a DataRecord.
				if(this.Grid.SelectedItems.Records.Count > 0) {
					DataRecord record = this.Grid.SelectedItems.Records[0] as DataRecord;
					if(record != null) {
						return record.DataItem;
					}
				}
				return null;
			}
			set {
				// Replaces the selection with the record for the given item; the record is
				// selected only when activating the item produced an active record.
				this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
				this.Grid.ActiveDataItem = value;
				if(this.Grid.ActiveRecord != null) {
					this.Grid.SelectedItems.Records.Add(this.Grid.ActiveRecord);
				}
			}
		}
		
        public string Header {
            get { return (string)this.GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }
        
        /// <summary>
        /// Walks up from the element under the pointer to its enclosing DataRecordPresenter and
        /// returns that row's data item, or null when the point is not over a data row.
        /// </summary>
        private object GetDropRow(DependencyObject source) {
        	object dropedOnto = null;
        	if(source != null) {
				DataRecordPresenter dropPresenter = Utilities.GetAncestorFromType(source, typeof(DataRecordPresenter), true) as DataRecordPresenter;
				if(dropPresenter != null) {
					DataRecord record = dropPresenter.Record as DataRecord;
					if(record != null) {
						dropedOnto = record.DataItem;
					}
				}
			}
			return dropedOnto;
        }
        
        void Grid_DragOver(object sender, DragEventArgs e) {
        	// Refuses drags without the custom format and drags over areas that are not rows;
        	// otherwise the effects offered by the source are left as they are.
        	if(!e.Data.GetDataPresent("vitesseImportedMatch")) {
				e.Effects = DragDropEffects.None;
				return;
			}
        	
        	DependencyObject source = e.OriginalSource as DependencyObject;
        	if(this.GetDropRow(source) == null) {
        		e.Effects = DragDropEffects.None;
        	}
        }
        
        void Grid_Drop(object sender, DragEventArgs e) {
        	if(e.Data.GetDataPresent("vitesseImportedMatch")) {
        		DependencyObject source = e.OriginalSource as DependencyObject;
        		object dropedOnto = this.GetDropRow(source);
        		
	        	if(dropedOnto != null) {
	        		object item = e.Data.GetData("vitesseImportedMatch");
	        		if(item != null) {
	        			this.OnImportMatchDropped(dropedOnto, item);
	        		}
	        	}
        	}
        }

		public delegate void ImportMatchDroppedHandler(object row, object item);
        public event ImportMatchDroppedHandler ImportMatchDropped;
        /// <summary>
        /// Raised only for drops that landed on a row and carried a non-null item.
        /// </summary>
        void OnImportMatchDropped(object row, object item) {
			if(this.ImportMatchDropped != null) {
				this.ImportMatchDropped(row, item);
			}
		}
	}
}
