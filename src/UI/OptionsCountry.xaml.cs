/*
 * Code-behind for OptionsCountry; its constructor only loads the XAML, and the class has no other
 * logic.
 */
using System.Windows.Controls;

namespace Vitesse.UI
{
    public partial class OptionsCountry : UserControl
    {
        //--------------------------------------------------------------------------
        public OptionsCountry()
        //--------------------------------------------------------------------------
        {
            InitializeComponent();
        }
    }
}
