// Run-level stand-in for WPF's MessageBox, with only the members the import matching code names.
// The tests never answer a dialog, so showing one is refused.

namespace System.Windows
{
    public enum MessageBoxButton { YesNo = 4 }
    public enum MessageBoxImage { Question = 32 }
    public enum MessageBoxResult { Yes = 6, No = 7 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            throw new InvalidOperationException("No dialogs in tests: " + text);
        }
    }
}
