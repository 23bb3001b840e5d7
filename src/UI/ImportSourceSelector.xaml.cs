/*
 * Shows a grid of import records that the user can pick from by pressing Enter, double-clicking,
 * keyboard navigation from a search box, or dragging a row out. A XamDataGridSearch built over
 * Grid and the SkatersSearch box sends navigation keys back here, where they are turned into grid
 * commands. Every pick path runs through SkaterSelected, which hands the grid's current data item
 * to the DataContext controller's command. Dragging uses dragStartPoint, which is set on
 * mouse-down and compared on later moves.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Selection;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Vitesse.UI.Controllers;

namespace Vitesse.UI
{
    /// <summary>
    /// Interaction logic for ImportSourceSelector.xaml
    /// </summary>
    public partial class ImportSourceSelector : UserControl
    {
        /// <summary>
        /// Set once in the constructor and used again by SkaterSelected to clear the search target
        /// after each pick.
        /// </summary>
        XamDataGridSearch search;

        public ImportSourceSelector()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because Grid and SkatersSearch only exist after it
            // runs.
            search = new XamDataGridSearch(Grid, SkatersSearch);
            SkatersSearch.NavKeypress += SkatersSearch_NavKeypress;
        }

        List<object> SelectedSkaters
        {
            get
            {
                // Only records that are DataRecords add their DataItem, so other record kinds are
                // skipped; with nothing selected the list is empty.
                List<object> items = new List<object>();
                foreach (var record in Grid.SelectedItems.Records)
                {
                    DataRecord dr = record as DataRecord;
                    if(dr != null)
                    {
                        items.Add(dr.DataItem);
                    }
                }
                return items;
            }
        }

        object SelectedSkater
        {
            get
            {
                return Grid.SelectedDataItem;
            }
        }

        void SkaterSelected()
        {
            // If the DataContext is not this controller, nothing happens and the selection and
            // search text are left as they are.
            var controller = this.DataContext as ImportSourceSelectorController;
            if(controller != null)
            {
                // SelectedSkater may be null here if nothing is selected; the command gets that
                // null as it is.
                controller.SkaterSelectedCommand.Execute(SelectedSkater);
                // After the command runs, the selection and the search target are cleared, so the
                // next pick starts fresh.
                Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                search.ClearTarget();
            }
        }

        public void GridShowRaceNumber(bool show)
        {
            // Skips the change when Grid is null.
            if (Grid != null)
            {
                FieldItem field = Grid.DefaultFieldLayout.Fields["RaceNumber"];
                field.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /*
         * EVENTS
         */

        /// <summary>
        /// Window has loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var controller = this.DataContext as ImportSourceSelectorController;
            if (controller != null)
            {
                // Applies the controller's ShowRaceNumber setting once the control has loaded and
                // its DataContext can be read.
                GridShowRaceNumber(controller.ShowRaceNumber);
            }
        }

        private void SkatersGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marked handled before selecting, so the grid does not also act on Return.
                e.Handled = true;
                SkaterSelected();
            }
        }

        private void SkatersGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SkaterSelected();
        }

        #region Drag

        Point dragStartPoint;

        private void SkatersSearch_NavKeypress(Key navKey)
        {
            switch (navKey)
            {
                // Up, Down, PageUp and PageDown move the grid's active record, and Return picks
                // it; any other key is ignored.
                case Key.Up:
                    Grid.ExecuteCommand(DataPresenterCommands.RecordAbove);
                    break;
                case Key.Down:
                    Grid.ExecuteCommand(DataPresenterCommands.RecordBelow);
                    break;
                case Key.PageUp:
                    Grid.ExecuteCommand(DataPresenterCommands.RecordPageAbove);
                    break;
                case Key.PageDown:
                    Grid.ExecuteCommand(DataPresenterCommands.RecordPageBelow);
                    break;
                case Key.Return:
                    SkaterSelected();
                    break;
            }
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Recorded in the preview phase so the start point is known before the grid handles
            // the press.
            dragStartPoint = e.GetPosition(null);
        }

        private void Grid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(null);
            Vector diff = dragStartPoint - position;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // A drag starts once the pointer has moved past the system threshold on either
                // axis; for example, with a vertical threshold of 4, moving from (100,100) to
                // (103,110) gives a diff of (-3,-10), and the Y move alone starts it.
                if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    if (SelectedSkater != null)
                    {
                        // A drop target can only get the item back under this same format name;
                        // the item is put into the DataObject before the selection is cleared.
                        var data = new DataObject("vitesseImportedMatch", SelectedSkater);
                        Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                        // Offers only Copy, and returns only when the drag ends.
                        DragDrop.DoDragDrop(this, data, DragDropEffects.Copy);
                    }
                }
            }
        }

        #endregion Drag
    }
}
