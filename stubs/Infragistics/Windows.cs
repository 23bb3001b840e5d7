// Compile-level stand-in for the Infragistics WPF controls (a commercial library that no package
// registry serves). It does no grid rendering; it only keeps the project's code compiling and joined.

using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Infragistics.Windows
{
    public static class Utilities
    {
        /// <summary>
        /// Walks up from <paramref name="descendant"/> (not included) and returns the first
        /// ancestor of <paramref name="type"/>, or of a subclass of it when
        /// <paramref name="allowSubclasses"/> is true; null when there is none. The visual tree
        /// is followed, and the logical tree where an element has no visual parent.
        /// </summary>
        public static DependencyObject GetAncestorFromType(DependencyObject descendant, Type type, bool allowSubclasses)
        {
            if (descendant == null || type == null) return null;
            DependencyObject current = GetParent(descendant);
            while (current != null)
            {
                Type currentType = current.GetType();
                if (currentType == type || (allowSubclasses && type.IsAssignableFrom(currentType)))
                    return current;
                current = GetParent(current);
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            DependencyObject parent = null;
            if (element is Visual || element is Visual3D)
                parent = VisualTreeHelper.GetParent(element);
            if (parent == null)
                parent = LogicalTreeHelper.GetParent(element);
            return parent;
        }
    }
}

namespace Infragistics.Windows.Helpers
{
    /// <summary>Hands on to <see cref="System.Windows.Clipboard"/>.</summary>
    public static class ClipboardHelper
    {
        public static string GetText()
        {
            return Clipboard.GetText();
        }

        public static void SetText(string text)
        {
            Clipboard.SetText(text);
        }
    }
}

// Placeholders: nothing from these namespaces is used, but the project has `using` lines for them.
// The types are internal, so they cause no ambiguity next to System.Windows.Controls and the like.

namespace Infragistics.Windows.Controls
{
    internal static class NamespacePlaceholder { }
}

namespace Infragistics.Windows.Selection
{
    internal static class NamespacePlaceholder { }
}

namespace Infragistics.Controls.Grids
{
    internal static class NamespacePlaceholder { }
}
