using System.Windows.Controls;

namespace Vitesse.UI
{
    public partial class ApiStatusBar : UserControl
    {
        //--------------------------------------------------------------------------
        public ApiStatusBar()
        //--------------------------------------------------------------------------
        {
            // The results-service indicator and the server status are child views with their
            // own controllers; ApiStatusBarController creates both.
            InitializeComponent();
        }
    }
}
