/*
 * Code-behind for CompetitionSetup; its constructor only loads the XAML, and the class has no
 * other logic.
 */
using System.Windows.Controls;

namespace Vitesse.UI
{
    public partial class CompetitionSetup : UserControl
    {
        //--------------------------------------------------------------------------
        public CompetitionSetup()
        //--------------------------------------------------------------------------
        {
            InitializeComponent();
        }
    }
}
