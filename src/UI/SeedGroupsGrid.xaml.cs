/*
 * A hierarchical data grid of seed groups whose user actions are turned into commands on a
 * SeedGroupsGridController read from DataContext. Double-click or Enter on a single selected
 * record runs SkaterSelectedCommand; Insert or + runs AddCommand, and Delete, Backspace or - runs
 * RemoveCommand. Dragging a single selected record carries its data item under the
 * "vitesseRaceParticipant" format, and dropping it on any row hands the row's top-level record and
 * the item to AddSkaterCommand. A big-fonts toggle resizes the grid and, when BigFontsSetting
 * names an application setting, saves the choice there. Without a controller as DataContext,
 * double-click selection, keys, dragging and dropping do nothing.
 */
using Vitesse.UI.Controllers;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Vitesse.UI
{
    public partial class SeedGroupsGrid : UserControl
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(SeedGroupsGrid));
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public delegate void HeaderDoubleClickHandler(object sender);
        public event HeaderDoubleClickHandler HeaderDoubleClick;

        private void OnHeaderDoubleClick()
        {
            if(HeaderDoubleClick != null) HeaderDoubleClick(this);
        }

        public static readonly DependencyProperty BigFontsSettingProperty =
            DependencyProperty.Register("BigFontsSetting", typeof(string), typeof(SeedGroupsGrid), new PropertyMetadata(string.Empty, OnBigFontsSettingChanged));
        public string BigFontsSetting
        {
            get { return (string)GetValue(BigFontsSettingProperty); }
            set { SetValue(BigFontsSettingProperty, value); }
        }

        /// <summary>
        /// Loads the saved bool from the named application setting into the toggle so the grid
        /// opens in the stored state; an empty name leaves the button alone.
        /// </summary>
        private static void OnBigFontsSettingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SeedGroupsGrid ucGrid = sender as SeedGroupsGrid;
            string setting = (string)e.NewValue;
            if (setting != string.Empty)
                ucGrid.BigFontsButton.IsChecked = (bool)Properties.Settings.Default[setting];
        }

        public SeedGroupsGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the bound data objects of the selected records, skipping any selected record
        /// that is not a DataRecord.
        /// </summary>
        public List<object> SelectedItems
        {
            get
            {
                List<object> items = new List<object>();
                foreach (Record selectedRecord in Grid.SelectedItems.Records)
                {
                    DataRecord dataRecord = selectedRecord as DataRecord;
                    if (dataRecord != null)
                    {
                        items.Add(dataRecord.DataItem);
                    }
                }
                return items;
            }
        }

        /// <summary>
        /// Acts only when exactly one record is selected, and clears the selection afterwards
        /// whether or not the command accepted the item.
        /// </summary>
        private void ItemSelected()
        {
            SeedGroupsGridController ctrl = this.DataContext as SeedGroupsGridController;
            if (ctrl != null)
            {
                if (Grid.SelectedItems.Records.Count == 1)
                {
                    DataRecord record = Grid.SelectedItems.Records[0] as DataRecord;
                    if (record != null)
                    {
                        if (ctrl.SkaterSelectedCommand.CanExecute(record.DataItem))
                        {
                            ctrl.SkaterSelectedCommand.Execute(record.DataItem);
                        }
                    }
                    Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                }
            }
        }

        /// <summary>
        /// Each record's expanded state is flipped once when the grid creates it, so records start
        /// in the opposite of the grid's default state.
        /// </summary>
        private void Grid_InitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            Grid.ExecuteCommand(DataPresenterCommands.ToggleRecordIsExpanded, e.Record);
        }

        private void Grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ItemSelected();
        }

        /// <summary>
        /// Handled is set before CanExecute is checked, so a mapped key never reaches the grid's
        /// own handling even when the command refuses it.
        /// </summary>
        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            SeedGroupsGridController ctrl = this.DataContext as SeedGroupsGridController;
            if (ctrl != null)
            {
                if (e.Key == Key.Return)
                {
                    e.Handled = true;
                    ItemSelected();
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
                        // Selection is cleared only after a remove actually ran, leaving it in
                        // place when RemoveCommand refused.
                        Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                    }
                }
            }
        }

        /// <summary>
        /// Big fonts use size 20 and widen SeedTime cells in the second field layout (index 1) to
        /// 90, while normal fonts use 12 and 60, so the column keeps room for the larger text.
        /// </summary>
        private void BigFontsButton_BigFontsChanged(bool BigFonts)
        {
            if (BigFonts)
            {
                Grid.FontSize = 20;
                Grid.FieldLayouts[1].Fields["SeedTime"].Settings.CellMaxWidth = 90;
            }
            else
            {
                Grid.FontSize = 12;
                Grid.FieldLayouts[1].Fields["SeedTime"].Settings.CellMaxWidth = 60;
            }
            if (BigFontsSetting != string.Empty)
            {
                // Saved immediately so the choice persists; the same setting name is read back in
                // OnBigFontsSettingChanged.
                Properties.Settings.Default[BigFontsSetting] = BigFonts;
                Properties.Settings.Default.Save();
            }
        }

        private void Header_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            OnHeaderDoubleClick();
        }

        /// <summary>
        /// Both this point and the move position use GetPosition(null), so their difference is the
        /// mouse travel since the button went down.
        /// </summary>
        private Point dragStartPoint;
        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStartPoint = e.GetPosition(null);
        }

        /// <summary>
        /// A drag starts only once the travel exceeds the system thresholds; e.g. with a 4-unit
        /// horizontal limit, a move from X=10 to X=15 gives diff.X = -5 and |-5| &gt; 4 starts it.
        /// SkaterSelectedCommand.CanExecute decides whether the record may be dragged at all.
        /// </summary>
        private void Grid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            SeedGroupsGridController ctrl = this.DataContext as SeedGroupsGridController;
            if (ctrl != null)
            {
                Point mousePos = e.GetPosition(null);
                Vector diff = dragStartPoint - mousePos;

                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        if (Grid.SelectedItems.Records.Count == 1)
                        {
                            DataRecord record = Grid.SelectedItems.Records[0] as DataRecord;
                            if (record != null)
                            {
                                if (ctrl.SkaterSelectedCommand.CanExecute(record.DataItem))
                                {
                                    // This format string must match the one checked in
                                    // Grid_DragOver and Grid_Drop, or drops are refused.
                                    var dragData = new DataObject("vitesseRaceParticipant", record.DataItem);
                                    Grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                                    // Selection is cleared before DoDragDrop, which blocks until
                                    // the drop finishes or is cancelled.
                                    DragDrop.DoDragDrop(this, dragData, DragDropEffects.Copy);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Climbs the visual tree from the element under the mouse to its record presenter, then up
        /// the parent records to the root, so dropping on a child row targets its top-level group;
        /// returns null outside any record.
        /// </summary>
        private DataRecord GetDropGroup(DependencyObject source)
        {
            if (source != null)
            {
                DataRecordPresenter presenter = Utilities.GetAncestorFromType(source, typeof(DataRecordPresenter), true) as DataRecordPresenter;
                if (presenter != null)
                {
                    DataRecord record = presenter.DataRecord;
                    while (record.ParentDataRecord != null) record = record.ParentDataRecord;
                    return record;
                }
            }
            return null;
        }

        /// <summary>
        /// Refuses foreign data and positions outside any record; otherwise the effect is left
        /// unchanged.
        /// </summary>
        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("vitesseRaceParticipant"))
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            
            DependencyObject source = e.OriginalSource as DependencyObject;
            DataRecord record = GetDropGroup(source);
            if (record == null)
                e.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// The group is resolved again from the drop point, and the controller receives Tuple(group
        /// item, dropped item) and decides through AddSkaterCommand.CanExecute.
        /// </summary>
        private void Grid_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("vitesseRaceParticipant"))
            {
                SeedGroupsGridController ctrl = this.DataContext as SeedGroupsGridController;
                if (ctrl != null)
                {
                    DependencyObject source = e.OriginalSource as DependencyObject;
                    DataRecord record = GetDropGroup(source);
                    object droppedSkater = e.Data.GetData("vitesseRaceParticipant");
                    if (record != null)
                    {
                        Tuple<object, object> param = new Tuple<object, object>(record.DataItem, droppedSkater);
                        if (ctrl.AddSkaterCommand.CanExecute(param))
                            ctrl.AddSkaterCommand.Execute(param);
                    }
                }
            }
        }
    }
}
