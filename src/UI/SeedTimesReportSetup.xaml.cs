/*
 * Window code-behind that only loads the layout defined in its XAML.
 */
using System.Windows;

namespace Vitesse.UI
{
    public partial class SeedTimesReportSetup : Window
    {
        public SeedTimesReportSetup()
        {
            InitializeComponent();
        }
    }
}
