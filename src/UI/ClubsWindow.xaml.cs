/*
 * A window whose content comes entirely from its markup; the code-behind only loads that markup
 * through InitializeComponent.
 */
using System.Windows;

namespace Vitesse.UI
{
    public partial class ClubsWindow : Window
    {
        //==========================================================================
        public ClubsWindow()
        //==========================================================================
        {
            InitializeComponent();
        }
    }
}
