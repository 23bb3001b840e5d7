/*
 * Code-behind for OptionsTranslationWindow; its constructor only loads the XAML, with no other
 * logic.
 */
using System.Windows;

namespace Vitesse.UI
{
    public partial class OptionsTranslationWindow : Window
    {
        //--------------------------------------------------------------------------
        public OptionsTranslationWindow()
        //--------------------------------------------------------------------------
        {
            InitializeComponent();
        }
    }
}
