/*
 * A WPF user control that shows race participants in an Infragistics data grid and exchanges them
 * by drag and drop. A drag carries one selected participant under the "vitesseRaceParticipant"
 * format. A drop is accepted only under "vitesseParticipants" and is handed to ParticipantsDropped
 * subscribers, so the control never changes its own items. The sort column and direction are saved
 * to application settings whenever the grid sorts and restored when it loads. The big-font toggle
 * takes effect only while the BigFonts property is true, and its last state is saved so it can be
 * seeded back into the button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Vitesse.Properties;

namespace Vitesse.UI {
	/// <summary>
	/// Interaction logic for RaceParticipantsGrid.xaml
	/// </summary>
	public partial class RaceParticipantsGrid : UserControl {
		/// <summary>
		/// Raised from Grid_Drop with the dropped collection; subscribers decide what to do with
		/// it.
		/// </summary>
		public delegate void ParticipantsDroppedHandler(IEnumerable<object> items);
		public event ParticipantsDroppedHandler ParticipantsDropped;
		/// <summary>
		/// Set on every left press from GetPosition(null), so it is relative to the window root;
		/// mouse moves are measured against it to decide when a drag begins.
		/// </summary>
		private Point dragStartPoint;

		/// <summary>
		/// Builds a new list on each read from the selected records that are DataRecords; any other
		/// record kind is skipped, so the count can be lower than the selection count.
		/// </summary>
		public List<object> SelectedParticipants {
			get {
				List<object> participants = new List<object>();
				foreach (Record record in Grid.SelectedItems.Records)
					if (record is DataRecord)
						participants.Add((record as DataRecord).DataItem);
				return participants;
			}
		}

		/// <summary>
		/// The null check avoids a NullReferenceException when nobody has subscribed.
		/// </summary>
		private void OnParticipantsDropped(IEnumerable<object> items) {
			if (ParticipantsDropped != null)
				this.ParticipantsDropped(items);
		}

		public RaceParticipantsGrid() {
			InitializeComponent();
		}

		public delegate void HeaderDoubleClickHandler(object sender);
		public event HeaderDoubleClickHandler HeaderDoubleClick;
		private void OnHeaderDoubleClick() {
			if(this.HeaderDoubleClick != null)
				this.HeaderDoubleClick(this);
		}
		public string Header {
			get { return (string)GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(RaceParticipantsGrid));

		/// <summary>
		/// Does nothing unless BigFonts is true. Big mode sets font 20 and caps SeedTime, AgeClass
		/// and RaceNumber at 90, 65 and 70; normal mode uses 12 with 60, 40 and 50. The first field
		/// layout must define all three field names. The choice is saved so the button can be
		/// seeded when BigFonts is next turned on.
		/// </summary>
		private void BigFontsButton_BigFontsChanged(bool bigFonts) {
			if (this.BigFonts) {
				if (bigFonts) {
					this.Grid.FontSize = 20.0;
					FieldLayout layout = this.Grid.FieldLayouts[0];
					layout.Fields["SeedTime"].Settings.CellMaxWidth = 90.0;
					layout.Fields["AgeClass"].Settings.CellMaxWidth = 65.0;
					layout.Fields["RaceNumber"].Settings.CellMaxWidth = 70.0;
				}
				else {
					this.Grid.FontSize = 12.0;
					FieldLayout layout = this.Grid.FieldLayouts[0];
					layout.Fields["SeedTime"].Settings.CellMaxWidth = 60.0;
					layout.Fields["AgeClass"].Settings.CellMaxWidth = 40.0;
					layout.Fields["RaceNumber"].Settings.CellMaxWidth = 50.0;
				}
				Settings.Default.RaceParticipantsBigFonts = bigFonts;
				Settings.Default.Save();
			}
		}

		public bool BigFonts {
			get { return (bool)GetValue(BigFontsProperty); }
			// XAML and bindings call SetValue directly and skip this setter, so OnBigFontsChanged
			// repeats the seeding for those paths.
			set {
				SetValue(BigFontsProperty, value);
				if (value) {
					this.BigFontsButton.IsChecked = Settings.Default.RaceParticipantsBigFonts;
				}
			}
		}
		public static readonly DependencyProperty BigFontsProperty = DependencyProperty.Register("BigFonts", typeof(bool), typeof(RaceParticipantsGrid), new PropertyMetadata(false, new PropertyChangedCallback(OnBigFontsChanged)));
		/// <summary>
		/// Only a change to true seeds the button from the saved setting; a change to false leaves
		/// the fonts and the button as they are.
		/// </summary>
		private static void OnBigFontsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			RaceParticipantsGrid participantsGrid = (RaceParticipantsGrid)sender;
			if ((bool)e.NewValue)
				participantsGrid.BigFontsButton.IsChecked = Settings.Default.RaceParticipantsBigFonts;
		}

		public Style GridStyle {
			get { return (Style)GetValue(GridStyleProperty); }
			set { SetValue(GridStyleProperty, value); }
		}
		public static readonly DependencyProperty GridStyleProperty = DependencyProperty.Register("GridStyle", typeof(Style), typeof(RaceParticipantsGrid), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnGridStyleChanged)));

		/// <summary>
		/// Copies the style onto the grid's data-record cell area; a null value clears it there
		/// too.
		/// </summary>
		private static void OnGridStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
			RaceParticipantsGrid participantsGrid = sender as RaceParticipantsGrid;
			if (participantsGrid != null)
				participantsGrid.Grid.FieldLayoutSettings.DataRecordCellAreaStyle = (Style)e.NewValue;
		}

		private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			this.dragStartPoint = e.GetPosition(null);
		}

		/// <summary>
		/// A drag starts only while the left button is held and the pointer has moved past the
		/// system minimum on either axis since the press. Exactly one selected record is required,
		/// and it must be a DataRecord. The selection is cleared before DoDragDrop, which blocks
		/// until the drop ends, and only Copy is offered.
		/// </summary>
		private void Grid_PreviewMouseMove(object sender, MouseEventArgs e) {
			Point position = e.GetPosition(null);
			Vector diff = this.dragStartPoint - position;
			if (e.LeftButton == MouseButtonState.Pressed) {
				if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance) {
					if (this.Grid.SelectedItems.Records.Count == 1) {
						DataRecord record = this.Grid.SelectedItems.Records[0] as DataRecord;
						if (record != null) {
							DataObject dragData = new DataObject("vitesseRaceParticipant", record.DataItem);
							this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
							DragDrop.DoDragDrop(this, dragData, DragDropEffects.Copy);
						}
					}
				}
			}
		}

		/// <summary>
		/// Data without the "vitesseParticipants" format is refused. This differs from the
		/// "vitesseRaceParticipant" format this control drags out, so its own rows are refused
		/// here.
		/// </summary>
		private void Grid_DragOver(object sender, DragEventArgs e) {
			if (!e.Data.GetDataPresent("vitesseParticipants"))
				e.Effects = DragDropEffects.None;
		}

		/// <summary>
		/// A payload that is not an IEnumerable&lt;object&gt; is ignored without notice.
		/// </summary>
		private void Grid_Drop(object sender, DragEventArgs e) {
			if (e.Data.GetDataPresent("vitesseParticipants")) {
				IEnumerable<object> data = e.Data.GetData("vitesseParticipants") as IEnumerable<object>;
				if (data != null)
					OnParticipantsDropped(data);
			}
		}

		/// <summary>
		/// A blank saved field keeps whatever sort the layout already has. Otherwise any existing
		/// sort descriptions are replaced by the saved field and direction.
		/// </summary>
		private void Grid_Loaded(object sender, RoutedEventArgs e) {
			string field = Settings.Default.RaceParticipantsGridSortField;
			ListSortDirection direction = Settings.Default.RaceParticipantsGridSortAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;
			if (!String.IsNullOrWhiteSpace(field)) {
				this.Grid.DefaultFieldLayout.SortedFields.Clear();
				this.Grid.DefaultFieldLayout.SortedFields.Add(new FieldSortDescription(field, direction, false));
			}
		}

		/// <summary>
		/// Only the first sort description is saved, so a multi-column sort comes back as a single
		/// column. With no sort present, the settings stay unchanged.
		/// </summary>
		private void Grid_Sorted(object sender, SortedEventArgs e) {
			FieldSortDescription sortDescription = this.Grid.DefaultFieldLayout.SortedFields.FirstOrDefault();
			if (sortDescription != null) {
				Settings.Default.RaceParticipantsGridSortField = sortDescription.FieldName;
				Settings.Default.RaceParticipantsGridSortAscending = (sortDescription.Direction == ListSortDirection.Ascending);
				Settings.Default.Save();
			}
		}

		private void Header_DoubleClick(object sender, MouseButtonEventArgs e) {
			this.OnHeaderDoubleClick();
		}
	}
}
