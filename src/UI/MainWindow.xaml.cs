using System.Windows;

namespace Vitesse.UI
{
    public partial class MainWindow : Window
    {
        //--------------------------------------------------------------------------
        public MainWindow()
        //--------------------------------------------------------------------------
        {
            // AppController binds the menu, the status bar and the setup views.
            InitializeComponent();
        }
    }
}
