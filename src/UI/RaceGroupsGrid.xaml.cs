/*
 * Shows race groups in a hierarchical grid and turns mouse and keyboard actions into commands on
 * the RaceGroupsGridController held as data context. Return or double-click opens a single
 * selected race. Insert/Add runs add, and Delete/Back/Subtract runs remove. The Pairs button sends
 * every selected item to the pairs report. Dragging selected rows packs their items under the
 * "vitesseRace" format. Dropping them on any row finds that row's top-level group and passes the
 * group and the items to AddRacesCommand.
 */
namespace Vitesse.UI
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Infragistics.Windows.DataPresenter;
    using Infragistics.Windows.DataPresenter.Events;

    using Vitesse.UI.Controllers;

    public partial class RaceGroupsGrid : UserControl
    {
        /// <summary>
        /// Pointer position relative to the root (GetPosition(null)), captured on each left press;
        /// PreviewMouseMove measures from it to decide when a drag starts.
        /// </summary>
        private Point dragStartPoint;

        public RaceGroupsGrid()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Collects the data items of all selected records and skips records that are not
        /// DataRecords; an empty selection gives an empty list, not null.
        /// </summary>
        public List<object> SelectedItems
        {
            get
            {
                List<object> items = new List<object>();

                foreach (var row in this.Grid.SelectedItems.Records)
                {
                    var record = row as Infragistics.Windows.DataPresenter.DataRecord;
                    if (record != null)
                    {
                        items.Add(record.DataItem);
                    }
                }

                return items;
            }
        }

        /// <summary>
        /// Acts only when exactly one record is selected, so Return or double-click on a
        /// multi-selection does nothing. The selection is cleared even if the command refuses the
        /// item.
        /// </summary>
        private void ItemSelected()
        {
            var ctrl = this.DataContext as RaceGroupsGridController;
            if (ctrl != null && this.Grid.SelectedItems.Records.Count == 1)
            {
                var record = this.Grid.SelectedItems.Records[0] as Infragistics.Windows.DataPresenter.DataRecord;
                if (record != null && ctrl.RaceSelectedCommand.CanExecute(record.DataItem))
                {
                    ctrl.RaceSelectedCommand.Execute(record.DataItem);
                }

                this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
            }
        }

        private void PairsReport()
        {
            var ctrl = this.DataContext as RaceGroupsGridController;
            if (ctrl != null)
            {
                var pairs = this.SelectedItems;
                // Selection is cleared only after the report command actually ran, so a refused
                // request keeps the user's choice.
                if (pairs.Count > 0 && pairs.Count > 0 && ctrl.PairsReportCommand.CanExecute(pairs))
                {
                    ctrl.PairsReportCommand.Execute(pairs);
                    this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                }
            }
        }

        private void Grid_InitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            // Toggles the expanded state of each record as the grid initializes it, so records do
            // not keep the grid's default expansion.
            this.Grid.ExecuteCommand(DataPresenterCommands.ToggleRecordIsExpanded, e.Record);
        }

        private void Grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.ItemSelected();
        }

        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys do nothing unless a controller is bound; recognised keys are marked handled so
            // they stop routing further, and removal clears the selection only after it ran.
            var ctrl = this.DataContext as RaceGroupsGridController;
            if (ctrl != null)
            {
                if (e.Key == Key.Return)
                {
                    e.Handled = true;
                    this.ItemSelected();
                }
                else if (e.Key == Key.Insert || e.Key == Key.Add)
                {
                    e.Handled = true;
                    if (ctrl.AddCommand.CanExecute(null))
                    {
                        ctrl.AddCommand.Execute(null);
                    }
                }
                else if (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Subtract)
                {
                    e.Handled = true;
                    if (ctrl.RemoveCommand.CanExecute(null))
                    {
                        ctrl.RemoveCommand.Execute(null);
                        this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                    }
                }
            }
        }

        private void Pairs_Click(object sender, RoutedEventArgs e)
        {
            this.PairsReport();
        }

        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.dragStartPoint = e.GetPosition(null);
        }

        private void Grid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var ctrl = this.DataContext as RaceGroupsGridController;
            if (ctrl != null)
            {
                Point point = e.GetPosition(null);
                Vector diff = this.dragStartPoint - point;
                // A drag starts only while the left button is held and the pointer has moved past
                // the system minimum on either axis. For example, a press at (100,50) and a
                // pointer at (101,58) starts a drag only if 8 exceeds MinimumVerticalDragDistance.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance
                        || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        if (this.Grid.SelectedItems.Records.Count > 0)
                        {
                            List<object> items = new List<object>();
                            foreach (var row in this.Grid.SelectedItems.Records)
                            {
                                var record = row as Infragistics.Windows.DataPresenter.DataRecord;
                                // Only items that RaceSelectedCommand would accept are dragged, so
                                // its CanExecute also filters what can be moved.
                                if (record != null && ctrl.RaceSelectedCommand.CanExecute(record.DataItem))
                                {
                                    items.Add(record.DataItem);
                                }
                            }

                            if (items.Count > 0)
                            {
                                DataObject dragData = new DataObject("vitesseRace", items);
                                // Selection is cleared before DoDragDrop, which blocks until the
                                // drop ends; the dragged items are already held in the data
                                // object.
                                this.Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                                DragDrop.DoDragDrop(this, dragData, DragDropEffects.Copy);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree from the element under the pointer to its DataRecordPresenter.
        /// It then climbs ParentDataRecord to the top-level record, so a drop on a race inside a
        /// group targets that group. Returns null when the source is null or is outside any record
        /// row.
        /// </summary>
        private DataRecord GetDropGroup(DependencyObject source)
        {
            if (source != null)
            {
                var r = Infragistics.Windows.Utilities.GetAncestorFromType(source, typeof(DataRecordPresenter), true) as DataRecordPresenter;
                if (r != null)
                {
                    var record = r.DataRecord;
                    while (record.ParentDataRecord != null)
                    {
                        record = record.ParentDataRecord;
                    }

                    return record;
                }
            }

            return null;
        }

        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            // Data without the "vitesseRace" format, and positions outside a record row, are
            // refused; otherwise Effects is left as the drag source offered it.
            if (!e.Data.GetDataPresent("vitesseRace"))
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            var source = e.OriginalSource as DependencyObject;
            var record = this.GetDropGroup(source);
            if (record == null)
            {
                e.Effects = DragDropEffects.None;
            }
        }

        private void Grid_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("vitesseRace"))
            {
                var ctrl = this.DataContext as RaceGroupsGridController;
                if (ctrl != null)
                {
                    var source = e.OriginalSource as DependencyObject;
                    var dstRecord = this.GetDropGroup(source);
                    var srcItems = e.Data.GetData("vitesseRace");

                    if (dstRecord != null)
                    {
                        // The controller receives the destination group's item first and the
                        // dragged item list second; a drop outside any row does nothing.
                        var parameter = new Tuple<object, object>(dstRecord.DataItem, srcItems);
                        if (ctrl.AddRacesCommand.CanExecute(parameter))
                        {
                            ctrl.AddRacesCommand.Execute(parameter);
                        }
                    }
                }
            }
        }
    }
}
