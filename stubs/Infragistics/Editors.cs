// Compile-level stand-in for the Infragistics WPF editors (XamNumericEditor, XamComboEditor).
// Infragistics is a commercial library that no package registry serves; this keeps the program's
// code and XAML joined and renders nothing.

using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Editors
{
    /// <summary>Base of the editors. Value is a DependencyProperty, as XAML binds it.</summary>
    public abstract class ValueEditor : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(ValueEditor));

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Text { get; set; }
    }

    public class XamNumericEditor : ValueEditor
    {
    }

    public class XamComboEditor : ValueEditor
    {
        /// <summary>A DependencyProperty, as XAML binds it and sets it from a style.</summary>
        public static readonly DependencyProperty ItemsProviderProperty = DependencyProperty.Register(
            "ItemsProvider", typeof(ComboBoxItemsProvider), typeof(XamComboEditor));

        public ComboBoxItemsProvider ItemsProvider
        {
            get { return (ComboBoxItemsProvider)GetValue(ItemsProviderProperty); }
            set { SetValue(ItemsProviderProperty, value); }
        }
    }

    public class ComboBoxItemsProvider
    {
        public string DisplayMemberPath { get; set; }

        public string ValuePath { get; set; }

        public IEnumerable ItemsSource { get; set; }
    }
}
