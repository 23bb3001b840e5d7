// Compile-level stand-in for the Infragistics WPF controls (a commercial library that no package
// registry serves). It does no grid rendering; it only keeps the project's code compiling and joined.

using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Editors
{
    /// <summary>Base of the editors: holds a value, which XAML bindings update two-way by default.</summary>
    public abstract class ValueEditor : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(ValueEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>The value as text (empty for null); setting it sets Value to the string.</summary>
        public string Text
        {
            get { return Value == null ? string.Empty : System.Convert.ToString(Value, CultureInfo.CurrentCulture); }
            set { Value = value; }
        }
    }

    public class XamNumericEditor : ValueEditor
    {
    }

    public class XamComboEditor : ValueEditor
    {
        public static readonly DependencyProperty ItemsProviderProperty = DependencyProperty.Register(
            "ItemsProvider", typeof(ComboBoxItemsProvider), typeof(XamComboEditor),
            new FrameworkPropertyMetadata(null));

        public ComboBoxItemsProvider ItemsProvider
        {
            get { return (ComboBoxItemsProvider)GetValue(ItemsProviderProperty); }
            set { SetValue(ItemsProviderProperty, value); }
        }
    }

    /// <summary>The list a XamComboEditor offers: items, the property shown, and the property used as Value.</summary>
    public class ComboBoxItemsProvider
    {
        public ComboBoxItemsProvider() { }

        public string DisplayMemberPath { get; set; }

        public string ValuePath { get; set; }

        public IEnumerable ItemsSource { get; set; }
    }
}
