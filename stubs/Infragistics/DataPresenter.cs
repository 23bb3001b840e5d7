// Compile-level stand-in for the Infragistics WPF controls (a commercial library that no package
// registry serves). It does no grid rendering; it only keeps the project's code compiling and joined.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter.Events;

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>
    /// The data grid, without any rendering. It keeps one DataRecord per item of DataSource (in
    /// DataSource order, rebuilt when a collection-changed source changes), an active record and a
    /// selection of records or cells. ExecuteCommand carries out the record navigation commands
    /// and ClearAllSelected; other commands return false.
    /// </summary>
    public class XamDataGrid : Control
    {
        /// <summary>Records a RecordPageAbove/RecordPageBelow moves by; there is no viewport to measure.</summary>
        private const int PageSize = 10;

        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof(IEnumerable), typeof(XamDataGrid),
            new FrameworkPropertyMetadata(null, OnDataSourceChanged));

        private readonly FieldLayoutCollection fieldLayouts = new FieldLayoutCollection();
        private readonly RecordCollectionBase records = new RecordCollectionBase();
        private readonly SelectedItemHolder selectedItems = new SelectedItemHolder();
        private FieldLayoutSettings fieldLayoutSettings;
        private Record activeRecord;
        private Cell activeCell;

        public event EventHandler<SelectedItemsChangedEventArgs> SelectedItemsChanged;
        public event EventHandler<ExecutingCommandEventArgs> ExecutingCommand;
        public event EventHandler<ExecutedCommandEventArgs> ExecutedCommand;
        public event EventHandler<InitializeRecordEventArgs> InitializeRecord;
#pragma warning disable CS0067 // declared so handlers can be attached; see the summaries
        /// <summary>Never raised: the stand-in has no cell editing.</summary>
        public event EventHandler<EditModeEndingEventArgs> EditModeEnding;
        /// <summary>Never raised: the stand-in does no sorting.</summary>
        public event EventHandler<SortedEventArgs> Sorted;
#pragma warning restore CS0067

        public IEnumerable DataSource
        {
            get { return (IEnumerable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public FieldLayoutCollection FieldLayouts
        {
            get { return fieldLayouts; }
        }

        /// <summary>The first field layout; one is added when there is none yet.</summary>
        public FieldLayout DefaultFieldLayout
        {
            get
            {
                if (fieldLayouts.Count == 0) fieldLayouts.Add(new FieldLayout());
                return fieldLayouts[0];
            }
        }

        public FieldLayoutSettings FieldLayoutSettings
        {
            get { return fieldLayoutSettings ?? (fieldLayoutSettings = new FieldLayoutSettings()); }
        }

        public SelectedItemHolder SelectedItems
        {
            get { return selectedItems; }
        }

        public RecordCollectionBase Records
        {
            get { return records; }
        }

        /// <summary>Only a record of this grid can become active; anything else makes it null.</summary>
        public Record ActiveRecord
        {
            get { return activeRecord; }
            set
            {
                Record record = value != null && value.Grid == this ? value : null;
                if (record == activeRecord) return;
                activeRecord = record;
                if (activeCell != null && activeCell.Record != record) activeCell = null;
            }
        }

        /// <summary>The cell last selected, while its record stays the active one.</summary>
        public Cell ActiveCell
        {
            get { return activeCell; }
        }

        /// <summary>DataItem of the active record; setting it activates that item's record (null when absent).</summary>
        public object ActiveDataItem
        {
            get
            {
                DataRecord record = activeRecord as DataRecord;
                return record != null ? record.DataItem : null;
            }
            set { ActiveRecord = FindRecord(value); }
        }

        /// <summary>
        /// DataItem of the first selected record; setting it selects only that item's record and
        /// makes it active (null or an absent item clears the selection).
        /// </summary>
        public object SelectedDataItem
        {
            get
            {
                foreach (Record record in selectedItems.Records)
                {
                    DataRecord dataRecord = record as DataRecord;
                    if (dataRecord != null) return dataRecord.DataItem;
                }
                return null;
            }
            set
            {
                DataRecord record = FindRecord(value);
                bool changed = ClearSelection();
                if (record != null)
                {
                    selectedItems.Records.Items.Add(record);
                    record.isSelected = true;
                    changed = true;
                }
                ActiveRecord = record;
                if (changed) OnSelectedItemsChanged();
            }
        }

        public bool ExecuteCommand(RoutedCommand command)
        {
            return ExecuteCommand(command, null);
        }

        /// <summary>
        /// Carries out ClearAllSelected and the record navigation commands (which move
        /// ActiveRecord only), raising ExecutingCommand before and ExecutedCommand after. Returns
        /// false when the command is not one of these, cannot move (for example RecordNext on the
        /// last record) or is cancelled.
        /// </summary>
        public bool ExecuteCommand(RoutedCommand command, object commandParameter)
        {
            if (command == null) return false;

            Action action = null;
            if (command == DataPresenterCommands.ClearAllSelected)
            {
                action = delegate
                {
                    if (ClearSelection()) OnSelectedItemsChanged();
                };
            }
            else
            {
                int target = NavigationTarget(command);
                if (target >= 0) action = delegate { ActiveRecord = records[target]; };
            }
            if (action == null) return false;

            ExecutingCommandEventArgs executing = new ExecutingCommandEventArgs(command);
            EventHandler<ExecutingCommandEventArgs> executingHandler = ExecutingCommand;
            if (executingHandler != null) executingHandler(this, executing);
            if (executing.Cancel) return false;

            action();

            EventHandler<ExecutedCommandEventArgs> executedHandler = ExecutedCommand;
            if (executedHandler != null) executedHandler(this, new ExecutedCommandEventArgs(command));
            return true;
        }

        /// <summary>Does nothing: there is no rendering, so nothing to scroll.</summary>
        public void BringRecordIntoView(Record record)
        {
        }

        /// <summary>Index the command moves the active record to, or -1 when it is not a navigation command or cannot move.</summary>
        private int NavigationTarget(RoutedCommand command)
        {
            int count = records.Count;
            if (count == 0) return -1;
            int current = activeRecord != null ? activeRecord.Index : -1;

            if (command == DataPresenterCommands.RecordFirstOverall)
                return current == 0 ? -1 : 0;
            if (command == DataPresenterCommands.RecordLastOverall)
                return current == count - 1 ? -1 : count - 1;
            if (current < 0)
            {
                bool relative = command == DataPresenterCommands.RecordNext || command == DataPresenterCommands.RecordBelow
                    || command == DataPresenterCommands.RecordPageBelow || command == DataPresenterCommands.RecordPrevious
                    || command == DataPresenterCommands.RecordAbove || command == DataPresenterCommands.RecordPageAbove;
                return relative ? 0 : -1;
            }
            if (command == DataPresenterCommands.RecordNext || command == DataPresenterCommands.RecordBelow)
                return current + 1 < count ? current + 1 : -1;
            if (command == DataPresenterCommands.RecordPrevious || command == DataPresenterCommands.RecordAbove)
                return current > 0 ? current - 1 : -1;
            if (command == DataPresenterCommands.RecordPageBelow)
                return current + 1 < count ? Math.Min(current + PageSize, count - 1) : -1;
            if (command == DataPresenterCommands.RecordPageAbove)
                return current > 0 ? Math.Max(current - PageSize, 0) : -1;
            return -1;
        }

        private DataRecord FindRecord(object dataItem)
        {
            if (dataItem == null) return null;
            foreach (Record record in records)
            {
                DataRecord dataRecord = record as DataRecord;
                if (dataRecord != null && Equals(dataRecord.DataItem, dataItem)) return dataRecord;
            }
            return null;
        }

        // ---- selection, kept by Record.IsSelected and Cell.IsSelected ----

        /// <summary>Empties both selections; true when anything was selected.</summary>
        private bool ClearSelection()
        {
            bool changed = ClearRecordSelection();
            changed |= ClearCellSelection();
            return changed;
        }

        private bool ClearRecordSelection()
        {
            List<Record> selected = selectedItems.Records.Items;
            if (selected.Count == 0) return false;
            foreach (Record record in selected) record.isSelected = false;
            selected.Clear();
            return true;
        }

        private bool ClearCellSelection()
        {
            List<Cell> selected = selectedItems.Cells.Items;
            if (selected.Count == 0) return false;
            foreach (Cell cell in selected) cell.isSelected = false;
            selected.Clear();
            return true;
        }

        /// <summary>Records and cells are not selected together: selecting one kind clears the other.</summary>
        internal void SetRecordSelected(Record record, bool selected)
        {
            if (record.isSelected == selected) return;
            if (selected)
            {
                ClearCellSelection();
                selectedItems.Records.Items.Add(record);
            }
            else
            {
                selectedItems.Records.Items.Remove(record);
            }
            record.isSelected = selected;
            OnSelectedItemsChanged();
        }

        internal void SetCellSelected(Cell cell, bool selected)
        {
            if (cell.isSelected == selected) return;
            if (selected)
            {
                ClearRecordSelection();
                selectedItems.Cells.Items.Add(cell);
                ActiveRecord = cell.Record;
                activeCell = cell;
            }
            else
            {
                selectedItems.Cells.Items.Remove(cell);
            }
            cell.isSelected = selected;
            OnSelectedItemsChanged();
        }

        private void OnSelectedItemsChanged()
        {
            EventHandler<SelectedItemsChangedEventArgs> handler = SelectedItemsChanged;
            if (handler != null) handler(this, new SelectedItemsChangedEventArgs());
        }

        // ---- records built from DataSource ----

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamDataGrid grid = (XamDataGrid)d;
            INotifyCollectionChanged oldSource = e.OldValue as INotifyCollectionChanged;
            if (oldSource != null) oldSource.CollectionChanged -= grid.OnDataSourceCollectionChanged;
            INotifyCollectionChanged newSource = e.NewValue as INotifyCollectionChanged;
            if (newSource != null) newSource.CollectionChanged += grid.OnDataSourceCollectionChanged;
            grid.RebuildRecords();
        }

        private void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildRecords();
        }

        /// <summary>
        /// One DataRecord per item, in source order. An item that was already shown keeps its
        /// record (and so its selection and active state); records of items gone are dropped from
        /// the selection. New records raise InitializeRecord.
        /// </summary>
        private void RebuildRecords()
        {
            Dictionary<object, Queue<DataRecord>> previous = new Dictionary<object, Queue<DataRecord>>();
            foreach (Record record in records)
            {
                DataRecord dataRecord = record as DataRecord;
                if (dataRecord == null || dataRecord.DataItem == null) continue;
                Queue<DataRecord> queue;
                if (!previous.TryGetValue(dataRecord.DataItem, out queue))
                    previous.Add(dataRecord.DataItem, queue = new Queue<DataRecord>());
                queue.Enqueue(dataRecord);
            }

            List<Record> rebuilt = new List<Record>();
            List<Record> added = new List<Record>();
            IEnumerable source = DataSource;
            if (source != null)
            {
                foreach (object item in source)
                {
                    Queue<DataRecord> queue;
                    DataRecord record;
                    if (item != null && previous.TryGetValue(item, out queue) && queue.Count > 0)
                    {
                        record = queue.Dequeue();
                    }
                    else
                    {
                        record = new DataRecord(this, item);
                        added.Add(record);
                    }
                    record.Index = rebuilt.Count;
                    rebuilt.Add(record);
                }
            }

            HashSet<Record> kept = new HashSet<Record>(rebuilt);
            foreach (Record record in records)
            {
                if (!kept.Contains(record)) record.Grid = null;
            }
            records.Items.Clear();
            records.Items.AddRange(rebuilt);

            bool selectionChanged = false;
            foreach (Record record in selectedItems.Records.Items.FindAll(r => !kept.Contains(r)))
            {
                selectedItems.Records.Items.Remove(record);
                record.isSelected = false;
                selectionChanged = true;
            }
            foreach (Cell cell in selectedItems.Cells.Items.FindAll(c => !kept.Contains(c.Record)))
            {
                selectedItems.Cells.Items.Remove(cell);
                cell.isSelected = false;
                selectionChanged = true;
            }
            if (activeRecord != null && !kept.Contains(activeRecord)) ActiveRecord = null;

            if (rebuilt.Count > 0) AddFieldsFromData(source);

            EventHandler<InitializeRecordEventArgs> handler = InitializeRecord;
            if (handler != null)
            {
                foreach (Record record in added) handler(this, new InitializeRecordEventArgs(record));
            }
            if (selectionChanged) OnSelectedItemsChanged();
        }

        /// <summary>
        /// Like the real grid's automatic fields: a default layout with no fields yet gets one per
        /// property of the data items, so lookups such as Fields["RaceNumber"] find something.
        /// </summary>
        private void AddFieldsFromData(IEnumerable source)
        {
            FieldLayout layout = DefaultFieldLayout;
            if (layout.Fields.Count > 0) return;
            PropertyDescriptorCollection properties = null;
            ITypedList typedList = source as ITypedList;
            if (typedList != null)
            {
                properties = typedList.GetItemProperties(null);
            }
            else
            {
                DataRecord first = records[0] as DataRecord;
                if (first != null && first.DataItem != null) properties = TypeDescriptor.GetProperties(first.DataItem);
            }
            if (properties == null) return;
            foreach (PropertyDescriptor property in properties)
            {
                layout.Fields.Add(new Field { Name = property.Name, Label = property.DisplayName });
            }
        }

        /// <summary>The first field of that name in any of the grid's layouts, or null.</summary>
        internal Field FindField(string name)
        {
            foreach (FieldLayout layout in fieldLayouts)
            {
                Field field = layout.Fields[name];
                if (field != null) return field;
            }
            return null;
        }
    }

    public static class DataPresenterCommands
    {
        public static readonly RoutedCommand ClearAllSelected = Create("ClearAllSelected");
        public static readonly RoutedCommand CellAbove = Create("CellAbove");
        public static readonly RoutedCommand CellBelow = Create("CellBelow");
        public static readonly RoutedCommand CellNextByTab = Create("CellNextByTab");
        public static readonly RoutedCommand CellPreviousByTab = Create("CellPreviousByTab");
        public static readonly RoutedCommand RecordFirstOverall = Create("RecordFirstOverall");
        public static readonly RoutedCommand RecordLastOverall = Create("RecordLastOverall");
        public static readonly RoutedCommand RecordNext = Create("RecordNext");
        public static readonly RoutedCommand RecordPrevious = Create("RecordPrevious");
        public static readonly RoutedCommand RecordAbove = Create("RecordAbove");
        public static readonly RoutedCommand RecordBelow = Create("RecordBelow");
        public static readonly RoutedCommand RecordPageAbove = Create("RecordPageAbove");
        public static readonly RoutedCommand RecordPageBelow = Create("RecordPageBelow");
        public static readonly RoutedCommand ToggleRecordIsExpanded = Create("ToggleRecordIsExpanded");

        private static RoutedCommand Create(string name)
        {
            return new RoutedCommand(name, typeof(DataPresenterCommands));
        }
    }

    // ---- records and cells ----

    public abstract class Record
    {
        internal XamDataGrid Grid;
        internal bool isSelected;

        internal Record(XamDataGrid grid)
        {
            Grid = grid;
        }

        /// <summary>Position in the grid's Records.</summary>
        public int Index { get; internal set; }

        public virtual bool IsDataRecord
        {
            get { return false; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (Grid != null) Grid.SetRecordSelected(this, value);
                else isSelected = value;
            }
        }
    }

    public class DataRecord : Record
    {
        private readonly CellCollection cells;

        internal DataRecord(XamDataGrid grid, object dataItem) : base(grid)
        {
            DataItem = dataItem;
            cells = new CellCollection(this);
        }

        public object DataItem { get; private set; }

        public CellCollection Cells
        {
            get { return cells; }
        }

        /// <summary>Always null: the stand-in shows no child records.</summary>
        public DataRecord ParentDataRecord
        {
            get { return null; }
        }

        public override bool IsDataRecord
        {
            get { return true; }
        }
    }

    /// <summary>A record's cells by field name; a cell is made on first use and kept.</summary>
    public class CellCollection
    {
        private readonly DataRecord record;
        private readonly Dictionary<string, Cell> cells = new Dictionary<string, Cell>();

        internal CellCollection(DataRecord record)
        {
            this.record = record;
        }

        public Cell this[string fieldName]
        {
            get
            {
                if (fieldName == null) throw new ArgumentNullException("fieldName");
                Cell cell;
                if (!cells.TryGetValue(fieldName, out cell))
                {
                    Field field = record.Grid != null ? record.Grid.FindField(fieldName) : null;
                    cell = new Cell(record, field ?? new Field { Name = fieldName });
                    cells.Add(fieldName, cell);
                }
                return cell;
            }
        }
    }

    public class Cell
    {
        internal bool isSelected;

        internal Cell(DataRecord record, Field field)
        {
            Record = record;
            Field = field;
        }

        public Field Field { get; private set; }

        public DataRecord Record { get; private set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (Record.Grid != null) Record.Grid.SetCellSelected(this, value);
                else isSelected = value;
            }
        }
    }

    public class RecordCollectionBase : IEnumerable<Record>
    {
        internal readonly List<Record> Items = new List<Record>();

        internal RecordCollectionBase() { }

        public int Count
        {
            get { return Items.Count; }
        }

        public Record this[int index]
        {
            get { return Items[index]; }
        }

        public IEnumerator<Record> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>What is selected in a grid: records or cells, in the order they were selected.</summary>
    public class SelectedItemHolder
    {
        private readonly SelectedRecordCollection records = new SelectedRecordCollection();
        private readonly SelectedCellCollection cells = new SelectedCellCollection();

        internal SelectedItemHolder() { }

        public SelectedRecordCollection Records
        {
            get { return records; }
        }

        public SelectedCellCollection Cells
        {
            get { return cells; }
        }
    }

    public class SelectedRecordCollection : IEnumerable<Record>
    {
        internal readonly List<Record> Items = new List<Record>();

        internal SelectedRecordCollection() { }

        public int Count
        {
            get { return Items.Count; }
        }

        public Record this[int index]
        {
            get { return Items[index]; }
        }

        /// <summary>Selects the record (same as setting its IsSelected).</summary>
        public void Add(Record record)
        {
            if (record == null) throw new ArgumentNullException("record");
            record.IsSelected = true;
        }

        public IEnumerator<Record> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SelectedCellCollection : IEnumerable<Cell>
    {
        internal readonly List<Cell> Items = new List<Cell>();

        internal SelectedCellCollection() { }

        public int Count
        {
            get { return Items.Count; }
        }

        public Cell this[int index]
        {
            get { return Items[index]; }
        }

        public IEnumerator<Cell> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    // ---- presenters (the grid makes none; they exist for GetAncestorFromType and XAML styles) ----

    public class DataRecordPresenter : DependencyObject
    {
        internal DataRecordPresenter() { }

        public Record Record { get; internal set; }

        public DataRecord DataRecord
        {
            get { return Record as DataRecord; }
        }
    }

    public class CellValuePresenter : Control
    {
        public Field Field { get; internal set; }
    }

    // ---- fields and layouts ----

    public abstract class FieldItem
    {
        private Visibility visibility = Visibility.Visible;

        internal FieldItem() { }

        public string Name { get; set; }

        public Visibility Visibility
        {
            get { return visibility; }
            set { visibility = value; }
        }
    }

    public class Field : FieldItem
    {
        private FieldSettings settings;

        public Field() { }

        internal FieldCollection Owner;

        /// <summary>Position in the FieldCollection holding it, or -1.</summary>
        public int Index
        {
            get { return Owner != null ? Owner.IndexOf(this) : -1; }
        }

        public object Label { get; set; }

        public BindingType BindingType { get; set; }

        public BindingBase AlternateBinding { get; set; }

        /// <summary>Made on first use, so `field.Settings.CellMaxWidth = …` works on any field.</summary>
        public FieldSettings Settings
        {
            get { return settings ?? (settings = new FieldSettings()); }
            set { settings = value; }
        }

        public FieldLength? Width { get; set; }
    }

    public class FieldCollection : ObservableCollection<Field>
    {
        internal FieldCollection() { }

        /// <summary>The field with that Name, or null.</summary>
        public Field this[string name]
        {
            get
            {
                foreach (Field field in this)
                {
                    if (field.Name == name) return field;
                }
                return null;
            }
        }

        protected override void InsertItem(int index, Field item)
        {
            if (item == null) throw new ArgumentNullException("item");
            base.InsertItem(index, item);
            item.Owner = this;
        }

        protected override void SetItem(int index, Field item)
        {
            if (item == null) throw new ArgumentNullException("item");
            this[index].Owner = null;
            base.SetItem(index, item);
            item.Owner = this;
        }

        protected override void RemoveItem(int index)
        {
            Field removed = this[index];
            base.RemoveItem(index);
            if (removed.Owner == this && !Contains(removed)) removed.Owner = null;
        }

        protected override void ClearItems()
        {
            foreach (Field field in this) field.Owner = null;
            base.ClearItems();
        }
    }

    [ContentProperty("Fields")]
    public class FieldLayout
    {
        private readonly FieldCollection fields = new FieldCollection();
        private readonly FieldSortDescriptionCollection sortedFields = new FieldSortDescriptionCollection();

        public FieldCollection Fields
        {
            get { return fields; }
        }

        /// <summary>Kept only: the stand-in does not reorder records by it.</summary>
        public FieldSortDescriptionCollection SortedFields
        {
            get { return sortedFields; }
        }
    }

    public class FieldLayoutCollection : ObservableCollection<FieldLayout>
    {
        internal FieldLayoutCollection() { }
    }

    public class FieldSortDescription
    {
        public FieldSortDescription(string fieldName, ListSortDirection direction, bool isGroupBy)
        {
            FieldName = fieldName;
            Direction = direction;
        }

        public string FieldName { get; private set; }

        public ListSortDirection Direction { get; private set; }
    }

    public class FieldSortDescriptionCollection : ObservableCollection<FieldSortDescription>
    {
        internal FieldSortDescriptionCollection() { }
    }

    public struct FieldLength
    {
        private readonly double value;

        public FieldLength(double value)
        {
            this.value = value;
        }
    }

    public class FieldSettings
    {
        public FieldSettings() { }

        public double CellWidth { get; set; }

        public double CellMinWidth { get; set; }

        public double CellMaxWidth { get; set; }

        public bool? AllowEdit { get; set; }

        public CellClickAction CellClickAction { get; set; }

        public LabelClickAction LabelClickAction { get; set; }

        public Style CellValuePresenterStyle { get; set; }

        public Style LabelPresenterStyle { get; set; }

        public Type EditorType { get; set; }

        public Style EditorStyle { get; set; }

        public DataItemUpdateTrigger? DataItemUpdateTrigger { get; set; }
    }

    public class FieldLayoutSettings
    {
        internal FieldLayoutSettings() { }

        public Style DataRecordCellAreaStyle { get; set; }
    }

    public enum CellClickAction
    {
        Default,
        SelectCell,
    }

    public enum LabelClickAction
    {
        Nothing,
        SelectField,
    }

    public enum DataItemUpdateTrigger
    {
        OnCellValueChange,
    }

    public enum BindingType
    {
        Text,
    }
}
