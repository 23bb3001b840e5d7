// Compile-level stand-in for the Infragistics WPF data grid (XamDataGrid and its records, cells and
// fields). Infragistics is a commercial library that no package registry serves; this keeps the
// program's code and XAML joined and renders nothing: members hold a value or return a default.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter.Events;

namespace Infragistics.Windows.DataPresenter
{
    public class XamDataGrid : Control
    {
        /// <summary>A DependencyProperty, as XAML binds it.</summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof(IEnumerable), typeof(XamDataGrid));

        public IEnumerable DataSource
        {
            get { return (IEnumerable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

#pragma warning disable CS0067 // never raised: nothing runs the stand-in
        public event EventHandler<SelectedItemsChangedEventArgs> SelectedItemsChanged;
        public event EventHandler<ExecutingCommandEventArgs> ExecutingCommand;
        public event EventHandler<ExecutedCommandEventArgs> ExecutedCommand;
        public event EventHandler<InitializeRecordEventArgs> InitializeRecord;
        public event EventHandler<EditModeEndingEventArgs> EditModeEnding;
        public event EventHandler<SortedEventArgs> Sorted;
#pragma warning restore CS0067

        public ObservableCollection<FieldLayout> FieldLayouts { get; } = new ObservableCollection<FieldLayout>();

        public FieldLayout DefaultFieldLayout { get; }

        public FieldLayoutSettings FieldLayoutSettings { get; }

        public SelectedItemHolder SelectedItems { get; }

        public RecordCollectionBase Records { get; }

        public Record ActiveRecord { get; set; }

        public Cell ActiveCell { get; }

        public object ActiveDataItem { get; set; }

        public object SelectedDataItem { get; set; }

        /// <summary>
        /// Runs no command and returns false in this stub, while Infragistics carries the command
        /// out on the grid, so ClearAllSelected clears nothing here.
        /// </summary>
        public bool ExecuteCommand(RoutedCommand command)
        {
            return false;
        }

        public bool ExecuteCommand(RoutedCommand command, object commandParameter)
        {
            return false;
        }

        /// <summary>
        /// An empty body in this stub, so nothing scrolls; Infragistics scrolls the grid to show
        /// the record.
        /// </summary>
        public void BringRecordIntoView(Record record)
        {
        }
    }

    public static class DataPresenterCommands
    {
        public static readonly RoutedCommand ClearAllSelected = new RoutedCommand();
        public static readonly RoutedCommand CellAbove = new RoutedCommand();
        public static readonly RoutedCommand CellBelow = new RoutedCommand();
        public static readonly RoutedCommand CellNextByTab = new RoutedCommand();
        public static readonly RoutedCommand CellPreviousByTab = new RoutedCommand();
        public static readonly RoutedCommand RecordFirstOverall = new RoutedCommand();
        public static readonly RoutedCommand RecordLastOverall = new RoutedCommand();
        public static readonly RoutedCommand RecordNext = new RoutedCommand();
        public static readonly RoutedCommand RecordPrevious = new RoutedCommand();
        public static readonly RoutedCommand RecordAbove = new RoutedCommand();
        public static readonly RoutedCommand RecordBelow = new RoutedCommand();
        public static readonly RoutedCommand RecordPageAbove = new RoutedCommand();
        public static readonly RoutedCommand RecordPageBelow = new RoutedCommand();
        public static readonly RoutedCommand ToggleRecordIsExpanded = new RoutedCommand();
    }

    // ---- records and cells ----

    public abstract class Record
    {
        public int Index { get; }

        public bool IsDataRecord { get; }

        public bool IsSelected { get; set; }
    }

    public class DataRecord : Record
    {
        public object DataItem { get; }

        public CellCollection Cells { get; }

        public DataRecord ParentDataRecord { get; }
    }

    public class CellCollection
    {
        /// <summary>
        /// Gives null for every field name in this stub; Infragistics returns the record's cell for
        /// that field.
        /// </summary>
        public Cell this[string fieldName]
        {
            get { return null; }
        }
    }

    public class Cell
    {
        public Field Field { get; }

        public DataRecord Record { get; }

        public bool IsSelected { get; set; }
    }

    public class RecordCollectionBase : IEnumerable<Record>
    {
        public int Count { get; }

        public Record this[int index]
        {
            get { return null; }
        }

        /// <summary>
        /// Enumerates no records in this stub, so a loop over XamDataGrid.Records never runs;
        /// Infragistics yields the grid's records.
        /// </summary>
        public IEnumerator<Record> GetEnumerator()
        {
            return Enumerable.Empty<Record>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SelectedItemHolder
    {
        public SelectedRecordCollection Records { get; }

        public SelectedCellCollection Cells { get; }
    }

    public class SelectedRecordCollection : IEnumerable<Record>
    {
        public int Count { get; }

        public Record this[int index]
        {
            get { return null; }
        }

        public void Add(Record record)
        {
        }

        public IEnumerator<Record> GetEnumerator()
        {
            return Enumerable.Empty<Record>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SelectedCellCollection : IEnumerable<Cell>
    {
        public int Count { get; }

        public Cell this[int index]
        {
            get { return null; }
        }

        public IEnumerator<Cell> GetEnumerator()
        {
            return Enumerable.Empty<Cell>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    // ---- presenters: found with Utilities.GetAncestorFromType, and styled in XAML ----

    public class DataRecordPresenter : DependencyObject
    {
        public Record Record { get; }

        public DataRecord DataRecord { get; }
    }

    public class CellValuePresenter : Control
    {
        public Field Field { get; }
    }

    // ---- fields and layouts ----

    public abstract class FieldItem
    {
        public string Name { get; set; }

        public Visibility Visibility { get; set; }
    }

    public class Field : FieldItem
    {
        public int Index { get; }

        public object Label { get; set; }

        public BindingType BindingType { get; set; }

        public BindingBase AlternateBinding { get; set; }

        public FieldSettings Settings { get; set; }

        public FieldLength? Width { get; set; }
    }

    public class FieldCollection : ObservableCollection<Field>
    {
        /// <summary>
        /// Returns null for every name in this stub, even for a field in the collection;
        /// Infragistics looks the field up by its name.
        /// </summary>
        public Field this[string name]
        {
            get { return null; }
        }
    }

    [ContentProperty("Fields")]
    public class FieldLayout
    {
        public FieldCollection Fields { get; } = new FieldCollection();

        public ObservableCollection<FieldSortDescription> SortedFields { get; } = new ObservableCollection<FieldSortDescription>();
    }

    public class FieldSortDescription
    {
        /// <summary>
        /// Ignores its arguments in this stub, so FieldName and Direction keep their defaults;
        /// Infragistics keeps the field name and direction it is given.
        /// </summary>
        public FieldSortDescription(string fieldName, ListSortDirection direction, bool isGroupBy)
        {
        }

        public string FieldName { get; }

        public ListSortDirection Direction { get; }
    }

    public struct FieldLength
    {
        /// <summary>
        /// Ignores the value in this stub; an Infragistics FieldLength holds it.
        /// </summary>
        public FieldLength(double value)
        {
        }
    }

    public class FieldSettings
    {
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
