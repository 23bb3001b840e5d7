/*
 * A search box control that holds a query (SearchString) and a SearchField value as dependency
 * properties and reports changes and navigation keys through events. Both setters go through
 * Dispatcher.Invoke, and the SearchString change callback passes each new value to
 * SearchStringChanged subscribers. Enter, PageUp, PageDown, Up and Down are caught in the preview
 * key handler and raised through NavKeypress instead of being handled locally. The clear button
 * empties the query through the same property path, so listeners are notified of that change as
 * well.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Vitesse.UI
{
    public partial class SearchBox : UserControl
    {

        public static readonly DependencyProperty SearchFieldProperty =
            DependencyProperty.Register("SearchField", typeof(string), typeof(SearchBox));
        public string SearchField
        {
            get { return (string)GetValue(SearchFieldProperty); }
            set
            {
                // Dispatcher.Invoke runs SetValue on the control's own thread, so callers on other
                // threads can assign the property.
                Dispatcher.Invoke(()=> { 
                    SetValue(SearchFieldProperty, value); 
                });
            }
        }

        public delegate void SearchStringChangedHandler(string newVal);
        public event SearchStringChangedHandler SearchStringChanged;

        public static readonly DependencyProperty SearchStringProperty =
            DependencyProperty.Register("SearchString", typeof(string), typeof(SearchBox), new FrameworkPropertyMetadata(null, OnSearchStringChanged));
        /// <summary>
        /// WPF calls this only when the effective value changes, so assigning the current value
        /// again raises no SearchStringChanged.
        /// </summary>
        private static void OnSearchStringChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SearchBox o = sender as SearchBox;
            if (o != null && o.SearchStringChanged != null)
            {
                o.SearchStringChanged((string)e.NewValue);
            }
        }
        public string SearchString
        {
            get { return (string)GetValue(SearchStringProperty); }
            set {
                Dispatcher.Invoke(()=> { 
                    SetValue(SearchStringProperty, value); 
                });
            }
        }

        public delegate void NavKeypressHandler(Key navKey);
        public event NavKeypressHandler NavKeypress;

        private void OnNavKeypress(Key navKey)
        {
            if (NavKeypress != null) NavKeypress(navKey);
        }


        public SearchBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Because this is the preview event, marking the key Handled keeps the focused element
        /// from acting on it; e.g. Up is sent to NavKeypress listeners and does not move the caret.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                case Key.PageUp:
                case Key.PageDown:
                case Key.Up:
                case Key.Down:
                    OnNavKeypress(e.Key);
                    e.Handled = true;
                    break;
            }
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            // Going through the setter triggers OnSearchStringChanged, so subscribers get ""
            // unless the query was already empty.
            SearchString = "";
        }
    }
}
