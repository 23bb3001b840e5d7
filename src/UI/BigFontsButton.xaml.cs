/*
 * A user control that wraps an inner toggle named Button and exposes its state as the IsChecked
 * dependency property, raising BigFontsChanged whenever that state really changes. Clicks on the
 * inner toggle go through Button_Checked and Button_Unchecked into the IsChecked setter, and code
 * that sets IsChecked pushes the value back to the toggle, so both directions meet in one setter.
 * SettingName is a string dependency property, empty by default, that this code only stores.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Vitesse.UI
{
    public partial class BigFontsButton : UserControl
    {
        //----------------------------------------------------------------------
        public BigFontsButton()
        //----------------------------------------------------------------------
        {
            InitializeComponent();
        }

        //----------------------------------------------------------------------
        private void Button_Checked(object Sender, RoutedEventArgs e)
        //----------------------------------------------------------------------
        {
            // Sends the inner toggle's change through the IsChecked setter so the BigFontsChanged
            // event fires.
            IsChecked = true;
        }

        //----------------------------------------------------------------------
        private void Button_Unchecked(object Sender, RoutedEventArgs e)
        //----------------------------------------------------------------------
        {
            IsChecked = false;
        }

        public delegate void BigFontsChangedHandler(bool bigFonts);
        public event BigFontsChangedHandler BigFontsChanged;

        /// <summary>
        /// Raises BigFontsChanged with the new state; it does nothing when no handler is attached.
        /// </summary>
        void OnBigFontsChanged(bool bigFonts)
        {
            if (BigFontsChanged != null)
                BigFontsChanged(bigFonts);
        }

        // Setting Name
        public string SettingName
        {
            get { return (string)GetValue(SettingNameProperty); }
            set
            {
                SetValue(SettingNameProperty, value);
            }
        }

        public static readonly DependencyProperty SettingNameProperty =
            DependencyProperty.Register("SettingName", typeof(string), typeof(BigFontsButton), new PropertyMetadata(string.Empty));

        // IsChecked
        public bool IsChecked
        {
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
            set
            {
                // The comparison with the stored value ends the round trip. Setting
                // Button.IsChecked can fire Button_Checked, which calls this setter again with the
                // same value and stops here. So one click stores true, syncs the toggle and raises
                // the event exactly once.
                if (value != (bool)GetValue(IsCheckedProperty))
                {
                    SetValue(IsCheckedProperty, value);
                    Button.IsChecked = value;
                    OnBigFontsChanged(value);
                }
            }
        }

        /// <summary>
        /// Only assignments through the IsChecked wrapper sync the inner toggle and raise the
        /// event; a binding or SetValue call writes the dependency property directly and skips
        /// both.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(BigFontsButton), new PropertyMetadata(false));
    }
}
