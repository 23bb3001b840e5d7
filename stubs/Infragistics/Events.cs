// Compile-level stand-in for the event arguments of the Infragistics WPF controls. Infragistics is
// a commercial library that no package registry serves; these only give the program's handlers
// their signatures, as nothing raises the events.

using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;

namespace Infragistics.Windows.Controls.Events
{
    public class ExecutingCommandEventArgs : RoutedEventArgs
    {
        public RoutedCommand Command { get; }

        public bool Cancel { get; set; }
    }

    public class ExecutedCommandEventArgs : RoutedEventArgs
    {
        public RoutedCommand Command { get; }
    }
}

namespace Infragistics.Windows.DataPresenter.Events
{
    public class SelectedItemsChangedEventArgs : RoutedEventArgs
    {
    }

    public class InitializeRecordEventArgs : RoutedEventArgs
    {
        public Record Record { get; }
    }

    public class EditModeEndingEventArgs : RoutedEventArgs
    {
        public Cell Cell { get; }

        public ValueEditor Editor { get; }

        public bool AcceptChanges { get; set; }
    }

    public class SortedEventArgs : RoutedEventArgs
    {
    }
}
