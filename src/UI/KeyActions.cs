/*
 * Static checks that map raw keys to shared actions, so several keys can mean one action, for
 * example Insert or keypad plus for add.
 */
using System.Windows.Input;

namespace Vitesse.UI
{
    class KeyActions
    {
        public static bool IsSelect(Key key)
        {
            return key == Key.Return;
        }

        public static bool IsAdd(Key key)
        {
            return key == Key.Insert || key == Key.Add;
        }

        public static bool IsDelete(Key key)
        {
            // Delete, Backspace and keypad minus all count as delete.
            return key == Key.Delete || key == Key.Back || key == Key.Subtract;
        }

        public static bool IsClose(Key key)
        {
            return key == Key.Escape;
        }
    }
}
