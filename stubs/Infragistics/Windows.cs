// Compile-level stand-in for Infragistics WPF helpers. Infragistics is a commercial library that no
// package registry serves; this keeps the program's code joined and does nothing.

using System;
using System.Windows;

namespace Infragistics.Windows
{
    public static class Utilities
    {
        public static DependencyObject GetAncestorFromType(DependencyObject descendant, Type type, bool allowSubclasses)
        {
            return null;
        }
    }
}

namespace Infragistics.Windows.Helpers
{
    public static class ClipboardHelper
    {
        public static string GetText()
        {
            return null;
        }

        public static void SetText(string text)
        {
        }
    }
}

// The program has `using` lines for these namespaces but names nothing in them. The placeholder
// types are internal, so they cause no ambiguity.

namespace Infragistics.Windows.Selection
{
    internal static class NamespacePlaceholder { }
}

namespace Infragistics.Controls.Grids
{
    internal static class NamespacePlaceholder { }
}
