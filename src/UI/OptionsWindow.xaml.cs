/*
 * Code-behind for OptionsWindow; its constructor only loads the XAML, with no other logic.
 */
using System.Windows;

namespace Vitesse.UI
{
    public partial class OptionsWindow : Window
    {
        //--------------------------------------------------------------------------
        public OptionsWindow()
        //--------------------------------------------------------------------------
        {
            InitializeComponent();
        }
    }
}
