// Compile-level stand-in for the Infragistics WPF controls (a commercial library that no package
// registry serves). It does no grid rendering; it only keeps the project's code compiling and joined.

using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;

namespace Infragistics.Windows.Controls.Events
{
    public class ExecutingCommandEventArgs : RoutedEventArgs
    {
        internal ExecutingCommandEventArgs(RoutedCommand command)
        {
            Command = command;
        }

        public RoutedCommand Command { get; private set; }

        /// <summary>Set to true to stop the command from being carried out.</summary>
        public bool Cancel { get; set; }
    }

    public class ExecutedCommandEventArgs : RoutedEventArgs
    {
        internal ExecutedCommandEventArgs(RoutedCommand command)
        {
            Command = command;
        }

        public RoutedCommand Command { get; private set; }
    }
}

namespace Infragistics.Windows.DataPresenter.Events
{
    public class SelectedItemsChangedEventArgs : RoutedEventArgs
    {
        internal SelectedItemsChangedEventArgs() { }
    }

    public class InitializeRecordEventArgs : RoutedEventArgs
    {
        internal InitializeRecordEventArgs(Record record)
        {
            Record = record;
        }

        public Record Record { get; private set; }
    }

    /// <summary>Declared for the event's signature; the stand-in has no cell editing, so it is never raised.</summary>
    public class EditModeEndingEventArgs : RoutedEventArgs
    {
        internal EditModeEndingEventArgs(Cell cell, ValueEditor editor)
        {
            Cell = cell;
            Editor = editor;
            AcceptChanges = true;
        }

        public Cell Cell { get; private set; }

        public ValueEditor Editor { get; private set; }

        /// <summary>Set to false to throw away the edited value.</summary>
        public bool AcceptChanges { get; set; }
    }

    /// <summary>Declared for the event's signature; the stand-in does no sorting, so it is never raised.</summary>
    public class SortedEventArgs : RoutedEventArgs
    {
        internal SortedEventArgs() { }
    }
}
