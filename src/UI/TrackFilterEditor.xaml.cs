/*
 * Code-behind for a WPF user control that creates a track list source and fills the action list.
 * Add and Delete button clicks go to commands on a controller in the DataContext. Delete sends the
 * data items behind the grid's selected records as the command parameter, checking CanExecute
 * first.
 */
using Infragistics.Windows.DataPresenter;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Vitesse.Competition.Tracks;
using Vitesse.UI.VModels;
using Vitesse.UI.Controllers;

namespace Vitesse.UI
{
    /// <summary>
    /// Interaction logic for TrackFilterEditor.xaml
    /// </summary>
    public partial class TrackFilterEditor : UserControl
    {
        /// <summary>
        /// Created once in the constructor and exposed read-only, so bindings always see the same
        /// instance.
        /// </summary>
        private ItemsProviderSource trackList;

        public ItemsProviderSource TrackList { get { return this.trackList; } }
        public TrackFilterEditor()
        {
            this.InitializeComponent();
            this.trackList = new ItemsProviderSource(new TrackListView(false), "Location", "Id");
            this.ActionList.ItemsSource = TrackFilter.FilterActionDescriptions;
        }

        private List<object> SelectedTracks
        {
            get
            {
                // A new list is built on each read. Records that aren't DataRecord are skipped, so
                // this can be empty.
                List<object> selected = new List<object>();
                foreach(var record in this.Tracks.SelectedItems.Records)
                {
                    DataRecord dr = record as DataRecord;
                    if(!(dr is null))
                    {
                        selected.Add(dr.DataItem);
                    }
                }
                return selected;
            }
        }

        private void Add()
        {
            // Without a TrackFilterEditorController as DataContext, the buttons do nothing.
            var controller = this.DataContext as TrackFilterEditorController;
            // Add sends null as the parameter.
            if (!(controller is null) && controller.AddCommand.CanExecute(null))
            {
                controller.AddCommand.Execute(null);
            }
        }

        private void Delete()
        {
            var controller = this.DataContext as TrackFilterEditorController;
            if (!(controller is null))
            {
                var selected = this.SelectedTracks;
                // The same list goes to CanExecute and Execute, so both see one snapshot of the
                // selection.
                if (controller.DeleteCommand.CanExecute(selected))
                {
                    controller.DeleteCommand.Execute(selected);
                }
            }
        }

        /// <summary>
        /// The click handlers only delegate, so Add and Delete hold all the logic.
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            Add();
        }

        private void Del_Click(object sender, RoutedEventArgs e)
        {
            Delete();
        }
    }
}
