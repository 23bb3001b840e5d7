/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using Vitesse.Competition.Races;
using System.Windows.Controls;

namespace Vitesse.UI
{
    public partial class SeedFilter : UserControl
    {

        public SeedFilter()
        {
            InitializeComponent();
        }

    }
}
